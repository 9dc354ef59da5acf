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
    public class TD_5_3_4_5_Test_MP_TX_SYSCTRL_NEG_WPID_TC3 : iTestCase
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
        /// Backing field for testCase; it must be set before ExecuteTestcase, which reads TestId
        /// and TestResultObject through it.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// Captures from ExecuteTestcase; ValidateTest uses only element 0 and treats an empty list
        /// as a failed capture.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_5_3_4_5_Test_MP_TX_SYSCTRL_NEG_WPID_TC3()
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
                // values keep MP_A15_PTx; for example, 3 gives A12 and 10 gives A15.
                CoilType NegCoil = CoilType.MP_A15_PTx;
                if ((int)CommonHelper.potentialPower <= 6)
                    NegCoil = CoilType.MP_A12_PTx;

                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Start, A11 set to ignore, the negotiation coil set to polled, then the wait
                    // on the three AddStatusMsgs3 prompts. The capture is read only once the wait
                    // has returned.
                    ObjComm.StartTestCase(20, 3, NegCoil, true);
                    ObjComm.Pol_UserInteractions(TestAction.UserIgnorePkt, CoilType.MP_A11_PTx);
                    ObjComm.Pol_UserInteractions(TestAction.PolledPkt, NegCoil);
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs3());
                    // A skip during the wait records SKIPPED, but the capture is still added so
                    // that ValidateTest sees a non-empty list.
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
                // A BSUT without the GloryTwenty profile is reported as PASS. ValidateTest's
                // empty-list branch skips any result that is already PASS, so this verdict stays.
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
                    // With a capture present, SKIPPED is changed to DONT_KNOW and the packets are
                    // not checked.
                    if (testObj.TestResult == TestResult.SKIPPED)
                        testObj.TestResult = TestResult.DONT_KNOW;
                    /* Update sub test results with expected results */
                    else
                        ValidateSubtest3(testObj, qIvalidationhelpers[0]);
                }
                else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    // No capture and no earlier PASS, so the run is marked Invalid.
                    testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; sub-results added before the throw stay on the
                // result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return retResult;
        }

        /// <summary>
        /// Sub-result 1 needs a negotiation phase containing Power_Transmitter_Capability.
        /// Sub-result 2 is added right after ValidateGeneralRequest. Sub-results 3 and 4 are
        /// checked only when index 1 of the general-request list is Power_Transmitter_Capability.
        /// If a step fails, its sub-result is marked Invalid and later sub-results are not added.
        /// </summary>
        public Boolean ValidateSubtest3(QITestResult testobj, QIvalidationhelper qiPktdata)
        {
            Boolean retresult = false;
            QITestResult Subtest1Res = new QITestResult("5.3.4.5: Verify Negotiation Phase", 1);
            QITestResult Subtest2Res = new QITestResult("5.3.4.5: Verify General request packet", 2);
            QITestResult Subtest3Res = new QITestResult("5.3.4.5: Verify WPID packet (0x54)", 3);
            QITestResult Subtest4Res = new QITestResult("5.3.4.5: Verify WPID packet (0x55)", 4);

            QIPhaseControl Expphaseobj = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qiPktdata.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Power_Transmitter_Capability, -1, MsgDecodedEnum.LEN_16Bit);
            if (Expphaseobj != null)
            {
                Subtest1Res.UpdateTestResult(TestResult.PASS);
                testobj.AddTest(Subtest1Res, true);
                /* Validate General Request Packet with get Power Transmitter Capabilities */
                ObjComm.objhelper.ValidateGeneralRequest(Expphaseobj, Subtest2Res, MsgType.Power_Transmitter_Capability, 49, 0);
                testobj.AddTest(Subtest2Res, true);
                List<QIMsg> Qilist = ObjComm.objhelper.GetGeneralRequestmsgs(Expphaseobj, 49, 0);
                // The check below reads index 1, so a list with fewer than two messages goes to
                // the "not responded" branch.
                if (Qilist.Count > 1)
                {
                    if ((int)Qilist[1].msgType == (int)MsgType.Power_Transmitter_Capability)
                    {
                        QIMsgElement qimsgele = ObjComm.objhelper.GetQIdecodedElement(Qilist[1].iMsgElements, MsgDecodedEnum.POT_PWR);
                        MsgType mAMsg = MsgType.WPID_4_mA;
                        // A potential power of 0 expects WPID_100_mA; any other value keeps
                        // WPID_4_mA. Both WPID checks below use this same current type.
                        if (qimsgele.ParamValue == 0)      /*0W*/
                            mAMsg = MsgType.WPID_100_mA;
                        // The half-bridge WPID is checked first and the full-bridge WPID second,
                        // each against the same negotiation phase and each recorded as its own
                        // sub-result.
                        ObjComm.objhelper.ValidateWPID(Expphaseobj, Subtest3Res, mAMsg, MsgType.WPID_SET_BRIDGE_HALF, 0);
                        testobj.AddTest(Subtest3Res, true);
                        ObjComm.objhelper.ValidateWPID(Expphaseobj, Subtest4Res, mAMsg, MsgType.WPID_SET_BRIDGE_FULL, 0);
                        testobj.AddTest(Subtest4Res, true);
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
        /// Three prompts: General_Request, then WPID_SET_BRIDGE_HALF and WPID_SET_BRIDGE_FULL, both
        /// of which are given position 2. The final count 3 equals the number of elements added.
        /// </summary>
        public StatusMessage AddStatusMsgs3()
        {
            List<StatusMessageElement> Msgs = new List<StatusMessageElement>();
            StatusMessageElement RecvElements = new StatusMessageElement(MsgType.General_Request, false, 1);
            RecvElements.strReceivedExpData = "Tester sent General Request data packet.";
            RecvElements.strNotreceivedExpData = "Tester yet to send General Request data packet, please adjust the coil!";
            Msgs.Add(RecvElements);
            StatusMessageElement actRecvElements1 = new StatusMessageElement(MsgType.WPID_SET_BRIDGE_HALF, true, 2);
            actRecvElements1.strReceivedExpData = "Tester sent WPID(0x54) data packet.";
            actRecvElements1.strNotreceivedExpData = "Tester yet to send WPID(0x54) data packet, please adjust the coil!";
            Msgs.Add(actRecvElements1);
            StatusMessageElement actRecvElements2 = new StatusMessageElement(MsgType.WPID_SET_BRIDGE_FULL, true, 2);
            actRecvElements2.strReceivedExpData = "Tester sent WPID(0x55) data packet.";
            actRecvElements2.strNotreceivedExpData = "Tester yet to send WPID(0x55) data packet, please adjust the coil!";
            Msgs.Add(actRecvElements2);
            return new StatusMessage(Msgs, 3);
        }
    }
}
