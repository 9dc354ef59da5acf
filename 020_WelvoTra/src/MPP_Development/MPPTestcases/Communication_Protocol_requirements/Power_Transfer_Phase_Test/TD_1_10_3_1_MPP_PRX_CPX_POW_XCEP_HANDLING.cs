/*
 * Validates how a power receiver handles Extended Control Error (XCE) packets in the 360 kHz power
 * transfer phase, using a message capture from the tester. ExecuteTestcase starts the tester
 * service, runs the capture and stores one QIvalidationhelper. ValidateTest runs after that and
 * passes the helper to ValidateSub. ValidateSub checks the 128 kHz and 360 kHz assertions and
 * reads tdelay from the last Power Control Hold-off (PCH) packet, passing that packet to
 * Step_2_3_UpdatetDelayValue through the LastPCHPkt field. It then counts XCE packets from there
 * and measures the gap from each XCE to the next ASK-log message against tdelay + 24 + 19 ms. A
 * finally block merges the three numbered sub-results into the case result.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Linq;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Power_Transfer_Phase_Test
{
    /// <summary>
    /// Test case for PRx XCE packet handling in power transfer phase
    /// </summary>
    public class TD_1_10_3_1_MPP_PRX_CPX_POW_XCEP_HANDLING : iTestCase
    {
        #region - iTestCase Declaration -
        #region "Properties "
        /// <summary>
        /// Tester communication object taken from GetTesterCommCfgObject in the constructor; every
        /// service, capture and helper call in the class goes through it via ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Backing field for testCase; ValidateSub writes its no-packets result through this field
        /// rather than through the testobj parameter.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Holds the captures stored by ExecuteTestcase; ValidateTest reads only the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set
            {
                _qivalidation = value;
            }
        }
        #endregion "properties"

        #endregion

        #region - Constructor -

        /// <summary>
        /// Set by ValidateSub before Step_2_3_UpdatetDelayValue runs, which reads it to pick tdelay
        /// and the new start index; null means no PCH packet was found in the window.
        /// </summary>
        private QIMsg LastPCHPkt = null;
        /// <summary>
        /// Filled as an out argument by VerifyPktCntWithMsgType and then passed to
        /// CalculateTimeInterval.
        /// </summary>
        private List<QIMsg> XcePackets = null;

        /// <summary>
        /// Assertion data for the 128 kHz and 360 kHz sections, copied from tcParams in
        /// ValidateSub.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;

        /// <summary>
        /// Sets valXCEOrPLA to false on the static expPhaseValParam shared through MPP_Helper, so
        /// the setting is in place before ExecuteTestcase runs.
        /// </summary>
        public TD_1_10_3_1_MPP_PRX_CPX_POW_XCEP_HANDLING()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            MPP_Helper.expPhaseValParam.valXCEOrPLA = false;
        }

        #endregion

        #region - iTestCase implementation -
        /// <summary>
        /// The return value stays false; the outcome is carried by testCase.TestResultObject and by
        /// the stored capture.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool boolReturn = false;
            //Start Test Service
            ObjComm.Start_Service(testCase.TestId, null);

            // The wait scales with the number of selected test cases; with three selected it is
            // three times the per-case constant.
            int Wait_TimeInSec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            //Step1-3
            if (testCase.TestResultObject.m_IsSelected)
            {
                StatusMessage reportMessage = new StatusMessage(new List<StatusMessageElement>(), 0);

                CoilType coiltype = CoilType.r1;
                // Starts sequence 1 of the power transfer phase with the current sub-test id; the
                // PLA handling case passes 3 here.
                ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.power_transfer_phase);
                ObjComm.waitforvalidMsgs(10, Wait_TimeInSec, ObjComm.iFWmsupdateCount, reportMessage);
                // The capture is tagged with coil type r1 and no compliance sub-test; a deselected
                // case stores nothing, which ValidateTest reports as inconclusive.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coiltype));
            }

            // Runs whether or not the case was selected, so the earlier Start_Service is always
            // paired with a stop.
            ObjComm.Stop_Service(testCase.TestId, null);
            return boolReturn;
        }

        public bool ValidateTest()
        {
            bool boolReturn = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSub merges its sub-results into TestResultObject, and that combined
                // result is then passed back through UpdateTestResult as the final case result.
                ValidateSub(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase stored no capture, for example because the case was
                // not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return boolReturn;
        }

        /// <summary>
        /// Each check needs the one before it; an early return still reaches the finally block, so
        /// any sub-result not yet reached is published as created.
        /// </summary>
        public bool ValidateSub(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool boolReturn = false;
            // Sub-result 1 also receives both assertion outcomes, not just the PCH check.
            QITestResult _128khzResultObj = new QITestResult("Verify PCH packet", 1);
            QITestResult _360khzResultObj1 = new QITestResult("Verify XCE packets", 2);
            QITestResult _360khzResultObj2 = new QITestResult("Verify timings between XCE's (tdelay + tcontrol + txce_responsetimeout)", 3);

            try
            {
                _128kHzAssertion = qIvalidationhelper.tcParams._128kHzAssertion;
                _360kHzAssertion = qIvalidationhelper.tcParams._360kHzAssertion;

                // StInd starts at the beginning of the capture and each assertion check advances
                // it through ref; SpInd is the capture's stop index.
                int StInd = 0;
                int SpInd = qIvalidationhelper.tcParams.TestStopInd;

                bool boolRet = false;
                // A failed assertion ends validation here, and the finally block still publishes
                // all three sub-results.
                boolRet = ObjComm.obj_MPPhelper.CheckForAssertionStatus(_128khzResultObj, _128kHzAssertion, ref StInd, "128kHz", true);
                if (!boolRet)
                    return boolReturn;

                boolRet = ObjComm.obj_MPPhelper.CheckForAssertionStatus(_128khzResultObj, _360kHzAssertion, ref StInd, "360kHz", true);
                if (!boolRet)
                    return boolReturn;

                // Keeps messages strictly between the two indices; with StInd 40 and SpInd 500
                // that is indices 41 to 499.
                List<QIMsg> _360kHzList = qIvalidationhelper.qIMsgs.FindAll(x => x.iMsgInd > StInd && x.iMsgInd < SpInd);

                if (_360kHzList != null && _360kHzList.Count > 0)
                {
                    StInd = _360kHzList.First().iMsgInd;

                    // FindLast picks the latest PCH packet in the window, so tdelay comes from the
                    // most recent one.
                    LastPCHPkt = _360kHzList.FindLast(x => x.msgType == MsgType.Power_Control_Hold_off);
                    // May move StInd to that PCH packet, so XCE counting then starts there instead
                    // of at the window start.
                    int TDelay = Step_2_3_UpdatetDelayValue(_128khzResultObj, ref StInd);

                    // Asks for 100 XCE packets between StInd and SpInd, matching the 100-packet
                    // cap in CalculateTimeInterval; timing is measured only when this check
                    // passes.
                    bool Req_Msgs = ObjComm.obj_MPPhelper.VerifyPktCntWithMsgType(_360khzResultObj1, _360kHzList, out XcePackets, StInd, SpInd, MsgType.Extended_Control_Error, 100);
                    if (Req_Msgs)
                    {
                        CalculateTimeInterval(_360khzResultObj2, XcePackets, _360kHzList, TDelay);
                    }
                }
                else
                {
                    // Marks the whole test case inconclusive when the window holds no messages.
                    testObj.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testObj.TestResultObject.UpdateTestDesc("[INC]:Couldn't capture the packets");
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so ValidateTest continues with whatever
                // sub-results were set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            finally
            {
                // Merges all three sub-results whether validation finished, returned early or
                // threw.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { _128khzResultObj, _360khzResultObj1, _360khzResultObj2 });
            }

            return boolReturn;
        }

        /// <summary>
        /// Step1-2
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="StInd"></param>
        /// <returns></returns>
        private int Step_2_3_UpdatetDelayValue(QITestResult testobj, ref int StInd)
        {
            // PASS is set first because a missing PCH packet is not a failure; the fallback branch
            // only adds a description.
            testobj.UpdateTestResult(TestResult.PASS);
            int TDelay;
            if (LastPCHPkt != null)
            {
                // Later XCE counting starts at the last PCH packet.
                StInd = LastPCHPkt.iMsgInd;
                QIMsgElement QiElem = ObjComm.obj_MPPhelper.GetQIdecodedElement(LastPCHPkt.iMsgElements, MsgDecodedEnum.tDelay);
                TDelay = QiElem.ParamValue;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, LastPCHPkt, string.Format("Based on last received PCH packet tdelay = {0}ms", TDelay));
            }
            else
            {
                TDelay = 5; //According to latest PS, we dont get any info basedon this soo considered tdelay value as 5ms (min value)
                testobj.UpdateTestDesc("PCH packet is not received, tdelay = 5ms");
            }
            return TDelay;
        }

        /// <summary>
        /// Measures the time from each of the first 100 XCE packets to the following ASK packet
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="XceMsgs"></param>
        /// <param name="AllQimsgs"></param>
        /// <param name="Tdelay"></param>
        private void CalculateTimeInterval(QITestResult testobj, List<QIMsg> XceMsgs, List<QIMsg> AllQimsgs, int Tdelay)
        {
            // Starts at int.MaxValue and int.MinValue, so the first measured gap becomes both the
            // minimum and the maximum.
            double MinTime = 0x7FFFFFFF;
            double MaxTime = -2147483648;
            int TcHzPassCount = 0, TcHzFailCount = 0;
            QIMsg MinTimePkt = null, MaxTimePkt = null;
            double DifferenceInMilli = 0;
            // With tdelay 5 ms the threshold is 5 + 24 + 19 = 48 ms; the result text names 24 and
            // 19 as tcontrol and txce_responsetimeout.
            int ExpectedDelay = Tdelay + 24 + 19;
            // Only the first 100 XCE packets are measured.
            int p = XceMsgs.Count;
            if (XceMsgs.Count > 100)
                p = 100;
            for (int i = 0; i < p; i++)
            {
                // Takes the first ASK-log message, in list order, whose index is past the XCE; it
                // searches the whole window list.
                QIMsg temp = AllQimsgs.Find(x => x.msgCategory == MsgCategory.Asklog && x.iMsgInd > XceMsgs[i].iMsgInd);
                if (temp != null)
                {
                    // Gap from the end of the XCE to the start of the ASK message, converted from
                    // seconds; a stop at 1.200 s and a start at 1.250 s give 50 ms, which passes a
                    // 48 ms threshold.
                    DifferenceInMilli = (temp.dStartTime - XceMsgs[i].dStopTime) * 1000;
                    if (MinTime > DifferenceInMilli)
                    {
                        MinTime = DifferenceInMilli;
                        MinTimePkt = XceMsgs[i];
                    }
                    if (MaxTime < DifferenceInMilli)
                    {
                        MaxTime = DifferenceInMilli;
                        MaxTimePkt = XceMsgs[i];
                    }
                    // A gap exactly equal to the threshold counts as a pass.
                    if (DifferenceInMilli < ExpectedDelay)
                        TcHzFailCount++;
                    else
                        TcHzPassCount++;
                }
                else
                {
                    // A missing ASK message is reported but not counted, and the loop moves on;
                    // UpdateTestResult below sets a result in every branch afterwards.
                    testobj.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testobj.UpdateTestDesc("[INC]:PRx failed to send ASK Packet after XCE packet at " + StaticHelpers.FormatTime(XceMsgs[i].dStartTime, Units.SECONDS));
                }
            }
            UpdateTestResult(testobj, MinTime, MaxTime, TcHzPassCount, TcHzFailCount, MinTimePkt, MaxTimePkt, ExpectedDelay);
        }

        /// <summary>
        /// A single short gap gives FAIL; no measured gaps at all give INCONCLUSIVE with no added
        /// text.
        /// </summary>
        private void UpdateTestResult(QITestResult testobj, double MinTime, double MaxTime, int passCount, int failCount, QIMsg MinTimePkt, QIMsg MaxTimePkt, int ExpectedDelay)
        {
            if (failCount > 0)
            {
                testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc(string.Format("[FAIL]: {0}, Pass: {1} of time intervals measured (tdelay + tcontrol + txce_responsetimeout) is not ", failCount, passCount) +
                    string.Format(">= (tdelay + 24 + 19) {0}ms", ExpectedDelay));
            }
            else if (passCount == 0 && failCount == 0)
            {
                testobj.UpdateTestResult(TestResult.INCONCLUSIVE);
            }
            else
            {
                testobj.UpdateTestResult(TestResult.PASS);
                testobj.UpdateTestDesc("All measured time intervals satisfy tdelay + tcontrol + txce_responsetimeout " +
                string.Format(">= (tdelay + 24 + 19) {0}ms", ExpectedDelay));
            }
            // Min and max are reported only after at least one measured gap, and the minimum-gap
            // packet is mapped into the result.
            if (MinTimePkt != null && MaxTimePkt != null)
            {
                testobj.UpdateTestDesc(string.Format("Obtained min time: {0:#0.###}ms [startTime: ", MinTime) +
                StaticHelpers.FormatTime(MinTimePkt.dStartTime, Units.SECONDS) + "] " +
               string.Format("and max time: {0:#0.###}ms [startTime: {1}]", MaxTime, StaticHelpers.FormatTime(MaxTimePkt.dStartTime, Units.SECONDS)));
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, MinTimePkt);
            }
        }

        #endregion 
    }
}
