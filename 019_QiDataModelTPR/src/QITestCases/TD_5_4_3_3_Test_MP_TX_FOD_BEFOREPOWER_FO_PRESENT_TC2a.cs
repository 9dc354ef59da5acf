/*
 * Runs and grades a foreign-object check for EPP base stations using a TPR#MP3 coil. Before
 * capture, the received power offsets are chosen from CommonHelper.PotentialPowerValue, and the
 * tester is asked to negotiate guaranteed power from potential power. ExecuteTestcase must run
 * before ValidateTest, which grades element 0 of the qIvalidationhelpers list that ExecuteTestcase
 * fills. ValidateSubtest6 checks the Negotiation phase, the FOD status response, the SRQ/en packet
 * and the SRQ/en-to-received-power gap. Whenever the Negotiation phase is found, it also adds a
 * fifth child for the guaranteed power check, whatever the FOD checks found.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using LordeLix;


namespace QiDataModelTPR.QITestCases
{
    public class TD_5_4_3_3_Test_MP_TX_FOD_BEFOREPOWER_FO_PRESENT_TC2a : iTestCase
    {
        #region Public Members

        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest runs, since both dereference it
        /// for TestId, TestResultObject, TestCaseEnum and the measurement list.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Filled by the constructor from QI_TesterCommCfg.GetTesterCommCfgObject. All tester calls
        /// and trace searches in this class go through it.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        #endregion
        #region Private Members

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        #endregion

        /// <summary>
        /// Each selected run of ExecuteTestcase appends one captured message set. ValidateTest
        /// grades only element 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// constructor
        /// </summary>
        public TD_5_4_3_3_Test_MP_TX_FOD_BEFOREPOWER_FO_PRESENT_TC2a()
        {

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Starting from an empty list lets ValidateTest tell a run with no capture (Count 0)
            // from one with a capture.
            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            bool ret = false;

            // Non-EPP profiles are marked PASS without tester work. ValidateTest then sees an
            // empty list with PASS and keeps it.
            if (QIHelper._dutProfile == DutProfile.QiEPP)
            {
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                CoilType coil = CoilType.TPR010_MPP001_FO4;
                // If the test is not selected, nothing is captured, and ValidateTest later gives
                // WR_FAIL.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false,false);
                    // Both modal prompts wait for OK, so the coil and foreign object are placed
                    // before the tester is configured.
                    FWAppObj.FWHost.ShowMessage("Place TPR#MP3 Coil with FO#4(Fpositon = Offset_min) on base Station along with FOD#4 and click Ok.", "", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                    FWAppObj.FWHost.ShowMessage("Move the FO outwards 1mm to previous position until it enters negotiation phase and click Ok.", "", "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true, true);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                    // These are static QIHelper fields. They keep their values after this test
                    // case and are seen by any other code that reads them.
                    QIHelper.IsFODTestEnabled = false;
                    QIHelper.isFODWithNoLoadRamp = true;
                    ObjComm.StartTestCase(31, 1, coil, true);

                    // The offset list depends only on whether potential power is above 10. A value
                    // of exactly 10 takes the 470 branch. Each branch sends three equal offsets
                    // with three zero values.
                    if (CommonHelper.PotentialPowerValue > 10)
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 705, 705, 705 }, new List<double> { 0, 0, 0 });
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 470, 470, 470 }, new List<double> { 0, 0, 0 });
                    }
                    // Configured before HwCoilAction and capture, so the negotiation graded by
                    // child 5 happens inside the captured trace.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.negotiateGuarenteedPowerbasedonPotentialPower(true);

                    ObjComm.HwCoilAction(testCase.TestCaseEnum);
                    // The status list from AddStatusMsgs tells the operator whether the FOD status
                    // and SRQ/en packets have been seen during the capture.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Stores the captured messages with no subtest and no coil tag.
                    // ValidateSubtest6 reads their phases.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.NONE));
                }

                // Runs on both the selected and the unselected path, pairing with Start_Service.
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.");
            }
            return ret;
        }
        public bool ValidateTest()
        {
            bool ret = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testresult = testCase.TestResultObject;
                    // A result still at WR_NA becomes WR_SCRIPT_ERROR and no subtests are added.
                    if (testresult.TestResult == TestResult.WR_NA)
                        testresult.TestResult = TestResult.WR_SCRIPT_ERROR;
                    else
                        ValidateSubtest6(testresult, qIvalidationhelpers[0]);

                }
                else
                {
                    // An empty list with PASS is the non-EPP case and is kept. Otherwise the run
                    // is marked WR_FAIL.
                    if (testCase.TestResultObject.TestResult != TestResult.PASS)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.WR_FAIL);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged, not rethrown. Child results added before the exception remain on the
                // test result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);

            }
            return ret;

        }
        /// <param name="qitest">Input testresult object</param>
        /// <param name="qIvalidationhelper">Input qidalidationhelper object</param>
        public bool ValidateSubtest6(QiDataResultsModel.QITestResult qitest, QIvalidationhelper qIvalidationhelper)
        {
            // Creates five child results numbered 1 to 5. Children 2 to 4 form a chain in which a
            // missing packet stops the deeper checks. Child 5 runs after that chain whenever the
            // Negotiation phase exists. Returns false on every path.
            bool ret = false;

            QITestResult qItestChildchild0 = new QITestResult("TD_5_4_3_3 : Verify Negotiation phase", 1);
            QITestResult qItestChildchild1 = new QITestResult("TD_5_4_3_3 : Response for FOD Status packet", 2);
            QITestResult qItestChildchild2 = new QITestResult("TD_5_4_3_3 : Verify SRQ/en data packet", 3);
            QITestResult qItestChildchild3 = new QITestResult("TD_5_4_3_3 : Verify timing of power signal removal", 4);
            QITestResult qItestChildchild4 = new QITestResult("Verify Guaranteed Power is negotiated to potential power", 5);


            QIPhaseControl NegotiationPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 10, MsgType.NONE);
            if (NegotiationPhase != null)
            {
                qItestChildchild0.UpdateTestResult(TestResult.PASS);
                qitest.AddTest(qItestChildchild0, true);
                QIMsg FODstatus_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(NegotiationPhase, MsgType.foreignobjectstatuspacket, 1);
                if (FODstatus_pkt != null)
                {
                    QIMsg FODstatus_pkt_Resp = ObjComm.objhelper.GetQImessageResponse(NegotiationPhase.qIMsgs, FODstatus_pkt, MsgDecodedEnum.ID_ERROR);
                    if (FODstatus_pkt_Resp != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qItestChildchild1, FODstatus_pkt_Resp.GlobalPktIndex, FODstatus_pkt_Resp.dStartTime, FODstatus_pkt_Resp.dStopTime);

                        // A NAK response passes. Any other type gives WR_FAIL, but the SRQ/en and
                        // timing checks still run.
                        if (FODstatus_pkt_Resp.msgType == MsgType.ctrlerror_nak)
                        {
                            qItestChildchild1.UpdateTestDesc("Received response is NAK");
                            qItestChildchild1.UpdateTestResult(TestResult.PASS);
                            qitest.AddTest(qItestChildchild1, true);

                        }
                        else
                        {
                            qItestChildchild1.UpdateTestDesc("Received response is " + FODstatus_pkt_Resp.msgType.ToString());
                            qItestChildchild1.UpdateTestResult(TestResult.WR_FAIL);
                            qitest.AddTest(qItestChildchild1, true);
                        }
                        // With Measurement_Unit.Second, 0.03 is 30 ms. Example: SRQ/en at 2.000
                        // and received power at 2.025 give 0.025 and pass; 2.031 gives 0.031 and
                        // fails.
                        double TimeToStop = 0;
                        QIMsg qImsg32 = ObjComm.objhelper.GetExpectedQIMessage(NegotiationPhase.qIMsgs, MsgType.NegotiationEndPacket, MsgDecodedEnum.Neg, 0);
                        if (qImsg32 != null)
                        {
                            //Pass case
                            qItestChildchild2.UpdateTestResult(TestResult.PASS);
                            qItestChildchild2.UpdateTestDesc("SRQ/en data packet is observed at " + qImsg32.dStartTime.FormatTime(Units.MILLI));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qItestChildchild2, qImsg32.GlobalPktIndex, qImsg32.dStartTime, qImsg32.dStopTime);
                            qitest.AddTest(qItestChildchild2, true);
                            // Searches for a Transfer phase after the Negotiation phase index. The
                            // conditional below leaves the packet null when no such phase exists,
                            // so both gaps reach the same else branch.
                            QIPhaseControl TransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TRANSFER, NegotiationPhase.index);
                            QIMsg transmittreduceControlerror = TransferPhase != null ? ObjComm.objhelper.GetExpectedPacketfromPhase(TransferPhase, MsgType.receivedpowerpacket, 1) : null;
                            if (transmittreduceControlerror != null)
                            {
                                TimeToStop = transmittreduceControlerror.dStartTime - qImsg32.dStartTime;

                                // The comparison is strict, so exactly 0.03 is a FAIL.
                                if (TimeToStop < 0.03)
                                    qItestChildchild3.UpdateTestResult(TestResult.PASS);
                                else
                                    qItestChildchild3.UpdateTestResult(TestResult.FAIL);

                                qItestChildchild3.UpdateTestDesc("Tester removed power signal at " + TimeToStop.FormatTime(Units.MILLI));

                                // The index comes from the SRQ/en packet, and the two times are
                                // the received power start and the SRQ/en start.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qItestChildchild3, qImsg32.GlobalPktIndex, transmittreduceControlerror.dStartTime, qImsg32.dStartTime);
                                // Records T_removal as strings: the received power start time and
                                // the computed gap in seconds.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("T_removal", transmittreduceControlerror.dStartTime.ToString(), TimeToStop.ToString(), Measurement_Unit.Second, "None"));
                                qitest.AddTest(qItestChildchild3, true);
                            }
                            else
                            {
                                // No Transfer phase after Negotiation, or no received-power packet in it, is graded FAIL, not WR_FAIL.
                                qItestChildchild3.UpdateTestResult(TestResult.FAIL);
                                qItestChildchild3.UpdateTestDesc("BSUT failed to detach , Verify the setup and rerun");
                                qitest.AddTest(qItestChildchild3, true);
                            }
                        }
                        else
                        {
                            qItestChildchild2.UpdateTestDesc("Tester failed to send SRQ/en data packet , Verify the setup and rerun");
                            qItestChildchild2.UpdateTestResult(TestResult.WR_FAIL);
                            qitest.AddTest(qItestChildchild2, true);
                        }
                    }
                    else
                    {
                        qItestChildchild1.UpdateTestResult(TestResult.WR_FAIL);
                        qItestChildchild1.UpdateTestDesc("No response is observed for FOD status packet, Verify the setup and rerun.");
                        qitest.AddTest(qItestChildchild1, true);
                    }

                }
                else
                {
                    qItestChildchild1.UpdateTestResult(TestResult.WR_FAIL);
                    qItestChildchild1.UpdateTestDesc("Tester failed to send FOD status packet, Verify the setup and rerun.");
                    qitest.AddTest(qItestChildchild1, true);
                }

                // Grades child 5 against the Negotiation phase, even when the FOD status or SRQ/en
                // checks above failed or stopped early.
                ObjComm.objhelper.ValidateGuarenteedPowerNegotiatedtoPotentialPower(qItestChildchild4, NegotiationPhase);

                qitest.AddTest(qItestChildchild4, true);

            }
            else
            {

                qItestChildchild0.UpdateTestDesc("BSUT failed to complete Negotiaton phase, Verify the setup and rerun.");
                qItestChildchild0.UpdateTestResult(TestResult.WR_FAIL);
                qitest.AddTest(qItestChildchild0, true);
            }

            return ret;
        }
        /// <summary>
        /// Builds a new two-element status list on each call: the FOD status packet first, then the
        /// SRQ/en packet. Each element carries the operator messages for the seen and not-yet-seen
        /// cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> list = new List<StatusMessageElement>();
            StatusMessageElement returnAck1 = new StatusMessageElement(MsgType.foreignobjectstatuspacket, false, 1, MsgDecodedEnum.ID_ERROR);
            returnAck1.strReceivedExpData = "Tester sent FOD status data packet.";
            returnAck1.strNotreceivedExpData = "Tester yet to send FOD status data packet, please adjust the coil!";
            list.Add(returnAck1);
            StatusMessageElement returnAck2 = new StatusMessageElement(MsgType.NegotiationEndPacket, false, 2, MsgDecodedEnum.ID_ERROR);
            returnAck2.strReceivedExpData = "Tester sent SRQ/en data packet.";
            returnAck2.strNotreceivedExpData = "Tester yet to send SRQ/en data packet, please adjust the coil!";
            list.Add(returnAck2);
            StatusMessage msg = new StatusMessage(list, 2);
            return msg;
        }

    }
}
