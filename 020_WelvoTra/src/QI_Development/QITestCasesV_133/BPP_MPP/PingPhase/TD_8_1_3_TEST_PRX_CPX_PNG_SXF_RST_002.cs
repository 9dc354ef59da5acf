/*
 * Runs step 3 of the PRX_CPX_PNG ping section and checks the first ten digital pings in three
 * ways. First, each ping must carry a Signal_Strength packet. Second, the time from the end of its
 * first message to the start of its last must lie between 85 and 105 ms. Third, the gap from a
 * coil peak-to-peak reading to the next ping must lie between 27.9 and 28.3 ms. ExecuteTestcase
 * captures messages into the shared list after waiting for a Signal_Strength packet. ValidateTest
 * passes the first capture to ValidateSubtest, which builds the three subtests, can write the
 * measured values to a CSV file, and needs at least ten SIG packets and ten pings.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PingPhase
{
    /// <summary>
    /// class name : TD_8_1_3
    /// Requirements : 2.5
    /// Description 
    /// 1. Verify Number of SIG Packets Received in Each Protocol Handler Section
    /// 2. Verify TEND - SXF > BPP Power Cycling
    /// 3. Verify TRESTART - SXF > BPP
    /// </summary>
    public class TD_8_1_3_TEST_PRX_CPX_PNG_SXF_RST_002 : iTestCase
    {
        #region Global Objects
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds one capture per executed run; ValidateTest reads only the first.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion

        #region Test Specific Methods
        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_1_3_TEST_PRX_CPX_PNG_SXF_RST_002()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // Sets the shared static ping-phase flag on ModuleHelperTPT during construction.
            ModuleHelperTPT.testSpecificPhaseCheck.pingPhaseCheck = true;
        }

        /// <summary>
        /// Class Name : TD_8_1_3
        /// Test Name  : PRx Detects Power loss
        /// Requirements : 2.5
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool blResult = false;
            // Stop_Service below runs even if the test is not selected, so the service is always
            // paired with a stop.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.PRX_CPX_PNG, 3, 1, CoilType.CP_SXF);
                // Waits for the single Signal_Strength element built by AddStatusMsgs, within the
                // limits passed.
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stored even when the wait gave up, which is why ValidateSubtest checks the
                // packet counts first.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return blResult;
        }

        /// <summary>
        /// Validate Test
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool blResult = false;
            try
            {
                // An empty list means nothing was captured, so the test is failed with a setup
                // hint.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Pushes the parent's current TestResult through UpdateTestResult; it may have
                    // been set inside ValidateSubtest.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception EX)
            {
                // Exceptions are logged and swallowed.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, String.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, EX));
            }
            return blResult;
        }

        /// <summary>
        /// Verify 10 SIG packet received for first 10 Digital ping
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool blResult = false;
            // The three subtests are numbered 1 to 3 and are added to the parent in that order.
            QITestResult SIG = new QITestResult("TD_8_1_3 : Verify 10 SIG packet received for first 10 Digital pings", 1);
            QITestResult Tduration = new QITestResult("TD_8_1_3 : Verify Power signal removal timings", 2);
            QITestResult Tnext = new QITestResult("TD_8_1_3 : Verify Tnextping timings", 3);
            try
            {
                // This setting only decides whether the CSV report is written. If the cast throws,
                // the catch below skips every check.
                bool bstat = (bool)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.ReportQiSpecAssertions);
                StringBuilder TnextPing = new StringBuilder();
                StringBuilder TduratioReport = new StringBuilder();
                // Counts Signal_Strength packets across the whole capture, not per ping. Ten are
                // needed before any ping is examined.
                if (QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.Signal_Strength)?.Count >= 10)
                {
                    // Groups all captured messages into digital pings. Each entry is then treated
                    // as a list whose First and Last messages bound one ping.
                    var pings = ModuleHelperTPT.GetAttachDetachPair(QiPktData.allmgs);
                    if (pings.Count >= 10)
                    {
                        // boolflag records that SIG has already failed, and tduration that SIG's
                        // first good packet has been mapped. tnextlog stops the Tduration checks
                        // after their first failure, and istdurationValid marks that the first
                        // good Tduration has been mapped. istnextpingValid stops the Tnext checks
                        // after their first failure, and tnextpinglog marks that the first good
                        // Tnext has been mapped.
                        bool boolflag = false, istnextpingValid = false, istdurationValid = false, tnextlog = false, tduration = false, tnextpinglog = false;
                        double tnext = 0, temp = 0;
                        // Only the first ten pings are examined, even when more were captured.
                        for (int i = 0; i < 10; i++)
                        {
                            var digstartmsg = pings[i].First();
                            var digendmsg = pings[i].Last();
                            // Searches the whole capture for the first CoilVoltagePKPK that starts
                            // after this ping starts, so if this ping has none, a reading from a
                            // later ping can be used.
                            var coilPKPK = QiPktData.allmgs.Find(x => x.msgType == MsgType.CoilVoltagePKPK && x.dStartTime > digstartmsg.dStartTime);
                            var qimsg = pings[i].Find(x => x.msgType == MsgType.Signal_Strength);
                            // Only the first ping without a SIG packet is reported; boolflag
                            // suppresses any later misses.
                            if (qimsg == null && !boolflag)
                            {
                                boolflag = true;
                                SIG.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(SIG, digstartmsg.GlobalPktIndex, digstartmsg.dStartTime, digstartmsg.dStopTime, "TPT didn't logged data packet for digital ping at " + StaticHelpers.FormatTime(digstartmsg.dStartTime, Units.MILLI_SECONDS));
                            }
                            else if (qimsg != null && !boolflag && !tduration)
                            {
                                tduration = true;
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(SIG, qimsg.dStartTime, qimsg.dStopTime, "");
                            }

                            if (!tnextlog)
                            {
                                // Measured from the stop of the ping's first message to the start
                                // of its last, rounded to 0.1 ms. Example: 2.0000 s to 2.0950 s
                                // gives 0.0950, which lies inside 0.085–0.105.
                                temp = pings[i].Last().dStartTime - pings[i].First().dStopTime;
                                temp = Math.Round(temp, 4);
                                if (temp >= 0.085 && temp <= 0.105)
                                {
                                    if (!istdurationValid)
                                    {
                                        istdurationValid = true;
                                        ObjComm.objhelper.UpdateTestResultswithTimeMapping(Tduration, pings[i].Last().dStartTime, pings[i].First().dStopTime, "");
                                    }
                                    // The CSV row records the ping's first start and last stop,
                                    // not the two times used in the measurement.
                                    TduratioReport.Append($"{digstartmsg.dStartTime},{digendmsg.dStopTime},{temp}\n");
                                }
                                else
                                {
                                    // After the first out-of-range ping, Tduration is no longer
                                    // measured and no further rows are added to that report.
                                    tnextlog = true;
                                    Tduration.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(Tduration, digstartmsg.GlobalPktIndex, digstartmsg.dStartTime, digendmsg.dStopTime, "TPT failed to remove the power signal within limits at " + StaticHelpers.FormatTime(digstartmsg.dStartTime, Units.MILLI_SECONDS) + " Measured " + StaticHelpers.FormatTime(temp, Units.MILLI_SECONDS));
                                }
                            }

                            // i < 9 because each gap needs the following ping, which gives nine
                            // gaps across ten pings.
                            if (!istnextpingValid && i < 9)
                            {
                                if (coilPKPK != null)
                                {
                                    // Next ping's start minus the peak-to-peak stop, rounded to
                                    // four decimals. Example: 3.1000 s to 3.1281 s gives 0.0281,
                                    // which passes.
                                    tnext = pings[i + 1].First().dStartTime - coilPKPK.dStopTime;
                                    tnext = Math.Round(tnext, 4);
                                    // Taken together, the two ranges accept rounded values from
                                    // 0.0279 through 0.0283 inclusive.
                                    if ((tnext >= 0.028 && tnext <= 0.0282) || (tnext >= 0.0279 && tnext <= 0.0283))
                                    {
                                        if (!tnextpinglog)
                                        {
                                            tnextpinglog = true;
                                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(Tnext, coilPKPK.dStopTime, pings[i + 1].First().dStartTime, "");
                                        }
                                    }
                                    else
                                    {
                                        // Stops all further Tnext checks, so only the first bad
                                        // gap is reported.
                                        istnextpingValid = true;
                                        Tnext.UpdateTestResult(TestResult.FAIL);
                                        ObjComm.objhelper.UpdateTestResultswithMapping(Tnext, coilPKPK.GlobalPktIndex, coilPKPK.dStopTime, pings[i + 1].First().dStartTime, "TPT failed to initiate next digital ping within limits at " + StaticHelpers.FormatTime(coilPKPK.dStopTime, Units.MILLI_SECONDS) + ", Measured " + StaticHelpers.FormatTime(tnext, Units.MILLI_SECONDS));
                                    }
                                }
                                else
                                {
                                    // With no peak-to-peak reading found, Tnext fails and is
                                    // mapped to the ping's last message.
                                    istnextpingValid = true;
                                    Tnext.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.objhelper.UpdateTestResultswithTimeMapping(Tnext, digendmsg.dStartTime, digendmsg.dStopTime, "TPT failed to measure 1V pk-pk");
                                }
                                // A row is added for each gap checked, including the failing one.
                                // A missing reading leaves the first column empty, and the third
                                // column then holds the previous value of tnext.
                                TnextPing.Append($"{coilPKPK?.dStopTime},{pings[i + 1].First().dStartTime},{tnext} \n");
                            }
                        }

                        // A subtest that the loop never failed is passed here, with a summary
                        // description.
                        if (SIG.TestResult != TestResult.FAIL)
                        {
                            SIG.UpdateTestResult(TestResult.PASS);
                            SIG.UpdateTestDesc("TPT received SIG packets for the first ten Digital Pings");
                        }
                        testobj.AddTest(SIG);

                        if (Tduration.TestResult != TestResult.FAIL)
                        {
                            Tduration.UpdateTestResult(TestResult.PASS);
                            Tduration.UpdateTestDesc("TPT removed the power signals at (95±10)ms after initiating Digital Ping");
                        }
                        testobj.AddTest(Tduration);

                        if (Tnext.TestResult != TestResult.FAIL)
                        {
                            Tnext.UpdateTestResult(TestResult.PASS);
                            Tnext.UpdateTestDesc("TPT initiated next Digital Ping at (28.1±0.1)ms");
                        }
                        testobj.AddTest(Tnext);
                        // The CSV is written only after all three subtests have been added, and
                        // only when the property read above is true.
                        if (bstat)
                        {
                            // The file goes to a ReferenceData folder under the temporary report
                            // directory and is named after the test's short name. The StreamWriter
                            // replaces any existing file with that name.
                            string TnextLogpath = FWAppObj.FWHost.DirTempreport + @"\ReferenceData\" + EnumHelper.GetTestCaseShortNameFromEnum(testCase.TestCaseEnum) + "_Tstart_Tsilent.csv";
                            using (var sw = new System.IO.StreamWriter(TnextLogpath))
                            {
                                sw.WriteLine("Tduration (sec)");
                                sw.WriteLine("Digital Ping Start time (sec),Shutdown Stop time (sec),Tduration (sec)");
                                // Writes the accumulated rows; each row already ends with a
                                // newline.
                                sw.WriteLine(TduratioReport);
                                sw.WriteLine("\n");
                                sw.WriteLine("TnextPing (sec)");
                                sw.WriteLine("CoilPkPk stop time (sec),Digital Ping start time (sec), TnextPing (sec),");
                                sw.WriteLine(TnextPing);
                            }
                        }
                    }
                    else
                    {
                        // Reached when there are ten SIG packets but fewer than ten ping groups.
                        // No subtests are added, and the parent is given the default TestResult.
                        testobj.UpdateTestDesc("TPT has obtained less than ten SIG data packets");
                        testobj.UpdateTestResult(default(TestResult));
                    }
                }
                else
                {
                    testobj.UpdateTestDesc("TPT has obtained less than ten SIG data packets");
                    // Fewer than ten Signal_Strength packets were captured; again no subtests are
                    // added.
                    testobj.UpdateTestResult(default(TestResult));
                }
            }
            catch (Exception EX)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, String.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, EX));
            }
            return blResult;
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Builds the wait condition used by ExecuteTestcase: one Signal_Strength element decoded
        /// as SIG_ANALOG_PING, with status texts for the received and not-yet-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement packet1 = new StatusMessageElement(MsgType.Signal_Strength, false, 1, MsgDecodedEnum.SIG_ANALOG_PING, null);
            packet1.strReceivedExpData = "TPT logged Signal strength packet.";
            packet1.strNotreceivedExpData = "TPT yet to log Signal strength packet, please wait until PRx sends Signal strength packet!";
            StatusMessageElements.Add(packet1);
            return new StatusMessage(StatusMessageElements, 1);
        }
        #endregion
    }
}
