/*
 * Measures how quickly a power receiver sends RP/1 received power packets after an SRQ/en packet
 * whose Q bit is zero, during power transfer. ExecuteTestcase starts the tester service, runs
 * section 31 while waiting for the control error and SSReq packets listed by AddStatusMsgs, and
 * stores the captured messages. ValidateTest then hands the first stored helper to
 * ValidateSubtest. That method times the gap from SRQ/en to the first RP/1 and the gaps between up
 * to ten consecutive RP/1 packets, counts gaps of at most 0.5, and passes when no more than 20
 * percent exceed it, recording the shortest and longest gaps.
 */
using AppFrameWork;
using WelvoTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static QiDataResultsModel.CommonHelper;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_30_PRX_CPX_POW_S11_TRP_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #region properties
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest, so execution must come first; only
        /// index 0 is validated.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion
        public TD_8_4_30_PRX_CPX_POW_S11_TRP_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // Sets a static flag through ModuleHelperTPT, so this is shared state rather than part
            // of this instance.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // The service is started before the selection check and stopped after it, so it is
            // bracketed even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testObj.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.PTPWPhase_Sec_3, 31, 1, CoilType.CoilA11);
                // Waits up to ten minutes for valid messages while tracking the two status
                // elements from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay,ObjComm.iFWmsupdateCount,AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, testObj.TestResultObject.TestCoilType));
            }
            m_ObjComm.Stop_Service(testCase.TestId, null, false);
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            try
            {
                // The list is empty when the test was not selected or nothing was captured; that
                // case fails with a rerun hint.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the result keeps whatever state it had when the
                // throw happened.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGGER_NORMAL, String.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return status;
        }
        
        /// <summary>
        /// On every path that finishes without an exception, exactly one subresult is added to
        /// testobj.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;
            double dIdx = 0.0;
            int iPassCount = 0;
            int iFailCount = 0;
            // Collects every measured gap, starting with the SRQ/en gap and then each RP/1 to RP/1
            // gap.
            List<double> lstTintervals = new List<double>();
            QITestResult objResSubTest = new QITestResult("TD_8_4_30 : Verify the time interval satisfy treceived ≤ 500 ms", 0);

            try
            {
                // Takes the first SRQ/en message whose decoded Q bit element exists and equals 0;
                // messages without that element are skipped.
                QIMsg SRQEnQIMsg = QiPktData.qIMsgs.Where(y => y.msgType == MsgType.SrQEn).Select(msg => new {
                    Msg = msg,
                    Element = m_ObjComm.objhelper.GetQIdecodedElement(((QIMsg)msg).iMsgElements, MsgDecodedEnum.SRQEn_Q_Bit)
                }).Where(x => x.Element != null && x.Element.ParamValue == 0).Select(x => x.Msg).FirstOrDefault();

                if (SRQEnQIMsg != null)
                {
                    // Only Received Power messages logged after the chosen SRQ/en, by message
                    // index, are considered.
                    List<QIMsg> sbRPMsgs1 = QiPktData.qIMsgs.FindAll((QIMsg x) => x.msgType == MsgType._24_bit_Received_Power && x.iMsgInd > SRQEnQIMsg.iMsgInd);
                    // Keeps those whose decoded power profile value is 1; messages without that
                    // element are dropped.
                    List<QIMsg> tmpRPMsgs = sbRPMsgs1.Where(msg =>
                    {
                        QIMsgElement element = m_ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.RPMsg_Power_Profile);
                        return element == null ? false : element.DecodedVal == 1;
                    }).ToList();
                    if (tmpRPMsgs != null && tmpRPMsgs.Count > 0)
                    {
                        List<QIMsg> lstTmin = new List<QIMsg>();
                        List<QIMsg> lstTmax = new List<QIMsg>();
                        //To find Time Interval between SrQEn and RP/1 
                        double dTminVal = 0.0;
                        double dTmaxVal = 0.0;
                        QIMsg Firstrp = tmpRPMsgs[0];
                        // Gap from the end of SRQ/en to the start of the first RP/1, compared with
                        // 0.5 for the 500 ms limit. For example, a stop at 2.10 and a start at
                        // 2.45 give 0.35, which is a pass.
                        double dTimeInterval = Firstrp.dStartTime - SRQEnQIMsg.dStopTime;
                        lstTintervals.Add(dTimeInterval);
                        if (dTimeInterval <= 0.5)
                        {
                            iPassCount++;
                        }
                        else
                        {
                            iFailCount++;
                        }
                        // Seeding both extremes with this first gap makes both checks below true,
                        // so the SRQ/en and RP/1 pair starts as both the shortest and the longest
                        // gap.
                        dTminVal = dTimeInterval;
                        dTmaxVal = dTimeInterval;
                        if (dTimeInterval <= dTminVal)
                        {
                            dTminVal = Math.Min(dTminVal, dTimeInterval);
                            lstTmin = new List<QIMsg> { SRQEnQIMsg, Firstrp };
                        }
                        if (dTimeInterval >= dTmaxVal)
                        {
                            dTmaxVal = Math.Max(dTmaxVal, dTimeInterval);
                            lstTmax = new List<QIMsg> { SRQEnQIMsg, Firstrp };
                        }
                        // To find Time interval between RP/1 packets

                        int itmprpMsgsCount = 10;
                        // At most the first ten RP/1 packets are used. With fewer than ten, the
                        // subresult is marked FAIL with the count, and the loop still runs over
                        // the packets that exist.
                        if (tmpRPMsgs.Count < 10)
                        {
                            objResSubTest.UpdateTestResult(TestResult.FAIL);
                            objResSubTest.UpdateTestDesc(String.Format("Received RP/1 packet count is {0}",tmpRPMsgs.Count),-1);
                            if(tmpRPMsgs.Count>0)
                                ModuleHelperTPT.Map_TestResult_Index_Timing(objResSubTest,tmpRPMsgs.First().GlobalPktIndex, tmpRPMsgs.First().dStartTime, tmpRPMsgs.Last().dStopTime);
                            itmprpMsgsCount = tmpRPMsgs.Count;
                        }
                      
                        for (int i = 0; i < itmprpMsgsCount; i++)
                        {
                            QIMsg rp1 = tmpRPMsgs[i];
                            // The last index has no successor, so n packets give n-1 gaps, each
                            // measured from start time to start time.
                            if (itmprpMsgsCount > i + 1)
                            {
                                QIMsg rp2 = tmpRPMsgs[i + 1];
                                dIdx = rp2.dStartTime - rp1.dStartTime;
                                lstTintervals.Add(dIdx);
                                if (dIdx <= 0.5)
                                {
                                    iPassCount++;
                                }
                                else
                                {
                                    iFailCount++;
                                }
                                // Ties replace the stored pair, so among equal gaps the latest
                                // pair is kept for both the minimum and the maximum.
                                if (dIdx <= dTminVal)
                                {
                                    dTminVal = Math.Min(dTminVal, dIdx);
                                    lstTmin = new List<QIMsg> { rp1, rp2 };
                                }
                                if (dIdx >= dTmaxVal)
                                {
                                    dTmaxVal = Math.Max(dTmaxVal, dIdx);
                                    lstTmax = new List<QIMsg> { rp1, rp2 };
                                }
                            }
                        }
                         
                        // The total is never zero because the SRQ/en gap is always counted. For
                        // example, ten RP/1 packets give 1 + 9 = 10 gaps; 8 passes and 2 failures
                        // give 80 and 20.
                        double iTotalCount = iPassCount + iFailCount;
                        int iper80 = (int)((100 * iPassCount) / iTotalCount);
                        int iper20 = (int)((100 * iFailCount) / iTotalCount); 
                        // The threshold is strict and uses the truncated percentage: exactly 20
                        // passes, while 2 failures out of 9 gaps give 22 and lead to NONE.
                        if (iper20 > 20)
                        {
                            objResSubTest.UpdateTestResult(TestResult.NONE);
                            objResSubTest.UpdateTestDesc("More than 20% of the measured time intervals satisfy treceived > 500 ms.", -1);
                        }
                        else
                        {
                            objResSubTest.UpdateTestResult(TestResult.PASS);
                            objResSubTest.UpdateTestDesc("More than 80% of the measured time intervals satisfy  treceived ≤ 500 ms.", -1);
                        }
                        // Hands the gaps, the truncated pass percentage and the two extreme packet
                        // pairs to the helper for the report.
                        m_ObjComm.objhelper.Treceived_MinMax(objResSubTest, lstTintervals, iper80, lstTmin, lstTmax);
                        // Maps the subresult from the first to the last RP/1 packet found, even
                        // beyond the ten that were timed.
                        ModuleHelperTPT.Map_TestResult_Index_Timing(objResSubTest, tmpRPMsgs.First().GlobalPktIndex, tmpRPMsgs.First().dStartTime, tmpRPMsgs.Last().dStopTime);
                        testobj.AddTest(objResSubTest, true);
                    }
                    else
                    {
                        // A missing RP/1 fails the subresult without any timing.
                        objResSubTest.UpdateTestResult(TestResult.FAIL);
                        objResSubTest.UpdateTestDesc("RP/1 data packet is missing", -1);
                        testobj.AddTest(objResSubTest, true);
                    }
                }
                else
                {
                    objResSubTest.UpdateTestResult(TestResult.FAIL);
                    objResSubTest.UpdateTestDesc("SRQ/en data packet is missing", -1);
                    testobj.AddTest(objResSubTest, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGGER_NORMAL, String.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return status;
        }

        /// <summary>
        /// Builds the status message for waitforvalidMsgs with two elements, a control error packet
        /// and an SSReq packet, each carrying the text shown when it has and has not been logged.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusList = new List<StatusMessageElement>();
            StatusMessageElement msgstatus1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.PMC_STATUS_COMMAND);
            msgstatus1.strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase";
            msgstatus1.strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!";
            statusList.Add(msgstatus1);

            StatusMessageElement msgstatus2 = new StatusMessageElement(MsgType.SSReq, false, 2, MsgDecodedEnum.PMC_STATUS_COMMAND);
            msgstatus2.strReceivedExpData = "TPT logged RP8 packet";
            msgstatus2.strNotreceivedExpData = "TPT yet to log RP8 packet, please wait until PRx sends RP8 packet!";
            statusList.Add(msgstatus2);

            return new StatusMessage(statusList, 2);
        }
    }
}
