namespace AppFrameWork
{
    /// <summary>
    /// Contract for turning raw ADC samples into streamed values on a timeline.
    /// </summary>
    interface IStreamSignal
    {
        /// <summary>
        /// Sets the stream's start timestamp, ADC sample rate, sub-sampling ratio, timestamp step
        /// per sample, sample width in bits, offset and multiplier, and channel number; the two
        /// flags select current scaling and sample interpolation.
        /// </summary>
        bool SetStreamProperties(long streamStartTimeStamp, double ADCsampleRate, int subSampleRatio, int TimeStampIncrementPerSample, short bitsPerSample, double offset, double multiplyer, bool IscurrentFactor, bool InterpolateSamples, int channelNumber);

        /// <summary>
        /// Initializes the streamer.
        /// </summary>
        /// <returns></returns>
        bool InitializeStreamer();

        /// <summary>
        /// Adds the points.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="length">The length.</param>
        /// <param name="startTimeStamp">The start time stamp.</param>
        /// <returns></returns>
        bool AddPoints(int[] data, int length, double startTimeStamp);

        /// <summary>
        /// Adds the points.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="startTimeStamp">The start time stamp.</param>
        /// <returns></returns>
        bool AddPoints(int data, double startTimeStamp);

        /// <summary>
        /// Resets the stream.
        /// </summary>
        /// <returns></returns>
        bool ResetStream();

        /// <summary>
        /// Adds the quantization data.
        /// </summary>
        /// <param name="timeStamp">The time stamp.</param>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        bool AddQuantizationData(double timeStamp, int data);

        /// <summary>
        /// Gets the value at time.
        /// </summary>
        /// <param name="timestamp">The timestamp.</param>
        /// <returns></returns>
        double GetValueAtTime(double timestamp);

        /// <summary>
        /// Gets the time stamp value for.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="stopTime">The stop time.</param>
        /// <param name="isPositiveMovement">if set to <c>true</c> [is positive movement].</param>
        /// <returns></returns>
        double GetTimeStampForValue(double startTime,double stopTime , double sampleValue,bool isPositiveMovement);
    }
}
