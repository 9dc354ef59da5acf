/*
 * Runs one compliance test case in which the tester, set up with the payload for the FOD error
 * case, sends a FOD/qf packet during configuration, and then judges the base station's response.
 * ExecuteTestcase wraps its work between Start_Service and Stop_Service. It sends the start
 * command with that payload, runs the CPX and PTX interactions, waits for the FOD_Status packet,
 * and stores the captured messages as one QIvalidationhelper. ValidateTest then uses the first
 * stored helper to fill a packet check (Test1) and a T_terminate measurement (Test2) in the case's
 * result object.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
  internal class TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_012 : iTestCase
  {

    /// <summary>
    /// Starts null and must be set before either ExecuteTestcase or ValidateTest is called, since
    /// both dereference it.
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
    /// Each selected run of ExecuteTestcase appends one helper here; ValidateTest uses only the
    /// first.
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
    /// Starting with an empty list means ValidateTest reports inconclusive until a selected run has
    /// stored messages.
    /// </summary>
    public TD_8_2_8_TEST_PTX_CPX_CFG_S04_ILL_012()
    {
      m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
      _qivalidation = new List<QIvalidationhelper>();
    }


    public bool ExecuteTestcase()
    {
      bool retValue = false;
      // The service is started before the selection check, so an unselected case still starts and
      // then stops it.
      ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
      if (testCase.TestResultObject.m_IsSelected)
      {
        List<byte> payload = new List<byte> { };
        // The payload bytes come from EnumDecodeV_1_3 for QiFODError and go unchanged to
        // StartTestCase_V_1_3.
        payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.QiFODError);
        ObjComm.StartTestCase_V_1_3(8, CoilType.DUT, SectionID.Configuration_Phase, false, true, payload);

        ObjComm.Pol_UserInteractions(TestAction.ACTION_CPX, CoilType.DUT, true, true);
        ObjComm.Pol_UserInteractions(TestAction.ACTION_PTX, CoilType.DUT, true, true);

        // AddStatusMsgs tells waitforvalidMsgs that a FOD_Status message is the one to look for,
        // within the one-minute timing parameter.
        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PWRCYCLE, CoilType.DUT));
      }
      ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
      return retValue;
    }




    /// <summary>
    /// If no helper was stored, the result becomes TR_INCONCLUSIVE with a setup hint and false is
    /// returned. Otherwise the overload below records its subtests.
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
    /// The expected phase is searched among the captured phases. With a phase, the first FOD_Status
    /// packet in it is checked as Test1 and the time to termination after it is measured as Test2.
    /// Without one, only Test1 is recorded, through ValidateIllegalPacketsTermination. Exceptions
    /// are logged with the test id rather than thrown.
    /// </summary>
    public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
    {
      bool retValue = false;
      try
      {
        QITestResult Test1 = new QITestResult("TD_8_2_8 : Verify FOD/qf packet", 1);
        QITestResult Test2 = new QITestResult("TD_8_2_8 : Measure T_terminate", 2);
        QIPhaseControl testphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.AUTHENTICATION, 0, 1, MsgType.MOB);
        if (testphase != null)
        {
          QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(testphase, MsgType.FOD_Status, 1);
          if (Illegal_pkt != null)
          {
            // The FOD_qf element is decoded before the packet's index and timing are mapped onto
            // Test1.
            QIMsgElement Illegalvalue = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.FOD_qf);
            ModuleHelperTPR.Map_TestResult_Index_Timing(Test1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
            // Only a decoded value of exactly 57 gives TR_NOTE with the start time; 56 or 58 give
            // TR_INCONCLUSIVE. A ParamValue of 57 prints with "X" as 39, so the text shows "0x39".
            if (Illegalvalue.DecodedVal == 57)
            {
              Test1.UpdateTestResult(TestResult.TR_NOTE);
              Test1.UpdateTestDesc("Tester sent FOD data packet with payload as 0x" + Illegalvalue.ParamValue.ToString("X") + "at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
            }
            else
            {
              Test1.UpdateTestResult(TestResult.TR_INCONCLUSIVE);
              Test1.UpdateTestDesc("Tester sent FOD data packet with payload as 0x" + Illegalvalue.ParamValue.ToString("X"));
            }
            qITest.AddTest(Test1, true);

            // Find gives the first match in list order, or null. A firmware DEACTIVATE assertion
            // after the packet start is tried first, then a UA_REM message after it. If neither
            // exists, Test2 is marked TR_FAIL.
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
            Test1.UpdateTestDesc("Tester unable to send FOD packet,Verify the setup and rerun");
            qITest.AddTest(Test1, true);
          }
        }
        else
        {
          // Uses the FOD_Status message length; Test2 is not added when the phase was not found.
          ObjComm.objhelper.ValidateIllegalPacketsTermination(Test1, qIvalidationhelper, MsgType.FOD_Status.GetMsgLengthfromEnum());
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
    /// Returns one status element expecting a FOD_Status message, with the texts for the received
    /// and not-yet-received states.
    /// </summary>
    public StatusMessage AddStatusMsgs()
    {
      List<StatusMessageElement> StatusMsgElementlst = new List<StatusMessageElement>();
      StatusMessageElement StatusMsgElementobj = new StatusMessageElement(MsgType.FOD_Status,false, 1, MsgDecodedEnum.MOB_2E );
      StatusMsgElementobj.strReceivedExpData = "Tester sent FOD/qf data packet.";
      StatusMsgElementobj.strNotreceivedExpData = "Tester yet to send FOD/qf data packet, please adjust the coil!";
      StatusMsgElementlst.Add(StatusMsgElementobj);
      return new StatusMessage(StatusMsgElementlst, 1);
    }

  }
}
