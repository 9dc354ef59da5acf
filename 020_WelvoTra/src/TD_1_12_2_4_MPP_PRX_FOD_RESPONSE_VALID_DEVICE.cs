/*
 * Runs one power-transfer test against a receiver and grades the captured message log.
 * ExecuteTestcase starts the tester service, launches the sub-test, waits for messages and stores
 * them as a QIvalidationhelper. ValidateTest then passes the first stored helper to
 * ValidateSubtest. ValidateSubtest walks the log in order, passing a moving message index through
 * the frequency assertion checks, the negotiated load check, the power-transfer phase, control
 * stabilisation and PLA packet recording, so each step searches after the point where the previous
 * one stopped. A finally block pushes the four step results into the main test result, even when a
 * step returns early or throws.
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
        public class TD_1_12_2_4_MPP_PRX_FOD_RESPONSE_VALID_DEVICE : iTestCase
        {
            #region Variables
            /// <summary>
            /// Tester communication object from GetTesterCommCfgObject. Service control, message
            /// capture and every obj_MPPhelper check in this class go through it via ObjComm.
            /// </summary>
            private QI_TesterCommCfg m_ObjComm = null;
            private QiDataResultsModel.TestCaseDetails testObj = null;
            /// <summary>
            /// Validation helpers added by ExecuteTestcase; ValidateTest reads only the first
            /// entry.
            /// </summary>
            List<QIvalidationhelper> _qivalidation = null;
            /// <summary>
            /// Both assertions are copied from the helper's tcParams at the start of
            /// ValidateSubtest and checked in order, 128 kHz before 360 kHz.
            /// </summary>
            AppFrameWork.AssersionMsg _128kHzAssertion = null;
            AppFrameWork.AssersionMsg _360kHzAssertion = null;
            #endregion

            #region Properties

            /// <summary>
            /// Test details set by the caller. They must be assigned before ExecuteTestcase or
            /// ValidateTest, which read TestId, TestCaseEnum and TestResultObject from them.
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
            /// Gets the tester communication object and sets two MPP_Helper flags accessed through
            /// the type, so creating this test case changes those settings for any other code that
            /// reads them.
            /// </summary>
            public TD_1_12_2_4_MPP_PRX_FOD_RESPONSE_VALID_DEVICE()
            {
                m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
                _qivalidation = new List<QIvalidationhelper>();
                MPP_Helper.isMultipleCondition = true;
                MPP_Helper.enableFWAssertion = true;

            }

            /// <summary>
            /// Captures the message log for later grading and always returns false; the outcome is
            /// recorded only through ValidateTest.
            /// </summary>
            public bool ExecuteTestcase()
            {
                bool retValue = false;
                ObjComm.Start_Service(testCase.TestId);
                CoilType PRxType = CoilType.MP_A13;
                // The wait limit scales with the number of selected test cases: if the per-test
                // constant were 60 s with 3 cases selected, the limit would be 180 s.
                int Max_PRx_Response_Time = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

                ObjComm.startTestCase_MPP(4, MPP_Helper.subTestId,
                                            MPP_TestCase_Phase_TPT.power_transfer_phase);
                // Blocks until valid messages of the load characterization type arrive or the
                // limit passes. The updated message list is then stored as one helper with no
                // compliance subtest and the MP_A13 coil type.
                ObjComm.waitforvalidMsgs((int)MsgType.MAC_REG_ACTIVE_LOAD_CHARACTERIZATION_PROCE1, Max_PRx_Response_Time, ObjComm.iFWmsupdateCount);
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, PRxType));

                // The service is stopped right after capture, so ValidateTest works only on the
                // stored messages.
                ObjComm.Stop_Service(testCase.TestId);
                return retValue;
            }

            /// <summary>
            /// Grades only the first captured helper. With none captured, the main result becomes
            /// INCOMPLETE with the empty-helper message. Returns false in both cases.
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
            /// Grades four steps in order, each starting from the message index where the previous
            /// one stopped. A failing step ends the chain, so later step objects stay as
            /// constructed. bRetVal is never set, so the method returns false.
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
                    "Verify PFO_Avg losses is within range",
                    3);

                QiDataResultsModel.QITestResult itestins4 = new QiDataResultsModel.QITestResult(
                    "Verify PFO values is within range",
                    4);

                try
                {
                    int iTemp_outputindex = 0;
                    int iTemp_outputStopindex = QiPktData.tcParams.TestStopInd;
                    // Fraction of the maximum load for this test case, for example 0.75 for a
                    // LOAD_075 case; an unlisted case gives -1.
                    double dRequested_ARL_Power = this.GetTargetLoadPower(testCase.TestCaseEnum);

                    // Expected received power is the fraction times QIHelper.maxPower_MPTPT: 0.5
                    // with a maximum of 15 gives 7.5, while the -1 fallback gives a negative
                    // target.
                    double dPRdev_Rec_power = dRequested_ARL_Power * QIHelper.maxPower_MPTPT;

                    _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                    _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                    bool bStatus = false;

                    // Both assertion checks write to itestins1 and advance iTemp_outputindex by
                    // ref, so the 360 kHz search starts where the 128 kHz one ended. Returning
                    // early here still runs the finally block.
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

                    bool bIsValidated;
                    // Checks the negotiated load against the expected power and moves the index on
                    // by ref. bIsValidated gates every later step.
                    ObjComm.obj_MPPhelper.ValNegoLoadInEacpPkt(ref iTemp_outputindex, iTemp_outputStopindex,
                        QiPktData.allmgs, dPRdev_Rec_power, QIHelper.maxPower_MPTPT,
                        itestins1, out bIsValidated, false, false);

                    if (bIsValidated)
                    {
                        (bool status, int updated_iTempinput) = ObjComm.obj_MPPhelper.VerifyPRxPTPhase(QiPktData, itestins1,
                        iTemp_outputindex, iTemp_outputStopindex, false, true);

                        // VerifyPRxPTPhase returns its status together with the index where it
                        // stopped. Both are taken back so that the stabilisation search starts
                        // after the power-transfer phase check.
                        bStatus = status;

                        iTemp_outputindex = updated_iTempinput;


                        if (bStatus)
                        {
                            // Returns the index of the packet where control was found stable. The
                            // check ipktIndex > -1 decides whether loss recording runs at all.
                            int ipktIndex = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(iTemp_outputindex, QiPktData.allmgs,
                                itestins2, out AssersionMsg assertionmsg, iTemp_outputStopindex, -1, false);

                            if (ipktIndex > -1)
                            {
                                iTemp_outputindex = ipktIndex;


                                // Loss recording starts at the stabilisation packet. The range
                                // check runs only when 40 packets were counted and at least one
                                // per-packet loss was collected; otherwise itestins4 keeps its
                                // initial state.
                                if (RecordPLAAndPFOLoss(iTemp_outputindex, iTemp_outputStopindex, QiPktData,
                                    itestins3, out double prectValAvg, out double perctLossAvg, out List<double> perctValuesLst)
                                    && perctValuesLst?.Count > 0)
                                    VerifyPFORange(prectValAvg, perctLossAvg, itestins3, perctValuesLst, itestins4);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged with the test id and not rethrown, so a fault
                    // mid-sequence ends grading, but the finally block still reports what was
                    // recorded.
                    FWAppObj.FWHost.WriteToDebugLogger(
                        AppFrameWork.DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
                }
                finally
                {
                    // All four step results go to the main result here, including those no step
                    // reached.
                    ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QiDataResultsModel.QITestResult>() { itestins1, itestins2, itestins3, itestins4 });
                }

                return bRetVal;
            }

            /// <summary>
            /// Get all PLA packets and record PFO Loss for all of them
            /// </summary>
            public bool RecordPLAAndPFOLoss(int stInd, int spInd, QIvalidationhelper qiPktData, QiDataResultsModel.QITestResult itest3,
                out double PrectValAvg, out double PFOLossAvg, out List<double> PFOValuesLst)
            {
                // The outputs start at 0 and stay 0 when no packet has both the PDET_LOSSES and
                // PRECT elements.
                PrectValAvg = 0;
                PFOLossAvg = 0;
                // pinRxTotal is turned into an average at the end. pinTxAvg becomes the mean
                // MPLA_LOSS over the packets that had one.
                double prectLossValAvg = 0, pinTxAvg = 0, prectValTotal = 0, pinRxTotal = 0, pfoLossTotal = 0;
                bool bPktFoundStatus = false;
                List<QIMsg> qIMsgs1 = null;
                PFOValuesLst = new List<double>();

                try
                {
                    int pktCount = 0;
                    int pfoCount = 0;
                    // Fills qIMsgs1 with the MAC_PRU_CONTROL messages between stInd and spInd,
                    // passing 40 as the count the helper checks against.
                    ObjComm.obj_MPPhelper.VerifyPktCntWithMsgType(itest3, qiPktData.qIMsgs, out qIMsgs1,
                        stInd, spInd, MsgType.MAC_PRU_CONTROL, 40);

                    for (int Pktind = 0; Pktind < qIMsgs1.Count; Pktind++)
                    {
                        // Each packet's search window ends at the next packet's index, or at spInd
                        // for the last packet, so an engineering assertion is matched to the
                        // packet just before it.
                        int stopInd = spInd;
                        QIMsg qIMsg = qIMsgs1[Pktind];

                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, qIMsg, "");

                        // Element1 (PDET_LOSSES) must be present, and element2 (PRECT) is
                        // summed into prectValTotal, pinRxTotal and the loss difference.
                        QIMsgElement qIMsgElement1 = qIMsg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.PDET_LOSSES);
                        QIMsgElement qIMsgElement2 = qIMsg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.PRECT);
                        if (qIMsgElement1 != null && qIMsgElement2 != null)
                        {
                            pktCount++;
                            prectValTotal += qIMsgElement2.DecodedVal;
                            pinRxTotal += qIMsgElement2.DecodedVal;
                            int startInd = qIMsg.iMsgInd;
                            if (Pktind + 1 < qIMsgs1.Count) stopInd = qIMsgs1[Pktind + 1].iMsgInd;

                            // Takes the first MPP_ENGINEERING assertion strictly inside the
                            // window; later ones in the same window are ignored.
                            AssersionMsg ePktData = qiPktData.FWassersionMsgs.Find(x => x.iMsgInd > startInd &&
                                x.iMsgInd < stopInd && x.msgType == MsgType.MPP_ENGINEERING);

                            if (ePktData != null)
                            {
                                double temp = -1.0;
                                (double val, bool status) = ObjComm.obj_MPPhelper.GetAssrtEleDecodedVal(ePktData.assertionMsgElements,
                                    MsgDecodedEnum.MPLA_LOSS);
                                temp = val;
                                if (status)
                                {
                                    pfoLossTotal += temp;
                                    pfoCount++;
                                    // The per-packet value is MPLA_LOSS minus PRECT, stored in mW:
                                    // 5.12 and 5.00 give 0.12, which is added to the list as 120.
                                    double prectloss = (temp - qIMsgElement2.DecodedVal);
                                    PFOValuesLst.Add(prectloss * 1000);
                                    prectLossValAvg += prectloss;
                                }
                                else
                                {
                                    // A missing MPLA_LOSS value marks the step INCOMPLETE, but the
                                    // packet has already been counted toward the 40.
                                    itest3.UpdateTestResult(TestResult.INCOMPLETE);
                                    itest3.UpdateTestDesc(string.Format("[INC]:Couldn't measure PinTx power  at {0}", ePktData.dStartTime), -1);
                                }

                            }
                            else
                            {
                                // With no engineering assertion in the window, the packet still
                                // counts toward the 40 but adds no loss value.
                                itest3.UpdateTestResult(TestResult.INCOMPLETE);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, qIMsg,
                                "[INC]:Couldn't capture MPLA Loss assertion for PLA packet at " +
                                StaticHelpers.FormatTime(qIMsg.dStartTime));
                            }
                        }

                        // Stops once 40 packets with both elements have been counted. Packets
                        // lacking either element don't count, so more than 40 messages may be
                        // read.
                        if (pktCount == 40)
                        {
                            bPktFoundStatus = true;
                            break;
                        }
                    }

                    if (pktCount > 0)
                    {
                        // PrectValAvg divides by the counted packets, while PFOLossAvg and
                        // pinTxAvg divide only by packets with a loss value. For example, with 40
                        // packets counted but loss values on 38, PFOLossAvg is the summed
                        // difference over 38 times 1000.
                        PrectValAvg = (prectValTotal / pktCount);
                        PFOLossAvg = pfoCount > 0 ? (prectLossValAvg / pfoCount) * 1000 : 0;
                        pinRxTotal = pinRxTotal / pktCount;
                        pinTxAvg = pfoCount > 0 ? pfoLossTotal / pfoCount : 0;
                    }

                    // Set to PASS only when 40 packets were counted; otherwise the INC recorded
                    // above stays.
                    if (bPktFoundStatus)
                        itest3.UpdateTestResult(TestResult.PASS);
                    // The summary is written even when fewer than 40 packets were found.
                    itest3.UpdateTestDesc(string.Format("Measured average PRECT:{0}W", PrectValAvg) +
                        string.Format("\nAverage PinTx:{0}W \nAverage received power {1}W \nAverage PFO Loss:{2}mW",
                        pinTxAvg, pinRxTotal, PFOLossAvg), -1);
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(
                        AppFrameWork.DebugModeType.EXCEPTION, ex.GetCurrentClassMethodName());
                }

                // True only when 40 packets were counted; ValidateSubtest runs the range check
                // only in that case.
                return bPktFoundStatus;
            }

            /// <summary>
            /// Verify PFO_Avg & PFO loss range check
            /// </summary>
            private void VerifyPFORange(double prectVal, double pFOLossAvg, QiDataResultsModel.QITestResult PFOAvgTest,
                List<double> PFOLossList, QiDataResultsModel.QITestResult PFOValuesTest)
            {
                try
                {
                    double pfoMin;
                    double pfoMax;
                    double pfoAvgMin;
                    double pfoAvgMax;

                    // The limits depend on the average computed from PRECT. Above 10 they
                    // are ±285 mW per value and ±240 mW for the average, and otherwise ±200 and
                    // ±155.
                    if (prectVal > 10)
                    {
                        pfoMin = -285;
                        pfoMax = 285;
                        pfoAvgMin = -240;
                        pfoAvgMax = 240;
                    }
                    else
                    {
                        // A prectVal of exactly 10 lands here, because the test above is strictly
                        // greater than.
                        pfoMin = -200;
                        pfoMax = 200;
                        pfoAvgMin = -155;
                        pfoAvgMax = 155;
                    }

                    PFOValuesTest.UpdateTestDesc(string.Format("Expected range: {0}mW <= PFO Value <= {1}mW", pfoMin, pfoMax), -1);
                    // Bounds are inclusive, and one outlier is allowed. With limits of ±200, the
                    // values 100, 250 and -50 give one outlier and pass, while 250 and -210 give
                    // two and fail.
                    int pfoOutOfRangeCount = PFOLossList.Count(pfo => pfo < pfoMin || pfo > pfoMax);
                    if (pfoOutOfRangeCount <= 1)
                    {
                        PFOValuesTest.UpdateTestResult(TestResult.PASS);
                        PFOValuesTest.UpdateTestDesc("PFO Values: no more than 1 value is outside the range", -1);
                    }
                    else
                    {
                        PFOValuesTest.UpdateTestResult(TestResult.FAIL);
                        PFOValuesTest.UpdateTestDesc($"{pfoOutOfRangeCount} out of {PFOLossList.Count} PFO Values are outside the range", -1);
                    }

                    PFOAvgTest.UpdateTestDesc(string.Format("Expected range: {0}mW <= PFO_Avg <= {1}mW", pfoAvgMin, pfoAvgMax), -1);
                    // PFOAvgTest is the same object RecordPLAAndPFOLoss marked, so this result
                    // replaces the one set there.
                    if (pFOLossAvg >= pfoAvgMin && pFOLossAvg <= pfoAvgMax)
                    {
                        PFOAvgTest.UpdateTestResult(TestResult.PASS);
                        PFOAvgTest.UpdateTestDesc("PFO_Avg is within the range", -1);
                    }
                    else
                    {
                        PFOAvgTest.UpdateTestResult(TestResult.FAIL);
                        PFOAvgTest.UpdateTestDesc("PFO_Avg is not within the range", -1);
                    }
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(
                        AppFrameWork.DebugModeType.EXCEPTION, ex.GetCurrentClassMethodName());
                }
            }

            /// <summary>
            /// Get Target Power Load value based on test case enum
            /// </summary>
            private double GetTargetLoadPower(ComplianceTestEnum testEnum)
            {
                // Returned unchanged for any test case the switch doesn't list.
                double val = -1;

                try
                {
                    bool isupdated = false;
                    // Each group of four test case enums shares one fraction; for example, every
                    // LOAD_050 variant gives 0.5.
                    switch (testEnum)
                    {
                        case ComplianceTestEnum.MBV_MAC_PRX_ARL_PS0_LOAD_100:
                        case ComplianceTestEnum.XBV_MDC_PRX_ARL_PS0_LOAD_100:
                        case ComplianceTestEnum.MBV2_MAC_PRX_ARL_PS0_LOAD_100:
                        case ComplianceTestEnum.MF15W2_X2_MDC_PRX_ARL_PS0_LOAD_100:
                            val = 1.0;
                            isupdated = true;
                            break;
                        case ComplianceTestEnum.MBV_MAC_PRX_ARL_PS0_LOAD_075:
                        case ComplianceTestEnum.XBV_MDC_PRX_ARL_PS0_LOAD_075:
                        case ComplianceTestEnum.MBV2_MAC_PRX_ARL_PS0_LOAD_075:
                        case ComplianceTestEnum.MF15W2_X2_MDC_PRX_ARL_PS0_LOAD_075:
                            isupdated = true;
                            val = 0.75;
                            break;
                        case ComplianceTestEnum.MBV_MAC_PRX_ARL_PS0_LOAD_050:
                        case ComplianceTestEnum.XBV_MDC_PRX_ARL_PS0_LOAD_050:
                        case ComplianceTestEnum.MBV2_MAC_PRX_ARL_PS0_LOAD_050:
                        case ComplianceTestEnum.MF15W2_X2_MDC_PRX_ARL_PS0_LOAD_050:
                            isupdated = true;
                            val = 0.5;
                            break;
                        case ComplianceTestEnum.MBV_MAC_PRX_ARL_PS0_LOAD_025:
                        case ComplianceTestEnum.XBV_MDC_PRX_ARL_PS0_LOAD_025:
                        case ComplianceTestEnum.MBV2_MAC_PRX_ARL_PS0_LOAD_025:
                        case ComplianceTestEnum.MF15W2_X2_MDC_PRX_ARL_PS0_LOAD_025:
                            isupdated = true;
                            val = 0.25;
                            break;
                        default:
                            val = -1;
                            break;
                    }

                    if (!isupdated)
                    {
                        // An unlisted case only adds a note to the main result; the caller still
                        // receives -1 and carries on.
                        testCase.TestResultObject.UpdateTestDesc("Target power load value is not updated", -1);
                    }
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(
                        AppFrameWork.DebugModeType.EXCEPTION, ex.GetCurrentClassMethodName());
                }

                return val;
            }
            #endregion

        }
    }
}
