/*
 * Runs one disconnected-load signal-strength test case on coil 1 and then grades the captured
 * traffic. ExecuteTestcase drives the tester through start, perform, gather and wait. It stores
 * the captured messages as a QIvalidationhelper in qIvalidationhelpers. ValidateTest later reads
 * the first stored helper. It locates the selection phase that comes before the negotiation phase,
 * then grades up to four sub-tests: start timing, operating frequency, rectified voltage and the
 * gap before the frequency packet. AddStatusMsgs supplies the prompts shown while the wait step
 * looks for the expected packets.
 */
using AppFrameWork;
using Newtonsoft.Json.Converters;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Disconnected_Load_Tests
{
    public class Signal_Strength_5 : TCExecutionAbstract
    {
        /// <summary>
        /// Runs the capture for this test case and stores the result in qIvalidationhelpers, so it
        /// must run before ValidateTest.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bSuccess = false;
            try
            {
                CoilType deviceUnderTest = CoilType.Coil1;
                // Opens the tester service under this test's ID; the matching Stop_Service call
                // below uses the same ID.
                ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {

                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        
                        // The steps run in a fixed order: start the case on the chosen coil,
                        // perform it, start gathering messages, then wait until the packets listed
                        // by AddStatusMsgs have arrived.
                        ObjComm.StartTestCase_V_1_3(2, deviceUnderTest, SectionID.TPR_Power_Transfer_Phase);
                        ObjComm.Pol_UserInteractions(TestAction.Perform, deviceUnderTest);
                        ObjComm.Pol_UserInteractions(TestAction.GatherMsgs, deviceUnderTest);
                        ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Wraps the messages gathered so far for later grading; ValidateTest reads
                        // only the first helper in the list.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, deviceUnderTest));
                    }
                    else
                    {
                        // Marks the second entry of TestList as not applicable and writes the
                        // reason into its description.
                        testCase.TestResultObject.TestList[1].UpdateTestResult(TestResult.NA);
                        testCase.TestResultObject.TestList[1].UpdateTestDesc("Test case is Applicable to All Power Profile BSUT's.", -1);
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());

            }
            catch (Exception ex)
            {
                // Any exception is logged with the test ID, and the remaining steps of the try
                // block, including Stop_Service, do not run.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, testCase.TestId.ToString() + " -> ExecuteTestcase()" + ex);
            }
            return bSuccess;
        }
        /// <summary>
        /// Grades the stored capture. With no capture, it marks the case FAIL with a setup hint
        /// unless the case is already NA.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bSuccess = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bSuccess = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the case's own aggregate result after the sub-tests have been added,
                // so the stored result reflects them.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                // A case already marked not applicable keeps NA rather than being turned into a
                // failure.
                if (testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

                }
            }

            return bSuccess;
        }
        /// <summary>
        /// Builds up to four numbered sub-tests and adds each to qITest only once it reaches a
        /// verdict. An early exit leaves the later sub-tests out of the report. dOpepFeq and
        /// dRectVolt are not read in this body.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper, double dOpepFeq = -1, double dRectVolt = -1)
        {
            bool bsuccess = false;
           
            try
            {

                QITestResult qiSubTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T_start ", 1);

                QITestResult qiSubTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure F(op) of AC signal ", 2);

                QITestResult qiSubTest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure V(r) of DC signal ", 3);

                QITestResult qiSubTest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measurement of Frequency packet", 4);
                QIMsg qiMsg_SS_Pkt = null;
                // Finds the negotiation phase in the captured phase list; if there is none, only
                // sub-test 1 is reported as failed.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 2);
                if (qIPhaseControl != null)
                {
                    // Looks backwards from the negotiation phase's index for the selection phase
                    // that came before it; the Signal Strength packet is taken from there.
                    QIPhaseControl qpc = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Selection_Phase, qIPhaseControl.index);
                    if (qpc != null)
                    {

                        AssersionMsg assersionMsg = null;
                        // Takes the first Signal Strength packet of the selection phase and the
                        // first Identification View of the negotiation phase; the timing between
                        // these two feeds sub-test 1.
                        qiMsg_SS_Pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qpc, MsgType.Signal_Strength, 1);
                        QIMsg qiMsg_Idenfiview = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Identification_View, 1);
                        ObjComm.objhelper.validateTimingbetweenMsgs(qiSubTest1, qiMsg_SS_Pkt, qiMsg_Idenfiview, 0.018, true);
                        // The identification and configuration phase check writes into the same
                        // sub-test 1 as the timing check, so both contribute to that one result.
                        ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(
                                qiSubTest1, qIPhaseControl, new List<MsgType>() { MsgType.Identification_View, MsgType.Negotiation_View },
                                18, false, 1);
                        qITest.AddTest(qiSubTest1, true);

                        double dopFeq = -1;
                        double pktTime = -1;
                        // Searches the firmware assertion messages from the Signal Strength
                        // packet's message index for a Test_Frequency measurement; its start time
                        // is reused by sub-tests 3 and 4.
                        assersionMsg = ObjComm.objhelper.GetFrequencymsg(qIvalidationhelper.FWassersionMsgs, qiMsg_SS_Pkt.iMsgInd, out pktTime, MsgType.Test_Frequency);
                        // Without a frequency measurement there is no time reference for the
                        // voltage or gap checks. The method therefore reports sub-test 2 as failed
                        // and stops.
                        if (assersionMsg == null)
                        {
                            qiSubTest2.UpdateTestResult(TestResult.FAIL);
                            qiSubTest2.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                            qITest.AddTest(qiSubTest2, true);
                            return false;
                        }
                        else
                        {
                            dopFeq = assersionMsg.F_operatingFreq_kHz;
                            // A value of -1 means the tester gave no frequency reading; it is
                            // treated the same as a missing message.
                            if (dopFeq == -1)
                            {
                                qiSubTest2.UpdateTestResult(TestResult.FAIL);
                                qiSubTest2.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                                qITest.AddTest(qiSubTest2, true);
                                return false;
                            }
                            // A reading of zero, or a negative value other than -1, skips this
                            // block, so sub-test 2 is not added and grading goes on to the
                            // voltage.
                            if (dopFeq > 0)
                            {
                                // Both limits are exclusive and come from the lookup table entry
                                // for the configured transmitter type. For example, with limits
                                // 100 and 150, a reading of 127.5 passes, while 100 or 150 exactly
                                // fails.
                                if (dopFeq > ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && dopFeq < ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                                {
                                    qiSubTest2.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    qiSubTest2.UpdateTestResult(TestResult.FAIL);
                                }
                                qiSubTest2.UpdateTestDesc("Transmitter Operating Frequency is : " + dopFeq.ToString("###.##") +
                                    "kHz, Limit [" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue +
                                    " kHz ~ " + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue + " kHz]. Measured at " + AppFrameWork.StaticHelpers.FormatTime(assersionMsg.dStartTime));
                                // Records the frequency in kHz, tagged with the assertion
                                // message's start time, in the test case's measurement list.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Frequency_Analysis, assersionMsg?.dStartTime.ToString(), dopFeq, Measurement_Unit.Hertz, Measurement_Unit_Prefix.Kilo));
                                qITest.AddTest(qiSubTest2, true);
                            }

                        }
                        // Averages real-time data around the frequency measurement's start time to
                        // get the rectified voltage Vr used below.
                        double dRxAV = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, assersionMsg.dStartTime, 0.0001);
                        // The accepted band is 3 to 9 inclusive: 5.2 passes, 3.0 passes, and 9.4
                        // or 2.9 fails.
                        if (dRxAV < 3 || dRxAV > 9)
                        {
                            qiSubTest3.UpdateTestResult(TestResult.FAIL);
                            qiSubTest3.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is "
                           + StaticHelpers.FormatVolt(dRxAV, Units.MILLI, 3) + " Measured at " + StaticHelpers.FormatTime(assersionMsg.dStartTime));
                        }
                        else
                        {
                            qiSubTest3.UpdateTestResult(TestResult.PASS);
                            qiSubTest3.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is "
                           + StaticHelpers.FormatVolt(dRxAV, Units.MILLI, 3) + " Measured at " + StaticHelpers.FormatTime(assersionMsg.dStartTime));
                        }
                        // Links sub-test 3 to the assertion packet's global index and time span.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiSubTest3, assersionMsg.GlobalPktIndex, assersionMsg.dStartTime, assersionMsg.dStopTime);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Vr_MaxMin_Check, assersionMsg?.dStartTime.ToString(),
                            dRxAV, Measurement_Unit.Volt, Measurement_Unit_Prefix.None));
                        qITest.AddTest(qiSubTest3, true);



                        QIMsg qiMsg_FreqPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qpc, MsgType.Signal_Strength, 1);
                        // The gap is measured from the stop of the Signal Strength packet to the
                        // start of the frequency measurement. For example, 1.2105 − 1.2000 =
                        // 0.0105, which passes.
                        double idleTime = assersionMsg.dStartTime - qiMsg_SS_Pkt.dStopTime;
                        // The gap must lie between 0.009 and 0.011 inclusive, in the same time
                        // units as the packet times; a gap of 0.015 fails.
                        if (idleTime >= 9 * 0.001 && idleTime <= 11 * 0.001)
                        {
                            qiSubTest4.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            qiSubTest4.UpdateTestResult(TestResult.FAIL);
                        }
                        qiSubTest4.UpdateTestDesc("Tester sent Freq packet at " + StaticHelpers.FormatTime(idleTime) + " after stop bit of SS packet at " + StaticHelpers.FormatTime(qiMsg_SS_Pkt.dStopTime));
                        qITest.AddTest(qiSubTest4, true);

                    }
                    else
                    {
                        // A negotiation phase was found but no earlier selection phase, so
                        // sub-test 2 carries the failure.
                        qiSubTest2.UpdateTestResult(TestResult.FAIL);
                        qiSubTest2.UpdateTestDesc("BSUT not entered into Ping phase, verify setup and re-run");

                        qITest.AddTest(qiSubTest2, true);
                    }
                }
                else
                {
                    // No negotiation phase was captured, so sub-test 1 reports the failure and no
                    // other sub-test is added.
                    qiSubTest1.UpdateTestResult(TestResult.FAIL);
                    qiSubTest1.UpdateTestDesc("BSUT not entered into Identification and Configuration phase, verify setup and re-run" );

                    qITest.AddTest(qiSubTest1, true);
                }



            }
            catch (Exception ex)
            {
                // Exceptions are logged. Sub-tests already added to qITest stay in the report, and
                // the method returns its default result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, testCase.TestId.ToString() + " -> ValidateTest() " + ex);
            }
            return bsuccess;
        }

        /// <summary>
        /// Builds the list of packets that waitforvalidMsgs watches for, each with the message
        /// shown once it is received and the message shown while it is still awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatusMsgsElement = new List<StatusMessageElement>();

            // First awaited packet: Identification View, which shows that the identification and
            // configuration phase was reached.
            StatusMessageElement statusMessageElementCoil = new StatusMessageElement(MsgType.Identification_View, false, 1,
                                                                              MsgDecodedEnum.Neg);
            statusMessageElementCoil.strReceivedExpData = "Tester entered Identification and Configuration phase.";
            statusMessageElementCoil.strNotreceivedExpData =
                "Tester yet to enter Identification and Configuration phase, please adjust the coil !";
            lststatusMsgsElement.Add(statusMessageElementCoil);

            // Second awaited packet: the tester's Test_Frequency measurement, which ValidateTest
            // needs for the frequency, voltage and gap checks.
            StatusMessageElement statusMessageElementCoil1 = new StatusMessageElement(MsgType.Test_Frequency, true, 1,
                                                                                  MsgDecodedEnum.Neg);
            statusMessageElementCoil1.strReceivedExpData = "Tester measured Operating Frequency.";
            statusMessageElementCoil1.strNotreceivedExpData =
                "Tester yet to measure Operating Frequency, please adjust the coil !";
            lststatusMsgsElement.Add(statusMessageElementCoil1);

             return new StatusMessage(lststatusMsgsElement, 2);
        }
    }
}
