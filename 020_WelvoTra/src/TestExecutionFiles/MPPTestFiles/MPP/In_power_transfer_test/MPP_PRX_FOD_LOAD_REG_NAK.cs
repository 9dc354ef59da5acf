/*
 * Runs one power-transfer test case on the tester and hands its validation to a separate helper
 * object. The constructor chooses the proprietary report as the message type to check and stores
 * its short form. ExecuteTestcase starts the tester, waits for messages and stores them as one
 * validation helper. PreValidationCheck copies the message type, test case, communication object
 * and captured helpers into the helper object, and ValidateTest returns that object's result, so
 * PreValidationCheck has to run before ValidateTest.
 */
using System.Collections.Generic;
using AppFrameWork;
using WelvoTra.MPP_Development;
using WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.In_power_transfer_test;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.In_power_transfer_test
{
    public class MPP_PRX_FOD_LOAD_REG_NAK : TCExecutionAbstract
    {
        public string PLA_ShortName = string.Empty;
        private MsgType requiredMsgType = MsgType.Unknown;
        private MPP_PRX_FOD_MPLA_LOAD_REG_NAK reflectionTestObj = null;
        public MPP_PRX_FOD_LOAD_REG_NAK()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            MPP_Helper.isMultipleCondition = false;
            reflectionTestObj = new MPP_PRX_FOD_MPLA_LOAD_REG_NAK();
            requiredMsgType = MsgType.PropReport;
            PLA_ShortName = EnumHelper.GetPacketShortForm(requiredMsgType);
        }
        public override void PreExecutionCheck()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId); 
            // Messages are captured only when the test case is selected; otherwise the helper list
            // handed to the validating object stays empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType._25;
                // The total wait grows with the number of selected test cases, e.g. the per-case
                // constant times 3 when three cases are selected.
                int waittime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
                ObjComm.startTestCase_MPP(6, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.POST_Transfer, true);
                ObjComm.waitforvalidMsgs(10, waittime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>()));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoValidation, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            // retVal is never changed, so this returns false; the verdict comes from ValidateTest.
            return retVal;
        }

        public override bool PreValidationCheck()
        {
            // Every field is copied on each call, so the helper object always validates this
            // instance's latest capture.
            reflectionTestObj.UpdateRequiredFields(PLA_ShortName, requiredMsgType);
            reflectionTestObj.testCase = testCase;
            reflectionTestObj.ObjComm = ObjComm;
            reflectionTestObj.qIvalidationhelpers = qIvalidationhelpers;
            return true;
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
