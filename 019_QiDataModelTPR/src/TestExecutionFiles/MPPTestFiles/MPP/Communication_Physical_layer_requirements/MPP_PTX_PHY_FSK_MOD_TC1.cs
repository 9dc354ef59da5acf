/*
 * Runs an MPP test in two steps that share the captured message list. ExecuteTestcase starts the
 * service, starts a negotiation-phase MPP test case with the cellphone coil, drives the user
 * interactions, waits for messages and stores them in a validation helper. ValidateTest then reads
 * `qIvalidationhelpers[0]`, so it depends on ExecuteTestcase having captured data first. It finds
 * the negotiation phase and the init-period phase before it, collects device FSK responses from
 * both, and formats them as eye data. ValidateFSK_Parameters keeps four packet types, builds an
 * eye from each packet's time periods, checks the measurements against fixed limits, and adds
 * per-packet, Ntotal and Npass results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;
using AppFrameWork;
using TelroTra;
using QiDataModelTPR;
using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements
{
    /// <summary>
    /// Test case built on TCExecutionAbstract; the `qIvalidationhelpers` list filled during
    /// execution is the only data passed from execution to validation.
    /// </summary>
    public class MPP_PTX_PHY_FSK_MOD_TC1 : TCExecutionAbstract
    {


        /// <summary>
        /// Performs no checks before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always reports that prevalidation succeeded, so it never blocks the run.
        /// </summary>
        public override bool PreValidationCheck()
        {
           
            return true;
        }


        /// <summary>
        /// Executes Testcase.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool _returnval = false;
            // The service is started before the selection check and stopped below in either case,
            // so every start is paired with a stop.
            ObjComm.Start_Service(testCase.TestId);
            // When the test is not selected, nothing is captured and no helper is added, so
            // validation has no entry at index 0 to read.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType _cellphone = CoilType.Cellphone;
                // Starts the MPP test case in the negotiation phase with the cellphone coil, which
                // is the same coil recorded in the helper below.
                ObjComm.startTestCase_MPP(6, _cellphone, MPP_TestCase_Phase.Negotiation_Phase);
                ObjComm.Pol_UserInteractions(TestAction.POP, CoilType.Coil1);
                ObjComm.Pol_UserInteractions(TestAction.RemoveReplace, _cellphone);
                // Blocks until the wait condition is met or ends, with the current update count
                // passed as the starting point.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);
                // The captured messages and coil are wrapped into the single helper that
                // ValidateTest and ValidateFSK_Parameters later read at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), cellphone: _cellphone));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return _returnval;
        }


        /// <summary>
        /// Validates testcase result.
        /// </summary>
        public override bool ValidateTest()
        {
            bool _returnval = false;
            // Any exception in this block is only logged; if it happens before a branch adds the
            // main result, no result is recorded for this step.
            try
            {
                // Of the results created here, only this main result is added to the test result
                // object by ValidateTest; each branch below sets it to PASS or Indeterminate.
                QITestResult objMainResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Capture MPP-ACK Response Pattern",1);
                QITestResult objOtherResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Capture Other FSK Response Pattern",2);
                // evaluate subtest 1
                QITestResult objEyeCaptureResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Capture Eye Diagram", 3);
                QITestResult objNpassResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Evaluate Npass", 12);
                // Looks up the negotiation phase in the captured phase control; null means no
                // negotiation phase was seen, and the final else reports it as indeterminate.
                var expectmsgs = ObjComm.obj_MPPhelper.Get360KhzExpectedphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase);
                if (expectmsgs != null)
                {
                    // Searches backwards from the negotiation phase's index for the earlier
                    // init-period phase, which holds the responses collected by the first loop.
                    var FSKphase = ObjComm.obj_MPPhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.InitPeriodStart, expectmsgs.index);
                    if (FSKphase != null)
                    {
                        // Format data
                        List<(double, double,double, MsgType)> data_raw = new List<(double, double,double, MsgType)>();

                        //ACK and NAK Responses
                        for (int jx = 1; jx < FSKphase.qIMsgs.Count; jx++)
                            if (FSKphase.qIMsgs[jx].msgCategory == MsgCategory.FSK_RESPONSE && !FSKphase.qIMsgs[jx].IsTesterMsg)
                            {
                                // The loop starts at index 1 because each response looks back one
                                // message. If that earlier message is a command, its stop time
                                // becomes the lead-in time, otherwise 0.0 is used; e.g. a command
                                // ending at 1.20 followed by a response from 1.25 to 1.30 yields
                                // (1.20, 1.25, 1.30, type).
                                var mindtime = 0.0;
                                if (FSKphase.qIMsgs[jx - 1].msgCategory == MsgCategory.COMMAND)
                                    mindtime = FSKphase.qIMsgs[jx - 1].dStopTime;
                                data_raw.Add((mindtime, FSKphase.qIMsgs[jx].dStartTime, FSKphase.qIMsgs[jx].dStopTime, FSKphase.qIMsgs[jx].msgType));
                            }
                            
                        //Other Responses
                         for (int jx = 1; jx < expectmsgs.qIMsgs.Count; jx++)
                         {
                            // Same collection as the first loop, but over the negotiation phase's
                            // own messages. The responses are appended after the init-period ones,
                            // so the list keeps phase order.
                            if (expectmsgs.qIMsgs[jx].msgCategory == MsgCategory.FSK_RESPONSE && !expectmsgs.qIMsgs[jx].IsTesterMsg)
                            {
                                var mindtime = 0.0;
                                if (expectmsgs.qIMsgs[jx - 1].msgCategory == MsgCategory.COMMAND)
                                    mindtime = expectmsgs.qIMsgs[jx - 1].dStopTime;
                                data_raw.Add((mindtime, expectmsgs.qIMsgs[jx].dStartTime, expectmsgs.qIMsgs[jx].dStopTime, expectmsgs.qIMsgs[jx].msgType));
                            }
                         }
                        // Turns the timing tuples into FSK eye data records;
                        // ValidateFSK_Parameters treats each record as one packet.
                        var data = ObjComm.m_StrmSrv.FormatFSKEyeDataMPP("", data_raw);
                        // The short test name is used to build the CSV file names and eye module
                        // names during parameter validation.
                        string modifiedname = EnumHelper.GetTestCaseShortNameFromEnum((Enum)this.testCase.TestCaseEnum);
                        // Capturing at least one formatted response is enough to pass the main
                        // result. The FSK limits themselves are judged in separate results added
                        // by ValidateFSK_Parameters.
                        if (data.Count > 0)
                        {
                            objMainResult.UpdateTestResult(TestResult.PASS);
                            objMainResult.UpdateTestDesc("Captured MPP-ACK Response");
                            testCase.TestResultObject.AddTest(objMainResult);
                        
                            ValidateFSK_Parameters(data, modifiedname);
                        }
                        else
                        {
                            // No formatted eye data, so the FSK parameters are not evaluated at
                            // all.
                            objMainResult.UpdateTestResult(TestResult.Indeterminate_NoStatement);
                            objMainResult.UpdateTestDesc("Tester unable to capture FSK Responses");
                            testCase.TestResultObject.AddTest(objMainResult);
                        }
                    }
                    else
                    {
                        // The negotiation phase exists but no earlier init-period phase was found
                        // before it.
                        objMainResult.UpdateTestResult(TestResult.Indeterminate_NoStatement);
                        objMainResult.UpdateTestDesc("Tester unable to capture MPP-ACK Response");
                        testCase.TestResultObject.AddTest(objMainResult);
                    }

                }
                else
                {
                    // No negotiation phase was found, so neither response source can be read.
                    objMainResult.UpdateTestResult(TestResult.Indeterminate_NoStatement);
                    objMainResult.UpdateTestDesc("Tester unable to capture Neg phase Responses");
                    testCase.TestResultObject.AddTest(objMainResult);
                }

              
            }
            catch (Exception ex)
            {
                // Log message
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, (testCase.TestId + " --> ValidateSubtest()" + ex));
            }

            return _returnval;
        }

        /// <summary>
        /// Keeps only MPP_ACK, FSK4_1, FSK4_2 and FSK16_3 packets in their original order; other
        /// packet types are dropped, and the result is empty if none match.
        /// </summary>
        public List<TelroTra.FSKEyeData> updatePacket(List<TelroTra.FSKEyeData> eyedata)
        {
            List<TelroTra.FSKEyeData> updateddata = new List<TelroTra.FSKEyeData>();
            updateddata = eyedata.FindAll(x => x.PacketType == TelroTra.FSK_MPP_PacketTypes.MPP_ACK || x.PacketType == TelroTra.FSK_MPP_PacketTypes.FSK4_1 || x.PacketType == TelroTra.FSK_MPP_PacketTypes.FSK4_2 || x.PacketType == TelroTra.FSK_MPP_PacketTypes.FSK16_3);
            return updateddata;
        }

        /// <summary>
        /// Returns false without reading either argument; the subtests of this case are evaluated
        /// in ValidateFSK_Parameters instead.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool _returnval = false;
            return _returnval;
        }

        /// <summary>
        /// Evaluates each filtered packet's eye and adds one result per packet, then adds Ntotal
        /// and Npass results counted from the FSK4/FSK16 packets only.
        /// </summary>
        private void ValidateFSK_Parameters(List<TelroTra.FSKEyeData> idata_Raw, string tesenum)
        {
            // Declared outside the try so the catch can still report it; it is replaced for each
            // packet, so the catch reports whichever result was current.
            QITestResult subTestobj = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Evaluate FSK parameters of response", 4);
           
            try
            {
                int npasscount = 0;
                QITestResult objNtotal = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Ntotal", 5);
               
                QITestResult objNpass = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Npass", 6);
                // check generate eye plot
                bool bsavedata = FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.ReferenceDeviceEnable, false);
                // update for packet structure
                List<TelroTra.FSKEyeData> idata = updatePacket(idata_Raw);
                // Takes the captured messages whose start time is strictly after the first
                // packet's timestamp and before the last packet's timestamp plus 0.01. For
                // example, packets at 2.00 and 2.50 select starts in the open range (2.00, 2.51).
                var qimsg = qIvalidationhelpers[0].qIMsgs.FindAll(x => x.dStartTime> idata.FirstOrDefault().dtimestamp  &&  x.dStartTime < idata.LastOrDefault().dtimestamp + 0.01);
                // Counts the FSK4/FSK16 packets that reach the phase checks; this count becomes
                // Ntotal.
                int tempcount = 0;
                for (int ix = 0; ix < idata.Count; ix++)
                {
                    // Each packet gets its own result, titled from the packet type's description.
                    subTestobj = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Evaluate " + EnumHelper.GetEnumDescription(idata[ix].PacketType, true) + " message", 4);
                    var tempFskData = idata[ix];
                    // Pairs the packet with the first windowed message of the same type; when none
                    // matches, the mapping update after AddTest is skipped.
                    var mappedmsg = qimsg?.Find(x => x.msgType == tempFskData.PacketType);
                    if (bsavedata)
                    {
                        // Only when the reference-device setting is on, one CSV is written per
                        // packet, e.g. index 0 and short name X give "QiSignalCapture0_X.csv"
                        // under SignalFiles.
                        string filePath = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\" + ("QiSignalCapture") + ix.ToString() + "_" + tesenum + ".csv";
                        try
                        {
                            if (File.Exists(filePath))

                            {
                                try
                                {
                                    // A failed delete is ignored, and any failure while writing is
                                    // also swallowed, so file output never affects the verdict.
                                    File.Delete(filePath);

                                }
                                catch (Exception)
                                {
                                }
                            }
                            using (StreamWriter outputFile = new StreamWriter(filePath))
                            {
                                // The first line is `timeticks` scaled by 1e-8 (250000000 gives
                                // 2.5), followed by one time period per line.
                                var data = (tempFskData.timeticks * 1e-8).ToString() + "\n";
                                data += string.Join("\n",tempFskData.Timeperiods);
                                outputFile.WriteLine(data);
                            }

                        }
                        catch (Exception ex)
                        {
                        }
                    }

                    //check eye dimensions

                    QISignalLane _qiSignalLaneTD = new QISignalLane();
                    // A signal object is filled with the packet's time periods as samples, with
                    // min and max taken from the packet rather than computed here.
                    _qiSignalLaneTD.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
                    _qiSignalLaneTD.m_Signal.DataChunkBuffer = tempFskData.Timeperiods.ToArray();
                    _qiSignalLaneTD.m_Signal.MaxValue = tempFskData.MaxTimeperiod;
                    _qiSignalLaneTD.m_Signal.MinValue = tempFskData.MinTimeperiod;
                    _qiSignalLaneTD.m_Signal.RecordLength = tempFskData.Timeperiods.Count;
                    _qiSignalLaneTD.m_Signal.ChunkStartIndex = 0;
                    _qiSignalLaneTD.m_Signal.ChunkEndIndex = tempFskData.Timeperiods.Count;
                    // Edge crossings are computed over the whole record, using the packet's max
                    // and min as the levels.
                    _qiSignalLaneTD.UpdateEdgeCrossings(_qiSignalLaneTD.m_Signal.MaxValue, _qiSignalLaneTD.m_Signal.MinValue, 0, _qiSignalLaneTD.m_Signal.RecordLength);
                    // The chunk range is set again after the edge-crossing update, so the eye data
                    // built next covers the full record.
                    _qiSignalLaneTD.m_Signal.ChunkStartIndex = 0;
                    _qiSignalLaneTD.m_Signal.ChunkEndIndex = tempFskData.Timeperiods.Count;
                    // The cycle mode as an integer drives both eye construction and the phase
                    // limits; 512 selects the 254–258 cycle window below.
                    var fskmode = (int)tempFskData.FSKCycleMode;
                    EyeSignalDataFSK _eyeSignalDataTD = new EyeSignalDataFSK(_qiSignalLaneTD, fskmode);

                    // With fewer than 7 bits, no measurements are taken and no plot is drawn, and
                    // the packet is reported as indeterminate with the bit count.
                    if (_eyeSignalDataTD.BitList.Count >= 7)
                    {
                        // This is the spread between the largest and smallest time period, not a
                        // voltage despite the name.
                        double _TdVoltagePulseHeightVolts = (_qiSignalLaneTD.m_Signal.MaxValue - _qiSignalLaneTD.m_Signal.MinValue);

                        // The midpoint of that range is used as the threshold, e.g. min 2.70 and
                        // max 2.80 give a height of 0.10 and a center of 2.75.
                        double _yCenterVolts = (_qiSignalLaneTD.m_Signal.MinValue + (_TdVoltagePulseHeightVolts / 2));

                        // create s hi and slo strings and make them in to measurements

                        List<double> _xHi,_xLo;
                        // Samples are split into high and low sets around the center, and the
                        // vertical measurements (uHi, uLo, fop, SNR) are derived from them.
                        _eyeSignalDataTD.Get_SHi_SLo_FSK(_yCenterVolts, out _xHi, out _xLo);
                        _eyeSignalDataTD.VerticalEyeMeas = new EyeVerticalMeasurementsFSK(_yCenterVolts, _xHi, _xLo);

                        // create s left and s right strings and make them in to measurements
                        List<double> earliest, second,third;
                        // Three crossing lists around the center feed the horizontal measurements,
                        // which supply the half-bit period and the two sigmas.
                        _eyeSignalDataTD.Get_SLeft_SRight_FSK(_yCenterVolts, out earliest, out second, out third);
                        _eyeSignalDataTD.HorizontalEyeMeas = new EyeHorizontalMeasurementsFSK(fskmode,_yCenterVolts, earliest, second, third);

                        double uHI = _eyeSignalDataTD.VerticalEyeMeas.uHi_Inverse;


                        // The module name is the short test name plus the 1-based packet index,
                        // e.g. "X_1" for the first packet.
                        EYETestModule eYETestModule_TD = new EYETestModule(tesenum + string.Format("_{0}", ix + 1));

                        eYETestModule_TD.PlotFSKEyeDiagram(_eyeSignalDataTD, fskmode);
                        
                        //frequency Limits
                        subTestobj.UpdateTestDesc(string.Format("Logged Frequency is {0}kHz, {1}", uHI, "Limits : 359.46kHz ≤ fop ≤ 360.54kHz"));
                        // Both limits are inclusive; 359.46 passes, while 359.45 fails.
                        if (uHI >= 359.46 && uHI <= 360.54)
                            subTestobj.UpdateTestResult(TestResult.PASS);
                        else
                            subTestobj.UpdateTestResult(TestResult.FAIL);

                        //1/ulo limits
                        var onebylo = _eyeSignalDataTD.VerticalEyeMeas.fop;
                        // The value checked as 1/µlo is read from the `fop` property and must lie
                        // in 365.8–367.0 inclusive.
                        subTestobj.UpdateTestDesc(string.Format("Logged 1/µlo is {0}kHz, {1}", onebylo, "Limits : 365.8kHz ≤ (1/μlo) ≤ 367.0kHz"));
                        if (onebylo >= 365.8 && onebylo <= 367.0)
                            subTestobj.UpdateTestResult(TestResult.PASS);
                        else
                            subTestobj.UpdateTestResult(TestResult.FAIL);

                        //ulo-uhi
                        var ululohiDiff = _eyeSignalDataTD.VerticalEyeMeas.uLo - _eyeSignalDataTD.VerticalEyeMeas.uHi;
                        // The difference uLo − uHi must fall between these bounds inclusive, e.g.
                        // −45 passes and −30 fails.
                        var lowerlimit = -58.9;
                        var upperlimit = -38.4;
                        subTestobj.UpdateTestDesc(string.Format("Logged (µlo-µhi) is {0}ns, {1}", ululohiDiff, "Limits : " + lowerlimit + "ns ≤ (μLO-μHI) ≤ " + upperlimit + "ns"));
                        if (ululohiDiff >= lowerlimit && ululohiDiff <= upperlimit)
                            subTestobj.UpdateTestResult(TestResult.PASS);
                        else
                            subTestobj.UpdateTestResult(TestResult.FAIL);


                        // SNR must be at least 15; exactly 15 passes.
                        var snr = _eyeSignalDataTD.VerticalEyeMeas.SNR;
                        subTestobj.UpdateTestDesc(string.Format("Logged SNR is {0} dB, {1}", snr, "Limits : ≥ 15 dB"));
                        if (snr >= 15)
                            subTestobj.UpdateTestResult(TestResult.PASS);
                        else
                            subTestobj.UpdateTestResult(TestResult.FAIL);

                       
                        //phase calculation
                        if (idata[ix].PacketType == FSK_MPP_PacketTypes.FSK4_1 || idata[ix].PacketType == FSK_MPP_PacketTypes.FSK4_2 || idata[ix].PacketType == FSK_MPP_PacketTypes.FSK16_3)
                        {
                            //(ET_MPP-080-V1.5 - 06 - 232)
                            //Ntotal = Ntotal + 1
                            //phasecheck for FSk4/16
                            tempcount++;
                            // Rounded to two decimals before the check, so 255.996 becomes 256.0
                            // and passes the 512-mode window, while other modes must fall in
                            // 63–65.
                            var  phasecheck = Math.Round(_eyeSignalDataTD.HorizontalEyeMeas.HalfBitPeriod, 2);
                            if (fskmode == 512) {
                                subTestobj.UpdateTestDesc(string.Format("Logged µt2-µt1 is {0} cycles, {1}", phasecheck, "Limits : 254 cycles ≤ (μt2 - μt1) ≤ 258 cycles"));
                                if (phasecheck >= 254 && phasecheck <= 258)
                                    subTestobj.UpdateTestResult(TestResult.PASS);
                                else
                                    subTestobj.UpdateTestResult(TestResult.FAIL);
                            }
                            else {
                                subTestobj.UpdateTestDesc(string.Format("Logged µt2-µt1 is {0} cycles, {1}", phasecheck, "Limits : 63 cycles ≤ (μt2 - μt1) ≤ 65 cycles"));
                                if (phasecheck >= 63 && phasecheck <= 65)
                                    subTestobj.UpdateTestResult(TestResult.PASS);
                                else
                                    subTestobj.UpdateTestResult(TestResult.FAIL);
                            }
                            // A NaN sigma is replaced with 0 and therefore passes the ≤ 2 limit.
                            var sigmat1 = Math.Round(_eyeSignalDataTD.HorizontalEyeMeas.Sigmat1, 5);
                            if (double.IsNaN(sigmat1))
                                sigmat1 = 0.0; 
                            subTestobj.UpdateTestDesc(string.Format("Logged σt1 is {0} cycles, {1}", sigmat1, "Limits : ≤ 2 cycles"));
                            if (sigmat1 <= 2)
                                subTestobj.UpdateTestResult(TestResult.PASS);
                            else
                                subTestobj.UpdateTestResult(TestResult.FAIL);
                            // The description is written before the NaN replacement, so it can
                            // show NaN while the check below compares 0.
                            var sigmat2 = Math.Round(_eyeSignalDataTD.HorizontalEyeMeas.Sigmat2, 5);
                            subTestobj.UpdateTestDesc(string.Format("Logged σt2 is {0} cycles, {1}", sigmat2, "Limits : ≤ 2 Cycles"));
                            if (double.IsNaN(sigmat2))
                                sigmat2 = 0.0; 
                            if (sigmat2 <= 2)
                                subTestobj.UpdateTestResult(TestResult.PASS);
                            else
                                subTestobj.UpdateTestResult(TestResult.FAIL);
                        }
                        

                        // MPP_ACK packets can pass here but are not counted, so Npass and Ntotal
                        // both count only FSK4/FSK16 packets.
                        if (subTestobj.TestResult == TestResult.PASS)
                        {
                            if(idata[ix].PacketType != FSK_MPP_PacketTypes.MPP_ACK)
                              npasscount++;   
                            subTestobj.UpdateTestResult(TestResult.PASS);
                            subTestobj.UpdateTestDesc("MPPResponsePass = True");
                        }
                        else
                        {
                            subTestobj.UpdateTestResult(TestResult.FAIL);
                            subTestobj.UpdateTestDesc("MPPResponsePass = False");
                        }
                    }
                    else
                    {
                        subTestobj.UpdateTestResult(TestResult.Indeterminate_NoStatement);
                        subTestobj.UpdateTestDesc("Unable to Plot Eye diagram, less number of bits received, Received Count:" + _eyeSignalDataTD.BitList.Count);
                    }
                    // Every packet's result is added, including indeterminate ones, before the
                    // optional mapping to the matched message.
                    testCase.TestResultObject.AddTest(subTestobj);
                    if (mappedmsg != null)
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTestobj, mappedmsg);
                }
                var Ntotalvalue = tempcount;
                // At least two FSK4/FSK16 packets must have reached the phase checks.
                if (Ntotalvalue >= 2)
                objNtotal.UpdateTestResult(TestResult.PASS);
                else
                objNtotal.UpdateTestResult(TestResult.FAIL);
                   
                objNtotal.UpdateTestDesc(string.Format("Ntotal Count: {0}, Limits [Ntotal ≥ 2]", Ntotalvalue));

               
                 testCase.TestResultObject.AddTest(objNtotal);
                // Required passes are max(floor(0.95 × Ntotal), 1). For example, Ntotal 3 needs 2,
                // Ntotal 20 needs 19, and Ntotal 0 still needs 1, so Npass fails.
                if (npasscount >= Math.Max(Math.Floor(Ntotalvalue * 0.95),1))
                    objNpass.UpdateTestResult(TestResult.PASS);
                else
                        objNpass.UpdateTestResult(TestResult.FAIL);
                objNpass.UpdateTestDesc(string.Format("Npass Count: {0}, Limits [Npass ≥ max( floor(Ntotal * 95%), 1 )]", npasscount));
                testCase.TestResultObject.AddTest(objNpass);
            }
            catch (Exception ex)
            {
                // Log message
                subTestobj.UpdateTestResult(TestResult.Indeterminate_NoStatement);
                subTestobj.UpdateTestDesc("Tester failed to evaluate FSK parameters");
                testCase.TestResultObject.AddTest(subTestobj);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, (testCase.TestId + " --> ValidateFSK_Parameters()" + ex));
            }

        }




    }
}
