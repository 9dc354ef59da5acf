/*
 * Checks that a power receiver selects the expected protocol version during 360 kHz negotiation,
 * using logged Qi packet data that a framework supplies through the TCExecutionAbstract overrides.
 * ValidateTest hands the first captured data set to ValidateSubTest. ValidateSubTest gates on the
 * 360 kHz ping phase, then takes one of two routes. The two high-power test cases search for the
 * SRQ/verSel packet across several negotiation phases. All other cases check the packet, its
 * version fields and companion packets in the 360 kHz negotiation phase, then confirm that control
 * stabilized in power transfer. Results gathered in a list are always posted to the caller's
 * result object from a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.Negotiation_Phase
{
    public class MPP_PRX_NEG_PROTOCOL_VERSION : TCExecutionAbstract
    {
        /// <summary>
        /// Short packet name plus "/verSel"; it is used in every title and description below, so
        /// changing it changes all reported text.
        /// </summary>
        private string SRQShortName = EnumHelper.GetPacketShortForm(MsgType.KeyInformationOperatingPoint) + "/verSel";
        /// <summary>
        /// Expected version numbers compared with the decoded SRQ fields in ValidatePacketSequence;
        /// they are public and stay 0 unless set from outside this class.
        /// </summary>
        public int MajorVersion = 0;
        public int MinorVersion = 0;

        public MPP_PRX_NEG_PROTOCOL_VERSION() { }

        public override void PreExecutionCheck()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool retValue = false;
            return retValue;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }

        /// <summary>
        /// Only the first captured data set is validated; with none captured, the whole test is
        /// marked inconclusive instead.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return retValue;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retValue = false;
            //This will hold the main and subtest objects
            var iTestResOb = new QITestResult(title: "Verify " + this.SRQShortName + " packet", indentLevel: 1);
            var iTestTR1 = new QITestResult(title: "Verify PRx data packets during 360 kHz negotiation phase", indentLevel: 2);
            var iTestTR2 = new QITestResult(title: "Verify control stabilizes at guaranteed power", indentLevel: 3);
            var retsTestResLst = new List<QITestResult>() { iTestResOb };
            try
            {
                // Without a valid 360 kHz ping phase the method stops here, but the finally block
                // still posts the list, which holds only iTestResOb at this point.
                retValue = ObjComm.obj_MPPhelper_2_2.ValidatePingPhase(retsTestResLst, QiPktData, OperatingFrequency.kHz360); if (retValue == false) return retValue;

                // The two high-power version-confirm test cases only need the packet to appear in
                // some negotiation or renegotiation phase, and report on iTestResOb alone.
                if (testCase.TestCaseEnum == ComplianceTestEnum.kQi_Prx_r1_2_3_EnHighPower_VerSel_Cnfm || testCase.TestCaseEnum == ComplianceTestEnum.kQi_Prx_r2_EnHP_VerSel_Cnfm)
                {
                    this.ValidateSRQPacket(QiPktData, iTestResOb, retValue);
                    return retValue;
                }
                // Get last Negotiation phase
                QIPhaseControl negPhase = ObjComm.obj_MPPhelper_2_2.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase, OperatingFrequency.kHz360, MsgType.DigitalPingResponse);
                if (negPhase == null)
                {
                    iTestResOb.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                    iTestResOb.UpdateTestDesc("TPT failed to log 360kHz negotiation phase");
                    return retValue;
                }

                // Validate SRQ/verSel packet
                var SRQ = this.ValidateSRQverSel(iTestResOb, negPhase);
                if (SRQ == null) //expected packet is not found
                {
                    iTestTR1.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper_2_2.UpdateTestResultswithMapping(iTestTR1, negPhase, "TPT failed to log " + this.SRQShortName + " packet during 360 kHz negotiation phase");
                }
                else
                {
                    // The sequence check runs only with a found SRQ, because it decodes that
                    // message's elements.
                    this.ValidatePacketSequence(iTestTR1, negPhase, SRQ);
                }

                //Validate control stabilizes at guaranteed power
                VerifyControlStabilized(QiPktData, iTestTR2);

                retsTestResLst.Add(iTestTR1);
                retsTestResLst.Add(iTestTR2);
            }
            catch (Exception e)
            {
                // If an exception is thrown before the two Add calls, iTestTR1 and iTestTR2 are
                // never posted; only iTestResOb reaches the caller's result object.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(e));
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, retsTestResLst);
            }
            return retValue;
        }

        /// <summary>
        /// Walks the 128 kHz negotiation, 360 kHz negotiation and renegotiation phases in that
        /// order, and the first phase holding an SRQ with major value 0x0A7 sets PASS and ends the
        /// search. A missing negotiation phase ends it as inconclusive, while a missing
        /// renegotiation phase is skipped. The method returns the retValue it was given.
        /// </summary>
        private bool ValidateSRQPacket(QIvalidationhelper QiPktData, QITestResult iTestTR1, bool retValue)
        {
            bool isPktLogged = false;
            //Validate SRQ/verSel packet during the negotiation and renegotiation phases
            var negPhasesList = new List<(Phase_Type phaseType, OperatingFrequency opFreq, string phaseName)>()
            {
                (Phase_Type.Negotiation_phase,OperatingFrequency.kHz128,"128 kHz negotiation phase"),
                (Phase_Type.Negotiation_phase,OperatingFrequency.kHz360,"360 kHz negotiation phase"),
                (Phase_Type.Renegotiation_phase,OperatingFrequency.kHz360,"renegotiation phase")
            };
            foreach (var (phaseType, opFreq, phaseName) in negPhasesList)
            {
                var negPhase = ObjComm.obj_MPPhelper_2_2.GetMaxPhaseMsgs(QiPktData, phaseType, opFreq, MsgType.DigitalPingResponse);
                if (negPhase == null && phaseType != Phase_Type.Renegotiation_phase)
                {
                    iTestTR1.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                    iTestTR1.UpdateTestDesc("TPT failed to log " + phaseName);
                    return retValue;
                }

                if (negPhase != null)
                {
                    // Same message match as ValidateSRQverSel, applied here to each phase in turn.
                    QIMsg SRQ = ObjComm.obj_MPPhelper_2_2.GetExpectedQIMessage(negPhase.qIMsgs, MsgType.KeyInformationOperatingPoint, MsgDecodedEnum.KIop_MessageMajor, MsgCategory.Received, 0x0A7, -1, -1, false);
                    if (SRQ != null)
                    {
                        isPktLogged = true;
                        iTestTR1.UpdateTestResult(TestResult.PASS);
                        iTestTR1.UpdateTestDesc($"TPT logged {this.SRQShortName} packet at " + UnitFormatter.FormatValue(SRQ.dStartTime, Measurement_Unit.ms));
                        // The packet start time is stored as the sec1BaseTime measurement, as in
                        // the 360 kHz route.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.sec1BaseTime, SRQ.dStartTime, 0.0, Measurement_Unit.None));
                        return retValue;
                    }
                }
                // When a phase has no matching packet, the phase is mapped to the result before
                // the loop moves to the next phase.
                ObjComm.obj_MPPhelper_2_2.UpdateTestResultswithMapping(iTestTR1, negPhase, "");
            }
            // Reached only when no phase held the packet, because a find returns from inside the
            // loop.
            if (!isPktLogged)
            {
                iTestTR1.UpdateTestResult(TestResult.FAIL);
                iTestTR1.UpdateTestDesc($"TPT doesn't logged {this.SRQShortName} packet on any negotiation or renegotiation phase");
            }

            return retValue;
        }

        /// <summary>
        /// Returns the found message, or null, so the caller can decide whether the version and
        /// sequence checks can run.
        /// </summary>
        private QIMsg ValidateSRQverSel(QITestResult iTestTR1, QIPhaseControl negPhase)
        {
            QIMsg SRQ = ObjComm.obj_MPPhelper_2_2.GetExpectedQIMessage(negPhase.qIMsgs, MsgType.KeyInformationOperatingPoint, MsgDecodedEnum.KIop_MessageMajor, MsgCategory.Received, 0x0A7, -1, -1, false);
            if (SRQ == null)//expected packet is not found
            {
                iTestTR1.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper_2_2.UpdateTestResultswithMapping(iTestTR1, negPhase, "TPT failed to log " + this.SRQShortName + " packet during 360 kHz negotiation phase");
            }
            else
            {
                iTestTR1.UpdateTestResult(TestResult.PASS);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(iTestTR1, SRQ, $"TPT logged {this.SRQShortName} packet at " + UnitFormatter.FormatValue(SRQ.dStartTime, Measurement_Unit.ms));
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.sec1BaseTime, SRQ.dStartTime, 0.0, Measurement_Unit.None));
            }
            return SRQ;
        }

        /// <summary>
        /// Reads the major and minor revision from the SRQ, then looks up each companion packet in
        /// the phase. Each lookup is independent, so this tests that each packet is present, not
        /// their relative order.
        /// </summary>
        private void ValidatePacketSequence(QITestResult iTestTR2, QIPhaseControl negPhase, QIMsg SRQ)
        {
            var val1 = (int)this.ObjComm.obj_MPPhelper_2_2.GetQIdecodedElement(SRQ.iMsgElements, MsgDecodedEnum.KIop_MajorRev).DecodedVal;
            var val2 = (int)this.ObjComm.obj_MPPhelper_2_2.GetQIdecodedElement(SRQ.iMsgElements, MsgDecodedEnum.KIop_MinorRevM).DecodedVal;
            //verify packet sequence at 360kHz Negotiation Phase
            QIMsg SRQid = ObjComm.obj_MPPhelper_2_2.GetExpectedQIMessage(negPhase.qIMsgs, MsgType.General_Request, MsgDecodedEnum.KIop_MessageMajor, MsgCategory.Received, 0x30, -1, -1, false);//Grq/id
            QIMsg ECAP = ObjComm.obj_MPPhelper_2_2.GetExpectedQIMessage(negPhase.qIMsgs, MsgType.ExtCapacity, MsgDecodedEnum.MsgSubType, MsgCategory.Received, -1, -1, -1, false);
            QIMsg GET_ECAP = ObjComm.obj_MPPhelper_2_2.GetExpectedQIMessage(negPhase.qIMsgs, MsgType.GetXXXX, MsgDecodedEnum.Get_TargetMsgID, MsgCategory.Received, 4, -1, -1, false);//GET/XXXX[ECAP],MsgSubType = 4
            QIMsg GET_PLAP = ObjComm.obj_MPPhelper_2_2.GetExpectedQIMessage(negPhase.qIMsgs, MsgType.GetXXXX, MsgDecodedEnum.Get_TargetMsgID, MsgCategory.Received, 3, -1, -1, false);//GET/XXXX[PLAP],MsgSubType = 3
            QIMsg PLAP = ObjComm.obj_MPPhelper_2_2.GetExpectedQIMessage(negPhase.qIMsgs, MsgType.PowerLossAlgorithm, MsgDecodedEnum.MsgSubType, MsgCategory.Received, -1, -1, -1, false);//PLAP
            QIMsg SRQen = ObjComm.obj_MPPhelper_2_2.GetExpectedQIMessage(negPhase.qIMsgs, MsgType.KeyInformationOperatingPoint, MsgDecodedEnum.KIop_MessageMajor, MsgCategory.Received, 0x00, -1, -1, false);//SRQ/en
            var missingPackets = new List<string>();
            if (SRQid == null)
                missingPackets.Add("GRQ/id");
            // For the text, the two versions are written side by side, e.g. MajorVersion 2 and
            // MinorVersion 0 give "B1=0x20".
            if (val1 != this.MajorVersion && val2 != this.MinorVersion)
                missingPackets.Add($"SRQ/verSel with [B1=0x{this.MajorVersion}{this.MinorVersion}]");
            if (ECAP == null)
                missingPackets.Add("ECAP");
            if (GET_ECAP == null)
                missingPackets.Add("GET[ECAP]");
            if (GET_PLAP == null)
                missingPackets.Add("GET[PLAP]");
            if (PLAP == null)
                missingPackets.Add("PLAP");
            if (SRQen == null)
                missingPackets.Add("SRQ/en");

            // A version mismatch takes precedence: the result reports the decoded values mapped to
            // the SRQ packet, and the missing-packet list is not reported.
            if (val1 != this.MajorVersion || val2 != this.MinorVersion)
            {
                iTestTR2.UpdateTestResult(TestResult.FAIL);
                iTestTR2.UpdateTestDesc($"Expected: {this.SRQShortName}[{this.MajorVersion}.{this.MinorVersion}]");
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(iTestTR2, SRQ, $"TPT logged {this.SRQShortName} packet with Major Version: {val1}, Minor Version: {val2}");
            }
            else
            {
                // With the version correct, any absent companion packet fails the check, and the
                // description joins all missing names, e.g. "GRQ/id, PLAP".
                if (SRQid == null || GET_ECAP == null || ECAP == null || GET_PLAP == null || PLAP == null || SRQen == null)
                {
                    iTestTR2.UpdateTestResult(TestResult.FAIL);
                    iTestTR2.UpdateTestDesc("TPT failed to log " + string.Join(", ", missingPackets) + " packets during 360 kHz negotiation phase");
                }
                else
                {
                    iTestTR2.UpdateTestResult(TestResult.PASS);
                    iTestTR2.UpdateTestDesc("TPT logged expected packets during 360 kHz negotiation phase");
                }
                // The whole phase is mapped only in the version-correct branch, whichever verdict
                // was reached.
                ObjComm.obj_MPPhelper_2_2.UpdateTestResultswithMapping(iTestTR2, negPhase, "");
            }
        }
        /// <summary>
        /// Looks for a PTstableData assertion in the 360 kHz power transfer phase, taken up to the
        /// detach phase. No phase gives an inconclusive result, and a phase without the assertion
        /// gives a failure.
        /// </summary>
        private void VerifyControlStabilized(QIvalidationhelper QiPktData, QITestResult iTestTR3)
        {
            QIPhaseControl powerPhase = ObjComm.obj_MPPhelper_2_2.GetPhaseMsgsUptoDetachPhase(QiPktData, Phase_Type.Power_transfer_Phase, OperatingFrequency.kHz360, -1);
            if (powerPhase == null)
            {
                iTestTR3.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                iTestTR3.UpdateTestDesc("TPT failed to log power transfer phase");
                return;
            }

            AssersionMsg StabilizedAssn = ObjComm.obj_MPPhelper_2_2.GetExpectedAssertionMessage(powerPhase.assertMsgs, MsgType.PTstableData, -1, -1, false);
            if (StabilizedAssn == null)
            {
                iTestTR3.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper_2_2.UpdateTestResultswithMapping(iTestTR3, powerPhase, "Control did not stabilize");
            }
            else
            {
                iTestTR3.UpdateTestResult(TestResult.PASS);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(iTestTR3, StabilizedAssn, "Control stabilized at " + UnitFormatter.FormatValue(StabilizedAssn.dStartTime, Measurement_Unit.ms));
            }
        }

    }
}
