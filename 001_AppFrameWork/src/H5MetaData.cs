/*
 * Collects the attributes of an HDF5 group or dataset into a name-to-text dictionary. getMetaData
 * asks the library to walk the attributes in creation order. The library calls MyH5AFunction once
 * per attribute, and that callback reads the value by its type class, turns it into a string and
 * adds it to MetaList. Numeric attributes report only their first element.
 */
using HDF5DotNet;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace AppFrameWork
{
    public class H5MetaData
    {
        public Dictionary<string, string> MetaList;
        public H5ObjectWithAttributes ObjWithAttr;
        public H5MetaData(H5ObjectWithAttributes ObjWithAttr)
        {
            MetaList = new Dictionary <string, string>();
            setObj(ObjWithAttr);
        }

        public void setObj(H5ObjectWithAttributes ObjWithAttr)
        {
            this.ObjWithAttr = ObjWithAttr;
        }

        /// <summary>
        /// The returned dictionary is the MetaList instance itself, so entries from earlier calls
        /// stay in it. AttributeNames also receives every name but is not returned.
        /// </summary>
        public Dictionary<string, string> getMetaData()
        {
            long groupIterateIndex = 0;
            H5AIterateCallback callback = new H5AIterateCallback(MyH5AFunction);
            ArrayList AttributeNames = new ArrayList();
            H5A.iterate(ObjWithAttr, H5IndexType.CRT_ORDER, H5IterationOrder.INCREASING, ref groupIterateIndex, callback, AttributeNames);

            return MetaList;
        }

        public H5IterationResult MyH5AFunction(H5AttributeId attributeId, string attributeName, H5AttributeInfo info, object attributeNames)
        {
            H5DataTypeId attrtype = H5A.getType(attributeId);
            H5T.H5TClass cls = H5T.getClass(attrtype);

            string DataValue = "";
            // storage is the attribute's total size in bytes, and the branches below use it as an
            // element count. For example, a scalar 8-byte double gives a buffer of 8 doubles.
            long storage = storageSize(attributeId, attrtype);
            // If attribute is of type double
            if (cls == H5T.H5TClass.FLOAT)
            {
                double[] data = new double[Math.Max(1L, storage)];
                H5Array<double> da = new H5Array<double>(data);
                H5A.read(attributeId, new H5DataTypeId(H5T.H5Type.NATIVE_DOUBLE), da);
                DataValue = data[0].ToString();

            }
            // if attribute is of type integer
            else if (cls == H5T.H5TClass.INTEGER)
            {
                int[] data = new int[Math.Max(10L, storage)];
                H5Array<int> da = new H5Array<int>(data);
                H5A.read(attributeId, new H5DataTypeId(H5T.H5Type.NATIVE_INT), da);
                DataValue = data[0].ToString();

            }

            else if (cls == H5T.H5TClass.STRING)
            {
                // One byte is dropped from the type size, so the last byte of the fixed-size
                // string is never decoded; for example, a 6-byte string type yields 5 characters.
                int size = H5T.getSize(attrtype) - 1;
                byte[] buf = new byte[Math.Max(size, storage)];
                H5A.read<byte>(attributeId, attrtype, new H5Array<byte>(buf));
                string value = Encoding.ASCII.GetString(buf, 0, size);
                DataValue = value.ToString();

                
            }
           
            else
            {
                // Any other class is read as raw bytes, and its first byte is mapped to an enum
                // member name.
                int size = H5T.getSize(attrtype) - 1;
                byte[] buf = new byte[Math.Max(size, storage)];
                H5A.read<byte>(attributeId, attrtype, new H5Array<byte>(buf));
                string value = H5T.enumNameOf<byte>(attrtype, ref buf[0]);
                DataValue = value.ToString();
            }

            Console.WriteLine("{0} : {1}\n", attributeName, DataValue);
            ArrayList attrNames = (ArrayList)attributeNames;
            attrNames.Add(attributeName);

            // Dictionary.Add throws on a name that is already present, and that ends the iteration
            // with an exception.
            MetaList.Add(attributeName, DataValue);

            return H5IterationResult.CONT;
        }

        /// <summary>
        /// Multiplies the dimensions together and then by the element size; for example, dims {3,
        /// 4} of 2-byte elements give 24. With no dimensions, points stays 1. The dataspace is
        /// closed even when a call throws.
        /// </summary>
        private static long storageSize(H5AttributeId attributeId, H5DataTypeId attrtype)
        {
            H5DataSpaceId space = H5A.getSpace(attributeId);
            try
            {
                long points = 1;
                foreach (long dim in H5S.getSimpleExtentDims(space))
                    points *= dim;
                return points * H5T.getSize(attrtype);
            }
            finally
            {
                H5S.close(space);
            }
        }


    }
}
