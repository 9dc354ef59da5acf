/*
 * Loads captured message data back from two files. The metadata file holds an optional 100-byte
 * header followed by 12-byte little-endian records, and the packet file holds concatenated message
 * bytes. ReadFile decides whether to reload. ReadMetadata reads the whole metadata file,
 * DecodeHeader fills packetHeaderData plus values on FWAppObj.FWHost and AppController, and
 * Decodemetadata appends one CClineMetaData per record to CClineraw. ReadPacketdata then queues
 * the whole packet file in RawdataQueue, and DecodePacketData slices it, in record order, into
 * QiMessageStSpCwInd objects in DecodedPacketMsgs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace AppFrameWork
{
    public class ReadPacketDatafromFile
    {
        /// <summary>
        /// Static, so all reader instances share it; ReadMetadata and ReadPacketdata hold it while
        /// a file is open.
        /// </summary>
        private static object fileLock = new object();
        public string StrMetaFileLoc = FWAppObj.FWHost.AppDataFolder + @"SignalFiles\mdata.gdat";
        public string StrPktFileLoc = FWAppObj.FWHost.AppDataFolder + @"SignalFiles\pktdata.gpkt";
        private List<CClineMetaData> CClineraw = null;
        /// <summary>
        /// ReadPacketdata sets this to the packet file's length before each read, so the initial
        /// value is not used as a read size.
        /// </summary>
        long packetDataReadbytesFequency = 10240;
        private int Packetfrequency = 1000;
        
        /// <summary>
        /// Holds every byte of the packet file after ReadPacketdata; DecodePacketData dequeues from
        /// its front, so each decode consumes it.
        /// </summary>
        private CClineQueuebyteArr<byte> RawdataQueue = null;
        public PacketHeader packetHeaderData = null;
        public CClinerawdata<QiMessageStSpCwInd> DecodedPacketMsgs = null;
        /// <summary>
        /// ReadPacketdata sets _CClinestartind to 0, so DecodePacketData always starts from the
        /// first metadata record.
        /// </summary>
        int _CClineReadind = 0,_CClinestartind=0,_CClinestopind=0,iPacketread=0;
        public int CClineMsglistCount = 0;

        internal int idisplayedmsgsMin = 0;
        internal int idisplayedmsgsMax = 0;

        public ReadPacketDatafromFile()
        {
          
            CClineraw = new List<CClineMetaData>();
            RawdataQueue = new CClineQueuebyteArr<byte>();
            DecodedPacketMsgs = new CClinerawdata<QiMessageStSpCwInd>();
            packetHeaderData = new PacketHeader();
        }

        //Reads metadata and packetdata
        public void ReadFile(int imsgInd,string strFileloc="")
        {
            // The folder is joined to the file names by plain concatenation, so it must end with a
            // path separator; an empty string keeps the current paths.
            if (strFileloc != "")
            {
                StrMetaFileLoc = strFileloc + "mdata.gdat";
                StrPktFileLoc = strFileloc + "pktdata.gpkt";
            }
            _CClineReadind = imsgInd;
            
            if (CClineraw != null)
            {
                // Returns without reading when the loaded record count already equals the
                // requested index; CClineMsglistCount is then not refreshed either.
                if (CClineraw.Count == imsgInd) return;
                // Metadata is reloaded from scratch only when the requested index lies beyond the
                // loaded records. Packet data is read when the index exists after that, or always
                // for 1000000.
                if (!(CClineraw.Count > _CClineReadind)) ReadMetadata();
                if (CClineraw.Count > _CClineReadind|| imsgInd == 1000000) ReadPacketdata();

                CClineMsglistCount = CClineraw.Count;
            }

        }

        public void ReadMetadata()
        {
            lock (fileLock)
            {
                using (Stream sMetadataStream = new FileStream(StrMetaFileLoc, FileMode.Open, FileAccess.Read))
                {
                    // Cleared first so a reload replaces records instead of duplicating them; an
                    // empty file leaves the list empty.
                    CClineraw.Clear();
                    if (sMetadataStream.Length > 0)
                    {
                        byte[] dmetadata = new byte[sMetadataStream.Length];
                        sMetadataStream.Seek(0, SeekOrigin.Begin);
                        sMetadataStream.Read(dmetadata, 0, dmetadata.Length);
                        sMetadataStream.Close();
                        Decodemetadata(dmetadata);
                    }
                }
            }
        }
        public void ReadPacketdata()
        {
            long lminindex = 0, lmaxindex = 0;
            _CClinestartind = 0;
            
            // Both bounds come back as 0, so the early return below does not fire and reading
            // starts at offset 0.
            GetReadindexMinandmax(out lminindex, out lmaxindex);
            if (lminindex < 0) return;
            lock (fileLock)
            {
                using (Stream sPktDataStream = new FileStream(StrPktFileLoc, FileMode.Open, FileAccess.Read))
                {
                    lmaxindex = sPktDataStream.Length;
                    // The read size becomes the full file length, so the whole packet file is
                    // loaded on every call.
                    packetDataReadbytesFequency = lmaxindex;

                    if (sPktDataStream.Length < packetDataReadbytesFequency)
                        packetDataReadbytesFequency = sPktDataStream.Length;

                    byte[] dmetadata = new byte[packetDataReadbytesFequency];
                    sPktDataStream.Seek(lminindex, SeekOrigin.Begin);
                    sPktDataStream.Read(dmetadata, 0, dmetadata.Length);
                    sPktDataStream.Close();
                    // Emptied first so leftover bytes from an earlier read cannot shift the
                    // message boundaries.
                    RawdataQueue.Clear();
                    RawdataQueue.EnqueueRange(dmetadata.ToList());
                    DecodePacketData();
                }
            }
        }

        public void DecodePacketData()
        {
            int i = 0;
            // Any exception ends decoding silently, for example Queue.Dequeue on an empty queue
            // when a record claims more bytes than remain. Messages added before that point stay
            // in DecodedPacketMsgs.
            try
            {
                if (Packetfrequency > CClineraw.Count)
                    Packetfrequency = CClineraw.Count;

                DecodedPacketMsgs.Clear();
                {
                    i = _CClinestartind;
                    for (; i < CClineraw.Count; i++)
                    {
                        int ibytestart = CClineraw[i].iPacketBytestartInd;
                        // Only the difference, msglength, is used. Bytes are taken from the queue
                        // in order, not from iPacketBytestartInd as an offset. With records of
                        // length 5 and 3, the first message gets packet bytes 0 to 4 and the
                        // second gets bytes 5 to 7.
                        int ibyteend = CClineraw[i].iPacketBytestartInd + CClineraw[i].msglength;

                        // PadZeros is narrowed to byte, so a count above 255 keeps only its low 8
                        // bits.
                        QiMessageStSpCwInd msginfo = new QiMessageStSpCwInd((byte)CClineraw[i].PadZeros);
                        msginfo.iMsgInd = CClineraw[i].imsgInd;

                        // Once the queue is empty, later records produce no message, so
                        // DecodedPacketMsgs can be shorter than CClineraw.
                        if (RawdataQueue.Count > 0)
                        {
                            msginfo.Rawdatalst.AddRange(RawdataQueue.DequeueRange(ibyteend - ibytestart));
                            DecodedPacketMsgs.Add(msginfo);
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        public void Decodemetadata(byte[] dmetaData)
        {
            // Records start at byte 100 when a valid header is present and at byte 0 otherwise;
            // this offset is fixed and does not follow NumberOfHeaderbytes.
            int ind =0;
            //След: 4B(Message Start Index in Packet File),2B(Message Length in bytes),2B(Zero Pad Bytes added in messages),4B(Message Index) 
            if (DecodeHeader(dmetaData))
                ind = 100;
            
            // A trailing group shorter than 12 bytes makes the indexing run past the array and
            // throw, and ReadMetadata does not catch it.
            for (int i = ind; i < (dmetaData.Length); i+= 12)
            {
                // Little-endian fields: the bytes 10,0,0,0, 5,0, 0,0, 3,0,0,0 give start 10,
                // length 5, padding 0 and message index 3.
                int imsgstart = dmetaData[i] | (dmetaData[i + 1] << 8) | (dmetaData[i + 2] << 16) | (dmetaData[i + 3] << 24);
                // The two-byte fields are cast to Int16, so values from 32768 to 65535 come out
                // negative; 40000 becomes -25536.
                Int16 imsglength = (Int16)(dmetaData[i + 4] | (dmetaData[i + 5] << 8));
                Int16 ipading = (Int16)(dmetaData[i + 6] | (dmetaData[i + 7] << 8));
                int imsgind = dmetaData[i + 8] | (dmetaData[i + 9] << 8) | (dmetaData[i + 10] << 16) | (dmetaData[i + 11] << 24);
                CClineraw.Add(new CClineMetaData(imsgstart, imsglength, ipading, imsgind));
            }
        }

        public bool DecodeHeader(byte[] dmetadata)
        {
            bool bdecodeResult = false;
            packetHeaderData.Applicationmode =   FWAppObj.FWHost.AppMode;
            // A fresh PacketHeader resets every field, so a failed check leaves defaults rather
            // than values from an earlier file.
            packetHeaderData = new PacketHeader();
            // An array shorter than 100 bytes counts as having no header, and Decodemetadata then
            // parses records from byte 0.
            if (dmetadata.Length >= 100)
            {
                //EPP//HEADER:QI_APP:SPEC:ProfileMode: 100 :SW-VERsion < HEADER: 0xff 3Bytes, 'H','E','A','D','E','R', 0xff*6, Numberofbytes 100
                for (int i = 0; i < 3; i++)
                {
                    if (dmetadata[i] != 255) return bdecodeResult;
                }
                if (Convert.ToChar(dmetadata[3]) != 'H' && Convert.ToChar(dmetadata[5]) != 'E' &&
                    Convert.ToChar(dmetadata[7]) != 'A' && Convert.ToChar(dmetadata[9]) != 'D' &&
                    Convert.ToChar(dmetadata[11]) != 'E' && Convert.ToChar(dmetadata[13]) != 'R')
                    return bdecodeResult;

                if (dmetadata[4] != 255 && dmetadata[6] != 255 && dmetadata[8] != 255 &&
                   dmetadata[10] != 255 && dmetadata[12] != 255)
                    return bdecodeResult;

                // Bytes 14 to 18 must each be 255, matching what WriteHeaderData writes after the
                // letters.
                for (int k = 14; k < 19; k++)
                    if (dmetadata[k] != 255)
                        return bdecodeResult;
                bool isversionSet = false;
                double versionval = 0;

                // The version is byte 88 plus byte 90 divided by 10, taken only when bytes 87 and
                // 89 hold 'V' and '.'. WriteHeaderData writes 1 and 14 there, giving 1 + 1.4 =
                // 2.4, which passes every threshold below.
                if (Convert.ToChar(dmetadata[87]) == 'V' && Convert.ToChar(dmetadata[89]) == '.')
                {
                    isversionSet = true;
                    versionval = dmetadata[88] ;
                    versionval += dmetadata[90] / 10.0;
                }
                //End: E N D:[SizeofFOPcycles]:FHop_255:[enablert_receivedPower_asrtns]:[ENDHEADERBYTE]
                if (Convert.ToChar(dmetadata[91]) != 'E' && Convert.ToChar(dmetadata[93]) != 'N' &&
                    Convert.ToChar(dmetadata[95]) != 'D' && Convert.ToChar(dmetadata[92]) != 255 &&
                    Convert.ToChar(dmetadata[94]) != 255 && Convert.ToChar(dmetadata[96]) != 255)
                    return bdecodeResult;

                // EnabledCustomMode changes only for 250 or 251; any other value keeps the default
                // false.
                if (dmetadata[19] == 250)
                {
                    packetHeaderData.EnabledCustomMode = false;
                }
                else if (dmetadata[19] == 251)
                {
                    packetHeaderData.EnabledCustomMode = true;
                }

                if (dmetadata[20] != 240 && dmetadata[21] != 240)
                    return bdecodeResult;

                packetHeaderData.QIAppmode = (QIAppMode)dmetadata[22];

                if (dmetadata[23] != 240 && dmetadata[24] != 240)
                    return bdecodeResult;

                packetHeaderData.QI_Spec_Version = (QISpecVersion)dmetadata[25];

                string strdmsg = "";
                int istart = 38;
                for (int i = 34; i < istart; i++)
                {
                    if (i == (istart - 1))
                    {
                        strdmsg += dmetadata[i];
                    }
                    else
                    {
                        strdmsg += dmetadata[i] + ".";
                    }
                }
                packetHeaderData.FWver = strdmsg;
                // Fields from byte 26 on are read only when the version marker is present, each
                // gated by a version threshold. The value 240 at bytes 26, 27 and 38 keeps the
                // default.
                if (isversionSet)
                {
                    if (versionval >= 1.1)
                    {
                        if(dmetadata[26] != 240)
                        packetHeaderData.dutprofile = (DutProfile)dmetadata[26];
                    }
                    if (versionval >= 1.3)
                    {
                        if (dmetadata[27] != 240)
                            packetHeaderData.NumberOfHeaderbytes = dmetadata[27];

                        if (dmetadata[38] != 240)
                            packetHeaderData.Applicationmode = (AppModule)dmetadata[38];
                    }
                    if (versionval >= 1.4)
                    {
                        if (dmetadata[42] == 1)
                            packetHeaderData.Fop255cycles = true;
                        else
                            packetHeaderData.Fop255cycles = false;
                    }
                    // From 1.5, byte 41 sets the flag on FWAppObj.FWHost. Below 1.5, the branch
                    // after the 1.7 check clears it, so with a version marker the host flag always
                    // follows this file.
                    if (versionval >= 1.5)
                    {
                        if (dmetadata[41] == 1)
                            FWAppObj.FWHost.testCaseReqDma1decoding = true;
                        else
                            FWAppObj.FWHost.testCaseReqDma1decoding = false;
                    }
                    if (versionval >= 1.7)
                    {
                        if (dmetadata[44] == 1)
                            packetHeaderData.enablerect_receivedPow_asrtn = true;
                        else
                            packetHeaderData.enablerect_receivedPow_asrtn = false;
                    }
                    else if (versionval < 1.5)
                        FWAppObj.FWHost.testCaseReqDma1decoding = false;

                    // From 1.8, byte 43 is taken as the rework value itself; earlier files hold a
                    // 0/1 flag there, which maps to 8 or 0.
                    if(versionval >= 1.8)
                    {
                        AppController.VSB_BoardRework = dmetadata[43];
                    }
                    else
                    {
                        if (dmetadata[43] == 1)
                            AppController.VSB_BoardRework = 8;
                        else
                            AppController.VSB_BoardRework = 0;
                    }

                    // Files before 2.0 always get isFWAssertionReqDisplay set to true.
                    if (versionval >= 2.0)
                    {
                        if (dmetadata[45] == 1)
                            packetHeaderData.isFWAssertionReqDisplay = true;
                        else
                            packetHeaderData.isFWAssertionReqDisplay = false;
                    }
                    else if (versionval < 2.0)
                        packetHeaderData.isFWAssertionReqDisplay = true;

                   // Byte 45 is read again as coilType, so from 2.2 the same byte drives both
                   // coilType and isFWAssertionReqDisplay; WriteHeaderData writes coilType there.
                   if (versionval >= 2.2)
                        packetHeaderData.coilType = (CoilType)dmetadata[45];

                    if (versionval >= 2.3)
                        packetHeaderData.enable_coilpkpk_assrt = dmetadata[46] == 1;
                    if (versionval >= 2.4)
                        packetHeaderData.enable_askError_assrt = dmetadata[47] == 1;

                    
                }
                else if (packetHeaderData.QIAppmode == QIAppMode.V_1_3)
                {
                    // Without a version marker, only the V_1_3 case fills dutprofile, and the host
                    // DMA1 flag and VSB_BoardRework keep their previous values.
                    packetHeaderData.dutprofile = DutProfile.EPP;
                }

                // True once the structural checks pass, whether or not a version marker was found.
                bdecodeResult = true;

            }
            return bdecodeResult; // decode invalid header bytes
        }
        /// <summary>
        /// Always yields 0 for both bounds.
        /// </summary>
        public void GetReadindexMinandmax(out long lminindex, out long lmaxindex)
        {
            lminindex = 0;
            lmaxindex = 0;    
        }
    }

    /// <summary>
    /// One 12-byte metadata record; the constructor's metadata argument is the message's start
    /// index in the packet file.
    /// </summary>
    public class CClineMetaData
    {
        public int iPacketBytestartInd = 0;
        public Int16 msglength = 0;
        public Int16 PadZeros = 0;
        public int imsgInd = 0;
        public CClineMetaData(int metadata, Int16 msgbytelength, Int16 paddedzeros, int msgind)
        {
            iPacketBytestartInd = metadata;
            PadZeros = paddedzeros;
            imsgInd = msgind;
            msglength = msgbytelength;
        }
    }
    /// <summary>
    /// DequeueRange removes items one at a time, so when fewer remain than requested, Queue.Dequeue
    /// throws after some items are already gone; a count of zero or less returns an empty list.
    /// </summary>
    public class CClineQueuebyteArr<T> : Queue<T>
    {
        public void EnqueueRange(List<T> item)
        {
            for (int i = 0; i < item.Count; i++)
                this.Enqueue(item[i]);
        }

        public List<T> DequeueRange(int itemCount)
        {
            List<T> item = new List<T>();
            for (int i = 0; i < itemCount; i++)
                item.Add(this.Dequeue());

            return item;
        }
    }
    /// <summary>
    /// One decoded message: its raw bytes, padding count and message index, which stays -1 until
    /// set.
    /// </summary>
    public class QiMessageStSpCwInd
    {
        public List<byte> Rawdatalst = null;
        public byte iPaddedZeros = 0;
        public int iMsgInd = -1;
        public QiMessageStSpCwInd(byte ipadZeros)
        {
            Rawdatalst = new List<byte>();
            iPaddedZeros = ipadZeros;
        }
    }

    /// <summary>
    /// Only the AddRange(List&lt;T&gt;) overload raises OnAdd; Add, and calls made through a
    /// List&lt;T&gt; reference, do not raise it.
    /// </summary>
    public class CClinerawdata<T> : List<T>
    {
        public event EventHandler OnAdd;
        /// <summary>
        /// OnAdd fires before the items are added, so a handler sees Count without the incoming
        /// range.
        /// </summary>
        public void AddRange(List<T> item)
        {
            if (OnAdd != null)
                OnAdd(this, null);
            base.AddRange(item);
        }
        /// <summary>
        /// Copies the range into a new instance whose OnAdd has no subscribers; a bad index or
        /// count throws from base.GetRange outside the try.
        /// </summary>
        public new CClinerawdata<T> GetRange(int index, int count)
        {
            List<T> item = base.GetRange(index, count);
            CClinerawdata<T> item1 = new CClinerawdata<T>();
            try
            {
                item1.AddRange(item);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return item1;
        }
       
    }
    /// <summary>
    /// Header fields shared by WriteHeaderData and DecodeHeader, with defaults for files that lack
    /// them.
    /// </summary>
    public class PacketHeader
    {
        public bool EnabledCustomMode = false;
        public int NumberOfHeaderbytes = 100;
        public QIAppMode QIAppmode = QIAppMode.NONE;
        public QISpecVersion QI_Spec_Version = QISpecVersion.V_1_2_4;
        public DutProfile dutprofile = DutProfile.NONE;
        public AppModule Applicationmode = AppModule.NONE;
        public bool Fop255cycles = false;
        public bool isFWAssertionReqDisplay = false;
        public bool enablerect_receivedPow_asrtn = false;
        public bool enable_coilpkpk_assrt = false;
        public bool enable_askError_assrt = false;
        public string SWVersion = "";
        public string FWver = "";
        public CoilType coilType = CoilType.Unknown;
        public PacketHeader()
        {
            EnabledCustomMode = false;
            QIAppmode = QIAppMode.NONE;
            QI_Spec_Version = QISpecVersion.V_1_2_4;
            dutprofile = DutProfile.NONE;
            NumberOfHeaderbytes = 100;
            SWVersion = "";
            FWver = "";
            // Applicationmode starts from the host's current AppMode instead of NONE; DecodeHeader
            // overwrites it only for version 1.3 and later.
            Applicationmode = FWAppObj.FWHost.AppMode;
            Fop255cycles = false;
            isFWAssertionReqDisplay = false;
            enablerect_receivedPow_asrtn = false;
            enable_coilpkpk_assrt = false;
            enable_askError_assrt = false;
            coilType = CoilType.Unknown;
           
        }
    }
}
