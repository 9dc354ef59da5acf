/*
 * Runs the protocol-version negotiation test for version 2.2.1 and hands validation to the
 * CommonTCHelperClasses implementation. For most test cases, ExecuteTestcase first asks the
 * operator to enable the SRQ/verSel packet on the DUT. It then starts the tester, waits, stores
 * one capture and stops the service. PreValidationCheck must run before ValidateTest. It sets the
 * expected version to major 2, minor 2 on the shared object and passes it the test case, comm
 * object and capture list.
 */
using System.Collections.Generic;
using AppFrameWork;
using System.Windows.Forms;
using QiDataResultsModel;
using WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.Negotiation_Phase;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Negotiation_Phase
{
    /// <summary>
    /// Reusing common version of MPP_PRX_NEG_PROTOCOL_VERSION for version 2.2.1
    /// </summary>
    class MPP_PRX_NEG_PROTOCOL_VERSION : TCExecutionAbstract
    {
        /// <summary>
        /// Shared implementation that performs the version checks; its inputs are set only in
        /// PreValidationCheck.
        /// </summary>
        WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.Negotiation_Phase.MPP_PRX_NEG_PROTOCOL_VERSION reflectionTestObj = null;
        public MPP_PRX_NEG_PROTOCOL_VERSION()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();

            this.reflectionTestObj = new WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.Negotiation_Phase.MPP_PRX_NEG_PROTOCOL_VERSION();

            MPP_Helper.isMultipleCondition = false;
            // Both flags are static on MPP_Helper, so they affect every test that reads them until
            // another constructor changes them.
            MPP_Helper.validateSeqFlow = false;
        }

        public override void PreExecutionCheck()
        {

        }
        public override bool ExecuteTestcase()
        {
            // The two invalid-protocol-version test cases skip the operator prompt; every other
            // test case shows it before the tester starts.
            if (this.testCase.TestCaseEnum != TestCaseEnum.KI_434_TPTA_1537x_Invalid_ProtocolVersion_V2_2_0 && this.testCase.TestCaseEnum != TestCaseEnum.KI_434_TPTA_1538x_Invalid_ProtocolVersion_V2_2_0)
            {
                DialogResult result = FWAppObj.FWHost.ShowMessage("Configure the PRx DUT to enable use of the SRQ/verSel packet during negotiation Phase", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            bool rtValue = false;
            int subtstid = ObjComm.obj_MPPhelper_2_2.GetSubTestID(testCase.TestCaseEnum);

            ObjComm.Start_Service(testCase.TestId);
            // The wait scales with the number of selected test cases, using the 10-minute delay
            // parameter.
            int iTimeToKeepLooping = ObjComm.QITimingParameters._10_MinutesDelay * MPP_Helper.noOfTestCaseSel;
            // Uses the sub-test ID resolved from the test-case enum together with the KEST-based
            // phase case.
            ObjComm.startTestCase_MPP(2, subtstid, MPP_TestCase_Phase_TPT.PhaseTestCase_Based_KEST, false);

            //Wait for test Messages
            ObjComm.waitforvalidMsgs((int)MPP_Coil_Type.MCPD_Coil, iTimeToKeepLooping, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

            //Get the captured data.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, testCase.TestResultObject.TestCoilType));
            ObjComm.Stop_Service(testCase.TestId);
            return rtValue;
        }
        public override bool PreValidationCheck()
        {
            // The expected version must be set before ValidateTest runs, because the shared object
            // validates against these two values.
            reflectionTestObj.MajorVersion = 2;
            reflectionTestObj.MinorVersion = 2;

            reflectionTestObj.testCase = this.testCase;
            reflectionTestObj.ObjComm = this.ObjComm;
            // Reference assignment, so the shared object sees the capture that ExecuteTestcase
            // stored.
            reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;

            return true;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
        public override bool ValidateTest()
        {
            return reflectionTestObj.ValidateTest();
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Returns false without checking; the delegated ValidateTest does all checks.
            return false;
        }
    }
}
