/*
 * Builds an auxiliary-data-transport payload whose header byte and byte count both come from the
 * message type passed to the constructor. The static table maps each type to this pair. Callers
 * then fill the bytes by 1-based index, and `ClearPayloadData` zeroes them in place.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;

namespace PacketModuleLib.MPP_TPT.EPP
{
    public class AuxiliaryDataTransport_PTx
    {
        private byte[] mAuxiliaryDataTransport;
        public byte Header;

        public byte[] GetAuxiliaryDataTransportPayload => mAuxiliaryDataTransport;

        /// <summary>
        /// The array length is fixed here from the table. For a type not in the table, the header
        /// is 0 and the array is empty, so every later `AddADTPayload` call returns false.
        /// </summary>
        public AuxiliaryDataTransport_PTx(MsgType msgType)
        {
            var (header, payloadLength) = GetValueOrDefault(msgType);

            mAuxiliaryDataTransport = new byte[payloadLength];
            Header = header;
        }

        /// <summary>
        /// Each plain/Stop pair of types shares a payload length. The Stop header is always the
        /// plain header plus one.
        /// </summary>
        private static readonly Dictionary<MsgType, (byte header, int payloadLength)> HeaderMap
            = new Dictionary<MsgType, (byte header, int payloadLength)>
            {
                { MsgType.ADT_1, (22, 1) },
                { MsgType.ADTStop_1, (23, 1) },
                { MsgType.ADT_2, (38, 2) },
                { MsgType.ADTStop_2, (39, 2) },
                { MsgType.ADT_3, (54, 3) },
                { MsgType.ADTStop_3, (55, 3) },
                { MsgType.ADT_4, (70, 4) },
                { MsgType.ADTStop_4, (71, 4) },
                { MsgType.ADT_5, (86, 5) },
                { MsgType.ADTStop_5, (87, 5) },
                { MsgType.ADT_6, (102, 6) },
                { MsgType.ADTStop_6, (103, 6) },
                { MsgType.ADT_7, (118, 7) },
                { MsgType.ADTStop_7, (119, 7) },
                { MsgType.ADT_11, (152, 11) },
                { MsgType.ADTStop_11, (153, 11) },
                { MsgType.ADT_15, (184, 15) },
                { MsgType.ADTStop_15, (185, 15) },
                { MsgType.ADT_19, (216, 19) },
                { MsgType.ADTStop_19, (217, 19) },
                { MsgType.ADT_23, (236, 23) },
                { MsgType.ADTStop_23, (237, 23) },
                { MsgType.ADT_27, (252, 27) },
                { MsgType.ADTStop_27, (253, 27) },
            };

        /// <summary>
        /// Looks up the pair and returns it. On a miss, it writes a message to the debug logger and
        /// returns (0, 0) instead of throwing.
        /// </summary>
        public (byte header, int payloadLength) GetValueOrDefault(MsgType msgType)
        {
            var result = ((byte, int))(default, default);
            if (HeaderMap.TryGetValue(msgType, out result))
            {
                return result;
            }
            else
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information,
                    $"ERROR: MsgType {msgType} not found in HeaderMap. Returning default value 0.");
                return (0, 0);
            }
        }

        /// <summary>
        /// `byteIndex` is 1-based. With a 3-byte payload, indices 1–3 write slots 0–2, while 0 or 4
        /// return false without writing. Only the low 8 bits of the value are kept.
        /// </summary>
        public bool AddADTPayload(uint iByte, int byteIndex)
        {
            if (byteIndex < 1 || byteIndex > mAuxiliaryDataTransport.Length) return false;

            mAuxiliaryDataTransport[byteIndex - 1] = (byte)(iByte & 0xFF);
            return true;
        }

        /// <summary>
        /// Zeroes the existing array without reallocating, so the length set by the message type is
        /// kept and callers holding the array see the zeros.
        /// </summary>
        public void ClearPayloadData()
        {
            Array.Clear(mAuxiliaryDataTransport, 0, mAuxiliaryDataTransport.Length);
        }
    }
}
