using System.Collections.Generic;
using System.Linq;
using AppFrameWork;

namespace WelvoTra
{
    /// <summary>One cloak that interrupted the authentication: where it began and where it ended (message indices).</summary>
    public class CloakInterruptPoints
    {
        public int CloakStInd = -1;
        public int CloakSpInd = -1;
    }

    public partial class MPP_Helper
    {
        /// <summary>
        /// The cloaks inside (StPoint, SpPoint) that interrupted the authentication: each PRx
        /// cloak-ping state acknowledgement ends one, which began at the digest request before it
        /// (or at the acknowledgement when there is none).
        /// </summary>
        private List<CloakInterruptPoints> GetInvalidAuthsequence(QIvalidationhelper QiPktData, int StPoint, int SpPoint)
        {
            List<CloakInterruptPoints> interrupts = new List<CloakInterruptPoints>();
            List<AssersionMsg> window = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > StPoint && x.iMsgInd < SpPoint);
            foreach (AssersionMsg ack in window.Where(x => x.msgType == MsgType.StateXferAck && x.phaseType == Phase_Type.PRx_Auth_Cloak_Ping))
            {
                AssersionMsg digest = window.LastOrDefault(x => x.phaseType == Phase_Type.PTx_Digest_Request && x.iMsgInd < ack.iMsgInd);
                interrupts.Add(new CloakInterruptPoints { CloakStInd = digest?.iMsgInd ?? ack.iMsgInd, CloakSpInd = ack.iMsgInd });
            }
            return interrupts;
        }

        /// <summary>Whether the DUT's ESDF says it can detect a ping; logs the description when it cannot.</summary>
        private bool PRxDetectPing(string description)
        {
            bool isSupported = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PRx_Detect_Ping_EPP);
            if (!isSupported)
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "PRxDetectPing: " + description);
            return isSupported;
        }
    }
}
