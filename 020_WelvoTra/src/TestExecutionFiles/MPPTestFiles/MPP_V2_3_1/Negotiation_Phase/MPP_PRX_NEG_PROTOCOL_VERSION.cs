/*
 * Runs one negotiation-phase MPP test case against the tester and leaves the pass/fail decision to
 * a helper class of the same simple name from the common helper namespace. The constructor gets
 * the tester communication object, creates an empty message list and the helper, and resets two
 * static MPP_Helper flags. ExecuteTestcase may prompt the operator, then starts the service and
 * the case, waits for messages, stores them as one QIvalidationhelper, and stops the service.
 * PreValidationCheck has to run before ValidateTest, because it hands version 2.3, the test case,
 * the comm object and the message list to the helper that ValidateTest calls.
 */
using AppFrameWork;
using System.Collections.Generic;
using System.Windows.Forms;
using TelroTra;
using DorvoNor;
using WelvoTra.MPP_Development;
using WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.Negotiation_Phase;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Negotiation_Phase
{
    class MPP_PRX_NEG_PROTOCOL_VERSION : TCExecutionAbstract
    {
        /// <summary>
        /// The name is fully qualified because inside this class the simple name
        /// MPP_PRX_NEG_PROTOCOL_VERSION refers to this class itself.
        /// </summary>
        WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.Negotiation_Phase.MPP_PRX_NEG_PROTOCOL_VERSION reflectionTestObj = null;

        public MPP_PRX_NEG_PROTOCOL_VERSION()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            reflectionTestObj = new WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.Negotiation_Phase.MPP_PRX_NEG_PROTOCOL_VERSION();
            // Both flags are static on MPP_Helper, so setting them here also changes what every
            // other reader of MPP_Helper sees.
            MPP_Helper.isMultipleCondition = false;
            MPP_Helper.validateSeqFlow = false;
        }
        public override void PreExecutionCheck()
        {     
        }

        public override bool ExecuteTestcase()
        {
            // These two case enum values go straight to execution, and every other value first
            // shows a blocking OK dialog to the operator.
            if ((int)testCase.TestCaseEnum == 1548 || (int)testCase.TestCaseEnum == 1549)
            {
            }
            else
            {
                DialogResult dialogResult = FWAppObj.FWHost.ShowMessage(@"Configure the PRx DUT to enable use of the SRQ/verSel packet during negotiation Phase",
                                FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                 MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
            }

            // The sub-test id comes from the case enum through the 2.2 helper and is passed to
            // startTestCase_MPP below.
            int subTestid = ObjComm.obj_MPPhelper_2_2.GetSubTestID(testCase.TestCaseEnum);
            bool isCntrlBreak = false;
            ObjComm.Start_Service(testCase.TestId);
            
            // The wait scales with the number of selected test cases, so with noOfTestCaseSel at 3
            // it is three times _10_MinutesDelay.
            int WaitnTime = ObjComm.QITimingParameters._10_MinutesDelay * MPP_Helper.noOfTestCaseSel;
            ObjComm.startTestCase_MPP(2, subTestid, MPP_TestCase_Phase_TPT.Negotiation_7_2_3, false);
            ObjComm.waitforvalidMsgs(10, WaitnTime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            // The collected messages become a single entry, tagged with the coil type of this test
            // case's result object.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.N_A, testCase.TestResultObject.TestCoilType));
            ObjComm.Stop_Service(testCase.TestId);

            // Nothing in this method sets the flag, so the result is false.
            return isCntrlBreak;
        }

        public override bool PreValidationCheck()
        {
            reflectionTestObj.MajorVersion = 2;
            reflectionTestObj.MinorVersion = 3;
            reflectionTestObj.testCase = testCase;
            reflectionTestObj.ObjComm = ObjComm;
            // The list is assigned by reference, so the helper reads the same entries that
            // ExecuteTestcase added.
            reflectionTestObj.qIvalidationhelpers = qIvalidationhelpers;

            return true;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
        public override bool ValidateTest()
        {
            // The result comes entirely from the helper, which reads the fields set in
            // PreValidationCheck.
            return reflectionTestObj.ValidateTest();
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return false;
        }

    }
}
