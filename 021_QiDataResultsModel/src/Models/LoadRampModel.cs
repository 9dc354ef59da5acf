/*
 * Describes a load ramp by step load, step time and load limits, all starting at 0, with the test
 * duration defaulting to 600.
 */
namespace QiDataResultsModel.Models
{
    public class LoadRampModel
    {
        public LoadRampModel()
        {
            StepLoad = 0.0;
            StepTime = 0.0;
            MaximumLoad = 0.0;
            MinimumLoad = 0.0;
            TestDuration = 600.0;
        }

        public double StepLoad;
        public double StepTime;
        public double MinimumLoad;
        public double MaximumLoad;
        public double TestDuration;
    }
}
