/*
 * Reads, checks and writes calibration records stored in FRAM on several hardware boards. Commands
 * are sent as byte frames through an EthernetEngine, and the frame layout depends on the
 * HardwareBoard given at construction and on HelperModule.AppMode. GetFRAMdata reads a 4-byte
 * header that holds the record length, then fetches the rest in chunks through Read, which appends
 * to the shared RawData list and watches for four consecutive bytes of value 59 that end a record.
 * Callers then parse RawData with the Get methods, which advance the shared ReadOffset and
 * BlockCheck, or build an image with ClearSetRawData and the Set methods. Writes join raw bytes,
 * decoded CSV, JSON rows or block dictionaries into one list and send it in fixed-size chunks, and
 * optional dumps save those bytes as CSV, .bin and .txt files.
 */
using CalibLibrary.Helper;
using CalibLibrary.SysData;
using CalibLibrary.SysData.Model;
using WelriNo;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

namespace CalibLibrary
{
     /// <summary>
     /// Each instance serves one board. RawData, ReadOffset, BlockCheck and the end-marker counter
     /// are instance state shared by reads and parses, and GetFRAMdata replaces RawData, so any
     /// parse position from an earlier read is lost.
     /// </summary>
     public class FramData
    {
        /// <summary>
        /// Record length at or above which GetFRAMdata rejects a record whose revision byte (index
        /// 9) is too low for the current MPP application mode.
        /// </summary>
        int FRAMCompatibilityLength_TPT = 5310;

        /// <summary>
        /// Counts consecutive bytes equal to 59. GetFRAMdata, Read and ValidateRawBytes all use it,
        /// and a value of 4 marks the end of a record. Because it is a field, a run can start in
        /// one Read chunk and finish in the next.
        /// </summary>
        int endofFRAMIndication = 0;
        readonly HardwareBoard hardwareBoard;

        /// <summary>
        /// Ethernet engine for the Ethernet module
        /// </summary>
        EthernetEngine ethernetEngine;

        /// <summary>
        /// Total Calibration data length
        /// </summary>
        uint totalDatalength;

        /// <summary>
        /// To get read offset
        /// </summary>
        public int ReadOffset { get; set; }

        /// <summary>
        /// Holds the outcome of GetFRAMdata's chunk reads and end-marker check. Read, Write and
        /// other methods declare a local retVal of their own that hides this field.
        /// </summary>
        bool retVal = false;

        public int SetOffset { get; set; }

        /// <summary>
        /// Bytes read from FRAM, appended in order by Read. GetFRAMdata, Rest and ClearRawData
        /// replace it, and the Get methods index into it.
        /// </summary>
        public List<byte> RawData { get; set; }

        /// <summary>
        /// Write-side buffer filled by the Set methods. It is created only in ClearSetRawData, so
        /// ClearSetRawData must run before any Set call.
        /// </summary>
        public List<byte> SetRawData { get; private set; }

        /// <summary>
        /// Running count of bytes consumed by the Get methods, including the address-based ones
        /// that GetFRAMdata itself calls. Nothing here resets it, so callers zero it when they need
        /// a per-block count.
        /// </summary>
        public int BlockCheck { get; set; }

        /// <summary>
        /// Set to true only when GetFRAMdata finds a revision high enough to need the extension
        /// read in checkFRAMCompatability, and reset at the start of each GetFRAMdata call.
        /// </summary>
        public bool IsMPPTPRandTPTCompatible { get; set; } = false;

        /// <summary>
        /// Constructor for FRAM operation
        /// </summary>
        /// <param name="hardwareBoard">
        /// System Fram - Vendor Specific Board\n
        /// Coil Fram   - Vendor Board\n
        /// Eload Fram  - Eload
        /// </param>
        public FramData(HardwareBoard hardwareBoard)
        {
            RawData = new List<byte>();
            ReadOffset = 0;
            this.hardwareBoard = hardwareBoard;
            // The engine carries every read and write frame built below. It is fetched once here
            // and kept for the instance's lifetime.
            ethernetEngine = EthernetEngine.GetEthernetEngine(false);
            IsMPPTPRandTPTCompatible = false;
        }

        /// <summary>
        /// This function is used to get FRAM data byte code
        /// </summary>
        ///  <param name="isReadDirectly"> Read Directly from the Function or With out C3_TPR Card selection Command</param>
        /// <returns>
        /// Raw data of System Details in byte
        /// </returns>
        public List<byte> GetFRAMdata(bool isReadDirectly = false)
        {
            // Clear per-read state so the flag and the end-marker counter reflect only this read.
            IsMPPTPRandTPTCompatible = false;
            uint readOffset = 0;
            // Chunk size for the body read. VSB reads use 4096 bytes, but any other board,
            // FramRead_mode or a direct read drops it to 200 bytes per request.
            uint length = 4096;
            if ((hardwareBoard != HardwareBoard.VSB || HelperModule.FramRead_mode) || isReadDirectly)
                length = 200;
            RawData = new List<byte>();
            endofFRAMIndication = 0;
            // The first 4 bytes form the header. Bytes 0–1 are the block type and bytes 2–3 are
            // the total record length, low byte first. For example, bytes 2 and 3 of 0xE8 and 0x03
            // give a totalDatalength of 1000.
            Read(readOffset, 4, isReadDirectly);
            totalDatalength = Convert.ToUInt32(Get2ByteInt(2));

            // A length of 0 or 0xFFFF means the area is blank or unreadable. An empty list is
            // returned, while the RawData property still holds the 4 header bytes.
            if ((RawData[2] == 0 && RawData[3] == 0) || (RawData[2] == 0xff && RawData[3] == 0xff))
            {
                HelperModule.Debug($"FRAM length is More than 8k bytes: \n Length - {totalDatalength} Board - {hardwareBoard}");
                return new List<byte>();
            }
            // For the short fixture in MPP_TPR mode, the whole record is re-read from offset 0 in
            // one request. This skips the block-type, revision and extension steps and goes
            // straight to the final length and end-marker check.
            if ( hardwareBoard == HardwareBoard.Short_Fixture &&
                (HelperModule.AppMode == AppType.MPP_TPR))
            {
                RawData = new List<byte>();
                retVal = Read(readOffset, totalDatalength, isReadDirectly);
            }
            else
            {
                HelperModule.Debug($"Reading - {0}");
                // If the block type, read low byte first, is not 0xA0A, the method returns right
                // away with only the 4 header bytes and skips the final check.
                int blockType = Get2ByteInt(0);
                if (blockType != 0xA0A)
                {
                    /*start of block check byte*/
                    HelperModule.Debug("System Details is proper" + RawData.Count.ToString());
                    return RawData;
                }
                /*Start of block part - get the actual block length*/
                readOffset += 4;
                // The body is read in full chunks, then a tail. For example, with totalDatalength
                // 1000 and length 200, remainingData starts at 996. Chunks are read at offsets 4,
                // 204, 404 and 604, which leaves 196 bytes for the tail read at 804. The loop also
                // stops early if a chunk read returns false.
                uint remainingData = totalDatalength - readOffset;
                retVal = false;
                if (remainingData > length)
                {
                    do
                    {
                        retVal = Read(readOffset, length, isReadDirectly);

                        readOffset += length;
                        remainingData -= length;
                        HelperModule.Debug($"Reading - {readOffset}");
                    }
                    while (retVal && remainingData > length);

                }
                // The tail holds whatever is left after the chunk loop, or the whole body when it
                // fits in one chunk.
                if (remainingData != 0)
                {
                    if (!Read(readOffset, remainingData, isReadDirectly))
                        HelperModule.Debug($"Reading - {readOffset} - error");
                }

                //**Start of TPT  check compatibility*/
                if ((totalDatalength >= FRAMCompatibilityLength_TPT) &&
                (((RawData[9] <= 9) && HelperModule.AppMode == AppType.MPP_TPT) ||
               ((RawData[9] <= 7) && HelperModule.AppMode == AppType.MPP_TPR)))
                {
                    // The record is rejected as a whole. Even though the bytes are already in
                    // RawData, an empty list is returned.
                    HelperModule.Debug($"For this FRAM Rev - {RawData[9]} => Read FRAM Length - {totalDatalength} is Greater that Approved FRAM Length - {FRAMCompatibilityLength_TPT}");
                    return new List<byte>();
                }
                /*End of TPT  check compatibility*/
                if (((RawData[9] > 9) && HelperModule.AppMode == AppType.MPP_TPT) ||
               ((RawData[9] > 7) && HelperModule.AppMode == AppType.MPP_TPR))
                {
                    // Newer revisions carry an extension area after the main record.
                    // checkFRAMCompatability appends it to RawData and sets totalDatalength to the
                    // combined byte count, so the final length check covers the extension.
                    IsMPPTPRandTPTCompatible = true;
                    checkFRAMCompatability(isReadDirectly);
                }

                //Changes for C3 TPR card to read the last 4 bytes
                if ((RawData[7] > 2) && HelperModule.AppMode == AppType.C3_TPR)
                {
                    // C3_TPR records with byte 7 above 2 also have an extension. Its first 4 bytes
                    // are read right after the current data, and the last two of those bytes, low
                    // byte first, give the extension's full length, 4 header bytes included.
                    uint startIndex = Convert.ToUInt32(RawData.Count);
                    Read(startIndex, 0x4,false);

                    int i = RawData.Count;
                    uint length2 = Convert.ToUInt32(Get2ByteInt(i-2));
                    // An extension length of 0, or a base record of 8100 bytes or more, rejects
                    // the whole read. Otherwise the extension body is read without its 4
                    // already-read bytes.
                    if (length2 > 0 && totalDatalength < 8100)
                    {
                        uint lengthtoBeRead= length2-0x4;
                        Read(Convert.ToUInt32(i), lengthtoBeRead,false);
                    }
                    else
                    {                       
                        return new List<byte>();
                    }
                    // totalDatalength grows by the full extension length, so it should equal
                    // RawData.Count in the final check below.
                    totalDatalength += length2;
                }
            }

            // The final check runs only when bytes were read. Whatever its outcome, RawData is
            // returned, so a failed check shows up only in the debug log.
            if (RawData.Count > 0)
            {
                if (HelperModule.FRAMRaw_ReadWriteEnable)
                {
                    PrintRawByte(RawData, hardwareBoard, "Read");
                }

                retVal = false;
                endofFRAMIndication = 0;

                /***Total Length of block check */
                if (totalDatalength == RawData.Count)
                {
                    // The end check looks at the last four bytes, newest first. Any byte other
                    // than 59 resets the count, so the record passes only if all four are 59. It
                    // is also skipped entirely when the byte count differs from totalDatalength.
                    for (int i = 0; i < 4; i++)
                    {
                        if (RawData[RawData.Count - 1 - i] == 59)
                        {
                            endofFRAMIndication++;
                            if (endofFRAMIndication == 4)
                            {
                                HelperModule.Debug("System Details is proper" + RawData.Count.ToString());

                                if(HelperModule.isDataLoggerEnabled)
                                {
                                    HelperModule.Debug(RawData.ToArray(), nameof(RawData));
                                }

                                retVal = true;
                                break;
                            }

                        }
                        else
                        {
                            endofFRAMIndication = 0;
                        }
                    }
                }
                /***End of Total Length of block check */
                if (!retVal)
                    HelperModule.Debug("System Details data length is improper " + RawData.Count.ToString());
            }
            return RawData;
        }

        /// <summary>
        /// Each byte becomes two uppercase hex digits followed by a comma, so bytes 10 and 255 give
        /// "0A,FF,". Any exception is logged, and the text built so far is returned.
        /// </summary>
        string ByteToStringInHexFormat(List<byte> data)
        {
            string result = string.Empty;
            try
            {
                for (int i = 0; i < data.Count; i++)
                {
                    result += data[i].ToString("X").ToUpper().PadLeft(2, '0') + ",";

                }
            }
            catch (Exception e)
            {
                HelperModule.Debug("ByteToStringInHexFormat", e);
            }

            return result;
        }

        /// <summary>
        /// Raw data read from fram
        /// </summary>
        /// <param name="startOffset">From which offset the read should be happened</param>
        /// <param name="length">How Many bytes to read from FRAM</param>
        /// <returns>
        /// <para>
        /// true - Successfully read data from fram\n
        /// false - operation failed
        /// </para>
        /// </returns>
        bool Read(uint startOffset, uint length, bool isDirectRead = false)
        {
            // The board helpers replace this array through ref with what the engine returns, so
            // its final length may differ from the requested length.
            byte[] buffer = new byte[(int)length];
            bool retVal = false;

            try
            {
                // The board, and for VSB and Eload_PPS also the C3_TPR app mode, selects the frame
                // format. An unlisted board leaves the buffer as zeros, which are still appended
                // below.
                switch (hardwareBoard)
                {
                    case HardwareBoard.VSB:
                        {
                            retVal = (HelperModule.AppMode != AppType.C3_TPR)
                                ? VendorBoard_FRAM_Read(ref buffer, startOffset, length, isDirectRead)
                                : C3TPR_BaseBoardFramRead(startOffset, length, ref buffer);
                            if (HelperModule.IsCalibrationMode)
                            {
                                HelperModule.Debug(buffer, "SysData");
                            }
                        }
                        break;
                    case HardwareBoard.Coil_TPT:
                    case HardwareBoard.Coil_TPR:
                        retVal = Coil_FRAM_Read(ref buffer, startOffset, length);
                        break;
                    case HardwareBoard.Eload_PPS:
                        retVal = (HelperModule.AppMode != AppType.C3_TPR) ? Eload_PPS_FRAM_Read(ref buffer, startOffset, length) : C3TPR_Eload_FRAM_Read(ref buffer, startOffset, length);
                        break;
                    case HardwareBoard.Short_Fixture:
                        retVal = ShortFix_FRAM_Read(ref buffer, startOffset, length);
                        break;
                    case HardwareBoard.C3_Coil:
                        retVal = C3TPR_CoilFRAM_Read(ref buffer, startOffset, length);
                        break;
                    default:
                        break;
                }

                // Only as many bytes as were requested, or fewer if the returned buffer is
                // shorter, are copied into RawData.
                HelperModule.Sleep(10);
                if (buffer.Length < length)
                {
                    length = (uint)buffer.Length;
                }

                // Bytes are appended until a fourth consecutive 59 arrives. At that point reading
                // stops, the rest of the buffer is dropped, and true is returned even if the
                // device call failed. For example, two 59s ending one chunk and two starting the
                // next stop the copy after the second byte of the next chunk.
                for (int a = 0; a < length; a++)
                {
                    RawData.Add(buffer[a]);
                    if (buffer[a] == 59)
                    {
                        endofFRAMIndication++;
                        if (endofFRAMIndication == 4)
                        {
                            retVal = true;
                            break;
                        }

                    }
                    else
                    {
                        endofFRAMIndication = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                HelperModule.Debug(MethodBase.GetCurrentMethod().Name, ex);
            }
            return retVal;
        }

        #region" Write as Data as well as File Structure"

        /// <summary>
        /// This function is used to write data into Offset
        /// </summary>
        /// <param name="data"></param>
        /// <param name="uioffset"></param>
        /// <returns></returns>
        public bool Write(List<byte> data, uint uioffset)
        {
            // Bytes per write frame. It is 200 by default and 248 for the short fixture.
            uint _sectorLength = 200;
            bool retVal = true;

            uint offset = uioffset;
            int noOfBytestoWrite = data.Count;
            int noOfBytesWritten = 0;

            try
            {
                // The short fixture is switched into FRAM write mode, given a one-second wait, and
                // switched back after the last chunk.
                if (hardwareBoard == HardwareBoard.Short_Fixture)
                {
                    _sectorLength = 248;
                    ShortFix_FRAM_ModeSet(MPP_ShortFix_EnDis.Mode_Set, "ShortFixture_FRAM_WriteMode_Set");
                    HelperModule.Sleep(1000);

                }
                // For example, 450 bytes with 200-byte chunks are written at offset, then
                // offset+200, then a 50-byte tail at offset+400. The logged progress reads 44%,
                // 88% and 100%.
                if (data.Count > _sectorLength)
                {
                    do
                    {
                        // After the first pass, the loop is left through the failure break below,
                        // so this test does not change the outcome.
                        if (!retVal)
                        {
                            retVal = false;
                            break;
                        }

                        List<byte> temp = new List<byte>();
                        for (int fd = 0; fd < _sectorLength; fd++)
                        {
                            temp.Add(data[fd]);
                        }

                        if (hardwareBoard == HardwareBoard.VSB)
                        {
                            retVal = VendorBoard_FRAM_Write(temp, offset, (uint)temp.Count);
                        }
                        else if (hardwareBoard == HardwareBoard.Coil_TPR || hardwareBoard == HardwareBoard.Coil_TPT)
                        {
                            retVal = Coil_FRAM_Write(temp, offset, (uint)temp.Count);
                        }
                        else if (hardwareBoard == HardwareBoard.Eload_PPS)
                        {
                            retVal = Eload_PPS_FRAM_Write(temp, offset, (uint)temp.Count);
                        }
                        else if (hardwareBoard == HardwareBoard.Short_Fixture)
                        {
                            retVal = ShortFix_FRAM_Write(temp, offset, (uint)temp.Count);
                            HelperModule.Sleep(3000);
                        }
                        HelperModule.Sleep(1000);
                        offset += (uint)temp.Count;

                        // The caller's list is consumed: each full chunk is removed from its
                        // front, so only the tail remains in it afterwards. For boards other than
                        // the four listed, no frame is sent, but the chunk is still removed and
                        // retVal keeps its earlier value.
                        data.RemoveRange(0, (int)_sectorLength);
                        if (!retVal)
                        {
                            //*VendorBoard_FRAM_Write fail stop the transfer*/
                            break;
                        }
                        noOfBytesWritten += (int)_sectorLength;
                        HelperModule.Debug($"Data transfered - {(int)(noOfBytesWritten / (double)noOfBytestoWrite * 100.0)}%");
                    }
                    while (data.Count > _sectorLength);

                }

                // The tail is sent only if every earlier chunk succeeded. The method returns the
                // result of the last frame sent.
                if (data.Count > 0 && retVal)
                {

                    if (hardwareBoard == HardwareBoard.VSB)
                    {
                        retVal = VendorBoard_FRAM_Write(data, offset, (uint)data.Count);
                    }
                    else if (hardwareBoard == HardwareBoard.Coil_TPR || hardwareBoard == HardwareBoard.Coil_TPT)
                    {
                        retVal = Coil_FRAM_Write(data, offset, (uint)data.Count);
                    }
                    else if (hardwareBoard == HardwareBoard.Eload_PPS)
                    {
                        retVal = Eload_PPS_FRAM_Write(data, offset, (uint)data.Count);
                    }
                    else if (hardwareBoard == HardwareBoard.Short_Fixture)
                    {
                        retVal = ShortFix_FRAM_Write(data, offset, (uint)data.Count);
                        HelperModule.Sleep(3000);
                    }

                    HelperModule.Sleep(1000);
                    noOfBytesWritten += data.Count;
                    HelperModule.Debug($"Data transfered - {(int)(noOfBytesWritten / (double)noOfBytestoWrite * 100.0)}%");
                }

                // The write-mode reset is skipped if an exception jumps to the catch block, and
                // the fixture then stays in write mode.
                if (hardwareBoard == HardwareBoard.Short_Fixture)
                {
                    ShortFix_FRAM_ModeSet(MPP_ShortFix_EnDis.Mode_Reset, "ShortFixture_FRAM_WriteMode_Reset");
                }



                HelperModule.Debug("Data transfer Completed");
            }
            catch (Exception ex)
            {
                HelperModule.Debug(MethodBase.GetCurrentMethod().Name, ex);
            }
            return retVal;
        }

        public bool Write()
        {
            try
            {
                // RawData is re-written from offset 0 only if its stored length matches its byte
                // count and it ends with four 59s. Write then consumes RawData's full chunks.
                if (ValidateRawBytes(RawData, RawData.Count))
                    return Write(RawData, 0);
            }
            catch (Exception)
            {
                HelperModule.Debug("Re-write the system details failed");
            }
            return false;
        }

        /// <summary>
        /// Writing FRAM in raw CSV format
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool Write(string fileName)
        {
            // Each line of the text file is decoded by FramDecoder into blocks of rows, and
            // FormatData joins and writes the resulting bytes.
            return FormatData(new FramDecoder().Decode(File.ReadAllLines(fileName)));
        }

        /// <summary>
        /// Writing FRAM in JSON format
        /// </summary>
        /// <returns></returns>
        /// <param name="iValue"></param>
        public bool Write(List<RowDataJson> iValue)
        {
            // JSON rows go through the same FramDecoder and FormatData path as the CSV overload.
            return FormatData(new FramDecoder().Decode(iValue));
        }

        /// <summary>
        /// Write the FRAM data in FRAM decoded list
        /// </summary>
        /// <param name="iValue">Returns a FRAM decoded list</param>
        /// <returns></returns>
        public bool Write(Dictionary<FramBlockDetails, List<RowData>> iValue)
        {
            // Already-decoded blocks skip the decoder and are joined and written directly.
            return FormatData(iValue);

        }

        #endregion"Read as Data as well as File Structure"

        /// <summary>
        /// Get 2 Byte for FRAM from array
        /// </summary>
        /// <returns>2 byte integer value</returns>
        public int Get2ByteInt()
        {
            // ReadOffset marks the last byte consumed, so reading starts one past it. The two
            // bytes are combined low byte first. For example, with ReadOffset 3, bytes 4 and 5 are
            // read and ReadOffset ends at 5. On an out-of-range index, 0 is returned after the
            // first increment, and the second increment and the BlockCheck update are skipped.
            ReadOffset++; int retVal = 0;
            try
            {
                retVal = (RawData[(ReadOffset + 1)] << 8) +
                RawData[(ReadOffset)];
                ReadOffset++;

                BlockCheck += 2;
            }
            catch (Exception ex)
            {
                HelperModule.Debug(MethodBase.GetCurrentMethod().Name, ex);
            }
            return retVal;

        }

        public ulong GetNByte(int length)
        {
            ulong retVal = 0;
            int tempValue = 0;
            try
            {
                // Reads length bytes after ReadOffset, low byte first, into one value, so up to 8
                // bytes fit. For example, 2 and 1 give 0x0102. If the data runs out, the bytes
                // gathered so far are returned, with ReadOffset and BlockCheck already advanced
                // past the missing byte.
                for (int i = 0; i < length; i++)
                {
                    ReadOffset++;
                    BlockCheck++;
                    tempValue = RawData[ReadOffset];
                    retVal |= ((ulong)tempValue << (8 * i));

                }
              
              
            }
            catch (Exception ex)
            {
                HelperModule.Debug(MethodBase.GetCurrentMethod().Name, ex);
            }
            return retVal;

        }


        /// <summary>
        /// Get 2 Byte for FRAM from array
        /// </summary>
        /// <param name="address">Specify the location from where to read the data</param>
        /// <returns>2 byte integer value</returns>
        public int Get2ByteInt(int address)
        {
            int retVal = 0;
            try
            {
                // Reads the byte at address as the low byte and the one after it as the high byte,
                // without moving ReadOffset. For example, 0x0A and 0x0A give 0x0A0A. An
                // out-of-range address is logged, 0 is returned, and BlockCheck is left unchanged.
                retVal = (RawData[(address + 1)] << 8) +
                    RawData[(address)];
                BlockCheck += 2;
            }
            catch (Exception ex)
            {
                HelperModule.Debug(MethodBase.GetCurrentMethod().Name, ex);
            }
            return retVal;

        }

        /// <summary>
        /// This method is used to get 2 byte value insert it into array
        /// </summary>
        /// <param name="value">2 byte value to be add</param>
        public void Set2ByteInt(int value)
        {
            // Appends the value low byte first, matching the order used by the Get methods. Only
            // the low 16 bits are kept.
            SetRawData.Add((byte)((value) & 0xff));
            SetRawData.Add((byte)(((value) >> 8) & 0xff));
        }

        /// <summary>
        /// This method is used to get 1 byte value insert it into array
        /// </summary>
        /// <param name="value">1 byte value to be add</param>
        public void Set1ByteInt(int value)
        {
            SetRawData.Add((byte)value);
        }

        /// <summary>
        /// This method is used to get string value insert it into array
        /// </summary>
        /// <param name="value">string value to be add</param>
        /// <param name="length">Length of the string</param>
        public void SetString(string value, int length)
        {
            try
            {
                // A value whose UTF-8 form is longer than length adds nothing at all. Shorter
                // values are padded with zero bytes, so exactly length bytes are appended.
                byte[] values = Encoding.UTF8.GetBytes(value);
                if (values.Length > length)
                    return;

                // The array size simplifies to length. For example, a 2-byte encoding with length
                // 4 adds its 2 bytes, then 2 zeros.
                byte[] paddedValues = new byte[values.Length + (length - values.Length)];
                for (int i = 0; i < values.Length; i++)
                    paddedValues[i] = values[i];

                for (int i = 0; i < paddedValues.Length; i++)
                    SetRawData.Add(paddedValues[i]);
            }
            catch (Exception ex)
            {
                HelperModule.Debug(MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// This method is used to get 1 byte value from array
        /// </summary>
        /// <returns>1 byte integer value</returns>
        public int Get1ByteInt()
        {
            // Unlike the other getters, this one has no try block. An index past the end throws to
            // the caller, after ReadOffset has already been advanced.
            ReadOffset++;
            int retVal = RawData[(ReadOffset)];
            BlockCheck++;
            return retVal;
        }

        /// <summary>
        /// This method is used to get 1 byte value from array
        /// </summary>
        /// <param name="address">Specify the location from where to read the data</param>
        /// <returns>1 byte integer value</returns>
        public int Get1ByteInt(int address)
        {
            int retVal = 0;
            try
            {
                // Reads one byte by position without moving ReadOffset. An out-of-range address is
                // logged and returns 0.
                retVal = RawData[address];
                BlockCheck += 1;
            }
            catch (Exception ex)
            {
                HelperModule.Debug(MethodBase.GetCurrentMethod().Name, ex);
            }
            return retVal;
        }

        /// <summary>
        /// This method is used to get string value from array
        /// </summary>
        /// <param name="length">Length of the string to get</param>
        /// <returns>string value</returns>
        public string GetString(int length)
        {
            string retVal = " ";
            // If RawData ends early, the unfilled bytes stay zero and are stripped out below.
            // BlockCheck still grows by the full length.
            byte[] temp = new byte[length];
            try
            {
                int j = 0;
                // Like the numeric getters, this starts at ReadOffset + 1.
                for (int i = ReadOffset + 1; i < RawData.Count && j < length; i++, j++)
                {
                    ReadOffset++;
                    temp[j] = RawData[i];
                }
                BlockCheck += length;
                // Zero, 0x01 and 0x07 characters are removed from anywhere in the text, not only
                // from the padding, and surrounding whitespace is trimmed.
                retVal = Encoding.UTF8.GetString(temp, 0, temp.Length).Replace("\0", "").Replace("\u0001", "").Replace("\u0007", "").Trim();
            }
            catch (Exception ex)
            {
                HelperModule.Debug(MethodBase.GetCurrentMethod().Name, ex);
            }
            return retVal;
        }

        /// <summary>
        /// This function is use to clear all the data in write array
        /// </summary>
        public void ClearSetRawData()
        {
            // This is the only place SetRawData is created, so it must run before any Set method.
            SetRawData = new List<byte>();
            SetOffset = 0;
        }

        /// <summary>
        /// This function is use to clear all the data in read array
        /// </summary>
        public void ClearRawData()
        {
            // Resets parsing to the start. Because ReadOffset is the last consumed index, the next
            // sequential getter reads from index 1.
            RawData = new List<byte>();
            ReadOffset = 0;
        }

        /// <summary>
        /// This method is use to reset the FRAM
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public bool Rest(int length)
        {
            // RawData is replaced by length zero bytes, which are written from offset 0. Whatever
            // RawData held before is discarded.
            RawData = new List<byte>();
            for (int i = 0; i < length; i++)
            {
                RawData.Add(0);
            }
            return Write(RawData, 0);
        }

        private void WriteToFile(List<byte> data)
        {
            try
            {
                // Writes each byte as a decimal number on its own line, overwriting the fixed
                // file. Failures are logged and rethrown.
                string x = "C:\\Vendor\\C2-EPR-Calibration\\AppData\\Rawdata.txt";
                StreamWriter sw = new StreamWriter(x, false);

                foreach (byte z in data)
                    sw.WriteLine(z);
                sw.Close();
            }
            catch (Exception ex)
            {
                HelperModule.Debug("FramData - WriteToFile", ex);
                throw;
            }
        }

        #region"Private Method-FRAM"

        /// <summary>
        /// Used to format common FRAM block data into a List
        /// </summary>
        private bool FormatData(Dictionary<FramBlockDetails, List<RowData>> iValue)
        {
            int byteLengthCheck = 0;
            // The rows of every block are joined in the dictionary's enumeration order into a
            // single image that starts at FRAM offset 0.
            List<byte> dataTobeWritten = new List<byte>();
            uint offset = 0;
            foreach (KeyValuePair<FramBlockDetails, List<RowData>> item in iValue)
            {
                foreach (RowData data in item.Value)
                {
                    dataTobeWritten.AddRange(data.ByteValue);
                    byteLengthCheck += data.ByteValue.Length;
                }
            }

            if (HelperModule.FRAMRaw_ReadWriteEnable)
            {
                PrintRawByte(dataTobeWritten, hardwareBoard, "Write");
            }

            bool ok = (dataTobeWritten.Count > 0) ? true : false;

            
            // In C3_TPR mode the image goes to C3TPR_WriteCalibration using the board's own
            // frames, even when the image is empty.
            if (HelperModule.AppMode ==AppType.C3_TPR)
            {
                ok = true;
                return ok ? C3TPR_WriteCalibration(dataTobeWritten, offset, hardwareBoard) : false;
            }
            // Other modes send the image through the chunked Write, and only when it contains at
            // least one byte.
            return ok ? Write(dataTobeWritten, offset) : false;
        }

        /// <summary>
        /// Used to Validate raw bytes
        /// </summary>
        bool ValidateRawBytes(List<byte> bytetemp, int byteLengthChek)
        {
            // The record passes only if its bytes 2–3 (low byte first) equal the expected count
            // and its last four bytes are all 59. This is the same rule GetFRAMdata applies after
            // a read.
            int storedLength = bytetemp[3] << 8 | bytetemp[2];
            bool retVal = false;

            //* Check length of byte*/
            endofFRAMIndication = 0;
            if (storedLength != byteLengthChek)
            {
                HelperModule.Debug("Byte length miss match : " + byteLengthChek.ToString() + " : " + storedLength.ToString());
                return retVal;
            }

            //*To check END system details is there *//
            for (int i = 0; i < 4; i++)
            {
                // Any byte other than 59 resets the count, so all four final bytes must be 59 for
                // the record to pass.
                if (bytetemp[bytetemp.Count - 1 - i] == 59)
                {
                    endofFRAMIndication++;
                    if (endofFRAMIndication == 4)
                    {
                        HelperModule.Debug(bytetemp.ToArray(), nameof(RawData));
                        retVal = true;
                        break;
                    }
                }
                else
                {
                    endofFRAMIndication = 0;
                }
            }
            if (!retVal)
            {
                HelperModule.Debug("System Details END is missing " + byteLengthChek.ToString());
                return retVal;
            }

            return true;
        }

        /// <summary>
        /// This function is use to get data from fram
        /// </summary>
        /// <param name="data">Buffer to get the data</param>
        /// <param name="startAddress">From where to read</param>
        /// <param name="length">How many length</param>
        /// <returns></returns>
        private bool VendorBoard_FRAM_Read(ref byte[] data, uint startAddress, uint length, bool isDirect)
        {
            // A normal read is a single ReadReg request that carries the address and length. A
            // direct read is instead a request frame, a 100 ms wait and then a separate fetch.
            if (!isDirect)
            {
                return FRAM_Read(ref data, startAddress, length, $"{nameof(VendorBoard_FRAM_Read)}-IsDirect-{isDirect}");
            }

            // The request frame's result is not checked. The outcome of the direct read is
            // whatever the fetch returns.
            FRAM_Write_Read(null, startAddress, length, FRAM_DeviceID.VendorSpecificBoard, Mpp_FRAM_Slave_Address.VSB_Eload_PPS, Mpp_Fram_Read_Write.Read, $"{nameof(VendorBoard_FRAM_Read)}-IsDirect-{isDirect}");
            HelperModule.Sleep(100);
            return GetFRAMData(ref data, $"{nameof(VendorBoard_FRAM_Read)}-IsDirect-{isDirect}");
        }

        private bool FRAM_Write_Read(List<byte> data, uint startaddress, uint length, FRAM_DeviceID fRAM_DeviceID, Mpp_FRAM_Slave_Address fRAM_Slave_Address, Mpp_Fram_Read_Write fRAM_Read_Write, string apiName)
        {
            // Builds one frame for the board's FRAM controller. The length limit of 255 is checked
            // only when data is given, and for reads only the low 8 bits of length are sent.
            byte lengthvalue = (byte)length;
            if (data != null)
            {
                if (length > 255 || data.Count > 255)
                {
                    HelperModule.Debug("FRAM data length is more than 255");
                    return false;
                }
            }

            // The byte after the operation code is 2 for reads and length+2 for writes. For
            // example, a 200-byte write sends 202, with the addition wrapping within one byte.
            if (fRAM_Read_Write == Mpp_Fram_Read_Write.Read)
            {
                lengthvalue = 2;
            }
            else if (fRAM_Read_Write == Mpp_Fram_Read_Write.Write)
            {
                lengthvalue += 2;
            }

            // The address is split into two bytes. For 0x0104, endAddrss is 0x01 and startAddrss
            // is 0x04, and the frame sends endAddrss first.
            byte startAddrss = (byte)(startaddress & 0xff);
            byte endAddrss = (byte)((startaddress >> 8) & 0xff);

            // The frame is 0x03, 0x02, device id, slave address, operation, length byte, address
            // high and address low. A write then appends the data bytes, and a read appends the
            // requested length.
            List<byte> dataList = new List<byte> { 0x03, 0x02, (byte)fRAM_DeviceID, (byte)fRAM_Slave_Address, (byte)fRAM_Read_Write, lengthvalue, endAddrss, startAddrss };

            if (fRAM_Read_Write == Mpp_Fram_Read_Write.Write)
            {
                if (data != null)
                {
                    dataList.AddRange(data);
                }
            }
            else
            {
                // For example, a read of 200 bytes at 0x0104 sends 0x03, 0x02, device, slave,
                // read, 2, 0x01, 0x04, 200.
                dataList.Add((byte)length);
            }

            return ethernetEngine.WriteReg(dataList.ToArray(), apiName);
        }

        private bool GetFRAMData(ref byte[] data, string apiName)
        {
            try
            {
                // The array sent to ReadReg holds a fixed two-byte request, and ReadReg replaces
                // it through ref with the returned bytes.
                data = new byte[] { 205, 10 };
                return ethernetEngine.ReadReg(ref data, apiName);
            }
            catch (Exception e)
            {
                HelperModule.Debug(apiName, e);
            }
            return false;
        }

        private bool GetFRAMData_ShortFix(ref byte[] data, string apiName)
        {
            try
            {
                // The short fixture uses a different two-byte fetch request from the other boards.
                data = new byte[] { 141, 21 };
                return ethernetEngine.ReadReg(ref data, apiName);
            }
            catch (Exception e)
            {
                HelperModule.Debug(apiName, e);
            }
            return false;
        }

        private bool GetFRAMData_C3TPR(ref byte[] data, string apiName)
        {
            try
            {
                // Uses the same request bytes as GetFRAMData.
                data = new byte[] { 205, 10 };
                return ethernetEngine.ReadReg(ref data, apiName);
            }
            catch (Exception e)
            {
                HelperModule.Debug(apiName, e);
            }
            return false;
        }

        private bool FRAM_Read(ref byte[] data, uint startaddress, uint length, string apiName)
        {
            // Single-request read. The frame is 205 and 3, then the address and the length, each
            // sent low byte first. For example, offset 4 and length 4096 send 205, 3, 4, 0, 0, 16.
            byte startAddrss = (byte)(startaddress & 0xff);
            byte endAddrss = (byte)((startaddress >> 8) & 0xff);
            byte lengthval = (byte)(length & 0xff);
            byte lengthvalhi = (byte)((length >> 8) & 0xff);
            data = new byte[] { 205, 3, startAddrss, endAddrss, lengthval, lengthvalhi };
            return ethernetEngine.ReadReg(ref data, apiName);
        }

        private bool Eload_PPS_FRAM_Write(List<byte> data, uint startAddress, uint length)
        {
            // Eload writes share the generic frame and differ only in the device id.
            return FRAM_Write_Read(data, startAddress, length, FRAM_DeviceID.Eload, Mpp_FRAM_Slave_Address.VSB_Eload_PPS, Mpp_Fram_Read_Write.Write, "Eload_PPS_FRAM_Write");
        }

        private bool Eload_PPS_FRAM_Read(ref byte[] data, uint startAddress, uint length)
        {
            // Eload reads are two steps: a request frame, then after 100 ms a fetch. The fetch is
            // skipped if the request fails.
            if (FRAM_Write_Read(null, startAddress, length, FRAM_DeviceID.Eload, Mpp_FRAM_Slave_Address.VSB_Eload_PPS, Mpp_Fram_Read_Write.Read, "Eload_PPS_FRAM_Write"))
            {
                HelperModule.Sleep(100);
                return GetFRAMData(ref data, MethodInfo.GetCurrentMethod().Name);
            }
            return false;
        }

        private bool ShortFix_FRAM_Read(ref byte[] data, uint startAddress, uint length)
        {
            if (FRAM_Write_Read_ShortFix(null, startAddress, length, MPP_ShortFix_Read_Write.Read, "ShortFix_FRAM_Read"))
            {
                // The short fixture gets a 6-second wait between request and fetch.
                HelperModule.Sleep(6000);
                return GetFRAMData_ShortFix(ref data, MethodInfo.GetCurrentMethod().Name);
            }
            return false;
        }

        private bool Coil_FRAM_Write(List<byte> data, uint startAddress, uint length)
        {
            // Coil writes use the coil device id and coil slave address.
            return FRAM_Write_Read(data, startAddress, length, FRAM_DeviceID.CoilBoard, Mpp_FRAM_Slave_Address.CoilBoard, Mpp_Fram_Read_Write.Write, "CoilFRAM_Write");
        }

        private bool Coil_FRAM_Read(ref byte[] data, uint startAddress, uint length)
        {
            // Coil reads follow the same request, wait and fetch sequence as Eload reads.
            if (FRAM_Write_Read(null, startAddress, length, FRAM_DeviceID.CoilBoard, Mpp_FRAM_Slave_Address.CoilBoard, Mpp_Fram_Read_Write.Read, "CoilFRAM_Read"))
            {
                HelperModule.Sleep(100);
                return GetFRAMData(ref data, MethodInfo.GetCurrentMethod().Name);
            }
            return false;
        }

        private bool VendorBoard_FRAM_Write(List<byte> data, uint startAddress, uint length)

        {
            // VSB writes always use the generic frame, whether or not the read side uses direct
            // mode.
            return FRAM_Write_Read(data, startAddress, length, FRAM_DeviceID.VendorSpecificBoard, Mpp_FRAM_Slave_Address.VSB_Eload_PPS, Mpp_Fram_Read_Write.Write, "VendorBoardFRAM_Write");
        }

        #region FRAM_Write_Read_ShortFix

        private bool FRAM_Write_Read_ShortFix(List<byte> data, uint startaddress, uint length, MPP_ShortFix_Read_Write fRAM_Read_Write, string apiName)
        {
            // Only writes are held to 255 bytes. Read lengths are sent as two bytes.
            if (data != null)
            {
                if (length > 255 || data.Count > 255)
                {
                    HelperModule.Debug("FRAM data length is more than 255");
                    return false;
                }
            }
            List<byte> dataList = new List<byte>();

            byte lengthLow = (byte)(length & 0xff);
            byte lengthHigh = (byte)((length >> 8) & 0xff);

            byte startAddrss = (byte)(startaddress & 0xff);
            byte endAddrss = (byte)((startaddress >> 8) & 0xff);

            // Both frame kinds start with 0x04, 0, 0, 0, 0x02, 0x08 and the operation. A read
            // sends only the length, low byte first. A write adds the address, low byte first,
            // before the length and the data.
            if (fRAM_Read_Write == MPP_ShortFix_Read_Write.Read)
            {
                dataList = new List<byte> { 0x04, 0x00, 0x00, 0x00, 0x02, 0x08, (byte)fRAM_Read_Write, lengthLow, lengthHigh };
            }
            else
            {
                dataList = new List<byte> { 0x04, 0x00, 0x00, 0x00, 0x02, 0x08, (byte)fRAM_Read_Write, startAddrss, endAddrss, lengthLow, lengthHigh };
            }

            if (fRAM_Read_Write == MPP_ShortFix_Read_Write.Write)
            {
                if (data != null)
                {
                    dataList.AddRange(data);
                }
            }
            return ethernetEngine.WriteReg(dataList.ToArray(), apiName);
        }

        private bool ShortFix_FRAM_Write(List<byte> data, uint startAddress, uint length)
        {
            return FRAM_Write_Read_ShortFix(data, startAddress, length, MPP_ShortFix_Read_Write.Write, "ShortFixture_FRAM_Write");
        }

        private bool ShortFix_FRAM_ModeSet(MPP_ShortFix_EnDis Mode_set_Reset, string apiName)
        {
            // 4 0 0 0 2 8 0x03---set     0-------reset
            List<byte> dataList = new List<byte> { 0x04, 0x00, 0x00, 0x00, 0x02, 0x08, 0x00, (byte)Mode_set_Reset };
            return ethernetEngine.WriteReg(dataList.ToArray(), apiName);
        }

        #endregion FRAM_Write Read ShortFix

        #region"C3 FRAM CODE"

        private bool C3TPR_Eload_FRAM_Read(ref byte[] data, uint startAddress, uint length)
        {
            // A C3 Eload read is a request frame, a 100 ms wait and a fetch. The request itself
            // also waits 100 ms, so the gap is about 200 ms.
            if (C3TPR_EloadFRAMRead(startAddress, length))
            {
                HelperModule.Sleep(100);
                return GetFRAMData_C3TPR(ref data, MethodInfo.GetCurrentMethod().Name);
            }
            return false;
        }

        private bool C3TPR_CoilFRAM_Read(ref byte[] data, uint startAddress, uint length)
        {
            // A C3 coil read is a request, then a 100 ms wait, then a fetch.
            if (C3TPR_CoilFRAMRead(startAddress, length))
            {
                HelperModule.Sleep(100);
                return GetFRAMData_C3TPR(ref data, MethodInfo.GetCurrentMethod().Name);
            }
            return false;
        }

        private void PrintRawByte(List<byte> rawData, HardwareBoard hardwareBoard, string writeRead = "")
        {
            try
            {
                // Separators are replaced with underscores so the local time can be used in a
                // folder name. This gives each dump its own folder.
                string timestamp = DateTime.Now.ToString().Replace("/", "_").Replace(":", "_").Replace(" ", "_").Replace("-", "_");
                // The revision is bytes 10–11, low byte first, or bytes 8–9 in C3_TPR mode. A list
                // shorter than 12 bytes throws, and the catch below then ends the dump silently.
                ushort fram_Rev = (ushort)((rawData[11] << 8) | rawData[10]);

                // Define the folder path based on `writeRead` and `apptype`
                string folderPath = $"C:\\Vendor\\Mpp_Calibration\\C3-MP-TPR\\RawData\\{writeRead}\\{hardwareBoard}_{fram_Rev}_{timestamp}";
                // The base folder depends on the app mode, and the subfolder name combines the
                // board, the revision and the timestamp.
                if(HelperModule.AppMode==AppType.MPP_TPT)
                {
                    folderPath= $"C:\\Vendor\\Mpp_Calibration\\C3-MP-TPT\\RawData\\{writeRead}\\{hardwareBoard}_{fram_Rev}_{timestamp}";
                }
                if (HelperModule.AppMode == AppType.C3_TPR)
                {
                    fram_Rev = (ushort)((rawData[9] << 8) | rawData[8]);
                    folderPath = $"C:\\Vendor\\Mpp_Calibration\\WP-TPR-C3\\RawData\\{writeRead}\\{hardwareBoard}_{fram_Rev}_{timestamp}";
                }

                // Create the directory if it doesn't exist
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                // Define the file path
                string filePath = folderPath + $"\\{hardwareBoard}-{fram_Rev}_FRAM{writeRead}_RawByte.csv";

                // If the CSV file is locked by another process, the dump is abandoned and the
                // enable flag stays set.
                if (File.Exists(filePath))
                {
                    if (IsFileOpen(filePath))
                    {
                        HelperModule.Debug($"_{filePath}_ is aleady opened.Please close it");
                        return;
                    }
                }
                // Write the data to the CSV file
                using (StreamWriter writer = new StreamWriter(filePath, false))
                {
                    // Three header lines come before the data rows. Each row holds the index, the
                    // decimal value and the two-digit hex value.
                    writer.WriteLine($"Mode  - {writeRead}");
                    writer.WriteLine($"Count - {rawData.Count}");
                    writer.WriteLine("S.NO,RawByte_Value,RawByte");

                    for (int i = 0; i < rawData.Count; i++)
                    {
                        // Format the value in hex
                        string hexValue = rawData[i].ToString("X2");
                        writer.WriteLine($"{i},{rawData[i]},{hexValue}");
                    }
                }


                // Write data to .bin file
                WriteDatatoBinFile(rawData, filePath);

                // Write data to .txt file
                WriteDatatoTXTFile(rawData, filePath);
                // The flag is cleared after one successful dump, so another dump needs it enabled
                // again. An exception in the .txt writer skips this line.
                HelperModule.FRAMRaw_ReadWriteEnable = false;
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Checks if a file is currently open and in use.
        /// </summary>
        /// <param name="filePath">Full path to the file.</param>
        /// <returns>True if the file is open, otherwise false.</returns>
        bool IsFileOpen(string filePath)
        {
            bool isOpen = false;
            FileStream fs = null;

            try
            {
                // Try opening the file with exclusive access (no other process can use it)
                fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                // If an IOException occurs, the file is in use
                isOpen = true;
            }
            finally
            {
                // Ensure the file stream is closed if it was successfully opened
                fs?.Close();
            }

            return isOpen;
        }


        /// <summary>
        /// This function is used to write full calibration  for C3TPR
        /// </summary>
        /// <param name="data">data bring written</param>
        /// <param name="offset">starting address </param>
        public bool C3TPR_WriteCalibration(List<byte> data, uint offset, HardwareBoard fRAM)
        {
            // C3 writes use 247-byte chunks and go on after a failed chunk; any failed chunk makes
            // the result false.
            uint SectorLength = 247;
            // The image is written in 247-byte chunks. Each frame's length byte is the chunk size
            // plus 2, which gives 249 and fits in a byte.
            uint startAddr = offset;
            bool retVal = false;
            bool anyChunkFailed = false;

            // Check if the data length exceeds the sector length
            if (data.Count > SectorLength)
            {
                int remainingDataLength = data.Count;

                // For example, 600 bytes are written as 247 at offset, 247 at offset+247, and a
                // 106-byte tail at offset+494, with a 500 ms pause after each full chunk. The
                // caller's list is consumed in the same way as in Write. An empty list sends
                // nothing and returns false.
                do
                {
                    // Create a batch of data equal to the sector length
                    List<byte> batch = new List<byte>();
                    for (int i = 0; i < SectorLength; i++)
                    {
                        batch.Add(data[i]);
                        remainingDataLength--;
                    }

                    // Write the current batch of data
                    retVal = C3TPR_Write(batch, startAddr, fRAM);
                    if (!retVal)
                        anyChunkFailed = true;

                    // Update the starting address for the next batch
                    startAddr += SectorLength;
                    Thread.Sleep(500);

                    // Remove the processed data from the list
                    data.RemoveRange(0, (int)SectorLength);

                } while (remainingDataLength > SectorLength);
            }

            // Write the remaining data (less than SectorLength)
            if (data.Count > 0)
                retVal = C3TPR_Write(data, startAddr, fRAM);
            if (anyChunkFailed)
                retVal = false;

            if (retVal)
            {
                Console.WriteLine("System Data updated");
            }
            Thread.Sleep(500);
            return retVal;
        }

        private bool C3TPR_Write(List<byte> data, uint offset, HardwareBoard card)
        {
            // C3_Coil uses slave 0xAE and every other board uses 0xA0.
            byte slaveAddress = 0xA0;
            if (card == HardwareBoard.C3_Coil)
                slaveAddress = 0xAE;
            List<byte> command = new List<byte>();
            // A header is built only for C3_Coil (second byte 0x06) and VSB (second byte 0x04). It
            // is 0x03, that byte, 0, slave, data count+2, offset high and offset low, followed by
            // the data.
            if (card == HardwareBoard.C3_Coil) { command = new List<byte> { 0x03, 0x06, 0x00, slaveAddress, (byte)(data.Count + 0x02), (byte)((offset >> 8) & 0xff), (byte)(offset & 0xff) }; }
            if (card == HardwareBoard.VSB) { command = new List<byte> { 0x03, 0x04, 0x00, slaveAddress, (byte)(data.Count + 0x02), (byte)((offset >> 8) & 0xff), (byte)(offset & 0xff) }; }
            for (int i = 0; i < data.Count; i++)
                command.Add(data[i]);

            return ethernetEngine.WriteReg(command.ToArray(), "C3-TPR FRAM Write API");
        }

        /// <summary>
        /// This function is used to read calibration data
        /// </summary>
        private bool C3TPR_BaseBoardFramRead(uint startAddress, uint length, ref byte[] dataBuffer)
        {
            // The frame matches FRAM_Read's layout: 0xCD and 3, then the address and the length,
            // each low byte first. The reply comes back through dataBuffer, and a 100 ms pause
            // follows.
            byte startLow = (byte)(startAddress);
            byte startHigh = (byte)(startAddress >> 8);
            byte lengthLow = (byte)(length);
            byte lengthHigh = (byte)(length >> 8);
            dataBuffer = new byte[] { 0xCD, 3, startLow, startHigh, lengthLow, lengthHigh };
            bool result = ethernetEngine.ReadReg(ref dataBuffer, "C3-TPR Base Board FRAM Read");
            HelperModule.Sleep(100);
            return result;
        }

        private bool C3TPR_EloadFRAMRead(uint startAddress, uint length)
        {
            bool result = false;
            byte startLow = (byte)(startAddress);
            byte startHigh = (byte)(startAddress >> 8);
            byte lengthLow = (byte)(length);
            byte lengthHigh = (byte)(length >> 8);
            // Unlike the coil frame, this request sends the address high byte first and the length
            // low byte first. Only the write result is reported here, and the data is fetched
            // afterwards.
            byte[] command = new byte[] { 0x03, 0x02, 0x02, 0xA0, 0x01, 0x02, startHigh, startLow, lengthLow, lengthHigh };
            result = ethernetEngine.WriteReg(command, "C3-TPR Eload FRAM Read");
            HelperModule.Sleep(100);
            return result;
        }

        private bool C3TPR_CoilFRAMRead(uint startAddress, uint length)
        {
            byte startLow = (byte)(startAddress);
            byte startHigh = (byte)(startAddress >> 8);
            byte lengthLow = (byte)(length);
            byte lengthHigh = (byte)(length >> 8);
            // The coil request sends both the address and the length low byte first.
            byte[] command = new byte[] { 0x03, 0x06, 0x01, 0xAE, 0x02, startLow, startHigh, lengthLow, lengthHigh };
            return ethernetEngine.WriteReg(command, "C3TPR_Coil FRAM Read");
        }

        #endregion "C3 FRAM CODE"

        #endregion "Private Method"


        private void LoadDataFromCSV(string csvFilePath)
        {
      
            // The first line is skipped, and the second column of each later line is appended to
            // RawData if it parses as a byte. For a PrintRawByte CSV, the "Count" line has no
            // comma and the column-title line fails to parse, so only the data rows are loaded.
            // RawData is not cleared first.
            string[] lines = File.ReadAllLines(csvFilePath);
            foreach (var line in lines.Skip(1))
            {
                var parts = line.Split(',');

                if (parts.Length > 1 && byte.TryParse(parts[1], out byte byteValue)) 
                {
                    RawData.Add(byteValue);
                }
            }
        }

        public BinFileDecoderReturnModel DecodeBinFileWrite_C3TPR(string zip_FilePath = "", string serialNumber = "")
        {
            try
            {
                // For revisions above 2, success is reported without anything being written.
                if(HelperModule.C3TPR_FRAM_Rev>2)
                {
                    return new BinFileDecoderReturnModel(true, "FRAM REV is > 2 decoding is not required");
                }    
                List<byte> dataBytes = new List<byte>();

                    // The serial number comes from HelperModule.C3TPR_SysSerialNo and the archive
                    // path is fixed, replacing both arguments.
                    serialNumber = HelperModule.C3TPR_SysSerialNo.ToString();
                    zip_FilePath = "C:\\Vendor\\WP-TPR-C3\\AppData\\OffsetBitFiles\\VendorFile.zip";

                if (!File.Exists(zip_FilePath))
                {
                    return new BinFileDecoderReturnModel(false, $"File does not Exist in that path - {zip_FilePath}");
                }
                using (ZipArchive archive = ZipFile.OpenRead(zip_FilePath))
                {
                    foreach (var entry in archive.Entries)
                    {
                        // Every entry examined must end in .bin. The first entry that does not
                        // ends the method with a failure, even if a matching entry comes later.
                        if (!Path.GetExtension(entry.FullName).Equals(".bin", StringComparison.OrdinalIgnoreCase))
                        {
                            return new BinFileDecoderReturnModel(false, $"The file you provided does not have a .bin extension - {entry.FullName}");
                        }

                        // The first entry whose name contains the serial number is loaded, and the
                        // search stops.
                        if (entry.FullName.Contains(serialNumber))
                        {
                            using (Stream stream = entry.Open())
                            {
                                dataBytes = ProcessBinFile(stream);
                                break;
                            }
                        }
                    }
                }

                uint offset = 0;
                if (dataBytes != null && dataBytes.Count != 0)
                {
                    // The license and usage values are written into the image before it is sent.
                    UpdateFramRevandLicence(dataBytes);
                  
                    // The image is written from offset 0. A write failure, or no matching entry,
                    // falls through to the generic error result below.
                    if (C3TPR_WriteCalibration(dataBytes, offset, hardwareBoard))
                    {
                        return new BinFileDecoderReturnModel(true, "FRAM Write Completed");
                    }
                }
            }
            catch (Exception e)
            {
                return new BinFileDecoderReturnModel(false, $"Error while decoding bin File - {nameof(DecodeBinFileWrite_C3TPR)}() - {e}");
            }

            return new BinFileDecoderReturnModel(false, $"Error in {nameof(DecodeBinFileWrite_C3TPR)}()");
        }

        private void UpdateFramRevandLicence(List<byte> bytes)
        {
            try
            {
                // Bytes 72–75 receive the license and usage, each low byte first. A list shorter
                // than 76 bytes throws, and the exception is swallowed after any earlier bytes
                // have been set. Only these two fields change.
                int license = HelperModule.C3TPR_License;
                int usage=  HelperModule.C3TPR_Usage;
                bytes[72] = (byte)(license & 0xFF);         // Lower byte (LSB)
                bytes[73] = (byte)((license >> 8) & 0xFF);  // Higher byte (MSB)
                bytes[74]= (byte)(usage & 0xFF);          // Lower byte (LSB)
                bytes[75] = (byte)((usage >> 8) & 0xFF);
            }
            catch (Exception) { }
        }

        private List<byte> ProcessBinFile(Stream binFileStream)
        {
            List<byte> dataBytes = new List<byte>();
            try
            {
                // The entry is copied into memory and returned as a list. Any failure returns
                // null, which the caller treats as no data.
                using (var memoryStream = new MemoryStream())
                {
                    binFileStream.CopyTo(memoryStream);
                    byte[] bytes = memoryStream.ToArray();
                    dataBytes.AddRange(bytes);
                }
            }
            catch (Exception)
            {
                return null;
            }
            return dataBytes;
        }

        public bool WriteBinFile(List<RowDataJson> iValue, string binFileWritePath)
        {
            // Encodes the JSON rows the same way as FormatData, but writes the result to a file
            // instead of FRAM.
            return FormatBinaryDataWrite(new FramDecoder().Decode(iValue), binFileWritePath);
        }

        private bool FormatBinaryDataWrite(Dictionary<FramBlockDetails, List<RowData>> iValue, string binFilePath)
        {
            try
            {
                int byteLengthCheck = 0;
                List<byte> dataTobeWritten = new List<byte>();
                foreach (KeyValuePair<FramBlockDetails, List<RowData>> item in iValue)
                {
                    foreach (RowData data in item.Value)
                    {
                        dataTobeWritten.AddRange(data.ByteValue);
                        byteLengthCheck += data.ByteValue.Length;
                    }
                }

                // While raw dumps are enabled, the bytes go only to the dump folders and no file
                // is written at binFilePath.
                if (HelperModule.FRAMRaw_ReadWriteEnable)
                {
                    PrintRawByte(dataTobeWritten, hardwareBoard, "Write");
                }
                else
                {
                    File.WriteAllBytes(Path.ChangeExtension(binFilePath, ".bin"), dataTobeWritten.ToArray());
                }

            }
            catch(Exception) {
                return false;
            }
            return true;
        }

        private void WriteDatatoBinFile(List<byte> rawData, string bin_FilePath)
        {
            try
            {
                string filename = bin_FilePath;
                // The .bin file sits next to the CSV with the same name, and any existing file is
                // overwritten.
                bin_FilePath = Path.ChangeExtension(filename, ".bin");
                using (FileStream fileStream = new FileStream(bin_FilePath, FileMode.Create, FileAccess.Write))
                {
                    using (BinaryWriter writer = new BinaryWriter(fileStream))
                    {
                        foreach (var item in rawData)
                        {
                            writer.Write(item);
                        }
                    }
                }
            }   
                catch (Exception)
            {
                return;
            }
        }

        private void WriteDatatoTXTFile(List<byte> rwData, string txt_FilePath)
        {
            // Writes the bytes as a C#-style array initializer next to the CSV. Exceptions are not
            // caught here and reach PrintRawByte's handler.
            txt_FilePath = Path.ChangeExtension(txt_FilePath, ".txt");
            using (StreamWriter writer = new StreamWriter(txt_FilePath))
            {
                writer.WriteLine("byte[] RawData = {");
                for (int i = 0; i < rwData.Count; i++)
                {
                    // The last element is written without a trailing comma, so the output ends in
                    // a valid initializer.
                    if (i == (rwData.Count - 1))
                    {
                        writer.WriteLine($"    { rwData[i]}");
                            break;
                    }
                    writer.WriteLine($"    {rwData[i]},");
                }
                writer.WriteLine("};");
            }
        }

        void checkFRAMCompatability(bool isReadDirectly = false)
        {
            // Reads the extension that follows the main record. The first 4 bytes are read right
            // after the current data, and their last two bytes, low byte first, give the
            // extension's total length. For example, with 5310 bytes read and an extension length
            // of 404, 400 bytes are read at 5314, and totalDatalength becomes 5714.
            uint length = 200;
            bool retVal = false;

            //*Start of TPT hardware fram extention*/
            uint startIndex = Convert.ToUInt32(RawData.Count);
            // The 4 extension header bytes are appended at position RawData.Count, so the next
            // offset follows them directly.
            Read(startIndex, 0x4, isReadDirectly);

            uint readOffset = Convert.ToUInt32(RawData.Count);
            // The extension length counts its own 4 header bytes, which is why 4 is subtracted
            // below.
            uint tptFRAMextensionLength = Convert.ToUInt32(Get2ByteInt((int)readOffset - 0x2));
            if (tptFRAMextensionLength > 0 && totalDatalength < 8100)
            {
                uint remainingData = tptFRAMextensionLength - 0x4; // remaining to be read

                // Chunks of 200 are read while more than 200 bytes remain and the base record is
                // over 200 bytes. In the example, 400 bytes give one chunk at 5314 and a 200-byte
                // tail at 5514.
                if (remainingData > length)
                {
                    if (totalDatalength > length)
                    {
                        do
                        {
                            retVal = Read(readOffset, length, isReadDirectly);
                            readOffset += length;
                            remainingData -= length;
                        }
                        while (retVal && remainingData > length);

                    }
                }
                if (remainingData != 0)
                {
                    if (!Read(readOffset, remainingData, isReadDirectly))
                        HelperModule.Debug($"Reading - {readOffset} - error");
                    // The end offset becomes totalDatalength, so GetFRAMdata's final check expects
                    // exactly this many bytes. When the extension length is 0, it is the count
                    // after the 4 header bytes.
                    readOffset += remainingData;
                }
            }
            //*End of TPT hardware fram extention*/
            totalDatalength = readOffset;
        }

        public bool ReadFRAMData(UInt32 startOffset, uint length, bool isDirectRead = false)
        {
          // A public entry point to Read. It appends to RawData and shares the end-marker counter
          // with any read in progress.
          return Read(startOffset,length, isDirectRead);
        }
    }
}
