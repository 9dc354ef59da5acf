/*
 * Runs a heating test on a foreign object (FOD) placed with the TPR#5 coil, using operator prompts
 * and one or more power-transfer runs, and writes a PASS, FAIL, NA or Aborted verdict into the
 * test result. ExecuteTestcase prompts for the setup and calls RunFOD, which loops over
 * RunFODtestCase. Each run starts a streaming service, configures the tester's load window, waits
 * for messages and stores that run's peak temperature in itempvalues under the counter icount.
 * Each run also reports how long the transfer lasted and the load current at which it stopped.
 * When power is cut early, RunFOD waits for a cool-down confirmation from CoolDownFOD and retries
 * with a lower maximum load. ValidateTest renames the last signal capture from the per-run name to
 * the plain test id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading;

using AppFrameWork;

using LordeLix;
using TelroTraTPR;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCases
{
  public class TD_5_4_3_1_Test_25b_Second_Part : iTestCase
  {
    public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
    public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
    QI_TesterCommCfg m_ObjComm = null;
    TestCaseDetails testObj = null;

    private List<QIvalidationhelper> _qivalidation = null;
    public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
    /// <summary>
    /// Run counter, incremented at the start of every RunFODtestCase call and never reset. It makes
    /// each streaming service name (TestId + icount) and each itempvalues key unique, so
    /// Dictionary.Add cannot hit a duplicate key.
    /// </summary>
    int icount = 0;
    /// <summary>
    /// Reset to 0 here and in ExecuteTestcase, then passed unchanged to every waitforvalidMsgsFOD
    /// call.
    /// </summary>
    int iFWmsgCount = 0;
    /// <summary>
    /// Peak temperature of each completed run, keyed by run number. RunFOD takes the maximum over
    /// all runs, so earlier attempts in a retry sequence still count toward the verdict.
    /// </summary>
    Dictionary<int, double> itempvalues = new Dictionary<int, double>();

    public TD_5_4_3_1_Test_25b_Second_Part()
    {
      iFWmsgCount = 0;
      m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);

      _qivalidation = new List<QIvalidationhelper>();
    }
    #region Exceute test case

    public bool ExecuteTestcase()
    {
      bool bretVal = false;

      iFWmsgCount = 0;

      AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;

      // The operator's answer to this prompt is overwritten below without being read, because the
      // only button offered is OK.
      DialogResult diaRes = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1" +
                          " and FOD to Channel-2 of thermomux.",
                                                                     AppFrameWork.FWAppObj.FWHost.AppDisplayName,
                                                                     MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
      // Unselected test cases skip straight to disabling the stream, leaving the result untouched.
      if (testCase.TestResultObject.m_IsSelected)
      {
        if (CommonHelper.ForceStoptestCase)
          return false;

        diaRes = AppFrameWork.FWAppObj.FWHost.ShowMessage("Please place 2.0mm Spacer in between TPR#5 coil and Off-centered (FOD#1) then click Ok.",
                                                                     AppFrameWork.FWAppObj.FWHost.AppDisplayName,
                                                                     MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        if (diaRes == DialogResult.OK)
        {
          CommonHelper.IsSkip_testCase = false;

          // Starts at a 1000 mA load ceiling with a 60 °C limit. RunFOD may lower the ceiling on
          // later runs.
          RunFOD(1000, testCase.TestResultObject, 60);
        }
      }
      AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;

      // In developer mode, the electronic load is switched to debug mode after the test.
      if (AppFrameWork.FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CMD_DEVELOPER_MODE))
        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ControlFODtestCaseLoad(EloadMode.DEBUG_MODE);

      // bretVal is never assigned after initialisation, so this method returns false whatever the
      // outcome; the verdict lives in TestResultObject.
      return bretVal;
    }


    /// <summary>
    /// Repeats runs until one of the checks below writes a verdict and breaks out. The checks are
    /// evaluated in order: force stop, over-temperature, digital-ping retries, early power cut,
    /// normal completion. It returns false on every path, including the catch.
    /// </summary>
    public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
    {
      bool bretVal = false;
      double TestDuration, cutOffCurrent;
      bool returnValue;


      try
      {
        while (true)
        {
          TestDuration = 0;
          cutOffCurrent = 0;
          // A false return means the run was skipped, was force-stopped before starting, or found
          // temperature streaming unavailable. All of these are reported as NA via the else
          // branch.
          if (RunFODtestCase(dmaxcurrent_mA, out TestDuration, out cutOffCurrent, maxtemp))
          {
            if (CommonHelper.ForceStoptestCase)
            {
              qITestResult.UpdateTestResult(TestResult.Aborted);
              qITestResult.UpdateTestDesc("unable to run complete Test case.", -1);

              returnValue = false;
              break;
            }

            if (ModuleHelperTPR.fodReachedMaxTemp)
            {
              // The flag is cleared before failing so that a later test case does not inherit it.
              ModuleHelperTPR.fodReachedMaxTemp = false;
              qITestResult.UpdateTestResult(TestResult.FAIL);
              qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({FWAppObj.FWHost.RTDataManager.MaxTemperatureValue}°C)", -1);

              returnValue = false;
              break;
            }

            if (CommonHelper.DigitalPingMaxRetry)
            {
              CommonHelper.DigitalPingMaxRetry = false;

              qITestResult.UpdateTestResult(TestResult.NA);
              qITestResult.UpdateTestDesc($"Digital Ping Retries Exceeded", -1);
              returnValue = false;
              break;
            }
            else if ((TestDuration > 0 && TestDuration < 550))
            {
              DialogResult diaresult = DialogResult.None;

              // Cool-down is only requested when the cut happened above 50 mA; at or below 50 mA
              // (including the -1 debug marker) the result is evaluated directly.
              if (cutOffCurrent > 50)
              {
                diaresult = CoolDownFOD(cutOffCurrent);
              }
              else
                diaresult = DialogResult.OK;

              if (diaresult == DialogResult.OK)
              {
                if (cutOffCurrent <= 50)
                {
                  // Values.Max cannot see an empty dictionary here, because RunFODtestCase only
                  // returns true after adding this run's entry.
                  double dmaxtemp = itempvalues.Values.Max();
                  if (dmaxtemp <= maxtemp)
                  {
                    qITestResult.UpdateTestResult(TestResult.PASS);
                    // FirstOrDefault finds the run number whose stored peak equals the maximum; if
                    // several runs tie, the first one in enumeration order is named.
                    qITestResult.UpdateTestDesc($"FO reached Max temperature of :{ dmaxtemp.ToString("##.###")} °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + $", Spec Limit is [ <{maxtemp} °C]", -1);
                  }
                  else
                  {
                    qITestResult.UpdateTestResult(TestResult.FAIL);
                    qITestResult.UpdateTestDesc($"FO reached Max temperature of :{ dmaxtemp.ToString("##.###")} °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + $", Spec Limit is [ <{maxtemp} °C]", -1);
                  }

                  testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(),
                              Measurement_Unit.degreeCelsius, "None"));

                  returnValue = bretVal;
                  break;
                }
                else
                {
                  // Retries 50 mA below the cut-off current, with a floor of 50 mA. For example, a
                  // cut at 800 gives a ceiling of 750, while a cut at 90 gives 40, which is raised
                  // to 50.
                  dmaxcurrent_mA = (int)(cutOffCurrent - 50);
                  if (!(dmaxcurrent_mA > 50))
                    dmaxcurrent_mA = 50;

                  continue;
                }

              }
              else
              {
                // Reached when the operator clicks Cancel in the cool-down dialog.
                qITestResult.UpdateTestResult(TestResult.Aborted);
                qITestResult.UpdateTestDesc("Test aborted !", -1);
                returnValue = bretVal;
                break;

              }
            }
            else
            {
              double dmaxtemp = itempvalues.Values.Max();
              // This branch compares against a fixed 60 rather than maxtemp, although the message
              // still prints maxtemp as the limit.
              if (dmaxtemp <= 60)
              {
                qITestResult.UpdateTestResult(TestResult.PASS);
                qITestResult.UpdateTestDesc($"FO reached Max temperature of :{ dmaxtemp.ToString("##.###")} °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + $", Spec Limit is [ <{maxtemp} °C]", -1);
              }
              else
              {
                qITestResult.UpdateTestResult(TestResult.FAIL);
                qITestResult.UpdateTestDesc($"FO reached Max temperature of :{ dmaxtemp.ToString("##.###")} °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + $", Spec Limit is [ <{maxtemp} °C]", -1);
              }
              testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dmaxtemp.ToString(),
                          Measurement_Unit.degreeCelsius, "None"));

              returnValue = bretVal;
              break;
            }
          }
          else
          {
            qITestResult.UpdateTestResult(TestResult.NA);
            qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
            returnValue = bretVal;
            break;
          }

        }
      }
      catch (Exception ex)
      {
        // Any exception from the run, such as Last on an empty message list, ends here.
        // Max-temperature tracking is switched off and the current run's streaming service is
        // stopped before the result is marked Aborted.
        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CONSOLE, testCase.TestId + " -> ValidateTest()" + ex);
        AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
        ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null, false);
        qITestResult.UpdateTestResult(TestResult.Aborted);
        qITestResult.UpdateTestDesc("unable to run complete Test case.", -1);
        returnValue = bretVal;
      }
      return returnValue;
    }

    /// <summary>
    /// Performs one powered run with the given load ceiling. TestDuration and detachCurrent are
    /// zero on early exits, and otherwise are derived from the streamed messages after the run. The
    /// method returns true only when temperature streaming was active, which is also the only path
    /// that adds an itempvalues entry.
    /// </summary>
    public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
    {
      bool bretVal = false;

      TestDuration = 0;
      detachCurrent = 0;

      // Incremented before the stop and skip checks, so a skipped call still consumes a run
      // number.
      icount++;
      if (CommonHelper.ForceStoptestCase)
        return false;
      else if (CommonHelper.IsSkip_testCase)
        return false;

      FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CONSOLE, "FOD test case : Start: Max current: " + dmaxcurrent_mA.ToString() + " mA");
      List<MeasurementChannels> channels = new List<MeasurementChannels>
        { MeasurementChannels.TPR_TOTAL_POWER, MeasurementChannels.FOD_POWER, MeasurementChannels.rx_p_coil_emissions_mW,
          MeasurementChannels.Unwanted_Power, MeasurementChannels.RX_REPORTED_TEMP, MeasurementChannels.Ambient_TEMP  };
      AppFrameWork.FWAppObj.FWHost.RTDataManager.ResetDataManager();
      //________ Reset Channel stream and Streaming service ________
      ObjComm.Start_Service(testCase.TestId + icount.ToString(), channels, true, 495);

      // Both the stream flag set by ExecuteTestcase and live thermomux data are required.
      // Otherwise the run reports detachCurrent equal to the ceiling and returns false.
      if (AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
      {
        bretVal = true;


        m_ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
        Thread.Sleep(30);
        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Unigted_Mat_Tx6_WPC_8_WPT_2, true, true);
        Thread.Sleep(20);

        // The load window spans from a 50 mA minimum up to the current ceiling, so lowering
        // dmaxcurrent_mA in RunFOD narrows this window on the next run.
        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRPP(true, 3900);
        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRectifiedVolt(5000);
        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);
        LordeLix.QIHelper.IsFODTestEnabled = true;
        C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
        ObjComm.StartTestCase(29, 1, CoilType.Unigted_Mat_Tx6_WPC_8_WPT_2);
        m_ObjComm.ShowMessage_Place_and_remove("Place TPR#5 Coil on base Station along with FOD and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);
        // Peak tracking is enabled only after the coil and FOD are placed, so the recorded maximum
        // covers the powered phase of this run.
        AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;

        ObjComm.HwCoilAction(testCase.TestCaseEnum);

        // The first wait runs for up to the ten-minute delay and uses AddStatusMsgs_A to prompt
        // the operator until a ping response shows communication is established.
        ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp);

        // A timeout with no FAIL or ABORTED message and no over-temperature means the transfer is
        // still running. A second wait then tops up the time spent in the last
        // rectified-calibration phase. QiMsgList.Last throws if the list is empty.
        if (ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.TIMEDOUT &&
            ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.FAIL) == null &&
            ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.ABORTED) == null &&
            !ModuleHelperTPR.fodReachedMaxTemp
            )
        {
          var allPhases = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs());

          var phases = allPhases.FindAll(x => x.PhaseType == Phase_Type.RECTIFIED_CALIBRATION_PHASE);
          var lastPhaseMsgs = phases.LastOrDefault()?.qIMsgs;

          // Duration runs from the first message start to the last message stop in the final
          // calibration phase, or 0 if no such phase exists.
          var maxduration = lastPhaseMsgs == null ? 0 : lastPhaseMsgs.Last().dStopTime - lastPhaseMsgs.First().dStartTime;
          int i2Sec = 0;
          // For example, if the delay value were 600 and the last phase lasted 450, the second
          // wait would be 150 + 10 = 160.
          if (maxduration < ObjComm.QITimingParameters._10_MinutesDelay)
            i2Sec = ObjComm.QITimingParameters._10_MinutesDelay - (int)maxduration;

          ObjComm.waitforvalidMsgsFOD(10, i2Sec + 10, iFWmsgCount, null, maxTemp);
        }

        AppFrameWork.FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
        double dmaxtemp = AppFrameWork.FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
        // Key icount is unique per call, so Add does not throw on repeated runs.
        itempvalues.Add(icount, dmaxtemp);

        var msg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.ABORTED);
        var passmsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.PASS);
        // An ABORTED message after a PASS means the transmitter stopped transfer. The duration is
        // measured from the end of the PASS message to the start of the abort.
        if (msg != null && passmsg != null)
        {
          TestDuration = msg.dStartTime - passmsg.dStopTime;

          // Walks backward from just before the abort message to find the most recent load step.
          // Index 0 is never checked, and if no load step is found, detachCurrent stays 0.
          for (int iN1 = msg.iMsgInd - 1; iN1 > 0; iN1--)
          {
            if (ObjComm.m_StrmSrv.FWAserMsgList[iN1].msgType == MsgType.QI_MSG_LOAD_STEP)
            {
              detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[iN1].EloadValue;
              break;
            }
          }
        }
        else
        {
          // Without an abort, the cut-off defaults to the ceiling. If a PASS exists, the duration
          // runs to the last streamed message, and the latest load step's current overrides the
          // default.
          detachCurrent = dmaxcurrent_mA;
          if (passmsg != null)
          {
            if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - passmsg.dStartTime;
            bool bDebugMode = false;
            for (int i2 = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i2 > 0; i2--)
            {
              if (ObjComm.m_StrmSrv.FWAserMsgList[i2].msgType == MsgType.QI_MSG_LOAD_STEP)
              {
                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i2].EloadValue;
                if (ObjComm.m_StrmSrv.FWAserMsgList[i2].eloadMode == EloadMode.DEBUG_MODE)
                  bDebugMode = true;
                else
                  bDebugMode = false;

                break;
              }
            }
            if (bDebugMode)
            {
              // A debug-mode load step marks the cut-off as -1, which RunFOD treats like a cut at
              // or below 50 mA.
              detachCurrent = -1;
              dmaxcurrent_mA = -1;
            }
          }
        }
      }
      else
      {
        detachCurrent = dmaxcurrent_mA;
        bretVal = false;
      }
      // Runs on every path that started the service, clearing the save flag and stopping this
      // run's named service.
      CommonHelper.IsTestcasesavin = false;
      ObjComm.Stop_Service(testCase.TestId + icount.ToString(), null, false);
      return bretVal;
    }

    /// <summary>
    /// Asks the operator to wait for the FOD to cool to ambient before the next run, and returns OK
    /// to continue or Cancel to abort. The thermomux is switched on first if temperature data is
    /// not already flowing.
    /// </summary>
    public DialogResult CoolDownFOD(double cutOffCurrent)
    {
      DialogResult diRet = DialogResult.Cancel;

      if (AppFrameWork.FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == false)
        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

      diRet = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA " +
                                                       "\nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + Environment.NewLine,
                                                       AppFrameWork.FWAppObj.FWHost.AppDisplayName,
                                                       MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
      return diRet;
    }
    public bool ValidateTest()
    {
      bool bretVal = false;

      try
      {
        // Renames the capture stored under the last run's name (TestId + icount) to the plain test
        // id. A failure is only logged, and the method always returns false.
        ObjComm.ChangeLastSignalCapturename(testObj.TestId + icount.ToString(), testObj.TestId);
      }
      catch (Exception ex)
      {
        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.CONSOLE, testCase.TestId + " -> ValidateTest()" + ex);
      }

      return bretVal;
    }
    #endregion Exceute test case

    #region Status msgs


    /// <summary>
    /// Builds the single status check used by the first wait: it expects one ping response marking
    /// communication established. The two strings are shown to the operator depending on whether
    /// that response has arrived.
    /// </summary>
    public StatusMessage AddStatusMsgs_A()
    {
      List<StatusMessageElement> myList = new List<StatusMessageElement>();
      StatusMessageElement StatusMsgObj = new StatusMessageElement(MsgType.ESTABLISH_COMM, false, 1, MsgDecodedEnum.QI_MSG_PING_RESP);
      StatusMsgObj.strReceivedExpData = "Tester established Communication with BSUT.";
      StatusMsgObj.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
      myList.Add(StatusMsgObj);



      StatusMessage StatusMsgs = new StatusMessage(myList, 1);
      return StatusMsgs;
    }

    #endregion
  }

}
