/*
 * Writes packets gathered in QIdatalst to two appended files: a metadata file that begins with a
 * 100-byte header, and a packet file that holds the raw bytes back to back. Every add to the list
 * checks whether more than 10 packets are pending and flushes them if so. A flush writes only
 * entries from prevPktCount onward and then advances it. For each packet it adds 12 little-endian
 * metadata bytes: a 4-byte one-based offset into the packet file, a 2-byte length, a 2-byte
 * padded-zero count and a 4-byte message counter. fileLock serializes flushes, and the running
 * offset and counter are static, so all instances share them.
 */
using AppFrameWork;
using TelbeTix;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace TeldeVio
{
    public class WritePacketDatatoFile
    {
        #region Data

        /// <summary>
        /// The constructor and Resetpreviousdata both rebuild these shared paths from
        /// AppDataFolder.
        /// </summary>
        private static string strmetaDataFileloc = "";
        private static string strpktDataFileloc = "";
        private static int imsgCount = 0;
        private static object fileLock = new object();
        /// <summary>
        /// Total packet bytes written so far. Only Resetpreviousdata zeroes it;
        /// DeleteFilesAndResetList leaves it unchanged.
        /// </summary>
        private static int iprevpktlen = 0;

        public CClinerawdata<QiMessageStSpCwInd> QIPktFiledata
        {
            get { return QIdatalst; }
            set { QIdatalst = value; }
        }

        /// <summary>
        /// Index of the first list entry not yet written to disk.
        /// </summary>
        public int prevPktCount = 0;
        private List<byte> m_metadata = null;

        private FileStream metadataStream = null;
        private FileStream pktDataStream = null;
        #endregion
        private CClinerawdata<QiMessageStSpCwInd> QIdatalst = null;
        public WritePacketDatatoFile()
        {
            prevPktCount = 0;
            strmetaDataFileloc = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\mdata.gdat";

            strpktDataFileloc = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\pktdata.gpkt";

            try
            {
                // Removes files left from an earlier run; any failure is ignored.
                DeleteFilesAndResetList();
            }
            catch (Exception)
            {
            }

            QIdatalst = new CClinerawdata<QiMessageStSpCwInd>();
            QIdatalst.OnAdd += M_PDmessagesRawdata_OnAdd;
            m_metadata = new List<byte>();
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
            // Strictly more than 10 must be pending. With prevPktCount 0, a Count of 11 flushes
            // and a Count of 10 waits.
            if ((QIdatalst.Count - prevPktCount) > 10)
            {
                WritedatatoFile();
            }
        }

        private void WritedatatoFile()
        {
            lock (fileLock)
            {
                int metaDataSize = 4;

                // The header goes in only when the metadata file is absent, so it appears once at
                // the start of each new file.
                if (!File.Exists(strmetaDataFileloc))
                    WriteHeaderData();

                using (var stream = new FileStream(strmetaDataFileloc, FileMode.Append, FileAccess.Write))
                {
                    using (var stream2 = new FileStream(strpktDataFileloc, FileMode.Append, FileAccess.Write))
                    {
                        for (int i = prevPktCount; i < QIdatalst.Count; i++)
                        {
                            var pktData = QIdatalst[i].Rawdatalst.ToArray();
                            // The offset is the running byte total plus one. For packets of 20 and
                            // 30 bytes, the offsets are 1 and 21.
                            stream.Write(getmetaDatabytes(iprevpktlen + 1), 0, metaDataSize);
                            // Only the low 16 bits of the length are kept.
                            stream.Write(getpaddedZeroDatabytes(pktData.Length), 0, 2);
                            stream.Write(getpaddedZeroDatabytes(QIdatalst[i].iPaddedZeros), 0, 2);
                            stream.Write(getmetaDatabytes(imsgCount), 0, metaDataSize);
                            imsgCount++;
                            stream2.Write(pktData, 0, pktData.Length);
                            iprevpktlen = iprevpktlen + pktData.Length;
                        }
                        prevPktCount = QIdatalst.Count;
                        // CloseFile acts on the metadataStream and pktDataStream fields; the using
                        // blocks dispose of these two local streams.
                        CloseFile();
                    }
                }
            }
        }

        private byte[] getmetaDatabytes(int iprevLoc)
        {
            // Least significant byte first.
            byte[] datalog = new byte[4];
            datalog[0] = (byte)((iprevLoc >> 0) & 0xFF);
            datalog[1] = (byte)((iprevLoc >> 8) & 0xFF);
            datalog[2] = (byte)((iprevLoc >> 16) & 0xFF);
            datalog[3] = (byte)((iprevLoc >> 24) & 0xFF);
            return datalog;
        }

        private byte[] getpaddedZeroDatabytes(int iprevLoc)
        {
            byte[] datalog = new byte[2];
            datalog[0] = (byte)((iprevLoc >> 0) & 0xFF);
            datalog[1] = (byte)((iprevLoc >> 8) & 0xFF);
            return datalog;
        }

        private void CreateDataFiles()
        {
            metadataStream = new FileStream(strmetaDataFileloc, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            pktDataStream = new FileStream(strpktDataFileloc, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
        }

        /// <summary>
        /// The deletion runs on the thread pool. Because the method is async void, callers cannot
        /// await it, and exceptions are swallowed.
        /// </summary>
        public async void DeletFilesifExits()
        {
            try
            {
                await Task.Run(() => DeleteFilesAndResetList());
            }
            catch (Exception)
            {
            }
        }

        private void DeleteFilesAndResetList()
        {
            if (File.Exists(strmetaDataFileloc))
                File.Delete(strmetaDataFileloc);

            if (File.Exists(strpktDataFileloc))
                File.Delete(strpktDataFileloc);

            // The list is replaced with a new one and the flush handler reattached. Callers must
            // read QIPktFiledata again, because entries added to the old list are no longer
            // written.
            QIdatalst = new CClinerawdata<QiMessageStSpCwInd>();
            QIdatalst.OnAdd += M_PDmessagesRawdata_OnAdd;
            prevPktCount = 0;
        }

        public void WriteHeaderData()
        {
            using (var stream = new FileStream(strmetaDataFileloc, FileMode.Append, FileAccess.Write))
            {
                // Layout: bytes 0-2 are 0xFF; "HEADER" occupies 3-13 with 0xFF between letters;
                // 14-18 are 0xFF; 19 is the mode flag; 20-26 hold app mode, spec version and
                // profile with ASCII '0' fillers; 27-86 are '0'; 87-99 carry the version mark and
                // an "END" marker.
                byte[] fileheader = new byte[100];
                for (int i = 0; i < 3; i++)
                    fileheader[i] = 0xFF;

                fileheader[3] = Convert.ToByte('H');//0x48;
                fileheader[4] = 0xff;

                fileheader[5] = Convert.ToByte('E');//0x45;
                fileheader[6] = 0xff;

                fileheader[7] = Convert.ToByte('A');//0x41;
                fileheader[8] = 0xff;

                fileheader[9] = Convert.ToByte('D');//0x44;
                fileheader[10] = 0xff;

                fileheader[11] = Convert.ToByte('E');//0x45;
                fileheader[12] = 0xff;

                fileheader[13] = Convert.ToByte('R');//0x52;

                for (int i = 14; i < 19; i++)
                    fileheader[i] = 0xFF;

                byte iCustomMode = 0xFA;
                // 0xFB marks custom mode, and 0xFA marks the default.
                if (QIHelper.EnabledCustomMode)
                    iCustomMode = 0xFB;

                fileheader[19] = iCustomMode;
                fileheader[20] = Convert.ToByte('0');fileheader[21] = Convert.ToByte('0');
                // Casting to byte keeps only the low 8 bits.
                fileheader[22] = (byte)QIHelper.QIAppmode;
                fileheader[23] = Convert.ToByte('0'); fileheader[24] = Convert.ToByte('0');
                fileheader[25] = (byte)QIHelper.QI_Spec_Version;
                fileheader[26] = (byte)QIHelper._dutProfile;

                for (int i = 27; i < 87; i++)
                    fileheader[i] = Convert.ToByte('0');

                fileheader[87] = Convert.ToByte('V'); //0x56;
                // These store the numeric value 1, not the character '1'.
                fileheader[88] = Convert.ToByte(1);
                fileheader[89] = Convert.ToByte('.');
                fileheader[90] = Convert.ToByte(1);
                fileheader[91] = Convert.ToByte('E');// 0x45;
                fileheader[92] = 0xff;
                fileheader[93] = Convert.ToByte('N');// 0x4E;
                fileheader[94] = 0xff;
                fileheader[95] = Convert.ToByte('D');// 0x44;

                for (int i = 96; i < 100; i++)
                    fileheader[i] = 0xFF;

                stream.Write(fileheader, 0, fileheader.Length);
            }
        }

        public void CloseFile()
        {
            if (metadataStream != null && metadataStream.CanWrite)
                metadataStream.Close();
            if (pktDataStream != null && pktDataStream.CanWrite)
                pktDataStream.Close();
        }

        /// <summary>
        /// Flushes every pending packet, ignoring the more-than-10 threshold.
        /// </summary>
        public void WriteEnddatatoFile()
        {
            FlushdatatoFile();
            CloseFile();
        }

        /// <summary>
        /// Zeroes the shared offset and message counter. prevPktCount and the files stay as they
        /// are.
        /// </summary>
        public void Resetpreviousdata()
        {
            iprevpktlen = 0; imsgCount = 0;
            strmetaDataFileloc = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\mdata.gdat";

            strpktDataFileloc = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\pktdata.gpkt";

        }
    }
}
