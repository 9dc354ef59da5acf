/*
 * Drives an oscilloscope unit through the Imports driver calls: it opens the unit, applies fixed
 * channel settings, arms triggers, and captures either one triggered block or a continuous stream.
 * For a block capture, SetCaptureDuration and SetSampleInterval first size the buffer and pick a
 * timebase. BlockDataHandler then pins one buffer per channel, starts RunBlock and polls the
 * _ready flag that BlockCallback sets. Captured ADC counts are converted to millivolts and written
 * as text logs, per-channel CSV files and serialized DataStream files. Streaming uses the same
 * _ready flag with StreamingCallback, which copies each chunk from driver buffers into application
 * buffers before it is logged. Channel state is filled only by SetChannelSettings; until it runs,
 * the channel count is zero and every channel loop does nothing.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PelvoTec
{
    /// <summary>
    /// Holds one unit's capture state in instance fields that the driver callbacks and the polling
    /// loops share, so captures on one instance are meant to run one at a time.
    /// </summary>
    public class Picoscope
    {
        // picoscope data generated
        private Dictionary<int, DataStream> _PicoscopeData;
        /// <summary>
        /// Static, so every Picoscope instance shares the handle that the most recent OpenUnit
        /// returned.
        /// </summary>
        private static short _handle;                       // handle to picoscope connected
        public const int MAX_CHANNELS = 4;                  // Units with more than 4 channels not supported
        public const int QUAD_SCOPE = 4;
        public const int DUAL_SCOPE = 2;
        private System.UInt32 Status = 0;                   // status of operation performed on any picoscope
        /// <summary>
        /// Samples per channel for a block capture; SetCaptureDuration overwrites it, and streaming
        /// allocates one hundred times this many samples per buffer.
        /// </summary>
        public uint BUFFER_SIZE = 1024 * 64;
        /// <summary>
        /// Laid out in pairs, with index 2*n and 2*n+1 holding the two buffers of channel n, copied
        /// from the driver buffers in StreamingCallback.
        /// </summary>
        private short[][] appBuffers;                       // buffer for application
        private short[][] buffers;                          // buffer for picoscope
        /// <summary>
        /// Index handed to GetTimebase and RunBlock; SetSampleInterval derives it, and
        /// BlockDataHandler may raise it until the driver accepts it.
        /// </summary>
        private uint _timebase = 8;                         // describe the sampling rate to be used for react data
        private short _oversample = 1;                      // Suitable to capture for hardware oversampling
        private string StreamFile = @"C:\BRIVATRA\Temp\stream.txt"; // File path to store the streamed data from picoscope
        private string BlockFile = @"C:\BRIVATRA\Temp\block.txt";   // File path to store the block of data from picoscope
        private string StrFilename = FWAppObj.FWHost.AppDataFolder + @"SignalFiles";
        private ChannelSettings[] _channelSettings;          // Channel setting for A, B, C, D,
        /// <summary>
        /// Set by BlockCallback or StreamingCallback and polled by the capture loops, so it must be
        /// cleared before each run or poll.
        /// </summary>
        private bool _ready = false;                         // ready on callback
        private bool _autoStop;                              // autostop once data collection done
        /// <summary>
        /// Stays zero until SetChannelSettings sets it to MAX_CHANNELS.
        /// </summary>
        private int _channelCount;                           // channel counts active or configured
        /// <summary>
        /// Kept in a field so the delegate stays referenced for as long as the driver may call it
        /// after RunBlock returns.
        /// </summary>
        private Imports.ps6000BlockReady _callbackDelegate;  // block data handler
        private int _sampleCount;                            // sample count retrieved
        private uint _startIndex;                            // data start index
        short _trig = 0;                                     // trigger status
        uint _trigAt = 0;                                    // trigger counts

        /// <summary>
        /// Set to RUNSTATE when a triggered block read starts and back to CONFIGSTATE once
        /// SaveBlockWaveform has written the files.
        /// </summary>
        public HostState PicoScopeCaptureState = HostState.CONFIGSTATE;
        /// <summary>
        /// Full-scale millivolts indexed by the integer value of a range setting; adc_to_mv and
        /// mv_to_adc scale by the chosen entry, and index 10 gives 20000.
        /// </summary>
        private ushort[] inputRanges = { 10, 20, 50, 100, 200, 500, 1000, 2000, 5000, 10000, 20000, 50000 };
        public bool bEnableLog = true;
        /// <summary>
        /// Writes the column header for block logs, with one time column and then three headings
        /// per enabled channel, and rewrites BlockFile with the builder's full contents. The
        /// builder is never cleared, so each write carries everything this instance has logged so
        /// far.
        /// </summary>
        private void PrintBlockHeader()
        {
            if (bEnableLog)
            {
                writeDatablocktotxt.AppendLine("For each of the active channels, results shown are....");
                writeDatablocktotxt.AppendLine("Time interval (ns), Maximum Aggregated value ADC Count & mV, Minimum Aggregated value ADC Count & mV");
                writeDatablocktotxt.AppendLine();
                // This local array shadows the inputRanges field and only holds heading text.
                String[] inputRanges = { "Time", "Channel", "Max ADC", "Max mV" };
                writeDatablocktotxt.AppendFormat("{0, 10}", inputRanges[0]);
                for (Int32 ich = 0; ich < _channelCount; ich++)
                {
                    if (_channelSettings[ich].enabled)
                    {
                        writeDatablocktotxt.AppendFormat("{0,10} {1,10} {2,10}", inputRanges[1], inputRanges[2], inputRanges[3]);
                    }
                }
                writeDatablocktotxt.AppendLine();
                using (System.IO.TextWriter twritehdr = new System.IO.StreamWriter(BlockFile, false))
                {
                    twritehdr.Write(writeDatablocktotxt.ToString());
                    twritehdr.Close();
                }
            }
        }

        /// <summary>
        /// Builds the streaming log header with five headings per enabled channel and rewrites
        /// StreamFile with the whole accumulated builder.
        /// </summary>
        private void PrintStreamHeader()
        {
            if (bEnableLog)
            {
                writeDatablocktotxt.AppendLine();
                writeDatablocktotxt.AppendLine("Maximum Aggregated value ADC Count & mV, Minimum Aggregated value ADC Count & mV");
                writeDatablocktotxt.AppendLine();
                String[] inputRanges = { "Channel", "Max ADC", "Max mV", "Min ADC", "Min mV" };
                for (Int32 ich = 0; ich < _channelCount; ich++)
                {
                    if (_channelSettings[ich].enabled)
                    {
                        writeDatablocktotxt.AppendFormat("{0,10} {1,10} {2,10} {3,10} {4,10}", inputRanges[0], inputRanges[1], inputRanges[2], inputRanges[3], inputRanges[4]);
                    }
                }
                writeDatablocktotxt.AppendLine();
                using (System.IO.TextWriter twritehdr = new System.IO.StreamWriter(StreamFile, false))
                {
                    twritehdr.Write(writeDatablocktotxt.ToString());
                    twritehdr.Close();
                }
            }
        }
        private List<picoScopeChannel> _scopeChannels = null;
        StringBuilder writeDatablocktotxt = null;
        public Picoscope()
        {
            Status = 0;
            // The log builder exists only if logging was on at construction; the Print methods
            // rely on it.
            if (bEnableLog) writeDatablocktotxt = new StringBuilder();
            // By default all four channels are selected for saving; EnablePicoScopeChannels
            // replaces this list.
            _scopeChannels = new List<picoScopeChannel>() {picoScopeChannel.ChannelA, picoScopeChannel.ChannelB, picoScopeChannel.ChannelC, picoScopeChannel.ChannelD };
            _PicoscopeData = new Dictionary<Int32, DataStream>();

        }

        /// <summary>
        /// Returns true only when OpenUnit reports PS6000_OK. The enumeration result is overwritten
        /// before it is checked. Channel settings are initialised even when opening fails, and any
        /// exception leaves the result false.
        /// </summary>
        public bool ConnectPicoScope()
        {
            bool bConnect = false;
            try
            {
                short count = 0;
                short str_len = 40;
                var str_info = new System.Text.StringBuilder(str_len);
                Status = Imports.EnumerateUnits(out count, str_info, ref str_len);
                // call to open a unit
                Status = Imports.OpenUnit(out _handle, null);
                if (Status != (uint)Imports.PS6000Error.PS6000_OK)
                    bConnect = false;
                else
                    bConnect = true;

                SetChannelSettings();
            }
            catch (Exception)
            {
            }
            return bConnect;
        }

        /// <summary>
        /// Returns true only when CloseUnit reports PS6000_OK for the shared handle.
        /// </summary>
        public bool ClosePicoScope()
        {
            bool bClose = false;
            Status = Imports.CloseUnit(_handle);
            if (Status != (uint)Imports.PS6000Error.PS6000_OK)
                bClose = false;
            else
                bClose = true;
            return bClose;
        }

        /// <summary>
        /// Queries info indices 0 through 10 into one reused 80-character builder and maps each
        /// index to a PicoScopeInfo key. The required-size output and the call status are not
        /// checked. If the handle is negative, an empty dictionary is returned.
        /// </summary>
        public Dictionary<PicoScopeInfo, string> GetDeviceInfo()
        {
            var objdevinfo = new Dictionary<PicoScopeInfo, string>();
            var variant = new StringBuilder(80);
            if (_handle >=0)
            { 
                for (uint index = 0; index < 11; index++)
                {
                    short requiredsize;
                    Imports.GetUnitInfo(_handle, variant, 80, out requiredsize, index);
                    if (objdevinfo.ContainsKey((PicoScopeInfo)(int)index))
                    {
                        objdevinfo[(PicoScopeInfo)(int)index] = variant.ToString();
                    }
                    else
                    {
                        objdevinfo.Add((PicoScopeInfo)(int)index, variant.ToString());
                    }
                }
            }
            return objdevinfo;
        }

        public bool SetExternalTrigger()
        {
            bool bsetchanneltrig = false;
            // Index 10 selects 20000 mV full scale, so the 1000 mV level becomes one twentieth of
            // PS6000_MAX_VALUE in ADC counts.
            short triggerVoltage = mv_to_adc(1000, 10);  
            // Arms a rising-edge trigger on the Aux input; the trailing 10 and 10000 are passed
            // positionally to the driver.
            Status = Imports.SetSimpleTrigger(_handle, (short)Imports.Boolean.True, Imports.Channel.Aux, triggerVoltage, Imports.ThresholdDirection.Rising, 10, 10000);
            if (Status != (uint)Imports.PS6000Error.PS6000_OK)
                bsetchanneltrig = false;
            else
                bsetchanneltrig = true;

            return bsetchanneltrig;

        }

        /// <summary>
        /// Copies the list, so later changes to the caller's list do not affect which channels
        /// SaveBlockWaveform writes.
        /// </summary>
        public void EnablePicoScopeChannels(List<picoScopeChannel> scopeChannels)
        {
            _scopeChannels = new List<picoScopeChannel>();
            _scopeChannels.AddRange(scopeChannels);
        }

        /// <summary>
        /// Arms a level trigger on one channel. The condition is True only for the chosen channel
        /// and DontCare for the others. Directions are Rising for every input, because
        /// GetThresholdDirection returns Rising in either case. The channels are re-applied before
        /// the trigger so that the 20 V range used for the level matches the hardware.
        /// </summary>
        public void SetTrigger(picoScopeChannel itrigchannel)
        {
            // get channel selected 
            Imports.Channel enumchannel = (Imports.Channel)itrigchannel;
            // get minimum trigger value
            short triggerVoltage = mv_to_adc(1000, (short)Imports.Range.Range_20V);

            // The level uses the 20 V range the channels are set to, so the 1000 mV level is one
            // twentieth of PS6000_MAX_VALUE. The value 2560 is the hysteresis in ADC counts for both
            // thresholds.
            Imports.TriggerChannelProperties[] sourceDetails = new[] { new Imports.TriggerChannelProperties( triggerVoltage, 2560 , triggerVoltage , 2560,  enumchannel, Imports.ThresholdMode.Level)};
           
            // The condition entries are positional and follow the order the TriggerConditions
            // constructor expects; the last entry is always DontCare.
            Imports.TriggerConditions[] conditions = new[] { new Imports.TriggerConditions( GetTriggerstate(enumchannel, Imports.Channel.ChannelA),
                                                                                            GetTriggerstate(enumchannel, Imports.Channel.ChannelB),
                                                                                            GetTriggerstate(enumchannel, Imports.Channel.ChannelC),
                                                                                            GetTriggerstate(enumchannel, Imports.Channel.ChannelD),
                                                                                            GetTriggerstate(enumchannel, Imports.Channel.Aux),
                                                                                            GetTriggerstate(enumchannel, Imports.Channel.Aux),
                                                                                            Imports.TriggerState.DontCare
                                                                                            )};

            // Array positions must match the Imports.Channel integer values, because the private
            // SetTrigger indexes this array by those values.
            Imports.ThresholdDirection[] directions = new[] { GetThresholdDirection(enumchannel, Imports.Channel.ChannelA),
                                                              GetThresholdDirection(enumchannel, Imports.Channel.ChannelB),
                                                              GetThresholdDirection(enumchannel, Imports.Channel.ChannelC),
                                                              GetThresholdDirection(enumchannel, Imports.Channel.ChannelD),
                                                              GetThresholdDirection(enumchannel, Imports.Channel.External),
                                                              GetThresholdDirection(enumchannel, Imports.Channel.Aux)
                                                            };

            SetDefaultSettings();
            SetTrigger(sourceDetails, 1, conditions, 1, directions, null, 0, 0, 0);
        }
        /// <summary>
        /// Always uses DC 1 MΩ coupling, the 20 V range, zero offset and full bandwidth; only the
        /// on/off state varies. It returns true on PS6000_OK.
        /// </summary>
        public bool SetChannel(int ichnl, bool bEnable)
        {
            bool bchnl = false;
            short enable = 0;
            if (bEnable) enable = (short)Imports.Boolean.True;
            Status = Imports.SetChannel(_handle, (Imports.Channel)ichnl, enable, Imports.PS6000Coupling.PS6000_DC_1M, Imports.Range.Range_20V, 0.0f, Imports.PS6000BandwidthLimiter.PS6000_BW_FULL);
            if (Status != (uint)Imports.PS6000Error.PS6000_OK)
                bchnl = false;
            else
                bchnl = true;

            return bchnl;
        }
        /// <summary>
        /// Passes 255 as the enable value when enabled, converts the millivolt threshold at the 20
        /// V range and returns the raw driver status. It waits 100 with zero delay on either edge.
        /// </summary>
        public uint SetSimpleTrigger(bool enabletrigger, int channel, int thresholdVolt_mv)
        {
            uint iuiret = 0;
            short enable = 255;
            if (!enabletrigger) enable = (short)Imports.Boolean.False;
            iuiret = Imports.SetSimpleTrigger(_handle, enable, (Imports.Channel)channel, mv_to_adc((short)thresholdVolt_mv, (short)Imports.Range.Range_20V), Imports.ThresholdDirection.RisingOrFalling, delay: 0, waitfortrigger: 100);
            return iuiret;
        }
        /// <summary>
        /// The order matters: the duration sets BUFFER_SIZE and the interval sets the timebase
        /// before BlockDataHandler allocates buffers and runs. This call blocks until the capture
        /// completes.
        /// </summary>
        public void ReadTriggeredBlockData(int CaptureDutaiton_mS, double dSampleinterval_nS = 6.4)
        {
            PicoScopeCaptureState =  HostState.RUNSTATE;
            SetCaptureDuration(CaptureDutaiton_mS);
            SetSampleInterval(dSampleinterval_nS);
            SetChannelSettings();
            BlockDataHandler();
        }

        /// <summary>
        /// Clears every trigger by passing null arrays and zero counts, then streams with no
        /// pre-trigger samples.
        /// </summary>
        public void ReadContinuousStreamData()
        {
            SetDefaultSettings();
            SetTrigger(null, 0, null, 0, null, null, 0, 0, 0);
            StreamContinuousData(0);
        }

        /// <summary>
        /// Streams with 100 pre-trigger samples, which leaves 99900 post-trigger samples in
        /// RunStreaming, and uses whatever trigger is already set.
        /// </summary>
        public void ReadContinuousStreamDataUntilTrigger()
        {
            StreamContinuousData(100);
        }

        /// <summary>
        /// Applies each channel's stored enable, coupling and range. It does nothing while the
        /// channel count is zero, and it ignores the per-channel status.
        /// </summary>
        public void SetDefaultSettings()
        {            
            uint status;
            for (int ich = 0; ich < _channelCount; ich++)
            {
                status = Imports.SetChannel(_handle, (Imports.Channel)((Int32)picoScopeChannel.ChannelA + ich), _channelSettings[(Int32)picoScopeChannel.ChannelA + ich].enabled ? (short)1:(short)0, _channelSettings[ich].DCcoupled,
                                                    _channelSettings[(Int32)picoScopeChannel.ChannelA + ich].range, 0, Imports.PS6000BandwidthLimiter.PS6000_BW_FULL);
            }
        }

        private Imports.ThresholdDirection GetThresholdDirection(Imports.Channel seletchnl, Imports.Channel reqchannel)
        {
            if (seletchnl == reqchannel) return Imports.ThresholdDirection.Rising;
            else return Imports.ThresholdDirection.Rising;
        }

        private Imports.TriggerState GetTriggerstate(Imports.Channel seletchnl, Imports.Channel reqchannel)
        {
            if (seletchnl == reqchannel) return Imports.TriggerState.True;
            else return Imports.TriggerState.DontCare;
        }

        /// <summary>
        /// Integer arithmetic truncates toward zero; ch is a range value used as the index into
        /// inputRanges, not a channel number.
        /// </summary>
        private Int32 adc_to_mv(Int32 raw, Int32 ch)
        {
            return (raw * inputRanges[ch]) / Imports.PS6000_MAX_VALUE;
        }

        /// <summary>
        /// Inverse of adc_to_mv, cast to short; with index 10 (20000 mV), 1000 mV gives
        /// PS6000_MAX_VALUE / 20.
        /// </summary>
        private short mv_to_adc(short mv, short ch)
        {
            return (short)((mv * Imports.PS6000_MAX_VALUE) / inputRanges[ch]);
        }

        /// <summary>
        /// Without a positive duration the buffer defaults to 83968 samples. Otherwise it is whole
        /// sixths of the duration times 1024: 60 ms gives 10 × 1024 = 10240. Because of truncation,
        /// any duration under 6 ms gives 0.
        /// </summary>
        public void SetCaptureDuration(double captureTime_mS)
        {
            BUFFER_SIZE = 1024 * 82;

            if (captureTime_mS > 0.0f)
            {
                BUFFER_SIZE = (UInt32)(captureTime_mS / 6);
                BUFFER_SIZE *= 1024;
            }
        }
        /// <summary>
        /// Starts at timebase 3 for 1.6 ns and doubles the interval for each step until it reaches
        /// the request. For the default 6.4 ns: 1.6 &lt; 6.4 gives 4 at 3.2, then 3.2 &lt; 6.4
        /// gives 5 at 6.4, so the timebase is 5. Requests of 1.6 ns or less stay at 3.
        /// </summary>
        public void SetSampleInterval(double dsampleinterval_nS)
        {
            Int32 iidx = 0x3;
            double dmaxsampleinterval = 1.6;
            while (dmaxsampleinterval < dsampleinterval_nS)
            {
                iidx++;
                dmaxsampleinterval *= 2.0;
            }
            _timebase = (UInt32)iidx;
        }

        /// <summary>
        /// Runs one triggered block capture and then logs and saves it. The buffers stay pinned
        /// from SetDataBuffer until after GetValues and the saving step, because the driver writes
        /// into them. They are released at the end.
        /// </summary>
        private void BlockDataHandler()
        {
            uint status;
            uint maxSamples = BUFFER_SIZE;
            // Pinned wrappers around the per-channel sample arrays; SaveBlockWaveform reads the
            // samples through their Target arrays.
            var maxPinned = new PinnedArray<short>[_channelCount];
            // header log
            if (bEnableLog) PrintBlockHeader();

            // Create buffers ready for assigning pointers for data collection
            for (int i = 0; (i < _channelCount); i++)  // create data buffers 
            {
                short[] minBuffers = new short[maxSamples];
                maxPinned[i] = new PinnedArray<short>(minBuffers); // pin channel buffer
                // Set data buffer location for data collection from channel A, Buffers A Max / Aux Buffer 
                status = Imports.SetDataBuffer(_handle, (Imports.Channel)i, minBuffers, maxSamples, Imports.PS6000DownSampleRatioMode.PS6000_RATIO_MODE_NONE);
            }

            int timeInterval;
            int timeIndisposed;
            uint returnedMaxSamples;

            // If the timebase is rejected for this sample count, each next timebase is tried until
            // the driver accepts one; timeInterval then holds the accepted interval.
            status = Imports.GetTimebase(_handle, _timebase, maxSamples, out timeInterval, _oversample, out returnedMaxSamples, 0);
            while (status != (uint)Imports.PS6000Error.PS6000_OK)
            {
                _timebase++;
                status = Imports.GetTimebase(_handle, _timebase, maxSamples, out timeInterval, _oversample, out returnedMaxSamples, 0);
            }

            // Start it collecting, then wait for completion
            _ready = false;           
            _callbackDelegate = BlockCallback;
            // All samples are post-trigger; BlockCallback only sets _ready, so completion is
            // detected by the loop below.
            status = Imports.RunBlock(_handle, preTriggerSamples: 0, postTriggerSamples: maxSamples, timebase: _timebase, oversample: _oversample, timeIndisposedMs: out timeIndisposed,
                                      segmentIndex: 0, lpReady: _callbackDelegate, pParameter: IntPtr.Zero);

            // check Data call back
            while (!_ready)
            {
                System.Threading.Thread.Sleep(100);
            }
            Imports.Stop(_handle);

            if (_ready)
            {
                short overflow;
                // The sample count is passed by reference and may come back smaller, which is why
                // the later steps take the minimum of it and BUFFER_SIZE.
                status = Imports.GetValues(_handle,
                                                    startIndex: 0,
                                                    noOfSamples: ref maxSamples,
                                                    downSampleRatio: 1,
                                                    downSampleRatioMode: Imports.PS6000DownSampleRatioMode.PS6000_RATIO_MODE_NONE,
                                                    segmentIndex: 0,
                                                    overflow: out overflow);

                // print to log
                if (bEnableLog) PrintBlockFile(Math.Min(maxSamples, BUFFER_SIZE), timeInterval, maxPinned);
                // save file
                SaveBlockWaveform(Math.Min(maxSamples, BUFFER_SIZE), timeInterval, maxPinned);
            }

            // Unpin channel buffer
            foreach (var p in maxPinned)
            {
                if (p != null)
                {
                    p.Dispose();
                }
            }
        }

        /// <summary>
        /// Allocates a driver buffer pair and an application buffer pair per channel, starts
        /// streaming, and every 100 ms asks the driver for new values until the callback reports
        /// auto-stop. Any exception is swallowed.
        /// </summary>
        public void StreamContinuousData(uint preTrigger)
        {
            try
            {
                uint sampleCount = BUFFER_SIZE * 100;
                appBuffers = new short[_channelCount * 2][];    // application buffer
                buffers = new short[_channelCount * 2][];       // driver buffer

                int cycle = 0;
                uint triggeredAt = 0;
                uint iSamplingInterval = 1;
                uint status;
                // channel buffer Set up
                if (bEnableLog) PrintStreamHeader();
                for (int channel = 0; channel < _channelCount * 2; channel += 2)
                {
                    buffers[channel] = new short[sampleCount];
                    buffers[channel + 1] = new short[sampleCount];
                    appBuffers[channel] = new short[sampleCount];
                    appBuffers[channel + 1] = new short[sampleCount];
                    status = Imports.SetDataBuffers(_handle, (Imports.Channel)(channel / 2), buffers[channel], buffers[channel + 1], sampleCount, Imports.PS6000DownSampleRatioMode.PS6000_RATIO_MODE_NONE);
                }
                _autoStop = false;
                // Post-trigger samples are 100000 minus the pre-trigger count: 100000 for plain
                // streaming and 99900 when waiting for a trigger.
                status = Imports.RunStreaming(_handle, ref iSamplingInterval, Imports.ReportedTimeUnits.MilliSeconds, preTrigger, 100000 - preTrigger, 1, 1, Imports.PS6000DownSampleRatioMode.PS6000_RATIO_MODE_NONE, sampleCount);
                while (!_autoStop)
                {
                    System.Threading.Thread.Sleep(100);
                    // Cleared before each poll, so _ready is true only when this
                    // GetStreamingLatestValues call invoked the callback.
                    _ready = false;
                    status = Imports.GetStreamingLatestValues(_handle, new Imports.ps6000StreamingReady(StreamingCallback), IntPtr.Zero);
                    // Process query call back
                    if (_ready && _sampleCount > 0) /* can be ready and have no data, if autoStop has fired */
                    {
                        // Makes the trigger position absolute: cycle counts the samples already
                        // received, and the callback's trigger offset is added to it.
                        if (_trig > 0) triggeredAt = (uint)cycle + _trigAt;
                        cycle += _sampleCount;
                        if (bEnableLog) PrintStreamData();
                    }
                }
                /* Stop the scope */
                Imports.Stop(_handle);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Records the chunk position, auto-stop and trigger details for the polling loop. For
        /// enabled channels, it copies both buffers of the pair from driver to application arrays
        /// at the same start index, so both arrays keep the same layout.
        /// </summary>
        private void StreamingCallback(short handle, int noOfSamples, uint startIndex, short ov, uint triggerAt, short triggered, short autoStop, IntPtr pVoid)
        {
            _sampleCount = noOfSamples;
            _startIndex = startIndex;
            _autoStop = autoStop != 0;

            _ready = true;
            _trig = triggered;
            _trigAt = triggerAt;
            // Copy data from Streaming driver allocated buffer to application allocated buffer
            if (_sampleCount != 0)
            {
                for (int i = 0; i < _channelCount * 2; i += 2)   // 4 channel * 2 Max & MIN 
                {
                    if (_channelSettings[i / 2].enabled)
                    {
                        Array.Copy(buffers[i], startIndex, appBuffers[i], startIndex, _sampleCount);
                        Array.Copy(buffers[i + 1], startIndex, appBuffers[i + 1], startIndex, _sampleCount);
                    }
                }
            }

        }

        /// <summary>
        /// Only signals completion; the status and parameter are not inspected.
        /// </summary>
        private void BlockCallback(short handle, uint status, IntPtr pVoid)
        {
            _ready = true;
        }

        /// <summary>
        /// Applies the trigger in a fixed order: channel properties, conditions, directions, delay,
        /// then pulse-width qualifier. It returns the first non-OK status, or the qualifier's
        /// status if all earlier steps succeed.
        /// </summary>
        private uint SetTrigger(Imports.TriggerChannelProperties[] channelProperties,
                                               short nChannelProperties,
                                               Imports.TriggerConditions[] triggerConditions,
                                               short nTriggerConditions,
                                               Imports.ThresholdDirection[] directions,
                                               Pwq pwq,
                                               uint delay,
                                               short auxOutputEnabled,
                                               int autoTriggerMs)
        {
            uint status = Imports.SetTriggerChannelProperties(_handle,
                                                              channelProperties,
                                                              nChannelProperties,
                                                              auxOutputEnabled,
                                                              autoTriggerMs);
            if (status != (uint)Imports.PS6000Error.PS6000_OK)
            {
                return status;
            }

            status = Imports.SetTriggerChannelConditions(_handle,
                                                         triggerConditions,
                                                         nTriggerConditions);


            if (status != (uint)Imports.PS6000Error.PS6000_OK)
            {
                return status;
            }

            if (directions == null)
            {
                // With no directions supplied, all six inputs default to Rising, so the indexing
                // below always has an array.
                directions = new[] { Imports.ThresholdDirection.Rising,
                                     Imports.ThresholdDirection.Rising,
                                     Imports.ThresholdDirection.Rising,
                                     Imports.ThresholdDirection.Rising,
                                     Imports.ThresholdDirection.Rising,
                                     Imports.ThresholdDirection.Rising };

            }

            status = Imports.SetTriggerChannelDirections(_handle,
                                                         directions[(int)Imports.Channel.ChannelA],
                                                         directions[(int)Imports.Channel.ChannelB],
                                                         directions[(int)Imports.Channel.ChannelC],
                                                         directions[(int)Imports.Channel.ChannelD],
                                                         directions[(int)Imports.Channel.External],
                                                         directions[(int)Imports.Channel.Aux]);

            if (status != (uint)Imports.PS6000Error.PS6000_OK)
            {
                return status;
            }

            status = Imports.SetTriggerDelay(_handle, delay);

            if (status != (uint)Imports.PS6000Error.PS6000_OK)
            {
                return status;
            }

            if (pwq == null)
            {
                // With no qualifier supplied, a qualifier with no conditions and
                // PulseWidthType.None is sent.
                pwq = new Pwq(null, 0, Imports.ThresholdDirection.Rising, 0, 0, Imports.PulseWidthType.None);
            }

            status = Imports.SetPulseWidthQualifier(_handle,
                                                    pwq.conditions,
                                                    pwq.nConditions,
                                                    pwq.direction,
                                                    pwq.lower,
                                                    pwq.upper,
                                                    pwq.type);

            return status;

        }

        /// <summary>
        /// Replaces any previous settings with all four channels enabled at DC 1 MΩ and the 20 V
        /// range, and sets the channel count to four.
        /// </summary>
        private void SetChannelSettings()
        {
            _channelCount = MAX_CHANNELS;
            _channelSettings = new ChannelSettings[MAX_CHANNELS];
            for (int ichnl=0;ichnl< MAX_CHANNELS; ichnl++)
            { 
                _channelSettings[ichnl].enabled = true;
                _channelSettings[ichnl].DCcoupled = Imports.PS6000Coupling.PS6000_DC_1M;
                _channelSettings[ichnl].range = Imports.Range.Range_20V;
            }
        }
        
        /// <summary>
        /// Appends one row per sample: the time as index × interval in ns, then channel letter, ADC
        /// count and millivolts for each enabled channel. It then rewrites BlockFile with the whole
        /// builder.
        /// </summary>
        private void PrintBlockFile(uint sampleCount, int timeInterval, PinnedArray<short>[] maxPinned)
        {
            if (bEnableLog)
            {
                for (uint i = 0; i < sampleCount; i++)
                {
                    writeDatablocktotxt.AppendFormat("{0,10}", (int)(i * timeInterval));
                    for (int ch = 0; ch < _channelCount; ch++)
                    {
                        if (_channelSettings[ch].enabled)
                        {
                            writeDatablocktotxt.AppendFormat("{0,10} {1,10} {2,10}", (char)('A' + ch), maxPinned[ch].Target[i], adc_to_mv(maxPinned[ch].Target[i], (int)_channelSettings[(int)picoScopeChannel.ChannelA + ch].range));
                        }
                    }
                    writeDatablocktotxt.AppendLine();
                }

                using (System.IO.TextWriter twritehdr = new System.IO.StreamWriter(BlockFile, false))
                {
                    twritehdr.Write(writeDatablocktotxt.ToString());
                    twritehdr.Close();
                }
            }

        }

        /// <summary>
        /// Appends one row per sample in the latest chunk, from _startIndex, with the channel
        /// letter and both buffer values in counts and millivolts. Callers check bEnableLog before
        /// calling.
        /// </summary>
        private void PrintStreamData()
        {          
            for (uint i = _startIndex; i < _startIndex + _sampleCount; i++)
            {
                for (int ch = 0; ch < _channelCount * 2; ch += 2)
                {
                    if (_channelSettings[ch / 2].enabled)
                    {
                        writeDatablocktotxt.AppendFormat("{0,10} {1,10} {2,10} {3,10} {4,10}", (char)('A' + ch / 2), appBuffers[ch][i], adc_to_mv(appBuffers[ch][i], (int)_channelSettings[(int)picoScopeChannel.ChannelA + ch / 2].range), appBuffers[ch + 1][i], adc_to_mv(appBuffers[ch + 1][i], (int)_channelSettings[(int)picoScopeChannel.ChannelA + ch / 2].range));
                    }
                }
                writeDatablocktotxt.AppendLine();
            }
            using (System.IO.TextWriter twritehdr = new System.IO.StreamWriter(StreamFile, false))
            {
                twritehdr.Write(writeDatablocktotxt.ToString());
                twritehdr.Close();
            }

        }

        /// <summary>
        /// Converts each selected channel's samples to millivolts and writes a CSV, then packs the
        /// values into a DataStream. All streams are serialized after every channel is processed.
        /// The work runs under a lock on this instance.
        /// </summary>
        private void SaveBlockWaveform(uint sampleCount, int timeInterval, PinnedArray<short>[] maxPinned)
        {
            // clear waveform file
            ClearWaveform();

            lock (this)
            {
                _PicoscopeData.Clear();
                System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                for (int ch = 0; ch < _scopeChannels.Count; ch++)
                {
                    StrFilename = FWAppObj.FWHost.AppDataFolder + @"SignalFiles";
                    int ichannel =  (int)_scopeChannels[ch];
                    // If ichannel is 1, the stream name is "1_PS_Ch_R1.bin".
                    string stringvalue = ichannel.ToString() + "_PS_Ch_R" + ichannel.ToString()+ ".bin";
                    List<UInt16> uilist = new List<UInt16>();
                    List<int> ivaluelist = new List<int>();
                    DataStream PStrm;
                    for (uint i = 0; i < sampleCount; i++)
                    {
                        // Channels without settings produce no samples, so their CSV has only the
                        // header lines and their stream gets an empty list.
                        if (ichannel < _channelSettings.Length)
                        {
                            int ivalue = adc_to_mv(maxPinned[ichannel].Target[i], (int)_channelSettings[(int)picoScopeChannel.ChannelA + ichannel].range);
                            ivaluelist.Add(ivalue);
                            if (ivalue < 0 )
                            {
                                // Packs the magnitude into the low 12 bits and sets bit 12 for
                                // negatives: -300 mV gives 300 | 0x1000 = 4396. Magnitudes above
                                // 4095 keep only their low bits, so 5000 becomes 904.
                                uint iShort = (ushort)((Math.Abs(ivalue) & 0xFFF));
                                ushort usbit13 = (ushort)(iShort | 0x1000);
                                uilist.Add(usbit13);
                            }
                            else
                            {
                                uilist.Add((ushort)((Math.Abs(ivalue) & 0xFFF)));
                            }
                        }
                    }
                    // write value in notepad log
                    using (System.IO.StreamWriter twritehdr = new System.IO.StreamWriter(StrFilename + @"\pico" + _scopeChannels[ch].ToString() + ".csv", false, Encoding.GetEncoding("windows-1250")))
                    {
                        twritehdr.WriteLine("");
                        twritehdr.WriteLine("Picscope Data");
                        twritehdr.WriteLine("");
                        twritehdr.WriteLine("Channel " + _scopeChannels[ch].ToString());
                        for (int i = 0; i < ivaluelist.Count; i++)
                        {
                            twritehdr.WriteLine(ivaluelist[i]);
                        }
                    }
                    PStrm = new DataStream(stringvalue, uilist.Count + 1, 500000, 1000000, 50000, null);
                    PStrm.Gradient = new Dictionary<Int32, Gradientinfo>();
                    PStrm.Offset = 0;
                    // A channel that appears twice in _scopeChannels makes Add throw, because the
                    // dictionary key repeats.
                    _PicoscopeData.Add(ichannel, PStrm);
                    // The interval is divided by ten using integer division, so 25 becomes 2.
                    _PicoscopeData[ichannel].AddData(uilist, timeInterval / 10);
                }
                // close all picoscope waveform data
                foreach (int iKey in _PicoscopeData.Keys)
                {
                    DataStream Strm = _PicoscopeData[iKey];
                    // Each stream is closed before serialization and written to "<key>_PS_S.bin",
                    // replacing any existing file.
                    Strm.Close();
                    //set file name
                    string strFpath = FWAppObj.FWHost.AppDataFolder + @"SignalFiles\" + iKey.ToString() + "_PS_S.bin";
                    using (System.IO.Stream stream = new System.IO.FileStream(strFpath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
                    {
                        formatter.Serialize(stream, Strm);
                        stream.Flush();
                    }
                    _PicoscopeData[iKey].m_Buffer0.Close();
                }
            }
            PicoScopeCaptureState = HostState.CONFIGSTATE;
        }
        /// <summary>
        /// Deletes the files at SignalFiles\pico plus each selected channel name, with no
        /// extension; deletion errors are ignored.
        /// </summary>
        private void ClearWaveform()
        {
            for (int ich = 0; (ich < _scopeChannels.Count); ich++)
            {
                StrFilename = FWAppObj.FWHost.AppDataFolder + @"SignalFiles";
                StrFilename = StrFilename + @"\pico" + _scopeChannels[ich].ToString();
                if (System.IO.File.Exists(StrFilename))
                {
                    try
                    {
                        System.IO.File.Delete(StrFilename);
                    }
                    catch (Exception)
                    {
                    }
                }

            }
        }

        /// <summary>
        /// Writes a CSV next to the input file with the same name and a ".csv" extension. The CSV
        /// gets content only when the input exceeds 1024 bytes; otherwise it is created empty.
        /// </summary>
        public void DecodeWaveformtoCSVfile(String _StrFileName)
        {
            using (System.IO.FileStream _FStr = new System.IO.FileStream(_StrFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                string strlogfilepath = _StrFileName;
                strlogfilepath = System.IO.Path.ChangeExtension(strlogfilepath, ".csv");
                byte[] objTempData = new byte[_FStr.Length];
                _FStr.Read(objTempData, 0, objTempData.Length);
                using (System.IO.StreamWriter twritehdr = new System.IO.StreamWriter(strlogfilepath, false, Encoding.GetEncoding("windows-1250")))
                {
                    if (objTempData.Length > 1024)
                    {
                        twritehdr.WriteLine("");
                        twritehdr.WriteLine("Picscope Data");
                        // Only four bytes are copied, so the fifth byte of the key array stays
                        // zero and is decoded along with them.
                        byte[] key = new byte[5];
                        for (int i = 0; i < 4; i++) key[i] = objTempData[i];

                        twritehdr.WriteLine(Encoding.UTF8.GetString(key) + ", Channel No" + objTempData[4].ToString());
                        // Bytes 5 to 8 form a little-endian 32-bit count; for example, bytes 10 00
                        // 00 00 give 16.
                        int uisampleinterval = (objTempData[8] << 24) | (objTempData[7] << 16) | (objTempData[6] << 8) | (objTempData[5]);
                        twritehdr.WriteLine("Sample Count ," + uisampleinterval.ToString());
                        // Bytes 9 and 10 form a little-endian 16-bit interval.
                        int uiinterval = (objTempData[10] <<8) | (objTempData[9] );
                        twritehdr.WriteLine("Sample interval ," + uiinterval.ToString());
                        // Reads 16-bit little-endian values from byte 11. The bound keeps i + 1
                        // inside the array, so a final odd byte is skipped, and values are printed
                        // unsigned from 0 to 65535.
                        for (int i = 11; i < objTempData.Length - 1; i += 2)
                        {
                            int value = (objTempData[i + 1] << 8) + objTempData[i];
                            twritehdr.WriteLine(value);
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Holds the pulse-width qualifier arguments that the private SetTrigger passes field by field
    /// to SetPulseWidthQualifier.
    /// </summary>
    class Pwq
    {
        public Imports.PwqConditions[] conditions;
        public short nConditions;
        public Imports.ThresholdDirection direction;
        public uint lower;
        public uint upper;
        public Imports.PulseWidthType type;

        public Pwq(
            Imports.PwqConditions[] conditions,
            short nConditions,
            Imports.ThresholdDirection direction,
            uint lower,
            uint upper,
            Imports.PulseWidthType type)
        {
            this.conditions = conditions;
            this.nConditions = nConditions;
            this.direction = direction;
            this.lower = lower;
            this.upper = upper;
            this.type = type;
        }
    }
}
