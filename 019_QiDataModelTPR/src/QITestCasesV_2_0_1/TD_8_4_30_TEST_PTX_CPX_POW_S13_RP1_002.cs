/*
 * Runs one compliance test case against a tester. ExecuteTestcase configures the tester with a
 * list of user-input bytes, waits for captured traffic and stores it as a QIvalidationhelper.
 * ValidateTest later reads that stored capture and adds numbered sub-results to the test result
 * object. The two methods share state only through qIvalidationhelpers and testCase, so
 * ExecuteTestcase has to run first, or validation reports missing messages. Validation finds the
 * powering phase, checks request packets in the negotiation phase before it, then counts RP/1
 * control packets and checks the response to each.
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
   /// The caller must assign testCase before calling ExecuteTestcase or ValidateTest, because both
   /// read its TestId and TestResultObject.
   /// </summary>
   class TD_8_4_30_TEST_PTX_CPX_POW_S13_RP1_002 : iTestCase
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
      /// ExecuteTestcase adds one entry per captured run, and validation reads only entry 0.
      /// </summary>
      private List<QIvalidationhelper> _qivalidation = null;

      #endregion

      /// <summary>
      /// Whenever the test case is instantiated, it will setup essential communication objects.
      /// </summary>
      public TD_8_4_30_TEST_PTX_CPX_POW_S13_RP1_002()
      {
         // The communication object comes from QI_TesterCommCfg.GetTesterCommCfgObject rather than
         // being built here, and the helper list starts empty.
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
         // Start_Service runs before the selection check and Stop_Service after it, so the pair is
         // called even when the test case is not selected and nothing is sent.
         ObjComm.Start_Service(testCase.TestId);

         // An unselected test case skips configuration and capture, which leaves
         // qIvalidationhelpers empty; ValidateTest turns that into a FAIL.
         if (testCase.TestResultObject.m_IsSelected)
         {
            List<byte> bytist = new List<byte>();
            {
               // The list is replaced by the decoded bytes for the RP entry. The two bytes
               // appended next follow those bytes in userinputs, and here the last byte is the
               // plain Transition value.
               bytist = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RP);
               bytist.Add((byte)QI_Silabs_Parameters.SSVariable3.SS3);
               bytist.Add((byte)QI_Silabs_Parameters.RP1Byte_SS_2.FROMIDLE.Transition);
               // As it is a rev1 test case 
               ObjComm.StartTestCase_V_1_3(TestEnums.PTXPOWER, CoilType.TPR, SectionID.Section_5_3_1,
                  loopback: true, capflag: true, userinputs: bytist, measureVoltage: false,
                  ConfigData: true);
               // Power is applied to the primary coil and the test is confirmed by the user before
               // waiting starts, so the capture covers this run.
               ObjComm.Pol_UserInteractions(TestAction.APPLYPOWER, CoilType.PRIMARY, true);
               ObjComm.Pol_UserInteractions(TestAction.VERIFYTESTCASE, CoilType.TPR);
               // Waits for the traffic described by AddStatusMsgs, passing the two-minute delay
               // from QITimingParameters and the tester's update count.
               ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
               // The captured messages are wrapped as subtest _1 for the TPR coil, and this entry
               // is what ValidateTest() hands on as qIvalidationhelpers[0].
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
         // With no captured run the test fails at once with a setup hint, and the detailed
         // overload is never called.
         if (qIvalidationhelpers.Count > 0)
         {
            // The overload adds its sub-results to TestResultObject, and the object's current
            // TestResult is then passed back through UpdateTestResult.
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
      /// Adds up to four kinds of numbered sub-results to qITest from one captured run. result3 can
      /// be added several times, once per RP/1 packet found.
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

            // Every later check depends on this powering phase. If it is null, only a failed
            // result1 is added.
            QIPhaseControl qIPhasePTX = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                                                                            Phase_Type.POWERING,
                                                                            0, 4);

            if (qIPhasePTX != null)
            {
               result1.UpdateTestResult(TestResult.PASS);
               qITest.AddTest(result1);
               // The negotiation phase is looked up in qIvalidationhelpers[0], using the powering
               // phase's index as the reference point.
               QIPhaseControl qiNegoPhase = ObjComm.objhelper.GetPreviousQIPhase(
                                                            qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, qIPhasePTX.index);
               if (qiNegoPhase != null)
               {
                  // Two RP1Request data messages in that phase are chained, selected by indices 2
                  // and 3. The first only has to exist, and only the second is verified in detail.
                  QIMsg qIMsgCE = ObjComm.objhelper.GetExpectedQIMessage(qiNegoPhase.qIMsgs, MsgType.DATA, MsgDecodedEnum.RP1Request, 2);
                  if (qIMsgCE != null)
                  {
                     QIMsg qISRQ = ObjComm.objhelper.GetExpectedQIMessage(qiNegoPhase.qIMsgs, MsgType.DATA, MsgDecodedEnum.RP1Request, 3);
                     if (qISRQ != null)
                     {
                        // Writes the verdict on the index-3 request into result4, using scenario 1
                        // and no injected error. The response check below then updates result4
                        // again.
                        ObjComm.objhelper.VerifySpecificRequest_V2_0(
                        result: result4,
                        Qrequest: qISRQ,
                        index: 3,
                        errselect: PktErrorTYPE.NoError,
                        scenarioselect: 1,
                        nend: 0,
                        nlen: 0
                        );
                        QIMsg respqIMsg = ObjComm.objhelper.GetQImessageResponse(qiNegoPhase.qIMsgs, qISRQ, MsgDecodedEnum.RP1Response);
                        if (respqIMsg != null)
                        {
                           // Only an ACK passes, and any other response type fails. The
                           // description records the type and its start time in milliseconds.
                           if (respqIMsg.msgType == MsgType.ACK)
                              result4.UpdateTestResult(TestResult.PASS);
                           else 
                              result4.UpdateTestResult(TestResult.FAIL);
                           result4.UpdateTestDesc(
                              string.Format("Received {0} response for SRQ/fsk packet at {1}",
                              respqIMsg.msgType, StaticHelpers.FormatTime(respqIMsg.dStartTime,Units.MILLI)));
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
                        // Every branch adds result4, so once the powering phase is found the
                        // report always holds a result4 entry.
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
               // This runs whether or not the negotiation checks passed. Control packets in the
               // powering phase are kept only when their decoded protocol-id element equals 1.
               List<QIMsg> RP1 = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhasePTX.qIMsgs, MsgType.CTL);

               foreach (QIMsg msg in RP1)
               {
                  QIMsgElement ProtId = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.AdditionalTestCasesProtocolid);
                  if (ProtId.DecodedVal == 1)
                     rp1list.Add(msg);
               }

               // Example: with no matching packets, the result is FAIL with "Tester sent 0 RP/1
               // packets" and no timing mapping. With three packets, it is PASS, mapped to the
               // index and timing of the first packet.
               if (rp1list.Count >= 1) result2.UpdateTestResult(TestResult.PASS);
               else result2.UpdateTestResult(TestResult.FAIL);

               result2.UpdateTestDesc("Tester sent " + rp1list.Count.ToString() + " RP/1 packets");
               if (rp1list.Count > 0)
                  ModuleHelperTPR.Map_TestResult_Index_Timing(result2,
                                    rp1list.First().GlobalPktIndex, rp1list.First().dStartTime, rp1list.First().dStopTime);

               qITest.AddTest(result2);

               if (result2.TestResult == TestResult.PASS)
               {
                  // Response to RP/1 packet
                  foreach (QIMsg rp1 in rp1list)
                  {
                     // The response is searched across all messages of the run, not only those in
                     // the powering phase.
                     QIMsg rp1resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, rp1, MsgDecodedEnum.RP1Response);

                     // A fresh result3 is created for each packet, so every RP/1 packet gets its
                     // own sub-result numbered 3.
                     result3 = new QITestResult("TD_8_4_30 : Verify Responses of RP/1 packets", 3);
                     if (rp1resp != null)
                     {
                        // ACK or ACKD passes and NAK or RPT gives NOTVERIFIED. Any other type sets
                        // no verdict, leaving result3 as constructed, though its description and
                        // timing are still recorded.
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
               // Without a powering phase only result1 is reported, and results 2 to 4 are never
               // added.
               result1.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase");
               result1.UpdateTestResult(TestResult.FAIL);
               qITest.AddTest(result1);
            }
         }
         catch (Exception ex)
         {
            // An exception is logged and marks the overall result as failed; the sub-results
            // already added stay as they are and the method still returns false.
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
         // Builds the filter entries passed to waitforvalidMsgs: one for an RP1 message and one
         // for a DATA message, both tied to RP1Response with SelectPackets 1 and 2. Each entry
         // carries the texts shown when its expected data was or was not received.
         List<StatusMessageElement> status = new List<StatusMessageElement>();
         StatusMessageElement sm1 = new StatusMessageElement(MsgType.RP1,false,
            msgDecodedEnum: MsgDecodedEnum.RP1Response, SelectPackets:1);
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
