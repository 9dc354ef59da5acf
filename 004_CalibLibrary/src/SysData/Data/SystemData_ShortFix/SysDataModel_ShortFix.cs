/*
 * Loads a short-fix board's FRAM image through FramData and turns its tagged blocks into a
 * SysInfo_ShortFix record plus per-channel ADC calibration tables in BANK1_CalData.
 * LoadSysDataFromFRAM checks the header and then calls DecodeBlock until the data runs out.
 * DecodeBlock finds each block marker and fills fields; for ADC calibration blocks it calls
 * DecodeADCCalibrationData once per channel record. FramData.ReadOffset is the shared cursor,
 * treated as the last byte consumed, and negative-channel records are folded into their positive
 * channel's table.
 */
using CalibLibrary.Helper;
using CalibLibrary.SysData.Data.BaseClass;
using System;
using System.Collections.Generic;

namespace CalibLibrary.SysData.Data.SystemData_ShortFix
{
    public class SysDataModel_ShortFix
    {
        #region Private members
        /// <summary>
        /// Created only by the HardwareBoard constructor; the parameterless constructor leaves it
        /// null, so LoadSysDataFromFRAM needs an instance built with a board.
        /// </summary>
        private FramData mFramData;
        private readonly SysInfo_ShortFix m_SysData_ShortFix;
        /// <summary>
        /// Channels whose BANK1_CalData entry so far came only from a negative record; a later
        /// positive record for such a channel removes it from this set and merges with the stored
        /// points.
        /// </summary>
        private readonly HashSet<ShortFix_Calib_Channels> mNegOnlyChannels = new HashSet<ShortFix_Calib_Channels>();
        #endregion

        #region Public properties
        public bool IsDataProper { get; private set; } = false;
        public int FRAMRev { get; private set; } = 0;

        /// <summary>
        /// Holds BANK1_CalData itself as its only element, so entries added to BANK1_CalData are
        /// also visible through this list.
        /// </summary>
        public List<Dictionary<ShortFix_Calib_Channels, ChannelCalibrationData_ShortFix>> MemoryBankList { get; private set; }

        public Dictionary<ShortFix_Calib_Channels, ChannelCalibrationData_ShortFix> BANK1_CalData { get; private set; }
        public SysInfo_ShortFix Systemdata { get { return m_SysData_ShortFix; } }
        public int NumberOfPoints { get; private set; }
        public int Totalcount { get; set; }
        #endregion

        #region Constructor

        public SysDataModel_ShortFix(HardwareBoard hardwareBoard)
        {
            BANK1_CalData = new Dictionary<ShortFix_Calib_Channels, ChannelCalibrationData_ShortFix>();
            MemoryBankList = new List<Dictionary<ShortFix_Calib_Channels, ChannelCalibrationData_ShortFix>>()
            {
                BANK1_CalData,
            };
            m_SysData_ShortFix = new SysInfo_ShortFix();
            mFramData = new FramData(hardwareBoard);
        }
        public SysDataModel_ShortFix()
        {
            BANK1_CalData = new Dictionary<ShortFix_Calib_Channels, ChannelCalibrationData_ShortFix>();
            MemoryBankList = new List<Dictionary<ShortFix_Calib_Channels, ChannelCalibrationData_ShortFix>>()
            {
                BANK1_CalData,
            };
            m_SysData_ShortFix = new SysInfo_ShortFix();
        }
        #endregion

        #region Public Function
        public bool LoadSysDataFromFRAM()
        {
            // BANK1_CalData and mNegOnlyChannels are not cleared here, so on a second load the
            // first-record rule in DecodeADCCalibrationData meets the entries from the earlier
            // load.
            mFramData.RawData.Clear();
            mFramData.GetFRAMdata(false);
            // The cursor is set after the read, at -1, so the token comes from the first two
            // bytes; the header must be the token 2570 (two bytes of 10), then a length equal to
            // RawData.Count.
            mFramData.ReadOffset = -1;
            int Token = mFramData.Get2ByteInt();
            if (Token != 2570) return false;

            int RawDataLenth = mFramData.Get2ByteInt();

            if (RawDataLenth != mFramData.RawData.Count)
            {
                IsDataProper = false; return false;
            }
            IsDataProper = true;
            int start = 0;
            bool Isdatadecoded = false;
            bool anyDecoded = false;
            // Continues after failed blocks while the cursor is short of the last byte; start is
            // passed by reference as blockEnd and holds the end of the last decoded block.
            do
            {
                Isdatadecoded = DecodeBlock(mFramData.ReadOffset, ref start);
                anyDecoded |= Isdatadecoded;
            } while (Isdatadecoded || mFramData.ReadOffset < mFramData.RawData.Count - 1);
            return anyDecoded;
        }

        #endregion


        #region Private Function
        /// <summary>
        /// Returns true when a block's fields were read; here the trailing delimiter byte 59 is
        /// consumed when present, but its absence does not fail the block.
        /// </summary>
        private bool DecodeBlock(int start,ref int blockEnd)
        {
            bool ret = true;
            try
            {
                if (start > mFramData.RawData.Count) ret = false;
                ShortFix_FRAM_Blocks blockId = ShortFix_FRAM_Blocks.NONE;
                int bufferlength = mFramData.RawData.Count;
                bool IsDataDetected = false ;
                // Scans for two consecutive bytes of 10 after start; if none is found, ReadOffset
                // is not moved, so the token read below starts after the previous cursor position
                // and is checked like any other.
                do
                {
                    if (start + 2 < mFramData.RawData.Count && mFramData.RawData[start + 1] == 10 && mFramData.RawData[start + 2] == 10)
                    {
                        IsDataDetected = true;
                        mFramData.ReadOffset = start;
                    }
                    else
                    {
                        start++;
                    }
                } while (!IsDataDetected && start < mFramData.RawData.Count - 1);               
             
                int Token = mFramData.Get2ByteInt();
                if (Token != 2570) return false;


                int bufferLen = bufferlength;
                // The header after the token is a one-byte block id, then a two-byte length.
                blockId = (ShortFix_FRAM_Blocks)mFramData.Get1ByteInt();
                int Length = mFramData.Get2ByteInt();

                // Example: with the cursor at 45 and Length 20, EndOffset is 63.
                int EndOffset = Length + mFramData.ReadOffset -2;

                if (mFramData.RawData[EndOffset] == 59)
                {
                }
                else
                {
                }

                ret = false;
                switch (blockId)
                {   
                    // blockEnd becomes RawData.Count, which makes the Count > blockEnd checks of
                    // later system and manufacturing blocks fail; ids not listed go to default and
                    // give false without touching blockEnd.
                    case ShortFix_FRAM_Blocks.NONE:
                        ret = false;
                        blockEnd = mFramData.RawData.Count;
                        break;

                    case ShortFix_FRAM_Blocks.SYSTEM_DETAILS:
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            // Byte order: a 1-byte FRAM revision, a 2-byte serial, a 1-byte board
                            // revision, a 50-character IDN, then a 2-byte license and a 2-byte
                            // usage. The revision goes to FRAMRev on this class; nothing here
                            // writes Systemdata.FRAM_Rev, which stays 0.
                            FRAMRev = mFramData.Get1ByteInt();
                            m_SysData_ShortFix.SysSerialNumber = mFramData.Get2ByteInt();
                            m_SysData_ShortFix.ShortFix_Rev = mFramData.Get1ByteInt();
                            m_SysData_ShortFix.IDN = mFramData.GetString(50);

                            m_SysData_ShortFix.License = mFramData.Get2ByteInt();
                            m_SysData_ShortFix.Usage = mFramData.Get2ByteInt();

                            if (mFramData.RawData[mFramData.ReadOffset + 1] == 59)
                            {
                                mFramData.ReadOffset++;
                            }
                            blockEnd = mFramData.ReadOffset;
                            ret = true;
                        }
                        else ret = false;
                        break;
                    case ShortFix_FRAM_Blocks.MANUFACTURING_DETAILS:
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            // Month, then a two-byte year, with the day fixed at 1; an invalid
                            // month or year throws from DateTime and fails the block through the
                            // catch.
                            int month = mFramData.Get1ByteInt();
                            int year = mFramData.Get2ByteInt();
                            m_SysData_ShortFix.Manufacturing_Date = new DateTime(year, month, 1);
                            m_SysData_ShortFix.MfrLocation = (ManufacturingLocation)mFramData.Get1ByteInt();
                            if (mFramData.RawData[mFramData.ReadOffset + 1] == 59)
                            {
                                mFramData.ReadOffset++;
                            }
                            blockEnd = mFramData.ReadOffset;
                            ret = true;
                        }
                        else
                        {
                            ret = false;
                        }
                        break;
                    case ShortFix_FRAM_Blocks.CALIBRATION_DETAILS:
                        // Decoded only when the whole buffer exceeds 92 bytes, wherever the block
                        // lies; an impossible calibration or due date throws, and the block fails.
                        blockEnd = 92;
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            int day = mFramData.Get1ByteInt();
                            int month = mFramData.Get1ByteInt();
                            int year = mFramData.Get2ByteInt();
                            m_SysData_ShortFix.Calibration_Date = new DateTime(year, month, day);

                            day = mFramData.Get1ByteInt();
                            month = mFramData.Get1ByteInt();
                            year = mFramData.Get2ByteInt();
                            m_SysData_ShortFix.Calibration_Due = new DateTime(year, month, day);
                            m_SysData_ShortFix.NAME = mFramData.GetString(20);
                            if (mFramData.RawData[mFramData.ReadOffset + 1] == 59)
                            {
                                mFramData.ReadOffset++;
                            }
                            blockEnd = mFramData.ReadOffset;
                            ret = true;
                        }
                        else
                        {
                            ret = false;
                        }
                        break;
                    case ShortFix_FRAM_Blocks.ADC_BANK1_CALIBRATION:
                        bool nextblockdetection = false;
                        bool ret1 = false;
                        // Decodes channel records one after another until one returns false, or
                        // until the next two bytes are 59 59 (end of calibration data) or 10 10
                        // (next block marker). The block counts as decoded even when a record
                        // fails, and blockEnd takes the cursor after the last record.
                        do
                        {
                            ret1 = DecodeADCCalibrationData();
                            bool dataend = mFramData.RawData[mFramData.ReadOffset + 1] == 59 && mFramData.RawData[mFramData.ReadOffset + 2] == 59;
                            bool nextblock = mFramData.RawData[mFramData.ReadOffset + 1] == 10 && mFramData.RawData[mFramData.ReadOffset + 2] == 10;
                            if (dataend|| nextblock)
                                nextblockdetection = true;
                        } while (ret1 && !nextblockdetection);
                        blockEnd = mFramData.ReadOffset;
                        ret = true;
                        break;
                    default:
                        break;

                }
            }
            catch (Exception ex)
            {
                HelperModule.Debug("MPPSystemData : DecodeBlock()" + ex.ToString());
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// Reads one channel record: four header bytes (bank type, channel, point count, ADC type),
        /// then pairs of a two-byte set value and a two-byte ADC reading, ending with the delimiter
        /// 59. Returns false only for an unknown ADC type. Exceptions inside the try are logged and
        /// still give true; the four header reads are outside it, so a failure there reaches
        /// DecodeBlock's catch.
        /// </summary>
        private bool DecodeADCCalibrationData()
        {
            bool ret = true;
            int banktype = mFramData.Get1ByteInt();
            int chnnel = mFramData.Get1ByteInt();
            int nofcnt = mFramData.Get1ByteInt();
            int adctype = mFramData.Get1ByteInt();

            ChannelCalibrationData_ShortFix calibrationData = new ChannelCalibrationData_ShortFix();
            try
            {
                calibrationData.Channel = (ShortFix_Calib_Channels)chnnel;

                ShortFix_Calib_Channels tmp = ShortFix_Calib_Channels.None;
                // A negative channel is stored under its positive counterpart; IsNeg keeps the
                // original sign for the bank logic below.
                bool IsNeg = IsNegativeChannel(calibrationData.Channel, ref tmp);
                if (IsNeg)
                {
                    calibrationData.Channel = tmp;
                }

                // 65 selects ADC_Current_10mA_Step and 86 selects ADC_Voltgae_100mV_Step; any
                // other value ends the record right after its header, without reading its points,
                // and that false also ends the caller's loop.
                if (adctype == 65) { calibrationData.Type = ADCDataType.ADC_Current_10mA_Step; }
                else if (adctype == 86) { calibrationData.Type = ADCDataType.ADC_Voltgae_100mV_Step; }
                else { calibrationData.Type = ADCDataType.NONE; return false; }

                int cnt = 0;
                // i only bounds the loop, and each pass reads one four-byte pair. Stopping early
                // needs both the point count reached and a 59 as the next byte, which is then
                // consumed; otherwise pairs keep being read until i passes RawData.Count or a read
                // fails.
                for (int i = mFramData.ReadOffset; i < mFramData.RawData.Count; i++)
                {
                    double setdata = 0;
                    setdata = mFramData.Get2ByteInt();
                    int adcData = mFramData.Get2ByteInt();
                    ChannelElement element = new ChannelElement(adcData, 0,0);

                    calibrationData.AddCalData(element, setdata);
                    cnt++;
                    if (mFramData.RawData[mFramData.ReadOffset + 1] == 59 && cnt == nofcnt)
                    {
                        mFramData.ReadOffset++;
                        break;
                    }
                }

                // Calculate Scale and offset
                calibrationData.SlopCalculation(false);
                // Records whose channel is None are not stored, and only bank type 1 is handled;
                // records of other bank types are dropped after their points are read.
                if (calibrationData.Channel != ShortFix_Calib_Channels.None)
                {
                    switch (banktype)
                    {
                        case 1:
                            // The first record for a channel is kept, negated when it is negative; a
                            // later positive record is dropped unless only negative data was stored.
                            if (!BANK1_CalData.ContainsKey(calibrationData.Channel))
                            {
                                if (IsNeg)
                                {
                                    // Example: a negative record with set values 100 and 200 is
                                    // rebuilt with set values -100 and -200 under the positive
                                    // channel, and that channel is noted in mNegOnlyChannels.
                                    ChannelCalibrationData_ShortFix negCalData = new ChannelCalibrationData_ShortFix();
                                    negCalData.Channel = calibrationData.Channel;
                                    negCalData.Type = calibrationData.Type;
                                    for (int i = 0; i < calibrationData.CalData.Count; i++)
                                    {
                                        double setdata = -1 * (double)calibrationData.CalData.GetKey(i);
                                        negCalData.AddCalData((ChannelElement)calibrationData.CalData.GetByIndex(i), setdata);
                                    }
                                    negCalData.SlopCalculation(false);
                                    calibrationData = negCalData;
                                    mNegOnlyChannels.Add(calibrationData.Channel);
                                }
                                BANK1_CalData.Add(calibrationData.Channel, calibrationData);
                            }
                            else
                            {
                                // A positive record for a channel that so far holds only negative
                                // data gets the stored negative points added, its slope
                                // recomputed, and replaces the entry. A positive record for a
                                // channel that already has positive data is not stored.
                                if (!IsNeg && mNegOnlyChannels.Remove(calibrationData.Channel))
                                {
                                    BANK1_CalData.TryGetValue(calibrationData.Channel, out ChannelCalibrationData_ShortFix negData);
                                    for (int i = 0; i < negData.CalData.Count; i++)
                                    {
                                        calibrationData.AddCalData((ChannelElement)negData.CalData.GetByIndex(i), (double)negData.CalData.GetKey(i));
                                    }
                                    calibrationData.SlopCalculation(false);
                                    BANK1_CalData[calibrationData.Channel] = calibrationData;
                                }
                                // A further negative record for a channel already present has its
                                // set values negated and appended to the stored entry in place,
                                // and that entry's slope is recomputed.
                                if (IsNeg)
                                {
                                    BANK1_CalData.TryGetValue(calibrationData.Channel, out ChannelCalibrationData_ShortFix tempCalData);
                                    for (int i = 0; i < calibrationData.CalData.Count; i++)
                                    {
                                        double setdata = -1 * (double)calibrationData.CalData.GetKey(i);
                                        ChannelElement adcData = (ChannelElement)calibrationData.CalData.GetByIndex(i);
                                        tempCalData.AddCalData(adcData, setdata);
                                    }
                                    tempCalData.SlopCalculation(false);
                                }
                            }
                            break;
                        
                    }
                }

            }
            catch (Exception ex)
            {
                HelperModule.Debug("C3SystemData : DecodeADCCalibrationData()" + ex.ToString());
            }
            return ret;
        }
        #endregion

        #region Private Function
        /// <summary>
        /// Maps ShortFix_Neg_Voltage to ShortFix_Voltage and returns true; for every other channel
        /// it returns false and leaves posChannel untouched.
        /// </summary>
        private bool IsNegativeChannel(ShortFix_Calib_Channels negChannel, ref ShortFix_Calib_Channels posChannel)
        {
            switch (negChannel)
            {
                case ShortFix_Calib_Channels.None:
                    break;
                case ShortFix_Calib_Channels.ShortFix_Neg_Voltage:
                    posChannel = ShortFix_Calib_Channels.ShortFix_Voltage;
                    return true;

            }
            return false;
        }
        #endregion
    }
}
