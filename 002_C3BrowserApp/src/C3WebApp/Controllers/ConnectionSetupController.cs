/*
 * Exposes HTTP endpoints that connect the application to a tester over Ethernet, report and
 * refresh the connection state, discover tester addresses, check for newer software and set a few
 * host-wide flags. Every action reads and writes the shared FWAppObj.FWHost property bag and
 * static fields on QIHelper, so one request changes the state seen by all later requests. The
 * connect path checks for a dotted four-part IPv4 string, records it in the address history, pings
 * it with a 1 ms timeout and runs hardware initialization synchronously. For C3MPP mode it then
 * reconciles the DUT profile and QI app mode against the firmware's major version before filling
 * the response. The parameterless status action repeats the ping, marks a stale connection as
 * reconstructing, and re-initializes only for the fixed bridge address that DiscoverIPAddress also
 * uses. Several firmware checks show host message boxes while a request is still being handled.
 */
using AppFrameWork;
using ElteNor;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using C3WebApp.Helpers;
using C3WebApp.Models;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using OpenQA.Selenium;
using OpenQA.Selenium.Edge;
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AppFramework_TestToolLib = WelvoTra;

namespace C3WebApp.Controllers
{
    /// <summary>
    /// The controller itself holds no fields; every value it returns is rebuilt per request from
    /// FWAppObj.FWHost and QIHelper, which persist between requests.
    /// </summary>
    [EnableCors("MyPolicy")]
    [ApiController]
    [Route("api/[controller]")]
    public class ConnectionSetupController
        : ControllerBase
    {

        #region HTTP Get actions
        /// <summary>
        /// Connect the Application to stared Tester (C3-MP / C3-MPP)
        /// </summary>
        /// <returns>Connection status</returns>
        [HttpGet("{IpAddress}")]
        public ActionResult<ConnectionSetupInfo> ConnectionStatusGet(string IpAddress)
        {
            // The history list is fetched before validation and is mutated in place, then written
            // back to the property bag only when a new address is added.
            List<string> ipaddress_history = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.IpAddressHistory);

            // TesterIpAddress is preset to the requested text so that failure responses still echo
            // it; on a successful connection it is overwritten from the property bag.
            ConnectionSetupInfo result = new() { TesterIpAddress = IpAddress };
            // This runs before any validation, so it also happens for empty or malformed input.
            FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(AppFrameWork.ConfigurationItem.ReConnectTester, false);

            // Null or empty input skips everything below and returns a result whose TesterStatus
            // is left unset.
            if (!string.IsNullOrEmpty(IpAddress))
            {
                // IPAddress.TryParse also accepts shortened forms such as "10.1" or a bare
                // integer, and IPv6 text; the four-part split rejects those, so a value like
                // "10.0.1" gets the invalid-format message.
                if (IPAddress.TryParse(IpAddress, out IPAddress ip) && IpAddress.Split('.').Count() == 4)
                {

                    // The Ping is disposed when the enclosing block ends, after the whole connect
                    // sequence.
                    using var pingSender = new Ping();

                    try
                    {
                        // The Ethernet state is reset before the attempt, so an unreachable
                        // address or an exception leaves it Disconnected.
                        FWAppObj.FWHost.EthernetConnectionStatus = AppFrameWork.EthernetConnectionState.Disconnected;
                        // The address is remembered before it is pinged, so unreachable addresses
                        // also enter the history; an exact duplicate is not added twice.
                        if (!ipaddress_history.Contains(IpAddress))
                        {
                            ipaddress_history.Add(IpAddress);
                            FWAppObj.FWHost.PropertyBag.UpdateProperty(AppFrameWork.PropertyItem.IpAddressHistory, ipaddress_history);
                        }

                        // The timeout argument is in milliseconds, so a slow reply counts as a
                        // failure; errors that throw instead of returning a status land in the
                        // catch below.
                        PingReply status = pingSender.Send(ip, 1);
                        if (status.Status == IPStatus.Success)
                        {
                            // The static address field is set before initialization starts.
                            WelriNo.BrivatraEthernetLink.m_ipAddress = IpAddress;
                            // Task.Run(...).Wait() blocks this request thread until initialization
                            // finishes; any exception arrives wrapped in an AggregateException and
                            // is handled by the catch below.
                            Task.Run(() => ControllerHelper.C3Engine.InitializeC3HWComm(IpAddress, true)).Wait();

                            // The short-fixture flag is copied whether or not the tester reached
                            // the Ok state.
                            result.isShortFixture = FWAppObj.FWHost.IsShortFixtureConnected;

                            // The tester state is read only after initialization; anything other
                            // than Ok leaves TesterStatus unset and returns just the address and
                            // the fixture flag.
                            AppFrameWork.C3HWConnStatus testerState = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.TesterStauts);

                            if (testerState == AppFrameWork.C3HWConnStatus.Ok)
                            {
                                result.TesterStatus = "Connected";
                                result.FirmwareVersion = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.TesterFWVersion);

                                // Only C3MPP mode reconciles the DUT profile with the firmware;
                                // C3MP mode only runs the 25 W firmware check.
                                if (FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.C3MPP)
                                {
                                    string[] firmwareInfoList = result.FirmwareVersion.Split('.');        //MajorVersion.MinorVersion.PatchVersion.BuildNumber
                                    if (firmwareInfoList.Length != 0)
                                    {
                                        QIConfiguration qiConfg = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.QIConfiguration);
                                        if (firmwareInfoList[0] == "6")
                                        {
                                            // The app mode is coerced first so that
                                            // updateAppProfile and the later checks work with an
                                            // MPP mode.
                                            updateMoiIfNonMpp();
                                            updateAppProfile(qiConfg);
                                        }
                                        else
                                        {
                                            QIAppMode qiAppMode = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.QiappMode);

                                            // A profile that fails the certification check against
                                            // the current app mode moves both the app mode and the
                                            // profile to their BPP/EPP selector settings.
                                            if (!qiConfg.DutProfile.VerifyMPPCertification(qiAppMode, DutProfile.Generic, QIAppMode.Generic))
                                            {
                                                FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.QiappMode, QIAppMode.SelectorMode);
                                                qiConfg.DutProfile = DutProfile.BpptEpp;
                                                QIHelper._dutProfileTPT = DutProfile.BpptEpp;

                                            }
                                            else
                                            {
                                                // The static TPT profile mirrors the configured one
                                                // so that the firmware checks below read the same
                                                // value.
                                                QIHelper._dutProfileTPT = qiConfg.DutProfile;
                                            }
                                            QIHelper.CustomVer = CustomModeVersion.spectral_Dc_1V20;
                                        }

                                        // The configuration object may have been changed in either
                                        // branch, so it is written back before the app mode is
                                        // assigned from it.
                                        FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.QIConfiguration, qiConfg);
                                        // This runs only after QIConfiguration and QiappMode have
                                        // been written, so it works from the reconciled values.
                                        CommonHelper.AssignAppModeFromReadController();
                                    }
                                    // Both checks read QIHelper._dutProfileTPT, so they must run
                                    // after the profile has been settled above.
                                    Verify25WFirmwareIsFound_TPT(result);
                                    VerifyFwProfileStatus();
                                }
                                else if (FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.C3MP)
                                {
                                    Verify25WFirmwareIsFound(result);
                                }
                                // These detail fields are filled only when the tester state is Ok.
                                result.SerialNumber = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.TesterSerialNumber);
                                result.TesterIpAddress = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.IpAddress);
                                result.PortInfo = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.PortInfo);
                                string endDateTime = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CalibrationEndDate);
                                string startDateTime = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CalibrationStartDate);
                                result.CalibrationStartDate = startDateTime.ToString(new System.Globalization.CultureInfo("en-US"));
                                result.CalibrationEndDate = endDateTime.ToString(new System.Globalization.CultureInfo("en-US"));

                                // License
                                // WPC- License Featureset
                                var licenseInfoJson = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.LicenseInfo);
                                // The null-conditional chain makes a missing license value or a
                                // missing key collection skip the loop instead of throwing.
                                if (licenseInfoJson?.Keys?.Count > 0)
                                {
                                    foreach (var key in licenseInfoJson.Keys)
                                    {
                                        // Each key's enum description becomes the label, paired
                                        // with that key's value.
                                        result.LicenseInfo.Add(new LicenseInfo(EnumHelper.GetEnumDescription(key), licenseInfoJson[key]));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A ping that returns without success produces this message; no other
                            // tester details are filled.
                            result.TesterStatus = "IP address \"" + IpAddress + "\" unreachable";  //MP-726
                            FWAppObj.FWHost.EthernetConnectionStatus = AppFrameWork.EthernetConnectionState.Disconnected;
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception from the ping, the history update or initialization is
                        // reported in the same way as an unreachable address.
                        result.TesterStatus = "IP address \"" + IpAddress + "\" unreachable";
                        FWAppObj.FWHost.EthernetConnectionStatus = AppFrameWork.EthernetConnectionState.Disconnected;
                    }
                }
                else
                {
                    // This branch is reached by text that fails to parse or does not have exactly
                    // four dot-separated parts.
                    result.TesterStatus = "Invalid IP address format : " + IpAddress;
                    FWAppObj.FWHost.EthernetConnectionStatus = AppFrameWork.EthernetConnectionState.Disconnected;
                }
            }

            return result;
        }
        /// <summary>
        /// Asks the tester firmware to switch to the configuration that matches the current TPT
        /// profile and shows a prompt when the switch is refused; outside C3MPP mode it does
        /// nothing.
        /// </summary>
        private static void VerifyFwProfileStatus()
        {
            if (FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.C3MPP)
            {
                bool isprofileStatusOk = false;
                // A profile that passes the certification check maps to a BpptEpp switch request;
                // every other profile maps to MppQi.
                AppFrameWork.DutProfile profileMode = QIHelper._dutProfileTPT.VerifyMPPCertification(QIAppMode.Generic, DutProfile.Generic, QIAppMode.Generic)
                    ? DutProfile.BpptEpp
                    : DutProfile.MppQi;
                // The boolean result from the tester API is the only signal used; a false result
                // leads to the prompt.
                isprofileStatusOk = ControllerHelper.C3Engine.qIAPIEngine.qiApiLib_TPT.ObjTesterAPI.FWSwitchConfiguration(profileMode);
                if (!isprofileStatusOk)
                {
                    // The prompt names "MPP" when BpptEpp was requested and "BPP/EPP" when MppQi
                    // was requested.
                    FWAppObj.FWHost.ShowMessage("Please update the compatible " + (profileMode == DutProfile.BpptEpp ? "MPP" : "BPP/EPP") + " firmware by clicking \"Update Firmware\" to proceed");
                }
            }
        }

        /// <summary>
        /// Compares the tester's firmware with the host's expected version and shows an information
        /// or warning box; it acts only in C3MP mode with 25 W support enabled.
        /// </summary>
        private void Verify25WFirmwareIsFound(ConnectionSetupInfo setupInfo)
        {
            if (FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.C3MP
                && FWAppObj.FWHost.Is25WSupported)
            {
                string firmwareVersion = setupInfo.FirmwareVersion.Split('/')[0].Trim();
                string[] firmwareInfoList = firmwareVersion.Split('.');
                // Application will be version 25 higher version of Normal firmware(MajorVersion.MP.PatchVersion.BuildNumber) 
                if (firmwareInfoList[2] == "3" && firmwareVersion == FWAppObj.FWHost.FWversion)
                {
                    // The firmware counts as updated only when its third part is "3" and the whole
                    // string equals FWHost.FWversion; the dialog result is not used.
                    var opt = FWAppObj.FWHost.ShowMessage("Tester contains the updated firmware, " + "click Ok to proceed",
                      FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
                else
                {
                    var opt = FWAppObj.FWHost.ShowMessage("Tester doesn't contains the updated firmware \n click ok and click on Update firmware button to update lastest Firmware",
                            FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }

            }
        }
        /// <summary>
        /// Applies the power mode encoded in the firmware version and warns about outdated 25 W
        /// firmware; it acts only when the TPT profile passes the certification check.
        /// </summary>
        private static void Verify25WFirmwareIsFound_TPT(ConnectionSetupInfo setupInfo)
        {
            if (QIHelper._dutProfileTPT.VerifyMPPCertification(QIAppMode.Generic, DutProfile.Generic, QIAppMode.Generic))
            {
                string[] firmware = setupInfo.FirmwareVersion.Split('/');
                // Firmware text without a '/' splits into one element, so both the power-mode
                // selection and the 25 W check are skipped.
                if (firmware != null && firmware.Length > 1)
                {
                    string firmwareVersion = firmware[0].Trim();
                    string[] firmwareInfoList = firmwareVersion.Split('.');
                    int power = -1;
                    // The third version part selects the power mode; when it is not a number,
                    // TryParse writes 0, so mode 0 is selected.
                    int.TryParse(firmwareInfoList[2], out power);
                    // Only 0 and 1 are passed on as a PowerModeSelection; other values leave the
                    // tester's power mode unchanged.
                    if (power == 0 || power == 1)
                    {
                        AppFramework_TestToolLib.ModuleHelperTPT.m_controllerHelper.C3Controller.ObjTesterAPI.PowerModeSelection((AppFrameWork.PowerModeSelection)power);
                    }

                    #region if(FWAppObj.FWHost.Is25WSupported)   
                    if (FWAppObj.FWHost.Is25WSupported)
                    {
                        // Here the up-to-date firmware must have "1" as its third part and equal
                        // FWHost.FWversion, unlike the "3" required in C3MP mode.
                        bool isLatestFirmwareVersion = firmwareInfoList[2] == "1" && firmwareVersion == FWAppObj.FWHost.FWversion;
                        if (!isLatestFirmwareVersion)
                        {
                            string buffer1 = $"Tester doesn't contains the updated firmware \n Click ok and press Update firmware button to update latest Firmware";

                            // An error box is shown only for outdated firmware; a matching version
                            // produces no message.
                            var opt = FWAppObj.FWHost.ShowMessage(buffer1, FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        }
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Checking Current state(whether connected/disconnected) using api.
        /// </summary>
        /// <returns>Connection status</returns>
        [HttpGet]
        public ActionResult<ConnectionSetupInfo> ConnectionStatusGet()
        {
            // Unlike the connect action, this one works from the address already stored in the
            // property bag and never changes the address history.
            ConnectionSetupInfo result = new ConnectionSetupInfo();

            string testerIpAddress = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.IpAddress);
            // With no stored address, an empty result is returned and no state changes.
            if (!string.IsNullOrEmpty(testerIpAddress))
            {
                // An invalid stored address returns an empty result without any message, unlike
                // the connect action.
                if (IPAddress.TryParse(testerIpAddress, out IPAddress ip) && testerIpAddress.Split('.').Count() == 4)
                {

                    using var pingSender = new Ping();
                    try
                    {
                        PingReply status = pingSender.Send(ip, 1);
                        if (status.Status == IPStatus.Success)
                        {
                            AppFrameWork.C3HWConnStatus isConnectedStatus = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.TesterStauts);
                            // Both the property-bag status and the Ethernet state are logged
                            // before they are compared.
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, $"ConnectionSetuController: Reconnection:Connection Property:{isConnectedStatus}" +
                                                        $"EthernetConnection: {FWAppObj.FWHost.EthernetConnectionStatus}");
                            // Either a non-Ok tester status or an Ethernet state other than
                            // Connected counts as a lost connection.
                            if (isConnectedStatus != AppFrameWork.C3HWConnStatus.Ok ||
                                FWAppObj.FWHost.EthernetConnectionStatus != AppFrameWork.EthernetConnectionState.Connected)
                            {
                                // The local copy and the property bag are both set, so the later
                                // Ok check fails unless re-initialization succeeds.
                                isConnectedStatus = AppFrameWork.C3HWConnStatus.Recostructing;
                                FWAppObj.FWHost.PropertyBag.UpdateProperty(AppFrameWork.PropertyItem.TesterStauts, AppFrameWork.C3HWConnStatus.Recostructing);
                                // Only the fixed bridge address is re-initialized here; any other
                                // stored address stays in the reconstructing state, and the
                                // response carries no Connected status.
                                if (testerIpAddress == "192.168.255.1")
                                {
                                    Task.Run(() => ControllerHelper.C3Engine.InitializeC3HWComm(testerIpAddress, true)).Wait();

                                    // The status is read again after initialization so the branch
                                    // below sees the result of the reconnect.
                                    result.isShortFixture = FWAppObj.FWHost.IsShortFixtureConnected;
                                    isConnectedStatus = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.TesterStauts);
                                }
                            }
                            if (isConnectedStatus == AppFrameWork.C3HWConnStatus.Ok)
                            {
                                // This C3MPP reconciliation differs from the connect path: major
                                // version "6" sets the Default profile directly, and neither
                                // branch changes QIHelper.CustomVer.
                                if (FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.C3MPP)
                                {
                                    result.FirmwareVersion = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.TesterFWVersion);
                                    string[] firmwareInfoList = result.FirmwareVersion.Split('.');//MajorVersion.MinorVersion.PatchVersion.BuildNumber

                                    if (firmwareInfoList.Length != 0)
                                    {
                                        QIConfiguration qiConfg = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.QIConfiguration);
                                        if (firmwareInfoList[0] == "6")
                                        {
                                            updateMoiIfNonMpp();
                                            // Both the configuration and the static TPT profile
                                            // are reset to Default, whatever profile was stored
                                            // before.
                                            qiConfg.DutProfile = DutProfile.Default;
                                            QIHelper._dutProfileTPT = DutProfile.Default;
                                        }
                                        else
                                        {
                                            QIAppMode qiAppMode = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.QiappMode);

                                            // The certification check uses the current app mode,
                                            // and a failing profile moves both the app mode and
                                            // the profile to their BPP/EPP selector settings, as
                                            // in the connect path.
                                            if (!qiConfg.DutProfile.VerifyMPPCertification(qiAppMode, DutProfile.Generic, QIAppMode.Generic))
                                            {
                                                FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.QiappMode, QIAppMode.SelectorMode);
                                                qiConfg.DutProfile = DutProfile.BpptEpp;
                                                QIHelper._dutProfileTPT = DutProfile.BpptEpp;
                                            }
                                            else
                                                QIHelper._dutProfileTPT = qiConfg.DutProfile;
                                        }

                                        // The configuration is written back before the app mode is
                                        // assigned, the same order as in the connect path.
                                        FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.QIConfiguration, qiConfg);
                                        CommonHelper.AssignAppModeFromReadController();
                                    }
                                    // The firmware checks run after the profile is settled because
                                    // both read QIHelper._dutProfileTPT.
                                    Verify25WFirmwareIsFound_TPT(result);
                                    VerifyFwProfileStatus();
                                }
                            }
                            result.TesterIpAddress = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.IpAddress);

                            // GetTesterInfo reads the tester status from the property bag again
                            // and fills the remaining fields only when it is Ok.
                            result = GetTesterInfo(result);
                        }
                        else
                        {
                            // After a failed ping the address is still returned, the Ethernet
                            // state becomes Disconnected and the tester status becomes
                            // reconstructing, but TesterStatus stays unset.
                            result.TesterIpAddress = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.IpAddress);
                            FWAppObj.FWHost.EthernetConnectionStatus = AppFrameWork.EthernetConnectionState.Disconnected;
                            FWAppObj.FWHost.PropertyBag.UpdateProperty(AppFrameWork.PropertyItem.TesterStauts, AppFrameWork.C3HWConnStatus.Recostructing);
                        }
                    }
                    catch (Exception)
                    {
                        // Exceptions from the ping or from re-initialization give the unreachable
                        // message, as in the connect action.
                        result.TesterStatus = "IP address \"" + testerIpAddress + "\" unreachable";
                        FWAppObj.FWHost.EthernetConnectionStatus = AppFrameWork.EthernetConnectionState.Disconnected;
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Forces the QI app mode into the MPP group: ClassC, MPPInterference and MPPEfficiency are
        /// kept, and any other mode, such as Generic, becomes MPPEfficiency.
        /// </summary>
        private static void updateMoiIfNonMpp()
        {
            List<QIAppMode> mppQis = new List<QIAppMode>() { QIAppMode.ClassC, QIAppMode.MPPInterference, QIAppMode.MPPEfficiency };

            QIAppMode currentAppMode = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.QiappMode);
            if (!mppQis.Contains(currentAppMode))
                FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.QiappMode, QIAppMode.MPPEfficiency);

        }

        /// <summary>
        /// Changes the passed configuration in place, so the caller must write it back to the
        /// property bag afterwards.
        /// </summary>
        private void updateAppProfile(QIConfiguration Qiconfig)
        {
            // A profile that passes the certification check falls back to Default; any other
            // profile is kept.
            if (Qiconfig.DutProfile.VerifyMPPCertification(QIAppMode.Generic, DutProfile.Generic, QIAppMode.Generic))
                Qiconfig.DutProfile = DutProfile.Default;

            // The static TPT profile is checked on its own, so it can be reset even when the
            // configuration's profile is left as it was.
            if (QIHelper._dutProfileTPT.VerifyMPPCertification(QIAppMode.Generic, DutProfile.Generic, QIAppMode.Generic))
                QIHelper._dutProfileTPT = DutProfile.Default;

            // Only spectral_Dc_1V20 is mapped to dc_1_000_v7; every other custom version stays
            // unchanged.
            if (QIHelper.CustomVer == CustomModeVersion.spectral_Dc_1V20)
                QIHelper.CustomVer = CustomModeVersion.dc_1_000_v7;
        }

        /// <summary>
        /// Fills the tester details into the same object it receives and returns it; any exception
        /// is swallowed, so a partly filled object can be returned.
        /// </summary>
        private ConnectionSetupInfo GetTesterInfo(ConnectionSetupInfo setupInfo)
        {
            try
            {
                AppFrameWork.C3HWConnStatus testerState = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.TesterStauts);

                // Only the Ok state yields "Connected" and the detail fields; any other state
                // leaves them as they were.
                if (testerState == AppFrameWork.C3HWConnStatus.Ok)
                {
                    setupInfo.TesterStatus = "Connected";
                    setupInfo.FirmwareVersion = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.TesterFWVersion);

                    setupInfo.SerialNumber = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.TesterSerialNumber);
                    setupInfo.TesterIpAddress = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.IpAddress);
                    setupInfo.PortInfo = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.PortInfo);
                    string calibrationEndDate = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CalibrationEndDate);
                    string calibrationStartDate = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CalibrationStartDate);
                    setupInfo.CalibrationStartDate = calibrationStartDate.ToString(new System.Globalization.CultureInfo("en-US"));
                    setupInfo.CalibrationEndDate = calibrationEndDate.ToString(new System.Globalization.CultureInfo("en-US"));

                    // License
                    // WPC- License Featureset
                    var licenseInfoJson = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.LicenseInfo);
                    // Missing license data or a missing key collection skips the loop.
                    if (licenseInfoJson?.Keys?.Count > 0)
                    {
                        foreach (var key in licenseInfoJson.Keys)
                        {
                            setupInfo.LicenseInfo.Add(new LicenseInfo(EnumHelper.GetEnumDescription(key), licenseInfoJson[key]));
                        }
                    }
                }
                else
                {
                    // The unexpected-error message is set only when the Ethernet communication
                    // object exists and reports unexpectedError; in every other case TesterStatus
                    // is left untouched.
                    if (WelriNo.EthernetEngine.EthernetCommunication != null)
                        if (WelriNo.EthernetEngine.EthernetCommunication.unexpectedError == true)
                            setupInfo.TesterStatus = "Disconnected(Tester encountered unexpected error, Power cycle tester and try again).";
                }
            }
            catch (Exception)
            {
            }
            return setupInfo;
        }

        /// <summary>
        /// Get the IP Address history
        /// </summary>
        /// <returns>List<C3AddressModel></returns>
        [HttpGet("GetIPAddressHistory")]
        public List<C3AddressModel> GetIPAddressHistory()
        {
            // Every history entry is returned as inactive; no ping or scan is done here.
            List<C3AddressModel> ipAddress_List = new List<C3AddressModel>();
            List<string> ipaddress_history = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.IpAddressHistory);
            if (ipaddress_history?.Count > 0)
            {
                foreach (string ip in ipaddress_history)
                    ipAddress_List.Add(new C3AddressModel(ip, false));
            }
            // When the history is missing or empty, a single inactive entry for the fixed bridge
            // address is returned instead.
            if (ipAddress_List.Count == 0) ipAddress_List.Add(new C3AddressModel("192.168.255.1", false));
            return ipAddress_List;
        }

        /// <summary>
        /// Scan and Get the Available IP List
        /// </summary>
        /// <returns>List<C3AddressModel></returns>
        [HttpGet("DiscoverIPAddress")]
        public List<C3AddressModel> DiscoverIPAddress()
        {
            // The dictionary is keyed by address, so the bridge, history and discovered entries
            // never repeat an address.
            List<C3AddressModel> ipAddress_List = new List<C3AddressModel>();
            Dictionary<string, C3AddressModel> c3IPList = new Dictionary<string, C3AddressModel>();
            // This is the same fixed bridge address that the status action re-initializes and that
            // the history endpoint falls back to.
            string BridgeIP = "192.168.255.1";
            // As in the connect action, the ReConnectTester configuration property is loaded
            // before anything else.
            FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(AppFrameWork.ConfigurationItem.ReConnectTester, false);
            bool IsActive = false;

            using (var pingSender = new Ping())
            {
                try
                {
                    // The 1 ms ping only decides the bridge entry's active flag; a failure or an
                    // exception leaves it inactive.
                    PingReply status = pingSender.Send(BridgeIP, 1);
                    if (status.Status == IPStatus.Success)
                    {
                        IsActive = true;
                    }
                }
                catch (Exception)
                {
                }
            }
            // The bridge entry is added first, so the history merge below skips it if the history
            // contains the same address.
            c3IPList.Add(BridgeIP, new C3AddressModel(BridgeIP, IsActive));

            List<string> m_ipAddressHistory = FWAppObj.FWHost.PropertyBag.GetPropertyValue(AppFrameWork.PropertyItem.IpAddressHistory);
            if (m_ipAddressHistory?.Count > 0)
            {
                // History addresses are added as inactive and can still be marked active by a
                // broadcast reply below.
                foreach (string ip in m_ipAddressHistory)
                    if (!c3IPList.ContainsKey(ip)) c3IPList.Add(ip, new C3AddressModel(ip, false));
            }
            Stopwatch m_watch = new Stopwatch();
            try
            {
                // Binding to a fixed local port means a port already in use throws, and the outer
                // catch then skips discovery while still returning the bridge and history entries.
                int udpPort = 1500;

                using (UdpClient udpClient = new UdpClient())
                {
                    // Each blocking Receive waits at most 15 seconds before throwing, and the
                    // inner catch absorbs that exception.
                    udpClient.Client.SendTimeout = 15000;
                    udpClient.Client.ReceiveTimeout = 15000;

                    udpClient.Client.Bind(new IPEndPoint(IPAddress.Any, udpPort));

                    IPEndPoint endpoint = new IPEndPoint(IPAddress.Any, 0);
                    m_watch.Start();

                    // The loop only checks the clock between receives, so the scan can run past 20
                    // seconds: a Receive started at 19.9 s may wait until 34.9 s.
                    while (m_watch.Elapsed < TimeSpan.FromSeconds(20))
                    {
                        try
                        {
                            // Receive incoming datagrams
                            byte[] receiveFrom = udpClient.Receive(ref endpoint);
                            // Each datagram is decoded as UTF-8 text before the marker check.
                            string response = Encoding.UTF8.GetString(receiveFrom);

                            // Only datagrams that contain the marker text are used; every other
                            // datagram is ignored.
                            if (response.Contains("BRIVATRA-USB-Qi"))
                            {
                                // The address is the text between the first and second ':', so a
                                // reply shaped "marker:ADDR:rest" yields "ADDR"; a reply without a
                                // ':' throws, and the inner catch drops it.
                                string ip = response.Split(':')[1];
                                // A known address is marked active in place; a new one is added as
                                // active.
                                if (c3IPList.ContainsKey(ip))
                                    c3IPList[ip].IsActive = true;
                                else
                                    c3IPList.Add(ip, new C3AddressModel(ip, true));
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            m_watch.Stop();
            // Bridge, history and discovered entries are all returned together, each with its own
            // active flag.
            ipAddress_List = c3IPList.Values?.ToList();
            // The stored history is replaced by every key, so newly discovered addresses are kept
            // for later calls.
            FWAppObj.FWHost.PropertyBag.UpdateProperty(AppFrameWork.PropertyItem.IpAddressHistory, c3IPList.Keys?.ToList());

            return ipAddress_List;
        }

        /// <summary>
        /// Getting latest firmware
        /// </summary>
        /// <returns>Firmware version</returns>
        [HttpGet("LatestFirmwareVersion")]
        public string LatestFirmwareVersion()
        {
            // The version string comes straight from CommonHelper.AssignFWVersion.
            string latestfirmwareVersion = CommonHelper.AssignFWVersion();
            return latestfirmwareVersion;
        }
        /// <summary>
        /// Getting Latest ELOAD PPS version (DC 1.3.0.4)
        /// </summary>
        /// <returns></returns>
        [HttpGet("LatestEloadVersion")]
        public string LatestEloadVersion()
        {
            return CommonHelper.AssignEloadPPSVersion().ToString(new System.Globalization.CultureInfo("en-US"));
        }


        /// <summary>
        /// Getting Latest Short Fixture Version
        /// </summary>
        /// <returns></returns>
        [HttpGet("LatestShortFixtureVersion")]
        public string LatestShortFixtureVersion()
        {
            // Modes other than C3MP return an empty string.
            string brivatraShortFixtureVersion = string.Empty;
            try
            {
                if (FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.C3MP)
                    brivatraShortFixtureVersion = FWAppObj.FWHost.ExpectedShortFixtureFWVersion.ToString(new System.Globalization.CultureInfo("en-US"));
            }
            catch (Exception ex)
            {
                // An exception is logged with the current class and method name, and the empty
                // string is still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, AppFrameWork.StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return brivatraShortFixtureVersion;
        }
        #endregion

        #region Http Put Api
        /// <summary>
        /// Used to API enable/disable
        /// </summary>
        /// <param name="EnableApimode"></param>
        [HttpPut("SetAPIMode")]
        public void SetAPIMode(bool EnableApimode)
        {
            // The flag comes from the query string because the route has no parameter;
            // PutSelectedApiMode sets the same flag from the path.
            FWAppObj.FWHost.Host_APIState = EnableApimode;
        }

        /// <summary>
        /// Used to API enable/disable using api path variable
        /// </summary>
        /// <param name="ApiMode"></param>
        [HttpPut("PutSelectedApiMode/{ApiMode}")]
        public void PutSelectedApiMode(bool ApiMode)
        {
            // The path segment must bind as a bool such as "true" or "false"; this writes the same
            // host-wide flag as SetAPIMode.
            FWAppObj.FWHost.Host_APIState = ApiMode;
        }

        /// <summary>
        /// Used to Get whether api enable/disable
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetAPIMode")]
        public bool GetAPIMode()
        {
            // Returns whatever either PUT action last stored.
            return FWAppObj.FWHost.Host_APIState;
        }
        /// <summary>
        /// Used to Command to Force Stop the Current Execution
        /// </summary>
        [HttpGet("ForceStopCurrentExecution")]
        public void ForceStopCurrentExecution()
        {
            // Although mapped to GET, this triggers the stop on the connection model shared
            // through ControllerHelper.C3Engine.
            ControllerHelper.C3Engine._ConnectionSetupModel.ForceStopCurrentExecution();
        }

        /// <summary>
        /// Used to Select TestTool Mode ( Packet Comms/ SerialCommunication) using api path variable
        /// </summary>
        /// <param name="TesttoolMode"></param>
        [HttpPut("PutSelectedTestToolMode/{TesttoolMode}")]
        public void PutSelectedTestToolMode(string TesttoolMode)
        {
        }

        #endregion

        #region Http Get api
        /// <summary>
        /// Used to Get Selected TestTool Mode ( Packet Comms/ SerialComms )  using api
        /// </summary>
        /// <returns></returns>
        [HttpGet("GetSelectedTestToolMode")]
        public string GetSelectedTestToolMode()
        {
            return "";
        }

        /// <summary>
        /// Used to Check Software Update
        /// </summary>
        /// <returns></returns>
        [HttpGet("CheckSoftwareUpdate")]
        public OfficialSoftware CheckSoftwareUpdate()
        {
            // The returned object keeps its default values when no network is available or any
            // step throws.
            OfficialSoftware obj = new OfficialSoftware();
            try
            {
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    // Both known app modes read the download page through a headless Edge browser;
                    // any other mode downloads the raw page text instead.
                    if (FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.C3MP || FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.C3MPP)
                    {
                        EdgeOptions chromeOptions = new EdgeOptions();
                        chromeOptions.AddArgument("--headless");
                        // The using block disposes the driver, which also closes the browser,
                        // including on the early return below.
                        using (IWebDriver driver = new EdgeDriver(chromeOptions))
                        {
                            driver.Navigate().GoToUrl("https://www.jalviria.com/en-us/download-center");
                            // Fixed sleeps give the page time to render; if an element is still
                            // missing, FindElement throws and the outer catch returns the object
                            // unfilled.
                            Thread.Sleep(2100);
                            IWebElement projectName;
                            IWebElement softwareLinkTpx;
                            IWebElement softwareTextElement;
                            string softwareLink;
                            // C3MP mode reads one product entry on the page; C3MPP mode reads the
                            // other.
                            if (FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.C3MP)
                            {
                                projectName = driver.FindElement(By.XPath("//p[text()='BRIVATRA WPC Qi2 Wireless Charging Power Transmitter[Ptx] Tester(BRIVATRA-C3-MP-TPR)']"));

                                Thread.Sleep(2000);
                                projectName.Click();
                                // The link of the first matching button is taken, and the version
                                // text comes from the second content cell of the active software
                                // row.
                                softwareLinkTpx = driver.FindElement(By.XPath("(//div[@id='BRIVATRA-C3-MP-TPR']//a[@class='btn-primary btn'])[1]"));
                                softwareLink = softwareLinkTpx.GetAttribute("href");
                                Thread.Sleep(2000);
                                softwareTextElement = driver.FindElement(By.XPath("//div[@id='BRIVATRA-C3-MP-TPR']/div[@class='accordion_content  inner-grid isotope']/div[@class='content_row button-row Software active']/div[@class='content_td'][2]"));
                            }
                            else
                            {
                                projectName = driver.FindElement(By.XPath("//p[text()='BRIVATRA WPC Qi Wireless Charging Power Receiver[Prx] Tester (BRIVATRA-C3-MP-TPT)']"));

                                Thread.Sleep(2000);

                                projectName.Click();
                                softwareLinkTpx = driver.FindElement(By.XPath("//div[@id='BRIVATRA-C3-MP-TPT']//a[@class='btn-primary btn']"));
                                softwareLink = softwareLinkTpx.GetAttribute("href");
                                Thread.Sleep(2000);
                                softwareTextElement = driver.FindElement(By.XPath("//div[@id='BRIVATRA-C3-MP-TPT']/div[@class='accordion_content  inner-grid isotope']/div[@class='content_row button-row Software active']/div[@class='content_td'][2]"));
                            }
                            // The raw text, including any "v" prefix, is what the caller sees as
                            // the latest version.
                            string latestSoftwareVersion = softwareTextElement.Text;
                            obj.softWareVersion = latestSoftwareVersion;
                            string presentsoftwareversion = FWAppObj.FWHost.SWVersion;
                            // Every lowercase 'v' is removed from both strings so that each part
                            // can be parsed as an integer.
                            latestSoftwareVersion = latestSoftwareVersion.Replace("v", "");
                            presentsoftwareversion = presentsoftwareversion.Replace("v", "");
                            string[] latestVersion = latestSoftwareVersion.Split('.');
                            string[] presentVersion = presentsoftwareversion.Split('.');
                            // A part that is not an integer throws, so the object is returned with
                            // the version text but no link.
                            int[] latest = Array.ConvertAll(latestVersion, int.Parse);
                            int[] present = Array.ConvertAll(presentVersion, int.Parse);
                            // The first differing part decides: latest "2.4.1" against present
                            // "2.3.9" sets the link at index 1, while "2.3" against "2.3.1" finds
                            // no difference in two parts and leaves the link unset.
                            int n = Math.Min(latest.Length, present.Length);
                            for (int i = 0; i < n; i++)
                            {
                                if (latest[i] < present[i])
                                {
                                    // An installed version newer than the published one clears the
                                    // link, so no update is offered.
                                    obj.softwareLink = "";
                                    break;
                                }
                                else if (latest[i] > present[i])
                                {
                                    obj.softwareLink = softwareLink;
                                    break;
                                }
                            }
                            return obj;
                        }
                    }
                    else
                    {
                        // This branch stores the whole page body as the version text.
                        WebClient wclient = new WebClient();
                        Stream stream = wclient.OpenRead("https://www.jalviria.com/en-us/download-center");
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            obj.softWareVersion += reader.ReadToEnd();
                            // Line breaks are normalized to "\n" and then removed entirely, so the
                            // stored text ends up on a single line.
                            obj.softWareVersion = obj.softWareVersion.Trim().
                                    Replace("\r\n", "\n");  //* version nonreadable issue correction
                            obj.softWareVersion = obj.softWareVersion.Replace("\r", "\n");
                            obj.softWareVersion = obj.softWareVersion.Replace("\n", "");
                        }
                    }

                }
            }
            catch (Exception)
            {

            }
            return obj;
        }

        /// <summary>
        /// Used to show message box for Shortfixture Cable Connection
        /// </summary>
        [HttpPut("PutShortFixtureConnect")]
        public void PutShortFixtureConnect()
        {
            // Shows wiring instructions for connecting the extension fixture; nothing is sent to
            // the tester.
            var bufferString = "• Turn Off BRIVATRA-C3-MP-TPR.\r\n" + "• Connect the C3-MPP-EXT to BRIVATRA-C3-MP-TPR\r\n" + "• Connect the Receiver coil to C3-MPP-EXT.\r\n" + "• Connect C3-MPP-EXT to BRIVATRA-C3-MP-TPR using the SMA cable provided.\r\n" + "• Restart BRIVATRA-C3-MP-TPR";
            FWAppObj.FWHost.ShowMessage(bufferString);
        }
        /// <summary>
        /// Used to show message box for Shortfixture Cable DisConnection
        /// </summary>
        [HttpPut("PutShortFixtureDisconnect")]
        public void PutShortFixtureDisconnect()
        {
            // Shows the matching disconnection steps, again only as a host message.
            var bufferString = "• Turn Off BRIVATRA-C3-MP-TPR.\r\n" + "• Disconnect the C3-MPP-EXT from BRIVATRA-C3-MP-TPR\r\n" + "• Disconnect the Receiver coil from C3-MPP-EXT.\r\n" + "• Disconnect C3-MPP-EXT from BRIVATRA-C3-MP-TPR using the SMA cable provided";
            FWAppObj.FWHost.ShowMessage(bufferString);
        }

        /// <summary>
        /// Marks the browser as refreshed and resets the host's last message index to zero; both
        /// values are shared across the whole host.
        /// </summary>
        [HttpPut("PutBrowserRefresh")]
        public void PutBrowserRefresh()
        {
            FWAppObj.FWHost.isBrowserRefreshed = true;
            FWAppObj.FWHost.RTDataManager.m_lastQImsgIndex = 0;
        }

        #endregion
    }
}
