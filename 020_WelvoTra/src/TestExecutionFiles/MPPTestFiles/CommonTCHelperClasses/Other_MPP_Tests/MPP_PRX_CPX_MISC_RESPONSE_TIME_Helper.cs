/*
 * Measures how quickly a power receiver answers the transmitter's data packets during 360 kHz
 * power transfer, from logged Qi packets supplied through the TCExecutionAbstract overrides.
 * ValidateSubTest picks the expected packet type from the test case, requires the ping phase and a
 * power transfer phase, and checks that at least the expected number of those packets were logged.
 * Only then does ValidateTdsr split the power transfer packets into sequences with GroupMessages.
 * It times each packet-to-NAK interval and passes when enough intervals fall in the window. Packet
 * type, count, window and percentage limits are instance fields that the constructor sets and
 * later methods share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.CommonTCHelperClasses.Other_MPP_Tests
{
    public class MPP_PRX_CPX_MISC_RESPONSE_TIME_Helper : TCExecutionAbstract
    {
        /// <summary>
        /// Default type; GetExpectedPTxMsgType replaces it for the two known test cases and keeps
        /// it otherwise.
        /// </summary>
        AppFrameWork.MsgType expectedPTxDataPacketType = AppFrameWork.MsgType.Identification;
        string expectedPTxDataPacketTypeShortForm = string.Empty;
        /// <summary>
        /// The constructor sets 40 packets, a tdsr window of (0, 1000] ms, a 95% pass limit and a
        /// 5% fail limit; the fail limit appears only in failure text, and the pass decision uses
        /// passLimit.
        /// </summary>
        int expectedPtxPktCount = 0;
        (int lrlimit, int ulimit) tdsr_limits;
        int passLimit;
        int failLimit;
        public MPP_PRX_CPX_MISC_RESPONSE_TIME_Helper()
        {
            this.expectedPtxPktCount = 40;
            this.tdsr_limits.lrlimit = 0;
            this.tdsr_limits.ulimit = 1000;
            this.passLimit = 95;
            this.failLimit = 5;
        }
        public override void PreExecutionCheck()
        {

        }

        public override bool ExecuteTestcase()
        {
            bool retValue = false;
            return retValue;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }

        /// <summary>
        /// Validates only the first captured data set; with none, the test is inconclusive.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retValue;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retValue = false;
            //This will hold the main and subtest objects
            GetExpectedPTxMsgType();
            var iTestTR1 = new QITestResult(title: "Verify " + this.expectedPTxDataPacketTypeShortForm + " data packets", indentLevel: 1);
            var iTestTR2 = new QITestResult(title: "Verify tdsr", indentLevel: 2);
            iTestTR1.UpdateTestDesc($"Expected {this.expectedPTxDataPacketTypeShortForm} packet count: ≥ {this.expectedPtxPktCount}");
            iTestTR2.UpdateTestDesc($"Expected: {this.tdsr_limits.lrlimit} < tdsr ≤ {this.tdsr_limits.ulimit} ms");
            var retsTestResLst = new List<QITestResult>() { iTestTR1, iTestTR2 };

            try
            {
                retValue = ObjComm.obj_MPPhelper_2_2.ValidatePingPhase(retsTestResLst, QiPktData, OperatingFrequency.kHz360); if (retValue == false) return retValue;
                // Getting Power Transfer Phase
                var powerPhaseMsgs = ObjComm.obj_MPPhelper_2_2.GetPhaseMsgsUptoDetachPhase(QiPktData, Phase_Type.Power_transfer_Phase, OperatingFrequency.kHz360, -1);
                // Power Transfer Phase is mandatory, so if it is not there terminate the test
                if (powerPhaseMsgs == null || powerPhaseMsgs.qIMsgs.Count == 0)
                {
                    foreach (var iTestTR in retsTestResLst)
                    {
                        iTestTR.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                        iTestTR.UpdateTestDesc("TPT failed to enter Power Transfer Phase");
                    }
                    return retValue = false;
                }

                // The timing check needs the full packet count, so a short count makes tdsr
                // inconclusive without measuring.
                var pktCountRes = this.ValidatePtxPktCount(iTestTR1, powerPhaseMsgs);
                if (pktCountRes == true)
                    ValidateTdsr(iTestTR2, powerPhaseMsgs.qIMsgs);
                else
                    iTestTR2.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + $"ValidateSubTest()" + e);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, retsTestResLst);
            }
            return retValue;
        }

        public void GetExpectedPTxMsgType()
        {
            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.kQi_Prx_r1_2_3_MiscRspTime:
                    this.expectedPTxDataPacketType = AppFrameWork.MsgType.RCVD;
                    break;

                case ComplianceTestEnum.kQi_Prx_r2_MiscRspTime:
                    this.expectedPTxDataPacketType = AppFrameWork.MsgType.Miscellaneous;
                    break;
            }
            this.expectedPTxDataPacketTypeShortForm = EnumHelper.GetPacketShortForm(this.expectedPTxDataPacketType);
        }

        /// <summary>
        /// Counts packets of the expected type in the phase. At least expectedPtxPktCount (40)
        /// passes, fewer is inconclusive, and the result is mapped to the packet range either way.
        /// </summary>
        public bool ValidatePtxPktCount(QITestResult ptxPktCount, QIPhaseControl PTPhasePkts)
        {
            bool retValue = false;
            var ptxPackets = PTPhasePkts.qIMsgs.FindAll(x => x.msgType == this.expectedPTxDataPacketType);
            try
            {
                if (ptxPackets.Count >= this.expectedPtxPktCount)
                {
                    ptxPktCount.UpdateTestResult(TestResult.PASS);
                    ptxPktCount.UpdateTestDesc($"TPT logged {ptxPackets.Count} {this.expectedPTxDataPacketTypeShortForm} data packets");
                    // Trimmed to the first 40 so the mapping below spans those packets; the
                    // description above already used the untrimmed count.
                    ptxPackets = ptxPackets.Take(this.expectedPtxPktCount).ToList();
                    retValue = true;
                }
                else
                {
                    retValue = false;
                    ptxPktCount.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                    ptxPktCount.UpdateTestDesc($"{"TPT failed to log"} {this.expectedPtxPktCount} {this.expectedPTxDataPacketTypeShortForm} data packets.\nReceived {ptxPackets.Count}");
                }
                // The mapping uses the first packet's index and start time and the last packet's
                // stop time, or zeros when no packet was found.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ptxPktCount, ptxPackets.Count > 0 ? ptxPackets.FirstOrDefault().GlobalPktIndex : 0, ptxPackets.Count > 0 ? ptxPackets.FirstOrDefault().dStartTime : 0, ptxPackets.Count > 0 ? ptxPackets.LastOrDefault().dStopTime : 0, "");
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(e));
            }
            return retValue;
        }

        /// <summary>
        /// Groups the phase into sequences that start with the expected packet and end with a TRT
        /// report request. It times each packet-to-NAK interval and scores the share of in-window
        /// intervals against expectedPtxPktCount. It also tracks the smallest and largest interval
        /// for reporting.
        /// </summary>
        public bool ValidateTdsr(QITestResult itest1, List<QIMsg> PTPhasePkts)
        {
            bool retValue = false;
            int cRecePkts = 0;
            int cNotRecPkts = 0;
            // Sentinel values are replaced by the first measured interval; they remain only if no
            // sequence had both a packet and a NAK.
            var minTdsrVar = (Val: double.MaxValue, t90stopTime: 0.0, t10StartTime: 0.0, g_pktidx: 0);
            var maxTdsrVar = (Val: double.MinValue, t90stopTime: 0.0, t10startTime: 0.0, g_pktidx: 0);

            try
            {
                var detectedEvent = GroupMessages(PTPhasePkts, this.expectedPTxDataPacketType, MsgType.TRT_Report_Request, this.expectedPtxPktCount);
                // Exactly expectedPtxPktCount sequences are required. GroupMessages stops at that
                // many and may append one trailing unclosed sequence, so fewer sequences means
                // missing data.
                if (detectedEvent.Count != this.expectedPtxPktCount)
                {
                    itest1.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                    itest1.UpdateTestDesc("TPT failed to log expected protocol sequence." + $"\n Obtained {detectedEvent.Count} protocol sequences, expected {this.expectedPtxPktCount}");
                    // Groups are never empty, since each starts with one message, so the last
                    // group's first and last messages always exist here.
                    if (detectedEvent.Count > 0)
                        ObjComm.objhelper.UpdateTestResultswithTimeMapping(itest1, detectedEvent.LastOrDefault().FirstOrDefault().dStartTime, detectedEvent.LastOrDefault().LastOrDefault().dStopTime, "");
                    return retValue;
                }
                foreach (var sequence in detectedEvent)
                {
                    var PTXOfDpQi = sequence.FirstOrDefault(x => x.msgType == this.expectedPTxDataPacketType);
                    var NAK_OfIDpkt = sequence.Find(x => x.msgType == MsgType.NotAcknowledge);
                    if (PTXOfDpQi != null && NAK_OfIDpkt != null)
                    {
                        // Example: a packet ending at 1.2000 s and a NAK starting at 1.2150 s give
                        // (1.2150 − 1.2000) × 1000 = 15 ms.
                        var tdsr = (NAK_OfIDpkt.dStartTime - PTXOfDpQi.dStopTime) * 1000; //In m sec
                        // The lower bound is exclusive and the upper is inclusive: 0 ms counts as
                        // a miss, while 1000 ms counts as a hit.
                        if (tdsr > this.tdsr_limits.lrlimit && tdsr <= this.tdsr_limits.ulimit)
                        {
                            cRecePkts += 1;
                        }
                        else
                        {
                            cNotRecPkts += 1;
                        }
                        if (minTdsrVar.Val > tdsr)
                            minTdsrVar = (tdsr, PTXOfDpQi.dStopTime, NAK_OfIDpkt.dStartTime, PTXOfDpQi.GlobalPktIndex);
                        if (maxTdsrVar.Val < tdsr)
                            maxTdsrVar = (tdsr, PTXOfDpQi.dStopTime, NAK_OfIDpkt.dStartTime, PTXOfDpQi.GlobalPktIndex);
                    }
                    else
                    {
                        // A sequence without a NAK counts as a miss, and the packet is still
                        // mapped to the result.
                        cNotRecPkts += 1;
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, PTXOfDpQi, "");
                    }
                }

                if (cRecePkts != 0 || cNotRecPkts != 0)
                {
                    // Both shares divide by the expected count, not by the sequences measured;
                    // e.g. 38 of 40 gives 95%, which passes, while 37 gives 92.5%, which fails.
                    double PassPercantag = (cRecePkts / (double)this.expectedPtxPktCount) * 100.00;
                    double FailPercentage = (cNotRecPkts / (double)this.expectedPtxPktCount) * 100.00;
                    if (PassPercantag >= this.passLimit)
                    {
                        itest1.UpdateTestResult(TestResult.PASS);
                        itest1.UpdateTestDesc($"More than {UnitFormatter.FormatValue(this.passLimit, Measurement_Unit.percent)} of measured time intervals satisfy {this.tdsr_limits.lrlimit} < tdsr <= {this.tdsr_limits.ulimit} ms.");
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.FAIL);
                        itest1.UpdateTestDesc($"More than {UnitFormatter.FormatValue(this.failLimit, Measurement_Unit.percent)} of measured time intervals does not satisfy {this.tdsr_limits.lrlimit} < tdsr <= {this.tdsr_limits.ulimit} ms." + "\n Pass Percentage: " + UnitFormatter.FormatValue(PassPercantag, Measurement_Unit.percent) + ", Fail Percentage: " + UnitFormatter.FormatValue(FailPercentage, Measurement_Unit.percent));
                    }
                    if (minTdsrVar.Val != double.MaxValue && maxTdsrVar.Val != double.MinValue)
                    {
                        itest1.UpdateTestDesc("Obtained Min tdsr: " + UnitFormatter.FormatValue(minTdsrVar.Val, Measurement_Unit.msec) + " [StartTime: " + UnitFormatter.FormatValue(minTdsrVar.t90stopTime, Measurement_Unit.ms) + "] and Max tdsr: " + UnitFormatter.FormatValue(maxTdsrVar.Val, Measurement_Unit.msec) + " [StartTime: " + UnitFormatter.FormatValue(maxTdsrVar.t90stopTime, Measurement_Unit.ms) + "]");
                        // The result is mapped to the interval with the smallest tdsr, from its
                        // packet's stop to its NAK's start.
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, minTdsrVar.g_pktidx, minTdsrVar.t90stopTime, minTdsrVar.t10StartTime, "");
                    }

                    // The pass percentage is recorded as the sec1Percentage measurement.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.sec1Percentage, 0.0, PassPercantag, Measurement_Unit.None));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return retValue;
        }
        /// <summary>
        /// Splits a packet list into groups, each beginning at a firstMsg packet and closed by a
        /// lastMsg packet, and returns at most maxGroupCount groups. Packets before the first
        /// firstMsg are dropped. An empty list, a null list or a non-positive count returns an
        /// empty list.
        /// </summary>
        public List<List<QIMsg>> GroupMessages(List<QIMsg> entireList, MsgType firstMsg, MsgType lastMsg, int maxGroupCount)
        {
            if ((entireList == null || entireList.Count == 0) || maxGroupCount <= 0)
                return new List<List<QIMsg>>();

            List<List<QIMsg>> retList = new List<List<QIMsg>>();
            List<QIMsg> tList = null;

            foreach (QIMsg msg in entireList)
            {
                // A new firstMsg discards any open group that was never closed, so only the latest
                // start before a lastMsg is kept.
                if (msg.msgType == firstMsg)
                {
                    tList = new List<QIMsg>();
                    tList.Add(msg);
                }
                else if (tList != null)
                {
                    tList.Add(msg);
                }

                // This is checked after adding, so a packet that is both firstMsg and lastMsg
                // forms a one-packet group.
                if (msg.msgType == lastMsg && tList != null)
                {
                    retList.Add(tList);
                    tList = null;

                    // Stopping here leaves later packets unread, so no trailing group is added.
                    if (retList.Count >= maxGroupCount)
                        return retList;
                }
            }

            // An unclosed final group is still returned, and it counts toward the group total that
            // the caller compares.
            if (tList != null && tList.Count > 0)
            {
                retList.Add(tList);
            }

            return retList;
        }
    }
}
