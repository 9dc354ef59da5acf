using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AppFrameWork;
using AppFrameWork.DataBaseInfo;
using LordeLix;
using Microsoft.AspNetCore.Hosting;
using Newtonsoft.Json;
using QiDataModelTPR;
using QiDataResultsModel;
using SQLiteORM.C3Models;
using TesterStandIn;
using WelriNo;
using Xunit;

namespace Tests.WebApp
{
    /// <summary>
    /// Runs TPR compliance tests through the TPR engine of the web back end (C3:TPR) against the
    /// tester stand-in: QI_EngineTPR.ExecuteTestCases with the selected test in the MOI list, as
    /// the test-list route leaves it, picks the engine by the MOI key. The stand-in grants no
    /// licence and plays no Qi packets; the test plays the firmware's test-ended assertion when
    /// the tester is told to start a test, and answers the operator pop-ups through the UI route.
    /// </summary>
    public partial class WebHostTests
    {
        [Fact]
        public void OlderFrameworkTestRunsThroughQiTestEngineToItsRecordedResult()
        {
            TestCaseDetails test = null;
            RunThroughTprEngine(() =>
            {
                test = CatalogueTest("TD_5_3_2_2_Test4", "V_1_2_4", QIAppMode.V_1_2_4);
                return new Dictionary<QIAppMode, List<TestCaseDetails>> { { QIAppMode.V_1_2_4, new List<TestCaseDetails> { test } } };
            }, () =>
            {
                Console.WriteLine("RESULT " + test.TestResultObject.TestResult + " / " + test.TestResultObject.TestDesc);
                foreach (var r in CommonHelper.resultsKeeper) Console.WriteLine("KEEPER " + r.updatedTestCaseDetails.m_TestId + " " + r.updatedTestCaseDetails.TestResultObject.TestResult);
            });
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

        /// <summary>
        /// A firmware debug-assertion record of the DMA0 stream: selector 00 00 00 01, an 8-byte
        /// time stamp, the low word and the high word (payload type 1 = test status in bits 7-4),
        /// then the word count, the end-of-packet byte and the twelve 0xFF code word.
        /// </summary>
        private static byte[] TestStatusRecord(TestStatus status, ulong ticks)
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
        /// Gives the engine the MOI list and starts the run as the test-list route does; waits for
        /// the run to end (the engine sets the host state back to STANDBY). Kept apart from the
        /// host start-up: Mono runs the type initializers a method uses when it compiles it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void RunSelected(Func<Dictionary<QIAppMode, List<TestCaseDetails>>> moiList)
        {
            DateTime start = DateTime.Now;
            CommonHelper.AllMoiTestList = moiList();
            FWAppObj.FWHost.HostState = HostState.FREE;
            ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.ExecuteTestCases(0);
            Thread.Sleep(200);
            while (FWAppObj.FWHost.HostState != HostState.STANDBY && DateTime.Now - start < TimeSpan.FromSeconds(40))
                Thread.Sleep(100);
            Console.WriteLine("RUN " + (DateTime.Now - start).TotalSeconds + " s, state " + FWAppObj.FWHost.HostState);
            try { System.IO.File.Copy(@"\BRIVATRA\BRIVATRA-WP-TPR-C3\LogFiles\DebugLogger.log", "/tmp/tpr_run.log", true); } catch (Exception e) { Console.WriteLine(e.Message); }
        }

        /// <summary>
        /// Starts the stand-in and the back end, connects through the connection route, gives the
        /// engine the MOI list and starts the run as the test-list route does; plays the test-ended
        /// assertion whenever the tester is told to start a test and answers pop-ups with OK, and
        /// waits for the run to end.
        /// </summary>
        private static void RunThroughTprEngine(Func<Dictionary<QIAppMode, List<TestCaseDetails>>> moiList, Action afterRun)
        {
            Environment.SetEnvironmentVariable("HOMEDRIVE", "./");
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port;

            using (TesterStandInServer server = new TesterStandInServer("127.0.0.1", 0))
            using (IWebHost host = C3WebApp.Program.CreateWebHostBuilder(new[] { "seed=C3:TPR", "IsElectron=false" }, url).Build())
            using (HttpClient client = new HttpClient())
            {
                server.Start();
                Environment.SetEnvironmentVariable(BrivatraEthernetLink.AddressSetting, null);
                Environment.SetEnvironmentVariable(BrivatraEthernetLink.PortSetting, server.Port.ToString());
                bool running = true;
                Thread helper = null;
                try
                {
                    host.Start();
                    client.GetStringAsync(url + "/api/ConnectionSetup/127.0.0.1").Wait();

                    helper = new Thread(() =>
                    {
                        byte lastStatus = 0;
                        ulong ticks = 1000;
                        while (running)
                        {
                            byte status = server.TestStatus;
                            if (status == 1 && lastStatus != 1)
                                server.QueueDmaData(DMAList.DMA0_QiPacketStream, TestStatusRecord(TestStatus.Test_End, ticks += 1000));
                            lastStatus = status;
                            WebUIMessage message = FWAppObj.FWHost.UIMessage;
                            if (message != null && message.IsValid && FWAppObj.FWHost.UIMessageResponse != null && !FWAppObj.FWHost.UIMessageResponse.HasResponse)
                            {
                                Console.WriteLine("POPUP " + message.Message);
                                string reply = JsonConvert.SerializeObject(new WebUIMessageReply { ResponseButton = ResponseButton.OK });
                                client.PutAsync(url + "/api/App/PutMessageBoxResponse", new StringContent(reply, Encoding.UTF8, "application/json")).Wait();
                            }
                            Thread.Sleep(20);
                        }
                    }) { IsBackground = true };
                    helper.Start();

                    RunSelected(moiList);
                    afterRun();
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
    }
}
