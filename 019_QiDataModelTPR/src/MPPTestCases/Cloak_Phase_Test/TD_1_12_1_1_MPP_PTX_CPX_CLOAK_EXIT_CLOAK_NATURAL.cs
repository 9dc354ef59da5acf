/*
 * Runs and checks a natural cloak exit on an MPP tight coil. ExecuteTestcase starts the tester
 * service and, only when the test is selected, drives the cloak and PTx-absent interactions, waits
 * for messages and stores the captured traffic as one QIvalidationhelper; Stop_Service runs
 * whether or not the test was selected. ValidateTest must run afterwards, because it reads the
 * first stored helper and passes it to ValidateSubtest. ValidateSubtest works through the capture
 * in a fixed order: the 360 kHz power transfer phase, then the control phase holding a PT EOP,
 * then the EOP reason, then the firmware cloak-exit assertion. It adds a QITestResult to the
 * test's result object for each check it reaches.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.Cloak_Phase_Test
{
    public class TD_1_12_1_1_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_NATURAL : iTestCase
    {
        #region Member Data
        /// <summary>
        /// Shared tester object fetched in the constructor; all service, tester and MPP helper
        /// calls in this class go through it via ObjComm.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;//Singleton
        TestCaseDetails testObj = null;
        /// <summary>
        /// Captures appended by ExecuteTestcase, one per selected run; ValidateTest reads only
        /// index 0, so the first capture is the one validated even if execution ran more than once.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region Properties
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion

        #region Constructor
        public TD_1_12_1_1_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_NATURAL()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion
        #region Public member functions
        public bool ExecuteTestcase()
        {
            // The boolean return carries no outcome here; pass and fail are recorded on
            // QITestResult objects during validation.
            bool Result = false;
            // The service is started before the selection check, and the matching Stop_Service
            // below runs for selected and unselected tests alike.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType Coil = CoilType.MPP_TIGHT;
                // Passes null where the enter-cloak test passes its SRQ byte list, and 2 where
                // that test passes 1.
                ObjComm.startTestCase_MPP(2, Coil, MPP_TestCase_Phase.PTx_CPX_Cloak_EXIT_1_11, true, true, null, 0, 0);
                // The cloak step names the default coil, while the PTx-absent step after it names
                // the tight coil.
                ObjComm.Pol_UserInteractions(TestAction.PTX_CPX_Cloak, CoilType.DEFAULT_COIL, true, true);
                //2. PTx absent (Ind. orange)
                ObjComm.Pol_UserInteractions(TestAction.PTX_Absent, Coil, true, true);
                //3. PTx present (Ind. green)
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Snapshots the messages gathered so far into the helper that ValidateTest reads;
                // it is added only for selected tests, so on an unselected test the list stays
                // empty and ValidateTest's [0] throws ArgumentOutOfRangeException.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                    default(ComplianceSubtestEnum), Coil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return Result;
        }
        #endregion
        #region Private Member Functions
        public bool ValidateTest()
        {
            bool Result = false;
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return Result;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool Result = false;
            // Each of the three results is added to testobj only on the branch that decides it;
            // the power-transfer result, for example, is added only when the 360 kHz phase is
            // missing.
            QITestResult mpp1_TP12_1_PowerTransferPhase_OBJ = new QITestResult("TD_1_12_1_1: Verify Power Transfer Phase", (int)MPP1_TPfncts.mpp1_TP12_1_1_PowerTransferPhase);
            QITestResult mpp1_TP12_1_118_PTx_EOP_InSufficientPower_OBJ = new QITestResult("TD_1_12_1_1: Verify PTx EOP packet with Cloak: Insufficient power", (int)MPP1_TPfncts.mpp1_TP12_1_1_PTx_EOP_InSufficientPower);
            QITestResult mpp1_TP12_1_118_CloakExit_OBJ = new QITestResult("TD_1_12_1_1: Verify Cloak exit", (int)MPP1_TPfncts.mpp1_TP12_1_1_CloakExit);
            try
            {
                QIPhaseControl qIphase_PT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PT_Phase_360, 0, 0, MsgType.MPP_BINARY_360KHZ, 0);
                if (qIphase_PT != null)
                {
                    // Second gate: a control phase that contains a PT EOP; if it is absent, the
                    // EOP check fails rather than the power-transfer check.
                    QIPhaseControl qIphase_Cloak = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PT_Phase_Control_Phase, 0, 0, MsgType.MPP_BINARY_PT_EOP, 0);
                    if (qIphase_Cloak != null)
                    {
                        // Takes the first PT EOP in that phase, so any later EOPs in the same
                        // phase are ignored.
                        QIMsg msg_Cloak_EOP = qIphase_Cloak.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.MPP_BINARY_PT_EOP);
                        if (msg_Cloak_EOP != null)
                        {
                            QIMsgElement msg_Cloak_EOP_Reason = msg_Cloak_EOP.iMsgElements.GetMsgElement(MsgDecodedEnum.ENDPOWERTRANSFER_REASON);
                            if (msg_Cloak_EOP_Reason != null)
                            {
                                // Only the insufficient-power reason passes; any other reason
                                // value fails with text saying the packet was not found.
                                if (msg_Cloak_EOP_Reason.ParamValue == (int)End_Power_Transfer_Reason.EOP_REASON_INSUFFSIENT_POWER)
                                {
                                    mpp1_TP12_1_118_PTx_EOP_InSufficientPower_OBJ.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(mpp1_TP12_1_118_PTx_EOP_InSufficientPower_OBJ, msg_Cloak_EOP, "EOP with Cloak reason:Insufficent power" +
                                        " was found at " + StaticHelpers.FormatTime(msg_Cloak_EOP.dStartTime));
                                    testobj.AddTest(mpp1_TP12_1_118_PTx_EOP_InSufficientPower_OBJ);
                                    // Cloak exit is checked only after the EOP reason has passed,
                                    // and it is read from the firmware assertion list rather than
                                    // from decoded packets: the first PTX_LREXITCLOAK assertion
                                    // anywhere in the capture counts, with no check that it
                                    // follows the EOP.
                                    AssersionMsg PTxCloakExit = QiPktData.FWassersionMsgs.Find(x => (int)x.msgType == (int)AssersionMsgType.PTX_LREXITCLOAK);
                                    if (PTxCloakExit != null)
                                    {
                                        mpp1_TP12_1_118_CloakExit_OBJ.UpdateTestResult(TestResult.PASS);
                                        // The result is mapped to the EOP packet, while its text
                                        // reports the assertion's own start time.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(mpp1_TP12_1_118_CloakExit_OBJ, msg_Cloak_EOP, "PTx did Claok exit at " + StaticHelpers.FormatTime(PTxCloakExit.dStartTime));
                                        testobj.AddTest(mpp1_TP12_1_118_CloakExit_OBJ);
                                    }
                                    else
                                    {
                                        mpp1_TP12_1_118_CloakExit_OBJ.UpdateTestResult(TestResult.FAIL);
                                        mpp1_TP12_1_118_CloakExit_OBJ.UpdateTestDesc("PTx failed to exit from cloak phase, Verify setup and rerun", -1);
                                        testobj.AddTest(mpp1_TP12_1_118_CloakExit_OBJ);
                                    }
                                }
                                else
                                {
                                    mpp1_TP12_1_118_PTx_EOP_InSufficientPower_OBJ.UpdateTestResult(TestResult.Failt);
                                    mpp1_TP12_1_118_PTx_EOP_InSufficientPower_OBJ.UpdateTestDesc("EOP packet with Cloak reason: Insufficent power was not found, Verify setup and rerun", -1);
                                    testobj.AddTest(mpp1_TP12_1_118_PTx_EOP_InSufficientPower_OBJ);
                                }
                            }
                            else
                            {
                                mpp1_TP12_1_118_PTx_EOP_InSufficientPower_OBJ.UpdateTestResult(TestResult.Failt);
                                mpp1_TP12_1_118_PTx_EOP_InSufficientPower_OBJ.UpdateTestDesc("EOP packet was not found with Cloak reason: Insufficent power, Verify setup and rerun", -1);
                                testobj.AddTest(mpp1_TP12_1_118_PTx_EOP_InSufficientPower_OBJ);
                            }
                        }
                        else
                        {
                            mpp1_TP12_1_118_PTx_EOP_InSufficientPower_OBJ.UpdateTestResult(TestResult.Failt);
                            mpp1_TP12_1_118_PTx_EOP_InSufficientPower_OBJ.UpdateTestDesc("EOP packet was not found, Verify setup and rerun", -1);
                            testobj.AddTest(mpp1_TP12_1_118_PTx_EOP_InSufficientPower_OBJ);
                        }
                    }
                    else
                    {
                        mpp1_TP12_1_118_PTx_EOP_InSufficientPower_OBJ.UpdateTestResult(TestResult.Failt);
                        mpp1_TP12_1_118_PTx_EOP_InSufficientPower_OBJ.UpdateTestDesc("Cloak Phase sequence was not found, Verify setup and rerun", -1);
                        testobj.AddTest(mpp1_TP12_1_118_PTx_EOP_InSufficientPower_OBJ);
                    }
                }
                else
                {
                    mpp1_TP12_1_PowerTransferPhase_OBJ.UpdateTestResult(TestResult.Failt);
                    mpp1_TP12_1_PowerTransferPhase_OBJ.UpdateTestDesc("360KHz sequence PTphase was not found, Verify setup and rerun", -1);
                    testobj.AddTest(mpp1_TP12_1_PowerTransferPhase_OBJ);
                }
            }
            catch (Exception e)
            {
                // Any exception, such as a null element in the captured data, is logged and
                // swallowed; results already added stay and the remaining checks are skipped.
                FWAppObj.FWHost.WriteToDebugLogger(
                        DebugModeType.Error,
                        "TD_1_8_5_2_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_NATURAL --> ValidateSubtest()" + e);
            }
            return Result;
        }
        #endregion
    }
}
