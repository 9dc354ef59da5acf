/*
 * Runs and judges a negotiation-phase test for pb-profile devices, following the same pattern as
 * its WPID sibling case. ExecuteTestcase chooses the coil, starts the case, prompts the operator
 * to swap coils, waits up to five minutes for a General Request, both WPID packets and a FOD
 * status packet, and stores one QIvalidationhelper. ValidateTest then passes the first helper to
 * ValidateSubtest5. That method checks the negotiation phase, the General Request, the WPID
 * packets (0x54 before 0x55) and FOD status. Outcomes go into the test result object rather than
 * the returned bool.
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
    public class TD_5_3_4_5_Test_MP_TX_SYSCTRL_NEG_WPID_TC5 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase when the case is selected; ValidateTest uses only its first
        /// element.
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

        public TD_5_3_4_5_Test_MP_TX_SYSCTRL_NEG_WPID_TC5()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnRes = false;

            // Devices that are not pb are marked NA without starting the service. ValidateTest
            // relies on NA to leave that result untouched.
            if (QIHelper._dutProfile == DutProfile.pb)
            {
                ObjComm.Start_Service(testObj.TestId);
                // Coil choice follows the integer potential power. For example, 4 or 6 selects
                // TX1Coil, and 10 keeps TX3Coil.
                CoilType coilType = CoilType.TX3Coil;
                if ((int)CommonHelper.potentialPower <= 6)
                    coilType = CoilType.TX1Coil;
                // When the case is not selected, nothing is captured. The empty list makes
                // ValidateTest record FAIL unless the result is NA.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // The case is started before the coil prompts so that capture is running when
                    // the operator places the coil.
                    ObjComm.StartTestCase(20, 5, coilType, true, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.KITCoil);
                    ObjComm.Pol_UserInteractions(TestAction.Place, coilType);
                    // AddStatusMsgs5 supplies the four packets the prompts track during the
                    // five-minute wait.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs5());
                    // Checked after the wait returns. The captured messages are still stored,
                    // which lets ValidateTest convert SKIPPED into SkipByTester.
                    if (CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped");
                    }
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, coilType));
                }
                // Runs for selected and unselected cases alike, balancing Start_Service above.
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
                // An empty list means no capture took place, either because the case was
                // unselected or because the profile was not pb.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testobj = testCase.TestResultObject;
                    // A skipped run is not validated, and its result becomes SkipByTester instead.
                    if (testobj.TestResult != TestResult.SKIPPED)
                        ValidateSubtest5(testobj, qIvalidationhelpers[0]);
                    else
                        testobj.TestResult = TestResult.SkipByTester;
                }
                else if (testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    // FAIL is written only when nothing was captured and the result is not NA.
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }

                return blnRes;
            }
            catch (Exception ex)
            {
                // Exceptions are logged as Fatal and swallowed. Subtests already recorded remain,
                // and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Fatal, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return blnRes;
        }

        /// <summary>
        /// Subtest 1 depends on the negotiation phase, and subtests 3 to 5 need a capability
        /// response at index 1 of the General Request messages. Every validator writes straight
        /// into its subtest object, which is then added to testobj.
        /// </summary>
        public bool ValidateSubtest5(QITestResult testobj, QIvalidationhelper qiPktdata)
        {

            bool blnRes = false;
            QITestResult miniSubTest1 = new QITestResult("5.3.4.5: Verify Negotiation Phase", 1);
            QITestResult miniSubTest2 = new QITestResult("5.3.4.5: Verify General request packet", 2);
            QITestResult miniSubTest3 = new QITestResult("5.3.4.5: Verify WPID packet (0x54)", 3);
            QITestResult miniSubTest4 = new QITestResult("5.3.4.5: Verify WPID packet (0x55)", 4);
            QITestResult miniSubTest5 = new QITestResult("5.3.4.5: Verify FOD status packet", 5);

            // A negotiation phase counts only if it contains Power_Transmitter_Capability;
            // otherwise subtest 1 fails.
            QIPhaseControl qINegotiationPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qiPktdata.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Power_Transmitter_Capability);
            if (qINegotiationPhase != null)
            {

                //miniSubTest1 subtest observation 
                miniSubTest1.UpdateTestResult(TestResult.PASS);
                testobj.AddTest(miniSubTest1);

                //miniSubTest2 : Verify the General Request packet
                ObjComm.objhelper.ValidateGeneralRequest(qINegotiationPhase, miniSubTest2, MsgType.Power_Transmitter_Capability, 49, 0);
                testobj.AddTest(miniSubTest2);

                //miniSubTest3, miniSubTest4 : WPID data packets
                List<QIMsg> lstMsgs = ObjComm.objhelper.GetGeneralRequestmsgs(qINegotiationPhase, 49, 0);
                // The response is read from index 1, which needs at least two messages.
                if (lstMsgs.Count > 1)
                {

                    if (lstMsgs[1].msgType == MsgType.Power_Transmitter_Capability)
                    {
                        // The packet format decoded from the capability response picks the opted
                        // type. For example, 0 gives Configuration_Query and 1 gives RMMessage,
                        // and all WPID checks share that type.
                        QIMsgElement msgElemt = ObjComm.objhelper.GetQIdecodedElement(lstMsgs[1].iMsgElements, MsgDecodedEnum.cghPktFormat);
                        MsgType optedWPIDType = MsgType.RMMessage;
                        if (msgElemt.ParamValue == 0)
                            optedWPIDType = MsgType.Configuration_Query;
                        // ssdWPID (0x54) is checked first for subtest 3, then ndefWPID (0x55) for
                        // subtest 4, which is the reverse of the sibling case.
                        ObjComm.objhelper.ValidateWPID(qINegotiationPhase, miniSubTest3, optedWPIDType, MsgType.ssdWPID);
                        testobj.AddTest(miniSubTest3);
                        ObjComm.objhelper.ValidateWPID(qINegotiationPhase, miniSubTest4, optedWPIDType, MsgType.ndefWPID);
                        testobj.AddTest(miniSubTest4);
                        // FOD status is checked against the three listed message types, and only
                        // when the capability response was found.
                        ObjComm.objhelper.ValidateFODStatus(qINegotiationPhase, miniSubTest5,new List<MsgType>() { MsgType.RMMessage, MsgType.Mutual_Detection , MsgType.Configuration_Query }, true);
                        testobj.AddTest(miniSubTest5);

                    }
                    else
                    {
                        // The capability response was missing, so subtest 2 fails and subtests 3
                        // to 5 are not recorded.
                        miniSubTest2.UpdateTestResult(TestResult.FAIL);
                        miniSubTest2.UpdateTestDesc("BSUT not responded with Power_Transmitter_Capability Message.");
                        testobj.AddTest(miniSubTest2);
                    }
                }
                else
                {
                    //miniSubTest2 : Update the Res
                    miniSubTest2.UpdateTestResult(TestResult.FAIL);
                    // With fewer than two General Request messages, there is no response to
                    // inspect.
                    miniSubTest2.UpdateTestDesc("BSUT not responded for General request Message.");
                    testobj.AddTest(miniSubTest2);

                }
            }
            else
            {
                //miniSubTest1 : Update the Result
                miniSubTest1.UpdateTestResult(TestResult.FAIL);
                miniSubTest1.UpdateTestDesc("BSUT could not entered into Negotiation Phase with expected messages.");
                // Without the phase, only subtest 1 is recorded.
                testobj.AddTest(miniSubTest1);
            }
            return blnRes;
        }

        /// <summary>
        /// Four prompt elements: the General Request with false and 1, and ssdWPID, FOD status and
        /// ndefWPID each with true and 2.
        /// </summary>
        public StatusMessage AddStatusMsgs5()
        {
            List<StatusMessageElement> lstElements = new List<StatusMessageElement>();
            StatusMessageElement objElement = new StatusMessageElement(MsgType.General_Request, false, 1);
            objElement.strReceivedExpData = "Tester sent General Request data packet.";
            objElement.strNotreceivedExpData = "Tester yet to send General Request data packet, please adjust the coil!";
            lstElements.Add(objElement);
            StatusMessageElement objElement2 = new StatusMessageElement(MsgType.ssdWPID, true, 2);
            objElement2.strReceivedExpData = "Tester sent WPID(0x54) data packet.";
            objElement2.strNotreceivedExpData = "Tester yet to send WPID(0x54) data packet, please adjust the coil!";
            lstElements.Add(objElement2);
            StatusMessageElement objElement3 = new StatusMessageElement(MsgType.FOD_Status, true, 2);
            objElement3.strReceivedExpData = "Tester sent FOD status data packet.";
            objElement3.strNotreceivedExpData = "Tester yet to send FOD status data packet, please adjust the coil!";
            lstElements.Add(objElement3);
            StatusMessageElement objElement4 = new StatusMessageElement(MsgType.ndefWPID, true, 2);
            objElement4.strReceivedExpData = "Tester sent WPID(0x55) data packet.";
            objElement4.strNotreceivedExpData = "Tester yet to send WPID(0x55) data packet, please adjust the coil!";
            lstElements.Add(objElement4);
            // The count passed here, 4, matches the four elements added above.
            StatusMessage sMesg = new StatusMessage(lstElements, 4);
            return sMesg;
        }
    }
}
