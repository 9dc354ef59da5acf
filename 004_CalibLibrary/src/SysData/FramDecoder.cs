/*
 * Parses FRAM layout rows, given as comma-separated lines or as RowDataJson objects, into RowData
 * with each value packed into a byte array, then groups them into blocks. Each Decode overload
 * runs DecodeEachRow on every entry, logs and drops rows that fail, and passes the rest to
 * DecodeEachBlock. Grouping walks rows in order: BLOCK_START opens a numbered block, rows whose ID
 * contains ID, CHECK or LENGTH open a block with index -1, and each run ends before the next
 * BLOCK_START or END_FRAM row. Errors are logged through HelperModule.Debug rather than thrown.
 */
using CalibLibrary.Helper;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace CalibLibrary.SysData
{
    /// <summary>
    /// Dictionary key for a block. It has no equality override, so keys match by reference and
    /// callers find blocks by enumerating.
    /// </summary>
    public class FramBlockDetails
    {
        public string ID { get; set; }
        public int Index { get; set; }

        /// <summary>
        /// Sum of NumberOfBytes over the block's rows; left at 0 for the END_FRAM entry.
        /// </summary>
        public int BlockLength { get; set; }
    }
    public class FramDecoder
    {
        public FramDecoder()
        {
        }
        /// <summary>
        /// Expects lines of at least six comma-separated columns: ID, hex offset, byte count,
        /// value, description, param. A header line whose first column is ID and any shorter line
        /// are dropped as null.
        /// </summary>
        public Dictionary<FramBlockDetails, List<RowData>> Decode(string[] values)
        {
            Dictionary<FramBlockDetails, List<RowData>> keyValuePairs = new Dictionary<FramBlockDetails, List<RowData>>();
            try
            {
                List<RowData> rawlist = new List<RowData>();
                foreach (var item in values)
                {
                    var fd = DecodeEachRow(item);
                    if(fd != null)
                        rawlist.Add(fd);
                    else
                        HelperModule.Debug("Error: " + item);
                }
                // DecodeEachBlock catches its own errors, so a grouping failure still returns the
                // blocks built before it.
                keyValuePairs = DecodeEachBlock(rawlist);
            }
            catch (Exception ex)
            {
                HelperModule.Debug(MethodBase.GetCurrentMethod().Name, ex);
            }
            return keyValuePairs;
        }

        /// <summary>
        /// Same pipeline as the string overload, for rows already split into named fields.
        /// </summary>
        public Dictionary<FramBlockDetails, List<RowData>> Decode(List<RowDataJson> values)
        {
            Dictionary<FramBlockDetails, List<RowData>> keyValuePairs = new Dictionary<FramBlockDetails, List<RowData>>();
            try
            {
                List<RowData> rawlist = new List<RowData>();
                foreach (var item in values)
                {
                    var fd = DecodeEachRow(item);
                    if (fd != null)
                        rawlist.Add(fd);
                    else
                        HelperModule.Debug("Error: " + item);
                }
                keyValuePairs = DecodeEachBlock(rawlist);
            }
            catch (Exception ex)
            {
                HelperModule.Debug(MethodBase.GetCurrentMethod().Name, ex);
            }
            return keyValuePairs;
        }

        /// <summary>
        /// The offset is parsed as hex (1A gives 26) and the byte count as decimal. The value
        /// column is also tried as an integer for FramBlockNumber, which stays 0 when it is not
        /// numeric.
        /// </summary>
        private RowData DecodeEachRow(string line)
        {
            int framBlockNumber = 0;
            try
            {
                var items = line.Split(',');
                if (items.Length < 6 || (items[0] == "ID"))
                    return null;
                var fram_ID = items[0].Replace(" ", "");
                uint start_Adddress = Convert.ToUInt32(items[1],16);
                int noOfBytes = Convert.ToInt32(items[2], 10);
                int.TryParse(items[3], out framBlockNumber);
                string value = items[3];
                // Sized by the byte-count column. Param 1 text longer than this throws
                // IndexOutOfRangeException, which the catch turns into a null row; shorter text
                // leaves the remaining bytes zero.
                byte[] byteValue = new byte[noOfBytes];
                int param = Convert.ToInt32(items[5], 10);
                if (param == 1)
                {
                    //byte array
                    byte[] bytes = Encoding.UTF8.GetBytes(value);
                    for(int i = 0; i < bytes.Length; i++)
                    {
                        byteValue[i] = bytes[i];
                    }
                }
                else
                {
                    // An empty numeric value counts as 0, so the bytes stay zero and StringValue
                    // is stored as "0".
                    if(value == "")
                    {
                        value = "0";
                    }
                    // The literal 0A0A is the only value parsed as hex; it fills at most the first
                    // two bytes, low byte first, and any further bytes stay zero.
                    if(value == "0A0A")
                    {
                        var c3temp = Convert.ToUInt32(value,16);
                        if(noOfBytes > 0)
                            byteValue[0] = (byte)(c3temp & 0xFF); //low
                        if (noOfBytes > 1)
                            byteValue[1] = (byte)((c3temp >> 8) & 0xFF); // high
                    }
                    else
                    {
                        ulong outValue = 0;
                        // Values over four bytes are parsed as 64-bit. A number too large for the
                        // chosen type throws OverflowException and the row becomes null. Otherwise
                        // the number is split little-endian, so 258 in 2 bytes gives [0x02, 0x01],
                        // and bytes past the eighth are zero.
                        if (noOfBytes > 4)
                        {
                            outValue = Convert.ToUInt64(value, 10);
                        }
                        else
                        {
                            outValue = Convert.ToUInt32(value, 10);
                        }
                        for (int i = 0; i < noOfBytes; i++)
                        {
                            byteValue[i] = (byte)(outValue & 0xFF);
                            outValue >>= 8;
                        }
                    }                    
                }                 
                // Description comes from the fifth column; any column after the sixth is ignored.
                RowData rowData = new RowData(fram_ID, start_Adddress, noOfBytes, value, byteValue, param)
                {
                    FramBlockNumber = framBlockNumber,
                    Description = items[4]
                };
                return rowData;
            }
            catch(Exception ex) 
            {
                HelperModule.Debug(MethodBase.GetCurrentMethod().Name, ex);
            }
            return null;
        }

        /// <summary>
        /// Mirrors the string overload field for field, but has no header or column-count check. On
        /// failure it logs the fields joined by commas and returns null.
        /// </summary>
        private RowData DecodeEachRow(RowDataJson line)
        {
            int framBlockNumber = 0;
            try
            {                
                var fram_ID = line.ID.Replace(" ", "");
                uint start_Adddress = Convert.ToUInt32(line.Offset, 16);
                int noOfBytes = Convert.ToInt32(line.NumberOfBytes, 10);
                int.TryParse(line.Value, out framBlockNumber);
                string value = line.Value;
                byte[] byteValue = new byte[noOfBytes];
                int param = Convert.ToInt32(line.Param, 10);
                if (param == 1)
                {
                    //byte array
                    byte[] bytes = Encoding.UTF8.GetBytes(value);
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        byteValue[i] = bytes[i];
                    }
                }
                else
                {
                    if (value == "")
                    {
                        value = "0";
                    }
                    if (value == "0A0A")
                    {
                        var c3temp = Convert.ToUInt32(value, 16);
                        if (noOfBytes > 0)
                            byteValue[0] = (byte)(c3temp & 0xFF); //low
                        if (noOfBytes > 1)
                            byteValue[1] = (byte)((c3temp >> 8) & 0xFF); // high
                    }
                    else
                    {
                        ulong outValue = 0;
                        if (noOfBytes > 4)
                        {
                            outValue = Convert.ToUInt64(value, 10);
                        }
                        else
                        {
                            outValue = Convert.ToUInt32(value, 10);
                        }
                        for (int i = 0; i < noOfBytes; i++)
                        {
                            byteValue[i] = (byte)(outValue & 0xFF);
                            outValue >>= 8;
                        }
                    }
                }
                RowData rowData = new RowData(fram_ID, start_Adddress, noOfBytes, value, byteValue, param)
                {
                    FramBlockNumber = framBlockNumber,
                    Description = line.Description
                };
                return rowData;
            }
            catch (Exception ex)
            {
                string line_raw = line.ID + "," + line.Offset + "," + line.NumberOfBytes + "," + line.Value + "," + line.Param + "," + line.Description;
                HelperModule.Debug(ex.Message + " : " + line_raw);
            }
            return null;
        }
        /// <summary>
        /// For BLOCK_START the block takes its ID and number from the following row, and every row
        /// in the run, BLOCK_START included, is stamped with that number and added to the length.
        /// E.g. BLOCK_START (2 bytes), X with value 5 (4 bytes), Y (1 byte), then END_FRAM gives
        /// key {ID X, Index 5, BlockLength 7}. Rows before any opening row are skipped.
        /// </summary>
        private Dictionary<FramBlockDetails, List<RowData>> DecodeEachBlock(List<RowData> framDataList)
        {
            Dictionary<FramBlockDetails, List<RowData>> dictionary = new Dictionary<FramBlockDetails, List<RowData>>();
            try
            {
                int framBlockIndex = 0;
                string framBlockID = "";
                List<RowData> rawList = new List<RowData>();
                for (int i = 0; i < framDataList.Count; i++)
                {
                    int length = 0;
                    List<RowData> data = new List<RowData>();
                    if (framDataList[i].FramID == "BLOCK_START")
                    {
                        framBlockIndex = framDataList[i + 1].FramBlockNumber;
                        framBlockID = framDataList[i + 1].FramID;
                        data.Clear();
                        // The inner loop advances i itself and stops on the run's last row, so the
                        // outer i++ lands on the next BLOCK_START or END_FRAM.
                        while(true)
                        {
                            framDataList[i].FramBlockNumber = framBlockIndex;
                            length += framDataList[i].NumberOfBytes;
                            data.Add(framDataList[i]);
                            if (framDataList[i + 1].FramID == "END_FRAM" || framDataList[i + 1].FramID == "BLOCK_START")
                                break;
                            i++;
                        }                        
                        // Each block gets a new key object, so repeated IDs never collide in the
                        // dictionary.
                        dictionary.Add(new FramBlockDetails { ID = framBlockID, Index = framBlockIndex, BlockLength = length }, data);
                    }
                    else if (framDataList[i].FramID.Contains("ID") || framDataList[i].FramID.Contains("CHECK") || framDataList[i].FramID.Contains("LENGTH"))
                    {
                        data.Clear();
                        framBlockID = framDataList[i].FramID;
                        while (true)
                        {
                            framDataList[i].FramBlockNumber = -1;
                            length += framDataList[i].NumberOfBytes;
                            data.Add(framDataList[i]);
                            if (framDataList[i + 1].FramID == "END_FRAM" || framDataList[i + 1].FramID == "BLOCK_START")
                                break;
                            i++;
                        }
                        dictionary.Add(new FramBlockDetails { ID = framBlockID, Index = -1, BlockLength = length }, data);
                    }
                    else if (framDataList[i].FramID.Contains("END_FRAM"))
                    {
                        data.Clear();
                        data.Add(framDataList[i]);
                        data.Add(framDataList[i]);
                        data.Add(framDataList[i]);
                        dictionary.Add(new FramBlockDetails { ID = framDataList[i].FramID, Index = -2 }, data);
                        i += 2;
                    }
                }
            }
            catch (Exception ex)
            {
                HelperModule.Debug(MethodBase.GetCurrentMethod().Name, ex);
            }
            return dictionary;
        }
    }

    /// <summary>
    /// One parsed layout row: StartAddress from the hex offset, ByteValue the value packed into
    /// NumberOfBytes bytes, StringValue the value text as used for packing.
    /// </summary>
    public class RowData
    {
        public string FramID { get; set; }

        public int FramBlockNumber { get; set; }

        public uint StartAddress { get; set; }

        public int NumberOfBytes { get; set; }

        public string StringValue { get; set; }

        public byte[] ByteValue { get; set; }

        public string Description { get; set; }

        public int Parameter { get; set; }

        public RowData(string framID, uint startAddress, int noOfBytes, string stringValue, byte[] byteValue, int parameter)
        {
            FramID = framID;
            StartAddress = startAddress;
            NumberOfBytes = noOfBytes;
            StringValue = stringValue;
            ByteValue = byteValue;
            Parameter = parameter;
        }
        /// <summary>
        /// Prints StartAddress in decimal rather than the hex it was parsed from, and leaves out
        /// ByteValue and FramBlockNumber.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0},{1},{2},{3},{4},{5}", FramID, StartAddress, NumberOfBytes, StringValue, Description, Parameter);
        }
    }

    /// <summary>
    /// All fields are raw strings; DecodeEachRow parses Offset as hex and NumberOfBytes and Param
    /// as decimal.
    /// </summary>
    public class RowDataJson
    {
        public string ID { get; set; }
        public string Offset { get; set; }
        public string NumberOfBytes { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public string Param { get; set; }
    }
}
