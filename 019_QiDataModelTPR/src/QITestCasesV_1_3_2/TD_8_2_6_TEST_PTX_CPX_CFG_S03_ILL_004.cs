/*
 * Runs one tester scenario that injects a Received Power packet after configuration, then grades
 * the capture in up to three sub-results. ExecuteTestcase starts the run, prompts for power
 * transfer and AC checks, waits for the packet named by AddStatusMsgs and keeps the capture.
 * ValidateTest() grades the first kept capture. It locates the configuration phase, then a later
 * Black_Packet phase holding the Received Power packet, and then the end of power transfer.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
  internal class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_004 : iTestCase
  {
    private QI_TesterCommCfg m_ObjComm = null;
    private TestCaseDetails testObj = null;
    /// <summary>
    /// One capture is appended per selected run and never removed here, so index 0 is always the
    /// earliest capture.
    /// </summary>
    private List<QIvalidationhelper> _qivalidation = null;

    public TestCaseDetails testCase
    {
      get => this.testObj;
      set => this.testObj = value;
    }

    public QI_TesterCommCfg ObjComm
    {
      get => this.m_ObjComm;
      set => this.m_ObjComm = value;
    }

    public List<QIvalidationhelper> qIvalidationhelpers
    {
      get => this._qivalidation;
      set => this._qivalidation = value;
    }

    public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_004()
    {
      this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
      this._qivalidation = new List<QIvalidationhelper>();
    }

    public bool ExecuteTestcase()
    {
      bool flag = false;
      // Stop_Service runs on both paths. An unselected case leaves the list empty, which
      // ValidateTest() reports as Aborted.
      this.ObjComm.Start_Service(this.testCase.TestId.ToString(), null, false, 223);
      if (this.testCase.TestResultObject.m_IsSelected)
      {
        // The byte list encoded from this case's enum value is passed to StartTestCase_V_1_3 to
        // set up the run.
        List<byte> bytes = this.ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_004, -1);
        this.ObjComm.StartTestCase_V_1_3(6, CoilType.E1_Coil, SectionID.Sec8, false, true, bytes, false, -1, true, 0);
        this.ObjComm.Pol_UserInteractions(TestAction.Enable_PowerTransfer);
        this.ObjComm.Pol_UserInteractions(TestAction.VerifyAC);
        // Waits up to the one-minute delay for the C_ReceivedPower packet described by
        // AddStatusMsgs before taking the capture.
        this.ObjComm.waitforvalidMsgs(10, this.ObjComm.QITimingParameters._1_MinutesDelay, this.ObjComm.iFWmsupdateCount, this.AddStatusMsgs());
        this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE));
      }
      this.ObjComm.Stop_Service(this.testCase.TestId.ToString(), null, false);
      return flag;
    }

    public bool ValidateTest()
    {
      bool flag = false;
      // Only the first capture is graded; without one, the case is Aborted with a setup hint.
      if (this.qIvalidationhelpers.Count > 0)
      {
        flag = this.ValidateTest(this.testCase.TestResultObject, this.qIvalidationhelpers[0]);
        this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
      }
      else
      {
        this.testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
        this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
      }
      return flag;
    }

    public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
    {
      bool flag = false;
      try
      {
        QITestResult qiTestResult1 = new QITestResult("TD_8_2_6 : Verify Received Power packet", 1);
        QITestResult qiTestResult2 = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
        QITestResult qiTestResult3 = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);
        QIPhaseControl expectedQiphase1 = this.ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 1, MsgType.NONE);
        if (expectedQiphase1 != null)
        {
          // The search for the injected packet starts after the configuration phase's index and
          // needs a Black_Packet phase holding C_ReceivedPower.
          QIPhaseControl expectedQiphase2 = this.ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Black_Packet, expectedQiphase1.index, 1, MsgType.C_ReceivedPower);
          if (expectedQiphase2 != null)
          {
            QIMsg ILLecalMsg = this.ObjComm.objhelper.GetExpectedPacketfromPhase(expectedQiphase2, MsgType.C_ReceivedPower, 1);
            if (ILLecalMsg != null)
            {
              // This variant reads the Illegal_value element and compares its raw ParamValue, not
              // its DecodedVal.
              QIMsgElement element = this.ObjComm.objhelper.GetQIdecodedElement(ILLecalMsg.iMsgElements, MsgDecodedEnum.Illegal_value);
              ModuleHelperTPR.Map_TestResult_Index_Timing(qiTestResult1, ILLecalMsg.GlobalPktIndex, ILLecalMsg.dStartTime, ILLecalMsg.dStopTime);
              // A ParamValue of exactly 99 passes. Any other value marks sub-test 1 Aborted, with
              // a description that omits the packet time, and sub-tests 2 and 3 are still
              // evaluated.
              if (element.ParamValue == 99)
              {
                qiTestResult1.UpdateTestResult(TestResult.PASS);
                qiTestResult1.UpdateTestDesc("Tester sent RP8 data packet with payload as 0x" + element.ParamValue.ToString("X") + "at " + ILLecalMsg.dStartTime.FormatTime(Units.Milli_seconds));
                qITest.AddTest(qiTestResult1);
              }
              else
              {
                qiTestResult1.UpdateTestResult(TestResult.Aborted);
                qiTestResult1.UpdateTestDesc("Tester sent RP8 data packet with payload as 0x" + element.ParamValue.ToString("X"));
                qITest.AddTest(qiTestResult1);
              }
              QIMsg expectedPacketfromPhase = this.ObjComm.objhelper.GetExpectedPacketfromPhase(expectedQiphase1, MsgType.Identification, 1);
              // Sub-test 2 checks the Identification packet of the configuration phase.
              this.ObjComm.objhelper.VerifyIdentificationPacket(qiTestResult2, expectedPacketfromPhase, 1);
              qITest.AddTest(qiTestResult2);
              // The first AssertedVrect assertion, in list order, whose start time is later than
              // the injected packet's is preferred for the T_terminate measurement.
              AssersionMsg assersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.AssertedVrect && x.dStartTime > ILLecalMsg.dStartTime);
              if (assersionMsg != null)
              {
                this.ObjComm.objhelper.GetT_terminatefromCoilVtg(qiTestResult3, assersionMsg, ILLecalMsg, this.ObjComm.m_MeasurementObj);
              }
              else
              {
                // Without such an assertion, the first Tx_EPT message after the injected packet is
                // used; with neither, sub-test 3 is FAIL.
                QIMsg tx_eptMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Tx_EPT && x.dStartTime > ILLecalMsg.dStartTime);
                if (tx_eptMsg != null)
                {
                  this.ObjComm.objhelper.GetT_terminate(qiTestResult3, tx_eptMsg, ILLecalMsg, this.ObjComm.m_MeasurementObj);
                }
                else
                {
                  qiTestResult3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                  qiTestResult3.UpdateTestResult(TestResult.FAIL);
                }
              }
              qITest.AddTest(qiTestResult3);
            }
            else
            {
              qiTestResult1.UpdateTestResult(TestResult.Aborted);
              qiTestResult1.UpdateTestDesc("Tester unable to send RP8 packet, Verify the setup and rerun");
              qITest.AddTest(qiTestResult1);
            }
          }
          else
          {
            // With no matching Black_Packet phase, the termination check uses the C_ReceivedPower
            // packet length, and only sub-test 1 is added.
            this.ObjComm.objhelper.ValidateIllegalPacketsTermination(qiTestResult1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.C_ReceivedPower));
            qITest.AddTest(qiTestResult1);
          }
        }
        else
        {
          qiTestResult1.UpdateTestResult(TestResult.Aborted);
          qiTestResult1.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
          qITest.AddTest(qiTestResult1);
        }
      }
      catch (Exception ex)
      {
        // The exception is logged and swallowed, so the method returns false and keeps any
        // sub-results already added.
        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateTest()" + ex);
      }
      return flag;
    }

    public StatusMessage AddStatusMsgs()
    {
      List<StatusMessageElement> msgs = new List<StatusMessageElement>();
      // The single packet watched during waitforvalidMsgs, matched by message type, with its
      // arrived and not-yet-arrived prompts.
      StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.C_ReceivedPower, false, 1, MsgDecodedEnum.Type);
      statusMessageElement.strReceivedExpData = "Tester sent RP8 data packet.";
      statusMessageElement.strNotreceivedExpData = "Tester yet to send RP8 data packet, please adjust the coil!";
      msgs.Add(statusMessageElement);
      return new StatusMessage(msgs, 1);
    }
  }
}
