/*
 * Runs one MPP FSK-modulation test case on the tester and then grades the captured responses.
 * ExecuteTestcase drives the tester through coil placement and message capture, and stores the
 * captured messages in qIvalidationhelpers. ValidateTest must run after it, because it reads the
 * first stored entry. ValidateTest picks two phases from that capture, turns their device FSK
 * messages into eye data and hands the result to ValidateFSK_Parameters. That method builds an eye
 * diagram per response, checks frequency, level and timing limits, and adds per-response, Ntotal
 * and Npass results to the TestResultObject of testObj.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelroTra;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System.IO;

namespace QiDataModelTPR.MPPTestCases.Communication_Physical_Layer_requirements
{
    public class TD_1_9_5_MPP_PTX_PHY_FSK_MOD_TC1 : iTestCase
    {
        #region private_internal_&external_variables
        /// <summary>
        /// Tester link used by both execution and validation; set in the constructor and
        /// replaceable through ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be assigned through testCase before either ExecuteTestcase or ValidateTest runs,
        /// since both read its TestId and TestResultObject.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Capture store filled by ExecuteTestcase; created empty in the constructor so Add never
        /// meets a null list.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Gets the test case results
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set 
            { 
                testObj = value;
            }
        }
        /// <summary>
        /// Gets the wpt controller object
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }
        #endregion

        #region constructors_&_destructors
        /// <summary>
        /// A constructor to create an instance of TD_1_9_5_MPP_PTX_PHY_FSK_MOD_TC1
        /// </summary>
        public TD_1_9_5_MPP_PTX_PHY_FSK_MOD_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        /// <summary>
        /// Runs the capture sequence only when the case is selected. Service start and stop wrap it
        /// either way, so an unselected case still starts and stops the service but adds nothing to
        /// qIvalidationhelpers.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retvalue = false;
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil value goes to the test setup, the customer-coil placement prompt
                // and the stored helper, so changing it here changes all three.
                CoilType customercoil = CoilType.Large;
                ObjComm.startTestCase_MPP(6, customercoil, MPP_TestCase_Phase.ModulationCheck, true, true);
                // The test coil is placed before the customer coil; the prompts follow call order.
                ObjComm.Pol_UserInteractions(TestAction.PlaceTestCoil, CoilType.TestCoil1A, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCustomerCoil, customercoil, true, true, false);
                // Waits with the values 10 and 180 and the current iFWmsupdateCount, passing an
                // empty status message; the messages gathered are then read by Getupdatedmsgs.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0)); //customer CLD as 180
                // Each selected run appends one entry, but ValidateTest reads only index 0, so a
                // second run on the same instance does not change grading.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, customercoil));
            }
            ObjComm.Stop_Service(testCase.TestId, null);

            // Capture data is handed on through qIvalidationhelpers; the returned value stays
            // false.
            return retvalue;
        }
        /// <summary>
        /// Any exception, including the index error when qIvalidationhelpers is empty, is caught
        /// and logged instead of reaching the caller.
        /// </summary>
        public bool ValidateTest()
        {
            bool retvalue = false;
            try
            {
                // Step 1 records whether any FSK response could be formatted; its outcome decides
                // whether ValidateFSK_Parameters runs.
                QITestResult validateMPPResponse = new QITestResult("TD_1_9_5: Capture MPP-ACK Response Pattern", 1);
                QITestResult validatefskcapturelimit = new QITestResult("TD_1_9_5: Capture Other FSK Response Pattern", 2);
                QITestResult validateEyediagrams = new QITestResult("TD_1_9_5: Capture Eye Diagram", 3);
                QITestResult validateNPass = new QITestResult("TD_1_9_5: Evaluate Npass", 12);

                // Looks up a phase in the phase control of the first helper; null here ends
                // validation with step 1 as NotTested.
                QIPhaseControl nextPosNegPhase = ObjComm.obj_MPPhelper.Get360KhzExpectedphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.ChangedPhase_80kHz);
                if (nextPosNegPhase != null)
                {
                    // The Ping_Phase lookup is tied to the index of the phase found above, so both
                    // sample sets come from the same captured phase control.
                    QIPhaseControl pingphase = ObjComm.obj_MPPhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Ping_Phase, nextPosNegPhase.index);

                    if (pingphase != null)
                    {
                        // Each tuple holds the stop time of an immediately preceding analog
                        // message (0 when the previous message is not analog), then the response
                        // start and stop times and its message type.
                        List<(double, double, double, MsgType)> samples = new List<(double, double, double, MsgType)>();
                        // Starts at 1 because each entry looks back at xx - 1, so the first
                        // message of a phase is never sampled and a phase with fewer than two
                        // messages adds nothing. Only FSK messages not marked as tester messages
                        // are kept.
                        for (int xx = 1; xx < pingphase.qIMsgs.Count; xx++)
                        {
                            if (pingphase.qIMsgs[xx].msgCategory == MsgCategory.Fsk && !pingphase.qIMsgs[xx].IsTesterMsg)
                            {
                                double LastMsgStopTime = 0;
                                if (pingphase.qIMsgs[xx - 1].msgCategory == MsgCategory.Analog)
                                    LastMsgStopTime = pingphase.qIMsgs[xx - 1].dStopTime;

                                samples.Add((LastMsgStopTime, pingphase.qIMsgs[xx].dStartTime, pingphase.qIMsgs[xx].dStopTime, pingphase.qIMsgs[xx].msgType));
                            }
                        }
                        // Ping-phase samples come first in the list, then those of the later
                        // phase.
                        for (int xx = 1; xx < nextPosNegPhase.qIMsgs.Count; xx++)
                        {
                            if (nextPosNegPhase.qIMsgs[xx].msgCategory == MsgCategory.Fsk && !nextPosNegPhase.qIMsgs[xx].IsTesterMsg)
                            {
                                double LastMsgStopTime = 0;
                                if (nextPosNegPhase.qIMsgs[xx - 1].msgCategory == MsgCategory.Analog)
                                    LastMsgStopTime = nextPosNegPhase.qIMsgs[xx - 1].dStopTime;

                                samples.Add((LastMsgStopTime, nextPosNegPhase.qIMsgs[xx].dStartTime, nextPosNegPhase.qIMsgs[xx].dStopTime, nextPosNegPhase.qIMsgs[xx].msgType));
                            }
                        }

                        // An empty result is reported below as NotTested rather than as a failure.
                        List<FSKEyeData> result = m_ObjComm.m_StrmSrv.FormatFSKEyeDataMPP("", samples);

                        // The short test name is used in the debug file names and the eye plot
                        // module name.
                        string testenum = AppFrameWork.EnumHelper.GetTestCaseShortNameFromEnum(testObj.TestCaseEnum);
                        if (result.Count > 0)
                        {
                            validateMPPResponse.UpdateTestResult(TestResult.PASS);
                            validateMPPResponse.UpdateTestDesc("Captured MPP-ACK Response");
                            testObj.TestResultObject.AddTest(validateMPPResponse);
                            // Per-response, Ntotal and Npass results are added after step 1, in
                            // that order.
                            ValidateFSK_Parameters(result, testenum);
                        }
                        else
                        {
                            validateMPPResponse.UpdateTestResult(TestResult.NotTested);
                            validateMPPResponse.UpdateTestDesc("Tester unable to capture FSK Responses");
                            testObj.TestResultObject.AddTest(validateMPPResponse);
                        }
                    }
                    else
                    {
                        validateMPPResponse.UpdateTestResult(TestResult.NotTested);
                        validateMPPResponse.UpdateTestDesc("Tester unable to capture MPP-ACK Response");
                        testObj.TestResultObject.AddTest(validateMPPResponse);
                    }
                }
                else
                {
                    validateMPPResponse.UpdateTestResult(TestResult.NotTested);
                    validateMPPResponse.UpdateTestDesc("Tester unable to capture Neg phase Responses");
                    testObj.TestResultObject.AddTest(validateMPPResponse);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return retvalue;
        }
        /// <summary>
        /// Adds one result per response and then the Ntotal and Npass checks. A failed limit check
        /// is kept by the checks after it, so the value read after the checks is Passed only when
        /// every check passed.
        /// </summary>
        private void ValidateFSK_Parameters(List<FSKEyeData> idata, string tesenum)
        {

            // Created before the try so the catch can mark it; inside the loop it is replaced by
            // one result per response, all sharing step id 4.
            QITestResult subtest = new QITestResult("TD_1_9_5: Evaluate FSK parameters of response", 4);
            try
            {
                int NPass = 0;
                QITestResult validateCredibility = new QITestResult("TD_1_9_5: Verify Ntotal", 5);
                QITestResult validateNpass = new QITestResult("TD_1_9_5: Verify Npass", 6);

                // When this setting is on, each response's raw periods are also written to a CSV
                // file; the setting defaults to false.
                bool debug = FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.FSKPlotCaptureDebugMode, false);
                for (int index = 0; index < idata.Count; index++)
                {
                     subtest = new QITestResult(string.Format("TD_1_9_5: Evaluate {0} message",idata[index].PacketType), 4);
                    FSKEyeData temp = idata[index];
                    if (debug)
                    {
                        // One file per response index and test name, e.g. index 2 gives
                        // QiSignalCapture2_ followed by the short test name, so a rerun reuses the
                        // same file names.
                        string filefskName = FWAppObj.FWHost.AppDataFolder + @"SignalFiles\QiSignalCapture" + index.ToString() + "_" + tesenum + ".csv";
                        try
                        {
                            // Failures to delete or write are swallowed, so debug output never
                            // stops grading.
                            if (File.Exists(filefskName))
                            {
                                try
                                {
                                    File.Delete(filefskName);
                                }
                                catch { }
                            }
                            using (StreamWriter outputFile = new StreamWriter(filefskName))
                            {
                                // The first line is timeticks scaled by 1e-8, e.g. 250000000
                                // becomes 2.5, followed by one period per line.
                                string output = (temp.timeticks * (0.00000001)).ToString() + "\n";
                                output += string.Join<double>("\n", temp.Timeperiods);
                                outputFile.WriteLine(output);
                            }
                        }
                        catch (Exception)
                        {

                        }

                    }
                    // Wraps the period list as a signal whose full range 0..Count is one chunk,
                    // with the recorded max and min as its value limits, so the eye code can find
                    // edges.
                    QISignalLane lnane = new QISignalLane();
                    lnane.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
                    lnane.m_Signal.DataChunkBuffer = temp.Timeperiods.ToArray();
                    lnane.m_Signal.MaxValue = temp.MaxTimeperiod;
                    lnane.m_Signal.MinValue = temp.MinTimeperiod;
                    lnane.m_Signal.RecordLength = temp.Timeperiods.Count;
                    lnane.m_Signal.ChunkStartIndex = 0;
                    lnane.m_Signal.ChunkEndIndex = temp.Timeperiods.Count;
                    // Edge crossings are computed across the whole record between the stored max
                    // and min.
                    lnane.UpdateEdgeCrossings(lnane.m_Signal.MaxValue, lnane.m_Signal.MinValue, 0, lnane.m_Signal.RecordLength);
                    // Chunk bounds are set again after the edge update so the eye is built on the
                    // full record.
                    lnane.m_Signal.ChunkStartIndex = 0;
                    lnane.m_Signal.ChunkEndIndex = temp.Timeperiods.Count;
                    // The carrier value is the numeric value of FSKCycleMode; it also selects the
                    // timing limits further down, where 512 takes one branch and any other value
                    // the other.
                    int carrierfreq = (int)temp.FSKCycleMode;
                    EyeSignalDataFSK eye = new EyeSignalDataFSK(lnane, carrierfreq);
                    // Fewer than 7 decoded bits gives NotTested for this response, so it does not
                    // count toward NPass, though it still counts in Ntotal.
                    if (eye.BitList.Count >= 7)
                    {
                        // The middle level is halfway between max and min, e.g. max 3.0 and min
                        // 2.0 give threshold 0.5 and middle 2.5; it splits samples into high and
                        // low groups for both eye measurements.
                        double threshold = (lnane.m_Signal.MaxValue - lnane.m_Signal.MinValue) / 2.0;
                        double middle = lnane.m_Signal.MinValue + threshold;
                        List<double> Shi, Slow;
                        eye.Get_SHi_SLo_FSK(middle, out Shi, out Slow);
                        eye.VerticalEyeMeas = new EyeVerticalMeasurementsFSK(middle, Shi, Slow);

                        List<double> SHi1, SHi2, SLow1;
                        eye.Get_SLeft_SRight_FSK(middle, out SHi1, out SHi2, out SLow1);

                        eye.HorizontalEyeMeas = new EyeHorizontalMeasurementsFSK(carrierfreq, middle, SHi1, SHi2, SLow1);
                        double freqoflq = eye.VerticalEyeMeas.uHi_Inverse;


                        // The plot name is the test name plus a 1-based response number, e.g.
                        // index 0 plots as _1.
                        EYETestModule plotter = new EYETestModule(tesenum + string.Format("_{0}", index + 1));
                        plotter.PlotFSKEyeDiagram(eye, carrierfreq);
                        subtest.UpdateTestDesc(string.Format("Logged Frequency is {0}Khz, Limits : 359.46 ≤ fop ≤ 360.54", freqoflq));
                        // This first check assigns the result without looking at any earlier
                        // value, which starts the chain of checks for this response.
                        if (freqoflq >= 359.46 && freqoflq <= 360.54)
                            subtest.UpdateTestResult(TestResult.PASS);
                        else
                            subtest.UpdateTestResult(TestResult.FAIL);

                        double TimeLogic_0_1 = eye.VerticalEyeMeas.fop;
                        subtest.UpdateTestDesc(string.Format("Logged 1/µlo is {0}, Limits : 365.8 kHz ≤ (1/μlo) ≤ 367.0", TimeLogic_0_1));
                        if (TimeLogic_0_1 >= 365.8 && TimeLogic_0_1 <= 367.0 && subtest.TestResult != TestResult.FAIL)
                            subtest.UpdateTestResult(TestResult.PASS);
                        else
                            subtest.UpdateTestResult(TestResult.FAIL);

                        // The difference uLo minus uHi must fall between -58.9 and -38.4, e.g. uLo
                        // 100 and uHi 150 give -50 and pass.
                        double diffulo_uhi = (eye.VerticalEyeMeas.uLo - eye.VerticalEyeMeas.uHi);
                        subtest.UpdateTestDesc(string.Format("Logged (µlo-µhi) is {0}, Limits : -58.9 ≤ (μLO-μHI) ≤ -38.4", diffulo_uhi));
                        if (diffulo_uhi >= -58.9 && diffulo_uhi <= -38.4 && subtest.TestResult != TestResult.FAIL)
                            subtest.UpdateTestResult(TestResult.PASS);
                        else
                            subtest.UpdateTestResult(TestResult.FAIL);

                        double snr = eye.VerticalEyeMeas.SNR;
                        subtest.UpdateTestDesc(string.Format("Logged SNR is {0}, Limits : ≥ 15", snr));
                        if (snr >= 15 && subtest.TestResult != TestResult.FAIL)
                            subtest.UpdateTestResult(TestResult.PASS);
                        else
                            subtest.UpdateTestResult(TestResult.FAIL);
                        // Timing checks apply only to the three packet types listed; other
                        // responses are graded on the four level checks alone.
                        if (idata[index].PacketType == MsgType.ID_0_ADTT_PTx || idata[index].PacketType == MsgType.ID_0_MOD_PTx || idata[index].PacketType == MsgType.MODMore)
                        {
                            // The half-bit period is rounded to two decimals before comparison,
                            // e.g. 255.996 becomes 256.0.
                            double tOneStopClkconv = Math.Round(eye.HorizontalEyeMeas.HalfBitPeriod, 2);

                            // With carrier 512 the allowed span is 254 to 258; any other carrier
                            // uses 63 to 65.
                            if (carrierfreq == 512)
                            {
                                subtest.UpdateTestDesc(string.Format("Logged µt2-µt1 is {0}, Limits : 254 ≤ (μt2 - μt1) ≤ 258", tOneStopClkconv));
                                if (tOneStopClkconv >= 254 && tOneStopClkconv <= 258 && subtest.TestResult != TestResult.FAIL)
                                    subtest.UpdateTestResult(TestResult.PASS);
                                else
                                    subtest.UpdateTestResult(TestResult.FAIL);
                            }
                            else
                            {
                                subtest.UpdateTestDesc(string.Format("Logged µt2-µt1 is {0}, Limits : 63 ≤ (μt2 - μt1) ≤ 65", tOneStopClkconv));
                                if (tOneStopClkconv >= 63 && tOneStopClkconv <= 65 && subtest.TestResult != TestResult.FAIL)
                                    subtest.UpdateTestResult(TestResult.PASS);
                                else
                                    subtest.UpdateTestResult(TestResult.FAIL);
                            }


                            // Jitter is taken as sigma divided by bit period and rounded to two
                            // decimals; a NaN, such as zero divided by zero, is treated as 0 and
                            // so passes.
                            double sigmat1 = Math.Round((eye.HorizontalEyeMeas.Sigmat1 / eye.HorizontalEyeMeas.BitPeriod), 2);
                            if (double.IsNaN(sigmat1))
                                sigmat1 = 0;
                            subtest.UpdateTestDesc(string.Format("Logged σt1 is {0}, Limits : ≤ 2 cycles", sigmat1));
                            if (sigmat1 <= 2 && subtest.TestResult != TestResult.FAIL)
                                subtest.UpdateTestResult(TestResult.PASS);
                            else
                                subtest.UpdateTestResult(TestResult.FAIL);

                            // Graded the same way as σt1, with a NaN also counted as 0 before the
                            // comparison.
                            double sigmat2 = Math.Round((eye.HorizontalEyeMeas.Sigmat2 / eye.HorizontalEyeMeas.BitPeriod), 2);
                            subtest.UpdateTestDesc(string.Format("Logged σt2 is {0}, Limits : ≤ 2 Cycles", sigmat2));
                            if (double.IsNaN(sigmat2))
                                sigmat2 = 0;
                            if (sigmat2 <= 2 && subtest.TestResult != TestResult.FAIL)
                                subtest.UpdateTestResult(TestResult.PASS);
                            else
                                subtest.UpdateTestResult(TestResult.FAIL);
                        }
                        // A packet adds to NPass only when every limit check it ran passed.
                        if (subtest.TestResult == TestResult.PASS)
                        {
                            NPass++;
                            subtest.UpdateTestResult(TestResult.PASS);
                            subtest.UpdateTestDesc("MPPResponsePass = True");
                        }
                        else
                        {
                            subtest.UpdateTestResult(TestResult.FAIL);
                            subtest.UpdateTestDesc("MPPResponsePass = False");
                        }
                    }
                    else
                    {
                        subtest.UpdateTestResult(TestResult.NotTested);
                        subtest.UpdateTestDesc(string.Format("Unable to Plot Eye diagram, less number of bits received, Received Count:{0}",eye.BitList.Count));
                    }
                    testObj.TestResultObject.AddTest(subtest);
                }
                // Ntotal is the number of formatted responses, including those marked NotTested
                // for too few bits; at least 2 are needed.
                if (idata.Count >= 2)
                    validateCredibility.UpdateTestResult(TestResult.PASS);
                else
                    validateCredibility.UpdateTestResult(TestResult.FAIL);
                validateCredibility.UpdateTestDesc(string.Format("Ntotal Count: {0}, Limits [Ntotal ≥ 2]", idata.Count));
                testObj.TestResultObject.AddTest(validateCredibility);
                // Required passes are 95% of Ntotal rounded down but never fewer than 1, e.g.
                // Ntotal 10 needs 9, Ntotal 3 needs 2 and Ntotal 1 needs 1.
                if(NPass >= Math.Max(Math.Floor(idata.Count *0.95),1))
                    validateNpass.UpdateTestResult(TestResult.PASS);
                else
                    validateNpass.UpdateTestResult(TestResult.FAIL);
                validateNpass.UpdateTestDesc(string.Format("Npass Count: {0}, Limits [Npass ≥ max( floor(Ntotal * 95%), 1 )]", NPass));
                testObj.TestResultObject.AddTest(validateNpass);
            }
            catch (Exception ex)
            {
                // Marks whichever result subtest last referred to; when the failure happens inside
                // the loop, the Ntotal and Npass results are not added.
                subtest.UpdateTestResult(TestResult.NotTested);
                subtest.UpdateTestDesc("Tester failed to evaluate FSK parameters");
                testObj.TestResultObject.AddTest(subtest);

                // The exception text is logged with the test id for diagnosis.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateFSK_Parameters()" + ex);
            }
        }
        
    }
}
