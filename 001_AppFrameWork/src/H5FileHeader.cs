/*
 * Holds the HDF5 path constants and the shared static state that the file reader uses across
 * calls: the open waveform group handle and the first channel and dataset names. ValidateHeader
 * opens the FileType group and tries to open the KeySightValidFile dataset inside it, then falls
 * back to AgilentValidFile. It returns true when either one opens, and false when the group or
 * both datasets fail to open.
 */
using HDF5DotNet;
using System;

namespace AppFrameWork
{
    internal class H5FileHeader
    {
        public static string DefaultGroupName = "/Waveforms/";
        public static string AgilentFileType = "/FileType/";
        public static string AgilentValidFile = "AgilentH5FileType/";
        public static string KeySightValidFile = "KeysightH5FileType/";

        public int NumberOfWaveforms = 0;
        public static H5GroupId waveformGroupId;
        public static string FirstChannelName;
        public static string FirstDatasetName;
        public H5FileHeader()
        {
            NumberOfWaveforms = 0;
        }
        public bool ValidateHeader(H5FileId fileID)
        {
            try
            {
                bool IsAgilentFile = true;

                var grpAgilentFileType = H5G.open(fileID, AgilentFileType);

                H5DataSetId dataset = null;
                try
                {
                    dataset = H5D.open(grpAgilentFileType, KeySightValidFile);
                }
                catch (Exception)
                {
                    IsAgilentFile = false;
                }

                if (!IsAgilentFile)
                {
                    dataset = H5D.open(grpAgilentFileType, AgilentValidFile);

                }

                H5D.close(dataset);
                H5G.close(grpAgilentFileType);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
        }

    }
}
