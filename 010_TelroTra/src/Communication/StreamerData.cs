using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;

using AppFrameWork;
using TelroTra.Utils;
using TelroTra.SysData;
using System.Diagnostics;
using System.Runtime.InteropServices; // for DllImport

using Calibration.Communication;
using WelriNo;


namespace TelroTra.Communication
{
    /// <summary>
    /// This class is for streaming the data. This class helps to start the DataStreamerService to listen the data.
    /// Also notifies the display to show the data in Diagnostics and Calibration Window.
    /// </summary>
    public class StreamerData
    {
        #region FIELDS

        /// <summary>
        /// These flags are shared between the streamer thread and callers without locks. The run
        /// and read flags are volatile.
        /// </summary>
        private bool _isStopEload = false;
        private volatile bool _isEloadStremerRun = false;
        private string _streamEloadData;
        private int _eloadDataCount = 0;
        /// <summary>
        /// While this is true, the streamer thread appends samples. GetEoadData spins until the
        /// thread clears it or stops running.
        /// </summary>
        private volatile bool _read = false;

        private List<ChannelInfo> channelRawData;

        public DataStreamService _mDataStreamServiceObj;
        private QIAPIEngine qi_Controller;

        #endregion FIELDS

        #region PROPERTIES

        public string StreamEloadData
        {
            get { return _streamEloadData; }
            private set
            {
                // The change notification fires only when the value actually changes.
                if (_streamEloadData == value) return;
                _streamEloadData = value;

                // Call OnDataChanged whenever the property is updated
                DisplayMessage.OnDataChanged(this);
            }
        }

        public static string Coil_Current { get; private set; } // Property to get the coil Current

        public static string Coil_Voltage { get; private set; } // Property to get the coil Voltage

        public List<EloadStreamData> EloadData { get; private set; }

        #endregion PROPERTIES

        #region CONSTRUCTOR

        /// <summary>
        /// This constructor used to allocate the memeory for the below class variables.
        /// _mDataStreamServiceObj --> datastream service object
        /// channelRawData --> the channel data list
        /// qi_Controller --> the tester of the datastream service
        /// </summary>
        public StreamerData()
        {
            // The streaming service object comes from getDatastreamerServiceObj, and this class
            // uses its tester as the DMA controller.
            _mDataStreamServiceObj = DataStreamService.getDatastreamerServiceObj(true);

            this.channelRawData = new List<ChannelInfo>();

            qi_Controller = _mDataStreamServiceObj.m_objTester;
        }

        #endregion CONSTRUCTOR

        /// <summary>
        /// This method is for streaming iphone.
        /// ex: TX current or Vrect , external audio, RSSI, and QiLib ADC.
        /// </summary>
        /// <param name="ADCChnlList">List of channels for which ADC values need to be measured</param>
        public void StartStreamer(List<ADC_Channel> ADCChnlList)
        {
            // Each start replaces the ADC configuration, so only the channels passed here are
            // streamed.
            _mDataStreamServiceObj.m_AdcChnConfig = new ADC_Configuration();
            _mDataStreamServiceObj.m_AdcChnConfig.AddChannelConfiguration(SysData.Communication.ConvertChannels.ToStreamer(ADCChnlList));
            _mDataStreamServiceObj.InitDataStreamService();
        }

        /// <summary>
        /// This method is for streaming iphone.
        /// ex: TX current or Vrect , external audio, RSSI, and QiLib ADC.
        /// </summary>
        /// <param name="ADCChnlList">List of channels for which ADC values need to be measured</param>
        public void StartStreamer(ADC_Channel ADCChnlList)
        {
            _mDataStreamServiceObj.m_AdcChnConfig = new ADC_Configuration();
            _mDataStreamServiceObj.m_AdcChnConfig.AddChannelConfiguration(new MeasurementChannels[] { SysData.Communication.ConvertChannels.ToStreamer(ADCChnlList) });
            _mDataStreamServiceObj.InitDataStreamService();
        }

        /// <summary>
        /// This method is for flushing the data in the pipe and stop the streamer.
        /// </summary>
        public void StopStreamer()
        {
            try
            {
                _mDataStreamServiceObj.StopStreamer(1000, false, true, "");
            }
            catch (Exception e)
            {
                HelperModule.Debug("StopStreamer :", e);
            }
        }

        /// <summary>
        /// Read Eload data
        /// </summary>
        /// <param name="cal"></param>
        public void ReadEload(bool cal = false)
        {
            try
            {
                // This clears the display before streaming starts.
                StreamEloadData = "";

                if (!cal)
                {
                    // A second thread is not started if one is already running. The check and the
                    // set happen on different threads, so two quick calls could start two.
                    if (!_isEloadStremerRun)
                    {
                        Thread thread = new Thread(EloadStreamerThread);
                        thread.Start();
                    }
                }
                else
                {
                    // Calibration mode reads synchronously on the caller's thread, not in the
                    // background.
                    EloadStreamer();
                }

                // This waits 1 s after starting so that the first samples can arrive.
                HelperModule.Sleep(1000);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "Controller : StartStreamer() - ", ex);
            }
        }

        /// <summary>
        /// Gets the current and voltage average
        /// </summary>
        /// <param name="eloadData">the Eload data</param>
        /// <param name="eloadChannels">the Eload channels</param>
        /// <returns>return the average value</returns>
        public int GetAverageEloadData(List<EloadStreamData> eloadData, EloadChannels eloadChannels)
        {
            int avgVlaue = 0;
            if (eloadData.Count > 0)
            {
                int dataCount = 0; int avgCount = 0;

                foreach (EloadStreamData data in eloadData)
                {
                    if (data.ChannelNumber == (int)eloadChannels)
                    {
                        // This uses integer arithmetic, so the average is truncated. For example,
                        // 7 / 2 gives 3.
                        dataCount += data.ChannelData;
                        avgCount++;
                    }
                }

                // If no samples match the channel, the method returns 0.
                if (avgCount != 0)
                    avgVlaue = dataCount / avgCount;
            }
            return avgVlaue;
        }

        /// <summary>
        /// Get Eload Data
        /// </summary>
        /// <returns></returns>
        public List<EloadStreamData> GetEoadData()
        {
            EloadData = new List<EloadStreamData>();
            // The background streamer clears this flag once the count reaches 512. The count
            // starts at 0, so 513 samples are collected.
            _read = true;
            _eloadDataCount = 0;
            do
            {
            }
            while (_read && _isEloadStremerRun);
            _read = false;
            return EloadData;
        }

        /// <summary>
        /// This method stops the Eload streamer thread and waits for the given time
        /// </summary>
        public void StopEload(int waitTime = 5000)
        {
            // The thread sees the stop flag only after its current ReadLine returns, so the caller
            // waits waitTime for it to exit.
            HelperModule.Sleep(1000);
            _isStopEload = true;
            HelperModule.Sleep(waitTime);
        }

        /// <summary>
        /// This method reads the DMA data of the requested channels and returns the channel information.
        /// </summary>
        /// <param name="ADCChnlList">List of channels for which ADC values need to be measured</param>
        public List<ChannelInfo> ReadDMA(List<MeasurementChannels> ADCChnlList)
        {
            try
            {
                channelRawData = new List<ChannelInfo>();

                if (ADCChnlList.Contains(MeasurementChannels.Rail_50) || ADCChnlList.Contains(MeasurementChannels.Rail_33))
                {
                    //reading DMA channels 0 and 1
                    byte[] bytDMAdata = qi_Controller.m_CommonAPIcontroller.ReadDMAData(DMAList.DMA_ch0, "");
                    // The first two bytes are a little-endian count. For example, bytes 0x10 and
                    // 0x02 give 0x0210, which is 528.
                    int countChn0 = (bytDMAdata[1] << 8) + bytDMAdata[0];


                    List<int> channel_0 = new List<int>();
                    List<int> channel_1 = new List<int>();

                    // Samples start after a 12-byte header and are 2 bytes each, little-endian, up
                    // to byte 1024. This reads 506 samples, and the buffer must hold at least 1024
                    // bytes.
                    for (int i = 12; i < 1024; i += 2)
                    {
                        // The top 4 bits of the high byte tag the channel. The remaining 12 bits
                        // are the value. For example, 0x1ABC gives channel 1 and value 0xABC.
                        int high = bytDMAdata[i + 1] >> 4;
                        int low = ((bytDMAdata[i + 1] & 15) << 8) | bytDMAdata[i];

                        switch (high)
                        {
                            case (int)RailChannels.ch0:
                                channel_0.Add(low);
                                break;

                            case (int)RailChannels.ch1:
                                channel_1.Add(low);
                                break;
                        }
                    }


                    if (channel_1.Count > 0)
                        AddChannelInformation(channel_1, 1, countChn0);
                    if (channel_0.Count > 0)
                        AddChannelInformation(channel_0, 0, countChn0);
                }

                if (ADCChnlList.Contains(MeasurementChannels.TX_IOUT) || ADCChnlList.Contains(MeasurementChannels.TX_VRCTHI))
                {
                    //reading DMA channels 2 and 3
                    byte[] bytDMAdata = qi_Controller.m_CommonAPIcontroller.ReadDMAData(DMAList.DMA_ch1, "");
                    int countChn2 = (bytDMAdata[1] << 8) + bytDMAdata[0];

                    List<int> channel_2 = new List<int>();
                    List<int> channel_3 = new List<int>();
                    List<int> channel_4 = new List<int>();
                    List<int> channel_5 = new List<int>();


                    for (int i = 12; i < 1024; i += 2)
                    {
                        // This block uses 3 tag bits offset by 2 and a 13-bit value. For example,
                        // 0x3FFF gives tag 1+2=3 and value 0x1FFF.
                        int high = (bytDMAdata[i + 1] >> 5) + 2;
                        int low = ((bytDMAdata[i + 1] & 31) << 8) | bytDMAdata[i];

                        switch (high)
                        {
                            case (int)AdcChannel.Channel0:
                                channel_2.Add(low);
                                break;
                            case (int)AdcChannel.Channel1:
                                channel_3.Add(low);
                                break;
                            case (int)AdcChannel.Channel2:
                                channel_4.Add(low);
                                break;
                            case (int)AdcChannel.Channel3:
                                channel_5.Add(low);
                                break;
                        }
                    }

                    // Only channels 2 and 3 are reported. Samples for the other two tags are
                    // collected but not added.
                    if (channel_2.Count > 0)
                        AddChannelInformation(channel_2, 2, countChn2);
                    if (channel_3.Count > 0)
                        AddChannelInformation(channel_3, 3, countChn2);
                }
            }
            catch (Exception ex)
            {
                HelperModule.Debug("ReadDMA", ex);
            }
            return channelRawData;
        }

        #region PRIVATE METHODS

        /// <summary>
        /// This method is an thread to call the streamer function
        /// </summary>
        private void EloadStreamerThread()
        {
            _isStopEload = false;
            StreamEloadData = "";
            List<EloadStreamData> lstInner = new List<EloadStreamData>();
            EloadData = new List<EloadStreamData>();

            // This loop runs until a stop is requested or the serial link closes.
            while (true)
            {
                _isEloadStremerRun = true;
                if (Ardunio.IsArdunioOpen)
                {
                    string str = "";
                    try
                    {
                        str = Ardunio.ReadLine().Trim();
                        // Each line is a decimal integer whose top 4 bits are the channel and low
                        // 12 bits the data. For example, 8192 = 0x2000 gives channel 2 and data 0.
                        if (HelperModule.IsDigit(str) && str != "")
                        {
                            int ladData = Convert.ToInt32(str);
                            int chNumer = (ladData & 0xF000) >> 12;
                            int chData = (ladData & 0x0FFF);
                            if (_read)
                            {
                                EloadData.Add(new EloadStreamData(chNumer, chData));
                                // Samples are captured until the count reaches 512, and the count
                                // is shared with the rollover below.
                                if (_eloadDataCount == 512)
                                    _read = false;
                                _eloadDataCount++;
                            }
                            StreamEloadData = "Ch No -, " + chNumer.ToString() + ", Data - ," + chData.ToString();
                        }
                        else
                        {
                            StreamEloadData = str;
                        }
                    }
                    catch (Exception e)
                    {
                        StreamEloadData = StreamEloadData + "Data missing...\n" + str;

                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "StreamerData => EloadStreamerThread() ", e);
                    }
                }
                else
                {
                    StreamEloadData = "Ardunio connection failed";
                    break;
                }

                if (_isStopEload)
                {
                    break;
                }
                // Above 1024, the counter resets so the display buffer is cleared periodically.
                if (_eloadDataCount > (512 * 2))
                {
                    StreamEloadData = "";
                    _eloadDataCount = 0;
                    lstInner.Clear();
                }
                if (!_read)
                    _eloadDataCount++;
            }
            _isEloadStremerRun = false;
            _isStopEload = false;
        }

        /// <summary>
        /// Eload streamer
        /// </summary>
        private void EloadStreamer()
        {
            _isStopEload = false;
            StreamEloadData = "";

            _isEloadStremerRun = true;

            if (EloadData == null)
                EloadData = new List<EloadStreamData>();

            if (Ardunio.IsArdunioOpen)
            {
                string str = "";
                try
                {
                    // Each ReadLine is appended to str, so all of the 500 lines are parsed
                    // below.
                    for (int i = 0; i < 500; i++)
                    {
                        str += Ardunio.ReadLine() + "\n";
                        HelperModule.Sleep(2);
                    }
                    string[] lstInner = str.Split('\n');
                    foreach (string s in lstInner)
                    {
                        string s1 = s.Trim();
                        if (HelperModule.IsDigit(s1) && str != "")
                        {
                            int ladData = Convert.ToInt32(s1);
                            int chNumer = (ladData & 0xF000) >> 12;
                            int chData = (ladData & 0x0FFF);

                            // EloadData is created above if no earlier call has created it.
                            EloadData.Add(new EloadStreamData(chNumer, chData));

                            StreamEloadData = "Ch No -, " + chNumer.ToString() + ", Data - ," + chData.ToString();
                        }
                    }
                }
                catch (Exception e)
                {
                    StreamEloadData = StreamEloadData + "Data missing...\n" + str;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "StreamerData => EloadStreamerThread() ", e);
                }
            }

            _isEloadStremerRun = false;
            _isStopEload = false;
        }

        /// <summary>
        ///This integer method returns the highest repeated number according to the array parameter.
        ///We can use this method to find out if the same ADC value recurring more than a specified times.
        /// </summary>
        /// <param name="array">the int array</param>
        /// <returns>returns int</returns>
        private int GetFrequentNumber(int[] array)
        {
            // The loop skips the last element as a candidate. On a tie, the earliest value with
            // the highest count wins. An empty array throws.
            int maxCount = 1, currCount;
            int maxValue = array[0];
            int currValue = 0;
            for (int i = 0; i < array.Length - 1; i++)
            {
                currValue = array[i];
                currCount = 0;
                for (int j = 0; j < array.Length; j++)
                    if (currValue == array[j]) currCount++;
                if (currCount > maxCount)
                {
                    maxValue = currValue;
                    maxCount = currCount;
                }
            }
            return maxValue;
        }

        /// <summary>
        /// This integer method returns the highest number based on the array of int
        /// </summary>
        /// <param name="array">the int array</param>
        /// <returns>returns integer</returns>
        private int GetMaxNumber(int[] array)
        {
            // An empty array throws, and so does GetMinNumber. Callers only pass non-empty lists.
            int maxValue = array[0];
            for (int i = 1; i < array.Length; i++)
                if (array[i] > maxValue) maxValue = array[i];
            return maxValue;
        }

        /// <summary>
        /// This integer method returns the lowest number based on the array of int
        /// </summary>
        /// <param name="array">the int array</param>
        /// <returns>returns integer</returns>
        private int GetMinNumber(int[] array)
        {
            int minValue = array[0];
            for (int i = 1; i < array.Length; i++)
                if (array[i] < minValue) minValue = array[i];
            return minValue;
        }

        /// <summary>
        /// This double method returns the average of a number based on the array of int
        /// </summary>
        /// <param name="array">the int array</param>
        /// <returns>returns double</returns>
        private double GetAverage(int[] array)
        {
            if (array.Length != 0)
            {
                int avgValue = 0;
                for (int i = 0; i < array.Length; i++) avgValue += array[i];
                // The sum is divided as integers before it becomes a double, so the fraction is
                // lost. For example, 7 / 2 gives 3.0.
                if (avgValue == 0)
                    return 0;
                else
                    return avgValue / array.Length;
            }
            else
                return 0;
        }

        /// <summary>
        /// This method applies to the array accordingly to display.
        /// </summary>
        /// <param name="array">the int array</param>
        /// <param name="channleNumber">the channel number in number format</param>
        /// <returns></returns>
        private string GetStringFormate(int[] array, int channleNumber)
        {
            string strArray = "";
            for (int i = 0; i < array.Length; i++)
                strArray = strArray + "Ch " + channleNumber.ToString() + ", HEX : 0x" + array[i].ToString("X") + ", DEC : " + array[i].ToString() + "\n";
            return strArray;
        }

        /// <summary>
        /// This method AddChannelInformation allocates the data to the class variable to use at many places.
        /// </summary>
        /// <param name="array">the array of data in int format</param>
        /// <param name="channelNumber">the channel number</param>
        /// <param name="dataReadCount">the count of data read</param>
        private void AddChannelInformation(List<int> array, int channelNumber, int dataReadCount)
        {
            // Data keeps a reference to the caller's list, not a copy.
            this.channelRawData.Add(new ChannelInfo()
            {
                ChannelNumber = channelNumber,
                MaxRepeatedADCCount = GetFrequentNumber(array.ToArray()),
                AvgADCValue = GetAverage(array.ToArray()),
                MaxADCValue = GetMaxNumber(array.ToArray()),
                MinADCValue = GetMinNumber(array.ToArray()),
                RawDataStringFormate = GetStringFormate(array.ToArray(), channelNumber),
                Data = array,
                TotalRawData = dataReadCount
            });
        }

        #endregion PRIVATE METHODS
    }

    public class ChannelInfo
    {
        /// <summary>
        /// Gets or sets the channel number
        /// </summary>
        public int ChannelNumber { get; set; }

        /// <summary>
        /// Gets or sets the Max repeated value
        /// </summary>
        public int MaxRepeatedADCCount { get; set; }

        /// <summary>
        /// Gets or sets the Max ADC value
        /// </summary>
        public int MaxADCValue { get; set; }

        /// <summary>
        /// Gets or sets the Min ADC value
        /// </summary>
        public int MinADCValue { get; set; }

        /// <summary>
        /// Gets or sets the ADC avg value
        /// </summary>
        public double AvgADCValue { get; set; }

        /// <summary>
        /// Gets or sets the data
        /// </summary>
        public List<int> Data { get; set; }

        /// <summary>
        /// Gets or sets the raw data format
        /// </summary>
        public string RawDataStringFormate { get; set; }

        /// <summary>
        /// This is the count from the DMA header, which is separate from the number of samples
        /// parsed.
        /// </summary>
        public int TotalRawData { get; set; }

        public ChannelInfo()
        {
            Data = new List<int>();
            ChannelNumber = 0;
            MaxADCValue = 0;
            MinADCValue = 0;
            AvgADCValue = 0;
            RawDataStringFormate = null;
            TotalRawData = 0;
        }
    }
}
