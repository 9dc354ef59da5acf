/*
 * Runs the receiver K-est check. The constructor registers the expected power-control packet for
 * the identification and configuration phase. ExecuteTestcase captures messages into one
 * validation helper. ValidateSubtest reads the estimated K coefficient from the
 * calibration-coefficients assertion and compares it with the configured actual Ki for the
 * sub-test, and a relative error below 0.06 passes. When ModuleHelperTPT.isKestTableGen is set,
 * the validation also appends one row to the shared KestTCValues string in a fixed order, Vrect,
 * Vctx, Vin, Pow and then Kest, each formatted with five decimals and -1 when unavailable.
 */
#region NameSpaces

using System;
using System.Collections.Generic;
using AppFrameWork;
using CalibLibrary.SysData.Data;
using TelroTra;
using PacketModuleLib;
using QiDataResultsModel;

#endregion

namespace WelvoTra.MPP_Development.MPPTestcases.K_est_requirements
{
    public class TD_1_7_1_MPP_PRX_POW_K_EST : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_1_7_1_MPP_PRX_POW_K_EST()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // add packet list as per the requirment
            List<PacketDataModel> lst_pktsearch = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.RPPING_RX_POWER_CONTROL_MIX_MODE_SUPPORT_CHANGE_NOTIFICATION);
            // Hands the expected packet list to the helper together with ListenHI and the
            // identification and configuration phase before any execution starts.
            m_ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.ListenHI, Phase_Type.Identification_And_Configuration_Phase, lst_pktsearch);

        }
        public bool ExecuteTestcase()
        {
            bool bReturn = false;

            m_ObjComm.Start_Service(testCase.TestId, null);
            // The wait budget is the per-case constant multiplied by the number of selected test
            // cases.
            int waitTimeAftCplOff = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                CoilType ct = CoilType.MP_A13;
                // Start the test case with one of the Tx coil(placed coil) and Rx(upstream) values
                m_ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId,
                      MPP_TestCase_Phase_TPT.TEST_CASE_EXECUTING_PHASE);
                // Messages are stored only when the test is selected, so otherwise the helper list
                // stays empty and ValidateTest reports INCOMPLETE.
                m_ObjComm.waitforvalidMsgs(10, waitTimeAftCplOff, m_ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // allow assertion messages also to be captured
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Power_control_Reserved_for_future_Tx_PID_subtest, ct));
            }
            // Now stop the service once all messages of required testcase are captured.
            m_ObjComm.Stop_Service(testCase.TestId, null);
            return bReturn;
        }
        public bool ValidateTest()
        {
            bool bReturn = false;
            // Validation part of the TestCase K_est
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the object's current TestResult after ValidateSubtest has handed
                // itest1 to UpdateMainTestRes.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify the setup and rerun.");
            }
            return bReturn;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;
            // validation of the Sub test case.
            QITestResult itest1 = new QITestResult("Validate Kest_Err value", 1);

            #region calculate K est
            try
            {
                // The call order fixes the column order of the table row: UpdateVrectValue appends
                // Vrect, UpdateVctxAndVin appends Vctx and Vin, and CalculatePow appends Pow. The
                // Kest value is appended later at the end of the try block.
                if (ModuleHelperTPT.isKestTableGen)
                {
                    double VRectvalue = UpdateVrectValue(QiPktData);
                    var (Vctx_value, Vin_value) = UpdateVctxAndVin(QiPktData);
                    CalculatePow(VRectvalue, Vctx_value, Vin_value);
                }
		        // Stays -1 when the assertion is missing or its coefficient does not decode, and
		        // that -1 is what the table row receives.
		        double calcKestValue = -1;
        #endregion

        #region Get actual K est value from config file
        // assert message
        AssersionMsg ams = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.RPP_ASSERTION_QUALIFICATION_RX_CALIBRATION_COEFFICIENTS_MEASUREMENTS);
        if (ams != null)
        {
            #region Validate K Est

            var (actualKest, successful) = ObjComm.obj_MPPhelper.GetAssrtEleDecodedVal(ams.assertionMsgElements, MsgDecodedEnum.K_EST_COEFFICIENT_ESTIMATED);
            if (successful)
            {
                calcKestValue = actualKest;
            }
            else
            {
                itest1.UpdateTestResult(TestResult.INCOMPLETE);
                itest1.UpdateTestDesc(string.Format("Couldn't measure K-est value at {0}", ams.dStartTime));
            }

            // -1 means the test case enum maps to no sub-test, and that case is reported as
            // INCOMPLETE below.
            var subTestID = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);

            if (subTestID != -1)
            {
                // Get_Hi_Actual returns 0 for any sub-test other than 0 or 1, which the range
                // check then rejects.
                var Ki_actual = Get_Hi_Actual(subTestID);

                if (Ki_actual >= 0.4 && Ki_actual <= 0.96)
                {
                    // Relative error against the configured value. For example, Ki 0.8 with Kest
                    // 0.77 gives 0.0375, which passes, while Ki 0.5 with Kest 0.45 gives 0.1,
                    // which fails.
                    var error = Math.Abs(Ki_actual - calcKestValue) / Ki_actual;

                    // Because Ki_actual is at least 0.4 here, the error is zero only when the
                    // decoded estimate equals it exactly, and that case is reported as INCOMPLETE.
                    if (error <= 0)
                    {
                        itest1.UpdateTestResult(TestResult.INCOMPLETE);
                        itest1.UpdateTestDesc("Verify alpha co-efficients, test setup and rerun");
                    }
                    else if (error < 0.06)
                    {
                        itest1.UpdateTestResult(TestResult.PASS);
                        itest1.UpdateTestDesc($"K estimate error value is {error} and it is not greater than 0.06." +
                            $" Obtained Ki_actual:{Ki_actual} Kest:{calcKestValue}");
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.FAIL);
                        itest1.UpdateTestDesc($"K estimate error value is {error} and it is greater than 0.06." +
                            $" Obtained Ki_actual:{Ki_actual} Kest:{calcKestValue}");
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCOMPLETE);
                    itest1.UpdateTestDesc($"K_actual value is {Ki_actual} not within the range [0.4, 0.96], enter proper input and rerun");
                }
            }
            else
            {
                itest1.UpdateTestResult(TestResult.INCOMPLETE);
                itest1.UpdateTestDesc("Incorrect sub test id passed. Verify setup and rerun.");
            }
            

            // Mapping uses the calibration assertion whether or not its coefficient decoded.
            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, ams, "");

            #endregion
        }
        else
        {
            // No assertion means no comparison, but with table generation on, -1 is still appended
            // as the Kest column.
            itest1.UpdateTestResult(TestResult.INCOMPLETE);
            itest1.UpdateTestDesc("K estimate assertion message was not found. Verify setup and rerun.");
        }
        // Appended without a trailing comma, so this value closes the row started by the three
        // helper methods.
        if (ModuleHelperTPT.isKestTableGen) ModuleHelperTPT.KestTCValues += string.Format("{0:F5}", (calcKestValue));
        #endregion
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. finally still passes itest1 on, and any table
                // columns already appended remain in KestTCValues.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubTest()" + ex);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1 });
            }
            return ret;
        }

        #region K-est Table generation

        /// <summary>
        /// Computes Vrect / (Vctx + Vin). For example, Vrect 10, Vctx 3 and Vin 2 give 2. Pow stays
        /// -1 when the sum is 0 or Vrect is -1, and the value is always appended with a trailing
        /// comma.
        /// </summary>
        static void CalculatePow(double Vrect, double Vctx_value, double Vin_value)
        {
            double Pow = -1;
            try
            {
                var deno = Vctx_value + Vin_value;
                if (deno != 0 && Vrect != -1)
                {
                    Pow = Vrect / deno;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
            }
            finally
            {
                ModuleHelperTPT.KestTCValues += string.Format("{0:F5},", (Pow));
            }
        }

        (double, double) UpdateVctxAndVin(QIvalidationhelper QiPktData)
        {
            
            // Both voltages stay -1 when the matching-measurements assertion is missing or a
            // decode throws. Both columns are still written in finally.
            double Vctx_value = -1;

            double Vin_value = -1;
            bool success_Vctx = false;
            bool success_Vin = false;
            try
            {

                // Assertion message
                AssersionMsg ams = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.RPP_ASSERTION_VALIDATION_TX_MATCHING_MEASUREMENTS);
                (Vctx_value, success_Vctx) = ObjComm.obj_MPPhelper.GetAssrtEleDecodedVal(ams.assertionMsgElements, MsgDecodedEnum.MEASURED_CARRIER_BOARD_MATCHING_VOLTAGE_VCTX);
                (Vin_value, success_Vin) = ObjComm.obj_MPPhelper.GetAssrtEleDecodedVal(ams.assertionMsgElements, MsgDecodedEnum.MEASURED_PRX_INPUT_NODE_VIN_VOLTAGE);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
            }
            finally
            {
                ModuleHelperTPT.KestTCValues += string.Format("{0:F5}, {1:F5},", (Vctx_value), (Vin_value));
            }
            return (Vctx_value, Vin_value);

        }

        double UpdateVrectValue(QIvalidationhelper QiPktData)
        {
            // -1 is kept when no mix-mode power-control packet or rectified-voltage element is
            // found.
            double VRect_value = -1;
            try
            {
                // Only the first matching power-control packet in the captured messages is read.
                QIMsg pwrCtrl =  QiPktData.qIMsgs.Find(x => x.msgType == MsgType.RPPING_RX_POWER_CONTROL_MIX_MODE_SUPPORT_CHANGE_NOTIFICATION);
                if (pwrCtrl != null)
                {
                    QIMsgElement value = pwrCtrl.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.RX_MIX_MODE_ACTIVE_RECTIFIED_VOLTAGE);
                    if (value != null)
                    {
                        VRect_value = value.DecodedVal;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
            }
            finally
            {
                ModuleHelperTPT.KestTCValues += string.Format("{0:F5},", (VRect_value));
            }
            return VRect_value;
        }
        #endregion
        double get_k_est_value(int subTestID) // for MPP
        {
            double Kest_val = 0;
            MPLA_Coil_Parameters mpla_coil_params = CommonAPILib.BoardCaliData_Mpp.MpLA_Coil_Parameters;
            switch (subTestID)
            {
                case 0: // 876 kHz
                    if (mpla_coil_params.MATED_KI_00 == 0) // MPP Cal LA coil
                    {
                        Kest_val = 8700; // 87 coupling factor
                    }
                    else
                    {
                        Kest_val = mpla_coil_params.MATED_KI_00;
                    }
                    break;

                case 1: // 722 kHz
                    if (mpla_coil_params.MATED_KI_22 == 0) // MPP Cal MA coil
                    {
                        Kest_val = 7200; // 72 coupling factor
                    }
                    else
                    {
                        Kest_val = mpla_coil_params.MATED_KI_22;
                    }
                    break;
            }
            double Kest_val_scaled = (Kest_val / 10000); // Ki coeff to be used
            return Kest_val_scaled;
        }
        /// <summary>
        /// Maps sub-test 0 to kiActual_P1 and sub-test 1 to kiActual_P2 from the project tester
        /// configuration. Any other ID, or an exception, leaves 0, which falls outside the accepted
        /// [0.4, 0.96] range.
        /// </summary>
        double Get_Hi_Actual(int subtestiD)
        {
            double Hi_Actual = 0;
            try
            {
                switch (subtestiD)
                {
                    case 0: // LD 2 & 876 kHz
                        Hi_Actual = AppController.projectConfiguration.TesterConfigurationModel.kiActual_P1;
                        break;

                    case 1: // LD 3 & 722 kHz
                        Hi_Actual = AppController.projectConfiguration.TesterConfigurationModel.kiActual_P2;
                        break;

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> Get_Hi_Actual()" + ex);
            }
            return Hi_Actual;
        }
    }
}
