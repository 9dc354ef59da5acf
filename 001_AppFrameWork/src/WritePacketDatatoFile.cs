/*
 * Saves messages queued in QIPktFiledata to the metadata and packet files that
 * ReadPacketDatafromFile loads by default. The constructor starts with no files and subscribes to
 * the list's OnAdd, so a range add triggers WritedatatoFile once more than 10 messages are
 * pending; FlushdatatoFile and WriteEnddatatoFile write regardless of that count. WritedatatoFile
 * writes the 100-byte header from PacketDataheader and host settings when the metadata file is
 * absent. It then appends a 12-byte record per message and the message bytes to the packet file.
 * prevPktCount tracks the written list entries, and the static iprevpktlen keeps the running byte
 * offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;

namespace AppFrameWork
{
    public class WritePacketDatatoFile
    {
        /// <summary>
        /// Static, so each new writer or Resetpreviousdata call changes the paths for every
        /// instance.
        /// </summary>
        static string strmetaDataFileloc = "";
        static string strpktDataFileloc = "";
        private static object fileLock = new object();

        public int prevPktCount = 0;
        public PacketHeader PacketDataheader = null;

        List<byte> m_metadata = null; 

        FileStream metadataStream = null;
        FileStream pktDataStream = null;
        CClinerawdata<QiMessageStSpCwInd> QIdatalst = null;
        /// <summary>
        /// Only AddRange(List&lt;T&gt;) on this type triggers the interval flush; DeletFilesifExits
        /// replaces the list, so a reference taken earlier no longer points at it.
        /// </summary>
        public  CClinerawdata<QiMessageStSpCwInd> QIPktFiledata { get { return QIdatalst; } set { QIdatalst = value; } }

        public WritePacketDatatoFile()
        {
            prevPktCount = 0;
            strmetaDataFileloc = FWAppObj.FWHost.AppDataFolder + @"SignalFiles\mdata.gdat";
            strpktDataFileloc = FWAppObj.FWHost.AppDataFolder + @"SignalFiles\pktdata.gpkt";
            // Deletes the files before returning, so nothing written by this writer is removed.
            try
            {
                if (File.Exists(strmetaDataFileloc))
                    File.Delete(strmetaDataFileloc);
                if (File.Exists(strpktDataFileloc))
                    File.Delete(strpktDataFileloc);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            QIdatalst = new CClinerawdata<QiMessageStSpCwInd>();
            QIdatalst.OnAdd += M_PDmessagesRawdata_OnAdd;
            m_metadata = new List<byte>();
            PacketDataheader = new PacketHeader();
        }

        private void M_PDmessagesRawdata_OnAdd(object sender, EventArgs e)
        {
            FlushDatatoFileinIntervals();
        }

        public void FlushdatatoFile()
        {
            WritedatatoFile();
        }
        public void FlushDatatoFileinIntervals()
        {
            // Writes only when more than 10 entries are unwritten. OnAdd fires before the range is
            // added, so the incoming items are not counted. With prevPktCount 0, a Count of 11
            // writes and a Count of 10 waits.
            if (QIdatalst.Count - prevPktCount > 10)
            {
                WritedatatoFile();
            }
        }
        private void WritedatatoFile()
        {
            lock (fileLock)
            {
                int imetastrmlength = 4;
                // The header is written only when the metadata file is missing, so it lands at
                // offset 0, where DecodeHeader looks for it.
                if (!File.Exists(strmetaDataFileloc))
                    WriteHeaderData();

                    using (Stream sMetadataStream = new FileStream(strmetaDataFileloc, FileMode.Append, FileAccess.Write))
                {
                        using (Stream sPktDataStream = new FileStream(strpktDataFileloc, FileMode.Append, FileAccess.Write))
                        {
                            for (int im = prevPktCount; im < QIdatalst.Count; im++)
                            {
                                byte[] sbytearr = QIdatalst[im].Rawdatalst.ToArray();

            //След: 4B(Message Start Index in Packet File),2B(Message Length in bytes),2B(Zero Pad Bytes added in messages),4B(Message Index) 
            sMetadataStream.Write(getmetaDatabytes(iprevpktlen + 1), 0, imetastrmlength);
                                // Each record holds the start offset plus 1, the 2-byte length,
                                // the 2-byte padding count and the 4-byte index. After a reset,
                                // messages of 5 and 3 bytes get starts 1 and 6. Lengths above
                                // 65535 keep only their low 16 bits.
                                sMetadataStream.Write(getpaddedZeroDatabytes(sbytearr.Length), 0, 2);
                                sMetadataStream.Write(getpaddedZeroDatabytes(QIdatalst[im].iPaddedZeros), 0, 2);
                                sMetadataStream.Write(getmetaDatabytes(QIdatalst[im].iMsgInd), 0, imetastrmlength);

                                //Write pakcet data
                                sPktDataStream.Write(sbytearr, 0, sbytearr.Length);

                                // прев длина
                                iprevpktlen += sbytearr.Length;
                            }

                            // Moving prevPktCount to Count makes the next call append only newer
                            // messages. The using blocks close both streams; CloseFile acts only
                            // on the stream fields.
                            prevPktCount = QIdatalst.Count;
                            CloseFile();
                        }
                    }
                }
            
        }

        /// <summary>
        /// Little-endian, matching Decodemetadata; -1, the unset message index, becomes four bytes
        /// of 255 and reads back as -1.
        /// </summary>
        private byte[] getmetaDatabytes(int iprevLoc)
        {
            byte[] datalen = new byte[4];
            try
            {
                datalen[0] = (byte)(iprevLoc & 0xff);
                datalen[1] = (byte)((iprevLoc >> 8) & 0xff);
                datalen[2] = (byte)((iprevLoc >> 16) & 0xff);
                datalen[3] = (byte)((iprevLoc >> 24) & 0xff);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return datalen;
        }
        /// <summary>
        /// Keeps only the low two bytes, little-endian, so 300 becomes 44, 1.
        /// </summary>
        private byte[] getpaddedZeroDatabytes(int iprevLoc)
        {
            byte[] datalen = new byte[2];
            try
            {
                datalen[0] = (byte)(iprevLoc & 0xff);
                datalen[1] = (byte)((iprevLoc >> 8) & 0xff);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return datalen;
        }
        /// <summary>
        /// Being async void, it returns to the caller before the deletion finishes and cannot be
        /// awaited; an exception in the task is caught after the await and logged. iprevpktlen is
        /// not reset here.
        /// </summary>
        public async void DeletFilesifExits()
        {
            try
            {
                await Task.Run(() =>
                {
                    if (File.Exists(strmetaDataFileloc))
                        File.Delete(strmetaDataFileloc);
                    if (File.Exists(strpktDataFileloc))
                        File.Delete(strpktDataFileloc);
                    QIdatalst = new CClinerawdata<QiMessageStSpCwInd>();
                    QIdatalst.OnAdd += M_PDmessagesRawdata_OnAdd;
                    prevPktCount = 0;
                });
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        public void WriteHeaderData()
        {
            // With no PacketDataheader, no header is written, and records then start at byte 0,
            // where the reader also starts when it finds no header.
            if (PacketDataheader != null)
            {
                
                // Opens in append mode, so the header sits at offset 0 only when the file is new
                // or empty; the byte layout mirrors the checks in DecodeHeader.
                using (Stream sMetadataStream = new FileStream(strmetaDataFileloc, FileMode.Append, FileAccess.Write))
                {
                    //EPP//HEADER:QI_APP:SPEC:ProfileMode: 100 :SW-VERsion <
                    byte[] dbmsg = new byte[100];
                    for (int i = 0; i < 3; i++)
                        dbmsg[i] = 0xff;

                    dbmsg[3] = Convert.ToByte('H');
                    dbmsg[4]= 0xff;

                    dbmsg[5] = Convert.ToByte('E');
                    dbmsg[6]= 0xff;

                    dbmsg[7]= Convert.ToByte('A');
                    dbmsg[8]= 0xff;

                    dbmsg[9]= Convert.ToByte('D');
                    dbmsg[10]= 0xff;

                    dbmsg[11]= Convert.ToByte('E');
                    dbmsg[12]= 0xff;

                    dbmsg[13]= Convert.ToByte('R');
                    int ind = 14;
                    for (int i = ind; i < 19; i++)
                        dbmsg[i] = 0xff;

                    // 0xFB marks custom mode and 0xFA marks it off, matching the 251/250 test in
                    // DecodeHeader.
                    byte idata = 0xfa;

                    if (PacketDataheader.EnabledCustomMode)                    
                        idata = 0xfb;
                    dbmsg[19] = idata;

                    dbmsg[20] = 0xf0;
                    dbmsg[21] = 0xf0;                    
                    dbmsg[22] = (byte)PacketDataheader.QIAppmode;

                    dbmsg[23]=0xf0;
                    dbmsg[24]=0xf0;
                    dbmsg[25] = (byte)PacketDataheader.QI_Spec_Version;

                    dbmsg[26] = (byte)(PacketDataheader.dutprofile);
                    dbmsg[27] = (byte)PacketDataheader.NumberOfHeaderbytes;
                    dbmsg[28] = 0xf0;

                    byte[] imajverdata = new byte[4];
                    byte[] iminverdata = new byte[4];

                    // Each dotted part of the host SWVersion, with non-digits stripped, fills one
                    // of bytes 30 to 33; at most four parts are used.
                    string[] sArr = FWAppObj.FWHost.SWVersion.Split('.');
                   
                    PacketDataheader.FWver = RemoveNonNumericAndDot(PacketDataheader.FWver);
                    string[] sArr2 = PacketDataheader.FWver.Split('.');
                    try
                    {
                        for (int im = 0; im < sArr.Length; im++)
                        {
                            if (im < 4)
                            {
                                var arrrr = sArr[im].Where(t => char.IsDigit(t)).ToArray();
                                imajverdata[im] = System.Convert.ToByte(new string(arrrr));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
                    }
                    try
                    {
                        for (int im = 0; im < sArr2.Length; im++)
                        {
                            if (im < 4)
                            {
                                var arrrr = sArr2[im].Where(t => char.IsDigit(t)).ToArray();
                                iminverdata[im] = System.Convert.ToByte(sArr2[im]);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
                    }

                    dbmsg[29] = 0xf0;
                    for (int im = 0; im < imajverdata.Length; im++)
                        dbmsg[30 + im] = imajverdata[im];

                    for (int im = 0; im < iminverdata.Length; im++)
                        dbmsg[34 + im] = iminverdata[im];

                    dbmsg[38] = (byte)FWAppObj.FWHost.AppMode;
                    dbmsg[39] = 0;

                    if (FWAppObj.FWHost.isSimpleMode)
                        dbmsg[39] = 1;

                    dbmsg[40] = (byte)FWAppObj.FWHost.TestcaseOrExerciser;
                    
                    // Byte 41 is 1 when either the host flag or the Enable_DMA1 configuration item
                    // is set.
                    bool enable_dma1testcaseincl = (FWAppObj.FWHost.testCaseReqDma1decoding || FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.Enable_DMA1, false));
                    if (enable_dma1testcaseincl)
                        dbmsg[41] = 1;
                    else
                        dbmsg[41] = 0;

                    if (PacketDataheader.Fop255cycles)
                        dbmsg[42] = 1;
                    else
                        dbmsg[42] = 0;

                    dbmsg[43] = (byte)AppController.VSB_BoardRework;

                    // Bytes 44, 46 and 47 are only ever set to 1 here; otherwise they keep the new
                    // array's 0.
                    if (PacketDataheader.enablerect_receivedPow_asrtn)
                        dbmsg[44] = 1;
                    dbmsg[45]=(byte)PacketDataheader.coilType;

                    if (PacketDataheader.enable_coilpkpk_assrt)
                        dbmsg[46] = 1;
                    if (PacketDataheader.enable_askError_assrt)
                        dbmsg[47] = 1;
                    
                    for (int im = (48); im < (87); im++)
                        dbmsg[im] = 0xF0;

                    //Adding version information here for customer use: byte 87-90//
                    dbmsg[87] = Convert.ToByte('V');
                    // DecodeHeader computes the version from bytes 88 and 90 as 1 + 14 / 10.0 =
                    // 2.4.
                    dbmsg[88] = 0x01;
                    dbmsg[89] = Convert.ToByte('.');
                    dbmsg[90] = 14; // version 1.4

                    dbmsg[91] = Convert.ToByte('E');
                    dbmsg[92] = 0xff;
                    dbmsg[93] = Convert.ToByte('N');
                    dbmsg[94] = 0xff;
                    dbmsg[95] = Convert.ToByte('D');
                    for (int im = (96); im < (100); im++)
                        dbmsg[im] = 0xff;

                    sMetadataStream.Write(dbmsg, 0, dbmsg.Length);
                }
            }
        }

        /// <summary>
        /// Closes only the two stream fields, and only when they are open for writing.
        /// </summary>
        public void CloseFile()
        {
            if (metadataStream != null && metadataStream.CanWrite)
                metadataStream.Close();
            if (pktDataStream !=  null && pktDataStream.CanWrite)
                pktDataStream.Close();
        }
        /// <summary>
        /// Writes every pending message regardless of the 10-message threshold, then calls
        /// CloseFile.
        /// </summary>
        public void WriteEnddatatoFile()
        {
            FlushdatatoFile();
            CloseFile();
        }

        public void Resetpreviousdata()
        {
            
            // Resets the shared running offset, so the next record's start is written as 1, and
            // restores the default paths for all instances.
            iprevpktlen = 0;
            strmetaDataFileloc = FWAppObj.FWHost.AppDataFolder + @"SignalFiles\mdata.gdat";
            strpktDataFileloc = FWAppObj.FWHost.AppDataFolder + @"SignalFiles\pktdata.gpkt";
        }
        /// <summary>
        /// Static, so all writers share one running byte offset; only Resetpreviousdata sets it
        /// back to 0.
        /// </summary>
        private static int iprevpktlen = 0;
        private string RemoveNonNumericAndDot(string input)
        {
            // Keeps only digits and dots, so "v3.2-rc1" becomes "3.21".
            return new string(input.Where(c => Char.IsDigit(c) || c == '.').ToArray());
        }
    }
}
