/*
 * Small settings holders. They store a controller setting choice, a list of raw controller bytes,
 * a digital ping toggle and a set of enable flags for actions. Each constructor resets its fields
 * to None, an empty list or false.
 */
using AppFrameWork;
using System.Collections.Generic;

namespace QiDataResultsModel.Models
{
    public class ControllerSettingsModel
    {
        public ControllerSettings ConSettings = ControllerSettings.None;
        public ControllerSettingsModel()
        {
            ConSettings = ControllerSettings.None;
        }
    }
    public class CustomBytes
    {
        /// <summary>
        /// The constructor replaces this null initializer with an empty list, so callers can Add
        /// bytes without a null check.
        /// </summary>
        public List<byte> ControllerBytes = null;
        public CustomBytes()
        {
            ControllerBytes = new List<byte>();
        }
    }
    public class DigitalPingModel
    {
        public bool EnableDigitalPing;

        public DigitalPingModel()
        {
            EnableDigitalPing = false;
        }
    }

    public class EnableButtonModel
    {
        public bool StartCapture = false;
        public bool FODStartTestCase = false;
        public bool GetCoilOptimumPosition = false;
        public bool LoadRamp = false;
        public bool enableGetTestStatus = false;
        public bool readcaps = false;
        public bool readCertificate = false;

        /// <summary>
        /// Every action flag starts false, so each action begins disabled until a caller sets it.
        /// </summary>
        public EnableButtonModel()
        {
            StartCapture = false;
            FODStartTestCase = false;
            GetCoilOptimumPosition = false;
            LoadRamp = false;
            enableGetTestStatus = false;
            readcaps = false;
            readCertificate = false;
        }
    }
}
