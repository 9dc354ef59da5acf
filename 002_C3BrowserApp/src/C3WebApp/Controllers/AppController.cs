/*
 * An HTTP API over the shared host object FWAppObj.FWHost, covering the app and Ethernet state,
 * message-box prompts and their replies, firmware and short-fixture update runs, version strings,
 * debug log download and debug logging switches. Almost every endpoint reads or writes static
 * state on FWAppObj.FWHost, CommonHelper or ControllerHelper rather than keeping its own, so
 * results depend on the host's current AppMode. The two firmware endpoints share the
 * CommonHelper.FirmwareDataUpdating flag and the CommonHelper.fWProgBar progress object, which
 * they set at the start, fill with status text while flashing, and reset at the end. The prompts
 * go through FWHost.ShowMessage, and PutMessageBoxResponse copies a reply from the browser into
 * FWHost.UIMessageResponse.
 */
using AppFrameWork;
using C3WebApp.Helpers;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QiDataResultsModel.Models;
using System;
using System.IO;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Threading.Tasks;
using static QiDataResultsModel.Models.FitnessModels;
using CommonHelper = QiDataResultsModel.CommonHelper;
using DialogResult = System.Windows.Forms.DialogResult;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using MessageBoxOptions = System.Windows.Forms.MessageBoxOptions;

namespace C3WebApp.Controllers
{
    /// <summary>
    /// This class is responsible for handling the requests for the AppController.
    /// It will check the application status and return the status to the UI.
    /// </summary>
    [EnableCors("MyPolicy")]
    [Route("api/[controller]")]
    [ApiController]
    public class AppController : ControllerBase
    {
        #region HttpGet
        /// <summary>
        /// This method will check the application status and return the status to the UI.
        /// </summary>
        [HttpGet("GetAppState")]
        public StatusModel GetAppState()
        {

            // Both values are read from the host on each call, so the UI gets a fresh snapshot
            // every time it polls.
            return new StatusModel(FWAppObj.FWHost.HostState, FWAppObj.FWHost.EthernetConnectionStatus);
        }
        [HttpGet("GetMessageBox")]
        public WebUIMessage GetMessageBox()
        {

            // Passes on whatever message the engine's panel model holds at the moment, so the UI
            // can poll for a pending prompt.
            return ControllerHelper.C3Engine._AppPanelModel.GetMessageBox();
        }
        [HttpGet("GetUpdateEloadFirmware")]
        public void GetUpdateEloadFirmware()
        {
            
            WebUIMessageReply messageBoxReply = null;
            // All four AppMode branches show the same prompt text and image; they differ only in
            // which mode selects them.
            if (FWAppObj.FWHost.AppMode == AppModule.C3)
                 messageBoxReply = FWAppObj.FWHost.ShowMessage("Make sure the " + FWAppObj.FWHost.AppDisplayName + " is connected to the PC running the application server using the Ethernet cable provided. Please refer to the above image for details.", "EloadFWUpdate.png", "Update Eload Firmware", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            else if(FWAppObj.FWHost.AppMode == AppModule.MPP)
                messageBoxReply = FWAppObj.FWHost.ShowMessage("Make sure the " + FWAppObj.FWHost.AppDisplayName + " is connected to the PC running the application server using the Ethernet cable provided. Please refer to the above image for details.", "EloadFWUpdate.png", "Update Eload Firmware", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            else if (FWAppObj.FWHost.AppMode == AppModule.TPT)
                 messageBoxReply = FWAppObj.FWHost.ShowMessage("Make sure the " + FWAppObj.FWHost.AppDisplayName + " is connected to the PC running the application server using the Ethernet cable provided. Please refer to the above image for details.", "EloadFWUpdate.png", "Update Eload Firmware", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            else if (FWAppObj.FWHost.AppMode == AppModule.TPR)
                 messageBoxReply = FWAppObj.FWHost.ShowMessage("Make sure the " + FWAppObj.FWHost.AppDisplayName + " is connected to the PC running the application server using the Ethernet cable provided. Please refer to the above image for details.", "EloadFWUpdate.png", "Update Eload Firmware", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

            // Flashing starts only when the user picks OK. The boolean result of UpdateEloadFw is
            // discarded, so this endpoint reports nothing back.
            if (messageBoxReply.ResponseButton == ResponseButton.Ok)
            {
                ControllerHelper.FirmwareUpdateManager.UpdateEloadFw();
               
            }
        }
        [HttpGet("GetCalibrate")]
        public void GetCalibrate()
        {
           
        }
        [HttpGet("GetUpdateFirmware")]
        public object GetUpdateFirmware()
        { 
            bool FWStatus = false;
            string Mppversion = "";

            // A call that finds the flag already set skips the whole prompt and update block and
            // goes straight to the delay and reset at the end.
            if (!CommonHelper.FirmwareDataUpdating)
            {
                CommonHelper.FirmwareDataUpdating = true;
                // Each run starts from a fresh progress object, and the status and value written
                // below are stored on it.
                CommonHelper.fWProgBar = new FirmwareProgressBar();
                string ApplicationName = string.Empty;
                string defaultFileImageName = "C3FWUpdate.png";
                // MPP and TPT show a different wiring image; C3 and TPR keep the default.
                if (FWAppObj.FWHost.AppMode == AppModule.MPP ||
                    FWAppObj.FWHost.AppMode == AppModule.TPT)
                {
                    defaultFileImageName = "MPPTPRFWUpdate.png";
                }

                // The text ends with an extra Eload cabling line for C3 and TPR only, because the
                // helper returns an empty string for the other modes.
                WebUIMessageReply messageBoxReply = FWAppObj.FWHost.ShowMessage("Make sure the " + FWAppObj.FWHost.ApplicationLoc + " is connected to the PC running the application server using the Ethernet cable provided. Please refer to the above image for details.\n " +
                                                                                "\n Firmware update : Connect USB A - B from PC to " + FWAppObj.FWHost.ApplicationLoc + " Hardware" + updateEloadDescriptionBasedOnAppMode(FWAppObj.FWHost.AppMode), 
                                            defaultFileImageName, "Update C3 Firmware / ELoad Firmware", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                if (messageBoxReply.ResponseButton == ResponseButton.Ok)
                {
                    // The main firmware is written before any Eload or PPS step. The progress
                    // value is set to "50" on success or "0" on failure, and both the status and
                    // value can be overwritten further down.
                    bool fwUpdateStatus = ControllerHelper.FirmwareUpdateManager.UpdatedFWtoSDcard();
                    if (fwUpdateStatus)
                    {
                        CommonHelper.fWProgBar.status = "Firmware updated successfully";
                        CommonHelper.fWProgBar.value = "50";
                    }
                    else
                    {
                        CommonHelper.fWProgBar.status = "Firmware update failed";
                        CommonHelper.fWProgBar.value = "0";
                    }
                    bool elFwUpdateStatus = false;
                    bool doFwUpdate = false;
                    // This uses exact equality. The MPP and TPT branch below uses a less-than test
                    // instead, and the C3 and TPR branch uses this flag directly.
                    bool isLatestElOadAvailable =(FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.ELoad_FWversion) == FWAppObj.FWHost.ELoadandPPSVersion);
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP ||
                        FWAppObj.FWHost.AppMode == AppModule.TPT)
                    {
                        ApplicationName = FWAppObj.FWHost.AppMode == AppModule.TPT ? "PPS" : "Eload";
                        // For example, a tester version of 1.2 against an application version of
                        // 1.3 gives true and flashes with no prompt. A tester version of 1.3 or
                        // higher gives false and shows the choice dialog.
                        doFwUpdate = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.ELoad_FWversion) < FWAppObj.FWHost.ELoadandPPSVersion;
                        if (!doFwUpdate)
                        {
                            // This ShowMessage overload returns a DialogResult. OK keeps the
                            // tester's current firmware, and Cancel forces a re-flash.
                            DialogResult dialogResult = FWAppObj.FWHost.ShowMessage("Application available " + ApplicationName + " Firmware version is " + string.Format("{0:0.0}",
                                FWAppObj.FWHost.ELoadandPPSVersion) + " and Tester available " + ApplicationName + " Firmware version is " +
                                string.Format("{0:0.0}", FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.ELoad_FWversion)) + Environment.NewLine + "Click Ok to ignore the " + ApplicationName + " update, or click Cancel to update " + ApplicationName + " again.\n" +
                                "Note: Its mandatory to upload application specific " + ApplicationName + " i.e, " +  string.Format("{0:0.0}", FWAppObj.FWHost.ELoadandPPSVersion), FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
                            if (dialogResult == DialogResult.Cancel)
                            {
                                doFwUpdate = true;
                                // Clearing this flag keeps the "already available" wording and the
                                // 100% rule further down from treating the skipped version match
                                // as current.
                                isLatestElOadAvailable = false;
                                CommonHelper.fWProgBar.status += ", " + ApplicationName + " Not Uploaded";
                            }
                            else
                            {
                                doFwUpdate = false;
                                CommonHelper.fWProgBar.status += ", Latest " + ApplicationName + " version is already available";
                            }
                        }
                        if (doFwUpdate)
                            elFwUpdateStatus = ControllerHelper.FirmwareUpdateManager.UpdateEloadFw();
                    }
                    else
                    {
                        // For C3 and TPR, the Eload is flashed only when the versions differ.
                        // Otherwise an informational OK box is shown and elFwUpdateStatus stays
                        // false.
                        if (!isLatestElOadAvailable)
                            elFwUpdateStatus = ControllerHelper.FirmwareUpdateManager.UpdateEloadFw();
                        else
                            FWAppObj.FWHost.ShowMessage("Latest Eload Firmware version " + string.Format("{0:0.0}", FWAppObj.FWHost.ELoadandPPSVersion) + " is already available in controller.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk,MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                    }
                    // At most one reboot happens, and only after both flashing steps are finished.
                    if (fwUpdateStatus || elFwUpdateStatus)
                    {
                        ControllerHelper.FirmwareUpdateManager.RebootController();
                    }
                    // This replaces the whole status string, so any text appended in the dialog
                    // branch above is lost here.
                    if (fwUpdateStatus)
                        CommonHelper.fWProgBar.status = "Firmware update successful";
                    else
                        CommonHelper.fWProgBar.status = "Firmware update failed";
                    if (elFwUpdateStatus)
                    {
                        CommonHelper.fWProgBar.status += ", "+ApplicationName+" update successful";
                        CommonHelper.fWProgBar.value = "50";
                    }
                    else if (!doFwUpdate && isLatestElOadAvailable)
                        CommonHelper.fWProgBar.status += ", Latest "+ApplicationName+" version is already available";
                    else
                        CommonHelper.fWProgBar.status += ", "+ApplicationName+" update failed";
                    // The value becomes 100 only if the main firmware succeeded and the Eload was
                    // either flashed or already matched. For example, a success with a skipped
                    // matching Eload gives 100, while a success with a failed Eload flash keeps
                    // the earlier 50.
                    if ((fwUpdateStatus & elFwUpdateStatus) || (fwUpdateStatus & isLatestElOadAvailable))
                        CommonHelper.fWProgBar.value = "100";
                }
                else
                {
                    // FWStatus is true only when the user cancels the first prompt. On this path,
                    // TPT also works out an MPP label for the UI.
                    FWStatus = true;
                    if (FWAppObj.FWHost.AppMode == AppModule.TPT)
                    {
                        // The checks run in order and the first match wins. The last check uses a
                        // different verification method and yields the generic "MPP" label, and if
                        // nothing matches the label stays empty.
                        if (StaticHelpers.VerifyMPPCertification(DutProfile.Qi2, ElteNor.QIHelper.QIAppmodeTPT, DutProfile.Qi2, QIAppMode.MPP_V2__0_1))
                            Mppversion = "MPP V2.0.1";
                        else if (StaticHelpers.VerifyMPPCertification(DutProfile.Qi2, ElteNor.QIHelper.QIAppmodeTPT, DutProfile.Qi2, QIAppMode.MPP_V2__1))
                            Mppversion = "MPP V2.1";
                        else if (StaticHelpers.VerifyMPPCertification(DutProfile.Qi2, ElteNor.QIHelper.QIAppmodeTPT, DutProfile.Qi2, QIAppMode.MPP_V2__2))
                            Mppversion = "MPP V2.2";
                        else if(StaticHelpers.VerifyBPPEPPCertification(DutProfile.Qi2, ElteNor.QIHelper.QIAppmodeTPT, DutProfile.Qi2, QIAppMode.MPP_V2__0_1_))
                            Mppversion = "MPP";
                    }

                }
                // Clearing the flag here lets a later request start a new run. It is reached only
                // by the call that set it.
                CommonHelper.FirmwareDataUpdating = false;
            }
            // This runs whether or not an update happened. The final status stays on the shared
            // object for two seconds, and then the object is replaced, also when another call's
            // run is still writing to it.
            System.Threading.Thread.Sleep(2000);
            CommonHelper.fWProgBar = new FirmwareProgressBar();
            return new {
                FWStatus,
                Mppversion
            };
        }
        [HttpGet("GetUpdateShortFixtureFirmware")]
        public object GetUpdateShortFixtureFirmware()
        {
            string Mppversion = "";
            bool FWStatus = false;
            // Unlike GetUpdateFirmware, this endpoint resets the progress object before any check,
            // so calling it in any mode clears the shared status.
            CommonHelper.fWProgBar = new FirmwareProgressBar();
            if (FWAppObj.FWHost.AppMode == AppModule.MPP)
            {
                if (!CommonHelper.FirmwareDataUpdating)
                {
                    CommonHelper.FirmwareDataUpdating = true;

                    // Besides being in MPP mode, a short fixture must be connected. Otherwise the
                    // method only toggles the busy flag and returns FWStatus false with an empty
                    // label.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP && FWAppObj.FWHost.IsShortFixtureConnected)
                    {
                        string ApplicationName = "Short-fixture";
                        bool doFwUpdate = false;
                        bool isLatestShortFixtureAvailable = false;
                        double shortFixtureCurrFWversion = FWAppObj.FWHost.ReadShortcircuitBoardFWVersion;

                        // The flag is true when the current version is below the expected one, and
                        // in that case the fixture is flashed with no prompt. For example, current
                        // 1.0 against expected 1.1 gives true, while current 1.1 gives false and
                        // shows the dialog.
                        isLatestShortFixtureAvailable = shortFixtureCurrFWversion < FWAppObj.FWHost.ExpectedShortFixtureFWVersion;
                        if (!isLatestShortFixtureAvailable)
                        {
                            DialogResult dialogResult = FWAppObj.FWHost.ShowMessage("Application available " + ApplicationName
                                + " Firmware version is " + String.Format("{0:0.0}",
                                FWAppObj.FWHost.ExpectedShortFixtureFWVersion) + " and Tester available " + ApplicationName + " Firmware version is " +
                                string.Format("{0:0.0}", shortFixtureCurrFWversion) + Environment.NewLine + "Click 'Ok' to ignore the "
                                + ApplicationName + " update, or click 'Cancel' to update " + ApplicationName + ".",
                                FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel,MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                              MessageBoxOptions.DefaultDesktopOnly, true);

                            // Cancel sets the flag to true so flashing goes ahead. OK leaves it
                            // false and skips flashing.
                            if (dialogResult == DialogResult.Cancel)
                            {
                                isLatestShortFixtureAvailable = true;
                                CommonHelper.fWProgBar.status += ", " + ApplicationName + " Not Uploaded";
                            }
                            else
                            {
                                isLatestShortFixtureAvailable = false;
                                CommonHelper.fWProgBar.status += ", Latest " + ApplicationName + " version is already available";
                            }
                        }

                        if (isLatestShortFixtureAvailable)
                        {
                            // The host flags are switched only for the duration of this flash and
                            // are set back afterwards. The stored ShortFixture version is updated
                            // only when the flash reports success.
                            FWAppObj.FWHost.IsNotEloadUpdate = true;
                            FWAppObj.FWHost.SSBL_ShortFixtureVersion = "1_0_0";
                            doFwUpdate = ControllerHelper.FirmwareUpdateManager.Update_EP_SSBL_FW(FWAppObj.FWHost.AppDataFolder + @"Firmware_Files\ShortFixture.bin", 0);
                            if(doFwUpdate)
                                FWAppObj.FWHost.PropertyBag.UpdateProperty (PropertyItem.ShortFixture, FWAppObj.FWHost.ExpectedShortFixtureFWVersion);
                            FWAppObj.FWHost.IsNotEloadUpdate = false;
                            FWAppObj.FWHost.SSBL_ShortFixtureVersion = "E_4_0";
                        }

                        // There are three outcomes: flashed and rebooted, attempted but failed, or
                        // skipped as already current.
                        if (doFwUpdate)
                        {
                            CommonHelper.fWProgBar.status += ", " + ApplicationName + " update successful";
                            CommonHelper.fWProgBar.value = "50";
                            ControllerHelper.FirmwareUpdateManager.RebootController();
                        }
                        else if (isLatestShortFixtureAvailable && !doFwUpdate)
                            CommonHelper.fWProgBar.status += ", " + ApplicationName + " update failed";
                        else
                            CommonHelper.fWProgBar.status += ", Latest " + ApplicationName + " version is already available";

                        if (doFwUpdate)
                            CommonHelper.fWProgBar.value = "100";
                        // This two-second delay and reset happen only when a fixture was handled,
                        // not on the early-exit paths.
                        System.Threading.Thread.Sleep(2000);
                        CommonHelper.fWProgBar = new FirmwareProgressBar();
                    }
                    CommonHelper.FirmwareDataUpdating = false;
                }
            }
            return new {
                FWStatus,
                Mppversion
            };
        }
        #endregion HttpGet

        #region HttpPut
        [HttpPut("PutMessageBoxResponse")]
        public void PutMessageBoxResponse(WebUIMessageReply reply)
        {
            // Marks the host's current message as no longer valid before the reply is recorded.
            FWAppObj.FWHost.UIMessage.IsValid = false;
            // If no response object is waiting on the host, the reply is dropped.
            if (FWAppObj.FWHost.UIMessageResponse != null)
            {
                FWAppObj.FWHost.UIMessageResponse.UserTextBoxInput = reply.UserTextBoxInput;
                FWAppObj.FWHost.UIMessageResponse.SelectedComboBoxValue = reply.SelectedComboBoxValue;
                // The button is mapped by enum name from its string form. If the name does not
                // parse, TryParse writes the enum's default value.
                Enum.TryParse<ResponseButton>(reply.ResponseButton.ToString(), out FWAppObj.FWHost.UIMessageResponse.ResponseButton);
                // HasResponse marks the reply as delivered. customInputValues is copied after this
                // flag is set.
                FWAppObj.FWHost.UIMessageResponse.HasResponse = true;
                FWAppObj.FWHost.UIMessageResponse.customInputValues = reply.customInputValues;
            }
           
        }
        [HttpGet("GetSoftwareVersion")]
        public string GetSwVersion()
        {
            // Stores the caller's browser User-Agent on the host as a side effect of this version
            // query.
            FWAppObj.FWHost.ActiveBroswer = Request.Headers["User-Agent"].ToString();
            string version = "";
            // The beta suffix is added only when 25W support is on, and only the TPT and MPP
            // branch below uses it.
            string _25wBetaText = FWAppObj.FWHost.Is25WSupported ? " - " + FWAppObj.FWHost._25WBetaName : "";
            // TPT and MPP always append DebugVersion. The other modes append it only when
            // EnableDebugBuild is true.
            if (FWAppObj.FWHost.AppMode == AppModule.TPT || FWAppObj.FWHost.AppMode == AppModule.MPP)
            {
                version = FWAppObj.FWHost.SWVersion + FWAppObj.FWHost.DebugVersion + _25wBetaText;
            }
            else
            {
                // EnableDebugBuild is set to the inverse of the stored DebugMode property. For
                // example, DebugMode true gives EnableDebugBuild false and the plain SWVersion.
                if(FWAppObj.FWHost!=null && FWAppObj.FWHost.PropertyBag != null)
                      FWAppObj.FWHost.EnableDebugBuild = !FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.DebugMode);
             
                if (!FWAppObj.FWHost.EnableDebugBuild)
                    version = FWAppObj.FWHost.SWVersion;
                else
                    version = FWAppObj.FWHost.SWVersion + FWAppObj.FWHost.DebugVersion;
            }
            return version;
        }
        [HttpPut("PutProjectFolderName/{PutProjectFolderName}")]
        public void PutProjectFolderName(string PutProjectFolderName)
        {
            // Names that fail the single-folder check are ignored silently, and the caller gets no
            // error.
            if (!IsSingleFolderName(PutProjectFolderName))
                return;
            CommonHelper.CreateNewProjectFolder(PutProjectFolderName);
        }
        [HttpGet("GetDebugLogs")]
        public async Task<ActionResult> GetDebugLogs()
        {
            if (System.IO.File.Exists(FWAppObj.FWHost.DebugFileName))
            {
                // The whole file is copied into memory, and the file stream is closed before the
                // response is built.
                var memStream = new MemoryStream();
                using (FileStream stream = new FileStream(FWAppObj.FWHost.DebugFileName, FileMode.Open))
                {
                    await stream.CopyToAsync(memStream);
                }
                // Rewinds the buffer so the file result streams from the first byte rather than
                // from the end left by the copy.
                memStream.Seek(0, SeekOrigin.Begin);
                return File(memStream, "application/octet-stream", Path.GetFileName(FWAppObj.FWHost.DebugFileName));

            }
            else
            {
                // When the debug file does not exist, the action returns null instead of a file.
                return null;
            }
        }
        [HttpPut("PutUpdateDebugValue")]
        public void PutUpdateDebugValue(UpdateDebugData Debugvalue)
        {

            // Each incoming flag is written straight into a static or host-wide field, so it
            // affects logging for every session until it is changed again.
            FWAppObj.FWHost.PacketDataManager.m_LogBMCDecoded = Debugvalue.packetDecodeRawdata;
            WelriNo.EthernetEngine.EthernetCommunication.m_DebugRead = Debugvalue.ReadFromFw;
            WelriNo.EthernetEngine.EthernetCommunication.m_DebugWrite = Debugvalue.WritetoFW;
            WelriNo.EthernetEngine.EthernetCommunication.m_DebugRead_Lsadc = Debugvalue.ReadADCDatafromFW;
            WelriNo.EthernetEngine.EthernetCommunication.m_DebugRead_QIPkts = Debugvalue.ReadQIpacketsDatafromFW;
            FWAppObj.FWHost.RTDataManager.m_LogEnabled_Coil = Debugvalue.CoilChunkingRawData;
            FWAppObj.FWHost.RTDataManager.m_LogEnabled_Rect = Debugvalue.RectifiedChuckingRawData;
            WelriNo.EthernetEngine.mDebugSSvalue = Debugvalue.DebugSignalStrength;
        }
        [HttpGet("GetURLVersionExtension")]
        public string GetURLVersionExtension()
        {

            FWAppObj.FWHost.ActiveBroswer = Request.Headers["User-Agent"].ToString();

            // Dots are removed from the version, so for example "2.3.1" becomes "v231".
            return "v" + FWAppObj.FWHost.SWVersion.Replace(".", "");

        }
        [HttpPut("PutApplicationActiveStatus/{IsAPPActive}")]
        public void PutApplicationActiveStatus(bool IsAPPActive)
        {
            // Overwrites the host-wide active flag with the value from the route.
            FWAppObj.FWHost.IsApplicationActive = IsAPPActive;
        }
        [HttpPut("PutRunUnitTestCases")]
        public void PutRunUnitTestCases()
        {
            // C3 and MPP run the test cases on the TPR engine, while TPR and TPT below use the TPT
            // engine.
            if (FWAppObj.FWHost.AppMode == AppModule.C3 || FWAppObj.FWHost.AppMode == AppModule.MPP)
                QiDataModelTPR.ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.RunUnitTestCases();
            if (FWAppObj.FWHost.AppMode == AppModule.TPR || FWAppObj.FWHost.AppMode == AppModule.TPT)
                WelvoTra.ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.RunUnitTestCases();

        }
        #endregion HttpPut

        #region helpers

        /// <summary>
        /// This method will return the Eload update description based on App mode.
        /// </summary> 
        /// <param name="appMode"></param>
        private string updateEloadDescriptionBasedOnAppMode(AppModule appMode)
        {
            string updateElDescription = "";
            // Only C3 and TPR get an Eload cabling line. Any other mode returns an empty string,
            // so nothing is added to the prompt.
            if(appMode == AppModule.C3)
            {
                updateElDescription = "\n Eload update: Connect USB A - Mini B from PC to C3-TPR.";
            }
            else if(appMode == AppModule.TPR)
            {
                updateElDescription = "\n Eload update: Connect USB A - Mini B from PC to C3-TPT.";
            }
            return updateElDescription;
        }

        /// <summary>
        /// Returns true when the name denotes one folder name without any path parts.
        /// </summary>
        /// <param name="name"></param>
        private static bool IsSingleFolderName(string name)
        {
            // Null, "." and ".." are rejected before the character check because they would not
            // name a new folder of their own.
            if (name == null)
                return false;
            if (name == "." || name == "..")
                return false;
            // Accepts the name only if it contains none of the characters
            // Path.GetInvalidFileNameChars reports, which include the directory separators, so the
            // name cannot span path segments.
            return name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }
        #endregion helpers

        #region pet
        [HttpGet("GetShowDMA3Control")]
        public bool GetShowDMA3Control()
        {
            // The stored coil-type property is returned directly as the show-or-hide flag.
            bool showDma3Control = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.uCOILType);
            return showDma3Control;
        }
        #endregion pet
    }
}
