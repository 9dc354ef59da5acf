/*
 * Runs one compliance test case in which the tester, started with a payload built from
 * UpdatePayload(38), sends an ADT/2e packet, and then measures how the base station terminates.
 * ExecuteTestcase starts the service, sends the start command, and runs the CPX and PTX
 * interactions. It then waits for the ADT packet and stores the captured messages as one
 * QIvalidationhelper. ValidateTest must come after it: it takes the first stored helper, finds the
 * first ADT packet in the detection-group phase, and records Test1 and the T_terminate measurement
 * Test2.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
  internal class TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_014 : iTestCase
  {

    /// <summary>
    /// Starts null; assign it before either test method, since both read TestId and
    /// TestResultObject.
    /// </summary>
    public QiDataResultsModel.TestCaseDetails testCase
    {
      get { return testObj; }
      set { testObj = value; }
    }

    public QI_TesterCommCfg ObjComm
    {
      get { return m_ObjComm; }
      set { m_ObjComm = value; }
    }
    /// <summary>
    /// ExecuteTestcase appends one helper per selected run; ValidateTest reads only index 0.
    /// </summary>
    public List<QIvalidationhelper> qIvalidationhelpers
    {
      get { return _qivalidation; }
      set { _qivalidation = value; }
    }
    QI_TesterCommCfg m_ObjComm = null;
    QiDataResultsModel.TestCaseDetails testObj = null;
    List<QIvalidationhelper> _qivalidation = null;
    /// <summary>
    /// Holds the bytes from the latest UpdatePayload call; each selected run overwrites it.
    /// </summary>
    List<byte> payload = new List<byte>();
    /// <summary>
    /// With the list empty, ValidateTest reports inconclusive until a selected run stores messages.
    /// </summary>
    public TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_014()
    {
      m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
      _qivalidation = new List<QIvalidationhelper>();
    }


    public bool ExecuteTestcase()
    {
      bool retValue = false;
      // Started before the selection check, so an unselected case still starts and stops the
      // service.
      ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
      if (testCase.TestResultObject.m_IsSelected)
      {
        payload = ObjComm.objhelper.UpdatePayload(38);
        // The byte 38 is placed in front of the UpdatePayload bytes. If UpdatePayload returned two
        // bytes a and b, the list sent would be {38, a, b}.
        List<byte> payload_1 = new List<byte> { 38 };
        payload_1.AddRange(payload);
        ObjComm.StartTestCase_V_1_3(8, CoilType.DUT, SectionID.Configuration_Phase, false, true, payload_1);

        ObjComm.Pol_UserInteractions(TestAction.ACTION_CPX, CoilType.DUT, true, true);
        ObjComm.Pol_UserInteractions(TestAction.ACTION_PTX, CoilType.DUT, true, true);

        // AddStatusMsgs makes the wait look for an ADT message, bounded by the one-minute timing
        // parameter.
        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PWRCYCLE, CoilType.DUT));
      }
      ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
      return retValue;
    }




    /// <summary>
    /// When nothing was captured, the case becomes TR_INCONCLUSIVE with a setup hint. Otherwise the
    /// overload below fills the result object.
    /// </summary>
    public bool ValidateTest()
    {
      bool retValue = false;
      if (qIvalidationhelpers.Count > 0)
      {
        retValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
        testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
      }
      else
      {
        testCase.TestResultObject.UpdateTestResult(TestResult.TR_INCONCLUSIVE);
        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
      }
      return retValue;
    }

    /// <summary>
    /// Here the ADT packet's contents are not inspected: when it is found in the DETECTION_GROUP
    /// phase, Test1 is marked TR_NOTE with its start time. If the phase is missing, only Test1 is
    /// filled, by ValidateIllegalPacketsTermination with the ADT length. Exceptions are logged with
    /// the test id.
    /// </summary>
    public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
    {
      bool retValue = false;
      try
      {
        QITestResult Test1 = new QITestResult("TD_8_2_8 : Verify ADT/2e packet", 1);
        QITestResult Test2 = new QITestResult("TD_8_2_8 : Measure T_terminate", 2);
        QIPhaseControl testphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.DETECTION_GROUP, 0, 1, MsgType.MOB);
        if (testphase != null)
        {
          QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(testphase, MsgType.ADT, 1);
          if (Illegal_pkt != null)
          {
            ModuleHelperTPR.Map_TestResult_Index_Timing(Test1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
            Test1.UpdateTestResult(TestResult.TR_NOTE);
            Test1.UpdateTestDesc("Tester sent ADT/2e data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
            qITest.AddTest(Test1, true);
            // Find returns the first match in list order, or null. A DEACTIVATE assertion after
            // the packet start is tried first, then a UA_REM message after it. With neither, Test2
            // is marked TR_FAIL.
            AssersionMsg assersionpkt = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.DEACTIVATE && x.dStartTime > Illegal_pkt.dStartTime);
            if (assersionpkt != null)
              ObjComm.objhelper.GetT_terminatefromCoilVtg(Test2, assersionpkt, Illegal_pkt, ObjComm.m_MeasurementObj);
            else
            {
              QIMsg removalpkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.UA_REM && x.dStartTime > Illegal_pkt.dStartTime);
              if (removalpkt != null)
                ObjComm.objhelper.GetT_terminate(Test2, removalpkt, Illegal_pkt, ObjComm.m_MeasurementObj);
              else
              {
                Test2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                Test2.UpdateTestResult(TestResult.TR_FAIL);
              }
            }
            qITest.AddTest(Test2, true);
          }
          else
          {
            Test1.UpdateTestResult(TestResult.TR_INCONCLUSIVE);
            Test1.UpdateTestDesc("Tester unable to send ADT/2e packet,Verify the setup and rerun");
            qITest.AddTest(Test1, true);
          }
        }
        else
        {
          // Only Test1 is added on this path; no T_terminate is measured.
          ObjComm.objhelper.ValidateIllegalPacketsTermination(Test1, qIvalidationhelper, MsgType.ADT.GetMsgLengthfromEnum());
          qITest.AddTest(Test1, true);
        }
      }
      catch (Exception ex)
      {
        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FW_DEBUG_ERROR, testCase.TestId+" --> ValidateTest()" + ex);
      }
      return retValue;
    }

    /// <summary>
    /// Returns one status element expecting an ADT message, with the texts for the received and
    /// not-yet-received states.
    /// </summary>
    public StatusMessage AddStatusMsgs()
    {
      List<StatusMessageElement> StatusMsgElementlst = new List<StatusMessageElement>();
      StatusMessageElement StatusMsgElementobj = new StatusMessageElement(MsgType.ADT, false, 1, MsgDecodedEnum.MOB_2E );
      StatusMsgElementobj.strReceivedExpData = "Tester sent ADT/2e data packet.";
      StatusMsgElementobj.strNotreceivedExpData = "Tester yet to send ADT/2e data packet, please adjust the coil!";
      StatusMsgElementlst.Add(StatusMsgElementobj);
      return new StatusMessage(StatusMsgElementlst, 1);
    }

  }
}
