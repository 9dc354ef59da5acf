/*
 * Runs and judges a negotiation-phase test for power-profile (pb) devices only. ExecuteTestcase
 * picks a TX1 or TX3 coil from the potential power, has the operator swap the kit coil for it,
 * waits for a General Request and two WPID packets, and stores the captured messages as one
 * QIvalidationhelper. ValidateTest must run afterwards: it reads only the first stored helper and
 * hands it to ValidateSubtest4. That method finds the negotiation phase, checks the General
 * Request, and checks both WPID packets against the format the BSUT reported. Pass or fail is
 * written into the test result object; each method's own return value stays false.
 */
using AppFrameWork;
using LordeLix;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_3_4_5_Test_MP_TX_SYSCTRL_NEG_WPID_TC4 : iTestCase
    {
        /// <summary>
        /// Tester communication object taken in the constructor; service start/stop, user prompts,
        /// message capture and every phase or packet lookup go through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Gets one entry for each selected run of ExecuteTestcase; ValidateTest reads only index
        /// 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Return teh testcase object
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        /// <summary>
        /// Return teh tester comm object
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_5_3_4_5_Test_MP_TX_SYSCTRL_NEG_WPID_TC4()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnRes = false;

            // Any other profile is marked NA. ValidateTest checks for NA so that it does not
            // overwrite that result with FAIL.
            if (QIHelper._dutProfile == DutProfile.pb)
            {
                ObjComm.Start_Service(testObj.TestId);
                // potentialPower is cast to int before the compare. For example, 6 gives TX1Coil
                // and 7 keeps TX3Coil.
                CoilType coilType = CoilType.TX3Coil;
                if ((int)CommonHelper.potentialPower <= 6)
                    coilType = CoilType.TX1Coil;
                // An unselected case captures nothing, so the list stays empty and ValidateTest
                // later marks it FAIL. The service is still stopped below.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // The order matters: the case is started, the kit coil is removed, and the
                    // chosen coil is placed before the wait begins, so capture covers the whole
                    // exchange.
                    ObjComm.StartTestCase(20, 4, coilType, true, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.KITCoil);
                    ObjComm.Pol_UserInteractions(TestAction.Place, coilType);
                    // Blocks for up to the five-minute delay while the prompts from AddStatusMsgs4
                    // tell the operator which packets are still missing.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs4());

                    // The skip flag is read only after the wait. Messages are still stored below,
                    // so ValidateTest sees a non-empty list and turns SKIPPED into SkipByTester.
                    if (CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped");
                    }
                    // Stores the messages captured so far together with the coil used, and this
                    // becomes the input for ValidateSubtest4.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, coilType));
                }
                ObjComm.Stop_Service(testObj.TestId);
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.");
            }
            return blnRes;

        }

        public bool ValidateTest()
        {
            bool blnRes = false;
            try
            {
                blnRes = false;
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testobj = testCase.TestResultObject;
                    if (testobj.TestResult != TestResult.SKIPPED)
                        ValidateSubtest4(testobj, qIvalidationhelpers[0]);
                    else
                        testobj.TestResult = TestResult.SkipByTester;
                }
                else if (testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    // Reached only when nothing was captured and the case was not already marked
                    // NA for a non-pb profile.
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }

                return blnRes;
            }
            catch (Exception ex)
            {
                // A thrown exception is only logged as Fatal. Subtests already added stay in the
                // result, and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Fatal, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return blnRes;
        }

        /// <summary>
        /// Adds subtests to testobj in order. Subtest 2 is added before the response list is read,
        /// so later FAIL updates change that entry in place. Subtests 3 and 4 are added only when
        /// the BSUT answered with a capability packet.
        /// </summary>
        public bool ValidateSubtest4(QITestResult testobj, QIvalidationhelper qiPktdata)
        {
            bool blnRes = false;
            QITestResult miniSubTest1 = new QITestResult("Verify Negotiation Phase", 1);
            QITestResult miniSubTest2 = new QITestResult("Verify General request packet", 2);
            QITestResult miniSubTest3 = new QITestResult("Verify WPID packet (0x55)", 3);
            QITestResult miniSubTest4 = new QITestResult("Verify WPID packet (0x54)", 4);


            // The lookup succeeds only for a negotiation phase that holds a
            // Power_Transmitter_Capability message, so a negotiation phase without one also fails
            // subtest 1.
            QIPhaseControl qINegotiationPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qiPktdata.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Power_Transmitter_Capability);
            if (qINegotiationPhase != null)
            {
                //miniSubTest1 subtest observation 
                miniSubTest1.UpdateTestResult(TestResult.PASS);
                testobj.AddTest(miniSubTest1);

                //miniSubTest2 : Verify the General Request packet
                ObjComm.objhelper.ValidateGeneralRequest(qINegotiationPhase, miniSubTest2, MsgType.Power_Transmitter_Capability, 49, 0);
                // The General Request is checked with the same 49 and 0 arguments that
                // GetGeneralRequestmsgs receives below.
                testobj.AddTest(miniSubTest2);

                //miniSubTest3, miniSubTest4 : WPID data packets
                List<QIMsg> lstMsgs = ObjComm.objhelper.GetGeneralRequestmsgs(qINegotiationPhase, 49, 0);
                // Index 1 is read as the BSUT's response, so at least two messages are needed
                // before it can be indexed.
                if (lstMsgs.Count > 1)
                {

                    if (lstMsgs[1].msgType == MsgType.Power_Transmitter_Capability)
                    {
                        // The decoded cghPktFormat value picks which message the WPID packets are
                        // checked against. For example, ParamValue 0 selects Configuration_Query,
                        // and any other value keeps RMMessage.
                        QIMsgElement msgElemt = ObjComm.objhelper.GetQIdecodedElement(lstMsgs[1].iMsgElements, MsgDecodedEnum.cghPktFormat);
                        MsgType optedWPIDType = MsgType.RMMessage;
                        if (msgElemt.ParamValue == 0)
                            optedWPIDType = MsgType.Configuration_Query;
                        // ndefWPID is checked first for subtest 3 and ssdWPID second for subtest
                        // 4. Both use the same opted type.
                        ObjComm.objhelper.ValidateWPID(qINegotiationPhase, miniSubTest3, optedWPIDType, MsgType.ndefWPID);
                        testobj.AddTest(miniSubTest3);
                        ObjComm.objhelper.ValidateWPID(qINegotiationPhase, miniSubTest4, optedWPIDType, MsgType.ssdWPID);
                        testobj.AddTest(miniSubTest4);

                    }
                    else
                    {
                        //miniSubTest2 : Update the Res
                        miniSubTest2.UpdateTestResult(TestResult.FAIL);
                        // Subtest 2 was already added, so this only changes its entry. Subtests 3
                        // and 4 are never added on this path.
                        miniSubTest2.UpdateTestDesc("BSUT not responded with Power_Transmitter_Capability Message.");
                    }

                }
                else
                {
                    //miniSubTest2 : Update the Res
                    miniSubTest2.UpdateTestResult(TestResult.FAIL);
                    // Fewer than two messages means there is no response to read. Subtest 2 is
                    // failed in place.
                    miniSubTest2.UpdateTestDesc("BSUT not responded for General request Message.");

                }
            }
            else
            {
                //miniSubTest1 : Update the Result
                miniSubTest1.UpdateTestResult(TestResult.FAIL);
                miniSubTest1.UpdateTestDesc("BSUT could not entered into Negotiation Phase with expected messages.");
                // When the phase is missing, subtest 1 is the only entry added.
                testobj.AddTest(miniSubTest1);
            }
            return blnRes;
        }

        /// <summary>
        /// Builds the operator prompts for the wait: the General Request with false and 1, and both
        /// WPID packets with true and 2. The count of 3 passed to StatusMessage matches the number
        /// of elements.
        /// </summary>
        public StatusMessage AddStatusMsgs4()
        {
            List<StatusMessageElement> lstElements = new List<StatusMessageElement>();
            StatusMessageElement objElement = new StatusMessageElement(MsgType.General_Request, false, 1);
            objElement.strReceivedExpData = "Tester sent General Request data packet.";
            objElement.strNotreceivedExpData = "Tester yet to send General Request data packet, please adjust the coil!";
            lstElements.Add(objElement);
            StatusMessageElement objElement2 = new StatusMessageElement(MsgType.ndefWPID, true, 2);
            objElement2.strReceivedExpData = "Tester sent WPID(0x55) data packet.";
            objElement2.strNotreceivedExpData = "Tester yet to send WPID(0x55) data packet, please adjust the coil!";
            lstElements.Add(objElement2);
            StatusMessageElement objElement3 = new StatusMessageElement(MsgType.ssdWPID, true, 2);
            objElement3.strReceivedExpData = "Tester sent WPID(0x54) data packet.";
            objElement3.strNotreceivedExpData = "Tester yet to send WPID(0x54) data packet, please adjust the coil!";
            lstElements.Add(objElement3);
            StatusMessage sMesg = new StatusMessage(lstElements, 3);
            return sMesg;
        }
    }
}
