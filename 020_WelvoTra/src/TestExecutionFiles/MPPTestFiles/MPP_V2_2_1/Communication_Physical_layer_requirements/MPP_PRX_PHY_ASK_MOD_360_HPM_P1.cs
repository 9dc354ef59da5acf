/*
 * Measures PRx ASK modulation at 360 kHz during high-power transfer. The constructor sets up the
 * 360 kHz power transfer phase, a 5-second capture window and a power-capability heading per coil
 * index. ExecuteTestcase saves the MPP memory bank, works out the coil position code and subtest
 * id, starts the test across all phases and stores one capture. ValidateSubTest checks the ping
 * phase, isolates the 360 kHz power phase and finds the control-stabilized assertion. It then
 * gathers ASK packets in the 5 seconds after the first one, checks their timing, and counts
 * eye-measurement passes against max(floor(0.95 × Ntotal), 1). Its finally block merges the two
 * sub-results and the per-packet results into the main test result.
 */
using AppFrameWork;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

// <summary>
// PRx ASK modulation Depth High Power (360kHz) – PRxDUT test procedure (P1)
// </summary>
namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Communication_Physical_layer_requirements
{
    /// <summary>
    /// PRx ASK modulation Depth High Power (360kHz) – PRxDUT test procedure (P1)
    /// </summary>
    class MPP_PRX_PHY_ASK_MOD_360_HPM_P1 : TCExecutionAbstract
    {
        /// <summary>
        /// Length of the ASK capture window, set to 5 in the constructor. It is used both to pick
        /// packets and in the timing check.
        /// </summary>
        private readonly int totalCaptureRequiredInSec = 0;
        /// <summary>
        /// Maps each coil-index test case to the power-capability text shown in the Npass
        /// description. Test cases not in the table get an empty heading.
        /// </summary>
        private readonly Dictionary<ComplianceTestEnum, string> testHeadings = null;

        public MPP_PRX_PHY_ASK_MOD_360_HPM_P1()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // The phase parameters are set before any capture, with no expected packet list.
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.Freq_360kHz, Phase_Type.Power_transfer_Phase, null);
            totalCaptureRequiredInSec = 5;

            testHeadings = new Dictionary<ComplianceTestEnum, string>()
            {
                { ComplianceTestEnum.MPP_PRX_PHY_ASK_MOD_360_HPM_P1_COIL_IDX_1  , "min(100 % PRxDUT Max power, 25 W)" },
                { ComplianceTestEnum.MPP_PRX_PHY_ASK_MOD_360_HPM_P1_COIL_IDX_2  , "min(100 % PRxDUT Max power, 25 W)" },
                { ComplianceTestEnum.MPP_PRX_PHY_ASK_MOD_360_HPM_P1_COIL_IDX_3  , "min(60 % PRxDUT Max power, 15 W)" },
                { ComplianceTestEnum.MPP_PRX_PHY_ASK_MOD_360_HPM_P1_COIL_IDX_4  , "min(60 % PRxDUT Max power, 15 W)" },
                { ComplianceTestEnum.MPP_PRX_PHY_ASK_MOD_360_HPM_P1_COIL_IDX_5  , "max(1 W, min(20 % PRxDUT Max power, 5 W))" },
                { ComplianceTestEnum.MPP_PRX_PHY_ASK_MOD_360_HPM_P1_COIL_IDX_6  , "max(1 W, min(20 % PRxDUT Max power, 5 W))" },
                { ComplianceTestEnum.MPP_PRX_PHY_ASK_MOD_360_HPM_P1_COIL_IDX_7  , "max(1 W, min(20 % PRxDUT Max power, 5 W))" },
                { ComplianceTestEnum.MPP_PRX_PHY_ASK_MOD_360_HPM_P1_COIL_IDX_8  , "min(100 % PRxDUT Max power, 25 W)" },
                { ComplianceTestEnum.MPP_PRX_PHY_ASK_MOD_360_HPM_P1_COIL_IDX_9  , "min(100 % PRxDUT Max power, 25 W)" },
                { ComplianceTestEnum.MPP_PRX_PHY_ASK_MOD_360_HPM_P1_COIL_IDX_10 , "min(60 % PRxDUT Max power, 15 W)" },
                { ComplianceTestEnum.MPP_PRX_PHY_ASK_MOD_360_HPM_P1_COIL_IDX_11 , "min(60 % PRxDUT Max power, 15 W)" },
                { ComplianceTestEnum.MPP_PRX_PHY_ASK_MOD_360_HPM_P1_COIL_IDX_12 , "max(1 W, min(20 % PRxDUT Max power, 5 W))" },
                { ComplianceTestEnum.MPP_PRX_PHY_ASK_MOD_360_HPM_P1_COIL_IDX_13 , "max(1 W, min(20 % PRxDUT Max power, 5 W))" },
                { ComplianceTestEnum.MPP_PRX_PHY_ASK_MOD_360_HPM_P1_COIL_IDX_14 , "max(1 W, min(20 % PRxDUT Max power, 5 W))" },
            };
        }

        public override void PreExecutionCheck()
        {

        }
        public override bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId, null);
            // The MPP memory bank is written to MemBankData.bin under DirSignalPath before the
            // test starts. This method does not check m_IsSelected.
            JSONSerializer.SerializeInBin(FWAppObj.FWHost.RTDataManager.m_MemBank_MPP, FWAppObj.FWHost.DirSignalPath + "MemBankData.bin");

            int positonID = GetPositionId(testCase.TestCaseEnum);
            int subtestId = ObjComm.obj_MPPhelper_2_2.GetSubTestID(testCase.TestCaseEnum);
            // Wait limit is the 15-minute delay parameter multiplied by the number of selected
            // test cases.
            int maxtimereq = ObjComm.QITimingParameters._15_MinutesDelay * MPP_Helper.noOfTestCaseSel;

            // The position code from GetPositionId is passed along with the subtest id, and the
            // test is started across all phases.
            ObjComm.startTestCase_MPP(2, subtestId, MPP_TestCase_Phase_TPT.All_phases, true, positonID);

            ObjComm.waitforvalidMsgs(10, maxtimereq, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            ObjComm.Stop_Service(testCase.TestId, null);

            return status;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return status;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;
            int Npass = 0;
            int NpassMag = 0;
            int NpassPhase = 0;
            int NTotal = 0;

            bool skipExecution = false;
            List<QITestResult> QResultObCollection = new List<QITestResult>();
            QITestResult validateNpass360 = new QITestResult("Validate Npass", 1);
            QITestResult validateAsk360 = new QITestResult($"Validate ASK packet for a period of {totalCaptureRequiredInSec} seconds", 2);

            validateNpass360.UpdateTestDesc("Expected: Npass ≥ max(\u00A0floor(Ntotal* 95%), 1 )");
            validateNpass360.UpdateTestDesc($"Power Capability: {GetTestHeading()}");

            List<QITestResult> subTestResults = new List<QITestResult>() { validateNpass360, validateAsk360 };

            try
            {
                // The ping phase must pass before any power-phase analysis. When it fails, the
                // sub-results keep whatever ValidatePingPhase wrote.
                status = ObjComm.obj_MPPhelper_2_2.ValidatePingPhase(subTestResults, QiPktData, OperatingFrequency.Freq_360kHz);
                if (!status)
                    return status;

                // Messages of the 360 kHz power phase up to detach. Without them both checks
                // become INCONCLUSIVE.
                QIPhaseControl power_360k = ObjComm.obj_MPPhelper_2_2.GetPhaseMsgsUptoDetachPhase(QiPktData, Phase_Type.DetectPhase, OperatingFrequency.Freq_360kHz);
                if (power_360k == null)
                {
                    foreach (QITestResult QObjhpm3P1ASKMod in subTestResults)
                    {
                        QObjhpm3P1ASKMod.UpdateTestResult(TestResult.INCONCLUSIVE);
                        QObjhpm3P1ASKMod.UpdateTestDesc("TPT failed to log power transfer phase");
                    }
                    return status;
                }

                // The control-stabilized assertion anchors the capture window. If it is missing,
                // both checks are INCONCLUSIVE.
                AssersionMsg controlStabilize = ObjComm.obj_MPPhelper_2_2.GetExpectedAssertionMessage(power_360k.assertMsgs, MsgType.ASK_w_XCEtoCloseLoop_360k);
                if (controlStabilize == null)
                {
                    validateNpass360.UpdateTestResult(TestResult.INCONCLUSIVE);
                    validateAsk360.UpdateTestResult(TestResult.INCONCLUSIVE);
                    ObjComm.obj_MPPhelper_2_2.UpdateTestResultswithMapping(validateNpass360, power_360k, "Control did not stabilize");
                    return status;
                }

                // The first implicit (ASK) packet that starts after the stabilization assertion
                // ends.
                QIMsg firstAskPkt = power_360k.qIMsgs.Find(x => x.msgCategory == MsgCategory.ImplicitPkts && x.dStartTime > controlStabilize.dStopTime);
                if (firstAskPkt == null)
                {
                    validateNpass360.UpdateTestResult(TestResult.INCONCLUSIVE);
                    validateAsk360.UpdateTestResult(TestResult.INCONCLUSIVE);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(validateNpass360, controlStabilize, "TPT failed to log ASK packet after control stabilized");
                    return status;
                }

                // Example: if the first ASK packet starts at 12.3 s, the limit is 17.3 s. The
                // lower bound below uses the assertion's start time, not its stop time, so packets
                // between the two are included.
                double expectedCaptureLimit = firstAskPkt.dStartTime + totalCaptureRequiredInSec;
                List<QIMsg> askPktsin3sec_360 = power_360k.qIMsgs.FindAll(pkt => pkt.msgCategory == MsgCategory.ImplicitPkts && pkt.dStartTime > controlStabilize.dStartTime && pkt.dStartTime <= expectedCaptureLimit);

                // Eye measurement and the Npass verdict run only if the packet timing check
                // succeeds.
                status = ObjComm.obj_MPPhelper.ValidatePacketTimings(subTestResults, validateAsk360, askPktsin3sec_360, controlStabilize, totalCaptureRequiredInSec);
                if (status)
                {
                    NTotal = askPktsin3sec_360.Count;
                    StatusWindow.TestCurrentstep = $"Captured {askPktsin3sec_360.Count} ASK packets within {totalCaptureRequiredInSec} seconds";
                    UpdateTestLimits(out EyeResultsLimits PhaseEyeResults, out EyeResultsLimits MagEyeResults);
                    (Npass, NpassMag, NpassPhase, skipExecution) = ObjComm.obj_MPPhelper.UpdateEyeMeasureForQIPkts(QResultObCollection, askPktsin3sec_360, Npass, MagEyeResults, PhaseEyeResults);
                    if (skipExecution)
                    {
                        validateNpass360.UpdateTestDesc("User stopped or skipped the test case");
                        validateNpass360.UpdateTestResult(TestResult.INCONCLUSIVE);
                    }
                    // Examples: Ntotal 20 gives floor(19.0) = 19. Ntotal 1 gives floor(0.95) = 0,
                    // raised to 1. Ntotal 0 also needs 1, so an empty window cannot pass.
                    double maxfloor95 = Math.Max(Math.Floor(NTotal * 0.95), 1);//Rounding off 
                    validateNpass360.UpdateTestDesc($"max(floor(Ntotal* 95%), 1): {maxfloor95}");
                    // This guard protects FirstOrDefault, whose start time stamps the Npass
                    // measurement.
                    if (askPktsin3sec_360?.Count > 0)
                    {
                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.ASK_Npass, askPktsin3sec_360.FirstOrDefault().dStartTime, Npass, Measurement_Unit.Hexidecimal));
                    }
                    // On a user skip, the INCONCLUSIVE result set above is kept. The counts are
                    // still written to the description.
                    if (!skipExecution)
                        validateNpass360.UpdateTestResult(Npass >= maxfloor95 ? TestResult.PASS : TestResult.FAIL);
                    validateNpass360.UpdateTestDesc($"Npass_mag: {NpassMag}\n" +
                                $"Npass_phase: {NpassPhase}\n" +
                                $"Ntotal: {NTotal}\n" +
                                $"Npass: {Npass}");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ConsoleWrite, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                // Runs on every return path and after a logged exception. Both sub-results and the
                // per-packet results always reach testobj.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, subTestResults);
                testobj.TestList.AddRange(QResultObCollection);
            }
            return status;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs) { }

        #region user defined functions
        /// <summary>
        /// Maps the coil position attribute of the test case enum to a single-bit code. For
        /// example, _Long gives 4 and _OverLong gives 16. Any position not listed gives 0.
        /// </summary>
        private int GetPositionId(ComplianceTestEnum testCaseEnum)
        {
            int positonID = 0;
            CoilPositionField coilPosition = EnumHelper.GetEnumBasedOnAttribute<CoilPositionField>(EnumHelper.GetCoilPositionFromEnum(testCaseEnum), TestCaseAttributes.COIL_POSITION);

            switch (coilPosition)
            {
                case CoilPositionField._short:
                    positonID = 1;
                    break;
                case CoilPositionField._Medium:
                    positonID = 2;
                    break;
                case CoilPositionField._Long:
                    positonID = 4;
                    break;
                case CoilPositionField._UltraLong:
                    positonID = 8;
                    break;
                case CoilPositionField._OverLong:
                    positonID = 16;
                    break;
                default:
                    positonID = 0;
                    break;
            }

            return positonID;
        }

        private string GetTestHeading()
        {
            return testHeadings.TryGetValue(testCase.TestCaseEnum, out var h) ? h : string.Empty;
        }

        /// <summary>
        /// Builds the phase and magnitude eye limits passed to UpdateEyeMeasureForQIPkts. If
        /// construction throws, an error message box is shown and both out values stay null.
        /// </summary>
        private void UpdateTestLimits(out EyeResultsLimits PhaseEyeResults, out EyeResultsLimits MagEyeResults)
        {
            PhaseEyeResults = null;
            MagEyeResults = null;
            try
            {
                PhaseEyeResults = new EyeResultsLimits(3, 13, false, -1.0, 0.75);
                MagEyeResults = new EyeResultsLimits(200, 13, true, 3.0, 0.75);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ShowErrorMsgBox, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        #endregion
    }
}
