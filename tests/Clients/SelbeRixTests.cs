using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using QUADERA;
using SelbeRix;
using Xunit;

namespace Tests.Clients
{
    /// <summary>
    /// SelbeRix (the client the WinForms tool drives) against what the back end (C3 TPR mode, local
    /// port 3003) sends.
    /// </summary>
    [Collection("Client ports")]
    public class SelbeRixTests
    {
        [Fact]
        public void ConnectionStatusIsOneWhenTheBackEndReportsTheTesterDisconnected()
        {
            // The handler reads this captured variable on each request, so reassigning it changes
            // what the next status call receives.
            string state = "";
            using (new BackEndAnswers(3003, path => path == "/api/App/GetAppState" ? state : ""))
            {
                var client = new BrivatraC3Controller();
                state = "{\"AppState\":\"READY\",\"ConnectionState\":\"DISCONNECTED\"}";
                Assert.Equal((int)Error.Controller_Connection_Error, client.GetControllerConnectionStatus());
                state = "{\"AppState\":\"READY\",\"ConnectionState\":\"CONNECTED\"}";
                Assert.Equal((int)Error.Connection_Success, client.GetControllerConnectionStatus());
            }
        }

        [Fact]
        public void LatestMessagesAskOnlyForPacketsAfterThoseAlreadyRead()
        {
            // Three packets with indexes 0 to 2; the middle one is flagged as a firmware tester
            // message.
            const string packets = "[{\"Index\":0,\"PktType\":\"Signal Strength\",\"Value\":\"0x80\",\"StartTime\":0.1},"
                + "{\"Index\":1,\"PktType\":\"FW assertion\",\"IsFWTestermessage\":true},"
                + "{\"Index\":2,\"PktType\":\"Identification\",\"StartTime\":0.2}]";
            using (var backEnd = new BackEndAnswers(3003, path => path.StartsWith("/api/Plot/GetCCLinePackets") ? packets : ""))
            {
                var client = new BrivatraC3Controller();
                List<QIMessages> first = client.GetLatestQIMessages(true);
                client.GetLatestQIMessages(false);

                // The flagged packet is left out of the returned list.
                Assert.Equal(new[] { "Signal Strength", "Identification" }, first.ConvertAll(m => m.PktType));
                Assert.Equal("0x80", first[0].Value);
                Assert.Equal("/api/Plot/GetCCLinePackets?stopTime=0&lastPacketIndex=0", backEnd.Requests[0].PathAndQuery);
                // After packets 0 to 2 arrived, the filtered one included, the second call asks
                // with lastPacketIndex 3.
                Assert.Equal("/api/Plot/GetCCLinePackets?stopTime=0&lastPacketIndex=3", backEnd.Requests[1].PathAndQuery);
            }
        }

        [Fact]
        public void LoadAndReceivedPowerKeepTheirDecimalPointOnACommaDecimalMachine()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes 2.5 as "2,5", so these asserts show the client formats and parses with
            // a point whatever the thread culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (var backEnd = new BackEndAnswers(3003, path => path.EndsWith("/GetReceivedPowerValue") ? "2.5" : ""))
                {
                    var client = new BrivatraC3Controller();
                    client.SetELoad(2.5);

                    Assert.Equal("/api/CustomAPIConfiguration_C3TPR/PutSetELoad?loadValue=2.5&IsCRMode=True", backEnd.Requests[0].PathAndQuery);
                    Assert.Equal(2.5, client.GetReceivedPowerValue());
                }
            }
            finally
            {
                // Restored in finally so later tests on this thread keep their culture even when
                // an assert fails.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
