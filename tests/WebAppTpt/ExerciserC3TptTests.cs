using WelriNo;
using Xunit;

namespace Tests.WebAppTpt
{
    /// <summary>The C3 TPT exerciser routes (CustomAPIConfiguration_C3TPT) reach the tester in the C3:TPT mode.</summary>
    public class ExerciserC3TptTests : IClassFixture<C3TptBackEnd>
    {
        private readonly C3TptBackEnd m_app;

        public ExerciserC3TptTests(C3TptBackEnd app)
        {
            m_app = app;
        }

        [Fact]
        public void CalibrationAndCoilRoutesSendTheirCommandsToTheTester()
        {
            string answer = m_app.Put("/api/CustomAPIConfiguration_C3TPT/V2_SetModeAndState_Calib?attach=1&interruptState=0&mode=2");
            // The coil route's answer is not checked; only the registers it writes are read back
            // below.
            m_app.Put("/api/CustomAPIConfiguration_C3TPT/PutTPTCoilConfiguration/true",
                "{\"configcoilType\":\"TPT_2\",\"HalfBridgeVoltage\":12,\"FullBridgeVoltage\":19,\"configFskDepth\":\"1\"}");

            Assert.Equal("true", answer);
            // The calibration command's three bytes follow the query order: attach 1, interrupt
            // state 0, mode 2.
            Assert.Equal(new byte[] { 1, 0, 2 }, m_app.Tester.Registers[TesterCommand.V2_SetModeAndState_Calib]);
            byte[] coil = m_app.Tester.Registers[TesterCommand.CoilModulationSelection];
            // The modulation register holds the half bridge voltage 12 as an Int32 at byte 0 and
            // the full bridge voltage 19 at byte 4.
            Assert.Equal(12, System.BitConverter.ToInt32(coil, 0));
            Assert.Equal(19, System.BitConverter.ToInt32(coil, 4));
            Assert.Equal((int)global::AppFrameWork.CoilType.TPT_2, System.BitConverter.ToInt32(m_app.Tester.Registers[TesterCommand.CoilSelection], 0));
        }
    }
}
