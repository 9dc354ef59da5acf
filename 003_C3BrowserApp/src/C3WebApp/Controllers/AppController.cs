/*
 * Serves the HTTP endpoints that the browser UI calls to read host state and pending dialogs,
 * reply to dialogs, get version strings and the debug log, switch logging flags and run firmware
 * updates on the connected tester. The actions keep no state of their own; they read and write the
 * static host object FWAppObj.FWHost and the ControllerHelper and CommonHelper statics. The
 * firmware actions share CommonHelper.FirmwareDataUpdating as a busy flag and
 * CommonHelper.fWProgBar as the status text and percent, partly through the UpdateFirmwareStatus
 * helper. Most actions catch every exception, log it under the method name and return an empty
 * default.
 */
using AppFrameWork;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using Microsoft.VisualBasic;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using static WelvoTra.ModuleHelperTPT;
using static QiDataModelTPR.ModuleHelperTPR;
using static ElteNor.QIHelper;
using C3WebApp.Helpers;
using System.Net.Http.Headers;

namespace C3WebApp.Controllers
{
    /// <summary>
    /// The [controller] token resolves to "App", so each action below is reached as api/App/
    /// followed by its own template, under the named CORS policy "MyPolicy". [ApiController] also
    /// makes invalid route or body binding return 400 before the action runs.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    [EnableCors("MyPolicy")]
    public class AppController : ControllerBase
    {

        /// <summary>
        /// Reports the host state and the Ethernet connection status together in one StatusModel.
        /// </summary>
        [HttpGet("GetAppState")]
        public StatusModel GetAppState()
        {
            try
            {
                // Both values are read straight from the host on each call, with no caching, so
                // each poll sees the current state.
                return new StatusModel(FWAppObj.FWHost.HostState, FWAppObj.FWHost.EthernetConnectionStatus);
            }
            catch (Exception ex)
            {
                // A failure here is only logged, and the caller gets a default StatusModel rather
                // than an error status code.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
                return new StatusModel();
            }
        }

        /// <summary>
        /// Hands the browser the message the C3 engine's panel model currently holds, so the UI can
        /// show it as a dialog.
        /// </summary>
        [HttpGet("GetMessageBox")]
        public WebUIMessage GetMessageBox()
        {
            try
            {
                return ControllerHelper.C3Engine._AppPanelModel.GetMessageBox();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
                // On failure the browser receives an empty WebUIMessage instead of an HTTP error.
                return new WebUIMessage();
            }
        }

        /// <summary>
        /// Asks the user to check the Ethernet cable, then flashes the Eload firmware only after an
        /// OK reply.
        /// </summary>
        [HttpGet("GetUpdateEloadFirmware")]
        public void GetUpdateEloadFirmware()
        {
            try
            {
                WebUIMessageReply resorce = null;

                // The four recognised modes all show the same prompt and picture. Any other mode
                // leaves the reply null, so the null check below skips the update.
                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPR)
                {
                    resorce = FWAppObj.FWHost.ShowMessage("Make sure the " + FWAppObj.FWHost.AppDisplayName + " is connected to the PC running the application server using the Ethernet cable provided. Please refer to the above image for details.", "EloadFWUpdate.png", "Update Eload Firmware", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                }
                else if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                {
                    resorce = FWAppObj.FWHost.ShowMessage("Make sure the " + FWAppObj.FWHost.AppDisplayName + " is connected to the PC running the application server using the Ethernet cable provided. Please refer to the above image for details.", "EloadFWUpdate.png", "Update Eload Firmware", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                }
                else if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                {
                    resorce = FWAppObj.FWHost.ShowMessage("Make sure the " + FWAppObj.FWHost.AppDisplayName + " is connected to the PC running the application server using the Ethernet cable provided. Please refer to the above image for details.", "EloadFWUpdate.png", "Update Eload Firmware", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                }
                else if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT)
                {
                    resorce = FWAppObj.FWHost.ShowMessage("Make sure the " + FWAppObj.FWHost.AppDisplayName + " is connected to the PC running the application server using the Ethernet cable provided. Please refer to the above image for details.", "EloadFWUpdate.png", "Update Eload Firmware", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                }


                // Cancel, or a mode with no prompt, ends the call with nothing flashed.
                if (resorce != null && resorce.ResponseButton == ResponseButton.OK)
                {
                    // The bool that UpdateEloadFw returns is ignored here, and unlike
                    // GetUpdateFirmware this path neither reboots the controller nor touches the
                    // progress bar.
                    ControllerHelper.FirmwareUpdateManager.UpdateEloadFw();
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
            }
        }

        [HttpGet("GetCalibrate")]
        public void GetCalibrate()
        {
            try
            {
             
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
            }
        }

        /// <summary>
        /// Runs the combined main and Eload/PPS firmware update behind a prompt. It reports
        /// progress through CommonHelper.fWProgBar and returns success true only when the user
        /// cancelled the prompt, along with any MPP certification label found on that path.
        /// </summary>
        [HttpGet("GetUpdateFirmware")]
        public object GetUpdateFirmware()
        {
            // Stays false unless the cancel branch runs, so the reply's success field is true only
            // when the update was skipped.
            bool fwUpdateSkipped = false;
            string FWPowerCardRevision = "";
                // When another firmware update already holds the flag, everything inside is
                // skipped and the call falls through to the sleep and reset below.
                if (CommonHelper.FirmwareDataUpdating == false)
                {

                    // Set before any dialog is shown and cleared at the end of the block, so a
                    // second request that arrives meanwhile does no update of its own.
                    CommonHelper.FirmwareDataUpdating = true;

                    // A fresh bar replaces the shared one, so status text left over from an
                    // earlier run is not carried into the appends below.
                    CommonHelper.fWProgBar = new FirmwareProgressBar()
                    {
                        FWUpdateStatus = FWUpdateStatus.Running,
                    };
                    // Keeps the empty string outside the MPP modes, where it is never assigned.
                    string fpCom = string.Empty;
                    string imgPath = "C3FWUpdate.png";
                    // The MPP modes show their own wiring picture, and every other mode shows the
                    // C3 one.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR || FWAppObj.FWHost.AppMode== AppModule.MPP_TPT)
                        imgPath = "MPPTPRFWUpdate.png";
                    string imgUsbPath = "removeexternalUSBdrive.png";

                    // This notice offers only OK, and its reply is not read afterwards, so nothing
                    // depends on which button closes it.
                    WebUIMessageReply resorce1 = FWAppObj.FWHost.ShowMessage("Please ensure all external USB drives are disconnected from the Test PC before proceeding with the firmware update.", imgUsbPath, FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    // updateEloadDescriptionBasedOnAppMode adds a second wiring line for C3_TPR
                    // and C3_TPT only.
                    WebUIMessageReply resorce = FWAppObj.FWHost.ShowMessage("Make sure the " + FWAppObj.FWHost.ApplicationLoc + " is connected to the Test PC running the application server using the Ethernet cable provided. Please refer to the above image for details.\n \n Firmware update : Connect USB A - B from PC to " + FWAppObj.FWHost.ApplicationLoc + " Hardware" + updateEloadDescriptionBasedOnAppMode(FWAppObj.FWHost.AppMode) + "", imgPath, "Update C3 Firmware / ELoad Firmware", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                    // Only OK starts an update. Any other button takes the cancel branch.
                    if (resorce.ResponseButton == ResponseButton.OK)
                    {
                        // The main firmware result decides the first half of the status and
                        // progress. Success sets 50 percent and failure resets to 0 before the
                        // Eload step runs.
                        bool bmcFWUpdateStatus = ControllerHelper.FirmwareUpdateManager.UpdatedFWtoSDcard();
                       
                        if (bmcFWUpdateStatus)
                        {
                            UpdateFirmwareStatus("Firmware updated successfully", FWUpdateStatus.Success);
                            CommonHelper.fWProgBar.value = "50";
                        }
                        else
                        {
                            UpdateFirmwareStatus("Firmware update failed", FWUpdateStatus.Failed);
                            CommonHelper.fWProgBar.value = "0";
                        }
                        // These stay false unless a branch below sets them. eLoadFwUpdate becomes
                        // true only when UpdateEloadFw actually runs and succeeds.
                        bool eLoadFwUpdate = false;
                        bool isEloadFwTesterWEversionNotMatching = false;
                        //get fw version from tester
                        bool isEloadFwUpdated = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.MessageBoxResponse) == FWAppObj.FWHost.ELoadandPPSVersion;

                        // The MPP modes decide from a version comparison and may ask the user.
                        // Every other mode only checks whether the versions are equal.
                        if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                        {
                            // In MPP_TPT the secondary firmware is called PPS, and in
                            // MPP_TPR it is called Eload. The name only feeds the status and
                            // dialog texts.
                            fpCom = FWAppObj.FWHost.AppMode == AppModule.MPP_TPT ? "PPS" : "Eload";

                            // Example: a tester version of 1.0 against an application version of
                            // 1.2 gives true, so the firmware is flashed without asking. Equal or
                            // newer tester versions give false, and the user is asked instead.
                            isEloadFwTesterWEversionNotMatching = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.MessageBoxResponse) < FWAppObj.FWHost.ELoadandPPSVersion;

                            if (!isEloadFwTesterWEversionNotMatching)
                            {
                                // This ShowMessage overload takes no image and returns a
                                // DialogResult, and {0:0.0} prints both versions with one decimal
                                // place.
                                System.Windows.Forms.DialogResult dmResult = FWAppObj.FWHost.ShowMessage(
                                    "Application available " + fpCom + " Firmware version is " + string.Format("{0:0.0}", FWAppObj.FWHost.ELoadandPPSVersion) + " and Tester available " + fpCom + " Firmware version is " + string.Format("{0:0.0}", FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.MessageBoxResponse)) + Environment.NewLine + "Click Ok to ignore the " + fpCom +
                                    " update, or click Cancel to update " + fpCom + " again.\n" + "Note: Its mandatory to upload application specific " + fpCom + " i.e, " +
                                    string.Format("{0:0.0}", FWAppObj.FWHost.ELoadandPPSVersion), FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
                                // Cancel forces a reflash even though the versions already match,
                                // and it clears isEloadFwUpdated so the final status does not
                                // report the version as current.
                                if (dmResult == System.Windows.Forms.DialogResult.Cancel)
                                {
                                    UpdateFirmwareStatus($", {fpCom} Not Uploaded", FWUpdateStatus.None, append: true);
                                    isEloadFwTesterWEversionNotMatching = true;
                                    isEloadFwUpdated = false;
                                }
                                else
                                {
                                    // OK keeps the tester's firmware and leaves isEloadFwUpdated
                                    // as it was, which is true when the versions were equal.
                                    UpdateFirmwareStatus($", Latest {fpCom} version is already available", FWUpdateStatus.Success, append: true);
                                    isEloadFwTesterWEversionNotMatching = false;
                                }
                            }

                            //Update Eload
                            if (isEloadFwTesterWEversionNotMatching == true)
                            {
                                eLoadFwUpdate = ControllerHelper.FirmwareUpdateManager.UpdateEloadFw();
                            }
                        }

                        else
                        {
                            // For the C3 modes, any version other than an exact match triggers the
                            // update, whether the tester's is older or newer.
                            if (!isEloadFwUpdated)
                            {
                                eLoadFwUpdate = ControllerHelper.FirmwareUpdateManager.UpdateEloadFw();
                            }
                            else
                            {
                                // No flash happens here, so eLoadFwUpdate stays false and the
                                // final status falls to the "already available" case.
                                FWAppObj.FWHost.ShowMessage("Latest Eload Firmware version " + string.Format("{0:0.0}", FWAppObj.FWHost.ELoadandPPSVersion) + " is already available in controller.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                            }

                        }

                        // The controller is rebooted once if either flash succeeded, and not at
                        // all if neither did.
                        if (bmcFWUpdateStatus || eLoadFwUpdate)
                        {
                            ControllerHelper.FirmwareUpdateManager.RebootController();
                        }

                        // This call does not append, so it replaces any text built up so far,
                        // including the notes added after the version dialog.
                        if (bmcFWUpdateStatus)    UpdateFirmwareStatus($"Firmware update successful", FWUpdateStatus.Success);
                       else UpdateFirmwareStatus($"Firmware update failed", FWUpdateStatus.Failed);

                        // Example: in MPP_TPR with equal versions and OK clicked, eLoadFwUpdate is
                        // false, isEloadFwUpdated is true and the mismatch flag is false, so the
                        // "already available" text is appended.
                        if(eLoadFwUpdate)
                        {
                            UpdateFirmwareStatus($", {fpCom} update successful", FWUpdateStatus.Success, append: true);
                            CommonHelper.fWProgBar.value = "50";
                        }
                        else if (isEloadFwUpdated && !isEloadFwTesterWEversionNotMatching)
                        {
                            UpdateFirmwareStatus($", Latest {fpCom} version is already available", FWUpdateStatus.Success, append: true);
                        }
                        else
                        {
                            // Reached when a flash was tried and failed, or when the user chose
                            // Cancel in the version dialog and the reflash did not succeed.
                            UpdateFirmwareStatus($", {fpCom} update failed", FWUpdateStatus.Failed, append: true);
                        }

                        // Full progress needs the main firmware to succeed and the Eload side to
                        // be either freshly flashed or already matching.
                        if ((bmcFWUpdateStatus && eLoadFwUpdate) || (bmcFWUpdateStatus && isEloadFwUpdated))
                            CommonHelper.fWProgBar.value = "100";
                    }
                    else
                    {
                        // Cancelled path. The bar returns to idle, and in MPP_TPT the first
                        // matching certification is reported. The checks run in order, so an
                        // earlier revision wins when several would match.
                        CommonHelper.fWProgBar.FWUpdateStatus = FWUpdateStatus.None;
                        // Marks the skip so the reply's success field becomes true.
                        fwUpdateSkipped = true;

                        // Certification is checked only in MPP_TPT. Other modes return an empty
                        // fpString on this path.
                        if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                        {
                            // If none of the five checks pass, FWPowerCardRevision stays empty.
                            if (StaticHelpers.VerifyMPPCertification(DutProfile.MPP, QIAppmodeTPT, DutProfile.MPP, QIAppMode.V_2_0_1, CoilType.MPP1, CoilType.MPP1))
                                FWPowerCardRevision = "MPP V2.0.1";
                            else if (StaticHelpers.VerifyMPPCertification(DutProfile.MPP, QIAppmodeTPT, DutProfile.MPP, QIAppMode.V_2_1, CoilType.MPP1, CoilType.MPP1))
                                FWPowerCardRevision = "MPP V2.1";
                            else if (StaticHelpers.VerifyMPPCertification(DutProfile.MPP, QIAppmodeTPT, DutProfile.MPP, QIAppMode.V_2_2_1, CoilType.MPP1, CoilType.MPP1))
                                FWPowerCardRevision = "MPP V2.2.1";
                            else if (StaticHelpers.VerifyMPPCertification(DutProfile.MPP, QIAppmodeTPT, DutProfile.MPP, QIAppMode.V_2_3_1, CoilType.MPP1, CoilType.MPP1))
                                FWPowerCardRevision = "MPP V2.3.1";
                            else if (StaticHelpers.VerifyBPPEPPCertification(DutProfile.MPP, QIAppmodeTPT, DutProfile.MPP, QIAppMode.Qi_v2_4))
                                FWPowerCardRevision = "MPP";
                        }
                    }

                     // Cleared only inside the guarded block, so a request that found the flag
                     // already set leaves it for its owner to clear.
                     CommonHelper.FirmwareDataUpdating = false;
                }
            // The two-second pause runs on every call, busy or not, so pollers can read the last
            // status before it is wiped.
            Thread.Sleep(2000);
            // Only the status text and percent are cleared. The FWUpdateStatus enum keeps its last
            // value.
            CommonHelper.fWProgBar.status = "";
            CommonHelper.fWProgBar.value = "";
            // The property names are serialised as given, so the JSON body carries success and
            // fpString.
            return new { success = fwUpdateSkipped, fpString = FWPowerCardRevision };
        }
        /// <summary>
        /// Updates the short-fixture firmware, but only in MPP_TPR with the fixture connected and
        /// no other firmware update running.
        /// </summary>
        [HttpGet("GetUpdateShortFixtureFirmware")] 
        public object GetUpdateShortFixtureFirmware()
        {
            try
            {
                string FWPowerCardRevision = "";
                bool shortFixtureFwUpdate = false;
                // The bar is replaced on every call, even when another update holds
                // FirmwareDataUpdating or the mode is not MPP_TPR.
                CommonHelper.fWProgBar = new FirmwareProgressBar();
                   
                // Other modes skip everything below and return the default reply.
                if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                {
                    // The same busy flag as GetUpdateFirmware, so the two updates cannot run
                    // through this block at the same time.
                    if (CommonHelper.FirmwareDataUpdating == false)
                    {
                        CommonHelper.FirmwareDataUpdating = true;
                        // With no short fixture connected, the flag is set and cleared again with
                        // no dialog and no flash.
                        if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR && FWAppObj.FWHost.IsShortFixtureConnected)
                        {
                            string fpCom = "Short-fixture";
                            bool shortFwUpdateStatus = false;
                            bool shortFWUpdate = false;
                            // Example: a board version of 1.0 against an expected 1.1 makes
                            // shortFWUpdate true and flashes without asking. Equal or newer
                            // versions lead to the dialog below.
                            double FWVersion = FWAppObj.FWHost.ReadShortcircuitBoardFWVersion;
                            shortFWUpdate = (FWVersion < FWAppObj.FWHost.ExpectedShortFixtureFWVersion);
                            if (!shortFWUpdate)
                            {
                                    System.Windows.Forms.DialogResult dialogResult = FWAppObj.FWHost.ShowMessage("Application available " + fpCom + " Firmware version is " + string.Format("{0:0.0}", FWAppObj.FWHost.ExpectedShortFixtureFWVersion) + " and Tester available " + fpCom + " Firmware version is " + string.Format("{0:0.0}", FWVersion) + Environment.NewLine +"Click 'Ok' to ignore the " + fpCom + " update, or click 'Cancel' to update " + fpCom + ".",
                                        FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                    // As in the main firmware flow, Cancel forces a reflash and OK
                                    // keeps the current board firmware.
                                    if (dialogResult == System.Windows.Forms.DialogResult.Cancel)
                                    {
                                        // The bar was just replaced, so the status starts empty
                                        // and the text begins with ", ".
                                        CommonHelper.fWProgBar.status = CommonHelper.fWProgBar.status + ", " + fpCom + " Not Uploaded";
                                        shortFWUpdate = true;
                                    }
                                    else
                                    {
                                        CommonHelper.fWProgBar.status = CommonHelper.fWProgBar.status + ", Latest " + fpCom + " version is already available";
                                        shortFWUpdate = false;
                                    }

                            }
                            if (shortFWUpdate)
                            {
                                // Both host settings are switched for the duration of the flash
                                // and restored right after it, whether or not it succeeded.
                                FWAppObj.FWHost.IsNotEloadUpdate = true;
                                FWAppObj.FWHost.SSBL_ShortFixtureVersion = "1_0_0";
                                // The binary comes from the Firmware_Files folder under
                                // AppDataFolder, and the path is built by plain concatenation.
                                shortFwUpdateStatus = ControllerHelper.FirmwareUpdateManager.Update_EP_SSBL_FW(FWAppObj.FWHost.AppDataFolder + "Firmware_Files\\ShortFixture.bin", 0);
                                // The stored short-fixture version is updated only after a
                                // successful flash, so a failed one leaves the old value in place.
                                if (shortFwUpdateStatus) FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.ShortFWversion, FWAppObj.FWHost.ExpectedShortFixtureFWVersion);
                                FWAppObj.FWHost.IsNotEloadUpdate = false;
                                FWAppObj.FWHost.SSBL_ShortFixtureVersion = "E_4_0";
                            }
                            // Only a successful flash reboots the controller and reaches 50 and
                            // then 100 percent.
                            if (shortFwUpdateStatus)
                            {
                                CommonHelper.fWProgBar.status = CommonHelper.fWProgBar.status + ", " + fpCom + " update successful";
                                CommonHelper.fWProgBar.value = "50";
                                ControllerHelper.FirmwareUpdateManager.RebootController();
                            }
                            else if (shortFWUpdate && !shortFwUpdateStatus)
                            {
                                // A flash that was attempted and failed, whether forced by the
                                // version or chosen with Cancel.
                                CommonHelper.fWProgBar.status = CommonHelper.fWProgBar.status + ", " + fpCom + " update failed";
                            }
                            else
                            {
                                // Reached only when no flash was attempted, that is when the user
                                // kept the current version.
                                CommonHelper.fWProgBar.status = CommonHelper.fWProgBar.status + ", Latest " + fpCom + " version is already available";
                            }
                            if (shortFwUpdateStatus)
                                CommonHelper.fWProgBar.value = "100";
                            // The final text stays visible for two seconds, and then a new bar
                            // clears it. This differs from GetUpdateFirmware, which only blanks
                            // the status and value.
                            Thread.Sleep(2000);
                            CommonHelper.fWProgBar = new FirmwareProgressBar();
                        }
                        // Set and cleared inside the same guarded block, so the call releases the
                        // flag on every path except an exception thrown before this line.
                        CommonHelper.FirmwareDataUpdating = false;
                    }
                }
                return new { success = shortFixtureFwUpdate, fpString = FWPowerCardRevision };
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
                // On an exception the busy flag is not reset here, because the catch sits outside
                // the block that clears it.
                return new { success = false, fpString = string.Empty };
            }
        }
      
        /// <summary>
        /// Takes the user's reply to a host dialog and copies it into the host's pending response
        /// object.
        /// </summary>
        [HttpPut("PutMessageBoxResponse")]
        public void PutMessageBoxResponse(WebUIMessageReply reply)
        {
            try
            {
                // The current message is marked invalid even when there is no response object to
                // fill, so the dialog is withdrawn either way.
                FWAppObj.FWHost.UIMessage.IsValid = false; // message box not valid


                // With no pending response object, the reply's contents are dropped.
                if (FWAppObj.FWHost.UIMessageResponse != null)
                {

                    FWAppObj.FWHost.UIMessageResponse.UserTextBoxInput = reply.UserTextBoxInput;

                    FWAppObj.FWHost.UIMessageResponse.SelectedComboBoxValue = reply.SelectedComboBoxValue;
                    
                    // The button goes through its name into the host's enum. If that name is not
                    // defined there, TryParse stores the enum's default value.
                    Enum.TryParse(reply.ResponseButton.ToString(), out FWAppObj.FWHost.UIMessageResponse.ResponseButton);

                    // HasResponse is set before customInputValues, so any reader that checks the
                    // flag first may see it before the custom inputs are copied.
                    FWAppObj.FWHost.UIMessageResponse.HasResponse= true;
                    FWAppObj.FWHost.UIMessageResponse.customInputValues = reply.customInputValues;

                    
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
            }
        }

        /// <summary>
        /// Builds the version string shown in the UI. As a side effect it records the browser's
        /// User-Agent and may raise a database error dialog.
        /// </summary>
        [HttpGet("GetSoftwareVersion")]
        public string GetSwVersion()
        {
            try
            {
                // The User-Agent header is stored on the host each time the version is requested.
                // It is an empty string when the header is absent.
                FWAppObj.FWHost.ActiveBroswer = Request.Headers["User-Agent"].ToString();

                var i = string.Empty;

                // The beta label is added only when 25W support is on, and it is used only in the
                // MPP modes.
                var swversionwith25WBeta = FWAppObj.FWHost.Is25WSupported ? " - " + FWAppObj.FWHost._25WBetaName : "";
                // The MPP modes always append DebugVersion. Other modes append it only when a
                // debug build is enabled.
                if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR || FWAppObj.FWHost.AppMode== AppModule.MPP_TPT)
                    i = FWAppObj.FWHost.SWVersion + FWAppObj.FWHost.DebugVersion + swversionwith25WBeta;
                else
                {
                    //Allow Debug Build For Customers
                    if (FWAppObj.FWHost != null && FWAppObj.FWHost.PropertyBag != null)
                        FWAppObj.FWHost.EnableDebugBuild = !FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.BMCSerial);

                    // Example: in C3 mode, a BMCSerial property of false makes EnableDebugBuild
                    // true, so the string becomes SWVersion followed by DebugVersion.
                    if (FWAppObj.FWHost.EnableDebugBuild == false)
                        i = FWAppObj.FWHost.SWVersion;
                    else
                        i = FWAppObj.FWHost.SWVersion + FWAppObj.FWHost.DebugVersion;
                }

                // A pending database file error is shown each time the version is fetched, and the
                // message names the version to reinstall.
                if (!string.IsNullOrEmpty(AppFrameWork.AppController.DBFileErrMsg))
                {
                    FWAppObj.FWHost.ShowMessage(AppFrameWork.AppController.DBFileErrMsg + " \n Please reinstall software version " + i + " and check again.", messageBoxButtons: MessageBoxButtons.OK, messageBoxIcon: MessageBoxIcon.Error);
                }

                return i;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
                return string.Empty;
            }
        }

        /// <summary>
        /// Creates a project folder from the route segment, after checking that it is a single
        /// plain folder name.
        /// </summary>
        [HttpPut("PutProjectFolderName/{PutProjectFolderName}")]
        public void PutProjectFolderName(string PutProjectFolderName)
        {
            try
            {
                // A rejected name throws into the catch below, where it is only logged, so the
                // caller gets no failure back.
                if (!IsSingleFolderName(PutProjectFolderName))
                    throw new ArgumentException($"Invalid project folder name: {PutProjectFolderName}");

                CommonHelper.CreateNewProjectFolder(PutProjectFolderName);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
            }
        }

        /// <summary>
        /// Sends the debug log file as a download named after the file, or null when there is no
        /// file or it cannot be read.
        /// </summary>
        [HttpGet("GetDebugLogs")]
        public async Task<ActionResult> GetDebugLogs()
        {
            try
            {
                // Check if the file exists
                if (System.IO.File.Exists(FWAppObj.FWHost.DebugFileName))
                {
                    // The whole file is buffered in memory, so the file stream is closed before
                    // the response is written.
                    var memStream = new MemoryStream();
                    using (var stream = new FileStream(FWAppObj.FWHost.DebugFileName, FileMode.Open))
                    {
                        await stream.CopyToAsync(memStream);
                    }
                    // Without rewinding, the stream would sit at its end after the copy and the
                    // download would be empty.
                    memStream.Seek(0, SeekOrigin.Begin);

                    return File(memStream, "application/octet-stream", Path.GetFileName(FWAppObj.FWHost.DebugFileName));
                }

                return null;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Copies the logging switches from the request body onto the static fields of the packet,
        /// Ethernet and real-time data managers. Each switch takes effect for logging from then on.
        /// </summary>
        [HttpPut("PutUpdateDebugValue")]
        public void PutUpdateDebugValue(UpdateDebugData Debugvalue)
        {
            try
            {
                // Each body property maps to exactly one field. Omitted properties bind to their
                // defaults, which turns the matching log off if they are bool.
                FWAppObj.FWHost.PacketDataManager.m_LogBMCDecoded = Debugvalue.packetDecodeRawdata;
                WelriNo.EthernetEngine.EthernetCommunication.m_DebugRead = Debugvalue.ReadFromFw;
                WelriNo.EthernetEngine.EthernetCommunication.m_DebugWrite = Debugvalue.WritetoFW;
                WelriNo.EthernetEngine.EthernetCommunication.m_DebugRead_Lsadc = Debugvalue.ReadADCDatafromFW;
                WelriNo.EthernetEngine.EthernetCommunication.m_DebugRead_QIPkts = Debugvalue.ReadQIpacketsDatafromFW;
                FWAppObj.FWHost.RTDataManager.m_LogEnabled_Coil = Debugvalue.CoilChunkingRawData;
                FWAppObj.FWHost.RTDataManager.m_LogEnabled_Rect = Debugvalue.RectifiedChuckingRawData;
                WelriNo.EthernetEngine.mDebugSSvalue = Debugvalue.DebugSignalStrength;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
            }
        }

        /// <summary>
        /// Turns the software version into a URL segment by removing its dots. For example, 1.2.3
        /// becomes v123.
        /// </summary>
        [HttpGet("GetURLVersionExtension")]
        public string GetURLVersionExtension()
        {
            try
            {
                // The User-Agent is recorded here as well as in GetSwVersion, so whichever of the
                // two the browser calls first updates it.
                FWAppObj.FWHost.ActiveBroswer = Request.Headers["User-Agent"].ToString();

                return "v" + FWAppObj.FWHost.SWVersion.Replace(".", "");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
                return string.Empty;
            }
        }

        /// <summary>
        /// The flag comes from the route, such as PutApplicationActiveStatus/true, and any text
        /// that cannot bind as a bool is answered with 400 before this runs.
        /// </summary>
        [HttpPut("PutApplicationActiveStatus/{IsAPPActive}")]
        public void PutApplicationActiveStatus(bool IsAPPActive)
        {
            try
            {
                FWAppObj.FWHost.IsApplicationActive = IsAPPActive;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
            }
        }

        [HttpPut("PutRunUnitTestCases")]
        public void PutRunUnitTestCases()
        {
            try
            {
                // C3_TPR and MPP_TPR run the TPR engine, and C3_TPT and MPP_TPT run the TPT engine.
                // Any other mode runs nothing.
                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPR || FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    QiDataModelTPR.ModuleHelperTPR.m_controllerHelper.m_c3EngineTPR.RunUnitTestCases();

                // The two checks are independent, so a mode that matches neither list runs no
                // tests and raises no error.
                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode== AppModule.MPP_TPT)
                    WelvoTra.ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.RunUnitTestCases();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
            }
        }

        /// <summary>
        /// Example: null, "", "..", " . " and names holding any character from
        /// GetInvalidFileNameChars are all rejected. A name left empty after trimming spaces and
        /// then dots also fails.
        /// </summary>
        private static bool IsSingleFolderName(string folderName)
        {
            return !string.IsNullOrEmpty(folderName)
                && folderName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && folderName.Trim().Trim('.').Length > 0;
        }

        /// <summary>
        /// Adds the Eload wiring hint to the firmware prompt. Only C3_TPR and C3_TPT get one, and
        /// every other mode gets an empty string.
        /// </summary>
        private string updateEloadDescriptionBasedOnAppMode(AppModule appMode)
        {
         
            string resDesc = "";
            if (appMode == AppModule.C3_TPR)
            {
                resDesc = "\n Eload update: Connect USB A - Mini B from PC to C3-TPR."; // Hardware connection to update Eload/PPS only
            }
            else if (appMode == AppModule.C3_TPT)
            {
                resDesc = "\n Eload update: Connect USB A - Mini B from PC to C3-TPT.";
            }
            
            return resDesc;

        }

        /// <summary>
        /// Either appends to or replaces the shared status text, and always overwrites the status
        /// enum. For example, "Firmware update failed" followed by an append of ", Eload update
        /// failed" reads as one line.
        /// </summary>
        private void UpdateFirmwareStatus(string status,FWUpdateStatus fwUpdateStatus, bool append = false)
        {
            if(append)
                CommonHelper.fWProgBar.status+=status;
            else
                CommonHelper.fWProgBar.status= status;

            CommonHelper.fWProgBar.FWUpdateStatus= fwUpdateStatus;

        }
        /// <summary>
        /// Reads the ShowDMXControl property from the host's property bag and returns false when
        /// that read throws.
        /// </summary>
        [HttpGet("GetShowDMA3Control")]
        public bool GetShowDMA3Control()
        {
            try
            {
                bool _showControl = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.ShowDMXControl);
                return _showControl;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} - Exception: {ex.Message}");
                return false;
            }
        }

    }
}
