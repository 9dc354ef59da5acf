/*
 * Runs one foreign object detection test with the tester's potential-power load set to 50, then
 * grades the captured Qi message log as numbered result steps. ExecuteTestcase starts an MPP FOD
 * test over SSP3 with the UUT24 coil. It has the operator place the TX coil and then that coil,
 * waits for messages, and stores them in a QIvalidationhelper. ValidateTest passes the first
 * stored helper to ValidateSubtest. That method finds the PTx_Signal2K phase and the LOAD_END
 * marker, then checks the validation packets after the marker, a later digital ping phase, and
 * responses to incorrect-response messages. ExecuteTestcase must run with the case selected before
 * ValidateTest.
 */
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPPTestCases.FOD_Requirements.In_Power_transfer_test
{
    public class TD_1_16_2_2_MPP_PTX_FOD_RESPONSE_VALID_DEVICE_TC1_50 : iTestCase
    {
        /// <summary>
        /// Tester communication object taken in the constructor; every tester call here goes
        /// through it via ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backing field for testCase. It must be set before ExecuteTestcase or ValidateTest,
        /// because both read TestId and TestResultObject from it.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Gains one helper per selected execution and is never cleared here, so repeated runs
        /// append while ValidateTest keeps reading the oldest entry.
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

        /// <summary>
        /// Starts with an empty helper list, so validation data exists only after ExecuteTestcase
        /// has added some.
        /// </summary>
        public TD_1_16_2_2_MPP_PTX_FOD_RESPONSE_VALID_DEVICE_TC1_50()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }


        public bool ExecuteTestcase()
        {
            bool returnVal = false;
            // The service is opened before the selection check, so an unselected case still starts
            // and stops it. Stop_Service is skipped if any call in between throws.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // UUT24 is used to start the MPP test, as the second coil the operator places, and
                // as the coil type stored in the helper.
                AppFrameWork.CoilType eCoiltype = AppFrameWork.CoilType.UUT24;
                // The load is configured with 50 before the MPP test starts, so the capture
                // reflects that setting.
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(50);
                ObjComm.startTestCase_MPP((ushort)AppFrameWork.CommProtocol.SSP3, eCoiltype, AppFrameWork.MPP_TestCase_Phase.FOD);
                // Prompts come in this order: the transmitter coil first, then the device coil.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.PLACECOIL, AppFrameWork.CoilType.TX, true);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.PLACECOIL, eCoiltype, true);
                // Waits from the tester's current update count; the helper below is then built
                // from whatever Getupdatedmsgs returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                    AppFrameWork.ComplianceSubtestEnum.DEFAULT, eCoiltype));
            }

            ObjComm.Stop_Service(testCase.TestId);
            // Always false. Outcomes are recorded in testCase.TestResultObject, not in the return
            // value.
            return returnVal;
        }

        public bool ValidateTest()
        {
            bool returnVal = false;
            // Only qIvalidationhelpers[0] is read. If ExecuteTestcase ran while the case was
            // unselected, the list is empty and this indexing throws outside ValidateSubtest's try
            // block.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return returnVal;
        }


        /// <summary>
        /// Builds four result steps, adds to testobj only the ones that apply on the path taken,
        /// and sends any exception to the debug log. Returns false on every path.
        /// </summary>
        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {

            bool returnVal = false;
            try
            {
                // TestStep2 (number 1) is added only when the power phase or LOAD_END is missing.
                // Otherwise the steps numbered 2, 3 and 4 are added in that order.
                QiDataResultsModel.QITestResult TestStep2 = new QiDataResultsModel.QITestResult("TD_1_16_2_2 : Establish communication with BSUT", 1);
                QiDataResultsModel.QITestResult TestStep3 = new QiDataResultsModel.QITestResult("TD_1_16_2_2 : Verify Target load power", 2);
                QiDataResultsModel.QITestResult TestStep4 = new QiDataResultsModel.QITestResult("TD_1_16_2_2 : Verify power signal maintained", 3);
                QiDataResultsModel.QITestResult TestStep5 = new QiDataResultsModel.QITestResult("TD_1_16_2_2 : Verify PLA response", 4);

                // Searches the captured phases from index 0 for a PTx_Signal2K phase that matches
                // EPP_PRX_VALIDATION_PACKET. Its index later bounds the digital ping search.
                AppFrameWork.QIPhaseControl qIPhaseControlpower360K = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, AppFrameWork.Phase_Type.PTx_Signal2K, 0, 0, AppFrameWork.MsgType.EPP_PRX_VALIDATION_PACKET);

                if (qIPhaseControlpower360K != null)
                {
                    // Takes the first LOAD_END assertion. Without one, no power checks run and
                    // only the Undefined setup step is recorded.
                    AppFrameWork.AssersionMsg msgLOadEnd = QIPktData.FWassersionMsgs.Find(x => (ushort)x.msgType == (ushort)AppFrameWork.MsgType.LOAD_END);
                    if (msgLOadEnd != null)
                    {

                        // Keeps only validation packets whose index is strictly greater than the
                        // LOAD_END index, so a packet at the same index is left out. An empty list
                        // is still passed on.
                        List<AppFrameWork.QIMsg> phase4msgs = qIPhaseControlpower360K.qIMsgs.FindAll(x => (ushort)x.msgType == (ushort)AppFrameWork.MsgType.EPP_PRX_VALIDATION_PACKET && x.iMsgInd > msgLOadEnd.iMsgInd);

                        // A count above zero marks TestStep3 FAIL. Zero leaves whatever result the
                        // helper or the constructor set.
                        int ishaveConsecutiveXCE = ObjComm.obj_MPPhelper.IsconsecutiveXCE(TestStep3, out _, out _, phase4msgs, 3, 5);
                        if (ishaveConsecutiveXCE > 0)
                            TestStep3.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                        testobj.AddTest(TestStep3);

                        // The ping search starts at the power phase's index, so only a digital
                        // ping phase from that point on counts as the detach.
                        AppFrameWork.QIPhaseControl qIPhaseControlFOD = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, AppFrameWork.Phase_Type.PTx_Digital_Ping, qIPhaseControlpower360K.index, 0, AppFrameWork.MsgType.DIGITAL_PING);

                        if (qIPhaseControlFOD != null)
                        {
                            TestStep4.UpdateTestResult(AppFrameWork.TestResult.PASS);
                            // First() throws on a phase with no messages. The catch then logs the
                            // exception, and neither TestStep4 nor TestStep5 is added.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestStep4, qIPhaseControlFOD.qIMsgs.First(), "Detach found at " + AppFrameWork.StaticHelpers.FormatTime(qIPhaseControlFOD.qIMsgs.First().dStartTime, AppFrameWork.Units.MILLI));
                            testobj.AddTest(TestStep4);
                        }
                        else
                        {
                            TestStep4.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                            testobj.AddTest(TestStep4);
                        }
                        // Matches by numeric value against MsgDecodedEnum.incorrect_response. When
                        // nothing matches, FindAll returns an empty list rather than null, so the
                        // loop is skipped and TestStep5 is added with no result update.
                        List<AppFrameWork.QIMsg> lstPLA = qIPhaseControlpower360K.qIMsgs.FindAll(x => (int)x.msgType == (int)AppFrameWork.MsgDecodedEnum.incorrect_response);
                        if (lstPLA != null)
                        {
                            AppFrameWork.QIMsg ResponceMsg = null;
                            // A renegotiation response sets FAIL but the loop goes on to later
                            // messages. The first other response sets PASS and stops the loop, and
                            // a missing response sets Undefined and stops it.
                            for (int i = 0; i < lstPLA.Count; i++)
                            {
                                ResponceMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhaseControlpower360K.qIMsgs, lstPLA[i], AppFrameWork.MsgDecodedEnum.target_load_power);
                                if (ResponceMsg != null)
                                {
                                    if ((ushort)ResponceMsg.msgType == (ushort)AppFrameWork.MsgType.RENEGOITATION_ST_LOAD_PWR_VP)
                                        TestStep5.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                    else
                                    {
                                        TestStep5.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                        TestStep5.UpdateTestDesc(string.Format("{0} Response found for PLA packet at {1}", ResponceMsg.msgType, AppFrameWork.StaticHelpers.FormatTime(ResponceMsg.dStartTime, AppFrameWork.Units.MILLI)), -1);
                                        break;
                                    }
                                }
                                else
                                {
                                    TestStep5.UpdateTestResult(AppFrameWork.TestResult.Undefined);
                                    TestStep5.UpdateTestDesc("Response message for PLA packet was not found, Verify sequence and rerun", -1);
                                    break;
                                }
                            }
                            // ResponceMsg holds the last response examined. It is null, and no
                            // mapping is made, when nothing matched or the loop stopped on a
                            // missing response.
                            if (ResponceMsg != null)
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestStep5, ResponceMsg.GlobalPktIndex, ResponceMsg.dStartTime, ResponceMsg.dStopTime, "");
                            testobj.AddTest(TestStep5);
                        }
                        else
                        {
                            TestStep5.UpdateTestResult(AppFrameWork.TestResult.Undefined);
                            TestStep5.UpdateTestDesc("PLA packet was not found, Verify sequence and rerun", -1);
                            testobj.AddTest(TestStep5);
                        }

                    }
                    else
                    {
                        // Reached when the log has no LOAD_END assertion.
                        TestStep2.UpdateTestResult(AppFrameWork.TestResult.Undefined);
                        TestStep2.UpdateTestDesc("Target load power was not regulated, Verify setup and rerun", -1);
                        testobj.AddTest(TestStep2);
                    }
                }
                else
                {
                    // Reached when no PTx_Signal2K phase was found; only this Undefined step is
                    // added.
                    TestStep2.UpdateTestResult(AppFrameWork.TestResult.Undefined);
                    TestStep2.UpdateTestDesc("360KHz sequence Power transfer phase was not found verify setup and rerun", -1);
                    testobj.AddTest(TestStep2);
                }

            }
            catch (System.Exception ex)
            {

                // Steps added before the exception stay in testobj and later ones are dropped. The
                // exception text is logged together with the test id.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DebugMsgInfo, testCase.TestId + " --> ValidateSubtest()" + ex?.ToString());
            }
            return returnVal;
        }
    }
}
