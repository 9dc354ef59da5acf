/*
 * Runs the extended power-transfer test against a receiver and grades the captured message log.
 * ExecuteTestcase captures the messages as one QIvalidationhelper, and ValidateTest passes the
 * first helper to ValidateSubtest. That method checks the two frequency assertions, then looks for
 * a specific request that no CE status packet follows. Only then does it go on to the load,
 * power-transfer, control stabilisation and PLA loss checks, linked by a moving message index. The
 * finally block reports either the cloak result alone or the other three results, never all four.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using ElteNor;

namespace WelvoTra
{
    namespace MPP_Development.MPPTestcases.FOD_Requirements.In_Power_transfer_test
    {
        public class TD_1_12_2_5_MPP_PRX_FOD_RESPONSE_VALID_DEVICE_EXT_SS : iTestCase
        {
            #region Variables
            /// <summary>
            /// Tester communication object from GetTesterCommCfgObject; service control, capture
            /// and the obj_MPPhelper checks all go through it.
            /// </summary>
            private QI_TesterCommCfg m_ObjComm = null;
            private QiDataResultsModel.TestCaseDetails testObj = null;
            /// <summary>
            /// Validation helpers added by ExecuteTestcase; only the first is graded.
            /// </summary>
            List<QIvalidationhelper> _qivalidation = null;
            /// <summary>
            /// Both assertions are copied from the helper's tcParams in ValidateSubtest and checked
            /// 128 kHz first.
            /// </summary>
            AppFrameWork.AssersionMsg _128kHzAssertion = null;
            AppFrameWork.AssersionMsg _360kHzAssertion = null;
            #endregion

            #region Properties

            /// <summary>
            /// Must be assigned before ExecuteTestcase or ValidateTest, which read TestId,
            /// TestCaseEnum and TestResultObject from it.
            /// </summary>
            public QiDataResultsModel.TestCaseDetails testCase
            {
                get
                {
                    return testObj;
                }

                set
                {
                    testObj = value;
                }
            }

            public QI_TesterCommCfg ObjComm
            {
                get
                {
                    return m_ObjComm;
                }

                set
                {
                    m_ObjComm = value;
                }
            }
            public List<QIvalidationhelper> qIvalidationhelpers
            {
                get
                {
                    return _qivalidation;
                }

                set
                {
                    _qivalidation = value;
                }
            }

            #endregion


            #region Methods

            /// <summary>
            /// Sets two MPP_Helper flags accessed through the type, so creating this object changes
            /// them for any other code that reads them.
            /// </summary>
            public TD_1_12_2_5_MPP_PRX_FOD_RESPONSE_VALID_DEVICE_EXT_SS()
            {
                m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
                _qivalidation = new List<QIvalidationhelper>();
                MPP_Helper.isMultipleCondition = true;
                MPP_Helper.enableFWAssertion = true;

            }

            /// <summary>
            /// Captures the message log and always returns false; the outcome is recorded through
            /// ValidateTest.
            /// </summary>
            public bool ExecuteTestcase()
            {
                bool retValue = false;

                ObjComm.Start_Service(testCase.TestId);
                CoilType PRxType = CoilType.MP_A13;
                // The wait limit is the per-test constant times the number of selected test cases,
                // for example 3 cases at 60 s give 180 s.
                int Max_PRx_Response_Time = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

                // The sub-test id here is the integer value of the EXT_SS compliance subtest enum.
                ObjComm.startTestCase_MPP((int)ComplianceSubtestEnum.MPPHE_1_12_2_5_FOD_RESPONSE_VALID_EXT_SS, MPP_Helper.subTestId,
                                            MPP_TestCase_Phase_TPT.power_transfer_phase);
                // Waits for valid load characterization messages or the limit, then stores the
                // whole updated list as one helper.
                ObjComm.waitforvalidMsgs((int)MsgType.MAC_REG_ACTIVE_LOAD_CHARACTERIZATION_PROCE1, Max_PRx_Response_Time, ObjComm.iFWmsupdateCount);
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, PRxType));

                ObjComm.Stop_Service(testCase.TestId);

                return retValue;
            }

            /// <summary>
            /// Grades only the first helper; with none, the main result is set to INCOMPLETE.
            /// Returns false either way.
            /// </summary>
            public bool ValidateTest()
            {
                bool retValue = false;

                if (this.qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, this.qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc(Constants_MPP_TPT.FailureMsg_EmptyValidationHelper, -1);
                }
                return retValue;
            }

            /// <summary>
            /// bRetVal is never set, so the method returns false; the outcome is carried by the
            /// step objects.
            /// </summary>
            public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
            {
                bool bRetVal = false;

                QiDataResultsModel.QITestResult itestins1 = new QiDataResultsModel.QITestResult(
                    "Verify Negotiable Load Power configured in Tx ECAP",
                    1);

                QiDataResultsModel.QITestResult itestins2 = new QiDataResultsModel.QITestResult(
                    "Verify control stabilizes",
                    2);

                QiDataResultsModel.QITestResult itestins3 = new QiDataResultsModel.QITestResult(
                    "Verify PFO losses is within range",
                    3);

                QiDataResultsModel.QITestResult itestins4 = new QiDataResultsModel.QITestResult(
                    "Verify PRx enters cloak mode",
                    4);

                // Chooses which results are reported. It is set only when CheckforCloakPkt returns
                // false, and then only itestins4 goes out. Early returns and exceptions before
                // that point report itestins1 to itestins3.
                bool bLowerAssertMsgr = false;
                try
                {
                    int iTemp_outputindex = 0;
                    int iTemp_outputStopindex = QiPktData.tcParams.TestStopInd;
                    // Load fraction for this test case, for example 0.33 for a LOAD_033 case, or
                    // -1 for an unlisted one.
                    double dRequested_ARL_Power = this.GetTargetLoadPower(testCase.TestCaseEnum);

                    // Expected received power: 0.33 with a maximum of 15 gives 4.95, and the -1
                    // fallback gives a negative target.
                    double dPRdev_Rec_power = dRequested_ARL_Power * QIHelper.maxPower_MPTPT;

                    _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                    _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                    bool bStatus = false;

                    // Both checks write to itestins1 and move the index by ref; returning early
                    // still runs the finally block.
                    bStatus = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itestins1, _128kHzAssertion,
                        ref iTemp_outputindex, Constants_MPP_TPT._128kHz, true);

                    if (!bStatus)
                    {
                        return bRetVal;
                    }

                    bStatus = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itestins1, _360kHzAssertion, ref iTemp_outputindex,
                        Constants_MPP_TPT._360kHz, true);
                    if (!bStatus)
                    {
                        return bRetVal;
                    }

                    // The index is passed by value, so the load check that follows starts from the
                    // same point and not after the request packet.
                    bool cloakStatus = CheckforCloakPkt(QiPktData, itestins4, iTemp_outputindex, iTemp_outputStopindex);

                    if (cloakStatus)
                    {
                        bool bIsValidated = false;
                        // Checks the negotiated load against the expected power and moves the
                        // index on by ref.
                        ObjComm.obj_MPPhelper.ValNegoLoadInEacpPkt(ref iTemp_outputindex, iTemp_outputStopindex,
                            QiPktData.allmgs, dPRdev_Rec_power, QIHelper.maxPower_MPTPT,
                            itestins1, out bIsValidated, false, false);

                        if (bIsValidated)
                        {
                            // Looks for an MPP_TRANSFER message in the external condition category
                            // after the load check; its index becomes the start of the
                            // stabilisation search.
                            QIMsg qIMsg1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.MPP_TRANSFER, iTemp_outputindex,
                                iTemp_outputStopindex, false, MsgCategory.EXTERNAL_CONDITION);

                            if (qIMsg1 != null)
                            {
                                iTemp_outputindex = qIMsg1.iMsgInd;
                                itestins1.UpdateTestDesc($"System enterted power transfer phase", -1);

                                int ipktIndex = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(iTemp_outputindex, QiPktData.allmgs,
                                    itestins2, out AssersionMsg assertionmsg, iTemp_outputStopindex);

                                // A result of -1 means control did not stabilise; any other value
                                // is the index to continue from.
                                if (ipktIndex != -1)
                                {
                                    iTemp_outputindex = ipktIndex;
                                    // cloakStatus is reused to hold whether 10 packets were
                                    // counted, and the range check runs only then.
                                    cloakStatus = RecordPLAAndPFOLoss(iTemp_outputindex, iTemp_outputStopindex, QiPktData, itestins3, out double avgPFo);
                                    if (cloakStatus)
                                        VerifyPFORange(avgPFo, itestins3);
                                }
                            }
                            else
                            {
                                itestins1.UpdateTestResult(TestResult.INCOMPLETE);
                                itestins1.UpdateTestDesc($"[INC]:System failed to entert power transfer phase. " +
                                    $"Couldn't capture XCE packet", -1);
                            }
                        }
                    }
                    else
                    {
                        // Without a true cloak result the remaining steps don't run, and only the
                        // cloak step is reported.
                        bLowerAssertMsgr = true;
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged, not rethrown, and the finally block still reports
                    // results.
                    FWAppObj.FWHost.WriteToDebugLogger(
                        AppFrameWork.DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
                }
                finally
                {
                    // The default list holds only the cloak step; it is replaced by the other
                    // three unless bLowerAssertMsgr was set.
                    List<QiDataResultsModel.QITestResult> lst = new List<QiDataResultsModel.QITestResult> { itestins4 };
                    if (!bLowerAssertMsgr)
                    {
                        lst = new List<QiDataResultsModel.QITestResult>() { itestins1, itestins2, itestins3 };
                    }
                    ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, lst);
                }

                return bRetVal;
            }

            /// <summary>
            /// Record clock SRQ/end packet
            /// </summary>
            private bool CheckforCloakPkt(QIvalidationhelper QiPktData, QiDataResultsModel.QITestResult clockPktRec, int StInd, int SpInd)
            {
                // Returns true only when the request packet is found and no MP_STATUS CE packet
                // follows it before SpInd. Finding such a packet marks clockPktRec PASS with its
                // time and returns false. Missing the request marks FAIL.
                bool bCloakmode = false;
                QIMsg qIMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Specific_Request,
                                                            MsgDecodedEnum.ALERT_MFR_NOT_SPECIFIC, 0,
                                                out QIMsgElement qIMsgElement, StInd,
                                                SpInd, true, MsgCategory.EXTERNAL_CONDITION);
                if (qIMsg != null)
                {
                    // StInd is a local copy, so moving it to the request packet leaves the
                    // caller's index unchanged.
                    StInd = qIMsg.iMsgInd;
                    // Strict bounds: packets sitting exactly at StInd or SpInd are not considered.
                    QIMsg _pktData = QiPktData.qIMsgs.Find(x => x.iMsgInd > StInd && x.iMsgInd < SpInd && x.msgType == MsgType.MP_STATUS
                    && x.msgCategory == MsgCategory.CE);

                    if (_pktData == null)
                    {
                        bCloakmode = true;
                    }
                    else
                    {
                        clockPktRec.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(clockPktRec, _pktData, $"PRx enters cloak mode at {_pktData.dStartTime}s");
                    }
                }
                else
                {
                    clockPktRec.UpdateTestResult(TestResult.FAIL);
                    clockPktRec.UpdateTestDesc("[FAIL]:Couldn't capture SRQ/en packet", -1);
                }

                return bCloakmode;
            }

            /// <summary>
            /// Get all PLA packets and record PFO Loss for all of them
            /// </summary>
            public bool RecordPLAAndPFOLoss(int stInd, int spInd, QIvalidationhelper qiPktData,
                 QiDataResultsModel.QITestResult itest3, out double PFOLossAvg)
            {
                PFOLossAvg = 0;
                double prectLossValAvg = 0, pinTxAvg = 0, pinRxTotal = 0, pfoLossTotal = 0;
                bool bPktFoundStatus = false;
                // Selects the MAC_PRU_CONTROL messages strictly between stInd and spInd from
                // qIMsgs.
                List<QIMsg> qIMsgs1 = qiPktData.qIMsgs.FindAll(x => x.iMsgInd > stInd && x.iMsgInd < spInd && x.msgType == MsgType.MAC_PRU_CONTROL) ?? new List<QIMsg>();

                try
                {
                    int pktCount = 0;
                    int pfoCount = 0;

                    // Finding fewer than 10 marks INCOMPLETE up front, but the loop still
                    // processes the packets present and the summary is still written.
                    if (qIMsgs1.Count < 10)
                    {
                        itest3.UpdateTestResult(TestResult.INCOMPLETE);
                        itest3.UpdateTestDesc($"[INC]:Couldn't capture 10 PLA packets. Obtained {qIMsgs1.Count} PLA packets", -1);
                    }
                    else
                    {
                        itest3.UpdateTestDesc($"Received 10 PLA packets", -1);
                    }

                    for (int Pktind = 0; Pktind < qIMsgs1.Count; Pktind++)
                    {
                        int stopInd = spInd;
                        QIMsg qIMsg = qIMsgs1[Pktind];

                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, qIMsg, "");

                        // Only a PRECT element is required for a packet to count toward the 10.
                        QIMsgElement qIMsgElement = qIMsg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.PRECT);
                        if (qIMsgElement != null)
                        {
                            pktCount++;
                            pinRxTotal += qIMsgElement.DecodedVal;
                            int startInd = qIMsg.iMsgInd;
                            // The window ends at the next packet's index, or at spInd for the
                            // last, so each engineering assertion is matched to the packet before
                            // it.
                            if (Pktind + 1 < qIMsgs1.Count) stopInd = qIMsgs1[Pktind + 1].iMsgInd;

                            AssersionMsg ePktData = qiPktData.FWassersionMsgs.Find(x => x.iMsgInd > startInd && x.iMsgInd < stopInd &&
                                x.msgType == MsgType.MPP_ENGINEERING);

                            if (ePktData != null)
                            {
                                double temp = -1.0;
                                (double val, bool status) = ObjComm.obj_MPPhelper.GetAssrtEleDecodedVal(
                                    ePktData.assertionMsgElements, MsgDecodedEnum.MPLA_LOSS);
                                temp = val;
                                if (status)
                                {
                                    pfoLossTotal += temp;
                                    pfoCount++;
                                    // The loss per packet is MPLA_LOSS minus PRECT, summed in W:
                                    // 3.40 and 3.25 add 0.15.
                                    prectLossValAvg += temp - qIMsgElement.DecodedVal;
                                }
                                else
                                {
                                    // A missing loss value marks INCOMPLETE, but the packet has
                                    // already been counted.
                                    itest3.UpdateTestResult(TestResult.INCOMPLETE);
                                    itest3.UpdateTestDesc(string.Format("[INC]:Couldn't measure PinTx power at {0}", ePktData.dStartTime), -1);
                                }
                            }
                            else
                            {
                                // With no engineering assertion in the window, the packet still
                                // counts but adds no loss.
                                itest3.UpdateTestResult(TestResult.INCOMPLETE);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, qIMsg,
                                "[INC]:Couldn't capture MPLA Loss assertion for PLA packet at " +
                                StaticHelpers.FormatTime(qIMsg.dStartTime));
                            }
                        }

                        // Stops after 10 counted packets; packets without PRECT are skipped and
                        // not counted.
                        if (pktCount == 10)
                        {
                            bPktFoundStatus = true;
                            break;
                        }
                    }

                    if (pktCount > 0)
                    {
                        // PFOLossAvg is the mean loss over packets with a loss value, in mW: a
                        // mean of 0.15 gives 150. It is 0 when no packet had one.
                        PFOLossAvg = pfoCount > 0 ? (prectLossValAvg / pfoCount) * 1000 : 0;
                        pinRxTotal = pinRxTotal / pktCount;
                        pinTxAvg = pfoCount > 0 ? pfoLossTotal / pfoCount : 0;
                    }

                    // PASS is set here only if no INC was recorded above.
                    if (itest3.TestResult != TestResult.INCOMPLETE)
                        itest3.UpdateTestResult(TestResult.PASS);
                    // The summary is written whether or not 10 packets were found.
                    itest3.UpdateTestDesc(string.Format("Measured average PinTx:{0}W", pinTxAvg) +
                        string.Format(" \nAvg received power {0}W \nAvg PFO Loss:{1}mW",
                        pinRxTotal, PFOLossAvg), -1);
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.ERROR, ex.ToString());
                }

                // True only when 10 packets were counted; ValidateSubtest calls VerifyPFORange
                // only then.
                return bPktFoundStatus;
            }

            /// <summary>
            /// Verify PFO_Avg & PFO loss range check
            /// </summary>
            private void VerifyPFORange(double pFOLossAvg, QiDataResultsModel.QITestResult itest3)
            {
                // Only a strictly positive average passes; exactly 0, including the 0 given when
                // no loss value was found, fails. This result replaces the one RecordPLAAndPFOLoss
                // set on the same object.
                if (pFOLossAvg > 0)
                {
                    itest3.UpdateTestResult(TestResult.PASS);
                    itest3.UpdateTestDesc("PFO losses is greater than 0mW", -1);
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.FAIL);
                    itest3.UpdateTestDesc("[FAIL]:PFO losses is not greater than 0mW", -1);
                }
            }

            /// <summary>
            /// Get Target Power Load value based on test case enum
            /// </summary>
            private double GetTargetLoadPower(ComplianceTestEnum testEnum)
            {
                // Maps each group of four EXT_SS enums to one fraction, for example LOAD_015 to
                // 0.15. Any other case gives -1 and a note on the main result.
                bool bupdated = false;
                double val = 0.0;
                switch (testEnum)
                {
                    case ComplianceTestEnum.MBV_MAC_PRX_ARL_PS0_EXT_SS_LOAD_050:
                    case ComplianceTestEnum.XBV_MDC_PRX_ARL_PS0_EXT_SS_LOAD_050:
                    case ComplianceTestEnum.MBV2_MAC_PRX_ARL_PS0_EXT_SS_LOAD_050:
                    case ComplianceTestEnum.MF15W2_X2_MDC_PRX_ARL_PS0_EXT_SS_LOAD_050:
                        bupdated = true;
                        val = 0.5;
                        break;
                    case ComplianceTestEnum.MBV_MAC_PRX_ARL_PS0_EXT_SS_LOAD_033:
                    case ComplianceTestEnum.XBV_MDC_PRX_ARL_PS0_EXT_SS_LOAD_033:
                    case ComplianceTestEnum.MBV2_MAC_PRX_ARL_PS0_EXT_SS_LOAD_033:
                    case ComplianceTestEnum.MF15W2_X2_MDC_PRX_ARL_PS0_EXT_SS_LOAD_033:
                        bupdated = true;
                        val = 0.33;
                        break;
                    case ComplianceTestEnum.MBV_MAC_PRX_ARL_PS0_EXT_SS_LOAD_025:
                    case ComplianceTestEnum.XBV_MDC_PRX_ARL_PS0_EXT_SS_LOAD_025:
                    case ComplianceTestEnum.MBV2_MAC_PRX_ARL_PS0_EXT_SS_LOAD_025:
                    case ComplianceTestEnum.MF15W2_X2_MDC_PRX_ARL_PS0_EXT_SS_LOAD_025:
                        bupdated = true;
                        val = 0.25;
                        break;
                    case ComplianceTestEnum.MBV_MAC_PRX_ARL_PS0_EXT_SS_LOAD_015:
                    case ComplianceTestEnum.XBV_MDC_PRX_ARL_PS0_EXT_SS_LOAD_015:
                    case ComplianceTestEnum.MBV2_MAC_PRX_ARL_PS0_EXT_SS_LOAD_015:
                    case ComplianceTestEnum.MF15W2_X2_MDC_PRX_ARL_PS0_EXT_SS_LOAD_015:
                        bupdated = true;
                        val = 0.15;
                        break;
                    default:
                        val = -1;
                        break;
                }

                if (!bupdated)
                {
                    testCase.TestResultObject.UpdateTestDesc("Target power load value is not updated", -1);
                }

                return val;
            }
            #endregion

        }
    }
}
