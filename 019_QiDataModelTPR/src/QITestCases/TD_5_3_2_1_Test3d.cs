/*
 * Runs one automated transmitter compliance test with a TPR coil and then grades what it captured.
 * ExecuteTestcase starts the tester service, has the user remove every coil and place the TPR
 * coil, and waits for the status messages built by AddStatusMsgs. It then stores the captured
 * messages in qIvalidationhelpers. ValidateTest reads that list afterwards, so it must run after
 * ExecuteTestcase. ValidateSubtest finds the digital ping, takes the operating frequency from a
 * start-transmitting or received-power assertion, and averages a measured signal to check the
 * rectified voltage against a 3 V to 9 V band.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// ExecuteTestcase only captures data. All pass, fail and inconclusive results are set by
    /// ValidateTest and ValidateSubtest, which read the list filled during capture.
    /// </summary>
    public class TD_5_3_2_1_Test3d : iTestCase
    {
        //Transmitter testcase object to store meta data.
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        /// <summary>
        /// ObjComm and m_ObjComm share one backing field, and the methods below use both names for
        /// the same object.
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return this.m_ObjComm; } set { m_ObjComm = value; } }
        QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        //Consists of QIvalidationHelp Object associated with each FW Command messges sent. For e.g. : WPC Setup : QIMsg (all messages in descending order...etc..) and QIAssertion Msg(all assertions in descending order).
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// ExecuteTestcase adds one entry per run that reaches the add. Validation reads only
        /// element 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        
        public TD_5_3_2_1_Test3d()
        {
            // The comm configuration is fetched once per instance with the flag false, and every
            // tester call in this class goes through it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public  bool ExecuteTestcase()
        {
            bool bcheck = false;

            try
            {
           
                // The matching Stop_Service sits after the try/catch, so it runs even when an
                // exception is caught.
                ObjComm.Start_Service(testObj.TestId, null, false, 223);
                if(testCase.TestResultObject.m_IsSelected==true)
                {
                    string userprompt = "Monitor Picoscope application for Rectified Voltage and Operating Frequency excatly after 40ms of BSUT Digital Ping.," +
                        Environment.NewLine + "Update Measured values." + Environment.NewLine;
                    string testcasename = "Update Measured Rectified Voltage values ";
                    double dmeasuredtime = 0, dmeasuredvalue = 0;
                    double dtempmeasureFreq = -1;
                    if (testCase.TestResultObject.m_IsSelected == true)
                    {
                        // The coil sequence is fixed: remove all coils, wait 500, place the TPR
                        // coil, then wait up to the two-minute delay for the status messages from
                        // AddStatusMsgs.
                        ObjComm.StartTestCase(6, 1, CoilType.TPR_Coil);
                        ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.All, true);
                        ObjComm.WaitFor(500, null, false, ObjComm.iFWmsupdateCount);
                        ObjComm.Pol_UserInteractions(TestAction.Put, CoilType.TPR_Coil, true);
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // If no StartTransmitting_7 assertion is found from index 0 of the stream,
                        // the user is asked to reseat the coil. The code waits only once more and
                        // does not check again.
                        if (m_ObjComm.objhelper.GetFrequencymsg(m_ObjComm.m_StrmSrv.FWAserMsgList, 0, out dtempmeasureFreq, MsgType.StartTransmitting_7) == null)
                        {
                            FWAppObj.FWHost.ShowMessage("Please remove the coil and wait for 5 sec and Place the coil then click OK.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        }
                        
                        // A skip only marks the result SKIPPED. The capture is still stored below,
                        // so ValidateTest sees a non-empty list and turns SKIPPED into
                        // InconclusiveImplementation.
                        if (QiDataResultsModel.CommonHelper.IsSkip_testCase==true)
                        {
                            testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                            testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                        }
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.TPR_Coil));
                    }
                    ObjComm.WaitFor(500);
                }
                
            }
            catch (Exception ex)
            {
// Exceptions are logged with the test id and not rethrown, so capture problems surface only as an
// empty or partial list during validation.
FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HostAPI, testCase.TestId + " -> ExecuteTestcase () :  _ " + ex);
            }
            
            ObjComm.Stop_Service(testObj.TestId);
            return bcheck;
        }

        public bool ValidateTest()
        {
            bool bSelectTestObj = false;
            // An empty list means ExecuteTestcase stopped before storing a capture, and the result
            // becomes InconclusiveManual.
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult qITestResult = testCase.TestResultObject;
                // This assigns the property directly instead of calling UpdateTestResult, unlike
                // the other branches.
                if (qITestResult.TestResult == TestResult.SKIPPED)
                    qITestResult.TestResult = TestResult.InconclusiveImplementation;
                else
                { 
                // Only the first capture is validated, using the coil type stored in that helper.
                ValidateSubtest(qITestResult, qIvalidationhelpers[0], qIvalidationhelpers[0].coilType_TPR);
                // Update QITest result object of testcase, based on end result.
                testCase.TestResultObject.UpdateTestResult(qITestResult.TestResult);
                }
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.InconclusiveManual);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

            }

            return bSelectTestObj;
        }

        #region SubTest validation
        /// <summary>
        ///  Measures the transmitter operating frequency and the rectified voltage after the digital ping.
        /// </summary>
        /// <param name="coilType"></param> :  Rx Coil Type to test
        /// <returns> Validation status</returns>
        public bool ValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool bvalidatestatus = false;
            try
            {

                // Create a custom Test Result object for Subtest 1b
                QITestResult qITest_FOp = new QITestResult(testName: "5.3.2.1_Test3d : Measure F(op) of AC signal ", indentLevel: 1);
                // The V(r) result carries the coil type in its name and sits one indent level
                // below the F(op) result.
                QITestResult qITest_Vr = new QITestResult(testName: "5.3.2.1_Test3d : Measure V(r) of DC signal #" + coilType.ToString(), indentLevel: 2);
                // Filtering the Subscribed Messages from the storage container based on messages logged as per testcase flow.
                List<QIMsg> qIMsgs = QIpacketcollector.qIMsgs;
                List<AssersionMsg> assersionMsgs = QIpacketcollector.FWassersionMsgs;



                //Operating Frequency


                QIMsg breakmessage = ObjComm.objhelper.GetQImessage(qIMsgs, true, MsgType.DigitalPing_65, MsgCategory.TestCommand, 0, 0);
                // The DigitalPing_65 test command anchors the search. Without it, only an
                // inconclusive F(op) result is added.
                if (breakmessage != null)
                {
                    double dmeasuredFreq = -1, dmeasuredVr = -1;
                    AssersionMsg TxMsg = null;
                    double dstarttime = -1;
                    // This start-transmitting assertion after the ping index is only a fallback.
                    // The loop below replaces it with the strongest received-power packet when one
                    // exists.
                    TxMsg = m_ObjComm.objhelper.GetFrequencymsg(assersionMsgs, breakmessage.iMsgInd, out dstarttime, MsgType.StartTransmitting_7);
                    // This reads from qIvalidationhelpers[0] rather than from the
                    // QIpacketcollector parameter. The two are the same when ValidateTest is the
                    // caller.
                    List<AssersionMsg> RxPacket = qIvalidationhelpers[0].FWassersionMsgs.FindAll(x => x.msgType == MsgType.ReceivedPowerPkt_1);
                    List<Tuple<double, double, AssersionMsg>> tuples = new List<Tuple<double, double, AssersionMsg>>();
                    for(int k=0;k< RxPacket.Count;k++)
                    {
                        if (RxPacket[k].msgType == MsgType.ReceivedPowerPkt_1)
                        {
                            // Each power packet is scored by a very short average (window 0.0001)
                            // taken at its start time.
                            double temp = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, RxPacket[k].dStartTime, 0.0001, "");
                            tuples.Add(new Tuple<double, double, AssersionMsg>(temp, RxPacket[k].dStartTime, RxPacket[k]));
                        }
                    }
                    Tuple<double, double, AssersionMsg> Maxab = null;
                    // dmaxvalue starts at 0, so only positive averages can be chosen, and the
                    // strict > keeps the earliest of equal values. For example, averages 4.2, 5.1,
                    // 5.1 select the second packet.
                    double dmaxvalue = 0; int maxab_index = 0;
                    for (int n = 0; n < tuples.Count; n++)
                    {
                        if (tuples[n].Item1 > dmaxvalue)
                        {
                            Maxab = tuples[n];
                            dmaxvalue = tuples[n].Item1;
                            TxMsg = tuples[n].Item3;
                        }
                    }
                    // When no packet scored above 0, the voltage is sampled instead at the
                    // start-transmitting assertion's time.
                    if(Maxab==null && TxMsg != null)
                    {
                        double temp = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, TxMsg.dStartTime, 0.0001, "");
                        Maxab = new Tuple<double, double, AssersionMsg>(temp, TxMsg.dStartTime, TxMsg);
                    }
                    // With no frequency assertion at all, F(op) is inconclusive and the method
                    // returns before any V(r) result is added.
                    if (TxMsg == null)
                    {
                        qITest_FOp.UpdateTestResult(TestResult.InconclusiveManual);
                        qITest_FOp.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(qITest_FOp);
                        return false;

                    }
                    dmeasuredFreq = TxMsg.F_operatingFreq_kHz;
                    if (dmeasuredFreq == -1)
                    {
                        qITest_FOp.UpdateTestResult(TestResult.InconclusiveManual);
                        qITest_FOp.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(qITest_FOp);
                        return false;
                    }
                    // Both limits are exclusive. A reading equal to the table's minimum or maximum
                    // for the current transmitter type fails.
                    if ((dmeasuredFreq > ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue) && (dmeasuredFreq < ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue))
                        qITest_FOp.UpdateTestResult(TestResult.PASS);
                    else
                        qITest_FOp.UpdateTestResult(TestResult.FAIL);
                    // The "###.##" format rounds to two decimals, so 127.456 prints as "127.46".
                    qITest_FOp.UpdateTestDesc("Transmitter Operating Frequency is : " + dmeasuredFreq.ToString("###.##") + "kHz, Limit[" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue.ToString() + " kHz ~" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue.ToString() + " kHz]. Measured at " + StaticHelpers.FormatTime(TxMsg.dStartTime, Units.SECONDS));
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Operating Frequency", TxMsg.dStartTime.ToString(), dmeasuredFreq.ToString(), Measurement_Unit.KHz, "K"));
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_FOp, TxMsg.GlobalPktIndex, TxMsg.dStartTime, TxMsg.dStopTime);
                    qITestResult.AddTest(qITest_FOp);



                    //Rectified voltage
                    if (Maxab != null)
                    {
                        // Starts at -1 and is overwritten by the 0.01-window average at the chosen
                        // maximum's time.
                        double tempvr = -1;
                        // The voltage is averaged from the time of the maximum found above, so the
                        // reported "Measured at" time matches where the voltage was sampled.
                        tempvr = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, Maxab.Item2, 0.01, "");

                        // Only the TPR coil gets a verdict. For any other coil type, V(r) is added
                        // later without a result or measurement being set.
                        if (coilType == CoilType.TPR_Coil)
                        {
                            // The pass band is inclusive: 9.0 passes and 9.01 fails.
                            if (tempvr < 3 || tempvr > 9)
                            {
                                qITest_Vr.UpdateTestResult(TestResult.FAIL);
                                qITest_Vr.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(tempvr, Units.SECONDS, 3) + "Measured at " + StaticHelpers.FormatTime(TxMsg.dStartTime, Units.SECONDS));
                            }
                            else
                            { 
                                qITest_Vr.UpdateTestResult(TestResult.PASS);
                            qITest_Vr.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(tempvr, Units.SECONDS, 3) + "Measured at " + StaticHelpers.FormatTime(TxMsg.dStartTime, Units.SECONDS));
                            }
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", TxMsg.dStartTime.ToString(), tempvr.ToString(), Measurement_Unit.Volt, "None"));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_Vr, TxMsg.GlobalPktIndex, TxMsg.dStartTime, TxMsg.dStopTime);
                        }
                    }
                    // V(r) is added whenever the frequency path completed, even if Maxab was null
                    // and no voltage was evaluated.
                    qITestResult.AddTest(qITest_Vr);

                }
                
                else
                {
                    // Reached when no digital ping was captured. No V(r) entry is added in this
                    // case.
                    qITest_FOp.UpdateTestResult(TestResult.InconclusiveManual);
                    qITest_FOp.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.");
                    qITestResult.AddTest(qITest_FOp);
                }

            }
            catch (Exception ex)
            {
                // Any exception is logged with the coil type. The method then returns false, the
                // same value as on every other path that reaches the end.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HostAPI, testCase.TestId + " -> ValidateSubtest () : " + coilType.ToString() + " _ " + ex);
            }
            return bvalidatestatus;
        }

        /// <summary>
        /// Returns the averaged value 40 ms after the first DigitalPing_65 that is directly
        /// followed by a ReceivedSignalStrengthPkt_66 lasting long enough. It returns -1 with time
        /// 0 when no such pair exists.
        /// </summary>
        private double dValidateRectifiedVoltage(List<QIMsg> qIMsgs, out double dmeasuredTime)
        {
            double dfindingMeasuredVR = -1;
            dmeasuredTime = 0;
            // The bound Count-1 keeps i+1 inside the list, and an empty list skips the loop
            // entirely.
            for (int i = 0; i < qIMsgs.Count-1; i++)
            {
                if (qIMsgs[i].msgType == MsgType.DigitalPing_65)
                {
                    if ((i + 1) < qIMsgs.Count)
                    {
                        if (qIMsgs[i + 1].msgType == MsgType.ReceivedSignalStrengthPkt_66)
                        {
                            double ddiff = qIMsgs[i + 1].dStopTime - qIMsgs[i].dStartTime;
                            // The gap runs from the ping's start to the signal-strength packet's
                            // stop. For example, a ping starting at 1.000 s and stopping at 1.010
                            // s, with the packet stopping at 1.050 s, gives 0.050 ≥ 0.042, so
                            // sampling happens at 1.050 s.
                            if (ddiff >= 0.042)
                            {
                                dfindingMeasuredVR = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qIMsgs[i].dStopTime + 0.04, 0.001, "");
                                dmeasuredTime = qIMsgs[i].dStopTime + 0.04;
                                break;
                            }
                        }
                    }
                }
            }
            return dfindingMeasuredVR;
        }
        #endregion
        /// <summary>
        /// Builds the wait condition for both waitforvalidMsgs calls in ExecuteTestcase. It
        /// contains a single element, for received power packets decoded as TxFreq.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // The two strings set below are the texts shown while the wait has or has not yet seen
            // the measured frequency.
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.ReceivedPowerPkt_1, true, 3, msgDecodedEnum: MsgDecodedEnum.TxFreq);
            statusMessageElement.strReceivedExpData = "Tester measured Operating Frequency.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to measure Operating Frequency, please adjust the coil !";
            statusMessageElements.Add(statusMessageElement);
            return new StatusMessage(statusMessageElements, 3);
        }
    }
}
