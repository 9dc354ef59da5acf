/*
 * Provides the collection fixture shared by the TesterLink test classes and tests the Ethernet
 * link against it. StandInFixture starts a TesterStandInServer on a free loopback port, writes its
 * address into the link's address setting and opens the link with zero read and write delays;
 * Dispose closes the link, then the server, then clears the setting. The tests read the controller
 * version and serial, load system data from FRAM, and check how the link fails when its address
 * points at a port with nothing listening, reconnecting to the shared server afterwards.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using AppFrameWork;
using TelroTra;
using TesterStandIn;
using WelriNo;
using Xunit;

namespace Tests.TesterLink
{
    /// <summary>Starts the tester stand-in on loopback and points the link's setting at it.</summary>
    public sealed class StandInFixture : IDisposable
    {
        public readonly TesterStandInServer Server;

        public StandInFixture()
        {
            if (FWAppObj.FWHost == null)
            {
                // As the engine makes it: the settings file first, which AppController reads when it first loads.
                FWAppObj.FWHost = new Host("C3:TPR");
                FWAppObj.FWHost.ConfigurationFile.CreateCFGFile();
            }
            // Port 0 lets the system pick a free port, read back through Server.Port.
            Server = new TesterStandInServer("127.0.0.1", 0);
            Server.Start();
            // Set before InitilizePort, which connects to the address this setting holds.
            Environment.SetEnvironmentVariable(BrivatraEthernetLink.AddressSetting, "127.0.0.1:" + Server.Port);
            EthernetEngine.EthernetCommunication.iWritetimeDelay = 0;
            EthernetEngine.EthernetCommunication.iReadtimeDelay = 0;
            EthernetEngine.EthernetCommunication.InitilizePort();
        }

        public void Dispose()
        {
            EthernetEngine.EthernetCommunication.Dispose();
            Server.Dispose();
            Environment.SetEnvironmentVariable(BrivatraEthernetLink.AddressSetting, null);
        }
    }

    /// <summary>
    /// Every class marked with the "TesterLink" collection gets this one fixture instance, so the
    /// server and link are set up once for all of them.
    /// </summary>
    [CollectionDefinition("TesterLink")]
    public class TesterLinkCollection : ICollectionFixture<StandInFixture> { }

    [Collection("TesterLink")]
    public class TesterLinkTests
    {
        private readonly StandInFixture m_fixture;

        public TesterLinkTests(StandInFixture fixture)
        {
            m_fixture = fixture;
        }

        [Fact]
        public void ReadsControllerVersionAndSerialThroughTheLink()
        {
            Assert.True(EthernetEngine.EthernetCommunication.IsConnected);
            CommonAPILib api = QIAPIEngine.GetQIAPIEngine(false).m_CommonAPIcontroller;

            Assert.True(api.ReadControllerVersion());
            Assert.Equal(m_fixture.Server.FirmwareVersion, EthernetEngine.FwVersion);
            Assert.Equal(m_fixture.Server.SerialNumber, api.GetControllerSerialNo());
        }

        [Fact]
        public void SystemDataFromTheTesterFramGrantsNoLicence()
        {
            SystemData systemData = new SystemData();

            Assert.True(systemData.LoadSysDataFromFRAM());
            Assert.Equal(1001, systemData.Systemdata.SysSerialNumber);
            Assert.Equal(0, systemData.Systemdata.License);
            // Both the decoded licence word and the helper's licence are 0.
            Assert.Equal(0, CalibLibrary.Helper.HelperModule.C3TPR_License);
        }

        [Fact]
        public void WriteFailsWhenTheTesterIsGone()
        {
            using (TesterStandInServer other = new TesterStandInServer("127.0.0.1", 0))
            {
                other.Start();
                // The port is taken while the server runs and freed by Stop, so connecting to it
                // afterwards finds nothing listening.
                int port = other.Port;
                other.Stop();
                Environment.SetEnvironmentVariable(BrivatraEthernetLink.AddressSetting, "127.0.0.1:" + port);
                try
                {
                    Assert.False(EthernetEngine.EthernetCommunication.InitilizePort());
                    Assert.True(EthernetEngine.EthernetCommunication.unexpectedError);
                    Assert.False(EthernetEngine.GetEthernetEngine().WriteReg(new byte[] { 0x01, 0x03, 0x03, 0x01 }, "ExerciserPingControl"));
                }
                finally
                {
                    // Restores the setting and reconnects, so later tests in the collection still
                    // reach the shared server.
                    Environment.SetEnvironmentVariable(BrivatraEthernetLink.AddressSetting, "127.0.0.1:" + m_fixture.Server.Port);
                    EthernetEngine.EthernetCommunication.InitilizePort();
                }
            }
        }
    }
}
