/*
 * Runs the same power-transfer test flow as the Charge Status variant, but the tester loops an
 * optional Proprietary packet with header 0x18 and a randomised payload. ExecuteTestcase loads
 * that packet, starts the session, prompts the operator to place and remove the device, waits and
 * stores the captured trace. ValidateTest then checks the first stored trace. It confirms a
 * Control Error packet, counts the Proprietary packets, checks their timing against the Control
 * Error and spacing limits, and finally confirms that the decoded proprietary header is 0x18.
 * AddStatusMsgs supplies the identification and Proprietary prompts used during the wait.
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
    class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_002 : iTestCase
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
        /// ExecuteTestcase adds one entry per selected run, and ValidateTest checks only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_002()
        {
            // Every tester call in this class goes through the object obtained here.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool functionReturnValue = false;
            // Stop_Service at the end runs whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId);
            // An unselected case leaves qIvalidationhelpers empty, so the parameterless
            // ValidateTest reports FAIL.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> listQiPackets = new List<QiPacket>();

                QiPacket qiPacket0x18 = new QiPacket(5, 0, 0x18, 0x0, false, false); //Send optional proprietary 0x18 packet
                qiPacket0x18.payload = new List<byte>();
                // The header 0x18 here is the value that ValidateTest later expects in the decoded
                // PropHeader, so the two must match.
                qiPacket0x18.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x18));
                qiPacket0x18.PreambleCount = 0;
                // Only the header is fixed; the payload is randomised, and ValidateTest checks
                // only the header, not the payload bytes.
                qiPacket0x18.enableRandomPayload = true;

                listQiPackets.Add(qiPacket0x18);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // Loads the single Proprietary packet into the tester's loop list right after the
                // previous case's state is cleared.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.EPP, listQiPackets); // enable looping packets
                ObjComm.StartTestCase_V_1_3(6, CoilType.PTx, SectionID.Power_Transfer_Phase, false, false, null);
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.PTx);
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.PTx);
                // The wait uses the prompts from AddStatusMsgs to show whether identification and
                // a Proprietary packet have been seen.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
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
                // The overload fills TestResultObject, and the next line re-applies the overall
                // result that object holds afterwards.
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

            // These sub-results are built before the try, but they reach qITest only through the
            // AddTest calls inside it. A throw before those calls therefore leaves qITest without
            // them.
            QITestResult tstSt_Prop18 = new QITestResult("TD_8_4_6 : Verify Proprietary/1e Packet", 1); // Send optional proprietary packet and verify
            QITestResult tstSt_PwrCon = new QITestResult("TD_8_4_6 : Verify Control Error Packet", 2);
            QITestResult tstSt_PwrCon_1e = new QITestResult("TD_8_4_6 : Measure timing of Proprietary packet ", 3);

            try
            {
                // Looks for the power-transfer phase that contains a Proprietary packet. When none
                // is found, only the Control Error sub-result is added, as FAIL.
                QIPhaseControl power_transfer_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Proprietary);
                if (power_transfer_phase != null)
                {
                    var last_Cont_Error = ObjComm.objhelper.GetExpectedPacketfromPhase(power_transfer_phase, MsgType.Control_Error);
                    if (last_Cont_Error != null)
                    {
                        tstSt_PwrCon.Map_TestResult_Index_Timing(last_Cont_Error.GlobalPktIndex, last_Cont_Error.dStartTime, last_Cont_Error.dStartTime);
                        tstSt_PwrCon.UpdateTestResult(TestResult.PASS);
                        var trnsmtd_1e = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(power_transfer_phase.qIMsgs, MsgType.Proprietary);
                        // Five or more Proprietary packets give PASS and fewer give Warning. The
                        // header check further down can override this verdict.
                        if (trnsmtd_1e.Count >= 5)
                        {
                            tstSt_Prop18.UpdateTestResult(TestResult.PASS);
                            tstSt_Prop18.Map_TestResult_Index_Timing(trnsmtd_1e.First().GlobalPktIndex, trnsmtd_1e.First().dStartTime, trnsmtd_1e.First().dStartTime);
                        }
                        else
                        { tstSt_Prop18.UpdateTestResult(TestResult.Warning); }
                        tstSt_Prop18.UpdateTestDesc("Tester sent " + trnsmtd_1e.Count.ToString() + " PROP packets");

                        var trnsmtd_1e_optional = ObjComm.objhelper.GetExpectedPacketfromPhase(power_transfer_phase, MsgType.Proprietary);
                        if (trnsmtd_1e_optional != null)
                        {
                            // Both bounds are strict. For example, a Control Error at 4.00 gives
                            // limits of 6.00 to 12.00, so a Proprietary packet at 6.00 fails and
                            // one at 9.00 passes.
                            if (trnsmtd_1e_optional.dStartTime < (last_Cont_Error.dStartTime + 8.00d) &&
                                trnsmtd_1e_optional.dStartTime > (last_Cont_Error.dStartTime + 2.00d))
                            { tstSt_PwrCon_1e.UpdateTestResult(TestResult.PASS); }
                            else
                            { tstSt_PwrCon_1e.UpdateTestResult(TestResult.FAIL); }
                            tstSt_PwrCon_1e.UpdateTestDesc("Tester sent Proprietary/1e packet at " + StaticHelpers.FormatTime(trnsmtd_1e_optional.dStartTime) +
                                " Limits[ " + StaticHelpers.FormatTime(last_Cont_Error.dStartTime + 2.00d) + "~" + StaticHelpers.FormatTime(last_Cont_Error.dStartTime + 8.00d) + " ]");

                            var trnsmtd_1e_P = power_transfer_phase.qIMsgs.FindAll(x => x.msgType == MsgType.Proprietary);
                            // Checks the spacing of every Proprietary packet in the phase against
                            // 5000 and 3000 on the same timing sub-result that the window check
                            // has just set.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(tstSt_PwrCon_1e, trnsmtd_1e_P, 5000d, 3000d);

                            // The header is read from the decoded elements of the packet that was
                            // timed. An exception here is caught below, and then none of the three
                            // sub-results is added.
                            var Prop_Header = ObjComm.objhelper.GetQIdecodedElement(trnsmtd_1e_optional.iMsgElements, MsgDecodedEnum.PropHeader);
                            // This verdict replaces the count-based one, including its
                            // description. For example, three packets first give Warning with
                            // "Tester sent 3 PROP packets", and a 0x18 header then turns that into
                            // PASS with the send time.
                            if (Prop_Header.ParamValue == 0x18)
                            {
                                tstSt_Prop18.UpdateTestResult(TestResult.PASS);
                                tstSt_Prop18.UpdateTestDesc("Tester sent " + trnsmtd_1e_optional.msgType.ToString() + " at " + StaticHelpers.FormatTime(trnsmtd_1e_optional.dStartTime));
                            }
                            else
                            {
                                tstSt_Prop18.UpdateTestResult(TestResult.FAIL);
                                tstSt_Prop18.UpdateTestDesc("Tester unable to send Prop 0x18 data packet");
                            }
                        }
                        else
                        {
                            // When no Proprietary packet is returned, the header check is skipped,
                            // so the first sub-result keeps its count-based verdict.
                            tstSt_PwrCon_1e.UpdateTestResult(TestResult.FAIL);
                            tstSt_PwrCon_1e.UpdateTestDesc("Tester failed to send Proprietary Packet .");
                        }
                        // The order of the AddTest calls sets the report order: Proprietary,
                        // Control Error, then timing.
                        qITest.AddTest(tstSt_Prop18);
                        qITest.AddTest(tstSt_PwrCon);
                        qITest.AddTest(tstSt_PwrCon_1e);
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
                    tstSt_PwrCon.UpdateTestDesc("BSUT could not enter into Power transfer phase with 5 Prop 0x18 packets.");
                    tstSt_PwrCon.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(tstSt_PwrCon);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and the method returns its initial false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{testCase.TestId} --> ValidateTest()" + ex);
            }
            return functionReturnValue;
        }
        public StatusMessage AddStatusMsgs()
        {
            // Identification comes first and Proprietary second, and each prompt carries text for
            // its received and not-yet-received states.
            var statusmsgs = new List<StatusMessageElement>();
            statusmsgs.Add(new StatusMessageElement(MsgType.Identification, false, 1)
            { strReceivedExpData = "Tester establishes Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!" });

            statusmsgs.Add(new StatusMessageElement(MsgType.Proprietary, false, 2)
            { strReceivedExpData = "Tester sent Proprietary data packet.", strNotreceivedExpData = "Tester yet to send Proprietary data packet, please adjust the coil!" });
            return new StatusMessage(statusmsgs, 2);
        }
    }
}
