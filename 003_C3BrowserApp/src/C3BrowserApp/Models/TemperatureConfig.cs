namespace C3BrowserApp.Models
{
    /// <summary>
    /// Ambient temperature reading settings stored from the UI (api/DebugMode/PutConfigureTemperature):
    /// whether reading is enabled and the delay between readings.
    /// </summary>
    public class TemperatureConfig
    {
        public static TemperatureConfig Instance { get; } = new TemperatureConfig();

        public bool TempReadEnable { get; set; }

        public int DelayInMilliseconds { get; set; }

        private TemperatureConfig()
        {
        }
    }
}
