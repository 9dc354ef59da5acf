/*
 * Runs an overvoltage check under an 820 Ω load for any BSUT that does not have the Base Power
 * Profile. RUN_5_4_10 starts a numbered capture and prompts for the coil. It waits for
 * communication, then the 820 Ω load configuration, then communication after the load. It starts a
 * new capture recursively when the wait asks for one. ValidateTest renames the final capture to
 * the plain test id and grades qIvalidationhelpers[0]. It checks the power transfer phase, the
 * load switch, Vr against 15 V before the load, Control Error count and Vr against 20 V after the
 * load.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Linq;
using LordeLix;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_4_10_Test_PTX_POW_OVP_EPP : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Counts capture runs; RUN_5_4_10 increments it before starting each service. Each capture
        /// is named TestId plus this count, so the first is TestId+"1". It stays 0 when no run
        /// happened.
        /// </summary>
        Int32 icount = 0;

        public TestCaseDetails testCase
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
        public TD_5_4_10_Test_PTX_POW_OVP_EPP()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Runs only for a selected case. A Base Power Profile DUT gets PASS with a not-applicable
        /// note and no capture. It returns false on every path.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;

            if (testCase.TestResultObject.m_IsSelected)
            {
                if (QIHelper._dutProfile != DutProfile.Base_Power_Profile_BPP)
                {
                    RUN_5_4_10();
                    // On skip, only CommonHelper.IsTestcasesavin is cleared. The result is not set
                    // to SKIPPED here, and the captures are still stored.
                    if (CommonHelper.IsSkip_testCase)
                    {
                        CommonHelper.IsTestcasesavin = false;
                    }

                    // Stops only the service of the last run, because icount holds the highest
                    // count once the recursion has unwound.
                    ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null);

                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.PASS);
                    testCase.TestResultObject.UpdateTestDesc("Test Case is not applicable to Base Power Profile BSUT.");
                }
            }

            return retVal;
        }

        /// <summary>
        /// The rename runs before any check, so it happens even when no capture was made.
        /// Exceptions are logged and not rethrown, and false is returned.
        /// </summary>
        public bool ValidateTest()
        {
            bool retVal = false;
            try
            {

                // Renames the final capture, TestId plus the last count, to the plain TestId.
                ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);

                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testResult;
                    testResult = testCase.TestResultObject;
                    if (testResult.TestResult == TestResult.SKIPPED)
                        testResult.TestResult = TestResult.INCOMPLETE;
                    else
                        ValidateSubtestEPP1(testResult, qIvalidationhelpers[0]);


                }
                else if (!(testCase.TestResultObject.TestResult == TestResult.PASS))
                {

                    // Reached only when no helper exists and the result is not PASS. This keeps
                    // the Base Power Profile not-applicable PASS from being overwritten.
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);

                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, testCase.TestId + $" -> ValidateTest()" + ex.ToString());
            }
            return retVal;
        }

        #region Implementations

        /// <summary>
        /// Subtests are added in order. When the power transfer phase is missing, only ppt_reached
        /// is reported. When the 820 Ω load message is missing, ppt_reached and set_load are
        /// reported. Otherwise the 15 V, Control Error and 20 V checks follow, all anchored on
        /// LoadMsg's start time or message index.
        /// </summary>
        public bool ValidateSubtestEPP1(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;

            QITestResult ppt_reached = new QITestResult("TD_5_4_10 : Verify Power Transfer Phase", 1);
            QITestResult set_load = new QITestResult("TD_5_4_10 : Set TPR to 820_Ohms Load", 2);
            QITestResult Crossed_15V = new QITestResult("TD_5_4_10 : Verify Vr while applying 820Ohm load", 3);
            QITestResult stay_load_test = new QITestResult("TD_5_4_10 : Verify Control Error Packets", 4);
            QITestResult Less_20V = new QITestResult("TD_5_4_10 : Monitor Vr while adjusting coil", 5);

            QIPhaseControl qIPhase_PWR_TRX = m_ObjComm.objhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PowerTransferPhase_6, 0, 10);
            if (qIPhase_PWR_TRX != null)
            {
                ppt_reached.UpdateTestResult(TestResult.PASS);
                testobj.AddTest(ppt_reached, true);

                // Finds the framework message that switched the tester to 820 Ω. Its dStartTime
                // and iMsgInd split the capture into before-load and after-load.
                AssersionMsg LoadMsg = m_ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, (double)820);
                if (LoadMsg != null)
                {

                    double rectifiedVoltage_0 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, LoadMsg.dStartTime + 1, 0.5);
                    double voutvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, LoadMsg.dStartTime + 1, 0.5);

                    set_load.UpdateTestResult(TestResult.PASS);
                    testobj.AddTest(set_load, true);

                    double Vr_chk = 0, time = 0;
                    // dummy_result only receives what GetNextMsg records and is never added to
                    // testobj.
                    QITestResult dummy_result = new QITestResult("TD_5_4_10 : dummy", 6);

                    QIMsg endpt_msg = m_ObjComm.objhelper.GetNextMsg(dummy_result, qIPhase_PWR_TRX.qIMsgs, qIPhase_PWR_TRX.qIMsgs.First(), MsgType.RECEIVED_POWER_49, MsgDecodedEnum.EPT_ReasonCode, 2, new List<MsgType> { MsgType.Specific_Request_10705 });

                    List<QIMsg> qIDigPhase = m_ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhase_PWR_TRX.qIMsgs, MsgType.DATA_3);
                    foreach (QIMsg qim in qIDigPhase)
                    {
                        // If endpt_msg is null, the lifted comparison with null is false for every
                        // packet. No voltage is sampled then, and Crossed_15V passes with Vr_chk
                        // and time still 0.
                        if (qim.dStartTime < LoadMsg.dStartTime && qim.dStartTime > endpt_msg?.dStartTime)
                        {
                            // Averages channel 2 over 0.1 starting 0.01 after the packet starts.
                            // For example, a packet at 10.00 is sampled from 10.01, and a reading
                            // of 15.4 fails at 10.01. Only the first reading above 15 is reported,
                            // because the loop breaks there.
                            Vr_chk = (double)FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qim.dStartTime + 0.01, 0.1);

                            if (Vr_chk > 15)
                            {

                                time = qim.dStartTime + 0.01;
                                Crossed_15V.UpdateTestDesc("Load voltage exceeded 15V measured Vr is " + StaticHelpers.FormatVolt(Vr_chk, Units.mS, 3) + " at " + StaticHelpers.FormatTime((qim.dStartTime + 0.01), Units.mS), -1);
                                ModuleHelperTPR.Map_TestResult_Timing(Crossed_15V, time, time);
                                Crossed_15V.UpdateTestResult(TestResult.FAIL);
                                testobj.AddTest(Crossed_15V, true);
                                break;
                            }
                        }
                    }


                    // In the pass path, time is still 0 because it is set only on failure. The
                    // measurement row therefore records time 0 and the last sampled Vr_chk.
                    if (!(Crossed_15V.TestResult == TestResult.FAIL))
                    {
                        Crossed_15V.UpdateTestResult(TestResult.PASS);
                        Crossed_15V.UpdateTestDesc("Load voltage does not exceed 15V while switching to 820Ohm.");
                        ModuleHelperTPR.Map_TestResult_Timing(Crossed_15V, time, time);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", time.ToString(), Vr_chk.ToString(), Measurement_Unit.mV, "None"));
                        testobj.AddTest(Crossed_15V, true);

                    }

                    // Counts only DATA_3 packets after the load message, by message index rather
                    // than time, whose decoded Control Error is above 0. Packets without that
                    // element are skipped.
                    List<QIMsg> index_rec = qIPhase_PWR_TRX.qIMsgs.FindAll(x => x.msgType == MsgType.DATA_3);
                    List<QIMsg> index_fd = new List<QIMsg>();
                    List<QIMsg> qIMsgs = qIPhase_PWR_TRX.qIMsgs;
                    foreach (QIMsg qim in index_rec)
                    {
                        if (qim.iMsgInd > LoadMsg.iMsgInd)
                        {
                            QIMsgElement rectifiedVoltage = m_ObjComm.objhelper.GetQIdecodedElement(qim.iMsgElements, MsgDecodedEnum.ControlError);
                            if (rectifiedVoltage != null && rectifiedVoltage.DecodedVal > 0)
                                index_fd.Add(qim);
                        }
                    }

                    // 240 is also the count passed to waitforvalidMsgs_5_4_10 in RUN_5_4_10. For
                    // example, 239 positive packets give FAIL.
                    if (index_fd.Count >= 240)
                        stay_load_test.UpdateTestResult(TestResult.PASS);
                    else
                        stay_load_test.UpdateTestResult(TestResult.FAIL);
                    stay_load_test.UpdateTestDesc("Tester sent " + index_fd.Count.ToString() + " Positive valued Control error packets");
                    testobj.AddTest(stay_load_test, true);

                    // Scans every message in the phase after the load start, not only DATA_3
                    // packets. It reports the first one whose Vr exceeds 20.
                    foreach (QIMsg qim in qIMsgs)
                    {
                        if (qim.dStartTime > LoadMsg.dStartTime)
                        {
                            rectifiedVoltage_0 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qim.dStartTime + 0.01, 0.1);
                            // The reading is rounded to two decimals before the comparison. So
                            // 20.004 becomes 20.00 and passes, while 20.006 becomes 20.01 and
                            // fails.
                            rectifiedVoltage_0 = Math.Round(rectifiedVoltage_0, 2);
                            if (rectifiedVoltage_0 > 20)
                            {
                                Less_20V.UpdateTestDesc("Load voltage exceeded 20V measured Vr is " + StaticHelpers.FormatVolt(rectifiedVoltage_0, Units.mS, 3) + " at " + StaticHelpers.FormatTime((qim.dStartTime + 0.01), Units.mS), -1);
                                Less_20V.UpdateTestResult(TestResult.FAIL);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Less_20V, qim.GlobalPktIndex, qim.dStartTime, qim.dStopTime);
                                testobj.AddTest(Less_20V, true);


                                break;
                            }
                        }
                    }

                    if (Less_20V.TestResult != TestResult.FAIL)
                    {
                        Less_20V.UpdateTestResult(TestResult.PASS);
                        Less_20V.UpdateTestDesc("Load voltage does not exceed 20V through out the test.", -1);
                        testobj.AddTest(Less_20V, true);
                    }
                }
                else
                {
                    // Without the load message, none of the voltage or Control Error subtests is
                    // added.
                    set_load.UpdateTestResult(TestResult.FAIL);
                    set_load.UpdateTestDesc("TPR_MP1B could not switched its load to 820 ohms.verify setup and re-run.", -1);
                    testobj.AddTest(set_load, true);
                }
            }
            else
            {
                ppt_reached.UpdateTestDesc("BSUT couldnot enter into Power Transfer Phase", -1);
                ppt_reached.UpdateTestResult(TestResult.FAIL);
                testobj.AddTest(ppt_reached, true);
            }

            return retVal;
        }

        /// <summary>
        /// Each call uses a fresh capture name. When the wait returns true, a nested call starts
        /// another capture before this one appends. The innermost call therefore appends first, and
        /// qIvalidationhelpers[0] comes from the last run.
        /// </summary>
        public bool RUN_5_4_10()
        {
            bool retVal = false;
            icount = icount + 1;

            ObjComm.Start_Service(testCase.TestId + icount.ToString(), null, false);

            ObjComm.StartTestCase(40, 1, CoilType.Demo_BPA_Coil, true, true, true);
            ObjComm.Pol_UserInteractions(TestAction.CoilPlaced, CoilType.Flat_Coil);

            ObjComm.Pol_UserInteractions(TestAction.CoilForDetach, CoilType.Demo_BPA_Coil);
            // Besides the status list, it gets the test id and current count, plus 240 as a count
            // argument.
            if (ObjComm.waitforvalidMsgs_5_4_10(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, 240, AddStatusMsgs(), testCase.TestId, icount))
            {
                RUN_5_4_10();
            }

            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.FullComplianceTest_0, CoilType.Demo_BPA_Coil));
            return retVal;
        }
        /// <summary>
        /// Three-step wait list: communication, then the 820 Ω load configuration (EloadinOhms 820,
        /// with only a received text), then communication again after the load.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var status = new List<StatusMessageElement>();
            status.Add(new StatusMessageElement(MsgType.DATA_3, false, 1, MsgDecodedEnum.Reserved, null)
            {
                strReceivedExpData = "Tester established Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            });
            status.Add(new StatusMessageElement(MsgType.PROP_CfgLoad_36, true, 2, MsgDecodedEnum.Reserved, null)
            {
                EloadinOhms = 820,
                strReceivedExpData = "Tester draws Load of 820 ohms."
            });
            status.Add(new StatusMessageElement(MsgType.DATA_3, false, 3, MsgDecodedEnum.Reserved, null)
            {
                strReceivedExpData = "Tester established Communication with BSUT after Load.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            });
            return new StatusMessage(status, 3);
        }
        #endregion
    }
}
