/*
 * Runs one extended-power-profile tester case. It drives the tester through a capture, then grades
 * the captured packets and the sampled voltage and timing traces into eight numbered sub-results.
 * ExecuteTestcase starts the service, waits for the status sequence built by AddStatusMsgs_1 and
 * stores the capture as a QIvalidationhelper. ValidateTest later hands the first stored capture to
 * ValidateSubtestEPP2, which derives a first load from the negotiated packet and locates the
 * first-load and 2400 ohm switch records. It then checks the control-error count, the 20 V and 16
 * V rectified-voltage limits and the switch time. Both public entry points return false in every
 * path, so outcomes travel only through the TestResultObject and the measurement list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using SQLiteORM;
using AppFrameWork;
using LordeLix;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// Keeps the tester link, the case record and the captures between ExecuteTestcase and
    /// ValidateTest, so both must run on the same instance and in that order.
    /// </summary>
    public class TD_5_4_11_Test_PTX_POW_OVP_EPP2 :iTestCase
    {
        #region public & private properties

        /// <summary>
        /// Tester link filled by the constructor; the tester calls and packet helpers below reach
        /// it either directly or through ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Case record whose TestResultObject and m_MeasurementObj receive every outcome; it must
        /// be set through testCase before either entry point runs, since both dereference it.
        /// </summary>
        private TestCaseDetails testObj = null;
 
        /// <summary>
        /// Captures stored by ExecuteTestcase, one per selected Extended run; nothing here clears
        /// the list, and ValidateTest reads only index 0 and treats an empty list as a missing
        /// capture.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// First load in ohms shown by the status sequence. It starts as
        /// QIHelper.PotentialPowerValue and is replaced only inside ValidateSubtestEPP2, which runs
        /// after the capture, so the sequence built during a first ExecuteTestcase carries the
        /// starting value.
        /// </summary>
        private double FirstLoad_Status_Msg = QIHelper.PotentialPowerValue;
        #endregion
        public TD_5_4_11_Test_PTX_POW_OVP_EPP2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Only the Extended profile is driven. Any other profile is marked PASS as not applicable
        /// and adds no capture, which ValidateTest then leaves as PASS. The tester steps run only
        /// when the case is selected, but once the service has started Stop_Service runs either
        /// way.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bStatus = false;
            if (QIHelper._dutProfile == DutProfile.Extended)
            {
                ObjComm.Start_Service(this.testCase.TestId, null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.StartTestCase(41, 1, CoilType.None, true, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.MP1A, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.PlaceOrRemove, CoilType.None, true, true, false);
                    // Blocks until the tester reports the four-step status sequence or the
                    // five-minute limit passes; the messages gathered are then read once and
                    // stored as the capture.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_1());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.None));

                }
                ObjComm.Stop_Service(this.testCase.TestId, null, false);
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test Case is not applicable to Base Power Profile BSUT.");
            }
            return bStatus;
        }
        /// <summary>
        /// A FAIL already on the record is downgraded to InformationalFail without grading the
        /// capture; otherwise the first capture is graded. With no capture, any result other than
        /// PASS becomes Error, which keeps the not-applicable PASS intact.
        /// </summary>
        public bool ValidateTest()
        {
            bool bStatus = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testobj = testCase.TestResultObject;
                    if (testobj.TestResult == TestResult.FAIL)
                    {
                        testobj.TestResult = TestResult.InformationalFail;
                      
                    }
                    else
                    {
                        ValidateSubtestEPP2(testobj, qIvalidationhelpers[0]);
                    }
                }
                else
                {
                    if (testCase.TestResultObject.TestResult != TestResult.PASS)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }
                }
            }
            catch (Exception ex)
            {

                // Exceptions from grading are only logged, so sub-results added before the throw
                // stay on the record and no error result is set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return bStatus;
        }
        #region New Implementations TPR

        /// <summary>
        /// Each sub-result is added only when its step is reached. A failed step adds an Error
        /// result and skips every later step, so the sub-results on the record show how far grading
        /// got. Results 2 and 4 to 8 are all reached only when both load switch records were found.
        /// </summary>
        public bool ValidateSubtestEPP2(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bStatus = false;
            
            QITestResult powerTransferResult = new QITestResult("TD_5_4_11 : Verify Power Transfer Phase", 1);
            QITestResult msgResult = new QITestResult("TD_5_4_11 : Verify control error packets ", 2);
            QITestResult setTestResult = new QITestResult("TD_5_4_11 : set TPR to First load", 3);
            QITestResult rectVoltageResult = new QITestResult("TD_5_4_11 : Monitor Rectfied Voltage through out the execution", 4);
            QITestResult setTestResult2400 = new QITestResult("TD_5_4_11 : set TPR to 2.4K ohm Load", 5);
            QITestResult rectVoltageResult2400 = new QITestResult("TD_5_4_11 : Monitor Rectfied Voltage After switching load", 6);
            QITestResult TimingResult2400 = new QITestResult("TD_5_4_11 : Measure timing between the Loads", 7);
            QITestResult RectifiedVoltageResult2400 = new QITestResult("TD_5_4_11 : Measure Rectified voltage before and after the 2.4K ohm load", 8);

            #region Capture phase test result and add
            // Without a power transfer phase holding control-error messages nothing else can be
            // located, so the only result added is an Error on sub-result 1.
            QIPhaseControl newQIphase = m_ObjComm.objhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 10, MsgType.CcMsg);
            if (newQIphase != null)
            {
                powerTransferResult.UpdateTestResult(TestResult.PASS);
                testobj.AddTest(powerTransferResult, true);

                double AssignedLoad = QIHelper.PotentialPowerValue;
                // The negotiated value is read from a NegPowerPacket in the selection phase found
                // before the power transfer phase's index; if either is missing, AssignedLoad
                // keeps PotentialPowerValue.
                QIPhaseControl selectionPhase = m_ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Selection_Phase,
                    newQIphase.index);
                if (selectionPhase != null)
                {
                    QIMsg packet = selectionPhase.qIMsgs.Find(x => x.msgType == MsgType.NegPowerPacket);
                    if (packet != null)
                    {
                        AssignedLoad = ObjComm.objhelper.GetQIdecodedElement(packet.iMsgElements, MsgDecodedEnum.VRECT).DecodedVal;

                    }
                }
                // Converts the decoded value into ohms as 100 divided by it, with 11 ohms as the
                // floor. A value of 5 gives 100/5 = 20 ohms, while 12 gives 8.33, which is below
                // 11 and is raised to 11. A decoded 0 gives positive infinity in double
                // arithmetic, which is not below 11 and goes to the helper as is.
                if (100 / AssignedLoad < 11)
                    AssignedLoad = 11;
                else
                    AssignedLoad = ObjComm.objhelper.getUptoNvaluesInDouble(100 / AssignedLoad,3);
                // Only AddStatusMsgs_1 calls made after this point see the derived load.
                FirstLoad_Status_Msg = AssignedLoad;
                // Searches the firmware assertion records for an exact switch to the first load,
                // passing -1 as the last argument; the 2400 ohm search below passes the first load
                // there instead.
                var FirstLoadMsg1 = ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, AssignedLoad, EloadMode.Exact, -1);
                if (FirstLoadMsg1 != null)
                {
                    setTestResult.UpdateTestDesc("TPR_MP1A switched its load to " + AssignedLoad.ToString() + " ohm.");
                    setTestResult.UpdateTestResult(TestResult.PASS);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(setTestResult, FirstLoadMsg1.GlobalPktIndex, FirstLoadMsg1.dStartTime, FirstLoadMsg1.dStopTime);
                    testobj.AddTest(setTestResult, true);

                    var FirstLoadMsg2400 = ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, 2400, EloadMode.Exact, AssignedLoad);
                    if(FirstLoadMsg2400!= null)
                    {
                        setTestResult2400.UpdateTestDesc("TPR_MP1A switched its load to 2.4K ohm, Observed at " + StaticHelpers.FormatTime(FirstLoadMsg2400.dStartTime, Units.MicroUnit));
                        setTestResult2400.UpdateTestResult(TestResult.PASS);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(setTestResult2400, FirstLoadMsg2400.GlobalPktIndex, FirstLoadMsg2400.dStartTime, FirstLoadMsg2400.dStopTime);
                        this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance",
                      FirstLoadMsg2400.dStartTime.ToString(), "2400", Measurement_Unit.Ohm, "None"));
                        testobj.AddTest(setTestResult2400, true);

                        double rectVoltage2400 = 0;
                        // Keeps control-error packets that start strictly between the two switch
                        // records and lie in the power transfer phase. The loop re-checks the same
                        // time window, so only the NmFlag test changes the count.
                        List<QIMsg> similar = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(QiPktData.qIMsgs, MsgType.Control_Error);
                        similar = similar.FindAll(x => x.dStartTime < FirstLoadMsg2400.dStartTime);
                        similar = similar.FindAll(x => x.dStartTime > FirstLoadMsg1.dStartTime);
                        similar = similar.FindAll(x => x.phaseType == Phase_Type.Power_transfer_Phase);
                        int ControlErrorCount = 0;
                        foreach (QIMsg item in similar)
                        {
                            if (item.dStartTime > FirstLoadMsg1.dStartTime && item.dStartTime < FirstLoadMsg2400.dStartTime)
                            {
                                QIMsgElement decodedItem = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.NmFlag);
                                // Counts packets whose decoded NmFlag value is exactly 1, 0 or -1;
                                // any other value, such as 2, is not counted.
                                if (decodedItem.DecodedVal == 1.00 || decodedItem.DecodedVal == 0.00 || decodedItem.DecodedVal == -1)
                                {
                                    ControlErrorCount++;
                                }
                            }
                        }
                        // Ten or more counted packets pass. similar.First() and similar.Last() are
                        // reached only here, where the list cannot be empty, and the mapped range
                        // spans the first to the last packet kept.
                        if (ControlErrorCount >= 10)
                        {

                            msgResult.UpdateTestResult(TestResult.PASS);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(msgResult, similar.First().GlobalPktIndex, similar.First().dStartTime, similar.Last().dStartTime);
                        }
                        else
                        {
                            msgResult.UpdateTestResult(TestResult.Error);

                        }
                        msgResult.UpdateTestDesc("Tester sent " + ControlErrorCount.ToString() + " CE's with -1,0 and 1 CE values before applying 2.4K ohm.");
                        testobj.AddTest(msgResult, true);
                        if (FirstLoadMsg1 != null)
                        {
                            double ts = 0;
                            // Walks the kept packets in list order, averaging source 2 over 0.1
                            // starting 0.010 after each packet starts. It stops at the first
                            // reading above 20 V, which marks the result NA and records that
                            // reading.
                            foreach (QIMsg item in similar)
                            {
                                if (item.dStartTime > FirstLoadMsg1.dStartTime)
                                {
                                    rectVoltage2400 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, item.dStartTime + 0.010, 0.1);
                                    if (rectVoltage2400 > 20)
                                    {
                                        ts = item.dStartTime + 0.010;
                                        rectVoltageResult.UpdateTestDesc("Load voltage exceeded 20V measured Vr is " + StaticHelpers.FormatVolt(rectVoltage2400, Units.MicroUnit, 3) + " at " + StaticHelpers.FormatTime(item.dStartTime + 0.010, Units.MicroUnit));
                                        rectVoltageResult.UpdateTestResult(TestResult.NA);
                                        ModuleHelperTPR.Map_TestResult_Timing(rectVoltageResult, ts, ts);
                                        this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage",
                                        ts.ToString(), rectVoltage2400.ToString(), Measurement_Unit.Volt, "None"));
                                        testobj.AddTest(rectVoltageResult, true);
                                        break;
                                    }
                                }
                            }
                            // Unless the scan marked it NA, the result passes. ts stays 0, and the
                            // recorded voltage is the last sample taken, or 0 when no packet was
                            // kept.
                            if (rectVoltageResult.TestResult != TestResult.NA)
                            {
                                rectVoltageResult.UpdateTestResult(TestResult.PASS);
                                rectVoltageResult.UpdateTestDesc("Load voltage does not exceed 20V through out the test.");
                                ModuleHelperTPR.Map_TestResult_Timing(rectVoltageResult, ts, ts);
                                this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage",
                       ts.ToString(), rectVoltage2400.ToString(), Measurement_Unit.Volt, "None"));
                                testobj.AddTest(rectVoltageResult, true);
                            }
                        }
                        // Resets the voltage so the 16 V scan starts from 0 rather than from the
                        // last 20 V sample.
                        rectVoltage2400 = 0;
                        if (FirstLoadMsg2400 != null)
                        {
                            foreach (QIMsg item in ObjComm.objhelper.GetListOfSimilarPacketsinPhase(QiPktData.qIMsgs, MsgType.Control_Error))
                            {
                                // Ignores the first 0.5 after the 2.4 kΩ switch starts. All
                                // control-error packets in the capture are scanned, so packets
                                // after the switch are checked against the 16 V limit.
                                if (item.dStartTime > FirstLoadMsg2400.dStartTime + 0.5)
                                {
                                    rectVoltage2400 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, item.dStartTime + 0.010, 0.1);
                                    if (rectVoltage2400 > 16)
                                    {
                                        rectVoltageResult2400.UpdateTestDesc("Load voltage exceeded 16V measured Vr is " + StaticHelpers.FormatVolt(rectVoltage2400, Units.MicroUnit, 3) + " at " + StaticHelpers.FormatTime(item.dStartTime + 0.010, Units.MicroUnit));

                                        ModuleHelperTPR.Map_TestResult_Index_Timing(rectVoltageResult2400, item.GlobalPktIndex, item.dStartTime + 0.010, item.dStartTime + 0.010);
                                        this.testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage",
                        (item.dStartTime + 0.010).ToString(), rectVoltage2400.ToString(), Measurement_Unit.Volt, "None"));
                                        rectVoltageResult2400.UpdateTestResult(TestResult.NA);
                                        break;
                                    }
                                }
                            }
                            // Unlike the 20 V check, this result is added after the scan in both
                            // cases.
                            if (rectVoltageResult2400.TestResult != TestResult.NA)
                            {
                                rectVoltageResult2400.UpdateTestResult(TestResult.PASS);
                                rectVoltageResult2400.UpdateTestDesc("Load voltage does not exceed 16V in between packets after switching load to 2.4K ohm.");

                            }
                            testobj.AddTest(rectVoltageResult2400, true);
                        }
                        //time between Loads
                        double timeResult = FirstLoadMsg2400.dStartTime - FirstLoadMsg1.dStopTime;
                        // The graded time runs from the 2400 ohm record's start to the time of the
                        // clock tick that GetClockTickForValue finds with source 3 near that
                        // start.
                        var TickCount = FWAppObj.FWHost.RTDataManager.GetClockTickForValue(3, FirstLoadMsg2400.dStartTime, 0.1, 0.02);
                       double dtime= FWAppObj.FWHost.RTDataManager.GetTimeForTicks(TickCount);
                        timeResult = dtime - FirstLoadMsg2400.dStartTime;
                        // Passes at 1 ms or less: a tick 0.0006 after the record start gives 0.6
                        // ms and PASS, while 0.0015 gives Error.
                        if (timeResult <= 0.001)
                            TimingResult2400.UpdateTestResult(TestResult.PASS);
                        else
                            TimingResult2400.UpdateTestResult(TestResult.Error);
                        TimingResult2400.UpdateTestDesc("Tester Took " + StaticHelpers.FormatTime(timeResult, Units.MicroUnit) + " to switch from " + AssignedLoad.ToString() + " ohm to 2.4K ohm. Limit [ < 1ms ]");

                        // The mapped range is given as the 2400 ohm start first and the first
                        // load's stop second, in that order.
                        ModuleHelperTPR.Map_TestResult_Timing(TimingResult2400, FirstLoadMsg2400.dStartTime, FirstLoadMsg1.dStopTime);
                        testobj.AddTest(TimingResult2400, true);

                        double voltageatV1 = 0;
                        double voltageatV2 = 0;
                        // V1 and V2 are averages over 0.1 taken one second before and one second
                        // after the 2400 ohm record starts; the result is always PASS and only
                        // reports them.
                        voltageatV1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, (FirstLoadMsg2400.dStartTime - 1), 0.1);
                        voltageatV2 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, (FirstLoadMsg2400.dStartTime + 1), 0.1);
                        RectifiedVoltageResult2400.UpdateTestResult(TestResult.PASS);
                        RectifiedVoltageResult2400.UpdateTestDesc("Measured V1 and V2 are " + StaticHelpers.FormatVolt(voltageatV1, Units.MicroUnit, 3) + " and " + StaticHelpers.FormatVolt(voltageatV2, Units.MicroUnit, 3) + " 1Sec before and after switching to 2.4K ohm");

                        ModuleHelperTPR.Map_TestResult_Timing(RectifiedVoltageResult2400, (FirstLoadMsg2400.dStartTime - 1), (FirstLoadMsg2400.dStartTime + 1));
                        testobj.AddTest(RectifiedVoltageResult2400, true);



                    }
                    else
                    {
                        // With no 2400 ohm record, only results 1 and 3 precede this Error.
                        setTestResult2400.UpdateTestResult(TestResult.Error);
                        setTestResult2400.UpdateTestDesc("Tester failed to apply to 2.4K ohm.verify setup and re-run.");
                        testobj.AddTest(setTestResult2400, true);
                    }

                
              
                }
                else
                {
                    // With no first-load record, the description reports the derived load, so the
                    // value that was searched for is visible.
                    setTestResult.UpdateTestResult(TestResult.Error);
                    setTestResult.UpdateTestDesc("Tester failed to apply  " + AssignedLoad.ToString() + " ohm.verify setup and re-run.");
                    testobj.AddTest(setTestResult, true);
                }
            }
            else
            {
                powerTransferResult.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with expected messages, Verify the setup and re-run again");
                powerTransferResult.UpdateTestResult(TestResult.Error);
                testobj.AddTest(powerTransferResult, true);
            }
            #endregion
            return bStatus;
        }
        /// <summary>
        /// Builds the four-step sequence waited on by ExecuteTestcase: control errors seen, the
        /// first load drawn, the 2400 ohm load drawn, then control errors again. The StatusMessage
        /// is built with the count 4, matching the four elements.
        /// </summary>
        public StatusMessage AddStatusMsgs_1()
        {
            List<StatusMessageElement> statusmsgs = new List<StatusMessageElement>();
            StatusMessageElement statusmsgelem2 = new StatusMessageElement(MsgType.Control_Error, false, 1,MsgDecodedEnum.ALLdataAvailable);
            statusmsgelem2.strReceivedExpData = "Tester established Communication with BSUT.";
            statusmsgelem2.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusmsgs.Add(statusmsgelem2);

            StatusMessageElement statusmsgelem3 = new StatusMessageElement(MsgType.CCwithRect, true, 2,MsgDecodedEnum.ALLdataAvailable);
            statusmsgelem3.EloadinOhms = FirstLoad_Status_Msg;
            // The ##.# format drops a zero fraction and keeps one decimal otherwise: 11 shows as
            // 11 and 16.667 as 16.7.
            statusmsgelem3.strReceivedExpData = "Tester draws Load of " + FirstLoad_Status_Msg.ToString("##.#") + " ohm.";
            statusmsgs.Add(statusmsgelem3);

            StatusMessageElement statusmsgelem23 = new StatusMessageElement(MsgType.CCwithRect, true, 3,MsgDecodedEnum.ALLdataAvailable);
            statusmsgelem23.EloadinOhms = 2400;
            statusmsgelem23.strReceivedExpData = "Tester draws Load of 2400 ohm.";
            statusmsgs.Add(statusmsgelem23);

            StatusMessageElement statusmsgelem4 = new StatusMessageElement(MsgType.Control_Error, false, 4,MsgDecodedEnum.ALLdataAvailable);
            statusmsgelem4.strReceivedExpData = "Tester established Communication with BSUT after Load.";
            statusmsgelem4.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusmsgs.Add(statusmsgelem4);

            StatusMessage statusmsg = new StatusMessage(statusmsgs, 4);
            return statusmsg;
        }
        #endregion
    }
}
