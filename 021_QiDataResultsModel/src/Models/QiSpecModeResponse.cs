/*
 * Holds a Qi specification mode and a power profile, both as strings.
 */
namespace QiDataResultsModel.Models
{
    public class QiSpecModeResponse
    {
        public string qiSpecMode { get; set; }
        public string powerProfile { get; set; }
    }
}
