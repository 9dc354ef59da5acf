/*
 * Runs one compliance subtest against a device under test, then grades the message log it
 * captured. ExecuteTestcase starts the tester service, moves the tester through polling into the
 * power transfer phase, and waits on the status condition built by AddStatusMsgs20b. It stores the
 * captured messages as an entry of qIvalidationhelpers and then stops the service. ValidateTest
 * runs afterwards on the first stored entry and hands it to ValidateSubtest2. ValidateSubtest2
 * finds the power transfer phase that holds a Control Error of -60, checks the earlier
 * identification, configuration and hold-off packets, and grades voltage averages read at fixed
 * offsets after that packet.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCases
{
  /// <summary>
  /// Implements iTestCase. testCase must be set before either public step runs, and ExecuteTestcase
  /// must run before ValidateTest, because validation reads only what execution added to
  /// qIvalidationhelpers.
  /// </summary>
  public  class TD_5_3_5_4_Test_20b : iTestCase
    {

      #region Init

      /// <summary>
      /// Wraps testObj. ExecuteTestcase reads TestId and TestResultObject from it without a null
      /// check, so assigning it is a precondition.
      /// </summary>
      public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
      /// <summary>
      /// Same field that ValidateSubtest2 reads directly as m_ObjComm, so replacing it through this
      /// setter changes both execution and validation.
      /// </summary>
      public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

      /// <summary>
      /// Validators
      /// </summary>
      public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }


      private QI_TesterCommCfg m_ObjComm = null;
      private QiDataResultsModel.TestCaseDetails testObj = null;
      private List<QIvalidationhelper> _qivalidation = null;

      public TD_5_3_5_4_Test_20b()
      {
          // The communication object is fetched once here. Each later call on this instance goes
          // through it unless ObjComm is reassigned.
          m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
          // The list starts empty so ValidateTest can tell a run that captured nothing (Count 0,
          // reported NotTested) from one that did.
          _qivalidation = new List<QIvalidationhelper>();
      }

      #endregion
      #region Test Execution

      /// <summary>
      /// Start_Service and Stop_Service bracket the run with the same TestId. The procedure between
      /// them runs only when the result object is marked selected. An unselected case therefore
      /// adds nothing to qIvalidationhelpers and later validates as NotTested.
      /// </summary>
      public bool ExecuteTestcase()
      {
          bool blnResult = false;
          ObjComm.Start_Service(testObj.TestId);

          #region Execute Test Procedure

          // This coil type is passed to StartTestCase and to LEAVEPOLLING, and it is stored with
          // the captured messages. All three therefore describe the same load step.
          CoilType CoilActionType = CoilType.LoadStep_2;
          ComplianceSubtestEnum subtest = ComplianceSubtestEnum.Subtest_1;
          if (testCase.TestResultObject.m_IsSelected)
          {
              string strMsg = "Monitor Picoscope application and measure from Control Error Value -60 to next Control Error packet .," + Environment.NewLine
                          + "Update Measured values.";

              ObjComm.StartTestCase(24, 2, CoilActionType);

              // The order is start polling, wait a fixed 500 through WaitFor, then leave polling
              // with the coil type. Capture begins only after this sequence.
              ObjComm.Pol_UserInteractions(TestAction.STARTPOLLING);
              ObjComm.WaitFor(500, null);

              ObjComm.Pol_UserInteractions(TestAction.LEAVEPOLLING, CoilActionType);
              // Blocks until the status condition from AddStatusMsgs20b (tester entered power
              // transfer phase) is seen or the five-minute timing parameter runs out. The messages
              // gathered up to that point are then read by Getupdatedmsgs.
              ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs20b());


              // The skip flag is checked after waiting. A skipped run still stores its messages on
              // the next line, so ValidateTest sees Count > 0 and turns SKIPPED into Completed
              // instead of NotTested.
              if (QiDataResultsModel.CommonHelper.IsSkip_testCase)
              {
                  testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                  testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
              }
              // Each call appends one helper. ValidateTest reads only index 0, so running
              // ExecuteTestcase twice on one instance leaves validation on the first capture.
              qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), subtest, CoilActionType));




          } 

          #endregion


          // Reached whether or not the case was selected, so the service started above is always
          // stopped.
          ObjComm.Stop_Service(testObj.TestId);

          #region Test Result

          return blnResult;
          #endregion
      }

      #endregion

      #region Verify and Update Result


      /// <summary>
      /// Validate the Result
      /// </summary>

      public bool ValidateTest()
      {
          bool blnResult = false;

          try
          {


              // An empty list means ExecuteTestcase never captured for this instance.
              if (qIvalidationhelpers.Count > 0)
              {
                  QiDataResultsModel.QITestResult testobj = testCase.TestResultObject;

                  // A skipped case bypasses ValidateSubtest2. Its state is set straight to
                  // Completed with no sub-results added.
                  if (testobj.TestResult != TestResult.SKIPPED)
                      ValidateSubtest2(testobj, qIvalidationhelpers[0]);
                  else
                      testobj.TestResult = TestResult.Completed;

              }
              else
              {
                  // The -1 passed with each description here and below is the same value used for
                  // every failure or measurement note in this class.
                  testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                  testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run",
                                                            -1);
              }

          }

          catch (Exception testcaseexp)
          {
              
              // The exception is logged with the test id and not rethrown. Any sub-results that
              // ValidateSubtest2 added before the failure stay on the result object.
              FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " -> ValidateTest()" + testcaseexp);
          }


          return blnResult;
      }


      /// <summary>
      /// Builds twelve sub-results numbered 1 to 12 but adds to testobj only those whose step is
      /// reached. If there is no matching PT phase, only result 1 is added, as NotTested. If the 7
      /// V check fails, only result 1 is added. The voltage results 7 to 11 are added only after a
      /// qualifying -60 packet is found.
      /// </summary>
      public bool ValidateSubtest2(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QipktData)
      {
          bool blnResult = false;

          QiDataResultsModel.QITestResult ValidateBSUT_Established = new QiDataResultsModel.QITestResult("TD 5_3_5_4_#20(b)(1.a) : Establish communication with BSUT to a rectified voltage Vr=7V.", 1);
          QiDataResultsModel.QITestResult VerifySignalStrengthPacket = new QiDataResultsModel.QITestResult("TD 5_3_5_4_#20(b)(1.b) : Verify Signal strength packet", 2);
          QiDataResultsModel.QITestResult VerifyIdentificationPacket = new QiDataResultsModel.QITestResult("TD 5_3_5_4_#20(b)(1.c) : Verify Identification packet", 3);
          QiDataResultsModel.QITestResult VerifyPowerControlHoldOffPacket = new QiDataResultsModel.QITestResult("TD 5_3_5_4_#20(b)(1.d) : Verify Power control hold off Packet", 4);
          QiDataResultsModel.QITestResult VerifyConfigurationPacket = new QiDataResultsModel.QITestResult("TD 5_3_5_4_#20(b)(1.e) : Verify Configuration Packet", 5);
          QiDataResultsModel.QITestResult VerifyTstartset = new QiDataResultsModel.QITestResult("TD 5_3_5_4_#20(b)(1.f) : Verify Tstart = 15ms", 6);
          QiDataResultsModel.QITestResult MeasureVoutV1 = new QiDataResultsModel.QITestResult("TD 5_3_5_4_#20(b)(3) : Measure rectified voltage V1", 7);
          QiDataResultsModel.QITestResult MeasureVoutV2 = new QiDataResultsModel.QITestResult("TD 5_3_5_4_#20(b)(3) : Measure rectified voltage V2", 8);
          QiDataResultsModel.QITestResult MeasureVoutV3 = new QiDataResultsModel.QITestResult("TD 5_3_5_4_#20(b)(3) : Measure rectified voltage V3", 9);
          QiDataResultsModel.QITestResult MeasureVoutVmin = new QiDataResultsModel.QITestResult("TD 5_3_5_4_#20(b)(3) : Measure rectified voltage Vmin", 10);
          QiDataResultsModel.QITestResult MeasureVoutVmax = new QiDataResultsModel.QITestResult("TD 5_3_5_4_#20(b)(3) : Measure rectified voltage Vmax", 11);
          QiDataResultsModel.QITestResult VerifyControlerror = new QiDataResultsModel.QITestResult("TD 5_3_5_4_#20(b)(3) : Verify CE -60 packet", 12);

          QIMsg SSmsgs = null;
          QIMsg IDmsg = null;
          QIMsg CFGmsg = null;
          QIMsg PCHOmsg = null;
          // Looks for the phase, reached on the way to power transfer, that contains a Control
          // Error packet whose decoded value is -60. Every later lookup is anchored to this phase
          // and to its index.
          QIPhaseControl PTphase = m_ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(QipktData.QIPhaseControl,
                                                                                                         Phase_Type.ToPTPhase,
                                                                                                         MsgType.Control_Error,
                                                                                                         -60,
                                                                                                         MsgDecodedEnum.CHARGE_CONTROL_ERROR_PACKET,
                                                                                                         false);

          // Inside this branch, the IC phase just before the PT phase index is fetched, and the
          // first Signal Strength packet is taken from it. That happens before the 7 V check, so
          // SSmsgs is ready for step 1.b.
          if (PTphase != null)
          {
              //- Collect Message packet sent by BSUT in PT Phase and verify Vin is 7.0V
              /// <summary>
              /// Get the Previous Phase to Pt Phase
              /// </summary>
              QIPhaseControl preQip = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl,
                                                                                            Phase_Type.ICPhase,
                                                                                            PTphase.index);

              /// <summary>
              /// get the signal strength message
              /// </summary>
              /// 
              SSmsgs = m_ObjComm.objhelper.GetExpectedPacketfromPhase(preQip, MsgType.Signal_Strength, 1);

              // ValidateBSUT_PTC fills ValidateBSUT_Established itself and returns whether the
              // rectified voltage reached 7.0. When it returns false, the else branch adds just
              // that result and no later checks run.
              if (m_ObjComm.objhelper.ValidateBSUT_PTC(ValidateBSUT_Established, QipktData.QIPhaseControl, 7.0, 2))
              {
                  testobj.AddTest(ValidateBSUT_Established, true);

                  #region TD 5_3_5_4_#20(b)(1.b) : Verify Signal strength packet

                  QiDataResultsModel.QITestResult SignalStrengthResult = VerifySignalStrengthPacket;
                  // Only the presence of a Signal Strength packet in the preceding IC phase is
                  // graded. Its contents are not inspected here.
                  if (SSmsgs != null)
                  {
                      SignalStrengthResult.UpdateTestResult(TestResult.PASS);
                      testobj.AddTest(SignalStrengthResult, true);
                  }
                  else
                  {
                      SignalStrengthResult.UpdateTestResult(TestResult.NotTested);
                      SignalStrengthResult.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.",
                                                          -1);
                      testobj.AddTest(SignalStrengthResult, true);
                  }


                  #endregion

                  #region TD 5_3_5_4_#20(b)(1.c) : Verify Identification packet

                  // The identification/configuration phase is located relative to preQip.index,
                  // the IC phase found above.
                  QIPhaseControl IDresultBytes = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.IDCFGPhase, preQip.index);

                  List<MsgType> IDCFGExpectedMSgs = new List<MsgType>() { MsgType.Identification, MsgType.PCHO, MsgType.Configuration };


                  // The 15.0 matches the 15 ms Tstart named in VerifyTstartset. The
                  // identification, hold-off and configuration packets are extracted and graded
                  // only when this phase check returns true.
                  if (m_ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(VerifyTstartset,
                                                                                                    IDresultBytes,
                                                                                                    IDCFGExpectedMSgs
                                                                                                    ,15.0))
                  {
                      IDmsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(IDresultBytes, MsgType.Identification, 1);
                      CFGmsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(IDresultBytes, MsgType.Configuration, 1);
                      PCHOmsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(IDresultBytes, MsgType.PCHO, 1);

                      m_ObjComm.objhelper.VerifyIdentificationPacket(VerifyIdentificationPacket, IDmsg);
                      m_ObjComm.objhelper.VerifyConfigurationPacket(VerifyConfigurationPacket, CFGmsg);
                      // Each Verify call fills its own result object before it is added below. The
                      // results are added in the order identification, hold-off, configuration,
                      // independent of their sub-numbers 3, 5, 4.
                      m_ObjComm.objhelper.VerifyPowerControlHoldOffPacket(VerifyPowerControlHoldOffPacket, PCHOmsg, 100);
                      testobj.AddTest(VerifyIdentificationPacket, true);
                      testobj.AddTest(VerifyPowerControlHoldOffPacket, true);
                      testobj.AddTest(VerifyConfigurationPacket, true);

                  }

                  // Added on both outcomes of the phase check, so Tstart is always reported once
                  // communication at 7 V is confirmed.
                  testobj.AddTest(VerifyTstartset, true);
                  #endregion

                  #region TD 5_3_5_4_#20(b)(3) : Verify CE -60 packet

                  // The loop below finds the first -60 Control Error that is not followed by a
                  // stop or specific request and that has value 0 packets both before and after
                  // it. It records that packet and the 0 packet after it.
                  int phaseCheckCount = 0;
                  QIMsg CE_m60_RecvMsg = null;
                  QIMsg CE_Nm60_RecvMsg = null;

                  // Stops before the last message because index phaseCheckCount + 1 is read below.
                  // With 5 messages, indices 0 to 3 are examined, so the lookahead stays at 4 or
                  // below.
                  while (phaseCheckCount < PTphase.qIMsgs.Count - 1)
                  {
                      if (PTphase.qIMsgs[phaseCheckCount].msgType == MsgType.Control_Error)
                      {
                          QIMsgElement res = m_ObjComm.objhelper.GetQIdecodedElement(PTphase.qIMsgs[phaseCheckCount].iMsgElements, MsgDecodedEnum.CHARGE_CONTROL_ERROR_PACKET);

                          if (res != null)
                          {
                              // Only packets whose decoded control error value is exactly -60
                              // become candidates.
                              if (res.ParamValue == -60)
                              {
                                  // Searches backwards from the candidate's iMsgInd for a Control
                                  // Error with value 0. Both the sent 0 and the received 0 must
                                  // exist for the candidate to count.
                                  QIMsg CE_0_SENTMsg = m_ObjComm.objhelper.GetPrevQImessage(PTphase.qIMsgs, false, MsgType.Control_Error, MsgCategory.ParamValue, 0, PTphase.qIMsgs[phaseCheckCount].iMsgInd);
                                  QIMsg CE_d60_RecvMsg = m_ObjComm.objhelper.GetImmediateQImsg(PTphase.qIMsgs, PTphase.qIMsgs[phaseCheckCount], false
                                      , MsgDecodedEnum.TESTER_STOP_MSGS);

                                  // If the message right after the candidate is a stop or specific
                                  // request, the candidate is dropped and the scan moves on.
                                  if (((CE_d60_RecvMsg.msgType == MsgType.Specific_Request) || (CE_d60_RecvMsg.msgType == MsgType.STOP_SHORT) || (CE_d60_RecvMsg.msgType == MsgType.STOP_ND))
                                      || (CE_d60_RecvMsg.msgType == MsgType.STOP_Large))
                                  {
                                      //if you get any stop information continue
                                      phaseCheckCount++;
                                      // The index is advanced before continue because continue
                                      // skips the increment at the end of the loop body.
                                      continue;
                                  }
                                  //its bud check the CE _0 value sent by Tester ,if it is 0 then check in rx msgs for expected CE msgs , use that index to verify rest
                                  QIMsg CE_0_RecvMsg = m_ObjComm.objhelper.GetNextQImessage(PTphase.qIMsgs, false, MsgType.Control_Error, MsgCategory.ParamValue, 0, PTphase.qIMsgs[phaseCheckCount + 1].iMsgInd);
                                  // The first candidate whose surrounding packets both verify as
                                  // value 0 is kept, and break ends the scan. Later -60 packets
                                  // are ignored.
                                  if ((CE_0_SENTMsg != null) && (CE_0_RecvMsg != null))
                                  {
                                      //validate and get 
                                      if (m_ObjComm.objhelper.VerifyControlErrorExpectedValue(CE_0_SENTMsg, 0)
                                            && m_ObjComm.objhelper.VerifyControlErrorExpectedValue(CE_0_RecvMsg, 0))
                                      {
                                          CE_Nm60_RecvMsg = CE_0_RecvMsg;
                                          CE_m60_RecvMsg = PTphase.qIMsgs[phaseCheckCount];
                                          break;
                                      }
                                  }

                              }

                          }
                      }
                      phaseCheckCount = phaseCheckCount + 1;
                  }


                  // Offsets are added to the -60 packet's stop time, in seconds (the descriptions
                  // print them with S). V1, V2 and V3 each average a 0.002 span at +0.05, +0.123
                  // and +0.223. Min and max come from a span starting at +0.05 with 0.073, the gap
                  // between the V1 and V2 offsets. Example: stop 1.000 gives V1 at 1.050, V2 at
                  // 1.123, V3 at 1.223. rminStop and rmaxStop are out arguments, so their initial
                  // values are always overwritten.
                  if (CE_m60_RecvMsg != null)
                  {
                      double minValue = 0.0;
                      double maxvalue = 0.0;
                      double rminStop = CE_m60_RecvMsg.dStopTime;
                      double rmaxStop = CE_m60_RecvMsg.dStopTime;
                      double V1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, CE_m60_RecvMsg.dStopTime + 0.05, 0.002);
                      double V2 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, CE_m60_RecvMsg.dStopTime + 0.123, 0.002);
                      double V3 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, CE_m60_RecvMsg.dStopTime + 0.223, 0.002);
                      FWAppObj.FWHost.RTDataManager.GetAverageValue(2, CE_m60_RecvMsg.dStopTime + 0.05, 0.073, out minValue, out maxvalue,
                          out rminStop, out rmaxStop, 10);

                      // The Control Error step passes once a qualifying pair is found. Its
                      // descriptions log the start times of the -60 and the following 0 packet,
                      // each with the 0.05 average read from its start time.
                      VerifyControlerror.UpdateTestResult(TestResult.PASS);
                      VerifyControlerror.UpdateTestDesc("Control error packet with value -60 is measured at : " + StaticHelpers.FormatTime(CE_m60_RecvMsg.dStartTime)
                                                      + " measured value is " + StaticHelpers.FormatVolt(FWAppObj.FWHost.RTDataManager
                                                                                    .GetAverageValue(2, CE_m60_RecvMsg.dStartTime, 0.05), Units.VOLTS, 3),
                                                      -1);
                      VerifyControlerror.UpdateTestDesc("Control error packet with value 0 is measured at : " + StaticHelpers.FormatTime(CE_Nm60_RecvMsg.dStartTime)
                                                      + " measured value is " + StaticHelpers.FormatVolt(FWAppObj.FWHost.RTDataManager
                                                                                    .GetAverageValue(2, CE_Nm60_RecvMsg.dStartTime, 0.05), Units.VOLTS, 3),
                                                      -1);
                      testobj.AddTest(VerifyControlerror, true);

                      // V1 must sit within 7.0 V plus or minus 2 percent: 6.86 to 7.14, inclusive
                      // at both ends.
                      if ((V1 < 6.86) || (V1 > 7.14))
                      {
                          MeasureVoutV1.UpdateTestResult(TestResult.FAIL);
                      }
                      else
                          MeasureVoutV1.UpdateTestResult(TestResult.PASS);

                      // V2 must lie between 5.0 and 6.8 V inclusive, so the voltage has to have
                      // dropped after the -60 request.
                      if ((V2 < 5.0) || (V2 > 6.8))
                      {
                          MeasureVoutV2.UpdateTestResult(TestResult.FAIL);
                      }
                      else
                          MeasureVoutV2.UpdateTestResult(TestResult.PASS);


                      // V3 must be within 2 percent of V2. Example: V2 = 6.0 gives bounds 5.88 to
                      // 6.12.
                      if ((V3 < (V2 - ((V2 * 2) / 100))) || (V3 > (V2 + (((V2 * 2) / 100)))))
                      {
                          MeasureVoutV3.UpdateTestResult(TestResult.FAIL);
                      }
                      else
                          MeasureVoutV3.UpdateTestResult(TestResult.PASS);


                      // Vmin may undershoot V2 by at most a quarter of the V1 to V2 drop. Example:
                      // V1 = 7.0 and V2 = 6.0 allow 5.75 to 6.0.
                      if ((minValue < (V2 - ((V1 - V2) / 4.0))) || (minValue > V2))
                      {
                          MeasureVoutVmin.UpdateTestResult(TestResult.FAIL);
                      }
                      else
                          MeasureVoutVmin.UpdateTestResult(TestResult.PASS);

                      // Vmax must lie between V2 and V1 plus 2 percent. Example: V1 = 7.0 and V2 =
                      // 6.0 allow 6.0 to 7.14.
                      if ((maxvalue < V2) || (maxvalue > V1 + ((V1 * 2) / 100.0)))
                      {
                          MeasureVoutVmax.UpdateTestResult(TestResult.FAIL);
                      }
                      else
                          MeasureVoutVmax.UpdateTestResult(TestResult.PASS);

                      // The limits printed in these descriptions are recomputed with the same
                      // formulas as the checks above, so a report always shows the bounds that
                      // were applied.
                      MeasureVoutV1.UpdateTestDesc("Measured Rectified Voltage V1 is  " + StaticHelpers.FormatVolt(V1, Units.VOLTS, 3)
                                                 + " at " + (CE_m60_RecvMsg.dStopTime + 0.05).ToString("##.####") + "S , Limits: "
                                                 + "[6.86V ~ 7.14V]", -1);

                      MeasureVoutV2.UpdateTestDesc("Measured Rectified Voltage V2 is  " + StaticHelpers.FormatVolt(V2, Units.VOLTS, 3)
                                                 + " at " + (CE_m60_RecvMsg.dStopTime + 0.123).ToString("##.####") + "S , Limits: "
                                                 + "[5.0V ~ 6.8V]", -1);

                      MeasureVoutV3.UpdateTestDesc("Measured Rectified Voltage V3 is  " + StaticHelpers.FormatVolt(V3, Units.VOLTS, 3)
                                                 + " at " + (CE_m60_RecvMsg.dStopTime + 0.223).ToString("##.####") + "S , Limits: [" + (V2 - (V2 * 2) / 100)
                                                .ToString("##.####") + "V ~ " + (V2 + (V2 * 2) / 100).ToString("##.####") + "V]", -1);

                      MeasureVoutVmin.UpdateTestDesc("Measured Rectified Voltage Vmin is " + StaticHelpers.FormatVolt(minValue, Units.VOLTS, 3)
                                                   + " at " + rminStop.ToString("##.####") + "S , Limits: [" + (V2 - ((V1 - V2) / 4.0))
                                                  .ToString("##.####") + "V ~ " + V2.ToString("##.####") + "V]", -1);

                      MeasureVoutVmax.UpdateTestDesc("Measured Rectified Voltage Vmax is " + StaticHelpers.FormatVolt(maxvalue, Units.VOLTS, 3)
                                                   + " at " + rmaxStop.ToString("##.####") + "S , Limits: [" + V2.ToString("##.####") + "V ~ "
                                                  + (V1 + (V1 * 2) / 100.0).ToString("##.####") + "V]", -1);

                      // Each voltage result is tied to the -60 packet's GlobalPktIndex. Its sample
                      // time is used as both start and end. Vmin and Vmax use the times returned
                      // by the min/max read.
                      ModuleHelperTPR.Map_TestResult_Index_Timing(MeasureVoutV1, CE_m60_RecvMsg.GlobalPktIndex,
                                                            CE_m60_RecvMsg.dStopTime + 0.05,
                                                            CE_m60_RecvMsg.dStopTime + 0.05);

                      ModuleHelperTPR.Map_TestResult_Index_Timing(MeasureVoutV2, CE_m60_RecvMsg.GlobalPktIndex,
                                                            CE_m60_RecvMsg.dStopTime + 0.123,
                                                            CE_m60_RecvMsg.dStopTime + 0.123);

                      ModuleHelperTPR.Map_TestResult_Index_Timing(MeasureVoutV3, CE_m60_RecvMsg.GlobalPktIndex,
                                                            CE_m60_RecvMsg.dStopTime + 0.223,
                                                            CE_m60_RecvMsg.dStopTime + 0.223);

                      ModuleHelperTPR.Map_TestResult_Index_Timing(MeasureVoutVmin, CE_m60_RecvMsg.GlobalPktIndex,
                                                            rminStop, rminStop);

                      ModuleHelperTPR.Map_TestResult_Index_Timing(MeasureVoutVmax, CE_m60_RecvMsg.GlobalPktIndex,
                                                            rmaxStop, rmaxStop);

                      // Added after the Control Error result, in the order V1, V2, V3, Vmin, Vmax.
                      testobj.AddTest(MeasureVoutV1, true);
                      testobj.AddTest(MeasureVoutV2, true);
                      testobj.AddTest(MeasureVoutV3, true);

                      testobj.AddTest(MeasureVoutVmin, true);
                      testobj.AddTest(MeasureVoutVmax, true);

                  }
                  else
                  {

                      // No qualifying -60 packet was found, so only this NotTested result is added
                      // and none of the voltage results are added.
                      VerifyControlerror.UpdateTestResult(TestResult.NotTested);
                      VerifyControlerror.UpdateTestDesc("Tester could send Control Error Message with Control Error value -60.",
                                                        -1);
                      testobj.AddTest(VerifyControlerror, true);
                  }


                  #endregion

              }
              else
                  testobj.AddTest(ValidateBSUT_Established, true);
          }
          else
          {
              // No phase with a -60 Control Error was found, so the establishment step is reported
              // NotTested and nothing else is graded.
              ValidateBSUT_Established.UpdateTestResult(TestResult.NotTested);
              ValidateBSUT_Established.UpdateTestDesc("Tester could not establish connection to power transfer phase,Verify setup and re-run again.",
                          -1);

              testobj.AddTest(ValidateBSUT_Established, true);

          }



          return blnResult;
      }


      #endregion

      /// <summary>
      /// Builds the wait condition used by ExecuteTestcase: a single element that watches Control
      /// Error traffic for the power-transfer-entered decode. It carries the texts shown when the
      /// condition is met or still pending.
      /// </summary>
      public   StatusMessage AddStatusMsgs20b()
      {



          List<StatusMessageElement> elements = new List<StatusMessageElement>();

          StatusMessageElement newele1 = new StatusMessageElement(MsgType.Control_Error, false, 3,
              MsgDecodedEnum.TESTER_POWER_TRANSFER_PHASE_ENTERED);
          newele1.strReceivedExpData = "Tester entered Power Transfer Phase";
          newele1.strNotreceivedExpData = "Tester yet to enter Power Transfer Phase, please adjust the coil !";

          elements.Add(newele1);

          return new StatusMessage(elements, 4);

      }
    }
}
