// STAND-IN for the PicoScope 6000 driver wrapper (ps6000.dll P/Invoke class "Imports").
// The driver cannot be had here: this managed class keeps one simulated unit with the same calls.
// Channels that are switched on give a 1 kHz sine at half their range; block captures call the
// block-ready callback, streaming runs deliver the requested samples and end with auto-stop.
// Only the members that PelvoTec.Picoscope calls are present.
using System;
using System.Collections.Generic;
using System.Text;

namespace PelvoTec
{
    public static class Imports
    {
        public const short PS6000_MAX_VALUE = 32512;
        private const short UnitHandle = 1;
        private const uint MaxMemorySamples = 256 * 1024 * 1024;

        public enum PS6000Error : uint { PS6000_OK = 0, PS6000_NOT_FOUND = 3, PS6000_INVALID_HANDLE = 12, PS6000_INVALID_PARAMETER = 13, PS6000_INVALID_TIMEBASE = 14, PS6000_NO_SAMPLES_AVAILABLE = 38 }
        public enum Boolean : short { False = 0, True = 1 }
        public enum Channel { ChannelA, ChannelB, ChannelC, ChannelD, External, Aux }
        public enum PS6000Coupling { PS6000_AC, PS6000_DC_1M, PS6000_DC_50R }
        public enum PS6000BandwidthLimiter { PS6000_BW_FULL, PS6000_BW_20MHZ, PS6000_BW_25MHZ }
        public enum PS6000DownSampleRatioMode { PS6000_RATIO_MODE_NONE = 0, PS6000_RATIO_MODE_AGGREGATE = 1, PS6000_RATIO_MODE_AVERAGE = 2, PS6000_RATIO_MODE_DECIMATE = 4 }
        public enum Range { Range_10MV, Range_20MV, Range_50MV, Range_100MV, Range_200MV, Range_500MV, Range_1V, Range_2V, Range_5V, Range_10V, Range_20V, Range_50V }
        public enum ReportedTimeUnits { FemtoSeconds, PicoSeconds, NanoSeconds, MicroSeconds, MilliSeconds, Seconds }
        public enum ThresholdDirection { Above, Below, Rising, Falling, RisingOrFalling }
        public enum ThresholdMode { Level, Window }
        public enum TriggerState { DontCare, True, False }
        public enum PulseWidthType { None, LessThan, GreaterThan, InRange, OutOfRange }

        public struct TriggerChannelProperties
        {
            public short ThresholdMajor;
            public ushort HysteresisMajor;
            public short ThresholdMinor;
            public ushort HysteresisMinor;
            public Channel Channel;
            public ThresholdMode ThresholdMode;

            public TriggerChannelProperties(short thresholdMajor, ushort hysteresisMajor, short thresholdMinor, ushort hysteresisMinor, Channel channel, ThresholdMode thresholdMode)
            {
                ThresholdMajor = thresholdMajor;
                HysteresisMajor = hysteresisMajor;
                ThresholdMinor = thresholdMinor;
                HysteresisMinor = hysteresisMinor;
                Channel = channel;
                ThresholdMode = thresholdMode;
            }
        }

        public struct TriggerConditions
        {
            public TriggerState ChannelA, ChannelB, ChannelC, ChannelD, External, Aux, Pwq;

            public TriggerConditions(TriggerState channelA, TriggerState channelB, TriggerState channelC, TriggerState channelD, TriggerState external, TriggerState aux, TriggerState pwq)
            {
                ChannelA = channelA; ChannelB = channelB; ChannelC = channelC; ChannelD = channelD;
                External = external; Aux = aux; Pwq = pwq;
            }
        }

        public struct PwqConditions
        {
            public TriggerState ChannelA, ChannelB, ChannelC, ChannelD, External, Aux;
        }

        public delegate void ps6000BlockReady(short handle, uint status, IntPtr pVoid);
        public delegate void ps6000StreamingReady(short handle, int noOfSamples, uint startIndex, short overflow, uint triggerAt, short triggered, short autoStop, IntPtr pVoid);

        private class ChannelState
        {
            public bool Enabled;
            public Range Range = Range.Range_20V;
            public short[] BufferMax;
            public short[] BufferMin;
        }

        private static bool _open;
        private static readonly Dictionary<Channel, ChannelState> _channels = new Dictionary<Channel, ChannelState>();
        private static double _intervalNs = 1;
        private static uint _blockSamples;
        private static ulong _sampleClock;
        private static uint _streamTotal, _streamDone, _streamBufferSize;
        private static bool _streamAutoStop, _streaming;

        private static ChannelState State(Channel channel)
        {
            if (!_channels.ContainsKey(channel))
                _channels[channel] = new ChannelState();
            return _channels[channel];
        }

        private static uint Checked(short handle)
        {
            return _open && handle == UnitHandle ? (uint)PS6000Error.PS6000_OK : (uint)PS6000Error.PS6000_INVALID_HANDLE;
        }

        /// <summary>Sample n of a channel: a 1 kHz sine at half the channel's full scale.</summary>
        private static short Sample(ulong n)
        {
            return (short)(PS6000_MAX_VALUE / 2 * Math.Sin(2 * Math.PI * 1000.0 * n * _intervalNs * 1e-9));
        }

        private static void Fill(uint start, uint count)
        {
            foreach (ChannelState ch in _channels.Values)
            {
                if (!ch.Enabled)
                    continue;
                for (uint i = 0; i < count; i++)
                {
                    short value = Sample(_sampleClock + i);
                    if (ch.BufferMax != null && start + i < ch.BufferMax.Length) ch.BufferMax[start + i] = value;
                    if (ch.BufferMin != null && start + i < ch.BufferMin.Length) ch.BufferMin[start + i] = value;
                }
            }
            _sampleClock += count;
        }

        public static uint EnumerateUnits(out short count, StringBuilder serials, ref short serialLth)
        {
            count = 1;
            serials?.Clear().Append("STANDIN-0001");
            serialLth = (short)"STANDIN-0001".Length;
            return (uint)PS6000Error.PS6000_OK;
        }

        /// <summary>
        /// The serial is ignored, a unit always opens, and all channel state is reset. The real
        /// driver opens the unit with that serial, or the first one found, and reports
        /// PS6000_NOT_FOUND when there is none.
        /// </summary>
        public static uint OpenUnit(out short handle, StringBuilder serial)
        {
            _open = true;
            _channels.Clear();
            handle = UnitHandle;
            return (uint)PS6000Error.PS6000_OK;
        }

        public static uint CloseUnit(short handle)
        {
            uint status = Checked(handle);
            _open = false;
            return status;
        }

        public static uint GetUnitInfo(short handle, StringBuilder infoString, short stringLength, out short requiredSize, uint info)
        {
            string[] items = { "stand-in 1.0", "2.0", "1", "6000 stand-in", "STANDIN-0001", "01Jan00", "0", "1", "1", "1.0.0", "1.0.0" };
            string text = info < items.Length ? items[info] : "";
            requiredSize = (short)(text.Length + 1);
            infoString.Clear().Append(text.Length < stringLength ? text : text.Substring(0, Math.Max(0, stringLength - 1)));
            return info < items.Length ? Checked(handle) : (uint)PS6000Error.PS6000_INVALID_PARAMETER;
        }

        public static uint SetChannel(short handle, Channel channel, short enabled, PS6000Coupling type, Range range, float analogueOffset, PS6000BandwidthLimiter bandwidth)
        {
            ChannelState ch = State(channel);
            ch.Enabled = enabled != 0;
            ch.Range = range;
            return Checked(handle);
        }

        /// <summary>
        /// This and the trigger calls below only check the handle and keep none of their settings.
        /// No capture here waits for or reports a trigger, unlike with the real driver.
        /// </summary>
        public static uint SetSimpleTrigger(short handle, short enable, Channel source, short threshold, ThresholdDirection direction, uint delay, short waitfortrigger)
        {
            return Checked(handle);
        }

        public static uint SetTriggerChannelProperties(short handle, TriggerChannelProperties[] channelProperties, short nChannelProperties, short auxOutputEnable, int autoTriggerMilliseconds)
        {
            return Checked(handle);
        }

        public static uint SetTriggerChannelConditions(short handle, TriggerConditions[] conditions, short nConditions)
        {
            return Checked(handle);
        }

        public static uint SetTriggerChannelDirections(short handle, ThresholdDirection channelA, ThresholdDirection channelB, ThresholdDirection channelC, ThresholdDirection channelD, ThresholdDirection ext, ThresholdDirection aux)
        {
            return Checked(handle);
        }

        public static uint SetTriggerDelay(short handle, uint delay)
        {
            return Checked(handle);
        }

        public static uint SetPulseWidthQualifier(short handle, PwqConditions[] conditions, short nConditions, ThresholdDirection direction, uint lower, uint upper, PulseWidthType type)
        {
            return Checked(handle);
        }

        public static uint SetDataBuffer(short handle, Channel channel, short[] buffer, uint bufferLth, PS6000DownSampleRatioMode downSampleRatioMode)
        {
            ChannelState ch = State(channel);
            ch.BufferMax = buffer;
            ch.BufferMin = null;
            return Checked(handle);
        }

        public static uint SetDataBuffers(short handle, Channel channel, short[] bufferMax, short[] bufferMin, uint bufferLth, PS6000DownSampleRatioMode downSampleRatioMode)
        {
            ChannelState ch = State(channel);
            ch.BufferMax = bufferMax;
            ch.BufferMin = bufferMin;
            return Checked(handle);
        }

        /// <summary>
        /// ps6000 timebases: 0 to 4 give 2^n x 200 ps, higher ones (n - 4) x 6.4 ns.
        /// </summary>
        public static uint GetTimebase(short handle, uint timebase, uint noSamples, out int timeIntervalNanoseconds, short oversample, out uint maxSamples, uint segmentIndex)
        {
            double ns = timebase <= 4 ? Math.Pow(2, timebase) * 0.2 : (timebase - 4) * 6.4;
            timeIntervalNanoseconds = (int)Math.Round(ns);
            // maxSamples is always 256 Mi samples, whatever the channels and segment; the real
            // driver reports what the unit's memory holds for them.
            maxSamples = MaxMemorySamples;
            if (timeIntervalNanoseconds < 1 || noSamples > maxSamples)
                return (uint)PS6000Error.PS6000_INVALID_TIMEBASE;
            _intervalNs = ns;
            return Checked(handle);
        }

        public static uint RunBlock(short handle, uint preTriggerSamples, uint postTriggerSamples, uint timebase, short oversample, out int timeIndisposedMs, uint segmentIndex, ps6000BlockReady lpReady, IntPtr pParameter)
        {
            uint status = Checked(handle);
            _blockSamples = preTriggerSamples + postTriggerSamples;
            timeIndisposedMs = (int)(_blockSamples * _intervalNs * 1e-6);
            if (status == (uint)PS6000Error.PS6000_OK)
                lpReady?.Invoke(handle, status, pParameter);
            return status;
        }

        public static uint GetValues(short handle, uint startIndex, ref uint noOfSamples, uint downSampleRatio, PS6000DownSampleRatioMode downSampleRatioMode, uint segmentIndex, out short overflow)
        {
            overflow = 0;
            noOfSamples = Math.Min(noOfSamples, _blockSamples > startIndex ? _blockSamples - startIndex : 0);
            // The samples continue the running sample clock, so reading the same block twice gives
            // other values, and the down-sample ratio and mode are ignored. The real driver
            // returns the stored capture each time.
            Fill(0, noOfSamples);
            return Checked(handle);
        }

        public static uint RunStreaming(short handle, ref uint sampleInterval, ReportedTimeUnits sampleIntervalTimeUnits, uint maxPreTriggerSamples, uint maxPostPreTriggerSamples, short autoStop, uint downSampleRatio, PS6000DownSampleRatioMode downSampleRatioMode, uint overviewBufferSize)
        {
            // sampleInterval is used as given and not written back; the real driver sets it to the
            // interval it actually uses.
            _intervalNs = sampleInterval * Math.Pow(1000, (int)sampleIntervalTimeUnits) * 1e-6;
            _streamTotal = maxPreTriggerSamples + maxPostPreTriggerSamples;
            _streamDone = 0;
            _streamBufferSize = overviewBufferSize;
            _streamAutoStop = autoStop != 0;
            _streaming = true;
            return Checked(handle);
        }

        /// <summary>
        /// Delivers the next part of a streaming run (at most 10000 samples) through the callback;
        /// the part that completes an auto-stop run is reported with autoStop set.
        /// </summary>
        public static uint GetStreamingLatestValues(short handle, ps6000StreamingReady lpPs6000Ready, IntPtr pVoid)
        {
            uint status = Checked(handle);
            if (status != (uint)PS6000Error.PS6000_OK || !_streaming)
                return status;
            // Up to 10000 samples are produced on every call, however little time has passed; the
            // real driver passes only what has arrived since the last call.
            uint count = Math.Min(10000, _streamTotal - _streamDone);
            uint start = _streamBufferSize > 0 ? _streamDone % _streamBufferSize : 0;
            if (_streamBufferSize > 0)
                count = Math.Min(count, _streamBufferSize - start);
            Fill(start, count);
            _streamDone += count;
            bool stopped = _streamAutoStop && _streamDone >= _streamTotal;
            if (stopped)
                _streaming = false;
            lpPs6000Ready?.Invoke(handle, (int)count, start, 0, 0, 0, (short)(stopped ? 1 : 0), pVoid);
            return status;
        }

        public static uint Stop(short handle)
        {
            _streaming = false;
            return Checked(handle);
        }
    }
}
