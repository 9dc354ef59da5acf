/*
 * Captures a power transfer session on the combined A8 and A11 coils, then grades the FSK
 * modulation of up to ten responses from the device under test. ExecuteTestcase must run first: it
 * brackets the capture with Start_Service and Stop_Service and stores the collected messages as
 * the only entry in qIvalidationhelpers. ValidateTest reads that entry, keeps the power transfer
 * messages that start at or after the last XCE_ID assertion, and builds timing tuples for the FSK
 * responses. It turns those tuples into eye data and passes them to ValidateFSK_Parameters. That
 * method adds one result per packet, then the Ntotal and Npass results, to
 * testCase.TestResultObject. Both ExecuteTestcase and ValidateTest return false whatever the
 * outcome, so the verdicts are read only from the result objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;
using TelroTra;
using System.Windows.Forms;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Communication_Physical_layer_requirements
{
    public class MPP_PTX_PHY_FSK_MOD_TC2 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool teststatus = false;
            // Stop_Service below runs whether or not the test is selected. When the test is not
            // selected, nothing is added to qIvalidationhelpers, so the [0] lookup in ValidateTest
            // throws and its catch only logs.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // The two coil flags are combined bitwise, and the same value is passed to every
                // later call, so the stored messages are tagged with this pair.
                CoilType CoilUnderTest = CoilType.CoilPrimaryA8 | CoilType.CoilSecondaryA11;
                ObjComm.startTestCase_MPP(6, CoilUnderTest, MPP_TestCase_Phase.MPP_PT3, true, true, null, 0, 0, false, false, -1);
                // The prompts run in this order, placement first and then charging start, before
                // any message is awaited.
                ObjComm.Pol_UserInteractions(TestAction.PlaceDUTonStand_test50, CoilUnderTest, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.DUTstartedCharging, CoilUnderTest, true, true, false);
                // Waiting starts from the current iFWmsupdateCount, and the messages read on the
                // next line are the ones gathered during this wait.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The messages are stored as Subtest_0. ValidateTest only ever reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_0, CoilUnderTest));

            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return teststatus;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;

            try
            {
                QITestResult tVfsk2;

                #region -------------------- 2. Evaluate FSK parameters of response message -------------------

                // tVfsk2 is added to the results only on the two inconclusive paths. When the
                // check succeeds, ValidateFSK_Parameters adds its own results instead.
                tVfsk2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Capture 10 FSK Response Pattern in Power Transfer Phase", 2);

                List<QIMsg> msgs = new List<QIMsg>();
                List<QIMsg> FSKResponse = new List<QIMsg>();

                // A null result means no power transfer phase with a 24-bit Received Power message
                // was found, and the test is reported inconclusive.
                QIPhaseControl qipc = ObjComm.obj_MPPhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType._24_bit_Received_Power, 0);
                //Power_Transfer_Phase search 10 occurance of fsk data and swich phase acordingly.
                if (qipc != null)
                {
                    // The last XCE_ID assertion is the lower bound in time. If there is none, msgs
                    // stays empty, so no tuples are built.
                    AssersionMsg XceIdeal = qIvalidationhelpers[0].FWassersionMsgs.FindLast(x => x.msgType == MsgType.XCE_ID);
                    if (XceIdeal != null)
                    {
                        msgs = qipc.qIMsgs.FindAll(x => x.dStartTime >= XceIdeal.dStartTime);
                    }

                    // Each tuple holds the preamble start, the FSK start, the FSK stop and the
                    // message type. The preamble start is the stop time of the preceding SPP
                    // message, or 0 when the preceding message is not SPP.
                    List<(double, double, double, MsgType)> listmsgtime = new List<(double, double, double, MsgType)>();

                    int cnt = 0;
                    // The loop starts at 1 so that msgs[i - 1] always exists, which means the
                    // first message is never taken as a response. For example, msgs = [SPP
                    // stopping at 5.0, FSK from 5.2 to 6.0] yields the tuple (5.0, 5.2, 6.0,
                    // type).
                    for (int i = 1; i < msgs.Count; i++)
                    {
                        // At most ten responses are collected.
                        if (cnt >= 10)
                            break;

                        #region ------------------ Check various message durations on PTTX side -------------------
                        // Only FSK messages from the device are kept. Messages sent by the tester
                        // are skipped.
                        if (msgs[i].msgCategory == MsgCategory.FSK && msgs[i].IsTesterMsg == false)
                        {
                            double startP = 0;
                            if (msgs[i - 1].msgCategory == MsgCategory.SPP)
                                startP = msgs[i - 1].dStopTime;

                            listmsgtime.Add((startP, msgs[i].dStartTime, msgs[i].dStopTime, msgs[i].msgType)); //starttime of preamble
                            FSKResponse.Add(msgs[i]);
                            cnt++;
                        }
                        #endregion
                    }
                    #region ------------- Verification of FSK inner Parameters -----------

                    // The eye data list may differ in length from listmsgtime.
                    // ValidateFSK_Parameters only maps results to messages when the filtered
                    // counts match.
                    List<FSKEyeData> PMEData = ObjComm.m_StrmSrv.FormatFSKEyeDataMPP("", listmsgtime);
                    string testenum = EnumHelper.GetTestCaseShortNameFromEnum(testCase.TestCaseEnum);
                    // An empty eye data list means nothing could be decoded, and the test is
                    // reported inconclusive.
                    if (PMEData.Count > 0)
                    {
                        ValidateFSK_Parameters(PMEData, testenum, FSKResponse);
                    }
                    else
                    {
                        tVfsk2.UpdateTestResult(TestResult.INCONCLUSIVE);
                        tVfsk2.UpdateTestDesc("Tester unable to capture FSK Responses");
                        testCase.TestResultObject.AddTest(tVfsk2);
                    }
                    #endregion
                }
                else
                {
                    tVfsk2.UpdateTestResult(TestResult.INCONCLUSIVE);
                    tVfsk2.UpdateTestDesc("Power transfer phase sequence not found");
                    testCase.TestResultObject.AddTest(tVfsk2);
                }

                #endregion
            }
            catch (Exception ex)
            {
                // This path only logs. No result is added, and retVal stays false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StdErrorLevel_0, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Keeps only six packet types, in their original order. Any other type is dropped, which
        /// can make the count differ from the response list and so switch off the per-message
        /// mapping in ValidateFSK_Parameters.
        /// </summary>
        public List<FSKEyeData> updatePacket(List<FSKEyeData> eyedata)
        {
            List<FSKEyeData> Eyedatalist = new List<FSKEyeData>();

            Eyedatalist = eyedata.FindAll(x => x.PacketType == FSKEyeDataFormat.PacketType.SignatureResponsePackType ||
                 x.PacketType == FSKEyeDataFormat.PacketType.ReceivedPowerPackType ||
                 x.PacketType == FSKEyeDataFormat.PacketType.ConfigurationResponsePackType ||
                 x.PacketType == FSKEyeDataFormat.PacketType.IdentificationResponsePackType ||
                 x.PacketType == FSKEyeDataFormat.PacketType.CapabilityResponsePackType ||
                 x.PacketType == FSKEyeDataFormat.PacketType.AuthenticationDataRequestPack);

            return Eyedatalist;
        }

        /// <summary>
        /// ValidateSubTest does nothing and returns false. ValidateTest in this class does not call
        /// it.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            return retVal;
        }
        #region ------------- Validate FSK Parameters -------------------
        private void ValidateFSK_Parameters(List<FSKEyeData> idata_Raw, string tesenum, List<QIMsg> fskResposnes)
        {
            // This first value is used only if an exception occurs before the loop assigns a
            // per-packet result. The catch then reports it.
            var itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Evaluate FSK parameters of response", 4);

            try
            {
                int Npass = 0;
                bool IsResponds = false;
                QIMsg msg = null;
                var itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Ntotal", 5);
                var itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Npass", 6);

                // When this setting is on, each evaluated packet's raw periods are also written to
                // a CSV file.
                bool objReportLogs = FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.DebugInfoType_5, false);

                List<FSKEyeData> eyedata = updatePacket(idata_Raw);

                int Ntotal = 0;
                // Results are paired with messages by index only when the counts are equal.
                // Otherwise msg stays null and no mapping is done.
                if (eyedata.Count == fskResposnes.Count)
                    IsResponds = true;

                for (int i = 0; i < eyedata.Count; i++)
                {
                    if (IsResponds)
                        msg = fskResposnes[i];

                    itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Evaluate " + EnumHelper.GetEnumDescription(eyedata[i].PacketType, true) + " message", 4);
                    FSKEyeData foremsg = eyedata[i];
                    if (objReportLogs)
                    {
                        // The folder name carries the time to the second, so packets processed
                        // within the same second share a folder, and each gets its own indexed
                        // CSV.
                        string FileName = FWAppObj.FWHost.CurrentReportFolder + "\\PHY_FSK_MOD_TC1_" + System.DateTime.Now.ToString("HH_mm_ss");
                        string datafile = FileName + string.Format("\\FSK_Rawdata_{0}.csv", i);
                        try
                        {
                            // File.Exists returns false for a directory, so CreateDirectory is
                            // reached on every packet. It does nothing when the folder already
                            // exists.
                            if (!System.IO.File.Exists(FileName))
                                System.IO.Directory.CreateDirectory(FileName);

                            using (StreamWriter writer = new StreamWriter(datafile))
                            {
                                // The first line of the file is timeticks multiplied by 1e-8,
                                // followed by one time period per line.
                                string FSKRawdata = (foremsg.timeticks * 1e-8).ToString() + "\n";
                                FSKRawdata += string.Join("\n", foremsg.Timeperiods);
                                writer.WriteLine(FSKRawdata);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure while writing the file is only logged, and the packet is
                            // still evaluated.
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StdErrorLevel_0, System.Reflection.MethodBase.GetCurrentMethod().Name + ex.ToString());
                        }
                    }

                    // The periods are wrapped in a signal object that spans the whole record, with
                    // the eye data's own max and min as its bounds.
                    QISignalLane FskSignalData = new QISignalLane();

                    FskSignalData.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
                    FskSignalData.m_Signal.DataChunkBuffer = foremsg.Timeperiods.ToArray();
                    FskSignalData.m_Signal.MaxValue = foremsg.MaxTimeperiod;
                    FskSignalData.m_Signal.MinValue = foremsg.MinTimeperiod;
                    FskSignalData.m_Signal.RecordLength = foremsg.Timeperiods.Count;
                    FskSignalData.m_Signal.ChunkStartIndex = 0;
                    FskSignalData.m_Signal.ChunkEndIndex = foremsg.Timeperiods.Count;

                    FskSignalData.UpdateEdgeCrossings(FskSignalData.m_Signal.MaxValue, FskSignalData.m_Signal.MinValue, 0, FskSignalData.m_Signal.RecordLength);

                    // The chunk range is set again to the full record before the eye is built,
                    // whatever UpdateEdgeCrossings left in it.
                    FskSignalData.m_Signal.ChunkStartIndex = 0;
                    FskSignalData.m_Signal.ChunkEndIndex = foremsg.Timeperiods.Count;
                    // The cycle mode is passed to the eye constructor and to the horizontal
                    // measurements. It also selects the half-bit limits below.
                    int type = (int)foremsg.FSKCycleMode;

                    EyeSignalDataFSK eyeplotSignalData = new EyeSignalDataFSK(FskSignalData, type);

                    // A packet with fewer than 7 bits is marked inconclusive and does not count
                    // toward Ntotal or Npass.
                    if (eyeplotSignalData.BitList.Count >= 7)
                    {
                        // The midpoint lies halfway between the bounds. For example, max 2.9 and
                        // min 2.7 give a deviation of 0.1 and a midpoint of 2.8.
                        double fdeviation = (FskSignalData.m_Signal.MaxValue - FskSignalData.m_Signal.MinValue) / 2;
                        double midPoint = FskSignalData.m_Signal.MinValue + fdeviation;

                        eyeplotSignalData.Get_SHi_SLo_FSK(midPoint, out var hiList, out var loList);
                        eyeplotSignalData.VerticalEyeMeas = new EyeVerticalMeasurementsFSK(midPoint, hiList, loList);

                        eyeplotSignalData.Get_SLeft_SRight_FSK(midPoint, out var leftList, out var rightList, out var CycleCountList);
                        eyeplotSignalData.HorizontalEyeMeas = new EyeHorizontalMeasurementsFSK(type, midPoint, leftList, rightList, CycleCountList);

                        double freq = eyeplotSignalData.VerticalEyeMeas.uHi_Inverse;

                        EYETestModule eye = new EYETestModule(tesenum + string.Format("_{0}", i + 1));
                        eye.PlotFSKEyeDiagram(eyeplotSignalData, type);

                        // Every check writes its description and verdict into the same itest1.
                        // Npass later reads itest1.TestResult after all the checks have run.
                        itest1.UpdateTestDesc(string.Format("Logged Frequency is {0}kHz, Limits : 359.46kHz ≤ fop ≤ 360.54kHz", freq));
                        if (freq >= 359.46 && freq <= 360.54)
                            itest1.UpdateTestResult(TestResult.PASS);
                        else
                            itest1.UpdateTestResult(TestResult.FAIL);

                        // This is true only when the valmedex map exists, contains NTC15, and that
                        // entry is active.
                        bool is1overuHiCoverSTQ = (AppController.projectConfiguration.TesterConfigurationModel.valmedex != null && AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.NTC15, out Notals valmedexObj) && valmedexObj.isActive) ? true : false;

                        // The 1/µlo check runs only in the max power test mode, and only when the
                        // NTC15 valmedex is absent or inactive.
                        if (AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<QIAppMode>(ESDFElement.ESDF1_testMode, null) == QIAppMode.MODE_3_27_MAX_POWER && !is1overuHiCoverSTQ)
                            μLO_Measured_Quantity(itest1, eyeplotSignalData);

                        // For example, uLo 2730 and uHi 2780 give -50 ns, which lies within the
                        // range from -56.8 to -46.2.
                        double SigmaT = eyeplotSignalData.VerticalEyeMeas.uLo - eyeplotSignalData.VerticalEyeMeas.uHi;

                        double nLslevel = -56.8;
                        double nHslevel = -46.2;

                        itest1.UpdateTestDesc(string.Format("Logged (µlo-µhi) is {0}ns, Limits : {1}ns ≤ (μLO-μHI) ≤ {2}ns", SigmaT, nLslevel, nHslevel));
                        if (SigmaT >= nLslevel && SigmaT <= nHslevel)
                            itest1.UpdateTestResult(TestResult.PASS);
                        else
                            itest1.UpdateTestResult(TestResult.FAIL);

                        double Snr = eyeplotSignalData.VerticalEyeMeas.SNR;

                        itest1.UpdateTestDesc(string.Format("Logged SNR is {0} dB, Limits : ≥ 15 dB", Snr));
                        if (Snr >= 15)
                            itest1.UpdateTestResult(TestResult.PASS);
                        else
                            itest1.UpdateTestResult(TestResult.FAIL);

                        // The timing checks run only for Configuration, Signature and
                        // Authentication Data Request packets.
                        if (eyedata[i].PacketType == FSKEyeDataFormat.PacketType.ConfigurationResponsePackType
                            || eyedata[i].PacketType == FSKEyeDataFormat.PacketType.SignatureResponsePackType
                            || eyedata[i].PacketType == FSKEyeDataFormat.PacketType.AuthenticationDataRequestPack)
                        {
                            // The value is rounded to two decimals. The Two20Pt56us mode allows
                            // 254 to 258 cycles, and every other mode allows 63 to 65.
                            double hbp = Math.Round(eyeplotSignalData.HorizontalEyeMeas.HalfBitPeriod, 2);

                            if (type == (int)FSKEyeDataFormat.FSK_Mode.Two20Pt56us)
                            {
                                itest1.UpdateTestDesc(string.Format("Logged µt2-µt1 is {0} cycles, Limits : 254 cycles ≤ (μt2 - μt1) ≤ 258 cycles", hbp));

                                if (hbp >= 254 && hbp <= 258)
                                    itest1.UpdateTestResult(TestResult.PASS);
                                else
                                    itest1.UpdateTestResult(TestResult.FAIL);
                            }
                            else
                            {
                                itest1.UpdateTestDesc(string.Format("Logged µt2-µt1 is {0} cycles, Limits : 63 cycles ≤ (μt2 - μt1) ≤ 65 cycles", hbp));

                                if (hbp >= 63 && hbp <= 65)
                                    itest1.UpdateTestResult(TestResult.PASS);
                                else
                                    itest1.UpdateTestResult(TestResult.FAIL);
                            }

                            double nmt1 = Math.Round(eyeplotSignalData.HorizontalEyeMeas.Sigmat1, 5);

                            // A NaN deviation is treated as 0 and therefore passes the limit of 2
                            // or less.
                            if (Double.IsNaN(nmt1)) nmt1 = 0;

                            itest1.UpdateTestDesc(string.Format("Logged σt1 is {0} cycles, Limits : ≤ 2 cycles", nmt1));
                            if (nmt1 <= 2)
                                itest1.UpdateTestResult(TestResult.PASS);
                            else
                                itest1.UpdateTestResult(TestResult.FAIL);

                            double nmt2 = Math.Round(eyeplotSignalData.HorizontalEyeMeas.Sigmat2, 5);

                            // This description is written before the NaN replacement, so it shows
                            // the raw rounded value while the verdict uses 0.
                            itest1.UpdateTestDesc(string.Format("Logged σt2 is {0} cycles, Limits : ≤ 2 Cycles", nmt2));
                            if (Double.IsNaN(nmt2)) nmt2 = 0;

                            if (nmt2 <= 2)
                                itest1.UpdateTestResult(TestResult.PASS);
                            else
                                itest1.UpdateTestResult(TestResult.FAIL);


                        }

                        // Every packet with enough bits counts here, including Received Power
                        // packets.
                        Ntotal++;

                        // Received Power packets count toward Ntotal but never toward Npass.
                        if (eyedata[i].PacketType != FSKEyeDataFormat.PacketType.ReceivedPowerPackType)
                        {
                            if (itest1.TestResult == TestResult.PASS) Npass++;
                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest1.UpdateTestDesc(string.Format("Unable to Plot Eye diagram, less number of bits received, Received Count:{0}", eyeplotSignalData.BitList.Count));
                    }
                    // msg is non-null only when the counts matched at the start.
                    if (msg != null)
                    {
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, msg, "");
                    }
                    // Every packet's result is added, including inconclusive ones.
                    testCase.TestResultObject.AddTest(itest1, true);
                }
                if (Ntotal >= 10) itest2.UpdateTestResult(TestResult.PASS); else itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc(string.Format("Ntotal Count: {0}, Limits [Ntotal ≥ 10]", Ntotal));
                testCase.TestResultObject.AddTest(itest2, true);

                // For example, Ntotal 10 needs Npass of at least floor(9.5) = 9, while Ntotal 0
                // still needs at least 1.
                if (Npass >= Math.Max(Math.Floor(Ntotal * 0.95), 1))
                    itest3.UpdateTestResult(TestResult.PASS);
                else
                    itest3.UpdateTestResult(TestResult.FAIL);
                itest3.UpdateTestDesc(string.Format("Npass Count: {0}, Limits [Npass ≥ max( floor(Ntotal * 95%), 1 )]", Npass));
                testCase.TestResultObject.AddTest(itest3, true);
            }
            catch (Exception ex)
            {
                // Whichever itest1 is current is marked inconclusive and added. itest2 and itest3
                // are not added on this path.
                itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest1.UpdateTestDesc("Tester failed to evaluate FSK parameters");
                testCase.TestResultObject.AddTest(itest1, true);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StdErrorLevel_0, testCase.TestId + " --> ValidateFSK_Parameters()" + ex);
            }

        }

        /// <summary>
        /// Checks the fop value from the vertical eye measurements against the range 365.8 to 367.0
        /// kHz, writing the verdict into the caller's result. Exceptions are only logged.
        /// </summary>
        private void μLO_Measured_Quantity(QITestResult itest4, EyeSignalDataFSK eyeplotSignalData)
        {
            try
            {
                double fop = eyeplotSignalData.VerticalEyeMeas.fop;

                itest4.UpdateTestDesc(string.Format("Logged 1/µlo is {0}kHz, Limits : 365.8 kHz ≤ (1/μlo) ≤ 367.0 kHz", fop));
                if (fop >= 365.8 && fop <= 367)
                    itest4.UpdateTestResult(TestResult.PASS);
                else
                    itest4.UpdateTestResult(TestResult.FAIL);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StdErrorLevel_0, MethodBase.GetCurrentMethod().ToString(), ex);
            }
        }
        #endregion
    }

}
