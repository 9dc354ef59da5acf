/*
 * Runs one compliance test case in which the tester, set up with the payload for the ADC
 * transmit-error case, sends an ADC/auth packet, and then measures how the base station
 * terminates. ExecuteTestcase brackets its work with Start_Service and Stop_Service. It sends the
 * start command and runs the CPX and PTX interactions, then waits for the Auxiliary_Data_Control
 * packet and stores the captured messages. ValidateTest must follow it: it takes the first stored
 * helper, searches the detection-group phase, and fills a packet check (Test1) and a T_terminate
 * measurement (Test2).
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
  internal class TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_013 : iTestCase
  {

    /// <summary>
    /// Null until assigned; it must be set before the two test methods run, since both read TestId
    /// and TestResultObject from it.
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
    /// Appended to once per selected run; only the first entry is ever validated.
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
    /// An empty helper list here means ValidateTest reports inconclusive until messages are
    /// captured.
    /// </summary>
    public TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_013()
    {
      m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
      _qivalidation = new List<QIvalidationhelper>();
    }


    public bool ExecuteTestcase()
    {
      bool retValue = false;
      // Because this call comes before the selection check, the service starts and stops even for
      // an unselected case.
      ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
      if (testCase.TestResultObject.m_IsSelected)
      {
        List<byte> payload = new List<byte> { };
        // The payload is the byte list EnumDecodeV_1_3 returns for BSUT_Sends_ADC_Transmit_Error.
        payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.BSUT_Sends_ADC_Transmit_Error);
        ObjComm.StartTestCase_V_1_3(8, CoilType.DUT, SectionID.Configuration_Phase, false, true, payload);

        ObjComm.Pol_UserInteractions(TestAction.ACTION_CPX, CoilType.DUT, true, true);
        ObjComm.Pol_UserInteractions(TestAction.ACTION_PTX, CoilType.DUT, true, true);

        // The status message from AddStatusMsgs makes the wait look for an Auxiliary_Data_Control
        // message, bounded by the one-minute timing parameter.
        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PWRCYCLE, CoilType.DUT));
      }
      ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
      return retValue;
    }




    /// <summary>
    /// With nothing stored, the case result becomes TR_INCONCLUSIVE with a setup hint. Otherwise
    /// the overload below adds its subtests to the result object.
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
    /// Unlike the checks that decode a value, this one searches the DETECTION_GROUP phase and
    /// passes the packet to VerifyADCPacket with the arguments 2 and 16. It then notes the packet's
    /// start time in Test1. If the phase is missing, only Test1 is recorded, through
    /// ValidateIllegalPacketsTermination. Exceptions are logged with the test id.
    /// </summary>
    public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
    {
      bool retValue = false;
      try
      {
        QITestResult Test1 = new QITestResult("TD_8_2_8 : Verify ADC/auth packet", 1);
        QITestResult Test2 = new QITestResult("TD_8_2_8 : Measure T_terminate", 2);
        QIPhaseControl testphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.DETECTION_GROUP, 0, 1, MsgType.MOB);
        if (testphase != null)
        {
          QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(testphase, MsgType.Auxiliary_Data_Control, 1);
          if (Illegal_pkt != null)
          {
            ModuleHelperTPR.Map_TestResult_Index_Timing(Test1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
            ObjComm.objhelper.VerifyADCPacket(Test1, Illegal_pkt, 2, 16);
            // Once the packet is found, Test1 is set to TR_NOTE after VerifyADCPacket has run,
            // with no further condition.
            Test1.UpdateTestResult(TestResult.TR_NOTE);
            Test1.UpdateTestDesc("Tester sent ADC/auth data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
            qITest.AddTest(Test1, true);
            // Find returns the first match in list order, or null. A DEACTIVATE assertion after
            // the packet start is used first, then the first UA_REM message after it. If neither
            // exists, Test2 gets TR_FAIL.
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
            Test1.UpdateTestDesc("Tester unable to send ADC/auth packet,Verify the setup and rerun");
            qITest.AddTest(Test1, true);
          }
        }
        else
        {
          // Uses the Auxiliary_Data_Control message length; Test2 is not reported on this path.
          ObjComm.objhelper.ValidateIllegalPacketsTermination(Test1, qIvalidationhelper, MsgType.Auxiliary_Data_Control.GetMsgLengthfromEnum());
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
    /// Supplies the single expected-message element, for Auxiliary_Data_Control, together with the
    /// texts for the received and not-yet-received states.
    /// </summary>
    public StatusMessage AddStatusMsgs()
    {
      List<StatusMessageElement> StatusMsgElementlst = new List<StatusMessageElement>();
      StatusMessageElement StatusMsgElementobj = new StatusMessageElement(MsgType.Auxiliary_Data_Control,false, 1, MsgDecodedEnum.MOB_2E );
      StatusMsgElementobj.strReceivedExpData = "Tester sent ADC/auth data packet.";
      StatusMsgElementobj.strNotreceivedExpData = "Tester yet to send ADC/auth data packet, please adjust the coil!";
      StatusMsgElementlst.Add(StatusMsgElementobj);
      return new StatusMessage(StatusMsgElementlst, 1);
    }

  }
}
