using System;
using System.Collections.Generic;

namespace AppFrameWork.PacketStreaming.PowerData
{
    /// <summary>
    /// The live power-transfer readings shown in the UI, one PowerData per displayed field, all
    /// created up front with their placeholder values.
    /// </summary>
    public class PowerTransferInfo
    {
        public Dictionary<MPLATPTPowerFieldGUI, PowerData> PowerTransferDatas;

        public PowerTransferInfo()
        {
            PowerTransferDatas = new Dictionary<MPLATPTPowerFieldGUI, PowerData>();
            ResetValues();
        }

        /// <summary>
        /// Every app mode shows the same fields.
        /// </summary>
        public PowerTransferInfo(AppModule appMode) : this()
        {
        }

        /// <summary>
        /// Puts every field back to its placeholder.
        /// </summary>
        public void ResetValues()
        {
            try
            {
                foreach (MPLATPTPowerFieldGUI field in Enum.GetValues(typeof(MPLATPTPowerFieldGUI)))
                {
                    PowerTransferDatas[field] = new PowerData(field);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Clears what the UI shows, the same as ResetValues.
        /// </summary>
        public void ResetUIParams()
        {
            ResetValues();
        }
    }
}
