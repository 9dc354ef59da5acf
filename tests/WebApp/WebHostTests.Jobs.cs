using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AppFrameWork;
using C3WebApp.Models;
using Microsoft.AspNetCore.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using QiDataResultsModel.Models;
using TesterStandIn;
using WelriNo;
using Xunit;

namespace Tests.WebApp
{
    /// <summary>
    /// The jobs of the web back end in the C3:TPR mode, one test each, through the running host's
    /// routes as a new user would use them: the host in-process on loopback, connected to the tester
    /// stand-in through the connection setup route.
    /// </summary>
    public partial class WebHostTests
    {
        /// <summary>
        /// A made-up Qi certificate chain (length, root hash, manufacturer and product certificate,
        /// P-256 keys made for this test).
        /// </summary>
        private const string CertificateChainHex =
            "03094813494D137E1631BBA301D5ACAB6E7BB7AA74CE1185D456565EF51D737677B23082016D30820113A003020102021463" +
            "C36BC4C46D392788055A628CC0962E330F3707300A06082A8648CE3D0403023011310F300D06035504030C06434143412D31" +
            "301E170D3236313231333133343832355A170D3336313231303133343832355A3011310F300D06035504030C06434143412D" +
            "313059301306072A8648CE3D020106082A8648CE3D03010703420004B4925BE794EC36898FDC3045530C0186D8EE1EA02BD6" +
            "35AF214A6DA46F801D1759BAC6CF2AF5FB268DF5BD6157FD939B01888284024C040DD36B7112AC4F2DA5A349304730120603" +
            "551D130101FF040830060101FF0201003012060567811401010101FF0406040400000001301D0603551D0E04160414DCE122" +
            "F29D72FD02C91A576120DF726369F422BC300A06082A8648CE3D040302034800304502204835BD407EAE132E65CB6B6D1B63" +
            "34B72AF8B8F254D83E708A6A95A6AAD8C48E022100A9936ACAD3B1FB78C4D25CBEE420193726B36C5B106408C2FC01778491" +
            "A4A9B03082017230820117A003020102020105300A06082A8648CE3D0403023011310F300D06035504030C06434143412D31" +
            "301E170D3236313231333133343832355A170D3336313231303133343832355A30163114301206035504030C0B3030313233" +
            "342D506164313059301306072A8648CE3D020106082A8648CE3D03010703420004AF98A9C9070E83386449888301CB385261" +
            "48532D6D7ED9EEE45EB3FAA33FE5180A86C9177E4DEA2BABFA017515DDC4061AAA63C12831E224967DEB206FFE4688A35B30" +
            "593017060567811401020101FF040B0409000000000000000001301D0603551D0E0416041401E153084B63E4B5331A3F7E7B" +
            "00205B8433FC83301F0603551D23041830168014DCE122F29D72FD02C91A576120DF726369F422BC300A06082A8648CE3D04" +
            "0302034900304602210094139253B8AA69067F9E9B798D7C5CE72B24EBA470F194CD8E75D4E03964F643022100CADEDF88E4" +
            "32009F3AC3E4837574AF69E9CCF71B25050BC28F491CDF75288233";

        /// <summary>
        /// Posts a one-test list while no licence is loaded. It expects a run to start, shown by a
        /// new start line in the debug log, but no result for that test. It then stops the run and
        /// expects READY.
        /// </summary>
        [Fact]
        public void TestListRunStartsAndStopsAtTheLicenceCheck()
        {
            WithConnectedTprHost((client, api, server) =>
            {
                // No licence: the test list is the code's own empty answer.
                Assert.Equal("[]", client.GetStringAsync(api + "TestConfiguration/GetTestCaseList/BPP").Result);

                // The log is shared by every earlier run in the process, so only a rise in the
                // count of this line shows that this run began; its mere presence would not.
                string started = "Automation Test Execution started";
                int runsBefore = Occurrences(DebugLogs(client, api), started);
                Send(client, HttpMethod.Post, api + "TestConfiguration/PostTestListToExecute/1/false", "[\"TD_5_3_2_4_Test6\"]");
                int runsAfter = runsBefore;
                // Reads the log up to 100 times, sleeping 200 ms after each read, for about 20 s
                // in all; the loop ends as soon as the count rises.
                for (int i = 0; i < 100 && runsAfter == runsBefore; i++, Thread.Sleep(200))
                    runsAfter = Occurrences(DebugLogs(client, api), started);
                Assert.True(runsAfter > runsBefore, "the run did not start");

                // The unlicensed test is not in the run: no result.
                JObject results = JObject.Parse(client.GetStringAsync(api + "Results/GetTestResults").Result);
                // The whole testResults token is turned into text, so the name is sought at any
                // depth in it.
                Assert.DoesNotContain("Test6", results["testResults"].ToString());
                // Only a non-empty JSON object is required from the status route here; its fields
                // are not checked.
                Assert.True(JObject.Parse(client.GetStringAsync(api + "Results/GetTestStatus").Result).Count > 0);

                // The stop is a GET; EnsureSuccessStatusCode throws on a non-2xx answer, failing
                // the test before the state is checked.
                client.GetAsync(api + "TestConfiguration/StopTestExecution").Result.EnsureSuccessStatusCode();
                Assert.Equal(HostState.READY, AppState(client, api));
            });
        }

        [Fact]
        public void FirmwareUpdateIsAnsweredThroughTheWebMessageBox()
        {
            WithConnectedTprHost((client, api, server) =>
            {
                // Images in the firmware folder, as the installer leaves them.
                string folder = FWAppObj.FWHost.AppDataFolder + "Firmware_Files\\";
                // CreateDirectory does nothing if the folder exists; WriteAllBytes replaces files
                // left by an earlier test, and only zero bytes of these sizes are written.
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(folder + "OrangePower_2.bin", new byte[3000]);
                File.WriteAllBytes(folder + "orange_eload_main.bin", new byte[1000]);
                // The frame count is taken before the update starts, so the final assert sees only
                // frames sent during this update.
                int framesBefore = server.Received.Count;

                // Not waited on here: the update waits on its prompts, so the task runs while the
                // loop below answers them.
                Task<string> update = client.GetStringAsync(api + "App/GetUpdateFirmware");
                int answered = 0;
                // Polls up to 300 times, 200 ms apart (about 60 s), and stops early once the
                // update's answer has arrived.
                for (int i = 0; i < 300 && !update.IsCompleted; i++, Thread.Sleep(200))
                {
                    // StringEnumConverter reads enum fields given as names; IsValid false means no
                    // box is pending on this pass.
                    WebUIMessage box = JsonConvert.DeserializeObject<WebUIMessage>(client.GetStringAsync(api + "App/GetMessageBox").Result, new StringEnumConverter());
                    if (box.IsValid)
                    {
                        // answered counts responses sent, one per pass in which a box was valid.
                        Send(client, HttpMethod.Put, api + "App/PutMessageBoxResponse", "{\"ResponseButton\":\"OK\"}");
                        answered++;
                    }
                }

                // Wait(30000) gives false if the answer is still missing after 30 s, so the test
                // fails instead of hanging.
                Assert.True(update.Wait(30000));
                // At least two responses are required: one per prompt named in the message.
                Assert.True(answered >= 2, "the USB and the connection prompts were not shown");
                Assert.False(JObject.Parse(update.Result).Value<bool>("success"));
                JObject status = JObject.Parse(client.GetStringAsync(api + "ConnectionSetup/GetFirmwareUpdateStatus").Result);
                Assert.Equal("Success", (string)status["data"]["fwUpdateStatus"]);
                Assert.True(server.Received.Count > framesBefore);
            });
        }

        // A signal file word holds the on count (high 16 bits) and the period count (low 16 bits)
        // of the tester's 5 ns clock: the CSV shows the same times as the stored period times. The
        // plot control reads the file through the running host's TPR helper.
        [Fact]
        public void SignalFileCsvUsesTheSameCountTimeAsTheStoredPeriods()
        {
            // Worked through with the word below, 0x00320064: the high half 0x0032 is 50 counts,
            // or 250 ns on; the low half 0x0064 is 100 counts, or a 500 ns period. Both times
            // appear in the asserted row.
            WithConnectedTprHost((client, api, server) =>
            {
                Directory.CreateDirectory(FWAppObj.FWHost.AppDataFolder + "SignalFiles");
                // WriteAllText replaces any earlier file, so the decoder sees only this one word.
                File.WriteAllText(FWAppObj.FWHost.AppDataFolder + @"SignalFiles\SignalFile.txt", "00320064\n");

                // Called in-process, not through a route. The CSV read below is expected to be
                // written by this call.
                List<QiDataResultsModel.UIModels.ADCTimePeriods> periods = global::QiDataModelTPR.ModuleHelperTPR.m_controllerHelper.decodeADCtimeperiod();

                // 50 counts times 5 ns gives the 250.0 asserted for the first stored period.
                Assert.Equal(250.0, periods[0].dONtime_ns);
                string[] rows = File.ReadAllLines(FWAppObj.FWHost.AppDataFolder + @"SignalFiles\SignalFile.csv");
                // rows[1] is the first row after rows[0], which is not checked.
                Assert.Equal("250,250,500,2000,50", rows[1]);
            });
        }

        /// <summary>
        /// The version route must match the running host's SWVersion. The log download must be a
        /// binary stream between 1 byte and the log file's size on disk at check time.
        /// </summary>
        [Fact]
        public void AppPanelGivesTheVersionAndTheDebugLog()
        {
            WithConnectedTprHost((client, api, server) =>
            {
                Assert.Equal(FWAppObj.FWHost.SWVersion, client.GetStringAsync(api + "App/GetSoftwareVersion").Result);
                HttpResponseMessage log = client.GetAsync(api + "App/GetDebugLogs").Result;
                Assert.Equal(HttpStatusCode.OK, log.StatusCode);
                Assert.Equal("application/octet-stream", log.Content.Headers.ContentType.MediaType);
                // The file's length is read after the download, so a log that grew in between
                // still fits the upper bound.
                Assert.InRange(log.Content.ReadAsByteArrayAsync().Result.Length, 1, new FileInfo(FWAppObj.FWHost.DebugFileName).Length);
            });
        }

        /// <summary>
        /// Takes a new-project template, sets one field in three sections, saves it with
        /// PutProjectFolder and reads the current project back.
        /// </summary>
        [Fact]
        public void ProjectConfigurationIsSavedAndReadBack()
        {
            WithConnectedTprHost((client, api, server) =>
            {
                // With IsNewProjCreation=true the answer is the template for a new project; its
                // section keys are camelCase.
                JObject fresh = JObject.Parse(client.GetStringAsync(api + "TestConfiguration/GetProjectConfiguration?IsNewProjCreation=true").Result);
                fresh["projectConfigurationModel"]["projectName"] = "Demo Pad";
                fresh["testerConfigurationModel"]["prmcCode"] = "0x0042";
                fresh["reportConfigurationModel"]["testLab"] = "Lab A";
                // The PUT body names the four sections in PascalCase while the read answers in
                // camelCase; each spelling is the one its route is used with here.
                JObject project = new JObject
                {
                    ["ProjectConfigurationModel"] = fresh["projectConfigurationModel"],
                    ["EsdfConfigurationModel"] = fresh["esdfConfigurationModel"],
                    ["TesterConfigurationModel"] = fresh["testerConfigurationModel"],
                    ["ReportConfigurationModel"] = fresh["reportConfigurationModel"],
                };
                Send(client, HttpMethod.Put, api + "TestConfiguration/PutProjectFolder", project.ToString());

                // With IsNewProjCreation=false the saved project is read rather than a new
                // template.
                JObject saved = JObject.Parse(client.GetStringAsync(api + "TestConfiguration/GetProjectConfiguration?IsNewProjCreation=false").Result);
                Assert.Equal("Demo Pad", (string)saved["projectConfigurationModel"]["projectName"]);
                Assert.Equal("0x0042", (string)saved["testerConfigurationModel"]["prmcCode"]);
                Assert.Equal("Lab A", (string)saved["reportConfigurationModel"]["testLab"]);
            });
        }

        /// <summary>
        /// PutOptimum starts a coil search that keeps the host BUSY until it is stopped. After the
        /// stop, the coil values must keep at least one entry.
        /// </summary>
        [Fact]
        public void OptimumCoilSearchRunsUntilStoppedAndKeepsThePosition()
        {
            WithConnectedTprHost((client, api, server) =>
            {
                Send(client, HttpMethod.Put, api + "TestConfiguration/PutOptimum", "{\"coilType\":\"MP_A1\"}");
                // Half a second for the search to start in the background before the state is
                // read.
                Thread.Sleep(500);
                Assert.Equal(HostState.BUSY, AppState(client, api));
                // The status text must name MaxSignalStrength while the search runs.
                Assert.Contains("MaxSignalStrength", client.GetStringAsync(api + "Results/GetTestStatus").Result);

                client.GetAsync(api + "TestConfiguration/StopOptimumCoilPositionExecution").Result.EnsureSuccessStatusCode();
                Assert.Equal(HostState.READY, AppState(client, api));
                JObject values = JObject.Parse(client.GetStringAsync(api + "TestConfiguration/GetOptimumCoilValues").Result);
                // The cast fails if coilOptData is not an array; an empty array fails NotEmpty.
                Assert.NotEmpty((JArray)values["coilOptData"]);
            });
        }

        [Fact]
        public void SavedTraceDownloadsAndUploadsBack()
        {
            WithConnectedTprHost((client, api, server) =>
            {
                // The packet files' folder is process-wide, set by the newest packet writer: one made
                // now puts it in this back end's folder (an earlier test may have made the stream
                // service before the back ends' folders moved under HOMEDRIVE=./).
                new WritePacketDatatoFile();
                // A capture of a Signal Strength and an Identification packet; its stop saves the
                // trace, which the plot then shows. No trace was loaded before, as after start.
                string shown = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\Temp";
                // Deleting the folder, with its contents, means the saved trace can come only from
                // this capture.
                if (Directory.Exists(shown))
                    Directory.Delete(shown, true);
                // The route name is spelled as the back end defines it; the body is an empty JSON
                // array.
                Send(client, HttpMethod.Put, api + "CustomAPIConfiguration_C3TPR/PuttStartCapture", "[]");
                // Earlier tests may leave packets in the list, so the wait below counts from this
                // baseline.
                int before = FWAppObj.FWHost.PacketDataManager.QImsgList.Count;
                // The two records are queued in this order, and the listing at the end is expected
                // in the same order.
                server.QueueDmaData(DMAList.DMA0_QiPacketStream, QiPacketRecord(100000, 110000, 0x01, 0x80));
                server.QueueDmaData(DMAList.DMA0_QiPacketStream, QiPacketRecord(200000, 220000, 0x71, 0x13, 0x00, 0x2A, 0x00, 0x00, 0x00, 0x01));
                // Waits up to 100 times 50 ms (5 s) for both packets; a timeout does not fail
                // here, since the later asserts catch a missing packet.
                for (int i = 0; i < 100 && FWAppObj.FWHost.PacketDataManager.QImsgList.Count < before + 2; i++)
                    Thread.Sleep(50);
                // Wait() blocks until the stop has answered; the answer's text is not used.
                client.GetStringAsync(api + "CustomAPIConfiguration_C3TPR/GetStopExerciser").Wait();

                // Saving gives the shown trace with its packet file, and empties the packet list.
                HttpResponseMessage saved = client.GetAsync(api + "Plot/GetSaveTraceFile/grltrace").Result;
                Assert.Equal(HttpStatusCode.OK, saved.StatusCode);
                // The name in Content-Disposition may come quoted, so the quotes are trimmed
                // before the extension check.
                Assert.EndsWith(".grltrace", saved.Content.Headers.ContentDisposition.FileName.Trim('"'));
                byte[] trace = saved.Content.ReadAsByteArrayAsync().Result;
                using (ZipArchive zip = new ZipArchive(new MemoryStream(trace)))
                    Assert.True(zip.GetEntry("pktdata.gpkt")?.Length > 0);
                // Zero for both query values asks for the listing from the start.
                string packets = api + "Plot/GetCCLinePackets?stopTime=0&lastPacketIndex=0";
                // Clearing first means the listing after the upload can come only from the
                // uploaded file.
                Send(client, HttpMethod.Put, api + "Plot/PutClearCapture", "");
                Assert.Empty(JArray.Parse(client.GetStringAsync(packets).Result));

                // Uploaded back, the trace's packets are listed again.
                using (MultipartFormDataContent form = new MultipartFormDataContent())
                {
                    // WaveformFile is the form field the route reads; the file name differs from
                    // the downloaded one on purpose.
                    form.Add(new ByteArrayContent(trace), "WaveformFile", "mine.grltrace");
                    Assert.Equal(HttpStatusCode.OK, client.PutAsync(api + "Plot/PutWaveformFile", form).Result.StatusCode);
                }
                // Each packet is named by its type, as the first commit declares it.
                Assert.Equal(new[] { "Signal_Strength", "Identification" }, JArray.Parse(client.GetStringAsync(packets).Result)
                    .Select(p => ((string)p["header_Payload"]["sFieldType"]).Split(' ')[0]));
            });
        }

        /// <summary>
        /// Saves a project, runs one test and polls for the current report zip. Once the run is
        /// READY it checks the HTML report, the viewer's JSON report, its signature and the save
        /// path.
        /// </summary>
        [Fact]
        public void ReportOfTheRunIsZippedAndItsHtmlDownloads()
        {
            WithConnectedTprHost((client, api, server) =>
            {
                JObject fresh = JObject.Parse(client.GetStringAsync(api + "TestConfiguration/GetProjectConfiguration?IsNewProjCreation=true").Result);
                // A project name of its own lets the run's folders be found by prefix below.
                fresh["projectConfigurationModel"]["projectName"] = "Report Pad";
                JObject project = new JObject
                {
                    ["ProjectConfigurationModel"] = fresh["projectConfigurationModel"],
                    ["EsdfConfigurationModel"] = fresh["esdfConfigurationModel"],
                    ["TesterConfigurationModel"] = fresh["testerConfigurationModel"],
                    ["ReportConfigurationModel"] = fresh["reportConfigurationModel"],
                };
                Send(client, HttpMethod.Put, api + "TestConfiguration/PutProjectFolder", project.ToString());

                Send(client, HttpMethod.Post, api + "TestConfiguration/PostTestListToExecute/1/false", "[\"TD_5_3_2_4_Test6\"]");
                HttpResponseMessage zip = null;
                // Asks up to 100 times, 200 ms apart, until an answer is 200 OK; earlier answers
                // are discarded.
                for (int i = 0; i < 100 && (zip == null || zip.StatusCode != HttpStatusCode.OK); i++, Thread.Sleep(200))
                    zip = client.PostAsync(api + "ReportsGeneration/PostCurrentTestReport", new StringContent("")).Result;
                // The loop runs at least once, so zip is never null here; on timeout it holds the
                // last answer, and its status is reported.
                Assert.Equal(HttpStatusCode.OK, zip.StatusCode);
                byte[] bytes = zip.Content.ReadAsByteArrayAsync().Result;
                // Every zip archive starts with the two bytes "PK".
                Assert.Equal("PK", Encoding.ASCII.GetString(bytes, 0, 2));

                // The report files are read once the run has ended: its second pass writes them again in its own folder.
                for (int i = 0; i < 100 && client.GetStringAsync(api + "TestConfiguration/GetTestExecutionState").Result != "READY"; i++)
                    Thread.Sleep(200);

                // Only the suffix is fixed; the name's start depends on the run.
                Assert.EndsWith("_BRIVATRA_C3_FinalReport.html", client.GetStringAsync(api + "ReportsGeneration/GetReportFileName").Result);
                Assert.Contains("<html", client.GetStringAsync(api + "ReportsGeneration/GetReportFile").Result);
                Assert.Contains("Report Pad_", client.GetStringAsync(api + "ReportsGeneration/GetTestRunInfo").Result);

                // The report viewer lists the run's final JSON report (written as the run ends) and reads it back.
                JToken run = null;
                // Re-reads the tree until a root folder starts with "Report Pad_"; FirstOrDefault
                // gives null until it appears.
                for (int i = 0; i < 100 && run == null; i++, Thread.Sleep(200))
                    run = JObject.Parse(client.GetStringAsync(api + "ReportViewer/GetJsonFilesTree").Result)["parentNode"]
                        .FirstOrDefault(node => ((string)node["reportRootFolderName"]).StartsWith("Report Pad_"));
                Assert.NotNull(run);
                // The body is an array holding the run's first report path. The answer is an array
                // whose elements are report JSON held as strings.
                string json = Send(client, HttpMethod.Post, api + "ReportViewer/PostJsonFilePath", new JArray(run["parentNodeReportsPath"][0]).ToString());
                // Each element is JSON text itself, so it is parsed a second time.
                Assert.Equal("Report Pad", (string)JObject.Parse((string)JArray.Parse(json)[0])["TestExecutionDetails"]["ProjectId"]);
                // The report's signature verifies, and the report inputs give the run's folder.
                Assert.Equal("true", Send(client, HttpMethod.Post, api + "ReportViewer/PostVerifyJsonSign", (string)JArray.Parse(json)[0]));
                // A GET on the controller's root gives the report inputs; savePath must hold the
                // project prefix and later "Run" followed by a digit.
                Assert.Matches(@"Report Pad_.*Run\d", (string)JObject.Parse(client.GetStringAsync(api + "ReportsGeneration").Result)["savePath"]);
            });
        }

        /// <summary>
        /// Signs a minimal report, then verifies both the signed text and a copy with the remark
        /// changed. The signature object and its hash field are found in any letter case.
        /// </summary>
        [Fact]
        public void ReportJsonIsSignedAndItsSignatureVerified()
        {
            WithConnectedTprHost((client, api, server) =>
            {
                string signed = Send(client, HttpMethod.Post, api + "ReportViewer/PostJsonFile", "{\"SchemaVersion\":\"1.0\",\"ReportRemark\":\"demo\"}");
                JObject signature = (JObject)JObject.Parse(signed).GetValue("DigitalSignatureInfo", StringComparison.OrdinalIgnoreCase);
                Assert.NotEmpty((string)signature.GetValue("EncryptedHash256Bits", StringComparison.OrdinalIgnoreCase));

                Assert.Equal("true", Send(client, HttpMethod.Post, api + "ReportViewer/PostVerifyJsonSign", signed));
                // Replacing "demo" changes the signed remark, so the same signature must no longer
                // verify.
                Assert.Equal("false", Send(client, HttpMethod.Post, api + "ReportViewer/PostVerifyJsonSign", signed.Replace("demo", "edited")));
            });
        }

        /// <summary>
        /// Sends merged data holding only a schema version and asks for HTML; the answer must be an
        /// HTML page with the report title.
        /// </summary>
        [Fact]
        public void MergedReportDataGivesAnHtmlReport()
        {
            WithConnectedTprHost((client, api, server) =>
            {
                HttpResponseMessage report = client.PostAsync(api + "ReportViewer/GenerateReportsForMergedData",
                    new StringContent("{\"mergedJSONData\":{\"SchemaVersion\":\"1.0\"},\"requiredReports\":[\"HTML\"]}", Encoding.UTF8, "application/json")).Result;
                Assert.Equal(HttpStatusCode.OK, report.StatusCode);
                Assert.Equal("text/html", report.Content.Headers.ContentType.MediaType);
                Assert.Contains("Compliance Test Report", report.Content.ReadAsStringAsync().Result);
            });
        }

        /// <summary>
        /// Turns the switch on and off, reading it back after each put, so the test ends with the
        /// switch off.
        /// </summary>
        [Fact]
        public void DebugSwitchIsSetAndReadBack()
        {
            WithConnectedTprHost((client, api, server) =>
            {
                Send(client, HttpMethod.Put, api + "DebugMode/PutEnableConfigControl", "{\"enableConfigControl\":true}");
                Assert.Equal("true", client.GetStringAsync(api + "DebugMode/GetEnableConfigControl").Result);
                Send(client, HttpMethod.Put, api + "DebugMode/PutEnableConfigControl", "{\"enableConfigControl\":false}");
                Assert.Equal("false", client.GetStringAsync(api + "DebugMode/GetEnableConfigControl").Result);
            });
        }

        /// <summary>
        /// Gets a nonce, turns the certificate chain into PEM, and sends a made-up challenge
        /// answer. It expects FAIL, yet the answer must still carry non-empty tbsAuthBytes.
        /// </summary>
        [Fact]
        public void AuthenticationPanelGivesNonceCertificateAndChallengeAnswer()
        {
            WithConnectedTprHost((client, api, server) =>
            {
                string nonce = client.GetStringAsync(api + "AuthenticationPanel/random-nonce").Result;
                // The nonce comes as space-separated tokens, of which there must be 16.
                Assert.Equal(16, nonce.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length);

                string chain = JsonConvert.SerializeObject(new { CertBytes = CertificateChainHex });
                string pem = Send(client, HttpMethod.Post, api + "AuthenticationPanel/downloadcertManufac", chain);
                Assert.StartsWith("-----BEGIN CERTIFICATE-----", pem);

                // new string('1', 64) gives 64 ones, each replaced by "AB ", with the last space
                // trimmed. The challenge text is therefore "13" and then 64 "AB" tokens, 65 in
                // all.
                string challenge = JsonConvert.SerializeObject(new { CertBytes = CertificateChainHex, Nonce = nonce, ChallengeAuth = "13 " + new string('1', 64).Replace("1", "AB ").Trim() });
                JObject answer = JObject.Parse(Send(client, HttpMethod.Post, api + "AuthenticationPanel/validatechallengeauth", challenge));
                Assert.Equal("FAIL", (string)answer["validationResult"]["result"]);
                Assert.NotEmpty((string)answer["tbsAuthBytes"]);
            });
        }

        /// <summary>
        /// A made-up chain in the form the certificate decoders read field by field: manufacturer names
        /// as UTF8String, product names as PrintableString, only the Qi extensions.
        /// </summary>
        private const string QiCertificateChainHex =
            "029596B5A68C26C30F5485B17704CF7106366814370025B9F480D4B57B1DFB7EBAF53082013B3081E2A00302010202021234" +
            "300A06082A8648CE3D0403023011310F300D06035504030C06575043434131301E170D3234303130313030303030305A170D" +
            "3439313233313233353935395A3011310F300D06035504030C06434143412D313059301306072A8648CE3D020106082A8648" +
            "CE3D030107034200045F78E13C964737C15A52983626B41177BAA81E97945BD1BB82EF384BC3D2998CC0D7E1235CA46DFC29" +
            "8335C973041C055707C1FAB822E49BF6125AC45512D9C7A32A302830120603551D130101FF040830060101FF020100301206" +
            "0567811401010101FF0406040400000001300A06082A8648CE3D040302034800304502210092690A19F1375E5105FFAFE1A4" +
            "A03DCAC5166302D140B8315A0FF147C13EB71602202974F7EEF6D5CF951CB13C69DFA283516B49307450C2DE914EAB7DC2BD" +
            "DDC893308201303081D7A003020102020105300A06082A8648CE3D0403023011310F300D06035504031306434143412D3130" +
            "1E170D3234303130313030303030305A170D3439313233313233353935395A3016311430120603550403130B303031323334" +
            "2D506164313059301306072A8648CE3D020106082A8648CE3D03010703420004F2A438980E1904B3AF76FF6DCF8BC4DC42BC" +
            "5D0074D4441DF2339E22D048CF8E1DB95D452142D81E15C689D19B6AC5EC46070276A9379F7142C6E061CF94D8AEA31B3019" +
            "3017060567811401020101FF040B0409000000000000000001300A06082A8648CE3D0403020348003045022069DC8F37F903" +
            "AB775208B1D278C532D4CD6AB113266972EFEEA29CD1412CFE0F02210091CA1110CD7888ACDA9F06DFA81D554290F84BD3BA" +
            "63B34D3D2A40A6CB29DDB8";

        /// <summary>
        /// Reads the chain into fields, writes them back unchanged and expects the same bytes. It
        /// then edits the product serial number and reads the edited bytes again.
        /// </summary>
        [Fact]
        public void AuthenticationPanelTurnsCertificateFieldsIntoBytesAndBack()
        {
            WithConnectedTprHost((client, api, server) =>
            {
                string chain = JsonConvert.SerializeObject(new { CertBytes = QiCertificateChainHex });
                JObject fields = JObject.Parse(Send(client, HttpMethod.Post, api + "AuthenticationPanel/certbytes", chain));
                Assert.Equal("WPCCA1", (string)fields["manufacturerCertificate"]["issuer"]["value"]);
                Assert.Equal("001234-Pad1", (string)fields["productCertificate"]["subjectAttribute1"]["value"]);

                // The fields as read give the same bytes back; an edited field is written into them.
                JObject same = JObject.Parse(Send(client, HttpMethod.Post, api + "AuthenticationPanel/certfields", fields.ToString()));
                // certBytes comes as space-separated hex. With spaces removed it must equal the
                // constant, which is uppercase, so letter case must match too.
                Assert.Equal(QiCertificateChainHex, ((string)same["certBytes"]).Replace(" ", ""));
                fields["productCertificate"]["serialNumber"]["value"] = "6";
                // Only serialNumber differs from the fields sent before; the read below checks
                // that the edit landed and that another field kept its value.
                string edited = (string)JObject.Parse(Send(client, HttpMethod.Post, api + "AuthenticationPanel/certfields", fields.ToString()))["certBytes"];
                JObject back = JObject.Parse(Send(client, HttpMethod.Post, api + "AuthenticationPanel/certbytes", JsonConvert.SerializeObject(new { CertBytes = edited })));
                Assert.Equal("6", (string)back["productCertificate"]["serialNumber"]["value"]);
                Assert.Equal("001234-Pad1", (string)back["productCertificate"]["subjectAttribute1"]["value"]);
            });
        }

        [Fact]
        public void C3TprExerciserStartsAndStopsOnTheTester()
        {
            WithConnectedTprHost((client, api, server) =>
            {
                int framesBefore = server.Received.Count;
                Send(client, HttpMethod.Put, api + "CustomAPIConfiguration_C3TPR/PutStartExerciser?listOfMeasurementChannel=0", "");
                Assert.Equal(HostState.BUSY, AppState(client, api));
                Assert.True(server.Received.Count > framesBefore);

                client.GetAsync(api + "CustomAPIConfiguration_C3TPR/GetStopExerciser").Result.EnsureSuccessStatusCode();
                Assert.Equal(HostState.READY, AppState(client, api));
            });
        }

        /// <summary>
        /// Puts spec mode 2.0.1 and reads it back. The process-wide decoded mode and custom version
        /// are saved first and restored in finally, so the change does not carry into later tests.
        /// </summary>
        [Fact]
        public void SpecModeReadsBackAsPut()
        {
            WithConnectedTprHost((client, api, server) =>
            {
                QIAppMode mode = DecodeHelper.DecodedAppmode;
                CustomModeVersion version = LordeLix.QIHelper.CustomVer;
                try
                {
                    Send(client, HttpMethod.Put, api + "CustomAPIConfiguration_C3TPR/PutSelectedQiSpecMode/2.0.1", "");
                    Assert.Equal("2.0.1", client.GetStringAsync(api + "CustomAPIConfiguration_C3TPR/GetSelectedQiSpecMode").Result);
                }
                finally
                {
                    DecodeHelper.DecodedAppmode = mode;
                    LordeLix.QIHelper.CustomVer = version;
                }
            });
        }

        [Fact]
        public void ControllerSettingsArePutByTheNamesListed()
        {
            WithConnectedTprHost((client, api, server) =>
            {
                string[] settings = JsonConvert.DeserializeObject<string[]>(client.GetStringAsync(api + "CustomAPIConfiguration_C3TPR/GetControllerSettings").Result);
                Assert.Equal(new[] { "Power Cycle Controller", "Reset Controller" }, settings);
                // The name holds spaces, so it is escaped for the query string.
                Send(client, HttpMethod.Put, api + "CustomAPIConfiguration_C3TPR/PutControllerSettings?SelectedControllerSetting=" + Uri.EscapeDataString(settings[0]), "");
                Assert.True(server.Registers.ContainsKey(TesterCommand.SetControllerConfiguration));
            });
        }

        /// <summary>
        /// Starts the tester stand-in and the back end (C3:TPR) on loopback, connects to the stand-in
        /// through the connection route and runs the job against the API root. The host state is the
        /// one the Host starts in: the engine is one per process, shared by the tests.
        /// </summary>
        private static void WithConnectedTprHost(Action<HttpClient, string, TesterStandInServer> job)
        {
            // The back end's folders are relative (HOMEDRIVE=./): they go to the test output folder,
            // as start.sh puts them in its run folder, and not among the test sources.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // The relative folders resolve against the working folder set just above.
            Environment.SetEnvironmentVariable("HOMEDRIVE", "./");
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // Port 0 lets the system pick a free port; the listener keeps holding it until it is
            // stopped below.
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            string url = "http://127.0.0.1:" + port;

            using (TesterStandInServer server = new TesterStandInServer("127.0.0.1", 0))
            using (IWebHost host = C3WebApp.Program.CreateWebHostBuilder(new[] { "seed=C3:TPR", "IsElectron=false" }, url).Build())
            using (HttpClient client = new HttpClient())
            {
                server.Start();
                // The probe held the host's port until the stand-in had taken its own.
                probe.Stop();
                Environment.SetEnvironmentVariable(BrivatraEthernetLink.AddressSetting, null);
                Environment.SetEnvironmentVariable(BrivatraEthernetLink.PortSetting, server.Port.ToString());
                try
                {
                    host.Start();
                    // Set before connecting, whatever state an earlier test left in the shared
                    // engine.
                    FWAppObj.FWHost.HostState = HostState.READY;
                    // If the connection fails here, the job is skipped but the finally block still
                    // runs.
                    Assert.Equal("Connected", ConnectRoute.Connect(client, url).TesterStatus);
                    // The API root ends in a slash, and every route string is appended to it
                    // without a leading one.
                    job(client, url + "/api/", server);
                }
                finally
                {
                    EthernetEngine.EthernetCommunication.Dispose();
                    Environment.SetEnvironmentVariable(BrivatraEthernetLink.PortSetting, null);
                    host.StopAsync().Wait();
                }
            }
        }

        /// <summary>Sends a JSON body (none when empty) and gives back the answer's text; fails on an error status.</summary>
        private static string Send(HttpClient client, HttpMethod method, string url, string json)
        {
            // Content is always set, so an empty string gives a zero-length body that is still
            // marked as JSON.
            HttpRequestMessage request = new HttpRequestMessage(method, url) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
            HttpResponseMessage response = client.SendAsync(request).Result;
            // The failure message carries the url and status, so a failing route is named in the
            // test output.
            Assert.True(response.IsSuccessStatusCode, url + " answered " + response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Reads App/GetAppState into StatusModel; StringEnumConverter lets the state come as its
        /// name.
        /// </summary>
        private static HostState AppState(HttpClient client, string api)
        {
            return JsonConvert.DeserializeObject<StatusModel>(client.GetStringAsync(api + "App/GetAppState").Result, new StringEnumConverter()).AppState;
        }

        /// <summary>
        /// The back end's debug log. A run's start rewrites the log file, and a read at that moment
        /// fails and answers 500: the log is read again.
        /// </summary>
        private static string DebugLogs(HttpClient client, string api)
        {
            HttpResponseMessage log = client.GetAsync(api + "App/GetDebugLogs").Result;
            // Retries only on 500, up to 20 times 100 ms apart (about 2 s); any other error status
            // throws in EnsureSuccessStatusCode.
            for (int i = 0; i < 20 && log.StatusCode == HttpStatusCode.InternalServerError; i++, Thread.Sleep(100))
                log = client.GetAsync(api + "App/GetDebugLogs").Result;
            return log.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Counts non-overlapping ordinal matches: each search resumes just past the previous
        /// match, so "aaaa" holds "aa" twice, not three times.
        /// </summary>
        private static int Occurrences(string text, string part)
        {
            int count = 0;
            for (int i = text.IndexOf(part, StringComparison.Ordinal); i >= 0; i = text.IndexOf(part, i + part.Length, StringComparison.Ordinal))
                count++;
            return count;
        }
    }
}
