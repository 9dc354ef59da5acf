/*
 * Runs one compliance test case in which the tester is set up, through the payload for the SRQ
 * transmit error, to send an SRQ/gp packet during configuration, and then checks how the base
 * station reacts. ExecuteTestcase starts the service, sends the start command with that payload,
 * and runs the CPX and PTX user interactions. It then waits for the expected packet and stores the
 * captured messages as a QIvalidationhelper in qIvalidationhelpers. ValidateTest must run after
 * it: it reads only the first stored helper and records a packet check (Test1) and a T_terminate
 * measurement (Test2) into the case's result object.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
  internal class TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_011 : iTestCase
  {

    /// <summary>
    /// Starts null and must be assigned before ExecuteTestcase or ValidateTest, since both read its
    /// TestId and TestResultObject.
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
    /// ExecuteTestcase adds one entry per selected run; ValidateTest reads only index 0, so entries
    /// from later runs are ignored.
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
    /// The helper list starts empty, so ValidateTest sees Count 0 until a selected run has captured
    /// messages; ObjComm's setter can replace the comm object fetched here.
    /// </summary>
    public TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_011()
    {
      m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
      _qivalidation = new List<QIvalidationhelper>();
    }


    public bool ExecuteTestcase()
    {
      bool retValue = false;
      // Start_Service runs before the selection check and Stop_Service after it, so the service is
      // started and stopped even when the case is not selected.
      ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
      if (testCase.TestResultObject.m_IsSelected)
      {
        List<byte> payload = new List<byte> { };
        // Replaces the empty list from the previous line with the bytes EnumDecodeV_1_3 produces
        // for the SRQ transmit-error case; StartTestCase_V_1_3 receives them unchanged.
        payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQErr_Transmit_error);
        ObjComm.StartTestCase_V_1_3(8, CoilType.DUT, SectionID.Configuration_Phase, false, true, payload);

        ObjComm.Pol_UserInteractions(TestAction.ACTION_CPX, CoilType.DUT, true, true);
        ObjComm.Pol_UserInteractions(TestAction.ACTION_PTX, CoilType.DUT, true, true);

        // Waits using the one-minute timing parameter and the status message from AddStatusMsgs,
        // which names the Specific_Request packet to look for; Getupdatedmsgs then supplies the
        // captured messages.
        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PWRCYCLE, CoilType.DUT));
      }
      ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
      return retValue;
    }




    /// <summary>
    /// With no stored helper (the case was not selected, or ExecuteTestcase never ran), the result
    /// becomes TR_INCONCLUSIVE with a setup hint. Otherwise the overload below adds its subtests to
    /// the case's result object.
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
    /// The expected phase is looked up among the captured phases. When it is found, the first
    /// Specific_Request packet in it is checked as Test1, and the time to termination after that
    /// packet is measured as Test2. When no phase is found, only Test1 is filled, by
    /// ValidateIllegalPacketsTermination. Any exception is written to the debug log with the test
    /// id.
    /// </summary>
    public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
    {
      bool retValue = false;
      try
      {
        QITestResult Test1 = new QITestResult("TD_8_2_8 : Verify SRQ/gp packet", 1);
        QITestResult Test2 = new QITestResult("TD_8_2_8 : Measure T_terminate", 2);
        QIPhaseControl testphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.AUTHENTICATION, 0, 1, MsgType.MOB);
        if (testphase != null)
        {
          QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(testphase, MsgType.Specific_Request, 1);
          if (Illegal_pkt != null)
          {
            ModuleHelperTPR.Map_TestResult_Index_Timing(Test1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
            QIMsgElement Illegalvalue = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.SRQ_some_srq);
            // A decoded value of 1 gives TR_NOTE with the packet's start time; any other value
            // gives TR_INCONCLUSIVE. ToString("X") prints uppercase hex without a prefix, so a
            // ParamValue of 26 reads as "0x1A".
            if (Illegalvalue.DecodedVal ==1)
            {
              Test1.UpdateTestResult(TestResult.TR_NOTE);
              Test1.UpdateTestDesc("Tester sent SRQ data packet with request as 0x" + Illegalvalue.ParamValue.ToString("X") + "at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
            }
            else
            {
              Test1.UpdateTestResult(TestResult.TR_INCONCLUSIVE);
              Test1.UpdateTestDesc("Tester sent SRQ data packet with request as 0x" + Illegalvalue.ParamValue.ToString("X"));
            }
            qITest.AddTest(Test1, true);

            // Find returns the first match in list order, or null. A firmware DEACTIVATE assertion
            // after the packet start is preferred. Failing that, the first UA_REM message after it
            // is used. With neither, Test2 fails.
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
            Test1.UpdateTestDesc("Tester unable to send SRQ/gp packet,Verify the setup and rerun");
            qITest.AddTest(Test1, true);
          }
        }
        else
        {
          // Passes the Specific_Request length from GetMsgLengthfromEnum; Test2 is not added on
          // this path.
          ObjComm.objhelper.ValidateIllegalPacketsTermination(Test1, qIvalidationhelper, MsgType.Specific_Request.GetMsgLengthfromEnum());
          qITest.AddTest(Test1, true);
        }
      }
      catch (Exception ex)
      {
        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FW_DEBUG_ERROR, testCase.TestId + " --> ValidateTest()" + ex);
      }
      return retValue;
    }

    /// <summary>
    /// Builds the one-element StatusMessage that waitforvalidMsgs uses. It expects a
    /// Specific_Request message and carries the texts for the received and not-yet-received states.
    /// </summary>
    public StatusMessage AddStatusMsgs()
    {
      List<StatusMessageElement> StatusMsgElementlst = new List<StatusMessageElement>();
      StatusMessageElement StatusMsgElementobj = new StatusMessageElement(MsgType.Specific_Request,false, 1, MsgDecodedEnum.MOB_2E );
      StatusMsgElementobj.strReceivedExpData = "Tester sent SRQ/gp data packet.";
      StatusMsgElementobj.strNotreceivedExpData = "Tester yet to send SRQ/gp data packet, please adjust the coil!";
      StatusMsgElementlst.Add(StatusMsgElementobj);
      return new StatusMessage(StatusMsgElementlst, 1);
    }

  }
}
