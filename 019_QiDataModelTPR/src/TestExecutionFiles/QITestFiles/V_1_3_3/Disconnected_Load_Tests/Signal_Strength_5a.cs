/*
 * Runs a disconnected-load signal-strength test case on coil 6 with a shorter wait, then grades
 * the captured traffic. ExecuteTestcase starts the case, performs it, gathers messages and waits
 * for the packets named by AddStatusMsgs. It stores the capture in qIvalidationhelpers.
 * ValidateTest reads the first capture and finds the selection phase before the negotiation phase.
 * It then grades start timing, operating frequency, rectified voltage and the gap between the
 * Signal Strength packet and the frequency measurement as four numbered sub-tests.
 */
using AppFrameWork;
using Newtonsoft.Json.Linq;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Disconnected_Load_Tests
{
    public class Signal_Strength_5a : TCExecutionAbstract
    {
        /// <summary>
        /// Performs the capture and stores it in qIvalidationhelpers; ValidateTest depends on this
        /// having run first.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bSuccess = false;
            try
            {
                // Starts the tester service under this test's ID; Stop_Service below closes it
                // with the same ID.
                ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {

                    CoilType deviceUnderTest = CoilType.Coil6;
                    if (testCase.TestResultObject.m_IsSelected)
                    {

                        // Starts the case on coil 6, performs it, begins gathering, then waits for
                        // the packets from AddStatusMsgs before taking the messages.
                        ObjComm.StartTestCase_V_1_3(3, deviceUnderTest, SectionID.TPR_Power_Transfer_Phase);
                        ObjComm.Pol_UserInteractions(TestAction.Perform, deviceUnderTest);
                        ObjComm.Pol_UserInteractions(TestAction.GatherMsgs, deviceUnderTest);
                        ObjComm.waitforvalidMsgs(10, 30, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Stores the gathered messages; ValidateTest grades only the first entry
                        // of qIvalidationhelpers.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, deviceUnderTest));
                    }
                   
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());

            }
            catch (Exception ex)
            {
                // An exception is logged with the test ID, and Stop_Service and any later steps in
                // the try block are skipped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, testCase.TestId.ToString() + "-> ExecuteTestcase()" + ex);
            }
            return bSuccess;
        }
        /// <summary>
        /// Grades the first stored capture. With none, the case becomes FAIL with a setup hint
        /// unless it is already marked NA.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bSuccess = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bSuccess = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the aggregate result so it reflects the sub-tests just added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                // Leaves a not-applicable case untouched rather than failing it.
                if (testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

                }
            }

            return bSuccess;
        }
        /// <summary>
        /// Each sub-test is added to qITest only when it gets a verdict, so an early return omits
        /// the later ones. dOpepFeq and dRectVolt are not used in this body.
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
                // Finds the negotiation phase; if it is missing, only sub-test 1 is reported, as a
                // failure.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 2);
                if (qIPhaseControl != null)
                {
                    // Steps back from the negotiation phase's index to the preceding selection
                    // phase, which holds the Signal Strength packet.
                    QIPhaseControl qpc = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Selection_Phase, qIPhaseControl.index);
                    if (qpc != null)
                    {

                        AssersionMsg assersionMsg = null;
                        qiMsg_SS_Pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qpc, MsgType.Signal_Strength, 1);
                        QIMsg qiMsg_Idenfiview = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Identification_View, 1);
                        // Checks the timing between the first Signal Strength packet and the first
                        // Identification View; the result goes into sub-test 1.
                        ObjComm.objhelper.validateTimingbetweenMsgs(qiSubTest1, qiMsg_SS_Pkt, qiMsg_Idenfiview, 0.018, true);
                        // The phase-content check shares sub-test 1 with the timing check, so both
                        // contribute to one result.
                        ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(
                                qiSubTest1, qIPhaseControl, new List<MsgType>() { MsgType.Identification_View, MsgType.Negotiation_View },
                                18, false, 1);
                        qITest.AddTest(qiSubTest1, true);


                        double dopFeq = -1;
                        double pktTime = -1;
                        // Finds the Test_Frequency assertion message from the Signal Strength
                        // packet's message index onward. Its start time anchors the voltage and
                        // gap checks.
                        assersionMsg = ObjComm.objhelper.GetFrequencymsg(qIvalidationhelper.FWassersionMsgs, qiMsg_SS_Pkt.iMsgInd, out pktTime, MsgType.Test_Frequency);
                        // With no frequency message, there is no time reference for sub-tests 3
                        // and 4, so sub-test 2 fails and grading stops here.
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
                           
                            // The value -1 is treated as "no reading" and fails the same way as a
                            // missing message.
                            if (dopFeq == -1)
                            {
                                qiSubTest2.UpdateTestResult(TestResult.FAIL);
                                qiSubTest2.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                                qITest.AddTest(qiSubTest2, true);
                                return false;
                            }
                            // A zero or other non-positive reading, apart from -1, skips this
                            // block; sub-test 2 is then not added and the voltage check still
                            // runs.
                            if (dopFeq > 0)
                            {
                                // Both limits come from the lookup table entry for the configured
                                // transmitter type and are exclusive. With limits 100 and 150,
                                // 149.9 passes and 150 fails.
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
                                // Adds the frequency, in kHz, to the measurement list with the
                                // assertion message's start time.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Frequency_Analysis, assersionMsg?.dStartTime.ToString(), dopFeq, Measurement_Unit.Hertz, Measurement_Unit_Prefix.Kilo));
                                qITest.AddTest(qiSubTest2, true);
                            }

                        }
                        // Takes the average of the real-time data at the frequency message's start
                        // time as the rectified voltage Vr.
                        double dRxAV = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, assersionMsg.dStartTime, 0.0001);
                        // The pass band is 3 to 9 inclusive, so 9.0 passes and 9.01 fails.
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
                        // Ties sub-test 3 to the assertion packet's global index and its start and
                        // stop times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiSubTest3, assersionMsg.GlobalPktIndex, assersionMsg.dStartTime, assersionMsg.dStopTime);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Vr_MaxMin_Check, assersionMsg?.dStartTime.ToString(),
                            dRxAV, Measurement_Unit.Volt, Measurement_Unit_Prefix.None));
                        qITest.AddTest(qiSubTest3, true);



                        QIMsg qiMsg_FreqPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qpc, MsgType.Signal_Strength, 1);
                        // Gap from the Signal Strength packet's stop to the frequency
                        // measurement's start. For example, 2.3095 − 2.3000 = 0.0095, which
                        // passes.
                        double idleTime = assersionMsg.dStartTime - qiMsg_SS_Pkt.dStopTime;
                        // Inclusive window of 0.009 to 0.011 in the packets' time units; 0.0085
                        // fails.
                        if (idleTime >= 9 * 0.001 && idleTime <= 11 * 0.001)
                        {
                            qiSubTest4.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            qiSubTest4.UpdateTestResult(TestResult.FAIL);
                        }
                        qiSubTest4.UpdateTestDesc("Tester sent Freq packet at " + AppFrameWork.StaticHelpers.FormatTime(idleTime) + " after stop bit of SS packet at " + AppFrameWork.StaticHelpers.FormatTime(qiMsg_SS_Pkt.dStopTime));
                        qITest.AddTest(qiSubTest4, true);

                    }
                    else
                    {
                        // The selection phase before negotiation is missing, so sub-test 2 carries
                        // the failure.
                        qiSubTest2.UpdateTestResult(TestResult.FAIL);
                        qiSubTest2.UpdateTestDesc("BSUT not entered into Ping phase, verify setup and re-run");

                        qITest.AddTest(qiSubTest2, true);
                    }
                }
                else
                {
                    // No negotiation phase was captured, so only sub-test 1 is added, as a
                    // failure.
                    qiSubTest1.UpdateTestResult(TestResult.FAIL);
                    qiSubTest1.UpdateTestDesc("BSUT not entered into Identification and Configuration phase, verify setup and re-run" );

                    qITest.AddTest(qiSubTest1, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged. Sub-tests already added remain in qITest, and the default
                // result is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, testCase.TestId.ToString() + " -> ValidateTest() " + ex);
            }
            return bsuccess;
        }
        /// <summary>
        /// Lists the two packets waitforvalidMsgs watches for, with the text shown once each
        /// arrives and while each is still awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatusMsgsElement = new List<StatusMessageElement>();

            // Waits for Identification View as proof that the identification and configuration
            // phase was reached.
            StatusMessageElement statusMessageElementCoil = new StatusMessageElement(MsgType.Identification_View, false, 1,
                                                                              MsgDecodedEnum.Neg);
            statusMessageElementCoil.strReceivedExpData = "Tester entered Identification and Configuration phase.";
            statusMessageElementCoil.strNotreceivedExpData =
                "Tester yet to enter Identification and Configuration phase, please adjust the coil !";
            lststatusMsgsElement.Add(statusMessageElementCoil);

            // Waits for the tester's Test_Frequency measurement, which the frequency, voltage and
            // gap checks all depend on.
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
