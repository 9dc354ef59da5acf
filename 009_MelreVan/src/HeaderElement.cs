/*
 * Builds a tree of decoded fields. Each node keeps a bit index, a field type, raw and decoded
 * text, a description and a list of child nodes.
 */
using System.Collections.Generic;

namespace MelreVan
{
    public class HeaderElement
    {
        public string sBitIndex = "";

        public List<HeaderElement> Childelement = null;

        public string sDecodedValue = "";

        public string sDescription = "";

        public string sFieldType = "";
        public string sRawData = "";

        public HeaderElement()
        {
            sBitIndex = "";
            sFieldType = "";
            sRawData = "";
            sDecodedValue = "";
            sDescription = "";
            // Childelement starts empty rather than null, so code can recurse into it directly.
            Childelement = new List<HeaderElement>();
        }
    }
}
