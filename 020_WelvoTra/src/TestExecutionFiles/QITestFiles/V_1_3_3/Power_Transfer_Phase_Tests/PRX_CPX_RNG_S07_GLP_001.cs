/*
 * Checks the guaranteed load power that the receiver sets during renegotiation after the
 * transmitter capability packet. ExecuteTestcase captures one run into a QIvalidationhelper.
 * ValidateSubtest first asks CheckGLPApplicability whether a level-5 check applies. It then finds
 * the response pattern through FilterRP0ResponsePattern and locates the first
 * Power_Transmitter_Capability packet after it. Packets within 5.2 seconds after that packet go
 * through UpdateTestResult to ValidateReNegPhasePkt, which looks first for an EPT/null packet and
 * otherwise for SRQ packets carrying the power level. When the capability packet is found, only
 * one subtest is added: EPT/null if it passed, otherwise power level.
 */
using AppFrameWork;
using WelvoTra.TestExecutionFiles;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WelvoTra;
using static QiDataResultsModel.CommonHelper;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    internal class PRX_CPX_RNG_S07_GLP_001 : TCExecutionAbstract
    {

        public PRX_CPX_RNG_S07_GLP_001()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        public override bool ExecuteTestcase()
        {
            bool Executestatus = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The numeric argument passed to the harness is the only difference from the
                // sibling cases' execution. The captured messages go into qIvalidationhelpers.
                ObjComm.startTestCase_V201(SectionID_V201.Section_11, 40, 1, CoilType.Baseline);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return Executestatus;
        }
        public override bool ValidateTest()
        {
            bool Validatestatus = false;

            try
            {
                // Without a captured helper the case is set to NA and ValidateSubtest is skipped.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                    testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (System.Exception e)
            {
                // Exceptions are logged and swallowed. The method returns false on every path.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, $"{MethodBase.GetCurrentMethod().Name} {e}");
            }
            return Validatestatus;
        }
        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Subtest 1 reports an EPT/null packet in the window, and subtest 2 reports the power
            // level. At most one of them is added per validation.
            QITestResult itest1 = new($"{testCase.TestDetailsfromSpecVersion._testID}: Verify PRx logged EPT/null", 1);
            QITestResult itest2 = new($"{testCase.TestDetailsfromSpecVersion._testID}: Verify guaranteed Load power level is 5W", 2);

            bool testApplicableCheck = false;
            try
            {
                // The value 5 is used both for the applicability check and as the expected power
                // level passed to UpdateTestResult. Changing it changes both.
                int TestApplicabilityCondition = 5;
                testApplicableCheck = ObjComm.objhelper.CheckGLPApplicability(QiPktData, testobj, TestApplicabilityCondition);

                // When the check does not apply, neither subtest is added.
                if (testApplicableCheck)
                {
                    int WaitresPatternCnt = 10;
                    bool isPTxCapMsgFound = false;
                    List<QIMsg> ReqRenegPhase = new List<QIMsg>();
                    List<QIMsg> ATNResPatList = ObjComm.objhelper.FilterRP0ResponsePattern(QiPktData.qIMsgs, testobj);
                    // If no response pattern was found, nothing is added.
                    if (ATNResPatList.Count > 0)
                    {
                        // Takes the first capability packet whose iMsgInd is greater than that of
                        // the first response-pattern packet. A capability packet logged before the
                        // pattern is ignored.
                        QIMsg PtxCap = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.Power_Transmitter_Capability && x.iMsgInd > ATNResPatList.First().iMsgInd);
                        //List of packets after the capability packet
                        if (PtxCap != null)
                        {
                            isPTxCapMsgFound = true;
                            // The window is (5100 + 100) / 1000 = 5.2 seconds, the upper end of
                            // the 5.1 ± 0.1 s tolerance.
                            double TimeToConsiderPktsForGLPChk = (double)(5100 + 100) / 1000;
                            // Keeps packets that start after the capability packet stops and stop
                            // within 5.2 s of that point. Example: if the capability packet stops
                            // at 12.0 s, a packet spanning 12.3 to 12.4 s is kept and one ending
                            // at 17.3 s is dropped.
                            ReqRenegPhase = QiPktData.qIMsgs.FindAll(x => x.dStartTime > PtxCap.dStopTime && x.dStopTime <= PtxCap.dStopTime + TimeToConsiderPktsForGLPChk);
                            // itest2 is passed in the first position and itest1 as the EPT/null
                            // subtest. Inside UpdateTestResult, the parameter named itest1 is
                            // therefore the power-level subtest.
                            UpdateTestResult(itest2, TestApplicabilityCondition, WaitresPatternCnt, isPTxCapMsgFound, ReqRenegPhase, ATNResPatList, itest1);

                            // itest1 can only reach PASS through the EPT/null branch. When an EPT
                            // packet is found, it is reported in place of the power-level subtest.
                            if (itest1.TestResult == TestResult.PASS)
                            {
                                testobj.AddTest(itest1, true);
                            }
                            else
                            {
                                testobj.AddTest(itest2, true);
                            }

                        }
                        else
                        {
                            // If no capability packet follows the response pattern, the
                            // power-level subtest is NA and is added.
                            itest2.UpdateTestResult(TestResult.NA);
                            itest2.UpdateTestDesc($"TPT failed to transmit Power Transmitter Capability data packet");
                            testobj.AddTest(itest2, true);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{StaticHelpers.GetCurrentClassMethodName(e)}");
            }
        }

        /// <summary>
        /// First maps the result to the whole response-pattern span. If the window has packets, it
        /// then maps it to the window's first-to-last span. Both calls assume ATNResPatList is
        /// non-empty, which the caller ensures.
        /// </summary>
        private void UpdateTestResult(QITestResult itest1, int GuarantedLoadPowerLevel, int WaitresPatternCnt, bool isPTxCapFound, List<QIMsg> ReqRenegPhase, List<QIMsg> ATNResPatList, QITestResult EPTNull)
        {
            ObjComm.objhelper.UpdateTestResultswithTimeMapping(itest1, ATNResPatList.First().dStartTime, ATNResPatList.Last().dStopTime, "");
            if (isPTxCapFound)
            {
                if (ReqRenegPhase.Count > 0)
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest1, ReqRenegPhase.First().GlobalPktIndex, ReqRenegPhase.First().dStartTime, ReqRenegPhase.Last().dStopTime, "");
                ValidateReNegPhasePkt(itest1, GuarantedLoadPowerLevel, ReqRenegPhase, EPTNull);
            }
            else
            {

                // NA is set only when at least WaitresPatternCnt (10) response patterns were seen.
                // With fewer, the result is left untouched.
                if (ATNResPatList.Count >= WaitresPatternCnt) // if no of response pattern found above >=10
                {
                    itest1.UpdateTestResult(TestResult.NA);
                    itest1.UpdateTestDesc($"{"TPT failed to transmit"} Power Transmitter Capability data packet even after waiting for {WaitresPatternCnt} response patterns");
                }
            }
        }
        private void ValidateReNegPhasePkt(QITestResult itest1, int GuarantedLoadPowerLevel, List<QIMsg> ReqRenegPhase, QITestResult EPT_NULItest)
        {
            //9.7.3.1 Power Receiver ensures that within (5.1±0.1) seconds from the end of the first transmitted CAP data
            //packet Power Transmitter sets the Guaranteed_Power value(s) of the Power Transfer Contract at Power
            //Transmitter to a value corresponding to (5 ±1) W power for Power Receiver.
            if (ReqRenegPhase.Count > 0)
            {
                // SRQ candidates are Specific_Request packets whose Request element decodes to 1.
                List<QIMsg> ReqSRQ_Packets = ReqRenegPhase.FindAll(x => x.msgType == MsgType.Specific_Request && (x.iMsgElements.GetMsgElement(MsgDecodedEnum.Request).DecodedVal) == 1);
                //check if EPT packet is found in ReqRenegPhase list
                QIMsg ept = ReqRenegPhase.Find(x => x.msgType == MsgType.End_Power_Transfer && (x.iMsgElements.GetMsgElement(MsgDecodedEnum.End_Power_Transfer_Code)?.ParamValue == 0));
                // An End_Power_Transfer packet with code parameter 0 takes precedence. It passes
                // the EPT/null subtest and returns before any SRQ is checked, leaving the
                // power-level subtest unchanged.
                if (ept != null)
                {
                    EPT_NULItest.UpdateTestResult(TestResult.PASS);
                    ObjComm.objhelper.UpdateTestResultswithMapping(EPT_NULItest,ept, $"TPT logged EPT/null during trenegotiate interval");
                    return;
                }
                else
                {
                    if (ReqSRQ_Packets?.Count > 0)
                    {
                        bool loggedpktinRange = false;
                        QIMsg Pkt = null;
                        // Each SRQ packet is mapped to the subtest as it is examined. The first
                        // one whose Power_Level decodes to the expected level passes and ends the
                        // loop.
                        foreach (QIMsg SRQpkt in ReqSRQ_Packets)
                        {
                            ObjComm.objhelper.UpdateTestResultswithMapping(itest1, SRQpkt, "");
                            QIMsgElement GLPEle = SRQpkt.iMsgElements.GetMsgElement(MsgDecodedEnum.Power_Level);
                            Pkt = SRQpkt;
                            if (GLPEle?.DecodedVal == GuarantedLoadPowerLevel)
                            {
                                itest1.UpdateTestResult(TestResult.PASS);
                                itest1.UpdateTestDesc($"Logged Guaranteed Load Power level is {GuarantedLoadPowerLevel}W in the Power Transfer Contract at (5.1±0.1) seconds from the end of the first transmitted CAP data packet");
                                loggedpktinRange = true;
                                break;
                            }
                        }
                        // If nothing matched, the failure text reports the power level and start
                        // time of the last SRQ packet examined. Pkt is set because the list is
                        // non-empty.
                        if (!loggedpktinRange)
                        {
                            itest1.UpdateTestResult(TestResult.FAIL);
                            QIMsgElement GLPEle = Pkt.iMsgElements.GetMsgElement(MsgDecodedEnum.Power_Level);
                            itest1.UpdateTestDesc($"Logged Guaranteed Load Power level is {GLPEle?.DecodedVal}W in the Power Transfer Contract within (5.1±0.1) seconds from the end of the first transmitted CAP data packet at {Pkt.dStartTime.FormatTime()}");
                        }
                    }
                    else
                    {
                        // If the window has packets but neither an EPT nor an SRQ candidate, the
                        // result is NA.
                        itest1.UpdateTestResult(TestResult.NA);
                        itest1.UpdateTestDesc($"{"TPT has not logged SRQ/gp data packet in renegotiation phase"}");
                    }
                }
            }
            else
            {
                // If the window is empty, the result is NA.
                itest1.UpdateTestResult(TestResult.NA);
                itest1.UpdateTestDesc($"{"TPT failed to log Renegotiation phase after transmission of" + " " + "Power Transmitter Capability data packet"}");
            }

        }

        /// <summary>
        /// Builds a status-message set with no elements for waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMsgs = new List<StatusMessageElement>();
            return new StatusMessage(lstStatusMsgs);
        }
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// This override returns true without checking anything. The real checks are in
        /// ValidateSubtest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
