/*
 * Queues one 8-byte record on the DMA0 Qi packet channel of the loopback tester server and checks
 * that the streamer service, started with no measurement channels, holds exactly those bytes in
 * its raw data queue.
 */
using System.Collections.Generic;
using System.Threading;
using AppFrameWork;
using TelroTra;
using TesterStandIn;
using WelriNo;
using Xunit;

namespace Tests.TesterLink
{
    [Collection("TesterLink")]
    public class DmaStreamTests
    {
        private readonly StandInFixture m_fixture;

        public DmaStreamTests(StandInFixture fixture)
        {
            m_fixture = fixture;
        }

        [Fact]
        public void DmaChunkFromTheTesterReachesTheQiStreamer()
        {
            byte[] record = { 0x11, 0x22, 0x33, 0x44, 0x01, 0x00, 0x00, 0x80 };
            DataStreamService service = DataStreamService.getDatastreamerServiceObj(true);
            service.StartStreamer("", new List<MeasurementChannels>(), 0, false);
            try
            {
                m_fixture.Server.QueueDmaData(DMAList.DMA0_QiPacketStream, record);
                // Polls up to 200 times at 10 ms, about 2 s, until all 8 bytes arrive; if they
                // never do, the assert after stopping fails instead of hanging.
                for (int wait = 0; wait < 200 && service.m_objStreamerData.m_RawDataQueue.Count < record.Length; wait++)
                    Thread.Sleep(10);
            }
            finally
            {
                service.StopStreamer(0, false, false, "");
            }

            Assert.Equal(record, service.m_objStreamerData.m_RawDataQueue.ToArray());
        }
    }
}
