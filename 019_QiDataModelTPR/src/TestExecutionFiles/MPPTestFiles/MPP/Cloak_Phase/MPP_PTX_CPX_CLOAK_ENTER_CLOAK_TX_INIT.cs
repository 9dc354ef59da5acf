/*
 * Runs a Qi MPP capture and checks a cloak-entry sequence started by the transmitter under test.
 * ExecuteTestcase starts the service and, for a selected case, starts the MPP test in the power
 * transfer phase. It then removes and re-adds the coil, waits for messages and stores them in one
 * QIvalidationhelper. ValidateTest hands that helper to ValidateSubTest, which works through a
 * chain of lookups: the PT phase, a tester DSR poll, the transmitter's 8-bit SAR, then the later
 * phases. Each stage adds one QITestResult to the case, and a missing stage ends the chain with a
 * NotTested entry.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Cloak_Phase
{
  public class MPP_PTX_CPX_CLOAK_ENTER_CLOAK_TX_INIT : TCExecutionAbstract
  {
    public override void PreExecutionCheck()
    {
    }
    public override bool PreValidationCheck()
    {
      return true;
    }
    public override bool ExecuteTestcase()
    {
      bool bRet = false;
      // The service starts before the selection check, so Stop_Service below runs for unselected
      // cases too, with nothing captured.
      ObjComm.Start_Service(testCase.TestId, null, false, 223);
      if (testCase.TestResultObject.m_IsSelected == true)
      {
        CoilType coiltype = CoilType.CoilNC60_Others;


        ObjComm.startTestCase_MPP(5,
                                  coiltype,
                                  MPP_TestCase_Phase.Power_Transfer_Phase,
                                  true, true,
                                  null, 0,
                                  0,
                                  false, false
                                  );


        // Remove_Coil names no coil, so CoilType.NA is passed; Add_Coil reuses coiltype so it
        // matches the coil given to startTestCase_MPP.
        ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, CoilType.NA, true,
                                     true, false);

        ObjComm.Pol_UserInteractions(TestAction.Add_Coil, coiltype, true,
                                     true, false);
      
      // Must come after both coil actions so the messages read by Getupdatedmsgs cover the coil
      // being placed again.
      ObjComm.waitforvalidMsgs(10,
                                           180,
                                           ObjComm.iFWmsupdateCount,
                                           new StatusMessage(new List<StatusMessageElement>(), 0)
                                           );

        // One helper is added per run, and ValidateTest reads only index 0.
        this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                                                    ComplianceSubtestEnum.Ping_Interval,
                                                     coiltype));
      }

      ObjComm.Stop_Service(testCase.TestId, null, false);


      return bRet;
    }

    public override bool ValidateTest()
    {
      bool bRet = false;
      // The list is empty when the case was not selected, so validation adds no results.
      if (this.qIvalidationhelpers.Count > 0)
        this.ValidateSubTest(testCase.TestResultObject, this.qIvalidationhelpers[0]);
      return bRet;

    }
    public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
    {
      bool bRet = false;
      // Only the entries reached on the path taken are added to testobj; the rest never appear in
      // the report.
      QITestResult _360khzPtPhase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify 360khz PT phase", 1);
      QITestResult CloakPacket = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PTX FSK Cloak ", 2);
      QITestResult CloakSequence = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PRX 5 Cloak Sequence", 3);
      QITestResult CloakResponse = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PTX response for ASK CLOAK", 4);


      try
      {
        var Ptphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.MSG_ID_POWER_SIGNAL, 0);
        if (Ptphase != null)
        {
          // The poll must be sent by the tester and carry the poll identifier; its iMsgInd is the
          // lower bound for the cloak search.
          var DSR_Poll = Ptphase.qIMsgs.Find(x => x.msgType == MsgType.MSG_ID_DSR && x.IsTesterMsg && x.iMsgElements.GetMsgElement(MsgDecodedEnum.DSR_POLL_PacketIdentifier) != null);
            if (DSR_Poll != null)
            {
              //Verify PTX initilized cloak packet
              var cloaksar = QiPktData.qIMsgs.Find(x => x.iMsgInd > DSR_Poll.iMsgInd && x.msgType == MsgType.MSG_ID_SAR_8bit && !x.IsTesterMsg);
              // Only a SAR from the unit under test with a higher message index counts; with a
              // poll at index 40, a SAR at 41 or later qualifies.
              if (cloaksar != null)
              {
                //PTX initilized cloak packet
                CloakPacket.UpdateTestResult(cloaksar.msgType == MsgType.MSG_ID_SAR_8bit ? TestResult.PASS : TestResult.FAIL);

                if (CloakPacket.TestResult == TestResult.FAIL)
                  CloakPacket.UpdateTestDesc("PTx cloak packet was not found", -1);

                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(CloakPacket, cloaksar);

                testobj.AddTest(CloakPacket, true);


                //Verify cloak enter, FSK-ATN
                //get the remaining phases
                var phases = QiPktData.QIPhaseControl.FindAll(x =>
                {
                  // A cloak phase must come after the PT phase, hold a tester 8-bit SAR and hold
                  // no 8-bit SAR from the unit; phases 7 to 11 each with only a tester SAR give a
                  // count of 5.
                  return x.index > Ptphase.index && x.qIMsgs.Find(y => y.msgType == MsgType.MSG_ID_SAR_8bit && y.IsTesterMsg) != null
                  && x.qIMsgs.Find(z => z.msgType == MsgType.MSG_ID_SAR_8bit && !z.IsTesterMsg) == null;
                });

                if (phases.Count >= 5)
                {
                  CloakSequence.UpdateTestResult(TestResult.PASS);
                  testobj.AddTest(CloakSequence, true);

                  // The same phase list goes to verify_5CloakPhaseEnter, which fills
                  // CloakResponse.
                  ObjComm.obj_MPPhelper.verify_5CloakPhaseEnter(CloakResponse, phases, true);

                  testobj.AddTest(CloakResponse, true);
                }
                else
                {
                  // Fewer than five phases gives NotTested, not FAIL, and CloakResponse is not
                  // added.
                  CloakSequence.UpdateTestResult(TestResult.NotTested);
                  CloakSequence.UpdateTestDesc("Expected count of cloak Sequence was not found, verify & rerun", -1);
                  testobj.AddTest(CloakSequence, true);
                }


              }
              else
              {
                CloakPacket.UpdateTestResult(TestResult.NotTested);
                CloakPacket.UpdateTestDesc("PTx initiated CLOAK packet was not found, verify setup and rerun", -1);
                testobj.AddTest(CloakPacket, true);
              }





            }
            else
            {
              CloakPacket.UpdateTestResult(TestResult.NotTested);
              CloakPacket.UpdateTestDesc("DSR/POll packet was not found, verify setup and rerun", -1);
              testobj.AddTest(CloakPacket, true);
            }



          


        }
        else
        {
          // _360khzPtPhase is added only when the PT phase is missing.
          _360khzPtPhase.UpdateTestDesc("PT phase was not found, verify & rerun", -1);
          _360khzPtPhase.UpdateTestResult(TestResult.NotTested);
          testobj.AddTest(_360khzPtPhase, true);
        }



      }
      catch (Exception e)
      {
        // Results added before an exception stay in testobj; the exception is only logged.
        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGTOALL, $"TD_1_10_5_5_MPP_PTX_CPX_CLOAK_ENTER_CLOAK_TX_INIT --> ValidateSubtest(){e}");
      }

      return bRet;
    }
  }
}
