/*
 * Holds the summary of one QD group: its start and stop times, first and last sample values, file
 * offset and size.
 */
namespace AppFrameWork
{
    public class QDDetails
    {
        public double QDGroupStartTime;

        public double QDGroupStopTime;

        public double QDGroupFirstSampleValue;

        public double QDGroupLastSampleValue;

        public int QDGroupFileOffset;

        public int QDGroupSize;

        /// <summary>
        /// Copies the six arguments into the matching fields without checking them.
        /// </summary>
        public QDDetails(double groupStatTime, double groupStopTime, double firstSampelValue, double lastSampleValue, int fileOffset, int qdGroupCount)
        {
            QDGroupStartTime = groupStatTime;
            QDGroupStopTime = groupStopTime;
            QDGroupFirstSampleValue = firstSampelValue;
            QDGroupLastSampleValue = lastSampleValue;
            QDGroupFileOffset = fileOffset;
            QDGroupSize = qdGroupCount;
        }
    }
}
