/*
 * Runs the received power (RP) data packet test and checks two things: that at least 50 RP packets
 * were sent, and that their modes follow RP/1, then RP/2, then RP/0 or RP/4, each step
 * acknowledged. ExecuteTestcase captures one message set. ValidateTest passes the first capture to
 * ValidateSubtest, which sorts up to 50 RP packets by mode into RPInsfoInSet buckets and pairs
 * each packet with its response. UpdateTestResultsForRPSequence then reads the buckets through
 * HasRequiredPackets, ProcessRP0RP4Sequence and the two failure helpers to set itest2.
 * RPInsfoInSet creates its list only on the first add, so a null list means no packet of that
 * mode.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PelvoTec;
using ElteNor;
using QiDataResultsModel;
using TelroTra;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    public class PRX_CPX_POW_S11_RPX_001 : TCExecutionAbstract
    {
        public PRX_CPX_POW_S11_RPX_001()
        {
            // Reached through the type name, so the phase check setting is shared rather than held
            // per instance.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {
            var _status = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Same flow as the other power transfer tests, with the RP data packet parameter
                // selecting the sequence.
                ObjComm.startTestCase_V201(SectionID_V201.Section3_Power_Transfer_Phase, (int)SectionID_V201_TestParameter_Sec3.Verify_pTx_sends_RP_data_packet, (int)TestConfigurationSpecificationSet.Set_1, CoilType.Full_Size_Rx);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.undefined, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return _status;
        }

        public override bool ValidateTest()
        {
            var _res = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    // Only the first capture is validated; the overall result is reapplied after
                    // the subresults are added.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NC);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DBG_SYSTEM_INFORMATION,
                                                  string.Format("{0} {1}"
                                                  , MethodBase.GetCurrentMethod().Name, ex));
            }
            return _res;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool _status = false;
            // itest1 checks the packet count and itest2 checks the mode order.
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify PRx sent 50 RP data packets", 1);
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify the Received power sequence", 2);


            try
            {
                // 50 RP packets are examined, and RP/1 and RP/2 must each supply at least 4 of
                // them.
                int ReqCountForRPSequence = 50;
                int ReqCntForRPSequence = 4;

                // Filters the helper's qIMsgs directly by message type, without any attach/detach
                // grouping.
                List<QIMsg> filteredPackets = QiPktData.qIMsgs.FindAll(_ => _.msgType == MsgType.ReceivedPowerDataPacket);

                // Fewer than 50 packets gives NC for itest1, yet the order check still runs on all
                // packets found. With 70 packets, only the first 50 are kept.
                if (filteredPackets?.Count < ReqCountForRPSequence)
                    itest1.UpdateTestResult(TestResult.NC);
                else
                {
                    filteredPackets = filteredPackets.Take(ReqCountForRPSequence).ToList();
                    itest1.UpdateTestResult(TestResult.PASS);
                }
                // The mapping runs from the first kept packet's index and start time to the last
                // kept packet's start time.
                if (filteredPackets.Count > 0)
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest1,
                                 filteredPackets.First().GlobalPktIndex,
                                filteredPackets.First().dStartTime, filteredPackets.Last().dStartTime,
                                 string.Format("TPT has logged more than {0} RP data packets", filteredPackets.Count));
                else
                    itest1.UpdateTestDesc(string.Format("TPT has not logged an {0} RP data packets", ReqCountForRPSequence));
                testobj.AddTest(itest1);
                // One bucket per known mode plus RP_None for any other value. Each bucket keeps a
                // null list until a packet of its mode arrives.
                RPInsfoInSet RP0 = new RPInsfoInSet(RP_Mode.ReqPowerMode0);
                RPInsfoInSet RP1 = new RPInsfoInSet(RP_Mode.ReqPowerMode1);
                RPInsfoInSet RP2 = new RPInsfoInSet(RP_Mode.ReqPowerMode2);
                RPInsfoInSet RP4 = new RPInsfoInSet(RP_Mode.Reqpowermode4);
                RPInsfoInSet RP_None = new RPInsfoInSet(RP_Mode.UnKnown);
                foreach (QIMsg rpresp in filteredPackets)
                {
                    // Finds the response matched to this RP packet by its header; its msgType is
                    // later compared with RXACK.
                    QIMsg qimg = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, rpresp, MsgDecLookUp.XX23_Header);
                    double? dVal = rpresp.iMsgElements.GetMsgElement(MsgDecodedEnum.XX24_RP_Mode)?.DecodedVal;
                    // Mode 3, or any value other than 0, 1, 2 or 4, falls to the default case and
                    // goes into RP_None.
                    int dStatus = (int)dVal;
                    switch (dStatus)
                    {
                        case 1:
                            RP1.ADDRPPkt(new RPInfo(rpresp, qimg, dStatus));
                            break;
                        case 2:
                            RP2.ADDRPPkt(new RPInfo(rpresp, qimg, dStatus));
                            break;
                        case 0:
                            RP0.ADDRPPkt(new RPInfo(rpresp, qimg, dStatus));
                            break;
                        case 4:
                            RP4.ADDRPPkt(new RPInfo(rpresp, qimg, dStatus));
                            break;
                        default:
                            RP_None.ADDRPPkt(new RPInfo(rpresp, qimg, dStatus));
                            break;
                    }
                }

                // Buckets are filled in capture order, so First and Last inside each bucket mean
                // earliest and latest by packet order.
                UpdateTestResultsForRPSequence(RP_None, RP1, RP2, RP4, RP0, ReqCntForRPSequence, itest2, filteredPackets);

                testobj.AddTest(itest2);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DBG_SYSTEM_INFORMATION,
                    MethodBase.GetCurrentMethod().Name + ex);
            }
            return _status;
        }
        /// <summary>
        /// Order is judged by times. The last RP/1 must stop before the first RP/2 starts, and the
        /// last RP/2 must stop before the first RP/0 or RP/4 starts. Each of those last packets
        /// must have drawn an RXACK response, and any unknown mode fails the test outright.
        /// </summary>
        private void UpdateTestResultsForRPSequence(RPInsfoInSet RP_None, RPInsfoInSet RP1, RPInsfoInSet RP2, RPInsfoInSet RP4, RPInsfoInSet RP0, int ReqCntForRPSequence, QITestResult itest2, List<QIMsg> RPPkts)
        {
            // A null list means no packet fell into the default case.
            if (RP_None.RpPkts == null)
            {
                if (!HasRequiredPackets(RP1, ReqCntForRPSequence, "RP/1", itest2))
                    return;

                if (!HasRequiredPackets(RP2, ReqCntForRPSequence, "RP/2", itest2))
                    return;

                var rp1 = RP1.RpPkts.Last();
                var rp2 = RP2.RpPkts.First();

                // Example: the last RP/1 stops at 2.0 s and the first RP/2 starts at 2.5 s, so the
                // order holds and the ACK check follows.
                if (rp1.RpInit.dStopTime < rp2.RpInit.dStartTime)
                {
                    if (rp1.RpResponse.msgType == MsgType.RXACK)
                    {
                        var rpLast2 = RP2.RpPkts.Last();
                        bool RPFound = false;

                        // A null bucket makes the lifted comparison false, so an absent RP/0 is
                        // skipped without a null error.
                        if (RP0.RpPkts?.Count > 0)
                        {
                            RPFound = true;
                            // If both RP/0 and RP/4 are present, both are checked on the same
                            // result, and a failure of either stands.
                            ProcessRP0RP4Sequence(rpLast2, itest2, RP0, RPPkts, "RP/0");
                        }

                        if (RP4.RpPkts?.Count > 0)
                        {
                            RPFound = true;
                            ProcessRP0RP4Sequence(rpLast2, itest2, RP4, RPPkts, "RP/4");
                        }

                        // Reached when neither RP/0 nor RP/4 has any packet after a valid RP/1 to
                        // RP/2 step.
                        if (!RPFound)
                        {
                            itest2.UpdateTestResult(TestResult.FAIL);
                            itest2.UpdateTestDesc("TPT failed to log RP0/RP4 data packets");
                        }
                    }
                    else
                    {
                        UpdateFailCases(rp1.RpResponse, "RP/2 before it has responded ACK to an RP/1", itest2);
                    }
                }
                else
                {
                    UpdateFailCases(rp1.RpInit, "RP/1 after RP/2 at " + rp1.RpInit.dStartTime.FormatTime(Units.SECONDS), itest2);
                }
            }
            else
            {
                FailTestWithoutPackets(itest2, RP_None);
            }
        }
        /// <summary>
        /// Returns true when the bucket holds at least requiredCount packets. Otherwise it sets
        /// FAIL and writes one of two descriptions: a partial count such as 3 of 4, or a bucket
        /// never created.
        /// </summary>
        private bool HasRequiredPackets(RPInsfoInSet rp, int requiredCount, string rpName, QITestResult itest2)
        {
            if (rp.RpPkts?.Count >= requiredCount)
                return true;

            itest2.UpdateTestResult(TestResult.FAIL);
            if (rp.RpPkts != null)
            {
                itest2.UpdateTestDesc(string.Format("PRx logged only {0} out of {1} for {2} data packet", rp.RpPkts?.Count, requiredCount, rpName));
            }
            else
            {
                itest2.UpdateTestDesc("TPT has not logged RP data packet");
            }
            return false;
        }
        /// <summary>
        /// The caller only invokes this with a non-empty bucket, so First is safe. PASS needs the
        /// last RP/2 to end before this bucket's first packet starts and to have been ACKed. The
        /// mapping spans all filtered packets.
        /// </summary>
        private void ProcessRP0RP4Sequence(RPInfo rpLast2, QITestResult itest2, RPInsfoInSet RP0_4, List<QIMsg> RpPackets, string RPname)
        {
            RPInfo rPInfo = RP0_4.RpPkts.First();

            if (rpLast2.RpInit.dStopTime < rPInfo.RpInit.dStartTime)
            {
                if (rpLast2.RpResponse.msgType == MsgType.RXACK)
                {
                    itest2.UpdateTestResult(TestResult.PASS);
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest2, RpPackets.Last().GlobalPktIndex, RpPackets.First().dStartTime, RpPackets.Last().dStartTime,
                        "TPT logged sequence of 4 RP/1 -> 4 RP/2 -> " + RPname + " data packets");
                }
                else
                {
                    UpdateFailCases(rpLast2.RpResponse, RPname + " before it has responded ACK to an RP/2", itest2);
                }
            }
            else
            {
                UpdateFailCases(rpLast2.RpInit, "RP/2 after " + RPname + " at " + rpLast2.RpInit.dStartTime.FormatTime(Units.SECONDS), itest2);
            }
        }
        /// <summary>
        /// Sets FAIL and maps the result to the given packet, prefixing the message with "TPT
        /// logged".
        /// </summary>
        private void UpdateFailCases(QIMsg _qiMsg, string message, QITestResult itest2)
        {
            itest2.UpdateTestResult(TestResult.FAIL);
            ObjComm.objhelper.UpdateTestResultswithMapping(itest2, _qiMsg, "TPT logged " + message);
        }
        /// <summary>
        /// Called only when RP_None has packets, so the loop runs at least once and adds one line
        /// per unknown-mode packet with its label and raw start time.
        /// </summary>
        private void FailTestWithoutPackets(QITestResult itest2, RPInsfoInSet RP_None)
        {
            itest2.UpdateTestResult(TestResult.FAIL);
            foreach (RPInfo info in RP_None.RpPkts)
            {
                itest2.UpdateTestDesc(string.Format("TPT logged {0} at {1}", info.RPDetail, info.RpInit.dStartTime));
            }
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> configList = new List<StatusMessageElement>();
            return new StatusMessage(configList, 1);
        }


        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            bool status = true;


            return status;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = true;
            return status;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
    /// <summary>
    /// Holds one RP packet, its matched response and a label built from the mode; mode 3 gives
    /// "RP/3".
    /// </summary>
    public class RPInfo
    {

        public string RPDetail { get; private set; }

        public QIMsg RpInit { get; private set; }

        public QIMsg RpResponse { get; private set; }

        public RPInfo(QIMsg rpInit, QIMsg rpResponse, int RPMode)
        {
            RpInit = rpInit;
            RpResponse = rpResponse;
            RPDetail = "RP/" + RPMode;
        }
    }
    public class RPInsfoInSet
    {
        /// <summary>
        /// Stays null until the first ADDRPPkt; callers test for null, or use ?., to mean that no
        /// packet of this mode exists.
        /// </summary>
        public List<RPInfo> RpPkts { get; private set; }

        public RP_Mode RpMode { get; private set; }

        public RPInsfoInSet(RP_Mode getEnumType)
        {
            this.RpMode = getEnumType;
        }

        /// <summary>
        /// Creates the list on first use, then appends in call order.
        /// </summary>
        public void ADDRPPkt(RPInfo RPPkt)
        {
            if (RpPkts == null)
                RpPkts = new List<RPInfo>();

            RpPkts.Add(RPPkt);
        }
    }

}
