/*
 * Holds off and on times twice: as short values and as nanosecond doubles.
 */
namespace QiDataResultsModel.UIModels
{
    public class ADCTimePeriods
    {
        public short OFFtime = 0;
        public short ONtime = 0;
        public double dOFFtime_ns = 0;
        public double dONtime_ns = 0;
    }
}
