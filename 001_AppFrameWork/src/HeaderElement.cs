/*
 * Describes one header field as display strings (bit index, type, raw, decoded value, description)
 * and can nest child fields, forming a tree.
 */
using System.Collections.Generic;

namespace AppFrameWork
{
    public class HeaderElement
    {
        public string sBitIndex = "";
        public string sFieldType = "";
        public string sRawData = "";
        public string sDecodedValue = "";
        public string sDescription = "";
        public List<HeaderElement> Childelement = null;
        public HeaderElement()
        {
            sBitIndex = "";
            sFieldType = "";
            sRawData = "";
            sDecodedValue = "";
            sDescription = "";
            // Replaces the null initialiser with an empty list, so Childelement is non-null after
            // construction.
            Childelement = new List<HeaderElement>();
        }
    }
}
