/*
 * Runs one tester scenario that injects a Signal Strength packet after configuration, then grades
 * the captured traffic in up to three sub-results. ExecuteTestcase starts the service and, if the
 * case is selected, starts the run, prompts for power transfer and AC checks, waits for the packet
 * listed by AddStatusMsgs and stores the capture. ValidateTest() passes the first stored capture
 * to the two-argument overload, which finds the configuration phase, the injected packet and the
 * end of power transfer. The testCase property must be set before either method runs, because both
 * read it without a null check.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
  internal class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_002 : iTestCase
  {
    /// <summary>
    /// Set in the constructor; every tester call and every objhelper analysis call goes through
    /// this object.
    /// </summary>
    private QI_TesterCommCfg m_ObjComm = null;
    private TestCaseDetails testObj = null;
    /// <summary>
    /// Each selected run appends one capture, and nothing here clears the list, so after repeated
    /// runs ValidateTest() still grades the first capture.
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

    public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_002()
    {
      this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
      this._qivalidation = new List<QIvalidationhelper>();
    }

    public bool ExecuteTestcase()
    {
      bool flag = false;
      // The service is started before the selection check and stopped after it, so it is closed on
      // both paths. An unselected case adds no capture, and ValidateTest() then reports Aborted.
      this.ObjComm.Start_Service(this.testCase.TestId.ToString(), null, false, 223);
      if (this.testCase.TestResultObject.m_IsSelected)
      {
        // Encodes this case's enum value into the byte list that StartTestCase_V_1_3 sends to
        // configure the run.
        List<byte> bytes = this.ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_002, -1);
        this.ObjComm.StartTestCase_V_1_3(6, CoilType.E1_Coil, SectionID.Sec8, false, true, bytes, false, -1, true, 0);
        this.ObjComm.Pol_UserInteractions(TestAction.Enable_PowerTransfer);
        this.ObjComm.Pol_UserInteractions(TestAction.VerifyAC);
        // Waits for the SigStrength packet described by AddStatusMsgs, up to the one-minute delay
        // from QITimingParameters. The capture on the next line is taken whether or not the packet
        // arrived.
        this.ObjComm.waitforvalidMsgs(10, this.ObjComm.QITimingParameters._1_MinutesDelay, this.ObjComm.iFWmsupdateCount, this.AddStatusMsgs());
        this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE));
      }
      this.ObjComm.Stop_Service(this.testCase.TestId.ToString(), null, false);
      return flag;
    }

    public bool ValidateTest()
    {
      bool flag = false;
      if (this.qIvalidationhelpers.Count > 0)
      {
        // The sub-results are added to the case's own result object, and that object is then given
        // its own TestResult again.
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
        QITestResult qiTestResult1 = new QITestResult("TD_8_2_6 : Verify Signal Strength packet", 1);
        QITestResult qiTestResult2 = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
        QITestResult qiTestResult3 = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);
        // The search starts at phase index 0. If no Identification and Configuration phase is
        // found, nothing else can be located and only an Aborted sub-test 1 is recorded.
        QIPhaseControl expectedQiphase1 = this.ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 1, MsgType.NONE);
        if (expectedQiphase1 != null)
        {
          List<QIMsg> qiMsgs = expectedQiphase1.qIMsgs;
          QIMsg expMsg = qiMsgs.Find(x => x.msgType == MsgType.Identification);
          // The message that immediately follows the Identification packet in the capture must be
          // a SigStrength packet. Any other message sends grading to the illegal-packet
          // termination check instead.
          QIMsg immediateQimsg = this.ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, expMsg, false, MsgDecodedEnum.Type);
          if (immediateQimsg != null && immediateQimsg.msgType == MsgType.SigStrength)
          {
            // The injected packet is looked for in a Black_Packet phase after configuration that
            // holds a Signal Strength packet.
            QIPhaseControl expectedQiphase2 = this.ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Black_Packet, expectedQiphase1.index, 1, MsgType.SigStrength);
            if (expectedQiphase2 != null)
            {
              QIMsg ILLecalMsg = this.ObjComm.objhelper.GetExpectedPacketfromPhase(expectedQiphase2, MsgType.SigStrength, 1);
              if (ILLecalMsg != null)
              {
                QIMsgElement element = this.ObjComm.objhelper.GetQIdecodedElement(ILLecalMsg.iMsgElements, MsgDecodedEnum.proprietary_parameters);
                // Copies the packet's global index and start and stop times onto sub-test 1 so the
                // report points at it.
                ModuleHelperTPR.Map_TestResult_Index_Timing(qiTestResult1, ILLecalMsg.GlobalPktIndex, ILLecalMsg.dStartTime, ILLecalMsg.dStopTime);
                // Only a decoded value of exactly 226.0 passes. Any other value marks sub-test 1
                // Aborted rather than FAIL, with the same description, and sub-tests 2 and 3 are
                // still evaluated.
                if (element.DecodedVal == 226.0)
                {
                  qiTestResult1.UpdateTestResult(TestResult.PASS);
                  qiTestResult1.UpdateTestDesc("Tester sent Signal Strength data packet with payload 0x" + element.ParamValue.ToString("X") + " at " + ILLecalMsg.dStartTime.FormatTime(Units.Milli_seconds));
                  qITest.AddTest(qiTestResult1);
                }
                else
                {
                  qiTestResult1.UpdateTestResult(TestResult.Aborted);
                  qiTestResult1.UpdateTestDesc("Tester sent Signal Strength data packet with payload 0x" + element.ParamValue.ToString("X") + " at " + ILLecalMsg.dStartTime.FormatTime(Units.Milli_seconds));
                  qITest.AddTest(qiTestResult1);
                }
                QIMsg expectedPacketfromPhase = this.ObjComm.objhelper.GetExpectedPacketfromPhase(expectedQiphase1, MsgType.Identification, 1);
                // Sub-test 2 checks the Identification packet of the configuration phase found
                // first.
                this.ObjComm.objhelper.VerifyIdentificationPacket(qiTestResult2, expectedPacketfromPhase, 1);
                qITest.AddTest(qiTestResult2);
                // Sub-test 3 uses the first AssertedVrect assertion, in list order, that starts
                // after the injected packet. For example, with the packet at 1200 and assertions
                // at 900 and 1250, the one at 1250 is used.
                AssersionMsg assersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.AssertedVrect && x.dStartTime > ILLecalMsg.dStartTime);
                if (assersionMsg != null)
                {
                  this.ObjComm.objhelper.GetT_terminatefromCoilVtg(qiTestResult3, assersionMsg, ILLecalMsg, this.ObjComm.m_MeasurementObj);
                }
                else
                {
                  // Without such an assertion, the first Tx_EPT message after the injected packet
                  // is used instead. With neither, sub-test 3 fails.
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
                qiTestResult1.UpdateTestDesc("Tester unable to send Signal Strength packet, Verify the setup and rerun");
                qITest.AddTest(qiTestResult1);
              }
            }
            else
            {
              // No Black_Packet phase holding SigStrength was found, so the termination check runs
              // with the SigStrength packet length from EnumHelper and only sub-test 1 is
              // recorded.
              this.ObjComm.objhelper.ValidateIllegalPacketsTermination(qiTestResult1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.SigStrength));
              qITest.AddTest(qiTestResult1);
            }
          }
          else
          {
            this.ObjComm.objhelper.ValidateIllegalPacketsTermination(qiTestResult1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.SigStrength));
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
        // The exception is logged with the test id and swallowed. Sub-results already added stay
        // on qITest, and false is returned.
        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateTest()" + ex);
      }
      return flag;
    }

    public StatusMessage AddStatusMsgs()
    {
      // Lists the one packet that waitforvalidMsgs watches for, with the texts shown once it has
      // arrived and while it is still missing.
      List<StatusMessageElement> msgs = new List<StatusMessageElement>();
      StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.SigStrength, false, 1, MsgDecodedEnum.Type);
      statusMessageElement.strReceivedExpData = "Tester sent Signal strength data packet.";
      statusMessageElement.strNotreceivedExpData = "Tester yet to send Signal strength data packet, please adjust the coil!";
      msgs.Add(statusMessageElement);
      return new StatusMessage(msgs, 1);
    }
  }
}
