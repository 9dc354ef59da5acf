/*
 * Reads and writes calibration bytes held in board FRAM by sending request packets through the
 * Ethernet engine. Every read method appends the returned bytes to RawData and stops when a run of
 * four 0x3B bytes, or the expected byte count, marks the end of the data. Callers then decode
 * fields in order with the Get methods, which advance the shared ReadOffset cursor. To write,
 * callers build SetRawData with the Set methods, or use Decodethesheet to turn a CSV layout into
 * RowData entries. WriteCalibration and WriteC3Eload then split a payload into packets that fit
 * one request, pausing after each one.
 */
using AppFrameWork;
using WelriNo;
using TelroTra.SysData.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CalibLibrary;

namespace TelroTra
{
    #region Enums
    /// <summary>
    /// FRAM Enumaration
    /// </summary>
    public enum FRAMEnum
    {
        Baseboard,
        Eload
    }
    #endregion
}

namespace TelroTra.SysData
{
    /// <summary>
    /// Device id byte placed in FRAM request packets: Eload is used by the C3 Eload read and
    /// VendorSpecificBoard by the vendor-board read.
    /// </summary>
    internal enum FRAM_DeviceID
    {
        VendorSpecificBoard = 1,
        Eload = 2,
        CoilBoard = 3,
    }
}

namespace TelroTra.SysData.Data
{
    /// <summary>
    /// Class to communicate with the FRAM data
    /// </summary>
    public class CalibHelper
    {
        #region Variables
        /// <summary>
        /// Every request and response in this class goes through this engine's WriteReg and
        /// ReadReg; the constructor takes it from EthernetEngine.GetEthernetEngine().
        /// </summary>
        public WelriNo.EthernetEngine QIethernetEngine = null;
        /// <summary>
        /// Counts consecutive 0x3B bytes during the vendor-board read. It is a field so that a run
        /// can carry over from one chunk into the next, and GetFRAMdata() resets it before reading.
        /// </summary>
        private int endofFRAMIndication;
        /// <summary>
        /// Index of the last byte consumed. The Get methods advance it before reading, so after
        /// ClearRawData sets it to 0 the first value comes from index 1.
        /// </summary>
        public int ReadOffset { get; set; }
        public int SetOffset { get; set; }
        /// <summary>
        /// Both GetFRAMdata overloads replace this list before reading, so a list returned earlier
        /// is not added to by a later read.
        /// </summary>
        public List<byte> RawData { get; private set; }
        /// <summary>
        /// The constructor does not create this list, so ClearSetRawData must run before
        /// Set2ByteInt, Set1ByteInt or SetString.
        /// </summary>
        public List<byte> SetRawData { get; private set; }
        /// <summary>
        /// When true, Read(int, …) waits for a second run of four 0x3B bytes before it stops.
        /// </summary>
        public bool IsFRAMRev3andAbove { get; set; } = false;

        /// <summary>
        /// Counts runs of four 0x3B bytes across calls to Read(int, …). It is reset to 0 when Read
        /// decides to stop.
        /// </summary>
        public int EndFRAMCount { get; set; } = 0;

        #endregion
        #region Public data

        /// <summary>
        /// Only RawData and the engine are set up here; SetRawData stays null until ClearSetRawData
        /// is called.
        /// </summary>
        public CalibHelper()
        {
            RawData = new List<byte>();
            ReadOffset = 0;
            QIethernetEngine = WelriNo.EthernetEngine.GetEthernetEngine();
            IsFRAMRev3andAbove = false;
            EndFRAMCount = 0;
        }

        #region Modified C3 FRAM
        /// <summary>
        /// Reads the C3 FRAM in 1024-byte blocks from address 0. The flag is cleared first, and the
        /// header byte read below decides whether later blocks need one end marker or two.
        /// </summary>
        public List<byte> GetFRAMdata(FRAM fRAMEnum = FRAM.NONE)
        {
            int address = 0;
            int count = 0;
            IsFRAMRev3andAbove = false;
            try
            {
                int noofBytesToRead = 1024;
                // count is incremented before the loop test, so the tenth read leaves count at 10
                // and fails count <= 9; at most 10 blocks, 10240 bytes, are requested.
                int CountRead = 9;
                RawData = new List<byte>();
                //For C3 FRAM
                bool readStatus;
                do
                {
                    // The first call always passes false, because the flag was cleared above; a
                    // raised flag only takes effect from the second block on.
                    readStatus = Read(address, noofBytesToRead, fRAMEnum, IsFRAMRev3andAbove);
                    address += noofBytesToRead;
                    count++;
                    // The byte at index 7 of the data read decides the revision. If fewer than 8
                    // bytes have arrived, the index throws, and the catch logs and returns what
                    // was read.
                    if (RawData[7] > 2)
                    {
                        IsFRAMRev3andAbove = true;
                    }
                } while (readStatus && (count <= CountRead));
            }
            catch (Exception ex)
            {
                // Logs the bytes as hex; replacing the dashes turns "0A-3B" into "0A 0x3B".
                string fram = BitConverter.ToString(RawData.ToArray());
                fram = fram.Replace("-", " 0x");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detail, "CalibHelper: GetFRAMdata() -> " + ex + " Raw data -: " + fram);
            }

            return RawData;
        }
        #endregion 

        //Reading for Vendor board
        //For FRAM Rev 3
        public List<byte> GetFRAMdata()
        {
            // Vendor-board read. It reads a 4-byte header, then the rest of the block in chunks,
            // and checks the total length and the end marker.
            uint index = 0;
            // Chunk size per request: 4096 bytes, or 200 in Vendor mode.
            uint startOffset = 4096;
            if (FWAppObj.FWHost.AppMode == AppModule.Vendor)
                startOffset = 200;

            RawData = new List<byte>();
            endofFRAMIndication = 0;
            // Header: bytes 0–1 hold a little-endian block id and bytes 2–3 the total byte count,
            // which includes these 4 bytes.
            Read(index, 4);

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detail, string.Format("Reading - {0}", 0));

            int blockId = Get2ByteInt(0);
            // Without the 0x0A0A start id, only the 4 header bytes are returned.
            if (blockId != 0x0A0A)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Block start is missing");
                return RawData;
            }

            uint noOfBytes = (uint)Get2ByteInt(2);
            index += 4;
            // Example in Vendor mode with noOfBytes 500: length 496. The loop reads 200 bytes at 4
            // and 200 at 204, leaving 96. The line after the loop reads those 96 at 404, giving
            // 500 bytes in all.
            uint length = noOfBytes - index;

            bool readStatus = false;
            // The loop runs only while more than one chunk remains; a remainder of at most one
            // chunk is left to the single read below.
            if (length > startOffset)
            {
                do
                {
                    readStatus = Read(index, startOffset);
                    index += startOffset;
                    length -= startOffset;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detail, string.Format("Reading - {0}", index));
                } while (readStatus && (length > startOffset));
            }


            if (length != 0)
            {
                if (!Read(index, length))
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detail, string.Format("Reading - {0} - error", index));
            }


            if (RawData.Count > 0)
            {
                readStatus = false;
                endofFRAMIndication = 0;
                // The data counts as complete only if exactly noOfBytes arrived and the last four
                // bytes are all 0x3B. Any other byte in those four resets the run, so it cannot
                // reach 4.
                if (noOfBytes == RawData.Count)
                {
                    for (int count = 0; count < 4; count++)
                    {
                        if (RawData[RawData.Count - 1 - count] == 0x3B)
                        {
                            endofFRAMIndication++;
                            if (endofFRAMIndication == 4)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detail, "System Details is proper" + RawData.Count.ToString());
                                readStatus = true;
                                break;
                            }
                        }
                        else
                        {
                            endofFRAMIndication = 0;
                        }
                    }
                }

                if (readStatus == false)
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detail, "System Details data length is improper " + RawData.Count.ToString());

            }
            return RawData;
        }
        /// <summary>
        /// Fram reading method for vendor board
        /// </summary>
        /// <returns> Returns the FRAM data</returns>
        private bool Read(uint startOffset, uint length)
        {
            // Reads one chunk. The request goes through VendorBoard_FRAM_Read, and after a 10 ms
            // pause the first length bytes of the returned buffer are appended to RawData.
            Byte[] data = new byte[1024];
            bool retVal = true;
            try
            {
                retVal = VendorBoard_FRAM_Read(ref data, startOffset, length);               
                HelperModule.Sleep(10);
                // When the fourth consecutive 0x3B is appended, any bytes after it in this chunk
                // are dropped and true is returned. The run counter is the field, so it can
                // continue across chunks.
                for (int index = 0; index < length; index++)
                {
                    RawData.Add(data[index]);
                    if (data[index] == 0x3B)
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
                // Exceptions are only logged; the method returns retVal as it stood.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detail, "CalibHealer => Read", ex);
            }

            return retVal;
        }

        /// <summary>
        /// Reads a block of the C3 base board or Eload FRAM.
        /// </summary>
        ///<param name="startOffset"> Start offset</param>
        ///<param name="length"> Length</param>
        ///<param name="fRAMEnum"> FRAM to read</param>
        ///<param name="isFRAMrev3"> FRAM revision 3 and above</param>
        ///<returns>bool - false when the end of the FRAM data is reached</returns>
        public bool Read(int startOffset, int length, FRAM fRAMEnum = FRAM.NONE, bool isFRAMrev3 = false)
        {
            // C3 read of one block. A request is built in this buffer, the reply is appended to
            // RawData, and the return value tells GetFRAMdata(FRAM) whether to read on.
            Byte[] data = new byte[12];
            bool continueReading = true;
            try
            {
                // Offset and length are split into low and high bytes; anything above 16 bits is
                // dropped.
                byte startAddressLSB = (byte)startOffset;
                byte startAddressMSB = (byte)(startOffset >> 8);
                byte dataLength = (byte)length;
                byte dataLengthMSB = (byte)(length >> 8);

                // Base board: the request is sent with ReadReg alone. The address and length are
                // little-endian here, while the Eload request below puts the address high byte
                // first.
                if (fRAMEnum == FRAM.C3BaseBoard)
                {
                    data[0] = 0xCD;
                    data[1] = 0x03;
                    data[2] = startAddressLSB;
                    data[3] = startAddressMSB;
                    data[4] = dataLength;
                    data[5] = dataLengthMSB;
                    HelperModule.Sleep(50);
                    QIethernetEngine.ReadReg(ref data, "");
                }
                else if (fRAMEnum == FRAM.C3Eload)
                {
                    // Eload: WriteReg sends the request, and after 100 ms a fresh 1024-byte buffer
                    // is used to fetch the reply.
                    data[0] = 0x03;
                    data[1] = 0x02;
                    data[2] = (byte)FRAM_DeviceID.Eload;
                    data[3] = 0xA0;
                    data[4] = 0x01;
                    data[5] = 0x02;
                    data[6] = startAddressMSB;
                    data[7] = startAddressLSB;
                    data[8] = dataLength;
                    data[9] = dataLengthMSB;
                    QIethernetEngine.WriteReg(data, "");
                    HelperModule.Sleep(100);
                    data = new byte[1024];
                    data[0] = 0xCD;
                    data[1] = 0x0A;
                    QIethernetEngine.ReadReg(ref data, "");
                    HelperModule.Sleep(100);
                }

                // The run counter is local and starts at zero on each call, while EndFRAMCount
                // keeps the number of completed runs across calls.
                int endMarkerCount = 0;
                for (int index = 0; index < length; index++)
                {
                    RawData.Add(data[index]);
                    if (data[index] != 0x3B)
                    {
                        endMarkerCount = 0;
                        continue;
                    }

                    endMarkerCount++;
                    if (endMarkerCount == 4)
                    {
                        EndFRAMCount++;
                        // Before revision 3 the first run ends the data. From revision 3 on it
                        // takes two runs, for example one per section. Bytes after the stopping
                        // run are not appended.
                        if (!isFRAMrev3 || EndFRAMCount == 2)
                        {
                            continueReading = false;
                            EndFRAMCount = 0;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string fram = BitConverter.ToString(RawData.ToArray());
                fram = fram.Replace("-", " 0x");
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detail, "WriteToFile : ReadValuesFromFRAM()" + ex + " FRAM data: - " + fram);
            }
            return continueReading;
        }

        /// <summary>
        /// VendorBoard_FRAM_Read.
        /// </summary>
        ///<param name="data"> Data</param>
        ///<param name="startAddress"> StartAddress</param>
        ///<param name="length"> Length</param>
        ///<returns>bool - true/false</returns>
        private bool VendorBoard_FRAM_Read(ref Byte[] data, uint startAddress, uint length)
        {
            // Outside Vendor mode one ReadReg both asks for and returns the data. In Vendor mode
            // the read is requested with WriteReg, and after 100 ms GetFRAMData fetches the reply.
            if (FWAppObj.FWHost.AppMode != AppModule.Vendor)
            {
                return FRAM_Read(ref data, startAddress, length, "VendorBoard_FRAM_Read");
            }
            else
            {
                FRAM_Write_Read(null, startAddress, length, FRAM_DeviceID.VendorSpecificBoard, Mpp_FRAM_Slave_Address.VSB_Eload_PPS, Mpp_Fram_Read_Write.Read, "VendorBoard_FRAM_Read");
                HelperModule.Sleep(100);
                return GetFRAMData(ref data, "VendorBoard_FRAM_Read");
            }
        }

        /// <summary>
        /// FRAM_Write_Read method.
        /// </summary>
        ///<param name="data"> Data</param>
        ///<param name="startaddress"> StartAddress</param>
        ///<param name="length"> Length</param>
        ///<param name="apiName">API Name</param>
        ///<returns>bool - true/false</returns>
        private bool FRAM_Write_Read(List<byte> data, uint startaddress, uint length, FRAM_DeviceID fRAM_DeviceID, Mpp_FRAM_Slave_Address fRAM_Slave_Address,
            Mpp_Fram_Read_Write fRAM_Read_Write, string apiName)
        {
            // Builds an 8-byte header with the address high byte first. A write then adds the
            // payload, and a read adds one byte holding the requested length.
            byte dataLength = (byte)length;
            if (data != null)
            {
                // The 255-byte limit is checked only when a payload list is passed, so it does not
                // apply to reads, which pass null.
                if (length > 255 || data.Count > 255)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detail, "FRAM data length is more than 255");
                    return false;
                }
            }

            // The length field is 2 for a read and payload length plus 2 for a write. The byte
            // cast wraps, so a write of 254 gives 0.
            if (fRAM_Read_Write == Mpp_Fram_Read_Write.Read)
            {
                dataLength = 2;
            }
            else if (fRAM_Read_Write == Mpp_Fram_Read_Write.Write)
            {
                dataLength += 2;
            }

            // Example: address 0x0123 becomes MSB 0x01 and LSB 0x23.
            byte startAddressLSB = (byte)(startaddress & 0xFF);
            byte startAddressMSB = (byte)((startaddress >> 8) & 0xFF);

            List<byte> framData = new List<byte>()
            {
                (byte)Mpp_Flags.FRAM_Flag,                  // Command
                (byte)Mpp_FRAM_Command.Common,              // Read/Write FRAM
                (byte)fRAM_DeviceID,                        //Device id
                (byte)fRAM_Slave_Address,                   // Slave Address
                (byte)fRAM_Read_Write,                      // FRAM Read Flag
                dataLength,                                 // Length
                startAddressMSB,                             // Address
                startAddressLSB,                              // Address

            };

            if (fRAM_Read_Write == Mpp_Fram_Read_Write.Write)
            {
                if (data != null)
                {
                    framData.AddRange(data);
                }
            }
            else
            {
                framData.Add((byte)length);
            }

            // Only the result of WriteReg is returned; no reply is read here.
            return QIethernetEngine.WriteReg(framData.ToArray(), apiName);
        }

        /// <summary>
        /// GetFRAMData method.
        /// </summary>
        ///<param name="data"> Data</param>
        ///<param name="apiName">API Name</param>
        ///<returns>bool - true/false</returns>
        private bool GetFRAMData(ref Byte[] data, string apiName)
        {
            try
            {
                // Replaces the caller's buffer with a 2-byte fetch request. ReadReg then receives
                // the reply through the same ref array.
                data = new Byte[2] { 0x8D, 0x0A };
                return QIethernetEngine.ReadReg(ref data, apiName);
            }
            catch (Exception ex)
            {
                // On an exception it logs and returns false.
                HelperModule.Debug(apiName, ex);
            }
            return false;
        }
        /// <summary>
        /// FRAM_Read method.
        /// </summary>
        ///<param name="data"> Data</param>
        ///<param name="startaddress"> StartAddress</param>
        ///<param name="length"> Length</param>
        ///<param name="apiName">API Name</param>
        ///<returns>bool - true/false</returns>
        private bool FRAM_Read(ref Byte[] data, uint startaddress, uint length, string apiName)
        {
            // A 6-byte direct read request with the address and length both little-endian.
            // Example: length 200 gives bytes 0xC8, 0x00.
            byte startAddressLSB = (byte)(startaddress & 0xFF);
            byte startAddressMSB = (byte)((startaddress >> 8) & 0xFF);
            byte dataLength = (byte)(length & 0xFF);
            byte dataLengthMSB = (byte)((length >> 8) & 0xFF);

            data = new Byte[6] { 0xCD, (byte)Mpp_FRAM_Command.Read,
                startAddressLSB,startAddressMSB, dataLength, dataLengthMSB };

            return QIethernetEngine.ReadReg(ref data, apiName);
        }

        /// <summary>
        /// Get2ByteInt method.
        /// </summary>
        ///<param name="address"> Address</param>
        ///<returns>int - Value</returns>
        private int Get2ByteInt(int address)
        {
            int value = 0;
            try
            {
                // Little-endian read at a fixed index that does not move ReadOffset. Bytes 0x34,
                // 0x12 give 0x1234; an index past the end logs and returns 0.
                value = (RawData[address + 1] << 8) + RawData[address];
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detail, "Get2ByteInt", ex);
            }
            return value;
        }

        /// <summary>
        /// Get2ByteInt method.
        /// </summary>
        ///<returns>int - Value</returns>
        public int Get2ByteInt()
        {
            // Cursor read. With ReadOffset 5 it takes index 6 as the low byte and 7 as the high
            // byte, and leaves ReadOffset at 7.
            ReadOffset++;
            int value = 0;
            try
            {
                value = (RawData[ReadOffset + 1] << 8) + RawData[ReadOffset];
                // This second increment is skipped if the read throws, so a failed read moves the
                // cursor by one only.
                ReadOffset++;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detail, "C2SystemData : Get2ByteInt()" + ex);
            }
            return value;
        }

        /// <summary>
        /// Set2ByteInt method.
        /// </summary>
        ///<param name="value"> Value</param>
        public void Set2ByteInt(int value)
        {
            // Appends the low byte then the high byte; bits above 16 are dropped.
            SetRawData.Add((byte)(value & 0xFF));
            SetRawData.Add((byte)(value >> 8));
        }

        /// <summary>
        /// Set1ByteInt method.
        /// </summary>
        ///<param name="value"> Value</param>
        public void Set1ByteInt(int value)
        {
            // Only the low 8 bits are kept.
            SetRawData.Add((byte)value);
        }

        /// <summary>
        /// SetString method.
        /// </summary>
        ///<param name="value"> Value</param>
        ///<param name="length"> Length</param>
        public void SetString(string value, int length)
        {
            try
            {
                byte[] bytearray = Encoding.UTF8.GetBytes(value);
                // An encoded value longer than length is silently skipped and adds nothing, which
                // shifts every later field.
                if (bytearray.Length > length)
                    return;
                // The array is exactly length bytes, so shorter values are padded with zeros. "AB"
                // with length 4 adds 41 42 00 00.
                byte[] finalbytearray = new byte[bytearray.Length + (length - bytearray.Length)];
                for (int count = 0; count < bytearray.Length; count++)
                    finalbytearray[count] = bytearray[count];

                for (int count = 0; count < finalbytearray.Length; count++)
                    SetRawData.Add(finalbytearray[count]);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detail, "C2SystemData : SetString()" + ex);
            }
        }

        /// <summary>
        /// Get1ByteInt method.
        /// </summary>
        ///<returns>int - Value</returns>
        public int Get1ByteInt()
        {
            int value = 0;
            ReadOffset++;
            // With ReadOffset 5 this returns index 6. Past the end it throws, because there is no
            // catch here.
            value = RawData[ReadOffset];
            return value;
        }

        /// <summary>
        /// GetString method.
        /// </summary>
        ///<param name="length"> Length</param>
        /// <returns>string - Value</returns>
        public string GetString(int length)
        {
            string value = " ";
            byte[] bytearray = new byte[length];

            int count = 0;

            try
            {
                // Consumes up to length bytes and stops at the end of RawData; unread slots stay
                // zero.
                for (int offset = ReadOffset + 1; offset < RawData.Count && count < length; offset++, count++)
                {
                    ReadOffset++;
                    bytearray[count] = RawData[offset];
                }

                // NUL bytes are removed, so zero padding written by SetString vanishes. If an
                // exception is caught, the result is a single space.
                value = Encoding.UTF8.GetString(bytearray, 0, bytearray.Length).Replace("\0", "");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Detail, "WriteToTextFile : ConvertString()" + ex);
            }
            return value;
        }


        /// <summary>
        /// ClearSetRawData method.
        /// </summary>
        public void ClearSetRawData()
        {
            // Must be called before any Set method.
            SetRawData = new List<byte>();
            SetOffset = 0;
        }

        /// <summary>
        /// ClearRawData method.
        /// </summary>
        public void ClearRawData()
        {
            // The cursor returns to 0, so the next Get reads from index 1.
            RawData = new List<byte>();
            ReadOffset = 0;
        }

        /// <summary>
        /// Decodethesheet method.
        /// </summary>
        ///<param name="strFileName">File Name</param>
        ///<param name="fRAMInput">FRAM Input /File</param>
        ///<returns>List - RowData</returns>
        public List<RowData> Decodethesheet(string strFileName, FramInput fRAMInput = FramInput.File)
        {
            // Parses the FRAM layout into one RowData per row. Fields are: 0 FRAM_ID name, 1 hex
            // address, 2 decimal byte count, 3 value, 4 description, and an optional 5 which is 1
            // for string values.
            int sum = 0;
            int block = 0;
            RowData rowData = null;
            List<RowData> mylist = new List<RowData>();
            try
            {
                string[] lines = new string[0];
                // Rows come from the file's lines or from a string split on '|'. Any other input
                // mode leaves the list empty.
                if (fRAMInput == FramInput.File)
                {
                    string[] text = File.ReadAllLines(strFileName);
                    lines = new string[text.Length];
                    lines = text;
                }
                if (fRAMInput == FramInput.String)
                {
                    string[] text = strFileName.Split('|');
                    lines = new string[text.Length];
                    lines = text;
                }

                for (int lineIdx = 0; lineIdx < lines.Length; lineIdx++)
                {
                    string[] splitValues = lines[lineIdx].Split(',');
                    // Rows with fewer than five fields and the header row that starts with "ID"
                    // are skipped.
                    if (splitValues.Length < 5)
                        continue;
                    if (splitValues[0] == "ID")
                        continue;
                    FRAM_ID blockType = FRAM_ID.NONE;
                    // A name that does not parse leaves blockType as NONE.
                    Enum.TryParse(splitValues[0], out blockType);

                    // A BLOCK_ID row sets the current block from its value field. That block is
                    // stamped on this row and on every following row until the next BLOCK_ID row.
                    if (blockType == FRAM_ID.BLOCK_ID)
                        Int32.TryParse(splitValues[3], out block);


                    uint startAddress = Convert.ToUInt32(splitValues[1], 16);
                    int noOfBytes = Convert.ToInt32(splitValues[2], 10);
                    sum = sum + noOfBytes;
                    string stringValue = splitValues[3];
                    byte[] byteValue = new byte[noOfBytes];
                    // Reads a sixth field; a row with exactly five fields is treated as numeric.
                    int isSring = splitValues.Length > 5 ? Convert.ToInt32(splitValues[5], 10) : 0;
                    if (isSring == 1)
                    {
                        // String values are copied as UTF-8 into a buffer of noOfBytes. A longer
                        // value throws, which ends parsing and returns the rows read so far.
                        byte[] bytearray = Encoding.UTF8.GetBytes(stringValue);
                        for (int stringcount = 0; stringcount < bytearray.Length; stringcount++)
                            byteValue[stringcount] = bytearray[stringcount];
                    }
                    else
                    {
                        if (stringValue == "")
                            stringValue = "0";
                        // Only "0A0A" is parsed as hex; every other value is decimal.
                        if (stringValue == "0A0A")
                        {
                            uint byteData = Convert.ToUInt32(stringValue, 16);
                            if (noOfBytes > 0)
                                byteValue[0] = (byte)(byteData & 0xFF);
                            if (noOfBytes > 1)
                                byteValue[1] = (byte)((byteData >> 8) & 0xFF);
                        }
                        else
                        {
                            // Only the low two bytes are stored, little-endian. "300" is 0x12C,
                            // which gives 0x2C, 0x01.
                            uint byteData = Convert.ToUInt32(stringValue, 10);
                            if (noOfBytes > 0)
                                byteValue[0] = (byte)(byteData & 0xFF);
                            byteData >>= 8;

                            if (noOfBytes > 1)
                                byteValue[1] = (byte)(byteData & 0xFF);
                        }
                    }
                    rowData = new RowData(blockType, startAddress, noOfBytes,
                        stringValue, byteValue);
                    rowData.FramBlock = (FRAM_Blocks)block;
                    rowData.Description = splitValues[4];
                    mylist.Add(rowData);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed; the list holds every row parsed before the failure.
                ex.ToString();
            }
            return mylist;
        }
        #region Writing Code


        public bool WriteCalibration(List<Byte> data, uint offset, FRAM fRAM = FRAM.C3BaseBoard)
        {
            // Writes in chunks of 247 bytes with a 500 ms pause after each. Only the result of the
            // last Write is returned.
            uint writeLength = 247;
            uint currentOffset = offset;
            bool retVal = false;
            // Example with 600 bytes at offset 0: the loop writes 247 at 0 and 247 at 247, leaving
            // 106. Then 106 is not above 247, so the loop ends and the write below sends them at
            // 494.
            if (data.Count > writeLength)
            {
                int noofbytestowrite = data.Count;
                do
                {
                    List<byte> writebytes = new List<byte>();
                    for (int i = 0; i < writeLength; i++)
                    {
                        writebytes.Add(data[i]);
                        noofbytestowrite--;
                    }

                    retVal = Write(writebytes, currentOffset, fRAM);
                    currentOffset += writeLength;
                    HelperModule.Sleep(500);
                    // The written bytes are removed from the caller's list, so it is left empty
                    // after the call.
                    data.RemoveRange(0, (int)writeLength);

                } while (noofbytestowrite > writeLength);
            }

            if (data.Count > 0)
                retVal = Write(data, currentOffset, fRAM);
            HelperModule.Sleep(500);
            return retVal;
        }


        private bool Write(List<byte> data, uint offset, FRAM card = FRAM.C3BaseBoard)
        {
            // Header: flag, card value, zero, slave address, a length of payload plus 2, and the
            // offset high byte first. Callers keep the payload within 247 bytes so the length byte
            // does not wrap.
            List<byte> framData = new List<byte>()
            {
                (byte)Mpp_Flags.FRAM_Flag,                        // Command Byte
                (byte)card,                                  // Board Address
                0x00,
                (byte)Mpp_FRAM_Slave_Address.C3_BaseBoard_Bank1, // Slave Address
                (byte)(data.Count + 2),                          // Length ( data to write + 2(W/R flag, offset)) 
                (byte)((offset >> 8) & 0xFF),                    // Start Address
                (byte)(offset & 0xFF)                    // Start Address
            };

            for (int count = 0; count < data.Count; count++)
            {
                framData.Add(data[count]);
            }

            return QIethernetEngine.WriteReg(framData.ToArray(), "");

        }

        /// <summary>
        /// Write data in Eload FRAM.
        /// </summary>
        ///<param name="FRAMInput"> Data</param>
        ///<param name="inofbytes"> No of Bytes</param>
        ///<param name="uioffset"> StartOffset</param>
        ///<returns>bool - True/False </returns>
        public bool WriteC3Eload(List<byte> FRAMInput, int inofbytes , uint uioffset)
        {
            // Writes Eload FRAM in packets of at most 243 data bytes after a 7-byte header,
            // advancing the offset by 243 per packet and pausing 100 ms after each. The returned
            // result is that of the last packet.
            bool retVal = false;
            int iTotalBytes = 0;
            int inoOfBytesWritten = 0;
            int MAX_NO_OF_BYTES_TO_WRITE = 250;
            int noOfBytesForContigousSPIWrite = 243;
            int iconstantBytesToAdd = 2;//2 is For CMD id and start offset
            int ioffset = 100;
            int pktHeaderSize = 7;
            try
            {
                // The inofbytes argument is overwritten here and is only used for the length byte
                // of a single short packet.
                inofbytes = Math.Min(FRAMInput.Count, noOfBytesForContigousSPIWrite);
                byte[] data = new byte[FRAMInput.Count + pktHeaderSize];
                byte[] moddatatowrite = new byte[(MAX_NO_OF_BYTES_TO_WRITE + 10)];
                //MPP Header Flag,command,startaddress
                data[0] = (byte)Mpp_Flags.FRAM_Flag;  // FRAM Flag
                data[1] = 0x05;// Command
                data[2] = 0x00;
                data[3] = 0xA0;
                data[4] = (byte)(inofbytes + iconstantBytesToAdd);
                data[5] = (byte)(uioffset >> 8);
                data[6] = (byte)(uioffset);
                for (int index = 0; index < FRAMInput.Count; index++)
                    data[index + pktHeaderSize] = FRAMInput[index];
                
                // The total counts data bytes only, so after each full packet the 243 data bytes
                // sent are subtracted.
                iTotalBytes = FRAMInput.Count;
                inoOfBytesWritten = pktHeaderSize;// mpp header added
                // A payload of 243 bytes or more gives at least 250 bytes with the header and
                // takes the multi-packet path.
                if (data.Length >= MAX_NO_OF_BYTES_TO_WRITE)
                {
                    do
                    {
                        moddatatowrite[0] = data[0]; //assining MPP flag command , slave id ,Write command
                        moddatatowrite[1] = data[1];
                        moddatatowrite[2] = data[2];
                        moddatatowrite[3] = data[3];

                        // Each full packet goes out in a 260-byte buffer; only bytes 0–249 are
                        // filled, and the rest stay zero.
                        moddatatowrite[4] = (byte)(noOfBytesForContigousSPIWrite + iconstantBytesToAdd); //no of bytes
                        moddatatowrite[5] = (byte)(uioffset >> 8);//start address
                        moddatatowrite[6] = (byte)(uioffset); //start address last byte
                        for (int count = pktHeaderSize; count < MAX_NO_OF_BYTES_TO_WRITE; count++)
                        {
                            moddatatowrite[count] = data[inoOfBytesWritten]; // data to be wriiiten
                            inoOfBytesWritten++;
                        }
                        retVal = QIethernetEngine.WriteReg(moddatatowrite, "");                        
                        HelperModule.Sleep(ioffset);
                        moddatatowrite = new byte[MAX_NO_OF_BYTES_TO_WRITE + 10];
                        iTotalBytes -= noOfBytesForContigousSPIWrite;
                        uioffset += (uint)noOfBytesForContigousSPIWrite;
                    } while (iTotalBytes > noOfBytesForContigousSPIWrite);
                    // Example with 500 bytes: two packets of 243 leave 14, sent at offset plus
                    // 486. With exactly 243 nothing remains and no extra packet is sent.
                    if (iTotalBytes != 0)
                    {
                        moddatatowrite[0] = data[0]; //assining MPP flag command , slave id ,Write command
                        moddatatowrite[1] = data[1];
                        moddatatowrite[2] = data[2];
                        moddatatowrite[3] = data[3];

                        moddatatowrite[4] = (byte)(iTotalBytes + iconstantBytesToAdd); //no of bytes
                        moddatatowrite[5] = (byte)(uioffset >> 8);//start address
                        moddatatowrite[6] = (byte)(uioffset); //start address last byte
                        for (int indexcount = 0; indexcount < iTotalBytes; indexcount++)
                        {
                            moddatatowrite[indexcount + pktHeaderSize] = data[inoOfBytesWritten]; // data to be wriiiten
                            inoOfBytesWritten++;
                        }
                        retVal = QIethernetEngine.WriteReg(moddatatowrite, "");                        
                        HelperModule.Sleep(ioffset);
                    }
                }
                else
                {
                    // A short payload is sent as a single packet, whose header length counts its
                    // data bytes.
                    retVal = QIethernetEngine.WriteReg(data, "");                    
                    HelperModule.Sleep(ioffset);
                }
                Thread.Sleep(100);
            }
            catch (Exception ex)
            {
                retVal = false;
                // Failure is reported in a message box, and false is returned.
                MessageBox.Show("FRAM Write Failed : Please restart the board and Upload again - " + ex.ToString());
            }
            return retVal;
        }



        #endregion
        #endregion
    }

    #region RowData
    /// <summary>
    /// One parsed layout row. Decodethesheet sets FramBlock and Description after construction.
    /// </summary>
    public class RowData
    {
        public FRAM_ID FramID { get; set; } = FRAM_ID.NONE;
        public FRAM_Blocks FramBlock { get; set; } = FRAM_Blocks.NONE;
        public uint StartAddress { get; set; } = 0;
        public int NumberOfBytes { get; set; } = 0;
        public string StringValue { get; set; } = "";
        public byte[] ByteValue { get; set; } = null;
        public string Description { get; set; } = "";

        public RowData(FRAM_ID framID, uint startAddress, int noOfBytes, string stringValue, byte[] byteValue)
        {
            FramID = framID;
            StartAddress = startAddress;
            NumberOfBytes = noOfBytes;
            StringValue = stringValue;
            ByteValue = byteValue;
        }
    }
    #endregion
}
