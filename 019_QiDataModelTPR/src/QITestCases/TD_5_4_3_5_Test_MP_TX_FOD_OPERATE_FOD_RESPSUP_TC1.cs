/*
 * Checks that an EPP_2_0_0 BSUT stays in power transfer and does not answer RP packets whose
 * response value is 4. ExecuteTestcase forces RP mode 4 on the tester and starts the
 * response-suppress test mode. It then guides the operator through two coil interactions, waits
 * for the expected status messages, and stores the captured messages as one QIvalidationhelper.
 * ValidateTest must run afterwards: it passes that first helper to ValidateSubtest, which adds one
 * subtest for a long enough power transfer phase and one for the absence of RP/4 responses. Any
 * other profile is reported as PASS and nothing is captured.
 */
using AppFrameWork;
using LordeLix;
using Newtonsoft.Json.Linq;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_4_3_5_Test_MP_TX_FOD_OPERATE_FOD_RESPSUP_TC1 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_5_4_3_5_Test_MP_TX_FOD_OPERATE_FOD_RESPSUP_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bIsAbort = false;
            if (QIHelper._dutProfile == DutProfile.EPP_2_0_0)
            {
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // No measurement channels are requested, so no temperature stream is involved
                    // in this test.
                    ObjComm.Start_Service(testObj.TestId, null, false, 223);

                    CoilType _coilType = CoilType.MP_TESTER_MP_2;
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                    CommonHelper.IsSkip_testCase = false;
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(_coilType, true);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(false);
                    QIHelper.isFODWithNoLoadRamp = true;

                    // Forced RP mode 4 is switched on before the test mode starts and off only
                    // after Stop_Service. ValidateSubtest later searches the capture for RP
                    // packets with response value 4.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ForceRPPMode(true, 4);

                    ObjComm.StartTestCase((int)BSUTtestmode.ENHANCED_FOD_OPERATE_RESPONSE_SUPPRESS_MODE, (int)HIDSubcode.RESPONSE_SUPRESS, CoilType.MP_TESTER_MP_2, true);
                    // After the start come two operator interactions: Move_Coil_To_New_Position
                    // for MP_TESTER_MP_1, then Adjust_Coil for MP_TESTER_MP_2.
                    ObjComm.Pol_UserInteractions(TestAction.Move_Coil_To_New_Position, CoilType.MP_TESTER_MP_1, true);
                    ObjComm.Pol_UserInteractions(TestAction.Adjust_Coil, CoilType.MP_TESTER_MP_2, true);

                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(true, 15);

                    // Waits with the two-element status list from AddStatusMsgs; the messages
                    // gathered are then wrapped in a single helper tagged General.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.General, CoilType.MP_TESTER_MP_2));

                    ObjComm.Stop_Service(testCase.TestId);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ForceRPPMode(false, 4);            
                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.");
            }
            return bIsAbort;
        }

        public bool ValidateTest()
        {
            bool flag = false;
            try
            {
                // Only the first helper is validated, and ExecuteTestcase adds exactly one per
                // selected EPP run.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult mainTest = testCase.TestResultObject;
                    // An Error already on the main result is escalated to HardFail, and the
                    // subtests are skipped.
                    if (mainTest.TestResult == TestResult.Error)
                        mainTest.TestResult = TestResult.HardFail;
                    else
                        ValidateSubtest(mainTest, qIvalidationhelpers[0]);
                }
                else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.QI_Abort);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, including the one First() or Last() throws for a
                // phase with no messages, and flag is still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);

            }
            return flag;
        }

        /// <summary>
        /// Validates that the BSUT stays in power transfer and does not respond to RP/4 data packets.
        /// </summary>
        public bool ValidateSubtest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool flag = false;
            // T1 records whether a qualifying power transfer phase was found; T2 is only evaluated
            // and added when T1 passes.
            QITestResult _qiTestT1 = new QITestResult("TD_5_4_3_5 : Verify Power Transfer Phase", 1);
            QITestResult _qiTestT2 = new QITestResult("TD_5_4_3_5 : Verify Response of RP/4", 2);

            QIPhaseControl _qIPhaseControl = null;
            // Uses the first Power_Transfer_Mode phase whose last message starts more than 60
            // after its first. For example, start times 2.0 and 65.0 qualify with a span of 63,
            // while 2.0 and 61.0 do not with a span of 59.
            foreach (QIPhaseControl qIPhaseControl in qIvalidationhelper.QIPhaseControl)
            {
                if (qIPhaseControl.PhaseType == Phase_Type.Power_Transfer_Mode)
                {
                    if (qIPhaseControl.qIMsgs.Last().dStartTime - qIPhaseControl.qIMsgs.First().dStartTime > 60)
                    {
                        _qIPhaseControl = qIPhaseControl;
                        break;
                    }
                }
            }

            if (_qIPhaseControl != null)
            {
                _qiTestT1.UpdateTestResult(TestResult.PASS);
                _qiTestT1.UpdateTestDesc("BSUT entered into Power Transfer Phase");
                qITest.AddTest(_qiTestT1, true);

                // Of the phase's COMM_RP packets, only those whose RESPONSE_VALUE decodes to 4 are
                // kept.
                List<QIMsg> _qImsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(_qIPhaseControl.qIMsgs, MsgType.COMM_RP);
                List<QIMsg> qIMsglist = new List<QIMsg>();
                foreach (QIMsg qIMsgs in _qImsgs)
                {
                    QIMsgElement _qImsgele = ObjComm.objhelper.GetQIdecodedElement(qIMsgs.iMsgElements, MsgDecodedEnum.RESPONSE_VALUE);
                    if (_qImsgele != null && _qImsgele.DecodedVal == 4)
                    {
                        qIMsglist.Add(qIMsgs);

                        // The first RP/4 packet that gets a COMM_FLAG_FUNCTIONAL response marks T2
                        // as QI_Abort, with that response's index and timing, and the scan stops.
                        QIMsg _qImsg = ObjComm.objhelper.GetQImessageResponse(_qIPhaseControl.qIMsgs, qIMsgs, MsgDecodedEnum.COMM_FLAG_FUNCTIONAL);
                        if (_qImsg != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(_qiTestT2, _qImsg.GlobalPktIndex, _qImsg.dStartTime, _qImsg.dStopTime);
                            _qiTestT2.UpdateTestResult(TestResult.QI_Abort);
                            _qiTestT2.UpdateTestDesc("BSUT sent response for RP4 data packet at " + StaticHelpers.FormatTime(qIMsgs.dStartTime, Units.MILLI));
                            qITest.AddTest(_qiTestT2, true);
                            break;
                        }
                    }
                }

                // The QI_Abort check stops an already-added T2 from being overwritten with PASS
                // and added a second time. If RP/4 packets exist and none was answered, T2 passes.
                if (qIMsglist?.Count > 0)
                {
                    if (_qiTestT2.TestResult != TestResult.QI_Abort)
                    {
                        _qiTestT2.UpdateTestResult(TestResult.PASS);
                        _qiTestT2.UpdateTestDesc("BSUT didnot sent any response for RP4 data packets.");

                        qITest.AddTest(_qiTestT2, true);
                    }
                }
                else
                {
                    // No RP/4 packet in the phase means the stimulus was never sent, which is
                    // reported as QI_Abort rather than FAIL.
                    _qiTestT2.UpdateTestResult(TestResult.QI_Abort);
                    _qiTestT2.UpdateTestDesc("Tester failed to send RP4 data packets");

                    qITest.AddTest(_qiTestT2, true);
                }
            }
            else
            {
                // Without a qualifying phase, only T1 is added and no RP/4 check is made.
                _qiTestT1.UpdateTestResult(TestResult.QI_Abort);
                _qiTestT1.UpdateTestDesc("BSUT failed to stay in Power Transfer Phase for atleast 1 min.");
                qITest.AddTest(_qiTestT1, true);
            }

            return flag;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgList = new List<StatusMessageElement>();
            // The first expected message is a Power packet keyed on COMM_FLAG_FUNCTIONAL, entry 1.
            StatusMessageElement statusMessageElement3 = new StatusMessageElement(MsgType.Power, false, 1, MsgDecodedEnum.COMM_FLAG_FUNCTIONAL, null);
            statusMessageElement3.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMessageElement3.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsgList.Add(statusMessageElement3);

            // The second expected message is a COMM_RP packet, entry 2, so StatusMessage receives
            // a count of 2 to match the two elements.
            StatusMessageElement statusMessageElement4 = new StatusMessageElement(MsgType.COMM_RP, false, 2, MsgDecodedEnum.COMM_FLAG_FUNCTIONAL);
            statusMessageElement4.strReceivedExpData = "Tester sent RP packet.";
            statusMessageElement4.strNotreceivedExpData = "Tester yet to send RP packet, please adjust the coil";
            statusMsgList.Add(statusMessageElement4);
            return new StatusMessage(statusMsgList, 2);
        }
    }
}
