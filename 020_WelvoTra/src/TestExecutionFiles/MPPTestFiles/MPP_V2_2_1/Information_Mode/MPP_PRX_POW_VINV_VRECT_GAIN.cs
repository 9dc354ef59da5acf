/*
 * Checks a power-transfer log for the receiver's measured gain and computed impedance against
 * fixed limits. ExecuteTestcase starts logging, runs the power-transfer sub-test and waits for an
 * accepted status. It then stores the captured messages as one validation helper. ValidateTest
 * hands that helper to ValidateSubTest, which extracts the 360–480 kHz power-transfer phase and
 * requires a voltage set-point assertion. It then passes the assertion list to
 * ValidateGainandImpedence to grade two sub-results, which are written to the main test result in
 * a finally block on every path.
 */
using AppFrameWork;
using Microsoft.VisualBasic;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using static AppFrameWork.ExtensionMethods;
using static WelvoTra.ModuleHelperTPT;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Information_Mode
{
    internal class MPP_PRX_POW_VINV_VRECT_GAIN : TCExecutionAbstract
    {
        #region Declaration
        /// <summary>
        /// Allowed absolute deviation between the computed impedance and differenceValue, in ohms
        /// per the description text. The bound is inclusive: a deviation of exactly 1.5 passes.
        /// </summary>
        private double resistanceLimit = 0;
        /// <summary>
        /// Minimum measured gain for a pass, inclusive: a gain of exactly 0.95 passes.
        /// </summary>
        private double gainLimit = 0;
        private double differenceValue = 0;
        #endregion Declaration

        #region Constructor
        public MPP_PRX_POW_VINV_VRECT_GAIN()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // Resets a static MPP_Helper flag, which is shared across test cases, before this test
            // runs.
            MPP_Helper.isMultipleCondition = false;
            resistanceLimit = 1.5;
            gainLimit = 0.95;
            // Nominal resistance. The pass check compares the computed impedance's deviation
            // from this value against resistanceLimit.
            differenceValue = 14.4;
        }

        #endregion Constructor

        #region Override Methods
        public override void PreExecutionCheck()
        {
            //      Not Applicable
        }

        public override bool ExecuteTestcase()
        {
            bool ret = false;

            ObjComm.Start_Service(testCase.TestId);
            // The overall wait scales with the number of selected test cases: three selected cases
            // give three times the 15-minute delay parameter.
            int ultimatetimeout = (ObjComm.QITimingParameters._15_MinutesDelay * MPP_Helper.noOfTestCaseSel);
            ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Power_Transfer_Phase_SubTest);
            // Waits for messages with an accepted DSR poll status or until the scaled timeout runs
            // out; the messages collected so far are then read unconditionally.
            ObjComm.waitforvalidMsgs(10, ultimatetimeout, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), DSRPollStatus.Accepted));
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE,
                    testCase.TestResultObject.TestCoilType));
            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }

        public override bool PreValidationCheck()
        {
            //Not Applicable

            return true;
        }

        public override bool ValidateTest()
        {
            bool ret = false;

            // ExecuteTestcase adds exactly one helper, so an empty list means it did not get as
            // far as storing captured messages.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result that UpdateMainTestRes left on the result object
                // during ValidateSubTest.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages, Verify the setup and rerun.", -1);
            }

            return ret;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool returnResult = false;

            QITestResult iTestTR1 = new QITestResult("Verify Gain", 1);
            QITestResult iTestTR2 = new QITestResult("Verify Impedance", 2);
            iTestTR1.UpdateTestDesc($"Expected: Vrect/Vinv ≥ {gainLimit}", -1);
            // The description strings are built from the same fields the checks in
            // ValidateGainandImpedence use, so changing a limit changes both the text and the
            // verdict.
            iTestTR2.UpdateTestDesc($"Expected: |(Vrect/Irect) - {differenceValue}| <= {resistanceLimit} ohms", -1);

            List<QITestResult> iTestTRs = new List<QITestResult>() { iTestTR1, iTestTR2 };

            try
            {
                #region PRE - VALIDATION

                // Only messages of the 360–480 kHz power-transfer phase, up to the detach phase,
                // are examined; null means that phase was not found in the capture.
                QIPhaseControl iPowertransferMsgs = ObjComm.obj_MPPhelper_2_2.GetPhaseMsgsUptoDetachPhase(QiPktData, Phase_Type.Power_transfer_Phase, OperatingFrequency.Freq_360kHzTo480kHz);

                if (iPowertransferMsgs == null)
                {
                    foreach (var item in iTestTRs)
                    {
                        item.UpdateTestResult(TestResult.NOT_EXECUTED);
                        item.UpdateTestDesc($"TPT failed to log power transfer phase", -1);
                    }
                    return returnResult;
                }

                // The voltage set-point assertion acts as a gate: without it, gain and impedance
                // are not graded and both results become NOT_EXECUTED.
                AssersionMsg assersionMsg = ObjComm.obj_MPPhelper_2_2.GetExpectedAssertionMessage(iPowertransferMsgs.assertMsgs, MsgType.VRECT_VOLT_SET_POINT_VV_VI_VP);
                if (assersionMsg == null)
                {
                    foreach (var item in iTestTRs)
                    {
                        item.UpdateTestResult(TestResult.NOT_EXECUTED);
                        ObjComm.obj_MPPhelper_2_2.UpdateTestResultswithMapping(item, iPowertransferMsgs, $"Control did not stabilize");
                    }
                    return returnResult;
                }

                #endregion PRE - VALIDATION
                // Both results share the whole assertion list; the gain/impedance assertion is
                // looked up inside the called method.
                ValidateGainandImpedence(iPowertransferMsgs.assertMsgs, iTestTR1, iTestTR2);
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(Ex));
            }
            finally
            {
                // Runs on every path, including the early returns above, so the main result
                // receives both sub-results.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, iTestTRs);
            }

            return returnResult;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            //Not Applicable
        }
        #endregion Override Methods

        #region Private Methods

        /// <summary>
        /// Grades the first gain/impedance assertion found. If none is present, neither sub-result
        /// gets a verdict here and each keeps only its expected-limit description.
        /// </summary>
        private void ValidateGainandImpedence(List<AssersionMsg> assertionMsgs, QITestResult iTestTR1, QITestResult iTestTR2)
        {

            AssersionMsg iAssertionMsg = ObjComm.obj_MPPhelper_2_2.GetExpectedAssertionMessage(assertionMsgs, MsgType.PP_GAIN_IMPEDANCE);
            if(iAssertionMsg != null)
            {
                //Getting element values from assertion message

                double dGain = iAssertionMsg.assertionMsgElements.GetMsgElement(AssertionMsgElements.Measured_Gain).DecodedVal;
                // Example: an impedance of 15.2 gives |15.2 − 14.4| = 0.8 ≤ 1.5, a pass; 16.0
                // gives 1.6, a fail. A gain of 0.94 fails against 0.95.
                double dImpedance = iAssertionMsg.assertionMsgElements.GetMsgElement(AssertionMsgElements.Computed_Impedance).DecodedVal;
               
                //setting the gain test result
                if (dGain >= gainLimit)
                {
                    iTestTR1.UpdateTestResult(TestResult.PASS);
                }
                else { iTestTR1.UpdateTestResult(TestResult.FAIL); }

                //setting the imprendence test result
                if(Math.Abs(dImpedance - differenceValue) <= resistanceLimit)
                {
                    iTestTR2.UpdateTestResult(TestResult.PASS);
                }else { iTestTR2.UpdateTestResult(TestResult.FAIL); }

                //updating the test observations for both cases
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(iTestTR1, iAssertionMsg, $"Calculated Gain: {dGain}");
                // Both observations are mapped to the same assertion message, so both results
                // point at one logged record.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(iTestTR2, iAssertionMsg, $"Calculated Impedance: {dImpedance} ohms");
            }
        }
        #endregion

    }
}
