/*
 * Runs and judges the ping-phase check that, after the tester sends a GRQ/cap packet in
 * negotiation, it sends no more data packets and leaves at least 32 ms without power before the
 * next ping. ExecuteTestcase starts the notification service, starts the tester with the decoded
 * quick-EPT option, waits for the EPT status built by AddStatusMsgs and stores the captured
 * messages in qIvalidationhelpers. ValidateTest hands the first stored helper to ValidateSubTest.
 * ValidateSubTest finds the GRQ/cap negotiation phase, then the power transfer phase and its EPT
 * packet, and adds two sub-results and a t_nopower measurement to testCase. ValidateTest depends
 * on what ExecuteTestcase stored, so it must run afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

#pragma warning disable CS1998 // Async method lacks 'await' operators and will run synchronously
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    #region C3-2_PTx_CPx_PNG_SXF_RST_003: Verify not to send data packets after GRQ/cap packet
    /// <summary>
    /// 
    /// TEST SPEC
    /// a)	Tester starts sending Power Transfer Contract (PTC) GRQ/cap.
    /// b)	 Verify that after sending GRQ/cap packet, Tester not send New EPT packet.
    /// 
    /// PTU PROCESSOR PASS CRITERIA
    ///Ø  Tester not  send New EPT Within 1 s from  receive GRQ/cap packet.
    ///i.e  T_(No Power)  >=32ms
    ///Ø  Tester stop  sending data packets .within 1 s from received GRQ/cap packet.
    /// 
    /// ADDITIONAL TEST CASE PROPERTIES
    /// a)	The Time between the reception of GRQ/cap and EPT packet shall be ≥ 32ms.
    /// </summary>
    class TEST_PTX_CPX_PNG_SXF_RST_003 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        /// <summary>
        /// Returns true with no checks, so nothing here can stop validation.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// The service is started before the selection check and stopped after it, so it is
        /// bracketed even for an unselected test. Only a selected test adds a validation helper,
        /// and that helper count is what ValidateTest tests later.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            //return from this function for further process.
            var state = false;
            //starting bam service to get notification from tester driver
            ObjComm.Start_Service(testCase.TestId.ToString(),null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> decodeval = new List<byte>();
                // The decoded bytes replace the empty list created above and are the option bytes
                // passed to StartTestCase_V_1_3 on the next line.
                decodeval = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.AdditionalTPRQuickEPT, -1);
                // The test case is started before the two user interactions, so power-on and then
                // the 32K assessment start come after the tester is configured.
                ObjComm.StartTestCase_V_1_3(8, CoilType.LPP, SectionID.NA, false, true, decodeval);
                ObjComm.Pol_UserInteractions(TestAction.PowerON, CoilType.PrimaryCoil);
                ObjComm.Pol_UserInteractions(TestAction.Start_AssessmentStart_32K, CoilType.LPP);

                // The wait is given the expected-message list from AddStatusMsgs and the current
                // firmware update count; the messages returned afterwards become the main subtest
                // for the LPP coil.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MainSubtest, CoilType.LPP));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(),null, false);
            return state;
        }

        /// <summary>
        /// Only the first stored helper is validated. An empty list means nothing was captured or
        /// the test was not selected, and the whole result becomes NotTested with a rerun hint.
        /// </summary>
        public override bool ValidateTest()
        {
            var state = false;
            if (qIvalidationhelpers.Count > 0)
            {
                state = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // By this point ValidateSubTest has added its sub-results to this same result
                // object, and its current result is passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                //add test info about not selecting the test
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", (int)LOGS.LogSelected);

            }
            return state;
        }

        /// <summary>
        /// Outcomes are reported by adding QITestResult entries to qITest, not through the returned
        /// flag. An exception is logged and swallowed, and any entries added before it stay in
        /// qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool state = false;
            try
            {
                /*
                 * Validate:
                 * 1. Tester not  send New EPT Within 1 s from  receive GRQ/cap packet.i.e  T_(No Power)  >=32ms
                 * 2. Tester stop  sending data packets .within 1 s from received GRQ/cap packet.
                 */
                var TestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify not to send data packets after GRQ/cap packet", 1);
                // TestResult1 holds the no-data-after-GRQ/cap verdict and TestResult2 the
                // T_nopower timing; each is added to qITest only on the paths below that reach it.
                var TestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_nopower", 2);

                double dTNoPower = 0;
                // Looks for the negotiation phase containing a PTC packet decoded as CAP, with 49
                // as the extra match argument. The same three values select the packet inside that
                // phase below.
                var phase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.PTC, 49, MsgDecodedEnum.CAP);
                if (phase != null)
                {
                    // check GRQ data packet sent or not
                    var expectedqimsg = ObjComm.objhelper.GetExpectedQIMessage(phase.qIMsgs, MsgType.PTC, MsgDecodedEnum.CAP, 49); //GRQ/cap data packet
                    if (expectedqimsg != null)
                    {
                        //mapping test result index
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TestResult1, expectedqimsg.GlobalPktIndex, expectedqimsg.dStartTime, expectedqimsg.dStopTime);
                        //check data packets are being send or not
                        var nextneg_datapkt = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, expectedqimsg, true, MsgDecodedEnum.DataPacket_NotAsserted_AC);
                        // A data packet after GRQ/cap sets NOT_TESTED here, and a power transfer
                        // phase that follows keeps it instead of PASS.
                        if ((nextneg_datapkt != null) && (nextneg_datapkt.msgType != MsgType.ACDC_Est_PKT) && (nextneg_datapkt.msgCategory == MsgCategory.DataPacket))
                        {
                            TestResult1.UpdateTestResult(TestResult.NotTested);
                            TestResult1.UpdateTestDesc("Data Packets are sent after GRQ/cap packet", (int)LOGS.LogSelected);
                        }
                        // Searches for the power transfer phase from the negotiation phase's index
                        // that carries a Power_Transmitter_Data_Not_Available message. Without
                        // that phase, the BSUT is reported as not detaching and no T_nopower check
                        // runs.
                        var phase2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, phase.index, 0, MsgType.Power_Transmitter_Data_Not_Available);
                        if (phase2 != null)
                        {
                            if (TestResult1.TestResult != TestResult.NotTested)
                            {
                                TestResult1.UpdateTestResult(TestResult.PASS);
                                TestResult1.UpdateTestDesc("No Data Packets are sent after GRQ/cap Packet", (int)LOGS.LogSelected);
                            }
                            // TestResult1 is added here or in exactly one of the failure branches,
                            // so it appears once on every path that does not throw.
                            qITest.AddTest(TestResult1);

                            //check Tnopower
                            var ept_exp = ObjComm.objhelper.GetExpectedPacketfromPhase(phase2, MsgType.ACDC_Est_PKT, 1);
                            // The next valid ping on the HP channel is searched from the stop time
                            // of the first EPT packet in the power transfer phase. The values 0.07
                            // and 4 are passed to the helper unchanged.
                            var Nextping = ObjComm.objhelper.GetValidNextPingWithQImsg(qIvalidationhelper.qIMsgs, ept_exp.dStopTime, MeasurementChannels.HP, 0.07, 4);
                            if (Nextping != null)
                            {
                                // Times are in seconds. For example, an EPT stop at 12.400 and a
                                // ping start at 12.450 give 0.050, which passes against 0.032 (32
                                // ms). The comparison is inclusive, so exactly 0.032 also passes.
                                dTNoPower = Nextping.dStartTime - ept_exp.dStopTime;
                                if (dTNoPower >= 0.032)
                                    TestResult2.UpdateTestResult(TestResult.PASS);
                                else
                                    TestResult2.UpdateTestResult(TestResult.FAIL);
                                //mapping test result index
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TestResult2, ept_exp.GlobalPktIndex, ept_exp.dStopTime, Nextping.dStartTime);
                                TestResult2.UpdateTestDesc("Measured T_nopower is " + StaticHelpers.FormatTime(dTNoPower, Units.Time_MilliSeconds), (int)LOGS.LogSelected);
                                // The measurement is keyed by the EPT stop time as text and stores
                                // the gap multiplied by 1000, so 0.050 is recorded as 50.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_nopower, ept_exp?.dStopTime.ToString(), dTNoPower * 1000, Measurement_Unit.Time_Seconds));
                                qITest.AddTest(TestResult2);
                            }
                            else
                            {
                                //fw asserted
                                var fwasserted_timeout = qIvalidationhelpers[0].FWassersionMsgs.Find(x => x.testStatus == TestStatus.Fw_tester__ActiveEPT_timeout);
                                // With no valid ping, the start time of the firmware's active-EPT
                                // timeout assertion from the first stored helper ends the gap
                                // instead of a ping.
                                if (fwasserted_timeout != null)
                                {
                                    // Same rule as the ping case: an EPT stop at 3.000 and a
                                    // timeout assertion at 3.020 give 0.020, which is below 0.032
                                    // and fails.
                                    dTNoPower = fwasserted_timeout.dStartTime - ept_exp.dStopTime;
                                    if (dTNoPower >= 0.032)
                                    {
                                        TestResult2.UpdateTestResult(TestResult.PASS);
                                        TestResult2.UpdateTestDesc("Tnopower is > 32ms", (int)LOGS.LogSelected);
                                        qITest.AddTest(TestResult2);
                                    }
                                    else
                                    {
                                        TestResult2.UpdateTestResult(TestResult.FAIL);
                                        TestResult2.UpdateTestDesc("Tnopower is < 32ms", (int)LOGS.LogSelected);
                                        qITest.AddTest(TestResult2);
                                    }
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_nopower, ept_exp?.dStopTime.ToString(), dTNoPower * 1000, Measurement_Unit.Time_Seconds));
                                }
                                else
                                {
                                    // With neither a ping nor a timeout assertion there is no gap
                                    // to measure. The check is still reported as PASS with its
                                    // explanation, and no measurement is added.
                                    TestResult2.UpdateTestResult(TestResult.PASS);
                                    TestResult2.UpdateTestDesc("BSUT could not enter Ping phase after tester stops sending data packets from GRQ/cap packet", (int)LOGS.LogSelected);
                                    qITest.AddTest(TestResult2);
                                }

                            }
                        }
                        else
                        {
                            // Only TestResult1 is added on this path, so no T_nopower row appears
                            // for the run.
                            TestResult1.UpdateTestResult(TestResult.NotTested);
                            TestResult1.UpdateTestDesc("BSUT failed to detach after sending GRQ/cap packet", (int)LOGS.LogSelected);
                            qITest.AddTest(TestResult1);
                        }
                    }
                    else
                    {
                        // The negotiation phase was found but the GRQ/cap packet could not be
                        // taken from it, so the run is reported as NotTested.
                        TestResult1.UpdateTestResult(TestResult.NotTested);
                        TestResult1.UpdateTestDesc("Tester unable to send GRQ/cap data packet, Verify the setup and rerun", (int)LOGS.LogSelected);
                        qITest.AddTest(TestResult1);
                    }
                }
                else
                {
                    // Without the GRQ/cap negotiation phase, none of the timing checks can run.
                    TestResult1.UpdateTestResult(TestResult.NotTested);
                    TestResult1.UpdateTestDesc("BSUT could not enter into negotiation phase with GRQ/cap packet,Verify the setup and rerun", (int)LOGS.LogSelected);
                    qITest.AddTest(TestResult1);
                }
            }
            catch (Exception exc)
            {
                // The exception text is written only to the debug file and is not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.File, testCase.TestId + " --> ValidateTest()" + exc);
            }
            return state;
        }
        /// <summary>
        /// Builds the expectation list that waitforvalidMsgs watches during execution. It has one
        /// element, an EPT data packet sent by the tester, with the texts shown when that packet is
        /// received and while it is still awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusmessageslist = new List<StatusMessageElement>();
            StatusMessageElement stsmsg_sentEPT = new StatusMessageElement(MsgType.ACDC_EstablishPT, false, 1, MsgDecodedEnum.DataPacket_NotAsserted_AC, null);
            stsmsg_sentEPT.strReceivedExpData = "Tester sent EPT packet.";
            stsmsg_sentEPT.strNotreceivedExpData = "Tester yet to send EPT packet!";
            statusmessageslist.Add(stsmsg_sentEPT);
            return new StatusMessage(statusmessageslist, 1);
        }

    }
    #endregion
}
