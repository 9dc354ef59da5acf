/*
 * Runs a negotiation-phase test through the shared tester connection, captures the resulting
 * message trace and grades the packets the receiver sent. The constructor sets the helper's phase
 * sequence to ping frequency and the negotiation phase. ExecuteTestcase stores the captured
 * messages in qIvalidationhelpers, which ValidateTest hands to ValidateSubtest_new and verify_tc.
 * For each Start_Config assertion, verify_tc checks the ping assertions through
 * CheckPingDetectedAssr, then uses verify_cfg_srq_en and verify_allowed_packets to check the CFG
 * to SRQ/en window. The fields itest1, _128kHzAssertion and _360kHzAssertion are shared across
 * these calls, so verify_tc must run after ExecuteTestcase has filled the helper list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using CalibLibrary;
using DorvoNor;
using TelroTra;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using JSONMapperEngine;

//In The negotiation Phase, the RX should ask the TX to configure itself, and TX should accept this request.
//This test checks the messages send from PRx are allowed in Negotiation Phase.
namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Negotiation_Phase_Test
{
    public class TD_1_10_2_2_MPP_PRX_CPX_NEG_S07_RES_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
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
        /// <summary>
        /// Top-level result for the test: verify_tc adds one sequence subtest per Start_Config
        /// assertion, and ValidateSubtest_new merges it into the test case result.
        /// </summary>
        QITestResult itest1 = new QITestResult("Verify PRx sent only allowed packets in Negotiation phase", 1);
        /// <summary>
        /// Written by CheckPingDetectedAssr on each sequence and then copied by verify_tc into the
        /// helper's tcParams, so they always hold the values from the most recent sequence.
        /// </summary>
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;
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
        public TD_1_10_2_2_MPP_PRX_CPX_NEG_S07_RES_001()
        {
            // The shared tester configuration must be set up before the phase parameters can be
            // applied, because UpdatePhaseSeqParams is reached through its obj_MPPhelper.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            m_ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.PingFrequency,
                     Phase_Type.Negotiation_phase, null, true);

        }
        public bool ExecuteTestcase()
        {
            bool bResult = false;
            ObjComm.Start_Service(testCase.TestId);

            // The wait grows with the number of selected test cases: with 3 selected, the base
            // constant is multiplied by 3.
            int XCEStabilizationTimeSec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            // Messages are captured only for a selected test case; otherwise the helper list stays
            // empty and ValidateTest reports NOT_EXECUTED.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.WPT_A;
                ObjComm.startTestCase_MPP(2, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Negotiation_Phase, true, 0);
                ObjComm.waitforvalidMsgs(10, XCEStabilizationTimeSec, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Takes a snapshot of the messages received so far, and the validation methods
                // read it from the helper list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), coilType));
            }

            // Stop_Service runs whether or not the test was selected, so every Start_Service is
            // paired with a stop.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return bResult;
        }
        public bool ValidateTest()
        {
            bool bResult = false;

            // Only the first captured helper is validated, even if the list holds more than one.
            if (this.qIvalidationhelpers.Count > 0)
            {

                ValidateSubtest_new(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }


            return bResult;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bResult = false;
            // Builds its result independently of verify_tc and adds it to testobj only when no
            // exception occurs before the AddTest at the end of the try block.
            QITestResult itest = new QITestResult("Validate the Packets sent from PRx is allowed in Negotiation Phase", 1);
            try
            {
                // The phases are located in a chain: power transfer first, then identification and
                // configuration before it, then negotiation after that. Each search passes the
                // previous phase's index, so one missing phase stops the chain with NOT_EXECUTED
                // and a description naming that phase.
                QIPhaseControl ptPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, ExpectedmsginPhase: MsgType.EvtSysStatStp);
                if (ptPhase != null)
                {
                    QIPhaseControl confCtrlPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, ptPhase.index, ExpectedmsginPhase: MsgType.DataID);
                    if (confCtrlPhase != null)
                    {
                        QIMsg confSrqResp = ObjComm.obj_MPPhelper.GetQImessageResponse(confCtrlPhase.qIMsgs, msgType: MsgType.DataID);

                        QIPhaseControl negPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, confCtrlPhase.index, ExpectedmsginPhase: MsgType.DataEN);
                        if (negPhase != null)
                        {
                            QIMsg lastnegMsg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(negPhase.qIMsgs, MsgType.DataEN, MsgDecodedEnum.DataEN_END, 0, -1);
                            List<QIMsg> PrxPktMsgs = new List<QIMsg>();
                            // Uses iMsgInd as a position in qIMsgs and walks from just after the
                            // configuration response to the last DataEN with END in the
                            // negotiation phase, keeping messages of category PTx.
                            for (int i = confSrqResp.iMsgInd + 1; i <= lastnegMsg.iMsgInd; i++)
                            {
                                if (QiPktData.qIMsgs[i].msgCategory == MsgCategory.PTx)
                                    PrxPktMsgs.Add(QiPktData.qIMsgs[i]);
                            }
                            if (PrxPktMsgs.Count() > 0)
                            {
                                bool check = false;
                                for (int i = 0; i < PrxPktMsgs.Count(); i++)
                                {
                                    // A message passes if its type is DataEN or equals one of five
                                    // fixed numeric message types; any other type fails. Each
                                    // message gets its own result entry, mapped to that message
                                    // with its type, description and start time.
                                    if (PrxPktMsgs[i].msgType != MsgType.DataEN && (int)PrxPktMsgs[i].msgType != 0xFF2800 && (int)PrxPktMsgs[i].msgType != 0x00FF29 && (int)PrxPktMsgs[i].msgType != 0xFF5800 && (int)PrxPktMsgs[i].msgType != 0xFF7800 && (int)PrxPktMsgs[i].msgType != 0xFF8400)
                                        check = false;
                                    else
                                        check = true;
                                    itest.UpdateTestResult(check ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, PrxPktMsgs[i], string.Format("{0} {1} Message from PRx at {2}", PrxPktMsgs[i].msgType, PrxPktMsgs[i].MsgDesc, PrxPktMsgs[i].dStartTime.FormatTime()));
                                }
                            }
                            else
                            {
                                itest.UpdateTestResult(TestResult.NOT_EXECUTED);
                                itest.UpdateTestDesc("QiMsg was not found sent from PRx");
                            }
                        }
                        else
                        {
                            itest.UpdateTestResult(TestResult.NOT_EXECUTED);
                            itest.UpdateTestDesc("Negotiation Phase was not found, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        itest.UpdateTestResult(TestResult.NOT_EXECUTED);
                        itest.UpdateTestDesc("ConFiguration Packet was not found, verify the setup and rerun");
                    }
                }
                else
                {
                    itest.UpdateTestResult(TestResult.NOT_EXECUTED);
                    itest.UpdateTestDesc("PT Phase at 128kHz was not found, verify the setup and rerun");
                }
                testobj.AddTest(itest); //Adding subtest
            }
            catch (Exception ex)
            {
                // Any exception is only logged, so the subtest added at the end of the try block
                // may be missing from testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            return bResult;
        }

        public bool ValidateSubtest_new(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bResult = false;
            try
            {
                verify_tc(QiPktData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            finally
            {
                // Runs in finally so that itest1, with whatever sequences were already added, is
                // merged into the main result even when verify_tc throws.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1 });
            }
            return bResult;
        }

        public bool verify_tc(QIvalidationhelper QiPktData)
        {
            bool bResult = false;
            bool check = false;
            int start_index = -1;
            int stop_index = -1;
            // Each Start_Config assertion marks the end of one negotiation sequence; its message
            // index becomes that sequence's stop index.
            List<AssersionMsg> negMessages = QiPktData.FWassersionMsgs.FindAll(x => x.msgType == MsgType.Start_Config);
            if (negMessages.Count > 0)
            {
                // Fewer than 7 sequences marks the test NOT_EXECUTED, but the sequences that were
                // found are still checked below.
                if (negMessages.Count < 7)
                {
                    itest1.UpdateTestResult(TestResult.NOT_EXECUTED);
                    itest1.UpdateTestDesc("Less than 7 negotiation phase sequences");
                }
                for (int i = 0; i < negMessages.Count; i++)
                {
                    AssersionMsg xNegPattern = negMessages[i];
                    QITestResult qTest = new QITestResult("Negotiation phase sequence check", 1);
                    // Titles are numbered by position: with 7 sequences, the first is "Negotiation
                    // phase sequence check" and the rest run from "Repeat 1" to "Repeat 6".
                    if (i > 0)
                        qTest = new QITestResult($"Repeat {i}: Negotiation phase sequence check", 1);
                    QITestResult qTest1 = new QITestResult("Verify CFG and SRQ/en data packets.", 1);
                    QITestResult qTest2 = new QITestResult("Verify PRx only sent packets allowed in the Negotiation Phase", 2);
                    stop_index = xNegPattern.iMsgInd;
                    List<AssersionMsg> checkmsgs = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd < stop_index && x.msgType == MsgType.Rx_DecodeExtendedIdentificationInfo && x.operatingFreq == OperatingFrequency.PingFrequency);
                    // start_index is carried over from the previous iteration (starting at -1) and
                    // can be moved forward by the assertion checks, while stop_index may also be
                    // adjusted. Both then bound the CFG search.
                    bool PingAsser = CheckPingDetectedAssr(QiPktData, qTest, ref start_index, ref stop_index);
                    // If a ping assertion check fails, qTest1 and qTest2 are still attached below,
                    // but with no result set by this method.
                    if (PingAsser)
                    {
                        QiPktData.tcParams._128kHzAssertion = _128kHzAssertion;
                        QiPktData.tcParams._360kHzAssertion = _360kHzAssertion;
                        QiPktData.tcParams.TestStopInd = stop_index;
                        ObjComm.obj_MPPhelper.ValComCheckForRepeatTC(QiPktData, qTest, testCase, false);
                        // The check result is written through check by reference; the pass/fail
                        // details are recorded in qTest1 and qTest2.
                        verify_cfg_srq_en(QiPktData, start_index, stop_index, ref check, qTest1, qTest2);
                        QiPktData.tcParams.TestStartAssertion = negMessages[i];
                    }
                    qTest.AddTest(qTest1);
                    qTest.AddTest(qTest2);
                    itest1.AddTest(qTest);
                }
            }
            else
            {
                itest1.UpdateTestResult(TestResult.NOT_EXECUTED);
                itest1.UpdateTestDesc("[INC]: PRx remove assertion was not found");
            }
            return bResult;
        }
        /// <summary>
        /// start_index and stop_index are value parameters, so narrowing them here does not affect
        /// the sequence window in verify_tc.
        /// </summary>
        public bool verify_cfg_srq_en(QIvalidationhelper QiPktData, int start_index, int stop_index, ref bool check, QITestResult itest1, QITestResult itest2)
        {
            bool bResult = false;
            // Finds the first DataID (CFG) packet in the half-open window (start_index,
            // stop_index]. Moving start_index to it makes the next search look only after the CFG.
            QIMsg confMsg = QiPktData.qIMsgs.Find(x => x.iMsgInd > start_index && x.iMsgInd <= stop_index && x.msgType == MsgType.DataID);
            if (confMsg != null)
            {
                start_index = confMsg.iMsgInd;
                // SRQ/en is the first DataEN after the CFG whose decoded END element is 0.
                QIMsg srqMsg = QiPktData.qIMsgs.Find(x => x.iMsgInd > start_index && x.iMsgInd <= stop_index && x.msgType == MsgType.DataEN
                && ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.DataEN_END).DecodedVal == 0);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, confMsg, "");
                if (srqMsg != null)
                {
                    itest1.UpdateTestDesc(string.Format("CFG: {0}s, SRQ/en: {1}s", confMsg.dStartTime, srqMsg.dStartTime));
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, srqMsg, "");
                    itest1.UpdateTestResult(TestResult.PASS);
                    // Shrinks the window to CFG through SRQ/en. For example, with a window of 10
                    // to 50, CFG at 14 and SRQ/en at 30, PRx messages 15 to 30 are checked.
                    stop_index = srqMsg.iMsgInd;
                    bResult = true;
                    check = verify_allowed_packets(QiPktData, start_index, stop_index, itest2);
                    // verify_allowed_packets returns true only when it finds disallowed packets,
                    // so false means every PRx packet was allowed; it also returns false when no
                    // PRx packets were found at all.
                    if (!check)
                    {
                        itest2.UpdateTestDesc("PRx only sent packets allowed in the Negotiation Phase");
                    }
                    else
                    {
                        itest2.UpdateTestDesc("PRx sent packets that are not allowed in the Negotiation Phase");
                    }
                }
                else
                {
                    itest1.UpdateTestDesc($"[FAIL]: SRQ/en packet was not found, CFG: {confMsg.dStartTime}s");
                    itest1.UpdateTestResult(TestResult.FAIL);
                }
            }
            else
            {
                itest1.UpdateTestDesc("[FAIL]: CFG packet was not found");
                itest1.UpdateTestResult(TestResult.FAIL);
            }
            return bResult;
        }

        public bool verify_allowed_packets(QIvalidationhelper QiPktData, int start_index, int stop_index, QITestResult itest2)
        {
            bool bResult = false;
            // Collects PRx-category messages with an index after start_index up to and including
            // stop_index.
            List<QIMsg> PrxMsgs = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > start_index && x.iMsgInd <= stop_index && x.msgCategory == MsgCategory.PRx);
            if (PrxMsgs.Count > 0)
            {
                // A message counts as allowed if its type is in the negotiation allowed list or in
                // the set of all proprietary message types.
                List<QIMsg> notallowed_msgs = PrxMsgs.FindAll(x => !(Constants_MPP_TPT.neg_allowed_packets.Contains(x.msgType)) && !(CommonHelper.allPropMsgTypes.Contains(x.msgType)));
                if (notallowed_msgs.Count == 0)
                {
                    itest2.UpdateTestResult(TestResult.PASS);
                    // On pass, the result is mapped to the first PRx message in the window.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, PrxMsgs.First(), "");
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    // Returning true signals that disallowed packets were found; each one is added
                    // to the description with its type and start time.
                    bResult = true;
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, notallowed_msgs.First(), "");
                    foreach (var PrxMsg in notallowed_msgs)
                    {
                        itest2.UpdateTestDesc($"{PrxMsg.msgType.ToString()}: {PrxMsg.dStartTime}s");
                    }
                }
            }
            else
            {
                // An empty window fails the check, but bResult stays false, so the caller's check
                // is false.
                itest2.UpdateTestDesc("[FAIL]: PRx negotiation packets were not found");
                itest2.UpdateTestResult(TestResult.FAIL);
            }
            return bResult;
        }
        private bool CheckPingDetectedAssr(QIvalidationhelper QiPktData, QITestResult itest1, ref int StInd, ref int SpInd)
        {
            bool bValid;
            (_128kHzAssertion, _360kHzAssertion) = ObjComm.obj_MPPhelper.UpdatePingDetectedAssr(QiPktData, StInd, ref SpInd);
            // The 360 kHz assertion is checked only when the 128 kHz one is valid. Either check
            // can move StInd forward, which sets the start of the CFG search.
            bValid = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz", true);
            if (bValid)
            {
                bValid = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz", true);
            }
            return bValid;
        }
    }

}
