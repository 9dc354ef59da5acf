namespace AppFrameWork
{
    /// <summary>
    /// A signal filled from a sample stream. Its times are timestamp ticks; the stream interface
    /// passes them as double, and they are read at the whole tick.
    /// </summary>
    public abstract class StreamBaseSignal : BaseSignal
    {
        public double GetValueAtTime(double timestamp)
        {
            return GetValueAtTick((long)timestamp);
        }

        public double GetTimeStampForValue(double startTime, double stopTime, double sampleValue, bool isPositiveMovement)
        {
            return GetTimeStampForValueInTicks((long)startTime, (long)stopTime, sampleValue, isPositiveMovement);
        }

        protected abstract double GetValueAtTick(long timestamp);

        protected abstract double GetTimeStampForValueInTicks(long startTime, long stopTime, double sampleValue, bool isPositiveMovement);
    }
}
