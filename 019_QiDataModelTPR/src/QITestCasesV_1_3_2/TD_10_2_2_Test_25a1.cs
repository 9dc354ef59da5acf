/*
 * Runs a heating test: the tester draws load from a base station through a coil with a foreign
 * object on it, records the object's peak temperature for each run, and grades the peak against a
 * limit. ExecuteTestcase prompts the operator and calls RunFOD. RunFOD loops over RunFODtestCase,
 * which configures the loads and waits for messages. Each run stores its peak temperature in
 * itempvalues and reports how long power lasted and the load current when power stopped. If power
 * stopped early above 50 mA, CoolDownFOD waits for the operator and the next run uses 50 mA less.
 * icount and itempvalues persist across runs on the instance, and ValidateTest uses icount to find
 * the last run's capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LordeLix;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;
using TelroTraTPR;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
  public class TD_10_2_2_Test_25a1 : iTestCase
  {
    #region member variable

    /// <summary>
    /// Obtained once in the constructor; every hardware call, message list and capture in this
    /// class goes through this object.
    /// </summary>
    QI_TesterCommCfg m_ObjComm = null;

    public QI_TesterCommCfg ObjComm
    {
      get { return m_ObjComm; }
      set { m_ObjComm = value; }
    }

    QiDataResultsModel.TestCaseDetails testObj = null;

    public QiDataResultsModel.TestCaseDetails testCase
    {
      get { return testObj; }
      set { testObj = value; }
    }
    //Phase Validation parameter
    List<QIvalidationhelper> _qivalidation = null;

    public List<QIvalidationhelper> qIvalidationhelpers
    {
      get { return _qivalidation; }
      set { _qivalidation = value; }
    }



    /// <summary>
    /// Incremented on every entry to RunFODtestCase, including early exits; it keys itempvalues and
    /// names each stored capture.
    /// </summary>
    int icount = 0;

    int iFWmsgCount = 0;


    /// <summary>
    /// Peak temperature per run, keyed by icount. Keys cannot repeat while icount only grows. Every
    /// run that returns true adds an entry first, so Max() in RunFOD never sees an empty
    /// collection.
    /// </summary>
    Dictionary<int, double> itempvalues = new Dictionary<int, double>();
    #endregion

    #region constructor
    public TD_10_2_2_Test_25a1()
    {
      iFWmsgCount = 0;
      m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
      _qivalidation = new List<QIvalidationhelper>();

    }
    #endregion
    #region Public

    public bool ExecuteTestcase()
    {
      var status = false;
      iFWmsgCount = 0;
      // The channel prompt is shown even when the case is not selected, and its result is
      // overwritten below.
      DialogResult dr = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
      // An unselected case returns false without running.
      if (testCase.TestResultObject.m_IsSelected)
      {


        dr = FWAppObj.FWHost.ShowMessage("Please place 2.0mm Spacer in between TPR#5 coil and RFO#1 and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
        if (dr == DialogResult.OK)
        {

          //RunTestcase 1000 mA
          CommonHelper.IsSkip_testCase = false;
          // The first run uses 1000 mA with a 60 limit; RunFOD lowers the current for later runs.
          RunFOD(1000, testCase.TestResultObject, 60);
          qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.get_no_rsp, CoilType.TPRCoilinNPTRStd));


        }
      }

      // The outcome is written to TestResultObject by RunFOD; the returned flag stays false.
      return status;
    }
    #endregion private
    /// <summary>
    /// Repeats runs until a verdict is reached and records it on qITestResult; bRes is never set,
    /// so callers read the result object rather than the return value.
    /// </summary>
    public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult, int maxtemp)
    {
      var bRes = false;
      try
      {
        // Each iteration is one heating run. The loop ends only by a return, the break below, or
        // an exception.
        while (true)
        {
          double TestDuration = 0, cutOffCurrent = 0;
          if (RunFODtestCase(dmaxcurrent_mA, out TestDuration, out cutOffCurrent, maxtemp) == true)
          {
            // Order matters here: a forced stop, then over-temperature, then exceeded ping
            // retries, then missing messages. The two module flags are cleared so a later test
            // does not see them.
            if (CommonHelper.ForceStoptestCase == true)
            {
              qITestResult.UpdateTestResult(TestResult.Error);
              qITestResult.UpdateTestDesc("unable to run complete Test case.");
              return false;
            }

            if (ModuleHelperTPR.fodReachedMaxTemp == true)
            {
              ModuleHelperTPR.fodReachedMaxTemp = false;
              qITestResult.UpdateTestResult(TestResult.FAIL);
              qITestResult.UpdateTestDesc($"Tester Force stopped Testcase due to reading high temperature ({FWAppObj.FWHost.RTDataManager.MaxTemperatureValue}°C)");
              return false;
            }

            // Exceeding the digital ping retries is graded PASS.
            if (CommonHelper.DigitalPingMaxRetry == true)
            {
              CommonHelper.DigitalPingMaxRetry = false;
              qITestResult.UpdateTestResult(TestResult.PASS);
              qITestResult.UpdateTestDesc("Digital Ping Retries Exceeded");
              return false;
            }

            // No Qi messages at all means the station never started a digital ping. TestDesc is
            // cleared first so only this text remains.
            if (ObjComm.GetupdatedQImsgs().Count <= 0)
            {

              qITestResult.TestDesc = "";
              qITestResult.UpdateTestDesc("BSUT doesnot initiate Digital Ping");
              qITestResult.TestResult = TestResult.TestNotSupported;
              return false;
            }
            else if (TestDuration > 0.00 && TestDuration < 550)
            {
              // The interval is strictly between 0 and 550, so the transmitter stopped power
              // early. Above 50 mA the operator must let the object cool before the next run; at
              // or below 50 mA the verdict is given now.
              DialogResult qry = DialogResult.None;

              if (cutOffCurrent > 50)
                qry = CoolDownFOD(cutOffCurrent);
              else
                qry = DialogResult.OK;

              if (qry == DialogResult.OK)
              {
                if (cutOffCurrent <= 50)
                {
                  // The peak is taken over all runs so far, not only the last one. The reported
                  // run is the first key holding that value.
                  var dmaxtemp = itempvalues.Values.Max();

                  if (dmaxtemp <= maxtemp)
                  {
                    qITestResult.UpdateTestResult(TestResult.PASS);
                    qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");

                  }
                  else
                  {
                    qITestResult.UpdateTestResult(TestResult.FAIL);

                    qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");

                  }
                  return bRes;

                }
                else
                {
                  // For example, a cut-off at 420 mA gives 370 mA for the next run. A cut-off at
                  // 80 mA gives 30 mA, which is raised to 50 so that a further run can still
                  // start.
                  dmaxcurrent_mA = (int)(cutOffCurrent - 50);
                  if (!(dmaxcurrent_mA > 50))
                    dmaxcurrent_mA = 50;// Ensuring that the next testcase runs    
                }


              }
              else
              {
                // Cancel on the cooldown prompt ends the test as Error.
                qITestResult.UpdateTestResult(TestResult.Error);
                qITestResult.UpdateTestDesc("Test aborted !");
                return bRes;
              }
            }
            else
            {

              // Reached when the interval is 0 or at least 550, meaning power held or no timing
              // was found. The peak is compared with a literal 60.0.
              var dmaxtemp = itempvalues.Values.Max();

              if (dmaxtemp <= 60.0)
              {
                qITestResult.UpdateTestResult(TestResult.PASS);
                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");

              }
              else
              {
                qITestResult.UpdateTestResult(TestResult.FAIL);

                qITestResult.UpdateTestDesc("FO reached Max temperature of :" + dmaxtemp.ToString("##.###") + " °C in run" + itempvalues.FirstOrDefault(x => x.Value == dmaxtemp).Key.ToString() + ", Spec Limit is [ <" + maxtemp.ToString() + " °C]");

              }

              return bRes;
            }
          }
          else
          {
            // RunFODtestCase returned false because of a forced stop, the skip flag, or a disabled
            // temperature stream; the loop then exits.
            qITestResult.UpdateTestResult(TestResult.TestNotSupported);
            qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
            break;
          }
        }
      }
      catch (Exception ex)
      {
        // The exception is only logged; the result object keeps whatever was set before it.
        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex.ToString());
      }

      return bRes;
    }
    /// <summary>
    /// Runs once at the given maximum load. TestDuration and detachCurrent go back to RunFOD, and
    /// the return is true only when temperature streaming and data are both enabled.
    /// </summary>
    public bool RunFODtestCase(int dmaxcurrent_mA, out double TestDuration, out double detachCurrent, int maxTemp)
    {
      bool bRet = false;
      TestDuration = 0;
      detachCurrent = 0;
      icount++;

      // These exits come after icount is incremented but before Start_Service, so no capture is
      // stopped and no temperature is stored.
      if (CommonHelper.ForceStoptestCase) return false;
      if (CommonHelper.IsSkip_testCase) return false;
      FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "FOD test case : Start: Max current: " + dmaxcurrent_mA + " mA");

      List<MeasurementChannels> mMeasurementChannelsList = new List<MeasurementChannels>(){
        MeasurementChannels.Rectified_Voltage,
        MeasurementChannels.Rectified_Current,
        MeasurementChannels.VOUT,
        MeasurementChannels.IOUT,
        MeasurementChannels.Temp_CH1,
        MeasurementChannels.Temp_CH2,
      };

      // Reset before the service starts so that MaxTemperatureValue covers only this run.
      FWAppObj.FWHost.RTDataManager.ResetDataManager();
      ObjComm.Start_Service(testCase.TestId, mMeasurementChannelsList, true, 495);


      if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
      {
        bRet = true;
        ObjComm.ShowMessage_Place_and_remove("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, true);
        // The coil stays off the station while the previous case is cleared, the coil is selected,
        // loads are set (maximum dmaxcurrent_mA, minimum 50) and the test starts. Only then is the
        // operator asked to place it.
        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPRCoilinNPTRStd, true);

        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1.0);
        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1.0);

        FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
        LordeLix.QIHelper.IsFODTestEnabled = true;
        TelroTraTPR.C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
        ObjComm.StartTestCase_V_1_3(2, CoilType.TPRCoilinNPTRStd, SectionID.Section13);

        ObjComm.ShowMessage_Place_and_remove("Place the Coil on base Station along with FOD and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, false);

        var WaitTime = 10;



        ObjComm.HwCoilAction(testCase.TestCaseEnum);

        // The first wait expects the FODdetection status from AddStatusMsgs_A.
        ObjComm.waitforvalidMsgsFOD(WaitTime, ObjComm.QITimingParameters._10_MinutesDelay, iFWmsgCount, AddStatusMsgs_A(), maxTemp, false);

        // If the last message is FODdetection with no analog ping failure, no detach and no
        // over-temperature, power is still flowing, so the rest of the window is waited out.
        if (ObjComm.m_StrmSrv.QiMsgList.Count > 0 && ((ObjComm.m_StrmSrv.QiMsgList.Last().msgType == MsgType.FODdetection) && (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.AnalogPingFail) == null) && (ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.CoilDetached) == null) && (ModuleHelperTPR.fodReachedMaxTemp == false)))
        {
          // With no power-transfer phase none of the window has passed yet, so the whole
          // window is waited.
          var Updatedmsgs = ModuleHelperTPR.updatePhasestoList(ObjComm.GetupdatedQImsgs()).FindAll(x => x.PhaseType == Phase_Type.QiPowerTransfer).LastOrDefault()?.qIMsgs;
          // Measured from the first start to the last stop of the last power-transfer phase. For
          // example, with a window of W and D already elapsed, the wait is W−D+10; when D ≥ W, it
          // is 10.
          var Duration = Updatedmsgs == null ? 0 : Updatedmsgs.Last().dStopTime - Updatedmsgs.First().dStartTime;
          int waitingTime = 0;

          if (Duration < ObjComm.QITimingParameters._10_MinutesDelay)
            waitingTime = ObjComm.QITimingParameters._10_MinutesDelay - (int)Duration;

          ObjComm.waitforvalidMsgsFOD(WaitTime, waitingTime + 10, iFWmsgCount, null, maxTemp, false);


        }

        // Peak tracking stops before the peak is read, so the stored value covers only this run.
        FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;

        var dmaxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
        itempvalues.Add(icount, dmaxtemp);

        var DetachMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.CoilDetached);

        var SerciceReqMsg = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.testStatus == TestStatus.ServiceRequestedByFODTest);
        if (DetachMsg != null && SerciceReqMsg != null)
        {
          // Power lasted from the end of the service request to the start of the detach. The load
          // at detach comes from the nearest RPP_Ctrl_Status before the detach message.
          TestDuration = DetachMsg.dStartTime - SerciceReqMsg.dStopTime;
          for (int i = DetachMsg.iMsgInd - 1; i > 0; i--)
          {
            if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.RPP_Ctrl_Status)
            {
              detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
              break;
            }
          }

        }
        else
        {

          // Without a detach, the current defaults to the configured maximum.
          detachCurrent = dmaxcurrent_mA;

          if (SerciceReqMsg != null)
          {
            // Without a detach, the interval runs to the last Qi message.
            if (ObjComm.m_StrmSrv.AllQImsgs.Any())
                TestDuration = ObjComm.m_StrmSrv.AllQImsgs.Last().dStopTime - SerciceReqMsg.dStartTime;




            // The newest RPP_Ctrl_Status supplies the current. If it was in CC mode, detachCurrent
            // becomes -1, which RunFOD treats as at or below 50 mA.
            var add = false;
            for (int i = ObjComm.m_StrmSrv.FWAserMsgList.Count - 1; i > 0; i--)
            {

              if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.RPP_Ctrl_Status)
              {

                detachCurrent = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;

                if (ObjComm.m_StrmSrv.FWAserMsgList[i].eloadMode == EloadMode.CC_Mode)
                  add = true;
                else
                  add = false;
                break;
              }
            }
            if (add == true)
            {
              detachCurrent = -1.000;
              dmaxcurrent_mA = -1;
            }



          }

        }
      }
      else
      {
        // With streaming disabled, RunFOD stops and grades the test TestNotSupported.
        detachCurrent = dmaxcurrent_mA;
        bRet = false;
      }

      QiDataResultsModel.CommonHelper.IsTestcasesavin = false;
      // The capture is stopped on both paths and named with the run number; ValidateTest later
      // renames the last one.
      ObjComm.Stop_Service(testCase.TestId + "_Run" + icount.ToString());
      return bRet;
    }

    /// <summary>
    /// Turns the thermomux on if temperature data is off, then blocks on an OK/Cancel prompt;
    /// RunFOD runs again only on OK.
    /// </summary>
    public DialogResult CoolDownFOD(double cutOffCurrent)
    {
      //DownLoad Data for ThermoMux
      DialogResult res = DialogResult.Cancel;
      if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);


      res = ObjComm.ShowMessageFODTestCases("Power Transmitter removed Power Signal at " + cutOffCurrent.ToString("#0.###") + " mA \nClick OK once FOD reaches Ambient Temperature or Click Cancel to skip this test Case" + System.Environment.NewLine, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
      return res;
    }

    /// <summary>
    /// Renames the capture TestId_Run{icount}, which is the last run's, to TestId. The returned
    /// flag stays false.
    /// </summary>
    public bool ValidateTest()
    {
      bool res = false;
      try
      {



        ObjComm.ChangeLastSignalCapturename(testObj.TestId + "_Run" + icount.ToString(), testObj.TestId);
      }
      catch (Exception ex)
      {
        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, (testCase.TestId + " -> ValidateTest()" + ex.ToString()));
      }

      return res;

    }


    #region FOD  Test-1 Method

    /// <summary>
    /// Builds the expectation for the first wait: one FODdetection element, with the texts shown
    /// while it is awaited and once it is received.
    /// </summary>
    public StatusMessage AddStatusMsgs_A()
    {
      List<StatusMessageElement> lstMsgs = new List<StatusMessageElement>();
      StatusMessageElement msg1 = new StatusMessageElement(MsgType.FODdetection, false, 1, MsgDecodedEnum.FOD_Status, null);
      msg1.strReceivedExpData = "Tester established Communication with BSUT.";
      msg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";

      lstMsgs.Add(msg1);


      StatusMessage statMsg = new StatusMessage(lstMsgs, 1);


      return statMsg;

    }

    #endregion
  }
}
