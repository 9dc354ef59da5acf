/*
 * Runs an MPP cloak-phase test that only does anything when the receiver's EDS declares cloak
 * support. Execution sets the tester's cloak timing, starts the test case, waits for status
 * messages and stores one validation helper built from the captured messages. Validation walks
 * that log in order through a window of message indices: the 128kHz and 360kHz ping assertions, a
 * first power-transfer phase, a generic-reason cloak request, then the exit sequence of PRx ID
 * report, ACK, GET PTx XID, XID response and a return to power transfer. Each check moves
 * START_INDEX past the message it found, so the checks share that field and must run in this
 * order, and both sub-results are merged into the main result at the end.
 */
using AppFrameWork;
using ElteNor;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Cloak_Phase
{
    /// <summary>
    /// Test name: PRx_CPx_Cloak_Exit_Cloak_Natural
    /// Verifies that PRx enters cloak phase with a generic reason and exits cloak naturally:
    /// it reports its PRx ID, receives an ACK, requests and receives the PTx XID and returns to power transfer phase.
    /// </summary>
    public class MPP_PRX_CPX_CLOAK_EXIT_CLOAK_NATURAL : TCExecutionAbstract
    {
        #region Variable
        /// <summary>
        /// Set once in the constructor from the EDS; while false, ExecuteTestcase captures nothing
        /// and ValidateTest leaves the result untouched.
        /// </summary>
        public bool PRx_SUPPORT_CLOAK = false;
        /// <summary>
        /// Covers reaching power transfer and entering cloak; a PASS from the first power-transfer
        /// check can still be replaced by the cloak-entry check.
        /// </summary>
        private QITestResult itest1 = new QITestResult("Verify PRx cloak entry", 1);
        /// <summary>
        /// Covers the whole exit sequence and the return to power transfer after cloak.
        /// </summary>
        private QITestResult itest2 = new QITestResult("Verify PRx cloak exit", 2);
        /// <summary>
        /// Lower bound of the search window on iMsgInd, exclusive; each successful check moves it
        /// to the index of the message it found.
        /// </summary>
        private int START_INDEX = 0;
        /// <summary>
        /// Upper bound of the search window, inclusive; replaced from tcParams.TestStopInd at the
        /// start of each sub-test validation.
        /// </summary>
        private int STOP_INDEX = -1;
        #endregion

        #region Constructor

        /// <summary>
        /// Takes the shared tester communication object, starts with no validation helpers and
        /// reads cloak support before any test step runs.
        /// </summary>
        public MPP_PRX_CPX_CLOAK_EXIT_CLOAK_NATURAL()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            PRx_SUPPORT_CLOAK = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS();
            // Sets a flag on the QIHelper type itself, so it reaches every user of QIHelper and
            // not just this test.
            QIHelper.isUserNotifyMandatory = true;
        }
        #endregion
        #region Methods
        
        public override void PreExecutionCheck()
        {
            
        }

        public override bool ExecuteTestcase()
        {
            bool TestexecutionStatus = false;
            if (PRx_SUPPORT_CLOAK)
            {

                ObjComm.Start_Service(testCase.TestId);

                // The wait grows with the number of selected test cases: with three selected, the
                // wait is three times the per-case cloak wait constant.
                int MFG_TC_WAIT_TIME = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_CLOAK_PRx_Initiated * MPP_Helper.noOfTestCaseSel;
                // Passed to the validation helper as the coil type the captured messages are
                // checked against.
                var ExpectedCoilType = CoilType.coil358K;
                #region Configure Tester

                #endregion
                // Cloak enter/exit timing is sent to the tester before the test case starts, using
                // the receiver cloak wait time from the project's tester configuration.
                ObjComm.objTester.ObjTesterAPI.ConfigCloakEnterExitInSec(AppController.projectConfiguration.TesterConfigurationModel.prxCloakWaitTime);
                // Starts the PRx CPx command at the phase where cloak entry has been initiated,
                // with position 0.
                ObjComm.startTestCase_MPP((int)TEST_COMMANDS.MPP_PRX_CPX, MPP_Helper.subTestId, MPPphase: MPP_TestCase_Phase_TPT.CLOAK_PHASE_CLOAK_ENTRY_INIT_STARTED, notApplicableState: false, positionInfo: 0);

                // Waits for the captured messages, bounded by the scaled wait time.
                ObjComm.waitforvalidMsgs(10, MFG_TC_WAIT_TIME, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Exactly one helper is added per run; ValidateTest reads only the first entry.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP, ExpectedCoilType));
                ObjComm.Stop_Service(testCase.TestId);
            }
            return TestexecutionStatus;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }


        

        public override bool ValidateTest()
        {
            bool TestValidationStatus = false;
            if (PRx_SUPPORT_CLOAK)
            {
                // The list is filled only by ExecuteTestcase, so an empty list means no capture
                // happened and the test is marked INCOMPLETE instead of validated.
                if (this.qIvalidationhelpers.Count > 0)
                {
                    ValidateSubTest(testCase.TestResultObject, this.qIvalidationhelpers[0]);
                    // Reapplies the result that ValidateSubTest left on the main result object
                    // after merging itest1 and itest2.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", reqInd: -1);
                }
            }
            return TestValidationStatus;
        }


        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool TestValidationStatus = false;
            try
            {
                AssersionMsg _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                // The window's upper bound comes from the helper's test parameters.
                STOP_INDEX = QiPktData.tcParams.TestStopInd;
                if (_128kHzAssertion != null)
                {
                    // START_INDEX is first set from the 128kHz ping and then overwritten by the
                    // 360kHz ping, so the search starts after the later one: pings at indices 12
                    // and 40 mean messages are looked for from 41 on.
                    START_INDEX = _128kHzAssertion.iMsgInd;
                    if (_360kHzAssertion != null)
                    {
                        START_INDEX = _360kHzAssertion.iMsgInd;
                        // Looks for the first power-transfer phase; when found, START_INDEX moves
                        // past it, so the cloak request must come after that report.
                        bool status1 = Verify_pt_phase(QiPktData,false);
                        if (status1)
                        {
                            bool status2 = Verify_cloak_entry(QiPktData);
                            if (status2)
                            {
                                // Runs only after a generic cloak request was found, and searches
                                // after the last such request.
                                Verify_cloak_exit(QiPktData);
                            }
                            else
                            {
                                // Without a cloak entry there is no point in the log to start the
                                // exit search from, so the exit check is marked INCOMPLETE rather
                                // than FAIL.
                                itest2.UpdateTestResult(TestResult.INCOMPLETE);
                            }
                        }
                        else
                        {
                            itest2.UpdateTestResult(TestResult.INCOMPLETE);
                        }


                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.INCOMPLETE);
                        itest1.UpdateTestDesc("[INC]:Couldn't capture Ping detected assertion message for 360kHz", reqInd: -1);
                        itest2.UpdateTestResult(TestResult.INCOMPLETE);
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCOMPLETE);
                    itest1.UpdateTestDesc("[INC]:Couldn't capture Ping detected assertion message for 128kHz", reqInd: -1);
                    itest2.UpdateTestResult(TestResult.INCOMPLETE);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the finally block still merges whatever the
                // sub-results hold at that moment.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.iDebug, testCase.TestId + " --> " + "ValidateSubTest()" + ex?.ToString());
            }
            finally
            {
                // Both sub-results are merged into the main result on every path, including early
                // INCOMPLETE returns and exceptions.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1, itest2 });
            }
            return TestValidationStatus;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
        public bool Verify_pt_phase(QIvalidationhelper QiPktData, bool isAfterCloakPtPhase)
        {

            bool TestValidationStatus = false;

            // Takes the first message in the window that is either of the two
            // measured-output-power report types, and treats it as the start of power transfer.
            var REPORT_MEAUSRED_OUT_POWER = QiPktData.qIMsgs.Find(x => x.iMsgInd > START_INDEX && x.iMsgInd <= STOP_INDEX &&  (x.msgType == MsgType.REPORT_MEAUSRED_OUT_POWER || x.msgType == MsgType.REPORT_PRX_MEAUSRED_OUT_POWER_IN_MW));

                if (REPORT_MEAUSRED_OUT_POWER != null)
                {
                    TestValidationStatus = true;

                    // After cloak the result goes to itest2 and is recorded as a measurement;
                    // before cloak it goes to itest1 and also moves START_INDEX.
                    if (isAfterCloakPtPhase)
                    {
                        itest2.UpdateTestDesc(string.Format("PRx entered power transfer phase after cloak phase at {0}s", REPORT_MEAUSRED_OUT_POWER.dStartTime), reqInd: -1);
                        itest2.UpdateTestResult(TestResult.PASS);

                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, REPORT_MEAUSRED_OUT_POWER);

                        // Stores the time, in seconds, at which power transfer resumed after cloak
                        // as the PRx_ENTERED_PT_PHASE measurement.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.PRx_ENTERED_PT_PHASE, REPORT_MEAUSRED_OUT_POWER.dStartTime, 0, Measurement_Unit.TIME, Measurement_Unit_Prefix.SECOND));
                    }
                    else
                    {
                        START_INDEX = REPORT_MEAUSRED_OUT_POWER.iMsgInd;
                        itest1.UpdateTestResult(TestResult.PASS);
                        itest1.UpdateTestDesc(string.Format("PRx entered power transfer phase at {0}s", REPORT_MEAUSRED_OUT_POWER.dStartTime), reqInd: -1);

                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, REPORT_MEAUSRED_OUT_POWER);


                    }


                }
                else
                {
                    if (isAfterCloakPtPhase)
                    {
                        itest2.UpdateTestResult(TestResult.INCOMPLETE);

                        itest2.UpdateTestDesc("[INC]: PRx did not enter power transfer phase after cloak phase", reqInd: -1);
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.INCOMPLETE);

                        itest1.UpdateTestDesc("[INC]: PRx did not enter power transfer phase", reqInd: -1);
                    }
                }
            
            return TestValidationStatus;
        }
        public bool Verify_cloak_entry(QIvalidationhelper QiPktData)
        {
            bool TestValidationStatus = false;
            // Collects every REPORT_CLOAK request in the window whose decoded Reason element
            // equals the generic cloak reason; cloak reports with any other reason are ignored.
            var REPORT_CLOAK_MSGS  = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > START_INDEX && x.iMsgInd <= STOP_INDEX && x.msgType == MsgType.REPORT_CLOAK && ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.Reason).DecodedVal == (double)CloakReasonCode.cloakGeneric && x.msgCategory == MsgCategory.REQUEST_MSG);

            if (REPORT_CLOAK_MSGS.Count > 0)
            {
                // The exit search starts after the last matching cloak request while the
                // description uses the first: requests at 55 and 60 report 55's time and search
                // from 61.
                START_INDEX = REPORT_CLOAK_MSGS.Last().iMsgInd;
                itest1.UpdateTestResult(TestResult.PASS);
                itest1.UpdateTestDesc(string.Format("PRx entered cloak phase at {0}s", REPORT_CLOAK_MSGS.First().dStartTime), reqInd: -1);

                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, REPORT_CLOAK_MSGS.First());
                TestValidationStatus = true;
               
                
               
            }
            else
            {
                itest1.UpdateTestResult(TestResult.INCOMPLETE);
                if (REPORT_CLOAK_MSGS.Count == 1)
                {
                    itest1.UpdateTestDesc(string.Format("[INC]: Only one cloak with reason as generic at {0}s", REPORT_CLOAK_MSGS.First().dStartTime), reqInd: -1);
                }
                else
                {
                    itest1.UpdateTestDesc("[INC]: PRx did not initiate cloak with reason as generic", reqInd: -1);
                }
            }
            return TestValidationStatus;
        }
        public void Verify_cloak_exit(QIvalidationhelper QiPktData)
        {
            QIMsg req_REPORT_PRX_ID;
            QIMsgElement _;
            // Finds the PRx ID report with PrxState 2 in the window, searching the full message
            // list.
            req_REPORT_PRX_ID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.REPORT_PRX_ID, MsgDecodedEnum.PrxState, 2, out _, START_INDEX, STOP_INDEX, true, MsgCategory.ALL_MSG);

            if (req_REPORT_PRX_ID != null)
            {
                START_INDEX = req_REPORT_PRX_ID.iMsgInd;
                itest2.UpdateTestDesc(string.Format("REPORT[PRx ID]: {0}s", req_REPORT_PRX_ID.dStartTime), reqInd: -1);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, req_REPORT_PRX_ID);
                // Takes the first message in the window that is not from the PRx, meaning the
                // first response from the other side; it must be an ACK, so a different first
                // response fails even if an ACK follows later.
                var ACK_MSG = QiPktData.qIMsgs.Find(xx => xx.iMsgInd > START_INDEX && xx.iMsgInd <= STOP_INDEX && xx.msgCategory != MsgCategory.PRX_MSG);
                if (ACK_MSG != null && ACK_MSG.msgType == MsgType.ACK)
                {
                    START_INDEX = ACK_MSG.iMsgInd;
                    itest2.UpdateTestDesc(string.Format("ACK: {0}s", ACK_MSG.dStartTime), reqInd: -1);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, ACK_MSG);
                    // Looks for the PRx's GET request for the PTx XID after the ACK.
                    var MSG_GET_XID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Get_Request, MsgDecodedEnum.REQ_PTRX_XID, 0, out _, START_INDEX, STOP_INDEX, false, MsgCategory.ALL_MSG);
                    if (MSG_GET_XID != null)
                    {
                        START_INDEX = MSG_GET_XID.iMsgInd;
                        itest2.UpdateTestDesc(string.Format("GET[Ptx XID]: {0}s", MSG_GET_XID.dStartTime), reqInd: -1);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, MSG_GET_XID);
                        // The same first-response rule applies: the first message not from the PRx
                        // after the GET must be the XID packet.
                        var MSG_RESP_XID = QiPktData.qIMsgs.Find(xx => xx.iMsgInd > START_INDEX && xx.iMsgInd <= STOP_INDEX && xx.msgCategory != MsgCategory.PRX_MSG);
                        if (MSG_RESP_XID != null && MSG_RESP_XID.msgType == MsgType.PtTxXID)
                        {
                            START_INDEX = MSG_RESP_XID.iMsgInd;
                            itest2.UpdateTestDesc(string.Format("Ptx XID: {0}s", MSG_RESP_XID.dStartTime), reqInd: -1);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, MSG_RESP_XID);
                            // This call marks itest2 PASS with the power-transfer time, or
                            // INCOMPLETE if no power report follows the XID.
                            var status2 = Verify_pt_phase(QiPktData,true);
                            if (status2)
                            {
                                itest2.UpdateTestResult(TestResult.PASS);
                            }
                        }
                        else
                        {
                            // Missing exit messages give FAIL, while missing earlier context
                            // (pings, power transfer, cloak entry) gives INCOMPLETE.
                            itest2.UpdateTestResult(TestResult.FAIL);
                            itest2.UpdateTestDesc("[FAIL]: PTx did not respond with XID packet", reqInd: -1);
                        }

                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.FAIL);
                        itest2.UpdateTestDesc("[FAIL]: PRx did not send GET[PTx XID] packet", reqInd: -1);
                    }
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc("[FAIL]: ACK response was not found", reqInd: -1);
                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("[FAIL]: PRx did not send REPORT[PRx ID] packet", reqInd: -1);
            }
        }



        #endregion
    }
}
