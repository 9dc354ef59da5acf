// Stand-in for HDF5DotNet, the .NET wrapper of the native HDF5 library (no build of it runs on
// net48 under Mono here); it is not product code and holds only the members KeySightHD5Format and
// the H5*.cs readers call. It recognises an HDF5 file by its signature but reads no HDF5 objects:
// H5F.open throws HDFException for every file, as the wrapper does when the HDF5 library cannot
// be loaded, so a Keysight .h5/.hd5 scope file is reported as not readable. No other member is
// reached; each throws the same exception.
using System;
using System.IO;

namespace HDF5DotNet
{
    public class HDFException : Exception
    {
        public HDFException(string message) : base(message) { }
    }

    public class H5GopenException : HDFException
    {
        public H5GopenException(string message) : base(message) { }
    }

    public class H5DopenException : HDFException
    {
        public H5DopenException(string message) : base(message) { }
    }

    internal static class H5Library
    {
        internal static HDFException NotAvailable()
        {
            return new HDFException("Reading HDF5 objects needs the HDF5 library, which this build does not include.");
        }
    }

    public class H5ObjectWithAttributes { }
    public class H5LocId : H5ObjectWithAttributes { }
    public class H5FileId : H5LocId { }
    public class H5GroupId : H5LocId { }
    public class H5DataSetId : H5ObjectWithAttributes { }
    public class H5AttributeId { }
    public class H5DataTypeId
    {
        public H5DataTypeId() { }
        public H5DataTypeId(H5T.H5Type type) { }
    }
    public class H5DataSpaceId { }

    public class H5PropertyListId
    {
        public H5PropertyListId(H5P.Template template) { }
    }

    public class H5Array<T>
    {
        /// <summary>
        /// The array given here is not kept, so H5D.read and H5A.read would fill nothing; in
        /// HDF5DotNet an H5Array wraps that array and the reads write their values into it.
        /// </summary>
        public H5Array(T[] data) { }
    }

    public class H5AttributeInfo { }

    public enum H5IterationResult { FAILURE = -1, CONT = 0, SUCCESS = 1 }
    public enum H5IndexType { NAME = 0, CRT_ORDER = 1 }
    public enum H5IterationOrder { INCREASING = 0, DECREASING = 1, NATIVE = 2 }

    public delegate H5IterationResult H5AIterateCallback(H5AttributeId attributeId, string attributeName, H5AttributeInfo info, object param);

    public static class H5
    {
        public static int Open() { return 0; }
    }

    public static class H5F
    {
        public enum OpenMode { ACC_RDONLY = 0, ACC_RDWR = 1 }

        private static readonly byte[] Signature = { 0x89, 0x48, 0x44, 0x46, 0x0D, 0x0A, 0x1A, 0x0A };

        /// <summary>
        /// A missing file or one without the HDF5 signature throws as not an HDF5 file; an HDF5
        /// file throws as not readable.
        /// </summary>
        public static H5FileId open(string filename, OpenMode flags)
        {
            byte[] head = new byte[Signature.Length];
            int read = 0;
            if (File.Exists(filename))
                using (FileStream stream = File.OpenRead(filename))
                    read = stream.Read(head, 0, head.Length);
            // Only the first eight bytes are checked. The HDF5 library also looks for the
            // signature at offsets 512, 1024, 2048 and further doublings, where files with a user
            // block keep it, so such a file throws here as not an HDF5 file.
            for (int i = 0; i < Signature.Length; i++)
                if (read < Signature.Length || head[i] != Signature[i])
                    throw new HDFException(filename + " is not an HDF5 file.");
            throw H5Library.NotAvailable();
        }

        public static void close(H5FileId fileId) { throw H5Library.NotAvailable(); }
    }

    public static class H5G
    {
        public static H5GroupId open(H5LocId locId, string name) { throw H5Library.NotAvailable(); }
        public static void close(H5GroupId groupId) { throw H5Library.NotAvailable(); }
        public static string getObjectNameByIndex(H5LocId locId, ulong index) { throw H5Library.NotAvailable(); }
    }

    public static class H5D
    {
        public static H5DataSetId open(H5LocId locId, string name) { throw H5Library.NotAvailable(); }
        public static void close(H5DataSetId dataSetId) { throw H5Library.NotAvailable(); }
        public static H5DataSpaceId getSpace(H5DataSetId dataSetId) { throw H5Library.NotAvailable(); }
        public static H5DataTypeId getType(H5DataSetId dataSetId) { throw H5Library.NotAvailable(); }
        public static H5PropertyListId getCreatePropertyList(H5DataSetId dataSetId) { throw H5Library.NotAvailable(); }
        public static void read<T>(H5DataSetId dataSetId, H5DataTypeId memType, H5DataSpaceId memSpace, H5DataSpaceId fileSpace, H5PropertyListId xferPlist, H5Array<T> data) { throw H5Library.NotAvailable(); }
    }

    public static class H5A
    {
        public static H5DataTypeId getType(H5AttributeId attributeId) { throw H5Library.NotAvailable(); }
        public static H5DataSpaceId getSpace(H5AttributeId attributeId) { throw H5Library.NotAvailable(); }
        public static void read<T>(H5AttributeId attributeId, H5DataTypeId memType, H5Array<T> data) { throw H5Library.NotAvailable(); }
        public static H5IterationResult iterate(H5ObjectWithAttributes objectId, H5IndexType indexType, H5IterationOrder order, ref long position, H5AIterateCallback callback, object param) { throw H5Library.NotAvailable(); }
    }

    public static class H5T
    {
        public enum H5TClass { NO_CLASS = -1, INTEGER = 0, FLOAT = 1, TIME = 2, STRING = 3, BITFIELD = 4, OPAQUE = 5, COMPOUND = 6, REFERENCE = 7, ENUM = 8, VLEN = 9, ARRAY = 10 }
        public enum H5Type { NATIVE_SHORT, NATIVE_INT, NATIVE_DOUBLE }

        public static H5TClass getClass(H5DataTypeId typeId) { throw H5Library.NotAvailable(); }
        public static int getSize(H5DataTypeId typeId) { throw H5Library.NotAvailable(); }
        public static H5DataTypeId copy(H5Type type) { throw H5Library.NotAvailable(); }
        public static void close(H5DataTypeId typeId) { throw H5Library.NotAvailable(); }
        public static string enumNameOf<T>(H5DataTypeId typeId, ref T value) { throw H5Library.NotAvailable(); }
    }

    public static class H5S
    {
        public enum SelectOperator { SET = 0, OR = 1, AND = 2, XOR = 3, NOTB = 4, NOTA = 5 }

        public static long[] getSimpleExtentDims(H5DataSpaceId spaceId) { throw H5Library.NotAvailable(); }
        public static void selectHyperslab(H5DataSpaceId spaceId, SelectOperator op, long[] start, long[] count) { throw H5Library.NotAvailable(); }
        public static H5DataSpaceId create_simple(int rank, long[] dims) { throw H5Library.NotAvailable(); }
        public static void close(H5DataSpaceId spaceId) { throw H5Library.NotAvailable(); }
    }

    public static class H5P
    {
        public enum Template { DEFAULT = 0 }

        public static void close(H5PropertyListId plistId) { throw H5Library.NotAvailable(); }
    }
}
