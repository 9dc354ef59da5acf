using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using AppFrameWork;
using Newtonsoft.Json.Linq;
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
