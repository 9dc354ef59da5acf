/*
 * Builds a single-region voltage mask from the coil type that is currently set for offline packet
 * updates. UpdateVoltageMask returns a list with one CoordinatePoints, whose lower edge holds
 * MaskData(1, 1) and whose upper edge holds MaskData(coil voltage, 10); each MaskData is a voltage
 * paired with a time.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace QiDataResultsModel.Models
{
    public class SignalMask
    {
        public SignalMask()
        {

        }

        public List<CoordinatePoints> UpdateVoltageMask()
        {

            MaskData MaskPoint = null;
            CoordinatePoints Mask = new CoordinatePoints();
            List<CoordinatePoints> Masklist = new List<CoordinatePoints>();

            try
            {
                // The coil voltage arrives as text and is parsed here. A parse error or any other
                // exception returns null rather than an empty list, so callers must handle null.
                double MasterMaskMaxVoltage = Double.Parse(EnumHelper.GetCoilVoltageFromEnum(FWAppObj.FWHost.PacketDataManager.CoiltypeOfflinepacketupdate));
                MaskPoint = new MaskData(1, 1);
                Mask.LowerCoordinate.Add(MaskPoint);

                MaskPoint = new MaskData(MasterMaskMaxVoltage, 10);
                Mask.UpperCoordinate.Add(MaskPoint);

                Masklist.Add(Mask);
            }
            catch (System.Exception)
            {
                return null;
            }
            return Masklist;
        }

        public class MaskData
        {
            public double voltage;
            public double time = 0;
            public MaskData(double Voltage, double Time)
            {
                voltage = Voltage;
                time = Time;
            }
        }

        public class CoordinatePoints
        {
            public List<MaskData> UpperCoordinate = null;
            public List<MaskData> LowerCoordinate = null;

            /// <summary>
            /// Stores the given lists as they are, null included, so the mask shares them with the
            /// caller.
            /// </summary>
            public CoordinatePoints(List<MaskData> upperCoordinate, List<MaskData> lowerCoordinate)
            {
                this.UpperCoordinate = upperCoordinate;
                this.LowerCoordinate = lowerCoordinate;
            }

            public CoordinatePoints()
            {
                this.UpperCoordinate = new List<MaskData>();
                this.LowerCoordinate = new List<MaskData>();
            }
        };
    }
}
