/*
 * Stores a device-under-test power profile, chosen by name, in shared QIHelper state, and records
 * whether the name differs from the current profile. The constructor takes the tester API from the
 * module's controller helper.
 */
using System;
using AppFrameWork;
using QiDataResultsModel;
using TelroTraTPR;

namespace QiDataModelTPR
{
    public partial class TestConfigurationTPR :  iUITestConfiguration
    {
        TelroTraTPR.QiApiLib_TPR testerAPI = null;
        public TestConfigurationTPR()
        {
            // Stays null when no controller helper exists.
            testerAPI = ModuleHelperTPR.m_controllerHelper?.C3Controller;
        }
        public void PutPowerProfile(string powerProfile)
        {
            // Case-insensitive: "EPP5" compares as "epp5" against "epp_7w", so the flag is set
            // even when EPP_7W is current.
            if (LordeLix.QIHelper._dutProfile.ToString().ToLower() != powerProfile.ToLower())
                LordeLix.QIHelper.changeOfDutProfile = true;
            else
                LordeLix.QIHelper.changeOfDutProfile = false;

            // Exact-case matches only; other strings leave the profile unchanged.
            if (powerProfile == "BPP")
                LordeLix.QIHelper._dutProfile = DutProfile.BPP;
            else if (powerProfile == "EPP")
                LordeLix.QIHelper._dutProfile = DutProfile.EPP;
            else if (powerProfile == "EPP5")
                LordeLix.QIHelper._dutProfile = DutProfile.EPP_7W;
            else if (powerProfile == "MPP")
                LordeLix.QIHelper._dutProfile = DutProfile.MPP;
            else if (powerProfile == "APP")
                LordeLix.QIHelper._dutProfile = DutProfile.APP;
        }
    }
}
