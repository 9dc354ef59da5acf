using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CalibLibrary.Helper;
using CalibLibrary.SysData.Data.BaseClass;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CalibLibrary.SysData.Data
{
    /// <summary>
    /// Decodes the system data stored in the F-RAM.
    ///     1. Decodes the Temporary license.
    ///     2. Uses the rework bit info to decode the DC Voltage and current for TPT and TPR cards
    /// </summary>
    public class SystemData_Mpp
    {
        private FramData mFramData;
        private SysInfo m_SysData;
        public bool IsDataProper { get; private set; } = false;
        public List<byte> RawData => mFramData.RawData;
        public PermanentSystemDetails PermanentSysDetails { get; private set; }
        public ReworkInformation ReworkInfoDetails { get; private set; }
        public StaticIP Static_IP_Details { get; private set; }
        public MPLA_Coil_Parameters MpLA_Coil_Parameters { get; private set; }
        public OpenAirParameters Open_Air_Parameters { get; private set; }
        public List<Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>> MemoryBankList { get; private set; }
        public Dictionary<VSB_CalibrationChannels, ChannelCalibrationData> BANK1_CalData { get; private set; }
        public Dictionary<VSB_CalibrationChannels, ChannelCalibrationData> BANK2_CalData { get; private set; }
        public Dictionary<VSB_CalibrationChannels, ChannelCalibrationData> BANK3_CalData { get; private set; }
        public Dictionary<VSB_CalibrationChannels, ChannelCalibrationData> BANK4_CalData { get; private set; }
        public Dictionary<VSB_CalibrationChannels, ChannelCalibrationData> BANK6_CalData { get; private set; }
        public Dictionary<int, FrequencyCalibrationData> BANK5_CalData { get; private set; }
        public Dictionary<EthernetSettingEnum, SOM_ETH_Settings> ETH_Setting_CalData { get; private set; }
        public Dictionary<int, OvtChannelData> EquipmentSaftyTemperature { get; private set; }
        public Dictionary<AppType, SysDetailsVSBoard.DisplayColor_Data> DisplayColor { get; private set; }
        public SysInfo Systemdata
        {
            get { return m_SysData; }
        }
        public Irms_Coefficients irms_Coefficients { get; private set; }
        public MPP_LicenseUpdate mPP_LicenseUpdate { get; private set; }
        public MPP_EquipmentRunningTime mPP_EquipmentRunning { get; private set; }
        public MPLA2_Coefficients mPLA2_Coefficients { get; private set; }        
        public MatedQ_Coefficients matedQ_Coefficients { get; private set; }
        public int FRAMRev { get; private set; } = 0;
        public int NumberOfPoints { get; private set; }
        public int EthernetSetting { get; private set; }
        public int EthernetSettingCount { get; private set; }
        public int EthernetSettingValidCount { get; private set; }
        public int Totalcount { get; set; }
        public int LastRunDateIndex { get; private set; }
        public int LastrunHourIndex { get; private set; }
        public int LicValidIndex { get; private set; }
        public int LicEndDateIndex { get; private set; }
        public int LicenseIndex { get; private set; }
        //constructor to initialize the required parameters
        public SystemData_Mpp(HardwareBoard hardwareBoard)
        {
            Initialize(hardwareBoard);
        }

        public SystemData_Mpp(HardwareBoard hardwareBoard, string logFilePath, string logFileName, bool isDataloggerwrite = false)
        {
            HelperModule.isDataLoggerEnabled = isDataloggerwrite;
            Initialize(hardwareBoard, logFilePath, logFileName);
        }

        /// <summary>
        ///  This method is used to decode ADC Count based on the sample
        ///  and the channel is obtained from the parameter 
        ///  This method is mainly used to Decode ADC count to value
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>

        public double Decode_ADC_Count(VSB_CalibrationChannels channel, int sampleValue)
        {
            return DecodeADC(channel, GetCountBasedOnChannel(channel, sampleValue));
        }

        /// <summary>
        /// This method is used to decode ADC Count from sample value
        /// we pass memory bank which we would like to check
        /// The memory bank list is the memory banks from the base data we require.
        /// for example AC1 value might not be find in BANK1 and BANK2 but we know it should be in BANK4
        /// so we pass the memory bank List which should have only BANK4 and call this function 
        /// and we decode the value.
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public double Decode_ADC_Count(VSB_CalibrationChannels channel, int sampleValue,
            List<Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>> memoryBankList, byte reworkBitVlaue)
        {
            return DecodeADC(channel, GetCountBasedOnChannel(channel, sampleValue), memoryBankList, reworkBitVlaue);
        }
        public double Decode_ADC_Count(VSB_CalibrationChannels channel, int sampleValue, bool isSignedBitEnabled,
            List<Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>> memoryBankList, byte reworkBitVlaue)
        {
            if (isSignedBitEnabled == false)
                return DecodeADC(channel, sampleValue, memoryBankList, reworkBitVlaue);
            else
                return Decode_ADC_Count(channel, sampleValue, memoryBankList, reworkBitVlaue);
        }
        public double Decode_ADC_CountToValue_CoilCurrent(VSB_CalibrationChannels channel, int sampleValue, bool isSignedBitEnabled,
            List<Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>> memoryBankList, double multiplyFactor = 4.016)
        {
            VSB_CalibrationChannels scaledChannel = channel;
            IsNegativeChannel(channel, ref scaledChannel);
            if (scaledChannel == VSB_CalibrationChannels.AC_Current_BPP_DC_Mode_TPT)
                multiplyFactor = multiplyFactor / MULTI_FACTOR;
            return !isSignedBitEnabled ? (DecodeADC(channel, sampleValue, memoryBankList, 0) * multiplyFactor) : (Decode_ADC_Count(channel, sampleValue, memoryBankList, 0) * multiplyFactor);
        }

        /// <summary>
        /// Decode_ADC_CountToValue method is used to decode the actual value using ADC Count and the channel look up to which channel's cal data should be used     
        /// Cheking if the received channel is negative channel, if yes overriding the channel with its PositiveChannel
        /// So this function decodes AC-, DC- and Positive channels
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="sampleValue_Milli"></param>
        /// <returns>
        /// Returns the analog value in milli units
        /// </returns>
        /// 

        public double Decode_ADC_ValueToCount(VSB_CalibrationChannels channel, int sampleValue)
        {
            return Decode_ADC_Count(channel, sampleValue);
        }
        public double Decode_ADC_ValueToCount_CoilVoltage(VSB_CalibrationChannels channel, int sampleValue)
        {
            return Decode_ADC_CoilVoltage(channel, sampleValue);
        }
        public double Decode_ADC_ValueToCount_CoilVoltage(VSB_CalibrationChannels channel, int sampleValue,
            List<Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>> memoryBankList)
        {
            return Decode_ADC_CoilVoltage(channel, sampleValue, memoryBankList);
        }
        public int Decode_ADC_CountToValue(VSB_CalibrationChannels channel, double sampleValue_milli)
        {
            try
            {
                IsNegativeChannel(channel, ref channel);
                foreach (var dict in MemoryBankList)
                {
                    if (dict.ContainsKey(channel))
                    {
                        dict.TryGetValue(channel, out ChannelCalibrationData data);
                        EnsureChannelSlopesBeforeDecode(data);
                        return data.Decode_ADC_CountToValue(sampleValue_milli);
                    }
                }
            }
            catch (Exception ex)
            {
                HelperModule.Debug(MethodInfo.GetCurrentMethod().Name, ex);
            }

            return 0;
        }
        /// <summary>
        /// This method is used to decode the sample count from actual value in milli units 
        /// Cheking if the received channel is negative channel, if yes overriding the channel with its PositiveChannel
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="sampleCount"></param>
        /// <param name="sampleValue_Milli"></param>
        /// <returns>
        /// Returns the analog value to ADC Count
        /// </returns>

        public int Decode_ADC_ValueToCount(VSB_CalibrationChannels channel, int sampleCount, int sampleValue_Milli)
        {
            try
            {
                IsNegativeChannel(channel, ref channel);

                foreach (var dict in MemoryBankList)
                {
                    if (dict.ContainsKey(channel))
                    {
                        dict.TryGetValue(channel, out ChannelCalibrationData data);
                        EnsureChannelSlopesBeforeDecode(data);
                        return data.Decode_ADC_ValueToCount(sampleCount, sampleValue_Milli);
                    }
                }
            }
            catch (Exception ex)
            {
                HelperModule.Debug(MethodInfo.GetCurrentMethod().Name, ex);
            }

            return 0;
        }
        /// <summary>
        /// This method is used to decode the sample count from rpcb and irect value in milli units 
        /// Cheking if the received channel is negative channel, if yes overriding the channel with its PositiveChannel
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="rpcb"></param>
        /// <param name="irect"></param>
        /// <returns>
        /// Returns the analog value to ADC Count
        /// </returns>

        public int Decode_ADC_CountToValue(VSB_CalibrationChannels channel, double rpcb, double irect)
        {
            try
            {
                double sampleValue_milli = rpcb * 1.15 * irect;
                return Decode_ADC_CountToValue(channel, sampleValue_milli);
            }
            catch (Exception ex)
            {
                HelperModule.Debug(MethodInfo.GetCurrentMethod().Name, ex);
            }

            return 0;
        }
        /// <summary>
        /// This method is used read the data stored in F-RAM and decode and fill the modelclass according to the block address
        /// </summary>
        /// <returns>
        /// Returns True-Success, False-Failure
        /// </returns>
        public bool LoadSysDataFromFRAM(bool isReadDirectly = false)
        {
            // ReadOffset is reset to -1 before any read. The checks below look at
            // RawData[ReadOffset + 1] as the next unread byte, so the offset always marks the last
            // byte consumed.
            mFramData.ReadOffset = -1;
            mFramData.GetFRAMdata(isReadDirectly);
            // Starting 2 bytes allotted to mention the start of the F-RAM data is fixed. it should be 0x0A0A at location 0 and 1
            int startChar = mFramData.Get2ByteInt();

            // Both start bytes are 0x0a, so the combined value must be 0x0A0A (2570). Any other
            // header rejects the whole image before IsDataProper is touched.
            if (startChar != (SYS_STX_CHAR_1 << 8 | SYS_STX_CHAR_2))
                return false;

            // Decode the next 2 bytes to get the length of the data stored in the F-RAM. 
            // Using this length we use to verify the data integrity
            int dataLen = mFramData.Get2ByteInt();
            // Compatible images carry a second length right after the first data section. It is
            // stored low byte first at dataLen + 2 and dataLen + 3. For example, bytes 0x10, 0x02
            // give 0x0210 = 528, which is added to dataLen before the size check.
            if (mFramData.IsMPPTPRandTPTCompatible)
            {
                int adcLen = (mFramData.RawData[dataLen + 3] << 8) | mFramData.RawData[dataLen + 2];
                dataLen += adcLen;
            }
            //FRAM_Rev_3 :: DataLen Updaated by sum of 2 bytes from start of DataLen, file has to be dingested file
            if (dataLen != mFramData.RawData.Count)
            {
                IsDataProper = false;
                return false;
            }
            IsDataProper = true;
            int blockEnd = 0;    // Block End is to mark the data block once it has been decoded. This has to be fed to the next call as input as a reference point
            bool isdecoded = false;
            bool isAnyDecoded = false;
            // Blocks are decoded until one fails and the offset has reached the last byte. The
            // method returns true when at least one block decoded.
            do
            {
                isdecoded = DecodeBlock(mFramData.ReadOffset, ref blockEnd);
                isAnyDecoded |= isdecoded;

            } while (isdecoded || (mFramData.ReadOffset < mFramData.RawData.Count - 1));
            return isAnyDecoded;
        }
        /// <summary>
        ///  This method is used read the data stored in F-RAM and decode and fill the modelclass according to the block address
        ///  but reads from the raw Data provided by excel from cloud at the time of new unit or expired license
        ///  This mehod is used like an Interpreter Pattern
        /// </summary>
        /// <returns>
        /// Returns True-Success, False-Failure
        /// </returns>
        public bool LoadSysDataFromFRAM(byte[] rawData)
        {
            // This overload replaces the buffer with the caller's bytes and reads the header from
            // index 0. It does not add the second length used by the device read, so the stated
            // length must cover the whole array.
            mFramData.ReadOffset = -1;

            mFramData.RawData = new List<byte>();
            mFramData.RawData.AddRange(rawData);

            // Starting 2 bytes allotted to mention the start of the F-RAM data is fixed. it should be 0x0A0A at location 0 and 1
            int startChar = mFramData.Get2ByteInt();

            if (startChar != (SYS_STX_CHAR_1 << 8 | SYS_STX_CHAR_2))
                return false;
            // Decode the next 2 bytes to get the length of the data stored in the F-RAM. 
            // Using this length we use to verify the data integrity
            int dataLen = mFramData.Get2ByteInt();

            // Same exact-length rule as the device read. Any extra bytes fail the check.
            if (dataLen != mFramData.RawData.Count)
            {
                IsDataProper = false;
                return false;
            }

            IsDataProper = true;

            int blockEnd = 0;    // Block End is to mark the data block once it has been decoded. This has to be fed to the next call as input as a reference point

            bool isdecoded = false;
            bool isAnyDecoded = false;
            do
            {
                isdecoded = DecodeBlock(mFramData.ReadOffset, ref blockEnd);
                isAnyDecoded |= isdecoded;

            } while (isdecoded || (mFramData.ReadOffset < mFramData.RawData.Count - 1));

            return isAnyDecoded;
        }

        public void PrintVCTX()
        {
            using (StreamWriter s_FileWriter = new StreamWriter(@"C:\Users\DemoUser\OneDrive\Desktop\VCTX Debug\VCTX_write.csv"))
            {
                s_FileWriter.WriteLine("Decoded Value, Sample, ADC Count, Slope, Offset");
            }
        }
        private void Initialize(HardwareBoard hardwareBoard, string logFilePath = "", string logFileName = "")
        {
            BANK1_CalData = new Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>();
            BANK2_CalData = new Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>();
            BANK3_CalData = new Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>();
            BANK4_CalData = new Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>();
            BANK5_CalData = new Dictionary<int, FrequencyCalibrationData>();
            BANK6_CalData = new Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>();
            MemoryBankList = new List<Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>>
            {
                BANK1_CalData, BANK2_CalData, BANK3_CalData, BANK4_CalData,
                BANK6_CalData
            };
            ETH_Setting_CalData = new Dictionary<EthernetSettingEnum, SOM_ETH_Settings>();
            EquipmentSaftyTemperature = new Dictionary<int, OvtChannelData>();
            m_SysData = new SysInfo();
            mFramData = new FramData(hardwareBoard);
            PermanentSysDetails = new PermanentSystemDetails();
            ReworkInfoDetails = new ReworkInformation();
            Static_IP_Details = new StaticIP();
            MpLA_Coil_Parameters = new MPLA_Coil_Parameters();
            Open_Air_Parameters = new OpenAirParameters();
            DisplayColor = new Dictionary<AppType, SysDetailsVSBoard.DisplayColor_Data>();
            DebugLogger.Instance.Create(logFilePath, logFileName);
            irms_Coefficients = new Irms_Coefficients();
            mPP_LicenseUpdate = new MPP_LicenseUpdate();
            mPP_EquipmentRunning = new MPP_EquipmentRunningTime();
            matedQ_Coefficients = new MatedQ_Coefficients();
            mPLA2_Coefficients = new MPLA2_Coefficients();
        }

        /// <summary>
        ///  This method is used to decode the block address inside the data stored in F-RAM based on the decoded datas in the block address
        ///  Considering the start param as where we begin decoding the data , ie the start address of the data block
        ///  And blockEnd as where we end the decoding of the data block , ie the last address of the data block
        /// </summary>
        ///  <param name="start">
        ///  Returns True/False based on value validation
        ///  </param>
        /// <param name="blockEnd"></param>
        /// <returns>
        /// Returns True/False as the status of calling the other method
        /// </returns>
        /// 

        private bool DecodeBlock(int start, ref int blockEnd)
        {
            // Returns true when the block at the current marker was recognised and its trailing
            // 0x3b checks passed. On a parse exception the value already held is returned, and the
            // exception is only logged.
            bool isDecoded = true;
            try
            {
                if (start > mFramData.RawData.Count)
                    isDecoded = false;
                // Initializing the block as NONE as part of intialization
                FRAM_Blocks blockAddr = FRAM_Blocks.NONE;

                bool b_found = false; // To check whether the end of the data stream has been found
                // This while loop is for finding the end of the calibration data beacuse after the end of the calibration data there are 
                // Some ETH Settings that has 0x0A 0x0A written to verify the ethernet are correct.
                while (!b_found && (start < mFramData.RawData.Count - 1))
                {
                    if (mFramData.RawData[start + 1] == EOT_CHAR && start + 2 < mFramData.RawData.Count && mFramData.RawData[start + 2] == EOT_CHAR) // End of the Block Also 0x0A 0x0A
                    {
                        b_found = true;
                        mFramData.ReadOffset = start; // updating the mFramData.ReadOffset to get the updated mFramData.ReadOffset after Block has been decoded
                        /*
                            * Before chaging the name to Eth_settings, makinng sure if the current Eth setting is correct or not
                            * EOT CHAR is not just the sign to the end but can be a data as well(0A0A)
                        */
                        if (start >= 3 && mFramData.RawData[start - 1] == END_OF_DATA_CHAR && mFramData.RawData[start - 2] == END_OF_DATA_CHAR && mFramData.RawData[start - 3] == END_OF_DATA_CHAR)
                        {
                            int startNumber = mFramData.Get2ByteInt();

                            if (startNumber != (SYS_STX_CHAR_1 << 8 | SYS_STX_CHAR_2))
                            {
                                return false;
                            }
                            else
                            {
                                int dataLen = mFramData.Get2ByteInt();
                            }
                        }
                    }
                    else
                    {
                        start++;
                    }
                }
                // No marker before the end of the buffer: the offset is parked there so the outer
                // loop's "offset < Count - 1" test ends the load.
                if (!b_found)
                {
                    mFramData.ReadOffset = start;
                    return false;
                }

                // The block header is the 0x0A0A marker, a one-byte block id and a two-byte
                // length.
                int startChar = mFramData.Get2ByteInt();

                if (startChar != (SYS_STX_CHAR_1 << 8 | SYS_STX_CHAR_2))
                    return false;

                blockAddr = (FRAM_Blocks)mFramData.Get1ByteInt(); // Decoding teh block address that was written while storing the data in to F-RAM

                int blockLen = mFramData.Get2ByteInt(); // Decoding the length of the data present in the Decoding block address 

                // Totalcount holds the offset right after the header. Each case copies it into
                // BlockCheck, so RawData[BlockCheck + n] checks a byte at a fixed distance from
                // the block start.
                Totalcount = mFramData.ReadOffset;

                int blockDataEnd;  // To decode the last character that has been written as end of the data

                // blockDataEnd is the stored block length counted from the current offset, minus
                // 2. For example, with length 30 and offset 100, index 128 is the expected end
                // byte.
                blockDataEnd = blockLen + mFramData.ReadOffset - 2;

                if (mFramData.RawData[blockDataEnd] == END_OF_DATA_CHAR)
                {
                }
                else
                {
                }

                isDecoded = false;  // Decoded flag ot indicate if the decode has been successful in the below switch loop
                bool tempDecoded;
                bool threeBithreshold;
                switch (blockAddr)
                {
                    case FRAM_Blocks.NONE:
                        isDecoded = false;
                        // An unknown or zero block id pushes blockEnd to the end of the buffer and
                        // reports failure.
                        blockEnd = mFramData.RawData.Count; // End of the Decoded element should be equal to the end of the Data
                        break;
                    case FRAM_Blocks.SYSTEM_DETAILS:
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;
                        // blockEnd holds the end of the previous block, so this only requires that
                        // the buffer extends past it.
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            // Field order and widths must match the device layout byte for byte.
                            // Moving or resizing a read shifts every later field and the 0x3b
                            // checks.
                            FRAMRev = mFramData.Get1ByteInt();
                            m_SysData.SysSerialNumber = mFramData.Get2ByteInt();
                            m_SysData.IDN = mFramData.GetString(50);
                            m_SysData.SOM_SerialNumber = mFramData.Get2ByteInt();
                            m_SysData.SOM_Revision = mFramData.Get1ByteInt();
                            m_SysData.VendorSpecificBoard_SerialNumber = mFramData.Get2ByteInt();
                            m_SysData.VendorSpecificBoard_Revision = mFramData.Get1ByteInt();
                            m_SysData.PPS_ELOAD_SerialNumber = mFramData.Get2ByteInt();
                            m_SysData.PPS_ELOAD_Revision = mFramData.Get1ByteInt();
                            m_SysData.ADC_SerialNumber = mFramData.Get2ByteInt();
                            m_SysData.ADC_Revision = mFramData.Get1ByteInt();
                            m_SysData.Frontend_TPR_SerialNumber = mFramData.Get2ByteInt();
                            m_SysData.Frontend_TPR_Revision = mFramData.Get1ByteInt();
                            m_SysData.Frontend_TPT_SerialNumber = mFramData.Get2ByteInt();
                            m_SysData.Frontend_TPT_Revision = mFramData.Get1ByteInt();

                            //License Block Start
                            m_SysData.License = mFramData.Get2ByteInt();
                            // Offsets of license fields are recorded here so other code can
                            // address those bytes in the raw image. Each index is the offset after
                            // the first byte of the field was read.
                            LicenseIndex = mFramData.ReadOffset;
                            m_SysData.Usage = mFramData.Get2ByteInt();
                            //License Block End
                            if ((mFramData.RawData[mFramData.BlockCheck + 1] == END_OF_DATA_CHAR) && (mFramData.RawData[mFramData.ReadOffset + 1] == END_OF_DATA_CHAR))
                            {
                                mFramData.ReadOffset++;
                                blockEnd = mFramData.ReadOffset;
                                isDecoded = true;
                            }
                            else
                            {
                                HelperModule.Debug("Incorrect data read from FRAM_Blocks.SYSTEM_DETAILS");
                                isDecoded = false;
                            }
                        }
                        else isDecoded = false;
                        break;
                    case FRAM_Blocks.MANUFACTURING_DETAILS:
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            int month = mFramData.Get1ByteInt();
                            int year = mFramData.Get2ByteInt();
                            // The day is fixed at 1 because only month and year are stored. An
                            // out-of-range month or year throws here, and the outer catch turns
                            // that into a failed decode.
                            m_SysData.Manufacturing_Date = new DateTime(year, month, 1);
                            m_SysData.MfrLocation = (ManufacturingLocation)mFramData.Get1ByteInt();
                            if (mFramData.RawData[mFramData.ReadOffset + 1] == END_OF_DATA_CHAR)
                            {
                                mFramData.ReadOffset++;
                                blockEnd = mFramData.ReadOffset;
                                isDecoded = true;
                            }
                            else
                            {
                                HelperModule.Debug("Incorrect data read from FRAM_Blocks.MANUFACTURING_DETAILS");
                                isDecoded = false;
                            }
                        }
                        else
                        {
                            isDecoded = false;
                        }
                        break;
                    case FRAM_Blocks.CALIBRATION_DETAILS:
                        blockEnd = 92; // Hard Coded 92 because the Location of CalDetails block is always 90. + 2 bytes used for calculating the location will account for 92. since dataEnd is the end of the data in F-RAM and it can have junk values at the end, hence assigning 92.
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            int day = mFramData.Get1ByteInt();
                            int month = mFramData.Get1ByteInt();
                            int year = mFramData.Get2ByteInt();
                            // The day, month and year must form a real date. A blank or erased
                            // area such as zeros throws and fails the block.
                            m_SysData.Calibration_Date = new DateTime(year, month, day);
                            day = mFramData.Get1ByteInt();
                            month = mFramData.Get1ByteInt();
                            year = mFramData.Get2ByteInt();
                            m_SysData.Calibration_Due = new DateTime(year, month, day);
                            m_SysData.NAME = mFramData.GetString(20);
                            if ((mFramData.RawData[mFramData.BlockCheck + 1] == END_OF_DATA_CHAR) && (mFramData.RawData[mFramData.ReadOffset + 1] == END_OF_DATA_CHAR))
                            {
                                mFramData.ReadOffset++;
                                blockEnd = mFramData.ReadOffset;
                                isDecoded = true;
                            }
                            else
                            {
                                HelperModule.Debug("Incorrect data read from FRAM_Blocks.CALIBRATION_DETAILS");
                                isDecoded = false;
                            }
                        }
                        else isDecoded = false;
                        break;
                    case FRAM_Blocks.ADC_BANK1_CALIBRATION:
                    case FRAM_Blocks.ADC_BANK2_CALIBRATION:
                    case FRAM_Blocks.ADC_BANK3_CALIBRATION:
                    case FRAM_Blocks.ADC_BANK4_CALIBRATION:
                    case FRAM_Blocks.TPT_MPLA_LOSS_AND_BPP_AC_CURRENT:
                        // A bank block holds several channel records back to back. Records are
                        // read until the next two bytes are 0x3b 0x3b or 0x0a 0x0a, or until a
                        // record fails. The block is then always reported as decoded.
                        tempDecoded = false;
                        isDecoded = false;
                        do
                        {
                            isDecoded = DecodeADCCalibrationData();
                            threeBithreshold = mFramData.RawData[mFramData.ReadOffset + 1] == END_OF_DATA_CHAR && mFramData.RawData[mFramData.ReadOffset + 2] == END_OF_DATA_CHAR;
                            bool twoBitthreshold = mFramData.RawData[mFramData.ReadOffset + 1] == EOT_CHAR && mFramData.RawData[mFramData.ReadOffset + 2] == EOT_CHAR;
                            if (threeBithreshold | twoBitthreshold)
                                tempDecoded = true;
                        } while (isDecoded && !tempDecoded);
                        blockEnd = mFramData.ReadOffset;
                        isDecoded = true;
                        break;
                    case FRAM_Blocks.ADC_BANK5_CALIBRATION:
                        tempDecoded = false;
                        isDecoded = false;
                        // The first byte of the frequency block is read only to advance the
                        // offset; its value is not used.
                        int temp = mFramData.Get1ByteInt();
                        int tempCount = 0;
                        bool isStopWhileLoop = false;
                        do
                        {
                            try
                            {
                                tempCount++;
                                isDecoded = DecodeFreqCalibrationData();
                                threeBithreshold = mFramData.RawData[mFramData.ReadOffset + 1] == END_OF_DATA_CHAR && mFramData.RawData[mFramData.ReadOffset + 2] == END_OF_DATA_CHAR;
                                bool twoBitthreshold = mFramData.RawData[mFramData.ReadOffset + 1] == EOT_CHAR && mFramData.RawData[mFramData.ReadOffset + 2] == EOT_CHAR;
                                if (threeBithreshold | twoBitthreshold)
                                    tempDecoded = true;
                            }
                            catch (Exception)
                            {
                                isStopWhileLoop = true;
                            }
                            if (isStopWhileLoop)
                            {
                                break;
                            }
                        } while (isDecoded && !tempDecoded);
                        blockEnd = mFramData.ReadOffset;
                        isDecoded = true;
                        break;
                    case FRAM_Blocks.TEMPORARY_LICENSE:
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            // The read order matters for the index properties below.
                            // LicEndDateIndex and LastRunDateIndex point at the end-day and
                            // last-run-day bytes.
                            m_SysData.NO_OF_POINTS = mFramData.Get1ByteInt();
                            m_SysData.TEMP_LICENSE = mFramData.Get2ByteInt();
                            m_SysData.License_Start_Date = mFramData.Get1ByteInt();
                            m_SysData.License_Start_Month = mFramData.Get1ByteInt();
                            m_SysData.License_Start_Year = mFramData.Get2ByteInt();

                            //License End block Start
                            m_SysData.License_End_Date = mFramData.Get1ByteInt();
                            LicEndDateIndex = mFramData.ReadOffset;
                            m_SysData.License_End_Month = mFramData.Get1ByteInt();
                            m_SysData.License_End_Year = mFramData.Get2ByteInt();
                            //License End block End

                            // Last Run Date and Time checking bloack start
                            m_SysData.License_LastRun_Date = mFramData.Get1ByteInt();
                            LastRunDateIndex = mFramData.ReadOffset;
                            m_SysData.License_LastRun_Month = mFramData.Get1ByteInt();
                            m_SysData.License_LastRun_Year = mFramData.Get2ByteInt();
                            // Last Run Date and Time checking bloack end

                            if ((mFramData.RawData[mFramData.BlockCheck + 1] == END_OF_DATA_CHAR) && (mFramData.RawData[mFramData.ReadOffset + 1] == END_OF_DATA_CHAR))
                            {
                                mFramData.ReadOffset++;
                                blockEnd = mFramData.ReadOffset;
                                isDecoded = true;
                            }
                            else
                            {
                                HelperModule.Debug("Incorrect data read from FRAM_Blocks.TEMPORARY_LICENSE");
                                isDecoded = false;
                            }
                        }
                        else isDecoded = false;
                        break;
                    case FRAM_Blocks.REWORK_INFORMATION:
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            ReworkInfoDetails.NO_OF_POINTS = mFramData.Get1ByteInt();
                            ReworkInfoDetails.VendorSpecificBoard_Rework1 = mFramData.Get1ByteInt();
                            ReworkInfoDetails.VendorSpecificBoard_Rework2 = mFramData.Get1ByteInt();
                            ReworkInfoDetails.VendorSpecificBoard_Rework3 = mFramData.Get1ByteInt();
                            ReworkInfoDetails.VendorSpecificBoard_Rework4 = mFramData.Get1ByteInt();
                            ReworkInfoDetails.SOMBoard_Rework1 = mFramData.Get1ByteInt();
                            ReworkInfoDetails.SOMBoard_Rework2 = mFramData.Get1ByteInt();
                            ReworkInfoDetails.EloadBoard_Rework1 = mFramData.Get1ByteInt();
                            ReworkInfoDetails.EloadBoard_Rework2 = mFramData.Get1ByteInt();
                            ReworkInfoDetails.EloadBoard_Rework3 = mFramData.Get1ByteInt();
                            ReworkInfoDetails.EloadBoard_Rework4 = mFramData.Get1ByteInt();

                            if ((mFramData.RawData[mFramData.BlockCheck + 1] == END_OF_DATA_CHAR) && (mFramData.RawData[mFramData.ReadOffset + 1] == END_OF_DATA_CHAR))
                            {
                                mFramData.ReadOffset++;
                                blockEnd = mFramData.ReadOffset;
                                isDecoded = true;
                            }
                            else
                            {
                                HelperModule.Debug("Incorrect data read from FRAM_Blocks.REWORK_INFORMATION");
                                isDecoded = false;
                            }
                        }
                        else isDecoded = false;
                        break;
                    case FRAM_Blocks.CABLE_IR_DROP_CALIBRATION:
                        // This block has no payload. Only its 0x3b terminator is expected.
                        if (mFramData.RawData[mFramData.ReadOffset + 1] == END_OF_DATA_CHAR)
                        {
                            mFramData.ReadOffset++;
                            isDecoded = true;
                        }
                        else
                            isDecoded = false;
                        blockEnd = mFramData.ReadOffset; // Assigning ReadOffset as blockEnd because cable ir drop cal bloack is not present in any of the application boards.
                        break;
                    case FRAM_Blocks.SOM_ETH_SETTINGS:
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;
                        // DecodeEthernetSettings steps over one byte after every entry itself.
                        // That is why the terminator is checked at ReadOffset rather than
                        // ReadOffset + 1, and no extra step follows.
                        DecodeEthernetSettings();
                        // Checking if the current Eth settings is correct after decode using 2 things
                        // 1. mFramData.BlockCheck Contains the data that indicates the end of the calibration data
                        // 2. mFramData.RawData[mFramData.ReadOffset] == END_OF_DATA_CHAR indicates that the current Eth setting is correct
                        if ((mFramData.RawData[mFramData.BlockCheck + 1] == END_OF_DATA_CHAR) && (mFramData.RawData[mFramData.ReadOffset] == END_OF_DATA_CHAR))
                        {
                            isDecoded = true;
                        }
                        else
                        {
                            HelperModule.Debug("Incorrect data read from FRAM_Blocks.SOM_ETH_SETTINGS");
                            isDecoded = false;
                        }
                        // blockEnd is not updated for this block, so the next block's size guard
                        // still compares against the previous block end.
                        break;
                    case FRAM_Blocks.PERMANENT_SYSTEM_SERIAL_NUMBER:
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;

                        if (mFramData.RawData.Count > blockEnd)
                        {
                            PermanentSysDetails.NO_OF_POINTS = mFramData.Get1ByteInt();
                            PermanentSysDetails.SOM_Board_Number = mFramData.Get2ByteInt();
                            PermanentSysDetails.SOM_Board_Revision = mFramData.Get1ByteInt();
                            PermanentSysDetails.VendorSpecificBoard_Number = mFramData.Get2ByteInt();
                            PermanentSysDetails.VendorSpecificBoard_Revision = mFramData.Get1ByteInt();
                            PermanentSysDetails.PPS_Eload_Number = mFramData.Get2ByteInt();
                            PermanentSysDetails.PPS_Eload_Revision = mFramData.Get1ByteInt();
                            PermanentSysDetails.ADC_Number = mFramData.Get2ByteInt();
                            PermanentSysDetails.ADC_Revision = mFramData.Get1ByteInt();
                            PermanentSysDetails.Frontend_TPR_Number = mFramData.Get2ByteInt();
                            PermanentSysDetails.Frontend_TPR_Revision = mFramData.Get1ByteInt();
                            PermanentSysDetails.Frontend_TPT_Number = mFramData.Get2ByteInt();
                            PermanentSysDetails.Frontend_TPT_Revision = mFramData.Get1ByteInt();

                            if ((mFramData.RawData[mFramData.BlockCheck + 1] == END_OF_DATA_CHAR) && (mFramData.RawData[mFramData.ReadOffset + 1] == END_OF_DATA_CHAR))
                            {
                                mFramData.ReadOffset++;
                                isDecoded = true;
                                blockEnd = mFramData.ReadOffset;
                            }
                            else
                            {
                                HelperModule.Debug("Incorrect data read from FRAM_Blocks.PERMANENT_SYSTEM_SERIAL_NUMBER");
                                isDecoded = false;
                            }
                        }
                        else isDecoded = false;

                        break;
                    case FRAM_Blocks.EQUIPMENT_RUNNING_TIME:
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;

                        if (mFramData.RawData.Count > blockEnd)
                        {
                            mPP_EquipmentRunning.Number_Of_Points = mFramData.Get1ByteInt();
                            mPP_EquipmentRunning.EQUIPMENT_ON_TIME_MIN = mFramData.GetNByte(4);
                            mPP_EquipmentRunning.EQUIPMENT_ON_CYCLES = mFramData.GetNByte(4);

                            mPP_EquipmentRunning.LAST_EQUIPMET_ON_DATE = mFramData.Get2ByteInt();
                            mPP_EquipmentRunning.LAST_EQUIPMET_ON_MONTH = mFramData.Get2ByteInt();
                            mPP_EquipmentRunning.LAST_EQUIPMET_ON_YEAR = mFramData.Get2ByteInt();
                            mPP_EquipmentRunning.LAST_EQUIPMET_ON_HOUR = mFramData.Get2ByteInt();
                            mPP_EquipmentRunning.LAST_EQUIPMET_ON_MIN = mFramData.Get2ByteInt();
                            mPP_EquipmentRunning.LAST_EQUIPMET_ON_SEC = mFramData.Get2ByteInt();

                            if ((mFramData.RawData[mFramData.BlockCheck + 1] == END_OF_DATA_CHAR) && (mFramData.RawData[mFramData.ReadOffset + 1] == END_OF_DATA_CHAR))
                            {
                                mFramData.ReadOffset++;
                                blockEnd = mFramData.ReadOffset;
                                isDecoded = true;
                            }
                            else
                            {
                                HelperModule.Debug("Incorrect data read from FRAM_Blocks.EQUIPMENT_RUNNING_TIME");
                                isDecoded = false;
                            }
                        }
                        else isDecoded = false;
                        break;
                    case FRAM_Blocks.EQUIPMENT_SEFTY_TEMPERATURE:
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            bool isLoopBroken;
                            do
                            {
                                isDecoded = EquipmentSeftyTemperature();
                                isLoopBroken = mFramData.RawData[mFramData.ReadOffset + 1] == EOT_CHAR && mFramData.RawData[mFramData.ReadOffset + 2] == EOT_CHAR;
                            } while (isDecoded && !isLoopBroken);
                            blockEnd = mFramData.ReadOffset;
                            isDecoded = true;
                        }
                        break;
                    case FRAM_Blocks.STATIC_IP_DETAILS:
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;

                        if (mFramData.RawData.Count > blockEnd)
                        {
                            Static_IP_Details.NO_OF_POINTS = mFramData.Get1ByteInt();
                            Static_IP_Details.StaticIP_Data1 = mFramData.Get1ByteInt();
                            Static_IP_Details.StaticIP_Data2 = mFramData.Get1ByteInt();
                            Static_IP_Details.StaticIP_Data3 = mFramData.Get1ByteInt();
                            Static_IP_Details.StaticIP_Data4 = mFramData.Get1ByteInt();
                            Static_IP_Details.Static_Gateway_Data1 = mFramData.Get1ByteInt();
                            Static_IP_Details.Static_Gateway_Data2 = mFramData.Get1ByteInt();
                            Static_IP_Details.Static_Gateway_Data3 = mFramData.Get1ByteInt();
                            Static_IP_Details.Static_Gateway_Data4 = mFramData.Get1ByteInt();
                            Static_IP_Details.StaticIP_RES1 = mFramData.Get1ByteInt();
                            Static_IP_Details.StaticIP_RES2 = mFramData.Get1ByteInt();
                            Static_IP_Details.StaticIP_RES3 = mFramData.Get1ByteInt();
                            Static_IP_Details.StaticIP_RES4 = mFramData.Get1ByteInt();

                            if ((mFramData.RawData[mFramData.BlockCheck + 1] == END_OF_DATA_CHAR) && (mFramData.RawData[mFramData.ReadOffset + 1] == END_OF_DATA_CHAR))
                            {
                                mFramData.ReadOffset++;
                                isDecoded = true;
                            }
                            else
                            {
                                HelperModule.Debug("Incorrect data read from FRAM_Blocks.STATIC_IP_DETAILS");
                                isDecoded = false;
                            }
                        }
                        else isDecoded = false;

                        // As with Ethernet settings, blockEnd keeps its previous value after this
                        // block.
                        break;
                    case FRAM_Blocks.MPLA_Coil_Parameter:
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;
                        DecodeMPLAandCoilParameters();
                        if ((mFramData.RawData[mFramData.BlockCheck + 1] == END_OF_DATA_CHAR) && (mFramData.RawData[mFramData.ReadOffset + 1] == END_OF_DATA_CHAR))
                        {
                            mFramData.ReadOffset++;
                            isDecoded = true;
                        }
                        else
                        {
                            HelperModule.Debug("Incorrect data read from FRAM_Blocks.MPLA_Coil_Parameter");
                            isDecoded = false;
                        }
                        break;
                    case FRAM_Blocks.OPEN_AIR_PARAMETERS:
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;
                        DecodeOpenAirParameter();
                        // The end-byte check sits 9 bytes past both the block start and the last
                        // field read, so 9 bytes after the decoded fields are skipped as part of
                        // the block.
                        if ((mFramData.RawData[mFramData.BlockCheck + 9] == END_OF_DATA_CHAR) && (mFramData.RawData[mFramData.ReadOffset + 9] == END_OF_DATA_CHAR))
                        {
                            mFramData.ReadOffset += 9;
                            isDecoded = true;
                        }
                        else
                        {
                            HelperModule.Debug("Incorrect data read from FRAM_Blocks.OPEN_AIR_PARAMETERS");
                            isDecoded = false;
                        }
                        break;
                    case FRAM_Blocks.DISPLAY_COLOR_FORMAT:
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;
                        if (mFramData.RawData.Count < blockEnd)
                        {
                            isDecoded = false;
                        }
                        else
                        {
                            // Exactly two app entries are read, each a one-byte app type plus
                            // three colour groups of 5 bytes (layout byte and two 2-byte values),
                            // so 16 bytes per entry.
                            for (int i = 0; i < 2; i++)
                            {
                                var appType = (AppType)mFramData.Get1ByteInt();
                                // Dictionary.Add throws if the same app type appears twice,
                                // including on a second load into the same instance. The outer
                                // catch then fails the block.
                                DisplayColor.Add(appType, new SysDetailsVSBoard.DisplayColor_Data(
                                    appType,
                                    new SysDetailsVSBoard.ColorValues(
                                        (DisplayColor_Layout)mFramData.Get1ByteInt(),
                                        mFramData.Get2ByteInt(),
                                        mFramData.Get2ByteInt()
                                        ),
                                    new SysDetailsVSBoard.ColorValues(
                                        (DisplayColor_Layout)mFramData.Get1ByteInt(),
                                        mFramData.Get2ByteInt(),
                                        mFramData.Get2ByteInt()
                                        ),
                                    new SysDetailsVSBoard.ColorValues(
                                        (DisplayColor_Layout)mFramData.Get1ByteInt(),
                                        mFramData.Get2ByteInt(),
                                        mFramData.Get2ByteInt()
                                        )));
                            }
                            // A further 20 bytes after the colour entries belong to the block and
                            // are skipped along with the 0x3b terminator.
                            if ((mFramData.RawData[mFramData.BlockCheck + 1 + 20] == END_OF_DATA_CHAR) && (mFramData.RawData[mFramData.ReadOffset + 1 + 20] == END_OF_DATA_CHAR))
                            {
                                mFramData.ReadOffset += 1 + 20;
                                isDecoded = true;
                            }
                            else
                            {
                                HelperModule.Debug("Incorrect data read from FRAM_Blocks.DISPLAY_COLOR_FORMAT");
                                isDecoded = false;
                            }
                        }
                        break;
                    case FRAM_Blocks.IRMS_COEFFICIENTS:
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;
                        if (mFramData.RawData.Count < blockEnd)
                        {
                            isDecoded = false;
                        }
                        else
                        {
                            irms_Coefficients.No_Of_Equation = mFramData.Get1ByteInt();
                            irms_Coefficients.No_Of_Coefficient = mFramData.Get1ByteInt();

                            // The number of records comes from the stored coefficient count. Each
                            // record is 1 + 1 + 8 + 1 + 1 + 8 = 20 bytes, and the 8-byte values
                            // are cast to int.
                            for (int i = 0; i < irms_Coefficients.No_Of_Coefficient; i++)
                            {
                                irms_Coefficients.Irms_Data.Add(new Irms_Coefficients_Data(
                                    mFramData.Get1ByteInt(),
                                    mFramData.Get1ByteInt(),
                                    (int)mFramData.GetNByte(8),
                                    mFramData.Get1ByteInt(),
                                    mFramData.Get1ByteInt(),
                                #pragma warning disable CS0618 // Type or member is obsolete
                                    (int)mFramData.GetNByte(8)));
                                #pragma warning restore CS0618 // Type or member is obsolete
                            }
                            // Updating the read Offset for the below validation
                            if ((mFramData.RawData[mFramData.BlockCheck + 1] == END_OF_DATA_CHAR) && (mFramData.RawData[mFramData.ReadOffset + 1] == END_OF_DATA_CHAR))
                            {
                                mFramData.ReadOffset++;
                                isDecoded = true;
                            }
                            else
                            {
                                HelperModule.Debug("Incorrect data read from FRAM_Blocks.IRMS_COEFFICIENTS");
                                isDecoded = false;
                            }
                        }
                        break;
                    case FRAM_Blocks.MPP_LicenseBlock_2:
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;
                        MPP_DecodeLicenseBlock();
                        // 34 bytes after the decoded license fields belong to the block. Both the
                        // start-relative and end-relative bytes at +34 must be 0x3b.
                        if ((mFramData.RawData[mFramData.BlockCheck + 34] == END_OF_DATA_CHAR) && (mFramData.RawData[mFramData.ReadOffset + 34] == END_OF_DATA_CHAR))
                        {
                            mFramData.ReadOffset += 34;
                            isDecoded = true;
                        }
                        else
                        {
                            HelperModule.Debug("Incorrect data read from FRAM_Blocks.MPP_LicenseBlock_2");
                            isDecoded = false;
                        }
                        break;
                    case FRAM_Blocks.MPLA2_Coefficients:
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;
                        MPP_MPLA2_CoefficientsBlock();
                        // 20 reserved bytes plus the terminator follow the coefficients, so the
                        // offset moves by 21.
                        if ((mFramData.RawData[mFramData.BlockCheck + 1 + 20] == END_OF_DATA_CHAR) && (mFramData.RawData[mFramData.ReadOffset + 1 + 20] == END_OF_DATA_CHAR))
                        {
                            mFramData.ReadOffset += 1 + 20;
                            isDecoded = true;
                        }
                        else
                        {
                            HelperModule.Debug("Incorrect data read from FRAM_Blocks.MPP_LicenseBlock_2");
                            isDecoded = false;
                        }
                        break;
                    case FRAM_Blocks.MatedQ_Coefficients:
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;
                        MPP_MatedQ_CoefficientsBlock();
                        if ((mFramData.RawData[mFramData.BlockCheck + 1 + 20] == END_OF_DATA_CHAR) && (mFramData.RawData[mFramData.ReadOffset + 1 + 20] == END_OF_DATA_CHAR))
                        {
                            mFramData.ReadOffset += 1 + 20;
                            isDecoded = true;
                        }
                        else
                        {
                            HelperModule.Debug("Incorrect data read from FRAM_Blocks.MPP_LicenseBlock_2");
                            isDecoded = false;
                        }
                        break;

                }
            }
            catch (Exception ex)
            {
                HelperModule.Debug("SystemData : DecodeBlock()" + ex);
            }
            return isDecoded;
        }
        /// <summary>
        /// Clear the Vector size section data and Write to FRAM
        /// </summary>
        /// <param name="g_FilePath"></param>
        /// <returns>returns the file write status</returns>
        public bool Clear(string g_FilePath = "")
        {
            string jsonString = "";

            try
            {
                // An empty path or a missing file returns false without touching the device.
                if (g_FilePath == "")
                    return false;

                if (!File.Exists(g_FilePath))
                    return false;

                // Read existing JSON data
                jsonString = File.ReadAllText(g_FilePath);
                // Deserialize JSON data into objects
                List<RowDataJson> dataItems = JsonConvert.DeserializeObject<List<RowDataJson>>(jsonString);

                #region System Details
                if (Systemdata == null)
                {
                    return false;
                }
                // Each row is matched on both ID and Offset. The same ID appears again in the
                // permanent serial section with different offsets, so the offset string must match
                // the layout file exactly.
                UpdateValue(dataItems, "FRAM_REV", FRAMRev, "9");
                UpdateValue(dataItems, "SYSTEM_SERIAL_NUMBER", Systemdata.SysSerialNumber, "10");
                UpdateValue(dataItems, "IDN", Systemdata.IDN, "12");
                UpdateValue(dataItems, "INDUSTRIAL_SOM_BOARD_NUMBER", Systemdata.SOM_SerialNumber, "62");
                UpdateValue(dataItems, "INDUSTRIAL_SOM_BOARD_REV", Systemdata.SOM_Revision, "64");
                UpdateValue(dataItems, "VENODR_SPECIFIC_BOARD_NUMBER", Systemdata.VendorSpecificBoard_SerialNumber, "65");
                UpdateValue(dataItems, "VENODR_SPECIFIC_BOARD_REVISION", Systemdata.VendorSpecificBoard_Revision, "67");
                UpdateValue(dataItems, "PPS_ELOAD_BOARD_NUMBER", Systemdata.PPS_ELOAD_SerialNumber, "68");
                UpdateValue(dataItems, "PPS_ELOAD_REVISION", Systemdata.PPS_ELOAD_Revision, "70");
                UpdateValue(dataItems, "ADC_BOARD_NUMBER", Systemdata.ADC_SerialNumber, "71");
                UpdateValue(dataItems, "ADC_BOARD_REVISION", Systemdata.ADC_Revision, "73");
                UpdateValue(dataItems, "FRONT_END_TPR_NUMBER", Systemdata.Frontend_TPR_SerialNumber, "74");
                UpdateValue(dataItems, "FRONT_END_TPR_REVISION", Systemdata.Frontend_TPR_Revision, "76");
                UpdateValue(dataItems, "FRONT_END_TPT_NUMBER", Systemdata.Frontend_TPT_SerialNumber, "77");
                UpdateValue(dataItems, "FRONT_END_TPT_REVISION", Systemdata.Frontend_TPT_Revision, "79");
                // The license field is written back as 0.
                UpdateValue(dataItems, "LICENSE", 0, "80");


                 UpdateValue(dataItems, "Manufacturing_month", Systemdata.Manufacturing_Date.Month, "90");
                UpdateValue(dataItems, "Manufacturing_year", Systemdata.Manufacturing_Date.Year, "91");
                UpdateValue(dataItems, "Location_of_Manufacturing", (int)Systemdata.MfrLocation, "93");

                UpdateValue(dataItems, "Calibration_Date", Systemdata.Calibration_Date.Day, "100");
                UpdateValue(dataItems, "Calibration_Month", Systemdata.Calibration_Date.Month, "101");
                UpdateValue(dataItems, "Calibration_Year", Systemdata.Calibration_Date.Year, "102");

                // The next calibration date is set to the day before the current date, so the
                // stored due date is already in the past after this write.
                DateTime nextYearDate = DateTime.Now.AddDays(-1);
                UpdateValue(dataItems, "Next_Calibration_Date", nextYearDate.Day, "104");
                UpdateValue(dataItems, "Next_Calibration_Month", nextYearDate.Month, "105");
                UpdateValue(dataItems, "Next_Calibration_Year", nextYearDate.Year, "106");

                UpdateValue(dataItems, "NAME", Systemdata.NAME, "108");
                #endregion


                #region Permanent Serial Number Calibration
                if (PermanentSysDetails == null)
                {
                    return false;
                }
                // These rows reuse the IDs of the system-detail rows above but carry offsets in
                // the permanent serial area.
                UpdateValue(dataItems, "INDUSTRIAL_SOM_BOARD_NUMBER", PermanentSysDetails.SOM_Board_Number, "1212");
                UpdateValue(dataItems, "INDUSTRIAL_SOM_BOARD_REV", PermanentSysDetails.SOM_Board_Revision, "1214");
                UpdateValue(dataItems, "VENODR_SPECIFIC_BOARD_NUMBER", PermanentSysDetails.VendorSpecificBoard_Number, "1215");
                UpdateValue(dataItems, "VENODR_SPECIFIC_BOARD_REVISION", PermanentSysDetails.VendorSpecificBoard_Revision, "1217");
                UpdateValue(dataItems, "PPS_ELOAD_BOARD_NUMBER", PermanentSysDetails.PPS_Eload_Number, "1218");
                UpdateValue(dataItems, "PPS_ELOAD_REVISION", PermanentSysDetails.PPS_Eload_Revision, "1220");
                UpdateValue(dataItems, "ADC_BOARD_NUMBER", PermanentSysDetails.ADC_Number, "1221");
                UpdateValue(dataItems, "ADC_BOARD_REVISION", PermanentSysDetails.ADC_Revision, "1223");
                UpdateValue(dataItems, "FRONT_END_TPR_NUMBER", PermanentSysDetails.Frontend_TPR_Number, "1224");
                UpdateValue(dataItems, "FRONT_END_TPR_REVISION", PermanentSysDetails.Frontend_TPR_Revision, "1226");
                UpdateValue(dataItems, "FRONT_END_TPT_NUMBER", PermanentSysDetails.Frontend_TPT_Number, "1227");
                UpdateValue(dataItems, "FRONT_END_TPT_REVISION", PermanentSysDetails.Frontend_TPT_Revision, "1229");
                #endregion

                // Serialize the objects back to JSON

                string updatedJsonString = JsonConvert.SerializeObject(dataItems, Formatting.Indented);
                JArray rawData = JArray.Parse(updatedJsonString);
                if (rawData != null)
                {
                    // Returns true only when the write reports success. Every other path,
                    // including any exception, returns false.
                    if (mFramData.Write(rawData.ToObject<List<RowDataJson>>()))
                        return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }
        /// <summary>
        /// Updates the first row whose ID and Offset both match. If no row matches, the list is
        /// left unchanged. A null value throws inside the try and is ignored.
        /// </summary>
        void UpdateValue(List<RowDataJson> dataItems, string id, object newValue, string offset = "")
        {
            try
            {
                var item = dataItems.Find(row => row.ID == id && row.Offset == offset);
                if (item != null)
                {
                    item.Value = newValue.ToString();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        ///  Initilizing the DictonaryList of adc calibration
        ///  This method is used to Decode Save Data according to F-RAM block address of the individual block addresses, Bank1, Bank2, Bank3, Bank4, Bank6
        ///  This is a variable called MemoryBankList of type Dictonary List that returns the banks
        ///  This Data has the channel to which we map the the data for ex. PositiveCurrent mapped to AC_CURRENT (We have AC_CURRENT_POS only because we have a negative channel in AC_CURRENT)
        ///  Along with that channel being the key this channel has a calibration dictonary that holds the Count and value
        /// </summary>
        /// <returns>
        /// Returns True/False as the status of adc calibration
        /// </returns>
        private bool DecodeADCCalibrationData()
        {
            bool isDecoded = true;
            // A stored bank number of 3 is remapped to bank 1. The values 1 and 3 therefore both
            // land in BANK1_CalData, and this method never fills BANK3_CalData.
            int adcBankCount1 = mFramData.Get1ByteInt();
            if (adcBankCount1 == 3)
            {
                adcBankCount1 = Tpr_Ttpt_Trc_2Byte_Coeff;
            }
            // This byte is the channel id, cast straight to the channel enum.
            int ChannelCount = mFramData.Get1ByteInt();   // the data 
            int dataCount = mFramData.Get1ByteInt();
            int unitType = mFramData.Get1ByteInt();


            ChannelCalibrationData cCalib_Data = new ChannelCalibrationData();
            try
            {
                // Assigning the channel enum representation to the calData read from the F-RAM
                cCalib_Data.Channel = (VSB_CalibrationChannels)ChannelCount;

                // Overriding the channel with its PositiveChannel if the channel is Negative
                VSB_CalibrationChannels negChannel = VSB_CalibrationChannels.None;
                // Records for a negative channel are stored under their positive channel, so both
                // halves share one dictionary entry.
                bool isnegChannel = IsNegativeChannel(cCalib_Data.Channel, ref negChannel);
                if (isnegChannel) cCalib_Data.Channel = negChannel;


                if (unitType == ADC_A_Count)
                {
                    cCalib_Data.Type = ADCDataType.ADC_Current_10mA_Step; // The type indicates what kind of measurment has been performed by the ADC
                }
                else if (unitType == ADC_V_Count)
                {
                    cCalib_Data.Type = ADCDataType.ADC_Voltgae_100mV_Step; // The type indicates what kind of measurment has been performed by the ADC
                }
                else
                {
                    cCalib_Data.Type = ADCDataType.NONE;
                }

                int temp_SwValue = 0;
                // Each point is a 2-byte value, used as the calibration key, followed by a 2-byte
                // ADC count. Counts on the AC channels pass through the sign conversion first.
                for (int i_calCount = mFramData.ReadOffset; i_calCount < mFramData.RawData.Count; i_calCount++)
                {
                    double multFactor = 0;

                    multFactor = mFramData.Get2ByteInt();

                    int adcCount = GetCountBasedOnChannel(cCalib_Data.Channel, mFramData.Get2ByteInt());

                    ChannelElement element = new ChannelElement(adcCount, 0, 0); // We add the calculated count into the ChannelElement DataStructure that holds the count and the value

                    // Real ADC is able to hold only 65535 and beyond that there is a wrapp around to 0 - 65535, since we divide the data into 4 Banks
                    // We have an instance where channel ADCCount is 65536 and there can be 4 banks 65536/4 can be 16384 for 4 cases.
                    // We use the logical ADC Count and still have a wrapp around for now. 

                    cCalib_Data.AddCalData(element, multFactor); // Storing the channel with its element to the ChannelElement Dictonary in class ChannelCalibrationData
                                                                 // to receive the value we use the count.

                    temp_SwValue++;
                    // The record ends only when the declared point count has been read and the
                    // next byte is 0x3b. If either condition fails, points keep being read as part
                    // of this record.
                    if ((mFramData.RawData[mFramData.ReadOffset + 1] == 0x3b) && (temp_SwValue == dataCount))
                    {
                        mFramData.ReadOffset++;
                        break;
                    }
                }

                // Slopes are computed once for every record as read, before any merge with an
                // existing channel.
                cCalib_Data.SlopCalculation(false);

                if (cCalib_Data.Channel != VSB_CalibrationChannels.None)
                {
                    switch (adcBankCount1) // checking from Calbank and assigning teh decoded data.
                    {
                        case 1:
                            // The first record for a channel wins. A later positive record for the
                            // same channel is dropped, and only a negative record is merged.
                            if (!BANK1_CalData.ContainsKey(cCalib_Data.Channel)) BANK1_CalData.Add(cCalib_Data.Channel, cCalib_Data);
                            else
                            {
                                //Merging AC1- adc data into AC1+
                                //Getting the ChannelCalibrationData Already store in AC1 channel
                                //Merging the slop,rm and cm with negative controll
                                //Updating in AC1 channel
                                if (isnegChannel)
                                {
                                    BANK1_CalData.TryGetValue(cCalib_Data.Channel, out ChannelCalibrationData existingData);
                                    // The keys of the negative record are negated, so the merged
                                    // table covers both signs. For example, key 500 becomes -500.
                                    // The slopes are then recalculated in negative mode before the
                                    // points are added to the existing entry.
                                    for (int i = 0; i < cCalib_Data.CalData.Count; i++)
                                    {
                                        double key = -1 * (double)cCalib_Data.CalData.GetKey(i);
                                        ChannelElement element = (ChannelElement)cCalib_Data.CalData.GetByIndex(i);
                                        cCalib_Data.CalData.RemoveAt(i);
                                        cCalib_Data.AddCalData(element, key);
                                    }
                                    cCalib_Data.SlopCalculation(true);
                                    for (int i = 0; i < cCalib_Data.CalData.Count; i++)
                                    {
                                        double key = (double)cCalib_Data.CalData.GetKey(i);
                                        ChannelElement element = (ChannelElement)cCalib_Data.CalData.GetByIndex(i);
                                        existingData.AddCalData(element, key);
                                    }
                                }
                            }
                            break;
                        case 2:
                            if (!BANK2_CalData.ContainsKey(cCalib_Data.Channel)) BANK2_CalData.Add(cCalib_Data.Channel, cCalib_Data);
                            else
                            {
                                //Merging AC1- adc data into AC1+
                                //Getting the ChannelCalibrationData Already store in AC1 channel
                                //Merging the slop,rm and cm with negative control
                                //Updating in AC1 channel
                                if (isnegChannel)
                                {
                                    BANK2_CalData.TryGetValue(cCalib_Data.Channel, out ChannelCalibrationData existingData);
                                    for (int i = 0; i < cCalib_Data.CalData.Count; i++)
                                    {
                                        double key = -1 * (double)cCalib_Data.CalData.GetKey(i);
                                        ChannelElement element = (ChannelElement)cCalib_Data.CalData.GetByIndex(i);
                                        cCalib_Data.CalData.RemoveAt(i);
                                        cCalib_Data.AddCalData(element, key);
                                    }
                                    cCalib_Data.SlopCalculation(true);
                                    for (int i = 0; i < cCalib_Data.CalData.Count; i++)
                                    {
                                        double key = (double)cCalib_Data.CalData.GetKey(i);
                                        ChannelElement element = (ChannelElement)cCalib_Data.CalData.GetByIndex(i);
                                        existingData.AddCalData(element, key);
                                    }
                                }
                            }
                            break;
                        case 3:
                            // Bank 3 and bank 4 keep only the first record per channel and do no
                            // negative merge.
                            if (!BANK3_CalData.ContainsKey(cCalib_Data.Channel)) BANK3_CalData.Add(cCalib_Data.Channel, cCalib_Data);
                            break;
                        case 4:
                            if (!BANK4_CalData.ContainsKey(cCalib_Data.Channel)) BANK4_CalData.Add(cCalib_Data.Channel, cCalib_Data);
                            break;
                        case 6:
                            if (!BANK6_CalData.ContainsKey(cCalib_Data.Channel))
                            {
                                BANK6_CalData.Add(cCalib_Data.Channel, cCalib_Data);
                            }
                            else
                            {
                                //Merging AC1- adc data into AC1+
                                //Getting the ChannelCalibrationData Already store in AC1 channel
                                //Merging the slop,rm and cm with negative controll
                                //Updating in AC1 channel
                                if (isnegChannel)
                                {
                                    BANK6_CalData.TryGetValue(cCalib_Data.Channel, out ChannelCalibrationData existingData);
                                    for (int i = 0; i < cCalib_Data.CalData.Count; i++)
                                    {
                                        double key = -1 * (double)cCalib_Data.CalData.GetKey(i);
                                        ChannelElement element = (ChannelElement)cCalib_Data.CalData.GetByIndex(i);
                                        cCalib_Data.CalData.RemoveAt(i);
                                        cCalib_Data.AddCalData(element, key);
                                    }
                                    cCalib_Data.SlopCalculation(true);
                                    for (int i = 0; i < cCalib_Data.CalData.Count; i++)
                                    {
                                        double key = (double)cCalib_Data.CalData.GetKey(i);
                                        ChannelElement element = (ChannelElement)cCalib_Data.CalData.GetByIndex(i);
                                        existingData.AddCalData(element, key);
                                    }
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                HelperModule.Debug("MPPSystemData : DecodeADCCalibrationData()" + ex);
            }
            return isDecoded;
        }
        /// <summary>
        ///  This method is used to Decode the frequency calibration data of the F-RAM block address ADC BANK5
        ///  and store it in BANK5_CalData by frequency channel
        /// </summary>
        /// <returns>
        /// Returns True/False as the status of frequency calibration
        /// </returns>
        private bool DecodeFreqCalibrationData()
        {
            bool isDecoded = true;
            int adcBank = mFramData.Get1ByteInt();   // the data 
            int Channel = mFramData.Get2ByteInt();   // the data 
            int dataCount = mFramData.Get1ByteInt();
            int unitType = mFramData.Get1ByteInt();


            FrequencyCalibrationData cCalib_Data = new FrequencyCalibrationData();
            try
            {
                cCalib_Data.FrqChannel = Channel;

                // Only the two known unit codes are accepted. Any other code returns false before
                // the points are read, which ends the bank-5 record loop.
                if (unitType == ADC_A_Count)
                {
                    cCalib_Data.Type = ADCDataType.ADC_Current_10mA_Step; // The type indicates what kind of measurment has been performed by the ADC
                }
                else if (unitType == ADC_V_Count)
                {
                    cCalib_Data.Type = ADCDataType.ADC_Voltgae_100mV_Step; // The type indicates what kind of measurment has been performed by the ADC
                }
                else
                {
                    cCalib_Data.Type = ADCDataType.NONE;
                    return false;
                }

                int temp_SwValue = 0;
                for (int i_calCount = mFramData.ReadOffset; i_calCount < mFramData.RawData.Count; i_calCount++)
                {
                    int freqByte = 4;
                    int LfVlByte = 8;
                    // Frequency is stored in millionths and the second value in billionths. For
                    // example, a raw frequency of 128000000 gives 128.0.
                    double frequency = (mFramData.GetNByte(freqByte) / 1000000d);
                    double lfvl = (mFramData.GetNByte(LfVlByte) / 1000000000d);

                    cCalib_Data.AddCalData(lfvl, frequency);

                    temp_SwValue++;
                    if ((mFramData.RawData[mFramData.ReadOffset + 1] == 0x3b) && (temp_SwValue == dataCount))
                    {
                        mFramData.ReadOffset++;
                        break;
                    }
                }

                // A channel of 0 is decoded to keep the offset in step, but it is not stored. Only
                // bank id 5 is stored, and the first record per channel wins.
                if (cCalib_Data.FrqChannel != 0)
                {
                    switch (adcBank) // checking from Calbank and assigning teh decoded data.
                    {
                        case Frequency_Val:
                            if (!BANK5_CalData.ContainsKey(cCalib_Data.FrqChannel)) BANK5_CalData.Add(cCalib_Data.FrqChannel, cCalib_Data);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                HelperModule.Debug("MPPSystemData : DecodeFreqCalibrationData()" + ex);
            }
            return isDecoded;
        }
        /// <summary>
        ///  This method is used to Decode Save Data according to F-RAM block address of the individual block addresses, ETHERNET SETTINGS
        ///  The same class of ModelSystemDetails is used to Store the Ethernet Setting Calibration Datas 
        /// </summary>
        /// <returns>
        /// Returns True/False as the status of ethernet setting calibration
        /// </returns>
        private bool DecodeEthernetSettings()
        {
            bool b = true;
            int numberOfPoints = mFramData.Get1ByteInt();   // the data 
            int ethernetSetting = mFramData.Get1ByteInt();   // the data 
            int ethernetSettingCount = mFramData.Get1ByteInt(); // Total Expected Ethernet Setting
            int ethernetSettingValidCount = mFramData.Get1ByteInt();  // Total Available Valid Ethernet Setting

            NumberOfPoints = numberOfPoints;
            EthernetSetting = ethernetSetting;
            EthernetSettingCount = ethernetSettingCount;
            EthernetSettingValidCount = ethernetSettingValidCount;
            // Totalcount is overwritten with the point count here. DecodeBlock has already copied
            // the header offset into BlockCheck before this call, so that order must be kept.
            Totalcount = numberOfPoints;

            // Each entry is a 1-byte id, a 1-byte minimum, a 2-byte maximum and a 2-byte default,
            // followed by one skipped byte. The loop ends only after the Address8 entry, and if
            // that id never appears it runs until a read fails.
            while (true)
            {
                EthernetSettingEnum addrSettingEnm = (EthernetSettingEnum)mFramData.Get1ByteInt();   // the data 
                int addrSettingMinValue = mFramData.Get1ByteInt();   // the data 
                int addrSettingMaxValue = mFramData.Get2ByteInt();
                int addrSettingDefValue = mFramData.Get2ByteInt();

                // Add throws on a repeated setting id, and also when the same instance loads the
                // data a second time.
                ETH_Setting_CalData.Add(addrSettingEnm, new SOM_ETH_Settings(addrSettingEnm, addrSettingMinValue, addrSettingMaxValue, addrSettingDefValue));

                mFramData.ReadOffset++;

                if (addrSettingEnm == EthernetSettingEnum.Address8)
                    break;
            }


            return b;
        }
        /// <summary>
        /// This method is used to Decode the over temperature channel data of the F-RAM block address EQUIPMENT SAFETY TEMPERATURE
        /// and store it in EquipmentSaftyTemperature by channel index
        /// </summary>
        /// <returns>
        /// Returns True as the status of the decode
        /// </returns>
        private bool EquipmentSeftyTemperature()
        {
            OvtChannelData data = new OvtChannelData();
            data.ChannelIndex = mFramData.Get1ByteInt();
            data.No_Of_Points = mFramData.Get1ByteInt();
            // temp_point counts payload bytes: 5 for the header fields, then 15 per record. For
            // example, No_Of_Points = 20 stops after one record and 35 stops after two. The record
            // ends only when this count equals No_Of_Points and the next byte is 0x3b.
            int temp_point = 0;
            data.Limit = mFramData.Get2ByteInt();
            temp_point += 2;
            data.Count = mFramData.Get2ByteInt();
            temp_point += 2;
            data.TrackingIndex = mFramData.Get1ByteInt();
            temp_point += 1;
            for (int i_calCount = mFramData.ReadOffset; i_calCount < mFramData.RawData.Count; i_calCount++)
            {
                int ref2V5 = mFramData.Get1ByteInt();
                int ref2V5_OffSet = mFramData.Get2ByteInt();
                int ref2V5_Slope = mFramData.Get2ByteInt();
                int refTemp = mFramData.Get2ByteInt();
                int adcTemp = mFramData.Get2ByteInt();
                int adcTempOffset = mFramData.Get2ByteInt();
                int adcTempSlope = mFramData.Get2ByteInt();
                int extraParameter = mFramData.Get2ByteInt();
                temp_point += 15;
                OvtData ovt = new OvtData(ref2V5, ref2V5_OffSet, ref2V5_Slope, refTemp, adcTemp, adcTempOffset, adcTempSlope, extraParameter);
                data.OvtDataList.Add(ovt);
                if ((mFramData.RawData[mFramData.ReadOffset + 1] == 0x3b) && (temp_point == (data.No_Of_Points)))
                {
                    mFramData.ReadOffset++;
                    break;
                }
            }


            // The first record for a channel index is kept, and later ones are read and discarded.
            if (!EquipmentSaftyTemperature.ContainsKey(data.ChannelIndex))
            {
                EquipmentSaftyTemperature.Add(data.ChannelIndex, data);
            }

            return true;
        }
        private bool DecodeMPLAandCoilParameters()
        {
            MpLA_Coil_Parameters.NO_OF_POINTS = mFramData.Get1ByteInt();
            MpLA_Coil_Parameters.MPP_TPR_SN = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.MPP_TPT_SN = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.MATED_LRX_00 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.MATED_LTX_00 = mFramData.Get2ByteInt();

            MpLA_Coil_Parameters.MATED_RAC_RX_00 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.MATED_RAC_TX_00 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.MATED_KI_00 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.MATED_KR_00 = mFramData.Get2ByteInt();

            MpLA_Coil_Parameters.MATED_LRX_22 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.MATED_LTX_22 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.MATED_RAC_RX_22 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.MATED_RAC_TX_22 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.MATED_KI_22 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.MATED_KR_22 = mFramData.Get2ByteInt();

            MpLA_Coil_Parameters.TPR_MCOIL_MPLA1 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPR_MCOIL_MPLA2 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPR_MCOIL_MPLA3 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPR_MCOIL_MPLA4 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPR_RCOIL_AIRRX_MPLA1 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPR_RCOIL_AIRRX_MPLA2 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPR_RCOIL_AIRRX_MPLA3 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPR_RCOIL_AIRRX_MPLA4 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPR_RRX_CIRCUIT_LOSS_MPLA1 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPR_RRX_CIRCUIT_LOSS_MPLA2 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPR_RRX_CIRCUIT_LOSS_MPLA3 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPR_RRX_CIRCUIT_LOSS_MPLA4 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPR_GCOIl_TX_MPLA1 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPR_GCOIl_TX_MPLA2 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPR_GCOIl_TX_MPLA3 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPR_GCOIl_TX_MPLA4 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPR_ALPHA_FM_MPLA1 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPR_ALPHA_FM_MPLA2 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPR_ALPHA_FM_MPLA3 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPR_ALPHA_FM_MPLA4 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPR_ALPHA_FM_DC_MPLA1 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPR_ALPHA_FM_DC_MPLA2 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPR_ALPHA_FM_DC_MPLA3 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPR_ALPHA_FM_DC_MPLA4 = mFramData.Get2ByteInt();

            MpLA_Coil_Parameters.TPT_BCOIL_MPLA1 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPT_BCOIL_MPLA2 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPT_BCOIL_MPLA3 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPT_BCOIL_MPLA4 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPT_RCOIL_TX_MPLA1 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPT_RCOIL_TX_MPLA2 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPT_RCOIL_TX_MPLA3 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPT_RCOIL_TX_MPLA4 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPT_GFM_MPLA1 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPT_GFM_MPLA2 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPT_GFM_MPLA3 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPT_GFM_MPLA4 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPT_GFM_DC_MPLA1 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPT_GFM_DC_MPLA2 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPT_GFM_DC_MPLA3 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPT_GFM_DC_MPLA4 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPT_RTX_CIRCUIT_LOSS_MPLA1 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPT_RTX_CIRCUIT_LOSS_MPLA2 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPT_RTX_CIRCUIT_LOSS_MPLA3 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPT_RTX_CIRCUIT_LOSS_MPLA4 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPT_GCOIL_RX_MPLA1 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPT_GCOIL_RX_MPLA2 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPT_GCOIL_RX_MPLA3 = mFramData.Get2ByteInt();
            MpLA_Coil_Parameters.TPT_GCOIL_RX_MPLA4 = mFramData.Get2ByteInt();
            return true;
        }

        private void EnsureChannelSlopesBeforeDecode(ChannelCalibrationData data)
        {
            // A null entry is tolerated. Slopes are recalculated before every decode so that
            // tables changed by a merge are up to date.
            data?.RecalculateSlopesForDecode();
        }

        /// <summary>
        ///  This method is used to decode the Value of ADC Count 
        ///  It takes the passed value and checks if its not any negative count. if its negative then sends the corresponding positive count
        /// </summary>
        /// <param name="channel"></param>
        /// <returns>
        /// Returns the analogue value of a channel for the Passed ADC Count
        /// </returns>
        private double DecodeADC(VSB_CalibrationChannels channel, int sampleValue)
        {
            try
            {
                IsNegativeChannel(channel, ref channel);
                foreach (var dict in MemoryBankList)
                {
                    if (dict.ContainsKey(channel))
                    {
                        dict.TryGetValue(channel, out ChannelCalibrationData data);
                        EnsureChannelSlopesBeforeDecode(data);
                        // For the DC current channels, a set rework bit switches to the amps
                        // decode. The bits are read from the rework block, so that block must be
                        // decoded before values are converted.
                        if ((channel == VSB_CalibrationChannels.DC_Current_TPR && GetReqorkBit(ReworkBit.DC_Current_TPR)) || (channel == VSB_CalibrationChannels.DC_Current_TPT && GetReqorkBit(ReworkBit.DC_Current_TPT)))
                        {
                            return data.Decode_DC_AC_Current_ADC_Value_Amps(sampleValue);
                        }
                        else
                        {
                            return data.DecodeADC(sampleValue);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HelperModule.Debug(MethodInfo.GetCurrentMethod().Name, ex);
            }
            // NaN means no bank holds the channel or the decode threw. The int-returning
            // conversions return 0 in the same situations.
            return double.NaN;
        }
        /// <summary>
        /// This method is used to decode the Value of ADC Count 
        /// It takes the passed value and checks if its not any negative count. if its negative then sends the corresponding positive count
        /// </summary>
        /// <param name="channel"></param>
        /// <returns>
        /// Returns the analogue value of a channel for the Passed ADC Count
        /// </returns>
        private double DecodeADC(VSB_CalibrationChannels channel, int sampleValue,
            List<Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>> memoryBankList, byte reqorkBitVlaue)
        {
            try
            {

                IsNegativeChannel(channel, ref channel);
                foreach (var dict in memoryBankList)
                {
                    if (dict.ContainsKey(channel))
                    {
                        dict.TryGetValue(channel, out ChannelCalibrationData data);
                        EnsureChannelSlopesBeforeDecode(data);
                        // In this overload the caller passes the rework flag directly. Only the
                        // value 1 selects the amps decode.
                        if ((channel == VSB_CalibrationChannels.DC_Current_TPR || channel == VSB_CalibrationChannels.DC_Current_TPT) && reqorkBitVlaue == 1)
                        {
                            return data.Decode_DC_AC_Current_ADC_Value_Amps(sampleValue);
                        }
                        else
                        {
                            double coilCurrentVal = data.DecodeADC(sampleValue);
                            // This channel is scaled by 4.016 after decoding. For example, a
                            // decoded 100 becomes 401.6.
                            if (channel == VSB_CalibrationChannels.AC_Current_BPP_DC_Mode_TPT)
                            {
                                coilCurrentVal = coilCurrentVal * MULTI_FACTOR;
                            }
                            return coilCurrentVal;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HelperModule.Debug(MethodInfo.GetCurrentMethod().Name, ex);
            }
            return double.NaN;
        }
        /// <summary>
        /// This method is used to decode the coil voltage Value of ADC Count 
        /// </summary>
        /// <param name="channel"></param>
        /// <returns>
        /// Returns the analogue value of a channel for the Passed ADC Count
        /// </returns>
        private double Decode_ADC_CoilVoltage(VSB_CalibrationChannels channel, int sampleValue)
        {
            try
            {
                // The coil-voltage decode does not map negative channels, so a negative channel id
                // must already be the one stored in a bank.
                foreach (var dict in MemoryBankList)
                {
                    if (dict.ContainsKey(channel))
                    {
                        dict.TryGetValue(channel, out ChannelCalibrationData data);
                        EnsureChannelSlopesBeforeDecode(data);
                        return data.DecodeADC_CoilVoltage(sampleValue);
                    }
                }
            }
            catch (Exception ex)
            {
                HelperModule.Debug(MethodInfo.GetCurrentMethod().Name, ex);
            }
            return double.NaN;
        }

        /// <summary>
        /// This method is used to decode the coil voltage Value of ADC Count from the passed memory banks
        /// </summary>
        /// <param name="channel"></param>
        /// <returns>
        /// Returns the analogue value of a channel for the Passed ADC Count
        /// </returns>
        private double Decode_ADC_CoilVoltage(VSB_CalibrationChannels channel, int sampleValue,
            List<Dictionary<VSB_CalibrationChannels, ChannelCalibrationData>> memoryBankList)
        {
            try
            {
                foreach (var dict in memoryBankList)
                {
                    if (dict.ContainsKey(channel))
                    {
                        dict.TryGetValue(channel, out ChannelCalibrationData data);
                        EnsureChannelSlopesBeforeDecode(data);
                        return data.DecodeADC_CoilVoltage(sampleValue);
                    }
                }
            }
            catch (Exception ex)
            {
                HelperModule.Debug(MethodInfo.GetCurrentMethod().Name, ex);
            }
            return double.NaN;
        }


        /// <summary>
        ///  This method is used to decode the signed Count value for the AC channels, counts of 32768 and above are negative
        /// </summary>
        /// <param name="channel"></param>
        /// <returns>
        /// Returns the reduced ADC count
        /// </returns>
        private int GetCountBasedOnChannel(VSB_CalibrationChannels channel, int count)
        {
            // Only these AC channels are treated as signed 16-bit. Every other channel returns the
            // count unchanged.
            if (!(channel == VSB_CalibrationChannels.Coil_Voltage_TPR
                    || channel == VSB_CalibrationChannels.AC_Current_TPR
                    || channel == VSB_CalibrationChannels.VCTX_TPT
                    || channel == VSB_CalibrationChannels.AC_Current_TPT
                    || channel == VSB_CalibrationChannels.Coil_Voltage_TPT
                    || channel == VSB_CalibrationChannels.AC_Current_BPP_DC_Mode_TPT))
            {
                return count;
            }
            // If bit 15 is set, 65536 is subtracted. For example, 0xFFFF (65535) becomes -1,
            // 0x8000 becomes -32768, and 0x7FFF stays 32767.
            int checkValue = SIGN_BIT_CHECK_BIT & count;
            if (checkValue == SIGN_BIT_CHECK_BIT)
            {
                count = count - ADC_MAX_SAMPLE_COUNT_2_BYTE;
            }
            return count;


        }
        /// <summary>
        ///  This method is used to decode the Open Air parameters 
        /// </summary>
        /// <returns>
        /// Returns the Status of the Decode function
        /// </returns>
        private bool DecodeOpenAirParameter()
        {
            Open_Air_Parameters.No_Of_Points = mFramData.Get1ByteInt();
            Open_Air_Parameters.MPP_TPR_SN = mFramData.Get2ByteInt();
            Open_Air_Parameters.MPP_TPT_SN = mFramData.Get2ByteInt();
            Open_Air_Parameters.TX_OPEN_AIR_LTX = mFramData.Get2ByteInt();
            Open_Air_Parameters.TX_OPEN_AIR_RDC = mFramData.Get2ByteInt();
            Open_Air_Parameters.TX_OPEN_AIR_RAC = mFramData.Get2ByteInt();
            Open_Air_Parameters.TX_OPEN_AIR_Q = mFramData.Get2ByteInt();
            Open_Air_Parameters.RX_OPEN_AIR_LTX = mFramData.Get2ByteInt();
            Open_Air_Parameters.RX_OPEN_AIR_RDC = mFramData.Get2ByteInt();
            Open_Air_Parameters.RX_OPEN_AIR_RAC = mFramData.Get2ByteInt();
            Open_Air_Parameters.RX_OPEN_AIR_Q = mFramData.Get2ByteInt();
            Open_Air_Parameters.TX_OPEN_AIR_LTX_128K = mFramData.Get2ByteInt();
            Open_Air_Parameters.TX_OPEN_AIR_RDC_128K = mFramData.Get2ByteInt();
            Open_Air_Parameters.TX_OPEN_AIR_RAC_128K = mFramData.Get2ByteInt();
            Open_Air_Parameters.TX_OPEN_AIR_Q_128K = mFramData.Get2ByteInt();
            Open_Air_Parameters.RX_OPEN_AIR_LTX_128K = mFramData.Get2ByteInt();
            Open_Air_Parameters.RX_OPEN_AIR_RDC_128K = mFramData.Get2ByteInt();
            Open_Air_Parameters.RX_OPEN_AIR_RAC_128K = mFramData.Get2ByteInt();
            Open_Air_Parameters.RX_OPEN_AIR_Q_128K = mFramData.Get2ByteInt();
            Open_Air_Parameters.OPEN_AIR_Q1 = mFramData.Get2ByteInt();
            Open_Air_Parameters.OPEN_AIR_Q2 = mFramData.Get2ByteInt();
            Open_Air_Parameters.OPEN_AIR_Q3 = mFramData.Get2ByteInt();
            Open_Air_Parameters.OPEN_AIR_Q4 = mFramData.Get2ByteInt();            
            return true;
        }
        /// <summary>
        ///  This method is used to check if the passed channel is inverted channel such as AC Current TPR- AC Voltage TPR- etc 
        /// </summary>
        /// <param name="NegChannel"></param>
        /// <param name="PosChannel"></param>
        /// <returns>
        /// Returns True/False stating if the channel sent is the inverted channel. so if true, use isnested to negate the values
        /// </returns>
        private bool IsNegativeChannel(VSB_CalibrationChannels negChannel, ref VSB_CalibrationChannels posChannel)
        {
            // Maps each negative channel to its positive partner through the ref argument and
            // returns true. For any other channel the argument is left untouched and false is
            // returned.
            switch (negChannel)
            {
                case VSB_CalibrationChannels.None:
                    break;
                case VSB_CalibrationChannels.DC_Voltage_TPR:
                    break;
                case VSB_CalibrationChannels.DC_Current_TPR:
                    break;
                case VSB_CalibrationChannels.Coil_Voltage_TPR:
                    break;
                case VSB_CalibrationChannels.AC_Current_TPR:
                    break;
                case VSB_CalibrationChannels.DC_Voltage_TPT:
                    break;
                case VSB_CalibrationChannels.DC_Current_TPT:
                    break;
                case VSB_CalibrationChannels.VCTX_TPT:
                    break;
                case VSB_CalibrationChannels.AC_Current_TPT:
                    break;
                case VSB_CalibrationChannels.Coil_Voltage_TPT:
                    break;
                case VSB_CalibrationChannels.Eload_Leakage_Current:
                    break;
                case VSB_CalibrationChannels.AC1_Voltage_TPR:
                    posChannel = VSB_CalibrationChannels.Coil_Voltage_TPR;
                    return true;
                case VSB_CalibrationChannels.AC1_Current_Neg_TPR:
                    posChannel = VSB_CalibrationChannels.AC_Current_TPR;
                    return true;
                case VSB_CalibrationChannels.DC_Load_Mod1:
                    break;
                case VSB_CalibrationChannels.DC_Load_Mod2:
                    break;
                case VSB_CalibrationChannels.Coil_Voltage_Neg_TPT:
                    posChannel = VSB_CalibrationChannels.Coil_Voltage_TPT;
                    return true;
                case VSB_CalibrationChannels.AC_Current_Neg_TPT:
                    posChannel = VSB_CalibrationChannels.AC_Current_TPT;
                    return true;
                case VSB_CalibrationChannels.VCTX_Neg_TPT:
                    posChannel = VSB_CalibrationChannels.VCTX_TPT;
                    return true;
                case VSB_CalibrationChannels.AC_Current_Neg_BPP_DC_Mode_TPT:
                    posChannel = VSB_CalibrationChannels.AC_Current_BPP_DC_Mode_TPT;
                    return true;
            }
            return false;
        }
        /// <summary>
        ///  This method is used to Check if the Rework BAnk has been set for DC Current
        ///  While sending the input, verify if the bit position start from 0 to 7 for the needed parameters. Since the bit check is done in the function
        /// </summary>
        /// <param name="reworkTPR"></param>
        /// <returns>
        /// Returns True/False if the Rework Bit has been set
        /// </returns>
        private bool GetReqorkBit(ReworkBit reworkTPR)
        {
            try
            {
                // VendorSpecificBoard_Rework3 shifted by 3 bits for DC Current TPR, value 1 indicates that it should be handled
                if (reworkTPR == ReworkBit.DC_Current_TPR)
                {
                    // The shifted value must equal 1 exactly, so bit 3 must be set and bits 4 to 7
                    // clear. For example, 0x08 gives true but 0x18 gives 3, which is false.
                    return (ReworkInfoDetails.VendorSpecificBoard_Rework3 >> 3) == ReworkBitValue;
                }
                // VendorSpecificBoard_Rework2 shifted by 1 bit for DC Current TPT, value 1 indicates that it should be handled
                else if (reworkTPR == ReworkBit.DC_Current_TPT)
                {
                    // The same exact-match rule applies to bit 1. For example, 0x02 gives true,
                    // while 0x06 gives 3, which is false.
                    return (ReworkInfoDetails.VendorSpecificBoard_Rework2 >> 1) == ReworkBitValue;
                }
            }
            catch (Exception ex)
            {
                HelperModule.Debug("GetReqorkBit Error - ", ex);
            }
            return false;
        }
        private bool MPP_DecodeLicenseBlock()
        {
            try
            {
                mPP_LicenseUpdate.LICENSE_2 = mFramData.Get2ByteInt();
                mPP_LicenseUpdate.LICENSE_3 = mFramData.Get2ByteInt();
                mPP_LicenseUpdate.LICENSE_4 = mFramData.Get2ByteInt();
                mPP_LicenseUpdate.LICENSE_5 = mFramData.Get2ByteInt();
                mPP_LicenseUpdate.LICENSE_6 = mFramData.Get2ByteInt();
                mPP_LicenseUpdate.LICENSE_7 = mFramData.Get2ByteInt();
                mPP_LicenseUpdate.LICENSE_8 = mFramData.Get2ByteInt();
                mPP_LicenseUpdate.LICENSE_9 = mFramData.Get2ByteInt();
                mPP_LicenseUpdate.LICENSE_10 = mFramData.Get2ByteInt();
                mPP_LicenseUpdate.LICENSE_11 = mFramData.Get2ByteInt();
                mPP_LicenseUpdate.TEMP_LICENSE_2 = mFramData.Get2ByteInt();
                mPP_LicenseUpdate.TEMP_LICENSE_3 = mFramData.Get2ByteInt();
                mPP_LicenseUpdate.TEMP_LICENSE_4 = mFramData.Get2ByteInt();
                mPP_LicenseUpdate.TEMP_LICENSE_5 = mFramData.Get2ByteInt();
                mPP_LicenseUpdate.TEMP_LICENSE_6 = mFramData.Get2ByteInt();
                mPP_LicenseUpdate.TEMP_LICENSE_7 = mFramData.Get2ByteInt();
                mPP_LicenseUpdate.TEMP_LICENSE_8 = mFramData.Get2ByteInt();
                mPP_LicenseUpdate.TEMP_LICENSE_9 = mFramData.Get2ByteInt();
                mPP_LicenseUpdate.TEMP_LICENSE_10 = mFramData.Get2ByteInt();
                mPP_LicenseUpdate.TEMP_LICENSE_11 = mFramData.Get2ByteInt();
                mPP_LicenseUpdate.TEMP_LICENSE_Valid = mFramData.Get1ByteInt();

                //License Last checking Block start
                LicValidIndex = mFramData.ReadOffset;

                mPP_LicenseUpdate.License_LastRun_Hour = mFramData.Get2ByteInt();
                LastrunHourIndex = mFramData.ReadOffset;


                mPP_LicenseUpdate.License_LastRun_Minute = mFramData.Get2ByteInt();
                mPP_LicenseUpdate.License_LastRun_Second = mFramData.Get2ByteInt();

                //License Last checking Block End

            }
            catch (Exception ex)
            {
                HelperModule.Debug("Incorrect data read from FRAM_Blocks.MPP_LicenseUpdate - ", ex);

            }
            // Always returns true. A read failure is only logged, and the terminator check in
            // DecodeBlock decides whether the block is accepted.
            return true;
        }
        private bool MPP_MPLA2_CoefficientsBlock()
        {
            try
            {
                mPLA2_Coefficients.MPP_TPR_COIL_SN = mFramData.Get2ByteInt();
                mPLA2_Coefficients.MPP_TPT_COIL_SN = mFramData.Get2ByteInt();
                // The application mode chooses between two layouts of the same bytes. A device
                // image must be read in the mode it was written for, or every field after the
                // serial numbers is misassigned.
                if (HelperModule.AppMode == AppType.MPP_TPT)
                {
                    mPLA2_Coefficients.TPT_GBCOILRX_MPLA1 = mFramData.Get2ByteInt(); //TPT_GBCOility_Rx_MPLA1 - 0.4 * Cc * 2 * pi * 128KHz
                    mPLA2_Coefficients.TPT_GBCOILRX_MPLA2 = mFramData.Get2ByteInt(); //TPT_GBCOility_Rx_MPLA2 - 0.4 * Cc * 2 * pi * 128KHz
                    mPLA2_Coefficients.TPT_GALPHAFM_MPLA1 = mFramData.Get2ByteInt(); //TPT-GALPHAFM_MPLA1 = sqrt(KR) * Cc * 128KHz / pi
                    mPLA2_Coefficients.TPT_GALPHAFM_MPLA2 = mFramData.Get2ByteInt(); //TPT-GALPHAFM_MPLA2 = sqrt(KR) * Cc * 128KHz / pi
                    mPLA2_Coefficients.TPT_GALPHAFM_MPLA3 = mFramData.Get2ByteInt(); //TPT-GALPHAFM_MPLA3 = 1 + 0.4 * Cc * LRx * 256KHz / 1000
                    mPLA2_Coefficients.TPT_GALPHAFM_MPLA4 = mFramData.Get2ByteInt(); //TPT-GALPHAFM_MPLA4 = 1 + 0.4 * Cc * LRx * 256KHz / 1000
                    mPLA2_Coefficients.TPT_RTX_CIRCUIT_LOSS_MPLA1 = mFramData.Get2ByteInt(); //RRX_circuitloss_1- Series loss with MCR calibration coefficient
                    mPLA2_Coefficients.TPT_RTX_CIRCUIT_LOSS_MPLA2 = mFramData.Get2ByteInt(); //RRX_circuitloss_2 - Series loss with MCR calibration coefficient
                    mPLA2_Coefficients.TPT_RTX_CIRCUIT_LOSS_MPLA3 = mFramData.Get2ByteInt(); //RRX_circuitloss_3 - Series loss with MCR calibration coefficient
                    mPLA2_Coefficients.TPT_RTX_CIRCUIT_LOSS_MPLA4 = mFramData.Get2ByteInt(); //RRX_circuitloss_4- series loss with MCR calibration coefficient
                    mPLA2_Coefficients.TPT_RTX_CIRCUIT_LOSS_MPLA5 = mFramData.Get2ByteInt(); //GCOIL_Rx_1- 0.4 * Cc * 2 * pi * 128KHz
                    mPLA2_Coefficients.TPT_RTX_CIRCUIT_LOSS_MPLA6 = mFramData.Get2ByteInt(); //GCOIL_Rx_2 - 0.4 * Cc * 2 * pi * 128KHz
                    mPLA2_Coefficients.TPT_RTX_CIRCUIT_LOSS_MPLA7 = mFramData.Get2ByteInt(); //GCOIL_Rx_3- 0.4 * Cc * 2 * pi * 128KHz
                    mPLA2_Coefficients.TPT_RTX_CIRCUIT_LOSS_MPLA8 = mFramData.Get2ByteInt(); //GCOIL_Rx_4 - 0.4 * Cc * 2 * pi * 128KHz
                    mPLA2_Coefficients.TPT_GCOIL_RX_MPLA1 = mFramData.Get2ByteInt();
                    mPLA2_Coefficients.TPT_MPLA2_COEFF1 = mFramData.Get2ByteInt(); //TPR_MPLA2_Coeff_part1
                    mPLA2_Coefficients.TPT_MPLA2_COEFF2 = mFramData.Get2ByteInt(); //TPR_MPLA2_Coeff_part2
                    mPLA2_Coefficients.TPT_MPLA2_COEFF3 = mFramData.Get2ByteInt(); //TPR_MPLA2_Coeff_part3
                    mPLA2_Coefficients.TPT_MPLA2_COEFF4 = mFramData.Get2ByteInt(); //TPR_MPLA2_Coeff_part4
                    mPLA2_Coefficients.TPT_MPLA2_COEFF5 = mFramData.Get2ByteInt(); //TPR_MPLA2_Coeff_part5
                }
                else
                {
                    mPLA2_Coefficients.TPR_PARALLEL_CKTLOSS_MPLA1 = mFramData.Get2ByteInt(); //TPR_PARALLEL_CKTLOSS_MPLA1
                    mPLA2_Coefficients.TPR_PARALLEL_CKTLOSS_MPLA2 = mFramData.Get2ByteInt(); //TPR_PARALLEL_CKTLOSS_MPLA2
                    mPLA2_Coefficients.TPR_PARALLEL_CKTLOSS_MPLA3 = mFramData.Get2ByteInt(); //TPR_PARALLEL_CKTLOSS_MPLA3
                    mPLA2_Coefficients.TPR_PARALLEL_CKTLOSS_MPLA4 = mFramData.Get2ByteInt(); //TPR_PARALLEL_CKTLOSS_MPLA4
                    mPLA2_Coefficients.TPR_SYNC_ICLOSS_MPLA1 = mFramData.Get2ByteInt(); //TPR_SYNC_ICLOSS_MPLA1
                    mPLA2_Coefficients.TPR_SYNC_ICLOSS_MPLA2 = mFramData.Get2ByteInt(); //TPR_SYNC_ICLOSS_MPLA2
                    mPLA2_Coefficients.TPR_SYNC_ICLOSS_MPLA3 = mFramData.Get2ByteInt(); //TPR_SYNC_ICLOSS_MPLA3
                    mPLA2_Coefficients.TPR_SYNC_ICLOSS_MPLA4 = mFramData.Get2ByteInt(); //TPR_SYNC_ICLOSS_MPLA4
                    mPLA2_Coefficients.TPR_RRX_CIRCUIT_LOSS_MPLA1 = mFramData.Get2ByteInt(); //RRX_circuitloss_1
                    mPLA2_Coefficients.TPR_RRX_CIRCUIT_LOSS_MPLA2 = mFramData.Get2ByteInt(); //RRX_circuitloss_2
                    mPLA2_Coefficients.TPR_RRX_CIRCUIT_LOSS_MPLA3 = mFramData.Get2ByteInt(); //RRX_circuitloss_3
                    mPLA2_Coefficients.TPR_RRX_CIRCUIT_LOSS_MPLA4 = mFramData.Get2ByteInt(); //RRX_circuitloss_4
                    mPLA2_Coefficients.TPR_GCOIl_TX_MPLA1 = mFramData.Get2ByteInt(); //GCOIL_Tx_1 - 0.4 * Cc * 2 * pi * 128KHz
                    mPLA2_Coefficients.TPR_GCOIl_TX_MPLA2 = mFramData.Get2ByteInt(); //GCOIL_Tx_2 - 0.4 * Cc * 2 * pi * 128KHz
                    mPLA2_Coefficients.TPR_IALPHA_FM_MPLA1 = mFramData.Get2ByteInt();
                    mPLA2_Coefficients.TPR_IALPHA_FM_MPLA2 = mFramData.Get2ByteInt();
                    mPLA2_Coefficients.TPR_IALPHA_FM_MPLA3 = mFramData.Get2ByteInt();
                    // In this layout a TPT-named field sits between the third and fourth TPR
                    // values, and the read order follows the stored layout.
                    mPLA2_Coefficients.TPT_GBCOILRX_MPLA1 = mFramData.Get2ByteInt(); //TPT_GBCOility_Rx_MPLA1 - 0.4 * Cc * 2 * pi * 128KHz
                    mPLA2_Coefficients.TPR_IALPHA_FM_MPLA4 = mFramData.Get2ByteInt();
                    mPLA2_Coefficients.TPR_MPLA2_COEFF1 = mFramData.Get2ByteInt(); //TPR_MPLA2_Coeff_part1
                    mPLA2_Coefficients.TPR_MPLA2_COEFF2 = mFramData.Get2ByteInt(); //TPR_MPLA2_Coeff_part2
                    mPLA2_Coefficients.TPR_MPLA2_COEFF3 = mFramData.Get2ByteInt(); //TPR_MPLA2_Coeff_part3
                    mPLA2_Coefficients.TPR_MPLA2_COEFF4 = mFramData.Get2ByteInt(); //TPR_MPLA2_Coeff_part4
                    mPLA2_Coefficients.TPR_MPLA2_COEFF5 = mFramData.Get2ByteInt(); //TPR_MPLA2_Coeff_part5
                }
            }
            catch (Exception ex)
            {
                HelperModule.Debug("Incorrect data read from FRAM_Blocks.MPP_MPLA2_CoefficientsBlock - ", ex);
            }
            return true;
        }
        private bool MPP_MatedQ_CoefficientsBlock()
        {
            try
            {
                // The same mode switch applies here. The TPT layout reads 10 values and the TPR
                // layout reads 8, which changes where the 21-byte tail check lands.
                if (HelperModule.AppMode == AppType.MPP_TPT)
                {
                    matedQ_Coefficients.TPT_MATEDQ_A0 = mFramData.Get2ByteInt(); //TPT_MATEDQ_A0
                    matedQ_Coefficients.TPT_MATEDQ_A1 = mFramData.Get2ByteInt(); //TPT_MATEDQ_A1
                    matedQ_Coefficients.TPT_MATEDQ_DTX = mFramData.Get2ByteInt(); //TPT_MATEDQ_DTX
                    matedQ_Coefficients.TPT_MATEDQ_COEFF1 = mFramData.Get2ByteInt(); //TPT_MATEDQ_COEFF_PART1
                    matedQ_Coefficients.TPT_MATEDQ_COEFF2 = mFramData.Get2ByteInt(); //TPT_MATEDQ_COEFF_PART2
                    matedQ_Coefficients.TPT_MATEDQ_COEFF3 = mFramData.Get2ByteInt(); //TPT_MATEDQ_COEFF_PART3
                    matedQ_Coefficients.TPT_MATEDQ_N = mFramData.Get2ByteInt(); //TPT_MATEDQ_N  - To convert logarthmic to linear domain - pow(10, Derive q/10)
                    matedQ_Coefficients.TPT_MATEDQ_OPEN_AIR = mFramData.Get2ByteInt();
                    matedQ_Coefficients.TPT_MATEDQ_QFACT = mFramData.Get2ByteInt(); //TPT_MATEDQ_QFACT = (( GBF* Ltx * sq(Lrx) ) * w) / (Rdc + Rac)
                    matedQ_Coefficients.TPT_MATEDQ_FFACT = mFramData.Get2ByteInt(); //TPT_MATEDQ_FFACT = GBF = KI * KR
                }
                else
                {
                    matedQ_Coefficients.TPR_MATEDQ_G0 = mFramData.Get2ByteInt(); //TPR_MATEDQ_G0
                    matedQ_Coefficients.TPR_MATEDQ_G1 = mFramData.Get2ByteInt(); //TPR_MATEDQ_G1
                    matedQ_Coefficients.TPR_MATEDQ_D0 = mFramData.Get2ByteInt(); //TPR_MATEDQ_D0
                    matedQ_Coefficients.TPR_MATEDQ_COEFF1 = mFramData.Get2ByteInt(); //TPR_MATEDQ_COEFF_PART1
                    matedQ_Coefficients.TPR_MATEDQ_COEFF2 = mFramData.Get2ByteInt(); //TPR_MATEDQ_COEFF_PART2
                    matedQ_Coefficients.TPR_MATEDQ_COEFF3 = mFramData.Get2ByteInt(); //TPR_MATEDQ_COEFF_PART3
                    matedQ_Coefficients.TPR_MATEDQ_COEFF4 = mFramData.Get2ByteInt(); //TPR_MATEDQ_COEFF_PART4
                    matedQ_Coefficients.TPR_MATEDQ_COEFF5 = mFramData.Get2ByteInt(); //TPR_MATEDQ_COEFF_PART5
                }
            }
            catch (Exception ex)
            {
                HelperModule.Debug("Incorrect data read from FRAM_Blocks.MPP_LicenseUpdate - ", ex);
            }
            return true;
        }
        /// <summary>
        /// Bit 15 of a 16-bit count marks a negative value on the signed channels.
        /// </summary>
        const int SIGN_BIT_CHECK_BIT = 0x8000;
        private double MULTI_FACTOR = 4.016;
        const int SYS_STX_CHAR_1 = 0x0a;
        const int SYS_STX_CHAR_2 = 0x0a;
        /// <summary>
        /// The block marker and the start marker share the value 0x0a, so a data byte of 0x0a can
        /// look like a boundary.
        /// </summary>
        const int EOT_CHAR = 0x0a;
        const int END_OF_DATA_CHAR = 0x3b;
        const int ADC_MAX_SAMPLE_COUNT_2_BYTE = 65536;
        const int ADC_A_Count = 0x41;
        const int ADC_V_Count = 0x56;
        const int Tpr_Ttpt_Trc_2Byte_Coeff = 1;
        const int Frequency_Val = 5;
        const int ReworkBitValue = 1;
    }
}
