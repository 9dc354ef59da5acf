/*
 * Runs one FSK cycle tolerance test case by handing execution and pre-checks to a same-named test
 * object from the MPP namespace, while doing validation here. ExecuteTestcase copies the test
 * case, communication object and helper list into that object before running it, so ValidateTest
 * works on the same helper list. Validation needs a 128kHz assertion and then a 360kHz assertion,
 * carries one start index through both, and hands the rest of the message range to a shared step
 * validator that fills two sub-results. Those sub-results are merged into the main result in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using PelvoTec;
using PacketModuleLib;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Communication_Physical_layer_requirements
{
    class MPP_PRX_PHY_FSK_CYCLE_TOL : TCExecutionAbstract
    {

        /// <summary>
        /// Wrapped test object. This class copies state into it only in ExecuteTestcase, so
        /// PreExecutionCheck and PreValidationCheck call it with whatever state it already holds.
        /// </summary>
        WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements.MPP_PRX_PHY_FSK_CYCLE_TOL reflectionTestObj = null;
        public MPP_PRX_PHY_FSK_CYCLE_TOL()
        {
            reflectionTestObj = new WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements.MPP_PRX_PHY_FSK_CYCLE_TOL();
        }
        public override void PreExecutionCheck()
        {
            reflectionTestObj.PreExecutionCheck();
        }

        public override bool ExecuteTestcase()
        {
            // These assignments must come before the wrapped ExecuteTestcase runs. The list is a
            // reference type, so both objects share one helper list.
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
            // Only the first helper is validated. An empty list marks the test unable to measure
            // and skips the checks. Both paths return false, so callers read the outcome from
            // TestResultObject.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Runs after ValidateSubTest, so the value passed back already includes the merge
                // done in its finally block.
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
            // itestR1 collects both assertion checks. itestR2 is filled only by the step
            // validator.
            QITestResult itestR1 = new QITestResult("Verify power transfer phase", 2);
            QITestResult itestR2 = new QITestResult("Verify power control stabilize", 3);
            try
            {
                AssersionMsg eAssersion128 = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg eAssersion360 = QiPktData.tcParams._360kHzAssertion;
                // StInd starts at 0 and is passed by ref. The index left by the 128kHz check is
                // where the 360kHz check starts, and the index left after both is where the step
                // validation starts; that validation ends at TestStopInd.
                int StInd = 0; int StopIndex = QiPktData.tcParams.TestStopInd;
                bool IsAssertionPresent = false;
                IsAssertionPresent = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itestR1, eAssersion128, ref StInd, "128kHz", true);
                //Exit if there is no assertion
                if (IsAssertionPresent == false) return bResult;
                // Runs only after the 128kHz check succeeds. A missing assertion returns early and
                // leaves itestR2 as it was constructed.
                IsAssertionPresent = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itestR1, eAssersion360, ref StInd, "360kHz", true);
                //Exit if there is no assertion
                if (IsAssertionPresent == false) return bResult;

                ObjComm.obj_MPPhelper_2_2.Phy_TC_ValidateStep3_191_192(StInd, StopIndex, QiPktData,
                    itestR1, itestR2);
                
            }
            catch (Exception ex)
            {
                // A thrown exception is only logged. bResult stays false and the finally block
                // still merges the sub-results.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MinimumDbg, testCase.TestId + " --> ValidateTest()" + ex);
            }
            finally
            {
                // Runs on early returns and after exceptions too, so both sub-results reach
                // testobj whatever state they are in.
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
