/*
 * Provides the HTTP endpoints the browser front end uses to connect to a tester over Ethernet,
 * report its state, find testers on the local network and check for newer software and firmware. A
 * connection request checks a dotted IPv4 string, records it in the IP address history held in
 * FWAppObj.FWHost.PropertyBag, pings it and then runs
 * ControllerHelper.C3Engine.InitializeC3HWComm, after which the tester details are read back from
 * the same property bag. In MPP_TPT mode the first firmware version field sets
 * isQiSpecificationMode, which must be set before Verify25WFirmwareIsFound_TPT and
 * VerifyFwProfileStatus run, since both branch on it. Discovery merges the default address, the
 * stored history and UDP broadcast replies into one set, and writes that set back as the new
 * history. Each action catches its own exceptions, logs them through WriteToDebugLogger and falls
 * back to an empty or default result, or to nothing for void actions; GetFirmwareUpdateStatus
 * answers BadRequest instead.
 */
using AppFrameWork;
using C3WebApp.Helpers;
using C3WebApp.Models;
using WelriNo;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Win32;
using Newtonsoft.Json;
using OpenQA.Selenium;
using OpenQA.Selenium.Edge;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace C3WebApp.Controllers
{
    /// <summary>
    /// Routed under api/ConnectionSetup through the [controller] token and open to cross-origin
    /// calls through the named CORS policy. The class keeps no instance fields, so all connection
    /// state lives in FWAppObj.FWHost, BrivatraEthernetLink and ControllerHelper.C3Engine, and it
    /// outlives each request.
    /// </summary>
    [EnableCors("MyPolicy")]
    [Route("api/[controller]")]
    [ApiController]
    public class ConnectionSetupController : ControllerBase
    {
        // The tester's default address; the link's address setting where it is set.
        private static string DefaultIpAddress { get { return BrivatraEthernetLink.SettingHostOr("192.168.255.1"); } }

        /// <summary>
        /// Connects to the tester at the address in the route and returns what it reports. The
        /// address goes into the history before the ping, so even an unreachable address is kept
        /// for later lists. When the ping gets a reply but its status is not Success, the method
        /// returns with TesterStatus left as constructed and the link left DISCONNECTED.
        /// </summary>
        [HttpGet("{IpAddress}")]
        public ActionResult<ConnectionSetupInfo> ConnectionStatusGet(string IpAddress)
        {
            try
            {
                // Reads the stored history list; a new address is appended to this list and then
                // written back to the property bag with UpdateProperty.
                var ipAddresses = ((List<string>)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_IPAddressHistory));
                var cs = new ConnectionSetupInfo() { TesterIpAddress = IpAddress };
                FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.DebugMode, false);
                // IPAddress.TryParse also accepts short IPv4 forms, so the four-part check is what
                // rejects them. For example, "192.168.1" parses but splits into 3 parts, so it
                // falls to the invalid-format branch. A null or empty address skips both branches
                // and returns cs with only TesterIpAddress set.
                if (!string.IsNullOrEmpty(IpAddress) && IPAddress.TryParse(IpAddress, out IPAddress ipaddress) && IpAddress.Split('.').Count() == 4)
                {
                    using (Ping ping = new Ping())
                    {
                        try
                        {
                            // Starts from DISCONNECTED, so any path below that does not complete a
                            // successful initialization leaves the link in that state unless
                            // InitializeC3HWComm changes it.
                            FWAppObj.FWHost.EthernetConnectionStatus = EthernetConnectionState.DISCONNECTED;
                            if (!ipAddresses.Contains(IpAddress))
                            {
                                ipAddresses.Add(IpAddress);
                                FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.CS_IPAddressHistory, ipAddresses);
                            }
                            // The timeout argument is in milliseconds. Any status other than
                            // Success skips initialization and the tester details altogether.
                            PingReply reply = ping.Send(ipaddress, 1);
                            if (reply.Status == IPStatus.Success)
                            {
                                BrivatraEthernetLink.m_ipAddress = IpAddress;
                                // Blocks the request thread until initialization finishes. An
                                // exception thrown inside the task comes out of Wait as an
                                // AggregateException and lands in the inner catch, which reports
                                // the address as unreachable.
                                Task.Run(() => ControllerHelper.C3Engine.InitializeC3HWComm(IpAddress, true)).Wait();
                                cs.isShortFixture = FWAppObj.FWHost.IsShortFixtureConnected;
                                // Initialization reports its outcome through the CS_TesterStatus
                                // property, so the result is read back from the bag rather than
                                // returned by the call.
                                var conn = (C3HWConnStatus)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_TesterStatus);
                                if (conn == C3HWConnStatus.Connected)
                                {
                                    cs.TesterStatus = "Connected";
                                    cs.FirmwareVersion = (string)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_FirmwareVersion);
                                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                                    {
                                        // The first dot-separated field selects the specification
                                        // mode. For example, "6.2.1" gives "6" and sets
                                        // isQiSpecificationMode to true, while "5.0.1 / 2.3.4"
                                        // gives "5" and sets it to false.
                                        string[] firmwareversion_split = cs.FirmwareVersion.Split('.');
                                        if (firmwareversion_split.Length > 0)
                                        {
                                            FWAppObj.FWHost.isQiSpecificationMode = firmwareversion_split[0] == "6";
                                            CommonHelper.AssignDefaultExerciserModeVersions(FWAppObj.FWHost.isQiSpecificationMode);
                                            CommonHelper.AssignAppModeFromReadController();
                                        }
                                        // Runs after FirmwareVersion is stored on cs and after the
                                        // mode flag is set, because Verify25WFirmwareIsFound_TPT
                                        // parses cs.FirmwareVersion and both checks read
                                        // isQiSpecificationMode.
                                        Verify25WFirmwareIsFound_TPT(cs);
                                        VerifyFwProfileStatus();
                                    }
                                    cs.SerialNumber = (string)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_SerialNumber);
                                    // Replaces the route address with the address the property bag
                                    // holds for the connected tester.
                                    cs.TesterIpAddress = (string)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_C3IpAddress);
                                    cs.PortInfo = (string)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_C3PortNumber);
                                    string calib_sdt = (string)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.C3_CalibrationData);
                                    string calib_edt = (string)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.C3_CalibrationDueData);
                                    // String.ToString(IFormatProvider) returns the string itself,
                                    // so the dates pass through as stored. A null value here
                                    // throws, and the inner catch reports the address as
                                    // unreachable.
                                    cs.CalibrationStartDate = calib_sdt.ToString(new CultureInfo("en-US"));
                                    cs.CalibrationEndDate = calib_edt.ToString(new CultureInfo("en-US"));
                                    var licenseData = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_LicenseList);
                                    // Each license key becomes one LicenseInfo entry, holding the
                                    // key's description, the status description of its value and
                                    // that value's color code. A null or empty license collection
                                    // adds nothing.
                                    if (licenseData?.Keys?.Count > 0)
                                    {
                                        foreach (var item in licenseData.Keys)
                                        {
                                            string status = EnumHelper.GetEnumDescription(licenseData[item]);
                                            string colorCode = EnumHelper.GetColorCodefromEnum(licenseData[item]);
                                            cs.LicenseInfo.Add(new LicenseInfo(EnumHelper.GetEnumDescription(item), status, colorCode));
                                        }
                                    }
                                }
                                else
                                {
                                    // The ping succeeded here but initialization did not reach
                                    // Connected; the text still says unreachable, as it does for
                                    // the ping exception path.
                                    cs.TesterStatus = "IP address \"" + IpAddress + "\" unreachable";
                                    FWAppObj.FWHost.EthernetConnectionStatus = EthernetConnectionState.DISCONNECTED;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            cs.TesterStatus = "IP address \"" + IpAddress + "\" unreachable";
                            FWAppObj.FWHost.EthernetConnectionStatus = EthernetConnectionState.DISCONNECTED;
                           
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " + "Exception: " + ex.Message);
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(IpAddress))
                {
                    // A non-empty address that fails either format check is reported back
                    // verbatim, and no history entry is added for it.
                    cs.TesterStatus = "Invalid IP address format : " + IpAddress;
                    FWAppObj.FWHost.EthernetConnectionStatus = EthernetConnectionState.DISCONNECTED;
                }
                return cs;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " + "Exception: " + ex.Message);
                // The outer catch discards any partly filled cs and returns a fresh, empty
                // ConnectionSetupInfo.
                return new ConnectionSetupInfo { };
            }

        }
        /// <summary>
        /// In MPP_TPT mode, asks the tester to switch to the firmware profile that matches the
        /// specification mode, and prompts the user through ShowMessage when the switch reports
        /// failure. For example, with isQiSpecificationMode true the profile is
        /// ProFile_MPP_BPT5W__BPP and the prompt names BPP/EPP; with it false the profile is
        /// ProFile_MPP_EPT25W__EPP and the prompt names MPP.
        /// </summary>
        private static void VerifyFwProfileStatus()
        {
            try
            {
                if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                {
                    bool success = false;
                    DutProfile profile = FWAppObj.FWHost.isQiSpecificationMode == true ? DutProfile.ProFile_MPP_BPT5W__BPP : DutProfile.ProFile_MPP_EPT25W__EPP;
                    success = ControllerHelper.C3Engine.qIAPIEngine.qiApiLib_TPT.ObjTesterAPI.FWSwitchConfiguration(profile);
                    if (!success)
                    {
                        FWAppObj.FWHost.ShowMessage("Please update the compatible " + (profile == DutProfile.ProFile_MPP_EPT25W__EPP ? "MPP" : "BPP/EPP") + " firmware by clicking \"Update Firmware\" to proceed");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " + "Exception: " + ex.Message);
            }
        }
        /// <summary>
        /// Only in MPP_TPT mode with isQiSpecificationMode false: takes the text before the first
        /// '/' of the firmware version and uses its third dot-separated field as the power mode.
        /// For example, "5.0.1 / 2.3.4" gives "5.0.1", whose third field is "1", so
        /// PowerModeSelection 1 is sent.
        /// </summary>
        private static void Verify25WFirmwareIsFound_TPT(ConnectionSetupInfo setupInfo)
        {
            try
            {
                if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT && FWAppObj.FWHost.isQiSpecificationMode == false)
                {
                    var topLevelFwVerSplitby = setupInfo.FirmwareVersion.Split('/');
                    // A version with no '/' splits into a single part and sends no power mode.
                    if (topLevelFwVerSplitby != null && topLevelFwVerSplitby.Length > 1)
                    {
                        var bppFwVer = topLevelFwVerSplitby[0].Trim();
                        var bppFwVerArray = bppFwVer.Split('.');
                        int _modeselection = -1;
                        // int.TryParse writes 0 on failure, overwriting the -1, so a non-numeric
                        // third field passes the check below as 0. A first part with fewer than
                        // three fields throws here, and the exception is only logged.
                        int.TryParse(bppFwVerArray[2], out _modeselection);
                        if (_modeselection == 1 || _modeselection == 0)
                        {
                            WelvoTra.ModuleHelperTPT.m_controllerHelper.C3Controller.ObjTesterAPI.PowerModeSelection((PowerModeSelection)_modeselection);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " + "Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Status poll for the address already stored in the property bag. It can reconnect, but
        /// only to the default address, and it then fills the reply through GetTesterInfo. A
        /// missing or malformed stored address returns an empty ConnectionSetupInfo without
        /// pinging.
        /// </summary>
        [HttpGet()]
        public ActionResult<ConnectionSetupInfo> ConnectionStatusGet()
        {
            try
            {
                ConnectionSetupInfo cs = new ConnectionSetupInfo();
                string testerIpAddress = (string)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_C3IpAddress);
                if (!string.IsNullOrEmpty(testerIpAddress))
                {
                    if (IPAddress.TryParse(testerIpAddress, out IPAddress ipaddress) && testerIpAddress.Split('.').Count() == 4)
                    {
                        using (Ping ping = new Ping())
                        {
                            try
                            {
                                PingReply reply = ping.Send(ipaddress, 1);
                                if (reply.Status == IPStatus.Success)
                                {
                                    var conn = (C3HWConnStatus)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_TesterStatus);
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Enable, "ConnectionSetuController: Reconnection:Connection Property:"+ conn.ToString()+ "EthernetConnection: "+ FWAppObj.FWHost.EthernetConnectionStatus.ToString());
                                    // Either signal on its own forces a reconnect attempt: the
                                    // tester status property not being Connected, or the Ethernet
                                    // link not being CONNECTED.
                                    if (conn != C3HWConnStatus.Connected || FWAppObj.FWHost.EthernetConnectionStatus != EthernetConnectionState.CONNECTED)
                                    {
                                        conn = C3HWConnStatus.Disconnected;
                                        FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.CS_TesterStatus, C3HWConnStatus.Disconnected);
                                        // Only the default address is reinitialized automatically.
                                        // Any other stored address stays Disconnected in this
                                        // method, and GetTesterInfo then leaves most fields unset.
                                        if (testerIpAddress == DefaultIpAddress)
                                        {
                                            Task.Run(() => ControllerHelper.C3Engine.InitializeC3HWComm(testerIpAddress, true)).Wait();
                                            cs.isShortFixture = FWAppObj.FWHost.IsShortFixtureConnected;
                                            conn = (C3HWConnStatus)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_TesterStatus);
                                        }
                                    }
                                    if (conn == C3HWConnStatus.Connected)
                                    {
                                        if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                                        {
                                            // FirmwareVersion is read here ahead of GetTesterInfo
                                            // because Verify25WFirmwareIsFound_TPT parses it from
                                            // cs; GetTesterInfo later sets it again from the same
                                            // property.
                                            cs.FirmwareVersion = (string)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_FirmwareVersion);
                                            string[] firmwareversion_split = cs.FirmwareVersion.Split('.');
                                            if (firmwareversion_split.Length > 0)
                                            {
                                                FWAppObj.FWHost.isQiSpecificationMode = firmwareversion_split[0] == "6";
                                                CommonHelper.AssignDefaultExerciserModeVersions(FWAppObj.FWHost.isQiSpecificationMode);
                                                CommonHelper.AssignAppModeFromReadController();
                                            }
                                            Verify25WFirmwareIsFound_TPT(cs);
                                            VerifyFwProfileStatus();
                                        }
                                    }
                                    cs.TesterIpAddress = (string)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_C3IpAddress);
                                    // GetTesterInfo returns the same instance it receives, so this
                                    // assignment keeps cs pointing at the object already filled
                                    // above.
                                    cs = GetTesterInfo(cs);
                                }
                                else
                                {
                                    // The ping returned a non-success status: both connection
                                    // markers are cleared, and TesterStatus is left as
                                    // constructed.
                                    cs.TesterIpAddress = (string)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_C3IpAddress);
                                    FWAppObj.FWHost.EthernetConnectionStatus = EthernetConnectionState.DISCONNECTED;
                                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.CS_TesterStatus, C3HWConnStatus.Disconnected);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Reached when Ping.Send or reinitialization throws; Wait wraps
                                // task failures in an AggregateException.
                                cs.TesterStatus = "IP address \"" + testerIpAddress + "\" unreachable";
                                FWAppObj.FWHost.EthernetConnectionStatus = EthernetConnectionState.DISCONNECTED;
                                
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " + "Exception: " + ex.Message);
                            }
                        }
                    }
                }

                return cs;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " + "Exception: " + ex.Message);
                return new ConnectionSetupInfo { };
            }
        }
        /// <summary>
        /// Fills setupInfo from the property bag when CS_TesterStatus is Connected. Otherwise it
        /// only sets a status text, and only when the Ethernet layer reports an unexpected error;
        /// in every other case TesterStatus is left untouched. On an exception the partly filled
        /// object is logged and still returned.
        /// </summary>
        private ConnectionSetupInfo GetTesterInfo(ConnectionSetupInfo setupInfo)
        {
            try
            {
                var conn = (C3HWConnStatus)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_TesterStatus);
                if (conn == C3HWConnStatus.Connected)
                {
                    setupInfo.TesterStatus = "Connected";
                    setupInfo.FirmwareVersion = (string)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_FirmwareVersion);
                    setupInfo.SerialNumber = (string)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_SerialNumber);
                    setupInfo.TesterIpAddress = (string)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_C3IpAddress);
                    setupInfo.PortInfo = (string)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_C3PortNumber);
                    string calib_sdt = (string)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.C3_CalibrationData);
                    string calib_edt = (string)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.C3_CalibrationDueData);
                    setupInfo.CalibrationStartDate = calib_sdt.ToString(new CultureInfo("en-US"));
                    setupInfo.CalibrationEndDate = calib_edt.ToString(new CultureInfo("en-US"));
                    var licenseData = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_LicenseList);
                    if (licenseData?.Keys?.Count > 0)
                    {
                        foreach (var item in licenseData.Keys)
                        {
                            string status = EnumHelper.GetEnumDescription(licenseData[item]);
                            string colorCode = EnumHelper.GetColorCodefromEnum(licenseData[item]);
                            setupInfo.LicenseInfo.Add(new LicenseInfo(EnumHelper.GetEnumDescription(item), status, colorCode));
                        }
                    }
                }
                else
                {
                    // The null check on EthernetCommunication keeps a poll made before any
                    // connection attempt from throwing here.
                    if (WelriNo.EthernetEngine.EthernetCommunication != null && WelriNo.EthernetEngine.EthernetCommunication.unexpectedError == true)
                        setupInfo.TesterStatus = "Disconnected(Tester encountered unexpected error, Power cycle tester and try again).";
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " + "Exception: " + ex.Message);
            }
            return setupInfo;
        }


        /// <summary>
        /// Lists the stored history addresses, each marked inactive, without pinging any of them. A
        /// null or empty history yields a single entry for the default address; the default is not
        /// added when the history already has entries.
        /// </summary>
        [HttpGet("GetIPAddressHistory")]
        public List<C3AddressModel> GetIPAddressHistory()
        {
            try
            {
                List<C3AddressModel> c3AddressModels = new List<C3AddressModel>();
                var ipAddressList = (List<string>)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_IPAddressHistory);

                if (ipAddressList?.Count > 0)
                {
                    foreach (var item in ipAddressList)
                        c3AddressModels.Add(new C3AddressModel(item, false));
                }
                if (c3AddressModels.Count == 0)
                    c3AddressModels.Add(new C3AddressModel(DefaultIpAddress, false));


                return c3AddressModels;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " + "Exception: " + ex.Message);
                return new List<C3AddressModel>();
            }
        }

        /// <summary>
        /// Builds the list of known testers: the default address is pinged first, the history
        /// entries are added as inactive, and then UDP broadcasts on port 1500 are listened to for
        /// 20 seconds. Testers that announce themselves are marked active or added. The dictionary
        /// keeps each address once, and its keys replace the stored history, so discovered
        /// addresses persist for later GetIPAddressHistory calls.
        /// </summary>
        [HttpGet("DiscoverIPAddress")]
        public List<C3AddressModel> DiscoverIPAddress()
        {
            try
            {
                List<C3AddressModel> items = new List<C3AddressModel>();
                Dictionary<string, C3AddressModel> c3AddressModel = new Dictionary<string, C3AddressModel>();
                //default

                var c3DefaultIpAddress = DefaultIpAddress;
                FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.DebugMode, false);
                bool isActive = false;
                    using (Ping ping = new Ping())
                {
                    try
                    {
                        // Any ping failure, thrown or not, leaves isActive false, and discovery
                        // carries on.
                        PingReply reply = ping.Send(c3DefaultIpAddress, 1);

                        if (reply.Status == IPStatus.Success)
                        {
                            isActive = true;
                        }

                    }
                    catch (Exception)
                    {

                    }

                }

                // The dictionary is empty at this point, so this Add cannot hit a duplicate key.
                c3AddressModel.Add(c3DefaultIpAddress, new C3AddressModel(c3DefaultIpAddress, isActive));

                var ipAddressList = (List<string>)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CS_IPAddressHistory);
                // History entries start inactive; a broadcast received later can switch one of
                // them to active.
                if (ipAddressList?.Count > 0)
                {
                    foreach (var item in ipAddressList)
                        if (!c3AddressModel.ContainsKey(item))
                            c3AddressModel.Add(item, new C3AddressModel(item, false));
                }

                Stopwatch stopwatch = new Stopwatch();


                try
                {
                    int port = 1500; //hardcoded for C3 Broadcast ports



                    // Binding to port 1500 on every local interface fails if another socket
                    // already holds that port. The outer catch then swallows the error, and the
                    // result holds only the default and history entries.
                    using (UdpClient udpClient = new UdpClient())
                    {
                        // Set socket options as needed (e.g., SendTimeout)
                        udpClient.Client.SendTimeout = 15000;
                        // Each Receive can block for up to 15 seconds, so the loop can run past
                        // its 20 second limit: a Receive started at 19.9 seconds can keep the
                        // request open until about 35 seconds.
                        udpClient.Client.ReceiveTimeout = 15000;

                        // Bind the socket to a specific local endpoint (IP address and port)
                        udpClient.Client.Bind(new IPEndPoint(IPAddress.Any, port));

                        IPEndPoint ep = new IPEndPoint(0, 0);

                        stopwatch.Start();
                        
                        // Time-outs and malformed datagrams throw inside the loop and are ignored,
                        // so listening always continues until the stopwatch passes 20 seconds.
                        while (stopwatch.Elapsed < TimeSpan.FromSeconds(20))
                        {
                            try
                            {
                                byte[] resp = udpClient.Receive(ref ep);
                                string request = Encoding.UTF8.GetString(resp);
                                if (request.Contains("BRIVATRA-USB-Qi"))
                                {
                                    string deviceIP = request.Split(':')[1];
                                    if (c3AddressModel.ContainsKey(deviceIP))
                                        c3AddressModel[deviceIP].IsActive = true;
                                    else
                                        c3AddressModel.Add(deviceIP, new C3AddressModel(deviceIP, true));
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

                stopwatch.Stop();
                items = c3AddressModel.Values?.ToList();
                // The merged keys, including the default address, become the new history, so later
                // calls see every address found here.
                FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.CS_IPAddressHistory, c3AddressModel.Keys?.ToList());
                return items;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " + "Exception: " + ex.Message);
                return new List<C3AddressModel>();
            }
        }

        /// <summary>
        /// Returns the firmware version chosen by CommonHelper.AssignFWVersion, or an empty string
        /// if that call throws.
        /// </summary>
        [HttpGet("LatestFirmwareVersion")]
        public string LatestFirmwareVersion()
        {
            try
            {
                var fwVersion = CommonHelper.AssignFWVersion();
                return fwVersion;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " + "Exception: " + ex.Message);
                return string.Empty;
            }
        }
        /// <summary>
        /// Returns CommonHelper.AssignEloadPPSVersion formatted with the en-US culture, or an empty
        /// string if the call throws.
        /// </summary>
        [HttpGet("LatestEloadVersion")]
        public string LatestEloadVersion()
        {
            try
            {
                var eloadVersion = CommonHelper.AssignEloadPPSVersion();
                return eloadVersion.ToString(new CultureInfo("en-US"));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " + "Exception: " + ex.Message);
                return string.Empty;
            }
        }

        [HttpGet("LatestShortFixtureVersion")]
        public string LatestShortFixtureVersion()
        {
            try
            {
                string shortfixVersion = string.Empty;
                // The expected short fixture version is reported only in MPP_TPR mode; other
                // modes get an empty string.
                if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    shortfixVersion = FWAppObj.FWHost.ExpectedShortFixtureFWVersion.ToString(new CultureInfo("en-US"));
                return shortfixVersion;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " + "Exception: " + ex.Message);
                return string.Empty;
            }
        }
        /// <summary>
        /// Writes the same Host_APIState flag as PutSelectedApiMode. Under [ApiController] the bool
        /// parameter is bound from the query string, whereas PutSelectedApiMode takes it from the
        /// route.
        /// </summary>
        [HttpPut("SetAPIMode")]
        public void SetAPIMode(bool EnableApimode)
        {
            try
            {
                FWAppObj.FWHost.Host_APIState = EnableApimode;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " + "Exception: " + ex.Message);
            }
        }
        [HttpPut("PutSelectedApiMode/{ApiMode}")]
        public void PutSelectedApiMode(bool ApiMode)
        {
            try
            {
                FWAppObj.FWHost.Host_APIState = ApiMode;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " + "Exception: " + ex.Message);
            }
        }
        /// <summary>
        /// Reads the flag that both PUT actions above write, and returns false only when reading it
        /// throws.
        /// </summary>
        [HttpGet("GetAPIMode")]
        public bool GetAPIMode()
        {
            try
            {
                return FWAppObj.FWHost.Host_APIState;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " + "Exception: " + ex.Message);
                return false;
            }
        }


        /// <summary>
        /// A GET that delegates the stop request to the engine's connection setup model and returns
        /// no result, even when that call throws.
        /// </summary>
        [HttpGet("ForceStopCurrentExecution")]
        public void ForceStopCurrentExecution()
        {
            try
            {
                ControllerHelper.C3Engine._ConnectionSetupModel.ForceStopCurrentExecution();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " + "Exception: " + ex.Message);
            }
        }

        [HttpPut("PutSelectedTestToolMode/{TesttoolMode}")]
        public void PutSelectedTestToolMode(string TesttoolMode)
        {
            try
            {
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " + "Exception: " + ex.Message);
            }
        }

        [HttpGet("GetSelectedTestToolMode")]
        public string GetSelectedTestToolMode()
        {
            try
            {
                return "";
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " + "Exception: " + ex.Message);
                return string.Empty;
            }
        }
        /// <summary>
        /// Reports the latest published software version and, when it is newer than
        /// FWHost.SWVersion, its download link. In MPP_TPT and MPP_TPR modes it drives a headless
        /// Edge browser through Selenium; other modes read the raw page body. Without a network it
        /// returns a new OfficialSoftware with nothing set.
        /// </summary>
        [HttpGet("CheckSoftwareUpdate")]
        public OfficialSoftware CheckSoftwareUpdate()
        {
            try
            {
                OfficialSoftware officialSoftware = new OfficialSoftware();

                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {

                        EdgeOptions edgeOptions = new EdgeOptions();

                        edgeOptions.AddArgument("--headless");
                        // The using block disposes the driver on every exit, including the early
                        // return and any exception thrown while scraping.
                        using (IWebDriver driver = new EdgeDriver(edgeOptions))
                        {
                            driver.Navigate().GoToUrl("https://www.vendor.example/en-us/download-center");
                            // Fixed pauses (2100 + 2000 + 2000 = 6100 ms in total) give the page
                            // time to render before FindElement, which throws if an element is
                            // missing; the outer catch then returns an empty OfficialSoftware.
                            Thread.Sleep(2100);
                            IWebElement categoryLink;
                            IWebElement sibling;
                            string urlLink;
                            if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                            {
                                // The product section is found by its exact heading text. The
                                // first primary button inside it supplies the download link, and
                                // the second cell of the active Software row supplies the version
                                // text.
                                categoryLink = driver.FindElement(By.XPath("//p[text()='BRIVATRA WPC Qi2 Wireless Charging Power Transmitter[Ptx] Tester(BRIVATRA-C3-MP-TPR)']"));
                                Thread.Sleep(2000);
                                categoryLink.Click();
                                var link = driver.FindElement(By.XPath("(//div[@id='BRIVATRA-C3-MP-TPR']//a[@class='btn-primary btn'])[1]"));
                                urlLink = link.GetAttribute("href");
                                Thread.Sleep(2000);
                                sibling = driver.FindElement(By.XPath("//div[@id='BRIVATRA-C3-MP-TPR']/div[@class='accordion_content  inner-grid isotope']/div[@class='content_row button-row Software active']/div[@class='content_td'][2]"));

                            }
                            else
                            {
                                categoryLink = driver.FindElement(By.XPath("//p[text()='BRIVATRA WPC Qi Wireless Charging Power Receiver[Prx] Tester (BRIVATRA-C3-MP-TPT)']"));
                                Thread.Sleep(2000);
                                categoryLink.Click();
                                var link = driver.FindElement(By.XPath("//div[@id='BRIVATRA-C3-MP-TPT']//a[@class='btn-primary btn']"));
                                urlLink = link.GetAttribute("href");
                                Thread.Sleep(2000);
                                sibling = driver.FindElement(By.XPath("//div[@id='BRIVATRA-C3-MP-TPT']/div[@class='accordion_content  inner-grid isotope']/div[@class='content_row button-row Software active']/div[@class='content_td'][2]"));
                            }

                            var version = sibling.Text;
                            // The version is stored exactly as scraped, including any 'v', before
                            // the copy used for comparison is stripped.
                            officialSoftware.softWareVersion = version;
                            var currentVersion = FWAppObj.FWHost.SWVersion;
                            // Replace removes every 'v' anywhere in the string, not just a leading
                            // one.
                            version = version.Replace("v", "");
                            currentVersion = currentVersion.Replace("v", "");

                            // Split the version numbers
                            string[] latests = version.Split('.'); // { "1", "10", "5" }
                            string[] currents = currentVersion.Split('.'); // { "1", "0", "5" }

                            // Convert the split strings to int arrays
                            int[] doubleVer1 = Array.ConvertAll(latests, int.Parse);
                            // int.Parse throws on any non-numeric part, and the outer catch then
                            // returns a new OfficialSoftware, discarding the scraped version.
                            int[] doubleVer2 = Array.ConvertAll(currents, int.Parse);

                            // Compare only the parts both versions have
                            int minVersion = Math.Min(doubleVer1.Length, doubleVer2.Length);

                            // Compare each part of the version
                            for (int i = 0; i < minVersion; i++)
                            {
                                // The first differing part decides the result. When all shared
                                // parts are equal, softwareLink stays as constructed. For example,
                                // "v2.1" against "v2.1.3" compares only 2 and 1, so a longer
                                // current version is never treated as older.
                                if (doubleVer1[i] < doubleVer2[i])
                                {
                                    officialSoftware.softwareLink = "";
                                    break;
                                }
                                else if (doubleVer1[i] > doubleVer2[i])
                                {
                                    officialSoftware.softwareLink = urlLink;
                                    break;
                                }
                            }

                            return officialSoftware;

                        }
                    }
                    else
                    {
                        // Modes other than MPP_TPT and MPP_TPR fetch the raw page instead
                        // and return its whole body, with all line breaks removed, as the version
                        // text.
                        WebClient webClient = new WebClient();
                        System.IO.Stream stream = webClient.OpenRead("https://www.vendor.example/en-us/download-center");
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            officialSoftware.softWareVersion += reader.ReadToEnd();
                            officialSoftware.softWareVersion = officialSoftware.softWareVersion.Trim().Replace("\r\n", "\n");
                            officialSoftware.softWareVersion = officialSoftware.softWareVersion.Replace("\r", "\n");
                            officialSoftware.softWareVersion = officialSoftware.softWareVersion.Replace("\n", "");
                        }
                    }



                }

                // Reached when no network is available, or after the raw-page branch; in either
                // case softwareLink is never set.
                return officialSoftware;

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " + "Exception: " + ex.Message);
                return new OfficialSoftware();
            }
        }
        /// <summary>
        /// Only shows fixed instructions for attaching the short fixture through ShowMessage;
        /// nothing is sent to the tester.
        /// </summary>
        [HttpPut("PutShortFixtureConnect")]
        public void PutShortFixtureConnect()
        {
            try
            {
                string msg = "• Turn Off BRIVATRA-C3-MP-TPR.\r\n• Connect the C3-MPP-EXT to BRIVATRA-C3-MP-TPR\r\n• Connect the Receiver coil to C3-MPP-EXT.\r\n• Connect C3-MPP-EXT to BRIVATRA-C3-MP-TPR using the SMA cable provided.\r\n• Restart BRIVATRA-C3-MP-TPR";
                FWAppObj.FWHost.ShowMessage(msg);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " + "Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Only shows the matching detach instructions through ShowMessage; no hardware state
        /// changes.
        /// </summary>
        [HttpPut("PutShortFixtureDisconnect")]
        public void PutShortFixtureDisconnect()
        {
            try
            {
                string msg = "• Turn Off BRIVATRA-C3-MP-TPR.\r\n• Disconnect the C3-MPP-EXT from BRIVATRA-C3-MP-TPR\r\n• Disconnect the Receiver coil from C3-MPP-EXT.\r\n• Disconnect C3-MPP-EXT from BRIVATRA-C3-MP-TPR using the SMA cable provided";
                FWAppObj.FWHost.ShowMessage(msg);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " + "Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Marks the browser as refreshed on the shared host and resets the real-time data
        /// manager's last message index to 0. Both values live on FWAppObj.FWHost, not on this
        /// controller.
        /// </summary>
        [HttpPut("PutBrowserRefresh")]
        public void PutBrowserRefresh()
        {
            try
            {
                FWAppObj.FWHost.isBrowserRefreshed = true;
                FWAppObj.FWHost.RTDataManager.m_lastQImsgIndex = 0;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " - " + "Exception: " + ex.Message);
            }
        }
        /// <summary>
        /// Returns 200 with the current progress object while CommonHelper.fWProgBar is set, and
        /// otherwise 400 with a retry message and an empty FirmwareProgressBar.
        /// </summary>
        [HttpGet("GetFirmwareUpdateStatus")]
        public ActionResult GetFirmwareUpdateStatus()
        {
            try
            {
                if (CommonHelper.fWProgBar != null)
                {
                    return Ok(new ApiSuccessResult<FirmwareProgressBar>(CommonHelper.fWProgBar));
                }
                else
                    return BadRequest(new ApiErrorResult<string, FirmwareProgressBar>("Firmware update status is currently unavailable. Please try again", new FirmwareProgressBar()));
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this one logs the whole exception text, including its
                // stack trace, rather than only ex.Message.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - {ex}");
                return BadRequest(new ApiErrorResult<string, FirmwareProgressBar>("An error occurred while retrieving the firmware update status. Please try again", new FirmwareProgressBar()));
            }
        }

    }
}
