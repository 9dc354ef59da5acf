using System;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using AppFrameWork;
using Newtonsoft.Json.Linq;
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
            string phases = "{\"PingPhase\":[{\"msgType\":\"Signal_Strength\",\"PayLoad\":\"0x80\",\"packetCount\":1}],"
                + "\"ConfigPhase\":[],\"NegotiationPhase\":[],\"CalibrationPhase\":[],\"PowerTxPhase\":[],\"RunTime\":[]}";
            m_app.Put("/api/CustomAPIConfiguration_MPPTPT/PutPacketInformationMppTptModel",
                "{\"freqModels\":[{\"freqName\":\"128\",\"PhaseModels\":" + phases + "},{\"freqName\":\"360\",\"PhaseModels\":" + phases + "}]}");
            string count = m_app.Put("/api/CustomAPIConfiguration_MPPTPT/C3EPPTPTCountConfiguration_Calib?value=2.5");

            JObject packets = JObject.Parse(m_app.Get("/api/CustomAPIConfiguration_MPPTPT/GetDefaultMPPTPTPackets"));
            Assert.Equal("0x80", (string)packets["360"][0]["payLoad"]);
            Assert.True(m_app.Tester.Registers.ContainsKey(TesterCommand.PacketConfiguration));
            Assert.Equal("true", count);
            Assert.Equal(2.5, BitConverter.ToDouble(m_app.Tester.Registers[TesterCommand.C3EPPTPTCountConfiguration], 0));
        }

        [Fact]
        public void LicenceBitsInTheTesterActivateTheirModuleOnConnect()
        {
            // The 1.3 BPP receiver module's bit in the tester's licence word (this test's own call), then connect again.
            m_app.Tester.PutLicenceBits((ushort)((long)C3_hardwareLicense.Qi_PRx_Compliance_V133BPP & 0xFFFF));
            JObject info = Connect();

            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), (string)info["calibrationStartDate"]);
            JToken[] active = info["licenseInfo"].Where(l => (string)l["moduleStatus"] == "Permanent License Activated").ToArray();
            Assert.Equal("1.3 BPP", (string)Assert.Single(active)["moduleName"]);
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

        /// <summary>Connects through the route, again when the route's reachability check misses, as a user does.</summary>
        private JObject Connect()
        {
            JObject info = null;
            for (int i = 0; i < 5 && (string)info?["testerStatus"] != "Connected"; i++)
                info = JObject.Parse(m_app.Get("/api/ConnectionSetup/127.0.0.1"));
            return info;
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
        public void PowerChartStreamSendsTheChartObject()
        {
            using (ClientWebSocket socket = new ClientWebSocket())
            {
                socket.ConnectAsync(new Uri(m_app.BaseUrl.Replace("http:", "ws:") + "/ws?Type=Power%20Chart&SubType="), CancellationToken.None).Wait(10000);
                byte[] buffer = new byte[64 * 1024];
                WebSocketReceiveResult result = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
                JObject chart = JObject.Parse(Encoding.UTF8.GetString(buffer, 0, result.Count));

                Assert.True((int)chart["sampleCount"] > 0);
                Assert.NotNull(chart["chartPowerDataModels"]);
            }
        }
    }
}
