/*
 * Captures a power transfer session on the I1 and I2 coils, then delegates grading of the stored
 * messages to MPP_PTX_PHY_FSK_MOD_TC3_Helper. ExecuteTestcase must run first, because validation
 * reads its single stored entry and is skipped when the list is empty.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using TelroTra;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Communication_Physical_layer_requirements
{
    public class MPP_PTX_PHY_FSK_MOD_TC3b : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool teststatus = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                CoilType CoilUnderTest = CoilType.CoilPrimaryI1 | CoilType.CoilSecondaryI2;

                // The subtest id comes from testCase.TestCaseEnum.
                ObjComm.startTestCase_MPP(7, CoilUnderTest, MPP_TestCase_Phase.MPP_PT3, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum), 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.PlaceDUTonStand_test50, CoilUnderTest, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.DUTstartedCharging, CoilUnderTest, true, true, false);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_0, CoilUnderTest));

            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return teststatus;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the helper has added its results, the object's current verdict is applied
                // back to itself.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            return retVal;
        }


        /// <summary>
        /// The parameters are not used. The helper is given qIvalidationhelpers[0] and
        /// testCase.TestResultObject directly.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;

            try
            {
                // The helper's fields must be set before its ValidateSubTest is called. Any
                // exception is only logged, and the method returns false.
                MPP_PTX_PHY_FSK_MOD_TC3_Helper obj = new MPP_PTX_PHY_FSK_MOD_TC3_Helper();
                obj.ObjComm = this.ObjComm;
                obj.QiPktData = qIvalidationhelpers[0];
                obj._testCase = this.testCase;
                obj._testobj = testCase.TestResultObject;
                obj.ValidateSubTest();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StdErrorLevel_0, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return retVal;
        }
    }
}
