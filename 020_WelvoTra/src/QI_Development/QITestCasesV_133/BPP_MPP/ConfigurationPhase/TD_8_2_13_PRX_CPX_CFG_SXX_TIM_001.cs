/*
 * Captures one run of a packet controller subtest and checks the timing between consecutive
 * captured packets. ExecuteTestcase starts the tester service and asks ObjComm for subtest 13. It
 * waits for the signal strength, identification and configuration packets listed by AddStatusMsgs,
 * then stores the captured messages in a validation helper. ValidateTest must run after
 * ExecuteTestcase, because it reads only the first stored helper and passes it to ValidateSubtest.
 * ValidateSubtest measures Tstart and Tsilent for each adjacent pair from the signal strength
 * packet up to the configuration packet, and adds one pass or fail sub-result for each measure. It
 * can also export the measured intervals as a CSV file.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using static ElteNor.QIHelper;
using static WelvoTra.ModuleHelperTPT;
using System.Linq;
using System.Reflection;
using QiDataResultsModel;
using System.Text;
using System.IO;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.ConfigurationPhase
{
    public class TD_8_2_13_PRX_CPX_CFG_SXX_TIM_001 : iTestCase
    {
        /// <summary>
        /// Tester communication object from the constructor; it drives the capture and also maps
        /// sub-results to capture times.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;

        /// <summary>
        /// Holds one helper for each capture made by ExecuteTestcase; validation reads only index
        /// 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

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

        /// <summary>
        /// Sets a static flag on ModuleHelperTPT, so the config-phase check stays enabled for any
        /// code that reads it after this object is built.
        /// </summary>
        public TD_8_2_13_PRX_CPX_CFG_SXX_TIM_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool retstatus = false;
            // The service is started and stopped even when the test is not selected; only the
            // capture in between depends on selection.
            ObjComm.Start_Service(testCase.TestId, null, false);
            // An unselected test adds no helper, so ValidateTest later reports FAILED_TO_RUN for
            // it.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.POWER_TRANSFER_PACKET_CONTROLLER, 13, 1);
                // Blocks until the packets described by AddStatusMsgs are logged or the wait ends.
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the messages logged so far, together with the coil type, and uses no
                // compliance subtest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return retstatus;
        }

        public bool ValidateTest()
        {
            bool retstatus = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the overall result after ValidateSubtest has added its Tstart and
                    // Tsilent sub-results.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAILED_TO_RUN);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the result keeps whatever was set before the
                // throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return retstatus;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retstatus = false;
            // Each sub-result is added to testobj exactly once, either at its first failing pair
            // or on its pass path.
            QITestResult TStartResults = new QITestResult("TD_8_2_13 : Verify Tstart for the packets", 1);
            QITestResult TSilentResults = new QITestResult("TD_8_2_13 : Verify Tsilent for the packets", 1);
            try
            {
                // Read up front; it decides only whether the CSV export runs, not how the
                // intervals are judged.
                bool tpt_sent_dp = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.tpt_sent_digital_ping);
                // Groups the captured messages into lists; an empty result is reported below as a
                // digital ping that was not sent.
                List<List<iMsg>> listofIMsgsbtwpings = ModuleHelperTPT.GetAttachDetachPair(QiPktData.allmgs);
                List<QIMsg> IMsgsbtwpings = new List<QIMsg>();
                if (listofIMsgsbtwpings.Count > 0)
                {
                    for (int k = 0; k < listofIMsgsbtwpings.Count; k++)
                    {
                        // Uses the first group that holds a configuration packet and keeps only
                        // its IMsg-category entries; later groups are ignored. If no group
                        // qualifies, the list stays empty and the test ends as FAILED_TO_RUN.
                        if (listofIMsgsbtwpings[k].Find(x => x.msgType == MsgType.Cfg_Info) != null)
                        {
                            IMsgsbtwpings.AddRange(listofIMsgsbtwpings[k].FindAll(x => x.msgCategory == MsgCategory.IMsg).Cast<QIMsg>());
                            break;
                        }
                    }

                    List<QIMsg> BetweenTwoDigitalpings = new List<QIMsg>();
                    var packetfound = false;
                    // The window starts at the first signal strength packet and includes the first
                    // configuration packet after it. If there is no signal strength packet, the
                    // window is empty. If no configuration packet follows, the window runs to the
                    // end of the group.
                    foreach (var QIPacks in IMsgsbtwpings)
                    {
                        if (QIPacks.msgType == MsgType.sigstrength)
                            packetfound = true;
                        if (packetfound)
                        {
                            BetweenTwoDigitalpings.Add(QIPacks);
                            if (QIPacks.msgType == MsgType.Cfg_Info)
                            {
                                packetfound = false;
                                break;
                            }
                        }
                    }

                    // A window of a single packet leaves both loops without iterations, so both
                    // checks pass with no time mapping.
                    if (BetweenTwoDigitalpings.Count > 0)
                    {
                        double measuredTstart = 0.0, measuredTsilent = 0.0;
                        StringBuilder TStart_list = new StringBuilder();
                        // Each gap is the next packet's header start minus this packet's stop, in
                        // seconds. Example: a stop at 1.000 s and a next header at 1.015 s gives
                        // 15 ms and passes. A next header at 1.010 s gives 10 ms, which is below
                        // 11.5 ms and fails; the loop stops at that first failing pair.
                        for (int j = 0; j < BetweenTwoDigitalpings.Count - 1; j++)
                        {
                            measuredTstart = BetweenTwoDigitalpings[j + 1].dStartheaderTime - BetweenTwoDigitalpings[j].dStopTime;
                            if (measuredTstart < 0.0115 || measuredTstart > 0.019)
                            {
                                TStartResults.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(TStartResults,BetweenTwoDigitalpings[j].dStopTime, BetweenTwoDigitalpings[j + 1].dStartheaderTime, "Measured Tstart is " + measuredTstart.FormatTime(Units.MilliSec) + " expected limit is [11.5ms - 19ms]");
                                testobj.AddTest(TStartResults);
                                break;
                            }
                            // Rows are added only for pairs that passed, so after a failure the
                            // CSV lists the pairs before the failing one.
                            TStart_list.Append(string.Format("{0},{1},{2}\n", BetweenTwoDigitalpings[j + 1].dStartheaderTime, BetweenTwoDigitalpings[j].dStopTime, measuredTstart.ToString()));
                        }
                        if (TStartResults.TestResult != TestResult.FAIL)
                        {
                            TStartResults.UpdateTestResult(TestResult.PASS);
                            // On pass, the sub-result is mapped to the first pair's gap only.
                            if (BetweenTwoDigitalpings.Count > 1)
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(TStartResults, BetweenTwoDigitalpings[0].dStopTime, BetweenTwoDigitalpings[1].dStartheaderTime, "");
                            TStartResults.UpdateTestDesc("All measured time intervals Tstart satisfy 11.5 ms ≤ tstart ≤ 19 ms");
                            testobj.AddTest(TStartResults);
                        }

                        StringBuilder TSilent_list = new StringBuilder();
                        for (int j = 0; j < BetweenTwoDigitalpings.Count - 1; j++)
                        {
                            // Tsilent is measured to the next packet's start time, not its header
                            // start, and it has no upper limit. Example: a stop at 2.000 s and a
                            // next start at 2.004 s gives 4 ms, which fails.
                            measuredTsilent = BetweenTwoDigitalpings[j + 1].dStartTime - BetweenTwoDigitalpings[j].dStopTime;
                            if (measuredTsilent < 0.006)
                            {
                                TSilentResults.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(TSilentResults,BetweenTwoDigitalpings[j].dStopTime, BetweenTwoDigitalpings[j + 1].dStartTime, "Measured Tsilent is " + measuredTsilent.FormatTime(Units.MilliSec));
                                testobj.AddTest(TSilentResults);
                                break;
                            }
                            TSilent_list.Append(string.Format("{0},{1},{2}\n", BetweenTwoDigitalpings[j + 1].dStartTime, BetweenTwoDigitalpings[j].dStopTime, measuredTsilent.ToString()));
                        }
                        if (TSilentResults.TestResult != TestResult.FAIL)
                        {
                            TSilentResults.UpdateTestResult(TestResult.PASS);
                            if (BetweenTwoDigitalpings.Count > 1)
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(TSilentResults, BetweenTwoDigitalpings[0].dStopTime, BetweenTwoDigitalpings[1].dStartTime, "");
                            // A gap of exactly 6 ms passes, because only values below 0.006 s
                            // fail.
                            TSilentResults.UpdateTestDesc("All measured time intervals tsilent satisfy tsilent > 6 ms");
                            testobj.AddTest(TSilentResults);
                        }

                        if (tpt_sent_dp)
                        {
                            // The file goes under DirTempreport\ReferenceData and is named after
                            // the test's short name. StreamWriter overwrites any earlier file of
                            // the same name.
                            string FilePath = FWAppObj.FWHost.DirTempreport + "\\ReferenceData\\" + testCase.TestCaseEnum.GetTestCaseShortNameFromEnum() + "_Tstart_Tsilent.csv";
                            using (StreamWriter sw = new StreamWriter(FilePath))
                            {
                                sw.WriteLine("Tstart (sec)");
                                sw.WriteLine("Data Packet stop time (sec),Next Data Packet Header start time (sec), Tstart (sec)");
                                sw.WriteLine(TStart_list);
                                sw.WriteLine("\n");
                                sw.WriteLine("Tsilent (sec)");
                                sw.WriteLine("Data Packet stop time (sec),Next Data Packet start time (sec),Tsilent (sec)");
                                sw.WriteLine(TSilent_list);
                            }
                        }
                    }
                    else
                    {
                        // Reached when the chosen group has no signal strength packet, or when no
                        // group had a configuration packet.
                        testobj.UpdateTestResult(TestResult.FAILED_TO_RUN);
                        testobj.UpdateTestDesc("TPT didn't logged Configuration packet");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.FAILED_TO_RUN);
                    testobj.UpdateTestDesc("TPT unable to send the Digital Ping");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return retstatus;
        }

        /// <summary>
        /// Lists the three packets to wait for in order 1 to 3, with the text shown once each is
        /// logged and the text shown while it is still awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> objstatus = new List<StatusMessageElement>();
            StatusMessageElement objsignalpackets = new StatusMessageElement(MsgType.sigstrength, false, 1, MsgDecodedEnum.Defaultvalue);
            objsignalpackets.strReceivedExpData = "TPT logged Signal strength packet.";
            objsignalpackets.strNotreceivedExpData = "TPT yet to log Signal strength packet, please wait until PRx sends Signal strength packet!";
            objstatus.Add(objsignalpackets);

            StatusMessageElement objIDhex = new StatusMessageElement(MsgType.Identification, false, 2, MsgDecodedEnum.Defaultvalue);
            objIDhex.strReceivedExpData = "TPT logged Identification packet.";
            objIDhex.strNotreceivedExpData = "TPT yet to log Identification packet, please wait until PRx sends Identification packet!";
            objstatus.Add(objIDhex);

            StatusMessageElement objcfghex = new StatusMessageElement(MsgType.Cfg_Info, false, 3, MsgDecodedEnum.Defaultvalue);
            objcfghex.strReceivedExpData = "TPT logged Configuration packet.";
            objcfghex.strNotreceivedExpData = "TPT yet to log Configuration packet, please wait until PRx sends Configuration packet!";
            objstatus.Add(objcfghex);

            return new StatusMessage(objstatus, 3);
        }
    }
}
