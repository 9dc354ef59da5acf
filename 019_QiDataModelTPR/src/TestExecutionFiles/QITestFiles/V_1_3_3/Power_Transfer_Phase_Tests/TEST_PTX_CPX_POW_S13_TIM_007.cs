/*
 * Runs and judges a Power Transfer Phase case in which the tester inserts ADT/3e packets and the
 * replies from the unit under test are timed. ExecuteTestcase opens the service and, only for a
 * selected case, builds the ADT/3e payload, starts the case, places two coils, waits for the
 * capture and stores it as one QIvalidationhelper; the service is stopped whether or not the case
 * ran. ValidateTest hands the first stored capture to ValidateSubTest, which adds numbered
 * sub-results 1 to 5 to the case result: phase found, first ADT/3e found, sequence and response
 * time for each of five attempts, and a spread check on the first five replies. AddStatusMsgs
 * supplies the progress texts used during the wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;

using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Works through the shared members of TCExecutionAbstract: ObjComm for the link and helpers,
    /// testCase for the result object, and qIvalidationhelpers as the hand-off from execution to
    /// validation.
    /// </summary>
    internal class TEST_PTX_CPX_POW_S13_TIM_007 : TCExecutionAbstract
    {
        /// <summary>
        /// The returned flag stays false here; the pass or fail outcome comes later from
        /// ValidateTest working on the capture stored below.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retValue = false;

            // Started before the selection check and stopped at the end, so Start_Service and
            // Stop_Service stay paired even for a case that is not selected.
            ObjComm.Start_Service(testCase.TestId);

            // An unselected case adds no capture here, so ValidateTest finds nothing of its own to
            // check.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload starts with the same byte that is passed to UpdatePayload, and the
                // helper's returned bytes are appended after it; the whole list goes to
                // StartTestCase_V_1_3.
                List<byte> ADT3e = new List<byte>() { 0x36 };
                var temp_adt3is = ObjComm.objhelper.UpdatePayload(0x36);
                ADT3e.AddRange(temp_adt3is);

                // Kept in one variable because the same coil type is passed to the test start, the
                // second placement and the stored capture.
                var Coil_B = CoilType.TPR_DYNAMIC_CALIBRATION;

                //using testcase, testcase Version and SectionID of testcase, reset minCount,resetAtPowerTransferPhase_End
                ObjComm.StartTestCase_V_1_3(0x03, Coil_B, SectionID.PTX, true, true, ADT3e);

                //Coil A placement
                ObjComm.Pol_UserInteractions(TestAction.AddCoil, CoilType.TPR_HIGH_POWER_DOCK, true, true, false);

                //Coil B placement // pole first
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, Coil_B, true, true, false);

                // Wait for all valid messages to be updated by protocol handler
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Messages are read only after the wait returns; the capture is tagged case0 and
                // Coil B, and ValidateTest later reads index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.case0, Coil_B));
            }


            ObjComm.Stop_Service(testCase.TestId);

            return retValue;
        }

        /// <summary>
        /// Checks only the first stored capture, then updates the overall result object after
        /// ValidateSubTest has added its sub-results.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retValue = false;

            // An empty list means ExecuteTestcase stored nothing, for example because the case was
            // not selected, and the case fails with a request to re-run.
            if (qIvalidationhelpers.Count > 0)
            {
                retValue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages, verify setup and re-run");
            }

            return retValue;
        }

        /// <summary>
        /// Judges the capture in nested stages, each running only when the earlier one found its
        /// packet: a missing phase records only sub-test 1 as failed, and a missing first ADT/3e
        /// records 1 as passed and 2 as failed.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retValue = false;
            // All five results are created up front with their index numbers; 3 and 4 are created
            // again on each loop pass.
            var m_QITest1_Ref = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Power Transfer Phase", 1);
            var m_QITest2_Ref = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ADT/3e packet", 2);
            var m_QITest3_Ref = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Inserted packet sequence", 3); //RPP CE ADT/3e
            var m_QITest4_Ref = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure T_Response of ADT/3e packet", 4);
            var m_QITest5_Ref = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ADT/3e response packets timing", 5);

            try
            {
                {
                    // Looks in the phase control data for a Power Transfer Phase holding a fully
                    // decoded ADT/3e; null means none was found and only sub-test 1 is recorded.
                    var m_Package = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_3_Even, -1, MsgDecodedEnum.Fully_Decoded);

                    if (m_Package != null)
                    {
                        //verify these packets max conditions

                        var m_MaxPackage = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_3_Even);

                        //capture QITest1_Ref test result
                        m_QITest1_Ref.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(m_QITest1_Ref, true);

                        // Takes the first ADT/3e from the chosen phase's messages; its start time,
                        // stop time and global index are attached to sub-test 2.
                        var m_AdtPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(m_MaxPackage, MsgType.Auxiliary_Data_Transport_3_Even, 1);

                        if (m_AdtPacket != null)
                        {
                            //capture QITest2_Ref test result
                            m_QITest2_Ref.UpdateTestResult(TestResult.PASS);
                            m_QITest2_Ref.UpdateTestDesc($"Tester sent ADT/3e packet at {StaticHelpers.FormatTime(m_AdtPacket.dStartTime, Units.SECONDS)}");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(m_QITest2_Ref, m_AdtPacket.GlobalPktIndex, m_AdtPacket.dStartTime, m_AdtPacket.dStopTime);
                            qITest.AddTest(m_QITest2_Ref, true);

                            // The expected inserted order is RP0, then Control Error, then ADT/3e;
                            // its count of three is the length the sequence search must return for
                            // an attempt to count.
                            var mfirstPart = new List<MsgType>
                            {
                                MsgType.RP0,
                                MsgType.Control_Error,
                                MsgType.Auxiliary_Data_Transport_3_Even
                            };

                            ///Enter in Power Transfer Phase
                            ///ADT/3e can be sent five times

                            for (int index = 0; index < 5; index++)
                            {
                                // The loop index 0 to 4 is passed to the search and the out list
                                // mydata is checked below; the failure text shows index + 1, so
                                // the first attempt reads "for 1 time".
                                var newRetltList1 = ObjComm.objhelper.GetQImsgSequencefromList(m_MaxPackage.qIMsgs, mfirstPart, out List<MsgType> mydata, index, true);

                                //reset test results for each iteration
                                //capture QITest3_Ref test result
                                m_QITest3_Ref = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Inserted packet sequence", 3);
                                //capture QITest4_Ref test result
                                m_QITest4_Ref = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure T_Response of ADT/3e packet", 4);

                                // A result shorter than the three expected types means the
                                // sequence was not found for this attempt, and both sub-tests 3
                                // and 4 fail.
                                if (newRetltList1.Count == mfirstPart.Count)
                                {
                                    // Even when three messages came back, more than one entry in
                                    // mydata fails sub-test 3, yet the response is still measured
                                    // below.
                                    if (mydata.Count > 1)
                                    {
                                        m_QITest3_Ref.UpdateTestResult(TestResult.FAIL);
                                        m_QITest3_Ref.UpdateTestDesc($"Tester failed to send the sequence of packets i.e, RP/0 CE ADT/3e");
                                    }
                                    else
                                    {
                                        //capture QITest3_Ref test result
                                        m_QITest3_Ref.UpdateTestResult(TestResult.PASS);
                                        // The sequence is stamped with the start time and index of
                                        // its first message, the RP0.
                                        m_QITest3_Ref.UpdateTestDesc($"Tester sent the sequence of packets i.e, RP/0 CE ADT/3e at {StaticHelpers.FormatTime(newRetltList1.First().dStartTime, Units.SECONDS)}");
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(m_QITest3_Ref, newRetltList1.First().GlobalPktIndex, newRetltList1.First().dStartTime, newRetltList1.First().dStopTime);
                                    }

                                    //verify the response 
                                    var sucsessGetCC = newRetltList1.Last();

                                    // The reply is searched in the full capture rather than only
                                    // the phase messages, starting from the last message of the
                                    // sequence, the ADT/3e.
                                    var packetsThatResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, sucsessGetCC, MsgDecodedEnum.Fully_Decoded);

                                    //verify if the response is valid in the sequence
                                    if (packetsThatResponse != null)
                                    {
                                        // T_response runs from the end of the ADT/3e to the start
                                        // of the reply: a stop at 12.302 s and a reply at 12.305 s
                                        // give 0.003 s, which passes only within t_Response_min
                                        // and t_Response_max inclusive.
                                        var tResponse = packetsThatResponse.dStartTime - sucsessGetCC.dStopTime;
                                        if ((tResponse >= ObjComm.QITimingParameters.t_Response_min) && (tResponse <= ObjComm.QITimingParameters.t_Response_max))
                                            m_QITest4_Ref.UpdateTestResult(TestResult.PASS);
                                        else
                                            m_QITest4_Ref.UpdateTestResult(TestResult.FAIL);

                                        m_QITest4_Ref.UpdateTestDesc($"Measured Tresponse is {StaticHelpers.FormatTime(tResponse, Units.SECONDS)} at {StaticHelpers.FormatTime(packetsThatResponse.dStartTime, Units.SECONDS)}");
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(m_QITest4_Ref, packetsThatResponse.GlobalPktIndex, packetsThatResponse.dStartTime, packetsThatResponse.dStopTime);

                                        // Stores the value in milliseconds, so 0.003 s is recorded
                                        // as 3, keyed by the ADT/3e start time as text.
                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_response, sucsessGetCC?.dStartTime.ToString(), (tResponse * 1000), Measurement_Unit.Second, Measurement_Unit_Prefix.MilliSecond));
                                    }
                                    else
                                    {
                                        // No reply leaves no measurement for this attempt and
                                        // fails sub-test 4 with the ADT/3e start time.
                                        m_QITest4_Ref.UpdateTestResult(TestResult.FAIL);
                                        m_QITest4_Ref.UpdateTestDesc($"No Response is observed for ADT/3e packet at {StaticHelpers.FormatTime(sucsessGetCC.dStartTime, Units.SECONDS)}");
                                    }




                                }
                                else
                                {
                                    m_QITest3_Ref.UpdateTestResult(TestResult.FAIL);
                                    m_QITest3_Ref.UpdateTestDesc($"Tester failed to send the sequence of packets i.e, RP/0 CE ADT/3e for {index + 1} time.");

                                    m_QITest4_Ref.UpdateTestResult(TestResult.FAIL);

                                }

                                //capture QITest3_Ref test result
                                qITest.AddTest(m_QITest3_Ref, true);
                                //capture QITest4_Ref test result
                                qITest.AddTest(m_QITest4_Ref, true);
                            }

                            //capture QITest5_Ref test result
                            var packets_For_Timing = m_MaxPackage.qIMsgs.FindAll(x => x.msgType == MsgType.Auxiliary_Data_Transport_3_Even);

                            // Every ADT/3e in the phase is paired with its reply; packets without
                            // a reply are dropped, so this list can be shorter than the packet
                            // list.
                            List<QIMsg> responses_For_Timing = new List<QIMsg>();

                            //calculate the response for these packets
                            foreach (var packet in packets_For_Timing)
                            {
                                var response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, packet, MsgDecodedEnum.Fully_Decoded);

                                if (response != null) responses_For_Timing.Add(response);
                            }

                            //verify timing
                            if (responses_For_Timing.Count >= 5)
                            {
                                // Spread between the first and fifth reply start times in list
                                // order; replies at 10, 20, 30, 40 and 50 s give 40, under the 60
                                // s named in the message, while 60 or more fails sub-test 5.
                                var timegap = responses_For_Timing[4].dStartTime - responses_For_Timing[0].dStartTime;

                                if (timegap < 60)
                                {
                                }
                                else
                                {
                                    m_QITest5_Ref.UpdateTestDesc($"5 responses not received within 60 sec");
                                    m_QITest5_Ref.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(m_QITest5_Ref, true);
                                }

                            }
                            else
                            {
                                // Fewer than five replies fails sub-test 5 with the same text used
                                // for a gap that is too wide.
                                m_QITest5_Ref.UpdateTestDesc($"5 responses not received within 60 sec");
                                m_QITest5_Ref.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(m_QITest5_Ref, true);
                            }
                        }
                        else
                        {
                            m_QITest2_Ref.UpdateTestResult(TestResult.FAIL);
                            m_QITest2_Ref.UpdateTestDesc($"Tester unable to send ADT/3e data packet.");

                            //capture QITest2_Ref test result
                            qITest.AddTest(m_QITest2_Ref, true);
                        }
                    }
                    else
                    {
                        m_QITest1_Ref.UpdateTestResult(TestResult.FAIL);
                        m_QITest1_Ref.UpdateTestDesc($"Tester unable to send ADT/3e data packet.");

                        //capture QITest1_Ref test result
                        qITest.AddTest(m_QITest1_Ref, true);
                    }


                }
            }
            catch (Exception ex)
            {
                // An exception is logged with the case id and ends validation; sub-results already
                // added to qITest stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType._ERROR, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return retValue;
        }

        /// <summary>
        /// Progress texts for the wait: first a Control Error showing communication with the BSUT,
        /// then the ADT/3e, numbered 1 and 2, with the StatusMessage built for two entries.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var messagelist = new List<StatusMessageElement>();

            StatusMessageElement message1 = new StatusMessageElement(MsgType.Control_Error, false, 1);

            message1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            message1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            messagelist.Add(message1);

            StatusMessageElement message2 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_3_Even, false, 2);
            message2.strReceivedExpData = "Tester sent ADT/3e data packet.";
            message2.strNotreceivedExpData = "Tester yet to send ADT/3e data packet, please adjust the coil!";
            messagelist.Add(message2);

            return new StatusMessage(messagelist, 2);
        }
    }
}
