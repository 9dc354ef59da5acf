/*
 * Runs a variant of the RP/1 power-transfer compliance test. It differs from the plain-transition
 * case only in the last user-input byte, which asks for the transition without FSK packets, and in
 * the scenario used to verify the inserted request. ExecuteTestcase sends the configuration, waits
 * for traffic and stores one QIvalidationhelper. ValidateTest then turns the first stored helper
 * into numbered sub-results on the test result object. The order matters: validating before any
 * capture yields a FAIL asking to verify the setup.
 */
#define pCCTrue

using System;
using System.Collections.Generic;
using System.Linq;


using QiDataResultsModel;

using LordeLix;
using TelroTraTPR;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
   /// <summary>
   /// Both ITESTCASE routines read testCase, so it must be set before either of them is called.
   /// </summary>
   class TD_8_4_30_TEST_PTX_CPX_POW_S13_RP1_003 : iTestCase
   {

      #region COMPONENT OBJECTS

      public TestCaseDetails testCase
      {
         get { return testObj; }
         set { testObj = value; }
      }

      public QI_TesterCommCfg ObjComm
      {
         get { return m_ObjComm; }
         set { m_ObjComm = value; }
      }

      public List<QIvalidationhelper> qIvalidationhelpers
      {
         get { return _qivalidation; }
         set { _qivalidation = value; }
      }

      #endregion

      #region Variable Declarations

      private QI_TesterCommCfg m_ObjComm = null;
      private TestCaseDetails testObj = null;
      /// <summary>
      /// Holds one helper per executed run, and only index 0 is ever validated.
      /// </summary>
      private List<QIvalidationhelper> _qivalidation = null;

      #endregion

      /// <summary>
      /// Whenever the test case is instantiated, it will setup essential communication objects.
      /// </summary>
      public TD_8_4_30_TEST_PTX_CPX_POW_S13_RP1_003()
      {
         // The tester communication object is fetched from QI_TesterCommCfg in the constructor,
         // and the helper list starts empty.
         m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
         _qivalidation = new List<QIvalidationhelper>();
      }

      #region _________________ ITESTCASE ROUTINES _____________________

      /// <summary>
      /// This should contain the code that when executed, sets up the test environment for this test case.  
      /// This can include any user or automated setup actions.
      /// </summary>
      public Boolean ExecuteTestcase()
      {
         Boolean DUTResponse = false;
         // Start_Service and Stop_Service bracket the whole method, including when the test case
         // is not selected.
         ObjComm.Start_Service(testCase.TestId);

         // When the test case is not selected, nothing is captured and the later validation fails
         // for lack of messages.
         if (testCase.TestResultObject.m_IsSelected)
         {
            List<byte> bytist = new List<byte>();
            {
               // The decoded RP bytes come first, followed by the SS3 byte and the
               // Transition_and_DoNotTransmitFSKPackets byte, in that order in userinputs.
               bytist = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RP);
               bytist.Add((byte)QI_Silabs_Parameters.SSVariable3.SS3);
               bytist.Add((byte)QI_Silabs_Parameters.RP1Byte_SS_2.FROMIDLE.Transition_and_DoNotTransmitFSKPackets);
               // As it is a rev1 test case 
               ObjComm.StartTestCase_V_1_3(TestEnums.PTXPOWER, CoilType.TPR, SectionID.Section_5_3_1,
                  loopback: true, capflag: true, userinputs: bytist, measureVoltage: false,
                  ConfigData: true);
               // Power is applied to the primary coil and the test is confirmed by the user before
               // waiting starts.
               ObjComm.Pol_UserInteractions(TestAction.APPLYPOWER, CoilType.PRIMARY, true);
               ObjComm.Pol_UserInteractions(TestAction.VERIFYTESTCASE, CoilType.TPR);
               // Waits using the two-minute delay from QITimingParameters, the tester's update
               // count and the filters built by AddStatusMsgs.
               ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
               // Stores this run's messages as subtest _1 for the TPR coil, and ValidateTest()
               // later reads this entry as qIvalidationhelpers[0].
               qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._1, CoilType.TPR));
            }
         }

         ObjComm.Stop_Service(testCase.TestId);

         return DUTResponse;

      }

      /// <summary>
      /// this function validate test results from collected data stored in test case object
      /// </summary>
      public Boolean ValidateTest()
      {
         Boolean DUTResponse = false;
         // If no run was captured, the overload is skipped and the result is set to FAIL with a
         // setup hint.
         if (qIvalidationhelpers.Count > 0)
         {
            // Sub-results are added by the overload, and the object's resulting TestResult is then
            // passed through UpdateTestResult.
            DUTResponse = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
         }
         else
         {
            testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
         }
         return DUTResponse;
      }

      /// <summary>
      /// Builds sub-results 1 to 4 for one captured run, with one result3 per RP/1 packet found.
      /// </summary>
      public Boolean ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
      {
         Boolean _IsSuccessTest = false;//Success flag
         try
         {
            QITestResult result1 = new QITestResult("TD_8_4_30 : Verify Power Transfer Phase", 1);
            QITestResult result2 = new QITestResult("TD_8_4_30 : Verify RP/1 packets", 2);
            QITestResult result3 = new QITestResult("TD_8_4_30 : Verify Responses of RP/1 packets", 3);
            QITestResult result4 = new QITestResult("TD_8_4_30 : Verify Inserted packet", 4);

            // All later checks hang on this powering phase. A null adds only a failed result1.
            QIPhaseControl qIPhasePTX = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                                                                            Phase_Type.POWERING,
                                                                            0, 4);

            if (qIPhasePTX != null)
            {
               result1.UpdateTestResult(TestResult.PASS);
               qITest.AddTest(result1);
               // The negotiation phase is taken from qIvalidationhelpers[0] relative to the
               // powering phase's index.
               QIPhaseControl qiNegoPhase = ObjComm.objhelper.GetPreviousQIPhase(
                                                            qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, qIPhasePTX.index);
               if (qiNegoPhase != null)
               {
                  // The index-2 RP1Request only has to be present. The index-3 one is then
                  // verified and its response checked.
                  QIMsg qIMsgCE = ObjComm.objhelper.GetExpectedQIMessage(qiNegoPhase.qIMsgs, MsgType.DATA, MsgDecodedEnum.RP1Request, 2);
                  if (qIMsgCE != null)
                  {
                     QIMsg qISRQ = ObjComm.objhelper.GetExpectedQIMessage(qiNegoPhase.qIMsgs, MsgType.DATA, MsgDecodedEnum.RP1Request, 3);
                     if (qISRQ != null)
                     {
                        // The verdict on the index-3 request goes into result4 with no injected
                        // error, and the response check that follows updates result4 again.
                        ObjComm.objhelper.VerifySpecificRequest_V2_0(
                        result: result4,
                        Qrequest: qISRQ,
                        index: 3,
                        errselect: PktErrorTYPE.NoError,
                        scenarioselect: 2,//To verify RP1 Byte SS2 bit2 is ON
                        nend: 0,
                        nlen: 0
                        );
                        QIMsg respqIMsg = ObjComm.objhelper.GetQImessageResponse(qiNegoPhase.qIMsgs, qISRQ, MsgDecodedEnum.RP1Response);
                        if (respqIMsg != null)
                        {
                           // Only an ACK passes. The description names the response type and its
                           // start time in milliseconds.
                           if (respqIMsg.msgType == MsgType.ACK)
                              result4.UpdateTestResult(TestResult.PASS);
                           else
                              result4.UpdateTestResult(TestResult.FAIL);
                           result4.UpdateTestDesc(
                              string.Format("Received {0} response for SRQ/fsk packet at {1}",
                              respqIMsg.msgType, StaticHelpers.FormatTime(respqIMsg.dStartTime, Units.MILLI)));
                        }
                        else
                        {
                           result4.UpdateTestDesc("No response received for SRQ/fsk data packet");
                           result4.UpdateTestResult(TestResult.FAIL);
                        }
                        qITest.AddTest(result4);
                     }
                     else
                     {
                        // Each failure path still adds result4, so a result4 entry exists whenever
                        // the powering phase was found.
                        result4.UpdateTestResult(TestResult.FAIL);
                        result4.UpdateTestDesc("Tester failed to send SRQ/fsk packet");
                        qITest.AddTest(result4);
                     }
                  }
                  else
                  {
                     result4.UpdateTestResult(TestResult.FAIL);
                     result4.UpdateTestDesc("Tester failed to send SRQ/rpr packet");
                     qITest.AddTest(result4);
                  }

               }
               else
               {
                  result4.UpdateTestResult(TestResult.FAIL);
                  result4.UpdateTestDesc("BSUT failed to enter Negotiation phase");
                  qITest.AddTest(result4);
               }

               //RP/1 packet verification
               List<QIMsg> rp1list = new List<QIMsg>();
               // Independent of the negotiation outcome, the powering phase's control packets are
               // filtered to those whose decoded protocol-id element is 1.
               List<QIMsg> RP1 = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhasePTX.qIMsgs, MsgType.CTL);

               foreach (QIMsg msg in RP1)
               {
                  QIMsgElement ProtId = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.AdditionalTestCasesProtocolid);
                  if (ProtId.DecodedVal == 1)
                     rp1list.Add(msg);
               }

               // Example: two matching packets give PASS, with "Tester sent 2 RP/1 packets" and
               // the first packet's index and timing. Zero packets give FAIL with no timing
               // mapping.
               if (rp1list.Count >= 1) result2.UpdateTestResult(TestResult.PASS);
               else result2.UpdateTestResult(TestResult.FAIL);

               result2.UpdateTestDesc("Tester sent " + rp1list.Count.ToString() + " RP/1 packets");
               if (rp1list.Count > 0)
                  ModuleHelperTPR.Map_TestResult_Index_Timing(result2,
                                    rp1list.First().GlobalPktIndex, rp1list.First().dStartTime, rp1list.First().dStopTime);

               qITest.AddTest(result2);

               // Response checks run only when at least one RP/1 packet was found.
               if (result2.TestResult == TestResult.PASS)
               {
                  // Response to RP/1 packet
                  foreach (QIMsg rp1 in rp1list)
                  {
                     // The response lookup covers every message of the run, not just the powering
                     // phase.
                     QIMsg rp1resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, rp1, MsgDecodedEnum.RP1Response);

                     // Each RP/1 packet gets a new result3, so the report can hold several
                     // sub-results numbered 3.
                     result3 = new QITestResult("TD_8_4_30 : Verify Responses of RP/1 packets", 3);
                     if (rp1resp != null)
                     {
                        // ACK or ACKD passes and NAK or RPT is NOTVERIFIED. Other types leave
                        // result3 without a verdict, but the description and timing are still set.
                        if (rp1resp.msgType == MsgType.ACK || rp1resp.msgType == MsgType.ACKD)
                           result3.UpdateTestResult(TestResult.PASS);
                        else if (rp1resp.msgType == MsgType.NAK || rp1resp.msgType == MsgType.RPT)
                           result3.UpdateTestResult(TestResult.NOTVERIFIED);

                        result3.UpdateTestDesc("Response observed for RP/1 packet at " +
                           StaticHelpers.FormatTime(rp1.dStartTime, Units.MILLI) + " is " + rp1resp.msgType);

                        ModuleHelperTPR.Map_TestResult_Index_Timing(result3, rp1resp.GlobalPktIndex,
                           rp1resp.dStartTime, rp1resp.dStopTime);
                     }
                     else
                     {
                        result3.UpdateTestResult(TestResult.FAIL);
                        result3.UpdateTestDesc("No response observed for RP/1 packet at " +
                           StaticHelpers.FormatTime(rp1.dStartTime, Units.MILLI));
                     }
                     qITest.AddTest(result3);
                  }
               }
            }
            else
            {
               // A missing powering phase reports only result1, so results 2 to 4 never appear.
               result1.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase");
               result1.UpdateTestResult(TestResult.FAIL);
               qITest.AddTest(result1);
            }
         }
         catch (Exception ex)
         {
            // Exceptions are logged and mark the overall result as failed; results added before
            // the throw remain, and false is returned.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionType
            , testCase.TestId.ToString() + "--> ValidateTest()" + ex.ToString());
            qITest.UpdateTestResult(TestResult.FAIL);
         }

         return _IsSuccessTest;
      }

      /// <summary>
      /// Add custom status Message for Filtering
      /// </summary>
      /// <returns></returns>
      public StatusMessage AddStatusMsgs()
      {
         // Defines the two filters used while waiting: an RP1 message and a DATA message, both
         // tied to RP1Response with SelectPackets 1 and 2, each with the texts shown when its data
         // was or was not received.
         List<StatusMessageElement> status = new List<StatusMessageElement>();
         StatusMessageElement sm1 = new StatusMessageElement(MsgType.RP1, false,
            msgDecodedEnum: MsgDecodedEnum.RP1Response, SelectPackets: 1);
         sm1.strReceivedExpData = "BSUT entered into Negotiation Phase.";
         sm1.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
         status.Add(sm1);

         StatusMessageElement sm2 = new StatusMessageElement(MsgType.DATA, false, msgDecodedEnum: MsgDecodedEnum.RP1Response,
                                      SelectPackets: 2);
         sm2.strReceivedExpData = "Tester sent SRQ data packet.";
         sm2.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
         status.Add(sm2);
         return new StatusMessage(status, 2);
      }

      #endregion
   }


}
