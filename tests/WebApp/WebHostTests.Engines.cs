using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using AppFrameWork;
using AppFrameWork.DataBaseInfo;
using C3WebApp.Models;
using Microsoft.AspNetCore.Hosting;
using Newtonsoft.Json;
using QiDataModelTPR;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using SQLiteORM.C3Models;
using TesterStandIn;
using WelriNo;
using Xunit;

namespace Tests.WebApp
{
    /// <summary>
    /// Runs TPR compliance tests through the engines of the web back end against the tester
    /// stand-in. A run starts as the test-list route starts it: QI_EngineTPR.ExecuteTestCases with
    /// the selected test in CommonHelper.AllMoiTestList, whose key picks the engine. The stand-in
    /// grants no licence and plays no Qi packets; when the tester is told to start a test, the test
    /// plays the firmware's test-ended assertion (so the code's own waits end), and it answers the
    /// operator pop-ups through the UI's reply route. The MP:TPR back end runs in an application
    /// domain of its own (the engine and the framework are process-wide singletons).
    /// </summary>
    public partial class WebHostTests
    {
        [Fact]
        public void OlderFrameworkTestRunsThroughQiTestEngineToItsRecordedResult()
        {
            TestCaseDetails test = null;
            ResultsKeeperInfo kept = null;
            RunThroughTprEngine("C3:TPR", QIAppMode.V_1_2_4, () => test = CatalogueTest("TD_5_3_2_2_Test4", "V_1_2_4", QIAppMode.V_1_2_4),
                () => kept = CommonHelper.resultsKeeper.Find(r => r.updatedTestCaseDetails == test));

            // The capture holds no digital ping: the test's own validation records a critical fail.
            Assert.Equal(TestResult.FAIL_CRITICAL, test.TestResultObject.TestResult);
            Assert.Equal("Could not find digital ping, verify setup and re-run", test.TestResultObject.TestDesc);
            Assert.NotNull(kept);
        }

        [Fact]
        public void BroughtInNewerFrameworkTestRunsThroughQiTestExecutionEngineToItsRecordedResult()
        {
            TestCaseDetails test = null;
            int started = 0;
            WithTprBackEnd("C3:TPR", (url, client, server) =>
            {
                global::AppFrameWork.MOIConfiguration.ESDFModel esdf = AppController.projectConfiguration.EsdfConfigurationModel;
                DutProfile profile = LordeLix.QIHelper._dutProfile;
                try
                {
                    SelectCertification(url, client, QIAppMode.V_1_3_3);
                    // A DUT profile the engine's support check accepts, set as the UI sets it (ESDF).
                    string form = JsonConvert.SerializeObject(new { Esdf_Elements = new[] { new { Field = "PowerProfile", Value = "PC" } } });
                    Send(client, HttpMethod.Put, url + "/api/TestConfiguration/PutEsdfData", form);
                    RunSelected(QIAppMode.V_1_3_3, () => test = CatalogueTest("TEST_PTX_CPX_POW_S13_ADT_001", "V_1_3_3", QIAppMode.V_1_3_3));
                    started = server.TestCaseNo;
                }
                finally
                {
                    AppController.projectConfiguration.SetEsdfConfig(esdf);
                    LordeLix.QIHelper._dutProfile = profile;
                }
            });

            // The engine found the test's class by its catalogue row, and the class started its tester
            // test (24); the capture holds no digital ping, which the engine records before validation.
            Assert.Equal(24, started);
            Assert.Equal(TestResult.FAIL, test.TestResultObject.TestResult);
            Assert.Equal("Power Transmitter does not initiate a Digital Ping", test.TestResultObject.TestDesc);
        }

        [Fact]
        public void NewerFrameworkQiTestRunsThroughQiTestExecutionEngineToItsRecordedResult()
        {
            TestCaseDetails test = null;
            ResultsKeeperInfo kept = null;
            RunThroughTprEngine("C3:TPR", QIAppMode.V_1_3_3, () => test = CatalogueTest("TEST_PTX_CPX_PNG_S01_EPT_003", "V_1_3_3", QIAppMode.V_1_3_3),
                () => kept = CommonHelper.resultsKeeper.Find(r => r.updatedTestCaseDetails == test));

            // The DUT profile configured is none of those the engine's support check accepts, so
            // it blocks the test.
            Assert.Equal(TestResult.Blocked, test.TestResultObject.TestResult);
            Assert.Equal("Test case is not supported for :" + LordeLix.QIHelper._dutProfile + " Power Profile", test.TestResultObject.TestDesc);
            Assert.NotNull(kept);
        }

        [Fact]
        public void LicensedTestRunsFromTheRunRouteToItsRecordedResult()
        {
            ConnectionSetupInfo info = null;
            List<string> listed = null;
            ResultsKeeperInfo kept = null;
            WithTprBackEnd("C3:TPR", (url, client, server) =>
            {
                // The 1.3 BPP module's bit in the tester's licence word (this test's own call); then
                // the user connects again, picks the V1.3.3 certification, gets its BPP test list
                // and runs one test of it.
                server.PutLicenceBits((ushort)C3_hardwareLicense.QI_V1_3_BPP);
                info = ConnectRoute.Connect(client, url);
                SelectCertification(url, client, QIAppMode.V_1_3_3);
                listed = JsonConvert.DeserializeObject<List<TestSelectionNode>>(client.GetStringAsync(url + "/api/TestConfiguration/GetTestCaseList/BPP").Result)
                    .SelectMany(family => family.Children).SelectMany(chapter => chapter.Children).Select(test => test.Key).ToList();
                string selected = listed.Single(key => key == "TEST PTX CPX POW S13 ADT 001");
                client.PostAsync(url + "/api/TestConfiguration/PostTestListToExecute/0/false", new StringContent(JsonConvert.SerializeObject(new[] { selected }), Encoding.UTF8, "application/json")).Wait();
                for (int i = 0; i < 600 && FWAppObj.FWHost.TestExecutionState != HostState.READY; i++)
                    Thread.Sleep(100);
                kept = CommonHelper.resultsKeeper.Find(r => r.updatedTestCaseDetails.TestCaseEnum == ComplianceTestEnum.TEST_PTX_CPX_POW_S13_ADT_001);
            });

            Assert.Equal("Permanent License Activated", info.LicenseInfo.Single(l => l.ModuleName == "1.3 BPP").ModuleStatus);
            Assert.True(listed.Count > 1);
            // The run route ran the selected test in the newer framework's engine, whose profile
            // check records its result for the BPP profile the list was asked for.
            Assert.Equal(TestResult.Blocked, kept.updatedTestCaseDetails.TestResultObject.TestResult);
            Assert.Equal("Test case is not supported for :BPP Power Profile", kept.updatedTestCaseDetails.TestResultObject.TestDesc);
        }

        [Fact]
        public void MppTestRunsThroughMppTestExecutionEngineToItsRecordedResult()
        {
            string[] recorded = InMpTprDomain()[0];

            Assert.Equal(AppModule.MPP_TPR.ToString(), recorded[0]);
            Assert.Equal(TestResult.SKIPPED.ToString(), recorded[1]);
            Assert.Equal("Test case is not supported for :" + recorded[3] + " Power Profile", recorded[2]);
        }

        [Fact]
        public void OlderFrameworkValidateTestJudgesTheSuppliedPackets()
        {
            TestResult[] results = null;
            string[] descs = null;
            WithTprBackEnd("C3:TPR", (url, client, server) =>
            {
                // An EPT packet with the code the test expects, then the next digital ping 20 ms
                // after its end; and the same EPT packet with no ping after it.
                int code = (int)global::AppFrameWork.AdditionalTestcasesEnum_V_1_3.IF_FEATURE - (int)global::AppFrameWork.AdditionalTestcasesEnum_V_1_3.EPT_PWR_SUBCODE_00;
                List<iMsg> withPing = new List<iMsg> { Packet(MsgType.End_Power_Transfer, 1.000, 1.010, MsgDecodedEnum.EPT_CANCEL, code), Packet(MsgType.DPING, 1.030, 1.100) };
                List<iMsg> withoutPing = new List<iMsg> { Packet(MsgType.End_Power_Transfer, 1.000, 1.010, MsgDecodedEnum.EPT_CANCEL, code) };
                TestCaseDetails passed = ValidateOlderTest("QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_003", withPing);
                TestCaseDetails failed = ValidateOlderTest("QiDataModelTPR.QITestCasesV_1_3_2.TD_8_1_1_TEST_PTX_CPX_PNG_S01_EPT_003", withoutPing);
                results = new[] { passed.TestResultObject.TestResult, failed.TestResultObject.TestResult };
                descs = new[] { passed.TestResultObject.TestDesc, failed.TestResultObject.TestDesc };
            });

            Assert.Equal(TestResult.PASS, results[0]);
            Assert.Contains("[Limit ≤ 28ms]", descs[0]);
            Assert.Equal(TestResult.FAIL, results[1]);
            Assert.Equal("Power Transmitter did not remove the power signal after the illegal packet", descs[1]);
        }

        [Fact]
        public void NewerFrameworkSavedTraceIsRevalidatedOffline()
        {
            string[] recorded = InMpTprDomain()[1];

            // The trace was saved with the two Qi packets captured; the live capture was cleared
            // before the reload, and the reload gives both packets back from the saved trace.
            Assert.Equal("True", recorded[0]);
            Assert.Equal("2", recorded[1]);
            Assert.Equal("0", recorded[2]);
            Assert.Equal("2", recorded[3]);
            // Validated offline, the reloaded packets give the identification phase and the ping
            // phase before it; the check stops at the ping phase's data packet, which the capture
            // does not hold.
            Assert.Equal(TestResult.INCOMPLETE.ToString(), recorded[4]);
            Assert.Equal("Data packet was not found. Verify setup and rerun.", recorded[5]);
        }

        [Fact]
        public void RunTraceIsValidatedOfflineThroughTheDebugModeRoute()
        {
            string[] recorded = InMpTprDomain()[2];

            // For a DUT profile that supports it, the test ran (the capture holds no ping) ...
            Assert.Equal(TestResult.FAIL.ToString(), recorded[0]);
            Assert.Equal("Power Transmitter does not initiate a Digital Ping", recorded[1]);
            // ... and its end saved the trace with the test's JSON packed in under the trace's name.
            Assert.Contains(recorded[9] + ".json", recorded[2].Split('|'));
            // The route found the trace in the folder, read the test from its JSON, validated it
            // with the MPP engine and wrote the offline report beside the capture: a folder per
            // test, holding the error-status list of the reloaded trace's messages (the stand-in's
            // test-ended assertion).
            Assert.Equal("200", recorded[3]);
            Assert.Equal("Offline Validation completed for all 1 traces", recorded[4]);
            Assert.StartsWith("OfflineReport_", recorded[5]);
            Assert.Equal(Path.Combine(recorded[5], recorded[8], recorded[9] + "_ErrorStatus.csv"), recorded[6]);
            Assert.Contains("FW_Assertion", recorded[7]);
        }

        /// <summary>Runs in the MP:TPR application domain.</summary>
        public sealed class MpTprRun : MarshalByRefObject
        {
            public override object InitializeLifetimeService()
            {
                return null;
            }

            public string[] RunMppTest()
            {
                TestCaseDetails test = null;
                string[] recorded = null;
                RunThroughTprEngine("MP:TPR", QIAppMode.MPP, () =>
                {
                    test = CatalogueTest("MPP_PTX_POW_Digital_Ping_128kHz", "MPP", QIAppMode.MPP);
                    // The MPP engine runs the selected tests position by position, in the order of
                    // the project's position selection; the catalogue lists no coil positions, so
                    // the selection holds the (empty) position of this test.
                    CommonHelper.PositionFilter = new List<string> { CommonHelper.GetPositionInfo_MPP(test.TestCaseEnum) };
                    return test;
                }, () => recorded = new[] { FWAppObj.FWHost.AppMode.ToString(), test.TestResultObject.TestResult.ToString(), test.TestResultObject.TestDesc, LordeLix.QIHelper._dutProfile.ToString() });
                return recorded;
            }

            /// <summary>
            /// Captures a test's stream with two Qi packets (start and stop of the service, which
            /// saves the trace), clears the live capture, then loads the saved trace and validates
            /// it offline as TestValidationOffline does for an MPP test of the TPR side.
            /// </summary>
            public string[] RevalidateSavedTrace()
            {
                string[] recorded = null;
                WithTprBackEnd("MP:TPR", (url, client, server) =>
                {
                    SelectCertification(url, client, QIAppMode.MPP);
                    recorded = CaptureAndRevalidate(server);
                });
                return recorded;
            }

            /// <summary>
            /// Runs the MPP test for a DUT profile that supports it (set through the route the UI
            /// uses), so that the run's end saves its trace with the test's JSON packed in; then
            /// validates the folder holding that trace offline through the debug-mode route.
            /// </summary>
            public string[] ValidateRunTraceThroughRoute()
            {
                string[] recorded = null;
                WithTprBackEnd("MP:TPR", (url, client, server) =>
                {
                    SelectCertification(url, client, QIAppMode.MPP);
                    string profile = JsonConvert.SerializeObject(new { qiSpecMode = "2.2", powerProfile = "PC" });
                    client.PutAsync(url + "/api/CustomAPIConfiguration_MPPTPR/PutSelectedQiSpecMode_MPP", new StringContent(profile, Encoding.UTF8, "application/json")).Wait();
                    // A new report folder for this run: in the first run's folder the run would resume that project.
                    client.PutAsync(url + "/api/TestConfiguration/Putuploadedtestsequence", new StringContent("")).Wait();
                    recorded = RunAndValidateOffline(url, client);
                });
                return recorded;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private static string[] RunAndValidateOffline(string url, HttpClient client)
            {
                TestCaseDetails test = null;
                RunSelected(QIAppMode.MPP, () =>
                {
                    test = CatalogueTest("MPP_PTX_POW_Digital_Ping_128kHz", "MPP", QIAppMode.MPP);
                    CommonHelper.PositionFilter = new List<string> { CommonHelper.GetPositionInfo_MPP(test.TestCaseEnum) };
                    return test;
                });
                // The run's end saves the capture as the signal folder's trace, named by the test's short name.
                string trace = FWAppObj.FWHost.DirSignalPath + test.TestCaseEnum.GetTestCaseShortNameFromEnum() + ".grltrace";
                string captures = Path.Combine(Path.GetTempPath(), "captures-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(captures);
                try
                {
                    string[] packed = new string[0];
                    if (File.Exists(trace))
                    {
                        using (System.IO.Compression.ZipArchive zip = System.IO.Compression.ZipFile.OpenRead(trace))
                            packed = zip.Entries.Select(e => e.Name).ToArray();
                        File.Copy(trace, Path.Combine(captures, Path.GetFileName(trace)));
                    }
                    string body = JsonConvert.SerializeObject(new { capturefilePath = captures, clearOldReport = true });
                    HttpResponseMessage response = client.PutAsync(url + "/api/DebugMode/PutLoadCaptureFileAdminMode", new StringContent(body, Encoding.UTF8, "application/json")).Result;
                    string[] reports = Directory.GetDirectories(captures);
                    string[] csvs = Directory.GetFiles(captures, "*.csv", SearchOption.AllDirectories);
                    return new[] { test.TestResultObject.TestResult.ToString(), test.TestResultObject.TestDesc, string.Join("|", packed),
                        ((int)response.StatusCode).ToString(), CommonHelper.OfflineValidationStatus, string.Join("|", reports.Select(Path.GetFileName)),
                        string.Join("|", csvs.Select(f => f.Substring(captures.Length + 1))), string.Join("|", csvs.Select(f => File.ReadAllLines(f).Last())),
                        test.TestCaseEnum.ToString(), test.TestCaseEnum.GetTestCaseShortNameFromEnum() };
                }
                finally
                {
                    try { Directory.Delete(captures, true); } catch (IOException) { }
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private static string[] CaptureAndRevalidate(TesterStandInServer server)
            {
                const string name = "MPP_PTX_POW_Digital_Ping_128kHz";
                TestCaseDetails test = CatalogueTest(name, "MPP", QIAppMode.MPP);
                QI_TesterCommCfg comm = QI_TesterCommCfg.GetTesterCommCfgObject();
                comm.Start_Service(name);
                server.QueueDmaData(DMAList.DMA0_QiPacketStream, TestStatusRecord(TestStatus.Test_Started, 1000));
                // The digital ping answered with a Signal Strength packet, then the Identification packet.
                server.QueueDmaData(DMAList.DMA0_QiPacketStream, QiPacketRecord(100000, 110000, 0x01, 0x80));
                server.QueueDmaData(DMAList.DMA0_QiPacketStream, QiPacketRecord(200000, 220000, 0x71, 0x13, 0x00, 0x2A, 0x00, 0x00, 0x00, 0x01));
                server.QueueDmaData(DMAList.DMA0_QiPacketStream, TestStatusRecord(TestStatus.Test_End, 2000));
                for (int wait = 0; wait < 100 && (comm.m_StrmSrv.FWAserMsgList.Count < 2 || comm.m_StrmSrv.QiMsgList.Count < 2); wait++)
                    Thread.Sleep(50);
                int captured = comm.m_StrmSrv.QiMsgList.Count;
                comm.Stop_Service(name);
                // The trace as the data store writes it and the results keeper records it: folder, the name.
                string trace = FWAppObj.FWHost.DirSignalPath + name + ".grltrace";
                bool saved = File.Exists(trace);

                // The live capture is cleared: only the saved trace can give the packets back.
                comm.m_StrmSrv.m_objStreamerData.objProtocolDecode.ResetMsgList();
                int cleared = comm.m_StrmSrv.AllQImsgs.Count;
                CommonHelper.GRLplot.reloadSavedTrace(trace, false, false);
                CommonHelper.GRLplot.m_objSniffer.UpdatedPacketHeader();
                int reloaded = comm.m_StrmSrv.QiMsgList.Count;
                string reportPath = Path.Combine(Path.GetTempPath(), "offline-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(reportPath);
                TestCaseDetails result = ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.OfflineTestcaseValidationEngine(test.TestCaseEnum, true, out bool executed, reportPath, true, name, test.m_TestDetailsfromSpecVersion);
                try { Directory.Delete(reportPath, true); } catch (IOException) { }
                return new[] { saved.ToString(), captured.ToString(), cleared.ToString(), reloaded.ToString(), result.TestResultObject.TestResult.ToString(),
                    string.Join(" / ", result.TestResultObject.TestList.Select(t => t.TestDesc)) };
            }
        }

        private static string[][] m_MpTprRecorded = null;

        /// <summary>
        /// The MP:TPR back end reads its mode from the appconfiguration.bin next to the program:
        /// its runs go to one application domain whose base folder holds the test's assemblies and
        /// the MP:TPR mode file. The domain stays until the process ends (its stream threads keep
        /// an unload from finishing). It makes the MPP run, then the capture and its offline
        /// validation, then a supported run whose trace the debug-mode route validates, once, in
        /// this order (the offline validation leaves the engine's state changed), and keeps what
        /// they recorded.
        /// </summary>
        private static string[][] InMpTprDomain()
        {
            if (m_MpTprRecorded == null)
            {
                string binDir = AppDomain.CurrentDomain.BaseDirectory;
                string baseDir = Path.Combine(Path.GetTempPath(), "mp-tpr-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(baseDir);
                AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(baseDir, true); } catch (Exception) { } };
                foreach (string file in Directory.GetFiles(binDir))
                {
                    string name = Path.GetFileName(file);
                    if (name.IndexOf('\\') < 0 && name != "appconfiguration.bin")
                        File.Copy(file, Path.Combine(baseDir, name));
                }
                File.Copy(Path.Combine(binDir, "..", "..", "..", "003_C3BrowserApp", "appconfiguration", "MPP_TPR", "appconfiguration.bin"),
                    Path.Combine(baseDir, "appconfiguration.bin"));
                AppDomainSetup setup = new AppDomainSetup { ApplicationBase = baseDir, ConfigurationFile = Path.Combine(baseDir, "Tests.dll.config") };
                AppDomain domain = AppDomain.CreateDomain("MP:TPR", null, setup);
                MpTprRun run = (MpTprRun)domain.CreateInstanceAndUnwrap(typeof(MpTprRun).Assembly.FullName, typeof(MpTprRun).FullName);
                m_MpTprRecorded = new[] { run.RunMppTest(), run.RevalidateSavedTrace(), run.ValidateRunTraceThroughRoute() };
            }
            return m_MpTprRecorded;
        }

        /// <summary>
        /// One test case as the test list of its certification holds it (ModuleHelperTPR.GetAllTestList
        /// builds each case from its catalogue row so), selected.
        /// </summary>
        private static TestCaseDetails CatalogueTest(string testName, string ctsVersion, QIAppMode moi)
        {
            QiTestCaseModel row = AppController.DatabaseQueriedData.GetTestCaseCompleteDetailsDB().Values
                .First(x => x.TEST_NAME == testName && x.CTS_VERSION.ToString() == ctsVersion);
            ComplianceTestEnum testcaseEnum = DBHelper.ParseEnumFromDB<ComplianceTestEnum>(row.TEST_NAME);
            CTS_ChapterGroup chapterEnum = DBHelper.ParseEnumFromDB<CTS_ChapterGroup>(row.CHAPTER_NAME);
            SupportedPowerProfile powerprofileEnum = DBHelper.ParseEnumFromDB<SupportedPowerProfile>(row.POWER_PROFILE);
            TestGroup testGrp;
            Enum.TryParse(testcaseEnum.GetTestGroupEnum(), out testGrp);
            TestCaseDetails test = new TestCaseDetails(testcaseEnum, row.TEST_DESCRIPTION, testGrp, row.TEST_NAME, false, moi)
            {
                m_TestDetailsfromSpecVersion = new TestChangeData(row.TESTCASE_ID, row.TESTCASE_ID != null ? row.TC_SHORT_NAME.Replace(row.TESTCASE_ID, "") : row.TC_SHORT_NAME,
                    string.Format("{0}", chapterEnum), string.Format("{0}", powerprofileEnum)),
                m_ChapterGroup = chapterEnum,
            };
            test.TestResultObject.iSupportProfile = powerprofileEnum;
            test.TestResultObject.TestCoilType = DBHelper.ParseEnumFromDB<CoilType>(row.COIL_TYPE);
            test.m_TestDetailsfromSpecVersion.SelectedSpecVersion = AppController.DatabaseQueriedData.GetCTS_QiAPPMode(row.CTS_VERSION);
            test.MoiEnumValue = moi;
            test.TestResultObject.m_IsSelected = true;
            test.IsSelected = true;
            return test;
        }

        /// <summary>A decoded Qi packet as the decoder hands it on, with one decoded field.</summary>
        private static QIMsg Packet(MsgType type, double start, double stop, MsgDecodedEnum field = MsgDecodedEnum.NONE, int value = 0)
        {
            QIMsg packet = new QIMsg { msgType = type, msgCategory = MsgCategory.RPP, dStartTime = start, dStopTime = stop, iMsgElements = new List<QIMsgElement>() };
            if (field != MsgDecodedEnum.NONE)
                packet.iMsgElements.Add(new QIMsgElement(field, value, value));
            return packet;
        }

        /// <summary>
        /// Validates the packets through an older-framework test's ValidateTest, the test set up as
        /// QiTestEngine sets it up and its capture holding the given packets.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static TestCaseDetails ValidateOlderTest(string className, List<iMsg> packets, string ctsVersion = "V_1_3_3")
        {
            iTestCase testcase = (iTestCase)Activator.CreateInstance(typeof(QI_TesterCommCfg).Assembly.GetType(className));
            TestCaseDetails test = CatalogueTest(testcase.GetType().Name, ctsVersion, (QIAppMode)Enum.Parse(typeof(QIAppMode), ctsVersion));
            testcase.ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            testcase.testCase = test;
            testcase.qIvalidationhelpers.Add(new QIvalidationhelper(packets, default(ComplianceSubtestEnum), CoilType.Primary_Cell_PTx));
            testcase.ValidateTest();
            return test;
        }

        /// <summary>
        /// Validates the packets through a newer-framework test (TCExecutionAbstract), the test set
        /// up as QI_TestExecutionEngine sets it up and its capture holding the given packets.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static TestCaseDetails ValidateNewerTest(string className, List<iMsg> packets, string ctsVersion = "V_1_3_3")
        {
            var testcase = (global::QiDataModelTPR.TestExecutionFiles.TCExecutionAbstract)Activator.CreateInstance(typeof(QI_TesterCommCfg).Assembly.GetType(className));
            TestCaseDetails test = CatalogueTest(testcase.GetType().Name, ctsVersion, (QIAppMode)Enum.Parse(typeof(QIAppMode), ctsVersion));
            testcase.ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            testcase.testCase = test;
            testcase.qIvalidationhelpers.Add(new QIvalidationhelper(packets, default(ComplianceSubtestEnum), CoilType.Primary_Cell_PTx));
            testcase.ValidateTest();
            return test;
        }

        /// <summary>
        /// A firmware debug-assertion record of the DMA0 stream: selector 00 00 00 01, an 8-byte
        /// time stamp, the low word and the high word (payload type 1 = test status in bits 7-4),
        /// then the word count, the end-of-packet byte and the twelve 0xFF code word.
        /// </summary>
        internal static byte[] TestStatusRecord(TestStatus status, ulong ticks)
        {
            List<byte> record = new List<byte> { 0, 0, 0, 1 };
            record.AddRange(BitConverter.GetBytes(ticks));
            record.AddRange(new byte[4]);
            record.AddRange(BitConverter.GetBytes((((int)status & 0x0F) << 4) | 0x01));
            int words = record.Count / 4;
            record.AddRange(new[] { (byte)words, (byte)(words >> 8), (byte)(words >> 16), (byte)0 });
            record.AddRange(Enumerable.Repeat((byte)0xFF, 12));
            record.AddRange(new byte[4]);
            return record.ToArray();
        }

        /// <summary>
        /// A Qi packet the receiver sent (ASK, as QImessageDecodeEngine decodes it) as a record of
        /// the DMA0 stream: selector 00 00 01 00, the start time stamp (8 bytes: high word, then low
        /// word, each low byte first), the packet (header, message, checksum = XOR of the others)
        /// padded with zeros to whole words, a status word (byte 2 the preamble bit count, byte 3 not
        /// 1, which marks an error record), the end time stamp; then the word count (3 bytes) and
        /// the end-of-packet byte, which holds the number of pad zeros, and the twelve 0xFF code
        /// word and four bytes more, as for TestStatusRecord.
        /// </summary>
        internal static byte[] QiPacketRecord(ulong startTicks, ulong endTicks, byte header, params byte[] message)
        {
            List<byte> packet = new List<byte> { header };
            packet.AddRange(message);
            packet.Add(packet.Aggregate((byte)0, (x, b) => (byte)(x ^ b)));
            int pad = (4 - packet.Count % 4) % 4;
            List<byte> record = new List<byte> { 0, 0, 1, 0 };
            record.AddRange(BitConverter.GetBytes((uint)(startTicks >> 32)));
            record.AddRange(BitConverter.GetBytes((uint)startTicks));
            record.AddRange(packet);
            record.AddRange(new byte[pad]);
            record.AddRange(new byte[] { 0, 0, 11, 0 });
            record.AddRange(BitConverter.GetBytes((uint)(endTicks >> 32)));
            record.AddRange(BitConverter.GetBytes((uint)endTicks));
            int words = record.Count / 4;
            record.AddRange(new[] { (byte)words, (byte)(words >> 8), (byte)(words >> 16), (byte)pad });
            record.AddRange(Enumerable.Repeat((byte)0xFF, 12));
            record.AddRange(new byte[4]);
            return record.ToArray();
        }

        /// <summary>
        /// Starts the stand-in and the back end in the given mode, connects through the connection
        /// route and runs the body; plays the test-ended assertion whenever the tester is told to
        /// start a test and answers pop-ups with OK meanwhile.
        /// </summary>
        private static void WithTprBackEnd(string seed, Action<string, HttpClient, TesterStandInServer> body)
        {
            // The back end's relative folders go to the test output folder, not among the test sources.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Environment.SetEnvironmentVariable("HOMEDRIVE", "./");
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            string url = "http://127.0.0.1:" + port;

            // No short-circuit board on the bench: with one, the MP:TPR engine runs only the OCP tests.
            using (TesterStandInServer server = new TesterStandInServer("127.0.0.1", 0, seed == "MP:TPR" ? "MPP_TPR" : "C3_TPR"))
            using (IWebHost host = C3WebApp.Program.CreateWebHostBuilder(new[] { "seed=" + seed, "IsElectron=false" }, url).Build())
            using (HttpClient client = new HttpClient())
            {
                server.Start();
                // The probe held the host's port until the stand-in had taken its own.
                probe.Stop();
                Environment.SetEnvironmentVariable(BrivatraEthernetLink.AddressSetting, null);
                Environment.SetEnvironmentVariable(BrivatraEthernetLink.PortSetting, server.Port.ToString());
                bool running = true;
                Thread helper = null;
                try
                {
                    host.Start();
                    Assert.Equal("Connected", ConnectRoute.Connect(client, url).TesterStatus);
                    helper = new Thread(() => PlayAndAnswer(url, client, server, ref running)) { IsBackground = true };
                    helper.Start();
                    body(url, client, server);
                }
                finally
                {
                    running = false;
                    helper?.Join();
                    EthernetEngine.EthernetCommunication.Dispose();
                    Environment.SetEnvironmentVariable(BrivatraEthernetLink.PortSetting, null);
                    host.StopAsync().Wait();
                }
            }
        }

        private static void PlayAndAnswer(string url, HttpClient client, TesterStandInServer server, ref bool running)
        {
            byte lastStatus = 0;
            ulong ticks = 1000;
            while (Volatile.Read(ref running))
            {
                byte status = server.TestStatus;
                if (status == 1 && lastStatus != 1)
                    server.QueueDmaData(DMAList.DMA0_QiPacketStream, TestStatusRecord(TestStatus.Test_End, ticks += 1000));
                lastStatus = status;
                WebUIMessage message = FWAppObj.FWHost.UIMessage;
                if (message != null && message.IsValid && FWAppObj.FWHost.UIMessageResponse != null && !FWAppObj.FWHost.UIMessageResponse.HasResponse)
                {
                    string reply = JsonConvert.SerializeObject(new WebUIMessageReply { ResponseButton = ResponseButton.OK });
                    client.PutAsync(url + "/api/App/PutMessageBoxResponse", new StringContent(reply, Encoding.UTF8, "application/json")).Wait();
                }
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Selects the certification through the route, gives the engine the selected test as the
        /// test-list route leaves it and starts the run; waits for the run to end (the engine sets
        /// the host state back to STANDBY), then reads what it recorded.
        /// </summary>
        private static void RunThroughTprEngine(string seed, QIAppMode certification, Func<TestCaseDetails> selectedTest, Action afterRun)
        {
            WithTprBackEnd(seed, (url, client, server) =>
            {
                SelectCertification(url, client, certification);
                RunSelected(certification, selectedTest);
                afterRun();
            });
        }

        /// <summary>Selects the certification through the route, by the text the UI sends (its description).</summary>
        private static void SelectCertification(string url, HttpClient client, QIAppMode certification)
        {
            string text = ((System.ComponentModel.DescriptionAttribute)Attribute.GetCustomAttribute(typeof(QIAppMode).GetField(certification.ToString()), typeof(System.ComponentModel.DescriptionAttribute))).Description;
            client.PutAsync(url + "/api/TestConfiguration/PutCertificationFilter/" + Uri.EscapeDataString(text), new StringContent("")).Wait();
        }

        /// <summary>Kept apart from the start-up: Mono runs the type initializers a method uses when it compiles it.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RunSelected(QIAppMode moi, Func<TestCaseDetails> selectedTest)
        {
            DateTime start = DateTime.Now;
            CommonHelper.AllMoiTestList = new Dictionary<QIAppMode, List<TestCaseDetails>> { { moi, new List<TestCaseDetails> { selectedTest() } } };
            FWAppObj.FWHost.HostState = HostState.READY;
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.ExecuteTestCases(0);
            Thread.Sleep(200);
            while (FWAppObj.FWHost.HostState != HostState.READY && DateTime.Now - start < TimeSpan.FromSeconds(60))
                Thread.Sleep(100);
        }
    }
}
