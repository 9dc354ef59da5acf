/*
 * Runs one multi-protocol capture with an A60 coil, using 3 as the first argument to
 * startTestCase_MPP. It then checks the identification packet, the extended identification packet,
 * and the BSUT's reply to the configuration packet. The grading uses the
 * identification-and-configuration phase that contains QI_Serial_Number_MPPRestrictedMode. Child 3
 * passes only if the reply to QI_Config is a QI_MPP_ACK, and any other reply type is FAIL.
 * ExecuteTestcase stores the capture, ValidateTest grades only the first stored capture, and
 * testCase must be set before either method runs.
 */
using System;
using System.Collections.Generic;

using AppFrameWork;
using QiDataResultsModel;
using TelroTra;

namespace QiDataModelTPR.MPPTestCases.Communication_Protocol_requirements.Ping_and_Identification_Phase
{
    /// <summary>
    /// Entry point for the polling power transmitter test "TD_1_11_3_Part1_MPP_PTx_CPx_PNG_RX_Identification"
    /// </summary>
    public class TD_1_11_3_3_MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC3 : iTestCase
    {
        /// <summary>
        /// Shared tester object returned by GetTesterCommCfgObject, used for both the capture and
        /// the packet checks.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// One entry per selected ExecuteTestcase run; only element 0 is validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_1_11_3_3_MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC3()
        {
            //Get Instance for Tester Comm Cfg object
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        #region Execute and Validate Methods
        /// <summary>
        /// To Execute the test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Start_Service and Stop_Service bracket the run; the stop call is made even when the
            // case is not selected.
            ObjComm.Start_Service(testCase.TestId);
            // An unselected case adds no capture, so ValidateTest reports Error for the empty
            // list.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                int TF = 3;
                CoilType Coil = CoilType.A60;
                ObjComm.startTestCase_MPP(TF,
                    Coil, MPP_TestCase_Phase.PhaseAll,
                    true, true);

                // The operator places the coil, then removes the same coil; messages are collected
                // only after both prompts.
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, Coil);

                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // The snapshot from Getupdatedmsgs is taken after waitforvalidMsgs returns.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.A60, Coil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return flag;
        }
        /// <summary>
        /// Validate the captured results
        /// </summary> 
        public bool ValidateTest()
        {
            bool bValidatedFlag = false;
            // An empty list gives the parent Error and a rerun hint, with no child results.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Runs after the children are attached, and passes the parent's current TestResult
                // back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bValidatedFlag;
        }
        /// <summary>
        /// Children are attached to testobj in order 1, 2, 3 when the phase is found; otherwise
        /// only child 1 is attached, as Error.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool bValidatedFlag = false;
            try
            {

                QITestResult gqiChild1 = new QITestResult("TD_1_11_3_3 : Verify Major and Minor,Ext field", 1);
                QITestResult gqiChild2 = new QITestResult("TD_1_11_3_3 : Verify XID selector, Restricted, frequency change request bit", 2);
                QITestResult gqiChild3 = new QITestResult("TD_1_11_3_3 : Verify MPP ACK FSK pattern", 3);

                // The phase is chosen by the presence of QI_Serial_Number_MPPRestrictedMode, not
                // by the identification message itself.
                QIPhaseControl qiid_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase,
                    0, 0, MsgType.QI_Serial_Number_MPPRestrictedMode);
                if (qiid_phase != null)
                {
                    QIMsg msg_Identification = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qiid_phase.qIMsgs,
                        MsgType.QI_Identification, MsgDecodedEnum.QI_Identification);
                    if (msg_Identification != null)
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(gqiChild1, msg_Identification, 2,
                            0, -1, 1, -1, -1);
                    else
                    {
                        gqiChild1.UpdateTestResult(TestResult.Error);
                        gqiChild1.UpdateTestDesc("Identification Packet was not found, Verify setup and rerun");
                    }
                    testobj.AddTest(gqiChild1);

                    QIMsg msg_XID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qiid_phase.qIMsgs,
                        MsgType.QI_Extended_Identification, MsgDecodedEnum.QI_Extended_Identification);

                    // The fourth argument of this check is 0, where the first and second cases
                    // pass 1 in the same position.
                    if (msg_XID != null)
                        ObjComm.objhelper.Verify_MPP_ExtendedIdentificationPacket(gqiChild2, msg_XID, 254,
                            0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                    else
                    {
                        gqiChild2.UpdateTestResult(TestResult.Error);
                        gqiChild2.UpdateTestDesc("QI_Extended_Identification Packet was not found, verify Setup and rerun");
                    }
                    testobj.AddTest(gqiChild2);
                    // Uses the overload that takes a MsgType and 0, looking for the response to
                    // QI_Config inside the same phase.
                    QIMsg mppACK = ObjComm.obj_MPPhelper.GetQImessageResponse(qiid_phase.qIMsgs, MsgType.QI_Config, 0);

                    if (mppACK != null)
                    {
                        // Any reply other than QI_MPP_ACK is FAIL. In both cases the mapping below
                        // records the reply type and its start time.
                        if (mppACK.msgType == MsgType.QI_MPP_ACK)
                            gqiChild3.UpdateTestResult(TestResult.PASS);
                        else
                            gqiChild3.UpdateTestResult(TestResult.FAIL);

                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(gqiChild3, mppACK, string.Format("BSUT responded with {0} message at {1}",
                            mppACK.msgType,
                            mppACK.dStartTime.FormatTime()));
                    }
                    else
                    {
                        // Error, not FAIL, when no reply to the configuration packet exists at
                        // all.
                        gqiChild3.UpdateTestResult(TestResult.Error);
                        gqiChild3.UpdateTestDesc("Response message for configuration packet is not found, Verify setup and rerun");
                    }
                    testobj.AddTest(gqiChild3);

                }
                else
                {
                    // Without the phase, children 2 and 3 are not attached.
                    gqiChild1.UpdateTestResult(TestResult.Error);
                    gqiChild1.UpdateTestDesc("Identification phase was not found, Verify setup and rerun");
                    testobj.AddTest(gqiChild1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id; children attached before the throw
                // remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ApplicationLevel, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return bValidatedFlag;
        }
        #endregion 
    }
}
