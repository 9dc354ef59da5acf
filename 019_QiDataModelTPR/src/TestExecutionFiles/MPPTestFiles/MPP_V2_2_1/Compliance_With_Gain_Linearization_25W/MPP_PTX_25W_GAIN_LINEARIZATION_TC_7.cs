/*
 * Runs case 7 of the 25W gain-linearization set. ExecuteTestcase opens a service session. For a
 * selected case it starts case 7 in the rectification voltage calibration setting phase with the
 * iPhone_15_20W coil, drives both interaction parts, waits for messages and stores them in
 * qIvalidationhelpers. ValidateTest then uses the first stored capture, or marks the case
 * NotTested when nothing was stored.
 */
using System.Collections.Generic;
using AppFrameWork;
using TelbeTix;
using JSONMapperEngine;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_Gain_Linearization_25W
{
    public class MPP_PTX_25W_GAIN_LINEARIZATION_TC_7 : TCExecutionAbstract
    {
        #region overrides

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            // Return value
            bool funReturn = false;

            // Start_Service and Stop_Service bracket the whole method, so a deselected case still
            // opens and closes a session.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType selectedcointype = CoilType.iPhone_15_20W;

                ObjComm.startTestCase_MPP_25W(7, selectedcointype, MPP_TestCase_Phase_25W.Rectification_Voltage_Calibration_Setting_Phase, true, true, null);

                // Part 1 is driven with the TPR coil before part 2 is driven with the selected
                // coil.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.StartPart1, AppFrameWork.CoilType.TPR);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.StartPart2, selectedcointype);

                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // This is the only place qIvalidationhelpers is filled, and ValidateTest's count
                // check relies on that.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NotApplicabe, selectedcointype));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return funReturn;
        }

        public override bool ValidateTest()
        {
            // Return value
            bool funReturn = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies whatever result ValidateSubTest left on the result object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return funReturn;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Return value
            bool funReturn = false;
         
            return funReturn;
        }

        #endregion

    }
}
