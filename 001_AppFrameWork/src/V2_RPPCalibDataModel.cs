/*
 * Serializable record of one calibration packet: its index, whether the target was reached, and
 * its Vrect_Data value, defaulting to zero or false.
 */
using System;

namespace AppFrameWork
{
    [Serializable]
    public class V2_RPPCalibDataModel
    {
        public int PacketIndex { get; set; }

        public bool IsTargetReached { get; set; }

        public double Vrect_Data { get; set; }

        public V2_RPPCalibDataModel()
        {
            this.PacketIndex = 0;
            this.IsTargetReached = false;
            this.Vrect_Data = 0;
        }
    }

}
