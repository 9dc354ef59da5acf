using System;

namespace TelroTra
{
    /// <summary>
    /// Shared mutable session settings; fields are public with no locking, so every reader sees
    /// whatever value was last written, starting from the defaults below.
    /// </summary>
    public class Temperarydatastorage
    {

        public bool Custommode = false;

        public AppFrameWork.QIAppMode appmode = AppFrameWork.QIAppMode.APP_DC_CHARGING;     // the selected mode i.e Production or Debug

        public AppFrameWork.QISpecVersion QISpec = AppFrameWork.QISpecVersion.WPC_11;		      // Flag to store the protocol type

        public AppFrameWork.DutProfile tempdutprofile = AppFrameWork.DutProfile.WPC;   // Duo Profile user selection.

        public bool fop255cycle = false;

        public AppFrameWork.AppModule App = AppFrameWork.AppModule.HWTest;

        /// <summary>
        /// Plain int rather than bool; only zero is the default.
        /// </summary>
        public int BoardRework = 0;							// Flag to store if board reworked power
        public bool enable_rect_received = false;

        /// <summary>
        /// Empty until a device reports its version.
        /// </summary>
        public String FWversion = "";						// Reads the  firmware version of the Device connected

        public bool isFWAsserReqDisplay = false;           // Display usb dialogue when asserted

        public AppFrameWork.CoilType coilType = AppFrameWork.CoilType.ALL_COILS;

    }

}
