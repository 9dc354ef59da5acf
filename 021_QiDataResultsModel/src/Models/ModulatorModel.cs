/*
 * Holds modulation settings: two strings that start empty and three unsigned values defaulting to
 * 70, 50 and 595, which cannot hold negatives.
 */
namespace QiDataResultsModel.Models
{
    public class ModulatorModel
    {
        public ModulatorModel()
        {
            CoilModulation = "";
            CoilModulation_360 = "";
            Modulation128_360_base = 70;
            Modulation128_360_depth = 50;
            Modulation128_360_threshold = 595;
        }

        public string CoilModulation;
        public string CoilModulation_360;
        public uint Modulation128_360_base;
        public uint Modulation128_360_depth;
        public uint Modulation128_360_threshold;
    }
}
