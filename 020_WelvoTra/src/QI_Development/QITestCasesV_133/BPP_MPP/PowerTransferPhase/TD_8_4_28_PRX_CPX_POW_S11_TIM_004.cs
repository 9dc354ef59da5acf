/*
 * Runs one BPP/MPP power-transfer capture, waiting on Control Error and 8-bit Received Power
 * status packets, then checks silent-time gaps between data packets. ValidateSubtest first grades
 * whether 500 data packets were logged and trims the list to that many. It then hands the same
 * list to two sequences. ValidateSeq1 measures from each RP/4, Charge Status or proprietary packet
 * to the next data packet. ValidateSeq2 measures from the response of each ADC, proprietary, CAT,
 * Renegotiate or RP/0–2 packet. Both share Verifytsilent and UpdateTestDesc, which carry the
 * running minimum, maximum, chosen pairs and failure text through ref parameters and a
 * StringBuilder.
 */
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using static WelvoTra.ModuleHelperTPT;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_28_PRX_CPX_POW_S11_TIM_004 : iTestCase
    {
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

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Takes the shared comm config, starts an empty helper list and sets the pTPhaseCheck
        /// flag, the same setup the other power-transfer cases use.
        /// </summary>
        public TD_8_4_28_PRX_CPX_POW_S11_TIM_004()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool ret = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.BPPorMPP, 30, 1, CoilType.T63R44A26);
                // AddStatusMsgs lists the two status packets for this wait; the ten-minute timing
                // parameter is the wait limit.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest reads only index 0, so this single capture is what gets graded.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }
        public bool ValidateTest()
        {
            bool ret = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
                }
                else
                {
                    this.testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                    this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return ret;
        }

        /// <summary>
        /// Filters qIMsgs directly for data packets, with no attach/detach narrowing, and uses that
        /// list for all three checks.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)

        {
            bool ret = false;
            QITestResult Itest = new QITestResult("TD_8_4_28 : Verify TPT logged 500 data packets");
            try
            {
                List<QIMsg> receivedDataPackets = QiPktData.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.DataPacket);
                string updateDesc = string.Empty;
                if (receivedDataPackets.Count >= 500)
                {
                    // Take(500) keeps the first 500 in list order, so both timing sequences judge
                    // only those; below 500 the result is NA and the full list is still passed on.
                    receivedDataPackets = receivedDataPackets.Take(500).ToList();
                    Itest.UpdateTestResult(TestResult.PASS);
                    updateDesc = "TPT logged more than 500 data packets";
                }
                else
                {
                    Itest.UpdateTestResult(TestResult.NA);
                    updateDesc = $"TPT logged {receivedDataPackets.Count} data packets";
                }
                if (receivedDataPackets.Count > 0)
                    ObjComm.objhelper.UpdateTestResultswithMapping(Itest, receivedDataPackets.First().GlobalPktIndex, receivedDataPackets.First().dStartTime, receivedDataPackets.Last().dStopTime, updateDesc);
                else
                    Itest.UpdateTestDesc(updateDesc);
                testobj.AddTest(Itest);
                // Sub-results are appended in this order: packet count, then Seq1, then Seq2.
                ValidateSeq1(QiPktData, testobj, receivedDataPackets);
                ValidateSeq2(QiPktData, testobj, receivedDataPackets);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return ret;
        }

        /// <summary>
        /// Each selected packet is paired with the first packet in list order whose iMsgInd exceeds
        /// its own. A selected packet with no later data packet is skipped without being measured.
        /// </summary>
        private void ValidateSeq1(QIvalidationhelper QiPktData, QITestResult testObj, List<QIMsg> receivedDataPackets)
        {
            try
            {
                QITestResult Itest0 = new QITestResult("TD_8_4_28 : Verify the time interval for RP/4, CHS, and/or PROP data packet satisfy tsilent ≥ 6 ms");
                bool isSeq1Fail = false;
                StringBuilder seq1FailureCaseStrBuilder = new StringBuilder();
                // When GetQIdecodedElement returns null, ?. yields a null value that is not equal
                // to 4, so that received-power packet is left out instead of throwing.
                List<QIMsg> dataPacketsForTsilent = receivedDataPackets
                .FindAll(x => (x.msgType == MsgType._24_bit_Received_Power && m_ObjComm.objhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.MsgRpNo)?.DecodedVal == 4)
                           || x.msgType == MsgType.Charge_Status
                           || CommonHelper.allPropMsgTypes.Contains(x.msgType));
                // No matching packet means nothing to measure, and this sequence reports PASS.
                if (dataPacketsForTsilent?.Count > 0)
                {
                    // The MaxValue and MinValue starting points act as "nothing measured" markers;
                    // UpdateTestDesc calls Tsilent_MinMax only once both have moved.
                    double MinInterval = double.MaxValue;
                    double MaxInterval = double.MinValue;
                    List<QIMsg> minPair = new List<QIMsg>();
                    List<QIMsg> maxPair = new List<QIMsg>();
                    for (int i = 0; i < dataPacketsForTsilent.Count; i++)
                    {
                        QIMsg CurrentQimsg = dataPacketsForTsilent[i];
                        QIMsg NextQimsg = receivedDataPackets.Find(x => x.iMsgInd > CurrentQimsg.iMsgInd);
                        if (NextQimsg != null)
                        {
                            Verifytsilent(Itest0, ref isSeq1Fail, seq1FailureCaseStrBuilder, ref MinInterval, ref MaxInterval, CurrentQimsg, NextQimsg, ref minPair, ref maxPair);
                        }
                    }
                    UpdateTestDesc(Itest0, isSeq1Fail, seq1FailureCaseStrBuilder, MinInterval, MaxInterval, minPair, maxPair);
                }
                else
                {
                    Itest0.UpdateTestResult(TestResult.PASS);
                    Itest0.UpdateTestDesc("No RP/4, CHS, and/or PROP data packet identified");
                }
                testObj.AddTest(Itest0);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, $"{MethodBase.GetCurrentMethod().Name}- {ex}");
            }
        }

        /// <summary>
        /// Verifytsilent ends each failure entry with ", ". Removing the last two characters turns
        /// "[a ~ b], [c ~ d], " into "[a ~ b], [c ~ d]". isSeq1Fail is set only alongside an
        /// append, so the builder holds at least two characters here.
        /// </summary>
        private void UpdateTestDesc(QITestResult itest, bool isSeq1Fail, StringBuilder seq1FailureCaseStrBuilder, double MinInterval, double MaxInterval, List<QIMsg> minPair, List<QIMsg> maxPair, bool responseCnt = false)
        {
            if (isSeq1Fail)
            {
                seq1FailureCaseStrBuilder.Remove(seq1FailureCaseStrBuilder.Length - 2, 2);
                itest.UpdateTestDesc($"Measured time-intervals saftify tsilent < 6ms for all data packets logged at {seq1FailureCaseStrBuilder}");
            }
            else
            {
                // The NA for missing responses applies only when no gap failed; a measured failure
                // keeps the failure description.
                if (responseCnt)
                {
                    itest.UpdateTestResult(TestResult.NA);
                    itest.UpdateTestDesc("TPT failed to log response for all data packets logged");
                }
                else
                    itest.UpdateTestDesc($"All measured time intervals satisfy tsilent >= 6ms");
            }
            if (MinInterval != double.MaxValue && MaxInterval != double.MinValue)
            {
                ObjComm.objhelper.Tsilent_MinMax(itest, MinInterval, MaxInterval, minPair, maxPair);
            }
        }

        /// <summary>
        /// Gap is next start minus current stop, in seconds, compared with 6e-3 (6 ms). For
        /// example, a stop at 1.000 and a start at 1.004 give 0.004, which fails. Because &lt;= and
        /// &gt;= are used, a tie replaces the stored min or max pair with the later one.
        /// </summary>
        private void Verifytsilent(QITestResult itest0, ref bool isSeq1Fail, StringBuilder seq1FailureCaseStrBuilder, ref double MinInterval, ref double MaxInterval, QIMsg CurrentQimsg, QIMsg NextQimsg, ref List<QIMsg> minPair, ref List<QIMsg> maxPair)
        {
            double TimeFromRP4ToPropPkt = (NextQimsg.dStartTime - CurrentQimsg.dStopTime);
            if (TimeFromRP4ToPropPkt <= MinInterval)
            {
                MinInterval = Math.Min(MinInterval, TimeFromRP4ToPropPkt);
                minPair = new List<QIMsg> { CurrentQimsg, NextQimsg };
            }
            if (TimeFromRP4ToPropPkt >= MaxInterval)
            {
                MaxInterval = Math.Max(MaxInterval, TimeFromRP4ToPropPkt);
                maxPair = new List<QIMsg> { CurrentQimsg, NextQimsg };
            }
            if (TimeFromRP4ToPropPkt < 6e-3)
            {
                isSeq1Fail = true;
                itest0.UpdateTestResult(TestResult.FAIL);
                ObjComm.objhelper.UpdateTestResultswithMapping(itest0, CurrentQimsg.GlobalPktIndex, CurrentQimsg.dStopTime,
                                                               NextQimsg.dStartTime, "");
                // Each failing gap appends "[start ~ start], " to the shared builder;
                // UpdateTestDesc later strips the trailing separator.
                seq1FailureCaseStrBuilder.Append("[" + StaticHelpers.FormatTime(CurrentQimsg.dStartTime) + " ~ " +
                                                  StaticHelpers.FormatTime(NextQimsg.dStartTime) + "], ");
            }
            else
            {
                // Passing gaps are mapped by the current message alone, with an empty description.
                ObjComm.objhelper.UpdateTestResultswithMapping(itest0, CurrentQimsg, "");
                itest0.UpdateTestResult(TestResult.PASS);
            }
        }

        /// <summary>
        /// The gap starts at the selected packet's response, found in all captured messages, not
        /// only data packets. The next packet is still searched after the selected packet's own
        /// iMsgInd.
        /// </summary>
        private void ValidateSeq2(QIvalidationhelper QiPktData, QITestResult testObj, List<QIMsg> receivedDataPackets)
        {
            try
            {
                QITestResult Itest0 = new QITestResult("TD_8_4_28 : Verify the time interval for ADC, ADT, DSR, NEGO, RP/0, RP/1, or RP/2  data packet satisfy tsilent ≥ 6 ms");
                bool isSeq1Fail = false;
                StringBuilder seq1FailureCaseStrBuilder = new StringBuilder();

                List<QIMsg> dataPacketsForTsilent = receivedDataPackets
                .FindAll(x => x.msgType == MsgType.Auxiliary_Data_Control
                           || CommonHelper.allPropMsgTypes.Contains(x.msgType)
                           || x.msgType == MsgType.CAT
                           || x.msgType == MsgType.Renegotiate
                           || (x.msgType == MsgType._24_bit_Received_Power && m_ObjComm.objhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.MsgRpNo)?.DecodedVal == 0)
                           || (x.msgType == MsgType._24_bit_Received_Power && m_ObjComm.objhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.MsgRpNo)?.DecodedVal == 1)
                           || (x.msgType == MsgType._24_bit_Received_Power && m_ObjComm.objhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.MsgRpNo)?.DecodedVal == 2));

                // Unlike Seq1, finding no matching packet here yields NA rather than PASS.
                if (dataPacketsForTsilent.Count > 0)
                {
                    int responseCnt = 0;
                    double MinInterval = double.MaxValue;
                    double MaxInterval = double.MinValue;
                    List<QIMsg> minPair = new List<QIMsg>();
                    List<QIMsg> maxPair = new List<QIMsg>();
                    for (int i = 0; i < dataPacketsForTsilent.Count; i++)
                    {
                        QIMsg CurrentQimsg = dataPacketsForTsilent[i];
                        QIMsg ResponseofCrntQmsg = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, CurrentQimsg, MsgDecodedEnum.ControlError);
                        if (ResponseofCrntQmsg == null)
                        {
                            // Packets with no response are counted and skipped; if all are, say 3
                            // of 3, responseCondition is true and UpdateTestDesc marks the check
                            // NA.
                            responseCnt++;
                            continue;
                        }
                        QIMsg NextQimsg = receivedDataPackets.Find(x => x.iMsgInd > CurrentQimsg.iMsgInd);

                        if (NextQimsg != null)
                        {
                            Verifytsilent(Itest0, ref isSeq1Fail, seq1FailureCaseStrBuilder, ref MinInterval, ref MaxInterval, ResponseofCrntQmsg, NextQimsg, ref minPair, ref maxPair);
                        }
                    }
                    var responseCondition = responseCnt == dataPacketsForTsilent.Count;
                    UpdateTestDesc(Itest0, isSeq1Fail, seq1FailureCaseStrBuilder, MinInterval, MaxInterval, minPair, maxPair, responseCondition);
                }
                else
                {
                    Itest0.UpdateTestResult(TestResult.NA);
                    Itest0.UpdateTestDesc("No ADC, ADT, DSR, NEGO, RP/0, RP/1, or RP/2 data packet identified");
                }
                testObj.AddTest(Itest0);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, $"{MethodBase.GetCurrentMethod().Name}- {ex}");
            }
        }
        /// <summary>
        /// Builds two status elements, Control Error with 1 and 8-bit Received Power with 2, each
        /// with texts for the received and not-yet-received cases, and reports a count of 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> status = new List<StatusMessageElement>();
            StatusMessageElement Ctrlerror = new StatusMessageElement(MsgType.CtrlErr, false, 1, MsgDecodedEnum.ControlError);
            Ctrlerror.strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase";
            Ctrlerror.strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!";
            status.Add(Ctrlerror);

            StatusMessageElement RP8 = new StatusMessageElement(MsgType._8_bit_Received_Power, false, 2, MsgDecodedEnum.ControlError);
            RP8.strReceivedExpData = "TPT logged RP8 packet";
            RP8.strNotreceivedExpData = "TPT yet to log RP8 packet, please wait until PRx sends RP8 packet!";
            status.Add(RP8);

            return new StatusMessage(status, 2);
        }
    }
}
