/*
 * Plain data holders for UI state. AdditionalInformation groups status strings, an Ethernet flag,
 * a load reading and a UserNotify instance. FirmwareProgressBar carries firmware update progress
 * text and an FWUpdateStatus. AdminModeStatus holds one description string. Their constructors
 * only set defaults.
 */
using AppFrameWork;
using AppFrameWork.WebAppModels;

namespace QiDataResultsModel.Models
{
    public class AdditionalInformation
    {
        public string rppVal = "";
        public string rectVal = "";
        public string coilType = "";
        /// <summary>
        /// This field has no initializer; the constructor is what makes it an empty string rather
        /// than null.
        /// </summary>
        public string ssVal;
        public bool ethernetStatus;
        public double currentLoad;
        public string pTxPowVal = "";
        /// <summary>
        /// The constructor does not reassign this field, so its empty-string initializer is what it
        /// starts with.
        /// </summary>
        public string plaPowParam = "";
        public UserNotify userNotify = null;
        public bool isCustomModeForceStopStreamer;

        public AdditionalInformation()
        {
            ssVal = string.Empty;
            rppVal = "";
            rectVal = "";
            coilType = "";
            ethernetStatus = false;
            // Starts at -1 rather than the default 0.
            currentLoad = -1;
            pTxPowVal = "";
            userNotify = new UserNotify();
            isCustomModeForceStopStreamer = false;
        }
    }
    public class FirmwareProgressBar
    {
        public string value;
        public string status;
        public FWUpdateStatus FWUpdateStatus;

        public FirmwareProgressBar()
        {
            value = "";
            status = "";
            FWUpdateStatus = FWUpdateStatus.NONE;
        }

        /// <summary>
        /// Stores the three arguments as given, without any null or range check.
        /// </summary>
        public FirmwareProgressBar(string value, string status, FWUpdateStatus fWUpdateStatus)
        {
            this.value = value;
            this.status = status;
            FWUpdateStatus = fWUpdateStatus;
        }
    }

    public class AdminModeStatus
    {
        public string desc;

        public AdminModeStatus()
        {
            desc = "";
        }

    }
}
