/*
 * Measures how quickly the base under test ends communication after the tester's configuration
 * packet, on the PTx coil, with a 28 ms limit on T_terminate. ExecuteTestcase runs the
 * place-and-remove coil sequence for test 15, waits for a configuration packet and stores the
 * captured traffic. ValidateTest verifies that packet, then times the base's response in one of
 * three ways. The first is the gap to the next Interface_Cfg assertion. If there is none, it uses
 * the gap to the first EOI in a following attach phase, and when either gap exceeds the limit it
 * uses a coil-voltage crossover time instead. Measurements are appended to the shared comm
 * object's m_MeasurementObj list.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    using System;
    using System.Collections.Generic;
    using QiDataResultsModel;
    using LordeLix;
    using AppFrameWork;
    using System.Windows.Forms;

    class TD_8_2_15_TEST_PTX_CPX_CFG_S05_CNT_001 : iTestCase
    {
        #region private properties
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Public Properties
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        #endregion

        public TD_8_2_15_TEST_PTX_CPX_CFG_S05_CNT_001()
        {
            // The comm object comes from the same factory call as the other cases, so measurements
            // added later land in whatever object it returns.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        /// <summary>
        /// //executes the user action steps in test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null);
            // An unselected case captures nothing, and ValidateTest then reports FailedPing.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(15, CoilType.PTx,
                   SectionID.NotSpecified, false, true, null, false, -1, true, 0, false, false, -1);
                //Place the Tx Coil over the Rx Coil
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoilsOnTop, CoilType.PTx, true, true, false);
                //Remove the Tx Coil from the Rx Coil 
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoilsFromTop, CoilType.PTx, true, true, false);
                // Waits with a literal 180 as the delay argument, where other cases pass a
                // QITimingParameters value.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.PTx));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null);

            return flag;
        }

        /// <summary>
        /// Validates the test results with events and updates the results.
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool flag = false;
            // Only the first captured snapshot is validated; an empty list means no run took
            // place.
            if (qIvalidationhelpers.Count > 0)
            {
                flag = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FailedPing);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);

            }
            return flag;
        }

        /// <summary>
        /// Validate the data on test results.
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                #region TD_8_2_15_TEST_PTX_CPX_CFG_S05_CNT_001  added TD_8_2_15_TEST_PTX_CPX_CFG_EPT_001

                QITestResult qITest1 = new QITestResult("TD_8_2_15 : Verify configuration packet", 1);
                QITestResult qITest2 = new QITestResult("TD_8_2_15 : Measure T_terminate", 3);
                double teminateVal = 0;
                // Looks up an identification-and-configuration phase; with none, only qITest1 is
                // reported, as FailedPing.
                QIPhaseControl conphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 2);
                if (conphase != null)
                {
                    QIMsg Config_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(conphase, MsgType.Configuration, 1);
                  
                    if (Config_pkt != null)
                    {
                        // qITest1 is checked by the helper and added at once, before any
                        // T_terminate work, so it stays reported even if a later step throws.
                        ObjComm.objhelper.VerifyConfigurationPacket(qITest1, Config_pkt, 1);

                        
                        #region Validation of Tterminate

                        qITest.AddTest(qITest1, true);

                        // Takes the first Interface_Cfg assertion that starts after the
                        // configuration packet starts, which is the base's first reaction used for
                        // timing.
                        AssersionMsg _Interfcae = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Interface_Cfg && x.dStartTime > Config_pkt.dStartTime);
                        if (_Interfcae != null)
                        {
                            // T_terminate is the assertion's start minus the configuration
                            // packet's stop; stop 1.000 s and start 1.020 s give 0.020 s, which
                            // passes the 0.028 s limit.
                            teminateVal = _Interfcae.dStartTime - Config_pkt.dStopTime;
                            if (teminateVal <= 0.028)
                            {
                                qITest2.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(teminateVal) + " Limit is <=28 mS");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2, _Interfcae.GlobalPktIndex, _Interfcae.dStartTime, Config_pkt.dStopTime);
                                // On this path the measurement is stamped with the assertion's
                                // start time, while the fallback paths stamp it with the
                                // configuration packet's stop time.
                                m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("T_terminate", _Interfcae.dStartTime.ToString(), teminateVal.ToString(), Measurement_Unit.Second));
                                qITest2.UpdateTestResult(TestResult.PASS);
                                qITest.AddTest(qITest2, true);
                            }
                            else
                            {
                                // Over the limit, the gap is re-measured from recorded channel 2
                                // data: an average value near the packet's stop time and a
                                // peak-to-peak crossover time after it.
                                double supplyval = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, Config_pkt.dStopTime, .00001);
                                double Coilval = FWAppObj.FWHost.RTDataManager.GetpeaktoPeakCrossoverTime(2, Config_pkt.dStopTime, 0.2d);
                                // A positive average means the signal was still present, so the
                                // crossover time is used; otherwise the case passes with
                                // T_terminate reset to 0 and no measurement recorded.
                                if (supplyval > 0)
                                {
                                    // With crossover at 1.035 s and packet stop at 1.000 s,
                                    // T_terminate is 0.035 s, above 0.028, so qITest2 fails.
                                    teminateVal = Coilval - Config_pkt.dStopTime;
                                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("T_terminate", Config_pkt.dStopTime.ToString(), teminateVal.ToString(), Measurement_Unit.Second));
                                    if (teminateVal > 0.028)
                                    {
                                        qITest2.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(teminateVal) + " Limit is <=28 mS");
                                        qITest2.UpdateTestResult(TestResult.FAIL);
                                    }
                                    else
                                    {
                                        qITest2.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(teminateVal) + " Limit is <=28 mS");
                                        qITest2.UpdateTestResult(TestResult.PASS);
                                    }
                                    // The mapped timing uses the configuration packet's index with
                                    // the crossover time as its start.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2, Config_pkt.GlobalPktIndex, Coilval, Config_pkt.dStopTime);
                                    qITest.AddTest(qITest2, true);
                                }
                                else
                                {
                                    teminateVal = 0;
                                    qITest2.UpdateTestDesc("Coil Voltage dropped < 200mV before transmitting illegal packet");   
                                    qITest2.UpdateTestResult(TestResult.PASS);
                                    qITest.AddTest(qITest2, true);
                                }
                            }
                        }
                        else
                        {
                            // check bsut moved to idle phase sending EOIs
                            QIPhaseControl qISidle = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ATTACH, conphase.index,1);
                            // The EOI is searched only inside an attach phase found after the
                            // configuration phase's index; without that phase _EOI stays null and
                            // the detach-failure branch runs.
                            QIMsg _EOI = qISidle != null ? ObjComm.objhelper.GetExpectedPacketfromPhase(qISidle, MsgType.EOI, 1) : null;
                            if (_EOI != null)
                            {
                                // Same arithmetic as the assertion path, measured to the EOI's
                                // start instead.
                                teminateVal = _EOI.dStartTime - Config_pkt.dStopTime;
                                if (teminateVal <= 0.028)
                                {
                                    qITest2.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(teminateVal) + " Limit is <=28 mS");
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2, _EOI.GlobalPktIndex, _EOI.dStartTime, Config_pkt.dStopTime);
                                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("T_terminate", _EOI.dStartTime.ToString(), teminateVal.ToString(), Measurement_Unit.Second));
                                    qITest2.UpdateTestResult(TestResult.PASS);
                                    qITest.AddTest(qITest2, true);
                                }
                                else
                                {
                                    // Same coil-voltage fallback as the assertion path, applied
                                    // when the EOI arrives later than 28 ms.
                                    double supplyval = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, Config_pkt.dStopTime, .00001);
                                    double Coilval = FWAppObj.FWHost.RTDataManager.GetpeaktoPeakCrossoverTime(2, Config_pkt.dStopTime, 0.2d);
                                    if (supplyval > 0)
                                    {
                                        teminateVal = Coilval - Config_pkt.dStopTime;
                                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("T_terminate", Config_pkt.dStopTime.ToString(), teminateVal.ToString(), Measurement_Unit.Second));
                                        if (teminateVal > 0.028)
                                        {
                                            qITest2.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(teminateVal) + " Limit is <=28 mS");
                                            qITest2.UpdateTestResult(TestResult.FAIL);
                                        }
                                        else
                                        {
                                            qITest2.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(teminateVal) + " Limit is <=28 mS");
                                            qITest2.UpdateTestResult(TestResult.PASS);
                                        }
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2, Config_pkt.GlobalPktIndex, Coilval, Config_pkt.dStopTime);
                                        qITest.AddTest(qITest2, true);
                                    }
                                    else
                                    {
                                        teminateVal = 0;
                                        qITest2.UpdateTestDesc("Coil Voltage dropped < 200mV before transmitting illegal packet");
                                        qITest2.UpdateTestResult(TestResult.PASS);
                                        qITest.AddTest(qITest2, true);
                                    }
                                }
                            }
                            else
                            {

                                // With neither an interface assertion nor an EOI in an attach phase, the
                                // base is taken as never detaching, which is reported as exceeding
                                // the limit.
                                qITest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qITest2.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(qITest2, true);
                            }

                        }
                        #endregion                        
                     
                    }
                    else
                    {
                        // The configuration phase exists but holds no configuration packet, so no
                        // T_terminate result is produced.
                        qITest1.UpdateTestResult(TestResult.FailedPing);
                        qITest1.UpdateTestDesc("Tester unable to send configuration packet ,Verify the setup and re run");
                        qITest.AddTest(qITest1, true);
                    }
                }

                else
                {
                    // Reported against qITest1 because no configuration phase was captured.
                    qITest1.UpdateTestResult(TestResult.FailedPing);
                    qITest1.UpdateTestDesc("BSUT unable to enter into configuration phase,verify the set up and rerun");
                    qITest.AddTest(qITest1, true);
                }




                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions are logged; sub-results already added remain in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionMode, testCase.TestId + "--> " + "ValidateTest()" + ex.ToString());
            }
            return status;

        }
        /// <summary>
        /// Add test case specific status message for user control
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> MSGlst = new List<StatusMessageElement>();

            StatusMessageElement SatusMessageElement1 = new StatusMessageElement(MsgType.Configuration, false, 1);
            SatusMessageElement1.strReceivedExpData = "Tester sent Configuration packet.";
            SatusMessageElement1.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            MSGlst.Add(SatusMessageElement1);

            // One element, the configuration packet numbered 1, and the StatusMessage is built
            // with 1.
            StatusMessage s2 = new StatusMessage(MSGlst, 1);
            return s2;
        }
    }
}
