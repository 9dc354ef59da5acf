/*
 * Holds one set of readings under load: ambient temperature, coil temperature and the
 * RectVoltInLoad voltage, each starting at 0.
 */
namespace QiDataResultsModel.Models
{
    public class LoadRampTemperatureReadingsModel
    {
        public LoadRampTemperatureReadingsModel()
        {
            AmbientTempInLoad = 0.0;
            CoilTempInLoad = 0.0;
            RectVoltInLoad = 0.0;
        }
        public double AmbientTempInLoad;
        public double CoilTempInLoad;
        public double RectVoltInLoad;
    }
}
