/*
 * Runs a tester-side power-transfer test in which the tester loops an optional Charge Status
 * packet carrying the byte 50, and then checks the captured trace. ExecuteTestcase must run first.
 * It loads the looping packet, starts the session, prompts the operator to place and remove the
 * device, waits for messages and stores the captured trace as a QIvalidationhelper. ValidateTest
 * then reads the first stored helper and fills up to three sub-results: the Control Error packet,
 * the Charge Status count and content, and the Charge Status timing relative to that Control
 * Error. AddStatusMsgs supplies the prompts shown during the wait.
 */
#region Library Headers 
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
#endregion

#region Project Headers
using TelroTra;
#endregion

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        public TestCaseDetails testCase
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
        /// ExecuteTestcase adds one entry per selected run, but ValidateTest reads only index 0. A
        /// second run on the same instance therefore adds an entry that is never checked.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_001()
        {
            // Every tester call in this class goes through the object obtained here.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool functionReturnValue = false;
            // Start_Service and Stop_Service bracket the run, and Stop_Service is reached whether
            // or not the case is selected.
            ObjComm.Start_Service(testCase.TestId);
            // An unselected case captures nothing and leaves qIvalidationhelpers empty, so the
            // parameterless ValidateTest reports FAIL with the setup message.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> listQiPackets = new List<QiPacket>();

                QiPacket qiPacket0x5 = new QiPacket(5, 0, 0x05, 0x0, false, false); //Send Optional CHS packet
                qiPacket0x5.payload = new List<byte>();
                // ValidateTest later passes 50 to VerifyChargeStatusPacket as the expected value,
                // so this byte and that argument must change together.
                qiPacket0x5.payload.Add(50);
                qiPacket0x5.PreambleCount = 0;


                listQiPackets.Add(qiPacket0x5);

                // Clears what the previous test case left on the tester before the new loop list
                // is loaded.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.EPP, listQiPackets); // enable looping packets
                ObjComm.StartTestCase_V_1_3(6, CoilType.PTx, SectionID.Power_Transfer_Phase, false, false, null);
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.PTx);
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.PTx);
                // The wait uses the prompts from AddStatusMsgs to tell the operator whether
                // identification and a Charge Status packet have been seen yet.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The messages gathered after the wait become the single entry that ValidateTest
                // checks.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTX_WPT_0x08_4_1_Pkt, CoilType.PTx));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return functionReturnValue;
        }

        public bool ValidateTest()
        {
            bool functionReturnValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // The overload writes its sub-results into TestResultObject, and the next line
                // re-applies whatever overall result that object holds afterwards.
                functionReturnValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return functionReturnValue;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool functionReturnValue = false;
            try
            {
                // The sub-results are numbered 1 to 3 and are attached to qITest only at the end
                // of each branch, so an exception before that point leaves qITest without any of
                // them.
                QITestResult tstSt_CHS = new QITestResult("TD_8_4_6 : Verify Charge Status Packet", 1); // Send Optional CHS Packet and verify
                QITestResult tstSt_PwrCon = new QITestResult("TD_8_4_6 : Verify Control Error Packet", 2);
                QITestResult tstSt_PwrConCHS = new QITestResult("TD_8_4_6 : Measure timing of CHS packet ", 3);

                // Looks for the power-transfer phase that contains Charge Status. When none is
                // found, only the Control Error sub-result is reported, as FAIL with the phase
                // message.
                QIPhaseControl power_transfer_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Charge_Status);
                if (power_transfer_phase != null)
                {
                    var last_Cont_Error = ObjComm.objhelper.GetExpectedPacketfromPhase(power_transfer_phase, MsgType.Control_Error);
                    if (last_Cont_Error != null)
                    {
                        tstSt_PwrCon.UpdateTestResult(TestResult.PASS);
                        tstSt_PwrCon.Map_TestResult_Index_Timing(last_Cont_Error.GlobalPktIndex, last_Cont_Error.dStartTime, last_Cont_Error.dStartTime);
                        var trnsmtd_CHS = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(power_transfer_phase.qIMsgs, MsgType.Charge_Status);
                        // Five or more Charge Status packets pass, and fewer give Warning rather
                        // than FAIL. Either way, the count is then written into the description.
                        if (trnsmtd_CHS.Count >= 5)
                        {
                            tstSt_CHS.UpdateTestResult(TestResult.PASS);
                            tstSt_CHS.Map_TestResult_Index_Timing(trnsmtd_CHS.First().GlobalPktIndex, trnsmtd_CHS.First().dStartTime, trnsmtd_CHS.First().dStartTime);
                        }
                        else
                        { tstSt_CHS.UpdateTestResult(TestResult.Warning); }
                        tstSt_CHS.UpdateTestDesc("Tester sent " + trnsmtd_CHS.Count.ToString() + " CHS packets");

                        var trnsmtd_CHS_optional = ObjComm.objhelper.GetExpectedPacketfromPhase(power_transfer_phase, MsgType.Charge_Status);
                        if (trnsmtd_CHS_optional != null)
                        {
                            // Checks the packet's content against 50, the byte that
                            // ExecuteTestcase loops.
                            ObjComm.objhelper.VerifyChargeStatusPacket(tstSt_CHS, trnsmtd_CHS_optional, 50);

                            // Both bounds are strict. For example, a Control Error at 10.00 gives
                            // limits of 12.00 to 18.00, so a Charge Status at 15.00 passes while
                            // one at exactly 12.00 or 18.00 fails.
                            if (trnsmtd_CHS_optional.dStartTime < (last_Cont_Error.dStartTime + 8.00d) &&
                                trnsmtd_CHS_optional.dStartTime > (last_Cont_Error.dStartTime + 2.00d))
                            { tstSt_PwrConCHS.UpdateTestResult(TestResult.PASS); }
                            else
                            { tstSt_PwrConCHS.UpdateTestResult(TestResult.FAIL); }
                            tstSt_PwrConCHS.UpdateTestDesc("Tester sent CHS packet at " + StaticHelpers.FormatTime(trnsmtd_CHS_optional.dStartTime) +
                                " Limits[ " + StaticHelpers.FormatTime(last_Cont_Error.dStartTime + 2.00d) + "~" + StaticHelpers.FormatTime(last_Cont_Error.dStartTime + 8.00d) + " ]");

                            var trnsmtd_CHS_P = power_transfer_phase.qIMsgs.FindAll(x => x.msgType == MsgType.Charge_Status);
                            // Checks the spacing of every Charge Status packet in the phase
                            // against 5000 and 3000 on the same timing sub-result that the window
                            // check has just set.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(tstSt_PwrConCHS, trnsmtd_CHS_P, 5000d, 3000d);
                        }
                        else
                        {
                            tstSt_PwrConCHS.UpdateTestResult(TestResult.FAIL);
                            tstSt_PwrConCHS.UpdateTestDesc("Tester failed to send Charge Status Packet .");
                        }
                        // The order of the AddTest calls sets the report order: Charge Status,
                        // Control Error, then timing.
                        qITest.AddTest(tstSt_CHS);
                        qITest.AddTest(tstSt_PwrCon);
                        qITest.AddTest(tstSt_PwrConCHS);
                    }
                    else
                    {
                        tstSt_PwrCon.UpdateTestResult(TestResult.FAIL);
                        tstSt_PwrCon.UpdateTestDesc("Tester failed to send Control error Packet .");
                        qITest.AddTest(tstSt_PwrCon);
                    }
                }
                else
                {
                    tstSt_PwrCon.UpdateTestDesc("BSUT could not enter into Power transfer phase with 5 CHS packets.");
                    tstSt_PwrCon.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(tstSt_PwrCon);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the method still returns its initial false and
                // qITest keeps only what was added before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{testCase.TestId} --> ValidateTest()" + ex);
            }
            return functionReturnValue;
        }
        public StatusMessage AddStatusMsgs()
        {
            // Two prompts in sequence, identification first and then Charge Status, each with text
            // for its received and not-yet-received states.
            var statusmsgs = new List<StatusMessageElement>();
            statusmsgs.Add(new StatusMessageElement(MsgType.Identification, false, 1)
            { strReceivedExpData = "Tester establishes Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!" });

            statusmsgs.Add(new StatusMessageElement(MsgType.Charge_Status, false, 2)
            { strReceivedExpData = "Tester sent CHS data packet.", strNotreceivedExpData = "Tester yet to send CHS data packet, please adjust the coil!" });
            return new StatusMessage(statusmsgs, 2);
        }
    }
}
