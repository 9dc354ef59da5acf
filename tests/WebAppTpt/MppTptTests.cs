using System;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Tests.WebApp;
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
        public void PowerChartStreamCarriesTheReceivedPowerOfTheStreamedPackets()
        {
            m_app.Put("/api/CustomAPIConfiguration_MPPTPT/PutStartExerciser", "[]");
            try
            {
                // A configuration packet (maximum power 5 W), then received power 0x40 and 0x42 (of 128).
                m_app.Tester.QueueDmaData(DMAList.DMA0_QiPacketStream, WebHostTests.QiPacketRecord(100000, 110000, 0x51, 0x0A, 0x00, 0x00, 0x42, 0x00));
                m_app.Tester.QueueDmaData(DMAList.DMA0_QiPacketStream, WebHostTests.QiPacketRecord(200000, 210000, 0x04, 0x40));
                m_app.Tester.QueueDmaData(DMAList.DMA0_QiPacketStream, WebHostTests.QiPacketRecord(300000, 310000, 0x04, 0x42));
                using (ClientWebSocket socket = new ClientWebSocket())
                {
                    socket.ConnectAsync(new Uri(m_app.BaseUrl.Replace("http:", "ws:") + "/ws?Type=Power%20Chart&SubType="), CancellationToken.None).Wait(10000);
                    byte[] buffer = new byte[64 * 1024];
                    JObject points = null;
                    for (int i = 0; i < 20 && (points?["Received Power [W]"] as JArray)?.Count != 2; i++)
                    {
                        WebSocketReceiveResult result = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
                        points = (JObject)JObject.Parse(Encoding.UTF8.GetString(buffer, 0, result.Count))["powerDataPoint"];
                    }

                    Assert.Equal(new[] { "2.5", "2.578" }, points["Received Power [W]"].Select(v => (string)v));
                    Assert.Equal(new[] { "0.002", "0.003" }, points["Timestamp [Sec]"].Select(v => (string)v));
                }
            }
            finally
            {
                m_app.Get("/api/CustomAPIConfiguration_MPPTPT/GetStopExerciser");
            }
        }
    }
}
