#region


#endregion

namespace WelvoTra
{
    /// <summary>
    ///     PowerCycleTimeperiod helper class
    /// </summary>
    public class PowerCycleTimeperiod
    {
        #region Constructors

        /// <summary>
        ///     Default constructor
        /// </summary>
        public PowerCycleTimeperiod()
        {
            // All three values restart at zero, so an unfilled period reads as a zero-length span
            // rather than being undefined.
            TimePeriod_ns = 0;
            // The start and end times share one unit and are meant to bracket the measured period,
            // with start no later than end.
            PeriodStartTime = 0;
            PeriodEndTime = 0;
        }

        #endregion

        #region Public Member Variables and Properties

        /// <summary>
        ///     timeperiod is a multiple of 2048 x freq int.  measured in ns
        /// </summary>
        public double TimePeriod_ns = 0;

        /// <summary>
        ///     same units as time period.  measured in ms
        /// </summary>
        public double PeriodStartTime = 0;

        /// <summary>
        ///     same units as timeperiod.  measured in ms
        /// </summary>
        public double PeriodEndTime = 0;

        #endregion
    }
}
