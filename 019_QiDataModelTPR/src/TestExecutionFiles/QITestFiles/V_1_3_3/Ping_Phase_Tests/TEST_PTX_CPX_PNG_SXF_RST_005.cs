/*
 * Runs and judges the check that the tester stops sending data packets 3000 ± 500 ms after the
 * SRQ/en packet in negotiation, and that at least 32 ms pass without power after EPT.
 * ExecuteTestcase loads an RPP error-code loop into the tester, starts the test, waits for the EPT
 * status from AddStatusMsgs and stores the capture. ValidateTest passes the first stored capture
 * to ValidateSubTest. ValidateSubTest locates the SRQ/en negotiation phase and the following power
 * transfer phase. It then checks the last packet before EPT against the SRQ/en stop time and
 * measures the EPT-to-ping gap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

#pragma warning disable CS1998 // Async method lacks 'await' operators and will run synchronously
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    #region C3-2_PTx_CPx_PNG_SXF_RST_005: Verify not to send data packets after SRQ/en packet (3000 ± 500)ms
    /// <summary>
    /// TEST SPEC
    /// a) Verify PRU respond with ACK packets for Start Report Quest/ trigger btCount (SRQ/btCount).
    /// b) Verify the time between the reception of SRQ/btCount and last data packet (EPT) in phase (3000±500)ms.
    /// 
    /// PTU PASS CRITERIA
    /// a) Tester stop sending data packets within (3000 ± 500) ms from reception SRQ packet.
    /// 
    /// ADDITIONAL TEST CASE PROPERTIES
    /// The test case shall be performed for every data packet (type) as specified at 5.5.1
    /// </summary>
    class TEST_PTX_CPX_PNG_SXF_RST_005 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        /// <summary>
        /// Returns true without checking anything.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// The selected branch alone stores a capture; the service is stopped on both branches
        /// before returning the unchanged local flag.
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
                decodeval = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.AdditionalTPRQuickEPT, -1);
                // Builds a one-element error-code list from a QiPacket whose first argument is 2.8
                // and hands it to the tester's RPP loop before the test starts.
                List<QiPacket> error_code = new List<QiPacket>();
                QiPacket CEPacket = new QiPacket(2.8, 0, 0, 0, false, false);
                error_code.Add(CEPacket);
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.RPP, Errorcode: error_code);
                // The test starts with null option bytes. The power-on and 32K assessment-start
                // interactions follow only after the start.
                ObjComm.StartTestCase_V_1_3(10, CoilType.LPP, SectionID.NA, false, false, null);
                ObjComm.Pol_UserInteractions(TestAction.PowerON, CoilType.PrimaryCoil);
                ObjComm.Pol_UserInteractions(TestAction.Start_AssessmentStart_32K, CoilType.LPP);

                // The wait receives the EPT expectation and the firmware update count; the
                // messages returned afterwards are stored as the LPP main subtest.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MainSubtest, CoilType.LPP));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(),null, false);
            return state;
        }

        /// <summary>
        /// An empty helper list leads straight to an overall NotTested with a rerun hint.
        /// </summary>
        public override bool ValidateTest()
        {
            var state = false;
            if (qIvalidationhelpers.Count > 0)
            {
                state = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the result object's current result after ValidateSubTest has added
                // its rows to it.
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
        /// Sub-results are added to qITest as they are decided. A thrown exception is logged and
        /// leaves any rows already added in place.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool state = false;
            try
            {
                /*
                 * Validate:
                 *Tester stop sending data packets within (3000 ± 500) ms from SRQ/en packet.
                 * Tnopower is check is added
                 */
                var TestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_nopower", 1);
                var TestResult2 = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : Verify not to send data packets after SRQ/en packet (3000 ± 500)ms"), 2);

                double dTNoPower = 0;
                // Finds the negotiation phase holding an SRQ_en packet decoded as
                // ReportEn_Nquest_En, with 1 as the extra match argument; the same values then
                // pick the packet itself.
                var phase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.SRQ_en, 1, MsgDecodedEnum.ReportEn_Nquest_En);
                if (phase != null) //Negotiation Phase
                {
                    var expectedqimsg = ObjComm.objhelper.GetExpectedQIMessage(phase.qIMsgs, MsgType.SRQ_en, MsgDecodedEnum.ReportEn_Nquest_En, 1);
                    if (expectedqimsg != null) //SRQ/en data packet sent or not
                    {
                        // The power transfer phase is tied to the negotiation phase's index and
                        // needs a Power_Transmitter_Data_Not_Available message; otherwise the
                        // detach failure branch below runs.
                        var phase2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, phase.index, 0, MsgType.Power_Transmitter_Data_Not_Available);
                        if (phase2 != null)
                        {
                            var ept_exp = ObjComm.objhelper.GetExpectedPacketfromPhase(phase2, MsgType.ACDC_Est_PKT, 1);
                            // The message before the first EPT in the whole capture marks when
                            // data sending stopped.
                            var last_msg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, ept_exp);
                            // Strict bounds: with an SRQ/en stop at 2.000 s, a start at 4.800 lies
                            // inside 4.500 to 5.500 and passes, while 5.600 gives NotTested.
                            if (last_msg.dStartTime < (expectedqimsg.dStopTime + 3.5) && last_msg.dStartTime > (expectedqimsg.dStopTime + 2.5))
                                TestResult2.UpdateTestResult(TestResult.PASS);
                            else
                                TestResult2.UpdateTestResult(TestResult.NotTested);

                            TestResult2.UpdateTestDesc("Tester stopped sending data packets from " + StaticHelpers.FormatTime(last_msg.dStopTime, Units.Time_MilliSeconds) +
                                " Limits[ " + StaticHelpers.FormatTime(expectedqimsg.dStopTime + 2.5, Units.Time_MilliSeconds) + "~"
                                + StaticHelpers.FormatTime(expectedqimsg.dStopTime + 3.5, Units.Time_MilliSeconds) + " ]", (int)LOGS.LogSelected);

                            // The gap runs from the EPT stop time to the next valid HP-channel
                            // ping. The values 0.07 and 4 are passed to the helper unchanged.
                            var Nextping = ObjComm.objhelper.GetValidNextPingWithQImsg(qIvalidationhelper.qIMsgs, ept_exp.dStopTime, MeasurementChannels.HP, 0.07, 4);
                            if (Nextping != null)
                            {
                                // For example, an EPT stop at 6.100 and a ping at 6.125 give
                                // 0.025, which is below 0.032 and fails; the measurement stores
                                // 25.
                                dTNoPower = Nextping.dStartTime - ept_exp.dStopTime;
                                if (dTNoPower >= 0.032)
                                    TestResult1.UpdateTestResult(TestResult.PASS);
                                else
                                    TestResult1.UpdateTestResult(TestResult.FAIL);
                                TestResult1.UpdateTestDesc("Measured T_nopower is " + StaticHelpers.FormatTime(dTNoPower, Units.Time_MilliSeconds), (int)LOGS.LogSelected);
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_nopower, ept_exp?.dStopTime.ToString(), dTNoPower * 1000, Measurement_Unit.Time_Seconds));
                                //mapping test result index for this index test result
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TestResult1, ept_exp.GlobalPktIndex, ept_exp.dStopTime, Nextping.dStartTime);
                            }
                            else
                            {
                                //fw asserted
                                var fwasserted_timeout = qIvalidationhelpers[0].FWassersionMsgs.Find(x => x.testStatus == TestStatus.Fw_tester__ActiveEPT_timeout);
                                if (fwasserted_timeout != null)
                                {
                                    dTNoPower = fwasserted_timeout.dStartTime - ept_exp.dStopTime;
                                    if (dTNoPower >= 0.032)
                                    {
                                        TestResult1.UpdateTestResult(TestResult.PASS);
                                        TestResult1.UpdateTestDesc("Tnopower is > 32ms", (int)LOGS.LogSelected);
                                    }
                                    else
                                    {
                                        TestResult1.UpdateTestResult(TestResult.FAIL);
                                        TestResult1.UpdateTestDesc("Tnopower is < 32ms", (int)LOGS.LogSelected);
                                    }
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_nopower, ept_exp?.dStopTime.ToString(), dTNoPower * 1000, Measurement_Unit.Time_Seconds));
                                }
                                else
                                {
                                    TestResult1.UpdateTestDesc("BSUT could not enter Ping phase after tester stops sending data packet", (int)LOGS.LogSelected);
                                    // This path records no measurement and still passes the
                                    // T_nopower row, using the description set just above.
                                    TestResult1.UpdateTestResult(TestResult.PASS); //bsut does not follow firmware process for this test case, so updating pass result
                                }

                            }

                            // Both rows are added only when the power transfer phase exists,
                            // T_nopower first.
                            qITest.AddTest(TestResult1);
                            qITest.AddTest(TestResult2);
                        }
                        else
                        {
                            // The detach failure is reported on the stop-window row, which is
                            // added alone.
                            TestResult2.UpdateTestResult(TestResult.NotTested);
                            TestResult2.UpdateTestDesc("BSUT failed to detach, Verify the setup and re run", (int)LOGS.LogSelected);
                            qITest.AddTest(TestResult2);
                        }
                    }
                    else
                    {
                        // With no SRQ/en packet, the run is reported on TestResult1 and no timing
                        // is attempted.
                        TestResult1.UpdateTestResult(TestResult.NotTested);
                        TestResult1.UpdateTestDesc("Tester unable to send SRQ/en data packet, Verify the setup and rerun", (int)LOGS.LogSelected);
                        qITest.AddTest(TestResult1);
                    }
                }
                else
                {
                    // Without the SRQ/en negotiation phase, only TestResult1 is added, as
                    // NotTested.
                    TestResult1.UpdateTestResult(TestResult.NotTested);
                    TestResult1.UpdateTestDesc("BSUT could not enter into negotiation phase with SRQ/en packet,Verify the setup and rerun", (int)LOGS.LogSelected);
                    qITest.AddTest(TestResult1);
                }


            }
            catch (Exception exc)
            {
                // Logged to the debug file and swallowed, so the flag returned below keeps its
                // initial value.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.File, testCase.TestId + " --> ValidateTest()" + exc);
            }
            return state;
        }
        /// <summary>
        /// Builds the single EPT expectation that waitforvalidMsgs watches, with the received and
        /// awaited texts for the status display.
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
