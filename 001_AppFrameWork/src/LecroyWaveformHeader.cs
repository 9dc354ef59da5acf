/*
 * Plain container for waveform scaling, units and positions, with the units defaulting to s and V,
 * plus a check of the stored template name.
 */
namespace AppFrameWork

{
    public class LecroyWaveformHeader
    {
        public long BufferSize = 0;
        public int NWaveformBuffers = 0;
        public int Points = 0;
        public int Count = 0;
        public double XIncrement = 0;
        public double XOrigin = 0;
        public string XUnits = "";
        public string YUnits = "";
        public double YGain = 0;
        public double YOffset = 0;
        public long EndOfDataHeaderPosition = 0;
        public int CommType = 0;
        public string ValidTemplateName = "LECROY_2_3";
        public string TemplateName = "";

        public LecroyWaveformHeader()
        {
            NWaveformBuffers = 0;
            BufferSize = 0;
            Points = 0;
            Count = 0;
            XIncrement = 0;
            XOrigin = 0;
            XUnits = "s";
            YUnits = "V";
            YGain = 0;
            YOffset = 0;
            EndOfDataHeaderPosition = 0;
        }

        public bool ValidateTemplateName()
        {
            
            // Null characters are stripped before the comparison, so a zero-padded fixed-width
            // name still matches. The comparison itself is exact and case-sensitive.
            if (ValidTemplateName == TemplateName.Replace("\0", ""))
            {
                return true;
            }
            else
                return false;
           
        }
    }
}
