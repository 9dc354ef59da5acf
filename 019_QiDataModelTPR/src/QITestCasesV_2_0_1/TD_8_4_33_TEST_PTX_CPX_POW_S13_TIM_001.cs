/*
 * Runs one power transfer timing test against the base station under test and then grades the
 * captured message trace. ExecuteTestcase opens the service. When the test is selected, it starts
 * the additional test case with a list of extended field bytes, issues the user start and stop
 * actions, waits for the status messages built by AddStatusMsgs, and stores the captured messages
 * as a validation helper. ValidateTest takes the first stored helper and fills three sub-results:
 * entry into power transfer, the SRQ/fsk request and its response, and the response timing of
 * RP/0, RP/1, RP/2 and a repeated RP packet. ExecuteTestcase must run before ValidateTest, or
 * validation reports the test as not tested.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using static AppFrameWork.StaticHelpers;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.StartPanel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// testCase must be assigned before either public method runs, because both read its TestId and
    /// TestResultObject.
    /// </summary>
    class TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_001 : iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Starts as the object from QI_TesterCommCfg.GetTesterCommCfgObject in the constructor,
        /// and every tester call and message helper in this class goes through it.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }

            set
            {
                m_ObjComm = value;
            }
        }
        /// <summary>
        /// ExecuteTestcase adds one helper for each selected run, but ValidateTest only reads the
        /// element at index 0, so helpers appended by later runs are not graded.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get 
            {
                return _qivalidation;
            }

            set
            {
                _qivalidation = value;
            }
        }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Leaves the helper list empty, so ValidateTest sees a Count of 0 until a selected run of
        /// ExecuteTestcase has stored its captured messages.
        /// </summary>
        public TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the run whether or not the test is selected, and
        /// only a selected test sends commands and records a helper. ReturnVal is never changed, so
        /// this method returns false on every path.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool ReturnVal = false;
            // Start Testcase Sequence..
            ObjComm.Start_Service(testCase.TestId, null, false);

            //Execute Actual Testcase  ..
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Extended specific ADT fields
                List<byte> llADTSpecificFields = new List<byte>();
                // The extended field list begins with the bytes that EnumDecodeV_1_3 yields for
                // this test's enum value, and the two bytes appended after it complete the list
                // handed to StartTestCase_V_1_3.
                llADTSpecificFields = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_001);
                llADTSpecificFields.Add(3);//AdditionalPktID
                llADTSpecificFields.Add(0x00); //S12/S13 indicator, it don't care for CLX tests.



                // The calls follow a fixed order: start the test case with the extended fields,
                // issue the user start action, issue the stop action, and only then wait for
                // messages.
                ObjComm.StartTestCase_V_1_3(Convert.ToInt32(AdditionalTestcasesEnum_V_1_3.TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_001), CoilType.BPP, AppFrameWork.SectionID.EPP_CPX, false, true, llADTSpecificFields);
                // The start action names the CPP coil type, while the test case start and the stop
                // action both name BPP.
                ObjComm.Pol_UserInteractions(TestAction.START, CoilType.CPP, true, true, false);

                ObjComm.Pol_UserInteractions(TestAction.STOP, CoilType.BPP, true, true, false);
                // Waits using the three-minute delay and the status list from AddStatusMsgs. The
                // messages gathered are then read back through Getupdatedmsgs and stored with no
                // compliance subtest.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());


                //Update the validation helper data
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NOTAPPLICABLE, AppFrameWork.CoilType.BPP));
            }

            //Stop Testcase Sequence..
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return ReturnVal;
        }

        public bool ValidateTest()
        {
            bool ReturnVal = false;

            // An empty list means ExecuteTestcase stored no helper, which happens when the test
            // was not selected or ExecuteTestcase has not run, so no phase checks are attempted.
            if (qIvalidationhelpers.Count > 0)
            {
                ReturnVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Passes the result left on TestResultObject by the detailed validation back
                // through UpdateTestResult once more.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }


            //---------------------------------------------------------------------------
            return ReturnVal;
        }

        /// <summary>
        /// Each check sits inside the one before it. Without a power transfer phase, only the power
        /// transfer sub-result is added. Without a negotiation phase before it, the SRQ/fsk
        /// sub-result is added with that reason and RP timing is skipped. Any exception, for
        /// example from a null lookup, is written to the debug log, and the method returns false.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ReturnVal = false;
            try
            {
                QITestResult powerTransferTest = new QITestResult("TD_8_4_33 : Verify Power Transfer Phase", 1);
                QITestResult rpResponseTest = new QITestResult("TD_8_4_33 : Verify Response of RP packets", 2);
                QITestResult srqFskTest = new QITestResult("TD_8_4_33 : Verify inserted SRQ/fsk data packet", 3);

                // The power transfer phase is looked up in the helper's phase list by phase type
                // and by the 24-bit received power message type. Finding it is enough to pass
                // sub-result 1.
                QIPhaseControl powerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType._24_bit_Received_Power);
                if (powerTransferPhase != null)
                {
                    powerTransferTest.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(powerTransferTest, true);

                    // The negotiation phase is searched backwards from the power transfer phase's
                    // index, using the phase list of the first stored helper rather than the
                    // parameter. ValidateTest() passes that same helper, so the two are the same
                    // object there.
                    QIPhaseControl negotiationPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, powerTransferPhase.index);
                    if (negotiationPhase != null)
                    {
                        //Inserted SRQ/rpr and SRQ/fsk packets
                        QIMsg srqRprMsg = ObjComm.objhelper.GetExpectedQIMessage(negotiationPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_REQUEST, 2);
                        // The SRQ request selected with 2 must be present before the one selected
                        // with 3 is looked for. If the first is missing, the SRQ/fsk sub-result is
                        // marked NotTested, with a text naming SRQ/rpr.
                        if (srqRprMsg != null)
                        {
                            QIMsg srqFskMsg = ObjComm.objhelper.GetExpectedQIMessage(negotiationPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_REQUEST, 3);
                            if (srqFskMsg != null)
                            {
                                // srqFskTest and the found message go to
                                // VerifySpecificRequest_V2_0 before the response to that message
                                // is examined.
                                ObjComm.objhelper.VerifySpecificRequest_V2_0(srqFskTest, srqFskMsg, 3, -1, 0, 0, 0);
                                QIMsg fskResponse = ObjComm.objhelper.GetQImessageResponse(negotiationPhase.qIMsgs, srqFskMsg, MsgDecodedEnum.NONE);
                                if (fskResponse != null)
                                {
                                    // Only an ACK response passes. Any other response type leaves
                                    // the sub-result NotTested rather than failed, and the
                                    // description names the type that arrived.
                                    if (fskResponse.msgType == MsgType.ACK)
                                        srqFskTest.UpdateTestResult(TestResult.PASS);
                                    else
                                        srqFskTest.UpdateTestResult(TestResult.NotTested);
                                    srqFskTest.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", fskResponse.msgType, StaticHelpers.FormatTime(fskResponse.dStartTime, Units.MILLI)), -1);
                                }
                                else
                                {
                                    srqFskTest.UpdateTestDesc("No response received for SRQ/fsk data packet", -1);
                                    srqFskTest.UpdateTestResult(TestResult.NotTested);
                                }
                                qITest.AddTest(srqFskTest, true);
                            }
                            else
                            {
                                srqFskTest.UpdateTestResult(TestResult.NotTested);
                                srqFskTest.UpdateTestDesc("Tester failed to send SRQ/fsk packet", -1);
                                qITest.AddTest(srqFskTest, true);
                            }
                        }
                        else
                        {
                            srqFskTest.UpdateTestResult(TestResult.NotTested);
                            srqFskTest.UpdateTestDesc("Tester failed to send SRQ/rpr packet", -1);
                            qITest.AddTest(srqFskTest, true);
                        }

                        //Collect RP packets with their responses
                        List<QIMsg> powerTransferRPs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(powerTransferPhase.qIMsgs, MsgType._24_bit_Received_Power);
                        // RP/0 packets come from the power transfer phase, while RP/1 and RP/2
                        // come from the calibration phase found by searching back from the power
                        // transfer index.
                        QIPhaseControl calibrationPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, powerTransferPhase.index);
                        List<QIMsg> calibrationRPs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(calibrationPhase.qIMsgs, MsgType._24_bit_Received_Power);
                        // Each pair is a two-element list with the RP packet at index 0 and its
                        // response at index 1. A pair is added only when a response was found.
                        List<List<QIMsg>> rp0Pairs = new List<List<QIMsg>>();
                        List<List<QIMsg>> rp1Pairs = new List<List<QIMsg>>();
                        List<List<QIMsg>> rp2Pairs = new List<List<QIMsg>>();

                        foreach (QIMsg rpMsg in powerTransferRPs)
                        {
                            // Packets are sorted by their decoded RP_MODE value. Responses are
                            // searched in the helper's full message list, not only within the
                            // phase.
                            QIMsgElement rpMode = ObjComm.objhelper.GetQIdecodedElement(rpMsg.iMsgElements, MsgDecodedEnum.RP_MODE);
                            if (rpMode.DecodedVal == 0)
                            {
                                QIMsg rpResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, rpMsg, MsgDecodedEnum.NONE);
                                if (rpResponse != null)
                                {
                                    rp0Pairs.Add(new List<QIMsg>() { rpMsg, rpResponse });
                                }
                            }
                        }

                        // This pass and the next both walk calibrationRPs and differ only in the
                        // mode they keep: 1 here and 2 below.
                        foreach (QIMsg rpMsg in calibrationRPs)
                        {
                            QIMsgElement rpMode = ObjComm.objhelper.GetQIdecodedElement(rpMsg.iMsgElements, MsgDecodedEnum.RP_MODE);
                            if (rpMode.DecodedVal == 1)
                            {
                                QIMsg rpResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, rpMsg, MsgDecodedEnum.NONE);
                                if (rpResponse != null)
                                {
                                    rp1Pairs.Add(new List<QIMsg>() { rpMsg, rpResponse });
                                }
                            }
                        }

                        foreach (QIMsg rpMsg in calibrationRPs)
                        {
                            QIMsgElement rpMode = ObjComm.objhelper.GetQIdecodedElement(rpMsg.iMsgElements, MsgDecodedEnum.RP_MODE);
                            if (rpMode.DecodedVal == 2)
                            {
                                QIMsg rpResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, rpMsg, MsgDecodedEnum.NONE);
                                if (rpResponse != null)
                                {
                                    rp2Pairs.Add(new List<QIMsg>() { rpMsg, rpResponse });
                                }
                            }
                        }

                        // QIProtocolTimeParams supplies t_Response_min and t_Response_max, and
                        // responseTime is reused by each of the four timing checks below.
                        QIProtocolTimeParams timeParams = new QIProtocolTimeParams();
                        double responseTime = 0;

                        //RP/0 response
                        if (rp0Pairs.Count > 0)
                        {
                            // Only the first RP/0 pair is timed, and any later RP/0 pairs can only
                            // count as the repeated occurrence below.
                            QIMsg rp0Response = rp0Pairs[0][1];
                            if (rp0Response != null)
                            {
                                // Response time runs from the end of the RP packet to the start of
                                // its response. For example, an RP ending at 10.000 and a response
                                // starting at 10.004 give 0.004, which passes only if it lies
                                // between the two limits, inclusive.
                                responseTime = rp0Response.dStartTime - rp0Pairs[0][0].dStopTime;
                                if (responseTime <= timeParams.t_Response_max && responseTime >= timeParams.t_Response_min)
                                    rpResponseTest.UpdateTestResult(TestResult.PASS);
                                else
                                    rpResponseTest.UpdateTestResult(TestResult.FAIL);
                                rpResponseTest.UpdateTestDesc("Measured Tresponse for RP/0 packet is " + StaticHelpers.FormatTime(responseTime, Units.MILLI) + " at " + StaticHelpers.FormatTime(rp0Pairs[0][0].dStopTime, Units.MILLI), -1);
                                rpResponseTest.UpdateTestDesc("Response received for RP/0 packet is " + rp0Response.msgType.ToString() + " at " + StaticHelpers.FormatTime(rp0Response.dStartTime, Units.MILLI), -1);
                                // Links the sub-result to the response packet's global index and
                                // its start and stop times.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(rpResponseTest, rp0Response.GlobalPktIndex, rp0Response.dStartTime, rp0Response.dStopTime);
                            }
                            else
                            {
                                rpResponseTest.UpdateTestResult(TestResult.NotTested);
                                rpResponseTest.UpdateTestDesc("No response received for RP/0 packet at " + StaticHelpers.FormatTime(rp0Pairs[0][0].dStartTime, Units.MILLI), -1);
                            }
                        }
                        else
                        {
                            // A missing packet and a missing response both leave rp0Pairs empty,
                            // so both end here with the same text about no packet being sent.
                            rpResponseTest.UpdateTestResult(TestResult.NotTested);
                            rpResponseTest.UpdateTestDesc("No RP/0 packet is sent .", -1);
                        }

                        //RP/1 response
                        if (rp1Pairs.Count > 0)
                        {
                            // RP/1 is graded exactly like RP/0, on the same rpResponseTest object,
                            // which gets another UpdateTestResult call and two more description
                            // lines.
                            QIMsg rp1Response = rp1Pairs[0][1];
                            if (rp1Response != null)
                            {
                                responseTime = rp1Response.dStartTime - rp1Pairs[0][0].dStopTime;
                                if (responseTime <= timeParams.t_Response_max && responseTime >= timeParams.t_Response_min)
                                    rpResponseTest.UpdateTestResult(TestResult.PASS);
                                else
                                    rpResponseTest.UpdateTestResult(TestResult.FAIL);
                                rpResponseTest.UpdateTestDesc("Measured response for RP/1 packet is " + StaticHelpers.FormatTime(responseTime, Units.MILLI) + " at " + StaticHelpers.FormatTime(rp1Pairs[0][0].dStopTime, Units.MILLI), -1);
                                rpResponseTest.UpdateTestDesc("Response received for RP/1 packet is " + rp1Response.msgType.ToString() + " at " + StaticHelpers.FormatTime(rp1Response.dStartTime, Units.MILLI), -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(rpResponseTest, rp1Response.GlobalPktIndex, rp1Response.dStartTime, rp1Response.dStopTime);
                            }
                            else
                            {
                                rpResponseTest.UpdateTestResult(TestResult.NotTested);
                                rpResponseTest.UpdateTestDesc("No response received for RP/1 packet at " + StaticHelpers.FormatTime(rp1Pairs[0][0].dStartTime, Units.MILLI), -1);
                            }
                        }
                        else
                        {
                            rpResponseTest.UpdateTestResult(TestResult.NotTested);
                            rpResponseTest.UpdateTestDesc("No RP/1 packet is sent .", -1);
                        }

                        //RP/2 response
                        if (rp2Pairs.Count > 0)
                        {
                            // RP/2 is the third check on rpResponseTest, again timing only the
                            // first pair found.
                            QIMsg rp2Response = rp2Pairs[0][1];
                            if (rp2Response != null)
                            {
                                responseTime = rp2Response.dStartTime - rp2Pairs[0][0].dStopTime;
                                if (responseTime <= timeParams.t_Response_max && responseTime >= timeParams.t_Response_min)
                                    rpResponseTest.UpdateTestResult(TestResult.PASS);
                                else
                                    rpResponseTest.UpdateTestResult(TestResult.FAIL);
                                rpResponseTest.UpdateTestDesc("Measured response for RP/2 packet is " + StaticHelpers.FormatTime(responseTime, Units.MILLI) + " at " + StaticHelpers.FormatTime(rp2Pairs[0][0].dStopTime, Units.MILLI), -1);
                                rpResponseTest.UpdateTestDesc("Response received for RP/2 packet is " + rp2Response.msgType.ToString() + " at " + StaticHelpers.FormatTime(rp2Response.dStartTime, Units.MILLI), -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(rpResponseTest, rp2Response.GlobalPktIndex, rp2Response.dStartTime, rp2Response.dStopTime);
                            }
                            else
                            {
                                rpResponseTest.UpdateTestResult(TestResult.NotTested);
                                rpResponseTest.UpdateTestDesc("No response received for RP/2 packet at " + StaticHelpers.FormatTime(rp2Pairs[0][0].dStartTime, Units.MILLI), -1);
                            }
                        }
                        else
                        {
                            rpResponseTest.UpdateTestResult(TestResult.NotTested);
                            rpResponseTest.UpdateTestDesc("No RP/2 packet is sent .", -1);
                        }

                        //Second occurrence of an RP packet
                        List<QIMsg> secondPair = rp1Pairs.Count > 1 ? rp1Pairs[1] : rp2Pairs.Count > 1 ? rp2Pairs[1] : rp0Pairs.Count > 1 ? rp0Pairs[1] : new List<QIMsg>();
                        // secondPair is the second RP/1 pair if one exists, otherwise the second
                        // RP/2 pair, otherwise the second RP/0 pair, and an empty list when there
                        // is none. For example, two RP/1 pairs select rp1Pairs[1] even when RP/2
                        // has more pairs.
                        if (secondPair.Count > 0)
                        {
                            QIMsg secondResponse = secondPair[1];
                            if (secondResponse != null)
                            {
                                responseTime = secondResponse.dStartTime - secondPair[0].dStopTime;
                                if (responseTime <= timeParams.t_Response_max && responseTime >= timeParams.t_Response_min)
                                    rpResponseTest.UpdateTestResult(TestResult.PASS);
                                else
                                    rpResponseTest.UpdateTestResult(TestResult.FAIL);
                                rpResponseTest.UpdateTestDesc("Measured response for RP/2 packet is " + StaticHelpers.FormatTime(responseTime, Units.MILLI) + " at " + StaticHelpers.FormatTime(secondPair[0].dStopTime, Units.MILLI), -1);
                                rpResponseTest.UpdateTestDesc("Response received for RP/2 packet is " + secondResponse.msgType.ToString() + " at " + StaticHelpers.FormatTime(secondResponse.dStartTime, Units.MILLI), -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(rpResponseTest, secondResponse.GlobalPktIndex, secondResponse.dStartTime, secondResponse.dStopTime);
                            }
                            else
                            {
                                rpResponseTest.UpdateTestResult(TestResult.NotTested);
                                rpResponseTest.UpdateTestDesc("No response received for RP/2 packet at " + StaticHelpers.FormatTime(secondPair[0].dStartTime, Units.MILLI), -1);
                            }
                        }
                        else
                        {
                            rpResponseTest.UpdateTestResult(TestResult.NotTested);
                            rpResponseTest.UpdateTestDesc("No RP/2 packet is sent .", -1);
                        }
                        // The RP timing sub-result is added once, after all four timing checks
                        // have updated it.
                        qITest.AddTest(rpResponseTest, true);
                    }
                    else
                    {
                        // Without a negotiation phase, neither the SRQ checks nor the RP timing
                        // run, and the reason is recorded on the SRQ/fsk sub-result.
                        srqFskTest.UpdateTestResult(TestResult.NotTested);
                        srqFskTest.UpdateTestDesc("BSUT failed to enter Negotiation phase", -1);
                        qITest.AddTest(srqFskTest, true);
                    }
                }
                else
                {
                    // This branch is reached when no power transfer phase holding a 24-bit
                    // received power packet was found.
                    powerTransferTest.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase with atleast 1 RP/0 packet..", -1);
                    powerTransferTest.UpdateTestResult(TestResult.NotTested);
                    qITest.AddTest(powerTransferTest, true);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "--> ValidateTest()" + ex); }
            // No check sets ReturnVal, so outcomes reach the caller only through qITest.
            return ReturnVal;
        }

        /// <summary>
        /// Builds the status list handed to waitforvalidMsgs: one signal strength element and three
        /// 24-bit received power elements keyed on RP_MODE values 1, 2 and 0. Each element carries
        /// a text for when it has been received and one for when it has not yet been received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusElements = new List<StatusMessageElement>();

            StatusMessageElement communicationElement = new StatusMessageElement(MsgType.Signal_Strength, false, 1, MsgDecodedEnum.NONE, null);
            communicationElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            communicationElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusElements.Add(communicationElement);

            StatusMessageElement rp1Element = new StatusMessageElement(MsgType._24_bit_Received_Power, false, 2, MsgDecodedEnum.RP_MODE, 1);
            rp1Element.strReceivedExpData = "Tester sent RP/1 data packet.";
            rp1Element.strNotreceivedExpData = "Tester yet to send RP/1 data packet, please adjust the coil!";
            statusElements.Add(rp1Element);

            StatusMessageElement rp2Element = new StatusMessageElement(MsgType._24_bit_Received_Power, false, 2, MsgDecodedEnum.RP_MODE, 2);
            rp2Element.strReceivedExpData = "Tester sent RP/2 data packet.";
            rp2Element.strNotreceivedExpData = "Tester yet to send RP/2 data packet, please adjust the coil!";
            statusElements.Add(rp2Element);

            StatusMessageElement rp0Element = new StatusMessageElement(MsgType._24_bit_Received_Power, false, 2, MsgDecodedEnum.RP_MODE, 0);
            rp0Element.strReceivedExpData = "Tester sent RP/0 data packet.";
            rp0Element.strNotreceivedExpData = "Tester yet to send RP/0 data packet, please adjust the coil!";
            statusElements.Add(rp0Element);

            // The count of 4 given to StatusMessage matches the four elements added above.
            return new StatusMessage(statusElements, 4);
        }
    }
}
