/*
 * Holds debug-mode settings as public fields: three path strings, a test mode and test type, a
 * dithering flag, two pattern values and a report-clearing flag, all set to defaults by the
 * constructor.
 */
using AppFrameWork;

namespace C3BrowserApp.Models
{
    public class DebugModeModel
    {
        #region File Paths
        public string capturefilePath;

        public string eyeDiagramPath;

        public string syntheticPathUrl;
        #endregion
        #region Test Values

        public string testMode;

        public string testType;
        #endregion

        #region Bool Values

        public bool addDithering;

        public int pattern_128kHz;
        public int pattern_360kHz;

        public bool clearOldReport;
        #endregion

        public DebugModeModel()
        {
            // ------------- path ------------------
            capturefilePath = string.Empty;
            eyeDiagramPath = string.Empty;
            syntheticPathUrl = string.Empty;

            // -------------General Tab------------------
            testMode = TestMode.TPR_Multiplex.ToString();
            // The mode is stored as the enum member's name via ToString, while the type is stored
            // as its description text from EnumHelper, so the two strings take different forms.
            testType = EnumHelper.GetEnumDescription(TestType.Mixed_Length_Bi_directional, true);
            // ------------------------------------------

            //------------------------- BOOL Value ---------------------------------
            addDithering = false;

            pattern_128kHz = 0;
            pattern_360kHz = 0;

            clearOldReport = false;
        }

    }
}
