using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelbeTix
{
    /// <summary>
    /// Walks DER data element by element (depth first) and edits certificate fields in an AuthTree.
    /// A constructed element is entered; so is a BIT STRING or OCTET STRING whose content is itself
    /// whole DER (after the unused-bits byte of a BIT STRING), as in certificate extension values
    /// and ECDSA signatures.
    /// </summary>
    public class BRIVATRAAuthASN1Decoder
    {
        private readonly byte[] m_Data;
        private int m_HeaderLength;

        /// <summary>Start of the current element (its tag) in the data.</summary>
        public int Offset { get; private set; }
        /// <summary>Length of the current element: header and content.</summary>
        public int TagLength { get; private set; }
        public bool IsConstructed { get; private set; }
        /// <summary>
        /// Universal tags by their CertificateAsn1Type name (the number when it has none); other
        /// classes as CONTEXT_SPECIFIC_n, APPLICATION_n or PRIVATE_n.
        /// </summary>
        public string TagName { get; private set; }

        public BRIVATRAAuthASN1Decoder(byte[] data, int offset)
        {
            m_Data = data;
            ReadElement(offset);
        }

        /// <summary>
        /// Moves to the next element depth first; false (staying put) at the end of the data.
        /// </summary>
        public bool MoveNext()
        {
            int next = ContentStart(m_Data, Offset);
            if (next < 0)
                next = Offset + TagLength;
            if (next >= m_Data.Length || ElementLength(m_Data, next, m_Data.Length) < 0)
                return false;
            ReadElement(next);
            return true;
        }

        public byte[] GetTagRawData()
        {
            return m_Data.Skip(Offset).Take(TagLength).ToArray();
        }

        public byte[] GetHeader()
        {
            return m_Data.Skip(Offset).Take(m_HeaderLength).ToArray();
        }

        public byte[] GetPayload()
        {
            return m_Data.Skip(Offset + m_HeaderLength).Take(TagLength - m_HeaderLength).ToArray();
        }

        /// <summary>All the data the decoder was given.</summary>
        public byte[] GetRawData()
        {
            return m_Data.ToArray();
        }

        /// <summary>
        /// Adds the elements inside node (read from the decoder's data at node.pOffset) as its
        /// children, recursively.
        /// </summary>
        public static void UpdateAuthTree(BRIVATRAAuthASN1Decoder decoder, AuthTree node)
        {
            AddChildren(decoder.m_Data, node);
        }

        /// <summary>
        /// Replaces the element of oldTotalLength bytes at offset with newTagData (a whole
        /// tag-length-value), re-encodes the lengths of all elements around it and shifts the
        /// offsets after it. The edited bytes are then in the root's RawData.
        /// </summary>
        public void SaveEditedCertificateChanges(AuthTree tree, CertificateAsn1Type asnType, byte[] newTagData, int offset, int oldTotalLength)
        {
            AuthTree node = FindNode(tree, offset, oldTotalLength);
            if (node == null)
                return;
            int oldLength = node.RawData.Length;
            int headerLength = HeaderLength(newTagData, 0);
            node.Header = newTagData.Take(headerLength).ToArray();
            node.Payload = newTagData.Skip(headerLength).ToArray();
            node.RawData = newTagData.ToArray();
            node.ClearChildren();
            AddChildren(node.RawData, node, node.pOffset);
            ResizeAncestors(node, node.RawData.Length - oldLength);
        }

        #region Private Methods

        private void ReadElement(int offset)
        {
            Offset = offset;
            m_HeaderLength = HeaderLength(m_Data, offset);
            TagLength = ElementLength(m_Data, offset, m_Data.Length);
            byte tag = m_Data[offset];
            IsConstructed = (tag & 0x20) != 0;
            int number = tag & 0x1F;
            if (number == 0x1F)
            {
                number = 0;
                int i = offset + 1;
                do
                {
                    number = (number << 7) | (m_Data[i] & 0x7F);
                } while ((m_Data[i++] & 0x80) != 0);
            }
            switch (tag & 0xC0)
            {
                case 0x00:
                    TagName = ((CertificateAsn1Type)number).ToString();
                    break;
                case 0x40:
                    TagName = "APPLICATION_" + number;
                    break;
                case 0x80:
                    TagName = "CONTEXT_SPECIFIC_" + number;
                    break;
                default:
                    TagName = "PRIVATE_" + number;
                    break;
            }
        }

        /// <summary>Tag and length bytes of the element at offset.</summary>
        private static int HeaderLength(IList<byte> data, int offset)
        {
            int i = offset + 1;
            if ((data[offset] & 0x1F) == 0x1F)
                while ((data[i++] & 0x80) != 0) { }
            byte first = data[i];
            return i - offset + 1 + ((first & 0x80) != 0 ? first & 0x7F : 0);
        }

        /// <summary>Whole length of the element at offset, or -1 when it does not fit before end.</summary>
        private static int ElementLength(IList<byte> data, int offset, int end)
        {
            if (offset + 2 > end)
                return -1;
            int i = offset + 1;
            if ((data[offset] & 0x1F) == 0x1F)
            {
                while (i < end && (data[i] & 0x80) != 0)
                    i++;
                i++;
            }
            if (i >= end)
                return -1;
            long length = data[i];
            int headerLength = i - offset + 1;
            if ((length & 0x80) != 0)
            {
                int count = (int)(length & 0x7F);
                if (count == 0 || count > 4 || i + count >= end)
                    return -1;
                length = 0;
                for (int k = 1; k <= count; k++)
                    length = (length << 8) | data[i + k];
                headerLength += count;
            }
            return offset + headerLength + length > end ? -1 : (int)(headerLength + length);
        }

        /// <summary>
        /// Start of the elements inside the element at offset, or -1 when it holds none: constructed
        /// elements, and BIT/OCTET STRINGs whose content is whole DER.
        /// </summary>
        private static int ContentStart(IList<byte> data, int offset)
        {
            int length = ElementLength(data, offset, data.Count);
            if (length < 0)
                return -1;
            int start = offset + HeaderLength(data, offset);
            int end = offset + length;
            if (start >= end)
                return -1;
            if ((data[offset] & 0x20) != 0)
                return start;
            if (data[offset] == 0x03 && data[start] == 0 && IsWholeDer(data, start + 1, end))
                return start + 1;
            if (data[offset] == 0x04 && IsWholeDer(data, start, end))
                return start;
            return -1;
        }

        /// <summary>
        /// True when [start, end) is a run of well-formed universal or context-specific elements
        /// (constructed ones holding the same); a BOOLEAN must be one byte, 00 or FF.
        /// </summary>
        private static bool IsWholeDer(IList<byte> data, int start, int end)
        {
            if (start >= end)
                return false;
            while (start < end)
            {
                int length = ElementLength(data, start, end);
                if (length < 0 || (data[start] & 0x40) != 0)
                    return false;
                int header = HeaderLength(data, start);
                if ((data[start] & 0x20) != 0 && length > header && !IsWholeDer(data, start + header, start + length))
                    return false;
                if (data[start] == 0x01 && (length != 3 || (data[start + 2] != 0x00 && data[start + 2] != 0xFF)))
                    return false;
                start += length;
            }
            return true;
        }

        /// <summary>Builds the children of node from data, where node starts at dataOffset.</summary>
        private static void AddChildren(byte[] data, AuthTree node, int dataOffset = 0)
        {
            int at = node.pOffset - dataOffset;
            int start = ContentStart(data, at);
            node.IsTreeEnd = start < 0;
            if (start < 0)
                return;
            int end = at + ElementLength(data, at, data.Length);
            int index = 0;
            while (start < end)
            {
                int length = ElementLength(data, start, end);
                if (length < 0)
                    break;
                int header = HeaderLength(data, start);
                AuthTree child = new AuthTree();
                child.Header = data.Skip(start).Take(header).ToArray();
                child.Payload = data.Skip(start + header).Take(length - header).ToArray();
                child.RawData = data.Skip(start).Take(length).ToArray();
                child.pOffset = start + dataOffset;
                child.treeIndex = index++;
                node.AddChildern(child);
                AddChildren(data, child, dataOffset);
                start += length;
            }
        }

        private static AuthTree FindNode(AuthTree node, int offset, int length)
        {
            foreach (AuthTree child in node.Children)
            {
                AuthTree found = FindNode(child, offset, length);
                if (found != null)
                    return found;
            }
            return node.pOffset == offset && node.RawData.Length == length ? node : null;
        }

        /// <summary>
        /// After node changed by difference bytes: shifts the elements after it and re-encodes each
        /// enclosing element with its new content length, up to the root.
        /// </summary>
        private static void ResizeAncestors(AuthTree node, int difference)
        {
            AuthTree parent = node.Parent;
            if (parent == null)
                return;
            foreach (AuthTree sibling in parent.Children.Where(c => c.treeIndex > node.treeIndex))
                sibling.UpdateOffset(difference);
            int oldLength = parent.RawData.Length;
            int tagBytes = 1;
            if ((parent.Header[0] & 0x1F) == 0x1F)
                while ((parent.Header[tagBytes++] & 0x80) != 0) { }
            // Bytes ahead of the first child (the unused-bits byte of a BIT STRING) stay.
            int prefix = parent.Children[0].pOffset - parent.pOffset - parent.Header.Length;
            List<byte> payload = parent.Payload.Take(prefix).ToList();
            foreach (AuthTree child in parent.Children)
                payload.AddRange(child.RawData);
            List<byte> header = parent.Header.Take(tagBytes).ToList();
            header.AddRange(EncodeLength(payload.Count));
            int headerDifference = header.Count - parent.Header.Length;
            if (headerDifference != 0)
                foreach (AuthTree child in parent.Children)
                    child.UpdateOffset(headerDifference);
            parent.Header = header.ToArray();
            parent.Payload = payload.ToArray();
            parent.RawData = header.Concat(payload).ToArray();
            ResizeAncestors(parent, parent.RawData.Length - oldLength);
        }

        public static byte[] EncodeLength(int length)
        {
            if (length < 0x80)
                return new byte[] { (byte)length };
            List<byte> bytes = new List<byte>();
            for (int value = length; value > 0; value >>= 8)
                bytes.Insert(0, (byte)(value & 0xFF));
            bytes.Insert(0, (byte)(0x80 | bytes.Count));
            return bytes.ToArray();
        }

        #endregion
    }
}
