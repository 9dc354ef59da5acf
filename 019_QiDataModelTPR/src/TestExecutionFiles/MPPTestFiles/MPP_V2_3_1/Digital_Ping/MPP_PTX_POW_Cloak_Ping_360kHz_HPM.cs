/*
 * Runs the digital ping base HPM1 power-transfer test on a Q5_TX coil around a cloak exit and
 * checks the captured traffic with MPP_PTX_POW_Cloak_Ping_360kHz_Helper. PreExecutionCheck stores
 * the test case's T_SpecVersion attribute in powerMode. ExecuteTestcase starts a capture service,
 * starts the 25W power-transfer phase with the test's sub-test ID, prompts for a cloak exit and a
 * coil placement, waits for messages and stores them as one helper entry. ValidateTest passes the
 * first entry to ValidateSubTest, which hands packet data, test case and result object to the
 * helper. The CPM class differs only in its transition value.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Digital_Ping;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Cloak_Phase;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements;
using QiDataResultsModel;
using MPP_PTX_POW_Cloak_Ping_360kHz_HPM = QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Digital_Ping.MPP_PTX_POW_Cloak_Ping_360kHz_HPM;
using MPP_PTX_POW_Cloak_Ping_360kHz_CPM = QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Digital_Ping.MPP_PTX_POW_Cloak_Ping_360kHz_CPM;
using PacketModuleLib;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Digital_Ping
{
    public class MPP_PTX_POW_Cloak_Ping_360kHz_HPM : TCExecutionAbstract
    {
        /// <summary>
        /// Filled by PreExecutionCheck from the database attributes of this test case.
        /// </summary>
        private string powerMode = string.Empty;
        public override void PreExecutionCheck()
        {
            // Looks up the T_SpecVersion attribute for this test case enum.
            powerMode = AppFrameWork.DataBaseInfo.DBHelper.GetDBInfoFromEnum(testCase.TestCaseEnum, AppFrameWork.TestCaseAttributes.T_SpecVersion);
        }

        public override bool PreValidationCheck()
        {

            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool _executionstatus = false;


            // Started before the selection check and stopped after it, so the service runs even
            // when the test is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 10);

            // An unselected test adds no helper entry, so ValidateTest reports Error.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The sub-test ID is derived from the test case enum and forwarded to
                // startTestCase_MPP_25W.
                int subTestId = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                AppFrameWork.CoilType coilType = AppFrameWork.CoilType.Q5_TX;
                // The HPM1 transition value is the only input that differs from the CPM class.
                byte Trans_DigPing_Base_HPM1 = (byte)AppFrameWork.MPP_PTx_Power_Transfer.Trans_DPing_Base_HPM1;

                ObjComm.startTestCase_MPP_25W(Trans_DigPing_Base_HPM1,
                    coilType,
                    AppFrameWork.MPP_TestCase_Phase_25W.MPP_PTX_Power_Transfer,
                    subTestId, ShowUserIntracation: true);

                //Cyclewait for CloakExit
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.GiveCloakExit, AppFrameWork.CoilType.QCOILV15_TX_independent, true, true, false);
                //Cyclewait for Q5
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.PlaceCoil , coilType, true, true);

                // The wait begins only after both prompts above, the cloak exit and the coil
                // placement, have returned.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount,  new StatusMessage(new List<StatusMessageElement>(), (int)AppFrameWork.CapturingStatusMassege.NA));

                // Collected messages are stored with the Q5_TX coil as the single Main entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(
                                            ObjComm.Getupdatedmsgs(),
                                            AppFrameWork.ComplianceSubtestEnum.Main,
                                            coilType
                                            ));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return _executionstatus;
        }

        public override bool ValidateTest()
        {
            bool _validitystatus = false;
            // Only the first helper entry is validated.
            if (qIvalidationhelpers.Count > 0)
            {
                //Validate message content and update sub testcase verdicts mapping messages
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty list always becomes Error, even over an earlier FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }
            return _validitystatus;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool _validitystatus = false;
            try
            {

                // All inputs reach the helper as properties; its ValidateSubTest call takes no
                // arguments.
                MPP_PTX_POW_Cloak_Ping_360kHz_Helper MPP_PTX_POW_Cloak_Ping_360kHz_Helper = new MPP_PTX_POW_Cloak_Ping_360kHz_Helper()
                {
                    ObjComm = ObjComm,
                    QiPktData = QiPktData,
                    _testCase = testCase,
                    _testobj = testobj
                };

                MPP_PTX_POW_Cloak_Ping_360kHz_Helper.ValidateSubTest();
            }
            catch (Exception ex)
            {
                // Helper exceptions are logged and swallowed; testobj keeps whatever the helper
                // had written.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex?.ToString());
            }
            // Returns the initial false; ValidateTest ignores it.
            return _validitystatus;
        }
    }
}
