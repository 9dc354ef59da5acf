using AppFrameWork;
using AppFrameWork.DTO;
using PelvoTec.DataPoints;

namespace C3BrowserApp.Mapping
{
	/// <summary>
	/// Provides methods for mapping DisplayPoint objects to DTO objects.
	/// </summary>
	public static class ContractMapping
	{
        /// <summary>
        /// Converts a dictionary of <see cref="ShortDisplayPoint"/> objects to a dictionary of <see cref="ShortDisplayPointDTO"/> objects.
        /// </summary>
        /// <param name="point">
        /// A dictionary where the keys are integers and the values are <see cref="ShortDisplayPoint"/> objects.
        /// </param>
        /// <returns>
        /// A new dictionary with the same keys as the input dictionary, but where the values are <see cref="ShortDisplayPointDTO"/> objects 
        /// that correspond to the data in the input <see cref="ShortDisplayPoint"/> objects.
        /// </returns>
        public static Dictionary<int, ShortDisplayPointDTO> ConvertToShortDPDTO(Dictionary<int, ShortDisplayPoint> point)
        {
            Dictionary<int, ShortDisplayPointDTO> shortDisplayPoint = new();
            try
            {
                foreach (var pt in point)
                {
                    // Multiplier is always reset to zero and MultiplierChanged to false here;
                    // scaling state from the source point is not carried over.
                    var shortDisDto = new ShortDisplayPointDTO(false)
                    {
                        DisplayDataChunk = new List<double>(pt.Value.DisplayDataChunk),
                        StartDataLongTime = pt.Value.StartDataLongTime,
                        EndDataLongTime = pt.Value.EndDataLongTime,
                        AbsoluteStartTime = pt.Value.AbsoluteStartTime,
                        AbsoluteEndTime = pt.Value.AbsoluteEndTime,
                        YaxisMax = pt.Value.YaxisMax,
                        YaxisMin = pt.Value.YaxisMin,
                        LastSampleofDDChunk = pt.Value.DisplayDataChunk.Count > 0 ? pt.Value.DisplayDataChunk[pt.Value.DisplayDataChunk.Count - 1] : 0,
                        Multiplier = 0,
                        MultiplierChanged = false

                    };
                    // Add throws on a duplicate key, but keys come from a dictionary, so each is
                    // unique.
                    shortDisplayPoint.Add(pt.Key, shortDisDto);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a null input dictionary, is logged and the entries mapped
                // so far are still returned, possibly none.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FuturePHY, string.Format("{0}", ex));
            }
            return shortDisplayPoint;
        }
    }
}
