/*
 * Runs one FSK demodulation test case. Execution and pre-checks go to a same-named test object
 * from the MPP namespace, and validation is done here. ExecuteTestcase copies the test case,
 * communication object and helper list into that object first, so ValidateTest sees the same
 * helpers. Validation needs a 128kHz assertion followed by a 360kHz one, threads a shared start
 * index through both, and passes the remaining range to a shared step validator that fills two
 * sub-results. The sub-results are then merged into the main result in a finally block.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using PelvoTec;
using PacketModuleLib;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Communication_Physical_layer_requirements
{
    class MPP_PRX_PHY_FSK_DEMOD : TCExecutionAbstract
    {

        /// <summary>
        /// Wrapped test object. State is copied into it only in ExecuteTestcase, so the two
        /// pre-check calls use whatever it already holds.
        /// </summary>
        WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements.MPP_PRX_PHY_FSK_DEMOD reflectionTestObj = null;
        public MPP_PRX_PHY_FSK_DEMOD()
        {
            reflectionTestObj = new WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements.MPP_PRX_PHY_FSK_DEMOD();
        }
        public override void PreExecutionCheck()
        {
            reflectionTestObj.PreExecutionCheck();
        }

        public override bool ExecuteTestcase()
        {
            // Must be set before the wrapped ExecuteTestcase runs. Because the list is a
            // reference, both objects read and write the same helper list.
            reflectionTestObj.testCase = this.testCase;
            reflectionTestObj.ObjComm = this.ObjComm;
            reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
            return reflectionTestObj.ExecuteTestcase();
        }
        public override bool PreValidationCheck()
        {
            return reflectionTestObj.PreValidationCheck(); ;
        }

        public override bool ValidateTest()
        {
            bool bResult = false;
            // Validates only the first helper. With no helpers, the result becomes unable to
            // measure instead of running the checks. False is returned either way; the real
            // outcome is in TestResultObject.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TEST_RESULT_FAIL_UNABLE_TO_MEASURE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bResult;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bResult = false;
            // The first sub-result gathers both assertion checks. The second is written only by
            // the step validator.
            QITestResult itestR1 = new QITestResult("Verify power transfer phase", 2);
            QITestResult itestR2 = new QITestResult("Verify power control stabilize", 3);
            try
            {
                AssersionMsg eAssersion128 = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg eAssersion360 = QiPktData.tcParams._360kHzAssertion;
                // StInd is passed by ref, starting at 0. Whatever index the 128kHz check leaves
                // becomes the start for the 360kHz check, and the index after both becomes the
                // start of the range ending at TestStopInd.
                int StInd = 0; int StopIndex = QiPktData.tcParams.TestStopInd;
                bool IsAssertionPresent = false;
                IsAssertionPresent = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itestR1, eAssersion128, ref StInd, "128kHz", true);
                //Exit if there is no assertion
                if (IsAssertionPresent == false) return bResult;
                // Reached only if the 128kHz assertion was found. Either missing assertion returns
                // early and leaves the second sub-result untouched.
                IsAssertionPresent = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itestR1, eAssersion360, ref StInd, "360kHz", true);
                //Exit if there is no assertion
                if (IsAssertionPresent == false) return bResult;

                ObjComm.obj_MPPhelper_2_2.Phy_TC_ValidateStep3_191_192(StInd, StopIndex, QiPktData,
                    itestR1, itestR2);

            }
            catch (Exception ex)
            {
                // Exceptions are logged and otherwise swallowed. The result stays false and the
                // finally block still runs.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MinimumDbg, testCase.TestId + " --> ValidateTest()" + ex);
            }
            finally
            {
                // Also runs on early return and after a caught exception, so testobj always
                // receives both sub-results as they stand.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itestR1, itestR2 });
            }
            return bResult;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            reflectionTestObj.updateValidationHelper(grpMsgs);
        }


    }
}
