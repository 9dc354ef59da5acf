using HDF5DotNet;
using System.Collections.Generic;

namespace AppFrameWork
{
    //This class will have data read from the dataset
    public class H5WaveformDataset
    {
        //Access this member for skeyWaveformId
        public H5DataSetId WaveformId;

        //Access this member for skeyWaveformData
        public short[] WaveformArray;
        public Dictionary<string, string> WaveformMeta = new Dictionary<string, string>();
        /// <summary>
        /// The given dictionary and array are stored as references, and meta replaces the
        /// initializer's empty dictionary.
        /// </summary>
        public H5WaveformDataset(H5DataSetId id, Dictionary<string, string> meta, short[] data)
        {
            this.WaveformId = id;
            this.WaveformMeta = meta;
            this.WaveformArray = data;
        }

    }

}
