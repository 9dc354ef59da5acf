/*
 * Builds and inspects the controller's eSDF configuration image. Raw bytes enter through
 * SetConfigurationData, which calls SetConfigurationCRCData to store the JSON text in
 * ConfigurationData.ProcessedData (and, when connected, a CRC from the first word). It then parses
 * the text into message templates, patches chosen bytes of each packet, and lays out a PeekBytes
 * header, the templates' index bytes and zero padding in SaveImage. RefreshConfig restores one
 * field from a backup copy and re-serialises through SetReferenceSelection, which overwrites
 * ProcessedData. Format_ESDF, TrimMessageBeforeShow, Trimmedlogger and TrimMessage turn the stored
 * text into address-labelled hex rows, sharing the HEADER step size, the data field and the
 * DescConstants field table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text; 
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.Serialization;
using System.Data.SQLite;
using System.Data.Common;
using System.Data;
using DevComponents.DotNetBar;
using System.Runtime.Serialization.Formatters.Binary;
using static AppFrameWork.HexViewerControl;

namespace AppFrameWork
{
    #region Structues
    /// <summary>
    /// Holds one debug value as an unsigned integer, a signed integer or a byte array. Bytes is
    /// null until assigned.
    /// </summary>
    [DataContract]
    public class DebugFields
    {
        public uint UInt { get; set; }
        public int Int { get; set; }
        public byte[] Bytes { get; set; }

    }
    /// <summary>
    /// A pair of byte arrays with the same names as the ConfigurationData members that
    /// SetConfigurationData fills. Both are null until assigned.
    /// </summary>
    public class SerializeObject
    {
        public byte[] DebugData;
        public byte[] RuntimeData;
    }
    #endregion

    public partial class Controller
    {
        /// <summary>
        /// Starts ConfigurationData with empty, not null, DataStreamResponse, PhaseData and Packet
        /// arrays, so loops over them work before any configuration arrives. ConfigrationSettings
        /// stays null until assigned, and SetConfigurationData checks for that before reading
        /// BufferLocation.
        /// </summary>
        public Controller()
        {
            this.ConfigurationData = new ConfigurationData();
            this.ConfigurationData.DataStreamResponse = new DataStreamResponse[]{};
            this.ConfigurationData.PhaseData = new CustomPhase[]{};
            this.ConfigurationData.Packet = new CustomPacketInformation[]{};
        }
        #region Events
        /// <summary>
        /// Handlers receive the text and the MessageBoxIcon to show with it.
        /// </summary>
        public delegate void DelegateExceptionInfo(string Message, MessageBoxIcon icon);
        /// <summary>
        /// With no subscriber the event field is null, so raising code has to check it before
        /// invoking.
        /// </summary>
        public event DelegateExceptionInfo MessageInfo;

        public delegate void DelegateLogUpdate(string Message);
        /// <summary>
        /// Carries a single log line to subscribers. It is null while no handler is attached.
        /// </summary>
        public event DelegateLogUpdate UpdateController_Log;
        #endregion
        #region ConnectedProperties
        /// <summary>
        /// This property saves and update the controller settings from configration on successful connection or through serial port manual
        /// </summary>
        public CONFIG ConfigrationSettings { get; set; }

        /// <summary>
        /// This property saves and update the configuration data on successful connection or through serial port manual
        /// </summary>
        public ConfigurationData ConfigurationData { get; set; }
        #endregion
        #region Methods
        
        /// <summary>
        /// This fucntion is used to rollback ESDF that are modified as per UI
        /// </summary>
        /// <param name="Tag"></param>
        /// <returns></returns>
        public byte[] RefreshConfig(RefFields Tag)
        {
            // original is parsed from the text that RestoreFromBackup returns, and current from
            // the live ProcessedData. Both are new objects, so writing into current leaves
            // original untouched.
            var original  = JsonConvert.DeserializeObject<ESDF>(RestoreFromBackup(this.ConfigurationData.ProcessedData));
            var current = JsonConvert.DeserializeObject<ESDF>(this.ConfigurationData.ProcessedData);
           
            // The field is written into current, and the returned image is built from current.
            SetValue(Tag, original, current);
            // SetReferenceSelection also replaces ProcessedData. After this call the live text
            // already contains the restored field, and the bytes returned are that same text.
            return SetReferenceSelection(current, Tag);
            
        }
        /// <summary>
        /// This function is used for setting value back in eSDF for corresponding 
        ///     Path - Parent and set value fucion is inbuild with atrribute from their declaration
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="original"></param>
        /// <param name="current"></param>
        public void SetValue(RefFields tag, ESDF original, ESDF current)
        {
            // The CopyPath attribute is read from the ComboBoxEntrie enum member. Its PPath and
            // CPath name the two members of current that are written below.
            CopyPath parent = Description.GetAttributeOfType<CopyPath>(tag.ComboBoxEntrie);
            //B4 reverting back SerialNumber is Ascii(string) hence its need to be set with base64 data
            String value = tag.ComboBoxKey == ESDFElement.SerialNumber ? 
                                                Convert.ToBase64String(original.SerialNumber) :
                                                "";

            // Both writes use InvokeMember with SetProperty on current, so each path must name a
            // writable property reachable from an ESDF object. PPath receives the whole original
            // ESDF and CPath receives the string chosen above.
            Description.InvokeMember(current, parent.PPath, new object[] { original }, BindingFlags.SetProperty);
            Description.InvokeMember(current, parent.CPath, new object[] { value }, BindingFlags.SetProperty);
        }
        /// <summary>
        /// This function will build the packet from combination of eSDF and reference packets
        /// </summary>
        /// <param name="eSDF">eSDF after assigning all packet info</param>
        /// <param name="Tag">Refernce Fields after assigning all the info </param>
        /// <returns></returns>
        public byte[] SetReferenceSelection(ESDF eSDF, RefFields Tag)
        {
            // The ESDF is serialised to UTF-8 JSON and passed through SetReferenceJson. The text
            // that comes back becomes the new ProcessedData, and the method returns that text
            // re-encoded as UTF-8.
            byte[] eSDF_js_array = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(eSDF));
            this.ConfigurationData.ProcessedData = SetReferenceJson(eSDF_js_array, Tag);
            return Encoding.UTF8.GetBytes(this.ConfigurationData.ProcessedData);
        }
        /// <summary>
        /// Formating eSDF contents to string
        /// </summary>
        /// <param name="uselocal"></param>
        /// <returns></returns>
        public String Format_ESDF(bool uselocal)
        {
            String finalString;
            //Adding eLoad Information
            finalString = "\nElectronic Load Connected :\t" + eLoadConnectedStatus + "\n";
            // The host machine name is what appears under the "Controller Running File" heading.
            finalString = finalString + "Controller Running File :\n" + Environment.MachineName + "\n";

            //B4 Adding the reference is important as it do the crc calculation
            TrimMessageBeforeShow(this.ConfigurationData.ProcessedData, out var datastr, out var crc);
            // This call sits outside the try block. A null Delemiter or a ProcessedData without a
            // delimiter character therefore throws out of Format_ESDF instead of reaching the
            // dialog below. data ends up as the second split piece, a space, and then the CRC
            // text.
            data = datastr + crc; // Updating data with CRC (C3 OR UI)
            
            //Adding the eSDF contents to string
            finalString = finalString + "Formatted Control JSON :\n";

            // Any exception raised by the loops lands in the catch, which asks the user how to
            // continue. One example is data holding fewer characters than a row needs, which makes
            // Substring throw.
            try
            {
                // UI eSDF if fw is enable 
                if ((uselocal == true) && (this.ConfigurationData.ProcessedData != null))
                {
                    //Built in method to get all elements in eSDF
                    foreach (FieldInfo fieldInfo in typeof(DescConstants) // Reading the haderdescription from DescConstants as changes appear very less are designated static field
                                               .GetFields()
                                               .Where(fi => fi.IsStatic && fi.IsInitOnly))
                    {
                        //If description is empty it gives the 'field name' of the static field
                        string[] desc = Description.GetDescription(fieldInfo);
                        // desc[0] is the first address and desc[1] the number of rows, both as
                        // decimal text. For desc {"16", "3"} the rows are labelled 0x0010, 0x0010
                        // + HEADER and 0x0010 + 2*HEADER, and each shows the next 2*HEADER hex
                        // characters of data, two characters per byte. start goes back to 0 for
                        // every DescConstants field.
                        int start = 0;
                        for (int i = Convert.ToInt32(desc[0]), j = 0; j < Convert.ToInt32(desc[1]); i += HEADER, j++)

                        {
                            finalString = finalString + "[0x" + i.ToString("X").PadLeft(4, '0') + "] : " 
                                              + fieldInfo.GetValue(null) + " : "
                                              + data.Substring(start, (HEADER * 2)) + "\n";

                            start = start + (HEADER * 2);
                        }
                    }
                }
                else // C3 eSDF Details     
                {
                    //Built in method to get all elements in eSDF
                    foreach (FieldInfo fieldInfo in typeof(DescConstants) 
                                             .GetFields().Where(fi => fi.IsStatic && fi.IsInitOnly))
                    {

                        // Same row layout as the branch above. This branch runs when uselocal is
                        // false or ProcessedData is null.
                        string[] desc = Description.GetDescription(fieldInfo);

                        int start = 0;
                        for (int i = Convert.ToInt32(desc[0]), j = 0; j < Convert.ToInt32(desc[1]); i += HEADER, j++)

                        {
                            finalString = finalString + "[0x" + i.ToString("X").PadLeft(4, '0') + "] : "
                                          + fieldInfo.GetValue(null) + " : "
                                          + data.Substring(start, (HEADER * 2)) + "\n";
                            start = start + (HEADER * 2);
                        }

                    }
                }
                return finalString;
            }
            catch(Exception ex)
            {
                //This is the place most akways fails hence giving precaution 
                DialogResult errordialog = MessageBox.Show(@"Formatting the device eSDF failed! Please check the device eSDF file AN1017809A0C5DJZZ.json and google Json format checker to fix.'", @"
               
                   Cannot read eSDF values in formatted format.
                   Click 'yes' for formatting class_1 device eSDF file.
                   Click 'NO' for Trimmed log generation.
                   Click 'Cancel' to skip log generation.", MessageBoxButtons.YesNoCancel);

                // Yes returns the literal "VALUE ZERO". No dumps data through Trimmedlogger.
                // Cancel, or closing the dialog, which a YesNoCancel box reports as Cancel,
                // returns "ERROR".
                if (errordialog == DialogResult.Yes)
                    return "VALUE ZERO";
                else if (errordialog == DialogResult.No)
                    return Trimmedlogger(Encoding.UTF8.GetBytes(data));
                else
                    return "ERROR";
            }
        }

        /// <summary>
        /// Each character of this string acts as a separator on its own in TrimMessageBeforeShow.
        /// It must be set before Format_ESDF runs, because calling ToCharArray on null throws.
        /// </summary>
        public string Delemiter;
        /// <summary>
        /// This function will seperate the header info and content info
        /// </summary>
        /// <param name="hexMessage">message from SSBL</param>
        /// <param name="formattedString">corrupted data</param>
        /// <param name="crc">crc</param>
        /// <returns>string </returns>
        public string TrimMessageBeforeShow(string hexMessage, out string formattedString, out string crc)
        {
            //Depericated Note: This function can used only for the Json with build in packets types
            // At one point of time it would have been used for if C3
            //Now its used for CRC calcuation 

            string[] split = hexMessage.Split(Delemiter.ToCharArray());
            //CRC32C from C3 will be used until UI
            crc = this.ConfigurationData.CRC == null ? conversion.get_Crc(split[1].ToCharArray()) : conversion.ConvertInt32ToHexString((int)this.ConfigurationData.CRC);
            // Only the second piece of the split is used, so the text needs at least one delimiter
            // character. With Delemiter "|" and text "hdr|payload|x", formattedString is "payload
            // " with a trailing space. The CRC is computed from "payload" when
            // ConfigurationData.CRC is null; otherwise it is the stored CRC converted to hex.
            formattedString = split[1] + ' ';
            // The return value is the same string as the formattedString out parameter.
            return formattedString;

        }

        /// <summary>
        /// This function trim the raw data as per the CustomController.Json and returns the formmated data
        /// <param name="Reference">Definitions of package</param>
        /// </summary>
        /// <returns>STRING</returns>
        public String Trimmedlogger(byte[] Reference)
        {
            String lastfinalString = "";
            List<Reference> Ref_Config = new List<Reference>();
            // On text that is not a JSON list of Reference, the JsonException is swallowed and
            // Ref_Config stays an empty list. Exceptions of other types still propagate.
            try
            {
                Ref_Config = JsonConvert.DeserializeObject<List<Reference>>(Encoding.UTF8.GetString(Reference));
            }
            catch (JsonException)
            {
            }


            foreach (FieldInfo fieldInfo in typeof(DescConstants).GetFields())
            {
                string[] desc = Description.GetDescription(fieldInfo);
                lastfinalString = lastfinalString + "\n FormattingJson failed, so Trimmed start - 0x" + Convert.ToInt32(desc[0]).ToString("X");


            }
            lastfinalString = TrimMessage(Encoding.UTF8.GetString(Reference));

            return lastfinalString;
        }
        /// <summary>
        /// This function trim the raw data as per the CustomController.Json and returns the formmated data
        /// </summary>
        /// <param name="hexMessage"></param>
        /// <returns></returns>
        public string TrimMessage(string hexMessage)
        {
            String lastfinalString = "";


            // Builds rows like Format_ESDF, sliced from the data field that Format_ESDF sets, each
            // row preceded by a newline instead of followed by one. It walks every public field of
            // DescConstants, not only the static readonly fields that Format_ESDF picks.
            foreach (FieldInfo fieldInfo in typeof(DescConstants).GetFields())
            {
                string[] desc = Description.GetDescription(fieldInfo);
                int start = 0;

                for (int i = Convert.ToInt32(desc[0]), j = 0; j < Convert.ToInt32(desc[1]); i += HEADER, j++)

                {
                    lastfinalString = lastfinalString + "\n[0x" + i.ToString("X").PadLeft(4, '0') + "] : " + fieldInfo.GetValue(null) + " : " + data.Substring(start, (HEADER * 2));
                    start = start + (HEADER * 2);

                }
            }



            return lastfinalString;
        }
        /// <summary>
        /// This function will get the PowerClass from the trimmded message
        /// </summary>
        /// <param name="hexMessage">message from SSBL</param>
        /// <returns>int</returns>
        public int GetPowerClass(string hexMessage)
        {
            // The first HEADER bytes, 2*HEADER hex characters, have their byte order reversed by
            // conversion.rev_byte_array_to_little_endian_hexstring. The result is parsed as a
            // hexadecimal Int64 and narrowed to int. A hexMessage shorter than 2*HEADER characters
            // makes Substring throw.
            return (int)Int64.Parse(conversion.rev_byte_array_to_little_endian_hexstring(hexMessage.Substring(0, (HEADER * 2) * 1).ToCharArray()),
                System.Globalization.NumberStyles.HexNumber); //pClass is taken as first character, not required to be interpreted as little endian
        }
        /// <summary>
        /// Holds the CustomController Default.json configration
        /// </summary>
        public RefFields[] RefReferences;
        /// <summary>
        /// This function contains the information and set processdata in the Configuration data also sets the CRC
        /// </summary>
        /// <param name="rawBits"></param>
        public void SetConfigurationCRCData(byte[] rawBits)
        {
            // CRC is cleared first so that it stays null on the disconnected path.
            // TrimMessageBeforeShow then computes a CRC from the text instead of using a device
            // value.
            uint? crc = null;
            this.ConfigurationData.CRC = crc;            
            //User connected  
            if (this.Device_ConnectedStatus)
            {

                // Connected data starts with a 4-byte word ahead of the JSON text. rawBits must
                // hold at least 4 bytes, or this copy throws IndexOutOfRangeException.
                byte[] header = new byte[4];
                for (int i = 0, j = 0; i < 4; i++, j++)
                {
                    header[i] = rawBits[j];
                }

                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(header); // Reverse header as machine is little endian 
                }
                
                // After the reversal, ToInt32 reads the four bytes as big-endian. The shift
                // through uint then drops the last byte without sign extension. Example: leading
                // bytes 12 34 56 78 give 0x12345678, shifted to 0x00123456. Bytes 9A BC DE F0 give
                // 0x009ABCDE rather than a negative number. The stored CRC is thus the first three
                // bytes, and the fourth is discarded.
                int itractor = BitConverter.ToInt32(header, 0);
                itractor = (int)((uint)itractor >> 8);
                crc = (uint)itractor;
                //Setting the crc in the configuration data
                this.ConfigurationData.CRC = crc;
                
                this.ConfigurationData.ProcessedData = Encoding.UTF8.GetString(rawBits.Skip(4).ToArray()); //Skipping the CRC form

            }
            else
            {
                //nothing is changed in Processed data like debug packets and all is just needed  
                this.ConfigurationData.ProcessedData = Encoding.UTF8.GetString(rawBits);
            }
          

        }
        /// <summary>
        /// This functio  part 1 of SET
        /// </summary>
        /// <param name="dBitValue"></param>
        public void SetConfigurationData(byte[] dBitValue)
        {
            // ConfigurationData is a class, since its members are assigned through the property,
            // so SYS_ConfigurationData is the same object that SetConfigurationCRCData and the
            // final assignments write into.
            List<MessageTemplates> MessageReference;
            ConfigurationData SYS_ConfigurationData = this.ConfigurationData;

            SetConfigurationCRCData(dBitValue);
            // ProcessProtocolJson turns the stored JSON text into the ordered template list used
            // for both byte patching and buffer layout below.
            MessageReference = ProcessProtocolJson(Encoding.UTF8.GetBytes(this.ConfigurationData.ProcessedData)); // Json Data in MM data 

            #region Sorting


            // ASCII markers handed to SelectBytesPerFLag for packets whose profile byte is zero.
            // vendorSpec is decoded back to text to compare against packet names.
            byte[] flag1_2 = Encoding.ASCII.GetBytes("Flag 1");
            byte[] flag2_2 = Encoding.ASCII.GetBytes("Flag 2");
            byte[] vendorSpec = Encoding.ASCII.GetBytes("XXXX Vendor Specific XXXX");

            List<string> packetNames = new List<string>();
            foreach (var Packets in MessageReference)
            {
                // Only templates at or beyond FILE_START_PACKETS are patched. Earlier entries keep
                // their bytes.
                if (Packets.FileIndex >= FILE_START_PACKETS)
                {
                    // In a packet whose FileBytes holds exactly 16 bytes, byte 15 is the last
                    // byte, so the "-0C" test below reads the same byte that the branches then
                    // overwrite.
                    if (Packets.DataLen == 16)
                    {
                        byte[] packetData = Packets.FileBytes;
                        // BitConverter.ToString writes each byte as two hex digits joined by '-',
                        // so {0x01, 0x0C} becomes "01-0C". The last three characters are "-0C"
                        // exactly when the last byte is 0x0C.
                        string hexStringProcessed = BitConverter.ToString(packetData);
                        packetNames.Add(Packets.Name);

                        int k = 0;
                        if (hexStringProcessed.Length >= 3)
                        {
                            if (k == 0)
                            {
                                // This matches when the last byte is 0x0C.
                                if (
                                    hexStringProcessed.Substring(hexStringProcessed.Length - 3, 3)
                                        .Equals("-" + "0" + "C"))
                                {
                                    // The branches are tested top to bottom and the first match
                                    // decides. For example, byte 1 = 4 sets byte 15 to 248 and
                                    // byte 1 = 9 sets it to 236. Character literals compare by
                                    // their codes, such as 'T' = 84 and 'B' = 66. A byte 1 that
                                    // matches no branch, such as 7, leaves the packet unchanged.
                                    if (packetData[1] == 1 || packetData[1] == 2 || packetData[1] == 3)
                                    {
                                        packetData[15] = (byte) 124;
                                    }
                                    else if (packetData[1] == 4)
                                    {
                                        packetData[15] = (byte) 248;
                                      
                                    }
                                    else if (packetData[1] == 5)
                                    {
                                        packetData[15] = (byte) 252;
                                    }
                                    else if (packetData[1] == 'T' && packetData[2] == 'D')
                                    {
                                        packetData[15] = (byte) 132;
                                    }
                                    else if (packetData[1] == 'B')
                                    {
                                        packetData[15] = (byte) 76;
                                    }
                                    else if (packetData[1] == 6)
                                        packetData[15] = (byte) 188;
                                    else if (packetData[1] == 9)
                                        packetData[15] = (byte) 236;
                                    else if (packetData[1] == 12)
                                        packetData[15] = (byte) 28;
                                    else if (packetData[1] == 20)
                                        packetData[15] = (byte) 172;


                                    else if (packetData[1] == 0 && packetData[3] == 'E')
                                        packetData[15] = (byte) 76;
                                    else if (packetData[1] == 0 && packetData[3] == 'M')
                                        packetData[15] = (byte) 68;
                                    else if (packetData[1] == 0 && packetData[3] == 'A')
                                        packetData[15] = (byte) 60;

                                    else if (packetData[1] == 1 && packetData[3] == 'E')
                                        packetData[15] = (byte) 76;
                                    else if (packetData[1] == 1 && packetData[3] == 'M')
                                        packetData[15] = (byte) 68;
                                    else if (packetData[1] == 1 && packetData[3] == 'A')
                                        packetData[15] = (byte) 60;

                                    else if (packetData[1] == 16 && packetData[3] == 'M')
                                        packetData[15] = (byte) 76;
                                    

                                }
                                else if(Packets.Name == "SPR (Default)")
                                {
                                    // "SPR (Default)" is matched by name only when the last byte
                                    // is not 0x0C. Bytes 1 to 4 become 0xFF and byte 15 becomes
                                    // 0x40.
                                    packetData[1] = (byte) 0xFF;
                                    packetData[2] = (byte) 0xFF;
                                    packetData[3] = (byte) 0xFF;
                                    packetData[4] = (byte) 0xFF;
                                    packetData[15] = (byte) 0x40;
                                }
                                else
                                {
                                    {
                                        // Every other 16-byte packet, whatever its contents, gets
                                        // 44 in byte 15.
                                        packetData[15] = (byte) 44;
                                    }
                                }
                            }
                        }

                        // Writing the array back keeps the template's FileBytes in step with
                        // packetData. This matters when a helper such as SelectBytesPerFLag hands
                        // back a different array.
                        Packets.FileBytes = packetData;

                    }

                    // 144-byte and 128-byte packets are handled by the profile byte at ProfilePos
                    // rather than by the fixed 16-byte rules.
                    if ((Packets.DataLen == 144) || (Packets.DataLen == 128))
                    {
                        byte[] packetData = Packets.FileBytes;
                        string hexStringProcessed = BitConverter.ToString(packetData);

                        int profileValue = (int) packetData[Packets.ProfilePos];

                        // A zero profile byte sends the packet to SelectBytesPerFLag with both
                        // flag markers and its hex text. A non-zero profile uses the rules below.
                        if (profileValue == 0)
                        {
                            packetData = SelectBytesPerFLag(ref flag1_2, ref flag2_2, hexStringProcessed, packetData);
                        }
                        else
                        {
                            if (hexStringProcessed.Length >= 3)
                            {
                                int k = 0;
                                // Packets named "Proprietary", the vendor-specific marker or
                                // "Error" are left untouched in the non-zero-profile path.
                                if ((k == 0) && (Packets.Name != "Proprietary") && (Packets.Name != Encoding.ASCII.GetString(vendorSpec)) &&
                                    (Packets.Name != "Error"))
                                {
                                    if (
                                        hexStringProcessed.Substring(hexStringProcessed.Length - 3, 3)
                                            .Equals("-" + "0" + "C"))
                                    {
                                        // A packet ending in 0x0C has its runtime fields copied in
                                        // by UpdateDataInBuffer, which also forces its power-class
                                        // byte to 0x0B.
                                        packetData = UpdateDataInBuffer(Packets, packetData);
                                    }
                                    else if (Packets.Name == "SPR (Default)")
                                    {
                                        packetData[1] = (byte) 0xFF;
                                        packetData[2] = (byte) 0xFF;
                                        packetData[3] = (byte) 0xFF;
                                        packetData[4] = (byte) 0xFF;
                                        packetData[15] = (byte) 0x40;
                                    }
                                    else
                                    {
                                        // Any other named packet gets fixed values in bytes 15,
                                        // 29, 31 and 32, so it must be at least 33 bytes long. The
                                        // 128-byte and 144-byte sizes allowed here satisfy that.
                                        packetData[15] = (byte) 32;
                                        packetData[29] = (byte) 4;
                                        packetData[31] = (byte) 0;
                                        packetData[32] = (byte) 0;
                                    }

                                }
                            }
                        }

                        Packets.FileBytes = packetData;
                    }
                }
            }
            #endregion

            //Setting the header where the writing has to be start
            int testBufferLocation = 0;
            if (this.ConfigrationSettings != null)
                testBufferLocation = this.ConfigrationSettings.BufferLocation;

            testBufferLocation = 0;

            // Peek the all the inforamtion message from messages reference (adding the file filelength and formatting in byte structure )
            byte[] wrote_buffer = new byte[1024];
            // PeekBytes fills the first 1024 bytes with DataLen words at fixed offsets and a
            // 16-byte-per-entry table starting at offset 559. It keeps its own array as debugData.
            PeekBytes(wrote_buffer, MessageReference, testBufferLocation);
            
            //Updating the location to save if
            testBufferLocation = 544; 

            //Formatting the eSDF as per is byte , json bytes, flags
            byte[] wtBuffer;
            // Size = 1024 + 16 for every index byte across all templates + 544. Example: two
            // templates with 3 and 5 index bytes give 1024 + 8*16 + 544 = 1696. Every template's
            // index must be non-null here, because SelectMany enumerates each one.
            wtBuffer = new byte[1024 + ((MessageReference.ToArray()).SelectMany(i => i.index).Count() * 16) + 544];

            Buffer.BlockCopy(wrote_buffer, 0, wtBuffer, 0, wrote_buffer.Length);

            //Saving reference eSDF files in Buffer
            if (MessageReference != null)
            {
                // Templates are written in list order. Once a template whose FileType is
                // "buffer_end" has written its bytes, the loop stops. Templates after it add
                // nothing to the buffer contents, although their index bytes still counted toward
                // its size.
                foreach (MessageTemplates messageReference in MessageReference)
                {
                    if (messageReference != null)
                    {
                        if (messageReference.index != null)
                        {
                            if (messageReference.index.Count > 0)
                            {
                                if ((messageReference.index != null)
                                    || ((messageReference.FileIndex >= FILE_START_PACKETS)
                                        && (messageReference.index.Count > 0)))
                                {
                                    foreach (byte b in messageReference.index)
                                    {
                                        wtBuffer[testBufferLocation++] = b;
                                    }
                                }

                                if (messageReference.FileType == "buffer_end")
                                {
                                    //Reached end of file
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            
            //Lengthening the buffer to 32 size
            #region Lengthening the buffer to 32 size
            var BUFFER_ALIGN_INCREMENT = 32;
            //Derived from the Max Packet length , Round to Next 32byte  
            var BUFFER_ALIGN_SIZE = (1024 + (((MessageReference.ToArray()).SelectMany(i => i.index).Count()) * 16) + 544 + BUFFER_ALIGN_INCREMENT)
                                &                           ~(BUFFER_ALIGN_INCREMENT - 1);
            //Lengthening the buffer to 32 size
            SaveImage = new byte[BUFFER_ALIGN_SIZE];

            // The aligned size is (n + 32) & ~31, which always adds room. n = 1616 gives 1632, and
            // n = 1568, already a multiple of 32, gives 1600 rather than 1568. wtBuffer is copied
            // to the front, and the rest of SaveImage stays zero.
            Buffer.BlockCopy(wtBuffer, 0, SaveImage, 0, wtBuffer.Length);
            #endregion

            // DebugData receives PeekBytes' header array and RuntimeData the padded image. The
            // reassignment stores back the same object captured at the start of the method.
            SYS_ConfigurationData.DebugData = debugData;
            SYS_ConfigurationData.RuntimeData = SaveImage;
            this.ConfigurationData = SYS_ConfigurationData;

        }
        #region FormattingTheByte
        // Pack information of the message template in the form of control buffer 
        private void PeekBytes(byte[] wrote_buffer, List<MessageTemplates> MessageReference, int wrote_index)
        {
            // The header is built in a fresh 1024-byte array and copied into wrote_buffer, which
            // therefore must hold at least 1024 bytes.
            byte[] fileBytesValue = new byte[1024];

            // MessageReference must hold at least four templates, because entries 0 to 3 and the
            // last entry are read. Fewer makes the indexer throw ArgumentOutOfRangeException.
            int val = Convert.ToInt32(MessageReference[0].DataLen);
            int val_2 = Convert.ToInt32(MessageReference[1].DataLen);
            int val_3 = Convert.ToInt32(MessageReference[2].DataLen);
            int val_4 = Convert.ToInt32(MessageReference[3].DataLen);
            int val_5 = Convert.ToInt32(MessageReference[MessageReference.Count - 1].DataLen);

            // Each length is stored big-endian in two bytes, high byte first, and only its low 16
            // bits are kept. DataLen 144 (0x0090) becomes 0x00, 0x90.
            fileBytesValue[2] = Convert.ToByte((val & 0XFF00) >> 0x08);
            fileBytesValue[3] = Convert.ToByte(val & 0XFF);

            // The second, third and fourth template lengths go to offsets 518–523, and the last
            // template's length goes to 542–543.
            fileBytesValue[518] = Convert.ToByte((val_2 & 0XFF00) >> 0x08);
            fileBytesValue[519] = Convert.ToByte(val_2 & 0XFF);

            fileBytesValue[520] = Convert.ToByte((val_3 & 0XFF00) >> 0x08);
           fileBytesValue[521] = Convert.ToByte(val_3 & 0xFF);

            fileBytesValue[522] = Convert.ToByte((val_4 & 0XFF00) >> 0x08);
            fileBytesValue[523] = Convert.ToByte(val_4 & 0XFF);

            fileBytesValue[542] = Convert.ToByte((val_5 & 0XFF00) >> 0x08);
            fileBytesValue[543] = Convert.ToByte(val_5 & 0XFF);

            int counter = 544;
            int count = 0;


            //save index bytes
            foreach (MessageTemplates messageReference in MessageReference)
            {
                        if (messageReference.index != null)
                        {
                            // FileType is parsed as a base-2 string. For every template with a
                            // non-null index it must contain only the digits 0 and 1, or
                            // Convert.ToInt32 throws FormatException.
                            if (Convert.ToInt32(messageReference.FileType, 2) >= FILE_START_PACKETS)
                            {
                                // Entry count starts at offset 559 + 16*count, and its first six
                                // bytes hold ID, DataLen and the index capacity, each with the
                                // high byte first. Entries 0 to 28 fit in 1024 bytes (entry 28
                                // ends at 1012). A 30th qualifying template writes at offset 1024
                                // and throws IndexOutOfRangeException.
                                fileBytesValue[559 + (count * 16)] = Convert.ToByte((messageReference.ID & 0XFF00) >> 0x08);
                                fileBytesValue[560 + (count * 16)] = Convert.ToByte(messageReference.ID & 0XFF);

                                fileBytesValue[561 + (count * 16)] = Convert.ToByte((messageReference.DataLen & 0XFF00) >> 0x08);
                                fileBytesValue[562 + (count * 16)] = Convert.ToByte(messageReference.DataLen & 0XFF);

                                fileBytesValue[563 + (count * 16)] = Convert.ToByte((messageReference.index.Capacity & 0X100) >> 0x08);
                                fileBytesValue[564 + (count * 16)] = Convert.ToByte(messageReference.index.Capacity & 0XFF);

                                counter = 544 + (count * 16);

                                count = count + 1;
                            }
                        }
            }
            Buffer.BlockCopy(fileBytesValue, 0, wrote_buffer, 0, fileBytesValue.Length);

            // debugData refers to fileBytesValue itself, while wrote_buffer received a copy, so
            // later changes to one do not show in the other.
            debugData = fileBytesValue;

        }
        // Update the control buffer according to the message pack requirement
        public  byte[] UpdateDataInBuffer(MessageTemplates Packets, byte[] packetdata)
        {
            // EndianBitConverter.Big gives big-endian bytes and is used when byteOrder is 0. Any
            // other byteOrder uses conversion.get_le_bytearray.
            EndianBitConverter no_endian_conv = EndianBitConverter.Big;

            // The byte at PowerClassStartPosition becomes 0x0B before any field is copied,
            // whatever the packet held there.
            Buffer.SetByte(packetdata, Packets.PowerClassStartPosition, 0x0B);

            if (Packets.RequiredFields != null)
            {
                // RequiredFields[i] supplies the start address and RuntimeFields[i] the value, so
                // RuntimeFields needs at least as many entries as RequiredFields. For each field
                // only the first non-null array, in the order tested below, is written.
                for (int i = 0; i < Packets.RequiredFields.Count; i++)
                {
                    if (Packets.RuntimeFields[i].UInt32_Data != null)
                    {
                        uint[] data = Packets.RuntimeFields[i].UInt32_Data;
                        // Each 32-bit element takes four bytes at StartAddress + 4*j. For example,
                        // UInt32_Data {0x01020304, 5} with byteOrder 0 and StartAddress 20 writes
                        // 01 02 03 04 at offsets 20–23 and 00 00 00 05 at offsets 24–27.
                        for (int j = 0; j < data.Length; j++)
                        {
                            Buffer.BlockCopy(
                                byteOrder == 0 ? no_endian_conv.GetBytes(data[j]) : conversion.get_le_bytearray(data[j], 4),
                                0, packetdata, Packets.RequiredFields[i].StartAddress + (j * 4), 4);
                        }


                    }
                    else if (Packets.RuntimeFields[i].Int32_Data != null)
                    {
                        int[] data = Packets.RuntimeFields[i].Int32_Data;
                        for (int j = 0; j < data.Length; j++)
                        {
                            Buffer.BlockCopy(
                                byteOrder == 0 ? no_endian_conv.GetBytes(data[j]) : conversion.get_le_bytearray(data[j], 4),
                                0, packetdata, Packets.RequiredFields[i].StartAddress + (j * 4), 4);
                        }
                    }
                    else if (Packets.RuntimeFields[i].Byte_Data != null)
                    {
                        // Byte arrays contribute their first two bytes at StartAddress. A
                        // Byte_Data shorter than two bytes makes Buffer.BlockCopy throw
                        // ArgumentException.
                        byte[] data = new byte[2];
                        data = Packets.RuntimeFields[i].Byte_Data;
                        for (int j = 0; j < data.Length; j++)
                        {
                            Buffer.BlockCopy(data,
                                0, packetdata, Packets.RequiredFields[i].StartAddress, 2);
                        }
                    }

                    else if (Packets.RuntimeFields[i].UInt32_CollectedData != null)
                    {
                        uint[] data = Packets.RuntimeFields[i].UInt32_CollectedData;
                        for (int j = 0; j < data.Length; j++)
                        {
                            Buffer.BlockCopy(
                                byteOrder == 0 ? no_endian_conv.GetBytes(data[j]) : conversion.get_le_bytearray(data[j], 4),
                                0, packetdata, Packets.RequiredFields[i].StartAddress + (j * 4), 4);
                        }
                    }
                    else if (Packets.RuntimeFields[i].Int32_CollectedData != null)
                    {
                        int[] data = Packets.RuntimeFields[i].Int32_CollectedData;
                        for (int j = 0; j < data.Length; j++)
                        {
                            Buffer.BlockCopy(
                                byteOrder == 0 ? no_endian_conv.GetBytes(data[j]) : conversion.get_le_bytearray(data[j], 4),
                                0, packetdata, Packets.RequiredFields[i].StartAddress + (j * 4), 4);
                        }
                    }
                    else if (Packets.RuntimeFields[i].Byte_CollectedData != null)
                    {
                        byte[] data = new byte[2];
                        data = Packets.RuntimeFields[i].Byte_CollectedData;
                        for (int j = 0; j < data.Length; j++)
                        {
                            Buffer.BlockCopy(data,
                                0, packetdata, Packets.RequiredFields[i].StartAddress, 2);
                        }
                    }
                }
            }

            // packetdata is changed in place, and the same array is returned.
            return packetdata;
        }

        #endregion

        
        #endregion
    }
}
