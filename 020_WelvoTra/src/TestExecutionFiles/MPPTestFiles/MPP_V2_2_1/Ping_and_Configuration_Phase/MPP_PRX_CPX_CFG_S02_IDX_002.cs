/*
 * Runs the configuration-packet test at 87–93 kHz for version 2.2.1 and hands validation to the
 * MPP_V2_1 MCPE implementation of the same name. The constructor registers an expected ping-phase
 * packet list built for the Configuration packet. ExecuteTestcase always starts and stops the
 * service, but it starts the tester case and captures messages only when the test case is
 * selected. PreValidationCheck passes the test case, comm object and capture list to the MCPE
 * object before ValidateTest delegates to it.
 */
using System.Collections.Generic;
using AppFrameWork;
using System.Windows.Forms;
using QiDataResultsModel;
using WelvoTra.MPP_Development;


namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Ping_and_Configuration_Phase
{
    /// <summary>
    /// Reusing old MCPE version of MPP_PRX_CPX_CFG_S02_IDX_002 for version 2.2.1
    /// </summary>
    class MPP_PRX_CPX_CFG_S02_IDX_002 : TCExecutionAbstract
    {
        /// <summary>
        /// MCPE implementation that does the checking; its inputs come only from
        /// PreValidationCheck.
        /// </summary>
        private WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_1.MPP_MCPE.Ping_and_Configuration_Phase.MPP_PRX_CPX_CFG_S02_IDX_002 reflectionTestObj = null;
        public MPP_PRX_CPX_CFG_S02_IDX_002()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();

            List<PacketDataModel> LstOfExpPkts = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.Configuration);

            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.OpFreq_87_to_93_kHz, Phase_Type.Ping_Phase, LstOfExpPkts);

            reflectionTestObj = new WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_1.MPP_MCPE.Ping_and_Configuration_Phase.MPP_PRX_CPX_CFG_S02_IDX_002();
        }

        public override void PreExecutionCheck()
        {
        }
        public override bool ExecuteTestcase()
        {
            bool rtValue = false;
            ObjComm.Start_Service(testCase.TestId);
            // The wait comes from a constant in seconds rather than a QITimingParameters delay,
            // scaled by the number of selected test cases.
            int iTimeToKeepLooping_XCE_NOT_Stabilized = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            // If the test case is not selected, nothing is captured and qIvalidationhelpers stays
            // empty for the delegated validation.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.PhaseTestCase_Based_LPP, false);

                // Wait for test Messages
                ObjComm.waitforvalidMsgs((int)MPP_Coil_Type.MCPD_Coil, iTimeToKeepLooping_XCE_NOT_Stabilized, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, testCase.TestResultObject.TestCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return rtValue;
        }

        public override bool PreValidationCheck()
        {
            reflectionTestObj.testCase = this.testCase;
            reflectionTestObj.ObjComm = this.ObjComm;
            // Reference assignment, so the MCPE object reads the same list that ExecuteTestcase
            // filled.
            reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;

            return true;
        }

        public override bool ValidateTest()
        {
            return reflectionTestObj.ValidateTest();
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Returns false without checking; the delegated ValidateTest does the sub-test checks.
            return false;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
    }
}
