/*
 * Holds the static engine shared by the controllers and builds the firmware updater used by the
 * firmware endpoints. Each read of FirmwareUpdateManager first writes the firmware file paths into
 * the host's property bag and then returns a new updater chosen by AppMode.
 */
using AppFrameWork;
using QiDataModelTPR.Logger;
using QiDataResultsModel.Models;
using WelvoTra;
using QiDataModelTPR;
using QiFitnessTPR;
using QiFitnessTPT;
using AppFrameWorkTPR;
using AppFrameWorkTPT;
using EthernetCommControllerTPR.Bootloader;
using EthernetCommControllerTPT.Bootloader;
using PelvoTec;
using WelvoTra.Logger;
using QI_FitnessEngineTPR;
using QI_FitnessEngineTPT;
using static QiDataResultsModel.Models.FitnessModels;

namespace C3WebApp.Helpers
{
    public partial class ControllerHelper
    {
        /// <summary>
        /// A single static engine instance is shared by all requests; AppController reads its panel
        /// model to fetch pending messages.
        /// </summary>
        public static C3EngineTPROrange C3Engine;
     
        public static void InitializeC3Engine()
        {
            InitializeOrCloseApplications(AppAction.Initialize);
        }
        public static void ExitApplication()
        {
            InitializeOrCloseApplications(AppAction.CloseApp);
        }
        #region Firmwareupgrade
        public static void UpdatePSTruthTable()
        {
        }
        /// <summary>
        /// There is no caching: every read rewrites four property-bag paths and creates a new
        /// updater. Each FirmwareUpdateManager access in the controllers therefore works on a
        /// separate instance.
        /// </summary>
        public static FirmwareUpdate FirmwareUpdateManager
        {
            get
            {
                FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.ELoad_Firmware_FullPath, FWAppObj.FWHost.AppDataFolder + @"Firmware_Files\orange_eload_main.bin");
                FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.C3SKITFirmwareFile, FWAppObj.FWHost.AppDataFolder + @"Firmware_Files\OrangePower_2.bin");
                FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.MPP_EP_SSBL_FW, FWAppObj.FWHost.AppDataFolder + @"Firmware_Files\MPPEP_SSBL.bin");
                FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.MPP_NAT_SSBL_FW, FWAppObj.FWHost.AppDataFolder + @"Firmware_Files\MPPNAT_SSBL.bin");
                switch (FWAppObj.FWHost.AppMode)
                {
                    case AppModule.C3:
                        return new FirmwareUpdateTPR();
                    case AppModule.MPP:
                        return new FirmwareUpdateTPR();
                    case AppModule.TPT:
                        // TPT overrides two of the paths written above, so the order matters: the
                        // common values must be written first and then replaced here.
                        FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.ELoad_Firmware_FullPath, FWAppObj.FWHost.AppDataFolder + @"Firmware_Files\orange_tpt.bin");
                        FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.C3SKITFirmwareFile, FWAppObj.FWHost.AppDataFolder + @"Firmware_Files\TestPowerDriver.bin");
                        return new FirmwareUpdateTPT();
                    case AppModule.TPR:
                        return new FirmwareUpdateTPR();
                    // Any mode without its own case falls back to the TPR updater with the common
                    // paths.
                    default:
                        return new FirmwareUpdateTPR();
                }
            }
        }

        #endregion Firmwareupgrade
      

       
    }
}
