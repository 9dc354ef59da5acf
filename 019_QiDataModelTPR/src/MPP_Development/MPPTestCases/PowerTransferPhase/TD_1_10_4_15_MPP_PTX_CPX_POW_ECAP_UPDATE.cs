/*
 * Runs one test case on the CPX coil and then grades the capture. It checks the target load, then
 * the offset applied afterwards, then the ATN replies to control error packets. It also times the
 * ACK to the following DSR poll and checks control error after the power reduction.
 * ExecuteTestcase must run first, because it stores the captured messages that ValidateTest reads
 * from element 0 of qIvalidationhelpers. ValidateSubtest anchors every search on message indices:
 * the 10000 load assertion, then the first offset assertion, then the ATN replies. A missing
 * anchor records FAIL_CANNOT_EVALUATE, and the checks that depend on it are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using TelroTra;
using PelvoTec;
using TelroTraTPR;
using LordeLix;
using PacketModuleLib;
using QiDataResultsModel;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{
    public class TD_1_10_4_15_MPP_PTX_CPX_POW_ECAP_UPDATE : iTestCase
    {
        #region private members
        /// <summary>
        /// Shared by execution and validation. The packet and phase lookups go through
        /// obj_MPPhelper on this object.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Holds one helper per captured run. Only the first entry is validated.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region public members and properties

        public QiDataResultsModel.TestCaseDetails testCase
        {
            set { testObj = value; }
            get { return testObj; }
        }
        public QI_TesterCommCfg ObjComm
        {
            set { m_ObjComm = value; }
            get { return m_ObjComm; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            set { _qivalidation = value; }
            get { return _qivalidation; }
        }
        #endregion
        #region constructor
        /// <summary>
        /// The list is created here so ExecuteTestcase can add to it without checking for null.
        /// </summary>
        public TD_1_10_4_15_MPP_PTX_CPX_POW_ECAP_UPDATE()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // The service is started and stopped even when the test is unselected. No helper is
            // added then, which makes ValidateTest report FAIL_CANNOT_EVALUATE.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType subtest_coil = CoilType.X9_MPP_CPX;
                // 15 matches the test number in the class name. The boolean flags are passed
                // through as they are.
                ObjComm.startTestCase_MPP(15, subtest_coil, MPP_TestCase_Phase.MPP_PTX_POWER_TRANSFER_PHASE,
                    true, true);

                #region wait for user to update coil
                // The two prompts come in order: insert the coil by hand, then place the tester on
                // the CPX coil.
                ObjComm.Pol_UserInteractions(TestAction.INSERT_COIL_BY_HAND, CoilType.NONE);
                ObjComm.Pol_UserInteractions(TestAction.PLACE_TESTER_CPX, subtest_coil);
                #endregion

                #region wait for messages
                // The snapshot below is taken only after this wait returns.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage());

                // The captured messages are tagged with MPP_MIN_PTX and the coil in use.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                ComplianceSubtestEnum.MPP_MIN_PTX, subtest_coil));
                #endregion
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }

        public bool ValidateTest()
        {
            bool retValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubtest adds its sub-results to TestResultObject. The object's own
                // TestResult is then re-applied.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_CANNOT_EVALUATE);
                // Reached when no capture was stored, for example when the test was not selected.
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
            }
            return retValue;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retValue = false;
            //initialize test results
            QITestResult testResultPower = new QITestResult("TD_1_10_4_15 : Verify power transfer phase", 1);
            // Each result is added only when its branch is reached. testResultPower appears only
            // when the 360 kHz phase is missing.
            QITestResult testResultTargetLoad = new QITestResult("TD_1_10_4_15 : Verify target load", 2);
            QITestResult testResultOffset = new QITestResult("TD_1_10_4_15 : Verify Offset value", 2);
            QITestResult testResultAtn = new QITestResult("TD_1_10_4_15 : Verify ATN response for PLA packet", 2);
            QITestResult testResultTCAPupdate = new QITestResult("TD_1_10_4_15 : Verify tcapupdate timing", 2);
            // Unlike the others, this result is built without the numeric second argument.
            QITestResult testResultTargetLoadAfterPrect = new QITestResult("TD_1_10_4_15 : Verify Target load after Prect reduced to 50%");

            try
            {
                #region SSP_360_PT phase

                // Null means no power transfer phase carried the 360 kHz ping. That case is
                // reported by the final else.
                QIPhaseControl qIPhase_360_PT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase,
                    ExpectedmsginPhase: MsgType.SSP_PROP_360KHzPingFreq_PTx);
                #endregion

                //Verify Power transfer phase
                if (qIPhase_360_PT != null)
                {
                    #region check for power stability and target load
                    // The anchor for everything below is the first APEC task assertion in CP mode
                    // whose EloadValue is exactly 10000. Any other load value is not matched.
                    AssersionMsg msgload10W = QiPktData.FWassersionMsgs.Find(x => x.pheripheralSet == HW_PheripheralSet.APEC_Task
                                                                                 && x.eloadMode == EloadMode.CP_Mode
                                                                                 && x.EloadValue == 10000);
                    if (msgload10W != null)
                    {
                        double targetPowerRecieved = 0, lowerlimit = 0, upperlimit = 0;
                        // This is the first ideal XCE assertion after the load. It marks where the
                        // stable measurement is taken.
                        AssersionMsg xce_ideal = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.PROP_IDEAL_XCE_EVENT && x.iMsgInd > msgload10W.iMsgInd);
                        #region calculate power using all XCe packet
                        if (xce_ideal != null)
                        {
                            double pwWHvalue = 0, dStartTime = 0, dStopTime = 0;
                            // The XCE packet preceding the ideal assertion gives the start time
                            // for the power reading.
                            QIMsg loadRampEndPkt = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(qIPhase_360_PT.qIMsgs, xce_ideal);
                            if (loadRampEndPkt != null)
                            {
                                #region calculate peak power
                                // targetPowerRecieved is the graded value. pwWHvalue serves only
                                // as the length of the mapped window that starts at StartTime.
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(loadRampEndPkt.dStartTime,
                                    out dStartTime, out dStopTime, out targetPowerRecieved, out double StartTime, out pwWHvalue);

                                #endregion

                                #region check for tolerance limit
                                // The arguments 10 and 5 are passed for the tolerance. Both
                                // returned limits are used.
                                ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(10, 5, out lowerlimit, out upperlimit);

                                // The value must lie strictly between the two limits. A value
                                // equal to either limit, or outside them, gives
                                // FAIL_CANNOT_EVALUATE.
                                testResultTargetLoad.UpdateTestResult(targetPowerRecieved > lowerlimit && targetPowerRecieved < upperlimit ? TestResult.PASS : TestResult.FAIL_CANNOT_EVALUATE);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResultTargetLoad, loadRampEndPkt.GlobalPktIndex, StartTime, StartTime + pwWHvalue,
                                         (testResultTargetLoad.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " +
                                         StaticHelpers.FormatTime(StartTime, Units.MICRO));
                                #endregion
                            }
                            else
                            {
                                testResultTargetLoad.UpdateTestDesc("Stable XCE packet was not found after applying load, verify setup and rerun");
                                testResultTargetLoad.UpdateTestResult(TestResult.FAIL_CANNOT_EVALUATE);
                            }
                        }
                        else
                        {
                            testResultTargetLoad.UpdateTestDesc("Power not stabilize, verify setup and rerun");
                            testResultTargetLoad.UpdateTestResult(TestResult.FAIL_CANNOT_EVALUATE);
                        }
                        // Added once on every path inside this branch, whether it was measured,
                        // not measurable, or unstable.
                        testobj.AddTest(testResultTargetLoad);
                        #endregion

                        #region chek for offset value
                        // The first offset assertion must equal this value exactly, and the
                        // description reports both values in mw.
                        double exp_offset = -669;
                        // Collects every offset assertion after the load. The first one is graded
                        // and starts the PRC_ERR search. The last one starts the search after the
                        // power reduction.
                        var fod_offset = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > msgload10W.iMsgInd && x.msgType == MsgType.ASSERT_APPLY_REMOVE_OFFSET);
                        if (fod_offset.Count > 0)
                        {
                            testResultOffset.UpdateTestResult(fod_offset.First().offsetApplied == exp_offset ? TestResult.PASS : TestResult.FAIL);
                            testResultOffset.UpdateTestDesc(string.Format("TPR sent PLA Received power {0}mw offset, expected offset {1}mw", fod_offset[0].offsetApplied, exp_offset));
                            // The first message after the offset assertion in the whole capture is
                            // mapped, not just a message within the phase. If there is none, the
                            // result is added without a mapping.
                            QIMsg offsetPkt = QiPktData.qIMsgs.Find(x => x.iMsgInd > fod_offset.First().iMsgInd);
                            if (offsetPkt != null)
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResultOffset, offsetPkt, "");
                            testobj.AddTest(testResultOffset);

                            #region check for tcapupdate packet
                            // Only PRC_ERR packets inside the 360 kHz phase that come after the
                            // first offset assertion are checked for ATN replies.
                            var tcapupdateCount = qIPhase_360_PT.qIMsgs.FindAll(x => x.iMsgInd > fod_offset[0].iMsgInd && x.msgType == MsgType.PRC_ERR);
                            if (tcapupdateCount.Count > 0)
                            {
                                bool isatnreceived = false;
                                QIMsg atnmsg = null;
                                List<QIMsg> atncount = new List<QIMsg>();

                                foreach (QIMsg msg in tcapupdateCount)
                                {
                                    // Each PRC_ERR is matched to its reply. Only
                                    // ATN_RESPONSE_PRC_ERR counts, and other replies are skipped
                                    // silently.
                                    atnmsg = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_360_PT.qIMsgs, msg, MsgDecodedEnum.ACK_REQUESTED);
                                    if (atnmsg != null && atnmsg.msgType == MsgType.ATN_RESPONSE_PRC_ERR)
                                    {
                                        // Only the first ATN is mapped to the result. Every ATN
                                        // keeps it at PASS and is collected in capture order.
                                        if (!isatnreceived)
                                        {
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResultAtn,
                                atnmsg, "ATN response received from PTx at " + StaticHelpers.FormatTime(atnmsg.dStartTime, Units.MICRO) + ".");
                                            isatnreceived = true;

                                        }
                                        testResultAtn.UpdateTestResult(TestResult.PASS);
                                        atncount.Add(atnmsg);
                                    }

                                }
                                if (isatnreceived)
                                {
                                    bool isDsrFound = false;
                                    testobj.AddTest(testResultAtn);
                                    #region check for timing difference
                                    QIMsg DSRack_resp = null;
                                    // Reversing the list makes the latest ATN the first one
                                    // examined. The first pair that yields an ACK_DSR ends the
                                    // search.
                                    atncount.Reverse();
                                    foreach (QIMsg msg in atncount)
                                    {
                                        // The DSR poll must fall within three message indices
                                        // after the ATN. For example, an ATN at 40 accepts a poll
                                        // at 41, 42 or 43.
                                        QIMsg DSR_poll = QiPktData.qIMsgs.Find(x => x.iMsgInd > msg.iMsgInd && x.msgType == MsgType.PowerTransferPhaseControlTransfer && x.iMsgInd <= msg.iMsgInd + 3);
                                        if (DSR_poll != null)
                                        {
                                            // If a 360 kHz ping lies between the ATN and the poll,
                                            // the pair is rejected and the next earlier ATN is
                                            // tried.
                                            QIMsg dsr_atn = QiPktData.qIMsgs.Find(x => x.iMsgInd > msg.iMsgInd && x.iMsgInd < DSR_poll.iMsgInd && x.msgType == AppFrameWork.MsgType.SSP_PROP_360KHzPingFreq_PTx);
                                            if (dsr_atn == null)
                                            {
                                                // This is set once a poll passes the ping check,
                                                // even if its reply turns out not to be ACK_DSR.
                                                isDsrFound = true;
                                                DSRack_resp = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_360_PT.qIMsgs, DSR_poll, MsgDecodedEnum.ACK_REQUESTED);
                                                if (DSRack_resp != null && DSRack_resp.msgType == MsgType.ACK_DSR)
                                                {
                                                    // The response time runs from the ATN's stop to the
                                                    // ACK's start, and a value of at most 1 passes. For
                                                    // example, 5.200 and 5.950 give 0.75, which passes.
                                                    double timeResp = DSRack_resp.dStartTime - msg.dStopTime;
                                                    testResultTCAPupdate.UpdateTestResult(timeResp <= 1 ? TestResult.PASS : TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResultTCAPupdate,
                                                        msg.GlobalPktIndex, msg.dStopTime, DSRack_resp.dStartTime,
                                                        "Measured tcapupdate timing is " + StaticHelpers.FormatTime(timeResp, Units.MICRO) + ".");
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    #endregion

                                    // NA here means no ATN and poll pair produced an ACK_DSR. If a
                                    // DSR poll was found, the result is FAIL with the ECAP text.
                                    // If none was found, it is FAIL_CANNOT_EVALUATE with the DSR
                                    // text.
                                    if (testResultTCAPupdate.TestResult == TestResult.NA)
                                    {
                                        testResultTCAPupdate.UpdateTestResult(isDsrFound ? TestResult.FAIL : TestResult.FAIL_CANNOT_EVALUATE);
                                        testResultTCAPupdate.UpdateTestDesc((testResultTCAPupdate.TestResult == TestResult.FAIL_CANNOT_EVALUATE ? "DSR packet" : "PTx ECAP") + " packet was not found, verify setup and rerun");

                                    }
                                    testobj.AddTest(testResultTCAPupdate);
                                    // The power-reduction check runs only when the timing was
                                    // actually measured, whether it passed or failed.
                                    if (testResultTCAPupdate.TestResult == TestResult.PASS || testResultTCAPupdate.TestResult == TestResult.FAIL)
                                    {
                                        // Searches PRC_ERR packets across the whole capture after
                                        // the last offset assertion. At least two are needed.
                                        var atn = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > fod_offset[fod_offset.Count - 1].iMsgInd && x.msgType == MsgType.PRC_ERR);
                                        if (atn.Count > 1)
                                        {
                                            // The second such packet's decoded PRC_CTRL_ERR is
                                            // graded. Below 5.0 passes, so 3.2 passes while
                                            // exactly 5.0 gives FAIL_CANNOT_EVALUATE.
                                            double prectrlerrval = atn[1].iMsgElements.GetMsgElement(MsgDecodedEnum.PRC_CTRL_ERR).DecodedVal;
                                            testResultTargetLoadAfterPrect.UpdateTestResult(prectrlerrval < 5.0 ? TestResult.PASS : TestResult.FAIL_CANNOT_EVALUATE);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResultTargetLoadAfterPrect, atn[1],
                                                string.Format("{0} {1}W, Expected: 50% of target load",
                                                (testResultTargetLoadAfterPrect.TestResult == TestResult.PASS ? "TPR dialed down 50% of target load" :
                                                "TPR unable to dial down 50 % of target load"), prectrlerrval));
                                        }
                                        else
                                        {
                                            testResultTargetLoadAfterPrect.UpdateTestDesc("Unable to measure target load after offset applied");
                                            testResultTargetLoadAfterPrect.UpdateTestResult(TestResult.FAIL_CANNOT_EVALUATE);
                                        }
                                        testobj.AddTest(testResultTargetLoadAfterPrect);
                                    }
                                }
                                else
                                {
                                    // PRC_ERR packets were present, but none was answered with an
                                    // ATN.
                                    testResultAtn.UpdateTestResult(TestResult.FAIL_CANNOT_EVALUATE);
                                    testResultAtn.UpdateTestDesc("BSUT did not respond with ATN for PLA packet, verify setup and rerun.");
                                    testobj.AddTest(testResultAtn);
                                }

                            }
                            else
                            {
                                // No PRC_ERR packet followed the offset in this phase, so no ATN
                                // could be requested.
                                testResultAtn.UpdateTestDesc("ATN response was not found after applying offset, verify setup and rerun.");
                                testResultAtn.UpdateTestResult(TestResult.FAIL_CANNOT_EVALUATE);
                                testobj.AddTest(testResultAtn);
                            }


                            #endregion
                        }
                        else
                        {
                            testResultOffset.UpdateTestResult(TestResult.FAIL_CANNOT_EVALUATE);
                            // No offset assertion followed the load, so neither the ATN checks nor
                            // the timing checks run.
                            testResultOffset.UpdateTestDesc("Offset was not applied, verify setup and rerun.");
                            testobj.AddTest(testResultOffset);
                        }
                        #endregion
                    }
                    else
                    {
                        testResultTargetLoad.UpdateTestResult(TestResult.FAIL_CANNOT_EVALUATE);
                        // Without the 10000 load assertion, none of the later checks have an
                        // anchor.
                        testResultTargetLoad.UpdateTestDesc("Target load was not applied, verify setup and rerun.");
                        testobj.AddTest(testResultTargetLoad);
                    }
                    #endregion
                }
                else
                {
                    testResultPower.UpdateTestResult(TestResult.FAIL_CANNOT_EVALUATE);
                    // Only this result is added when the 360 kHz phase is absent.
                    testResultPower.UpdateTestDesc("BSUT did not enter power transfer phase at 360kHz operating frequency, verify setup and rerun.");
                    testobj.AddTest(testResultPower);
                }
            }
            catch (Exception e)
            {
                // Any exception is logged with the test ID. Results already added stay, later ones
                // are never added, and ValidateTest still updates the overall result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateSubtest()" + e);
            }

            // Every path returns false. The verdicts are carried only through testobj.
            return retValue;
        }


    }
}
