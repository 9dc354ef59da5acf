/*
 * Runs an MPP ping and identification capture against the BSUT, then grades the captured traffic
 * in three subtests. ExecuteTestcase starts the tester service, prompts for the coil place and
 * remove steps, waits for messages and stores one QIvalidationhelper in qIvalidationhelpers.
 * ValidateTest must run afterwards, because it reads only that first helper. ValidateSubtest finds
 * the identification phase and checks the ID packet, then the XID packet. Only when the XID packet
 * exists does it look for a Uro message in the power transfer phase that directly follows. Every
 * subtest result is attached to the parent result object through AddTest.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using static AppFrameWork.ExtensionMethods;
using static AppFrameWork.StaticHelpers;
using static QiDataModelTPR.QIvalidationhelper;

namespace QiDataModelTPR.MPPTestCases.Communication_Protocol_requirements.Ping_and_Identification_Phase
{
    public class TD_1_10_2_1_MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC1 : iTestCase
    {
        #region Properties
        #region Base Class Members

        /// <summary>
        /// Tester communication object used by both execution and validation. The constructor sets
        /// it from GetTesterCommCfgObject, and ObjComm can replace it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase fills this list and ValidateTest reads it. It starts empty, so the Count
        /// check in ValidateTest sees zero when nothing was captured.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;


        public QiDataResultsModel.TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }
        public TD_1_10_2_1_MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #endregion
        #region Base Class Methods
        public bool ExecuteTestcase()
        {
            bool functionReturnValue = false;

            // Stop_Service at the end of the method runs whether or not the test is selected, so
            // every call starts and stops the service in a pair.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // When the test is not selected, no helper is added, so a later ValidateTest reports
            // Error for this case.
            if ((testCase.TestResultObject.m_IsSelected))
            {
                CoilType action = CoilType.CoilC;
                ObjComm.startTestCase_MPP(1, action, MPP_TestCase_Phase.Ping_ID_Phase, true, true, null, 0, 0, false, true);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.CoilA, true, true);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, action, true, true);
                // Waits for the capture before Getupdatedmsgs is read, so the helper below holds
                // the messages gathered during this run.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.subTest1, action));
            }
            ObjComm.Stop_Service(testCase.TestId);
            // The return value is false on every path; the outcome is recorded in
            // testCase.TestResultObject instead.
            return functionReturnValue;
        }

        public bool ValidateTest()
        {
            bool functionReturnValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is graded, even if more were added.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Runs after ValidateSubtest has attached its subtests and passes the parent's
                // current TestResult back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages. Verify setup and rerun.");
            }
            return functionReturnValue;
        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool functionReturnValue = false;
            try
            {

                var ts1 = new QiDataResultsModel.QITestResult($"TD_1_10_2_1 : Verify ID packet Major, Minor versions and Ext field", 1);
                var ts2 = new QiDataResultsModel.QITestResult($"TD_1_10_2_1 : Verify XID selector and restricted fields", 2);
                var ts3 = new QiDataResultsModel.QITestResult($"TD_1_10_2_1 : Verify Uro dropping below " + 200 + " mV (pk-pk)", 3);
                // A null phase means no extended identification phase holding an Identification
                // message was found. In that case only ts1 is reported, as Error.
                var MPP_ID_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.qiPhase_ID_Extended, 0, 0, MsgType.Identification);
                if (MPP_ID_Phase != null)
                {
                    //verify Id pkt
                    var id_pkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(MPP_ID_Phase.qIMsgs, MsgType.Identification, MsgDecodedEnum.BasicDevice, -1);

                    if (id_pkt != null)
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(ts1, id_pkt, 2, 0, -1, 1, -1, -1);
                    else
                    {
                        ts1.UpdateTestResult(TestResult.Error);
                        ts1.UpdateTestDesc($"Identification packet was not found. Verify setup and rerun.");
                    }
                    testobj.AddTest(ts1, true);

                    //verify Xid pkt
                    var XID_Pkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(MPP_ID_Phase.qIMsgs, MsgType.XIdPkt, MsgDecodedEnum.QI_Capabilities, 254);

                    if (XID_Pkt != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(ts2, XID_Pkt, 254, 1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);

                        testobj.AddTest(ts2, true);

                        //finding Uro pkt
                        var nextPhase = QiPktData.QIPhaseControl.Find(x => x.PhaseType == Phase_Type.qiPhase_PowerTransfer && x.index == MPP_ID_Phase.index + 1);
                        // The null-conditional keeps a missing next phase from throwing. A missing
                        // phase therefore falls into the same FAIL branch as a missing Uro
                        // message, not into Error.
                        var Cx = nextPhase?.qIMsgs.Find(x => x.msgType == MsgType.Uro);
                        if (Cx != null)
                        {
                            //validate
                            ts3.UpdateTestResult( TestResult.PASS);
                            // The description reports the Uro start time, and the coil channel
                            // data is logged for the span from that message's start to its stop.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ts3, Cx, $"Uro dropped below 200mV (pk-pk) at " + StaticHelpers.FormatTime(Cx.dStartTime) + ".");
                            ObjComm.obj_MPPhelper.LogCoilChnlData(Cx.dStartTime, Cx.dStopTime, "");
                        }
                        else
                        {
                            // No following power phase or Uro message counts as Failed rather than TestError.
                            ts3.UpdateTestResult(TestResult.FAIL);
                            // The FAIL is mapped to the XID packet, because there is no Uro
                            // message to point at.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ts3, XID_Pkt, "BSUT did not remove the power signal after setting the restricted bit to 1.");
                        }
                        testobj.AddTest(ts3, true);
                    }
                    else
                    {
                        ts2.UpdateTestResult(TestResult.Error);
                        ts2.UpdateTestDesc($"XID packet was not found. Verify setup and rerun.");
                        testobj.AddTest(ts2, true);
                    }

                }
                else
                {
                    ts1.UpdateTestResult(TestResult.Error);
                    ts1.UpdateTestDesc($"Identification packet was not found. Verify setup and rerun.");
                    testobj.AddTest(ts1, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown. Subtests added before the failure stay on
                // testobj, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex?.ToString());
            }

            return functionReturnValue;
        }
        #endregion

    }
}
