/*
 * Checks the bytes StartTestCase_V201 writes to control register 0x000401 of the loopback tester
 * server: the section and test id 18, with the subtest 0x0304 sent low byte first as 04 03.
 */
using AppFrameWork;
using DorvoNor;
using Tests.TesterLink;
using Xunit;

namespace Tests.TelroTra
{
    [Collection("TesterLink")]
    public class TptCommandTests
    {
        private readonly StandInFixture m_fixture;

        public TptCommandTests(StandInFixture fixture)
        {
            m_fixture = fixture;
        }

        [Fact]
        public void StartTestCaseV201SendsSectionTestIdAndLittleEndianSubtest()
        {
            Assert.True(new C3APILib_TPT().StartTestCase_V201(SectionID_V201.Power_Transfer_Phase, 18, 0x0304));

            Assert.Equal(new byte[] { 0x01, 0x04, 0x00, 3, 18, 0x00, 0x04, 0x03 }, m_fixture.Server.ControlRegisters[0x000401]);
        }
    }
}
