/*
 * Runs and judges one PTx power-transfer test in which the tester is set up to send ADT/2e
 * auxiliary data packets and the unit's replies are timed. ExecuteTestcase starts the service,
 * configures the run with an ADT/2e payload, asks the operator for coil and fixture steps, waits
 * for traffic and stores the capture in qIvalidationhelpers, so it has to run before ValidateTest.
 * ValidateTest reads the first stored capture and appends numbered sub-results to the test's
 * result object: the power-transfer phase, the first ADT/2e packet, five RP/0, CE, ADT/2e
 * sequences with their response times, and a check that five replies came within 60 seconds.
 * AddStatusMsgs supplies the message expectations used while waiting.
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
    /// Both public methods read testCase.TestId and testCase.TestResultObject, so testCase must be
    /// assigned before either runs; the constructor leaves it null.
    /// </summary>
    class TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_005 : iTestCase
    {
        /// <summary>
        /// Shared tester communication object; every tester call in this class goes through it.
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
        /// Captures gathered by ExecuteTestcase; ValidateTest reads only the entry at index 0, and
        /// an empty list makes it report Undefined.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Gets the communication object with argument false and starts with an empty capture list,
        /// so calling ValidateTest before ExecuteTestcase takes the no-capture path.
        /// </summary>
        public TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_005()
        {
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            return;
        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the run and are called even when the test is not
        /// selected; only a selected test sends the setup, prompts the operator and stores a
        /// capture.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            this.ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload starts with the ADT/2e message type byte, followed by the bytes
                // UpdatePayload builds for that same type.
                List<byte> dataBytes = new List<byte>() { (byte)MsgType.Auxiliary_Data_Transport_2_Even };
                dataBytes.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.Auxiliary_Data_Transport_2_Even));
                CoilType coiltype = CoilType.RPP_MID_CPP_MID;
                ObjComm.StartTestCase_V_1_3(3, coiltype, SectionID.PTx_Tests, true, true, dataBytes);
                // The run is configured for RPP_MID_CPP_MID, then the operator is asked first to
                // change to the RPP_MID coil and only afterwards to adjust the fixture for the
                // configured coil type.
                ObjComm.Pol_UserInteractions(TestAction.CHANGE_COIL, CoilType.RPP_MID, true, true);
                ObjComm.Pol_UserInteractions(TestAction.ADJUST_FIXTURE, coiltype, true, true);
                // Waits for valid messages, bounded by the two-minute delay from the timing
                // parameters, using the status elements built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the updated message capture tagged as subtest STE_1 with the configured
                // coil type, for ValidateTest to read.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.STE_1, coiltype));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return flag;
        }

        /// <summary>
        /// Validates only the first capture; after the sub-results are added, the overall result is
        /// re-applied from the result object's own TestResult.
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
        /// Sub-results are numbered 1 to 5 and labelled TD_8_4_33, or TD_8_4_34 in either
        /// calibration mode; every branch that finishes without an exception adds at least
        /// PowerTransfer to qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool success = false;
            QITestResult PowerTransfer = new QITestResult("TD_8_4_33 : Verify Power Transfer Phase", 1);
            QITestResult ADTpacket = new QITestResult("TD_8_4_33 : Verify ADT/2e packet", 2);
            QITestResult Insertedsequence = new QITestResult("TD_8_4_33 : Verify Inserted packet sequence", 3);
            QITestResult Tresponse = new QITestResult("TD_8_4_33 : Measure T_Response of ADT/2e packet", 4);
            QITestResult TresponseTiming = new QITestResult("TD_8_4_33 : Verify ADT/2e response packets timing", 5);

            // Both calibration modes swap in the same checks under the TD_8_4_34 label.
            if (QIHelper.QIAppmode == QIAppMode.Calibration || QIHelper.QIAppmode == QIAppMode.CalibrationSA)
            {
                PowerTransfer = new QITestResult("TD_8_4_34 : Verify Power Transfer Phase", 1);
                ADTpacket = new QITestResult("TD_8_4_34 : Verify ADT/2e packet", 2);
                Insertedsequence = new QITestResult("TD_8_4_34 : Verify Inserted packet sequence", 3);
                Tresponse = new QITestResult("TD_8_4_34 : Measure T_Response of ADT/2e packet", 4);
                TresponseTiming = new QITestResult("TD_8_4_34 : Verify ADT/2e response packets timing", 5);
            }
            try
            {
                // First checks that a power-transfer phase containing an ADT/2e packet exists at
                // all; without one, validation ends with PowerTransfer Undefined.
                QIPhaseControl qIPhasePow = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_2_Even);
                if (qIPhasePow != null)
                {
                    #region TD_8_4_33_S1
                    // All later lookups use the phase GetMaxPhaseMsgs returns, replacing the one
                    // just found.
                    qIPhasePow = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_2_Even);
                    PowerTransfer.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(PowerTransfer);
                    // Looks up an ADT/2e packet in that phase with count argument 1; its time and
                    // global packet index are mapped onto the ADTpacket result.
                    QIMsg qIMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhasePow, MsgType.Auxiliary_Data_Transport_2_Even, 1);
                    if (qIMsg != null)
                    {
                        ADTpacket.UpdateTestResult(TestResult.PASS);
                        ADTpacket.UpdateTestDesc("Tester sent ADT/2e packet at " + qIMsg.dStartTime.FormatTime(Units.SecsTime));
                        QiDataModelTPR.ModuleHelperTPR.Map_TestResult_Index_Timing(ADTpacket, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                        qITest.AddTest(ADTpacket);
                        #region Test Insertion seq
                        // Expected order of one inserted sequence: RP/0, then CE, then ADT/2e.
                        List<MsgType> input = new List<MsgType>() { MsgType.RP_0, MsgType.CE_3, MsgType.Auxiliary_Data_Transport_2_Even };
                        List<MsgType> inputSeq=null;
                        // Checks five sequences, passing the loop index to the lookup; each pass
                        // creates fresh Insertedsequence and Tresponse objects, so ten sub-results
                        // are appended, numbered 3 and 4 repeatedly.
                        for (int i = 0; i < 5; i++)
                        {
                            List<QIMsg> qIMsgs = ObjComm.objhelper.GetQImsgSequencefromList(qIPhasePow.qIMsgs, input,out inputSeq, i);
                            Insertedsequence = new QITestResult("TD_8_4_33 : Verify Inserted packet sequence", 3);
                            Tresponse = new QITestResult("TD_8_4_33 : Measure T_Response of ADT/2e packet", 4);
                            if (QIHelper.QIAppmode == QIAppMode.Calibration || QIHelper.QIAppmode == QIAppMode.CalibrationSA)
                            {
                                Insertedsequence = new QITestResult("TD_8_4_34 : Verify Inserted packet sequence", 3);
                                Tresponse = new QITestResult("TD_8_4_34 : Measure T_Response of ADT/2e packet", 4);
                            }
                            // A lookup returning other than three packets marks both results
                            // Undefined and names the attempt one-based, e.g. the pass with i = 2
                            // reports "for 3 time.".
                            if (qIMsgs.Count == input.Count)
                            {
                                // When the returned inputSeq holds more than one entry, the
                                // sequence is reported Undefined, yet the response timing below is
                                // still measured.
                                if (inputSeq.Count > 1)
                                {
                                    Insertedsequence.UpdateTestResult(TestResult.Undefined);
                                    Insertedsequence.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/2e");
                                }
                                else
                                {
                                    Insertedsequence.UpdateTestResult(TestResult.PASS);
                                    Insertedsequence.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/2e at " + qIMsgs.First().dStartTime.FormatTime(Units.SecsTime));
                                    QiDataModelTPR.ModuleHelperTPR.Map_TestResult_Index_Timing(Insertedsequence, qIMsgs.First().GlobalPktIndex, qIMsgs.First().dStartTime, qIMsgs.First().dStopTime);
                                }
                                
                                // The reply is searched for in the whole capture, not only the
                                // phase, starting from the last packet of the sequence, which is
                                // the ADT/2e.
                                QIMsg resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsgs.Last(), MsgDecodedEnum.CommonPacketSet);
                                if (resp != null)
                                {
                                    // T_response is the gap from the end of the ADT/2e to the
                                    // start of its reply; e.g. a packet ending at 12.400 and a
                                    // reply starting at 12.415 give 0.015, which passes only if it
                                    // lies within t_Response_min and t_Response_max, both ends
                                    // included.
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
                                    Tresponse.UpdateTestDesc("No Response is observed for ADT/2e packet at " + qIMsgs.Last().dStartTime.FormatTime(Units.SecsTime));
                                }
                            }
                            else
                            {
                                Insertedsequence.UpdateTestResult(TestResult.Undefined);
                                Insertedsequence.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/2e for " + (i + 1).ToString() + " time.");
                                Tresponse.UpdateTestResult(TestResult.Undefined);
                            }
                            qITest.AddTest(Insertedsequence);
                            qITest.AddTest(Tresponse);
                        }
                        #endregion
                        #region Tresponse timing
                        // Collects replies to every ADT/2e packet in the phase, in order; packets
                        // without a reply are skipped, so MsgResp indexes replies, not packets.
                        List<QIMsg> qIMsgs1 = qIPhasePow.qIMsgs.FindAll(x => x.msgType == MsgType.Auxiliary_Data_Transport_2_Even);
                        List<QIMsg> MsgResp = new List<QIMsg>();
                        foreach (var msg in qIMsgs1)
                        {
                            var resp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, msg, MsgDecodedEnum.CommonPacketSet);
                            if (resp != null)
                                MsgResp.Add(resp);
                        }
                        // Needs at least five replies, and the fifth must start less than 60
                        // seconds after the first: replies at 3.0 and 58.0 differ by 55.0 and add
                        // no result, while 3.0 and 65.0 differ by 62.0 and add TresponseTiming as
                        // Undefined.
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
                        // A phase without the expected ADT/2e packet ends validation here, with
                        // only PowerTransfer and ADTpacket recorded.
                        ADTpacket.UpdateTestResult(TestResult.Undefined);
                        ADTpacket.UpdateTestDesc("Tester unable to send ADT/2e data packet.");
                        qITest.AddTest(ADTpacket);
                    }
                    #endregion
                }
                else
                {
                    PowerTransfer.UpdateTestResult(TestResult.Undefined);
                    PowerTransfer.UpdateTestDesc("Tester unable to send ADT/2e data packet.");
                    qITest.AddTest(PowerTransfer);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged with the test id; sub-results already added to qITest
                // remain, and the method still returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);

            }

            return success;
        }
        /// <summary>
        /// Builds the expectations for waitforvalidMsgs: CE_3 with argument 1 and ADT/2e with
        /// argument 2, each carrying text for the received and the not-yet-received case, wrapped
        /// in a StatusMessage with argument 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();

            StatusMessageElement sme13 = new StatusMessageElement(MsgType.CE_3, false, 1, MsgDecodedEnum.CommonPacketSet);
            sme13.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sme13.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            elements.Add(sme13);

            StatusMessageElement sme23 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_2_Even, false, 2, MsgDecodedEnum.CommonPacketSet);
            sme23.strReceivedExpData = "Tester sent ADT/2e data packet.";
            sme23.strNotreceivedExpData = "Tester yet to send ADT/2e data packet, please adjust the coil!";
            elements.Add(sme23);

            StatusMessage sMsg = new StatusMessage(elements,2);
            return sMsg;
        }
    }
}
