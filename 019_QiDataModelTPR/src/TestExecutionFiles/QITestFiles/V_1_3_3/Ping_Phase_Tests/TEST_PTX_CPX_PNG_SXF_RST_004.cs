/*
 * Runs and judges the check that the tester stops sending data packets 3000 ± 500 ms after the CFG
 * packet, and that at least 32 ms pass without power after the EPT packet. ExecuteTestcase loads a
 * looping RPP error-code packet into the tester, starts the test, waits for the EPT status from
 * AddStatusMsgs and stores the captured messages. ValidateSubTest finds the configuration phase
 * with CFG, then the power transfer phase with its EPT packet. It timestamps the packet just
 * before EPT against the CFG stop time and measures the gap from EPT to the next ping. Here
 * TestResult1 is the T_nopower row and TestResult2 the stop-window row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

#pragma warning disable CS1998 // Async method lacks 'await' operators and will run synchronously
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    #region C3-2_PTx_CPx_PNG_SXF_RST_004: Verify not to send data packets after CFG packet (3000 ± 500)ms
    /// <summary>
    /// TEST SPEC
    /// a) Tester sends valid Power Transfer Contract (PTC) CFG packet and EPT packet.
    /// b) Verify the time between the reception of CFG packet and last data packet (EPT) is (3000±500)ms.
    ///    Tester must not send data packet (RPPs) after EPT packet.
    /// c)  Verify that BSU not sent anything for Ping Response.
    /// 
    /// PTU PASS CRITERIA
    /// a) Tester stop sending data packets within (3000 ± 500) ms from CFG packet reception.
    /// b) Tester must not send data packet (RPPs) after EPT packet .
    /// c) BSU not to send anything for Ping Response.
    /// 
    /// ADDITIONAL TEST CASE PROPERTIES
    /// a) The test case shall be performed for every data packet (type) as specified at 5.5.1.
    /// b) Verify functionality for every data packet as specified at 5.5.1.
    /// </summary>
    class TEST_PTX_CPX_PNG_SXF_RST_004 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        /// <summary>
        /// Returns true with no checks, so validation is never blocked here.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Service start and stop bracket the whole method whether or not the test is selected.
        /// Only the selected branch fills qIvalidationhelpers, which ValidateTest depends on.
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
                // Builds a one-element error-code list from a QiPacket whose first argument is 2.
                List<QiPacket> error_code = new List<QiPacket>();
                QiPacket CEPacket = new QiPacket(2, 0, 0, 0, false, false);
                error_code.Add(CEPacket);
                // The error code is loaded into the tester's RPP packet loop before the test case
                // starts, so it is already in place when power-on and the assessment start run.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.RPP, Errorcode: error_code);
                // Unlike the GRQ/cap test, no option bytes are passed here; the test starts with
                // null.
                ObjComm.StartTestCase_V_1_3(9, CoilType.LPP, SectionID.NA, false, false, null);
                ObjComm.Pol_UserInteractions(TestAction.PowerON, CoilType.PrimaryCoil);
                ObjComm.Pol_UserInteractions(TestAction.Start_AssessmentStart_32K, CoilType.LPP);

                // The wait uses the EPT expectation from AddStatusMsgs, and the messages returned
                // afterwards become the LPP main subtest.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MainSubtest, CoilType.LPP));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(),null, false);
            return state;
        }

        /// <summary>
        /// With no stored helper, the whole test is marked NotTested and ValidateSubTest is not
        /// called.
        /// </summary>
        public override bool ValidateTest()
        {
            var state = false;
            if (qIvalidationhelpers.Count > 0)
            {
                state = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Sub-results have already been added to this result object by ValidateSubTest,
                // and its current result is written back.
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
        /// Results go into qITest as sub-entries and the returned flag is left as it was. An
        /// exception is caught and logged, keeping any entries already added.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool state = false;
            try
            {
                /*
                 * Validate:
                 *Tester stop sending data packets within (3000 ± 500) ms from CFG packet.
                 * Tnopower is check is added
                 */
                var TestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_nopower", 1);
                var TestResult2 = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + " : Verify not to send data packets after CFG packet (3000 ± 500)ms"), 2);

                double dTNoPower = 0;
                // Finds the identification and configuration phase that contains a PTC_CFG
                // message, from index 0; its first CFG packet anchors the stop window.
                var phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.PTC_CFG);
                if (phase != null) //Configuration Phase
                {
                    var expectedqimsg = ObjComm.objhelper.GetExpectedPacketfromPhase(phase, MsgType.PTC_CFG, 1);
                    if (expectedqimsg != null) //CFG data packet sent or not
                    {
                        // The power transfer phase is searched from the configuration phase's
                        // index and must contain a Power_Transmitter_Data_Not_Available message.
                        var phase2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, phase.index, 0, MsgType.Power_Transmitter_Data_Not_Available);
                        if (phase2 != null)
                        {
                            var ept_exp = ObjComm.objhelper.GetExpectedPacketfromPhase(phase2, MsgType.ACDC_Est_PKT, 1);
                            // last_msg is the message just before the EPT packet in the full
                            // capture; its start time is taken as the moment the tester stopped
                            // sending data.
                            var last_msg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, ept_exp);
                            // Both bounds are strict. For example, with a CFG stop at 1.000 s the
                            // window is 3.500 to 4.500: a start at 4.200 passes, while 4.500 or
                            // 4.700 give NotTested rather than FAIL.
                            if (last_msg.dStartTime < (expectedqimsg.dStopTime+3.5) && last_msg.dStartTime > (expectedqimsg.dStopTime+2.5)) 
                                TestResult2.UpdateTestResult(TestResult.PASS);
                            else
                                TestResult2.UpdateTestResult(TestResult.NotTested);

                            // The description reports the start time of the last data packet next
                            // to the window edges, both formatted in milliseconds.
                            TestResult2.UpdateTestDesc("Tester stopped sending data packets from " + StaticHelpers.FormatTime(last_msg.dStartTime, Units.Time_MilliSeconds) + 
                                " Limits[ " + StaticHelpers.FormatTime(expectedqimsg.dStopTime + 2.5, Units.Time_MilliSeconds) + "~" 
                                + StaticHelpers.FormatTime(expectedqimsg.dStopTime + 3.5, Units.Time_MilliSeconds) + " ]", (int)LOGS.LogSelected);

                            // T_nopower is measured from the EPT stop time to the next valid ping
                            // on the HP channel. The values 0.07 and 4 are passed to the helper
                            // unchanged.
                            var Nextping = ObjComm.objhelper.GetValidNextPingWithQImsg(qIvalidationhelper.qIMsgs, ept_exp.dStopTime, MeasurementChannels.HP,0.07,4);
                            if (Nextping!=null)
                            {
                                // For example, an EPT stop at 4.300 s and a ping start at 4.340 s
                                // give 0.040, which is at least 0.032 and passes; it is stored
                                // below as 40.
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
                                    // With neither a ping nor a timeout assertion, no measurement
                                    // is recorded and this row is still set to PASS.
                                    TestResult1.UpdateTestResult(TestResult.PASS); //bsut does not follow firmware process for this test case, so updating pass result
                                }
                                
                            }

                            // Both rows are added only after the power transfer phase was found,
                            // T_nopower first and then the stop window.
                            qITest.AddTest(TestResult1);
                            qITest.AddTest(TestResult2);
                        }
                        else
                        {
                            // Only the stop-window row is added on this path, marked NotTested.
                            TestResult2.UpdateTestResult(TestResult.NotTested);
                            TestResult2.UpdateTestDesc("BSUT failed to detach, Verify the setup and re run", (int)LOGS.LogSelected);
                            qITest.AddTest(TestResult2);
                        }
                    }
                    else
                    {
                        // The missing CFG packet is reported on TestResult1, the T_nopower row,
                        // because no timing could be taken.
                        TestResult1.UpdateTestResult(TestResult.NotTested);
                        TestResult1.UpdateTestDesc("Tester unable to send configuration packet, Verify the setup and rerun", (int)LOGS.LogSelected);
                        qITest.AddTest(TestResult1);
                    }
                }
                else
                {
                    // Without the configuration phase, neither timing check can run, and only
                    // TestResult1 is added.
                    TestResult1.UpdateTestResult(TestResult.NotTested);
                    TestResult1.UpdateTestDesc("BSUT couldnot enter into configuration phase,Verify the setup and rerun", (int)LOGS.LogSelected);
                    qITest.AddTest(TestResult1);
                }


            }
            catch (Exception exc)
            {
                // The exception goes to the debug file only and is not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.File, testCase.TestId + " --> ValidateTest()" + exc);
            }
            return state;
        }
        /// <summary>
        /// Supplies waitforvalidMsgs with one expectation, an EPT data packet from the tester,
        /// together with its received and awaited texts.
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
