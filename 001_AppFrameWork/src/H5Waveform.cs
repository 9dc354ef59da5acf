/*
 * Static helpers that read a window of 16-bit samples from a one-dimensional HDF5 dataset, and
 * that test whether a name opens as a dataset or as a group. getWaveformByDatasetChunk selects
 * matching hyperslabs in the file and in a new memory space, reads the samples as native shorts
 * and closes the handles it created. It then gathers the dataset's attributes through H5MetaData
 * and wraps everything in an H5WaveformDataset.
 */
using HDF5DotNet;
using System;
using System.Collections.Generic;

namespace AppFrameWork
{
    public class H5Waveform
    {

        public static List< H5WaveformDataset> getWaveformByDatasetChunk(H5DataSetId datasetID, long StartIndex, long CountFromStartIndex)
        {
            H5DataSpaceId dataSpaceID = H5D.getSpace(datasetID);
            long[] dims = H5S.getSimpleExtentDims(dataSpaceID);

            H5DataTypeId typeID = H5D.getType(datasetID);
            H5PropertyListId createPropertyListID = H5D.getCreatePropertyList(datasetID);

            // The memory space is exactly CountFromStartIndex long, so the memory selection starts
            // at 0 while the file selection starts at StartIndex. For example, start 1000 with
            // count 500 reads file elements 1000..1499 into data[0..499].
            long[] outArrayDimension = new long[] { CountFromStartIndex };

            H5DataSpaceId memorySpaceId = H5S.create_simple(1, outArrayDimension);
            long[] start = new long[] { StartIndex };
            long[] count = new long[] { CountFromStartIndex };

            long[] offset = new long[] { 0 };

            //Select hyper slab in memory space
            H5S.selectHyperslab(memorySpaceId, H5S.SelectOperator.SET, offset, count);

            // Select hyper slab in dataset space
            H5S.selectHyperslab(dataSpaceID, H5S.SelectOperator.SET, start, count);

            //Read data
            Int16[] data = new Int16[CountFromStartIndex];
            H5Array<Int16> Vdata = new H5Array<Int16>(data);

            // Samples are converted to native shorts whatever type is stored. The finally block
            // closes only the handles made here, so the dataset stays open for the attribute read
            // below.
            H5DataTypeId memTypeID = H5T.copy(H5T.H5Type.NATIVE_SHORT);
            try
            {
                H5D.read(datasetID, memTypeID, memorySpaceId, dataSpaceID, new H5PropertyListId(H5P.Template.DEFAULT), Vdata);
            }
            catch (Exception e)
            {
                Console.Write(e);
                throw;
            }
            finally
            {
                H5T.close(memTypeID);
                H5S.close(memorySpaceId);
                H5S.close(dataSpaceID);
                H5T.close(typeID);
                H5P.close(createPropertyListID);
            }

            H5MetaData metadata = new H5MetaData(datasetID);
            List< H5WaveformDataset> waveformList = new List<H5WaveformDataset>();
            // The list holds exactly one entry.
            waveformList.Add(new H5WaveformDataset(datasetID, metadata.getMetaData(), data));

            return waveformList;
        }


        /// <summary>
        /// Returns false when the open throws an HDF5 exception, and true otherwise.
        /// </summary>
        public static bool isDataset(H5GroupId id, string name)
        {
            try
            {
                H5DataSetId t1 = H5D.open(id, name);
            }
            catch (H5DopenException)
            {
                return false;
            }
            catch (HDF5DotNet.HDFException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same test for groups; a group that opens is closed again before returning true.
        /// </summary>
        public static bool isGroup(H5GroupId id, string name)
        {
            try
            {
                H5GroupId t1 = H5G.open(id, name);
                H5G.close(t1);
            }
            catch (H5GopenException)
            {
                return false;
            }
            catch (HDF5DotNet.HDFException)
            {
                return false;
            }
            return true;
        }
    }
}
