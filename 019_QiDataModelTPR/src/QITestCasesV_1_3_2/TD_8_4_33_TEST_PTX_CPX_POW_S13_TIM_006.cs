/*
 * Runs and judges a PTx power-transfer test in which the tester sends ADT/2o packets, typed
 * ADT_2O_OLD_MSG, and the unit's replies are timed. ExecuteTestcase brackets the run with
 * Start_Service and Stop_Service, configures an ADT/2o payload, prompts coil and fixture steps,
 * waits for traffic and keeps the capture in qIvalidationhelpers, which ValidateTest later reads.
 * ValidateTest uses the first capture only and appends numbered sub-results for the phase, the
 * first ADT/2o packet, five RP/0, CE, ADT/2o sequences with their T_response, and the 60-second
 * window for five replies. AddStatusMsgs defines what the wait looks for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using TelroTraTPR;
using TelroTra;
using QiDataResultsModel;
using PacketModuleLib;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase has to be set before use, since both ExecuteTestcase and ValidateTest read its
    /// TestId and TestResultObject and the constructor leaves it null.
    /// </summary>
    class TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_006 : iTestCase
    {
        /// <summary>
        /// Tester communication object through which every tester call in this class is made.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Filled by ExecuteTestcase; ValidateTest uses index 0 only and reports Undefined when the
        /// list is empty.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Starts with an empty capture list, so running ValidateTest first gives the "Could not
        /// capture complete messages" result.
        /// </summary>
        public TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_006()
        {
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            return;
        }

        /// <summary>
        /// Only a selected test sends the setup, prompts and records a capture; the service is
        /// started and stopped either way.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            this.ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Payload is the ADT_2O_OLD_MSG type byte followed by what UpdatePayload returns
                // for that type.
                List<byte> dataBytes = new List<byte>() { (byte)MsgType.ADT_2O_OLD_MSG };
                dataBytes.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.ADT_2O_OLD_MSG));
                CoilType coiltype = CoilType.RPP_MID_CPP_MID;
                ObjComm.StartTestCase_V_1_3(3, coiltype, SectionID.PTx_Tests, true, true, dataBytes);
                // The run is configured for RPP_MID_CPP_MID, while the operator is first told to
                // change to the RPP_MID coil and then to adjust the fixture for the configured
                // type.
                ObjComm.Pol_UserInteractions(TestAction.CHANGE_COIL, CoilType.RPP_MID, true, true);
                ObjComm.Pol_UserInteractions(TestAction.ADJUST_FIXTURE, coiltype, true, true);
                // The wait is bounded by the two-minute delay in the timing parameters and watches
                // for the elements from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Keeps the capture as subtest STE_1 with the configured coil type.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.STE_1, coiltype));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return flag;
        }

        /// <summary>
        /// Only the first capture is checked; the overall result is then re-applied from the result
        /// object's current TestResult.
        /// </summary>
        public bool ValidateTest()
        {
            bool success = false;
            if (qIvalidationhelpers.Count > 0)
            {
                success = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Undefined);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return success;
        }

        /// <summary>
        /// Adds sub-results numbered 1 to 5, labelled TD_8_4_33, or TD_8_4_34 in either calibration
        /// mode; any run that finishes without an exception records at least PowerTransfer.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool success = false;
            QITestResult PowerTransfer = new QITestResult("TD_8_4_33 : Verify Power Transfer Phase", 1);
            QITestResult ADTpacket = new QITestResult("TD_8_4_33 : Verify ADT/2o packet", 2);
            QITestResult Insertedsequence = new QITestResult("TD_8_4_33 : Verify Inserted packet sequence", 3);
            QITestResult Tresponse = new QITestResult("TD_8_4_33 : Measure T_Response of ADT/2o packet", 4);
            QITestResult TresponseTiming = new QITestResult("TD_8_4_33 : Verify ADT/2o response packets timing", 5);

            // Either calibration mode relabels the same five checks as TD_8_4_34.
            if (QIHelper.QIAppmode == QIAppMode.Calibration || QIHelper.QIAppmode == QIAppMode.CalibrationSA)
            {
                PowerTransfer = new QITestResult("TD_8_4_34 : Verify Power Transfer Phase", 1);
                ADTpacket = new QITestResult("TD_8_4_34 : Verify ADT/2o packet", 2);
                Insertedsequence = new QITestResult("TD_8_4_34 : Verify Inserted packet sequence", 3);
                Tresponse = new QITestResult("TD_8_4_34 : Measure T_Response of ADT/2o packet", 4);
                TresponseTiming = new QITestResult("TD_8_4_34 : Verify ADT/2o response packets timing", 5);
            }
            try
            {
                // If no power-transfer phase holding an ADT/2o packet is found, only PowerTransfer
                // is recorded, as Undefined.
                QIPhaseControl qIPhasePow = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.ADT_2O_OLD_MSG);
                if (qIPhasePow != null)
                {
                    #region TD_8_4_33_S1
                    // From here on, the phase from GetMaxPhaseMsgs is used instead of the one
                    // found above.
                    qIPhasePow = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.ADT_2O_OLD_MSG);
                    PowerTransfer.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(PowerTransfer);
                    // Takes an ADT/2o packet from the phase with count argument 1 and maps its
                    // index and timing onto ADTpacket.
                    QIMsg qIMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhasePow, MsgType.ADT_2O_OLD_MSG, 1);
                    if (qIMsg != null)
                    {
                        ADTpacket.UpdateTestResult(TestResult.PASS);
                        ADTpacket.UpdateTestDesc("Tester sent ADT/2o packet at " + qIMsg.dStartTime.FormatTime(Units.SecsTime));
                        QiDataModelTPR.ModuleHelperTPR.Map_TestResult_Index_Timing(ADTpacket, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                        qITest.AddTest(ADTpacket);
                        #region Test Insertion seq
                        // One inserted sequence must read RP/0, CE, ADT/2o in that order.
                        List<MsgType> input = new List<MsgType>() { MsgType.RP_0, MsgType.CE_3, MsgType.ADT_2O_OLD_MSG };
                        List<MsgType> inputSeq = null;
                        // Five sequences are checked by loop index; fresh result objects per pass
                        // mean ten more sub-results, numbered 3 and 4 in turn.
                        for (int i = 0; i < 5; i++)
                        {
                            List<QIMsg> qIMsgs = ObjComm.objhelper.GetQImsgSequencefromList(qIPhasePow.qIMsgs, input, out inputSeq, i);
                            Insertedsequence = new QITestResult("TD_8_4_33 : Verify Inserted packet sequence", 3);
                            Tresponse = new QITestResult("TD_8_4_33 : Measure T_Response of ADT/2o packet", 4);
                            if (QIHelper.QIAppmode == QIAppMode.Calibration || QIHelper.QIAppmode == QIAppMode.CalibrationSA)
                            {
                                Insertedsequence = new QITestResult("TD_8_4_34 : Verify Inserted packet sequence", 3);
                                Tresponse = new QITestResult("TD_8_4_34 : Measure T_Response of ADT/2o packet", 4);
                            }
                            // Any count other than three marks both results Undefined with a
                            // one-based attempt number: i = 4 reports "for 5 time.".
                            if (qIMsgs.Count == input.Count)
                            {
                                // More than one entry in inputSeq makes the sequence Undefined,
                                // but its reply is still timed.
                                if (inputSeq.Count > 1)
                                {
                                    Insertedsequence.UpdateTestResult(TestResult.Undefined);
                                    Insertedsequence.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/2o");
                                }
                                else
                                {
                                    Insertedsequence.UpdateTestResult(TestResult.PASS);
                                    Insertedsequence.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/2o at " + qIMsgs.First().dStartTime.FormatTime(Units.SecsTime));
                                    QiDataModelTPR.ModuleHelperTPR.Map_TestResult_Index_Timing(Insertedsequence, qIMsgs.First().GlobalPktIndex, qIMsgs.First().dStartTime, qIMsgs.First().dStopTime);
                                }

                                // The reply to the sequence's last packet, the ADT/2o, is searched
                                // for across the whole capture.
                                QIMsg resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsgs.Last(), MsgDecodedEnum.CommonPacketSet);
                                if (resp != null)
                                {
                                    // Gap from ADT/2o end to reply start: an end at 7.200 and a
                                    // reply at 7.212 give 0.012, a PASS only inside the inclusive
                                    // t_Response_min to t_Response_max range, otherwise FAIL.
                                    var tmecalc = resp.dStartTime - qIMsgs.Last().dStopTime;
                                    if (tmecalc >= ObjComm.QITimingParameters.t_Response_min && tmecalc <= ObjComm.QITimingParameters.t_Response_max)
                                        Tresponse.UpdateTestResult(TestResult.PASS);
                                    else
                                        Tresponse.UpdateTestResult(TestResult.FAIL);

                                    Tresponse.UpdateTestDesc("Measured Tresponse is " + tmecalc.FormatTime(Units.SecsTime) + " at " + resp.dStartTime.FormatTime(Units.SecsTime));
                                    QiDataModelTPR.ModuleHelperTPR.Map_TestResult_Index_Timing(Tresponse, resp.GlobalPktIndex, resp.dStartTime, resp.dStopTime);
                                }
                                else
                                {
                                    Tresponse.UpdateTestResult(TestResult.Undefined);
                                    Tresponse.UpdateTestDesc("No Response is observed for ADT/2o packet at " + qIMsgs.Last().dStartTime.FormatTime(Units.SecsTime));
                                }
                            }
                            else
                            {
                                Insertedsequence.UpdateTestResult(TestResult.Undefined);
                                Insertedsequence.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/2o for " + (i + 1).ToString() + " time.");
                                Tresponse.UpdateTestResult(TestResult.Undefined);
                            }
                            qITest.AddTest(Insertedsequence);
                            qITest.AddTest(Tresponse);
                        }
                        #endregion
                        #region Tresponse timing
                        // Replies to all ADT/2o packets in the phase are gathered in order,
                        // skipping packets with no reply, so MsgResp counts replies.
                        List<QIMsg> qIMsgs1 = qIPhasePow.qIMsgs.FindAll(x => x.msgType == MsgType.ADT_2O_OLD_MSG);
                        List<QIMsg> MsgResp = new List<QIMsg>();
                        foreach (var msg in qIMsgs1)
                        {
                            var resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, msg, MsgDecodedEnum.CommonPacketSet);
                            if (resp != null)
                                MsgResp.Add(resp);
                        }
                        // With at least five replies, the first and fifth start times must differ
                        // by under 60 seconds: 10.0 and 40.0 give 30.0 and record nothing, while
                        // 10.0 and 75.0 give 65.0 and record TresponseTiming as Undefined.
                        if (MsgResp.Count >= 5)
                        {
                            if ((MsgResp[4].dStartTime - MsgResp[0].dStartTime) < 60.0)
                            {
                            }
                            else
                            {
                                TresponseTiming.UpdateTestDesc("5 responses not received within 60 sec");
                                TresponseTiming.UpdateTestResult(TestResult.Undefined);
                                qITest.AddTest(TresponseTiming);
                            }
                        }
                        else
                        {
                            TresponseTiming.UpdateTestDesc("5 responses not received within 60 sec");
                            TresponseTiming.UpdateTestResult(TestResult.Undefined);
                            qITest.AddTest(TresponseTiming);
                        }

                        #endregion
                    }
                    else
                    {
                        // Without an ADT/2o packet in the phase, only PowerTransfer and ADTpacket
                        // are recorded.
                        ADTpacket.UpdateTestResult(TestResult.Undefined);
                        ADTpacket.UpdateTestDesc("Tester unable to send ADT/2o data packet.");
                        qITest.AddTest(ADTpacket);
                    }
                    #endregion
                }
                else
                {
                    PowerTransfer.UpdateTestResult(TestResult.Undefined);
                    PowerTransfer.UpdateTestDesc("Tester unable to send ADT/2o data packet.");
                    qITest.AddTest(PowerTransfer);
                }
            }
            catch (Exception ex)
            {
                // An exception is logged with the test id and ends validation; sub-results added
                // before it stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);

            }

            return success;
        }

        /// <summary>
        /// Two expectations feed waitforvalidMsgs, CE_3 with argument 1 and ADT_2O_OLD_MSG with
        /// argument 2, each with received and not-yet-received text, wrapped in a StatusMessage
        /// with argument 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();

            StatusMessageElement sme13 = new StatusMessageElement(MsgType.CE_3, false, 1, MsgDecodedEnum.CommonPacketSet);
            sme13.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sme13.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            elements.Add(sme13);

            StatusMessageElement sme23 = new StatusMessageElement(MsgType.ADT_2O_OLD_MSG, false, 2, MsgDecodedEnum.CommonPacketSet);
            sme23.strReceivedExpData = "Tester sent ADT/2o data packet.";
            sme23.strNotreceivedExpData = "Tester yet to send ADT/2o data packet, please adjust the coil!";
            elements.Add(sme23);

            StatusMessage sMsg = new StatusMessage(elements,2);
            return sMsg;
        }
    }
}
