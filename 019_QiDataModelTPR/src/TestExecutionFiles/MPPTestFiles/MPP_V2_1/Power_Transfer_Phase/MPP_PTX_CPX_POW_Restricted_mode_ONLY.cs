/*
 * Runs one MPP power-transfer compliance case and then grades the capture. ExecuteTestcase sets up
 * the tester with the power-regulation test id and a coil. It clears the pad, places the reference
 * device, waits for messages and stores them in a QIvalidationhelper. ValidateTest hands the first
 * stored helper to ValidateSubTest, which works through the captured phase list. It checks ID and
 * XID packets in the two latest qualifying ID/config phases, then restricted mode followed by a
 * reping, then stability, target load, operating frequency and FSK behaviour inside the power
 * transfer phase. Each check becomes a child QITestResult on the case result, and missing data
 * mostly gives a marginal pass rather than a fail.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Power_Transfer_Phase
{
    /// <summary>
    /// 	<para>MPP_PTX_CPX_POW_RESTRICTED_MODE_ONLY</para>
    ///     <para>This Test Case verifies that PTX supports at least basic mode identification packet, Extended Identification packet (XID). PTX should transition to power transfer phase when PRX power supporting device category is Medium or Resonant or Free. PTX should transition to Restricted Mode when PRX power supporting device category is Low.</para>
    /// </summary>
    public class MPP_PTX_CPX_POW_RESTRICTED_MODE_ONLY : TCExecutionAbstract
    {      
        /// <summary>
        /// This Method runs before the execution of the Test case
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// This Method runs before the validation of the Test case
        /// </summary>
        /// <returns>Returns true</returns>
        public override bool PreValidationCheck()
        {
            // Returns true unconditionally, so this step never blocks validation.
            return true;
        }

        /// <summary>
        /// This Method Executes the Test case
        /// </summary>
        /// <returns>Returns true, if execution is successfull</returns>
        public override bool ExecuteTestcase()
        { 
            // Success is not signalled through this value; ValidateTest instead checks whether a
            // validation helper was added to qIvalidationhelpers.
            bool ret = false;
            //Start Capturing Messages
            ObjComm.Start_Service(testCase.TestId);

            // Load A41 coil
            if (this.testCase.TestResultObject.m_IsSelected == true)
            {
                // The same value is cast to CoilType for the tester setup, the pad placement and
                // the validation helper, so all three refer to one coil.
                uint Rx_ID = 24;
                //Update Id & Xid info
                ObjComm.startTestCase_MPP((uint)TestId.MPP_PTX_CPX_POW_REGULATION, (CoilType)Rx_ID, MPP_TestCase_Phase.eMPP_PTX_CPX_POW_REG_IDE_STRT, true, true, null);
                //Remove from Charging Pad
                ObjComm.Pol_UserInteractions(TestAction.TA_DoNothing, CoilType.A3, true, true, false);

                //placing the reference device
                ObjComm.Pol_UserInteractions(TestAction.TA_AddToPad, (CoilType)Rx_ID, true, true, false);

                //Wait till A17E testcase completes.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new System.Collections.Generic.List<StatusMessageElement>(), 0));

                //Create validation helper
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.sub1, (CoilType)Rx_ID));
            }
            // Runs whether or not the case was selected, pairing the Start_Service call at the top
            // so capture is always closed.
            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }

        /// <summary>
        /// This Method Validates the Test case
        /// </summary>
        /// <returns>Returns true, if validation is successfull</returns>
        public override bool ValidateTest()
        {
            // As in ExecuteTestcase, the outcome is recorded in TestResultObject rather than in
            // this return value.
            bool ret = false;
            //validate capture messages
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is graded; any further entries in qIvalidationhelpers are
                // ignored. ValidateSubTest adds child results to TestResultObject, and the next
                // line passes the object's current TestResult back through UpdateTestResult
                // afterwards.
                this.ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                // Without a validation helper, the capture never ran for this case, so the result
                // is fail.
                this.testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return ret;
        }

        /// <summary>
        /// This Method Validate the sub tests
        /// </summary>
        /// <returns>Returns true, if validation is successfull</returns>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;
            // All seven child results are built up front, but only those reached on the path taken
            // below are added to testobj, so the number of reported sub-results varies with what
            // was captured.
            QITestResult db = new QITestResult($"{this.testCase.TestDetailsfromSpecVersion._testID} : Verify ID and XID packets at 128kHz sequence", 1);
            QITestResult db_2 = new QITestResult($"{this.testCase.TestDetailsfromSpecVersion._testID} : Verify ID and XID packets at 360kHz sequence", 2);
            QITestResult db_5 = new QITestResult($"{this.testCase.TestDetailsfromSpecVersion._testID} : Verify PTX remove power signal and reping at 360kHz", 2);
            QITestResult db_3 = new QITestResult($"{this.testCase.TestDetailsfromSpecVersion._testID} : Verify power transfer phase stability", 3);
            QITestResult db_7 = new QITestResult($"{this.testCase.TestDetailsfromSpecVersion._testID} : Verify target load", 7);
            QITestResult db_5_1 = new QITestResult($"{this.testCase.TestDetailsfromSpecVersion._testID} : Verify Fop range ", 5);
            QITestResult db_6 = new QITestResult($"{this.testCase.TestDetailsfromSpecVersion._testID} : Verify MPP FSK Pattern after CE packet", 6);

            // Any exception is written to the debug log and the method still returns; child
            // results added before the throw stay on testobj, and later ones are never added.
            try
            {
                // An empty phase list yields a single marginal-pass result on db and nothing else.
                if (QiPktData.QIPhaseControl.Count > 0)
                {
                    // Holds the index of the later qualifying ID/config phase, which serves as the
                    // exclusive upper bound when looking for the earlier one.
                    var xcv = 0;

                    // Looks for a power transfer phase matched with the transmitter signal
                    // strength packet; null is allowed and is handled by the checks further down.
                    var PT_Phase_1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.eMPP_QiPh_Power_Transfer, 0, 0, MsgType.eMPP_powerTransmitterSignalStrengthPacket, 0);

                    // Without a power transfer phase the last captured phase index becomes the
                    // bound, so the ID/config search covers the whole capture.
                    var ptPhase_index = PT_Phase_1 != null ? PT_Phase_1.index : QiPktData.QIPhaseControl.Last().index;

                    // FindLast returns the latest ID/config phase, at or before the bound, that
                    // holds an XID packet.
                    var PhaseFSK = QiPktData.QIPhaseControl.FindLast(x => x.index <= ptPhase_index && x.PhaseType == Phase_Type.eMPP_QiPh_Idle_ID_Config && x.qIMsgs.Find(y => y.msgType == MsgType.eMPP_ExtIdentificationPacket) != null);

                    xcv = (PhaseFSK != null) ? PhaseFSK.index : QiPktData.QIPhaseControl.Last().index;



                    // Strict less-than picks the qualifying phase before PhaseFSK. Example:
                    // XID-bearing ID/config phases at 2 and 6 with power transfer at 8 give
                    // PhaseFSK = 6 and PhaseFSK_2 = 2.
                    var PhaseFSK_2 = QiPktData.QIPhaseControl.FindLast(x => x.index < xcv && x.PhaseType == Phase_Type.eMPP_QiPh_Idle_ID_Config && x.qIMsgs.Find(y => y.msgType == MsgType.eMPP_ExtIdentificationPacket) != null);

                    // With only one qualifying phase, it is graded as the first sequence (db) and
                    // the second check reports it missing.
                    if (PhaseFSK_2 == null)
                    {
                        PhaseFSK_2 = PhaseFSK;
                        PhaseFSK = null;
                    }

                    if (PhaseFSK_2 != null)
                    {
                        var qIMsg_ID_1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PhaseFSK_2.qIMsgs, MsgType.eMPP_IdentificationPacket, MsgDecodedEnum.eMPP_IdentificationPacket_Decode, -1);

                        if (qIMsg_ID_1 != null)
                        {
                            // This verify call and the XID verify below both write into db, so
                            // their outcomes accumulate in one result.
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(db, qIMsg_ID_1, -1, -1, -1, 1, -1, -1);
                            var qIMsg_XID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PhaseFSK_2.qIMsgs, MsgType.eMPP_ExtIdentificationPacket, MsgDecodedEnum.eMPP_ExtIdentification_decode, 1);
                            if (qIMsg_XID != null)
                            {
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(db, qIMsg_XID, 254, 1, -1, -1, -1);
                            }
                            else
                            {
                                db.UpdateTestResult(TestResult.tr_MarginalPass);
                                db.UpdateTestDesc("Tester did not send XID packet, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            db.UpdateTestResult(TestResult.tr_MarginalPass);
                            db.UpdateTestDesc("Tester did not send identification packet, verify setup and rerun.");
                        }

                        // qIMsgs is non-empty here because the phase was chosen for containing an
                        // XID message, so First and Last cannot throw; the mapping spans the whole
                        // phase from first start to last stop time.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(db, PhaseFSK_2.qIMsgs.First().GlobalPktIndex, PhaseFSK_2.qIMsgs.First().dStartTime, PhaseFSK_2.qIMsgs.Last().dStopTime);
                        testobj.AddTest(db, true);

                        // Searches for a restricted-mode phase, matched with a charge status
                        // packet, with the first ID phase's index passed as the starting
                        // reference.
                        var PhaseBPSK = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl,
                            Phase_Type.eMPP_QiPh_Restricted_Mode, PhaseFSK_2.index, 0, MsgType.eMPP_chargeStatusPacket, 0);

                        if (PhaseBPSK != null)
                        {
                            // A ping phase carrying a receiver control data packet, looked up
                            // relative to the restricted-mode phase, counts as the reping.
                            var PhasePT_360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.eMPP_QiPh_Ping, PhaseBPSK.index, 0, MsgType.eMPP_powerReceiverControlDataPacket, 0);
                            if (PhasePT_360 != null)
                            {
                                db_5.UpdateTestResult(TestResult.TR_PASS);
                                db_5.UpdateTestDesc("PTx removed Power signal and reping at 360kHz");
                                // The mapped window runs from the restricted-mode phase's first
                                // message to the ping phase's first message stop time.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(db_5,
                                    PhaseBPSK.qIMsgs.First().GlobalPktIndex,
                                    PhaseBPSK.qIMsgs.First().dStartTime,
                                    PhasePT_360.qIMsgs.First().dStopTime);
                            }
                            else
                            {
                                db_5.UpdateTestDesc("PTx is failed to reping in 360kHz, verify setup and rerun");
                                db_5.UpdateTestResult(TestResult.tr_MarginalPass);
                            }
                        }
                        else
                        {
                            db_5.UpdateTestDesc("PTx is failed to remove Power signal, verify setup and rerun");
                            db_5.UpdateTestResult(TestResult.tr_MarginalPass);
                        }

                        // db_5 is reported only when the first ID/config phase exists.
                        testobj.AddTest(db_5, true);
                    }
                    else
                    {
                        // With no qualifying phase, db is the only first-sequence result; db_5 is
                        // not reported.
                        db.UpdateTestResult(TestResult.tr_MarginalPass);
                        db.UpdateTestDesc("PTx did not enter identification and configuration phase, verify setup and rerun.");
                        testobj.AddTest(db, true);
                    }

                    // Check 2
                    if (PhaseFSK != null)
                    {
                        // Second check: the same ID and XID verification, applied to the later
                        // phase and recorded in db_2.
                        var qIMsg_ID_2 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PhaseFSK.qIMsgs, MsgType.eMPP_IdentificationPacket, MsgDecodedEnum.eMPP_IdentificationPacket_Decode, -1);

                        if (qIMsg_ID_2 != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(db_2, qIMsg_ID_2, -1, -1, -1, 1, -1, -1);
                            var qIMsg_XID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PhaseFSK.qIMsgs, MsgType.eMPP_ExtIdentificationPacket, MsgDecodedEnum.eMPP_ExtIdentification_decode, 1);
                            if (qIMsg_XID != null)
                            {
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(db_2, qIMsg_XID, 254, 1, -1, -1, -1);
                                // Looks up the transmitter configuration packet in the later ID
                                // phase; its absence gives a marginal pass.
                                var PCH_Expected = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(PhaseFSK, MsgType.eMPP_powerTransmitterConfigurationPacket, 1);
                                if (PCH_Expected != null)
                                {
                                    // Only an exact decoded off-time of 15 ms passes: 15 gives
                                    // TR_PASS, 16 gives a marginal pass. A missing element leaves
                                    // db_2 as the verify calls set it.
                                    var Offtiming = PCH_Expected.iMsgElements.GetMsgElement(MsgDecodedEnum.eMPP_powerTransmitterConfigurationPacket_OffTIme_ms);
                                    if (Offtiming != null)
                                    {
                                        //Check PCH off time
                                        if (Offtiming.DecodedVal == 15)
                                            db_2.UpdateTestResult(TestResult.TR_PASS);
                                        else
                                            db_2.UpdateTestResult(TestResult.tr_MarginalPass);

                                        db_2.UpdateTestDesc($" PRX PCH off value {Offtiming.DecodedVal}ms.");
                                    }

                                    var cfgPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PhaseFSK.qIMsgs, MsgType.eMPP_IdentificationPacket, MsgDecodedEnum.eMPP_IdentificationPacket_Decode, -1);

                                    if (cfgPkt == null)
                                    {
                                        db_2.UpdateTestResult(TestResult.tr_MarginalPass);
                                        db_2.UpdateTestDesc("Configuration packet was not found, verify setup and rerun.");
                                    }
                                }
                                else
                                {
                                    db_2.UpdateTestResult(TestResult.tr_MarginalPass);
                                    db_2.UpdateTestDesc("PCH packet was not sent in Identification phase, verify setup and rerun.");
                                }
                            }
                            else
                            {
                                db_2.UpdateTestResult(TestResult.tr_MarginalPass);
                                db_2.UpdateTestDesc("XID packet was not found in 360kHz sequence, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            db_2.UpdateTestResult(TestResult.tr_MarginalPass);
                            db_2.UpdateTestDesc("Identification packet was not found in 360kHz sequence, verify setup and rerun.");
                        }

                        // PhaseFSK also contains an XID message, so First and Last are safe here.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(db_2, PhaseFSK.qIMsgs.First().GlobalPktIndex, PhaseFSK.qIMsgs.First().dStartTime, PhaseFSK.qIMsgs.Last().dStopTime);
                        testobj.AddTest(db_2, true);
                    }
                    else
                    {
                        // Reached when only one or no qualifying ID/config phase was found.
                        db_2.UpdateTestResult(TestResult.tr_MarginalPass);
                        db_2.UpdateTestDesc("Identification phase in 360kHz sequence was not found, verify setup and rerun.");
                        testobj.AddTest(db_2, true);

                    }

                    if (PT_Phase_1 != null)
                    {
                        // Takes the last Load_Ramp_End assertion strictly inside the power
                        // transfer phase's message range. Example: phase messages 100 to 180 with
                        // ramp ends at 120 and 150 select 150.
                        var loadRampEnd = QiPktData.FWassersionMsgs.FindLast(x =>
                                               (x.iMsgInd > PT_Phase_1.qIMsgs.First().iMsgInd)
                                                && (x.msgType == MsgType.Load_Ramp_End)
                                                && (x.iMsgInd < PT_Phase_1.qIMsgs.Last().iMsgInd));

                        if (loadRampEnd != null)
                        {
                            // Takes the first CE ideal assertion after that ramp end; this search
                            // is not bounded by the end of the phase.
                            var ce_ideal = QiPktData.FWassersionMsgs.Find(x =>
                                x.iMsgInd > loadRampEnd.iMsgInd
                                && x.msgType == MsgType.eMPP_CEIdealAssertion);

                            if (ce_ideal != null)
                            {
                                db_3.UpdateTestResult(TestResult.TR_PASS);
                                // Stability passes as soon as a CE ideal assertion exists, and its
                                // start time is reported as the stabilization point.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(db_3, ce_ideal, "Power transfer stabilized at " + ce_ideal.dStartTime.FormatTime(Units.eMilliSec) + ".");
                                testobj.AddTest(db_3, true);

                                // Finds the CE packet in the power transfer phase that precedes
                                // the CE ideal assertion; its start time is the reference for the
                                // rectified power read below.
                                var CE_Packet = ObjComm.obj_MPPhelper.Get_CEpkt_before_xcevIdealAssertion(PT_Phase_1.qIMsgs, ce_ideal);
                                if (CE_Packet != null)
                                {
                                    // Of these outputs, only Rect_before and the two duration
                                    // values feed the target-load result.
                                    double Rect, Rect_a = 0, Rect_before = 0;
                                    double DurationRect, Durationa_s_before = 0, Durationa_e_befoer = 0;

                                    //Read latest Rectified power values before target load is reached.
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(CE_Packet.dStartTime, out Rect_a, out Rect, out Rect_before, out Durationa_s_before, out Durationa_e_befoer);
                                    //Compare with expexted Rectified value.
                                    double ExpectedTarget, Tolerance;
                                    ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out ExpectedTarget, out Tolerance);


                                    // The comparison is strict: a Rect_before equal to
                                    // ExpectedTarget gives a marginal pass, not a pass.
                                    db_7.UpdateTestResult(Rect_before > ExpectedTarget ? TestResult.TR_PASS : TestResult.tr_MarginalPass);

                                    // The mapped window starts at Durationa_s_before and lasts
                                    // Durationa_e_befoer. The text is chosen from the result just
                                    // set.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(db_7,
                                                           CE_Packet.GlobalPktIndex,
                                                           Durationa_s_before,
                                                           Durationa_s_before + Durationa_e_befoer,
                                                           $"{(db_7.TestResult == TestResult.TR_PASS ? "Target load is reached" : "Target load is not reached")}" +
                                                            $" at {Durationa_s_before.FormatTime(Units.eMilliSec)}");

                                }
                                else
                                {
                                    db_7.UpdateTestDesc("CE packet was not found before Power stabilises");
                                    db_7.UpdateTestResult(TestResult.tr_MarginalPass);
                                }
                                // db_7 is added whenever stabilization was found, whether or not
                                // the CE packet was.
                                testobj.AddTest(db_7, true);

                                //validating 5.1
                                var FopPacket = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > ce_ideal.iMsgInd && x.msgType == MsgType.eMPP_FOPackets);
                                if (FopPacket != null)
                                {
                                    // The rounded value is used only for display and the
                                    // measurement record, while the range test uses the unrounded
                                    // frequency. For example, 360.544 shows as 360.54 but fails.
                                    var FopValue = Math.Round(FopPacket.F_operatingFreq_kHz, 2);
                                    // Inclusive window of 360 ± 0.54 kHz.
                                    if ((FopPacket.F_operatingFreq_kHz >= 359.46) && (FopPacket.F_operatingFreq_kHz <= 360.54))
                                    {
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(db_5_1, FopPacket, $"Measured operating frequency is {FopValue}kHz, expected Range (359.46kHz to 360.54kHz).");
                                        db_5_1.UpdateTestResult(TestResult.TR_PASS);
                                    }
                                    else
                                    {
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(db_5_1, FopPacket, $"Measured operating frequency  {FopValue}kHz,  is not in expected Range (359.46kHz to 360.54kHz).");
                                        // Out of range is a hard TR_FAIL rather than a marginal
                                        // pass.
                                        db_5_1.UpdateTestResult(TestResult.TR_FAIL);
                                    }

                                    //Update Measurement data
                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.eMeasurementOperatingFreq, FopPacket.dStartTime.ToString(), FopValue, Measurement_Unit.eMeasurementUnitHertz, Measurement_Unit_Prefix.eMeasurementUnitPrefixkilo));

                                    // db_5_1 is added before the FSK check, so it appears even if
                                    // that check throws.
                                    testobj.AddTest(db_5_1, true);

                                    //validating 6
                                    var FSK = PT_Phase_1.qIMsgs.Find(x => x.msgType == MsgType.eMPP_Fsk360_Packet);
                                    if (FSK == null)
                                    {
                                        db_6.UpdateTestResult(TestResult.TR_PASS);
                                        // With no FSK packet to point at, the result is mapped to
                                        // the phase's first message.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(db_6, PT_Phase_1.qIMsgs.First(), "");
                                        db_6.UpdateTestDesc("MPP FSK pattern not observed after CE packets.");
                                    }
                                    else
                                    {
                                        db_6.UpdateTestResult(TestResult.TR_FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(db_6, FSK, "");
                                        db_6.UpdateTestDesc("MPP FSK pattern observed after CE packets");
                                    }

                                    // db_6 is reached only when an FOP assertion was found;
                                    // without one the FSK check is skipped entirely.
                                    testobj.AddTest(db_6, true);
                                }
                                else
                                {
                                    db_5_1.UpdateTestResult(TestResult.tr_MarginalPass);
                                    db_5_1.UpdateTestDesc("FOP packet was not found, verify and rerun");
                                    testobj.AddTest(db_5_1, true);
                                }
                            }
                            else
                            {
                                // A ramp end was found but no later CE ideal assertion, so db_7,
                                // db_5_1 and db_6 are not reported.
                                db_3.UpdateTestResult(TestResult.tr_MarginalPass);
                                db_3.UpdateTestDesc("Power transfer did not stabilize, Verify setup and rerun");
                                testobj.AddTest(db_3, true);
                            }

                        }
                        else
                        {
                            // No ramp end inside the phase, so the stability check and every check
                            // after it are skipped.
                            db_3.UpdateTestResult(TestResult.tr_MarginalPass);
                            db_3.UpdateTestDesc("Target load was not reached, verify setup and rerun.");
                            testobj.AddTest(db_3, true);
                        }

                    }
                    else
                    {
                        // Without a power transfer phase, db_3 is the only result reported from
                        // this section.
                        db_3.UpdateTestResult(TestResult.tr_MarginalPass);
                        db_3.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun.");
                        testobj.AddTest(db_3, true);
                    }

                }
                else
                {
                    // Reached only when the phase list itself is empty.
                    db.UpdateTestResult(TestResult.tr_MarginalPass);
                    db.UpdateTestDesc("Expected packets were not found, verify setup and rerun");
                    testobj.AddTest(db, true);
                }
            }
            catch (Exception ex)
            {
                // The test id is prefixed to the log entry so the failure can be traced to this
                // case.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            // The graded outcome lives in testobj's child results, not in this return value.
            return ret;
        }
    }

}
