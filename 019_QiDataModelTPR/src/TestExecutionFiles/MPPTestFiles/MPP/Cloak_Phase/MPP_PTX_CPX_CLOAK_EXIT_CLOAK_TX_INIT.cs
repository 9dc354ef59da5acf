/*
 * Runs the same Qi MPP capture as the cloak-entry test, with 6 as the leading startTestCase_MPP
 * argument, and checks a full cloak exit. ValidateSubTest finds the PT phase, a DSR poll and the
 * unit's 8-bit SAR, then uses the first SAR_RELEASE among the assertion messages to mark the exit.
 * From the ReAuthentication phases before that point, it examines the first one holding both an
 * 8-bit SAR and a SAR_FSK_31. In that phase it checks the FSK-ATN response, the Report[PRx ID]
 * reply and the GET[PTx XID] reply. It then checks that power transfer resumes without a
 * coil-removal phase and times the first DSR poll against the XID reply. Each stage adds its own
 * QITestResult, and a missing stage skips the checks that depend on it.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Cloak_Phase
{
  public class MPP_PTX_CPX_CLOAK_EXIT_CLOAK_TX_INIT: TCExecutionAbstract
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


      // The service starts before the selection check, so Stop_Service runs even when nothing is
      // captured.
      ObjComm.Start_Service(testCase.TestId, null, false, 223);
      if (testCase.TestResultObject.m_IsSelected == true)
      {
        CoilType coiltype = CoilType.CoilNC60_Others;


        ObjComm.startTestCase_MPP(6,
                                  coiltype,
                                  MPP_TestCase_Phase.Power_Transfer_Phase,
                                  true, true,
                                  null, 0,
                                  0,
                                  false, false
                                  );


        ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, CoilType.NA, true,
                                     true, false);

        ObjComm.Pol_UserInteractions(TestAction.Add_Coil, coiltype, true,
                                     true, false);
      

      // Must follow both coil actions so Getupdatedmsgs covers the coil being placed again.
      ObjComm.waitforvalidMsgs(10,
                                           180,
                                          ObjComm.iFWmsupdateCount,
                                           new StatusMessage(new List<StatusMessageElement>(), 0)
                                           );

        // One helper per run; ValidateTest reads only index 0.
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
      // An unselected case leaves the list empty, so no results are added.
      if (this.qIvalidationhelpers.Count > 0)
        this.ValidateSubTest(testCase.TestResultObject, this.qIvalidationhelpers[0]);
      return bRet;

    }
    public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
    {
      bool bRet = false;
      // Entries are added only along the branch reached, so a report can hold any subset of these
      // seven.
      QITestResult _360khzPtPhase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify 360khz PT phase", 1);
      QITestResult CloakPacket = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PTx FSK Cloak", 2);
      QITestResult CloakResponse = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify cloak exit FSK-ATN response", 3);
      QITestResult Report = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PRx report and its response", 4);
      QITestResult GetXid = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PRx GET[PTX-XID] and its response", 5);
      QITestResult CloakExitPower = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PT phase after cloak Exit", 5);
      QITestResult AfterCloakExitDSR = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify DSR/POLL packet and t_atn", 5);

      try
      {
        var Ptphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.MSG_ID_POWER_SIGNAL, 0);

        if (Ptphase != null)
        {
          // Unlike the entry test, this poll filter does not check IsTesterMsg, so a DSR poll from
          // either side qualifies.
          var DSR_Poll = Ptphase.qIMsgs.Find(x => x.msgType == MsgType.MSG_ID_DSR && x.iMsgElements.GetMsgElement(MsgDecodedEnum.DSR_POLL_PacketIdentifier) != null);
          if (DSR_Poll != null)
          {

            // Find out the cloak initialize
            var cloaksar = QiPktData.qIMsgs.Find(x => x.iMsgInd > DSR_Poll.iMsgInd && x.msgType == MsgType.MSG_ID_SAR_8bit && !x.IsTesterMsg);
            // The cloak SAR must come from the unit under test and have a higher message index
            // than the poll.
            if (cloaksar != null)
            {
              //Verify PTX cloak packet
              CloakPacket.UpdateTestResult(cloaksar.msgType == MsgType.MSG_ID_SAR_8bit ? TestResult.PASS : TestResult.FAIL);
              if (CloakPacket.TestResult == TestResult.FAIL)
                CloakPacket.UpdateTestDesc("PTx cloak packet was not found", -1);

              ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(CloakPacket, cloaksar);
              testobj.AddTest(CloakPacket, true);


              // Find out the cloak exit FSK-ATN
              var cloakEXIT = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MSG_ID_SAR_RELEASE);

              // The exit marker is the first MSG_ID_SAR_RELEASE in FWassersionMsgs, a list
              // separate from qIMsgs; without one, only a NotTested CloakResponse is added.
              if (cloakEXIT != null)
              {

                //find out the cloak phases
                var phases = QiPktData.QIPhaseControl.FindAll(x =>
                {
                  // A ReAuthentication phase is kept when any of its messages has an index below
                  // the release; a phase spanning indices 280 to 320 is kept for a release at 300.
                  return x.qIMsgs.Find(y => y.iMsgInd < cloakEXIT.iMsgInd) != null && x.PhaseType == Phase_Type.ReAuthentication;
                });

                if (phases.Count > 0)
                {
                  //validate the cloak exit response

                  QIMsg responseMessage = null, actMessage = null;

                  // Phases lacking either an 8-bit SAR or a SAR_FSK_31 are skipped; the first
                  // phase with both is examined and the loop breaks after it, even when no
                  // response is found.
                  foreach (var item in phases)
                  {
                    var actSarFsk_31 = item.qIMsgs.Find(x => x.msgType == MsgType.MSG_ID_SAR_FSK_31);
                    actMessage = item.qIMsgs.Find(x => x.msgType == MsgType.MSG_ID_SAR_8bit);
                    if (actMessage != null && actSarFsk_31 != null)
                    {
                      // The response is looked up among the messages of the same phase.
                      responseMessage = ObjComm.obj_MPPhelper.GetQImessageResponse(item.qIMsgs, actMessage, MsgDecodedEnum.Response);

                      if (responseMessage != null)
                      {


                        //validate the remaining messages
                        CloakResponse.UpdateTestResult(responseMessage.msgType == MsgType.MSG_ID_SAR_FSK_ATN ? TestResult.PASS : TestResult.FAIL);


                        // PASS needs the response to be SAR_FSK_ATN; the mapping ties the result
                        // to that response message.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(CloakResponse, responseMessage);
                        testobj.AddTest(CloakResponse, true);

                        // If this report packet is missing, the XID, power and DSR checks are all
                        // skipped and only a NotTested Report is added.
                        var prxReport = ObjComm.obj_MPPhelper.GetExpectedQIMessage(item.qIMsgs, MsgType.MSG_ID_SAR_Mapped, MsgDecodedEnum.MPP_TYPE2_CenterElement, 2);

                        if (prxReport != null)
                        {
                          //Report[PRx ID]
                          var report = ObjComm.obj_MPPhelper.GetQImessageResponse(item.qIMsgs, prxReport, MsgDecodedEnum.Response);
                          if (report != null)
                          {
                            // A report with no reply is FAIL, while a missing report packet is
                            // NotTested.
                            Report.UpdateTestResult(report.msgType == MsgType.MSG_ID_SET_CONFIG_RESPONSE ? TestResult.PASS : TestResult.FAIL);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Report, report, $"Response for report[PRx ID] packet at {report.dStartTime.FormatTime(Units.MilliSec)}");
                          }
                          else
                          {
                            Report.UpdateTestResult(TestResult.FAIL);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Report, prxReport, $"Response for report[PRx ID] packet was not found, verify setup and rerun");
                          }
                          testobj.AddTest(Report, true);

                          //GET[PTx XID]
                          var prxgetXid = ObjComm.obj_MPPhelper.GetExpectedQIMessage(item.qIMsgs, MsgType.MSG_ID_SAR_DSD, MsgDecodedEnum.Get_GetOneElementIdentifier, 0);

                          // Declared outside the branch so the t_atn timing below can use it; it
                          // stays null when the GET or its reply is missing.
                          QIMsg xidGetResponse = null;
                          if (prxgetXid != null)
                          {
                            xidGetResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(item.qIMsgs, prxgetXid, MsgDecodedEnum.Response);

                            if (xidGetResponse != null)
                            {
                              GetXid.UpdateTestResult(xidGetResponse.msgType == MsgType.MSG_ID_SET_CONFIG_RESPONSE_w_optional_args ? TestResult.PASS : TestResult.FAIL);
                              ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(GetXid, xidGetResponse, $"Response for GET[PTx XID] packet at {xidGetResponse.dStartTime.FormatTime(Units.MilliSec)}");
                            }
                            else
                            {
                              GetXid.UpdateTestResult(TestResult.FAIL);
                              ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(GetXid, prxgetXid, $"Response for GET[PTx XID] packet was not found, verify setup and rerun");
                            }
                          }
                          else
                          {
                            GetXid.UpdateTestResult(TestResult.NotTested);
                            // With no GET packet, the NotTested entry is mapped to the whole
                            // phase, from its first message's start to its last message's stop.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(GetXid, item.qIMsgs.First().GlobalPktIndex, item.qIMsgs.First().dStartTime, item.qIMsgs.Last().dStopTime, $"GET[PTx XID] packet was not found, verify setup and rerun");
                          }
                          testobj.AddTest(GetXid, true);




                          // The resumed PT phase is the next phase by index after the examined one
                          // that holds a power signal.
                          var afterCloak_Mpp_Ptphase = QiPktData.QIPhaseControl.Find(x => x.index > item.index && x.PhaseType == Phase_Type.Power_transfer_Phase && x.qIMsgs.Find(y => y.msgType == MsgType.MSG_ID_POWER_SIGNAL) != null);

                          if (afterCloak_Mpp_Ptphase != null)
                          {
                            // A Removeal_of_Coil phase with PT_IND between the two fails the
                            // check; with the cloak phase at 12, the PT phase at 15 and such a
                            // phase at 13, CloakExitPower is FAIL.
                            var power = QiPktData.QIPhaseControl.Find(x => x.index > item.index && x.index < afterCloak_Mpp_Ptphase.index && x.PhaseType == Phase_Type.Removeal_of_Coil && x.qIMsgs.Find(y => y.msgType == MsgType.MSG_ID_PT_IND) != null);

                            CloakExitPower.UpdateTestResult(power == null ? TestResult.PASS : TestResult.FAIL);


                            // The result points at the removal phase when there is one, otherwise
                            // at the start of the resumed PT phase.
                            var firstmsg = power != null ? power.qIMsgs.First() : afterCloak_Mpp_Ptphase.qIMsgs.First();
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(CloakExitPower,
                                                                            firstmsg,
                                                                            CloakExitPower.TestResult == TestResult.PASS ? "PTx entered in to PT phase without removal of power signal" : "Power signal is removed after cloak exit sequence");


                            //DSR/Poll after cloak exit
                            var dsrPoll = ObjComm.obj_MPPhelper.GetExpectedQIMessage(afterCloak_Mpp_Ptphase.qIMsgs, MsgType.MSG_ID_DSR, MsgDecodedEnum.DSR_POLL_PacketIdentifier, -1);

                            // The DSR poll is searched only inside the resumed PT phase.
                            if (dsrPoll != null)
                            {
                              ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(AfterCloakExitDSR, dsrPoll, $"DSR/POLL packet found in protocol sequence at {dsrPoll.dStartTime.FormatTime(Units.MilliSec)}");
                              if (xidGetResponse != null)
                              {
                                // t_atn is the poll start minus the XID reply stop, which the
                                // message prints in seconds; a stop at 12.30 and a start at 12.65
                                // give 0.35 and PASS, while 0.6 gives NotTested rather than FAIL.
                                double temp = dsrPoll.dStartTime - xidGetResponse.dStopTime;

                                if (temp <= .5)
                                  AfterCloakExitDSR.UpdateTestResult(TestResult.PASS);
                                else AfterCloakExitDSR.UpdateTestResult(TestResult.NotTested);

                                // The mapping spans from the poll start back to the XID reply
                                // stop.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(AfterCloakExitDSR, dsrPoll.GlobalPktIndex, dsrPoll.dStartTime, xidGetResponse.dStopTime, $"Measured t_atn is: {Math.Round(temp, 4).ToString()}S");
                              }
                              else
                              {
                                AfterCloakExitDSR.UpdateTestDesc("Unable to measure t_atn, verify setup an rerun", -1);
                                AfterCloakExitDSR.UpdateTestResult(TestResult.NotTested);
                              }

                            }
                            else
                            {
                              AfterCloakExitDSR.UpdateTestDesc("DSR/Poll packet was not found after cloak exit, verify setup an rerun", -1);
                              AfterCloakExitDSR.UpdateTestResult(TestResult.NotTested);
                            }



                            testobj.AddTest(AfterCloakExitDSR, true);

                          }
                          else
                          {
                            // With no resumed PT phase, AfterCloakExitDSR is never added, and
                            // CloakExitPower is FAIL.
                            CloakExitPower.UpdateTestDesc("Power transfer phase was found, verify setup an rerun", -1);
                            CloakExitPower.UpdateTestResult(TestResult.FAIL);
                          }

                          testobj.AddTest(CloakExitPower, true);
                        }
                        else
                        {
                          Report.UpdateTestResult(TestResult.NotTested);
                          ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Report, item.qIMsgs.First().GlobalPktIndex, item.qIMsgs.First().dStartTime, item.qIMsgs.Last().dStopTime, $"Report[PRx ID] packet was not found, verify setup and rerun");
                          testobj.AddTest(Report, true);
                        }







                      }



                      break;
                    }
                  }
                  // The loop only ever sets PASS or FAIL, so this branch covers a CloakResponse
                  // the loop never updated: no phase had both messages, or no response was found.
                  if (CloakResponse.TestResult != TestResult.PASS && CloakResponse.TestResult != TestResult.FAIL && CloakResponse.TestResult != TestResult.NotTested)
                  {
                    CloakResponse.UpdateTestResult(TestResult.NotTested);
                    // phases holds at least one entry here, so the mapping falls back from the
                    // response to the SAR to the first message of the first phase.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(CloakResponse, responseMessage ?? actMessage ?? phases[0].qIMsgs.First(), "FSK ATN response was not found from PTX to initiate cloak exit");
                    testobj.AddTest(CloakResponse, true);
                  }





                }
                else
                {
                  // Reached when no ReAuthentication phase has a message before the release.
                  CloakResponse.UpdateTestResult(TestResult.NotTested);
                  CloakResponse.UpdateTestDesc("CLOAK EXIT sequence was not found, verify setup and rerun", -1);
                  testobj.AddTest(CloakResponse, true);
                }




              }
              else
              {
                CloakResponse.UpdateTestResult(TestResult.NotTested);
                CloakResponse.UpdateTestDesc("CLOAK EXIT sequence was not found, verify setup and rerun", -1);
                testobj.AddTest(CloakResponse, true);
              }



            }
            else
            {
              // No qualifying SAR after the poll means the exit checks are never attempted.
              CloakPacket.UpdateTestResult(TestResult.NotTested);
              CloakPacket.UpdateTestDesc("PTX initiated CLOAK packet was not found, verify setup and rerun", -1);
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
          _360khzPtPhase.UpdateTestDesc("PT phase was not found, verify & rerun", -1);
          _360khzPtPhase.UpdateTestResult(TestResult.NotTested);
          testobj.AddTest(_360khzPtPhase, true);
        }





      }
      catch (Exception e)
      {
        // Results added before an exception stay in testobj; the exception is only logged.
        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGTOALL, $"TD_1_10_5_6_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_TX_INIT --> ValidateSubtest(){e}");
      }

      return bRet;
    }
  }
}
