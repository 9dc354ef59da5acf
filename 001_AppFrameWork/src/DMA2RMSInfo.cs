/*
 * Carries one sample set: raw 32-bit rect and coil voltage and current readings, the same four as
 * volt values and as decoded values, three power figures, and start, stop and averaged timestamps.
 * All fields are public and start at zero, and no method here fills them.
 */
using System;

namespace AppFrameWork
{
    public class DMA2RMSInfo
    {
        public double TimeStamp = 0;
        public double stopTimeStamp = 0;
        public double averagedTimeStamp = 0;
        public UInt32 rectVoltage = 0;
        public UInt32 rectCurrent = 0;
        public UInt32 coilVoltage = 0;
        public UInt32 coilCurrent = 0;

        public double voltValrectVoltage = 0;
        public double voltValrectCurrent = 0;
        public double voltValcoilVoltage = 0;
        public double voltValcoilCurrent = 0;

        public double DecodedvoltValrectVoltage = 0;
        public double DecodedvoltValrectCurrent = 0;
        public double DecodedvoltValcoilVoltage = 0;
        public double DecodedvoltValcoilCurrent = 0;

        public double PDC = 0;
        public double Ploss = 0;
        public double PEST = 0;

        public DMA2RMSInfo()
        {
        }
    }
}
