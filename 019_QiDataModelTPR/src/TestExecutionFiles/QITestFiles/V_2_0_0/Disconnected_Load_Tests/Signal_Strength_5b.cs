/*
 * Runs and scores a disconnected-load signal strength test with the TPR_USB_Q1_1_3_M107 coil type
 * and passes 4 as the first StartTestCase_V_1_3 argument. In every other step it matches the M50
 * variant. ExecuteTestcase walks the tester through identification/configuration and power
 * transfer, waits for the messages from AddStatusMsgs, and appends the capture to
 * qIvalidationhelpers as a QIvalidationhelper. ValidateTest uses the first helper to find a power
 * phase and the ping phase before it. It then records up to four subtests: start timing, operating
 * frequency, rectified voltage, and the delay from the ping-phase data packet to the frequency
 * message. Without a prior ExecuteTestcase the list is empty and the result becomes INCOMPLETE.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Runtime.Remoting.Contexts;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Threading;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Disconnected_Load_Tests
{
    public class Signal_Strength_5b : TCExecutionAbstract
    {
        /// <summary>
        /// Exceptions from any step are caught and logged to the debug logger with the test id
        /// rather than rethrown.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bReturn = false;
            try
            {


                #region Tpr_TestCase_TPR_39_Steps

                // Opens the communication service for this test id; Stop_Service with the same id
                // ends it.
                ObjComm.Start_Service(testCase.TestId.ToString());

                if (testCase.TestResultObject.m_IsSelected)
                {
                    string strActual = "Monitor Picoscope application for Rectified Voltage and Operating Frequency exactly after 10ms of Signal Strength Packet.," + Environment.NewLine + "Update Measured values.";
                    string strexpectedvalue = "Update Measured Rectified Voltage values ";
                    double oper_freq = 0;
                    double rect_Volt = 0;
                    double stopbit = 0;


                    

                    // Coil type for this variant; it is passed to every tester call below and
                    // stored in the validation helper.
                    CoilType ctype = CoilType.TPR_USB_Q1_1_3_M107;

  
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        // Starts the tester sequence with the argument 4, as given, and the M107
                        // coil type.
                        ObjComm.StartTestCase_V_1_3(4, ctype);
                        ObjComm.Pol_UserInteractions(TestAction.Identification_ConfigurationPhase_QCOM, ctype);
                        ObjComm.Pol_UserInteractions(TestAction.PowerTransferPhase_QCOM, ctype);
                        // Waits for the AddStatusMsgs messages within the numeric limits 10 and
                        // 30, starting from the framework's current update count.
                        ObjComm.waitforvalidMsgs(10, 30, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Stores the captured messages; the no-argument ValidateTest reads element
                        // 0 of this list.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Disconnected_Load, ctype));
                    }
                }

                #endregion

                ObjComm.Stop_Service(testCase.TestId.ToString());

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + "-> ExecuteTestcase()" + ex);
            }

            return bReturn;
        }

        /// <summary>
        /// Runs the overload on the test's result object if a capture exists. Otherwise it sets
        /// INCOMPLETE, unless the result is already BSUTPresent.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bReturn = false;

            if (qIvalidationhelpers.Count > 0)
            {
                bReturn = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Reapplies the result object's current TestResult after the overload has added
                // its subtests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.BSUTPresent)
            {
                // Reached only when nothing was captured and the result is not BSUTPresent.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return bReturn;
        }


        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper, double dOpepFeq = -1 , double dRectVolt = -1)
        {
            bool bReturn = false;
            try
            {

                #region Tpr_TestCase_TPR_39_Verifications


                // Subtests 1–4 are built first; each is added to qITest only on a path that
                // evaluates it.
                QITestResult tch21test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T_start ", 1);

                QITestResult tch21test2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure F(op) of AC signal ", 2);

                QITestResult tch21test3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure V(r) of DC signal ", 3);

  

                QITestResult tch21test4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measurement of Frequency packet", 4);


                QIMsg SScommPkt = null;

                // Finds a power-phase control for these arguments; a null result leads to subtest
                // 1 being added as INCOMPLETE and no other checks.
                AppFrameWork.QIPhaseControl qIPhase2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.plPowerphase, 0, 2, MsgType.NAK);

                if (qIPhase2 != null)
                {
                    // Looks back from the power phase's index for a ping phase; a null result adds
                    // only subtest 2, as INCOMPLETE.
                    QIPhaseControl qIPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.plPingphase, qIPhase2.index);
                    if (qIPhase != null)
                    {
                        AssersionMsg assersionMsg = null;
                        // First data packet of the ping phase. Its message index starts the
                        // frequency search and its stop time is the reference for subtest 4.
                        SScommPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.DATA_PKT, 1);
                        QIMsg EndPowerTransfer_Tgt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase2, MsgType.END_PT_IC_Hdr, 1);

                        // 18 / 1000.0 yields 0.018 s and 1.0 / 1000.0 yields 0.001 s because the
                        // divisors are doubles.
                        ObjComm.objhelper.validateTimingbetweenMsgs(tch21test1, SScommPkt, EndPowerTransfer_Tgt, 18 / 1000.0, true, 1.0 / 1000.0, false);
                        ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(tch21test1, qIPhase2, new List<MsgType> { MsgType.END_PT_IC_Hdr, MsgType.Identification }, 18, false);
                        qITest.AddTest(tch21test1, true);



                        double dTimealignedwithFreqPacket = -1;

                        double dFrequency = -1;

                        // Searches the framework messages from the data packet's index for
                        // End_of_message_MSG. A null result makes subtest 2 INCOMPLETE and returns
                        // before subtests 3 and 4 are added.
                        assersionMsg = ObjComm.objhelper.GetFrequencymsg(qIvalidationhelper.FWassersionMsgs, SScommPkt.iMsgInd, out dTimealignedwithFreqPacket, MsgType.End_of_message_MSG);
                        if (assersionMsg == null)
                        {
                            tch21test2.UpdateTestResult(TestResult.INCOMPLETE);
                            tch21test2.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                            qITest.AddTest(tch21test2, true);
                            return false;
                        }

                        dFrequency = assersionMsg.F_operatingFreq_kHz;

                        // -1 means no measured frequency and gets the same INCOMPLETE handling. A
                        // value of 0 or any other negative value skips subtest 2 without
                        // returning.
                        if (dFrequency == -1)
                        {
                            tch21test2.UpdateTestResult(TestResult.INCOMPLETE);
                            tch21test2.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                            qITest.AddTest(tch21test2, true);
                            return false;
                        }
                        if (dFrequency > 0)
                        {


                            // Inclusive range: 205 kHz passes, 205.1 kHz fails.
                            if (dFrequency >= 87 && dFrequency <= 205)
                                tch21test2.UpdateTestResult(TestResult.PASS);
                            else
                                tch21test2.UpdateTestResult(TestResult.FAIL);

                            // "###.##" gives at most two decimals, for example 98.765 becomes
                            // "98.77".
                            tch21test2.UpdateTestDesc("Transmitter Operating Frequency is : " + dFrequency.ToString("###.##") + "kHz, Limit[ 87 kHz ~ 205 kHz]. Measured at " + StaticHelpers.FormatTime(assersionMsg.dStartTime));
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.meas_Fop, assersionMsg?.dStartTime.ToString(), dFrequency, Measurement_Unit.num, Measurement_Unit_Prefix.k));
                            qITest.AddTest(tch21test2, true);
                        }


                   
                        // Averages over a 100 µs span (100 / 1000000.0 s) from the frequency
                        // message's start; the argument 2 is passed as given.
                        double dAverageRectVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, assersionMsg.dStartTime, 100 / 1000000.0);

                        // Outside 3–9 V fails; for example, 9.2 V fails and 5 V passes.
                        if (dAverageRectVoltage < 3 || dAverageRectVoltage > 9)
                        {
                            tch21test3.UpdateTestResult(TestResult.FAIL);
                            tch21test3.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(dAverageRectVoltage) + " Measured at " + StaticHelpers.FormatTime(assersionMsg.dStartTime));
                        }
                        else
                        {
                            tch21test3.UpdateTestResult(TestResult.PASS);
                            tch21test3.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(dAverageRectVoltage) + " Measured at " + StaticHelpers.FormatTime(assersionMsg.dStartTime));
                        }

                        // Attaches the frequency message's packet index and start/stop times to
                        // subtest 3.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tch21test3, assersionMsg.GlobalPktIndex, assersionMsg.dStartTime, assersionMsg.dStopTime);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.meas_V_rect, assersionMsg?.dStartTime.ToString(), dAverageRectVoltage, Measurement_Unit.Volt, Measurement_Unit_Prefix.None));
                        qITest.AddTest(tch21test3, true);

                        QIMsg startBit = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.DATA_PKT, 1);

                        // Seconds between the data packet's stop bit and the frequency message's
                        // start.
                        double dtimediff  = assersionMsg.dStartTime - SScommPkt.dStopTime;

                        // Pass window is 0.009–0.011 s inclusive; a 0.0085 s delay fails and a
                        // 0.0100 s delay passes.
                        if (dtimediff >= 9.0 / 1000 && dtimediff <= 11.0 / 1000)
                            tch21test4.UpdateTestResult(TestResult.PASS);
                        else
                            tch21test4.UpdateTestResult(TestResult.FAIL);
                        tch21test4.UpdateTestDesc("Tester sent Freq packet at " + StaticHelpers.FormatTime(dtimediff) + " after stop bit of SS packet at " + StaticHelpers.FormatTime(SScommPkt.dStopTime));
                        qITest.AddTest(tch21test4, true);

                    }
                    else
                    {
                        tch21test2.UpdateTestResult(TestResult.INCOMPLETE);
                        tch21test2.UpdateTestDesc("BSUT not entered into Ping phase, verify setup and re-run");
                        qITest.AddTest(tch21test2, true);
                    }

                }
                else
                {
                    tch21test1.UpdateTestResult(TestResult.INCOMPLETE);
                    tch21test1.UpdateTestDesc("BSUT not entered into Identification and Configuration phase, verify setup and re-run");
                    qITest.AddTest(tch21test1, true);
                }
                #endregion

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + " -> ValidateTest() " + ex);
            }

            return bReturn;
        }


        /// <summary>
        /// Builds the wait list for waitforvalidMsgs: each element pairs a message type with
        /// received and not-received texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            // Identification/configuration header entry, flag false, count 1.
            StatusMessageElement e1 = new StatusMessageElement(MsgType.END_PT_IC_Hdr, false, 1, MsgDecodedEnum.Compliance_Checks);
            e1.strReceivedExpData = "Tester entered Identification and Configuration phase.";
            e1.strNotreceivedExpData = "Tester yet to enter Identification and Configuration phase, please adjust the coil !";
            statusMessageElements.Add(e1);

            // Frequency message entry, flag true, count 1; ValidateTest later searches for this
            // same type.
            StatusMessageElement e2 = new StatusMessageElement(MsgType.End_of_message_MSG, true, 1, MsgDecodedEnum.Compliance_Checks);
            e2.strReceivedExpData = "Tester measured Operating Frequency.";
            e2.strNotreceivedExpData = "Tester yet to measure Operating Frequency, please adjust the coil !";
            statusMessageElements.Add(e2);


            // Wraps the two elements, passing 2 as the second constructor argument.
            return new StatusMessage(statusMessageElements, 2);


        }
    }
}
