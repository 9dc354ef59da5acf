/*
 * Checks the spacing between consecutive extended control error (XCE) packets during power
 * transfer. ExecuteTestcase captures the messages once, and ValidateTest reads them back. After
 * the 128kHz and 360kHz assertions are confirmed, VerifyPktCntWithMsgTypeandCloak searches the
 * capture after them for at least 100 XCE packets. Up to 100 start-to-start intervals between
 * adjacent XCE packets are then measured, and any interval over 1000 ms counts as a failure. The
 * second subtest fails only when failures exceed 5% of the measured intervals.
 */
using System;
using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;
using WelvoTra.MPP_Development;
using System.Linq;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Power_Transfer_Phase
{
    public class MPP_PRX_CPX_POW_XCEP_INTERVAL : TCExecutionAbstract
    {
        /// <summary>
        /// Filled through the out parameter of VerifyPktCntWithMsgTypeandCloak. The interval loop
        /// skips any adjacent pair in it where either message is not an XCE.
        /// </summary>
        List<QIMsg> XcePacketswithCloak = null;
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;

        public MPP_PRX_CPX_POW_XCEP_INTERVAL()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // Clears a shared static flag on MPP_Helper at construction, which affects any later
            // reader of expPhaseValParam.
            MPP_Helper.expPhaseValParam.valXCEOrPLA = false;
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId);
            // The wait window grows with the number of selected test cases.
            int WaitValidationTimeOut = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                CoilType testCoilType = CoilType.PTU_DetectFromPRx;
                ObjComm.startTestCase_MPP(subTestNumber: 1, subTestNumberExt: MPP_Helper.subTestId, MPPphase: MPP_TestCase_Phase_TPT.power_transfer_phase, notApplicableState: true);
                ObjComm.waitforvalidMsgs(iInitTimeoutSecs: 10,
                            iEstTimeSecs: WaitValidationTimeOut,
                            iPrevIndex: ObjComm.iFWmsupdateCount, statusmsgdatalst: new StatusMessage(new List<StatusMessageElement>(), 0));
                // ValidateTest passes this single helper on as element 0.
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
            // Only ExecuteTestcase fills this list, so ValidateTest must run after it.
            if (qIvalidationhelpers.Count > 0) // if all SubTest are captured.
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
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
            QITestResult MP_XCEP_INTRVL_sTestResult1 = new QITestResult("Verify XCE packets", 1);
            QITestResult MP_XCEP_INTRVL_sTestResult2 = new QITestResult("Verify timings between XCE's (txce_interval)", 2);

            try
            {
                #region --- Verify Test setup insertion of 128 KHz and 360KHz Assertion ---

                _128kHzAssertion = qIvalidationhelper.tcParams._128kHzAssertion;
                _360kHzAssertion = qIvalidationhelper.tcParams._360kHzAssertion;
                int StartInd = 0;
                int EndInd = qIvalidationhelper.tcParams.TestStopInd;
                bool chkRes = false;
                // StartInd is passed by reference, so the 360kHz check continues from where the
                // 128kHz check left it. Both checks report into the first subtest, which also
                // receives the packet-count result.
                chkRes = ObjComm.obj_MPPhelper.CheckForAssertionStatus(MP_XCEP_INTRVL_sTestResult1, _128kHzAssertion, ref StartInd, frequency: "128kHz", checkEchoData: true);
                // Early returns still run the finally block, so both subtests are rolled up into
                // testobj.
                if (!chkRes) return retVal;
                chkRes = ObjComm.obj_MPPhelper.CheckForAssertionStatus(MP_XCEP_INTRVL_sTestResult1, _360kHzAssertion, ref StartInd, frequency: "360kHz", checkEchoData: true);
                if (!chkRes) return retVal;
                #endregion --- Verify Test setup insertion of 128 KHz and 360KHz Assertion ---

                #region --- Check for at least no of XCE's to compare ---
                // Only a lower bound is applied here; EndInd goes to the count check instead.
                List<QIMsg> tempDatacap = qIvalidationhelper.qIMsgs.FindAll(x => x.iMsgInd > StartInd);
                if (tempDatacap.Count > 0)
                {
                    // Re-anchors to the first message after the assertions.
                    StartInd = tempDatacap.First().iMsgInd;

                    #region --- Check for Min 100 XCE with clock ---
                    // Needs at least 100 XCE packets; otherwise the interval subtest stays as
                    // created.
                    chkRes = ObjComm.obj_MPPhelper.VerifyPktCntWithMsgTypeandCloak(testResultObj: MP_XCEP_INTRVL_sTestResult1, msgs: tempDatacap,
                                        filterPkts: out XcePacketswithCloak, StInd: StartInd, EndInd: EndInd, MType: MsgType.Extended_Control_Error, MinPktCount: 100);
                    #endregion --- Check for Min 100 XCE with clock ---

                    #region --- Using the captured XCE packets, calulate the time between two packets ---
                    if (chkRes)
                    {
                        CalculateTimeInterval(testobj: MP_XCEP_INTRVL_sTestResult2, xcePktswithCloak: XcePacketswithCloak, AllQimsgs: tempDatacap);
                    }
                    #endregion --- Using the captured XCE packets, calulate the time between two packets ---
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("[INC]:Couldn't capture the packets", -1);
                }
                #endregion --- Check for at least no fo XCE's to compare ---

            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown. The finally block still merges both
                // subtests.
                FWAppObj.FWHost.WriteToDebugLogger(FWMainForm.DebugMode, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(maintestobj: testobj, subtestobj: new List<QITestResult> { MP_XCEP_INTRVL_sTestResult1, MP_XCEP_INTRVL_sTestResult2 });
            }
            return retVal;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }

        private void CalculateTimeInterval(QITestResult testobj, List<QIMsg> xcePktswithCloak, List<QIMsg> AllQimsgs)
        {
            int passCount = 0, failCount = 0;
            double MinTime = Int32.MaxValue, MaxTime = Int32.MinValue;

            QIMsg MinTimePkt = null, MaxTimePkt = null;
            int count = 0;
            // At least two packets are needed to form one interval.
            if (xcePktswithCloak.Count > 1)
            {
                for (int cnt = 0; cnt < xcePktswithCloak.Count - 1; cnt++)
                {
                    QIMsg pkt1 = xcePktswithCloak[cnt];
                    QIMsg pkt2 = xcePktswithCloak[cnt + 1];
                    // Pairs that involve any other message type are skipped and do not count
                    // toward the 100.
                    if ((pkt1.msgType != MsgType.Extended_Control_Error) ||
                        (pkt2.msgType != MsgType.Extended_Control_Error)) continue;

                    // Start times are in seconds. Starts at 1.200 s and 1.450 s give 250 ms, which
                    // passes; starts 1.2 s apart give 1200 ms, which fails.
                    double timeDifr = (pkt2.dStartTime - pkt1.dStartTime) * 1000;

                    if (MinTime > timeDifr)
                    {
                        MinTime = timeDifr;
                        // The first packet of the pair is kept as the one that produced the
                        // extreme interval.
                        MinTimePkt = xcePktswithCloak[cnt];
                    }
                    if (MaxTime < timeDifr)
                    {
                        MaxTime = timeDifr;
                        MaxTimePkt = xcePktswithCloak[cnt];
                    }
                    if (timeDifr > 1000) failCount++;
                    else passCount++;
                    count++;
                    // Stops after 100 measured intervals, so any further packets are ignored.
                    if (count == 100)
                    {
                        break;
                    }
                }
                #region --- this Subtest is not worth to check, so can be removed ---
                // UpdateTestResult below sets the verdict again in every branch, so only the
                // description added here remains of this case.
                if (count < 100)
                {
                    // Reports the start time of the last XCE in the list.
                    QIMsg qIMsg1 = xcePktswithCloak.LastOrDefault(x => x.msgType == MsgType.Extended_Control_Error);
                    testobj.UpdateTestResult(TestResult.INCOMPLETE);
                    testobj.UpdateTestDesc("[INC]:PRx failed to send XCE Packet after XCE packet at " + StaticHelpers.FormatTime(qIMsg1.dStartTime, Units.SECONDS), -1);
                }
                #endregion --- this Subtest is not worth to check, so can be removed ---
                UpdateTestResult(testobj, passCount, failCount, MinTime, MaxTime, MinTimePkt, MaxTimePkt);
            }
            else
            {
                testobj.UpdateTestResult(TestResult.INCOMPLETE);
                testobj.UpdateTestDesc("[INC]:Couldn't capture XCE messages", -1);
            }
        }
        private void UpdateTestResult(QITestResult testobj, int passCount, int failCount, double MinTime, double MaxTime, QIMsg MinTimePkt, QIMsg MaxTimePkt)
        {
            // The verdict depends on the share of failures. With 100 intervals, 5 failures is
            // exactly 5% and passes, while 6 failures fail.
            if (failCount > 0)
            {
                // The pass share, used only for the measurement below; 94 passes out of 100 are
                // recorded as 94 percent.
                double val1 = (double)passCount / (passCount + failCount);
                if ((double)failCount / (passCount + failCount) > 0.05)
                {
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("[FAIL]:More than 5% of measured txce_interval > 1000ms", -1);
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.PASS);
                    testobj.UpdateTestDesc("95% of measured txce_interval <= 1000ms", -1);
                }
                // The percentage measurement is recorded only when at least one interval failed.
                testCase.m_MeasurementObj.Add(item: ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.AverageXceIntervalPercentage, 0, val1 * 100, Measurement_Unit.Percentage, Measurement_Unit_Prefix.None));
            }
            else
            {
                // Zero failures gives PASS, whatever the number of measured intervals.
                testobj.UpdateTestResult(TestResult.PASS);
                testobj.UpdateTestDesc("100% of measured txce_interval <= 1000ms", -1);
            }
            if (MaxTimePkt != null && MinTimePkt != null)
            {
                testobj.UpdateTestDesc(string.Format("Obtained min time: {0:#0.###}ms [startTime : {1}] ", MinTime, StaticHelpers.FormatTime(MinTimePkt.dStartTime, Units.milliSeconds))
                    + string.Format("and max time: {0:#0.###}ms [startTime : {1}] ", MaxTime, StaticHelpers.FormatTime(MaxTimePkt.dStartTime, Units.milliSeconds)), -1);
                // Links the result to the packet that starts the longest interval.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, MaxTimePkt);
            }
        }
    }
}
