/*
 * Runs a test case against the tester in which the PRx reacts to an MPLA2 response. Validation is
 * handed to the CommonTCHelperClasses implementation of the same name. ExecuteTestcase starts the
 * service and starts the tester case. It uses a sub-test ID looked up from the test-case enum,
 * waits for messages and stores the capture as one QIvalidationhelper before stopping the service.
 * PreValidationCheck must run before ValidateTest, because it gives the shared object the test
 * case, comm object and capture list that its ValidateTest reads.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.In_power_transfer_test;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    /// <summary>
    /// Reusing common version of MPP_PRX_FOD_MPLA2_RESPONSE_VALID_DEVICE_EXT_SS for version 2.2.1
    /// </summary>
    public class MPP_PRX_FOD_MPLA2_RESPONSE_VALID_DEVICE_EXT_SS : TCExecutionAbstract
    {
        /// <summary>
        /// Shared implementation that does the checking; it gets its inputs only through
        /// PreValidationCheck.
        /// </summary>
        WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.In_power_transfer_test.MPP_PRX_FOD_MPLA2_RESPONSE_VALID_DEVICE_EXT_SS reflectionTestObj = null;
        public MPP_PRX_FOD_MPLA2_RESPONSE_VALID_DEVICE_EXT_SS()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();

            this.reflectionTestObj = new WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.In_power_transfer_test.MPP_PRX_FOD_MPLA2_RESPONSE_VALID_DEVICE_EXT_SS();
            // isMultipleCondition is static on MPP_Helper, so this write applies to every test
            // object that reads it until another constructor changes it.
            MPP_Helper.isMultipleCondition = false;
        }

        public override void PreExecutionCheck()
        {

        }
        public override bool ExecuteTestcase()
        {
            bool rtValue = false;
            int subtstid = this.ObjComm.obj_MPPhelper_2_2.GetSubTestID(this.testCase.TestCaseEnum);

            ObjComm.Start_Service(testCase.TestId);
            // The wait scales with the number of selected test cases; with 3 selected, it is three
            // times the 15-minute delay parameter.
            int iTimeToKeepLooping = ObjComm.QITimingParameters._15_MinutesDelay * MPP_Helper.noOfTestCaseSel;
            // Passes the sub-test ID resolved from the test-case enum above, not the shared
            // MPP_Helper.subTestId.
            ObjComm.startTestCase_MPP(5, subtstid, MPP_TestCase_Phase_TPT.PhaseTestCase_Based_MPLA2_Res, false);

            //Wait for test Messages
            ObjComm.waitforvalidMsgs((int)MPP_Coil_Type.MCPD_Coil, iTimeToKeepLooping, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

            //Get the captured data.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, testCase.TestResultObject.TestCoilType));
            ObjComm.Stop_Service(testCase.TestId);
            return rtValue;
        }
        public override bool PreValidationCheck()
        {
            // These are reference assignments, so the shared object reads the same list that
            // ExecuteTestcase filled.
            reflectionTestObj.testCase = this.testCase;
            reflectionTestObj.ObjComm = this.ObjComm;
            reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;

            return true;
        }
        public override bool ValidateTest()
        {
            return reflectionTestObj.ValidateTest();
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Returns false without checking anything; the delegated ValidateTest does the
            // sub-test checks.
            return false;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
    }
}
