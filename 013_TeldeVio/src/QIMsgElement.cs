/*
 * Describes one decoded field of a message: its decoded kind, the raw integer and decoded double
 * value, a description, its position in the packet, payload bytes and nested child elements. Two
 * constructors differ only in how the byte position is given, as a ByteInd value or as free text.
 * An extension method finds an element in a list by its decoded kind.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace TeldeVio
{
    public class QIMsgElement
    {
        public MsgDecodedEnum msgDecoded = MsgDecodedEnum.NONE;
        /// <summary>
        /// A value of -1 here and in DecodedVal is the default from the initializers and the
        /// parameterless constructor.
        /// </summary>
        public int ParamValue = -1;
        public double DecodedVal = -1;
        public string ElementDes = "";
        /// <summary>
        /// The byte position has two forms, ByteIndex as an enum and byteIndex as a string. Each of
        /// the first two constructors fills only one of them.
        /// </summary>
        public ByteInd ByteIndex = ByteInd.NONE;
        public string byteIndex = "";
        public string bitOrderIndex = "";
        public List<byte> PayloadBytes = null;
        public List<QIMsgElement> ChildElement = null;
        /// <summary>
        /// When omitted, ByteIndex defaults to B0 and bit order to "[7:0]"; byteIndex stays empty.
        /// </summary>
        public QIMsgElement(MsgDecodedEnum decodedEnum, int rawval, double decodedval, string dec="",ByteInd byteind=ByteInd.B0,string bitorder="[7:0]")
        {
            msgDecoded = decodedEnum;
            ParamValue = rawval;
            DecodedVal = decodedval;
            ElementDes = dec;
            ByteIndex = byteind;
            bitOrderIndex = bitorder;
            PayloadBytes = new List<byte>();
            ChildElement = new List<QIMsgElement>();
        }

        public QIMsgElement(MsgDecodedEnum decodedEnum, int rawval, double decodedval, string dec = "", string byteindex = "", string bitorder = "[7:0]")
        {
            msgDecoded = decodedEnum;
            ParamValue = rawval;
            DecodedVal = decodedval;
            ElementDes = dec;
            byteIndex = byteindex;
            bitOrderIndex = bitorder;
            PayloadBytes = new List<byte>();
            ChildElement = new List<QIMsgElement>();
        }
        public QIMsgElement()
        {
            msgDecoded = MsgDecodedEnum.NONE;
            ParamValue = -1;
            DecodedVal = -1;
            ElementDes = "";
            ByteIndex = ByteInd.NONE;
            bitOrderIndex = "";
            PayloadBytes = new List<byte>();
        }
    }

    public static class ExtensionMethods
    {
        /// <summary>
        /// Returns the first element whose msgDecoded matches, or null when none does, because
        /// List.Find yields the default on no match.
        /// </summary>
        public static QIMsgElement GetMsgElement(this List<QIMsgElement> theList, MsgDecodedEnum msgDecoded)
        {
            QIMsgElement Retval = new QIMsgElement();
            Retval = theList.Find(x => x.msgDecoded == msgDecoded);
            return Retval;
        }
    }
}
