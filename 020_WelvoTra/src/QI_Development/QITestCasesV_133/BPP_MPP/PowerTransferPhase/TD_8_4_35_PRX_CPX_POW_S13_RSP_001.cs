/*
 * Runs one tester scenario and grades the packet log it captures. ExecuteTestcase opens the
 * service and, if the test is selected, starts test 0x23 with a standard coil. It waits up to the
 * ten-minute timing value, stores the captured messages in a QIvalidationhelper and closes the
 * service. ValidateTest must run after ExecuteTestcase, since it only passes the first stored
 * helper to ValidateSubtest. ValidateSubtest adds subresults for a CE packet, 50 RP packets after
 * that CE, the packets that follow their responses, and ATN replies on alternating RP0 packets.
 * Exceptions are logged at INFO level and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_35_PRX_CPX_POW_S13_RSP_001 : iTestCase
    {
        #region Public Properties  

        /// <summary>
        /// Filled by the constructor with the object from GetTesterCommCfgObject(false); every
        /// start, wait, lookup and mapping call goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Gets one helper per executed run, but ValidateTest reads only element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        #endregion

        #region	 Constructors
        public TD_8_4_35_PRX_CPX_POW_S13_RSP_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Set through the ModuleHelperTPT type rather than this instance, so any code that
            // reads this flag sees the change.
            WelvoTra.ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        #endregion

        public bool ExecuteTestcase()
        {
            var ret = false;
            // Paired with Stop_Service below, which runs whether or not the test is selected, but
            // not if a call in between throws.
            ObjComm.Start_Service(testCase.TestId);
            // An unselected test captures nothing, so the helper list stays empty and ValidateTest
            // reports FAIL with the setup message.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.FNPT, 0x23 /*35*/, 1, CoilType.StandardCoilSet2013);
                // Passes the current iFWmsupdateCount as the previous index and the empty status
                // message from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(iEstTimeSecs: ObjComm.QITimingParameters._10_MinutesDelay, iPrevIndex: ObjComm.iFWmsupdateCount, statusmsgdatalst: AddStatusMsgs());
                // default(ComplianceSubtestEnum) is the enum's zero value; the snapshot from
                // Getupdatedmsgs is paired with the coil type recorded on the result object.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testCase.TestResultObject.TestCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return ret;
        }

        public bool ValidateTest()
        {
            var ret = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Writes the result object's current TestResult back through UpdateTestResult
                    // after ValidateSubtest has added its subresults.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                // The error is only logged; the overall result keeps whatever state it reached
                // before the exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFO, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return ret;
        }

        /// <summary>
        /// Builds numbered subresults and adds the ones that get decided to testobj. tr1, tr2 and
        /// tr3 depend on finding a CE packet; tr5 is checked whenever the attach/detach message
        /// list is non-empty.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            var ret = false;
            var tr1 = new QITestResult("TD_8_4_35 : Verify CE data packet", 1);
            var tr2 = new QITestResult("TD_8_4_35 : Verify PRx sent 50 data packets with response pattern after the first sent CE ", 2);
            var tr3 = new QITestResult("TD_8_4_35 : Verify data packets are in the set {  ADC, ADT, CE, CHS, DSR, EPT, NEGO, PROP, RP} ", 3);
            var tr4 = new QITestResult("TD_8_4_35 : Respond with NAK for all Nego data packets ", 4);
            var tr5 = new QITestResult("TD_8_4_35 : Respond with  ATN to every second RP/0 data packet ", 5);
            try
            {

                // Message types allowed after a response; the tr3 check also accepts any type in
                // allPropMsgTypes or allADTpackets, plus the null packet type from GetNullPkt.
                var dPMs = new List<MsgType>() { MsgType.Auxiliary_Data_Control, MsgType.Control_Error, MsgType.Data_Stream_Response, MsgType.Charge_Status, MsgType.End_Power_Transfer, MsgType._24_bit_Received_Power, MsgType.Renegotiate, ObjComm.objhelper.GetNullPkt() };
                // If this list is empty, no subresults are added and the whole test fails with the
                // Digital Ping message.
                List<iMsg> dMs = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                if (dMs.Count > 0)
                {
                    var CE = dMs.FirstOrDefault(msg => msg.msgType == MsgType.Control_Error);
                    if (CE != null)
                    {
                        tr1.UpdateTestResult(TestResult.PASS);
                        ObjComm.objhelper.UpdateTestResultswithMapping(tr1, CE.GlobalPktIndex, CE.dStartTime, CE.dStopTime, "TPT logged CE data packet");
                        testobj.AddTest(tr1);

                        #region Logged 50 packets
                        // The scan for response packets starts just after the first CE, so RP
                        // packets logged before it are ignored.
                        var RP = dMs.IndexOf(CE);
                        var RespCount = new List<QIMsg>();
                        // The loop runs to the end of the list but keeps at most 50 RP packets;
                        // with 73 RP packets after the CE, only the first 50 are kept.
                        for (int index = RP + 1; index < dMs.Count; index++)
                        {
                            var msg = dMs[index];
                            if (msg.msgCategory == MsgCategory.RP)
                                if (RespCount.Count < 50)
                                {
                                    RespCount.Add(msg as QIMsg);
                                }
                        }
                        // The list is capped at 50, so this is true only when exactly 50 were
                        // found.
                        if (RespCount.Count >= 50)
                        {
                            tr2.UpdateTestResult(TestResult.PASS);
                            ObjComm.objhelper.UpdateTestResultswithMapping(tr2, RespCount.First().GlobalPktIndex, RespCount.First().dStartTime, RespCount.Last().dStopTime, "TPT logged 50 data packets with response patterns");
                            testobj.AddTest(tr2);
                            #region Verify the logged msgs are from a set 
                            QIMsg qIMsg = null;
                            foreach (var msg in RespCount)
                            {
                                // For each kept RP packet, find its response in qIMsgs and check
                                // the packet right after that response. A response at index 10
                                // means the packet at 11 is checked. Packets with no response or
                                // no following packet are skipped.
                                var resp = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, msg);
                                if (resp != null)
                                {
                                    var PRpacketIndex = QiPktData.qIMsgs.IndexOf(resp);
                                    if ((PRpacketIndex + 1) < QiPktData.qIMsgs.Count)
                                    {
                                        qIMsg = QiPktData.qIMsgs[PRpacketIndex + 1];
                                        if (qIMsg != null)
                                        {
                                            if (dPMs.Contains(qIMsg.msgType) || CommonHelper.allPropMsgTypes.Contains(qIMsg.msgType) || CommonHelper.allADTpackets.Contains(qIMsg.msgType))
                                                tr3.UpdateTestResult(TestResult.PASS);
                                            else
                                            {
                                                // default(TestResult) marks tr3 as not passed; tr3
                                                // is added once, mapped to the offending packet, and
                                                // the loop stops there.
                                                tr3.UpdateTestResult(default(TestResult));
                                                ObjComm.objhelper.UpdateTestResultswithMapping(tr3, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime, "TPT logged packet " + qIMsg.msgType.ToString() + " is not in set of ( ADC, ADT, CE, CHS, DSR, EPT, NEGO, PROP, RP)");
                                                testobj.AddTest(tr3);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            // Reached with PASS only when every checked packet was in the set. If
                            // no packet could be checked, tr3 is never decided and is not added.
                            if (tr3.TestResult == TestResult.PASS)
                            {
                                ObjComm.objhelper.UpdateTestResultswithMapping(tr3, RespCount.First().GlobalPktIndex, RespCount.First().dStartTime, RespCount.Last().dStopTime, "All logged packets are in set of ( ADC, ADT, CE, CHS, DSR, EPT, NEGO, PROP, RP)");
                                testobj.AddTest(tr3);
                            }
                            #endregion
                        }
                        else
                        {
                            tr2.UpdateTestResult(TestResult.FAIL);
                            // First() and Last() throw on an empty list, so the mapping is used
                            // only when at least one packet was found.
                            if (RespCount.Count > 0)
                                ObjComm.objhelper.UpdateTestResultswithMapping(tr2, RespCount.First().GlobalPktIndex, RespCount.First().dStartTime, RespCount.Last().dStopTime, $"TPT logged {RespCount.Count} data packets with response patterns");
                            else
                                tr2.UpdateTestDesc($"TPT logged {RespCount.Count} data packets with response patterns");
                            testobj.AddTest(tr2);
                        }

                        #endregion

                    }
                    else
                    {
                        // With no CE, tr2 and tr3 are never added, but the ATN check below still
                        // runs.
                        tr1.UpdateTestResult(TestResult.FAIL);
                        tr1.UpdateTestDesc("TPT didn't logged CE data packet");
                        testobj.AddTest(tr1);
                    }

                    #region SendATN
                    // Takes every RP packet in the list, including those before the CE.
                    var respMsgs = dMs.FindAll(x => x.msgCategory == MsgCategory.RP).Cast<QIMsg>().ToList();
                    QIMsg ajustMsg = null;
                    if (respMsgs?.Count > 0)
                    {
                        var Msgs = respMsgs.FindAll(x => x.msgType == MsgType.RP0).ToList();

                        // PASS only if ATN replies fall on alternate RP0 packets and the
                        // other answered RP0 packets are not replied to with ATN.
                        int atnPhase = -1;
                        bool everySecond = true;
                        // Records which parity (even or odd k) had a non-ATN reply before the
                        // first ATN was seen. If the first ATN lands on such a parity, the pattern
                        // fails.
                        var nonAtnParity = new bool[2];
                        for (int k = 0; k < Msgs.Count; k++)
                        {
                            var bit = Msgs[k];
                            var resp = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, bit);
                            if (resp != null)
                            {
                                bool isAtn = resp.msgType == MsgType.ATN;
                                if (isAtn && ajustMsg == null)
                                {
                                    ajustMsg = resp;
                                    // The first ATN fixes the parity; from then on each answered
                                    // RP0 must be ATN exactly when k has that parity. ATN at
                                    // k=1,3,5 with other replies at 0,2,4 passes, while ATN at
                                    // both 1 and 2 fails at k=2. Unanswered RP0 packets still
                                    // advance k.
                                    atnPhase = k % 2;
                                    if (nonAtnParity[atnPhase])
                                        everySecond = false;
                                }
                                if (atnPhase >= 0)
                                {
                                    if (isAtn != (k % 2 == atnPhase))
                                        everySecond = false;
                                }
                                else
                                    nonAtnParity[k % 2] = true;
                            }
                        }
                        // At least one ATN reply is needed; a log with no ATN fails even though
                        // everySecond stays true.
                        if (ajustMsg != null && everySecond)
                            tr5.UpdateTestResult(TestResult.PASS);
                    }
                    if (tr5.TestResult == TestResult.PASS)
                    {
                        // The mapping points at the first ATN response found.
                        ObjComm.objhelper.UpdateTestResultswithMapping(tr5, ajustMsg, $"TPT responded with ATN to every second RP/0 data packet");
                    }
                    else
                    {
                        // Also reached when there are no RP packets at all.
                        tr5.UpdateTestResult(TestResult.FAIL);
                        tr5.UpdateTestDesc("TPT failed to send ATN response to every second RP/0 data packet");
                    }
                    testobj.AddTest(tr5);
                    #endregion
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("TPT unable to send the Digital Ping");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INFO, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return ret;
        }

        /// <summary>
        /// Builds the status message passed to waitforvalidMsgs, with an empty element list and the
        /// value 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            StatusMessage sM3;
            List<StatusMessageElement> sM3E = new List<StatusMessageElement>();
            sM3 = new StatusMessage(sM3E, 1);
            return sM3;
        }
    }

}
