/*
 * Holds the path of one waveform file; the path starts null.
 */
namespace QiDataResultsModel.Models
{
    public class WaveformFile
    {
        public string FilePath;
        public WaveformFile()
        {

        }
    }
}
