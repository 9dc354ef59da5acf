using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AppFrameWork;
using Newtonsoft.Json.Linq;
using Tests.WebApp;
using TesterStandIn;
using WelriNo;
using Xunit;

namespace Tests.WebAppTpt
{
    /// <summary>The MP:TPT mode's own jobs: the MPP TPT exerciser routes and the /ws power chart stream.</summary>
    public class MppTptTests : IClassFixture<MppTptBackEnd>
    {
        private readonly MppTptBackEnd m_app;

        public MppTptTests(MppTptBackEnd app)
        {
            m_app = app;
        }

        [Fact]
        public void PacketSequenceOfBothFrequenciesGoesToTheTesterAndReadsBack()
        {
            // The packet's type is the model's default, signal strength.
            string phases = "{\"PingPhase\":[{\"PayLoad\":\"0x80\",\"packetCount\":1}],"
                + "\"ConfigPhase\":[],\"NegotiationPhase\":[],\"CalibrationPhase\":[],\"PowerTxPhase\":[],\"RunTime\":[]}";
            m_app.Put("/api/CustomAPIConfiguration_MPPTPT/PutPacketInformationMppTptModel",
                "{\"freqModels\":[{\"freqName\":\"128\",\"PhaseModels\":" + phases + "},{\"freqName\":\"360\",\"PhaseModels\":" + phases + "}]}");
            string count = m_app.Put("/api/CustomAPIConfiguration_MPPTPT/C3EPPTPTCountConfiguration_Calib?value=2.5");

            JObject packets = JObject.Parse(m_app.Get("/api/CustomAPIConfiguration_MPPTPT/GetDefaultMPPTPTPackets"));
            Assert.Equal("0x80", (string)packets["360"][0]["payLoad"]);
            Assert.Equal(MsgType.Signal_Strength, (MsgType)Enum.Parse(typeof(MsgType), (string)packets["128"][0]["msgType"]));
            Assert.True(m_app.Tester.Registers.ContainsKey(TesterCommand.PacketConfiguration));
            Assert.Equal("true", count);
            Assert.Equal(2.5, BitConverter.ToDouble(m_app.Tester.Registers[TesterCommand.C3EPPTPTCountConfiguration], 0));
        }

        [Fact]
        public void TemporaryLicenceIsADemoUntilItsEndDate()
        {
            // A temporary licence (bit 15 of the licence word) for the 1.3 EPP receiver module, ending in ten days: the
            // licence word of the MP image's temporary licence block (its data from byte 134: points, licence, start,
            // end and last-run dates).
            const int temporaryLicence = 135;
            m_app.Tester.PutLicenceBits(0x8000);
            m_app.Tester.WriteFram(FramBank.BaseBoard, temporaryLicence, BitConverter.GetBytes((ushort)((long)C3_hardwareLicense.Qi_PRx_Compliance_V133EPP & 0xFFFF)));
            m_app.Tester.WriteFram(FramBank.BaseBoard, temporaryLicence + 6, Date(DateTime.Today.AddDays(10)));
            Assert.Equal("Demo License Activated", Status(Connect(), "1.3 EPP"));

            // Past its end date the licence check turns the temporary licence off, in the tester too.
            m_app.Tester.WriteFram(FramBank.BaseBoard, temporaryLicence + 6, Date(DateTime.Today.AddDays(-1)));
            Assert.Equal("Not Activated - Contact BRIVATRA Support", Status(Connect(), "1.3 EPP"));
            Assert.Equal(0, m_app.Tester.ReadFram(FramBank.BaseBoard, m_app.Tester.LicenceOffset + 1, 1)[0] & 0x80);
        }

        /// <summary>Connects through the route as a user does (ConnectRoute).</summary>
        private JObject Connect()
        {
            return ConnectRoute.Connect(() => JObject.Parse(m_app.Get("/api/ConnectionSetup/127.0.0.1")), info => (string)info["testerStatus"]);
        }

        private static string Status(JObject info, string module)
        {
            return (string)info["licenseInfo"].Single(l => (string)l["moduleName"] == module)["moduleStatus"];
        }

        /// <summary>A FRAM date: day, month, year (2 bytes, low byte first).</summary>
        private static byte[] Date(DateTime date)
        {
            return new[] { (byte)date.Day, (byte)date.Month, (byte)date.Year, (byte)(date.Year >> 8) };
        }

        [Fact]
        public void CoilAndCloakChoicesTheRoutesOfferGoToTheTester()
        {
            // The coil by the name the defaults route offers, FSK cycles and demodulation by their option text.
            m_app.Put("/api/CustomAPIConfiguration_MPPTPT/PutTPTCoilConfiguration/true",
                "{\"configcoilType\":\"TPT_MPP1\",\"configFskCycles\":\"512 kHz\",\"configcoilDemodConfig\":\"Phase\"}");
            m_app.Put("/api/CustomAPIConfiguration_MPPTPT/Put_CloakEntryReasonConfig/2");

            Assert.Equal((int)CoilType.TPT_MPP1, BitConverter.ToInt32(m_app.Tester.Registers[TesterCommand.CoilSelection], 0));
            byte[] modulation = m_app.Tester.Registers[TesterCommand.CoilModulationSelection];
            Assert.Equal(3, modulation[9]);
            Assert.Equal(2, modulation[26]);
            Assert.Equal((int)CloakReason.Thermally_Constrained, BitConverter.ToInt32(m_app.Tester.Registers[TesterCommand.PutCloakEntryReason_TPT], 0));
        }

        [Fact]
        public void FirmwareUpdateAsksWithTheTestersPpsVersion()
        {
            Task<HttpResponseMessage> update = m_app.Client.GetAsync(m_app.BaseUrl + "/api/App/GetUpdateFirmware");
            string versionPrompt = null;
            for (int i = 0; i < 300 && !update.IsCompleted; i++, Thread.Sleep(200))
            {
                JObject box = JObject.Parse(m_app.Get("/api/App/GetMessageBox"));
                if (!(bool)box["isValid"]) continue;
                if (((string)box["message"]).Contains("Tester available")) versionPrompt = (string)box["message"];
                m_app.Put("/api/App/PutMessageBoxResponse", "{\"ResponseButton\":\"OK\"}");
            }

            Assert.True(update.Wait(30000));
            Assert.Equal(HttpStatusCode.OK, update.Result.StatusCode);
            Assert.Contains("Tester available PPS Firmware version is " + m_app.Tester.EloadVersion, versionPrompt);
        }

        [Fact]
        public void PowerChartStreamCarriesTheReceivedPowerOfTheStreamedPackets()
        {
            m_app.Put("/api/CustomAPIConfiguration_MPPTPT/PutStartExerciser", "[]");
            try
            {
                // A configuration packet (maximum power 5 W), then received power 0x40 and 0x42 (of 128), and the 24-bit
                // received power packet 0x4400 (of 32768).
                m_app.Tester.QueueDmaData(DMAList.DMA0_QiPacketStream, WebHostTests.QiPacketRecord(100000, 110000, 0x51, 0x0A, 0x00, 0x00, 0x42, 0x00));
                m_app.Tester.QueueDmaData(DMAList.DMA0_QiPacketStream, WebHostTests.QiPacketRecord(200000, 210000, 0x04, 0x40));
                m_app.Tester.QueueDmaData(DMAList.DMA0_QiPacketStream, WebHostTests.QiPacketRecord(300000, 310000, 0x04, 0x42));
                m_app.Tester.QueueDmaData(DMAList.DMA0_QiPacketStream, WebHostTests.QiPacketRecord(400000, 410000, 0x31, 0x00, 0x44, 0x00));
                using (ClientWebSocket socket = new ClientWebSocket())
                {
                    socket.ConnectAsync(new Uri(m_app.BaseUrl.Replace("http:", "ws:") + "/ws?Type=Power%20Chart&SubType="), CancellationToken.None).Wait(10000);
                    byte[] buffer = new byte[64 * 1024];
                    JObject points = null;
                    for (int i = 0; i < 20 && (points?["Received Power [W]"] as JArray)?.Count != 3; i++)
                    {
                        WebSocketReceiveResult result = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
                        points = (JObject)JObject.Parse(Encoding.UTF8.GetString(buffer, 0, result.Count))["powerDataPoint"];
                    }

                    Assert.Equal(new[] { "2.5", "2.578", "2.656" }, points["Received Power [W]"].Select(v => (string)v));
                    Assert.Equal(new[] { "0.002", "0.003", "0.004" }, points["Timestamp [Sec]"].Select(v => (string)v));
                }
            }
            finally
            {
                m_app.Get("/api/CustomAPIConfiguration_MPPTPT/GetStopExerciser");
            }
        }
    }

    /// <summary>
    /// A licensed MP:TPT test list and its run, in a back end of its own: the run resets the live chart's
    /// channels, which the power chart test of MppTptTests reads.
    /// </summary>
    public class MppTptLicensedListTests : IClassFixture<MppTptBackEnd>
    {
        private readonly MppTptBackEnd m_app;

        public MppTptLicensedListTests(MppTptBackEnd app)
        {
            m_app = app;
        }

        [Fact]
        public void LicenceBitsInTheTesterActivateTheirModuleAndItsTestList()
        {
            // The 1.3 BPP receiver module's bit in the tester's licence word (this test's own call), then connect again.
            m_app.Tester.PutLicenceBits((ushort)((long)C3_hardwareLicense.Qi_PRx_Compliance_V133BPP & 0xFFFF));
            JObject info = ConnectRoute.Connect(() => JObject.Parse(m_app.Get("/api/ConnectionSetup/127.0.0.1")), c => (string)c["testerStatus"]);

            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), (string)info["calibrationStartDate"]);
            JToken[] active = info["licenseInfo"].Where(l => (string)l["moduleStatus"] == "Permanent License Activated").ToArray();
            Assert.Equal("1.3 BPP", (string)Assert.Single(active)["moduleName"]);

            // As the UI: the DUT's ESDF (a V1.3.3 receiver), Qi specification certifications, V1.3.3 and a BPP receiver;
            // the module's tests are listed under the chapters of the BPP/EPP runner's classes.
            m_app.Put("/api/TestConfiguration/PutEsdfData", "{\"Esdf_Elements\":[{\"Field\":\"SpecificationSupported\",\"Value\":\"1.3.3\"}]}");
            m_app.Put("/api/TestConfiguration/PutCertificationFilterToggle/true");
            m_app.Put("/api/TestConfiguration/PutCertificationFilter/V_1.3.3");
            m_app.Get("/api/TestConfiguration/PutPowerProfile/BPP");
            JArray list = JArray.Parse(m_app.Get("/api/TestConfiguration/GetTestCaseList"));
            string test = (string)list.Descendants().OfType<JObject>().Single(n => (string)n["key"] == "Disconnected Load Tests")["children"].Single()["key"];

            // The run route hands the selected test to the engine, whose BPP/EPP runner finds the test's class by its row
            // (V_1_3_3.Disconnected_Load_Tests.Signal_Strength) and starts its tester test; the tester's test-ended message
            // is played, and the operator's prompts are answered with OK.
            m_app.Client.PostAsync(m_app.BaseUrl + "/api/TestConfiguration/PostTestListToExecute/0/true", new StringContent("[\"" + test + "\"]", Encoding.UTF8, "application/json")).Wait();
            for (int i = 0; i < 600 && (HostState)Enum.Parse(typeof(HostState), m_app.Get("/api/TestConfiguration/GetTestExecutionState")) != HostState.READY; i++, Thread.Sleep(200))
            {
                if (m_app.Tester.TestStatus == 1)
                {
                    m_app.Tester.QueueDmaData(DMAList.DMA0_QiPacketStream, WebHostTests.TestStatusRecord(TestStatus.Test_End, 1000));
                    m_app.Tester.EndTest();
                }
                if ((bool)JObject.Parse(m_app.Get("/api/App/GetMessageBox"))["isValid"])
                    m_app.Put("/api/App/PutMessageBoxResponse", "{\"ResponseButton\":\"OK\"}");
            }
            Assert.Equal(new[] { 1, 1 }, new[] { m_app.Tester.TestCaseNo, m_app.Tester.SubTestCaseNo });
            Assert.Equal((int)CoilType.Standard_Coil_12_5W_Eisenberg_Gen_B1, BitConverter.ToInt32(m_app.Tester.Registers[TesterCommand.CoilSelection], 0));

            // The capture holds the test-ended message alone: the test's own check records that its start was not captured.
            JToken run = JObject.Parse(m_app.Get("/api/TestConfiguration/GetPolingBucketData"))["TestResults"]["testResults"].Single(m => (string)m["id"] == "V_1_3_3");
            JToken recorded = Assert.Single(run["children"]);
            Assert.Equal(test, (string)recorded["displayString"]);
            Assert.Equal("INCONCLUSIVE", (string)recorded["result"]);
            Assert.Equal("Couldn't capture test start assertion message with test condition -1", (string)Assert.Single(recorded["children"])["displayString"]);
        }
    }
}
