using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Collections;
using System.Windows.Forms;

namespace TeldeVio
{
    public class ReadPacketDatafromFile
    {
        public string StrMetaFileLoc = FWAppObj.FWHost.AppDataFolder + @"SignalFiles\mdata.gdat";
        public string StrPktFileLoc = FWAppObj.FWHost.AppDataFolder + @"SignalFiles\pktdata.gpkt";

        public QImessageDecodeEngine objdecodeEng = null;

        /// <summary>
        /// One metadata entry per message, in file order; DecodePacketData walks it to slice
        /// RawdataQueue.
        /// </summary>
        List<CClineMetaData> CClineraw = null;
        long packetDataReadbytesFequency = 10 * 1024 ;
        int Packetfrequency = 1000;
        CClineQueuebyteArr<byte> RawdataQueue = null;
        CClinerawdata<QiMessageStSpCwInd> decodedpktData = null;

        int _CClineReadind = 0;
        int _CClinestartind = 0;
        int _CClinestopind = 0;

        private static object fileLock = new object();

        int iPacketread = 0;
        public int CClineMsglistCount = 0;



        #region Only for Offline Navigation Changes
        internal int idisplayedmsgsMin = 0;
        internal int idisplayedmsgsMax = 0;
        #endregion Only for Offline Navigation Changes

        Temperarydatastorage temperarydatastorage = null;

        public ReadPacketDatafromFile()
        {
            CClineraw = new List<CClineMetaData>();
            RawdataQueue = new CClineQueuebyteArr<byte>();
            decodedpktData = new CClinerawdata<QiMessageStSpCwInd>();
        }

        /// <summary>
        /// Saves the global QIHelper mode, custom flag, spec version and profile, because
        /// DecodeHeader overwrites them while reading a file; they are put back at the end.
        /// </summary>
        public void ReadFile(int imsgInd, string strFileloc = "")
        {
            temperarydatastorage = new Temperarydatastorage();
            temperarydatastorage.appmode = QIHelper.QIAppmode;
            temperarydatastorage.Custommode = QIHelper.EnabledCustomMode;
            temperarydatastorage.QISpec = QIHelper.QI_Spec_Version;
            temperarydatastorage.tempdutprofile = QIHelper._dutProfile;
            QIHelper.IsLoadHandleEnabled = false;

            if (strFileloc != "")
            {
                StrMetaFileLoc = strFileloc + @"mdata.gdat";
                StrPktFileLoc = strFileloc + @"pktdata.gpkt";
            }
            _CClineReadind = imsgInd;

            // If CClineraw.Count already equals imsgInd, this returns early and the saved QIHelper
            // state is never restored.
            if (CClineraw != null)
            {
                /* Do not Read meta data when the existing imsgInd is already read 
                 * */
                if (CClineraw.Count == imsgInd)
                    return;

                /* Meta Data not read fully, So read fully */
                if(!(CClineraw.Count > _CClineReadind))
                    ReadMetadata();

                // Packets are decoded only when metadata reaches past the requested index, or for
                // the special index 1000000.
                if(CClineraw.Count > _CClineReadind || imsgInd == 1000000)
                    ReadPacketdata();

                CClineMsglistCount = CClineraw.Count;
            }
            QIHelper.QIAppmode = temperarydatastorage.appmode;
            QIHelper.EnabledCustomMode = temperarydatastorage.Custommode;
            QIHelper.QI_Spec_Version = temperarydatastorage.QISpec;
            QIHelper._dutProfile = temperarydatastorage.tempdutprofile;
            temperarydatastorage = null;
        }

        /// <summary>
        /// Replaces CClineraw with the full contents of the metadata file; an empty file leaves the
        /// list empty. A missing file throws from the FileStream constructor.
        /// </summary>
        public void ReadMetadata()
        {
            lock (fileLock)
            {

                using (System.IO.FileStream rawDataFile = new System.IO.FileStream(StrMetaFileLoc, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    CClineraw.Clear();

                    if (rawDataFile.Length > 0)
                    {
                        byte[] drawDataBytes = new byte[(int)rawDataFile.Length];
                        /* Read Meta Data Packet for CCline */
                        rawDataFile.Seek(0, System.IO.SeekOrigin.Begin);
                        rawDataFile.Read(drawDataBytes, 0, drawDataBytes.Length);
                        rawDataFile.Close();
                        Decodemetadata(drawDataBytes);

                    }
                    }
                }
            }

        /// <summary>
        /// Reads the packet file from lUploadbyteind to its end; GetReadindexMinandmax currently
        /// yields 0, so the whole file is read.
        /// </summary>
        public void ReadPacketdata()
        {
            long lUploadbyteind = 0, lstopbyteind = 0;

            _CClinestartind = 0;

            GetReadindexMinandmax(out lUploadbyteind, out lstopbyteind);
            if (lUploadbyteind < 0)
                return;
            lock (fileLock)
            {
                using (System.IO.FileStream rawDataFile = new System.IO.FileStream(StrPktFileLoc, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    lstopbyteind = rawDataFile.Length;
                    // Setting the read size to the file length makes the following check never
                    // true; the buffer is always the whole file.
                    packetDataReadbytesFequency = lstopbyteind;

                    if (rawDataFile.Length < packetDataReadbytesFequency)
                        packetDataReadbytesFequency = rawDataFile.Length;
                    // With a non-zero start offset the buffer would be larger than the bytes left,
                    // and the tail would stay zero.
                    byte[] drawDataBytes = new byte[packetDataReadbytesFequency];

                    rawDataFile.Seek(lUploadbyteind, System.IO.SeekOrigin.Begin);
                    /* Read Raw rawData*/
                    rawDataFile.Read(drawDataBytes, 0, drawDataBytes.Length);
                    rawDataFile.Close();

                    /* RawdataQueue points to the starting of the Read file all the time
                     * But CClineraw index points to respective packets as we are trying to read the
                     * pkt data from specific bytes index*/
                    RawdataQueue.Clear();
                    RawdataQueue.EnqueueRange(drawDataBytes.ToList());

                    DecodePacketData();
                }
            }
        }

        /// <summary>
        /// Dequeues each message's bytes from RawdataQueue in metadata order, so entries must be
        /// contiguous and sorted; iPacketBytestartInd itself is used only for the length.
        /// </summary>
        public void DecodePacketData()
        {
            int iInd = 0;

            try
            {
                // This clamp only ever lowers Packetfrequency, and the value is not used elsewhere
                // here.
                if (Packetfrequency > CClineraw.Count)
                    Packetfrequency = CClineraw.Count;

                decodedpktData.Clear();
                for (iInd = _CClinestartind; iInd < CClineraw.Count; iInd++)
                {
                    int startind = CClineraw[iInd].iPacketBytestartInd;
                    // Example: start 292 and msglength 60 give endIndex 352, so 60 bytes are
                    // dequeued.
                    int endIndex = CClineraw[iInd].iPacketBytestartInd + CClineraw[iInd].msglength;
                    QiMessageStSpCwInd newpkt = new QiMessageStSpCwInd(((byte)CClineraw[iInd].PadZeros));

                    newpkt.iMsgInd = CClineraw[iInd].imsgInd;

                    if (RawdataQueue.Count > 0)
                    {
                        // If the queue runs short, Dequeue throws and the catch swallows it;
                        // packets already gathered are still decoded in finally.
                        newpkt.Rawdatalst.AddRange(RawdataQueue.DequeueRange(endIndex - startind));
                        decodedpktData.Add(newpkt);
                    }
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                // Decoding runs in finally, so a fresh engine with a zero plot index always gets
                // whatever was collected.
                QImessageDecodeEngine.m_plotind = 0;
                objdecodeEng = new QImessageDecodeEngine();
                objdecodeEng.ResetAllMsgCount();
                objdecodeEng.ResetMsgList();
                objdecodeEng.IsOffline = true;
                objdecodeEng.DecodeCClineInfo(decodedpktData);
                // iPacketread keeps a running total across calls and is never reset here.
                iPacketread += decodedpktData.Count;

                /* Clear to avoid stack overflow exception */
                decodedpktData.Clear();

                objdecodeEng.IsOffline = false;

                //This block is to write all the Authentication packets to file to see the authentication payload and its corresponding messages
                #region  Additional debug logs

                //Generate Log file only when required, not all the time
                if (QIHelper.EnableAuthMsgLog)
                {
                    // The log is overwritten on every decode, because append is false.
                    string path = FWAppObj.FWHost.AppDataFolder + @"\LogFiles\AuthenticationPacket.log";
                    using (System.IO.StreamWriter fs = new System.IO.StreamWriter(path, false))
                    {
                        fs.WriteLine("######################################################################################################################################################");
                        for (int i = 0; i < (objdecodeEng.AuthenticationMsg.Count); i++)
                        {
                            string msg = "Authentication Message Type :                    " + (objdecodeEng.AuthenticationMsg[i].AuthMsgType).ToString() + "\n";
                            fs.WriteLine(msg);
                            fs.WriteLine("");
                            fs.WriteLine("");
                            msg = "Payload :  0x" + System.BitConverter.ToString(objdecodeEng.AuthenticationMsg[i].Payload.ToArray(), 0).Replace("-", " 0x");
                            fs.WriteLine(msg);
                            fs.WriteLine("");
                            fs.WriteLine("");

                            for (int k = 0; k < (objdecodeEng.AuthenticationMsg[i].QiMsgs.Count); k++)
                            {
                                msg = objdecodeEng.AuthenticationMsg[i].QiMsgs[k].msgType.ToString().PadRight(35) + "  " + objdecodeEng.AuthenticationMsg[i].QiMsgs[k].MsgDesc.PadRight(35) + "                              0x" + System.BitConverter.ToString(objdecodeEng.AuthenticationMsg[i].QiMsgs[k].PktByteList.ToArray(), 0).Replace("-", " 0x");
                                fs.WriteLine(msg);
                            }
                            fs.WriteLine("######################################################################################################################################################");
                        }
                    }
                    }
                #endregion Additional debug logs
                }
            }

        /// <summary>
        /// After an optional 100-byte header, each entry is 12 bytes: int start offset, short
        /// length, short padded zeros, int message index, all little-endian.
        /// </summary>
        public void Decodemetadata(byte[] dmetaData)
        {
            int iMetaDatastartInd = 0;

            if (DecodeHeader(dmetaData))
                iMetaDatastartInd = 100;


            // A trailing partial entry shorter than 12 bytes makes the index reads throw
            // IndexOutOfRangeException.
            for (int index = iMetaDatastartInd; index < dmetaData.Length; index += 12)
            {
                // Example: bytes 24 01 00 00 give offset 0x124 = 292.
                int PacketBytestartInd = (int)(dmetaData[index] | dmetaData[index + 1] << 8 | dmetaData[index + 2] << 16 | dmetaData[index + 3] << 24);
                short msglen = (short)(dmetaData[index + 4] | dmetaData[index + 5] << 8);
                short iPadZeros = (short)(dmetaData[index + 6] | dmetaData[index + 7] << 8);
                int MsgInd = (int)(dmetaData[index + 8] | dmetaData[index + 9] << 8 | dmetaData[index + 10] << 16 | dmetaData[index + 11] << 24);

                CClineraw.Add(new CClineMetaData(PacketBytestartInd, msglen, iPadZeros, MsgInd));
            }
        }

        /// <summary>
        /// Checks the 100-byte header and, as a side effect, sets the QIHelper custom mode, app
        /// mode, spec version and DUT profile.
        /// </summary>
        public bool DecodeHeader(byte[] dmetadata)
        {
            bool headerIn = false;

            if(dmetadata.Length >= 100)
            {
                /*First 3 bytes has to be 0xff */
                for (int headerBytes = 0; headerBytes < 3; headerBytes++)
                {
                    if (dmetadata[headerBytes] != 0xff)
                        return headerIn;
                }

                /* H E A D E R */
                if (Convert.ToChar(dmetadata[3]) != 'H' &&
                    Convert.ToChar(dmetadata[5]) != 'E' &&
                    Convert.ToChar(dmetadata[7]) != 'A' &&
                    Convert.ToChar(dmetadata[9]) != 'D' &&
                    Convert.ToChar(dmetadata[11]) != 'E' &&
                    Convert.ToChar(dmetadata[13]) != 'R')
                    return headerIn;

                /* H E A D E R -> Alternative Bytes will be 0xff*/
                if (dmetadata[4] != 0xff &&
                    dmetadata[6] != 0xff &&
                    dmetadata[8] != 0xff &&
                    dmetadata[10] != 0xff &&
                    dmetadata[12] != 0xff)
                    return headerIn;

                /* Bytes 14 to 18 will also be always 0xff*/
                for (int headerBytes = 14; headerBytes < 19; headerBytes++)
                {
                    if (dmetadata[headerBytes] != 0xff)
                        return headerIn;
                }

                bool VersionFetched = false;
                Double DecodedVersion = 0;
                if ((Convert.ToChar(dmetadata[87]) == 'V') &&
                    (Convert.ToChar(dmetadata[89]) == '.'))
                {
                    /*Possible to read Version number */
                    VersionFetched = true;

                    // Major and minor are single raw bytes; for example 1 and 1 give 1.1.
                    DecodedVersion = dmetadata[88];
                    DecodedVersion = DecodedVersion + ((double)dmetadata[90] / 10);
                }

                /*This is a disadvantage. 86 is followed by Version, as this is a 3bytes for 1 char, version number can lie here */
                /* E N D here */
                if (Convert.ToChar(dmetadata[91]) != 'E' &&
                    Convert.ToChar(dmetadata[93]) != 'N' &&
                    Convert.ToChar(dmetadata[95]) != 'D' &&

                /* E N D -> Alternative Bytes will be 0xff*/
                    dmetadata[92] != 0xff &&
                    dmetadata[94] != 0xff &&
                    dmetadata[96] != 0xff)
                    return headerIn;

                //We always need Custom mode data, so get it always
                {
                    /* Read Custom mode status */
                    if (dmetadata[19] == 250)
                        QIHelper.EnabledCustomMode = false;
                    else if (dmetadata[19] == 251)
                        QIHelper.EnabledCustomMode = true;
                    else
                        return headerIn;
                }

                /* Padded Zeros */
                if (dmetadata[20] != 240 &&
                    dmetadata[21] != 240)
                    return headerIn;

                /* ASE/WPT mode */
                QIHelper.QIAppmode = (QIAppMode)dmetadata[22];

                /* End of Padded Zeros */
                if (dmetadata[23] != 240 &&
                    dmetadata[24] != 240)
                    return headerIn;

                /* QI spec version modification */
                {
                    /* Many disadvantage here. To fetch correct spec depending on version, later version files info -1.1.1 will be considered as -1.1 etc */
                    QIHelper.QI_Spec_Version = (QISpecVersion)dmetadata[25];
                    // A profile byte is read only for files at version 1.1; the value 240 means
                    // that no profile is stored.
                    if (VersionFetched)
                    {
                        // Exact double comparison; 1 + 1/10.0 evaluates to the same double as the
                        // literal 1.1.
                        if (DecodedVersion == 1.1)
                        {
                            if (dmetadata[26] != 240)
                                QIHelper._dutProfile = (DutProfile)dmetadata[26];
                        }
                    }
                    else
                    {
                        // Files without a version in WPT mode fall back to the non-custom DUT
                        // profile.
                        if (QIHelper.QIAppmode == QIAppMode.WPT)
                        {
                            QIHelper._dutProfile = QIHelper.DUTProfileNonCustom;
                        }
                    }
                }
                headerIn = true;
            }
            return headerIn;
        }

        /// <summary>
        /// Always returns the range 0..0, so reads start at the beginning of the packet file.
        /// </summary>
        public void GetReadindexMinandmax(out long lminindex, out long lmaxindex)
        {
            lminindex = 0;
            lmaxindex = 0;
        }
    }

    public class CClineMetaData
    {
        /// <summary>
        /// Holds the offset value for each messages of size 60
        /// from the first message to max of packets sent
        /// </summary>
        public int iPacketBytestartInd = 0;

        /// <summary>
        /// Holds the length of the packets in file
        /// first packet will differer "with the header bits"
        /// </summary>
        public short msglength = 0;

        /// <summary>
        /// Number of extra zeros padded around the packets
        /// </summary>
        public short PadZeros = 0;

        /// <summary>
        /// Holds the Message index value of the packets ranging from 1 to max of packets sent in one CClite loop
        /// </summary>
        public int imsgInd = 0;

        /// <summary>
        /// Catalogs info regarding the packets parsed from Bytes
        /// </summary>
        /// <param name="metadata"></param>
        /// <param name="msgbytelength"></param>
        /// <param name="paddedzeros"></param>
        /// <param name="msgind"></param>
        public CClineMetaData(int metadata, short msgbytelength, short paddedzeros, int msgind)
        {
            //Must be the 12 bytes of the packet entry in meta file, smething like 292 -> 'msg 1' 232 -> 'msg 2'
            iPacketBytestartInd = metadata;
            //For buffers used only for packet unstuffing, must be 0 by default
            PadZeros = paddedzeros; 
            // Cline Msg count - runs from 1 to n
            imsgInd = msgind;
            //Will be equal to buffer value + the padded zeros
            msglength = msgbytelength;
        }
    }

    public class CClineQueuebyteArr<T> : Queue<T>
    {
        public void EnqueueRange(List<T> item)
        {
            for (int i = 0; i < item.Count; i++)
                base.Enqueue(item[i]);
        }

        /* Each object call .Dequeue will be linear in time*/
        public List<T> DequeueRange(int itemCount)
        {
            List<T> iQueue = new List<T>();

            for (int i = 0; i < itemCount; i++)
                iQueue.Add(base.Dequeue());

            return iQueue;
        }
    }

    /* Store Imp state info while reading the File */
    public class Temperarydatastorage
    {
        public bool Custommode = false;
        public QIAppMode appmode = QIAppMode.WPT;
        public QISpecVersion QISpec = QISpecVersion.V_1_0;
        public DutProfile tempdutprofile = DutProfile.None;
    }
}
