/*
 * Groups packet entries into five lists, one each for the configuration, power transfer,
 * negotiation, calibration and run time phases. The constructor creates every list empty, so
 * callers can add entries without null checks.
 */
using System.Collections.Generic;

namespace MelreVan
{
    public class QiControllerInfoModel
    {
        public List<QiPacketInfoModel> ConfigPhase;
        public List<QiPacketInfoModel> PowerTxPhase;
        public List<QiPacketInfoModel> negotiationPhase;
        public List<QiPacketInfoModel> calibrationPhase;
        public List<QiPacketInfoModel> RunTime;

        public QiControllerInfoModel()
        {
            ConfigPhase = new List<QiPacketInfoModel>();
            PowerTxPhase = new List<QiPacketInfoModel>();
            negotiationPhase = new List<QiPacketInfoModel>();
            calibrationPhase = new List<QiPacketInfoModel>();
            RunTime = new List<QiPacketInfoModel>();
        }
    }
}
