/*
 * Runs a power-mode timing test on the transmitter and validates the captured messages.
 * ExecuteTestcase starts the MPP 25W sequence with the subtest ID from the test case enum, shows
 * the power-on and coil-placement prompts, waits for messages and stores them with the coil type
 * in qIvalidationhelpers. ValidateTest then hands the first stored entry to
 * MPP_PTX_POW_POWER_MODE_TIMING_Helper, which writes the verdict into the test case's result
 * object.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Power_Delivery_Requirements
{
    public class MPP_PTX_POW_POWER_MODE_TIMING_HPM2NPM : TCExecutionAbstract
    {
        /// <summary>
        /// Power Delivery requirements - PTx guaranteed power (.Req.POW.1.II-624) - POWER_MODE_TIMING
        /// </summary>
        private string powerMode = string.Empty;

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bExecutionStatus = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.HBW_VALDATION_PTU_STDONLY;
                // The enum's subtest ID is what separates this timing case from others sharing the
                // same helper.
                ObjComm.startTestCase_MPP_25W(9, (AppFrameWork.CoilType)coilType, MPP_TestCase_Phase_25W.DEFAULT, true, true, null, AppFrameWork.EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                // The prompts here are the 25W CTS power-on and coil placement popups; no
                // helper-removal step comes before placement.
                ObjComm._25wCTSPowerOnPTX_Popup();
                ObjComm._25wCTSPlaceCoilPTX_Popup(coilType);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bExecutionStatus;
        }

        public override bool ValidateTest()
        {
            bool OverallValidationResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is validated; with none stored, as for an unselected
                // case, the result is set to IDLE_VAL with a rerun hint.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.IDLE_VAL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return OverallValidationResult;
        }

        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool IsComplianceTestPassed = false;
            try
            {
                // No power mode is handed over; the helper gets only the communication object,
                // packets, test case and result object.
                MPP_PTX_POW_POWER_MODE_TIMING_Helper qitr = new MPP_PTX_POW_POWER_MODE_TIMING_Helper()
                {
                    ObjComm = this.ObjComm,
                    QiPktData = QiPktData,
                    _testCase = this.testCase,
                    _testobj = testobj
                };

                qitr.validateSubTest();
            }
            catch (Exception ex)
            {
                // Exceptions are logged at Verb level with the enum and not rethrown, so the
                // result object keeps whatever the helper set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verb, $"{testCase.TestCaseEnum} --> ValidateTest()" + ex);
            }

            return IsComplianceTestPassed;
        }
    }
}
