/*
 * Runs test-specific section 25 on the custom coil, captures the logged messages, and grades them
 * in two subtests. The first checks that at least 50 packets of type 64561, reported as RP data
 * packets, were logged. The second checks the order in which their modes arrived. ExecuteTestcase
 * must run before ValidateTest, because it fills qIvalidationhelpers and ValidateTest reads only
 * the first entry. ValidateSubtest sorts each packet by its decoded RP mode into an RPInsfoInSet
 * bucket, pairing it with its response in an RPInfo, and the private helpers then check RP/1, then
 * RP/2, then RP/0 or RP/4. Every verdict is written into QITestResult objects, and the bool
 * returns are always false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Reflection;
using QiDataResultsModel;
using DorvoNor;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    /// <summary>
    /// testCase must be assigned before ExecuteTestcase or ValidateTest is called, since both read
    /// TestId and TestResultObject from it.
    /// </summary>
    public class TD_8_4_20_PRX_CPX_POW_S11_RPX_001 : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj;} set { testObj = value;} }      
        public QI_TesterCommCfg ObjComm {get { return m_ObjComm; } set { m_ObjComm = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds one QIvalidationhelper for each ExecuteTestcase run in which the case was
        /// selected; only index 0 is ever validated, so a second run on the same object adds an
        /// entry that ValidateTest ignores.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        
        /// <summary>
        /// Gets the tester communication object, passing false, and turns on the pTPhaseCheck flag
        /// on ModuleHelperTPT; that flag is shared static state, so it stays set for any later code
        /// that reads it.
        /// </summary>
        public TD_8_4_20_PRX_CPX_POW_S11_RPX_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;

        }

        /// <summary>
        /// Starts the service for this test id, and only when the case is selected runs section 25,
        /// waits for messages using the ten-minute timing parameter, and stores what was captured.
        /// Stop_Service runs whether or not the case was selected, and the method sets no pass or
        /// fail itself.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.TestSpecific, 25, 1, CoilType.customCoil);
                // AddStatusMsgs supplies an empty element list here, so the wait names no
                // particular message.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Message, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }

        /// <summary>
        /// With an empty helper list, which happens when the case was not selected, the whole case
        /// becomes TPT_ERROR with a setup hint. An exception from the subtests or the result
        /// updates is only logged, and the result stays as it was.
        /// </summary>
        public bool ValidateTest()
        {
            bool retVal = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Feeds the result object's current TestResult back through UpdateTestResult
                    // after both subtests have been added to it.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.TPT_ERROR);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ObjException)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ObjException));
            }
            return retVal;
        }
      
      /// <summary>
      /// Builds the count subtest and the sequence subtest, adds both to testobj, and returns false
      /// in every path; an exception is logged, and any subtest not yet added is lost.
      /// </summary>
      public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
          bool retVal = false;      
          QITestResult itest = new QITestResult("TD_8_4_20 : Verify PRx sent 50 RP data packets", 1);
          QITestResult itest2 = new QITestResult("TD_8_4_20 : Verify the Received power sequence", 2);
 
          try
            {
                const int ReqCountRP50 = 50;
                const int ReqCntForRPSequence = 4;


                // FindAll never returns null, so pkts is always a list, possibly empty, in capture
                // order.
                List<QIMsg> pkts = QiPktData.qIMsgs.FindAll(x => (int)x.msgType == 64561);
                // With 50 or more packets, only the first 50 are kept and the count passes; with
                // fewer, the subtest is TPT_ERROR, but every packet found still goes on to the
                // sequence check.
                if (pkts?.Count >= ReqCountRP50)
                {
                    pkts = pkts.Take(ReqCountRP50).ToList<QIMsg>();
                    itest.UpdateTestResult(TestResult.PASS);
                }
                else
                    itest.UpdateTestResult(TestResult.TPT_ERROR);
                // The description uses pkts.Count, so after trimming it reads 50; with, say, 30
                // packets found it reads 30.
                if (pkts.Count > 0)
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest, pkts.First().GlobalPktIndex, pkts.First().dStartTime, pkts.Last().dStartTime, string.Format("TPT has logged more than {0} RP data packets",pkts.Count));
                else
                    itest.UpdateTestDesc(string.Format("TPT has not logged an {0} RP data packets",ReqCountRP50));
                testobj.AddTest(itest,true);

                // There is one bucket per decoded mode. Mode 0 goes to Rpmsg_None, modes 1, 2 and
                // 4 go to their own sets, and any other value goes to Rpmsg_0. Each bucket's
                // RpPkts stays null until its first packet is added.
                RPInsfoInSet Rpmsg_None = new RPInsfoInSet(RP_Mode.Request);
                RPInsfoInSet Rpmsg_1 = new RPInsfoInSet(RP_Mode.FastMode);
                RPInsfoInSet Rpmsg_2 = new RPInsfoInSet(RP_Mode.CertificationRequest);
                RPInsfoInSet Rpmsg_4 = new RPInsfoInSet(RP_Mode.HighEfficientMode);
                RPInsfoInSet Rpmsg_0 = new RPInsfoInSet(RP_Mode.ExtendedFastMode);
                foreach (var item in pkts)
                {
                    // Finds the response to this packet among all captured messages, by its Status
                    // element; it is kept beside the packet so the sequence check can test the
                    // response's message type.
                    var resp = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, item, MsgDecodedEnum.Status);
                    var RPMode = (int)item.iMsgElements.GetMsgElement(MsgDecodedEnum.RP_modes).DecodedVal;
                    switch (RPMode)
                    {
                        case 1:
                            {
                                Rpmsg_1.ADDRPPkt(new RPInfo(item, resp, RPMode));
                                break;
                            }
                        case 2:
                            {
                                Rpmsg_2.ADDRPPkt(new RPInfo(item, resp, RPMode));
                                break;
                            }
                        case 0:
                            {
                                Rpmsg_None.ADDRPPkt(new RPInfo(item, resp, RPMode));
                                break;
                            }
                        case 4:
                            {
                                Rpmsg_4.ADDRPPkt(new RPInfo(item, resp, RPMode));
                                break;
                            }
                        default:
                            {
                                // Any mode other than 0, 1, 2 or 4 lands here; for example, mode 3
                                // is labelled "RP/3" by RPInfo.
                                Rpmsg_0.ADDRPPkt(new RPInfo(item, resp, RPMode));
                                break;
                            }
                    }
                }

                // Argument order matters here. The callee's RP_None parameter receives Rpmsg_0,
                // the set of unexpected modes, and its RP0 parameter receives Rpmsg_None, the
                // mode-0 set.
                UpdateTestResultsForRPSequence(Rpmsg_0, Rpmsg_1, Rpmsg_2, Rpmsg_4, Rpmsg_None, ReqCntForRPSequence, itest2, pkts);
                testobj.AddTest(itest2, true);
            }
             catch (Exception ObjException)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ObjException);
                }
                return retVal;
        }

        /// <summary>
        /// Writes the sequence verdict into itest2. Any packet with an unexpected mode fails the
        /// check at once. Otherwise there must be at least ReqCntForRPSequence RP/1 and RP/2
        /// packets, the last RP/1 must stop before the first RP/2 starts, and its response must be
        /// of type 43751. After that, each non-empty RP/0 and RP/4 set is checked in turn against
        /// the last RP/2.
        /// </summary>
        private void UpdateTestResultsForRPSequence(RPInsfoInSet RP_None, RPInsfoInSet RP1, RPInsfoInSet RP2, RPInsfoInSet RP4, RPInsfoInSet RP0, int ReqCntForRPSequence, QITestResult itest2, List<QIMsg> RPPkts)
        {
            if (RP_None.RpPkts == null)
            {
                if (!HasRequiredPackets(RP1, ReqCntForRPSequence, "RP/1", itest2)) return;
                if (!HasRequiredPackets(RP2, ReqCntForRPSequence, "RP/2", itest2)) return;

                RPInfo rpLast1 = RP1.RpPkts.Last();
                RPInfo rpFirst2 = RP2.RpPkts.First();

                // Example: if the last RP/1 stops at 1.200 s and the first RP/2 starts at 1.250 s,
                // the order holds; if RP/2 started at 1.150 s, the failure reports the RP/1 start
                // time in milliseconds.
                if (rpLast1.RpInit.dStopTime < rpFirst2.RpInit.dStartTime)
                {
                    // Any response type other than 43751 is reported as RP/2 arriving before an
                    // ACK to the RP/1.
                    if ((int)rpLast1.RpResponse.msgType== 43751)
                    {
                        var rpLast2 = RP2.RpPkts.Last();
                        bool hasRP0or4Messages = false;

                        if (RP0.RpPkts?.Count > 0)
                        {
                            hasRP0or4Messages = true;
                            ProcessRP0RP4Sequence(rpLast2, itest2, RP0, RPPkts, "RP/0");
                        }
                        if (RP4.RpPkts?.Count > 0)
                        {
                            hasRP0or4Messages = true;
                            ProcessRP0RP4Sequence(rpLast2, itest2, RP4, RPPkts, "RP/4");
                        }
                        // With neither RP/0 nor RP/4 packets, the sequence fails even when RP/1
                        // and RP/2 were in order.
                        if (!hasRP0or4Messages)
                        {
                            itest2.UpdateTestResult(TestResult.FAIL);
                            itest2.UpdateTestDesc("TPT failed to log RP0/RP4 data packets");
                        }
                    }
                    else
                    {
                        UpdateFailCases(rpLast1.RpResponse, "RP/2 before it has responded ACK to an RP/1",itest2);
                    }
                }
                else
                {
                    UpdateFailCases(rpLast1.RpInit, "RP/1 after RP/2 at " + rpLast1.RpInit.dStartTime.FormatTime(Units.MILLI), itest2);
                }
            }
            else
            {
                FailTestWithoutPackets(itest2, RP_None);
            }
        }

        /// <summary>
        /// Returns true when the set holds at least requiredCount packets. Otherwise it sets FAIL
        /// and describes the shortfall: either the logged count (for example "only 2 out of 4") or,
        /// when the set is null because no packet of that mode arrived, that none was logged.
        /// </summary>
        private bool HasRequiredPackets(RPInsfoInSet rp, int requiredCount, string rpName, QITestResult itest2)
        {
            if (rp.RpPkts?.Count >= requiredCount)
                return true;

            itest2.UpdateTestResult(TestResult.FAIL);
            if (rp.RpPkts != null)
            {
                itest2.UpdateTestDesc(
                    string.Format("PRx logged only {0} out of {1} for {2} data packet", rp.RpPkts?.Count, requiredCount, rpName));
            }
            else
            {
                itest2.UpdateTestDesc("TPT has not logged RP data packet");
            }

            return false;
        }

        /// <summary>
        /// The first packet of the follow-on set must start after the last RP/2 stops, and that
        /// RP/2 must have a response of type 43751. On success the mapping points at the last of
        /// all RP packets and spans the first to the last start time. When both RP/0 and RP/4
        /// exist, each call updates the same itest2 in turn, RP/4 last.
        /// </summary>
        private void ProcessRP0RP4Sequence(RPInfo rpLast2,QITestResult itest2,RPInsfoInSet RP0_4,  List<QIMsg> RpPackets, string RPname)
        {
            var rp0or4 = RP0_4.RpPkts.First();
            if (rpLast2.RpInit.dStopTime < rp0or4.RpInit.dStartTime)
            {
                if ((int)rpLast2.RpResponse.msgType == 43751)// Finally it has received ACK
                {
                    itest2.UpdateTestResult(TestResult.PASS);
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest2, RpPackets.Last().GlobalPktIndex, RpPackets.First().dStartTime, RpPackets.Last().dStartTime, "TPT logged sequence of 4 RP/1 -> 4 RP/2 -> " + RPname + " data packets");
                }
                else
                {
                    UpdateFailCases(rpLast2.RpResponse, RPname + " before it has responded ACK to an RP/2", itest2);
                }
            }
            else
            {
                UpdateFailCases(rpLast2.RpInit, "RP/2 after " + RPname + " at " + rpLast2.RpInit.dStartTime.FormatTime(Units.MILLI),itest2);
            }
        }

        /// <summary>
        /// Sets FAIL and maps itest2 to the given message, with "TPT logged " put in front of the
        /// text.
        /// </summary>
        private void UpdateFailCases(QIMsg _qiMsg, string message, QITestResult itest2)
        {
            itest2.UpdateTestResult(TestResult.FAIL);
            ObjComm.objhelper.UpdateTestResultswithMapping(itest2, _qiMsg, "TPT logged " + message);
        }

        /// <summary>
        /// Called only when the unexpected-mode set is non-null, so the loop has at least one
        /// entry; each entry adds a description with its RP label and start time.
        /// </summary>
        private void FailTestWithoutPackets(QITestResult itest2, RPInsfoInSet RP_None)
        {
            itest2.UpdateTestResult(TestResult.FAIL);
            foreach (var item in RP_None.RpPkts)
            {
                itest2.UpdateTestDesc(string.Format("TPT logged {0} at {1}", item.RPDetail, item.RpInit.dStartTime));
            }
        }


      /// <summary>
      /// Returns a status message with no elements, which waitforvalidMsgs receives.
      /// </summary>
      public StatusMessage AddStatusMsgs()
      {
          List<StatusMessageElement> statusMsgsElements = new List<StatusMessageElement>();
          return new StatusMessage(statusMsgsElements);
      }
    }

    /// <summary>
    /// Pairs one RP packet with the response found for it, plus a label built from the decoded mode
    /// number; for example, mode 2 gives "RP/2".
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

    /// <summary>
    /// Collects the RPInfo entries for one mode. RpPkts is null, not empty, until ADDRPPkt is first
    /// called, and the checks above rely on that null to mean no packets of this mode arrived.
    /// </summary>
    public class RPInsfoInSet
    {
        public List<RPInfo> RpPkts { get; private set; }

        public RP_Mode RpMode { get; private set; }

        public RPInsfoInSet(RP_Mode getEnumType)
        {
            RpMode = getEnumType;
        }
        /// <summary>
        /// Creates the list on the first add and keeps insertion order, which is the capture order
        /// from ValidateSubtest; the First and Last calls in the sequence checks depend on that
        /// order.
        /// </summary>
        public void ADDRPPkt(RPInfo RPPkt)
        {
            if (RpPkts == null)
                RpPkts = new List<RPInfo>();
            RpPkts.Add(RPPkt);
        }
    }
}
