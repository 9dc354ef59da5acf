/*
 * Checks power-mode switch timing on the transmitter from captured messages. ExecuteTestcase opens
 * the service, starts the 25W sequence with the subtest ID derived from the test case enum, raises
 * the power-on and coil-placement popups, and saves the awaited messages in qIvalidationhelpers
 * before closing the service. ValidateTest gives the first saved capture to
 * MPP_PTX_POW_POWER_MODE_TIMING_Helper, which records the result on the test case's result object.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Power_Delivery_Requirements
{
    public class MPP_PTX_POW_POWER_MODE_TIMING_NPM2LPM : TCExecutionAbstract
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
                // The subtest ID from the enum selects which timing transition this run covers;
                // the other arguments are fixed.
                ObjComm.startTestCase_MPP_25W(9, (AppFrameWork.CoilType)coilType, MPP_TestCase_Phase_25W.DEFAULT, true, true, null, AppFrameWork.EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                // The operator is prompted through the 25W CTS popups, with power-on shown before
                // coil placement.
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
                // The first saved capture alone is judged; an empty list, such as after an
                // unselected run, gives IDLE_VAL and a rerun message.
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
                // The helper receives the packets, test case and result object, but no power mode.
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
                // Any exception during validation is logged with the enum name and swallowed.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verb, $"{testCase.TestCaseEnum} --> ValidateTest()" + ex);
            }

            return IsComplianceTestPassed;
        }
    }
}
