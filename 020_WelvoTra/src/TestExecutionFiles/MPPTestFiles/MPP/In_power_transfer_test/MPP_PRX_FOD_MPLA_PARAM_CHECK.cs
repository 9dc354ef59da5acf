/*
 * Runs one fixed MPP sub-test and hands validation to the class of the same name in
 * CommonTCHelperClasses.In_power_transfer_test. ExecuteTestcase captures messages whether or not
 * the case is selected and stores them in one QIvalidationhelper. PreValidationCheck calls
 * Validate25WCheck(false) on the helper object and gives it this case's testCase, ObjComm and
 * helper list, the list by reference. It must therefore run before ValidateTest, which just
 * returns that object's result. ValidateSubTest here only returns false.
 */
using AppFrameWork;
using WelvoTra.MPP_Development;
using WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.In_power_transfer_test;
using QiDataResultsModel;
using System.Collections.Generic;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.In_power_transfer_test
{
    public class MPP_PRX_FOD_MPLA_PARAM_CHECK : TCExecutionAbstract
    {
        WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.In_power_transfer_test.MPP_PRX_FOD_MPLA_PARAM_CHECK reflectionTestObj = null;
        public MPP_PRX_FOD_MPLA_PARAM_CHECK()
        {
            reflectionTestObj = new WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.In_power_transfer_test.MPP_PRX_FOD_MPLA_PARAM_CHECK();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            MPP_Helper.isMainCheckReq = false;
        }
        public override void PreExecutionCheck()
        {

        }
        public override bool  ExecuteTestcase()
        {
            bool bReturnStatus = false;

            ObjComm.Start_Service(testCase.TestId, null, false);

            AppFrameWork.CoilType coilTtype = AppFrameWork.CoilType._v2_TestMPPPass_FSK;

            // The wait is a fixed three times the per-case constant, not scaled by the number of
            // selected cases as in the other two tests.
            int waitTimeInSec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * 3;

            ObjComm.startTestCase_MPP(1, 7, MPP_TestCase_Phase_TPT.MPLA_CHECK_25W);

            ObjComm.waitforvalidMsgs(10, waitTimeInSec, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_PRX_FOD_MPLA_PARAM_CHECK, coilTtype));

            ObjComm.Stop_Service(testCase.TestId, null, false);

            return bReturnStatus;
        }
        public override bool PreValidationCheck()
        {
            bool bReturnStatus = false;

            reflectionTestObj.Validate25WCheck(false);

            reflectionTestObj.testCase = testCase;
            reflectionTestObj.ObjComm = ObjComm;
            reflectionTestObj.qIvalidationhelpers = qIvalidationhelpers;

            return bReturnStatus;
        }
        public override bool ValidateTest()
        {
            return reflectionTestObj.ValidateTest();
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return false;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
          
        }
    }
}
