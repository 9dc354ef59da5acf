/*
 * Holds default settings as plain public fields. Each option class pairs a list of choice strings
 * with a selected string whose default repeats that list's first entry. The PID class starts at
 * zeros and an empty string, and nothing here checks that a selected string stays within its list.
 */
using System.Collections.Generic;

namespace QiDataResultsModel.UIModels
{
    public class TptConfiguration
    {
            public List<string> coilType;
            public int HalfBridgeVoltage;
            public int FullBridgeVoltage;
            public bool EnableCoilDetection;
            public string configcoilType;
            public TptConfiguration()
            {
                coilType = new List<string> { "TPT_MPP1"};
                // Both bridge voltages start at 19, and no range is enforced.
                HalfBridgeVoltage = 19;
                FullBridgeVoltage = 19;
                EnableCoilDetection = false;
                configcoilType = "TPT_MPP1";
            }
       
    }

    public class ModulatorConfiguration
    {
        public List<string> FskDepth;
        public List<string> FskCycles;
        public double FskCyclesOffset;
        public double FskCyclesSum;
        public string configFskDepth;
        public string configFskCycles;
        public ModulatorConfiguration()
        {
            FskDepth = new List<string> { "0","1","2","3"};
            FskCycles = new List<string> { "64 Khz","128 Khz","256 Khz","512 Khz"};
            FskCyclesOffset = 0;
            FskCyclesSum = 0;
            // These defaults copy the first entries of the lists above, so editing a list's first
            // entry does not change them.
            configFskDepth = "0";
            configFskCycles = "64 Khz";
        }
    }

    public class DemodulatorConfiguration
    {
        public List<string> coilDemodConfig;
        public string configcoilDemodConfig;
        public DemodulatorConfiguration()
        {
            coilDemodConfig = new List<string> { "Current Modulation", "Voltage Modulation", "Phase Modulation", "Auto Modulation" };
            // The selection is stored as text, not an index, so it matches a choice only by
            // repeating the exact string.
            configcoilDemodConfig = "Current Modulation";
        }
    }

    public  class PidControlSettings
    {
        public double openLoopFrequency;
        public double openLoopDutyCycle;
        public string pIdSettings;
        public PidControlSettings()
        {
            openLoopFrequency = 0;
            openLoopDutyCycle = 0;
            pIdSettings = "";
        }
    }
}
