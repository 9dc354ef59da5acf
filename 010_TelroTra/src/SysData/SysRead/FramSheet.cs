using TelroTra.Calib;

namespace TelroTra.SysData.SysRead
{
    /// <summary>
    /// Memory layout sheets that the calibration tools fill in: the base board takes the control
    /// card sheet and the Eload the test card sheet of CalibrationBlockSheet.
    /// </summary>
    public class FramSheet
    {
        public string C3Rev1Baseboard { get; private set; }
        public string C3Rev1Eload { get; private set; }

        public FramSheet()
        {
            CalibrationBlockSheet sheets = new CalibrationBlockSheet();
            C3Rev1Baseboard = sheets.CCRev1Sheet;
            C3Rev1Eload = sheets.TCRev1Sheet;
        }
    }
}
