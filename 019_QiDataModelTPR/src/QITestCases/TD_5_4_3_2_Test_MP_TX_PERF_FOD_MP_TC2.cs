/*
 * Runs a thermal foreign-object-detection test for EPP base stations. The operator sets up
 * temperature probes and the receiver, then one or more power-transfer runs are driven at a
 * maximum load current, and the highest peak temperature is graded against a limit.
 * ExecuteTestcase calls RunFOD, which loops over RunFODtestCase and calls CoolDownFOD between runs
 * when the transmitter cut power above 400 mA; each retry lowers the load to 50 mA below the
 * detach current, with a floor of 400. RunFODtestCase configures the tester, starts and stops a
 * capture named after the test id and run counter, and works out the run's duration and detach
 * current from assertion messages. The run counter and the per-run peak temperatures are instance
 * state shared by these methods, so grading covers every run made by one instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using LordeLix;
using AppFrameWork;
using TelroTraTPR;
using QiDataModelTPR;
using QiDataResultsModel;
using TelroTra;
using System.Threading;
//#################################################################################################
namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// Implements test case 5.4.3.2
    /// </summary>
    public class TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC2 : iTestCase
    {
        #region Instance Variables
        /// <summary>
        /// Set in the constructor; every tester command, capture and operator prompt in this class
        /// goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be assigned through testCase before ExecuteTestcase or ValidateTest, because its
        /// result object, id and measurement list are read directly.
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Maps each run number (icount at the time of the run) to the highest temperature seen in
        /// that run. RunFOD grades the maximum over all entries. Add would fail on a repeated key,
        /// but the increment at the start of RunFODtestCase keeps keys unique.
        /// </summary>
        Dictionary<int, double> itempvalues = new Dictionary<int, double>();
        /// <summary>
        /// Run counter, incremented at the start of every RunFODtestCase call. It is appended to
        /// the test id to name each capture and is the key in itempvalues.
        /// </summary>
        int icount = 0;
        /// <summary>
        /// Passed unchanged to both message waits in RunFODtestCase.
        /// </summary>
        int iFWmsgCount = 0;
        #endregion
        #region Properties


        public TestCaseDetails testCase
        {
            get { return testObj;}
            set{testObj = value;}
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm;}
            set{m_ObjComm = value;}
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion
        #region Constructor
        public TD_5_4_3_2_Test_MP_TX_PERF_FOD_MP_TC2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region Public Functions
        /// <summary>
        /// ExecuteTestcase
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool rslt = false;
 
            // Only the EPPKP profile runs the test; any other profile is marked as passed, with a
            // description saying so.
            if (QIHelper._dutProfile == DutProfile.EPPKP)
			{
                // RunFODtestCase proceeds only when TemperatureStreamEnable and
                // TemperatureDataEnabled are both true, so streaming is switched on here and off
                // again after the runs.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                QIHelper.IsFODTestEnabled = true;
                DialogResult mRslt = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // A run happens only when the case is selected and the operator confirms placement
                // with OK. IsSkip_testCase is cleared first because RunFODtestCase returns false
                // at once while it is set.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    WebUIMessageReply dlgResult2 = FWAppObj.FWHost.ShowMessage("Please place TPR#7 on BSUT along with centered FOD and 2mm spacer in between.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    if (dlgResult2.ResponseButton == ResponseButton.OK)
                    {
                        CommonHelper.IsSkip_testCase = false;
                        // The first run uses a 1000 mA maximum load, a 60 °C limit and the W0_4T
                        // coil.
                        RunFOD(1000, testCase.TestResultObject, 60, CoilType.W0_4T);
                    }
                }
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;

                // When AnalogPingDetailsLogging is set, FOD load control is put back into
                // user-defined mode after the runs.
                if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.AnalogPingDetailsLogging))
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.UserDefined);
			}
			else
			{
				testObj.TestResultObject.UpdateTestResult(TestResult.ALLPASS);
				testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.");
			}
            return rslt;
        }


        public bool ValidateTest()
        {
            bool rslt = false;

            try
            {
                 // Renames the last signal capture to the test id plus the current run count, the
                 // same name the most recent RunFODtestCase used. Exceptions are logged and not
                 // rethrown.
                 ObjComm.ChangeLastSignalCapturename(this.testObj.TestId + icount.ToString(), testObj.TestId);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + e);
            }
            return rslt;
        }

		


		/// <summary>
		/// Run FOD for temp 
		/// </summary>
		/// <param name="dmaxcurrent_mA"></param>
		/// <param name="qITestResult"></param>
		/// <param name="maxtemp"></param>
		/// <param name="coil"></param>
		/// <returns></returns>
		public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult,int maxtemp,CoilType coil)
        {
        bool rslt=false;
            double detachCurrent, testDuration;


			try
			{
				// Each pass is one power-transfer run. The loop ends only through a return, or
				// through the break when a run cannot collect temperature data.
				while (true)
				{
					detachCurrent = 0.0;
					testDuration = 0.0;
					// RunFODtestCase returns true only when temperature data was available. The
					// force-stop, over-temperature and ping-retry flags are then checked in that
					// order; the last two are cleared so they do not carry into a later test.
					if (RunFODtestCase(dmaxcurrent_mA, coil, out testDuration, out detachCurrent, maxtemp))
					{
						if (CommonHelper.ForceStoptestCase)
						{
                            qITestResult.UpdateTestResult(TestResult.TESTNOTCOMPLETED);
							qITestResult.UpdateTestDesc("unable to run complete Test case.");
							return false;
						}
                        if (ModuleHelperTPR.fodReachedMaxTemp)
                        {
                            ModuleHelperTPR.fodReachedMaxTemp = false;
                            qITestResult.UpdateTestResult(TestResult.ALLFAIL);
                            qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                            return false;
                        }
                        if (CommonHelper.DigitalPingMaxRetry)
                        {
                            CommonHelper.DigitalPingMaxRetry = false;
                            qITestResult.UpdateTestResult(TestResult.NotTested);
                            qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
                            return false;
                        }
                        //check for maxcoolDowntime
                        if (testDuration > 0 && testDuration < 550)
						{
							DialogResult mRslt;
							//wait for cool down and then proceed
							if (detachCurrent > 400)
								mRslt = CoolDownFOD(detachCurrent);
							else
								mRslt = DialogResult.OK;

							if (mRslt == DialogResult.OK)
							{
								// A detach current at or below 400 mA, including the -1 set for a
								// user-defined load, ends the search and grades the results.
								if (detachCurrent <= 400)
								{
									// Highest peak over all runs so far. FirstOrDefault reports
									// the earliest run with that value: {1: 48.2, 2: 55.0} gives
									// 55.0 in run 2, which passes against 60.
									double dmaxtemp = itempvalues.Values.Max();
									if (dmaxtemp <= maxtemp)
									{
										qITestResult.UpdateTestResult(TestResult.ALLPASS);
										qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run"
																+ itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString()
																+ ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
									}
									else
									{
										qITestResult.UpdateTestResult(TestResult.ALLFAIL);
										qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run"
																+ itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString()
																+ ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
									}

									testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(),
																 Measurement_Unit.CEL, "None"));
									return rslt;
								}
								else
								{
									// Retries at 50 mA below the detach current. A detach at 820
									// mA gives 770 mA for the next run. A detach at 430 mA gives
									// 380, which is raised to 400, and the loop runs again either
									// way.
									dmaxcurrent_mA = (int)(detachCurrent - 50);
									if (dmaxcurrent_mA > 400)
										continue;
									else
										dmaxcurrent_mA = 400;
								}
							}
							else
							{
								qITestResult.UpdateTestResult(TestResult.TESTNOTCOMPLETED);
								qITestResult.UpdateTestDesc("Test aborted !");
								return rslt;
							}
						}
						else
						{
							// Same grading as above, used when the duration shows no partial
							// detach.
							double dmaxtemp = itempvalues.Values.Max();
							if (dmaxtemp <= maxtemp)
							{
								qITestResult.UpdateTestResult(TestResult.ALLPASS);
								qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run"
																+ itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString()
																+ ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
							}
							else
							{
								qITestResult.UpdateTestResult(TestResult.ALLFAIL);
								qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run"
																+ itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString()
																+ ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");
							}

							testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(),
															Measurement_Unit.CEL, "None"));
							return rslt;
						}

					}
					else
					{
						// A run without temperature data marks the case not tested and leaves the
						// loop.
						qITestResult.UpdateTestResult(TestResult.NotTested);
						qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
						break;
					}
				}
			}
			catch (Exception e)
			{
				   FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + e);
			}
        return rslt;
        }



		/// <summary>
		/// Run FOD 
		/// </summary>
		/// <param name="dmaxcurrent_mA"></param>
		/// <param name="coil"></param>
		/// <param name="TestDuration"></param>
		/// <param name="detachCurrent"></param>
		/// <param name="maxTemp"></param>
		/// <returns></returns>
		public bool RunFODtestCase(int dmaxcurrent_mA,CoilType coil,out double TestDuration,out double detachCurrent,int maxTemp)
        {
            bool rslt=false;
            TestDuration = 0.0;
            detachCurrent = 0.0;
            // Incremented before the early returns, so a skipped or force-stopped call still uses
            // up a run number.
            icount++;
			if (CommonHelper.ForceStoptestCase)
            {
                return false;
            }
            else if (CommonHelper.IsSkip_testCase)
            {
                return false;
            }
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString()+" mA");


			// Captures rectifier and coil voltage and current, plus both thermomux channels (the
			// setup prompt puts the ambient probe on 1 and the FOD on 2).
			List<MeasurementChannels> measChannels = new List<MeasurementChannels> {MeasurementChannels.V_Rectifier_mV, MeasurementChannels.I_Rectifier_mA,
						MeasurementChannels.V_Coil_mV, MeasurementChannels.I_Coil_mA, MeasurementChannels.Temperature_Ch1, MeasurementChannels.Temperature_Ch2 };
            //start message capture
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            // The capture is named test id plus run number; Stop_Service at the end uses the same
            // name.
            ObjComm.Start_Service(this.testObj.TestId + icount.ToString(), measChannels, true, 0x00DF);
            // rslt becomes true here and stays true for the rest of the run whatever the captured
            // messages show; only missing temperature data yields false.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                rslt = true;
                m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(command_for_SPP_Voltage: false, command_for_SPP_Current: false);
                int VoutSetting = 5000;

               //select coil
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true, true);



                //configure Ref Q factor
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 0x0A);

                Thread.Sleep(20);
                //set max current 
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt(VoutSetting);
                // The load is bounded between 50 mA and this run's maximum, which RunFOD lowers on
                // retries.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50);


               

                //start power transfer
                QIHelper.IsFODTestEnabled = true;
                C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;

                //configure wireless power tranfer
                ObjComm.StartTestCase(29, 1, coil, true, false, false);

                //Setting Optional FW Response
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(false, 335, true, 0);

                //HW action will be to place coil on chargin pad
                m_ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK);

                //get Temperature details logging
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;

                ObjComm.HwCoilAction(testCase.TestCaseEnum);


                // First wait, bounded by the ten-minute delay parameter. It watches for the status
                // element built by AddStatusMsgs and for the temperature limit.
                ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs(), 600, maxTemp);
 
                //#===========test case specific end


                bool chkCoolDown = (ObjComm.m_StrmSrv.QiMsgList.Any() && ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.End_Power_Transfer && ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.TEST_NOT_COMPLETED) == null &&
                    ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.MAXALLOWEDTEMP_REACHED) == null) && !ModuleHelperTPR.fodReachedMaxTemp;

                // A cool-down wait is needed only when the last Qi message ended power transfer
                // and there is no not-completed or max-temperature assertion and no
                // over-temperature flag.
                if (chkCoolDown)
                {
                    List<QIMsg> qseqlst = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.COOLDOWN).LastOrDefault()?.qIMsgs ?? new List<QIMsg>();

                    // The span of the last COOLDOWN phase is subtracted from the delay parameter,
                    // and the remainder plus 10 is waited. A phase 180 shorter than the delay
                    // gives a wait of 190. With no such phase, ttim equals the delay and only the
                    // 10-second margin is waited.
                    double ttim = qseqlst.Count > 0 ? qseqlst.Last().dStopTime - qseqlst.First().dStartTime : ObjComm.QITimingParameters._10_MinutesDelay;
                    //check if TPR waits for 10 Mins cool down
                    int totalDelaySec = 0;
                    if (ttim < ObjComm.QITimingParameters._10_MinutesDelay)
                        totalDelaySec = ObjComm.QITimingParameters._10_MinutesDelay - (int)ttim;

                    ObjComm.waitforvalidMsgsFOD_FOD_NAK_Skip(10, totalDelaySec + 10, iFWmsgCount, null, totalDelaySec + 10, maxTemp);

                }

                //STARTUP TEMP FOD DETACH and cooldown time Max  Collect Temperaturelog details
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                // Peak temperature tracked since EnableTempMaxValue was set, stored under this
                // run's number.
                double testMaxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                itempvalues.Add(icount, testMaxtemp);
                // MAXALLOWEDTEMP_REACHED marks the transmitter's detach, and STARTUP_TEMPREATURE
                // marks the start of heating.
                AssersionMsg detachAssL = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.MAXALLOWEDTEMP_REACHED);

                AssersionMsg startupAssL = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.STARTUP_TEMPREATURE);

                // When both assertions exist, the duration runs from the end of startup to the
                // start of detach. The detach current is the Eload of the nearest earlier entry
                // whose type code is 0xFF4.
                if (detachAssL != null && startupAssL != null)
                {
                    TestDuration = detachAssL.dStartTime - startupAssL.dStopTime;

                    // get Eload at power loss
                    for (int ctr = detachAssL.iMsgInd - 1; ctr > 0; ctr--)
                    {
                        if ((int)ObjComm.m_StrmSrv.FWAserMsgList[ctr].msgType == 0xFF4)
                        {
                            detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[ctr].EloadValue;
                            break;
                        }
                    }
                }
                else
                {
                    // With no detach, the configured maximum stands as the detach current. A run
                    // above 400 mA with a duration in range then gets a cool-down and a lower
                    // retry in RunFOD.
                    detachCurrent = dmaxcurrent_mA;

                    if (startupAssL != null)
                    {
                        if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                            TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - startupAssL.dStartTime;
                        bool useget_Eload = false;
                        // Takes the Eload of the latest 0xFF4 entry. If that entry's mode was
                        // user-defined, detachCurrent becomes -1, and RunFOD grades directly.
                        for (int ctr = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; ctr > 0; ctr--)
                        {
                            if ((int)ObjComm.m_StrmSrv.FWAserMsgList[ctr].msgType == 0xFF4)
                            {
                                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[ctr].EloadValue;
                                if (ObjComm.m_StrmSrv.FWAserMsgList[ctr].eloadMode == EloadMode.UserDefined)
                                    useget_Eload = true;
                                else
                                    useget_Eload = false;
                                break;
                            }
                        }
                        if (useget_Eload)
                        {

                            detachCurrent = -1;
                            dmaxcurrent_mA = -1;

                        }
                    }

                }
            }
            else
            {
                // Without temperature data the run returns false and RunFOD marks the case not
                // tested.
                detachCurrent = dmaxcurrent_mA;
                rslt = false;
            }

            //save captured file
            CommonHelper.IsTestcasesavin = false;
            // Reached on every path after the early returns, so each started capture is stopped
            // under its run's name.
            ObjComm.Stop_Service(this.testCase.TestId + icount.ToString(), null, false);


            return rslt;

        }


        public DialogResult CoolDownFOD(double cutOffCurrent)
        {
            DialogResult rslt = DialogResult.Cancel;
            // Turns the thermomux on only when temperature data is not already enabled.
            if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true); //should always start thermomux

            // Returns the operator's choice: OK once the FOD is back at ambient, Cancel to abort.
            // Only OK lets RunFOD continue.
            rslt = m_ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA "
                + "\nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
                FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
            return rslt;
        }

 
        #endregion
        #region Private Functions
        /// <summary>
        /// Adds all the assersion messages
        /// </summary>
        /// <returns>status message</returns>
        public StatusMessage AddStatusMsgs()
        {
            // Builds a one-element status message around End_Power_Transfer with the communication
            // texts. RunFODtestCase passes it to the first message wait only; the cool-down wait
            // gets null.
            List<StatusMessageElement> elemList = new List<StatusMessageElement>();

            StatusMessageElement elem = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.CommunicationEstablished);
            elem.strReceivedExpData = "Tester established Communication with BSUT.";
            elem.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";

            elemList.Add(elem);
            StatusMessage stsMsg = new StatusMessage(elemList, 1);
            return stsMsg;
        }
        #endregion

    }
}
