/*
 * Runs a ping-phase test in which the operator places an RFO and a spacer on the TPT, then checks
 * the logged traffic. It checks that the PRx sent a FOD_PRx_DATA_7 packet carrying g0, g1 and d0,
 * and that a FO_DETECTED_1057 assertion carries the expected FODMARGIN value. ExecuteTestcase
 * calls RFOPositionUpdate first, because its strings fill the operator prompts and later the
 * result texts. It then starts the service, waits, and stores one captured message set in
 * qIvalidationhelpers. ValidateTest passes only the first stored set to ValidateSubTest.
 * ValidateSubTest gates both sub-checks on ValidatePingPhase, and its finally block merges the two
 * sub-results into the main result on every exit path.
 */
using AppFrameWork;
using TelbeTix;
using WelvoTra;
using WelvoTra.MPP_Development;
using WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    public class MPP_PRX_FOD_MATEDQ_VALID_PARAMETERS : TCExecutionAbstract
    {
        /// <summary>
        /// Radial offset used in the prompts and in the FO check; set by RFOPositionUpdate, which
        /// must run before ValidateFOPresence reads it.
        /// </summary>
        private string RFOPositionInfo = string.Empty;
        /// <summary>
        /// Spacer thickness for the prompt; stays empty for any test case other than K11_12, K13 or
        /// K14.
        /// </summary>
        private string PositionInfo = string.Empty;
        private readonly string matedQCoeffShortName = string.Empty;
        public MPP_PRX_FOD_MATEDQ_VALID_PARAMETERS() : base()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.MPP_100_to_148_kHz, Phase_Type.Ping_Phase, null);
            // Resolved once here so every sub-test title and description uses the same packet
            // name.
            matedQCoeffShortName = EnumHelper.GetPacketShortForm(MsgType.FOD_PRx_DATA_7);
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool bRes = false;
            string testCaseInfo = CommonHelper.GetPositionInfo_MPP(testCase.TestCaseEnum);
            // Must come before the prompts below, since they interpolate PositionInfo and
            // RFOPositionInfo.
            RFOPositionUpdate();
            FWAppObj.FWHost.ShowMessage("Arrange RFO, spacer and PRx device in the given order", "TPT_MatedQ_Setup.png");
            FWAppObj.FWHost.ShowMessage($"Position the RFO#MPP1A at a radial offset of {RFOPositionInfo} mm from the centre of the TPT\nNote: RFO#MPP1A thickness (1.5 mm), insert the {PositionInfo} mm spacer to adjust the coil position {testCaseInfo}");
            ObjComm.Start_Service(testCase.TestId);

            // The wait scales with the number of selected test cases: with three selected it is
            // three times the per-case constant.
            int iWait = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            ObjComm.startTestCase_MPP((int)AccessoryType.RPP_Default, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.MAX_POWER, true);
            ObjComm.waitforvalidMsgs(10, iWait, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            // Exactly one helper is added per run, and validation reads only index 0.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));

            // The service stops before the operator is told to remove the RFO.
            ObjComm.Stop_Service(testCase.TestId);
            FWAppObj.FWHost.ShowMessage("Remove RFO#MPP1A for next test execution");
            return bRes;
        }
        

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool bResult = false;
            // An empty list means no capture was stored, so the result becomes INCONCLUSIVE
            // instead of being validated.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that ValidateSubTest left on the same object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bResult;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bResult = false;
            QITestResult matedQCoeffTest = new QITestResult($"Verify PRx sends {matedQCoeffShortName} packet", 1);
            QITestResult foPresenceTest = new QITestResult($"Verify FO presence at {RFOPositionInfo} mm", 3);
            // Both sub-results go through ping-phase validation and are merged together in the
            // finally block.
            List<QITestResult> lstQitests = new List<QITestResult> { matedQCoeffTest, foPresenceTest };

            try
            {
                bResult = ObjComm.obj_MPPhelper_2_2.ValidatePingPhase(lstQitests, QiPktData, OperatingFrequency.MPP_100_to_148_kHz);
                // On an early return the finally block still merges the sub-results, which keep
                // whatever state ValidatePingPhase gave them.
                if (!bResult)
                    return bResult;
                ValidateMatedQCoeffPacket(QiPktData, matedQCoeffTest);
                ValidateFOPresence(QiPktData.FWassersionMsgs, foPresenceTest);

            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown, so bResult keeps its last assigned value.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, lstQitests);
            }
            return bResult;
        }

        /// <summary>
        /// Left empty; grouped messages are not used by this test.
        /// </summary>
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }

        private void RFOPositionUpdate()
        {
            // Enum values not listed leave PositionInfo unchanged.
            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.K11_12:
                    PositionInfo = "0.5";
                    break;
                case ComplianceTestEnum.K13:
                case ComplianceTestEnum.K14:
                    PositionInfo = "2";
                    break;
            }
            // Every test case uses the same offset, which ValidateFOPresence compares against.
            RFOPositionInfo = "20.0";
        }

        private void ValidateMatedQCoeffPacket(QIvalidationhelper QiPktData, QITestResult matedQCoeffTest)
        {
            try
            {
                QIPhaseControl phaseMsgs = ObjComm.obj_MPPhelper_2_2.GetMaxPhaseMsgs(QiPktData, Phase_Type.Ping_Phase, OperatingFrequency.MPP_100_to_148_kHz, MsgType.FOD_PRx_DATA_7);
                // A null phaseMsgs makes this comparison false, so a missing phase is treated like
                // an empty one and yields INCONCLUSIVE.
                if (phaseMsgs?.qIMsgs.Count > 0)
                {
                    // The packet is located through its g0 element.
                    QIMsg matedQCoeffMsg = ObjComm.obj_MPPhelper_2_2.GetExpectedQIMessage(phaseMsgs.qIMsgs, MsgType.FOD_PRx_DATA_7, MsgDecodedEnum.ML_FIXED_POINT_COEFFICIENT_g0, MsgCategory.DEFAULT);
                    if (matedQCoeffMsg != null)
                    {
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(matedQCoeffTest, matedQCoeffMsg, $"PRx sent {matedQCoeffShortName} packet at {UnitFormatter.FormatValue(matedQCoeffMsg.dStartTime, Measurement_Unit.Second)}");
                        // A missing element decodes to 0 through `?? default`, so an absent
                        // coefficient is reported as 0 rather than failing.
                        double g0Val = ObjComm.obj_MPPhelper_2_2.GetQIdecodedElement(matedQCoeffMsg.iMsgElements, MsgDecodedEnum.ML_FIXED_POINT_COEFFICIENT_g0)?.DecodedVal ?? default;
                        double g1Val = ObjComm.obj_MPPhelper_2_2.GetQIdecodedElement(matedQCoeffMsg.iMsgElements, MsgDecodedEnum.ML_FIXED_POINT_COEFFICIENT_g1)?.DecodedVal ?? default;
                        double d0Val = ObjComm.obj_MPPhelper_2_2.GetQIdecodedElement(matedQCoeffMsg.iMsgElements, MsgDecodedEnum.ML_FIXED_POINT_OFFSET_d0)?.DecodedVal ?? default;
                        matedQCoeffTest.UpdateTestDesc($"g0: {g0Val}");
                        matedQCoeffTest.UpdateTestDesc($"g1: {g1Val}");
                        matedQCoeffTest.UpdateTestDesc($"d0: {d0Val}");
                        // The packet's start time is kept as the mated-Q timing measurement.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.FOD_PRx_MATEDQ_TIME, matedQCoeffMsg.dStartTime));
                        matedQCoeffTest.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        // Ping messages were logged but none matched, so this is FAIL, unlike the
                        // INCONCLUSIVE case where no messages exist at all.
                        matedQCoeffTest.UpdateTestResult(TestResult.FAIL);
                        ObjComm.obj_MPPhelper_2_2.UpdateTestResultswithMapping(matedQCoeffTest, phaseMsgs, $"TPT failed to log Negotiation Phase with {matedQCoeffShortName} packet");
                    }
                }
                else
                {
                    matedQCoeffTest.UpdateTestResult(TestResult.INCONCLUSIVE);
                    matedQCoeffTest.UpdateTestDesc($"TPT failed to log Negotiation Phase with {matedQCoeffShortName} packet");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        private void ValidateFOPresence(List<AppFrameWork.AssersionMsg> assertionMsgs, QITestResult foPresenceTest)
        {
            try
            {
                AssersionMsg foDecisionMsg = ObjComm.obj_MPPhelper_2_2.GetExpectedAssertionMessage(assertionMsgs, MsgType.FO_DETECTED_1057, -1, -1, false);
                if (foDecisionMsg != null)
                {                  
                    // This decoded margin alone decides pass or fail.
                    double fodDecisionVal = foDecisionMsg.assertionMsgElements.GetMsgElement(MsgDecodedEnum.FODMARGIN).DecodedVal;

                    if (RFOPositionInfo == "20.0")
                    {
                        // Only an exact 2 passes; for example, a decoded 1 or 3 gives FAIL.
                        if (fodDecisionVal == 2)
                        {
                            foPresenceTest.UpdateTestResult(TestResult.PASS);
                            foPresenceTest.UpdateTestDescWithoutDecimalRounding($"FO was detected at {RFOPositionInfo} mm from centre with RFO MPP1A");
                            testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.FOD_PRX_FOUND, foDecisionMsg.dStartTime));
                        }
                        else
                        {
                            foPresenceTest.UpdateTestResult(TestResult.FAIL);
                            foPresenceTest.UpdateTestDescWithoutDecimalRounding($"FO was not detected at {RFOPositionInfo} mm from centre with RFO MPP1A");
                        }
                    }
                    // Runs for both pass and fail, and also when the offset check is skipped and
                    // the result stays untouched.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(foPresenceTest, foDecisionMsg, "");
                }
                else
                {
                    foPresenceTest.UpdateTestResult(TestResult.INCONCLUSIVE);
                    foPresenceTest.UpdateTestDesc($"TPT failed to log Negotiation Phase with {matedQCoeffShortName} packet");
                }
            }
            catch (Exception ex)
            {
                // Logged only; foPresenceTest keeps whatever result had been set before the
                // exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
    }
}
