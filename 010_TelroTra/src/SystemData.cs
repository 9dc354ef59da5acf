/*
 * Decodes a byte image read through CalibHelper into system, manufacturing, calibration, license,
 * rework, cable-drop and ADC calibration records. LoadSysDataFromFRAM checks the two-byte start
 * marker and the overall size, then calls DecodeBlock repeatedly. Each call scans for the next
 * block header, reads its one-byte ID and hands off to a field-by-field reader. Every reader
 * shares m_ReadOffset, which points at the last byte consumed, so the order of reads must match
 * the stored layout byte for byte. Decoding stops at the first block whose decode reports false,
 * and a few values are also copied into HelperModule statics as they are read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AppFrameWork;
using CalibLibrary;
using TelroTra.SysData;
using TelroTra.SysData.Data;

namespace TelroTra
{
    public class SystemData
    {
        #region Members

        private int m_FRAMRev;
        SysInfo m_SysData;
        /// <summary>
        /// Holds the whole image and is replaced by the list from GetFRAMdata on each load.
        /// </summary>
        List<byte> m_RawData = null;
        List<byte> m_RawDataTemp = null;

        /// <summary>
        /// Filled by both ADC decoders, one entry per channel. Dictionary.Add throws on a repeated
        /// channel, and the decoder's catch logs it, so the first record is the one kept.
        /// </summary>
        public Dictionary<ADC_Channel, ADC_Channel_Calibration_Data> ADC_BANK_CalData;

        public CableIRDropCalibration CableIRDropCalibration;


        #endregion Members

        #region Properties
        public List<byte> _Rawdata { get { return m_RawData; } }
        public ReworkInformation ReworkInformation { get; set; }
        public LicenseBlock2 LicenseBlock2;
        public C3TPR_EquipmentRunningTime c3TPR_EquipmentRunningTime;

        public SysInfo Systemdata { get { return m_SysData; } }

        public int FRAMRev
        {
            get { return m_FRAMRev; }
            set { m_FRAMRev = value; }
        }

        /// <summary>
        /// Unit for the reserved gaps that follow several blocks: 20 bytes (×2), 30 (×3), 40 (×4)
        /// or 99 (×10 − 1) are skipped.
        /// </summary>
        int RESERVED = 10;
        /// <summary>
        /// Index of the last byte consumed, not of the next one to read. A value of -1 means
        /// nothing has been read yet, so the first read lands on index 0.
        /// </summary>
        int m_ReadOffset = 0;
        CalibHelper mFramData;
        /// <summary>
        /// Changed only by the size check in LoadSysDataFromFRAM; a wrong start marker leaves it as
        /// it was.
        /// </summary>
        public bool IsFramDataRead = false;

        /// <summary>
        /// Set when a header is preceded by three semicolons. It stays set for the rest of the
        /// decode loop, and LoadSysDataFromFRAM clears it afterwards.
        /// </summary>
        public bool Rev3BlockFound { get; set; } = false;
        #endregion Properties

        #region Construtor
        public SystemData()
        {
            m_SysData = new SysInfo();
            m_RawData = new List<byte>();
            m_RawDataTemp = new List<byte>();
            ADC_BANK_CalData = new Dictionary<ADC_Channel, ADC_Channel_Calibration_Data>();
            m_ReadOffset = 0;
            ReworkInformation = new ReworkInformation();
            CableIRDropCalibration = new CableIRDropCalibration();
            mFramData = new CalibHelper();
            LicenseBlock2 = new LicenseBlock2();
            c3TPR_EquipmentRunningTime = new C3TPR_EquipmentRunningTime();
            Rev3BlockFound = false;
        }




        #endregion Construtor

        #region Methods
        /// <summary>
        /// Returns false for a wrong start marker, a size mismatch, or an exception here, such as
        /// an index past the end while reading the Rev3 size. Otherwise it returns true once the
        /// block loop has run out, which happens when a DecodeBlock call returns false.
        /// </summary>
        public bool LoadSysDataFromFRAM()
        {
            m_RawData.Clear();
            bool status = true;
            try
            {
                m_RawData = mFramData.GetFRAMdata(FRAM.C3BaseBoard);
                m_ReadOffset = -1;
                // Two bytes 0x0A 0x0A give (10 << 8) + 10 = 2570, the same marker that each block
                // header carries.
                int n = Get2ByteInt();//start 2bytes

                if (n == 2570)
                {
                    // Size recorded in the image; it must equal the number of bytes actually read.
                    int n2 = Get2ByteInt();//blksize
                    if (mFramData.IsFRAMRev3andAbove)
                    {
                        // From Rev3 on, a second little-endian size sits two bytes past the
                        // recorded size. For example, n2 = 100 with bytes 0x20 0x00 at indexes 102
                        // and 103 gives 100 + 32 = 132 expected bytes.
                        int size = ((int)m_RawData[n2 + 3] << 8) | m_RawData[n2 + 2]; //size 2bytes
                        n2 = n2 + size;


                    }
                    if (n2 == m_RawData.Count)
                    {
                        IsFramDataRead = true;
                    }
                    else
                    {
                        IsFramDataRead = false;
                        return false;
                    }
                        

                    // Passed by reference so each block can record where it ended; several cases
                    // compare it with the image length before reading.
                    int blockend = 0;
                    do
                    {
                        // The offset already sits past the last decoded block and becomes the next
                        // scan start, so blocks are taken strictly in order.
                        status = DecodeBlock(m_ReadOffset, ref blockend);

                    } while (status);
                   
                        // Cleared so the flag set during this load does not carry into the next
                        // one.
                        Rev3BlockFound = false;
                     
                 

                }
                else
                    return false;

            }
            catch (Exception ex)
            {
                // BitConverter gives "0A-0A-..."; replacing the dashes turns it into "0A 0x0A ..."
                // for the log.
                string data = BitConverter.ToString(m_RawData.ToArray());
                data = data.Replace("-", " 0x");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "CalibHelper: GetFRAMdata() -> " + ex + " Raw data -: " + data);
            }
            return !status;
        }

        /// <summary>
        /// Reads up to length bytes after the current offset (startOffset is not used) and strips NUL
        /// padding. When the image ends early, the unread tail stays zero and is also stripped.
        /// </summary>
        private string ConvertString(int startOffset, int length)
        {
            // Returned only when decoding throws, since the success path replaces it.
            string retVal = " ";
            byte[] data = new byte[length];
            int j = 0;
            try
            {
                // Copies at most length bytes and stops at the image end. Each copied byte
                // advances the shared offset, so the next reader continues right after the string
                // field.
                for (int i = m_ReadOffset + 1; i < m_RawData.Count && j < length; i++, j++)
                {
                    m_ReadOffset++;
                    data[j] = m_RawData[i];
                }

                retVal = System.Text.Encoding.UTF8.GetString(data, 0, data.Length).Replace("\0", "");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "C2SystemData : ConvertString()" + ex);
            }

            return retVal;
        }

        /// <summary>
        /// Reads little-endian: with the offset at k, it combines byte k+1 (low) and byte k+2
        /// (high) and leaves the offset on k+2. For example, 0x34 0x12 gives 0x1234 = 4660. If a
        /// byte is out of range, the error is logged, 0 is returned and the offset has moved by
        /// only one.
        /// </summary>
        private int Get2ByteInt()
        {
            m_ReadOffset++;
            int retVal = 0;
            try
            {
                retVal = ((m_RawData[m_ReadOffset + 1] << 8) + (m_RawData[m_ReadOffset]));
                m_ReadOffset++;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "C2SystemData : Get2ByteInt()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Reads length bytes little-endian, so bytes 0x10 0x27 0x00 0x00 with length 4 give 10000.
        /// A read past the end is logged and returns the bytes combined so far.
        /// </summary>
        public ulong GetNByte(int length)
        {
            ulong retVal = 0;
            int data = 0;
            try
            {
                for(int i = 0;i<length;i++)
                {
                    m_ReadOffset++;
                    data = m_RawData[m_ReadOffset];
                    retVal |= ((ulong)data << (8 * i));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
            return retVal;
        }
        /// <summary>
        /// The offset moves even when the index is out of range; in that case the error is logged
        /// and 0 is returned.
        /// </summary>
        private int Get1ByteInt()
        {
            int retVal = 0;
            try
            {
                m_ReadOffset++;
                retVal = (m_RawData[m_ReadOffset]);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "C2SystemData : Get1ByteInt()" + ex);
            }
            return retVal;
        }


        /// <summary>
        /// Consumes six two-byte values (12 bytes) in stored order and returns true. The calling
        /// case then skips the 20-byte reserved area.
        /// </summary>
        bool DecodeCableIRDrop()
        {
            bool status = true;
            try
            {
                CableIRDropCalibration.Cable1_VBUS_IR_Drop_Resistance = Get2ByteInt();
                CableIRDropCalibration.Cable1_PA_CC2_IR_Drop_Resistance = Get2ByteInt();
                CableIRDropCalibration.Cable1_PA_CC1_IR_Drop_Resistance = Get2ByteInt();
                CableIRDropCalibration.Cable2_PB_CC1_IR_Drop_Resistance = Get2ByteInt();
                CableIRDropCalibration.Cable2_PB_CC2_IR_Drop_Resistance = Get2ByteInt();
                CableIRDropCalibration.Cable2_PB_CC1_IR_Drop_Resistance = Get2ByteInt();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "C2SystemData : DecodeCableIRDrop()" + ex);
            }
            return status;
        }
        /// <summary>
        /// Reads ten single-byte rework counters in stored order. The caller ignores the result and
        /// judges success by the semicolon after the reserved area.
        /// </summary>
        bool DecodeReworkInformation()
        {
            bool status = true;
            try
            {
                ReworkInformation.Base_Board_Rework1 = Get1ByteInt();
                ReworkInformation.Base_Board_Rework2 = Get1ByteInt();
                ReworkInformation.Base_Board_Rework3 = Get1ByteInt();
                ReworkInformation.Base_Board_Rework4 = Get1ByteInt();
                ReworkInformation.SOM_Board_Rework1 = Get1ByteInt();
                ReworkInformation.SOM_Board_Rework2 = Get1ByteInt();
                ReworkInformation.Eload_Board_Rework1 = Get1ByteInt();
                ReworkInformation.Eload_Board_Rework2 = Get1ByteInt();
                ReworkInformation.Noise_Board_Rework1 = Get1ByteInt();
                ReworkInformation.Noise_Board_Rework2 = Get1ByteInt();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "C2SystemData : DecodeC2ReworkInformation()" + ex);
            }
            return status;
        }

        /// <summary>
        /// Reads one channel record: a size byte, a bus ID, a type letter, then two-byte pairs
        /// until a semicolon follows. An unknown type returns false after consuming the three
        /// header bytes, which ends the bank loop in DecodeBlock.
        /// </summary>
        bool DecodeADCCalibrationData()
        {
            bool status = true;
            try
            {
                int size = Get1ByteInt();
                int busId = Get1ByteInt();
                int type = Get1ByteInt();

                ADC_Channel_Calibration_Data adcCalData = new ADC_Channel_Calibration_Data();
                if (type == 'A')
                    adcCalData.Type = CalibrationDataType.ADC_Current;
                else if (type == 'V')
                    adcCalData.Type = CalibrationDataType.ADC_Voltage;
                else if (type == 'C')
                    adcCalData.Type = CalibrationDataType.ADC_Celsius;
                else
                {
                    adcCalData.Type = CalibrationDataType.NONE;
                    return false;
                }

                for (int i = m_ReadOffset; i < m_RawData.Count; i++)
                {
                    // The first value of each pair is passed second to AddCalData. For example,
                    // bytes 0x64 0x00 0xE8 0x03 lead to AddCalData(1000, 100).
                    UInt16 value1 = (UInt16)Get2ByteInt();
                    int value2 = Get2ByteInt();
                    adcCalData.AddCalData(value2, value1);
                    // A semicolon after a pair closes the record and is consumed. The for counter
                    // only bounds the loop; the reads themselves advance m_ReadOffset.
                    if (m_RawData[m_ReadOffset + 1] == (byte)ACMBoardCommonCommands.Semicolon)
                    {
                        m_ReadOffset++;
                        break;
                    }
                }

                adcCalData.ADC_Channel = (ADC_Channel)busId;
                // A channel already present makes Add throw. The catch logs it and still returns
                // true, so decoding carries on.
                ADC_BANK_CalData.Add(adcCalData.ADC_Channel, adcCalData);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "C2SystemData : DecodeADCCalibrationData()" + ex);
            }
            return status;
        }

        /// <summary>
        /// Finds the next header at or after start, reads its ID and decodes that block, leaving
        /// m_ReadOffset on its last byte. It returns true when the caller should look for another
        /// block. A missing header, an unknown ID, NONE, or a failed semicolon check in the blocks
        /// that require one returns false.
        /// </summary>
        bool DecodeBlock(int start, ref int blockEnd)
        {
            bool status = true;
            try
            {

                if (start > m_RawData.Count)
                    status = false;

                FRAM_BLOCKID id = FRAM_BLOCKID.NONE;

                int c2SysBlockStart = m_RawData.Count;

                // get next block start
                bool isBlockFound = false;
                do
                {
                    // A header is two bytes of 10 just after start. Setting m_ReadOffset = start
                    // lines the next Get2ByteInt up on start + 1 and start + 2.
                    if (start + 2 < m_RawData.Count && m_RawData[start + 1] == 10 && m_RawData[start + 2] == 10)
                    {
                        isBlockFound = true;
                        m_ReadOffset = start;

                        // check if this is Rev3 data
                        if (start >= 3)
                        {
                            // Three semicolons before the header mark the Rev3 layout. There this
                            // marker and a two-byte block size come first, and a second 2570
                            // marker must follow.
                            if (m_RawData[start - 1] == (byte)ACMBoardCommonCommands.Semicolon && m_RawData[start - 2] == (byte)ACMBoardCommonCommands.Semicolon && m_RawData[start - 3] == (byte)ACMBoardCommonCommands.Semicolon)
                            {
                                Rev3BlockFound = true;
                                //Get block str 2 bytes
                                int blkStr, blkSize;
                                blkStr = Get2ByteInt();
                                if (blkStr != 2570)
                                {
                                    return false;
                                }
                                //Get block size 2 bytes
                                blkSize = Get2ByteInt();
                             
                            }
                        }

                    }
                    else
                    {
                        start += 1;
                    }
                } while (!isBlockFound && start < (m_RawData.Count - 1));

                int blockstart = 0;
              
                //Get block str 2 bytes
                blockstart = Get2ByteInt();
                // Also reached when no header was found: the offset stays where it was, the read
                // gives a different value or 0, and the decode loop stops.
                if (blockstart != 2570)
                {
                    return false;
                }

                id = (FRAM_BLOCKID)Get1ByteInt();

                int totalLength = 0;
                // From here status starts false, so an ID with no matching case, or a case that
                // throws before setting it, ends the decode loop.
                status = false;
                bool blockincomplete = false;
                bool blockincompletestatus = false;

                // Rev3 blocks carry a two-byte length after the ID; it is read only to keep the
                // offset aligned.
                if (Rev3BlockFound)
                {
                    totalLength = Get2ByteInt();
                }

                switch (id)
                {
                    case FRAM_BLOCKID.NONE:
                        status = false;
                        blockEnd = m_RawData.Count;
                        break;

                    case FRAM_BLOCKID.SYSTEM_DETAILS:

                        // blockEnd still holds the previous block's end here, so this only checks
                        // that the image extends past it.
                        if (m_RawData.Count > blockEnd)
                        {
                            m_FRAMRev = Get1ByteInt();
                            // Published to HelperModule statics, as are the serial number, license
                            // and usage below.
                            CalibLibrary.Helper.HelperModule.C3TPR_FRAM_Rev = m_FRAMRev;

                            m_SysData.SysSerialNumber = Get2ByteInt();
                            CalibLibrary.Helper.HelperModule.C3TPR_SysSerialNo = m_SysData.SysSerialNumber;

                            // The 50-byte identification string follows the serial number
                            // directly.
                            m_SysData.IDN = ConvertString(c2SysBlockStart, 50);

                            m_SysData.SOM_SerialNumber = Get2ByteInt();
                            m_SysData.SOM_Revision = Get1ByteInt();

                            m_SysData.BaseBoard_SerialNumber = Get2ByteInt();
                            m_SysData.BaseBoard_Revision = Get1ByteInt();

                            m_SysData.ELoad_SerialNumber = Get2ByteInt();
                            m_SysData.ELoad_Revision = Get1ByteInt();

                            m_SysData.NoiceBoard_Number = Get2ByteInt();
                            m_SysData.NoiceBoard_Revision = Get1ByteInt();
                            m_SysData.License = Get2ByteInt();
                            CalibLibrary.Helper.HelperModule.C3TPR_License = m_SysData.License;
                            m_SysData.Usage = Get2ByteInt();
                            CalibLibrary.Helper.HelperModule.C3TPR_Usage = m_SysData.Usage;

                            // The closing semicolon is optional here. When present it is consumed,
                            // so the next header scan starts right after it.
                            if (m_RawData[m_ReadOffset + 1] == (byte)ACMBoardCommonCommands.Semicolon)
                            {
                                m_ReadOffset++;
                            }
                            blockEnd = m_ReadOffset;

                            status = true;
                        }
                        else
                            status = false;

                        break;

                    case FRAM_BLOCKID.MANUFACTURING_DETAILS:
                        if (m_RawData.Count > blockEnd)
                        {
                            int month, year;

                            // get manufacturing date 
                            month = Get1ByteInt();
                            year = Get2ByteInt();

                            // Only month and year are stored, so the day is fixed to 1. A month
                            // outside 1–12 makes DateTime throw, which ends decoding with status
                            // false.
                            m_SysData.Manufacturing_Date = new DateTime(year, month, 1);

                            m_SysData.MfrLocation = (ManufacturingLocation)Get1ByteInt();

                            if (m_RawData[m_ReadOffset + 1] == (byte)ACMBoardCommonCommands.Semicolon)
                            {
                                m_ReadOffset++;
                            }
                            blockEnd = m_ReadOffset;

                            status = true;
                        }
                        else
                            status = false;

                        break;
                    case FRAM_BLOCKID.CALIBRATION_DETAILS:
                        // Overwrites the incoming end, so this block needs an image of more than
                        // 92 bytes wherever it sits.
                        blockEnd = 92;
                        if (m_RawData.Count > blockEnd)
                        {
                            int day, month, year;

                            // get calibration date 
                            day = Get1ByteInt();
                            month = Get1ByteInt();
                            year = Get2ByteInt();

                            // An invalid day or month makes DateTime throw, which leaves status
                            // false and stops decoding.
                            m_SysData.Calibration_Date = new DateTime(year, month, day);

                            day = Get1ByteInt();
                            month = Get1ByteInt();
                            year = Get2ByteInt();

                            m_SysData.Calibration_Due = new DateTime(year, month, day);

                            // A 20-byte name string follows the two dates.
                            m_SysData.NAME = ConvertString(c2SysBlockStart, 20);

                            if (m_RawData[m_ReadOffset + 1] == (byte)ACMBoardCommonCommands.Semicolon)
                            {
                                m_ReadOffset++;
                            }
                            blockEnd = m_ReadOffset;

                            status = true;
                        }
                        else
                            status = false;

                        break;

                    case FRAM_BLOCKID.ADC_BANK1_CALIBRATION:
                    case FRAM_BLOCKID.ADC_BANK2_CALIBRATION:
                    case FRAM_BLOCKID.ADC_BANK3_CALIBRATION:
                    case FRAM_BLOCKID.ADC_BANK4_CALIBRATION:
                    case FRAM_BLOCKID.ADC_BANK5_CALIBRATION:
                    case FRAM_BLOCKID.ADC_BANK6_CALIBRATION:
                    case FRAM_BLOCKID.ADC_BANK7_CALIBRATION:
                    case FRAM_BLOCKID.ADC_BANK8_CALIBRATION:
                        blockincomplete = false;
                        blockincompletestatus = false;
                        do
                        {
                            blockincompletestatus = DecodeADCCalibrationData();
                            // RESERVED * 3 = 30, so this tests bytes 32 and 33 past the offset for
                            // a following header, meaning only the 30-byte reserved area remains.
                            blockincomplete = m_RawData[m_ReadOffset + (RESERVED * 3) + 2] == 10 && m_RawData[m_ReadOffset + (RESERVED * 3) + 3] == 10;
                        } while (blockincompletestatus && !blockincomplete);

                        // seek to the next reserved area
                        m_ReadOffset = m_ReadOffset + ((RESERVED) * 3) + 1;
                        // After the 31-byte skip, the next scan's start + 1 and start + 2 land on
                        // those same two bytes. Status is true whatever the records held.
                        blockEnd = m_ReadOffset;
                        status = true;
                        break;

                    case FRAM_BLOCKID.TEMPORARY_LICENSE:

                        if (m_RawData.Count > blockEnd)
                        {
                            m_SysData.TEMP_LICENSE = Get2ByteInt();

                            m_SysData.License_Start_Date = Get1ByteInt();
                            m_SysData.License_Start_Month = Get1ByteInt();
                            m_SysData.License_Start_Year = Get2ByteInt();
                            m_SysData.License_End_Date = Get1ByteInt();
                            m_SysData.License_End_Month = Get1ByteInt();
                            m_SysData.License_End_Year = Get2ByteInt();
                            m_SysData.License_LastRun_Date = Get1ByteInt();
                            m_SysData.License_LastRun_Month = Get1ByteInt();
                            m_SysData.License_LastRun_Year = Get2ByteInt();

                            // Skips the 20-byte reserved area after the three license dates.
                            m_ReadOffset = m_ReadOffset + (RESERVED * 2);
                            if (m_RawData[m_ReadOffset + 1] == (byte)ACMBoardCommonCommands.Semicolon)
                            {
                                m_ReadOffset++;
                            }
                            blockEnd = m_ReadOffset;

                            status = true;

                        }
                        else
                            status = false;

                        break;
                    case FRAM_BLOCKID.QI_TPR_REWORK_INFORMATION:
                        // Its result is ignored; success here depends only on the semicolon after
                        // the 20 reserved bytes.
                        DecodeReworkInformation();

                        m_ReadOffset = m_ReadOffset + (RESERVED * 2);
                        if (m_RawData[m_ReadOffset + 1] == (byte)ACMBoardCommonCommands.Semicolon)
                        {
                            m_ReadOffset++;
                            // Without the semicolon, status stays false and decoding stops after
                            // this block.
                            status = true;
                        }
                        blockEnd = m_ReadOffset;
                        break;
                    case FRAM_BLOCKID.CABLE_IR_DROP_CALIBRATION:
                        DecodeCableIRDrop();
                        m_ReadOffset = m_ReadOffset + (RESERVED * 2);
                        if (m_RawData[m_ReadOffset + 1] == (byte)ACMBoardCommonCommands.Semicolon)
                        {
                            m_ReadOffset++;
                            status = true;
                        }
                        blockEnd = m_ReadOffset;
                        break;
                    case FRAM_BLOCKID.SOM_ETHERNET_SETTINGS:
                        // The settings are skipped, not decoded: the offset moves 99 bytes, so the
                        // semicolon is expected 100 bytes past the ID or length.
                        m_ReadOffset = m_ReadOffset + (RESERVED * 10) - 1;
                        if (m_RawData[m_ReadOffset + 1] == (byte)ACMBoardCommonCommands.Semicolon)
                        {
                            m_ReadOffset++;
                            status = true;
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "Incorrect data read from FRAM_Blocks.SOM_ETH_SETTINGS");
                            status = false;
                        }

                        break;

                    case FRAM_BLOCKID.ADC_BANK9_CALIBRATION:
                        do
                        {
                            // Records here carry their own pair count. The loop runs until two
                            // semicolons, or two bytes of 10 (a next header), follow.
                            blockincompletestatus = DecodeADCCalibrationData_Block9();
                            bool testflag11 = (m_RawData[m_ReadOffset + 1] == (byte)ACMBoardCommonCommands.Semicolon) && (m_RawData[m_ReadOffset + 2] == (byte)ACMBoardCommonCommands.Semicolon);
                            bool testflag12 = (m_RawData[m_ReadOffset + 1] == 10) && (m_RawData[m_ReadOffset + 2] == 10);

                            if (testflag11 || testflag12)
                                blockincomplete = true;
                        } while (blockincompletestatus && !blockincomplete);

                        // The end is taken from CalibHelper's own offset rather than from
                        // m_ReadOffset.
                        blockEnd = mFramData.ReadOffset;
                        status = true;
                        break;
                    case FRAM_BLOCKID.License_Block_2:
                        DecodeLicenseBlock();
                        // Skips 40 reserved bytes after the 40 bytes of license values.
                        m_ReadOffset = m_ReadOffset + (RESERVED * 4);
                        if (m_RawData[m_ReadOffset + 1] == (byte)ACMBoardCommonCommands.Semicolon)
                        {
                            m_ReadOffset++;
                            status = true;
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "Incorrect data read from FRAM_Blocks.License_Block_2");
                            status = false;
                        }

                        break;
                    case FRAM_BLOCKID.EQUIPMENT_RUNNING_TIME:
                        c3TPR_EquipmentRunningTime.Number_Of_Points = Get1ByteInt();
                        // Two four-byte little-endian counters, read through GetNByte, then six
                        // two-byte date and time parts.
                        c3TPR_EquipmentRunningTime.EQUIPMENT_ON_TIME_MIN = GetNByte(4);
                        c3TPR_EquipmentRunningTime.EQUIPMENT_ON_CYCLES= GetNByte(4);
                        c3TPR_EquipmentRunningTime.LAST_EQUIPMET_ON_DATE = Get2ByteInt();
                        c3TPR_EquipmentRunningTime.LAST_EQUIPMET_ON_MONTH = Get2ByteInt();
                        c3TPR_EquipmentRunningTime.LAST_EQUIPMET_ON_YEAR = Get2ByteInt();
                        c3TPR_EquipmentRunningTime.LAST_EQUIPMET_ON_HOUR = Get2ByteInt();
                        c3TPR_EquipmentRunningTime.LAST_EQUIPMET_ON_MIN = Get2ByteInt();
                        c3TPR_EquipmentRunningTime.LAST_EQUIPMET_ON_SEC = Get2ByteInt();
                        if (m_RawData[m_ReadOffset + 1] == (byte)ACMBoardCommonCommands.Semicolon)
                        {
                            m_ReadOffset++;
                            status = true;
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "Incorrect data read from FRAM_Blocks.EQUIPMENT_RUNNING_TIME");
                            status = false;
                        }
                        break;
                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "C2SystemData : DecodeBlock()" + ex);
            }
            return status;
        }

        /// <summary>
        /// Reads twenty two-byte values, ten permanent then ten temporary, in stored order, and
        /// returns true in every case.
        /// </summary>
        private bool DecodeLicenseBlock()
        {
            try
            {
                LicenseBlock2.LICENSE_2 = Get2ByteInt();
                LicenseBlock2.LICENSE_3 = Get2ByteInt();
                LicenseBlock2.LICENSE_4 = Get2ByteInt();
                LicenseBlock2.LICENSE_5 = Get2ByteInt();
                LicenseBlock2.LICENSE_6 = Get2ByteInt();
                LicenseBlock2.LICENSE_7 = Get2ByteInt();
                LicenseBlock2.LICENSE_8 = Get2ByteInt();
                LicenseBlock2.LICENSE_9 = Get2ByteInt();
                LicenseBlock2.LICENSE_10 = Get2ByteInt();
                LicenseBlock2.LICENSE_11 = Get2ByteInt();

                LicenseBlock2.TEMP_LICENSE_2 = Get2ByteInt();
                LicenseBlock2.TEMP_LICENSE_3 = Get2ByteInt();
                LicenseBlock2.TEMP_LICENSE_4 = Get2ByteInt();
                LicenseBlock2.TEMP_LICENSE_5 = Get2ByteInt();
                LicenseBlock2.TEMP_LICENSE_6 = Get2ByteInt();
                LicenseBlock2.TEMP_LICENSE_7 = Get2ByteInt();
                LicenseBlock2.TEMP_LICENSE_8 = Get2ByteInt();
                LicenseBlock2.TEMP_LICENSE_9 = Get2ByteInt();
                LicenseBlock2.TEMP_LICENSE_10 = Get2ByteInt();
                LicenseBlock2.TEMP_LICENSE_11 = Get2ByteInt();

            }
            catch(Exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "Incorrect data read from FRAM_Blocks.License_Block_2");
            }
            return true;
        }

        /// <summary>
        /// Works like DecodeADCCalibrationData, but a Rev byte gives the number of pairs and 'W'
        /// replaces 'C'. An unknown type still decodes its pairs under NONE instead of stopping.
        /// </summary>
        private bool DecodeADCCalibrationData_Block9()
        {
            bool status = true;

            int size = Get1ByteInt();
            int Rev = Get1ByteInt();
            int busId = Get1ByteInt();
            int type = Get1ByteInt();

            ADC_Channel_Calibration_Data adcCalData = new ADC_Channel_Calibration_Data();
            try
            {
                if (type == 'A')
                    adcCalData.Type = CalibrationDataType.ADC_Current;
                else if (type == 'V')
                    adcCalData.Type = CalibrationDataType.ADC_Voltage;
                else if (type == 'W')
                    adcCalData.Type = CalibrationDataType.ADC_Watts;
                else
                {
                    adcCalData.Type = CalibrationDataType.NONE;
                }

                int numofSets = 0;
                for (int i = m_ReadOffset; i < m_RawData.Count; i++)
                {
                    double value1 = 0;
                    value1 = Get2ByteInt();
                    int value2 = Get2ByteInt();
                    adcCalData.AddCalData(value2, value1);
                    numofSets++;
                    // A record ends only when a semicolon follows and Rev pairs have been read, so
                    // a semicolon byte met earlier is read as data.
                    if ((m_RawData[m_ReadOffset + 1] == (byte)ACMBoardCommonCommands.Semicolon) && (numofSets == Rev))
                    {
                        m_ReadOffset++;
                        break;
                    }
                }

                adcCalData.ADC_Channel = (ADC_Channel)busId;
                ADC_BANK_CalData.Add(adcCalData.ADC_Channel, adcCalData);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "MPPSystemData : DecodeADCCalibrationData_Block9()" + ex);
            }
            return status;
        }

        #endregion Methods
    }
}
