/*
 * Buffers raw capture bytes that arrive in chunks and finds the 12-byte 0xFF codeword that ends
 * each message. It cuts out the payload in front of each codeword and hands the batch to the
 * mode's protocol decoder and to the packet file writer. AddCClineRawData appends each chunk's
 * payload to both a list and a queue under one lock. DecodeCClineData scans the list forward from
 * a saved offset, while DecodeQIData consumes the queue, and both first stamp the file header from
 * the current helper settings. ResetMessageDetails and ResetRawData clear buffers, counters and
 * decoder state before a fresh capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;

namespace TelroTra
{
    public class QIStreamerData
    {
        #region "Private members"

        /// <summary>
        /// m_ErrorCnt counts chunks rejected by AddCClineRawData, either 8 bytes or shorter or with
        /// a zero byte count. m_BufferReadCnt counts every chunk that passed the length check.
        /// </summary>
        public int m_ErrorCnt = 0;
        public int m_BufferReadCnt = 0;

        // Raw data from BMC
        private List<byte> m_RawDataList = null;
        /// <summary>
        /// Holds the same bytes as m_RawDataList. The list keeps everything and is scanned by
        /// offset in DecodeCClineData, while the queue is drained by DecodeQIData.
        /// </summary>
        public Queue<byte> m_RawDataQueue = null;
        /// <summary>
        /// Keeps chunk appends from interleaving with a decode pass that reads or dequeues the same
        /// buffers.
        /// </summary>
        private readonly Object m_ReadDecodeLock = new Object();

        // QI streamer object
        public QIAPIEngine qIAPIEngine = null;
        public iMessageDecode objProtocolDecode = null;
        private WritePacketDatatoFile QIFilemanagement = null;

        /// <summary>
        /// Offset into m_RawDataList where the next DecodeCClineData scan begins. It moves forward
        /// after each pass and returns to zero in ResetMessageDetails.
        /// </summary>
        public int m_iChunkStInd = 0;
        /// <summary>
        /// False only while DecodeCClineData is running; every exit path of that method sets it
        /// back to true.
        /// </summary>
        public bool m_bEnDecode = true;


        /// <summary>
        /// Counts chunks with a nonzero byte count since the last DecodeCClineData call, which
        /// zeroes it.
        /// </summary>
        public int m_iValidChunkCnt = 0;

        /// <summary>
        /// Codeword that ends each message: twelve bytes of 0xFF. Its length also sets how far the
        /// scan start moves past the last examined index.
        /// </summary>
        private byte[] bCordword =Enumerable.ToArray(Enumerable.Repeat((byte)0xFF, 12));

        private bool LogBMCDecoded=false;

        #endregion "Private members"

        #region "Public methods"

        /// <summary>
        /// Length of m_RawDataList captured when a DecodeCClineData pass starts, so bytes appended
        /// later wait for the next pass.
        /// </summary>
        public int m_iChunkSpInd;

        /// <summary>
        /// Sequence number shared by all instances. Each message accepted by either decode method
        /// takes the next value, starting at 1 after ResetMessageDetails.
        /// </summary>
        private static int imsgCount;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public QIStreamerData()
        {
            m_ErrorCnt = 0;
            m_RawDataList = new List<byte>();
            m_RawDataQueue = new Queue<byte>();
            // Takes the shared engine without forcing a new one, then borrows the message decoder
            // from whichever protocol library that engine built for the current mode.
            qIAPIEngine = QIAPIEngine.GetQIAPIEngine(false);
            if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                objProtocolDecode = qIAPIEngine.qiApiLib_TPT.m_qImessageDecodeEngine;
            else
                objProtocolDecode = qIAPIEngine.qiApiLib_TPR.m_qImessageDecodeEngine;
            QIFilemanagement = new WritePacketDatatoFile();
        }

        /// <summary>
        /// Get the buffered raw data and queue it for decoding
        /// </summary>
        /// <param name="chDataArr">Buffered data chunk with its byte count in the header</param>
        /// <returns></returns>
        public bool AddCClineRawData(byte[] chDataArr) 
        {
            bool flag = true;
            try
            {
                int icount = 0;

                // Chunks of 8 bytes or fewer are counted as errors and ignored without taking the
                // lock.
                if (chDataArr.Length > 8)
                {
                    // The payload byte count is little endian in the first two bytes; for example
                    // 0x10, 0x01 gives 0x0110 = 272.
                    lock (m_ReadDecodeLock)
                    {
                        // Number of read bytes
                        icount = ((chDataArr[0])) | (chDataArr[1] << 8);
                        m_BufferReadCnt++;
                        if (icount > 0)
                        {
                            m_iValidChunkCnt++;
                            // The payload follows a 12-byte header, so the count is capped at the
                            // transport buffer size minus 12. For example, with a 1024-byte
                            // buffer, a count of 5000 would become 1012.
                            int padstart = 12;
                            int maxdatabuffersize = WelriNo.EthernetEngine.EthernetCommunication.m_databuffersize - padstart;
                            //limit the value to handle corrupted data
                            if (icount > maxdatabuffersize)
                            {
                                icount = maxdatabuffersize;
                            }
                            // Loop to copy the data bytes that follow the header
                            for (int i = padstart; i < icount + padstart; i++)
                            {
                                m_RawDataList.Add(chDataArr[i]);
                                m_RawDataQueue.Enqueue(chDataArr[i]);
                            }
                            if (icount == 0)
                            {
                                flag = false;
                            }
                        }
                        else
                        {
                            // A zero count marks an empty chunk: it is counted as an error,
                            // although m_BufferReadCnt has already counted the read.
                            m_ErrorCnt++;
                            flag = false;
                        }
                    }
                }
                else
                {
                    m_ErrorCnt++;
                    flag = false;
                }

            }
            catch (Exception x)
            {
                // Exceptions are logged and the method still returns the current flag.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "CClineStreamerData : AddCClineRawData()" + x);
            }
            return flag;
        }
     
        /// <summary>
        /// Writes Packet data to file 
        /// </summary>
        public void WriteRawBytesToFile()
        {
            try
            {
                // Delegates the end-of-capture write to the file writer; failures are only logged.
                QIFilemanagement.WriteEnddatatoFile();

            }
            catch (Exception x)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "CClineStreamerData : AddRawBytesToFile() - PSMessages" + x);
            }
        }
 

        /// <summary>
        /// Decode the data and retrieve all command and response
        /// </summary>
        public bool DecodeCClineData()
        {
            bool flag = true;
            try
            {
                // Marks a pass in progress and refreshes the file header before checking how much
                // data is buffered.
                m_bEnDecode = false;
                UpdatePacketHeader();
                // The valid chunk count restarts on every call, even when too little data is
                // buffered to decode.
                m_iValidChunkCnt = 0;
                // The threshold applies to the whole list, including bytes already decoded, not
                // only to the bytes after m_iChunkStInd.
                if (m_RawDataList.Count < 10)
                {
                    flag = false;
                    m_bEnDecode = true;
                    return flag;
                }
                lock (m_ReadDecodeLock)
                {
                    // Only the range from the last stop point to the current end is scanned.
                    // Codeword indexes come back relative to that range and are shifted by
                    // m_iChunkStInd below.
                    m_iChunkSpInd = m_RawDataList.Count;

                    if (m_iChunkSpInd - m_iChunkStInd > 0)
                    {
                        // The do loop reads Current before the first MoveNext; the 0xFF test on
                        // that byte guards this first candidate.
                        IEnumerator<int> loopenumarator = GetCodewrdInd(m_RawDataList.GetRange(m_iChunkStInd, m_iChunkSpInd - m_iChunkStInd));

                        CClinerawdata<QiMessageStSpCwInd> lstQiCClinerawdata =new CClinerawdata<QiMessageStSpCwInd>();
                        // A codeword needs a 4-byte trailer in front of it (a 3-byte word count
                        // plus an EOP byte), so codeword indexes below 16 are skipped.
                        int mincwpkdatalen = 16; // 16 bytes includes 12 bytes of codeword
                        int ind = 0;
                        do
                        {
                            ind = loopenumarator.Current;
                            ind += m_iChunkStInd;
                            if (m_RawDataList[ind] == 0xff)
                            {
                                if ((ind >= mincwpkdatalen) & (ind < m_iChunkSpInd))
                                {
                                    // The trailer gives the payload length in 4-byte words, little
                                    // endian over three bytes, followed by the EOP byte. For
                                    // example, a codeword at 40 with bytes 3,0,0 at 36..38 gives
                                    // 12 payload bytes starting at 40 - 12 - 4 = 24.
                                    int noofbytessent = ((m_RawDataList[ind - 4] & 0xFF)) | ((m_RawDataList[ind - 3] & 0xFF) << 8) | ((m_RawDataList[ind - 2] & 0xFF) << 16);
                                    byte Eopbyte = m_RawDataList[ind - 1];
                                    int startindofmsg = ind - (noofbytessent * 4) - 4;
                                    // If the length would reach before the start of the list, this
                                    // codeword's message is dropped without logging.
                                    if (startindofmsg >= 0)
                                    {
                                        byte[] bData = m_RawDataList.GetRange(startindofmsg, noofbytessent * 4).ToArray();
                                        QiMessageStSpCwInd decodeQiMessageStSpCwInd = new QiMessageStSpCwInd(Eopbyte);
                                        // -1 marks the message as unnumbered until it is accepted
                                        // below.
                                        decodeQiMessageStSpCwInd.iMsgInd = -1;
                                        //a 12 byte message with a zero first word gets the coil type appended at its end
                                        if (bData.Length > 4)
                                        {
                                            // A payload of exactly 12 bytes whose first word is
                                            // zero gets one extra byte, the coil type selected in
                                            // the mode's helper, so such messages become 13 bytes
                                            // long.
                                            if (bData[0] == 0 && bData[1] == 0 && bData[2] == 0 && bData[3] == 0 && bData.Length == 12)
                                            {
                                                //copy the bytearray to new bytearray 
                                                byte[] bdataplusone = new byte[bData.Length + 1];
                                                System.Array.Copy(bData, bdataplusone, bData.Length);
                                                //Add the coil type here. 
                                                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                                                    bdataplusone[bdataplusone.Length - 1] = (byte)(ElteNor.QIHelper.SelectedcoilTypeinFW);
                                                else
                                                    bdataplusone[bdataplusone.Length - 1] = (byte)(LordeLix.QIHelper.SelectedcoilTypeinFW);

                                                decodeQiMessageStSpCwInd.Rawdatalst.AddRange(bdataplusone);
                                            }
                                            else
                                            {
                                                decodeQiMessageStSpCwInd.Rawdatalst.AddRange(bData);
                                            }
                                        }
                                        else
                                        {
                                            decodeQiMessageStSpCwInd.Rawdatalst.AddRange(bData);
                                        }
                                        // Only TPR modes rebase the timestamp of zero-first-word
                                        // messages; DecodeQIData never does this.
                                        if ((FWAppObj.FWHost.AppMode == AppModule.C3_TPR || FWAppObj.FWHost.AppMode == AppModule.MPP_TPR))
                                            Updatestarttime(decodeQiMessageStSpCwInd);
                                        // Numbering continues across both decode methods through
                                        // the static counter.
                                        decodeQiMessageStSpCwInd.iMsgInd = ++imsgCount;
                                        lstQiCClinerawdata.Add(decodeQiMessageStSpCwInd);
                                    }
                                }
                            }
                        }
                        while (loopenumarator.MoveNext());//Loop ends here
                        // The next pass starts 12 bytes past the last index examined, whether or
                        // not a message was taken from it.
                        m_iChunkStInd = ind + bCordword.Length;
                       

                        // Both branches make the same call; the decoder object was already chosen
                        // per mode in the constructor.
                        if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                            objProtocolDecode.DecodeCClineInfo(lstQiCClinerawdata);
                        else
                            objProtocolDecode.DecodeCClineInfo(lstQiCClinerawdata);
                        // The batch also goes to the packet file writer in the order the messages
                        // were found.
                        QIFilemanagement.QIPktFiledata.AddRange(lstQiCClinerawdata);
                    }
                }
                m_bEnDecode = true;
            }
            catch (Exception x)
            {
                // The in-progress flag is restored whether the pass ends normally or by an
                // exception.
                m_bEnDecode = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "CClineStreamerData : DecodeCClineData()" + x);

            }
            m_bEnDecode = true;
            return flag;
        }
        /// <summary>
        /// Drains the queue one message at a time. Each round finds the first codeword, dequeues
        /// everything up to 16 bytes past its start, and cuts the payload from that slice using the
        /// trailer before the codeword. Consumed bytes leave the queue, so no start offset is kept.
        /// </summary>
        public bool DecodeQIData()
        {
            bool flag = true;
            try
            {
                UpdatePacketHeader();
                // Fewer than 10 queued bytes returns false with nothing decoded.
                if (m_RawDataQueue.Count < 10)
                {
                    return false;
                }
                lock (m_ReadDecodeLock)
                {
                    CClinerawdata<QiMessageStSpCwInd> lstQiCClinerawdata = new CClinerawdata<QiMessageStSpCwInd>();
                    int cnt = 0;
                    while (true)
                    {
                        cnt++;
                        // The queue is copied each round and searched from its head, so the index
                        // is relative to the current front.
                        int ind1 = FindSequenceIndex(m_RawDataQueue.ToList());

                        // A codeword at index 0 has no room for a trailer, so it ends the loop
                        // just as when no codeword is found; those bytes stay queued.
                        if (ind1 > 0)
                        {
                            // At least ind1 + 16 bytes must be queued so the whole dequeue can
                            // succeed. For example, a codeword at 20 needs 36 or more bytes;
                            // otherwise the loop stops and waits for more data.
                            if ((m_RawDataQueue.Count > (ind1 + 15)))
                            {

                                List<byte> temp1 = new List<byte>();
                                // Dequeues the bytes before the codeword, the 12 codeword bytes
                                // and the 4 bytes after it. Those 4 trailing bytes are consumed
                                // with this message.
                                for (int i = 0; i < ind1 + 16; i++)
                                    temp1.Add(m_RawDataQueue.Dequeue());

                                int noofbytessent1 = ((temp1[ind1 - 4] & 0xFF)) | ((temp1[ind1 - 3] & 0xFF) << 8) | ((temp1[ind1 - 2] & 0xFF) << 16);
                                byte Eopbyte1 = temp1[ind1 - 1];
                                int startindofmsg1 = ind1 - (noofbytessent1 * 4) - 4;
                                // If the length would reach before the slice, the slice is already
                                // dequeued and discarded, and the loop searches what remains.
                                if (startindofmsg1 < 0)
                                {
                                      continue;
                                }
                                else
                                {
                                    byte[] bData1 = temp1.GetRange(startindofmsg1, noofbytessent1 * 4).ToArray();

                                    QiMessageStSpCwInd decodeQiMessageStSpCwInd = new QiMessageStSpCwInd(Eopbyte1);
                                    decodeQiMessageStSpCwInd.iMsgInd = -1;
                                    //a 12 byte message with a zero first word gets the coil type appended at its end
                                    if (bData1.Length > 4)
                                    {
                                        // Applies the same coil-type append as DecodeCClineData,
                                        // but without the TPR timestamp rebase.
                                        if (bData1[0] == 0 && bData1[1] == 0 && bData1[2] == 0 && bData1[3] == 0 && bData1.Length == 12)
                                        {
                                            //copy the bytearray to new bytearray 
                                            byte[] bdataplusone = new byte[bData1.Length + 1];
                                            System.Array.Copy(bData1, bdataplusone, bData1.Length);
                                            //Add the coil type here. 
                                            if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                                                bdataplusone[bdataplusone.Length - 1] = (byte)(ElteNor.QIHelper.SelectedcoilTypeinFW);
                                            else
                                                bdataplusone[bdataplusone.Length - 1] = (byte)(LordeLix.QIHelper.SelectedcoilTypeinFW);
                                            decodeQiMessageStSpCwInd.Rawdatalst.AddRange(bdataplusone);
                                        }
                                        else
                                        {
                                            decodeQiMessageStSpCwInd.Rawdatalst.AddRange(bData1);
                                        }
                                    }
                                    else
                                    {
                                        decodeQiMessageStSpCwInd.Rawdatalst.AddRange(bData1);
                                    }                                                       
                                    decodeQiMessageStSpCwInd.iMsgInd = ++imsgCount;
                                    lstQiCClinerawdata.Add(decodeQiMessageStSpCwInd);

                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    // Both branches make the same call; the accepted batch goes to the decoder and
                    // then to the packet file writer.
                    if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                        objProtocolDecode.DecodeCClineInfo(lstQiCClinerawdata);
                    else
                        objProtocolDecode.DecodeCClineInfo(lstQiCClinerawdata);
                    QIFilemanagement.QIPktFiledata.AddRange(lstQiCClinerawdata);
                }
            }
            catch (Exception x)
            {
                // Exceptions are logged and the method still reports true.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    "QIStreamerData->" + MethodBase.GetCurrentMethod() + x);
            }
            return flag;
        }
        /// <summary>
        /// Returns the first index where twelve consecutive 0xFF bytes begin, or -1 if there is
        /// none. A list shorter than 12 gives -1, and a longer 0xFF run matches at its first byte.
        /// </summary>
        int FindSequenceIndex(List<byte> sourceList)
        {
            for (int i = 0; i <= sourceList.Count - 12; i++)
            {
                bool match = true;
                for (int j = 0; j < 12; j++)
                {
                    if (sourceList[i + j] != 0xFF)
                    {
                        match = false;
                        break;
                    }
                }
                if (match) return i;
            }
            return -1;
        }
        /// <summary>
        /// Update the Qi Data header in file ftom FW object
        /// </summary>
        public void UpdatePacketHeader()
        {
            // Copies the firmware version and the current mode's helper settings into the file
            // header. TPR modes also copy their assertion enable flags.
            QIFilemanagement.PacketDataheader.FWver = WelriNo.EthernetEngine.FwVersion;
            if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT || FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
            {
                QIFilemanagement.PacketDataheader.EnabledCustomMode = ElteNor.QIHelper.EnabledCustomModeTPT;
                QIFilemanagement.PacketDataheader.QIAppmode = ElteNor.QIHelper.QIAppmodeTPT;
                QIFilemanagement.PacketDataheader.QI_Spec_Version = ElteNor.QIHelper.QI_Spec_VersionTPT;
                QIFilemanagement.PacketDataheader.dutprofile = ElteNor.QIHelper._dutProfileTPT;
                QIFilemanagement.PacketDataheader.coilType = ElteNor.QIHelper.SelectedcoilTypeinFW;
            }
            else
            {
                QIFilemanagement.PacketDataheader.EnabledCustomMode = LordeLix.QIHelper.EnabledCustomMode;
                QIFilemanagement.PacketDataheader.QIAppmode = LordeLix.QIHelper.QIAppmode;
                QIFilemanagement.PacketDataheader.QI_Spec_Version = LordeLix.QIHelper.QI_Spec_Version;
                QIFilemanagement.PacketDataheader.dutprofile = LordeLix.QIHelper._dutProfile;

                QIFilemanagement.PacketDataheader.Fop255cycles = LordeLix.QIHelper.enableFop256CyclesAssertion;
                QIFilemanagement.PacketDataheader.enablerect_receivedPow_asrtn = LordeLix.QIHelper.isRectifiedAndReceivePower;
                QIFilemanagement.PacketDataheader.enable_coilpkpk_assrt = LordeLix.QIHelper.isCoilpkpkEnabled;
                QIFilemanagement.PacketDataheader.enable_askError_assrt = LordeLix.QIHelper.isASKPktErrorEnabled;
                QIFilemanagement.PacketDataheader.coilType = LordeLix.QIHelper.SelectedcoilTypeinFW;
            }
        }
        /// <summary>
        /// Subtracts the starting offset from the timestamp of a message whose first word is zero
        /// </summary>
        /// <param name="FPGAmsgs">FPGA msg to update</param>
        public void Updatestarttime(QiMessageStSpCwInd FPGAmsgs)
        {
            // Any exception, such as a message shorter than 4 bytes, is swallowed and the message
            // is left unchanged.
            try
            {
                List<byte> tempexitnumlst = FPGAmsgs.Rawdatalst.GetRange(0, 4);
                tempexitnumlst.Reverse();
                ulong curroffset = 0;
                // Only a message whose first word is zero is changed. Bytes 4 to 11 are read as a
                // 64-bit timestamp, reduced by 61200, and written back in place in the same
                // layout.
                if (tempexitnumlst[0] == 0 && tempexitnumlst[1] == 0 && tempexitnumlst[2] == 0 && tempexitnumlst[3] == 0)
                {

                    // Starting offset for PT Rx
                    ulong tIndex = 61200;

                    // Messages shorter than 12 bytes have no full timestamp and are left as they
                    // are.
                    if (FPGAmsgs.Rawdatalst.Count >= 12)
                    {
                        curroffset = GetTimestampCClineStreamerData(FPGAmsgs.Rawdatalst.GetRange(4, 8));
                        curroffset -= tIndex;
                        FPGAmsgs.Rawdatalst.RemoveRange(4, 8);
                        FPGAmsgs.Rawdatalst.InsertRange(4, GetTimestampCClineStreamerData(curroffset));
                    }

                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Get Time stamp from bytes 
        /// </summary>
        /// <param name="itime">timestamp bytes</param>
        /// <returns></returns>
        private ulong GetTimestampCClineStreamerData(List<byte> itime)
        {
            // Bytes 0 to 3 form the upper 32 bits and bytes 4 to 7 the lower 32 bits, each little
            // endian. For example, 01 00 00 00 00 10 00 00 gives 0x0000000100001000. On a short
            // list the error is logged and 0 is returned.
            ulong ticks = 0;
            try
            {
                // Upper 32 bits
                List<byte> teptick1 = itime.GetRange(0, 4);
                // Lower 32 bits
                List<byte> tempticks2 = itime.GetRange(4, 4);

                // Lower 32 bits
                uint ticks2 = (((uint)tempticks2[0] & 0xFF) | (((uint)tempticks2[1] & 0xFF) << 8) |
                    (((uint)tempticks2[2] & 0xFF) << 16) | (((uint)tempticks2[3] & 0xFF) << 24));
                // Upper 32 bits
                uint ticks1 = (((uint)teptick1[0] & 0xFF) | (((uint)teptick1[1] & 0xFF) << 8) |
                    (((uint)teptick1[2] & 0xFF) << 16) | (((uint)teptick1[3] & 0xFF) << 24));
                ticks = ticks1;
                ticks = (ticks << 32) | ticks2;
            }
            catch (Exception x)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "CClineStreamerData : GetTimestampCClineStreamerData()" + x);
            }
            return ticks;
        }
        /// <summary>
        /// Inverse of the list overload: it writes the upper word first, each word least
        /// significant byte first, giving 8 bytes that Updatestarttime inserts back at offset 4.
        /// </summary>
        private List<byte> GetTimestampCClineStreamerData(ulong iticks)
        {
            List<byte> starttime = new List<byte>();
            try
            {
                // Upper 32 bits
                uint ticks1 = (uint)((iticks >> 32) & (0xFFFFFFFF));

                starttime.Add((byte)(ticks1 & 0xFF));
                starttime.Add((byte)((ticks1 >> 8) & 0xFF));
                starttime.Add((byte)((ticks1 >> 16) & 0xFF));
                starttime.Add((byte)((ticks1 >> 24) & 0xFF));

                // Lower 32 bits
                uint ticks2 = (uint)((iticks & (0xFFFFFFFF)));
                starttime.Add((byte)(ticks2 & 0xFF));
                starttime.Add((byte)((ticks2 >> 8) & 0xFF));
                starttime.Add((byte)((ticks2 >> 16) & 0xFF));
                starttime.Add((byte)((ticks2 >> 24) & 0xFF));

            }
            catch (Exception x)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "CClineStreamerData : GetTimestampCClineStreamerData()" + x);
            }
            return starttime;
        }
        /// <summary>
        /// //Get CodeWord Index for a list of bytes
        /// </summary>
        /// <param name="rawbytes">List of bytes</param>
        /// <returns>List of integers of indexes</returns>

        public List<int> GetCodewrdIndlst(List<byte> rawbytes)
        {
            //Get CodeWord Indexes 
            List<int> codeWordInds = new List<int>();
            // After a match the scan jumps 5 bytes, which thins overlapping matches inside a
            // longer 0xFF run. For example, 20 0xFF bytes starting at 0 give indexes 0 and 5. Near
            // the end, Take returns fewer than 12 bytes, so SequenceEqual fails.
            int count = 1;
            for (int i = 0; i < rawbytes.Count; i += count)
            {
                if (System.Linq.Enumerable.SequenceEqual(System.Linq.Enumerable.Take(System.Linq.Enumerable.Skip(rawbytes, i), bCordword.Length), bCordword))
                {
                    count = 5;
                    codeWordInds.Add(i);
                }
                else
                    count = 1;
            }
            return (codeWordInds);
        }

        /// <summary>
        /// //Get CodeWord Index for a list of bytes
        /// </summary>
        /// <param name="rawbytes">List of bytes</param>
        /// <returns>List of integers of indexes</returns>
        public IEnumerator<int> GetCodewrdInd(List<byte> rawbytes)
        {
            //Get CodeWord Indexes 
            IEnumerable<int> loopenumarator = cordwordenumarable(rawbytes);

            // Returns an unstarted enumerator; the scan runs lazily each time the caller calls
            // MoveNext.
            return (loopenumarator.GetEnumerator());
        }
        //method to loop over numarable
        private IEnumerable<int> cordwordenumarable(List<byte> rawbytes)
        {
            //Get CodeWord Indexes 
            int count = 1;
            for (int i = 0; i < rawbytes.Count; i += count)
            {

                // Requires one byte beyond the 12-byte window, so a codeword that ends exactly at
                // the last byte is not reported until more data arrives.
                if (rawbytes.Count > i + 12)
                {
                    if (rawbytes[i] == bCordword[0] &&
                        rawbytes[i + 1] == bCordword[1] &&
                        rawbytes[i + 2] == bCordword[2] &&
                        rawbytes[i + 3] == bCordword[3] &&
                        rawbytes[i + 4] == bCordword[4] &&
                        rawbytes[i + 5] == bCordword[5] &&
                        rawbytes[i + 6] == bCordword[6] &&
                        rawbytes[i + 7] == bCordword[7] &&
                        rawbytes[i + 8] == bCordword[8] &&
                        rawbytes[i + 9] == bCordword[9] &&
                        rawbytes[i + 10] == bCordword[10] &&
                        rawbytes[i + 11] == bCordword[11])
                    {

                        // Uses the same 5-byte jump after a match as GetCodewrdIndlst.
                        count = 5;
                        yield return (i);
                    }
                    else
                        count = 1;
                }

            }

        }
        /// <summary>
        /// Reset all the member variable values, for fresh response
        /// </summary>
        public void ResetMessageDetails()
        {
            try
            {
                // Clears the scan offset, counters and buffers, then the decoder's message lists,
                // counts and log files, the file writer's previous data and the shared power
                // displays. m_ErrorCnt and m_iValidChunkCnt are not reset here.
                m_iChunkStInd = 0;
                m_BufferReadCnt = 0;
                imsgCount = 0;
                ResetRawData();
                objProtocolDecode.ResetMsgList();
                objProtocolDecode.ResetAllMsgCount();

                QIFilemanagement.Resetpreviousdata();
                objProtocolDecode.DeletLogFiles();
                FWAppObj.FWHost.PowerTransferInfo?.ResetValues();
                FWAppObj.FWHost.PowerChartDataModel?.ResetValues();
                // Only C3_TPT also resets the TPT chart model.
                if (FWAppObj.FWHost.AppMode == AppModule.C3_TPT)
                    ElteNor.QIHelper.ResettingChartModel();
            }
            catch (Exception x)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ConfigController : ResetMessageDetails()" + x);
            }
        }

        /// <summary>
        /// Resets Raw data to default
        /// </summary>
        public void ResetRawData()
        {
            try
            {
                // Reset List containing raw data 
                m_RawDataList.Clear();
                // Packet files are deleted between clearing the list and clearing the queue. If
                // deletion throws, the queue keeps its bytes.
                QIFilemanagement.DeletFilesifExits();

                //Resets Queue containing raw data 
                m_RawDataQueue.Clear();
            }
            catch (Exception x)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ConfigController : ResetMessageDetails()" + x);
            }
        }

        /// <summary>
        /// Closes the packet data file and deletes the packet data files
        /// </summary>
        public void ClearAllPacketData()
        {
            // Closes the file before deleting it. Unlike ResetRawData, this leaves the in-memory
            // buffers untouched.
            QIFilemanagement.CloseFile();
            QIFilemanagement.DeletFilesifExits();

        }
        #endregion "Public methods"
    }
}
