using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using CalibLibrary.Helper;
using CalibLibrary.SysData.Data.BaseClass;

namespace CalibLibrary.SysData.Data.SystemDataModel_ELoad_PPS
{
    public class SystemDataModel_Eload_PPS
    {

        private FramData mFramData;

        public List<Dictionary<ELoad_PPS_Calib_Channels, ChannelCalibrationData_Eload_PPS>> MemoryBankList { get; private set; }
        public Dictionary<ELoad_PPS_Calib_Channels, ChannelCalibrationData_Eload_PPS> BANK1_CalData { get; private set; }
        public Dictionary<ELoad_PPS_Calib_Channels, ChannelCalibrationData_Eload_PPS> BANK2_CalData { get; private set; }
        public Dictionary<ELoad_PPS_Calib_Channels, ChannelCalibrationData_Eload_PPS> BANK3_CalData { get; private set; }

        public bool IsDataProper { get; private set; } = false;

        private readonly SysInfo_Eload_PPS m_SysData_Eload_PPS;
        public SysInfo_Eload_PPS Systemdata
        {
            get
            {
                return m_SysData_Eload_PPS;
            }
        }

        public int NumberOfPoints { get; private set; }

        public int EthernetSetting { get; private set; }
        public int EthernetSettingCount { get; private set; }

        public int EthernetSettingValidCount { get; private set; }

        public int Totalcount { get; set; }

        /// <summary>
        /// Returns the FRAM revision read from the system details block.
        /// </summary>
        public int FRAMRev { get; private set; } = 0;

        public SystemDataModel_Eload_PPS(HardwareBoard hardwareBoard)
        {
            BANK1_CalData = new Dictionary<ELoad_PPS_Calib_Channels, ChannelCalibrationData_Eload_PPS>();
            BANK2_CalData = new Dictionary<ELoad_PPS_Calib_Channels, ChannelCalibrationData_Eload_PPS>();
            BANK3_CalData = new Dictionary<ELoad_PPS_Calib_Channels, ChannelCalibrationData_Eload_PPS>();
            // This constructor lists only banks 1 and 2 in MemoryBankList, while the parameterless
            // one lists all three. BANK3_CalData is still filled by decoding either way.
            MemoryBankList = new List<Dictionary<ELoad_PPS_Calib_Channels, ChannelCalibrationData_Eload_PPS>> { BANK1_CalData, BANK2_CalData };
            m_SysData_Eload_PPS = new SysInfo_Eload_PPS();

            this.mFramData = new FramData(hardwareBoard);
        }

        /// <summary>
        /// This constructor creates no FramData, so LoadSysDataFromFRAM cannot be used on an
        /// instance built this way.
        /// </summary>
        public SystemDataModel_Eload_PPS()
        {
            BANK1_CalData = new Dictionary<ELoad_PPS_Calib_Channels, ChannelCalibrationData_Eload_PPS>();
            BANK2_CalData = new Dictionary<ELoad_PPS_Calib_Channels, ChannelCalibrationData_Eload_PPS>();
            BANK3_CalData = new Dictionary<ELoad_PPS_Calib_Channels, ChannelCalibrationData_Eload_PPS>();
            MemoryBankList = new List<Dictionary<ELoad_PPS_Calib_Channels, ChannelCalibrationData_Eload_PPS>> { BANK1_CalData, BANK2_CalData, BANK3_CalData };
            m_SysData_Eload_PPS = new SysInfo_Eload_PPS();
        }

        /// <summary>
        /// Reads the whole FRAM image and decodes its blocks in turn. The image must start with the
        /// two-byte value 2570 and then a two-byte length equal to the byte count read; otherwise
        /// it returns false.
        /// </summary>
        public bool LoadSysDataFromFRAM()
        {
            mFramData.RawData.Clear();
            mFramData.GetFRAMdata(false);
            // ReadOffset appears to point at the last byte consumed, since later code checks
            // RawData[ReadOffset + 1] for the next byte. Setting it to -1 makes the first read
            // start at index 0.
            mFramData.ReadOffset = -1;
            int DBReadStart = mFramData.Get2ByteInt();

            // 2570 is 0x0A0A, the same two bytes of 10 that DecodeBlock searches for at the start
            // of every block.
            if (DBReadStart != 2570)
            {
                return false;
            }

            int DatabufferCount = mFramData.Get2ByteInt();

            // A stored length that differs from the bytes read means the image is truncated or
            // corrupt, so IsDataProper is cleared.
            if (DatabufferCount != mFramData.RawData.Count)
            {
                IsDataProper = false;
                return false;
            }

            IsDataProper = true;
            int blockEnd = 0;
            bool isSysDecoded = false;
            bool isAnyDecoded = false;

            // The loop keeps going while blocks decode. After a failed block it still goes on
            // until the offset reaches the end of the buffer.
            do
            {
                isSysDecoded = DecodeBlock(mFramData.ReadOffset, ref blockEnd);
                isAnyDecoded |= isSysDecoded;
            }
            while (isSysDecoded || mFramData.ReadOffset < mFramData.RawData.Count - 1);

            // The result is true when at least one block decoded.
            if (isAnyDecoded)
            {
                return true;
            }
            return false;
        }

        private bool DecodeBlock(int start, ref int blockEnd)
        {
            var isSuccess = true;
            int DatabufferCount;
            Eload_PPS_FRAM_Blocks FRAMSelectBlock = Eload_PPS_FRAM_Blocks.NONE;

            try
            {
                //***** find start of block of data *******
                if (start > mFramData.RawData.Count)
                    isSuccess = false;

                bool isChecked = false;

                do
                {
                    // Checks the bytes at start+1 and start+2, which matches the offset rule where
                    // the next read begins at ReadOffset + 1.
                    if (start + 2 < mFramData.RawData.Count && mFramData.RawData[start + 1] == 10 && mFramData.RawData[start + 2] == 10)
                    {
                        isChecked = true;
                        mFramData.ReadOffset = start;
                    }
                    else
                    {
                        start++;
                    }
                }
                while (!isChecked && start < mFramData.RawData.Count - 1);

                //***** find start of block
                int DBReadStart = mFramData.Get2ByteInt();

                if (DBReadStart != 2570)
                    return false;

                FRAMSelectBlock = (Eload_PPS_FRAM_Blocks)mFramData.Get1ByteInt();
                DatabufferCount = mFramData.Get2ByteInt();
                // Index of the byte where a 59 terminator would sit for this block, given the
                // length read from the block header.
                int lastRead = DatabufferCount + mFramData.ReadOffset - 2;

                if (mFramData.RawData[lastRead] != 59) { }


                // Every case below must set isSuccess itself; an unrecognised block type leaves it
                // false.
                isSuccess = false;

                switch (FRAMSelectBlock)
                {
                    case Eload_PPS_FRAM_Blocks.NONE:
                        isSuccess = false;
                        // A NONE block moves blockEnd to the end of the buffer.
                        blockEnd = mFramData.RawData.Count;
                        break;
                    case Eload_PPS_FRAM_Blocks.SYSTEM_DETAILS:
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            FRAMRev = mFramData.Get1ByteInt();
                            m_SysData_Eload_PPS.SysSerialNumber = mFramData.Get2ByteInt();
                            m_SysData_Eload_PPS.Eload_PPS_Revision = mFramData.Get1ByteInt();
                            m_SysData_Eload_PPS.IDN = mFramData.GetString(50);
                            m_SysData_Eload_PPS.License = mFramData.Get2ByteInt();
                            m_SysData_Eload_PPS.Usage = mFramData.Get2ByteInt();

                            // Steps over a single 59 terminator so the next scan begins just after
                            // the block.
                            if (mFramData.RawData[mFramData.ReadOffset + 1] == 59)
                            {
                                mFramData.ReadOffset++;
                            }

                            blockEnd = mFramData.ReadOffset;
                            isSuccess = true;
                        }
                        else isSuccess = false;
                        break;

                    case Eload_PPS_FRAM_Blocks.MANUFACTURING_DETAILS:
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            int temp = mFramData.Get1ByteInt();
                            int year = mFramData.Get2ByteInt();
                            // The month byte comes before the two-byte year, and the day is fixed
                            // at 1. A month outside 1 to 12 throws, and the catch then returns
                            // false.
                            m_SysData_Eload_PPS.Manufacturing_Date = new DateTime(year, temp, 1);
                            m_SysData_Eload_PPS.MfrLocation = (ManufacturingLocation)mFramData.Get1ByteInt();

                            if (mFramData.RawData[mFramData.ReadOffset + 1] == 59)
                            {
                                mFramData.ReadOffset++;
                            }
                            blockEnd = mFramData.ReadOffset;
                            isSuccess = true;
                        }
                        else
                        {
                            isSuccess = false;
                        }
                        break;
                    case Eload_PPS_FRAM_Blocks.CALIBRATION_DETAILS:
                        // A calibration-details block is only decoded when the buffer holds more
                        // than 92 bytes.
                        blockEnd = 92;
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            int day = mFramData.Get1ByteInt();
                            int month = mFramData.Get1ByteInt();
                            int year = mFramData.Get2ByteInt();
                            // Dates are stored as day, month, then a two-byte year. An invalid
                            // date throws, the catch logs it, and the method returns false.
                            m_SysData_Eload_PPS.Calibration_Date = new DateTime(year, month, day);

                            day = mFramData.Get1ByteInt();
                            month = mFramData.Get1ByteInt();
                            year = mFramData.Get2ByteInt();
                            m_SysData_Eload_PPS.Calibration_Due = new DateTime(year, month, day);

                            m_SysData_Eload_PPS.NAME = mFramData.GetString(20);

                            if (mFramData.RawData[mFramData.ReadOffset + 1] == 59)
                            {
                                mFramData.ReadOffset++;
                            }
                            blockEnd = mFramData.ReadOffset;
                            isSuccess = true;
                        }
                        else
                        {
                            isSuccess = false;
                        }
                        break;
                    case Eload_PPS_FRAM_Blocks.ADC_BANK1_CALIBRATION:
                    case Eload_PPS_FRAM_Blocks.ADC_BANK2_CALIBRATION:
                    case Eload_PPS_FRAM_Blocks.ADC_BANK3_CALIBRATION:
                        bool exit = false;
                        bool decodeADC;
                        do
                        {
                            decodeADC = DecodeADCCalibrationData();
                            bool EndThis = mFramData.RawData[mFramData.ReadOffset + 1] == 59 && mFramData.RawData[mFramData.ReadOffset + 2] == 59;
                            bool EndSys = mFramData.RawData[mFramData.ReadOffset + 1] == 10 && mFramData.RawData[mFramData.ReadOffset + 2] == 10;
                            if (EndThis || EndSys) exit = true;
                        } while (decodeADC && !exit);

                        blockEnd = mFramData.ReadOffset;

                        isSuccess = true;

                        break;

                    default:
                        break;
                }


            }
            catch (Exception ex)
            {
                HelperModule.Debug("MPPSystemData : DecodeBlock()" + ex?.ToString());
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// Reads one channel record: a header of bank, channel, point count and type ('A' or 'V'),
        /// followed by pairs of two-byte values. Each pair is a theoretical value and an ADC count.
        /// </summary>
        private bool DecodeADCCalibrationData()
        {
            bool isSuccess = true;
            int j;

            int BANK = mFramData.Get1ByteInt();
            int Channel = mFramData.Get1ByteInt();

            int LinePoints = mFramData.Get1ByteInt();

            int Size = mFramData.Get1ByteInt();

            ChannelCalibrationData_Eload_PPS adcData = new ChannelCalibrationData_Eload_PPS();
            try
            {
                adcData.Channel = (ELoad_PPS_Calib_Channels)Channel;

                // Size is compared with the character codes of 'A' and 'V'. Any other byte marks
                // the record as unknown and stops the ADC loop in DecodeBlock.
                if (Size == 'A')
                {
                    adcData.Type = ADCDataType.ADC_Current_10mA_Step;
                }
                else if (Size == 'V')
                {
                    adcData.Type = ADCDataType.ADC_Voltgae_100mV_Step;
                }
                else
                {
                    adcData.Type = ADCDataType.NONE;
                    return false;
                }


                int j1 = 0;

                // j only limits the loop. The real position advances through the Get calls, and
                // the loop stops after LinePoints pairs only when a 59 follows.
                for (j = mFramData.ReadOffset; j < mFramData.RawData.Count; j++)
                {
                    double TheoriticalValue = 0;

                    TheoriticalValue = mFramData.Get2ByteInt();

                    int ADCValue = mFramData.Get2ByteInt();

                    ChannelElement channelVal = new ChannelElement(ADCValue);

                    // Duplicate theoretical values are dropped by AddCalData, so the table can
                    // hold fewer entries than LinePoints.
                    adcData.AddCalData(channelVal, TheoriticalValue);
                    j1++;

                    if (mFramData.RawData[mFramData.ReadOffset + 1] == 59 && j1 == LinePoints)
                    {
                        mFramData.ReadOffset++;
                        break;
                    }
                }

                // The table is sorted by theoretical value. Slopes are computed once here, before
                // the record is stored.
                adcData.SlopCalculation();

                if (adcData.Channel != ELoad_PPS_Calib_Channels.None)
                {
                    switch (BANK)
                    {
                        case 1:
                            // The first record for a channel in a bank wins, and later duplicates
                            // are ignored. Bank numbers other than 1 to 3 are discarded.
                            if (!BANK1_CalData.ContainsKey(adcData.Channel))
                                BANK1_CalData.Add(adcData.Channel, adcData);
                            break;
                        case 2:
                            if (!BANK2_CalData.ContainsKey(adcData.Channel))
                                BANK2_CalData.Add(adcData.Channel, adcData);
                            break;

                        case 3:
                            if (!BANK3_CalData.ContainsKey(adcData.Channel))
                                BANK3_CalData.Add(adcData.Channel, adcData);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                HelperModule.Debug("C2SystemData : DecodeADCCalibrationData()" + ex?.ToString());
            }

            return isSuccess;
        }
    }
}
namespace CalibLibrary.SysData.Data.SysDetailsVSBoard
{
    /// <summary>
    /// Class to store the background and foreground color data for the different hardware types.
    /// </summary>
    public class DisplayColor_Data
    {

        /// <summary>
        /// App Type
        /// </summary>
        public AppType Hardware_Type { get; }
        /// <summary>
        /// Color Values for Top logo
        /// </summary>
        public ColorValues Top_Layout { get; }
        /// <summary>
        /// Color Values for Mid logo
        /// </summary>
        public ColorValues Mid_Layout { get; }
        /// <summary>
        /// Color Values for Bottom logo
        /// </summary>
        public ColorValues Bottom_Layout { get; }

        /// <summary>
        /// Constructor for Display Color Data
        /// </summary>
        /// <param name="hardware_Type">Hardware type</param>
        /// <param name="top_Layout">top color values</param>
        /// <param name="mid_Layout">mid color values </param>
        /// <param name="bottom_Layout">bottom color values </param>
        public DisplayColor_Data(AppType hardware_Type, ColorValues top_Layout, ColorValues mid_Layout, ColorValues bottom_Layout)
        {
            this.Hardware_Type = hardware_Type;
            this.Top_Layout = top_Layout;
            this.Mid_Layout = mid_Layout;
            this.Bottom_Layout = bottom_Layout;
        }
    }

    /// <summary>
    /// Color values Bg color and Fg color.
    /// </summary>
    public class ColorValues
    {
        /// <summary>
        /// GUI Display Color Layout
        /// </summary>
        public DisplayColor_Layout Layout { get; }
        /// <summary>
        /// Background color
        /// </summary>
        public int BG_color { get; }
        /// <summary>
        /// Foreground color
        /// </summary>
        public int FG_color { get; }

        /// <summary>
        /// Constructor for color values
        /// </summary>
        /// <param name="layout">Gui logo param</param>
        /// <param name="bG_color">Background color of logo</param>
        /// <param name="fG_color">foreground color of logo</param>
        public ColorValues(DisplayColor_Layout layout, int bG_color, int fG_color)
        {
            Layout = layout;
            this.BG_color = bG_color;
            this.FG_color = fG_color;
        }
    }
}
namespace CalibLibrary.SysData.Data.BaseClass
{
    /// <summary>
    /// Holds the calibration points for one channel in a SortedList. Keys are theoretical values as
    /// double, and values are ChannelElement holding the ADC count, slope and offset.
    /// </summary>
    [Serializable]
    public class ChannelBaseClass
    {
        public SortedList CalData { get; set; }

        /// <summary>
        /// Add data Adc count and Res value
        /// </summary>
        /// <param name="channelVal"></param>
        /// <param name="resValue"></param>
        /// <returns></returns>
        public bool AddCalData(ChannelElement channelVal, double resValue)
        {
            bool isSuccess = true;
            // A key that is already present is ignored silently, and the result is still true.
            if (!CalData.ContainsKey(resValue))
                CalData.Add(resValue, channelVal);
            return isSuccess;
        }

        /// <summary>
        /// Add data Theotical value and Adc count
        /// </summary>
        /// <param name="count"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool AddCalData(double count, double value)
        {
            bool isSuccess = true;
            if (!CalData.ContainsKey(value))
                CalData.Add(value, count);
            return isSuccess;
        }

        /// <summary>
        /// Get the first theortical value and ADC count in Calibration data
        /// </summary>
        /// <param name="adcCount">out parameter ADC count</param>
        /// <param name="resValue">out parameter theortical value</param>
        /// <returns>returns </returns>
        public bool GetMinValuePair(out int adcCount, out double resValue)
        {
            bool isSuccess = true;
            if (!(CalData.Count < 1))
            {
                resValue = (double)this.CalData.GetKey(0);
                adcCount = ((ChannelElement)this.CalData.GetByIndex(0)).ADCCount;
            }
            else
            {
                adcCount = 0; resValue = 0; isSuccess = false;
            }
            return isSuccess;
        }
        /// <summary>
        /// Get the Last theortical value and ADC count in Calibration data
        /// </summary>
        /// <param name="adcCount">out parameter ADC count</param>
        /// <param name="resValue">out parameter theortical value</param>
        /// <returns>returns status</returns>
        public bool GetMaxValuePair(out int adcCount, out double resValue)
        {
            bool isSuccess = true;
            if (!(CalData.Count < 1))
            {
                resValue = (double)this.CalData.GetKey(CalData.Count - 1);
                adcCount = ((ChannelElement)this.CalData.GetByIndex(CalData.Count - 1)).ADCCount;
            }
            else
            {
                adcCount = 0; resValue = 0; isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Get the middle theortical value and ADC count in Calibration data
        /// </summary>
        /// <param name="adcCount">out parameter ADC count</param>
        /// <param name="resValue">out parameter theortical value</param>
        /// <returns>returns status</returns>
        public bool GetMidValuePair(out int adcCount, out double resValue)
        {
            bool isSuccess = true;
            if (!(CalData.Count < 1))
            {
                // Picks the upper-middle entry for even counts; for example, Count 4 gives index
                // 2.
                int count = (Convert.ToInt32(CalData.Count / 2));
                resValue = (double)this.CalData.GetKey(count);
                adcCount = ((ChannelElement)this.CalData.GetByIndex(count)).ADCCount;
            }
            else
            {
                adcCount = 0; resValue = 0; isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// Get ValueIndex of Adc counts
        /// </summary>
        /// <param name="index">select index</param>
        /// <returns>double</returns>
        public double GetValueIndex(int index)
        {
            double val = ((ChannelElement)this.CalData.GetByIndex(index)).ADCCount;
            return val;
        }

        /// <summary>
        /// Calculates the slope and offset for each calibration point in the CalData list.
        /// The slope represents the change in Y divided by the change in X for each pair of points,
        /// and the offset is calculated using the slope formula with the current ADCCount and Key.
        /// The points are walked from first to last, or from last to first when isNeg is set.
        /// For the final point of the walk, the previous pair's slope is used and the offset is calculated accordingly.
        /// After calculations, each entry in CalData is updated with a new ChannelElement
        /// containing the ADCCount, computed slope, and offset.
        /// </summary>
        /// <param name="isNeg">Walk the points in reverse order (used for negative key values).</param>
        /// <returns>Returns true if calculations are successful, otherwise false.</returns>
        public bool SlopCalculation(bool isNeg = false)
        {
            // Initialize the return value to false, indicating failure until proven otherwise
            bool isSuccess = false;

            try
            {
                // At least two points are required for the calculation
                if (this.CalData == null || this.CalData.Count < 2)
                {
                    HelperModule.Debug("SlopCalculation: Insufficient calibration data");
                    return false;
                }

                // Determine walking direction
                int startIndex = isNeg ? this.CalData.Count - 1 : 0;
                // With isNeg set, the walk runs from the highest index down to 0, so each point's
                // segment goes toward the lower key.
                int endIndex = isNeg ? 0 : this.CalData.Count - 1;
                int step = isNeg ? -1 : 1;

                // Slope of the last pair with a non-zero change in X
                double lastSlope = 0;

                // Loop through all items except the final one of the walk
                for (int i = startIndex; isNeg ? i > endIndex : i < endIndex; i += step)
                {
                    // Calculate the index of the next point for pair-wise slope calculation
                    int j = i + step;
                    // Retrieve current point's ADC count and key value
                    int xVal1 = ((ChannelElement)CalData.GetByIndex(i)).ADCCount;
                    double yVal1 = (double)CalData.GetKey(i);

                    // Retrieve next point's ADC count and key value
                    int xVal2 = ((ChannelElement)CalData.GetByIndex(j)).ADCCount;
                    double yVal2 = (double)CalData.GetKey(j);

                    // Calculate the change in X (using ADCCount) and change in Y (using Key)
                    double dx = xVal2 - xVal1;
                    double dy = yVal2 - yVal1;

                    // Calculate the current pair's slope and store it as the last slope for potential use
                    double currentSlope = lastSlope;
                    if (dx != 0)
                    { currentSlope = dy / dx; lastSlope = currentSlope; }

                    // Calculate the offset using the slope formula: y = mx + b => b = y - mx
                    double offset = yVal1 - xVal1 * currentSlope;

                    // Create a new ChannelElement with the ADCCount, slope, and offset
                    ChannelElement channelElement = new ChannelElement(xVal1, currentSlope, offset);

                    // Update the entry in CalData at the current index with the new ChannelElement
                    CalData.SetByIndex(i, channelElement);
                }


                // Directly calculate for the final item of the walk using the previous pair's slope
                int lastIndex = endIndex; // Index of the final item of the walk
                // The final point reuses the slope of its neighbour and gets its own offset, so
                // the line still passes through it.
                int secondLastIndex = endIndex - step; // Index of the item before it

                // Use the slope of the previous pair for the final item
                double finalSlope = ((ChannelElement)CalData.GetByIndex(secondLastIndex)).SlopeVal;
                int xValFinal = ((ChannelElement)CalData.GetByIndex(lastIndex)).ADCCount;
                double yValFinal = (double)CalData.GetKey(lastIndex);

                // Calculate the offset for the final item using its ADCCount and the final slope
                double finalOffset = yValFinal - xValFinal * finalSlope;

                // Create a new ChannelElement for the final item using its ADCCount, the previous slope, and calculated offset
                ChannelElement lastChannelElement = new ChannelElement(xValFinal, finalSlope, finalOffset);

                // Update the entry in CalData at the final index with the new ChannelElement
                CalData.SetByIndex(lastIndex, lastChannelElement);

                // Indicate success as all operations were completed without issues
                isSuccess = true;
            }
            catch (Exception ex)
            {
                HelperModule.Debug("SlopCalculation", ex);
            }

            // Return the success status of the method
            return isSuccess;
        }


        /// <summary>
        /// Recalculates slopes for both positive and negative key values in the calibration data.
        /// Decodes ADC.
        /// </summary>
        /// <returns>Returns true if the recalculation and assignment SlopCalculation is performed.</returns>
        public bool RecalculateSlopesForDecode()
        {
            // Check if CalData is null or has fewer than 2 items
            if (CalData == null || CalData.Count < 2)
            {
                return false; // Insufficient data for slope calculation
            }

            // Check whether any key is negative
            bool hasNegativeKey = false;
            for (int i = 0; i < CalData.Count; i++)
            {
                if ((double)CalData.GetKey(i) < 0)
                { hasNegativeKey = true; break; }
            }

            if (!hasNegativeKey)
            { return SlopCalculation(); }

            // Initialize lists to hold separated data
            SortedList positiveKeysList = new SortedList();
            SortedList negativeKeysList = new SortedList();

            // Separate the data into positive and negative key lists
            for (int i = 0; i < CalData.Count; i++)
            {

                double key = (double)CalData.GetKey(i);
                int adcCount = ((ChannelElement)CalData.GetByIndex(i)).ADCCount;
                if (key < 0)
                {
                    negativeKeysList.Add(key, new ChannelElement(adcCount));
                }
                else
                {
                    positiveKeysList.Add(key, new ChannelElement(adcCount));
                }
            }



            // Calculate slopes for positive keys
            if (positiveKeysList.Count >= 2)
            {
                ChannelCalibrationData positiveData = new ChannelCalibrationData();
                positiveData.CalData = positiveKeysList;
                positiveData.SlopCalculation();
            }

            // Calculate slopes for negative keys, walking in reverse order
            if (negativeKeysList.Count >= 2)
            {
                ChannelCalibrationData negativeData = new ChannelCalibrationData();
                negativeData.CalData = negativeKeysList;
                negativeData.SlopCalculation(true);
            }

            // Assign the recalculated data back to the original order
            for (int i = 0; i < CalData.Count; i++)
            {
                double key = (double)CalData.GetKey(i);
                int adcCount = ((ChannelElement)CalData.GetByIndex(i)).ADCCount;
                ChannelElement recalcElement;

                if (key < 0)
                {
                    if (negativeKeysList.Count < 2)
                        continue; // Skip if not enough data for recalculation
                    // negativeKeysList and positiveKeysList hold their own ChannelElements, so
                    // reading back by key picks up the recalculated slope and offset.
                    recalcElement = (ChannelElement)negativeKeysList[key];
                }
                else
                {
                    if (positiveKeysList.Count < 2)
                        continue; // Skip if not enough data for recalculation
                    recalcElement = (ChannelElement)positiveKeysList[key];
                }

                CalData.SetByIndex(i, new ChannelElement(adcCount, recalcElement.SlopeVal, recalcElement.Offset));
            }

            return true; // Recalculation and assignment performed
        }
        /// <summary>
        /// Decodes the provided sample value using the calibration data to find the closest match and calculate the output value.
        /// This method iterates through the calibration data to find the closest ADC count to the provided sample. 
        /// It then uses the slope and offset of the closest match to calculate the output value. 
        /// </summary>
        /// <param name="Sample">The sample value (ADC count) to decode.</param>
        /// <returns>The decoded value in millivolts (mV).</returns>
        public double DecodeADC(int Sample)
        {
            try
            {
                int SampleCount = Sample;
                ChannelElement closeSampleSV = CalData.GetByIndex(0) as ChannelElement;
                int closeSampleCount = Math.Abs(SampleCount - closeSampleSV.ADCCount);
                ChannelElement closestSlopeOffset = new ChannelElement();
                closestSlopeOffset = closeSampleSV;

                for (int j = 0; j < CalData.Count - 1; j++)
                {
                    ChannelElement element = CalData.GetByIndex(j) as ChannelElement;
                    int tempDiff = Math.Abs(SampleCount - element.ADCCount);

                    // Strict less-than means that on a tie the lower index wins.
                    if (tempDiff < closeSampleCount)
                    {
                        closestSlopeOffset = element;
                        closeSampleCount = tempDiff;
                    }
                }

                // The value obtained from the decoding process is in microunits
                // To convert it to millivolts (mV), it needs to be divided by 1000
                double OutValue = (((SampleCount * closestSlopeOffset.SlopeVal) + closestSlopeOffset.Offset) / 1000);

                return OutValue;
            }
            catch (Exception ex)
            {
                HelperModule.Debug("DecodeADC - ", ex);
            }
            return double.NaN;
        }

        /// <summary>
        /// Calculates the coil voltage value from the provided sample value using the slope of the calibration point at index 8.
        /// </summary>
        /// <param name="Sample">The sample value (ADC count) to decode.</param>
        /// <returns>The decoded coil voltage value in millivolts (mV).</returns>
        public double DecodeADC_CoilVoltage(int Sample)
        {
            // The value obtained from the decoding process is in microunits
            // To convert it to millivolts (mV), it needs to be divided by 1000

            //Calculate Coil Voltage using ADC count.
            try
            {
                // Uses only the magnitude of the slope at index 8 with no offset, so the table
                // needs at least 9 points. Otherwise the exception is logged and NaN is returned.
                double OutValue = (Sample * Math.Abs((CalData.GetByIndex(8) as ChannelElement).SlopeVal) / 1000);
                return OutValue;
            }
            catch (Exception ex)
            {
                HelperModule.Debug("DecodeADC - ", ex);
            }
            return double.NaN;
        }


        /// <summary>
        /// Decodes the provided sample value using the calibration data to find the closest match and calculate the current value.
        /// This method iterates through the calibration data to find the closest ADC count to the provided sample. 
        /// It then uses the slope and offset of the closest match to calculate the output value. 
        /// </summary>
        /// <param name="Sample">The sample value (ADC count) to decode.</param>
        /// <returns>The decoded current value.</returns>
        public double Decode_DC_AC_Current_ADC_Value_Amps(int Sample)
        {
            try
            {
                int SampleCount = Sample;
                ChannelElement closeSampleSV = CalData.GetByIndex(0) as ChannelElement;
                int closeSampleCount = Math.Abs(SampleCount - closeSampleSV.ADCCount);
                ChannelElement closestSlopeOffset = new ChannelElement();
                closestSlopeOffset = closeSampleSV;

                for (int j = 0; j < CalData.Count - 1; j++)
                {
                    ChannelElement element = CalData.GetByIndex(j) as ChannelElement;

                    int tempDiff = Math.Abs(SampleCount - element.ADCCount);

                    if (tempDiff < closeSampleCount)
                    {
                        closestSlopeOffset = element;
                        closeSampleCount = tempDiff;
                    }
                }

                // Same nearest-segment lookup as DecodeADC, but the result is divided by 10000
                // instead of 1000.
                double OutValue = (((SampleCount * closestSlopeOffset.SlopeVal) + closestSlopeOffset.Offset) / 10000);
                return OutValue;
            }
            catch (Exception ex)
            {
                HelperModule.Debug("DecodeADC - ", ex);
            }
            return double.NaN;
        }

        /// <summary>
        /// Decodes a measurement value into a count based on the provided milli value.
        /// </summary>
        /// <param name="measValue_milli">The measurement value in millis.</param>
        /// <returns>The corresponding count value.</returns>
        public int Decode_ADC_CountToValue(double measValue_milli)
        {
            try
            {
                int i;
                double meas = measValue_milli;
                double closestTheorValue = (double)CalData.GetKey(0);
                double closestDiff = Math.Abs(meas - closestTheorValue);
                ChannelElement closestChannel = new ChannelElement();
                closestChannel = CalData.GetByIndex(0) as ChannelElement;

                for (i = 0; i < CalData.Count - 1; i++)
                {
                    double tempTheorVal = (double)CalData.GetKey(i);
                    double tempDiff = Math.Abs(meas - tempTheorVal);

                    if (tempDiff < closestDiff)
                    {
                        closestChannel = CalData.GetByIndex(i) as ChannelElement;
                        closestDiff = tempDiff;
                    }
                }

                int finalCount = (int)((meas - closestChannel.Offset) / closestChannel.SlopeVal);
                return finalCount;
            }
            catch (Exception ex)
            {
                HelperModule.Debug("DecodeADC - ", ex);
            }
            return 0;
        }

        /// <summary>
        /// Decodes the ADC value to a count based on the provided sample count and value.
        /// </summary>
        /// <param name="sampleCount">The sample count.</param>
        /// <param name="sampleValue">The sample value.</param>
        /// <returns>The decoded count value.</returns>
        public int Decode_ADC_ValueToCount(int sampleCount, int sampleValue)
        {
            try
            {
                int i;
                ChannelElement Val1th, Val2th;

                int measCount = sampleCount;

                //  Here we take the first element from the array to store the difference between meas and counts 
                Val1th = CalData.GetByIndex(0) as ChannelElement;
                Val2th = CalData.GetByIndex(1) as ChannelElement;
                int closestDiff = Math.Abs(measCount - Val1th.ADCCount);
                ChannelElement closestChannel = new ChannelElement();
                closestChannel = Val1th;
                int index = 0;
                for (i = 0; i < CalData.Count - 1; i++)
                {
                    ChannelElement tempChannel = CalData.GetByIndex(i) as ChannelElement;
                    int tempDiff = Math.Abs(measCount - tempChannel.ADCCount);

                    if (tempDiff < closestDiff)
                    {
                        closestChannel = tempChannel;
                        closestDiff = tempDiff;
                        index = i;
                    }
                }

                int theorCount = 0;

                if (sampleCount >= closestChannel.ADCCount)
                {
                    Val1th = CalData.GetByIndex(index) as ChannelElement;
                    Val2th = CalData.GetByIndex(index + 1) as ChannelElement;
                    theorCount = (int)((Val2th.ADCCount - Val1th.ADCCount) * (sampleValue / ((double)CalData.GetKey(index + 1) - (double)CalData.GetKey(index))));
                }

                if (sampleCount <= closestChannel.ADCCount)
                {
                    if (index != 0)
                    {
                        Val1th = CalData.GetByIndex(index - 1) as ChannelElement;
                        Val2th = CalData.GetByIndex(index) as ChannelElement;
                        theorCount = (int)((Val2th.ADCCount - Val1th.ADCCount) * (sampleValue / ((double)CalData.GetKey(index) - (double)CalData.GetKey(index - 1))));
                    }
                }

                // When the nearest point is the first one, the first segment always decides the
                // result, overriding the branches above.
                if (index == 0)
                {
                    Val1th = CalData.GetByIndex(0) as ChannelElement;
                    Val2th = CalData.GetByIndex(1) as ChannelElement;
                    theorCount = (int)((Val2th.ADCCount - Val1th.ADCCount) * (sampleValue / ((double)CalData.GetKey(1) - (double)CalData.GetKey(0))));
                }

                return theorCount;
            }
            catch (Exception ex)
            {
                HelperModule.Debug("DecodeADC - ", ex);
            }

            return 0;
        }

        /// <summary>
        /// Retrieves the offset and slope of the closest match to a sample.
        /// </summary>
        /// <param name="sampleCount">The sample count.</param>
        /// <returns>The closest match to the sample.</returns>
        public ChannelElement Get_ADC_Offset_Slop(int sampleCount)
        {
            try
            {
                int i;
                int measCount = sampleCount;
                ChannelElement closeSampleSV = CalData.GetByIndex(0) as ChannelElement;
                int closeSampleCount = Math.Abs(measCount - closeSampleSV.ADCCount);
                ChannelElement closestChannel = new ChannelElement();
                closestChannel = closeSampleSV;

                for (i = 0; i < CalData.Count - 1; i++)
                {
                    ChannelElement element = CalData.GetByIndex(i) as ChannelElement;

                    int tempDiff = Math.Abs(measCount - element.ADCCount);

                    if (tempDiff < closeSampleCount)
                    {
                        closestChannel = element;
                        closeSampleCount = tempDiff;
                    }
                }

                return closestChannel;
            }
            catch (Exception ex)
            {
                HelperModule.Debug("DecodeADC - ", ex);
            }
            return null;
        }
    }
    [Serializable]
    public class ChannelCalibrationData : ChannelBaseClass
    {

        public VSB_CalibrationChannels Channel { get; set; }

        public ADCDataType Type { get; set; }

        public ChannelCalibrationData()
        {
            Type = ADCDataType.NONE;
            Channel = VSB_CalibrationChannels.None;
            CalData = new SortedList();
        }
    }
    public class FrequencyCalibrationData : ChannelBaseClass
    {

        public int FrqChannel { get; set; }

        public ADCDataType Type { get; set; }

        public FrequencyCalibrationData()
        {
            Type = ADCDataType.NONE;
            FrqChannel = 0;
            CalData = new SortedList();
        }
    }

    [Serializable]
    public class ChannelCalibrationData_Eload_PPS : ChannelBaseClass
    {

        public ELoad_PPS_Calib_Channels Channel { get; set; }

        public ADCDataType Type { get; set; }

        public ChannelCalibrationData_Eload_PPS()
        {
            Type = ADCDataType.NONE;
            Channel = ELoad_PPS_Calib_Channels.None;
            CalData = new SortedList();
        }
    }

    [Serializable]
    public class ChannelCalibrationData_ShortFix : ChannelBaseClass
    {

        public ShortFix_Calib_Channels Channel { get; set; }

        public ADCDataType Type { get; set; }

        public ChannelCalibrationData_ShortFix()
        {
            Type = ADCDataType.NONE;
            Channel = ShortFix_Calib_Channels.None;
            CalData = new SortedList();
        }
    }

    [Serializable]
    public class ChannelElement
    {
        public int ADCCount { get; private set; } = 0;
        public double SlopeVal { get; private set; } = 0;
        public double Offset { get; private set; } = 0;


        /// <summary>
        /// Constructs a new instance of the ChannelElement class with the given ADC count, slope and offset.
        /// </summary>
        public ChannelElement(int adcCount = 0, double slopeVal = 0.0, double offset = 0.0)
        {
            ADCCount = adcCount;
            SlopeVal = slopeVal;
            Offset = offset;
        }

        // Override ToString() method to return a formatted string representation of the object
        public override string ToString()
        {
            // Use string formatting to create a string representation of the object's properties
            return string.Format("ADCCnt:{0} SlopeVal:{1}  Offset:{2}", this.ADCCount, this.SlopeVal, this.Offset);
        }
    }
}
namespace CalibLibrary.Helper
{
    public class Error
    {
        public Queue<ErrorValue> GetError { get; private set; }

        public Error()
        {
            GetError = new Queue<ErrorValue>();
        }


        /// <summary>
        /// Drops only one entry per call, once the count is already above queueLength, so the queue
        /// can hold queueLength + 1 entries.
        /// </summary>
        internal void Add(DebugType type, string message, Exception ex, int queueLength = 100)
        {
            if (queueLength < Count())
            {
                GetError.Dequeue();
            }

            GetError.Enqueue
            (new ErrorValue() { Exception = ex, DateTime = DateTime.Now, Message = message, Type = type });
        }

        public ErrorValue GetLatestError()
        {
            // Dequeue returns the oldest entry, not the newest, and throws when the queue is
            // empty.
            return GetError.Dequeue();
        }

        internal void Clear()
        {
            GetError.Clear();
        }

        public int Count()
        {
            return GetError.Count();
        }

    }
    public static class HelperModule
    {
        public static AppType AppMode { get; set; } = AppType.MPP_TPR;

        /// <summary>
        /// Sets the Fram Read mode for the Legacy boards.
        /// </summary>
        public static bool FramRead_mode { get; set; } = false;

        public static bool IsCalibrationMode { get; set; } = false;
        public static Error GetError { get; private set; } = new Error();

        /// <summary>
        /// Gets a Value deciding whether to continue writing to Data Logger.
        /// </summary>
        public static bool isDataLoggerEnabled = false;

        public static List<string> DebugVctx = new List<string>();

        public static bool FRAMRaw_ReadWriteEnable { get; set; } = false;

        public static int C3TPR_FRAM_Rev { get; set; } = 0;
        public static int C3TPR_SysSerialNo { get; set; } = 0;
        public static int C3TPR_License { get; set; } = 0;
        public static int C3TPR_Usage { get; set; } = 0;




        /// <summary>
        /// Synchronous delay or wait to give time to Hardware, processes can change its value.
        /// </summary>
        /// <param name="waitTimeMilli"></param>
        public static void Sleep(int waitTimeMilli)
        {
            if (waitTimeMilli <= 0)
                waitTimeMilli = 1;
            int timerComplete = 0;
            Timer timer = new Timer(waitTimeMilli)
            {
                AutoReset = false
            };
            timer.Elapsed +=
                delegate (Object s, ElapsedEventArgs args)
                {
                    timerComplete = 1;
                };
            timer.Start();
            while (System.Threading.Volatile.Read(ref timerComplete) == 0)
            { }
        }

        public static void Debug(string message, Exception ex)
        {
            // While IsCalibrationMode is set, messages go only to DebugLogger and not to the
            // in-memory queue.
            if (!IsCalibrationMode)
                GetError.Add(DebugType.DEBUG, message, ex, 100);

            DebugLogger.Instance.Write(DebugType.DEBUG, message + " : ", ex);


        }
        public static void Debug(string message)
        {
            if (!IsCalibrationMode)
                GetError.Add(DebugType.DEBUG, message, null, 100);

            DebugLogger.Instance.Write(DebugType.DEBUG, message + " : ", null);
        }
        public static void Debug(byte[] databuffer, string message)
        {
            if (!IsCalibrationMode)
            {
                // Formats each byte as "0x" plus two hex digits. A null databuffer throws here
                // when not in calibration mode.
                string dataBytes = string.Concat(databuffer.Select(b => "0x" + b.ToString("X2") + " "));
                GetError.Add(DebugType.DEBUG, message + " : " + dataBytes + " ", null, 100);
            }

            DebugLogger.Instance.Write(databuffer, message);
        }

        public static string[] FileReadAllLines(string path)
        {
            return File.ReadAllLines(path);
        }
    }
}
namespace CalibLibrary
{
    public enum AppType : int
    {
        MPP_TPR = 1,
        MPP_TPT = 2,
        C3_TPR = 3,
    }
}
