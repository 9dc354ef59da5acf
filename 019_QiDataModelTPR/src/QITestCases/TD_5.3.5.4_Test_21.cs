/*
 * Runs a compliance subtest that measures how long a device under test takes to bring its
 * rectified voltage up to 7.2 V after a Control Error of +60. ExecuteTestcase starts the tester
 * service, steps through polling into power transfer, and waits on the condition from
 * AddStatusMsgs21. It stores the captured messages as an entry of qIvalidationhelpers and then
 * stops the service. ValidateTest passes the first entry to ValidateSubtest3. ValidateSubtest3
 * confirms communication at 7 V, grades the hold-off packet, finds a +60 packet framed by value 0
 * packets, and times the 7.2 V crossing after it.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCases
{
  /// <summary>
  /// Implements iTestCase. testCase must be assigned first, and ExecuteTestcase must run before
  /// ValidateTest, since only execution fills qIvalidationhelpers.
  /// </summary>
  public  class TD_5_3_5_4_Test_21 : iTestCase
    {

      #region Init

      public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
      public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

      /// <summary>
      /// Validators
      /// </summary>
      public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }


      private QI_TesterCommCfg m_ObjComm = null;
      private QiDataResultsModel.TestCaseDetails testObj = null;
      private List<QIvalidationhelper> _qivalidation = null;

      public TD_5_3_5_4_Test_21()
      {
          // The communication object is fetched once per instance. The list starts empty so that a
          // run which captured nothing validates as NotTested.
          m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
          _qivalidation = new List<QIvalidationhelper>();
      }

      #endregion
      #region Test Execution

      /// <summary>
      /// The procedure runs only for a selected case. Start_Service and Stop_Service are still
      /// called around it with the same TestId.
      /// </summary>
      public bool ExecuteTestcase()
      {
          bool blnResult = false;
          ObjComm.Start_Service(testObj.TestId);

          #region Execute Test Procedure

          // The same coil type is given to StartTestCase, to LEAVEPOLLING and to the stored
          // helper, so the capture is labelled with the load step that produced it.
          CoilType CoilActionType = CoilType.LoadStep_2;
          ComplianceSubtestEnum subtest = ComplianceSubtestEnum.Subtest_1;
          if (testCase.TestResultObject.m_IsSelected)
          {
              string strMsg = "Monitor Picoscope application and measure 𝑡stabilize between the stop bit of Control Error Value +60 to voltage 7.2V.," + Environment.NewLine
                          + "Update Measured values.";

              ObjComm.StartTestCase(24, 3, CoilActionType);


              ObjComm.Pol_UserInteractions(TestAction.STARTPOLLING);
              ObjComm.WaitFor(500, null);

              ObjComm.Pol_UserInteractions(TestAction.LEAVEPOLLING, CoilActionType);
              // Returns once the power-transfer-entered condition from AddStatusMsgs21 is seen or
              // the five-minute timing parameter expires.
              ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay,
                                       ObjComm.iFWmsupdateCount,
                                       AddStatusMsgs21());


              // A skipped run still stores its messages below. ValidateTest then sees a non-empty
              // list and marks the case Completed.
              if (QiDataResultsModel.CommonHelper.IsSkip_testCase)
              {
                  testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                  testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
              }
              // Only index 0 is validated, so any later run on the same instance appends data that
              // is never graded.
              qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), subtest, CoilActionType));




          } 

          #endregion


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


              // Count 0 means no capture. SKIPPED becomes Completed without grading. Otherwise the
              // first capture is graded.
              if (qIvalidationhelpers.Count > 0)
              {
                  QiDataResultsModel.QITestResult testobj = testCase.TestResultObject;

                  if (testobj.TestResult != TestResult.SKIPPED)
                      ValidateSubtest3(testobj, qIvalidationhelpers[0]);
                  else
                      testobj.TestResult = TestResult.Completed;

              }
              else
              {
                  testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                  testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run",
                                                            -1);
              }

          }

          catch (Exception testcaseexp)
          {
              
              // Exceptions are logged with the test id and swallowed. Sub-results already added
              // remain.
              FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " -> ValidateTest()" + testcaseexp);
          }


          return blnResult;
      }


      /// <summary>
      /// Creates three results numbered 1, 2 and 5. Which of them get added depends on how far the
      /// checks get: no +60 phase adds only result 1; a failed 7 V check adds only result 5, as
      /// NotTested; otherwise results 1, 2 and 5 are added.
      /// </summary>
      public bool ValidateSubtest3(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QipktData)
      {
          bool blnResult = false;

          QiDataResultsModel.QITestResult ValidateBSUT_Established = new QiDataResultsModel.QITestResult("TD 5_3_5_4_#21(1.a) : Establish communication with BSUT to a rectified voltage Vr=7V.", 1);
          QiDataResultsModel.QITestResult VerifyPowerControlHoldOffPacket = new QiDataResultsModel.QITestResult("TD 5_3_5_4_#21(1.b) : Verify Power control hold off Packet", 2);          
          QiDataResultsModel.QITestResult VerifyTstart = new QiDataResultsModel.QITestResult("TD 5_3_5_4_#21(3) : " +
                                                            "Measure Tstabilize just before rectified voltage crosses 7.2", 5);

          QIMsg PCHOSmsgs = null;
          // Finds the phase that contains a Control Error with decoded value +60. Both the
          // hold-off lookup and the timing scan depend on it.
          QIPhaseControl PTphase = m_ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(QipktData.QIPhaseControl,
                                                                                                         Phase_Type.ToPTPhase,
                                                                                                         MsgType.Control_Error,
                                                                                                         60,
                                                                                                         MsgDecodedEnum.CHARGE_CONTROL_ERROR_PACKET,
                                                                                                         false);

          if (PTphase != null)
          {
              //- Collect Message packet sent by BSUT in PT Phase and verify Vin is 7.0V
              /// <summary>
              /// Get the Previous Phase to Pt Phase
              /// </summary>
              QIPhaseControl preQip = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl,
                                                                                            Phase_Type.ICPhase,
                                                                                            PTphase.index);
              // When the 7 V check fails, the establishment result is not added. VerifyTstart is
              // reported NotTested instead.
              if (m_ObjComm.objhelper.ValidateBSUT_PTC(ValidateBSUT_Established, QipktData.QIPhaseControl, 7.0, 2))
              {
                  testobj.AddTest(ValidateBSUT_Established, true);

                  #region #21(1.b) : Verify Power control hold off Packet

                  // The identification/configuration phase is found relative to the IC phase that
                  // precedes PT. Only its first hold-off packet is graded.
                  QIPhaseControl PCHOresultBytes = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.IDCFGPhase, preQip.index);
                  PCHOSmsgs = m_ObjComm.objhelper.GetExpectedPacketfromPhase(PCHOresultBytes, MsgType.PCHO, 1);

                  // The hold-off result is filled by the helper and added whatever its outcome.
                  m_ObjComm.objhelper.VerifyPowerControlHoldOffPacket(VerifyPowerControlHoldOffPacket, PCHOSmsgs, 100);
                  testobj.AddTest(VerifyPowerControlHoldOffPacket, true);

                  #endregion


                  #region #21(3) : Measure Tstabilize just before rectified voltage crosses 7.2

                  QiDataResultsModel.QITestResult rslt = VerifyTstart;


                  QIMsg ctrlerrorChnged60 = null;
                  QIMsg ctrlerror0Message = null;

                  int phaseCheckCount = 0;
                  // Stops one short of the end because index phaseCheckCount + 1 is read inside
                  // the loop. With 4 messages, indices 0 to 2 are scanned.
                  while (phaseCheckCount < PTphase.qIMsgs.Count - 1)
                  {
                      if (PTphase.qIMsgs[phaseCheckCount].msgType == MsgType.Control_Error)
                      {
                          QIMsgElement res = m_ObjComm.objhelper.GetQIdecodedElement(PTphase.qIMsgs[phaseCheckCount].iMsgElements, MsgDecodedEnum.CHARGE_CONTROL_ERROR_PACKET);

                          if (res != null)
                          {
                              // Only a Control Error decoded as exactly +60 starts a candidate.
                              if (res.ParamValue == 60)
                              {
                                  QIMsg CE_0_SENTMsg = m_ObjComm.objhelper.GetPrevQImessage(PTphase.qIMsgs, false, MsgType.Control_Error, MsgCategory.ParamValue, 0, PTphase.qIMsgs[phaseCheckCount].iMsgInd);
                                  QIMsg CE_d60_RecvMsg = m_ObjComm.objhelper.GetImmediateQImsg(PTphase.qIMsgs, PTphase.qIMsgs[phaseCheckCount], false
                                                                                                            , MsgDecodedEnum.TESTER_STOP_MSGS);

                                  // A candidate directly followed by a stop or specific request is
                                  // skipped. The index is incremented before continue because
                                  // continue bypasses the increment at the bottom.
                                  if (((CE_d60_RecvMsg.msgType == MsgType.Specific_Request) || (CE_d60_RecvMsg.msgType == MsgType.STOP_SHORT) || (CE_d60_RecvMsg.msgType == MsgType.STOP_ND))
                                      || (CE_d60_RecvMsg.msgType == MsgType.STOP_Large))
                                  {
                                      //if you get any stop information continue
                                      phaseCheckCount++;
                                      continue;
                                  }
                                  //its bud check the CE _0 value sent by Tester ,if it is 0 then check in rx msgs for expected CE msgs , use that index to verify rest
                                  QIMsg CE_0_RecvMsg = m_ObjComm.objhelper.GetNextQImessage(PTphase.qIMsgs, false, MsgType.Control_Error, MsgCategory.ParamValue, 0, PTphase.qIMsgs[phaseCheckCount + 1].iMsgInd);
                                  // A candidate qualifies only if a value 0 Control Error exists
                                  // before it and another after the next message, and both verify
                                  // as 0. The first such candidate ends the scan.
                                  if ((CE_0_SENTMsg != null) && (CE_0_RecvMsg != null))
                                  {
                                      //validate and get 
                                      if (m_ObjComm.objhelper.VerifyControlErrorExpectedValue(CE_0_SENTMsg, 0)
                                            && m_ObjComm.objhelper.VerifyControlErrorExpectedValue(CE_0_RecvMsg, 0))
                                      {
                                          ctrlerror0Message = CE_0_RecvMsg;
                                          ctrlerrorChnged60 = PTphase.qIMsgs[phaseCheckCount];
                                          break;
                                      }
                                  }

                              }

                          }
                      }
                      phaseCheckCount = phaseCheckCount + 1;
                  }



                  // The descriptions record when the +60 and following 0 packets started and the
                  // 0.05 average read from each start.
                  if (ctrlerrorChnged60 != null)
                  {
                      /// find the Tstart
                      rslt.UpdateTestDesc("Control error packet with value +60 is measured at : " + StaticHelpers.FormatTime(ctrlerrorChnged60.dStartTime)
                                                     + " measured value is " + StaticHelpers.FormatVolt(FWAppObj.FWHost.RTDataManager
                                                                                   .GetAverageValue(2, ctrlerrorChnged60.dStartTime, 0.05), Units.VOLTS, 3),
                                                     -1);
                      rslt.UpdateTestDesc("Control error packet with value 0 is measured at : " + StaticHelpers.FormatTime(ctrlerror0Message.dStartTime)
                                                      + " measured value is " + StaticHelpers.FormatVolt(FWAppObj.FWHost.RTDataManager
                                                                                    .GetAverageValue(2, ctrlerror0Message.dStartTime, 0.05), Units.VOLTS, 3),
                                                      -1);

                      // Searches for the tick at which the reading reaches 7.2, starting 0.01
                      // after the +60 packet's stop time with a span of 0.23. The tick is then
                      // converted to a time.
                      long Tstart_7point2 = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(2, ctrlerrorChnged60.dStopTime + 0.01,
                                                                    0.23, 7.2, true);
                      double time_7point2 = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(Tstart_7point2);

                      // Abs makes the result the distance between the packet's end and the
                      // crossing. Example: stop 2.000 and crossing 2.150 give 0.150.
                      double tstabilize = Math.Abs(ctrlerrorChnged60.dStopTime - time_7point2);

                      // A non-positive time means no crossing was found. tstabilize becomes 0,
                      // which then fails the lower bound.
                      if (time_7point2 <= 0.0)
                          tstabilize = 0.0;


                      // The accepted band is 0.100 to 0.22 seconds inclusive. Example: 0.050 fails
                      // here, 0.300 fails the next check, 0.150 passes.
                      if (tstabilize < (0.100))
                      {
                          rslt.UpdateTestResult(TestResult.FAIL);
                          rslt.UpdateTestDesc("BSUT unable to set Tstabilize time, Measured Tstabilize time is " + StaticHelpers.FormatTime(tstabilize)
                              + "at : " + StaticHelpers.FormatTime(ctrlerrorChnged60.dStopTime) + " Expected is : >=100mS", -1);
                      }

                      else if (tstabilize > (0.22))
                      {
                          // Reached when the crossing came more than 0.22 after the +60 stop time.
                          rslt.UpdateTestResult(TestResult.FAIL);
                          rslt.UpdateTestDesc("BSUT unable to regulate 7.2V, Measured Tstabilize time is 0ms, " +
                              "Limits : >=100mS", -1);

                      }
                      else
                      {
                          rslt.UpdateTestResult(TestResult.PASS);
                          rslt.UpdateTestDesc("Measured BSUT time is " + StaticHelpers.FormatTime(tstabilize)
                              + " Limits : >=100mS", -1);


                      }

                  }
                  else
                  {
                      // No qualifying +60 packet was found. The Tstabilize result is still added
                      // below, as NotTested.
                      rslt.UpdateTestResult(TestResult.NotTested);
                      rslt.UpdateTestDesc("Tester could send Control Error Message with Control Error value +60.",
                                                        -1);
                  }

                  // Added in both branches, so Tstabilize is reported once whenever communication
                  // at 7 V was confirmed.
                  testobj.AddTest(rslt, true);


                  #endregion
              }
              else
              {
                  VerifyTstart.UpdateTestResult(TestResult.NotTested);
                  VerifyTstart.UpdateTestDesc("Since BSUT could not able to regulate 7.2Volts, we cannot measure Tstabilize",
                      -1);
                  testobj.AddTest(VerifyTstart, true);


              }

          }
          else
          {
              // No phase with a +60 Control Error was found, so only the establishment result is
              // reported, as NotTested.
              ValidateBSUT_Established.UpdateTestResult(TestResult.NotTested);
              ValidateBSUT_Established.UpdateTestDesc("Tester could not establish connection to power transfer phase,Verify setup and re-run again.",
                          -1);

              testobj.AddTest(ValidateBSUT_Established, true);

          }



          return blnResult;
      }


      #endregion

      /// <summary>
      /// Builds the single-element wait condition for ExecuteTestcase. It watches Control Error
      /// traffic for the power-transfer-entered decode and carries the texts shown when it is met
      /// or pending.
      /// </summary>
      public StatusMessage AddStatusMsgs21() 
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
