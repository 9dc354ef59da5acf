/*
 * Runs one MPP power-transfer test on reference coil A11 and grades the captured Qi traffic into
 * six sub-results. ExecuteTestcase must run first: it starts the tester service, starts the case,
 * issues the coil and power-transfer prompts, waits for messages and stores one capture in
 * qIvalidationhelpers. ValidateTest then passes the first capture to ValidateSubtest.
 * ValidateSubtest finds phases by index in QIPhaseControl: the power transfer phase holding
 * control error packets, the last two identification phases that carry an XID packet, and the
 * shutdown and ping phases after the earlier one. A missing phase or packet marks the matching
 * sub-result as run incomplete instead of failing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{
    /// <summary>
    /// Both ExecuteTestcase and ValidateTest read testCase without a null check, so the caller must
    /// set testCase before calling either one.
    /// </summary>
    public class TD_1_10_4_12_MPP_PTX_CPX_POW_ADVERISE_MPP_SUPPORT : iTestCase
    {
        /// <summary>
        /// Set from GetTesterCommCfgObject in the constructor; every tester command and every MPP
        /// helper lookup in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase, with one entry per run. ValidateTest grades only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// The capture list starts empty, so ValidateTest reports an incomplete run if
        /// ExecuteTestcase captured nothing.
        /// </summary>
        public TD_1_10_4_12_MPP_PTX_CPX_POW_ADVERISE_MPP_SUPPORT()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Stop_Service runs on both the selected and the unselected path, so every Start_Service
        /// call here is matched by a stop.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bResult = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 0xDF);//<0xDF> = 1101.1111 binary 

            // An unselected case skips the whole stimulus and leaves qIvalidationhelpers empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.aReferenceA11;

                // Starts MPP case 12 in the power transfer phase with the chosen coil before any
                // user prompt is issued.
                ObjComm.startTestCase_MPP(12, coilType, MPP_TestCase_Phase.Power_Transfer_Phase, true, true, null);

                // The coupling-coil prompt comes before the power-transfer prompt, and both use
                // the same A11 coil type as the start call.
                ObjComm.Pol_UserInteractions(TestAction.SetCouplingCoilA11, CoilType.aReferenceA11, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.StartPowerTransfer, coilType, true, true, false);

                // The snapshot below is taken only after this wait. The firmware message update
                // count is passed as the starting point.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage());
                // All updated messages go into a single helper tagged with the Unknown compliance
                // subtest. ValidateSubtest later reads its QIPhaseControl, qIMsgs and
                // FWassersionMsgs.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Unknown, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bResult;
        }

        /// <summary>
        /// Grades the first capture. With no capture, the whole case is marked run incomplete and
        /// given a setup hint.
        /// </summary>
        public bool ValidateTest()
        {
            bool bResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Pushes the aggregate result that the sub-results left on the result object back
                // through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TestRunIncomplete);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
            }
            return bResult;
        }

        /// <summary>
        /// Finds phases only by index order in QIPhaseControl and adds each sub-result it reaches
        /// to testobj. Which sub-results get added depends on how far the phase search gets.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bResult = false;

            // All six result objects are built before any search, so each failure branch below can
            // annotate whichever one applies.
            QITestResult objTestResult1 = new QITestResult("TD_1_10_4_12 : Verify ID and XID packets at 128kHz sequence", 1);
            QITestResult objTestResult2 = new QITestResult("TD_1_10_4_12 : Verify ID and XID packets at 360kHz sequence", 2);

            // objTestResult3 covers the shutdown and re-ping after the earlier identification
            // phase. objTestResult4 to objTestResult6 cover the power transfer phase.
            QITestResult objTestResult3 = new QITestResult("TD_1_10_4_12 : Verify PTX remove power signal and reping at 360KHz", 2);
            
            QITestResult objTestResult4 = new QITestResult("TD_1_10_4_12 : Verify power stability", 2);
            QITestResult objTestResult5 = new QITestResult("TD_1_10_4_12 : Verify target load", 7);
            QITestResult objTestResult6 = new QITestResult("TD_1_10_4_12 : Verify power transfer phase MPP_ACK response", 3);
           
            try
            {
                // With no phase records nothing can be located, so only objTestResult1 is
                // reported, as incomplete.
                if (QiPktData.QIPhaseControl.Count > 0)
                {
                    int qIPhase_ID_360 = 0;
                    //GetTPphase
                    var PT_Phase_1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Control_Error, 0);
                    // PT_Phase_1 is the power transfer phase holding a control error packet,
                    // searched from phase index 0. If it is missing, the last phase index is used,
                    // so the identification searches below span the whole capture.
                    int ptPhase_index = ((PT_Phase_1 != null) ? PT_Phase_1.index : QiPktData.QIPhaseControl.Last().index);

                    // This is the latest identification phase with an XID packet at or before the
                    // power transfer phase. Despite its name, objTestResult2 grades it as the 360
                    // kHz sequence.
                    var QIPhase_ID_128 = QiPktData.QIPhaseControl.FindLast(x => x.index <= ptPhase_index && x.PhaseType == Phase_Type.Identification_And_Configuration_Phase && x.qIMsgs.Find(y => y.msgType == MsgType.VendorSpecificXIDPacket) != null);
                    // This index is the exclusive upper bound for the earlier-phase search on the
                    // next line.
                    qIPhase_ID_360 = ((QIPhase_ID_128 != null) ? QIPhase_ID_128.index : QiPktData.QIPhaseControl.Last().index);

                    // This is the nearest earlier identification phase with an XID packet, graded
                    // as the 128 kHz sequence. Example: identification phases at indices 2 and 6
                    // and power transfer at 9 give 6 as QIPhase_ID_128 and 2 as PT_Phase_1_BF360.
                    var PT_Phase_1_BF360 = QiPktData.QIPhaseControl.FindLast(x => x.index < qIPhase_ID_360 && x.PhaseType == Phase_Type.Identification_And_Configuration_Phase && x.qIMsgs.Find(y => y.msgType == MsgType.VendorSpecificXIDPacket) != null);
                    // If only one phase qualifies, it moves into the earlier slot and the later
                    // slot is cleared. That single phase is then graded as the 128 kHz sequence,
                    // and objTestResult2 reports the 360 kHz phase as not found.
                    if (PT_Phase_1_BF360 == null)
                    {
                        PT_Phase_1_BF360 = QIPhase_ID_128;
                        QIPhase_ID_128 = null;
                    }
                    if (PT_Phase_1_BF360 != null)
                    {
                        // The identification packet is located by its MinOpFSK field.
                        var ID_0xFF6 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PT_Phase_1_BF360.qIMsgs, MsgType.Identification, MsgDecodedEnum.MinOpFSK, -1);
                        if (ID_0xFF6 != null)
                        {
                            // These identification and XID arguments match the ones used for
                            // objTestResult2, so both sequences are held to the same packet
                            // expectations.
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(objTestResult1, ID_0xFF6, 2, 0, -1, 1, -1, -1);

                            var XID_0xFEA = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PT_Phase_1_BF360.qIMsgs, MsgType.VendorSpecificXIDPacket, MsgDecodedEnum.VID, 1);
                            if (XID_0xFEA != null)
                            {
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(objTestResult1, XID_0xFEA, 0xFE, 1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                            }
                            else
                            {
                                objTestResult1.UpdateTestResult(TestResult.TestRunIncomplete);
                                objTestResult1.UpdateTestDesc("Tester did not send XID packet, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            objTestResult1.UpdateTestResult(TestResult.TestRunIncomplete);
                            objTestResult1.UpdateTestDesc("Tester did not send identification packet, verify setup and rerun.");
                        }
                        // The mapping spans the phase's first message start to its last message
                        // stop. The message list is not empty, because the phase was chosen for
                        // containing an XID packet.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(objTestResult1, PT_Phase_1_BF360.qIMsgs.First().GlobalPktIndex, PT_Phase_1_BF360.qIMsgs.First().dStartTime, PT_Phase_1_BF360.qIMsgs.Last().dStopTime);
                        testobj.AddTest(objTestResult1, true);

                        // The shutdown phase must follow the earlier identification phase and
                        // carry MPPSER_0xFE2. The ping phase must follow that shutdown and carry
                        // MPPSER_0xFE1. Only both together give PASS.
                        var PHTransfer_BF360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.ShutDownPhase, PT_Phase_1_BF360.index, 0, MsgType.MPPSER_0xFE2, 0);
                        if(PHTransfer_BF360 != null)
                        {
                            var PingAt360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Ping_Phase, PHTransfer_BF360.index, 0, MsgType.MPPSER_0xFE1, 0);
                            if (PingAt360 != null)
                            {
                                objTestResult3.UpdateTestResult(TestResult.PASS);
                                objTestResult3.UpdateTestDesc("PTx removed Power signal and reping at 360KHz");
                                // The evidence window runs from the shutdown phase's first message
                                // start to the ping phase's first message stop.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(objTestResult3, PHTransfer_BF360.qIMsgs.First().GlobalPktIndex, PHTransfer_BF360.qIMsgs.First().dStartTime, PingAt360.qIMsgs.First().dStopTime);
                            }
                            else
                            {
                                objTestResult3.UpdateTestDesc("PTx is failed to reping in 360KHz, verify setup and rerun");
                                objTestResult3.UpdateTestResult(TestResult.TestRunIncomplete);
                            }
                        }
                        else
                        {
                            objTestResult3.UpdateTestDesc("PTx is failed to remove Power signal, verify setup and rerun");
                            objTestResult3.UpdateTestResult(TestResult.TestRunIncomplete);
                        }
                        testobj.AddTest(objTestResult3, true);
                    }
                    else
                    {
                        objTestResult1.UpdateTestResult(TestResult.TestRunIncomplete);
                        objTestResult1.UpdateTestDesc("BSUT did not enter identification and configuration phase, verify setup and rerun.");
                        testobj.AddTest(objTestResult1, true);
                    }
                    // Reached only when two qualifying identification phases exist; see the slot
                    // swap above.
                    if (QIPhase_ID_128 != null)
                    {
                        var ID_0xFF6 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIPhase_ID_128.qIMsgs, MsgType.Identification, MsgDecodedEnum.MinOpFSK, -1);
                        if (ID_0xFF6 != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(objTestResult2, ID_0xFF6, 2, 0, -1, 1, -1, -1);
                            var XID_0xFEA = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIPhase_ID_128.qIMsgs, MsgType.VendorSpecificXIDPacket, MsgDecodedEnum.VID, 1);
                            if (XID_0xFEA != null)
                            {
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(objTestResult2, XID_0xFEA, 0xFE, 1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);


                                // The hold-off packet is searched inside the same identification
                                // phase. If it lacks a T_phch element, objTestResult2 keeps
                                // whatever state the identification and XID checks left.
                                var PCH3 = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(QIPhase_ID_128, MsgType.Power_Control_Hold_off, 1);
                                if (PCH3 != null)
                                {
                                    var T_phch =  PCH3.iMsgElements.GetMsgElement(MsgDecodedEnum.T_phch);
                                    if (T_phch != null)
                                    {
                                        // PASS needs a decoded value of exactly 20. Any other
                                        // value is run incomplete, and the description reports the
                                        // value in ms either way.
                                        if(T_phch.DecodedVal ==20)
                                            objTestResult2.UpdateTestResult(TestResult.PASS);
                                        else
                                            objTestResult2.UpdateTestResult(TestResult.TestRunIncomplete);
                                        objTestResult2.UpdateTestDesc(String.Format(" PRX PCH off value {0}ms.", T_phch.DecodedVal));
                                    }

                                }
                                else
                                {
                                    objTestResult2.UpdateTestResult(TestResult.TestRunIncomplete);
                                    objTestResult2.UpdateTestDesc("PCH packet was not sent in Identification phase, verify setup and rerun.");
                                }
                            }
                            else
                            {
                                objTestResult2.UpdateTestResult(TestResult.TestRunIncomplete);
                                objTestResult2.UpdateTestDesc("XID packet was not found in 360kHz sequence, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            objTestResult2.UpdateTestResult(TestResult.TestRunIncomplete);
                            objTestResult2.UpdateTestDesc("Identification packet was not found in 360kHz sequence, verify setup and rerun.");
                        }
                        // The mapping covers the whole later identification phase, whichever check
                        // ended the grading.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(objTestResult2, QIPhase_ID_128.qIMsgs.First().GlobalPktIndex, QIPhase_ID_128.qIMsgs.First().dStartTime, QIPhase_ID_128.qIMsgs.Last().dStopTime);
                        testobj.AddTest(objTestResult2, true);
                    }
                    else
                    {
                        objTestResult2.UpdateTestResult(TestResult.TestRunIncomplete);
                        objTestResult2.UpdateTestDesc("Identification phase in 360kHz sequence was not found, verify setup and rerun.");
                        testobj.AddTest(objTestResult2, true);
                    }
                    // The power transfer checks need the real PT_Phase_1, not the fallback index
                    // used for the identification searches.
                    if (PT_Phase_1 != null)
                    {
                        // loadRampEnd is the last InternalVarControlLoopValue firmware assertion
                        // whose message index lies strictly between the first and last message of
                        // the power transfer phase. Both bounds are exclusive.
                        var loadRampEnd = QiPktData.FWassersionMsgs.FindLast(x => x.iMsgInd > PT_Phase_1.qIMsgs.First().iMsgInd && x.msgType == CustomFWMessages.InternalVarControlLoopValue && x.iMsgInd < PT_Phase_1.qIMsgs.Last().iMsgInd);
                        if (loadRampEnd != null)
                        {
                            // ce_ideal is the first XCEnIdealAssertion after loadRampEnd. The
                            // search covers all firmware assertions and has no upper bound.
                            var ce_ideal = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > loadRampEnd.iMsgInd && x.msgType == CustomFWMessages.XCEnIdealAssertion);
                            if (ce_ideal != null)
                            {
                            
                                objTestResult4.UpdateTestResult(TestResult.PASS);
                                // The stabilization time shown is the assertion's start time,
                                // formatted in milliseconds.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(objTestResult4, ce_ideal, "Power stabilized at " + StaticHelpers.FormatTime(ce_ideal.dStartTime, Units.MILLI) + ".");
                                testobj.AddTest(objTestResult4, true);

                                // The last control error packet before the ideal assertion anchors
                                // the load check.
                                var lastCepkt = ObjComm.obj_MPPhelper.Get_CEpkt_before_xcevIdealAssertion(PT_Phase_1.qIMsgs, ce_ideal);
                                if (lastCepkt != null)
                                {
                                    double valTX = 0;
                                    double valRX = 0;
                                    double granularity = 0;
                                    double timeMSG = 0;
                                    double duration = 0;
                                    // The stable rectified values are read from that packet's
                                    // start time. Only granularity, timeMSG and duration are used
                                    // below.
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(lastCepkt.dStartTime, out valTX, out valRX, out granularity, out timeMSG, out duration, "");

                                    double min, max;
                                    // A tolerance of 5 and 5 yields min and max. Only min is
                                    // compared.
                                    ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out min, out max);
                                    // The comparison is strict, so granularity equal to min gives
                                    // run incomplete.
                                    objTestResult5.UpdateTestResult(granularity > min ? TestResult.PASS : TestResult.TestRunIncomplete);
                                    // The evidence window runs from timeMSG to timeMSG plus
                                    // duration, with the text chosen by the result just set.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(objTestResult5, lastCepkt.GlobalPktIndex, timeMSG, timeMSG + duration, (objTestResult5.TestResult == TestResult.PASS  ?  "Target load is reached" : "Target load is not reached") + " at " + StaticHelpers.FormatTime(timeMSG, Units.MILLI));
                                }
                                else
                                {
                                    objTestResult5.UpdateTestDesc("CE packet was not found before Power stabilises");
                                    objTestResult5.UpdateTestResult(TestResult.TestRunIncomplete);
                                }
                                testobj.AddTest(objTestResult5, true);

                                // These are the control error packets of the power transfer phase
                                // up to and including the ideal assertion's message index.
                                var AllCEMsg = PT_Phase_1.qIMsgs.FindAll(x => x.msgType == MsgType.Control_Error && x.iMsgInd <= ce_ideal.iMsgInd);
                                List<QIMsg> CEpackets = new List<QIMsg>();
                                // CEpackets are the MPP-category messages strictly between the
                                // first and last control error packet. With fewer than two control
                                // error packets this range is empty.
                                if(AllCEMsg.Count > 0)
                                    CEpackets = PT_Phase_1.qIMsgs.FindAll(x => x.iMsgInd > AllCEMsg.First().iMsgInd && x.iMsgInd < AllCEMsg.Last().iMsgInd && x.msgCategory == MsgCategory.MPP);

                                // CEpackets can only have entries when AllCEMsg does, so the ratio
                                // below never divides by zero.
                                if (CEpackets.Count > 0)
                                {
                                    // The match percentage is based on the absolute count gap, so
                                    // extra MPP messages lower it as much as missing ones.
                                    // Example: 40 control error and 39 MPP messages give 97.5; 40
                                    // and 36 give 90.
                                    var perPktMatch = 100 - (System.Math.Abs(AllCEMsg.Count - CEpackets.Count) / (double)AllCEMsg.Count) * 100;
                                    // Below 95 percent is the only FAIL outcome in this method.
                                    // Missing data gives run incomplete instead.
                                    if (perPktMatch < 95)
                                    {
                                        objTestResult6.UpdateTestResult(TestResult.FAIL);
                                        objTestResult6.UpdateTestDesc("the Power Transmitter Product unable to continuously advertise FSK MPP Pattern after CE packets");
                                    }
                                    else
                                    {
                                        objTestResult6.UpdateTestResult(TestResult.PASS);
                                        objTestResult6.UpdateTestDesc("the Power Transmitter Product advertise FSK MPP Pattern after CE packets");
                                    }
                                }
                                else
                                {
                                    objTestResult6.UpdateTestResult(TestResult.TestRunIncomplete);
                                    objTestResult6.UpdateTestDesc("CE packets with FSK MPP Pattern was not found in power transfer phase, verify setup and rerun.");

                                }
                                testobj.AddTest(objTestResult6, true);
                            }
                            else
                            {
                                objTestResult4.UpdateTestResult(TestResult.TestRunIncomplete);
                                objTestResult4.UpdateTestDesc("Power control did not stabilize, verify setup and rerun.");
                                testobj.AddTest(objTestResult4, true);
                            }
                        }
                        else
                        {
                            objTestResult4.UpdateTestResult(TestResult.TestRunIncomplete);
                            objTestResult4.UpdateTestDesc("Target load was not reached, verify setup and rerun.");
                            testobj.AddTest(objTestResult4, true);
                        }

                    }
                    else
                    {
                        objTestResult4.UpdateTestResult(TestResult.TestRunIncomplete);
                        objTestResult4.UpdateTestDesc("BSUT did not enter power transfer phase, verify setup and rerun.");
                        testobj.AddTest(objTestResult4, true);
                    }
                }
                else
                {
                    objTestResult1.UpdateTestResult(TestResult.TestRunIncomplete);
                    objTestResult1.UpdateTestDesc("Expected packets were not found, verify setup and rerun");
                    testobj.AddTest(objTestResult1, true);
                }
            }
            catch(Exception  exc)
            {
                // A thrown exception is logged with the test id. Sub-results added before the
                // throw stay on testobj, and the method returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + exc);
            }
            return bResult;
        }
    }
}
