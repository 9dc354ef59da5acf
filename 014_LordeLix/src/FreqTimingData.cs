namespace LordeLix
{
    /***************************************************** Class for Freq and timing data parameters *****************************************************/
    public class FreqTimingData
    {
        /// <summary> OFF times in ns </summary>
        public double dOFFtime_ns = 0.0;

        /// <summary> ON times in ns </summary>
        public double dONtime_ns = 0.0;
        /// <summary> Constructor </summary>
        public FreqTimingData() //Constructor of FreqTimingData class
        {
            //nothing to do here...
        }

    }//End of class FreqTimingData
}
