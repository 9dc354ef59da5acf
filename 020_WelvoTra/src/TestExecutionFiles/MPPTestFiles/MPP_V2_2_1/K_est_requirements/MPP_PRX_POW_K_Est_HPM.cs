/*
 * Checks the receiver's k(est) value, taken from firmware assertions, against the tester's
 * configured actual k. The constructor registers the expected identification and configuration
 * packet list at 80 kHz. ExecuteTestcase captures messages into a single validation helper, and
 * ValidateTest passes that helper to ValidateSubTest. ValidateSubTest checks the ping phase first.
 * If that passes, VerifyKestErr computes the relative error |k − k(est)| / k and grades it against
 * 0.06. Only the k(est) error result is in the list given to UpdateMainTestRes; the selector
 * result receives a limit description only.
 */
using AppFrameWork;
using Microsoft.VisualBasic;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;
using static AppFrameWork.ExtensionMethods;
using static WelvoTra.ModuleHelperTPT;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.K_est_requirements
{
    internal class MPP_PRX_POW_K_Est_HPM : TCExecutionAbstract
    {
        #region Declaration
        /// <summary>
        /// Relative-error limit, exclusive: kEstErr must be strictly below 0.06 to pass.
        /// </summary>
        private readonly double _kestPassLimit = 0;
        /// <summary>
        /// The value that the KEST COEFF selector field must equal in VerifyKestCoEff.
        /// </summary>
        private readonly double _selectorValue = 0;
        /// <summary>
        /// Expected packet sequence for the identification and configuration phase, built in the
        /// constructor and handed to UpdatePhaseSeqParams.
        /// </summary>
        List<PacketDataModel> LstOfExpPkts = null;
        #endregion

        #region Constructor
        public MPP_PRX_POW_K_Est_HPM()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            _kestPassLimit = 0.06;
            _selectorValue = 0;
            
            // Builds the expected ID/config packet list around NEGOTIATED_FSK_INFO_2 and registers
            // it for 80 kHz at construction, before ExecuteTestcase runs.
            LstOfExpPkts = phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.NEGOTIATED_FSK_INFO_2);
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.Freq_80kHz, Phase_Type.Identification_And_Configuration_Phase, LstOfExpPkts, false);
        }
        #endregion

        #region Override Methods
        public override void PreExecutionCheck()
        {
            //Not Applicable
        }

        public override bool ExecuteTestcase()
{
    bool ret = false;

    // Start logging
    ObjComm.Start_Service(testCase.TestId);

    // The timeout scales with the number of selected test cases; for example, two selected cases
    // double the per-case wait constant.
    int timeout = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

    // Runs the identification and configuration sub-test, not a power-transfer one.
    ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId,
        MPP_TestCase_Phase_TPT.IdentificationAndConfiguration_Phase_SubTest);

    // Wait for validation message
    ObjComm.waitforvalidMsgs(10, timeout,
        ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), DSRPollStatus.Accepted));

    // Store validation helper
    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
        ComplianceSubtestEnum.NONE,
        testCase.TestResultObject.TestCoilType));

    ObjComm.Stop_Service(testCase.TestId);
    return ret;
}

        public override bool PreValidationCheck()
        {
            //Not Applicable
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            //Not Applicable
        }

        public override bool ValidateTest()
        {
            bool ret = false;

            // ExecuteTestcase adds exactly one helper, so an empty list means no captured messages
            // were stored.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result that UpdateMainTestRes set during ValidateSubTest.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages, Verify the setup and rerun", -1);
            }

            return ret;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
{
    bool returnResult = false;

    // Create and limit test results
    QITestResult iTestTR1 = new QITestResult("Verify Selector field of KEST COEFF", 1);
    QITestResult iTestTR2 = new QITestResult("Verify k(est)_err", 2);
    // Both results get their limit text here, before any validation, so they carry it even when
    // validation exits early.
    UpdateLimit(iTestTR1, iTestTR2);

    // Only iTestTR2 goes into this list, so only it is passed to ValidatePingPhase and reported by
    // UpdateMainTestRes.
    List<QITestResult> iTestTRs = new List<QITestResult> { iTestTR2 };

    try
    {
        #region PRE - VALIDATION

        // Validate ping phase messages
        returnResult = ObjComm.obj_MPPhelper_2_2.ValidatePingPhase(iTestTRs, QiPktData, OperatingFrequency.Freq_80kHz);
        // A failed ping-phase check leaves k(est) unevaluated; this return inside try still runs
        // the finally block, so the list is reported.
        if (!returnResult)
            return false;  // Early exit if validation fails

        #endregion PRE - VALIDATION

        // Validate k(est) error
        VerifyKestErr(QiPktData, iTestTR2);
    }
    catch (Exception ex)
    {
        // Log unexpected errors
        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
    }
    finally
    {
        // Ensure results are updated in main test report
        ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, iTestTRs);
    }

    return returnResult;
}

        /// <summary>
        /// Attaches each expected-limit string to its result. The pairs are held as tuples, so
        /// adding a limit means adding one entry.
        /// </summary>
        private void UpdateLimit(QITestResult iTestTR1, QITestResult iTestTR2)
        {
            try
            {
                (string strLimit, QITestResult iTestTR)[] tupleLimit = new (string, QITestResult)[]
                {
                    ("Expected selector value: 0", iTestTR1),
                    ("Expected kest_(err) < 0.06", iTestTR2)
                };

                foreach (var item in tupleLimit)
                {
                    string strLimit = item.strLimit;
                    QITestResult iTestTR = item.iTestTR;

                    iTestTR.UpdateTestDesc(strLimit, -1);
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(Ex));
            }
        }

        /// <summary>
        /// Looks up the PRx KEST COEFF packet by its selector element and passes when the decoded
        /// selector equals _selectorValue. A missing packet gives NOT_EXECUTED, and an exception is
        /// only logged.
        /// </summary>
        private void VerifyKestCoEff(QIvalidationhelper QiPktData, QITestResult iTestTR1)
        {
            try
            {
                QIMsg iKestCoffMsg = ObjComm.obj_MPPhelper_2_2.GetExpectedQIMessage(QiPktData.qIMsgs, MsgType.KEST_Coefficients, MsgDecodedEnum.Kest_Selector, MsgCategory.PRx);
                if (iKestCoffMsg == null)
                {
                    iTestTR1.UpdateTestResult(TestResult.NOT_EXECUTED);
                    iTestTR1.UpdateTestDesc($"PTx failed to log KEST COEFF data packet", -1);
                }
                else
                {
                    double Kest_Selector = iKestCoffMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.Kest_Selector).DecodedVal;

                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(iTestTR1, iKestCoffMsg);
                    if (Kest_Selector == _selectorValue)
                    {
                        iTestTR1.UpdateTestResult(TestResult.PASS);
                        iTestTR1.UpdateTestDesc($"The selector field of the KEST COEFF packet is set to {_selectorValue}", -1);
                    }
                    else
                    {
                        iTestTR1.UpdateTestResult(TestResult.FAIL);
                        iTestTR1.UpdateTestDesc($"The selector field of the KEST COEFF packet is not set to {_selectorValue}", -1);
                    }
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(Ex));
            }
        }

        /// <summary>
        /// Computes kEstErr from the firmware's k(est) assertion and the configured actual k,
        /// grades it, and records it as a measurement. kEst, kP and kEstErr start at -1 and keep
        /// that value if the step that sets them is not reached.
        /// </summary>
        private void VerifyKestErr(QIvalidationhelper QiPktData, QITestResult iTestTR2)
{
    double kEst = -1;
    double kP = -1;
    double kEstErr = -1;

    try
    {
        // Get the assertion message for kEst
        AssersionMsg assersionMsgKest = ObjComm.obj_MPPhelper_2_2.GetExpectedAssertionMessage(QiPktData.FWassersionMsgs, MsgType.ASSERTION_KEST);
        if (assersionMsgKest == null)
        {
            iTestTR2.UpdateTestResult(TestResult.NOT_EXECUTED);
            iTestTR2.UpdateTestDesc("PTx failed to compute k(est) value", -1);
            // Without the k(est) assertion there is nothing to compare, so the result is
            // NOT_EXECUTED and no measurement is added.
            return;
        }

        // Extract kEst from the message
        kEst = assersionMsgKest.assertionMsgElements.GetMsgElement(AssertionMsgElements.Kest).DecodedVal;
        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(iTestTR2, assersionMsgKest);

        // Get kP from tester configuration based on test case
        switch (testCase.TestCaseEnum)
        {
            // The actual k comes from the tester configuration for each test case: case 1 uses
            // kiActual_P1 and case 2 uses kiActual_P2. Other test cases leave kP at -1.
            case ComplianceTestEnum.QiPrx_PowTrans_KEst_TestCase1:
                kP = AppController.projectConfiguration.TesterConfigurationModel.kiActual_P1;
                break;
            case ComplianceTestEnum.QiPrx_PowTrans_KEst_TestCase2:
                kP = AppController.projectConfiguration.TesterConfigurationModel.kiActual_P2;
                break;
        }

        // Calculate kEstErr
        kEstErr = Math.Abs(kP - kEst) / kP;

        // Store in measurement object
        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(
            MeasurementType_TPT.Kest_Err,
            assersionMsgKest.dStartTime,
            kEstErr,
            Measurement_Unit.NoUnit,
            Measurement_Unit_Prefix.Factor_1E_0));

        // Map Vin and Vctx_PP measurements
        AssersionMsg assersionMsgVinVctxPP = ObjComm.obj_MPPhelper_2_2.GetExpectedAssertionMessage(QiPktData.FWassersionMsgs, MsgType.ASSERTION_VIN_VCTX);
        // The Vin/Vrect assertion is looked up in the same firmware assertion list. Its values are
        // only added as observations and do not affect the verdict.
        double measuredVin = assersionMsgVinVctxPP.assertionMsgElements.GetMsgElement(AssertionMsgElements.Measured_Vin).DecodedVal;
        double measuredVrectVout = assersionMsgVinVctxPP.assertionMsgElements.GetMsgElement(AssertionMsgElements.Measured_Vrect_Vout).DecodedVal;

        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(
            iTestTR2,
            assersionMsgVinVctxPP,
            $"Measured Vin: {measuredVin.FormatValue(Measurement_Unit.Volt_V)} and VCTX_PP: {measuredVrectVout.FormatValue(Measurement_Unit.Volt_V)} at {assersionMsgVinVctxPP.dStartTime.FormatValue(Measurement_Unit.second_s)}");

        // Add detailed description
        iTestTR2.UpdateTestDesc($"k(est)_err = |k - k(est)| / k\n" +
                                $"k: {kP}, k(est): {kEst}, k(est)_err: {kEstErr}", -1);

        // Determine pass/fail
        if (kEstErr < _kestPassLimit)
        {
            // Example: k = 0.30 and k(est) = 0.29 give |0.30 − 0.29| / 0.30 ≈ 0.033, below 0.06,
            // so the test passes; k(est) = 0.27 gives 0.10, so it fails.
            iTestTR2.UpdateTestResult(TestResult.PASS);
            iTestTR2.UpdateTestDesc($"k(est)_err value is lesser than {_kestPassLimit}", -1);
        }
        else
        {
            // An error exactly equal to 0.06 fails, because the check is strict less-than.
            iTestTR2.UpdateTestResult(TestResult.FAIL);
            iTestTR2.UpdateTestDesc($"k(est)_err value is greater than or equal to {_kestPassLimit}", -1);
        }
    }
    catch (Exception Ex)
    {
        // The exception is logged, not rethrown; iTestTR2 keeps whatever verdict and description
        // were set before it.
        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(Ex));
    }
}
        #endregion Override Methods
    }
}
