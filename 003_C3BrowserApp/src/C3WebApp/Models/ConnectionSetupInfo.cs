/*
 * Holds a tester's connection and setup details as public fields. The constructor fills every
 * field with a placeholder ("NA", "Disconnected", a default IP address, an empty license list, no
 * short fixture), so a new instance describes a tester that is not yet connected.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel.Models;

namespace C3WebApp.Models
{
    public class ConnectionSetupInfo
    {
        public bool DefaultIpConfig;
        public String FirmwareVersion;
        public List<LicenseInfo> LicenseInfo;
        public String PortInfo;
        public String SerialNumber;
        public String TesterIpAddress;
        public String TesterStatus;
        public String CalibrationStartDate;
        public String CalibrationEndDate;
        public bool isShortFixture = false;
        public ConnectionSetupInfo()
        {
            DefaultIpConfig = true;
            TesterStatus = "Disconnected";
            FirmwareVersion = "NA";
            SerialNumber = "NA";
            TesterIpAddress = "192.168.255.1";
            PortInfo = "NA";
            // Created empty rather than left null, so callers can add to it or enumerate it
            // without a null check.
            LicenseInfo = new List<LicenseInfo>();
            CalibrationStartDate = "NA";
            CalibrationEndDate = "NA";
            isShortFixture = false;
        }
    }
}
