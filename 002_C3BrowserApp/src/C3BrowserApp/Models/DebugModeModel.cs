using AppFrameWork;

namespace C3BrowserApp.Models
{
    /// <summary>
    /// Provides settings for debug mode operations, including file paths and test configuration.
    /// </summary>
    public class DebugModeModel
    {
        /// <summary>
        /// Gets or sets the file path for capturing debug data.
        /// </summary>
        public string capturefilePath;
        /// <summary>
        /// Gets or sets the file path for the eye diagram results.
        /// </summary>
        public string eyeDiagramFilePath;
        /// <summary>
        /// Gets or sets the URL for the synthetic data path.
        /// </summary>
        public string syntheticPathUrl;
        /// <summary>
        /// Gets or sets the test mode for the debug session.
        /// </summary>
        public string testMode;
        /// <summary>
        /// Gets or sets the type of test to be performed in debug mode.
        /// </summary>
        public string testType;
        /// <summary>
        /// Gets or sets a value indicating whether dithering is enabled.
        /// </summary>
        public bool addDithering;
        /// <summary>
        /// Gets or sets the 128kHz pattern value.
        /// </summary>
        public int pattern_128kHz;
        /// <summary>
        /// Gets or sets the 360kHz pattern value.
        /// </summary>
        public int pattern_360kHz;
        /// <summary>
        /// When true, reports from earlier runs are meant to be cleared before a new run; defaults
        /// to false so old reports are kept.
        /// </summary>
        public bool clearOldReport;

        /// <summary>
        /// Initializes a new instance of the <see cref="DebugModeModel"/> class with default values.
        /// </summary>
        public DebugModeModel()
        {
            // Paths start empty rather than null so callers can test length without a null check.
            capturefilePath = string.Empty;
            eyeDiagramFilePath = string.Empty;
            syntheticPathUrl = string.Empty;
            // Test mode is held as the enum's name string, while test type below is held as its
            // description text, so the two must be compared in different forms.
            testMode = TestMode.IDLE.ToString();
            testType = EnumHelper.GetEnumDescription(TestType.CommandAuthentication);
            addDithering = false;
            // Both pattern values start at zero until a debug session sets them.
            pattern_128kHz = 0;
            pattern_360kHz = 0;
            clearOldReport = false;
        }

    }
}
