/*
 * Checks how the receiver handles extended control error (XCE) packets during power transfer.
 * ExecuteTestcase captures the messages once, and ValidateTest later reads that capture through
 * ValidateSubTest. Validation first confirms the 128kHz assertion and then the 360kHz assertion.
 * It keeps the messages after them and takes tdelay from the last Power Control Hold packet, or
 * uses 5 ms when there is none. It then requires at least 100 XCE packets and times the gap from
 * each of up to 100 of them to the next ASK packet, against tdelay + 24 + 19 ms. The fields
 * LastPCHPkt and XcePackets carry state from ValidateSubTest into its helpers, so those helpers
 * only work when ValidateSubTest calls them, in the order it uses.
 */
using System;
using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;
using WelvoTra.MPP_Development;
using System.Linq;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Power_Transfer_Phase
{
    public class MPP_PRX_CPX_POW_XCEP_HANDLING : TCExecutionAbstract
    {
        /// <summary>
        /// ValidateSubTest sets this before Step_2_3_UpdatetDelayValue reads it. Null means no
        /// Power Control Hold packet was found in the filtered capture, and that selects the 5 ms
        /// fallback.
        /// </summary>
        QIMsg LastPCHPkt = null;
        /// <summary>
        /// Filled through the out parameter of VerifyPktCntWithMsgType. It is passed to
        /// CalculateTimeInterval only when that count check succeeds.
        /// </summary>
        List<QIMsg> XcePackets = null;

        // Required as Global declaration to verify PCH,XCE and delay based on assertion messages
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;
        
        public MPP_PRX_CPX_POW_XCEP_HANDLING()
        {
            ObjComm  = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // Clears a shared static flag on MPP_Helper as soon as the test object is built, so
            // the change applies to every later reader of expPhaseValParam, not just this
            // instance.
            MPP_Helper.expPhaseValParam.valXCEOrPLA = false;
        }

        public override void PreExecutionCheck()
        {

        }
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId);
            // The wait window scales with the number of selected test cases; three selected cases
            // give three times the per-case constant.
            int WaitValidationTimeOut = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            // An unselected test still starts and stops the service but adds no helper, so
            // ValidateTest then reports INCOMPLETE.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                CoilType testCoilType = CoilType.PTU_DetectFromPRx;
                ObjComm.startTestCase_MPP(subTestNumber: 1, subTestNumberExt: MPP_Helper.subTestId, MPPphase: MPP_TestCase_Phase_TPT.power_transfer_phase, notApplicableState: true);
                ObjComm.waitforvalidMsgs(iInitTimeoutSecs: 10,
                            iEstTimeSecs: WaitValidationTimeOut,
                            iPrevIndex: ObjComm.iFWmsupdateCount, statusmsgdatalst: new StatusMessage(new List<StatusMessageElement>(), 0));
                // Only one helper is ever added here, and ValidateTest reads only element 0.
                qIvalidationhelpers.Add(item: new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MP_NEG, testCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;
            // Only ExecuteTestcase fills this list, so ValidateTest must run after it; an empty
            // list means no capture took place.
            if (qIvalidationhelpers.Count > 0) // if all SubTest are captured.
            {
                ValidateSubTest(testobj: testCase.TestResultObject, qIvalidationhelper: qIvalidationhelpers[0]);
                // Re-applies the result that ValidateSubTest rolled up into the main result
                // object.
                testCase.TestResultObject.UpdateTestResult(res: testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", reqInd: -1);
            }
            return retVal;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            QITestResult MPH_PRX_CPX_XCEP_HANDL_sTestResult1 = new QITestResult("Verify PCH packet", 1);
            QITestResult MPH_PRX_CPX_XCEP_HANDL_sTestResult2 = new QITestResult("Verify XCE packets", 2);
            QITestResult MPH_PRX_CPX_XCEP_HANDL_sTestResult3 = new QITestResult("Verify timings between XCE's (tdelay + tcontrol + txce_responsetimeout)", 3);

            try
            {
                #region --- Verify Test setup insertion of 128 KHz and 360KHz Assertion ---
                _128kHzAssertion = qIvalidationhelper.tcParams._128kHzAssertion;
                _360kHzAssertion = qIvalidationhelper.tcParams._360kHzAssertion;
                int StartInd = 0;
                int EndInd = qIvalidationhelper.tcParams.TestStopInd;
                bool chkRes = false;
                // StartInd is passed by reference, so the 360kHz check continues from where the
                // 128kHz check left it. Both checks report into the first subtest.
                chkRes = ObjComm.obj_MPPhelper.CheckForAssertionStatus(MPH_PRX_CPX_XCEP_HANDL_sTestResult1, _128kHzAssertion, ref StartInd, frequency: "128kHz", checkEchoData: true);
                // Returning here still runs the finally block, so all three subtest results are
                // rolled up even when an assertion is missing.
                if (!chkRes) return retVal;
                chkRes = ObjComm.obj_MPPhelper.CheckForAssertionStatus(MPH_PRX_CPX_XCEP_HANDL_sTestResult1, _360kHzAssertion, ref StartInd, frequency: "360kHz", checkEchoData: true);
                if (!chkRes) return retVal;
                #endregion --- Verify Test setup insertion of 128 KHz and 360KHz Assertion ---

                List<QIMsg> TempDatacap;

                // Both bounds are exclusive: with StartInd 40 and EndInd 900, messages 41 through
                // 899 are kept.
                TempDatacap= qIvalidationhelper.qIMsgs.FindAll(x => x.iMsgInd > StartInd && x.iMsgInd < EndInd);

                
                if (TempDatacap != null && TempDatacap.Count > 0)
                {
                    #region --- Update message Start Index based on captured data and get tdelay based on PCH and assetions messages in Step 1 ---
                    // Re-anchors to the first kept message, so later searches start inside the
                    // window instead of at the assertion index.
                    StartInd = TempDatacap.First().iMsgInd;
                    // To Calculate tDelay First find last PCH packets index
                    LastPCHPkt = TempDatacap.FindLast(x => x.msgType == MsgType.Power_Control_Hold);
                    // When a PCH packet exists, this also moves StartInd to that packet, so the
                    // XCE count below starts there.
                    int Tdelay = Step_2_3_UpdatetDelayValue(testobj: MPH_PRX_CPX_XCEP_HANDL_sTestResult1, StInd: ref StartInd);
                    #endregion --- Update message Start Index based on captured data and get tdelay based on PCH and assetions messages in Step 1 ---

                    #region --- verify XCE packets from Start Index ---
                    // Fewer than 100 XCE packets leaves chkRes false, and the timing subtest is
                    // never evaluated.
                    chkRes = ObjComm.obj_MPPhelper.VerifyPktCntWithMsgType(testResultObj: MPH_PRX_CPX_XCEP_HANDL_sTestResult2, msgs: TempDatacap,
                                        filterPkts: out XcePackets, StInd: StartInd, EndInd: EndInd, MType: MsgType.Extended_Control_Error, MinPktCount: 100);
                    #endregion --- verify XCE packets from Start Index ---

                    #region --- Using the captured XCE packets, calulate the time between two packets ---
                    if (chkRes)
                    {
                        CalculateTimeInterval(testobj: MPH_PRX_CPX_XCEP_HANDL_sTestResult3, XceMsgs: XcePackets, AllQimsgs: TempDatacap, Tdelay: Tdelay);
                    }
                    #endregion --- Using the captured XCE packets, calulate the time between two packets ---
                }
                else
                {
                    // Only the main result is marked here. The subtests stay as created and are
                    // still rolled up in the finally block.
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("[INC]:Couldn't capture the packets", -1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown. The finally block still merges whatever
                // subtest states were reached.
                FWAppObj.FWHost.WriteToDebugLogger(FWMainForm.DebugMode, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(maintestobj: testobj, subtestobj: new List<QITestResult> { MPH_PRX_CPX_XCEP_HANDL_sTestResult1, MPH_PRX_CPX_XCEP_HANDL_sTestResult2, MPH_PRX_CPX_XCEP_HANDL_sTestResult3 });
            }
            return retVal;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }

        /// <summary>
        /// Function to update teh delay value based on PCH Request and assertion (if the PCH req is not received)
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="StInd"></param>
        /// <returns></returns>
        private int Step_2_3_UpdatetDelayValue(QITestResult testobj, ref int StInd)
        {
            #region --- Initialization of First subTest res---
            // This is reached only after both assertion checks succeeded, so the first subtest
            // starts as PASS before tdelay is reported into it.
            testobj.UpdateTestResult(TestResult.PASS);
            #endregion --- Initialization of First subTest res---

            #region --- Get the last PCH and update tDelay value ---
            int tDelay;
            if (LastPCHPkt != null)
            {
                StInd = LastPCHPkt.iMsgInd;
                // The PingDelay element of the last PCH packet becomes tdelay, reported in
                // milliseconds.
                QIMsgElement msgEle = ObjComm.obj_MPPhelper.GetQIdecodedElement(LastPCHPkt.iMsgElements, MsgDecodedEnum.PingDelay);
                tDelay = msgEle.ParamValue;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, LastPCHPkt, string.Format("Based on last received PCH packet tdelay = {0}ms", tDelay));
            }
            else
            {
                // Used when no PCH packet lies in the window. It gives an expected delay of 5 + 24
                // + 19 = 48 ms.
                tDelay = 5;
                testobj.UpdateTestDesc("PCH packet is not received, tdelay = 5ms", -1);
            }
            #endregion --- Get the last PCH and update tDelay value ---

            return tDelay;
        }
        /// <summary>
        /// To calculate the Xce response time interval
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="XceMsgs"></param>
        /// <param name="AllQimsgs"></param>
        /// <param name="Tdelay"></param>
        private void CalculateTimeInterval(QITestResult testobj, List<QIMsg> XceMsgs, List<QIMsg> AllQimsgs, int Tdelay)
        {
            // Sentinels, so the first measured gap replaces both. They keep these values if no ASK
            // response is ever found.
            double MinTime = Int32.MaxValue, MaxTime = Int32.MinValue;
            int passCount = 0, failCount = 0;
            QIMsg MinTimePkt = null, MaxTimePkt = null;
            double TimeDiffr = 0;
            // Example: tdelay 10 ms gives 10 + 24 + 19 = 53 ms, and any measured gap below that
            // counts as a failure.
            int ExpectedDelay = Tdelay + 24 + 19;
            int TotalXcePktToCapture = XceMsgs.Count;
            // Only the first 100 XCE packets are timed, even when more were captured.
            if (XceMsgs.Count > 100) TotalXcePktToCapture = 100;
            for (int cnt = 0; cnt < TotalXcePktToCapture; cnt++)
            {
                // Takes the first ASK packet, in list order, whose index comes after this XCE,
                // regardless of what lies between them.
                QIMsg Response = AllQimsgs.Find(x => x.msgCategory == MsgCategory.ASK_PACKET && x.iMsgInd > XceMsgs[cnt].iMsgInd);
                if (Response != null)
                {
                    // Times are in seconds, so the gap is scaled to milliseconds. An XCE stopping
                    // at 2.000 s and an ASK starting at 2.060 s give 60 ms, which passes against
                    // 53 ms.
                    TimeDiffr = (Response.dStartTime - XceMsgs[cnt].dStopTime) * 1000;
                    if (MinTime > TimeDiffr)
                    {
                        MinTime = TimeDiffr;
                        MinTimePkt = XceMsgs[cnt];
                    }
                    if (MaxTime < TimeDiffr)
                    {
                        MaxTime = TimeDiffr;
                        MaxTimePkt = XceMsgs[cnt];
                    }
                    if (TimeDiffr < ExpectedDelay) failCount++;
                    else passCount++;
                }
                else
                {
                    // The loop carries on after a missing response. UpdateTestResult sets the
                    // verdict again afterwards, so this INCOMPLETE remains only when no gap was
                    // measured at all.
                    testobj.UpdateTestResult(TestResult.INCOMPLETE);
                    testobj.UpdateTestDesc("[INC]:PRx failed to send ASK Packet after XCE packet at " + StaticHelpers.FormatTime(XceMsgs[cnt].dStartTime, Units.SECONDS), -1);
                }
            }

            // Records the smallest gap as the reported measurement, stamped with the stop time of
            // the XCE that produced it.
            testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.InterXceResponseTime, MinTimePkt.dStopTime, MinTime, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
            UpdateTestResult(testobj, MinTime, MaxTime, passCount, failCount, MinTimePkt, MaxTimePkt, ExpectedDelay);
        }
        /// <summary>
        /// Sets the third subtest's verdict from the counts: any failure gives FAIL, no
        /// measurements give INCOMPLETE, otherwise PASS. Min/max details are added only when both
        /// extreme packets exist.
        /// </summary>
        private void UpdateTestResult(QITestResult testobj, double MinTime, double MaxTime, int passCount, int failCount, QIMsg MinTimePkt, QIMsg MaxTimePkt, int ExpectedDelay)
        {
            if (failCount > 0)
            {
                testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc(string.Format("[FAIL]: {0}, Pass: {1} of time intervals measured (tdelay + tcontrol + txce_responsetimeout) is not ", failCount, passCount) +
                    string.Format(">= (tdelay + 24 + 19) {0}ms", ExpectedDelay), -1);
            }
            else if (passCount == 0 && failCount == 0)
            {
                testobj.UpdateTestResult(TestResult.INCOMPLETE);
            }
            else
            {
                testobj.UpdateTestResult(TestResult.PASS);
                testobj.UpdateTestDesc("All measured time intervals satisfy tdelay + tcontrol + txce_responsetimeout " + string.Format(">= (tdelay + 24 + 19) {0}ms", ExpectedDelay), -1);
            }
            if (MinTimePkt != null && MaxTimePkt != null)
            {
                testobj.UpdateTestDesc(string.Format("Obtained min time: {0:#0.###}ms [startTime: ", MinTime) + StaticHelpers.FormatTime(MinTimePkt.dStartTime, Units.SECONDS) + "] "
                    + string.Format("and max time: {0:#0.###}ms [startTime: {1}]", MaxTime, StaticHelpers.FormatTime(MaxTimePkt.dStartTime, Units.SECONDS)), -1);
                // Links the result to the XCE with the shortest gap, the one nearest the limit.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, MinTimePkt);
            }
        }
    }
}
