/*
 * Groups packet rows by phase for one controller; MPPPacketInfoModel wraps several such groups
 * under a type string.
 */
using System.Collections.Generic;

namespace QiDataResultsModel.Models
{
    public class QiControllerInfoModel
    {
        /// <summary>
        /// All five phase lists start empty, so callers can add rows without null checks.
        /// </summary>
        public QiControllerInfoModel()
        {
            ConfigPhase = new List<QiPacketInfoModel>();
            PowerTxPhase = new List<QiPacketInfoModel>();
            NegotiationPhase = new List<QiPacketInfoModel>();
            CalibrationPhase = new List<QiPacketInfoModel>();
            RunTime = new List<QiPacketInfoModel>();
        }

        public List<QiPacketInfoModel> ConfigPhase;
        public List<QiPacketInfoModel> PowerTxPhase;
        public List<QiPacketInfoModel> NegotiationPhase;
        public List<QiPacketInfoModel> CalibrationPhase;
        public List<QiPacketInfoModel> RunTime;
    }

    public class MPPPacketInfoModel
    {
        /// <summary>
        /// Starts with no controller groups and an empty type.
        /// </summary>
        public MPPPacketInfoModel()
        {
            data = new List<QiControllerInfoModel>();
            type = "";
        }

        public List<QiControllerInfoModel> data;
        public string type;
    }
}
