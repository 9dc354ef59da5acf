/*
 * Gives test scripts slices of the message lists held by m_StrmSrv, and blocking waits that poll
 * those lists. The slicing methods cut AllQImsgs, QiMsgList or FWAserMsgList from a start index,
 * usually AllmsgCount, QImsgCount or a caller's iprevind, up to the end of the list or up to a
 * Test_End status. Some return List.GetRange copies and others return the live list, so callers
 * must not assume they own the result. Each WaitFor-style method arms a one-shot
 * System.Timers.Timer and polls about every 50 ms. It stops when the timer fires, a skip or stop
 * flag is set, a Test_End count is reached or a method-specific message arrives, using
 * GetupdatedAssertionmsgs, GetupdatedQImsgs and UpdatetestCurrentStep along the way.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using Timer = System.Timers.Timer;

namespace QiDataModelTPR
{
    public sealed partial class QI_TesterCommCfg
    {
        #region Dispimage methods

        /// <summary>
        /// Slices AllQImsgs from the first Test_Started status at or after AllmsgCount through the
        /// next Test_End, inclusive. Example: with AllmsgCount 10, Count 30, Test_Started at 12 and
        /// Test_End at 20, the result is GetRange(12, 9), items 12 to 20. With no Test_End it is
        /// items 12 to 29, and with no Test_Started it is items 10 to 29. AllmsgCount must lie in
        /// 0..Count, or FindIndex and GetRange throw, and nothing here catches that.
        /// </summary>
        public List<iMsg> GetUpdatedMsg_TPR25W_MPLA3()
        {
            List<iMsg> Qimsgs;
            int iDtimeind = -1;
            int iDtimeind_end = -1;
            if (iDtimeind < 0)
                iDtimeind = m_StrmSrv.AllQImsgs.FindIndex(AllmsgCount, x => x.msgCategory == MsgCategory.TestStatus && x.MsgDesc == TestStatus.Test_Started.ToString());
            if (iDtimeind >= 0 && iDtimeind < m_StrmSrv.AllQImsgs.Count)
            {
                // Searching from the start index keeps the end at or after the start, so the count
                // iDtimeind_end - iDtimeind + 1 is at least 1 and includes the Test_End message
                // itself.
                iDtimeind_end = m_StrmSrv.AllQImsgs.FindIndex(iDtimeind,
                    x => x.msgCategory == MsgCategory.TestStatus && x.MsgDesc == TestStatus.Test_End.ToString());
                if (iDtimeind_end > 0 && iDtimeind_end < m_StrmSrv.AllQImsgs.Count)
                {
                    Qimsgs = m_StrmSrv.AllQImsgs.GetRange(iDtimeind, iDtimeind_end - iDtimeind + 1);
                }
                else
                    Qimsgs = m_StrmSrv.AllQImsgs.GetRange(iDtimeind, m_StrmSrv.AllQImsgs.Count - iDtimeind);
            }
            else
                Qimsgs = m_StrmSrv.AllQImsgs.GetRange(AllmsgCount, m_StrmSrv.AllQImsgs.Count - AllmsgCount);

            return Qimsgs;
        }

        /// <summary>
        /// Picks the window start by priority: the first DeviceDisconnected status at or after
        /// AllmsgCount, else ConnectionLoss, else Test_Started, else TestReStarted. The first kind
        /// found wins even if a lower-priority kind appears earlier in the list. The window then
        /// runs to the next Test_End inclusive, or to the end of AllQImsgs. The Qimsgs argument is
        /// always replaced, so its incoming value is never returned.
        /// </summary>
        private List<iMsg> UpdatedMessagesWhenActiveReferenceDisabled(List<iMsg> Qimsgs)
        {
            int iDtimeind;
            int iDtimeind_end = -1;
            iDtimeind = m_StrmSrv.AllQImsgs.FindIndex(AllmsgCount, x => x.msgCategory == MsgCategory.TestStatus && x.MsgDesc == TestAction.DeviceDisconnected.ToString());
            if (iDtimeind < 0)
                iDtimeind = m_StrmSrv.AllQImsgs.FindIndex(AllmsgCount, x => x.msgCategory == MsgCategory.TestStatus && x.MsgDesc == TestAction.ConnectionLoss.ToString());
            if (iDtimeind < 0)
                iDtimeind = m_StrmSrv.AllQImsgs.FindIndex(AllmsgCount, x => x.msgCategory == MsgCategory.TestStatus && x.MsgDesc == TestStatus.Test_Started.ToString());
            if (iDtimeind < 0)
                iDtimeind = m_StrmSrv.AllQImsgs.FindIndex(AllmsgCount, x => x.msgCategory == MsgCategory.TestStatus && x.MsgDesc == TestStatus.TestReStarted.ToString());

            // When none of the four statuses is found, this falls back to everything from
            // AllmsgCount to the end, as GetUpdatedMsg_TPR25W_MPLA3 does.
            if (iDtimeind >= 0 && iDtimeind < m_StrmSrv.AllQImsgs.Count)
            {
                iDtimeind_end = m_StrmSrv.AllQImsgs.FindIndex(iDtimeind,
                    x => x.msgCategory == MsgCategory.TestStatus && x.MsgDesc == TestStatus.Test_End.ToString());
                if (iDtimeind_end > 0 && iDtimeind_end < m_StrmSrv.AllQImsgs.Count)
                {
                    Qimsgs = m_StrmSrv.AllQImsgs.GetRange(iDtimeind, iDtimeind_end - iDtimeind + 1);
                }
                else
                    Qimsgs = m_StrmSrv.AllQImsgs.GetRange(iDtimeind, m_StrmSrv.AllQImsgs.Count - iDtimeind);
            }
            else
                Qimsgs = m_StrmSrv.AllQImsgs.GetRange(AllmsgCount, m_StrmSrv.AllQImsgs.Count - AllmsgCount);
            return Qimsgs;
        }

        /// <summary>
        /// Only a TestReStarted status at or after AllmsgCount starts a window here, running to the
        /// next Test_End inclusive or to the end of AllQImsgs. If there is none, the Qimsgs
        /// argument comes back unchanged, so the caller's own selection stands.
        /// </summary>
        private List<iMsg> UpdatedMessagesWhenActiveReferenceEnabled(List<iMsg> Qimsgs)
        {
            int iDtimeind;
            int iDtimeind_end = -1;
            iDtimeind = m_StrmSrv.AllQImsgs.FindIndex(AllmsgCount, x => x.msgCategory == MsgCategory.TestStatus && x.MsgDesc == TestStatus.TestReStarted.ToString());
            if (iDtimeind >= 0 && iDtimeind < m_StrmSrv.AllQImsgs.Count)
            {
                iDtimeind_end = m_StrmSrv.AllQImsgs.FindIndex(iDtimeind,
                    x => x.msgCategory == MsgCategory.TestStatus && x.MsgDesc == TestStatus.Test_End.ToString());
                if (iDtimeind_end > 0 && iDtimeind_end < m_StrmSrv.AllQImsgs.Count)
                {
                    Qimsgs = m_StrmSrv.AllQImsgs.GetRange(iDtimeind, iDtimeind_end - iDtimeind + 1);
                }
                else
                    Qimsgs = m_StrmSrv.AllQImsgs.GetRange(iDtimeind, m_StrmSrv.AllQImsgs.Count - iDtimeind);
            }
            return Qimsgs;
        }
        /// <summary>
        /// Returns the assertion messages from index onward. When index is 0, negative, or
        /// past Count, it returns the live FWAserMsgList itself rather than a copy. Note that
        /// index == Count gives an empty list here, as in GetupdatedQImsgs.
        /// </summary>
        public List<AssersionMsg> GetupdatedAssertionmsgs(int index)
        {
            List<AssersionMsg> updatedmsgs = new List<AssersionMsg>();
            try
            {
                int count = m_StrmSrv.FWAserMsgList.Count;
                // Example: with Count 8 and index 5 this is GetRange(5, 3), a copy of items 5 to
                // 7.
                if (index > 0 && m_StrmSrv.FWAserMsgList.Count >= index)
                    updatedmsgs = m_StrmSrv.FWAserMsgList.GetRange(index, count - index);
                else
                    updatedmsgs = m_StrmSrv.FWAserMsgList;
            }
            catch (Exception ex)
            {}
            // If the try throws, this is still the empty list created at the start.
            return updatedmsgs;
        }

        /// <summary>
        /// Returns QI messages from index onward as a GetRange copy when 0 &lt; index &lt; Count.
        /// An index equal to Count returns a fresh empty list, which includes index 0 on an empty
        /// list. Index 0 with items, a negative index or an index past Count returns the live
        /// QiMsgList itself. Example: with Count 6, index 4 gives items 4 and 5, index 6 gives an
        /// empty list, and index 7 gives all six items as the live list.
        /// </summary>
        public List<QIMsg> GetupdatedQImsgs(int index)
        {
            List<QIMsg> updatedmsgs = new List<QIMsg>();
            try
            {
                int count = m_StrmSrv.QiMsgList.Count;
                if (index > 0 && index < m_StrmSrv.QiMsgList.Count)
                    updatedmsgs = m_StrmSrv.QiMsgList.GetRange(index, count - index);
                else
                {
                    if(index == m_StrmSrv.QiMsgList.Count)
                        return new List<QIMsg>();
                    // The caller gets the shared list itself: items added later show up in it, and
                    // any change the caller makes affects every other reader.
                    updatedmsgs = m_StrmSrv.QiMsgList;
                }
            }
            catch (Exception ex)
            {
            }
            return updatedmsgs;
        }
        public List<QIMsg> Getupdatedmsgs(double starttime)
        {
            List<QIMsg> updatedmsgs = m_StrmSrv.QiMsgList.FindAll(x => x.dStartTime > starttime);
            // The filter keeps only dStartTime strictly greater than starttime, so a message
            // starting exactly at starttime is left out; starttime 0 excludes messages at 0. A
            // negative starttime returns the live list rather than a copy.
            if (starttime >= 0)
                return m_StrmSrv.QiMsgList.FindAll(x => x.dStartTime > starttime);
            else
                return m_StrmSrv.QiMsgList;
        }
        public void UpdateStatus(string strStatus)
        {
            // Written through unfiltered, unlike UpdatetestCurrentStep.
            StatusWindow.Status = strStatus;
        }

        public void UpdatetestCurrentStep(string strstep)
        {
            // Skips an empty string, the literal name of MsgType.NONE and a value equal to the
            // current step, so TestCurrentstep is written only when it changes to a new step. A
            // null strstep is not filtered out by these checks.
            if (strstep != "" && strstep != MsgType.NONE.ToString() && StatusWindow.TestCurrentstep != strstep)
                StatusWindow.TestCurrentstep = strstep;
        }

        /// <summary>
        /// Blocks the calling thread for up to waitTimeMilli. It ends early when
        /// CommonHelper.IsSkip_testCase is set or, with isSkipiftestStop, when exactly one Test_End
        /// assertion is seen. The contents of the caller's FwMsgs are never read: the list only
        /// decides how the first fetch is made. Checks happen on pass boundaries of about 50 ms, so
        /// waitTimeMilli 120 ends after the third pass, roughly 150 ms.
        /// </summary>
        public void WaitFor(int waitTimeMilli = 500, List<AssersionMsg> FwMsgs = null, bool isSkipiftestStop = true,
            int iprevind = 0, StatusMessage StatusmsgData = null,bool ReadSsValue = false)
        {
            try
            {
                // A force stop skips the wait entirely, so the method returns without sleeping.
                if (CommonHelper.ForceStoptestCase)
                {
                    return;
                }                
                // System.Timers.Timer rejects an interval of zero or less with an
                // ArgumentException, so non-positive waits are clamped to 1 ms.
                if (waitTimeMilli <= 0)
                    waitTimeMilli = 1;
              
                int waitTimeflag = 0;

                // AutoReset false makes the timer fire once; its Elapsed handler runs on a
                // thread-pool thread and only sets the flag this loop polls.
                Timer timer = new Timer(waitTimeMilli) { AutoReset = false };
                timer.Elapsed += (s, args) => { waitTimeflag = 1; };
                timer.Start();
                while (waitTimeflag == 0)
                {
                    // The flags and message lists are rechecked only after this sleep of about 50
                    // ms.
                    for (int i = 0; i < 5; i++)
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                    if (ReadSsValue)
                    {
                        // When requested, the signal strength shown in the status window is
                        // refreshed on every pass, about twenty times a second.
                        StatusWindow.signalStrengthValue = objTester.ObjTesterAPI.ObjCommonAPILib.ReadSignalStrengthValue();
                    }
                    // The skip flag is checked ahead of the Test_End check, so a skip ends the
                    // wait even when isSkipiftestStop is false.
                    if (CommonHelper.IsSkip_testCase)
                    {
                        break;
                    }
                    if (isSkipiftestStop)
                    {
                        if (StatusmsgData != null)
                            validateStatusMsgs(StatusmsgData.StatWindowElements);

                        // On the first pass with no list given, iprevind above 0 slices from
                        // iprevind and iprevind 0 takes the live FWAserMsgList. Once FwMsgs is
                        // set, every later pass refetches through
                        // GetupdatedAssertionmsgs(iprevind), which for iprevind 0 also returns the
                        // live list.
                        if (FwMsgs == null)
                        {
                            if(iprevind > 0)
                                FwMsgs = GetupdatedAssertionmsgs(iprevind);
                            else
                                FwMsgs = m_StrmSrv.FWAserMsgList;
                        }
                        else
                            FwMsgs = GetupdatedAssertionmsgs(iprevind);
                        
                        List<AssersionMsg> AllMsgs = FwMsgs.FindAll(x => x.testStatus == TestStatus.Test_End);
                        // The count must equal one exactly. No Test_End keeps the loop waiting,
                        // and two or more Test_End messages since iprevind do not end it either,
                        // leaving only the timer or the skip flag to stop it.
                        if (AllMsgs.Count == 1)
                        {
                            UpdatetestCurrentStep(@"Test: " + QIHelper.CurrentTestID + ": Ended");
                            break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception in the loop is logged at Error level and swallowed, so the caller
                // cannot tell a failed wait from a timed-out one.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QI_TesterCommCfg-> WaitFor()" + ex);
            }
        }

        /// <summary>
        /// Runs the same polling wait as WaitFor, but ends when the Test_End assertions since
        /// iprevind number exactly icount. Example: icount 3 waits until the third Test_End
        /// arrives, while icount 0 ends on the first pass if no Test_End is present yet.
        /// </summary>
        public void WaitForLoadmodualtiontest(int waitTimeMilli,int icount, List<AssersionMsg> FwMsgs = null, bool isSkipiftestStop = true,
            int iprevind = 0, StatusMessage StatusmsgData = null, bool ReadSsValue = false)
        {
            try
            {
                if (CommonHelper.ForceStoptestCase)
                {
                    return;
                }
                if (waitTimeMilli <= 0)
                    waitTimeMilli = 1;
                
                int waitTimeflag = 0;
                
                Timer timer = new Timer(waitTimeMilli) { AutoReset = false };
                timer.Elapsed += (s, args) => { waitTimeflag = 1; };
                timer.Start();
                while (waitTimeflag == 0)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                    if (ReadSsValue)
                    {
                        StatusWindow.signalStrengthValue = objTester.ObjTesterAPI.ObjCommonAPILib.ReadSignalStrengthValue();
                    }
                    if (CommonHelper.IsSkip_testCase)
                    {
                        break;
                    }
                    if (isSkipiftestStop)
                    {
                        if (StatusmsgData != null)
                            validateStatusMsgs(StatusmsgData.StatWindowElements);

                        if (FwMsgs == null)
                        {
                            if (iprevind > 0)
                                FwMsgs = GetupdatedAssertionmsgs(iprevind);
                            else
                                FwMsgs = m_StrmSrv.FWAserMsgList;
                        }
                        else
                            FwMsgs = GetupdatedAssertionmsgs(iprevind);

                        List<AssersionMsg> AllMsgs = FwMsgs.FindAll(x => x.testStatus == TestStatus.Test_End);
                        // Equality is exact: if the count moves past icount between two passes,
                        // the wait runs until the timer fires.
                        if (AllMsgs.Count == icount)
                        {
                            UpdatetestCurrentStep(@"Test: " + QIHelper.CurrentTestID + ": Ended");
                            break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QI_TesterCommCfg-> WaitFor()" + ex);
            }
        }

        /// <summary>
        /// Besides the test-end check, this also ends once an ExpectedMsg among the QI messages
        /// since QImsgCount has a Response-type reply. If Response is None, ExpectedMsg alone
        /// never ends the wait.
        /// </summary>
        public void WaitForSpecificMsg(int waitTimeMilli, MsgType ExpectedMsg = MsgType.NONE, MsgType Response = MsgType.NONE, List<AssersionMsg> FwMsgs = null, bool isSkipiftestStop = true,
            int iprevind = 0, StatusMessage StatusmsgData = null, bool ReadSsValue = false)
        {
            try
            {
                if (CommonHelper.ForceStoptestCase)
                {
                    return;
                }
                if (waitTimeMilli <= 0)
                    waitTimeMilli = 1;
              
                int waitTimeflag = 0;
                // CompCount fixes the Test_End target at one, as in WaitFor.
                int CompCount = 1;
                Timer timer = new Timer(waitTimeMilli) { AutoReset = false };
                timer.Elapsed += (s, args) => { waitTimeflag = 1; };
                timer.Start();
                while (waitTimeflag == 0)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                    if (ReadSsValue)
                        StatusWindow.signalStrengthValue = objTester.ObjTesterAPI.ObjCommonAPILib.ReadSignalStrengthValue();

                    if (CommonHelper.IsSkip_testCase)
                    {
                        break;
                    }
                    // The message check runs before the Test_End check, so a matching reply ends
                    // the wait even when isSkipiftestStop is false.
                    if (ExpectedMsg != MsgType.NONE)
                    {
                        // Only QI messages from QImsgCount onward are searched. When QImsgCount
                        // equals the list count the slice is empty and nothing can match, while
                        // QImsgCount 0 searches the whole live list.
                        List<QIMsg> Qimsgs = GetupdatedQImsgs(QImsgCount);
                        List<QIMsg> Qimsgs_update = Qimsgs.FindAll(x => x.msgType == ExpectedMsg);
                        if (Response != MsgType.NONE)
                        {
                            bool bresult = false;
                            foreach (QIMsg mesg in Qimsgs_update)                           
                            {
                                // The reply is looked up among the same sliced messages, with
                                // MsgDecodedEnum.Servicedata passed to the helper. A reply of type
                                // Response ends the wait. A TriggerTestCaseFilter reply stops
                                // scanning the remaining ExpectedMsg entries for this pass without
                                // ending the wait. A null or other reply moves on to the next
                                // entry.
                                QIMsg ResponseMsg = objhelper.GetQImessageResponse(Qimsgs, mesg, MsgDecodedEnum.Servicedata);
                                if (ResponseMsg != null && ResponseMsg.msgType == Response )
                                {
                                    bresult = true;
                                    break;
                                }
                                else if (ResponseMsg != null && ResponseMsg.msgType == MsgType.TriggerTestCaseFilter)
                                {
                                    bresult = false;
                                    break;
                                }
                            }
                            if (bresult)
                            {
                                break;
                            }
                        }
                    }
                    if (isSkipiftestStop)
                    {
                        if (StatusmsgData != null)
                            validateStatusMsgs(StatusmsgData.StatWindowElements);

                        // As in WaitFor, after the first pass FwMsgs is fetched fresh on every
                        // pass.
                        if (FwMsgs == null)
                        {
                            if (iprevind > 0)
                                FwMsgs = GetupdatedAssertionmsgs(iprevind);
                            else
                                FwMsgs = m_StrmSrv.FWAserMsgList;
                        }
                        else
                            FwMsgs = GetupdatedAssertionmsgs(iprevind);

                        List<AssersionMsg> AllMsgs = FwMsgs.FindAll(x => x.testStatus == TestStatus.Test_End);
                        if (AllMsgs.Count == CompCount)
                        {
                            UpdatetestCurrentStep(@"Test: " + QIHelper.CurrentTestID + ": Ended");
                            break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QI_TesterCommCfg-> WaitFor()" + ex);
            }
        }

        /// <summary>
        /// Runs the same loop as WaitForSpecificMsg, but the scan below sets bresult to true for
        /// every ExpectedMsg entry, whether the reply matches or not. The wait therefore ends as
        /// soon as at least one ExpectedMsg is among the QI messages from QImsgCount onward,
        /// provided Response is not NONE. The reply lookup still runs for each entry until a match
        /// is found.
        /// </summary>
        public void WaitForSpecificMsg_multiple(int waitTimeMilli, MsgType ExpectedMsg = MsgType.NONE, MsgType Response = MsgType.NONE, List<AssersionMsg> FwMsgs = null, bool isSkipiftestStop = true,
            int iprevind = 0, StatusMessage StatusmsgData = null, bool ReadSsValue = false)
        {
            try
            {
                if (CommonHelper.ForceStoptestCase)
                {
                    return;
                }
                if (waitTimeMilli <= 0)
                    waitTimeMilli = 1;

                int waitTimeflag = 0;
                int CompCount = 1;
                Timer timer = new Timer(waitTimeMilli) { AutoReset = false };
                timer.Elapsed += (s, args) => { waitTimeflag = 1; };
                timer.Start();
                while (waitTimeflag == 0)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                    if (ReadSsValue)
                        StatusWindow.signalStrengthValue = objTester.ObjTesterAPI.ObjCommonAPILib.ReadSignalStrengthValue();

                    if (CommonHelper.IsSkip_testCase)
                    {
                        break;
                    }
                    if (ExpectedMsg != MsgType.NONE)
                    {
                        List<QIMsg> Qimsgs = GetupdatedQImsgs(QImsgCount);
                        List<QIMsg> Qimsgs_update = Qimsgs.FindAll(x => x.msgType == ExpectedMsg);
                        if (Response != MsgType.NONE)
                        {
                            bool bresult = false;
                            // Example: with two ExpectedMsg entries and no reply to the first,
                            // bresult becomes true and the scan goes on to the second; the wait
                            // ends either way.
                            foreach (QIMsg mesg in Qimsgs_update)
                            {
                                QIMsg ResponseMsg = objhelper.GetQImessageResponse(Qimsgs, mesg, MsgDecodedEnum.Servicedata);
                                if (ResponseMsg != null && ResponseMsg.msgType == Response)
                                {
                                    bresult = true;
                                    break;
                                }
                                else 
                                    bresult = true;
                            }
                            if (bresult)
                            {
                                break;
                            }
                        }
                    }
                    if (isSkipiftestStop)
                    {
                        if (StatusmsgData != null)
                            validateStatusMsgs(StatusmsgData.StatWindowElements);

                        if (FwMsgs == null)
                        {
                            if (iprevind > 0)
                                FwMsgs = GetupdatedAssertionmsgs(iprevind);
                            else
                                FwMsgs = m_StrmSrv.FWAserMsgList;
                        }
                        else
                            FwMsgs = GetupdatedAssertionmsgs(iprevind);

                        List<AssersionMsg> AllMsgs = FwMsgs.FindAll(x => x.testStatus == TestStatus.Test_End);
                        if (AllMsgs.Count == CompCount)
                        {
                            UpdatetestCurrentStep(@"Test: " + QIHelper.CurrentTestID + ": Ended");
                            break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QI_TesterCommCfg-> WaitFor()" + ex);
            }
        }

        /// <summary>
        /// Ends once ExpectedMsg appears at or after the first ProtocolGaps message in the
        /// operational phase. The search covers the whole QiMsgList, not only messages since
        /// QImsgCount.
        /// </summary>
        public void WaitFordetach(int waitTimeMilli, MsgType ExpectedMsg = MsgType.NONE, List<AssersionMsg> FwMsgs = null, bool isSkipiftestStop = true,
            int iprevind = 0, StatusMessage StatusmsgData = null, bool ReadSsValue = false)
        {
            try
            {
                if (CommonHelper.ForceStoptestCase)
                {
                    return;
                }
                if (waitTimeMilli <= 0)
                    waitTimeMilli = 1;
              
                int waitTimeflag = 0;
                // CompCount fixes the Test_End target at one, as in WaitFor.
                int CompCount = 1;
                Timer timer = new Timer(waitTimeMilli) { AutoReset = false };
                timer.Elapsed += (s, args) => { waitTimeflag = 1; };
                timer.Start();
                while (waitTimeflag == 0)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                    if (ReadSsValue)
                        StatusWindow.signalStrengthValue = objTester.ObjTesterAPI.ObjCommonAPILib.ReadSignalStrengthValue();

                    if (CommonHelper.IsSkip_testCase)
                    {
                        break;
                    }
                    if (ExpectedMsg != MsgType.NONE)
                    {
                        // The live QiMsgList is read on every pass, so messages that arrive
                        // between passes are seen on the next one.
                        List<QIMsg> Qimsgs = m_StrmSrv.QiMsgList;
                        // Only a ProtocolGaps message in Phase_Operational anchors the search, and
                        // the first such message is used.
                        int index = Qimsgs.FindIndex(x => x.msgType == MsgType.ProtocolGaps && x.phaseType == Phase_Type.Phase_Operational);
                        if (index != -1)
                        {
                            // Example: ProtocolGaps at 40 and ExpectedMsg at 45 end the wait, but
                            // an ExpectedMsg only at 30 does not. If ExpectedMsg is ProtocolGaps
                            // itself, the anchor matches at once.
                            List<QIMsg> Qimsgs_update = Qimsgs.GetRange(index, Qimsgs.Count - index);
                            QIMsg detectmsg = Qimsgs_update.Find(x => x.msgType == ExpectedMsg);
                            if (detectmsg != null)
                            {
                                break;
                            }
                        }                 
                    }
                    if (isSkipiftestStop)
                    {
                        if (StatusmsgData != null)
                            validateStatusMsgs(StatusmsgData.StatWindowElements);

                        if (FwMsgs == null)
                        {
                            if (iprevind > 0)
                                FwMsgs = GetupdatedAssertionmsgs(iprevind);
                            else
                                FwMsgs = m_StrmSrv.FWAserMsgList;
                        }
                        else
                            FwMsgs = GetupdatedAssertionmsgs(iprevind);

                        // As in WaitFor, exactly one Test_End since iprevind ends the wait.
                        List<AssersionMsg> AllMsgs = FwMsgs.FindAll(x => x.testStatus == TestStatus.Test_End);
                        if (AllMsgs.Count == CompCount)
                        {
                            UpdatetestCurrentStep(@"Test: " + QIHelper.CurrentTestID + ": Ended");
                            break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QI_TesterCommCfg-> WaitFor()" + ex);
            }
        }
        #endregion
    }
}
