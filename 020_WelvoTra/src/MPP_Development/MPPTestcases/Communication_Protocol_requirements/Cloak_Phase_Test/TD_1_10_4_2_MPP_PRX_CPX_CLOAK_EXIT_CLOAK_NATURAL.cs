/*
 * Runs a cloak entry-and-exit test for a power receiver and grades it into two sub-results: entry
 * and exit. The constructor checks cloak support from the SDF; ExecuteTestcase captures messages
 * only when cloak is supported, and ValidateTest passes the first captured helper to
 * ValidateSubtest. Validation walks forward through the messages using the START_INDEX field as a
 * cursor: the two ping assertions, the first power-transfer packet, a run of generic-reason cloak
 * packets, then the REPORT, ACK, GET and ID exchange and a second power-transfer packet. Each step
 * searches only after the point where the previous step stopped, so the verify methods must run in
 * this order.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using System.Linq;
using System.Windows.Forms;
using ElteNor;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Cloak_Phase_Test
{
    /// <summary>
    /// As a PRx, I should be able to enter cloak phase and I should be able to exit it.
    /// </summary>
    public class TD_1_10_4_2_MPP_PRX_CPX_CLOAK_EXIT_CLOAK_NATURAL : iTestCase
    {
        #region Field Variables
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public bool PRx_SUPPORT_CLOAK = false;
        /// <summary>
        /// Entry sub-result, set by the first power-transfer check and verify_cloak_entry.
        /// </summary>
        QITestResult itest1 = new QITestResult("Verify PRx cloak entry", 1);
        /// <summary>
        /// Exit sub-result, set by verify_cloak_exit and the second power-transfer check, or set to
        /// Warning when an earlier step is missing.
        /// </summary>
        QITestResult itest2 = new QITestResult("Verify PRx cloak exit", 2);
        /// <summary>
        /// Cursor and inclusive upper bound shared by every verify method. Each successful search
        /// moves START_INDEX to the message it found, so later searches start after it.
        /// </summary>
        int START_INDEX = 0, STOP_INDEX = -1;
        #endregion

        #region Propery
        /// <summary>
        /// Set by the caller before execution; TestId and TestResultObject are read from it.
        /// </summary>
        public TestCaseDetails testCase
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

        #endregion

        /// <summary>
        /// Creating a instance of QI_TesterCommCfg in constructor
        /// </summary>
        public TD_1_10_4_2_MPP_PRX_CPX_CLOAK_EXIT_CLOAK_NATURAL()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

            // The result of this capability check decides whether execution and validation do
            // anything.
            PRx_SUPPORT_CLOAK = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.CAPS_PRX, null);
        }

        #region Test Executions
        /// <summary>
        /// Starting service, executing test case, capturing the messages and stopping service
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool ret = false;
            if (PRx_SUPPORT_CLOAK)
            {
                ObjComm.Start_Service(testCase.TestId);

                int timeIns = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

                CoilType coilType = CoilType.COILTYPE_BASE_MCOIL;

                // Same cloak-phase start as the entry test, except that the first argument is 2.
                ObjComm.startTestCase_MPP(2, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Cloak_Phase, false, (int)ePingConfigIndex.MPP_ASK_PING);

                ObjComm.waitforvalidMsgs(10, timeIns, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>()));

                // Wraps all captured messages in a single helper; only index 0 is validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), coilType));

                // Reached only if none of the calls above throws.
                ObjComm.Stop_Service(testCase.TestId);

            }

            return ret;
        }

        /// <summary>
        /// Getting list of Validation message from teh test case to validate test case details
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool ret = false;
            

            if (PRx_SUPPORT_CLOAK)
            {
                // With nothing captured, the test is marked as a warning and asks for a rerun.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

                    // Posts the result object's current result again after ValidateSubtest has
                    // merged both sub-results into it.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            return ret;
        }

        #endregion

        #region Methods

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;

            try
            {
                var _128khz = QiPktData.tcParams._128kHzAssertion;
                var _360khz = QiPktData.tcParams._360kHzAssertion;

                // The search window ends at the capture's test stop index, inclusive.
                STOP_INDEX = QiPktData.tcParams.TestStopInd;

                if (_128khz != null)
                {
                    // The cursor starts at the 128 kHz assertion and moves to the 360 kHz one;
                    // both assertions only need to be present.
                    START_INDEX = _128khz.iMsgInd;

                    if (_360khz != null)
                    {
                        START_INDEX = _360khz.iMsgInd;

                        // First power-transfer check, searched after the 360 kHz assertion; it
                        // moves START_INDEX on success.
                        bool secondPTPhase = verify_pt_phase(QiPktData, false);
                        if (secondPTPhase)
                        {
                            bool cloak_entered = verify_cloak_entry(QiPktData);
                            if (cloak_entered)
                            {
                                verify_cloak_exit(QiPktData);
                            }
                            else
                            {
                                // Entry was not confirmed, so exit is not judged; itest1 already
                                // holds the description of why.
                                itest2.UpdateTestResult(TestResult.Warning);
                            }
                        }
                        else
                        {
                            // No first power transfer means cloak entry was never searched; itest1
                            // was set to Warning by verify_pt_phase.
                            itest2.UpdateTestResult(TestResult.Warning);
                        }
                    }
                    else
                    {
                        // A missing 360 kHz assertion stops validation with both sub-results at
                        // Warning.
                        itest1.UpdateTestResult(TestResult.Warning);
                        itest1.UpdateTestDesc("[INC]:Couldn't capture Ping detected assertion message for 360kHz", -1);
                        itest2.UpdateTestResult(TestResult.Warning);
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.Warning);
                    itest1.UpdateTestDesc("[INC]:Couldn't capture Ping detected assertion message for 128kHz", -1);
                    itest2.UpdateTestResult(TestResult.Warning);
                }


            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubTest()" + ex);
            }
            finally
            {
                // Runs on every path, so both sub-results always reach testobj.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>
                {
                    itest1,
                    itest2
                });
            }


            return ret;
        }

        public bool verify_pt_phase(QIvalidationhelper QiPktData, bool isAfterCloakPtPhase)
        {
            bool ret = false;
            string str = "";
            // Takes the first message after START_INDEX, up to STOP_INDEX, whose type is either
            // the PRx ASK type or 0xFF5801.
            var ask_pt_phase = QiPktData.qIMsgs.Find(x => x.iMsgInd > START_INDEX && x.iMsgInd <= STOP_INDEX
                    && (x.msgType == (UInt32)MsgPRxType.ASK || x.msgType == (UInt32)0xFF5801));

            if (ask_pt_phase != null)
            {
                ret = true;
                // One search serves both power-transfer checks; the flag chooses which sub-result
                // is updated, and only the first check moves START_INDEX.
                if (isAfterCloakPtPhase)
                {
                    itest2.UpdateTestDesc(string.Format("PRx entered power transfer phase after cloak phase at {0}s", ask_pt_phase.dStartTime), -1);
                    itest2.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, ask_pt_phase);
                }
                else
                {
                    // Cloak packets are searched only after this power-transfer packet.
                    START_INDEX = ask_pt_phase.iMsgInd;
                    itest1.UpdateTestResult(TestResult.PASS);
                    itest1.UpdateTestDesc(string.Format("PRx entered power transfer phase at {0}s", ask_pt_phase.dStartTime), -1);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, ask_pt_phase);
                }

            }
            else
            {
                if (isAfterCloakPtPhase)
                {
                    itest2.UpdateTestResult(TestResult.Warning);
                    itest2.UpdateTestDesc("[INC]: PRx did not enter power transfer phase after cloak phase", -1);
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.Warning);
                    itest1.UpdateTestDesc("[INC]: PRx did not enter power transfer phase", -1);
                }
            }

            return ret;
        }

        public bool verify_cloak_entry(QIvalidationhelper QiPktData)
        {
            bool ret = false;
            // Collects every data-category MPP ASK packet in the window whose decoded cloak reason
            // is GENERIC.
            var ask_cloak = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > START_INDEX && x.iMsgInd <= STOP_INDEX
                    && x.msgType == (UInt32)MPP_PACKETID.ASK &&
                    ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.CLOAK_ASK_REASON_ENUM).DecodedVal == (UInt16)MPP_Cloak_Reason_EDS.GENERIC && x.msgCategory == MsgCategory.TYPE_DATA_MSG);
            // At least two packets count as entry. One packet gives an inconclusive warning with
            // its time, and none gives a different warning.
            if (ask_cloak.Count > 1)
            {
                // The cursor moves to the last cloak packet, so the exit exchange is searched
                // after the cloak run ends, while the description reports the first packet.
                START_INDEX = ask_cloak.Last().iMsgInd;
                itest1.UpdateTestResult(TestResult.PASS);
                itest1.UpdateTestDesc(String.Format("PRx entered cloak phase at {0}s", ask_cloak.First().dStartTime), -1);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, ask_cloak.First());
                ret = true;
            }
            else
            {
                itest1.UpdateTestResult(TestResult.Warning);
                if (ask_cloak.Count == 1)
                {
                    itest1.UpdateTestDesc(string.Format("[INC]: Only one cloak with reason as generic at {0}s", ask_cloak.First().dStartTime), -1);
                }
                else
                {
                    itest1.UpdateTestDesc("[INC]: PRx did not initiate cloak with reason as generic", -1);
                }
            }
            return ret;
        }

        public void verify_cloak_exit(QIvalidationhelper QiPktData)
        {
            //REPORT
            var rep_id = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Report,
                 MsgDecodedEnum.PRx_MANF_CODE, (double)REPORT_Manf_Code.QUALCOMM, out QIMsgElement qIMsgElement, START_INDEX, STOP_INDEX);

            // The exit exchange must occur in this order: REPORT with the expected PRx
            // manufacturer code, ACK, GET for the PTx manufacturer code, PTx ID, then power
            // transfer. Each message found moves START_INDEX, and the first one missing fails
            // itest2 with its own description.
            if (rep_id != null)
            {
                START_INDEX = rep_id.iMsgInd;
                itest2.UpdateTestDesc(String.Format("REPORT[PRx ID]: {0}s", rep_id.dStartTime), -1);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, rep_id);

                // Only the very next non-protocol message is taken, and it must be the ACK; any
                // other message in between fails this step.
                QIMsg ackmsg = QiPktData.qIMsgs.Find(x => x.iMsgInd > START_INDEX && x.iMsgInd <= STOP_INDEX
                && x.msgCategory != MsgCategory.TYPE_PROTOCOL_MSG);

                if (ackmsg != null && ackmsg.msgType == (UInt32)MsgPTxType.ACK)
                {
                    START_INDEX = ackmsg.iMsgInd;
                    itest2.UpdateTestDesc(String.Format("ACK: {0}s", ackmsg.dStartTime), -1);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, ackmsg);

                    var get_id = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Get_Request,
                MPPPTXDecodeTit.MPP_PTX_MANFCODE, (double)GET_PRX_MANF_CODE.PTX_MANUFACTURER_CODE, out qIMsgElement, START_INDEX, STOP_INDEX, false);

                    if (get_id != null)
                    {
                        START_INDEX = get_id.iMsgInd;
                        itest2.UpdateTestDesc(String.Format("GET[Ptx XID]: {0}s", get_id.dStartTime), -1);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, get_id);

                        // Again, only the next non-protocol message counts, and it must be the PTx
                        // ID.
                        QIMsg ptx_id = QiPktData.qIMsgs.Find(x => x.iMsgInd > START_INDEX && x.iMsgInd <= STOP_INDEX
                        && x.msgCategory != MsgCategory.TYPE_PROTOCOL_MSG);
                        if (ptx_id != null && ptx_id.msgType == (UInt32)MsgPTxType.ID)
                        {
                            START_INDEX = ptx_id.iMsgInd;
                            itest2.UpdateTestDesc(String.Format("Ptx XID: {0}s", ptx_id.dStartTime), -1);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, ptx_id);

                            // itest2 passes only if power transfer follows; otherwise
                            // verify_pt_phase has already set it to Warning.
                            bool pt_entered = verify_pt_phase(QiPktData, true);

                            if (pt_entered) itest2.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            itest2.UpdateTestResult(TestResult.FAIL);
                            itest2.UpdateTestDesc("[FAIL]: PTx did not respond with XID packet", -1);
                        }
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.FAIL);
                        itest2.UpdateTestDesc("[FAIL]: PRx did not send GET[PTx XID] packet", -1);
                    }
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc("[FAIL]: ACK response was not found", -1);
                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("[FAIL]: PRx did not send REPORT[PRx ID] packet", -1);
            }
        }

        #endregion
    }
}
