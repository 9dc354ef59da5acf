/*
 * Runs MPP case 4 in the calibration phase and hands validation to
 * MPP_PRX_CPX_MISC_RESPONSE_TIME_Helper. ExecuteTestcase starts the service, starts the case,
 * waits for messages, stores them as one QIvalidationhelper and stops the service.
 * PreValidationCheck must then give the helper the test case, the comm object and the message list
 * before ValidateTest calls it.
 */
using AppFrameWork;
using System.Collections.Generic;
using System.Windows.Forms;
using TelroTra;
using DorvoNor;
using QiDataResultsModel;
using WelvoTra.MPP_Development;
using WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.Other_MPP_Tests;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Other_MPP_Tests
{
    public class MPP_PRX_CPX_MISC_MODECAP_RESPONSE_TIME : TCExecutionAbstract
    {
        MPP_PRX_CPX_MISC_RESPONSE_TIME_Helper reflectionTestObj = null;

        public MPP_PRX_CPX_MISC_MODECAP_RESPONSE_TIME()
        {
            reflectionTestObj = new MPP_PRX_CPX_MISC_RESPONSE_TIME_Helper();
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool isCntrlBreak = false;
            ObjComm.Start_Service(testCase.TestId);
            // The wait scales with the number of selected test cases, so two selected cases double
            // the constant.
            int WaitnTime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            // The coil type is fixed to calibration here and is not taken from the test case's
            // result object.
            CoilType coilType = CoilType.PRX_CTX_CALIB;
            // The sub-test id is read from the static MPP_Helper.subTestId, so it must already be
            // set before execution.
            ObjComm.startTestCase_MPP(4, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Calibration, true);
            ObjComm.waitforvalidMsgs(10, WaitnTime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.N_A, coilType));
            ObjComm.Stop_Service(testCase.TestId);
            return isCntrlBreak;
        }
        public override bool PreValidationCheck()
        {
            reflectionTestObj.testCase = testCase;
            reflectionTestObj.ObjComm = ObjComm;
            // The list is shared by reference, so the helper sees the messages stored in
            // ExecuteTestcase.
            reflectionTestObj.qIvalidationhelpers = qIvalidationhelpers;
            return true;
        }
        public override bool ValidateTest()
        {
            // Pass or fail is decided entirely by the helper.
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
