/*
 * Carries tester connection details and a list of module license entries. The constructor fills
 * the text fields with placeholder values and sets the status to a disconnected marker, and these
 * stay until real data replaces them.
 */
using System.Collections.Generic;

namespace MelreVan
{
    /// <summary>
    /// Pairs a module name with its status string, both fixed at construction.
    /// </summary>
    public class LicenseInfo
    {
        public string ModuleName;
        public string ModuleStatus;
        public LicenseInfo(string moduleName, string moduleStatus)
        {
            ModuleName = moduleName;
            ModuleStatus = moduleStatus;
        }

    }
    public class ConnectionSetupInfo
    {
        public bool DefaultIpConfig;
        public string FirmwareVersion;
        public List<LicenseInfo> LicenseInfo;
        public string PortInfo;
        public string SerialNumber;
        public string TesterIpAddress;
        public string TesterStatus;
        public string CalibrationStartDate;
        public string CalibrationEndDate;
        public ConnectionSetupInfo()
        {
            DefaultIpConfig = true;
            TesterStatus = "Disconnected";
            FirmwareVersion = "NA";
            SerialNumber = "NA";
            // Preset together with DefaultIpConfig = true, so a fresh instance reports a default
            // IP setup.
            TesterIpAddress = "192.168.255.1";  // By Default
            PortInfo = "NA";
            LicenseInfo = new List<LicenseInfo>();
            CalibrationStartDate = "NA";
            CalibrationEndDate = "NA";
        }
    }
}
