/*
 * Turns a sheet into bytes and writes them to FRAM through a CalibHelper. Decodethesheet yields
 * rows, and each row's bytes are appended in order to one buffer. That buffer, the start address
 * and the FRAM go to WriteCalibration.
 */
using TelroTra.SysData;
using TelroTra.SysData.Data;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TelroTra.SysData.SysWrite
{
    public class FramWrite
    {
        CalibHelper mFramData;

        public FramWrite()
        {
            mFramData = new CalibHelper();
        }

        /// <summary>
        /// numBytes always equals listBytes.Count. For example, rows of 2 and 4 bytes give 6 bytes,
        /// written starting at startAddress.
        /// </summary>
        public bool Decode(string fileName, int startAddress,FramInput framInput, FRAM fRAM)
        {
            int numBytes = 0;
            List<byte> listBytes = new List<byte>();
            List<RowData> listRowData = mFramData.Decodethesheet(fileName, framInput);
            for (int i = 0; i < listRowData.Count; i++)
            {
                RowData data = listRowData[i];
                listBytes.AddRange(data.ByteValue);
                numBytes += data.ByteValue.Length;
            }

            bool IsFramSucess = WriteCalibration(listBytes, startAddress, fRAM);
            // The count and restart prompt appear only after a successful write. A failed write
            // just returns false here.
            if(IsFramSucess) MessageBox.Show("Number of bytes uploaded : " + numBytes.ToString() + "\n Please restart the controller");
            return IsFramSucess;
        }

        bool WriteCalibration(List<byte> bytetemp, int startaddress, FRAM fRAM)
        {
            return mFramData.WriteCalibration(bytetemp, (uint)startaddress, fRAM);
            
        }
    }
}
