/*
 * Checks a PTx power-mode change for three compliance test cases. It reads the Active Main Mode
 * reported in the 360 kHz negotiation, times t_modecomplete and t_ept_modechange after a tester
 * mode select request, and reads the mode reported after the re-ping. validateSubTest creates four
 * QITestResult rows, runs the checks in order and hands the rows to _testobj in its finally block.
 * Each check marks its own row and passes on the packet the next step needs: the last XCEIdeal
 * assertion feeds t_modecomplete, the MSS or EPTR found there feeds t_ept_modechange, and the
 * re-ping found there feeds PowerMode_1. The TestCaseEnum picks the expected modes and the result
 * text.
 */
using LordeLix;
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using QiDataResultsModel;
using System.Collections.Concurrent;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles;
using TelbeTix;
using TelroTra;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods
{
    /// <summary>
    /// All four properties must be set before validateSubTest runs: packets and assertions are read
    /// from QiPktData, results are written through ObjComm.obj_MPPhelper, and timing measurements
    /// are added to _testCase.m_MeasurementObj.
    /// </summary>
    internal class MPP_PTX_POW_POWER_MODE_TIMING_Helper
    {
        public QI_TesterCommCfg ObjComm { get; set; }

        public QIvalidationhelper QiPktData { get; set; }

        public TestCaseDetails _testCase { get; set; }


        public QITestResult _testobj { get; set; }

        /// <summary>
        /// Returns false on every path, so outcomes travel only in the rows. If no 360 kHz
        /// negotiation phase is found, all four rows are marked Aborted, but the finally block
        /// publishes only itest1 and itest3 because EPTR is still null. Exceptions are logged and
        /// swallowed.
        /// </summary>
        public bool validateSubTest()
        {
            QITestResult itest1 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify PowerMode_0 " + GetPowerMode_0_title(_testCase.TestCaseEnum) + " ", 1);
            QITestResult itest2 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify PowerMode_1 ", 1);
            QITestResult itest3 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Measure t_modecomplete ", 1);
            QITestResult itest4 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Measure t_ept_modechange ", 1);
            QIMsg EPTR = null;

            try
            {
                QIPhaseControl _360kHzNegoPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Selection_Ping_Identification_Configuration_360kHz, 0, 0, MsgType.Identification, QI_PhaseCompare.ATLEAST);
                if (_360kHzNegoPhase == null)
                {
                    string msg = "360kHz negotiation phase not found. Verify setup and rerun";
                    ObjComm.obj_MPPhelper.UpdateSameTestResultsDescWithOutMapping(new List<QITestResult> { itest1, itest2, itest3, itest4 }, TestResult.Aborted, msg);
                    return false;
                }
                // The PowerMode_0 check only needs the negotiation phase, so it runs first and its
                // return value is ignored.
                validate_PowerMode_0(_360kHzNegoPhase, itest1);
                var XCEIdeal = verifyPowerStabilises(QiPktData);
                EPTR = validate_t_modecomplete(QiPktData, itest3, XCEIdeal);
                // The re-ping timing and the final mode check both depend on the packet that ended
                // t_modecomplete, so they run only when one was found.
                if (EPTR != null)
                {
                    var reping_pmc = validate_t_ept_modechange(QiPktData, itest4, EPTR);
                    // Must follow validate_t_ept_modechange, because the final MODECAP is searched
                    // for after the re-ping that call returns; a null re-ping aborts itest2.
                    validate_PowerMode_1(QiPktData, itest2, getModeExpectedValue(_testCase.TestCaseEnum), reping_pmc);
                }



            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
            finally
            {

                // EPTR decides how many rows are published: without it only the PowerMode_0 and
                // t_modecomplete rows are added, and itest2 and itest4 are left out.
                if (EPTR == null)
                    _testobj.AddTest(new List<QITestResult> { itest1, itest3 }, true);
                else

                    _testobj.AddTest(new List<QITestResult> { itest1, itest2, itest3, itest4 }, true);


            }

            return false;

        }

        /// <summary>
        /// Returns the most recent XCEIdeal assertion, or null, so the MSR search in
        /// validate_t_modecomplete starts after the last point where power control settled.
        /// </summary>
        private AssersionMsg verifyPowerStabilises(QIvalidationhelper QiPktData)
        {

            AssersionMsg XCEIdeal = null;

            XCEIdeal = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == AssersionEnum.XCEIdeal);

            return XCEIdeal;
        }

        /// <summary>
        /// Compares the ACT_MAIN_MODE of the last Identification packet after the re-ping with
        /// ExpectedModeValue for exact equality. For example, TC_29 expects 3 and reports HPM. The
        /// parameter named itest1 receives the caller's itest2 row.
        /// </summary>
        private void validate_PowerMode_1(QIvalidationhelper QiPktData, QITestResult itest1, Byte ExpectedModeValue, QIMsg reping)
        {

            if (reping == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.Aborted, "Re-ping sequence not observed. Verify setup and rerun");
                return;
            }
            // FindLast picks the latest MODECAP after the re-ping, so an earlier Identification in
            // the same sequence does not decide the result.
            QIMsg modecap = QiPktData.qIMsgs.FindLast(x => x.iMsgInd > reping.iMsgInd && x.msgType == MsgType.Identification);
            if (modecap == null || modecap.iMsgElements.GetMsgElement(MsgDecodedEnum.ACT_MAIN_MODE) == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest1, TestResult.FAIL, "MODECAP packet not found. Verify setup and rerun", reping);
                return;
            }
            var modeval = modecap.iMsgElements.GetMsgElement(MsgDecodedEnum.ACT_MAIN_MODE);
            double actModeMain = modeval.DecodedVal;



            if (actModeMain == ExpectedModeValue)
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest1, TestResult.PASS, "PowerMode_1: MODECAP[Active Main Mode] = " + getPowerModeAsString(_testCase.TestCaseEnum), modecap);
            else
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest1, TestResult.FAIL, "PowerMode_1: MODECAP[Active Main Mode] ≠ " + getPowerModeAsString(_testCase.TestCaseEnum), modecap);

            return;


        }

        /// <summary>
        /// Times the gap from the PTx's End Power Transfer with EPT code 0x10 to the re-ping, which
        /// is taken as the first later Signal_Strength packet. If the packet from t_modecomplete is
        /// an MSS, the row passes at once and null is returned, which makes validate_PowerMode_1
        /// abort.
        /// </summary>
        private QIMsg validate_t_ept_modechange(QIvalidationhelper QiPktData, QITestResult itest4, QIMsg EPTR)
        {
            QIMsg? rePing = null;

            // Limit in milliseconds, compared against the stop-to-stop gap computed below.
            int t_modechange_timeout = 2000;

            if (EPTR == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest4, TestResult.FAIL, "EPTR packet not found. Verify setup and rerun");
                return rePing;
            }
            if (EPTR.msgType == MsgType.Mode_Select_Status)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest4, TestResult.PASS, "PTx DUT sent MSS packet after t_modecomplete");
                return rePing;
            }


            // When a re-ping exists, the EPT search below is limited to packets before it, so the
            // measured gap cannot be negative.
            rePing = QiPktData.qIMsgs.Find(x => x.iMsgInd > EPTR.iMsgInd && x.msgType == MsgType.Signal_Strength);
            QIMsg EPTpmc = null;
            if (rePing == null)
                EPTpmc = QiPktData.qIMsgs.Find(x => x.iMsgInd > EPTR.iMsgInd && x.msgType == MsgType.End_Power_Transfer && x.iMsgElements.GetMsgElement(MsgDecodedEnum.EPT_CODE) != null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.EPT_CODE).DecodedVal == 0x10);
            else
                EPTpmc = QiPktData.qIMsgs.Find(x => x.iMsgInd > EPTR.iMsgInd && x.msgType == MsgType.End_Power_Transfer && x.iMsgElements.GetMsgElement(MsgDecodedEnum.EPT_CODE) != null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.EPT_CODE).DecodedVal == 0x10 && x.iMsgInd < rePing.iMsgInd);

            if (EPTpmc == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest4, TestResult.Aborted, "EPT/pmc packet not found. Verify setup and rerun");
                return rePing;
            }
            if (rePing == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest4, TestResult.Aborted, "Re-ping not observed after EPT/pmc", EPTpmc);
                return rePing;
            }

            // Stop times are in seconds. For example, an EPT stopping at 10.200 and a re-ping
            // stopping at 11.500 give 1300 ms, which passes the 2000 ms limit.
            double t_ept_modechange_ms = (rePing.dStopTime - EPTpmc.dStopTime) * 1000;
            ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest4, (t_ept_modechange_ms <= t_modechange_timeout) ? TestResult.PASS : TestResult.FAIL
                , $" t_ept_modechange : {StaticHelpers.FormatTime(t_ept_modechange_ms, Units.MILLI)},Limit[ t_ept_modechange ≤ {t_modechange_timeout}ms]", EPTpmc, EPTpmc.dStopTime, rePing.dStopTime);

            //measurements
            _testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.t_ept_modechange, EPTpmc.dStartTime.ToString(), t_ept_modechange_ms, Measurement_Unit.Second, Measurement_Unit_Prefix.m));



            return rePing;
        }

        /// <summary>
        /// Finds the first tester Mode_Select_Request after the XCEIdeal assertion and takes the
        /// DUT's reply via GetQImessageResponse. That reply must be an MSS whose PEND_UNK is 1. The
        /// method then times from that MSS's stop to the start of the next MSS or EPTR. Returns
        /// that ending packet, or null when any step is missing. The parameter itest4 is the
        /// caller's itest3 row.
        /// </summary>
        private QIMsg validate_t_modecomplete(QIvalidationhelper QiPktData, QITestResult itest4, AssersionMsg XCEIdeal)
        {
            // Limit in milliseconds for the pending-MSS to MSS/EPTR interval.
            int t_modecomplete_timeout = 7000;
            QIMsg EPTR = null;

            if (XCEIdeal == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest4, TestResult.Aborted, "Power control not stabilized. Verify setup and rerun");
                return EPTR;
            }
            QIMsg EPT_MSR = QiPktData.qIMsgs.Find(x => (x.iMsgInd > XCEIdeal.iMsgInd) && (x.msgType == MsgType.Mode_Select_Request) && (x.IsTesterMsg == true));

            if (EPT_MSR == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest4, TestResult.Aborted, "MSR packet not found. Verify setup and rerun");
                return EPTR;
            }

            QIMsg? NextRXmessage = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, EPT_MSR, MsgDecodedEnum.NONE);

            if (NextRXmessage == null || NextRXmessage.msgType != MsgType.Mode_Select_Status || NextRXmessage.iMsgElements.GetMsgElement(MsgDecodedEnum.PEND_UNK) == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest4, TestResult.FAIL, "MSS packet not found. Verify setup and rerun");
                return EPTR;
            }

            var mss_pend_unk_val = NextRXmessage.iMsgElements.GetMsgElement(MsgDecodedEnum.PEND_UNK);

            // DecodedVal is cast to byte before the test, so only a value whose byte is 1
            // continues; anything else aborts the row.
            if (((byte)mss_pend_unk_val.DecodedVal) != 1)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest4, TestResult.Aborted, "MSS[PENDING] packet not found", NextRXmessage);
                return EPTR;
            }
            EPTR = QiPktData.qIMsgs.Find(x => (x.iMsgInd > NextRXmessage.iMsgInd && x.msgType == MsgType.Mode_Select_Status) || x.msgType == MsgType.End_Power_Transfer_Request);
            if (EPTR == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest4, TestResult.Aborted, "MSS or EPTR packet not found after MSS[PENDING] packet", NextRXmessage);
                return EPTR;
            }


            double t_modecomplete_s = EPTR.dStartTime - NextRXmessage.dStopTime;
            // For example, a pending MSS stopping at 5.000 s and an EPTR starting at 9.000 s give
            // 4000 ms, which passes the 7000 ms limit.
            double t_modecomplete_ms = (EPTR.dStartTime - NextRXmessage.dStopTime) * 1000;
            ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest4, (t_modecomplete_ms <= t_modecomplete_timeout) ? TestResult.PASS : TestResult.FAIL
                , $" t_modecomplete : {StaticHelpers.FormatTime(t_modecomplete_ms, Units.MILLI)}, Limit[ t_modecomplete ≤ {t_modecomplete_timeout}ms] ", NextRXmessage, NextRXmessage.dStopTime, EPTR.dStartTime);


            //Measurements
            _testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.t_modecomplete, NextRXmessage.dStartTime.ToString(), t_modecomplete_ms, Measurement_Unit.Second, Measurement_Unit_Prefix.m));


            return EPTR;
        }

        /// <summary>
        /// Finds the last XCEIdle assertion, then the first PLA_2 packet anywhere in the capture
        /// with PL_POWER_WTD above 11, and reports that power as Prect0. The packet search already
        /// requires a value above 11, so a found packet reports PASS. Returns the assertion, or
        /// null.
        /// </summary>
        private AssersionMsg validatePrect_0(QIvalidationhelper QiPktData, QITestResult itest3)
        {
            AssersionMsg XCEIdeal = null;
            XCEIdeal = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == AssersionEnum.XCEIdle);

            if (XCEIdeal == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest3, TestResult.Aborted, "TPR failed to set target load power:15W. Verify setup and rerun");
                return XCEIdeal;
            }
            var pl2packet = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.Power_Loss_Accounting_2 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.PL_POWER_WTD) != null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.PL_POWER_WTD).DecodedVal > 11);
            if (pl2packet == null || pl2packet.iMsgElements.GetMsgElement(MsgDecodedEnum.PL_POWER_WTD) == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest3, TestResult.Aborted, "PLA_2 packet not found after target load power:15W. Verify setup and rerun");
                return XCEIdeal;
            }
            var val = pl2packet.iMsgElements.GetMsgElement(MsgDecodedEnum.PL_POWER_WTD);
            ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest3, val.DecodedVal > 11 ? TestResult.PASS : TestResult.FAIL, $"Prect0 :{val.DecodedVal}W, Limit [Prect0 > 11W]", pl2packet);

            return XCEIdeal;
        }

        /// <summary>
        /// Takes the Identification packet that GetExpectedPacketfromPhase returns for the
        /// negotiation phase (argument 1). It compares that packet's ACT_MAIN_MODE with the case's
        /// expected value and operator. Returns false on every path; the outcome is in itest1.
        /// </summary>
        private bool validate_PowerMode_0(QIPhaseControl _360Neg, QITestResult itest1)
        {
            QIMsg modecap = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(_360Neg, MsgType.Identification, 1);

            if (modecap == null || modecap.iMsgElements.GetMsgElement(MsgDecodedEnum.ACT_MAIN_MODE) == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.FAIL, "MODECAP[Active Main Mode]packet not found in 360kHz negotiation phase. Verify setup and rerun");
                return false;
            }


            // For example, TC_29 yields (3, NEQ), so any mode other than 3 passes and the text
            // reads "≠ HPM".
            var (_ExpectedValue, _operator) = GetPowerMode_0_Exepectedvalue_and_Operator(_testCase.TestCaseEnum);
            var val = modecap.iMsgElements.GetMsgElement(MsgDecodedEnum.ACT_MAIN_MODE);
            double actModeValue = val.DecodedVal;

            bool isPass = EvaluateComparison(actModeValue, _ExpectedValue, _operator);

            string textDesc = $"PowerMode_0: MODECAP[Active Main Mode] {GetPowerMode_0_title(_testCase.TestCaseEnum)} {(isPass ? "is satisfied" : "is not satisfied")}";
            ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest1, isPass ? TestResult.PASS : TestResult.FAIL, textDesc, modecap);
            return false;
        }

        /// <summary>
        /// Expected Active Main Mode after the change: TC_28 gives 2, TC_30 gives 1, TC_29 gives 3
        /// and any other case gives 0. getPowerModeAsString names the same cases LPM, NPM and HPM,
        /// so the two switches must be kept in step.
        /// </summary>
        public byte getModeExpectedValue(ComplianceTestEnum testcaseEnum)
        {
            switch (testcaseEnum)
            {
                case ComplianceTestEnum.MPPHS_TC_28_2000:
                    return 2;

                case ComplianceTestEnum.MPPHS_TC_30_2000:
                    return 1;

                case ComplianceTestEnum.MPPHS_TC_29_2000:
                    return 3;
                default:
                    return 0;
            }

        }

        /// <summary>
        /// Other cases give an empty string, so the PowerMode_1 text then ends right after the "="
        /// or "≠".
        /// </summary>
        public string getPowerModeAsString(ComplianceTestEnum testcaseEnum)
        {
            string _powerString = "";
            switch (testcaseEnum)
            {
                case ComplianceTestEnum.MPPHS_TC_28_2000:
                    _powerString = $"LPM";
                    break;

                case ComplianceTestEnum.MPPHS_TC_30_2000:
                    _powerString = $"NPM";
                    break;

                case ComplianceTestEnum.MPPHS_TC_29_2000:
                    _powerString = $"HPM";
                    break;
                default:
                    _powerString = $"";
                    break;
            }

            return _powerString;
        }

        /// <summary>
        /// Text for the initial-mode check, kept in step with
        /// GetPowerMode_0_Exepectedvalue_and_Operator, where 1 is shown as NPM and 3 as HPM.
        /// </summary>
        string GetPowerMode_0_title(ComplianceTestEnum testcaseEnum)
        {
            switch (testcaseEnum)
            {
                case ComplianceTestEnum.MPPHS_TC_28_2000:
                    return "= NPM";

                case ComplianceTestEnum.MPPHS_TC_30_2000:
                    return "= HPM";

                case ComplianceTestEnum.MPPHS_TC_29_2000:
                    return "≠ HPM";
                default:
                    return "";
            }


        }
        (byte, ComparisonType) GetPowerMode_0_Exepectedvalue_and_Operator(ComplianceTestEnum testcaseEnum)
        {

            switch (testcaseEnum)
            {
                case ComplianceTestEnum.MPPHS_TC_28_2000:
                    return (1, ComparisonType.EQ);

                case ComplianceTestEnum.MPPHS_TC_30_2000:
                    return (3, ComparisonType.EQ);

                case ComplianceTestEnum.MPPHS_TC_29_2000:
                    return (3, ComparisonType.NEQ);
                default:
                    {
                        // Unknown cases are logged and return value 0 with operator
                        // (ComparisonType)0, so the result then depends on how EvaluateComparison
                        // treats that operator.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{testcaseEnum} : Invalid TestCaseEnum");
                        return (0, 0);
                    }

            }
        }
        /// <summary>
        /// Handles only EQ and NEQ; any other operator gives false. The byte is widened to double,
        /// so an expected 3 matches a decoded 3.0 exactly.
        /// </summary>
        private bool EvaluateComparison(double actual, byte expected, ComparisonType op)
        {
            switch (op)
            {
                case ComparisonType.EQ:
                    return actual == expected;
                case ComparisonType.NEQ:
                    return actual != expected;
            }

            return false;


        }





    }




}
