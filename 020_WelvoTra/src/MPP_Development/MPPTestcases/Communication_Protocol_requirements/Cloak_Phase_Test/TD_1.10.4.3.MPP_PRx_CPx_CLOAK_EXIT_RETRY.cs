/*
 * Runs the cloak-exit-retry test for a PRx whose SDF declares cloak support, then checks the
 * captured messages. ExecuteTestcase must run first: it starts CPx subtest 3 in the cloak phase
 * and stores the captured messages as element 0 of qIvalidationhelpers. ValidateTest then calls
 * ValidateSubtest, which checks a chain of steps in order: both ping assertions, power transfer,
 * at least two PRx cloak packets with reason 0, and a REPORT[PRx ID] resent no sooner than 15 ms
 * and with the same ID. It then expects an ACK, GET[PTx XID], the PTx XID and power transfer
 * again. START_INDEX is a shared cursor: each step moves it to the message it matched, so the next
 * search begins after that message, and STOP_INDEX bounds the searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Cloak_Phase_Test
{
    public class TD_1_10_4_3_MPP_PRX_CPX_CLOAK_EXIT_RETRY : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Set once in the constructor from the SDF. When false, ExecuteTestcase and ValidateTest
        /// both do nothing, so no results are written.
        /// </summary>
        public bool PRx_SUPPORT_CLOAK = false;


        /// <summary>
        /// These are fields rather than locals because the verify_* methods write into them across
        /// calls; ValidateSubtest's finally block publishes both.
        /// </summary>
        QiDataResultsModel.QITestResult itest1 = new QiDataResultsModel.QITestResult("Verify PRx cloak entry", 1);
        QiDataResultsModel.QITestResult itest2 = new QiDataResultsModel.QITestResult("Verify PRx resending REPORT PRx ID after tresponsetimeout", 2);
        /// <summary>
        /// The search cursor. Searches match only indices greater than it, so the message that set
        /// it is never matched again.
        /// </summary>
        int START_INDEX = 0;
        /// <summary>
        /// Replaced with tcParams.TestStopInd at the start of each ValidateSubtest, before any
        /// search uses it.
        /// </summary>
        int STOP_INDEX = -1;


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

        public TD_1_10_4_3_MPP_PRX_CPX_CLOAK_EXIT_RETRY()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // Runs in the constructor, so the shared tester config and its obj_MPPhelper must
            // already exist when this test is created.
            PRx_SUPPORT_CLOAK =  ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.CloakSupport);
        }

        public bool ExecuteTestcase()
        {
            bool status = false;

            if (PRx_SUPPORT_CLOAK)
            {
                ObjComm.Start_Service(testCase.TestId);
                // The wait scales with the number of selected test cases; for example, a per-test
                // wait of 20 s with 3 cases selected gives 60 s.
                int totalTime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

                CoilType ReferenceCoilType = CoilType.PrimaryCoil;
                ObjComm.startTestCase_MPP((int)MPP_CPx.Subtest_3, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Cloak_Phase);

                ObjComm.waitforvalidMsgs(10, totalTime, ObjComm.iFWmsupdateCount);
                // Exactly one helper is added per execution; ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PRX, ReferenceCoilType));

                ObjComm.Stop_Service(testCase.TestId);
            }
            return status;
        }

        public bool ValidateTest()
        {
            bool status = false;
            if (PRx_SUPPORT_CLOAK)
            {
                // An empty list means no capture was stored, so the whole test becomes
                // INCONCLUSIVE without calling ValidateSubtest.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Passes back through UpdateTestResult the result that ValidateSubtest's
                    // finally block aggregated into TestResultObject.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            return status;
        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;
            try
            {
                AssersionMsg _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                // Every later search is bounded by this stop index.
                STOP_INDEX = QiPktData.tcParams.TestStopInd;

                if (_128kHzAssertion != null)
                {
                    // The 128 kHz index is overwritten at once by the 360 kHz index, so searches
                    // start after the later assertion; it only matters that the 128 kHz assertion
                    // exists.
                    START_INDEX = _128kHzAssertion.iMsgInd;
                    if (_360kHzAssertion != null)
                    {
                        START_INDEX = _360kHzAssertion.iMsgInd;
                        // Called with the default isPTPhaseAfterCloak of false: it records into
                        // itest1 and, on success, moves START_INDEX to the first power-transfer
                        // packet.
                        bool b_PRx_Entered_PT_Phase= verify_pt_phase(QiPktData);
                        if (b_PRx_Entered_PT_Phase)
                        {

                            bool b_PRx_entered_Cloak = verify_cloak_entry(QiPktData);
                            

                            // itest1 already holds the outcome of the cloak check; itest2 is only
                            // judged when cloak entry passed.
                            if(b_PRx_entered_Cloak)
                                verify_report_resending(QiPktData);
                            else
                                itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                        }
                        else
                        {
                            itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest1.UpdateTestDesc("[INC]:Couldn't capture Ping detected assertion message for 360kHz", -1);

                        itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest1.UpdateTestDesc("[INC]:Couldn't capture Ping detected assertion message for 128kHz", -1);
                    itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged; the finally block still publishes itest1 and itest2
                // in whatever state they reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubTest()" + ex);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QiDataResultsModel.QITestResult> { itest1, itest2});
            }
            return status;
        }

        public bool verify_pt_phase(QIvalidationhelper QiPktData, bool isPTPhaseAfterCloak=false)
        {
            bool b_PRx_entered_PT_Phase = false;
            String strDesc = "";
            // The first Control_Error or PowerTransmitterSignalStrength message in the window
            // counts as proof of power transfer. For example, START 40, STOP 200 and a
            // Control_Error at 57 give a match at 57.
            QIMsg entered_pt_phase_msg = QiPktData.qIMsgs.Find(x => (x.iMsgInd > START_INDEX) && x.iMsgInd <= STOP_INDEX && (x.msgType == MsgType.Control_Error || x.msgType == MsgType.PowerTransmitterSignalStrength));
            if (entered_pt_phase_msg != null)
            {
                b_PRx_entered_PT_Phase = true;
                // After cloak the result goes to itest2 and the cursor stays put; before cloak it
                // goes to itest1 and the cursor advances.
                if (isPTPhaseAfterCloak)
                {
                    itest2.UpdateTestResult(TestResult.PASS);
                    itest2.UpdateTestDesc($"PRx entered power transfer phase after cloak phase at {entered_pt_phase_msg.dStartTime}s", -1);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, entered_pt_phase_msg, strDesc);


                }
                else
                {
                    START_INDEX = entered_pt_phase_msg.iMsgInd;
                    itest1.UpdateTestResult(TestResult.PASS);
                    itest1.UpdateTestDesc($"PRx entered power transfer phase at {entered_pt_phase_msg.dStartTime}s", -1);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, entered_pt_phase_msg, strDesc);

                }
            }
            else
            {
                if (isPTPhaseAfterCloak)
                {
                    itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest2.UpdateTestDesc($"[INC]: PRx did not enter power transfer phase after cloak phase", -1);
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest1.UpdateTestDesc($"[INC]: PRx did not enter power transfer phase", -1);
                }
            }
            return b_PRx_entered_PT_Phase;
        }

        public bool verify_cloak_entry(QIvalidationhelper QiPktData)
        {
            bool b_PRx_entered_Cloak = false;
         
            // Collects every PRx packet of type CloakReasonMppSpecifc in the window whose decoded
            // CLOAK_1_REASON is 0; the code's own messages call this the generic reason.
            List<QIMsg> cloak_packets = QiPktData.qIMsgs.FindAll(x => (x.iMsgInd > START_INDEX) && x.iMsgInd <= STOP_INDEX && x.msgType == MsgType.CloakReasonMppSpecifc && ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.CLOAK_1_REASON).DecodedVal == 0 && x.msgCategory == MsgCategory.FromPRx);

            // Cloak entry needs at least two such packets. With packets at indices 60, 64 and 70,
            // START_INDEX becomes 70 and the reported time is that of 60, so the REPORT search
            // starts after the last cloak packet.
            if (cloak_packets.Count > 1)
            {
                START_INDEX = cloak_packets.Last().iMsgInd;
                itest1.UpdateTestResult(TestResult.PASS);
                itest1.UpdateTestDesc($"PRx entered cloak phase at {cloak_packets.First().dStartTime}s", -1);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, cloak_packets.First(), "");
                b_PRx_entered_Cloak = true;
            }
            else
            {
                itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                if (cloak_packets.Count == 1)
                {
                    itest1.UpdateTestDesc($"[INC]: Only one cloak with reason as generic at {cloak_packets.First().dStartTime}s", -1);
                }
                else
                {                     
                    itest1.UpdateTestDesc($"[INC]: PRx did not initiate cloak with reason as generic", -1);
                }
            }
            return b_PRx_entered_Cloak;
        }

        public void verify_report_resending(QIvalidationhelper QiPktData)
        {
            QIMsgElement report_element;
            // Searches allmgs for the first RxID packet in the window whose TEST_PRx_ID decodes to
            // 2; the result becomes the reference for the resend check.
            QIMsg report_msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.RxID, MsgDecodedEnum.TEST_PRx_ID, 2, out report_element, START_INDEX, STOP_INDEX);
            if (report_msg != null)
            {

                double val = ObjComm.obj_MPPhelper.GetQIdecodedElement(report_msg.iMsgElements, MsgDecodedEnum.RX_ID).DecodedVal;
                START_INDEX = report_msg.iMsgInd;
                itest2.UpdateTestDesc($"First REPORT[PRx ID]: {report_msg.dStartTime }s, ID: {val}", -1);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, report_msg);


                // Takes the very next message after the first REPORT, with no STOP_INDEX bound. A
                // PTx message here, such as an ACK, or no message at all leads to the else branch.
                QIMsg report_msg_resend = QiPktData.qIMsgs.Find(x => x.iMsgInd > START_INDEX);
                if (report_msg_resend != null && report_msg_resend.msgCategory != MsgCategory.FromPTx)
                {
                    if (report_msg_resend.msgType == MsgType.RxID)
                    {
                        double val2 = ObjComm.obj_MPPhelper.GetQIdecodedElement(report_msg_resend.iMsgElements, MsgDecodedEnum.RX_ID).DecodedVal;
                        START_INDEX = report_msg_resend.iMsgInd;
                        itest2.UpdateTestDesc($"Second REPORT[PRx ID]: {report_msg_resend.dStartTime }s, ID: {val2}", -1);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, report_msg_resend);


                        // The gap runs from the end of the first REPORT to the start of the
                        // second. For example, a stop at 1.200 s and a start at 1.212 s give 0.012
                        // s, which fails and is reported as 12ms.
                        double time_diff = report_msg_resend.dStartTime - report_msg.dStopTime;

                        String msg_desc = "";
                        // This branch can only lower the result to FAIL; a PASS for itest2 comes
                        // only through verify_cloak_exit.
                        if (time_diff < 0.015)
                        {
                            itest2.UpdateTestResult(TestResult.FAIL);
                            msg_desc = "[FAIL]: ";
                        }

                        itest2.UpdateTestDesc($"{msg_desc}tresponsetimeout, obtained: {time_diff * 1000}ms, limit[≥ 15]ms", -1);

                        // The two decoded RX_ID values are compared as doubles for exact equality.
                        if (val != val2)
                        {
                            itest2.UpdateTestResult(TestResult.FAIL);
                            itest2.UpdateTestDesc($"[FAIL]: IDs are different in REPORT packets sent", -1);
                        }
                        else
                        {
                            itest2.UpdateTestDesc($"IDs are same in REPORT packets sent", -1);
                        }

                        // The ACK is looked up as the response to the second REPORT, not the
                        // first; only when it is found does the cloak-exit sequence get checked.
                        QIMsg report_ack = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, report_msg_resend, null, null, MsgType.ACK);
                        if (report_ack != null)
                        {
                            START_INDEX = report_ack.iMsgInd;
                            itest2.UpdateTestDesc($"ACK: {report_ack.dStartTime }s", -1);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, report_ack);
                            verify_cloak_exit(QiPktData);
                        }
                        else
                        {
                            itest2.UpdateTestResult(TestResult.FAIL);
                            itest2.UpdateTestDesc($"[FAIL]: ACK response for second REPORT was not found", -1);
                        }
                                                
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.FAIL);
                        itest2.UpdateTestDesc($"[FAIL]: PRx sent  {report_msg_resend.msgType.ToString()} after first REPORT[PRx ID] packet at {report_msg_resend.dStartTime}s", -1);
                    }
                }
                else
                {
                    itest2.UpdateTestDesc($"{report_msg.msgType.ToString()} response is missing at {report_msg.iMsgInd}", -1);
                    itest2.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, report_msg);
                }

                
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc($"[FAIL]: PRx did not send first REPORT[PRx ID] packet", -1);
            }
        }

        public void verify_cloak_exit(QIvalidationhelper QiPktData)
        {
            QIMsgElement get_ptx_xid_element;
            // Looks for the PRx GET packet whose PTX_XID element decodes to 0, starting after the
            // ACK.
            QIMsg get_ptx_xid_msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.GetPTxInfo, MsgDecodedEnum.PTX_XID, 0, out get_ptx_xid_element, START_INDEX, STOP_INDEX);

            if (get_ptx_xid_msg != null)
            {
                START_INDEX = get_ptx_xid_msg.iMsgInd;
                itest2.UpdateTestDesc($"GET[Ptx XID]: {get_ptx_xid_msg.dStartTime }s", -1);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, get_ptx_xid_msg);

                // The XID reply must fall after the GET and within the stop index.
                QIMsg ptx_xid_msg = QiPktData.qIMsgs.Find(x => (x.iMsgInd > START_INDEX && x.iMsgInd <= STOP_INDEX && x.msgType == MsgType.XID_PTx));

                if (ptx_xid_msg != null)
                {
                    START_INDEX = ptx_xid_msg.iMsgInd;
                    itest2.UpdateTestDesc($"Ptx XID: {ptx_xid_msg.dStartTime}s", -1);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, ptx_xid_msg);
                    // Passing true makes verify_pt_phase record into itest2 and leave the cursor
                    // where the XID left it.
                    bool pt_phase_entered = verify_pt_phase(QiPktData, true);
                    if (pt_phase_entered)
                    {
                        itest2.UpdateTestResult(TestResult.PASS);
                    }
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc($"[FAIL]: PTx did not respond with XID packet", -1);
                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc($"[FAIL]: PRx did not send GET[PTx XID] packet", -1);
            }
        }


    }

}
