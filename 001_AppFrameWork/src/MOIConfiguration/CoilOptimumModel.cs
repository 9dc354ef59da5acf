using System.Collections.Generic;
using System.Linq;

namespace AppFrameWork.MOIConfiguration
{
    /// <summary>
    /// Optimum coil position found for a coil: the maximum signal strength (value), the coil
    /// position it was recorded at, and the position where that maximum was obtained.
    /// </summary>
    public class CoilOptimumModel
    {
        public CoilType coilType;
        public double value;
        public string position;
        public string max_SS_obtained_position;
        public CoilOptimumModel()
        {
            position = "";
            max_SS_obtained_position = "";
        }

        public CoilOptimumModel(CoilType coilType, double value, string max_SS_obtained_position, string position)
        {
            this.coilType = coilType;
            this.value = value;
            this.max_SS_obtained_position = max_SS_obtained_position;
            this.position = position;
        }
    }

    /// <summary>
    /// Optimum coil values exchanged with the UI.
    /// </summary>
    public class OptimumCoilValuesModel
    {
        public List<CoilOptimumModel> CoilOptData;
        public OptimumCoilValuesModel()
        {
            CoilOptData = new List<CoilOptimumModel>();
        }
    }

    /// <summary>
    /// The stored optimum positions (AppController.CoilOptimumPosition) hold one entry per coil
    /// and coil position.
    /// </summary>
    public static class CoilOptimumPositionExtensions
    {
        public static void AddOrUpdate(this List<CoilOptimumModel> list, CoilType coilType, double value, string max_SS_obtained_position, string position)
        {
            CoilOptimumModel entry = list.FirstOrDefault(x => x.coilType == coilType && x.position == position);
            if (entry == null)
                list.Add(new CoilOptimumModel(coilType, value, max_SS_obtained_position, position));
            else
            {
                entry.value = value;
                entry.max_SS_obtained_position = max_SS_obtained_position;
            }
        }

        /// <summary>
        /// True when an optimum position is stored for the coil at the given coil position (at any
        /// position when none is given).
        /// </summary>
        public static bool CheckCoilOptimumPositionExists(this List<CoilOptimumModel> list, CoilType coilType, string currentCoilPos)
        {
            return list.Any(x => x.coilType == coilType && (string.IsNullOrEmpty(currentCoilPos) || x.position?.Trim() == currentCoilPos.Trim()));
        }

        public static void RemoveOptimumCoilValueModel(this List<CoilOptimumModel> list, CoilOptimumModel coilOptimum)
        {
            list.RemoveAll(x => x.coilType == coilOptimum.coilType && (string.IsNullOrEmpty(coilOptimum.position) || x.position == coilOptimum.position));
        }
    }
}
