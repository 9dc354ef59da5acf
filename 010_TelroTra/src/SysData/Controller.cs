/*
 * One process-wide serial number; EloadCalibration passes it when it writes calibration output.
 */
namespace TelroTra.SysData
{
    public static class Controller
    {
        public static string SerialNumber { get; set; }
    }
}
