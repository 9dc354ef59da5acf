/*
 * Runs an in-power-transfer test with a fixed MPP_25W coil type and hands validation to the helper
 * class of the same name in CommonTCHelperClasses. ExecuteTestcase captures tester messages into
 * qIvalidationhelpers. PreValidationCheck then switches the helper to its 25 W check and gives it
 * testCase, ObjComm and those messages, which ValidateTest depends on.
 */
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using WelvoTra.MPP_Development;
using WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.In_power_transfer_test;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    public class MPP_PRX_FOD_MPLA_PARAM_CHECK : TCExecutionAbstract
    {
        private CommonTCHelperClasses.In_power_transfer_test.MPP_PRX_FOD_MPLA_PARAM_CHECK reflectionTestObj = null;

        public MPP_PRX_FOD_MPLA_PARAM_CHECK()
        {
            reflectionTestObj = new CommonTCHelperClasses.In_power_transfer_test.MPP_PRX_FOD_MPLA_PARAM_CHECK();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // This static MPP_Helper flag is cleared whenever this test is constructed, and other
            // code reading MPP_Helper shares it.
            MPP_Helper.isMainCheckReq = false;
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool result = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // The coil type is fixed here instead of being read from the test result object, which
            // matches the 25 W check enabled in PreValidationCheck.
            CoilType coilType = CoilType.MPP_25W;
            // The wait is three times the XCE-not-stabilized constant and does not grow with the
            // number of selected tests.
            int waitTime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * 3;
            ObjComm.startTestCase_MPP(1, 7, MPP_TestCase_Phase_TPT.In_Power_Transfer, true, 0);
            ObjComm.waitforvalidMsgs(10, waitTime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return result;
        }

        public override bool PreValidationCheck()
        {
            bool result = false;
            reflectionTestObj.Validate25WCheck(true);
            reflectionTestObj.testCase = testCase;
            reflectionTestObj.ObjComm = ObjComm;
            reflectionTestObj.qIvalidationhelpers = qIvalidationhelpers;
            return result;
        }

        public override bool ValidateTest()
        {
            return reflectionTestObj.ValidateTest();
        }

        /// <summary>
        /// Sub-test grading happens inside the helper's ValidateTest, so this override only returns
        /// false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return false;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
