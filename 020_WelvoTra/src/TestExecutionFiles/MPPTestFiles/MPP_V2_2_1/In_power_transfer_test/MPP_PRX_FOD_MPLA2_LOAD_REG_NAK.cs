/*
 * Runs an in-power-transfer FOD test for Power_Loss_Accounting_2 packets and hands validation to a
 * shared helper class from CommonTCHelperClasses. ExecuteTestcase starts the tester service,
 * launches the test step, waits for messages and stores the captured set. PreValidationCheck must
 * run before ValidateTest, because it sets the helper's message type and passes it testCase,
 * ObjComm and the captured messages.
 */
using System.Collections.Generic;
using AppFrameWork;
using WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses;
using WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.In_power_transfer_test;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    class MPP_PRX_FOD_MPLA2_LOAD_REG_NAK : TCExecutionAbstract
    {
        public string PLA_ShortName = string.Empty;
        private MsgType requiredMsgType = MsgType.NONE;
        private CommonTCHelperClasses.In_power_transfer_test.MPP_PRX_FOD_MPLA_LOAD_REG_NAK reflectionTestObj = null;

        public MPP_PRX_FOD_MPLA2_LOAD_REG_NAK()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // This is a static flag on MPP_Helper, so constructing this test clears a value that
            // other code reading MPP_Helper also sees.
            MPP_Helper.isMultipleCondition = false;
            reflectionTestObj = new CommonTCHelperClasses.In_power_transfer_test.MPP_PRX_FOD_MPLA_LOAD_REG_NAK();
            // These two values reach the helper only through UpdateRequiredFields in
            // PreValidationCheck, and they point the shared helper at Power_Loss_Accounting_2.
            requiredMsgType = MsgType.Power_Loss_Accounting_2;
            PLA_ShortName = EnumHelper.GetPacketShortForm(requiredMsgType);
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool result = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // Capture only happens for a selected test; otherwise qIvalidationhelpers stays empty,
            // although the service is still started and stopped.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The wait grows with the number of selected test cases: with 3 selected, it is
                // three times the _15_MinutesDelay value.
                int waitTime = ObjComm.QITimingParameters._15_MinutesDelay * MPP_Helper.noOfTestCaseSel;
                ObjComm.startTestCase_MPP(6, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.IN_POWER_TRANSFER_FOD, true, 0);
                ObjComm.waitforvalidMsgs(10, waitTime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return result;
        }

        public override bool PreValidationCheck()
        {
            bool result = false;
            reflectionTestObj.UpdateRequiredFields(PLA_ShortName, requiredMsgType);
            reflectionTestObj.testCase = testCase;
            reflectionTestObj.ObjComm = ObjComm;
            reflectionTestObj.qIvalidationhelpers = qIvalidationhelpers;
            return result;
        }

        public override bool ValidateTest()
        {
            // The verdict comes entirely from the helper, which works on the fields copied into it
            // in PreValidationCheck.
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
