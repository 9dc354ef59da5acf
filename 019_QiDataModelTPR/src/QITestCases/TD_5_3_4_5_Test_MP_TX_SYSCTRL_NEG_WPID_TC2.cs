using System;
using System.Collections.Generic;

using System.Net.Sockets;
using System.Windows.Forms;


using AppFrameWork;
using QiDataResultsModel;
using System.ComponentModel.DataAnnotations;
using LordeLix;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_3_4_5_Test_MP_TX_SYSCTRL_NEG_WPID_TC2 : iTestCase
    {
        /* Private variable declarations */
        private QI_TesterCommCfg m_ObjComm = null;

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Backing field for testCase; ExecuteTestcase needs it set, because it reads TestId and
        /// TestResultObject from it.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// Filled by ExecuteTestcase; an empty list at validation time means nothing was captured.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_5_3_4_5_Test_MP_TX_SYSCTRL_NEG_WPID_TC2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public Boolean ExecuteTestcase()
        {
            Boolean retResult = false;
            if (LordeLix.QIHelper._dutProfile == DutProfile.GloryTwenty)
            {
                ObjComm.Start_Service(testObj.TestId);
                // A potential power of 6 or less after the int cast picks MP_A12_PTx, and higher
                // values keep MP_A15_PTx; for example, 6 gives A12 and 7 gives A15.
                CoilType NegCoil = CoilType.MP_A15_PTx;
                if ((int)CommonHelper.potentialPower <= 6)
                    NegCoil = CoilType.MP_A12_PTx;
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // The capture follows a fixed order: start, A11 set to ignore, the negotiation
                    // coil set to polled, then a wait on the AddStatusMsgs2 prompts.
                    // Getupdatedmsgs is read only after the wait returns.
                    ObjComm.StartTestCase(20, 2, NegCoil, true);
                    ObjComm.Pol_UserInteractions(TestAction.UserIgnorePkt, CoilType.MP_A11_PTx);
                    ObjComm.Pol_UserInteractions(TestAction.PolledPkt, NegCoil);
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount,AddStatusMsgs2());
                    // The skip flag marks the result SKIPPED, and the capture is still stored
                    // afterwards.
                    if (QiDataResultsModel.CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                    }
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.A, NegCoil));
                }
                ObjComm.Stop_Service(testObj.TestId);
            }
            else
            {
                // Profiles other than GloryTwenty get PASS, which keeps ValidateTest from marking
                // them Invalid when no capture exists.
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.", -1);
            }
            return retResult;
        }

        public Boolean ValidateTest()
        {
            Boolean retResult = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testObj = testCase.TestResultObject;
                    // With a capture present, SKIPPED becomes DONT_KNOW and ValidateSubtest2 is
                    // not called.
                    if (testObj.TestResult == TestResult.SKIPPED)
                        testObj.TestResult = TestResult.DONT_KNOW;
                    /* Update sub test results with expected results */
                    else
                        ValidateSubtest2(testObj, qIvalidationhelpers[0]);
                }
                else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    // Nothing was captured and the result is not PASS, so the run is marked
                    // Invalid.
                    testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id, and sub-results added before the throw
                // remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return retResult;
        }

        /// <summary>
        /// Sub-result 1 passes if a negotiation phase with Power_Transmitter_Capability is found.
        /// Sub-result 2 is added straight after ValidateGeneralRequest, before the message list is
        /// examined. Sub-result 3 is reached only when index 1 of the general-request list is a
        /// Power_Transmitter_Capability message.
        /// </summary>
        public Boolean ValidateSubtest2(QITestResult testobj, QIvalidationhelper qiPktdata)
        {
            Boolean retresult = false;
            QITestResult Subtest1Res = new QITestResult("Verify Negotiation Phase", 1);
            QITestResult Subtest2Res = new QITestResult("Verify General request packet", 2);
            QITestResult Subtest3Res = new QITestResult("Verify WPID packet (0x55)", 3);

            QIPhaseControl Expphaseobj = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qiPktdata.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Power_Transmitter_Capability, -1, MsgDecodedEnum.LEN_16Bit);
            if (Expphaseobj != null)
            {
                Subtest1Res.UpdateTestResult(TestResult.PASS);
                testobj.AddTest(Subtest1Res, true);
                /* Validate General Request Packet with get Power Transmitter Capabilities */
                ObjComm.objhelper.ValidateGeneralRequest(Expphaseobj, Subtest2Res, MsgType.Power_Transmitter_Capability, 49, 0);
                testobj.AddTest(Subtest2Res, true);
                List<QIMsg> Qilist = ObjComm.objhelper.GetGeneralRequestmsgs(Expphaseobj, 49, 0);
                // Index 1 is read below, so fewer than two messages lead to the "not responded"
                // branch.
                if (Qilist.Count > 1)
                {
                    if ((int)Qilist[1].msgType == (int)MsgType.Power_Transmitter_Capability)
                    {
                        QIMsgElement qimsgele = ObjComm.objhelper.GetQIdecodedElement(Qilist[1].iMsgElements, MsgDecodedEnum.POT_PWR);
                        MsgType mAMsg = MsgType.WPID_10_mA;
                        // A potential power of 0 expects WPID_100_mA; any other value keeps
                        // WPID_10_mA.
                        if (qimsgele.ParamValue == 0)      /*0W*/
                            mAMsg = MsgType.WPID_100_mA;
                        // Checks the WPID message against the chosen current type together with
                        // WPID_SET_BRIDGE_FULL, the type the prompts label 0x55.
                        ObjComm.objhelper.ValidateWPID(Expphaseobj, Subtest3Res, mAMsg, MsgType.WPID_SET_BRIDGE_FULL, 0);
                        testobj.AddTest(Subtest3Res, true);
                    }
                    else
                    {
                        Subtest2Res.UpdateTestResult(TestResult.Invalid);
                        Subtest2Res.UpdateTestDesc("BSUT not responded with Power_Transmitter_Capability Message.", -1);
                        testobj.AddTest(Subtest2Res, true);
                    }
                }
                else
                {
                    Subtest2Res.UpdateTestResult(TestResult.Invalid);
                    Subtest2Res.UpdateTestDesc("BSUT not responded for General request Message.", -1);
                    testobj.AddTest(Subtest2Res, true);
                }
            }
            else
            {
                Subtest1Res.UpdateTestResult(TestResult.Invalid);
                Subtest1Res.UpdateTestDesc("BSUT could not entered into Negotiation Phase with expected messages.", -1);
                testobj.AddTest(Subtest1Res, true);
            }
            return retresult;
        }
        /// <summary>
        /// Prompts watched during the wait: General_Request, then WPID_SET_BRIDGE_FULL, each with
        /// texts for seen and still awaited. The count 2 equals the number of elements added.
        /// </summary>
        public StatusMessage AddStatusMsgs2()
        {
            List<StatusMessageElement> Msgs = new List<StatusMessageElement>();
            StatusMessageElement RecvElements = new StatusMessageElement(MsgType.General_Request, false, 1);
            RecvElements.strReceivedExpData = "Tester sent General Request data packet.";
            RecvElements.strNotreceivedExpData = "Tester yet to send General Request data packet, please adjust the coil!";
            Msgs.Add(RecvElements);
            StatusMessageElement actRecvElements1 = new StatusMessageElement(MsgType.WPID_SET_BRIDGE_FULL, true, 2);
            actRecvElements1.strReceivedExpData = "Tester sent WPID(0x55) data packet.";
            actRecvElements1.strNotreceivedExpData = "Tester yet to send WPID(0x55) data packet, please adjust the coil!";
            Msgs.Add(actRecvElements1);
            return new StatusMessage(Msgs, 2);
        }
    }
}
