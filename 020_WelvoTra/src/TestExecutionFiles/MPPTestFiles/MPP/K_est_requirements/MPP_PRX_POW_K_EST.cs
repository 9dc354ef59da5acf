/*
 * Runs one test case that checks how close the receiver's reported k estimate is to a configured
 * actual value, and can also build one row of captured values for a k(est) table. The constructor
 * sets the expected packets and the 128kHz configuration phase on the shared comm object,
 * ExecuteTestcase captures one message group into qIvalidationhelpers, and ValidateTest passes the
 * first group to ValidateSubTest. When ModuleHelperTPT.isKestTableGen is set, UpdateVrectValue,
 * UpdateVctxAndVin, CalculatePow and then ValidateSubTest itself append to the shared
 * ModuleHelperTPT.KestTCValues string in that order, so the call order fixes the column order of
 * the row.
 */
using AppFrameWork;
using CalibLibrary.SysData.Data;
using TelroTra;
using DorvoNor;
using WelvoTra.MPP_Development;
using WelvoTra.TestExecutionFiles;
using WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.K_est_requirements;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.K_est_requirements
{
    class MPP_PRX_POW_K_EST : TCExecutionAbstract
    {
        public MPP_PRX_POW_K_EST()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // The expected packet list for the configuration phase is built around
            // MSG_TYPE_C_HOST_ASK_RECV_EPT, the same message UpdateVrectValue later reads its
            // value from.
            List<PacketDataModel> expPktLstforID = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.MSG_TYPE_C_HOST_ASK_RECV_EPT);
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.MPP_128kHz, Phase_Type.CONFIGURATION_SENT, expPktLstforID);
        }

        public override void PreExecutionCheck() { }

        public override bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId);
            // The wait budget grows with the number of selected test cases: the per-case constant
            // times MPP_Helper.noOfTestCaseSel.
            int TestCaseWaitTime = WelvoTra.MPP_Development.Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType AsscoiatedCoil = CoilType.MPP_Name_06_Coil; //just need some value here since we dont need 
                //this param now
                ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.XCEs_POST_IDPWRTX_TO_XCE);
                // some delay
                ObjComm.waitforvalidMsgs(10, TestCaseWaitTime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Everything captured during the run becomes a single validation group, and
                // ValidateTest only ever reads index 0.
                QIvalidationhelper grpMsg = new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, AsscoiatedCoil);
                qIvalidationhelpers.Add(grpMsg);
            }
            ObjComm.Stop_Service(testCase.TestId);
            // status is never set, so this always returns false; the outcome is carried by the
            // captured group in qIvalidationhelpers.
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
                // Re-applies the result that ValidateSubTest left on TestResultObject after
                // merging its sub-result.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No captured group means there is nothing to judge, so the run is reported as
                // ResultNotFound rather than FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.ResultNotFound);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify the setup and rerun.", -1);
            }
            return status;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;
            QITestResult kest_err_value = new QITestResult("Validate k(est)_err value", 1);
            double kestimate = -1;
            try
            {
                // In the table path each helper appends its value and a separator, giving Vrect,
                // Vctx, Vin and the power proxy before the k estimate is appended at the end of
                // this method.
                if (ModuleHelperTPT.isKestTableGen)
                {
                    double Vrect = UpdateVrectValue(QiPktData);
                    (double Vctx_value, double Vin_value) = UpdateVctxAndVin(QiPktData);
                    CalculatePow(Vrect, Vctx_value, Vin_value);
                }

                kestimate = -1;
                // Only the first MSG_TYPE_RPP_KEST assertion in the captured group is used.
                var _kestAssersion = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MSG_TYPE_RPP_KEST);
                if (_kestAssersion != null)
                {
                    (double valk_est, bool statuskest) = ObjComm.obj_MPPhelper.GetAssrtEleDecodedVal(_kestAssersion.assertionMsgElements, MsgDecodedEnum.MSG_DE_RPP_KEST);
                    // On a failed decode kestimate keeps its -1 default and the sub-result is
                    // marked ResultNotFound.
                    if(statuskest)
                    {
                        kestimate = valk_est;
                    }
                    else
                    {
                        kest_err_value.UpdateTestResult(TestResult.ResultNotFound);
                        kest_err_value.UpdateTestDesc($"Couldn't measure K(est) value at {_kestAssersion.dStartTime}");
                    }
                    // The sub test id chooses which configured actual value is compared, and -1 is
                    // treated as an invalid id.
                    int testSubId = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                    if (testSubId != -1)
                    {
                        double hi_Actual = Get_Hi_Actual(testSubId);

                        // Actual values outside the closed range 0.4 to 0.96 are rejected as bad
                        // input; the 0 that Get_Hi_Actual returns for an unknown id also ends up
                        // here.
                        if((hi_Actual >= 0.4) && (hi_Actual <= 0.96))
                        {
                            // Relative error of the estimate against the actual value: actual 0.80
                            // and estimate 0.76 give |0.80 - 0.76| / 0.80 = 0.05. hi_Actual is at
                            // least 0.4 here, so the division is never by zero.
                            double KestErr = Math.Abs(hi_Actual - kestimate) / hi_Actual;
                            // The error is recorded as a measurement before the pass/fail
                            // decision, so it is kept whatever the outcome.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT._75, _kestAssersion.dStartTime, KestErr));
                            // With hi_Actual positive, KestErr can only be zero here, which means
                            // the estimate equals the actual value exactly; that case is reported
                            // as ResultNotFound rather than PASS.
                            if (KestErr <= 0)
                            {
                                kest_err_value.UpdateTestResult(TestResult.ResultNotFound);
                                kest_err_value.UpdateTestDesc("Verify alpha co-efficients, test setup and rerun");
                            }
                            else
                            {
                                // The comparison is strict, so an error of exactly 0.06 goes to
                                // FAIL, while the 0.05 example above passes.
                                if (KestErr < 0.06)
                                {
                                    kest_err_value.UpdateTestResult(TestResult.PASS);
                                    kest_err_value.UpdateTestDesc($"k(est)_err value is {KestErr} and it is not greater than 0.06." +
                                                                  $" Obtained k_actual:{hi_Actual} K(est):{kestimate}");
                                }
                                else
                                {
                                    kest_err_value.UpdateTestResult(TestResult.FAIL);
                                    kest_err_value.UpdateTestDesc($"k(est)_err value is {KestErr} and it is greater than 0.06." +
                                                                  $" Obtained k_actual:{hi_Actual} K(est):{kestimate}");
                                }
                            }
                        }
                        else
                        {
                            kest_err_value.UpdateTestResult(TestResult.ResultNotFound);
                            kest_err_value.UpdateTestDesc($"k_actual value is {hi_Actual} not within the range [0.4, 0.96], enter proper input and rerun");
                        }
                    }
                    else
                    {
                        kest_err_value.UpdateTestResult(TestResult.ResultNotFound);
                        kest_err_value.UpdateTestDesc("Incorrect sub test id passed. Verify setup and rerun.");
                    }
                    // Runs for every found assertion, whichever branch set the sub-result, and
                    // passes that assertion along with it.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(kest_err_value, _kestAssersion);
                }
                else
                {
                    kest_err_value.UpdateTestResult(TestResult.ResultNotFound);
                    kest_err_value.UpdateTestDesc($"k estimate assertion message was not found. Verify setup and rerun.");
                }
                // The estimate closes the table row with no trailing separator; it is -1 when no
                // assertion was found or the decode failed.
                if (ModuleHelperTPT.isKestTableGen)
                    ModuleHelperTPT.KestTCValues = ModuleHelperTPT.KestTCValues + kestimate.ToString("F5");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubTest()" + ex.ToString());
            }
            finally
            {
                // Runs even after an exception, so the k(est)_err sub-result is always merged into
                // testobj.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { kest_err_value });
            }
            return status;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs) { }

        /// <summary>
        /// Computes the power proxy Vrect / (Vctx + Vin): Vrect 6, Vctx 1.5 and Vin 1.5 give
        /// 2.00000. It stays -1 when the sum is zero or Vrect is the -1 default from
        /// UpdateVrectValue. The value is appended in finally, so the column is written even if
        /// something throws.
        /// </summary>
        static void CalculatePow(double Vrect, double Vctx_value, double Vin_value)
        {
            double Pow_proxie = -1;
            try
            {
                double denominator = Vctx_value + Vin_value;

                if (denominator != 0 && Vrect !=-1)
                {
                    Pow_proxie = Vrect / denominator;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
            }
            finally
            {
                ModuleHelperTPT.KestTCValues = ModuleHelperTPT.KestTCValues + Pow_proxie.ToString("F5") + ",";
            }
        }

        (double, double) UpdateVctxAndVin(QIvalidationhelper QiPktData)
        {
            // Both values start at -1. If no MSG_TYPE_KEST_VCTX_VIN assertion exists, Find returns
            // null, the dereference below throws, and the catch leaves both defaults in place.
            double ValVctx = -1;
            double ValVin = -1;
            bool isDecodeValue_VCTX_EST_MPP = false;
            bool isDecodeValue_VIN_EST_MPP = false;


            try
            {
                var pktCheck = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MSG_TYPE_KEST_VCTX_VIN);
                (ValVctx, isDecodeValue_VCTX_EST_MPP) = ObjComm.obj_MPPhelper.GetAssrtEleDecodedVal(pktCheck.assertionMsgElements, MsgDecodedEnum.MSG_DE_VCTX_EST_MPP);
                (ValVin, isDecodeValue_VIN_EST_MPP) = ObjComm.obj_MPPhelper.GetAssrtEleDecodedVal(pktCheck.assertionMsgElements, MsgDecodedEnum.MSG_DE_VIN_EST_MPP);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
            }
            finally
            {
                // Appended even on failure so the row keeps its column count; the separator after
                // Vctx includes a space.
                ModuleHelperTPT.KestTCValues = ModuleHelperTPT.KestTCValues + ValVctx.ToString("F5") + ", " + ValVin.ToString("F5") + ",";
            }
            return (ValVctx, ValVin);
        }

        /// <summary>
        /// Reads the MSG_DE_NEG_POW element of the first MSG_TYPE_C_HOST_ASK_RECV_EPT message as
        /// Vrect, and returns -1 if either the message or the element is absent.
        /// </summary>
        double UpdateVrectValue(QIvalidationhelper QiPktData)
        {
            double Vrect = -1;

            try
            {
                var command_dbm_msg = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.MSG_TYPE_C_HOST_ASK_RECV_EPT);
                if (command_dbm_msg != null)
                {
                    var eleVrect = command_dbm_msg.iMsgElements.Find(y => y.msgDecoded == MsgDecodedEnum.MSG_DE_NEG_POW);
                    if (eleVrect != null)
                    {
                        Vrect = eleVrect.DecodedVal;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
            }
            finally
            {
                ModuleHelperTPT.KestTCValues = ModuleHelperTPT.KestTCValues + Vrect.ToString("F5") + ",";
            }

            return Vrect;
        }

        /// <summary>
        /// Returns a board calibration value scaled by 1/10000. Id 0 uses MATED_KI_00 and id 1 uses
        /// MATED_KI_22, each falling back to 8700 or 7200 when zero, so an uncalibrated board gives
        /// 0.87 or 0.72; any other id gives 0.
        /// </summary>
        double get_k_est_value(int subTestID)
        {
            double kest = 0;
            MPLA_Coil_Parameters bdata = TelroTra.CommonAPILib.BoardCaliData_Mpp.MpLA_Coil_Parameters;
            switch (subTestID)
            {
                case 0:// validate kest value as per this requirement
                    if (bdata.MATED_KI_00 == 0) kest = 8700;
                    else kest = bdata.MATED_KI_00;

                    break;
                case 1:
                    if (bdata.MATED_KI_22 == 0) kest = 7200;
                    else kest = bdata.MATED_KI_22;

                    break;
            }
            double KiVal = kest / 10000;
            return KiVal;
        }

        /// <summary>
        /// Reads the actual value for sub test 0 or 1 from the tester configuration; any other id,
        /// or an exception while reading, returns 0.
        /// </summary>
        double Get_Hi_Actual(int subtestiD)
        {
            double kiActual = 0;
            try
            {
                switch (subtestiD)
                {
                    case 0:// validate kest value as per this requirement
                        kiActual = AppFrameWork.AppController.projectConfiguration.TesterConfigurationModel.kiActual_P1;
                        break;
                    case 1:
                        kiActual = AppFrameWork.AppController.projectConfiguration.TesterConfigurationModel.kiActual_P2;
                        break;

                }
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> Get_Hi_Actual()" + ex.ToString());
            }
            return kiActual;
        }
    }
}
