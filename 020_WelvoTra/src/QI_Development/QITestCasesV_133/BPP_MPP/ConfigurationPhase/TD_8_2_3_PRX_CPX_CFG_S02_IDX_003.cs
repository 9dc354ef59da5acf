/*
 * Drives the tester through a set sequence, captures the logged receiver traffic and grades it in
 * three subtests. ExecuteTestcase starts the service, triggers the sequence and stores one batch
 * of captured messages in qIvalidationhelpers. ValidateTest later reads only the first batch and
 * hands it to ValidateSubtest. ValidateSubtest checks three things: that the first two
 * Identification packets carry the same Basic Device Identifier, that power is removed 0.15 to
 * 0.17 s after a ping, and that the next ping follows 1.998 to 2.000 s later. It can also write
 * the measured timings to a CSV file. The constructor sets a static flag on ModuleHelperTPT, which
 * is state shared outside this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QiDataResultsModel;
using AppFrameWork;


namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.ConfigurationPhase
{
    /// <summary>
    /// The caller must assign testCase before ExecuteTestcase or ValidateTest runs, because both
    /// dereference it without a null check.
    /// </summary>
    public class TD_8_2_3_PRX_CPX_CFG_S02_IDX_003 : iTestCase
    {
        #region PROPERTIES    
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion
        #region VARIABLES
        QI_TesterCommCfg m_ObjComm = default(QI_TesterCommCfg);
        TestCaseDetails testObj = null;
        /// <summary>
        /// Starts null, but the constructor replaces it with an empty list, so ValidateTest can
        /// read Count even when nothing was captured.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        #endregion
        #region CTOR
        public TD_8_2_3_PRX_CPX_CFG_S02_IDX_003()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Static flag set by every instance; nothing in this class ever clears it, so it stays
            // set after this test.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;

        }
        #endregion
        #region PUBLIC METHODS

        public bool ExecuteTestcase()
        {
            bool result = false;
            // The hex argument is passed through as given; Stop_Service below runs whether or not
            // the test is selected, so the two calls pair up unless something throws in between.
            ObjComm.Start_Service(testCase.TestId, null, false,0x000000DF);

            // An unselected test skips capture and leaves qIvalidationhelpers empty, which
            // ValidateTest then reports as INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.FullPowerTransferPhase,
                    Convert.ToByte(SubStateNumber.SubState3), Convert.ToByte(SubSectionIndex.Index1), CoilType.Primary_Coil);

                // Waits on the tester using the status list built by AddStatusMsgs; the numeric
                // arguments are passed as given, and the message log read afterwards becomes one
                // QIvalidationhelper.
                ObjComm.waitforvalidMsgs(10, 120,ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId, null, false);
            // result is never assigned here, so the method returns false; the real outcome is kept
            // on testCase.TestResultObject.
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            try
            {
                // Only the first captured batch is validated, even if more than one was added.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the result that ValidateSubtest left on the object, passing -1
                    // for the other two arguments.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult, -1, -1);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE, -1, -1);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }

            }
            catch (Exception ex)
            {
                // The exception is logged with the method name and swallowed, so whatever result
                // was already set remains.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return result;
        }

        /// <summary>
        /// Adds up to three subtests to testobj; a missing precondition makes a result INCONCLUSIVE
        /// rather than a failure, and the later checks are then skipped.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            var TestSubobj1 = new QITestResult("TD_8_2_3 : Compare Basic Device Identifiers from Identification Packet", 1);
            var TestSubobj2 = new QITestResult("TD_8_2_3 : Verify Power signal removal timings", 2);
            var TestSubobj3 = new QITestResult("TD_8_2_3 : Verify Tnextping timings", 3);

            try
            {
                // Read once up front; it decides whether the timing rows gathered in sb1 and sb2
                // are written to CSV at the end.
                bool storedataInCsv = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.StoreReferenceData);
                StringBuilder sb1 = new StringBuilder();
                StringBuilder sb2 = new StringBuilder();
                //** CHECK FOR TWO IDENTIFICATIONS ARE RECEIVED
                var getIdentity = QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.Standard_Identification);

                // At least two Identification packets are required; with fewer, testobj itself is
                // marked INCONCLUSIVE and none of the three subtests is added.
                if (getIdentity.Count > 1)
                {
                    //VERIFY TWO IDENTIFICATION PACKET FROM PRx
                    var msgvalue = getIdentity[0].iMsgElements.GetMsgElement(MsgDecodedEnum.Basic_Device_identifier).DecodedVal;
                    var msgvalue1 = getIdentity[1].iMsgElements.GetMsgElement(MsgDecodedEnum.Basic_Device_identifier).DecodedVal;
                    // Only the first two packets are compared, even if more were logged, and a
                    // mismatch is graded Warning rather than a failure.
                    if (msgvalue == msgvalue1)
                    {
                        TestSubobj1.UpdateTestResult(TestResult.PASS);
                        ObjComm.objhelper.UpdateTestResultswithTimeMapping(TestSubobj1, getIdentity[0].dStartTime, getIdentity[1].dStartTime,
                            "Logged Basic Device Identifiers are identical");
                    }
                    else
                    {
                        TestSubobj1.UpdateTestResult(TestResult.Warning);
                        ObjComm.objhelper.UpdateTestResultswithTimeMapping(TestSubobj1, getIdentity[0].dStartTime, getIdentity[1].dStartTime,
                            "Logged Basic Device Identifiers are different");
                    }

                    testobj.AddTest(TestSubobj1);

                    //CHECK IF THE TPT IS REMOVING THE POWER SIGNAL WITHIN (160+/-10)ms 
                    //CHECK IF TPT INITIATING NEXT DIGITAL PING WITHIN (1999+/-1)ms
                    Boolean b1 = false, d1 = false, c1 = false;

                    double d1t = 0, d2t = 0;
                    // Each entry of idx is a group of messages whose First and Last give the start
                    // and end points used for the timing checks; two groups are needed.
                    var idx = ModuleHelperTPT.GetAttachDetachPair(QiPktData.allmgs);

                    if (idx.Count>1)
                    {

                        // Covers only the first two groups: the shutdown check runs for both, but
                        // the next-ping check runs only for i = 0 because it reads idx[i + 1].
                        for (int i = 0; i <2; i++)
                        {
                            var first = idx[i].First();
                            var last = idx[i].Last();
                            // This is the first message with the given type code that starts after
                            // the group's first message; it serves as the start point of the
                            // next-ping gap.
                            var sub2 = QiPktData.allmgs.Find(x => (uint)x.msgType == 0x00001009 && x.dStartTime > first.dStartTime);

                            // Once one shutdown time falls out of range, b1 skips later checks and
                            // CSV rows, so only the first failure is reported.
                            if (!b1)
                            {
                                // Gap in seconds, rounded to 3 places, from the end of the first
                                // message to the start of the last; for example, a stop at 10.000
                                // and a start at 10.162 give 0.162, which is inside 0.15 to 0.17.
                                d1t = Math.Round((last.dStartTime - first.dStopTime), 3);
                                if (d1t >= 0.15 && d1t <= 0.17)
                                {
                                }
                                else
                                {
                                    b1 = true;
                                    TestSubobj2.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(TestSubobj2, first.GlobalPktIndex, first.dStartTime, last.dStopTime,
                                        "TPT failed to remove the power signal within limits at " + StaticHelpers.FormatTime(first.dStartTime) + " Measured " + StaticHelpers.FormatTime(d1t));
                                }

                                sb1.Append(($"{first.dStartTime},{last.dStopTime},{d1t}" + "\n"));
                            }

                            if (!c1 && i < 1)
                            {
                                if (sub2 != null)
                                {
                                    // Gap from the end of sub2 to the start of the next group; for
                                    // example, 5.000 and 6.999 give 1.999, which is inside 1.998
                                    // to 2.000.
                                    d2t = idx[i + 1].First().dStartTime - sub2.dStopTime;
                                    d2t = Math.Round(d2t, 3);

                                    if (d2t >= 1.998 && d2t <= 2)
                                    {
                                        // d1 makes sure the passing time mapping is recorded only
                                        // once.
                                        if (!d1)
                                        {
                                            d1 = true;
                                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(TestSubobj3, sub2.dStopTime,
                                                idx[i + 1].First().dStartTime);
                                        }
                                    }
                                    else
                                    {
                                        c1 = true;
                                        TestSubobj3.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        ObjComm.objhelper.UpdateTestResultswithMapping(TestSubobj3,
                                            sub2.GlobalPktIndex, sub2.dStopTime, idx[i + 1].First().dStartTime,
                                            "TPT failed to initiate next digital ping within limits at " + StaticHelpers.FormatTime(sub2.dStopTime) + " Measured " + StaticHelpers.FormatTime(d2t));
                                    }
                                }
                                else
                                {
                                    // With no matching message after the group start, the gap
                                    // cannot be measured, so subtest 3 is marked INCONCLUSIVE.
                                    c1 = true;
                                    TestSubobj3.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    ObjComm.objhelper.UpdateTestResultswithTimeMapping(TestSubobj3, last.dStartTime, last.dStopTime, "TPT failed to measure 1V pk-pk");
                                }

                                // Only a measured gap gets a CSV row, so sb2 can stay empty.
                                if (sub2 != null)
                                    sb2.Append(($"{sub2.dStopTime},{idx[i + 1].First().dStartTime},{d2t}" + "\n"));

                            }

                        }

                        // Any result other than INCONCLUSIVE is replaced with PASS and mapped to
                        // the first group's times.
                        if (TestSubobj2.TestResult != TestResult.INCONCLUSIVE)
                        {
                            TestSubobj2.UpdateTestResult(TestResult.PASS);
                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(TestSubobj2, idx[0].First().dStopTime, idx[0].Last().dStartTime);
                            TestSubobj2.UpdateTestDesc("TPT removed the power signals at (160±10)ms after initiating Digital Ping");
                        }

                        testobj.AddTest(TestSubobj2);

                        // Subtest 3 passes unless the single check above marked it INCONCLUSIVE.
                        if (TestSubobj3.TestResult != TestResult.INCONCLUSIVE)
                        {
                            TestSubobj3.UpdateTestResult(TestResult.PASS);
                            TestSubobj3.UpdateTestDesc("TPT initiated next Digital Ping at (1999±1)ms");
                        }
                        testobj.AddTest(TestSubobj3);

                        if (storedataInCsv)
                        {
                            // The path is built from the report temp directory and the test's
                            // short name; the StreamWriter path constructor overwrites any
                            // existing file.
                            var csvfileName = FWAppObj.FWHost.DirTempreport + @"\ReferenceData\" +
                                            EnumHelper.GetTestCaseShortNameFromEnum(testCase.TestCaseEnum) +
                                            "_Tstart_Tsilent.csv";
                            using (var writer = new System.IO.StreamWriter(csvfileName))
                            {
                                writer.WriteLine("Tduration (sec)");
                                writer.WriteLine("Digital Ping Start time (sec),Shutdown Stop time (sec),Tduration (sec)");
                                // Each row in sb1 and sb2 already ends with a newline, so
                                // WriteLine adds a blank line after each block.
                                writer.WriteLine(sb1);
                                writer.WriteLine("\n");
                                writer.WriteLine("TnextPing (sec)");
                                writer.WriteLine("CoilPkPk stop time (sec),Digital Ping start time (sec), TnextPing (sec),");
                                writer.WriteLine(sb2);
                            }
                        }
                    }
                    else
                    {
                        // With fewer than two groups, only subtest 2 is added, marked
                        // INCONCLUSIVE; subtest 3 is never reported.
                        TestSubobj2.UpdateTestDesc("TPT unable to send atleast two Digital Pings");
                        TestSubobj2.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testobj.AddTest(TestSubobj2);
                    }

                }
                else
                {
                    testobj.UpdateTestDesc("TPT unable to receive two Identification packets");
                    testobj.UpdateTestResult(TestResult.INCONCLUSIVE);
                }
            }
            catch (Exception ex)
            {
                // Subtests added before an exception stay on testobj; the error is only logged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return result;
        }

        /// <summary>
        /// Builds the status list that ExecuteTestcase passes to waitforvalidMsgs: a single element
        /// for the Standard Identification packet, with the texts shown while it is logged or still
        /// awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> AllMsgsforStatus = new List<StatusMessageElement>();
            //IDENTIFICATION RECEIVED: Determine whether PRx has sent Identification packet 

            StatusMessageElement msgoperatingFrq = new StatusMessageElement(MsgType.Standard_Identification, false, 1, MsgDecodedEnum.NONE);
            msgoperatingFrq.strReceivedExpData = "TPT logged Identification packet.";
            msgoperatingFrq.strNotreceivedExpData = "TPT yet to log Identification packet, please wait until PRx sends Identification packet!";
            AllMsgsforStatus.Add(msgoperatingFrq);


            StatusMessage stmsg = new StatusMessage(AllMsgsforStatus, 1);
            return stmsg;
        }
        #endregion
    }
}
