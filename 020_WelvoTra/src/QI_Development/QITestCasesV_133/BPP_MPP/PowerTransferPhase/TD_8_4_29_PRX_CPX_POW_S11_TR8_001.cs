/*
 * Runs one power-transfer-phase test that checks how often the Power Receiver sends RP8 packets.
 * ExecuteTestcase captures traffic until both a Control Error packet and an RP8 packet have been
 * logged, and stores the capture. ValidateTest must come afterwards and hands that capture to
 * ValidateSubtest. ValidateSubtest takes up to 50 RP8 packets from the power transfer phase. It
 * measures the interval from the CFG packet of the preceding configuration phase to the first RP8,
 * and from each RP8 header start to the next. It fails the rate check when more than 5% of
 * intervals exceed 4.05 s.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    /// <summary>
    /// The verdict is written to testCase.TestResultObject and its sub-results. The iTestCase
    /// methods return false.
    /// </summary>
    public class TD_8_4_29_PRX_CPX_POW_S11_TR8_001 : iTestCase
    {
        #region Section - Properties

        /// <summary>
        /// Get / Set Test Case
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Get / Set ObjComm
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        #endregion Section - Properties

        #region Section - Local Variables

        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest. Without a prior run it stays empty.
        /// </summary>
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        #endregion Section - Local Variables

        #region Section - Constructor
        public TD_8_4_29_PRX_CPX_POW_S11_TR8_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // Sets the shared static phase-check flag on ModuleHelperTPT at construction, before
            // any capture starts.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        #endregion Section - Constructor

        #region Section - Test Case Execution Methods

        public bool ExecuteTestcase()
        {
            bool bRetVal = false;

            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Same start sequence as the other power transfer tests, with a different numeric
                // argument passed straight to startTestCase_V201.
                ObjComm.startTestCase_V201(SectionID_V201.CommunicationandControlphase, 06, 1, CoilType.PowerTransferCoil);

                // Waits up to ten minutes until both status items from AddStatusMsgs are
                // satisfied, then stores the messages as Subtest_1 data.
                ObjComm.waitforvalidMsgs(10, this.ObjComm.QITimingParameters._10_MinutesDelay, this.ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_1, this.testCase.TestResultObject.TestCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }
        #endregion Section - Test Case Execution Methods

        #region Section - Test Result Validation Methods

        public bool ValidateTest()
        {
            bool bRetVal = false;

            try
            {
                // No stored capture means the case never ran or was not selected, so it is
                // reported as NotTested with a setup hint.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the result object's current TestResult once ValidateSubtest has
                    // added its sub-results.
                    this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
                }
                else
                {
                    this.testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                    this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }

            }
            catch (Exception Exec)
            {
                // Exceptions are only logged. Sub-results added before the exception remain in the
                // result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, Exec));
            }
            return bRetVal;
        }
        #endregion Section - Test Result Validation Methods

        #region SubTests Validation Methods
        /// <summary>
        /// Subtest 1 : 
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetVal = false;
            // result_Validation is used only when no power transfer phase is found.
            // result_Packetcount is added only when the configuration phase has no CFG packet.
            QITestResult result_Validation = new QITestResult("TD_8_4_29 : Verify Power Transfer Phase", 0);
            QITestResult result_Packet = new QITestResult("TD_8_4_29 : Verify that a Power Receiver sends RP8 data packets at a sufficiently high rate", 1);
            QITestResult result_RP8 = new QITestResult("TD_8_4_29 : Verify minimum RP8 packets", 2);
            QITestResult result_Packetcount = new QITestResult("TD_8_4_29 : Measure Treceived for CFG packet", 3);
            try
            {
                #region Variable Declaration
                bool APIValidation = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.APIValidation);
                StringBuilder sb = new StringBuilder();
                double time = 0;
                // Threshold in seconds, matching the 4050 ms in the result text. An interval equal
                // to 4.05 still counts as a pass.
                double trecieved = 4.05;
                List<double> Timings = new List<double>();
                int passfrequency = 0;
                int failfrequency = 0;
                #endregion Variable Declaration

                //To get Power Transfer Phase Packets Count
                QIPhaseControl powertransferPhase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Power_transfer_Phase, MsgType.RP8_Received_power_Packet);
                // The phase is chosen by the helper using RP8_Received_power_Packet as its key. A
                // null result means no usable phase and gives NotTested.
                if (powertransferPhase != null)
                {
                    List<QIMsg> RP8PacketsValidator = new List<QIMsg>();
                    List<QIMsg> validatemsgs = powertransferPhase.qIMsgs.FindAll(x => x.msgType == MsgType.RP8_Received_power_Packet) ?? new List<QIMsg>();
                    string Updatemsg = "";
                    // Only the first 50 RP8 packets are measured. With 50 packets there are 49
                    // RP8-to-RP8 intervals.
                    if (validatemsgs.Count >= 50)
                    {
                        result_RP8.UpdateTestResult(TestResult.PASS);
                        RP8PacketsValidator = validatemsgs.GetRange(0, 50);
                        Updatemsg = "TPT logged more than 50 RP8 packets";
                    }
                    else
                    {
                        result_RP8.UpdateTestResult(TestResult.NotTested);
                        RP8PacketsValidator.AddRange(validatemsgs);
                        Updatemsg = String.Format("TPT logged {0} RP8 packets", validatemsgs.Count);
                    }
                    // The mapping uses the first and last of all logged RP8 packets, not just the
                    // 50 that are measured.
                    ObjComm.objhelper.UpdateTestResultswithMapping(result_RP8, validatemsgs.First().GlobalPktIndex, validatemsgs.First().dStartTime, validatemsgs.Last().dStopTime, Updatemsg);
                    testobj.AddTest(result_RP8);
                    // At least two RP8 packets are needed to form one interval.
                    if (RP8PacketsValidator.Count > 1)
                    {
                        //To Get Configuration Phase Packets Count
                        QIPhaseControl configpowerTransferPhase = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, powertransferPhase.index);
                        if (configpowerTransferPhase != null)
                        {
                            #region To get Treceived value
                            List<QIMsg> TmaxPkts = new List<QIMsg>();
                            List<QIMsg> TminPkts = new List<QIMsg>();
                            double TminValue = 0;
                            double TmaxValue = 0;
                            //Based on header time of CFG and first RP8 packet
                            var cfgPkts = configpowerTransferPhase.qIMsgs.Find(x => x.msgType == MsgType.Configuration) ?? null;
                            if (cfgPkts != null)
                            {
                                // The first interval runs from the CFG packet's stop to the first
                                // RP8's header start. It is counted in Timings and in the
                                // pass/fail tally, but it is not written to the CSV.
                                time = RP8PacketsValidator[0].dStartheaderTime - cfgPkts.dStopTime;
                                Timings.Add(time);
                                //Masking time for validation
                                if (time <= trecieved)
                                    passfrequency++;
                                else
                                    failfrequency++;
                                //Validation
                                TminValue = time;
                                // Min and max both start at the CFG interval, so both recorded
                                // pairs begin as CFG plus first RP8.
                                TmaxValue = time;
                                if (time <= TminValue)
                                {
                                    TminValue = Math.Min(TminValue, time);
                                    TminPkts = new List<QIMsg>() { cfgPkts, RP8PacketsValidator[0] };
                                }
                                if (time >= TmaxValue)
                                {
                                    TmaxValue = Math.Max(TmaxValue, time);
                                    TmaxPkts = new List<QIMsg>() { cfgPkts, RP8PacketsValidator[0] };
                                }
                            }
                            else
                            {
                                // Without a CFG packet only this NotTested entry is added. The RP8
                                // loop below still runs, with TminValue and TmaxValue starting at
                                // 0.
                                result_Packetcount.UpdateTestDesc("TPT didn't logged CFG packet");
                                result_Packetcount.UpdateTestResult(TestResult.NotTested);
                                testobj.AddTest(result_Packetcount);
                            }
                            // Walks consecutive pairs, so N packets give N-1 intervals measured
                            // header start to header start.
                            for (int i = 0; i < RP8PacketsValidator.Count - 1; i++)
                            {
                                var Previous = RP8PacketsValidator[i];
                                var Next = RP8PacketsValidator[i + 1];
                                //Based on header time of two successive RP8 packets
                                time = Next.dStartheaderTime - Previous.dStartheaderTime;
                                // Every interval is kept, so Treceived_MinMax can report the full
                                // set.
                                Timings.Add(time);
                                //csv
                                sb.Append(string.Format("{0},{1},{2} \n", Previous.dStartheaderTime, Next.dStartheaderTime, time));
                                //Masking time for validation
                                if (time <= trecieved)
                                {
                                    passfrequency++;
                                }
                                else
                                {
                                    failfrequency++;
                                }
                                //Validation
                                if (time <= TminValue)
                                {
                                    TminValue = Math.Min(TminValue, time);
                                    TminPkts = new List<QIMsg>() { Previous, Next };
                                }
                                if (time >= TmaxValue)
                                {
                                    TmaxValue = Math.Max(TmaxValue, time);
                                    TmaxPkts = new List<QIMsg>() { Previous, Next };
                                }
                            }
                            var totalcount = passfrequency + failfrequency;
                            // Integer division truncates before conversion. With 50 intervals and
                            // 3 over the limit, fail is 300/50 = 6, which fails; with 2 over it is
                            // 4, which passes. With 49 intervals and 3 over, fail is 6 and pass is
                            // 4600/49 = 93, so the two need not add to 100.
                            int passpercentage = Convert.ToInt32((passfrequency * 100) / totalcount);
                            int failpercentage = Convert.ToInt32((failfrequency * 100) / totalcount);
                            // Exactly 5% still passes. Only 6% or more after truncation fails.
                            if (failpercentage > 5)
                            {
                                result_Packet.UpdateTestResult(TestResult.FAIL);
                                result_Packet.UpdateTestDesc("More than 5% of the measured time intervals satisfy treceived > 4050 ms.");
                            }
                            else
                            {
                                result_Packet.UpdateTestResult(TestResult.PASS);
                                result_Packet.UpdateTestDesc("More than 95% of the measured time intervals satisfy  treceived ≤ 4050 ms.");
                            }
                            // Receives all intervals, including the CFG one when present, together
                            // with the truncated pass percentage and the min/max packet pairs.
                            ObjComm.objhelper.Treceived_MinMax(result_Packet, Timings, passpercentage, TminPkts, TmaxPkts);
                            // To update Mapping time of acttual test
                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(result_Packet, RP8PacketsValidator.First().dStopTime, RP8PacketsValidator.Last().dStopTime);
                            // The mapping runs from the first to the last measured RP8 stop time
                            // and is set before the sub-result is added.
                            testobj.AddTest(result_Packet);
                            #endregion To get Treceived value

                            #region Extraction of CSV files
                            if (APIValidation)
                            {
                                // Written only when the APIValidation property is set. The file is
                                // overwritten, and it holds just the RP8-to-RP8 rows.
                                string path = FWAppObj.FWHost.DirTempreport + "\\ReferenceData\\" + EnumHelper.GetTestCaseShortNameFromEnum(testCase.TestCaseEnum) + "_treceived.csv";
                                using (System.IO.StreamWriter file = new System.IO.StreamWriter(path))
                                {
                                    file.WriteLine("Header start of RP8 (sec), Header start of next RP8 (sec), treceived (sec)");
                                    file.WriteLine(sb);
                                }
                            }
                            #endregion
                        }
                        else
                        {
                            // With no configuration phase found, the rate check is NotTested, and
                            // neither intervals nor CSV are produced.
                            result_Packet.UpdateTestResult(TestResult.NotTested);
                            result_Packet.UpdateTestDesc("TPT didn't logged any Configuration phase packets");
                            testobj.AddTest(result_Packet);
                        }
                    }
                    else
                    {
                        // Reached when exactly one RP8 packet was logged.
                        result_Packet.UpdateTestResult(TestResult.NotTested);
                        result_Packet.UpdateTestDesc("TPT didn't logged atleast two RP8 data packet for measuring treceived");
                        testobj.AddTest(result_Packet);
                    }
                }
                else
                {
                    result_Validation.UpdateTestResult(TestResult.NotTested);
                    // Reached only when no phase was returned for the RP8 key.
                    result_Validation.UpdateTestDesc("TPT didn't logged atleast one RP8 data packet");
                    testobj.AddTest(result_Validation);
                }
            }
            catch (Exception Exec)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, Exec));
            }
            return bRetVal;
        }
        #endregion SubTests Validation Methods

        #region Section - Private Helpers
        /// <summary>
        /// Builds the two conditions that waitforvalidMsgs waits for: a Control_Error decoded as
        /// CEP_EnteringPT, then an RP8 packet. The count passed to StatusMessage matches the two
        /// items.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> items = new List<StatusMessageElement>();
            items.Add(new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.CEP_EnteringPT, null)
            {
                strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase",
                strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!"
            });
            items.Add(new StatusMessageElement(MsgType.RP8_Received_power_Packet, false, 2, MsgDecodedEnum.CEP_EnteringPT, null)
            {
                strReceivedExpData = "TPT logged RP8 packet",
                strNotreceivedExpData = "TPT yet to log RP8 packet, please wait until PRx sends RP8 packet!"
            });
            return new StatusMessage(items, 2);
        }
        #endregion Section - Private Helpers
    }
}
