/*
 * Turns the field values chosen for one Qi packet into that packet's payload bytes. The single
 * method reads the message type, picks a packet builder, walks SelectedPacketsPayLoadList, and
 * matches each field by FieldEnumName, or by FieldDisplayString when several fields share one enum
 * value. It converts the field's text or combo index to a number, hands it to the builder's Add
 * method, and rereads the builder's payload as it goes. QIHelper.CustomVer and
 * QIHelper.IsMPPCustomMode choose between the Standard, Custom1_0 and MPP layouts, and a second
 * chain of message types runs after the first one, only in MPP custom mode. Along the way the
 * method writes shared static state in CommonHelper and QIHelper. Any exception is logged, and the
 * method returns whatever payload it had read so far, or an empty array.
 */
using AppFrameWork;
using LordeLix;
using PacketModuleLib;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel.Models;
using PacketModuleLib.MPP_TPR;

namespace QiDataModelTPR.Helpers
{
    public partial class HelperMethods_MPP_TPR
    {
        /// <summary>
        /// Returns the last payload read from the builder that the message type selects. A message
        /// type with no branch, an empty field list, or fields that never match all leave the
        /// result as the empty array set below. Fields are read in list order, and later Add calls
        /// build on earlier ones in the same builder, so the result depends on the values of every
        /// matched field and not only the last one. If a conversion throws partway through, the
        /// caller gets the payload as it stood before the failing field, because the catch only
        /// logs.
        /// </summary>
        public byte[] GetPayLoadByteArray(QiPacketInfoModel qiPacketInfo)
        {
            // The result starts as a zero-length array rather than null, so callers can read
            // Length in every case. It stays empty for message types and custom versions that no
            // branch handles.
            byte[] payload = new byte[0];

            // One try block covers every branch. A bad string in any field stops the rest of the
            // build and falls through to the log and the return. Examples are letters in a decimal
            // field, empty text passed straight to Convert, or a value too large for the integer
            // type.
            try
            {
                // Identification has two layouts. Standard and Custom1_0 share the first one. MPP
                // custom modes use the second, which writes a three-byte device identifier and
                // adds a manufacturer reserved field. Any other custom version builds nothing, and
                // the payload stays empty.
                if (qiPacketInfo.msgType == MsgType.Identification)
                {

                    // One builder serves both layouts. Which Add method the code calls decides
                    // which bytes each value lands in.
                    IdentificationPacketMPP pkt = new IdentificationPacketMPP();

                    // Standard and Custom1_0 are checked first. A version that also satisfies
                    // IsMPPCustomMode is still sent to the MPP layout only if it is neither of
                    // these two.
                    if (QIHelper.CustomVer == CustomModeVersion.Standard || QIHelper.CustomVer == CustomModeVersion.Custom1_0)
                    {

                        // Each field that matches sets its part of the builder. The payload is
                        // reread after every item, matched or not, so once the loop ends it holds
                        // every value set so far.
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            // Version numbers are typed as hex text, so "1A" becomes 26 and "10"
                            // becomes 16. The minor and major versions both go through methods
                            // named for byte 0.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)IDPacketFieldNames.Minor_Version)
                                pkt.Add_B0_MinorVersion_ID(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));

                            // The major version is parsed as hex, the same as the minor version,
                            // and goes through the byte 0 method named for it.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)IDPacketFieldNames.Major_Version)
                                pkt.Add_B0_MajorVersion_ID(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));

                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)IDPacketFieldNames.Manufacturer_Code)
                            {
                                // The manufacturer code is parsed as hex and given to the method
                                // named for bytes 1 and 2. For example, "004A" becomes 74.
                                pkt.Add_B1_B2_ManufactureCode_ID(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                            }
                            // The extension flag is parsed as decimal, unlike the hex fields
                            // around it. It must be text such as "0" or "1", and a letter such as
                            // "A" makes Convert throw.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)IDPacketFieldNames.BITB3_Ext)
                                pkt.Add_B3_Bit7_Ext_ID(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)IDPacketFieldNames.Basic_Device_Identifier)
                            {
                                // The parsed basic device identifier is kept in
                                // CommonHelper.BdiValue, which is shared static state that other
                                // code can read after this call. It is stored before the builder
                                // call, so it holds the new value even if that call throws.
                                CommonHelper.BdiValue = Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16);
                                // In this layout the identifier goes through the method named for
                                // bytes 3 to 6.
                                pkt.Add_B3_to_B6_BasicDeviceIdentifier_ID(CommonHelper.BdiValue);
                            }
                            // The payload is reread on every pass, so an item that matches nothing
                            // still refreshes it with the builder's current bytes.
                            payload = pkt.GetIdentificationPayload;

                        }
                    }
                    else if (QIHelper.IsMPPCustomMode())
                    {
                        // The MPP layout checks fields in a different order. Each field can match
                        // only one enum test, so the order does not change which values are
                        // written.
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)IDPacketFieldNames.Minor_Version)
                                pkt.Add_B0_MinorVersion_ID(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));

                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)IDPacketFieldNames.Major_Version)
                                pkt.Add_B0_MajorVersion_ID(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));

                            // The extension flag is again parsed as decimal text.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)IDPacketFieldNames.BITB3_Ext)
                                pkt.Add_B3_Bit7_Ext_ID(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                            // Here the identifier is matched through the MPP field enum rather
                            // than IDPacketFieldNames. It is still stored in
                            // CommonHelper.BdiValue, then given to the method named for bytes 3 to
                            // 5.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)IDPacketFieldNames_MPP.Basic_Device_Identifier)
                            {
                                CommonHelper.BdiValue = Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16);
                                // Writing the identifier into three bytes instead of four leaves
                                // bytes 5 and 6 for the manufacturer reserved value added below.
                                pkt.Add_B3_to_B5_BasicDeviceIdentifier_ID(CommonHelper.BdiValue);
                            }

                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)IDPacketFieldNames.Manufacturer_Code)
                            {
                                // The manufacturer code is parsed as hex, the same as in the first
                                // layout.
                                pkt.Add_B1_B2_ManufactureCode_ID(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                            }
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)IDPacketFieldNames.Mfg_Reserved_B5_B6)
                            {
                                // The manufacturer reserved value is parsed as decimal text, not
                                // hex.
                                pkt.Add_B5_to_B6_MfgRsvd(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            // The payload is reread after each item, the same as in the first
                            // layout.
                            payload = pkt.GetIdentificationPayload;

                        }

                    }
                    // ClearPayloadData is called once, after the payload has been read, whichever
                    // layout ran and even when neither did.
                    pkt.ClearPayloadData();
                }
                else if (qiPacketInfo.msgType == MsgType.Configuration)
                {
                    // Configuration has two builders. Standard uses ConfigurationPacket. Every
                    // other version, including Custom1_0 and the MPP modes, uses
                    // ConfigurationPacketV1_3, which has a different set of fields.
                    if (QIHelper.CustomVer == CustomModeVersion.Standard)
                    {
                        // A new builder is created for each call, so nothing carries over from a
                        // previous packet.
                        PacketModuleLib.ConfigurationPacket cfg = new PacketModuleLib.ConfigurationPacket();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            // Maximum power is decimal text written through the byte 0 method. For
                            // example, "10" is written as 10, not 16.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.Maximum_Power)
                                cfg.Add_B0_MaximumPower(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            // Three reserved fields share the Reserved enum value, so the display
                            // string picks the byte. A reserved field whose display string matches
                            // none of the three exact texts is skipped without error.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B1:B1)")
                                cfg.Add_B1_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));

                            // Count, Prop, Reserved and Zero all go through methods named for byte
                            // 2. All except the reserved field are parsed as decimal.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.Count)
                                cfg.Add_B2_Count(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            // Prop is decimal text written through the byte 2 method.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.Prop)
                                cfg.Add_B2_Prop(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            // This reserved field is parsed as hex, like the other reserved fields
                            // in this layout.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B2-b6:4)")
                                cfg.Add_B2_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                            // Zero is decimal text written through the byte 2 method.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.Zero)
                                cfg.Add_B2_Zero(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                            // Window size and window offset are both decimal and both go through
                            // methods named for byte 3.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.Window_Size)
                                cfg.Add_B3_WindowSize(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            // The window offset is matched separately from the window size, so the
                            // order of the two in the list does not matter.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.Window_Offset)
                                cfg.Add_B3_WindowOffset(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                            // The byte 4 reserved field is found by its own display string and
                            // parsed as hex.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B4-b3:0)")
                                cfg.Add_B4_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                            // Depth, Pol and Neg are decimal and go through methods named for byte
                            // 4.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.Depth)
                                cfg.Add_B4_Depth(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.Pol)
                                cfg.Add_B4_Pol(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.Neg)
                                cfg.Add_B4_Neg(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                            // The configuration payload is reread after each item, so the value
                            // returned reflects every field matched before the loop ended.
                            payload = cfg.GetConfigurationPacketPayload;

                        }
                        // The builder is cleared after the loop, once the payload has been read.
                        cfg.ClearPayloadData();
                    }
                    else
                    {
                        // The V1_3 builder is used for every version except Standard.
                        PacketModuleLib.ConfigurationPacketV1_3 cfg = new PacketModuleLib.ConfigurationPacketV1_3();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            // The field tagged Static_Packet_Length is given to the builder's
                            // Add_B0_00 as decimal text.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.Static_Packet_Length)
                                cfg.Add_B0_00(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            // Reference is matched through CFGPacketFieldNames_MPP, so its number
                            // comes from that enum and not from CFGPacketFieldNames.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames_MPP.Reference)
                                cfg.Add_B0_Reference(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                            // The byte 1 reserved field is identified by its exact display string
                            // and parsed as hex.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B1:B1)")
                                cfg.Add_B1_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));

                            // Two Zero fields share one enum value. "Zero (B2:b7)" goes to the bit
                            // 7 method and "Zero (B2:b3)" to the other method. Any other display
                            // string is skipped.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.Zero && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Zero (B2:b7)")
                                cfg.Add_B2_Zero_bit7(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.Zero && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Zero (B2:b3)")
                                cfg.Add_B2_Zero(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                            // AI is decimal text written through a byte 2 method.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.AI)
                                cfg.Add_B2_AI(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                            // Unlike the hex reserved field in byte 1, this byte 2 reserved field
                            // is parsed as decimal, so "A" would throw.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B2:b5)")
                                cfg.Add_B2_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                            // OB and Count are decimal and go through byte 2 methods.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.OB)
                                cfg.Add_B2_OB(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.Count)
                                cfg.Add_B2_Count(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                            // Window size and offset go through byte 3 methods, the same as in the
                            // Standard builder.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.Window_Size)
                                cfg.Add_B3_WindowSize(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.Window_Offset)
                                cfg.Add_B3_WindowOffset(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));


                            // Neg, Pol and Depth go through byte 4 methods. In this builder they
                            // are checked in a different order from the Standard one, which makes
                            // no difference because each field matches at most one test.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.Neg)
                                cfg.Add_B4_Neg(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.Pol)
                                cfg.Add_B4_Pol(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames.Depth)
                                cfg.Add_B4_Depth(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                            // BufferSize and Dup come from the MPP field enum and go through byte
                            // 4 methods.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames_MPP.BufferSize)
                                cfg.Add_B4_BufferSize(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CFGPacketFieldNames_MPP.Dup)
                                cfg.Add_B4_Dup(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                            // The payload is reread after each item.
                            payload = cfg.GetConfigurationPacketPayload;

                        }
                        // The builder is cleared after its final payload read.
                        cfg.ClearPayloadData();

                    }
                }
                else if (qiPacketInfo.msgType == MsgType._24_bit_Received_Power)
                {
                    // The builder is created before the version check, so it is cleared for every
                    // version. Only Standard and Custom1_0 fill it, and other versions return an
                    // empty payload.
                    PacketModuleLib._24bitReceivedPowerPacket pkt = new PacketModuleLib._24bitReceivedPowerPacket();
                    if (QIHelper.CustomVer == CustomModeVersion.Standard)
                    {
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            // Mode is taken from the combo entry index, not from the entry's text.
                            // The position chosen in the list is the value written, so the first
                            // entry gives 0.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)_24bitReceivedPowerPacketFieldNames.Mode)
                                pkt.Add_B0_Mode(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));
                            // The reserved field is parsed as hex and goes through the byte 0
                            // method, next to the mode.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)_24bitReceivedPowerPacketFieldNames.Reserved)
                                pkt.Add_B0_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                            // The estimated received power is decimal text written through the
                            // method named for bytes 1 and 2. For example, "300" is written as
                            // 300.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)_24bitReceivedPowerPacketFieldNames.Estimated_Received_Power_Value)
                                pkt.Add_B1_B2_EstimatedReceivedPowerValue(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                            payload = pkt.GetReceivedPowerPayload;

                        }
                    }
                    else if (QIHelper.CustomVer == CustomModeVersion.Custom1_0)
                    {
                        // Custom1_0 uses the same builder and the same mode and reserved fields,
                        // and differs only in the field that fills bytes 1 and 2.
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)_24bitReceivedPowerPacketFieldNames.Mode)
                                pkt.Add_B0_Mode(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)_24bitReceivedPowerPacketFieldNames.Reserved)
                                pkt.Add_B0_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                            // Custom1_0 sends the field tagged Estimated_Power_Loss from the MPP
                            // enum into the same bytes 1 and 2 slot that Standard uses for
                            // received power.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)_24bitReceivedPowerPacketFieldNames_MPP.Estimated_Power_Loss)
                                pkt.Add_B1_B2_EstimatedReceivedPowerValue(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                            // The payload is reread after each item in the Custom1_0 loop.
                            payload = pkt.GetReceivedPowerPayload;

                        }
                    }
                    // The builder is cleared once, after whichever version's loop ran.
                    pkt.ClearPayloadData();
                }
                else if (qiPacketInfo.msgType == MsgType._8_bit_Received_Power)
                {
                    // For the single-field packets that follow, the payload is read only when the
                    // one expected field matches. A list without that field leaves the result
                    // empty.
                    PacketModuleLib._8BitReceivedPowerPacket pkt = new PacketModuleLib._8BitReceivedPowerPacket();
                    for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                    {
                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)_8bitReceivedPowerPacketFieldNames.Estimated_Received_Power_Value)
                        {
                            // The estimated received power is decimal text written into byte 0.
                            pkt.Add_B0_EstimatedReceivedPowerValue(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            payload = pkt.GetReceivedPowerPayload;
                        }
                    }
                    pkt.ClearPayloadData();
                }
                else if (qiPacketInfo.msgType == MsgType.Charge_Status)
                {
                    // The charge status value is decimal text. It is read only from the field
                    // tagged Charge_Status_Value.
                    PacketModuleLib.ChargeStatusPacket pkt = new PacketModuleLib.ChargeStatusPacket();
                    for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                    {
                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)ChargeStatusPacketFieldNames.Charge_Status_Value)
                        {
                            // For example, "100" writes 100 into byte 0.
                            pkt.Add_B0_ChargeStatusValue(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            payload = pkt.GetChargeStatusPayload;
                        }
                    }
                    pkt.ClearPayloadData();
                }
                else if (qiPacketInfo.msgType == MsgType.Control_Error)
                {
                    // The control error value is signed, so it is converted with ToInt32 rather
                    // than ToUInt32.
                    PacketModuleLib.ControlErrorPacket pkt = new PacketModuleLib.ControlErrorPacket();
                    for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                    {
                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)ControlErrorPacketFieldNames.Control_Error_Value)
                        {
                            // An empty value is skipped rather than passed to Convert, which would
                            // throw. If the field is empty, the payload stays empty.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                            {
                                // Negative text such as "-12" is accepted here. Outside the int
                                // range, Convert throws, and the catch logs the error.
                                pkt.Add_B0_ControlErrorValue(Convert.ToInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                payload = pkt.GetControlErrorPacketPayload;
                            }
                        }
                    }
                    pkt.ClearPayloadData();
                }
                else if (qiPacketInfo.msgType == MsgType.End_Power_Transfer)
                {
                    // The end power transfer code comes from the combo entry index, so the entry's
                    // position in the list is the code written.
                    PacketModuleLib.EndPowerTransferPacket pkt = new PacketModuleLib.EndPowerTransferPacket();
                    for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                    {
                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)EndPowerTransferPacketFieldNames.End_Power_Transfer_Code)
                        {
                            // For example, the fourth entry in the list (index "3") writes 3.
                            pkt.Add_B0_EndPowerTransferCode(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));
                            payload = pkt.GetEndPowerTransferPacketPayload;
                        }
                    }
                    pkt.ClearPayloadData();
                }
                else if (qiPacketInfo.msgType == MsgType.Extended_Identification)
                {
                    // Extended identification reads one hex field into a 64-bit value. This lets
                    // identifiers wider than 32 bits be parsed without overflow.
                    PacketModuleLib.ExtendedIdentificationPacket pkt = new PacketModuleLib.ExtendedIdentificationPacket();
                    for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                    {
                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)ExtendedIdentificationPacketFieldNames.Extender_Device_Identifier)
                        {
                            // The flag passed with the value is true only when CustomVer is
                            // Custom1_0, and the builder receives the mode along with the value.
                            pkt.Add_ExtenderDeviceIdentifier(Convert.ToInt64(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16), QIHelper.CustomVer == CustomModeVersion.Custom1_0 ? true : false);
                            payload = pkt.GetExtendedIdentificationPacketPayload;
                        }
                    }
                    pkt.ClearPayloadData();
                }
                else if (qiPacketInfo.msgType == MsgType.Signal_Strength)
                {
                    // Signal strength skips empty text in the same way as the control error value,
                    // so an empty field leaves the payload empty.
                    PacketModuleLib.SignalStrengthPacket pkt = new PacketModuleLib.SignalStrengthPacket();
                    for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                    {
                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)SignalStrengthPacketFieldNames.Signal_Strength_Value)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                            {
                                // The signal strength is decimal text written through the method
                                // for byte 0.
                                pkt.Add_B0_SigalStrengthValue(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                payload = pkt.GetSignalStrengthPacketPayload;
                            }
                        }
                    }
                    pkt.ClearPayloadData();
                }
                else if (qiPacketInfo.msgType == MsgType.FOD_Status)
                {
                    // The FOD status builder is created once. The version check runs inside the
                    // loop for each item, and the field numbers come from
                    // FODStatusPacketFieldNames or from FODStatusPacketFieldNames_MPP.
                    PacketModuleLib.FOD_StatusPacket pkt = new PacketModuleLib.FOD_StatusPacket();
                    for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                    {
                        // Only Standard uses the first enum. Custom1_0 and the MPP modes all take
                        // the else branch.
                        if (QIHelper.CustomVer == CustomModeVersion.Standard)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)FODStatusPacketFieldNames.Type)
                            {
                                // Type comes from the combo entry index. The payload is reread
                                // right after each matched field rather than once per item.
                                pkt.Add_B0_Type(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));
                                payload = pkt.GetFOD_StatusPacketPayload;
                            }
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)FODStatusPacketFieldNames.Reserved)
                            {
                                // The reserved field is parsed as hex and goes through the byte 0
                                // method, next to the type.
                                pkt.Add_B0_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                payload = pkt.GetFOD_StatusPacketPayload;
                            }
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)FODStatusPacketFieldNames.FOD_Support_Data)
                            {
                                // The FOD support data is decimal text written through the method
                                // for byte 1.
                                pkt.Add_B1_FODSupportData(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                payload = pkt.GetFOD_StatusPacketPayload;
                            }
                        }
                        else
                        {
                            // The non-Standard versions make the same three builder calls, matched
                            // through the MPP enum values.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)FODStatusPacketFieldNames_MPP.Type)
                            {
                                pkt.Add_B0_Type(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));
                                payload = pkt.GetFOD_StatusPacketPayload;
                            }
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)FODStatusPacketFieldNames_MPP.Reserved)
                            {
                                pkt.Add_B0_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                payload = pkt.GetFOD_StatusPacketPayload;
                            }
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)FODStatusPacketFieldNames_MPP.FOD_Support_Data)
                            {
                                pkt.Add_B1_FODSupportData(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                payload = pkt.GetFOD_StatusPacketPayload;
                            }
                        }

                    }
                    // The builder is cleared once, after all items.
                    pkt.ClearPayloadData();

                }
                else if (qiPacketInfo.msgType == MsgType.General_Request)
                {
                    // The general request code is parsed as hex, so "20" writes 32 into byte 0.
                    PacketModuleLib.GeneralRequestPacket pkt = new PacketModuleLib.GeneralRequestPacket();
                    for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                    {
                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)GeneralRequestPacketFieldNames.Request)
                        {
                            pkt.Add_B0_RequestPowerTransmitterDataPacket(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                            payload = pkt.GetGeneralRequestPacketPayload;
                        }
                    }
                    pkt.ClearPayloadData();
                }
                else if (qiPacketInfo.msgType == MsgType.Wireless_Power_ID_Packets || qiPacketInfo.msgType == MsgType.Wireless_Power_ID_Packets_Part_Two)
                {
                    // Both Wireless Power ID message types share one builder and one field layout.
                    PacketModuleLib.WirelessPowerIDPackets pkt = new PacketModuleLib.WirelessPowerIDPackets();
                    for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                    {
                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)WirelessPowerIDPacketsFieldNames.Wireless_Power_ID)
                        {
                            // The WPID is hex text written through the method named for bytes 0 to
                            // 2. For example, "ABCDEF" becomes 11259375.
                            pkt.Add_B0_B2_WPID(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                            payload = pkt.GetWPIDPayload;
                        }
                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)WirelessPowerIDPacketsFieldNames.CRC)
                        {
                            // The CRC is parsed as decimal, not hex, and goes through the method
                            // named for bytes 3 and 4.
                            pkt.Add_B3_B4_CRC(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            payload = pkt.GetWPIDPayload;
                        }
                    }
                    pkt.ClearPayloadData();
                }
                else if (qiPacketInfo.msgType == MsgType.Specific_Request)
                {
                    // Specific Request has three builders. Custom1_0 uses SpecificRequestV1_3,
                    // Standard uses SpecificRequestPacket and the MPP modes use
                    // SpecificRequestMPP. Other versions build nothing.
                    if (QIHelper.CustomVer == CustomModeVersion.Custom1_0)
                    {
                        // requestName holds the combo text of the Request field, and every later
                        // field is read according to it. Fields that come before the Request field
                        // in the list are checked while the name is still empty.
                        string requestName = "";
                        // The flag turns true when the first combo entry (index 0) is chosen as
                        // the request. It changes how an empty parameter field is handled below.
                        bool isEndNegSelected = false;
                        PacketModuleLib.SpecificRequestV1_3 pkt = new PacketModuleLib.SpecificRequestV1_3();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)SpecificRequestPacketFieldNames.Request)
                            {
                                String hexSR = "";
                                String strSRreserved = "";
                                // Index 0 is checked before the request byte is chosen, so the
                                // flag is set whichever branch below writes the byte.
                                if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) == 0)
                                    isEndNegSelected = true;

                                // For entries after index 7, the request byte is cut from the
                                // combo text. The two characters at offset 14 are read as hex, and
                                // text shorter than 16 characters makes Substring throw.
                                if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) > 7)
                                {
                                    hexSR = qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBox.Substring(14, 2);
                                }
                                else if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) == 7)
                                {
                                    // For index 7, the request byte comes from a separate valid
                                    // field shown as "Reserved(B0-b7:0)". If no such field exists,
                                    // Find returns null and strSRreserved is null.
                                    QiPacketField reservedSRField = qiPacketInfo.SelectedPacketsPayLoadList.Find(x => x.isValid && x.FieldDisplayString == "Reserved(B0-b7:0)");
                                    strSRreserved = reservedSRField?.SelectedValue;
                                }
                                // The request byte is picked in this order: the hex cut from the
                                // text for indexes above 7, then the reserved field's decimal
                                // value for index 7, and otherwise the entry index itself, so
                                // index 3 writes 3.
                                if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) > 7 && hexSR != "")
                                {
                                    UInt32 val = Convert.ToUInt32(hexSR, 16);
                                    pkt.Add_B0_Request(val);
                                }
                                else if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) == 7 && strSRreserved != "")
                                {
                                    // The reserved field's value is decimal text, for example
                                    // "200".
                                    pkt.Add_B0_Request(Convert.ToUInt32(strSRreserved));
                                }
                                else
                                    pkt.Add_B0_Request(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));

                                // The request text is saved after the byte is written. Parameter
                                // fields later in the list are matched against these exact texts,
                                // so a change to a combo label must match the strings below.
                                payload = pkt.GetSpecificRequestPacketPayload;
                                requestName = qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBox;
                            }
                            // Parameter fields are matched by raw FieldEnumName numbers and must
                            // have isValid set. The same enum number means different things under
                            // different request names.
                            if (requestName == "FSK configuration(0x03)")
                            {
                                // For FSK configuration, field 1 with this display string is a hex
                                // reserved value. Field 8 is the polarity and field 9 is the
                                // depth, both decimal.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 1 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved(B1-b7:3)")
                                {
                                    pkt.Add_B1_FSKParam_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                    payload = pkt.GetSpecificRequestPacketPayload;
                                }
                                // The polarity goes through the FSK polarity method for byte 1.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 8 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_FSKParam_Pol(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestPacketPayload;
                                }
                                // The depth goes through the byte 1 depth method.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 9 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_Depth(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestPacketPayload;
                                }
                            }
                            else if (requestName == "Guaranteed Load Power(0x01)")
                            {
                                // For Guaranteed Load Power, field 1 is a hex reserved value and
                                // field 51 is the requested load power in decimal.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 1 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_GP_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                    payload = pkt.GetSpecificRequestPacketPayload;
                                }
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 51 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_RequestedLoadPower(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestPacketPayload;
                                }
                                // After every item in this branch, byte 1 of the current payload
                                // is copied to QIHelper.Guaranteedpower_UI, so it ends up holding
                                // byte 1 as of the last item. If the payload has fewer than two
                                // bytes, the index throws and the catch ends the build.
                                QIHelper.Guaranteedpower_UI = payload[1];
                            }
                            else if (requestName == "Recalibration support(0x06)")
                            {
                                // For recalibration support, only the hex reserved field 1 is
                                // written.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 1 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_Recalib_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                    payload = pkt.GetSpecificRequestPacketPayload;
                                }
                            }
                            else if (requestName == "Re-ping delay(0x05)")
                            {
                                // For Re-ping delay, field 1 is a hex reserved value and field 32
                                // is the delay value in decimal.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 1 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_RePing_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                    payload = pkt.GetSpecificRequestPacketPayload;
                                }
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 32 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_Re_ping_Delayval(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestPacketPayload;
                                }
                            }
                            else if (requestName == "Reference Power(0x04)")
                            {
                                // For Reference Power, field 1 is a hex reserved value and field
                                // 50 is the new reference power in decimal.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 1 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_ReferncePow_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                    payload = pkt.GetSpecificRequestPacketPayload;
                                }
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 50 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_RefPower_New_RefPower(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestPacketPayload;
                                }
                            }
                            else if (requestName == "Reserved(0x07-0xEF)")
                            {
                                // For the reserved request range, field 49 is written as a plain
                                // decimal parameter.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 49 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestPacketPayload;
                                }
                            }
                            else
                            {
                                // Any other request name uses this branch, including the empty
                                // name that applies before the Request field has been read. Field
                                // 49 is then taken as the parameter.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 49 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    // When the first combo entry is chosen, an empty parameter
                                    // turns on QIHelper.Is_EndNeg_Autoupdate_Enabled and writes 0.
                                    // A typed value turns the flag off and is written as given.
                                    if (isEndNegSelected)
                                    {
                                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue == "")
                                        {
                                            QIHelper.Is_EndNeg_Autoupdate_Enabled = true;
                                            // Zero is written so that the byte is set even though
                                            // the field is empty.
                                            pkt.Add_B1_Parameter(Convert.ToUInt32(0));
                                        }
                                        else
                                        {
                                            QIHelper.Is_EndNeg_Autoupdate_Enabled = false;
                                            // The typed value is decimal, so "5" writes 5.
                                            pkt.Add_B1_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        }
                                    }
                                    else
                                        pkt.Add_B1_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue)); payload = pkt.GetSpecificRequestPacketPayload;
                                }
                            }
                        }
                    }
                    else if (QIHelper.CustomVer == CustomModeVersion.Standard)
                    {
                          // Standard takes the request byte from the text for indexes 6 and above,
                          // not 7 and above as in Custom1_0.
                          PacketModuleLib.SpecificRequestPacket pkt = new PacketModuleLib.SpecificRequestPacket();
                            string requestName = "";
                            bool isEndNegSelected = false;
                            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)SpecificRequestPacketFieldNames.Request)
                                {
                                    String hexSR = "";
                                    // Choosing the first entry sets the flag used for the
                                    // empty-parameter case below, the same as in Custom1_0.
                                    if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) == 0)
                                        isEndNegSelected = true;

                                    // Index 6 reads the two characters at offset 11, and higher
                                    // indexes read the two at offset 14. Both are parsed as hex,
                                    // and text too short for the offset makes Substring throw.
                                    if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) >= 6)
                                    {
                                        if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) == 6)
                                            hexSR = qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBox.Substring(11, 2);
                                        else
                                            hexSR = qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBox.Substring(14, 2);
                                    }

                                    // hexSR is two characters whenever Substring succeeds, so for
                                    // indexes of 6 and above the hex value is always used. Lower
                                    // indexes write the index itself.
                                    if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) >= 6 && hexSR != "")
                                    {
                                        UInt32 val = Convert.ToUInt32(hexSR, 16);
                                        pkt.Add_B0_Request(val);
                                    }
                                    else
                                        pkt.Add_B0_Request(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));

                                    // The payload is read, and the request text is kept for the
                                    // parameter fields that follow.
                                    payload = pkt.GetSpecificRequestPacketPayload;
                                    requestName = qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBox;
                                }
                                // Three request names share this block. Field 1 is a reserved
                                // value for each of them, so the field 1 rules below also check
                                // the name to pick the right Add method.
                                if (requestName == "FSK parameters(0x03)" || requestName == "Maximum Power(0x04)" || requestName == "Guaranteed Power(0x01)")
                                {
                                    // The guaranteed power value is matched for any of the three
                                    // names, as long as the field is valid, and is written as
                                    // decimal.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)SpecificRequestPacketFieldNames.Guranteed_Power_Value && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        pkt.Add_B1_GuranteedPowerValue(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        payload = pkt.GetSpecificRequestPacketPayload;
                                    }
                                    // For Guaranteed Power, the hex reserved value is written, and
                                    // then byte 1 of the payload is copied to
                                    // QIHelper.Guaranteedpower_UI. Here the copy happens only when
                                    // this field matches, unlike in the Custom1_0 branch.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 1 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid && requestName == "Guaranteed Power(0x01)")
                                    {
                                        pkt.Add_B1_GP_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                        payload = pkt.GetSpecificRequestPacketPayload;
                                        QIHelper.Guaranteedpower_UI = payload[1];
                                    }
                                    // The FSK polarity is matched by its enum value and written as
                                    // decimal under any of the three names.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)SpecificRequestPacketFieldNames.FSK_Param_Polarity && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        pkt.Add_B1_FSKParam_Polarity(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        payload = pkt.GetSpecificRequestPacketPayload;
                                    }
                                    // Field 9 is the depth, written as decimal under any of the
                                    // three names.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 9 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        pkt.Add_B1_Depth(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        payload = pkt.GetSpecificRequestPacketPayload;
                                    }
                                    // Field 1 is read as the FSK reserved value only when the
                                    // request is FSK parameters, and is parsed as hex.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 1 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid && requestName == "FSK parameters(0x03)")
                                    {
                                        pkt.Add_B1_FSKParam_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                        payload = pkt.GetSpecificRequestPacketPayload;
                                    }
                                    // Field 30 is the maximum power, written as decimal.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 30 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        pkt.Add_B1_MaximumPower(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        payload = pkt.GetSpecificRequestPacketPayload;
                                    }
                                    // Field 1 is read as the maximum power reserved value only for
                                    // Maximum Power, and is parsed as hex.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 1 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid && requestName == "Maximum Power(0x04)")
                                    {
                                        pkt.Add_B1_MP_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                        payload = pkt.GetSpecificRequestPacketPayload;
                                    }
                                }
                                else
                                {
                                    // All other names, including the empty one that applies before
                                    // the Request field, take the Parameter field. It is handled
                                    // the same way as field 49 in Custom1_0.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)SpecificRequestPacketFieldNames.Parameter && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        if (isEndNegSelected)
                                        {
                                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue == "")
                                            {
                                                // An empty parameter with the first entry chosen
                                                // turns the auto-update flag on and writes 0.
                                                QIHelper.Is_EndNeg_Autoupdate_Enabled = true;
                                                pkt.Add_B1_Parameter(Convert.ToUInt32(0));
                                            }
                                            else
                                            {
                                                // A typed value turns the flag off and is written as
                                                // decimal.
                                                QIHelper.Is_EndNeg_Autoupdate_Enabled = false;
                                                pkt.Add_B1_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                            }
                                        }
                                        else
                                            pkt.Add_B1_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue)); payload = pkt.GetSpecificRequestPacketPayload;
                                    }
                                }
                            }
                            // Only this Specific Request builder is cleared after its loop.
                            pkt.ClearPayloadData();
                    }
                    else if (QIHelper.IsMPPCustomMode())
                    {
                        // MPP keeps the same two pieces of state as the other variants. Its
                        // parameter checks are in an else-if chain below the Request test, so the
                        // Request field itself is never matched as a parameter.
                        string requestName = "";
                        bool isEndNegSelected = false;
                        // The MPP builder's payload is read through GetSpecificRequestMPPPayload
                        // rather than through the getter that the other variants use.
                        PacketModuleLib.SpecificRequestMPP pkt = new PacketModuleLib.SpecificRequestMPP();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)SpecificRequestPacketFieldNames_MPP.Request)
                            {
                                // The flag for the first combo entry is set before the code is cut
                                // from the text.
                                if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) == 0)
                                    isEndNegSelected = true;

                                // The code is cut out of the combo text. Take everything after
                                // "(", then everything after "x", then keep the first two
                                // characters. For example, "SRQ/freqsel (0xF0)" gives "F0)" and
                                // then "F0". Text with no "(" or "x", or too short a tail, throws,
                                // and the error is logged.
                                string val1 = qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBox.Split('(')[1].Split('x')[1].Substring(0, 2);
                                // The two characters cut from the text are read as hex, so "A7"
                                // writes 167 and "F0" writes 240.
                                pkt.Add_B0_Request(Convert.ToUInt32(val1, 16));

                                payload = pkt.GetSpecificRequestMPPPayload;
                                // The full combo text is kept, and the names below must match it
                                // exactly, including the space before the parenthesis in the SRQ
                                // entries.
                                requestName = qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBox;
                            }
                            else if (requestName == "Re-ping delay(0x05)")
                            {
                                // In this branch the re-ping reserved field 1 is parsed as
                                // decimal, where the Custom1_0 branch uses hex. Field 32 is the
                                // delay.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 1 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_RePing_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestMPPPayload;
                                }
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 32 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_Re_ping_Delayval(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestMPPPayload;
                                }
                            }
                            else if (requestName == "SRQ/freqsel (0xF0)")
                            {
                                // For freqsel, field 1 is a decimal reserved value and field 2004
                                // is the frequency selector.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 1 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_Freqsel_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestMPPPayload;

                                }
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 2004 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    // The selector is the combo entry index read as hex, so index
                                    // "9" writes 9 and index "10" writes 16.
                                    pkt.Add_B1_Freqsel_FreqSelector(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex,16));
                                    payload = pkt.GetSpecificRequestMPPPayload;
                                }
                            }
                            else if (requestName == "Reserved (0xF1)")
                            {
                                // For the reserved F1 request, field 1 is written as a plain
                                // decimal parameter.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 1 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestMPPPayload;
                                }
                            }
                            else if (requestName == "SRQ/egpl (0xF3)")
                            {
                                // For egpl, field 2004 is not used. Field 2006 carries the load
                                // power.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 2006 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    // An empty load power turns on
                                    // QIHelper.is_SpeficRequest_egpl_Autoupdate_Enabled and writes
                                    // nothing to byte 1.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue == "")
                                    {
                                        QIHelper.is_SpeficRequest_egpl_Autoupdate_Enabled = true;
                                    }
                                    else
                                    {
                                        // A typed value turns the auto-update flag off and is
                                        // written as decimal.
                                        QIHelper.is_SpeficRequest_egpl_Autoupdate_Enabled = false;
                                        pkt.Add_B1_egpl_LoadPower(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    }
                                    
                                    // The payload is read in both cases, so an empty value still
                                    // yields the request byte alone.
                                    payload = pkt.GetSpecificRequestMPPPayload;
                                }
                            }
                            else if (requestName == "SRQ/egph (0xF4)")
                            {
                                // For egph, field 2007 is the load power in decimal.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 2007 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_egph_LoadPower(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestMPPPayload;

                                }
                            }
                            else if (requestName == "SRQ/cloakl (0xF5)")
                            {
                                // For cloakl, field 2008 is the cloak ping delay in decimal.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 2008 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_cloakl_CloakPingDelayValue(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestMPPPayload;

                                }

                            }
                            else if (requestName == "SRQ/pcp (0xF6)")
                            {
                                // For pcp, field 1 is a decimal reserved value and field 2012 is
                                // the profile.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 1 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_pcp_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestMPPPayload;
                                }
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 2012 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_pcp_Profile(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestMPPPayload;
                                }
                            }
                            else if (requestName == "SRQ/cloakh (0xF7)")
                            {
                                // For cloakh, field 1 is a decimal reserved value and field 2010
                                // is the cloak ping delay.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 1 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_cloakh_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestMPPPayload;
                                }
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 2010 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_cloakh_CloakPingDelayValue(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestMPPPayload;
                                }
                            }
                            else if (requestName == "SRQ/detect (0xF8)")
                            {
                                // For detect, field 1 is a decimal reserved value and field 2011
                                // is the cloak detect ping value.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 1 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_detect_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestMPPPayload;
                                }
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 2011 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_detect_CloakDetectPingValue(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestMPPPayload;
                                }
                            }
                            else if (requestName == "Reference Power(0x04)")
                            {
                                // For Reference Power in MPP, field 50 goes through the generic
                                // parameter method and field 1 through the reserved method, both
                                // as decimal.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 50 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestMPPPayload;
                                }
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 1 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_referncePower_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestMPPPayload;
                                }
                            }
                            else if (requestName == "Reserved(0xF9-0xFF)")
                            {
                                // For the reserved range F9 to FF, field 49 is written as a plain
                                // decimal parameter.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 49 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestMPPPayload;
                                }
                            }
                            else if (requestName == "SRQ/PLA (0xA0)")
                            {
                                // For PLA, field 1 is a decimal reserved value and field 2170 is
                                // the ID.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 1 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_Reserved_SRQ_PLA(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestMPPPayload;
                                }
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 2170 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_SRQPLA_ID(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestMPPPayload;
                                }
                            }
                            else if (requestName == "SRQ/verSel (0xA7)")
                            {
                                // For verSel, field 16 is the major version and field 17 is the
                                // minor version, both decimal.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 16 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_SRQ_MajorVersion(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestMPPPayload;
                                }
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 17 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_SRQ_MinorVersion(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestMPPPayload;
                                }
                            }
                            else if (requestName == "SRQ/xceMethod (0xA1)")
                            {
                                // xceMethod writes its field 1 through the same reserved method
                                // that PLA uses. Field 24 is the method value.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 1 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_Reserved_SRQ_PLA(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestMPPPayload;
                                }
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 24 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_SRQ_xceMethod(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestMPPPayload;
                                }
                            }
                            else if (requestName == "SRQ/xceGain (0xA9)")
                            {
                                // For xceGain, field 2234 is GSCALE and field 2235 is GTARGET,
                                // both decimal.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 2234 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_SRQ_xceGain_GSCALE(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestMPPPayload;
                                }
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 2235 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    pkt.Add_B1_SRQ_xceGain_GTARGET(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetSpecificRequestMPPPayload;
                                }
                            }
                            else
                            {
                                // Any other name, including the empty one that applies before the
                                // Request field, takes field 49 with the same empty-value rule for
                                // the first entry as the other variants.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 49 && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                {
                                    if (isEndNegSelected)
                                    {
                                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue == "")
                                        {
                                            QIHelper.Is_EndNeg_Autoupdate_Enabled = true;
                                            pkt.Add_B1_Parameter(Convert.ToUInt32(0));
                                        }
                                        else
                                        {
                                            QIHelper.Is_EndNeg_Autoupdate_Enabled= false;
                                            pkt.Add_B1_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        }
                                    }
                                    else
                                        pkt.Add_B1_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue)); payload = pkt.GetSpecificRequestMPPPayload;
                                }
                            }
                        }

                    }
                }
                else if (qiPacketInfo.msgType == MsgType.Power_Control_Hold_off)
                {
                    // The power control hold-off time is decimal text written through the method
                    // for byte 0.
                    PacketModuleLib.PowerControlHoldOffPacket pkt = new PacketModuleLib.PowerControlHoldOffPacket();
                    for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                    {
                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)PowerControlHoldOffPacketFieldNames.Power_ControlHoldoffTIme)
                        {
                            pkt.Add_B0_PowerControlHoldOffTime(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            payload = pkt.GetPowerControlHoldOffPacketPayload;
                        }
                    }
                    pkt.ClearPayloadData();
                }
                else if (qiPacketInfo.msgType == MsgType.Renegotiate)
                {
                    // The renegotiate reserved value is parsed as hex.
                    PacketModuleLib.RenegotiatePacket pkt = new PacketModuleLib.RenegotiatePacket();
                    for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                    {
                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)RenegotiatePacketFieldNames.Reserved)
                        {
                            pkt.Add_B0_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                            payload = pkt.GetRenegotiatePacketPayload;
                        }
                    }
                    pkt.ClearPayloadData();
                }
                else if (qiPacketInfo.msgType == MsgType._8_bit_Proprietary || qiPacketInfo.msgType == MsgType._16_bit_Proprietary || qiPacketInfo.msgType == MsgType._24_bit_Proprietary || qiPacketInfo.msgType == MsgType._32_bit_Proprietary || qiPacketInfo.msgType == MsgType._40_bit_Proprietary || qiPacketInfo.msgType == MsgType._48_bit_Proprietary || qiPacketInfo.msgType == MsgType.n8_bit_Proprietary || qiPacketInfo.msgType == MsgType.n16_bit_Proprietary || qiPacketInfo.msgType == MsgType.n24_bit_Proprietary || qiPacketInfo.msgType == MsgType.n32_bit_Proprietary || qiPacketInfo.msgType == MsgType.n40_bit_Proprietary || qiPacketInfo.msgType == MsgType.n48_bit_Proprietary || qiPacketInfo.msgType == MsgType.nn_bit_Proprietary)
                {
                    // All the fixed-length and variable-length proprietary types are handed to
                    // GetProprietaryPayload with the field list, and no builder is created here.
                    payload = GetProprietaryPayload(qiPacketInfo.SelectedPacketsPayLoadList);
                }
                else if (qiPacketInfo.msgType == MsgType.Reserved_1 || qiPacketInfo.msgType == MsgType.Reserved_2 || qiPacketInfo.msgType == MsgType.Reserved_3 || qiPacketInfo.msgType == MsgType.Reserved_4 || qiPacketInfo.msgType == MsgType.Reserved_5)
                {
                    // The reserved message types go to GetReservedPayload, which is also passed
                    // msgType.
                    payload = GetReservedPayload(qiPacketInfo.msgType, qiPacketInfo.SelectedPacketsPayLoadList);
                }
                else if (qiPacketInfo.msgType == MsgType.Auxiliary_Data_Control)
                {
                    // For auxiliary data control, the request is parsed as hex and the parameter
                    // as decimal, and the parameter goes through the method named for bytes 0 and
                    // 1.
                    PacketModuleLib.AuxiliaryDataControl pkt = new PacketModuleLib.AuxiliaryDataControl();
                    for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                    {
                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)AuxiliaryDataControlFieldNames.Request)
                        {
                            pkt.Add_B0_Request(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                            payload = pkt.GetAuxiliaryDataControlPayload;

                        }
                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)AuxiliaryDataControlFieldNames.Parameter)
                        {
                            pkt.Add_B0_B1_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            payload = pkt.GetAuxiliaryDataControlPayload;

                        }
                    }
                    pkt.ClearPayloadData();
                }
                else if (qiPacketInfo.msgType == MsgType.Data_Stream_Response)
                {
                    // For data stream response, the type comes from a fixed mapping of combo
                    // indexes to enum values and is not written directly.
                    PacketModuleLib.DataStreamResponse pkt = new PacketModuleLib.DataStreamResponse();
                    for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                    {
                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)DataStreamResponseFieldNames.Type)
                        {
                            // Index "1" maps to authentication data, "2" to serial number and "3"
                            // to aux multi-data. Any other index, such as "0" or "4", leaves the
                            // byte at 0.
                            byte dsrValue = 0;
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex == "1")
                                dsrValue = (byte)DataStreamResponseTypeFieldNames.Authentication_Data;
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex == "2")
                                dsrValue = (byte)DataStreamResponseTypeFieldNames.Serial_Number;
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex == "3")
                                dsrValue = (byte)DataStreamResponseTypeFieldNames.Aux_Data_MutiData;
                            pkt.Add_B0_Type(Convert.ToUInt32(dsrValue));
                            payload = pkt.GetDataStreamResponsePayload;
                        }
                    }
                    pkt.ClearPayloadData();
                }
                else if (qiPacketInfo.msgType == MsgType.ADT_17 ||
                    qiPacketInfo.msgType == MsgType.ADT_16 ||
                    qiPacketInfo.msgType == MsgType.ADT_27 ||
                    qiPacketInfo.msgType == MsgType.ADT_26 ||
                    qiPacketInfo.msgType == MsgType.ADT_37 ||
                    qiPacketInfo.msgType == MsgType.ADT_36 ||
                    qiPacketInfo.msgType == MsgType.ADT_47 ||
                    qiPacketInfo.msgType == MsgType.ADT_46 ||
                    qiPacketInfo.msgType == MsgType.ADT_57 ||
                    qiPacketInfo.msgType == MsgType.ADT_56 ||
                    qiPacketInfo.msgType == MsgType.ADT_67 ||
                    qiPacketInfo.msgType == MsgType.ADT_66 ||
                    qiPacketInfo.msgType == MsgType.ADT_77 ||
                    qiPacketInfo.msgType == MsgType.ADT_76)
                {
                    // The priority is the fifth character of the message type's enum description.
                    // It must be a decimal digit, or Convert.ToInt32 throws when the Datalist
                    // field is reached.
                    string msgTypeStr = EnumHelper.GetEnumDescription(qiPacketInfo.msgType, true);
                    string priorityStr = msgTypeStr.Substring(4, 1);
                    // The same transport builder serves all fourteen ADT types. Only the priority
                    // taken from the description differs between them.
                    PacketModuleLib.AuxiliaryDataTransport pkt = new PacketModuleLib.AuxiliaryDataTransport();

                    for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                    {
                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)AuxiliaryDataTransportFieldNames.Datalist)
                        {
                            // The data list is decimal text converted to a 64-bit value and passed
                            // with the priority. The payload is read only when the field matches.
                            pkt.Add_Datalist(Convert.ToInt64(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue), Convert.ToInt32(priorityStr));
                            payload = pkt.GetAuxiliaryDataTransportPayload;

                        }

                    }
                    pkt.ClearPayloadData();

                }

                // A second, separate chain runs after the first one for every message type, but
                // only in MPP custom mode. General_Request appears in both chains, so in MPP mode
                // it is built twice and this chain's payload replaces the first whenever the field
                // list is not empty.
                if (QIHelper.IsMPPCustomMode())
                {
                    if (qiPacketInfo.msgType == MsgType.Cloak)
                    {
                        // The cloak reserved value is decimal text. The reason comes from the
                        // combo entry index.
                        PacketModuleLib.Cloak cloak = new PacketModuleLib.Cloak();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CloakFieldNames.Cloak_Reserved)
                                cloak.Add_B0_Cloak_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CloakFieldNames.Cloak_Reason)
                                cloak.Add_B0_Cloak_Reason(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));
                            // The payload is read after every item through the getter that this
                            // builder exposes.
                            payload = cloak.GetEndOfpowerPayload;
                        }
                        // The builder is cleared after the last payload read.
                        cloak.ClearPayloadData();
                    }
                    else if (qiPacketInfo.msgType == MsgType.Control_Error_vPower)
                    {
                        // Control_Error_vPower reuses the control error builder and its
                        // empty-value rule. Only the message type differs.
                        PacketModuleLib.ControlErrorPacket pkt = new PacketModuleLib.ControlErrorPacket();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)ControlErrorPacketFieldNames.Control_Error_Value)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    // The value is signed, so "-3" is valid here.
                                    pkt.Add_B0_ControlErrorValue(Convert.ToInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetControlErrorPacketPayload;
                                }
                            }
                        }
                        pkt.ClearPayloadData();
                    }
                    else if (qiPacketInfo.msgType == MsgType.Get_Request)
                    {
                        // For Get Request, two reserved fields are told apart by display string.
                        // The parameter comes from either a combo or a text box, chosen by
                        // FieldType.
                        PacketModuleLib.GetRequest pkt = new PacketModuleLib.GetRequest();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)GetRequestFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B0-b7:0)")
                            {
                                // The byte 0 reserved value is decimal text.
                                pkt.Add_B0_GetRequest_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)GetRequestFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B1-b7:5)")
                            {
                                // The byte 1 reserved value is decimal text.
                                pkt.Add_B1_GetRequest_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)GetRequestFieldNames.Parameter && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldType == QiPacketFieldType.HexComboBox)
                            {
                                // In the two decoded app modes named here, any combo index is
                                // written as the parameter. In every other mode, index "10" is
                                // left out.
                                if (DecodeHelper.DecodedAppmode == QIAppMode.PTx_Custom_MP_1_47_Fixed || DecodeHelper.DecodedAppmode == QIAppMode.PTx_Custom_MP_2_05_1_16W_18W)
                                {
                                    pkt.Add_B1_GetRequest_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));
                                }
                                else
                                {
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex != "10")//for 1.3 mode, 0x0A value is not supported
                                        pkt.Add_B1_GetRequest_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)GetRequestFieldNames.Parameter && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldType == QiPacketFieldType.HexTextBox)
                            {
                                // The text-box value is used only when the list item at fixed
                                // position 2 has combo index "10". The combo is found by its
                                // position, not by a search, so a list with fewer than three items
                                // throws.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[2].SelectedComboBoxEntryIndex == "10")
                                    pkt.Add_B1_GetRequest_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            // The payload is read after every item, whether or not the item
                            // matched.
                            payload = pkt.GetRequestPayload;
                        }
                        pkt.ClearPayloadData();
                    }
                    else if (qiPacketInfo.msgType == MsgType.Enabled_Data_Streams)
                    {
                        PacketModuleLib.EnabledDataStreams pkt = new PacketModuleLib.EnabledDataStreams();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)EnabledDataStreamsFieldNames.Enable_Data_Streams)
                            {
                                // The enabled data streams value is decimal and goes through the
                                // method named for bytes 0 and 1.
                                pkt.Add_B0_B1_EnableDataStreams(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            payload = pkt.GetEnabledDataStreamsPayload;
                        }
                        pkt.ClearPayloadData();
                    }
                    else if (qiPacketInfo.msgType == MsgType.Simultaneous_Data_Stream_Response)
                    {
                        // Reserved fields are told apart by display string. A reserved field whose
                        // display string matches none of the listed texts is skipped.
                        PacketModuleLib.SimultaneousDataStreamResponse pkt = new PacketModuleLib.SimultaneousDataStreamResponse();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)SimultaneousDataStreamResponseFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B0-b7:0)")
                            {
                                pkt.Add_B0_SDSR_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)SimultaneousDataStreamResponseFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B1-b7:4)")
                            {
                                pkt.Add_B1_7_4_SDSR_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)SimultaneousDataStreamResponseFieldNames.StreamNumber)
                            {
                                // The stream number comes from the combo entry index.
                                pkt.Add_B1_3_0_SDSR_StreamNumber(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)SimultaneousDataStreamResponseFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B2-b7:2")
                            {
                                pkt.Add_B2_SDSR_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)SimultaneousDataStreamResponseFieldNames.Type)
                            {
                                uint type = Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex);
                            }
                            // The payload is read after each item.
                            payload = pkt.GetSDSRPacketPayload;
                        }
                        pkt.ClearPayloadData();
                    }
                    else if (qiPacketInfo.msgType == MsgType.Ping)
                    {
                        // The ping selector and counter are decimal text. The ping data comes from
                        // the combo entry index.
                        PacketModuleLib.Ping pkt = new PacketModuleLib.Ping();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)PingFieldNames.Ping_Selector)
                            {
                                pkt.Add_B0_Ping_Selector(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)PingFieldNames.Ping_Counter)
                            {
                                pkt.Add_B1_Ping_Counter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)PingFieldNames.Ping_Data)
                            {
                                pkt.Add_B2_Ping_Data(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));
                            }
                            // The payload is read after each item.
                            payload = pkt.GetPingPayload;
                        }
                        pkt.ClearPayloadData();
                    }
                    else if (qiPacketInfo.msgType == MsgType.Simultaneous_Auxiliary_Data_Control_Request)
                    {
                        // The stream number here is matched through
                        // SimultaneousDataStreamResponseFieldNames rather than this packet's own
                        // field enum.
                        PacketModuleLib.SimultaneousAuxilaryDataControl pkt = new PacketModuleLib.SimultaneousAuxilaryDataControl();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)SimultaneousAuxilaryDataControlFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B0-b7:3)")
                            {
                                pkt.Add_B0_SADC_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)SimultaneousAuxilaryDataControlFieldNames.Request)
                            {
                                // The request comes from the combo entry index and goes through
                                // the method named for bits 2 to 0 of byte 0.
                                pkt.Add_B0_2_0_SADC_Request(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)SimultaneousAuxilaryDataControlFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B1-b7:4)")
                            {
                                pkt.Add_B1_7_4_SADC_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)SimultaneousDataStreamResponseFieldNames.StreamNumber)
                            {
                                pkt.Add_B1_3_0_SADC_StreamNumber(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)SimultaneousAuxilaryDataControlFieldNames.Parameter)
                            {
                                // The parameter is decimal and goes through the method named for
                                // bytes 2 and 3.
                                pkt.Add_B2_B3_SADC_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            payload = pkt.GetSADCPacketPayload;
                        }
                        pkt.ClearPayloadData();
                    }
                    else if (qiPacketInfo.msgType == MsgType.Report_Request)
                    {
                        // rsvdVal is only a holding variable. It carries either the reserved value
                        // or the report ID into the next Add call and is not read after that.
                        PacketModuleLib.Report pkt = new PacketModuleLib.Report();
                        uint rsvdVal = 0;
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)ReportFiledNames.Report_Selector)
                            {
                                // The report selector is decimal text.
                                pkt.Add_B0_7_5_Report_Selector(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)ReportFiledNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B0-b4:2)")
                            {
                                rsvdVal = Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue);
                                pkt.Add_B0_4_2_Report_Reserved(rsvdVal);
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)ReportFiledNames.Report_ID)
                            {
                                // The report ID comes from the combo entry index.
                                rsvdVal = Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex);
                                pkt.Add_B0_1_0_Report_ReportID(rsvdVal);
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)ReportFiledNames.Report_Data)
                            {
                                // The report data is decimal and goes through the method named for
                                // bytes 1 to 4.
                                pkt.Add_B1_B4_Report_ReportData(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)ReportFiledNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B1-b7:7)")
                            {
                                pkt.Add_B1_7_7_Report_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)ReportFiledNames.Report_Random_Identifier)
                            {
                                // The random identifier is decimal and goes through the method
                                // named for bytes 1 to 3.
                                pkt.Add_B1_B3_Report_RandomIdentifier(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)ReportFiledNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B3-b2:0 B4-b7:0)")
                            {
                                pkt.Add_B3_B4_MfgRsvd(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }

                            // The payload is read after each item.
                            payload = pkt.GetReportPayload;
                        }
                        pkt.ClearPayloadData();
                    }
                    else if (qiPacketInfo.msgType == MsgType.Power_Loss_Accounting_AP)
                    {
                        PacketModuleLib.PowerLossAccounting pkt = new PacketModuleLib.PowerLossAccounting();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)PowerLossAccountingFieldNames.PLA_Selector)
                            {
                                // The PLA selector, reserved value, received power and Prect are
                                // all decimal text.
                                pkt.Add_B0_7_5_PLA_Selector(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)PowerLossAccountingFieldNames.Reserved)
                            {
                                pkt.Add_B0_4_0_PLA_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)PowerLossAccountingFieldNames.Received_Power)
                            {
                                pkt.Add_B1_2_PLA_ReceivedPower(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)PowerLossAccountingFieldNames.PLA_Prect)
                            {
                                pkt.Add_B2_3_PLA_Prect(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            // The payload is read after each item.
                            payload = pkt.GetPlaxPayload;
                        }
                        pkt.ClearPayloadData();
                    }
                    else if (qiPacketInfo.msgType == MsgType.QiExtended_Identificationnew)
                    {
                        PacketModuleLib.QiExtendedIdentification pkt = new PacketModuleLib.QiExtendedIdentification();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiExtendedIdentificationFieldNames.XID_Selector)
                            {
                                // The XID selector is parsed as hex. The restricted and
                                // manufacturer reserved fields are decimal.
                                pkt.Add_B0_XID_Selector(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiExtendedIdentificationFieldNames.XID_Restricted)
                            {
                                pkt.Add_B1_XID_Restricted(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiExtendedIdentificationFieldNames.XID_MfgRsvd)
                            {
                                // Three manufacturer reserved fields share one enum value and are
                                // routed by exact display string. Any other display string is
                                // skipped.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Mfg Rsvd (B1-b6:0)")
                                {
                                    pkt.Add_B1_XID_MfgReserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Mfg Rsvd (B2-b7:4)")
                                {
                                    pkt.Add_B2_XID_MfgReserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Mfg Rsvd (B7-b7:0)")
                                {
                                    pkt.Add_B7_XID_MfgReserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiExtendedIdentificationFieldNames.XID_AP)
                            {
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiExtendedIdentificationFieldNames.XID_Alpha_0_RX)
                            {
                                // The three alpha values are hex text written through methods for
                                // bytes 4, 5 and 6. For example, "7F" becomes 127.
                                pkt.Add_B4_XID_Alpha0Rx(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiExtendedIdentificationFieldNames.XID_Alpha_1_Rx)
                            {
                                pkt.Add_B5_XID_Alpha1Rx(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)QiExtendedIdentificationFieldNames.XID_Alpha_Kth_RX)
                            {
                                pkt.Add_B6_XID_AlphaKthRx(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                            }
                            // The payload is read after each item.
                            payload = pkt.GetXIDPayload;
                        }
                        pkt.ClearPayloadData();
                    }
                    else if (qiPacketInfo.msgType == MsgType.QiExtended_Power_Reciever_Capabilities)
                    {
                        PacketModuleLib.ExtendedPowerReceiverCapabilitiesPacket pkt = new PacketModuleLib.ExtendedPowerReceiverCapabilitiesPacket();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)ExtendedPowerReceiverCapabilitiesPacketFieldNames.XPRC_Reserved)
                            {
                                // The first reserved field is matched by exact equality. The
                                // others are matched with Contains, so extra text after the quoted
                                // label still matches.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B0-b7:0)")
                                    pkt.add_B0_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B1-B2)"))
                                    pkt.add_B1_B2_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B3-b7:4)"))
                                    pkt.add_Reserved_B3_7_4(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B4-b7:0)"))
                                    pkt.add_ReservedB4_B_0_7(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B5-b1:0)"))
                                    pkt.add_B5_1_0_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString.Contains("Reserved (B6-b7:0)"))
                                    pkt.add_B6_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)ExtendedPowerReceiverCapabilitiesPacketFieldNames.XPRC_MFG_Reserved)
                                pkt.add_B7_Mfg_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)ExtendedPowerReceiverCapabilitiesPacketFieldNames.XPRC_MCPL)
                            {
                                // The minimum charging power level is decimal text.
                                pkt.add_MinimumChargingPowerLevel_B3_0_3(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)ExtendedPowerReceiverCapabilitiesPacketFieldNames.XPRC_Concurrent_Data_Streams)
                            {
                                // The concurrent data streams and the buffer size are decimal and
                                // both go through methods named for byte 5.
                                pkt.add_B5_ConcurrentDataStreams(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)ExtendedPowerReceiverCapabilitiesPacketFieldNames.XPRC_Data_Stream_Buffer_Size)
                            {
                                pkt.add_B5_DataStreamBufferSize(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            }
                            // The payload is read after each item.
                            payload = pkt.GetECAPPayload;
                        }
                        pkt.ClearPayloadData();
                    }
                    else if (qiPacketInfo.msgType == MsgType.Control_Error_vFC)
                    {
                        // Control_Error_vFC reuses the same builder and the same empty-value rule
                        // as the other control error types.
                        PacketModuleLib.ControlErrorPacket pkt = new PacketModuleLib.ControlErrorPacket();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)ControlErrorPacketFieldNames.Control_Error_Value)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    pkt.Add_B0_ControlErrorValue(Convert.ToInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = pkt.GetControlErrorPacketPayload;
                                }

                            }
                        }
                        pkt.ClearPayloadData();
                    }
                    else if (qiPacketInfo.msgType == MsgType.Power_Loss_Accounting_Parameters)
                    {
                        PacketModuleLib.PowerLossAccountingParameters pkt = new PacketModuleLib.PowerLossAccountingParameters();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            // In this packet and those that follow it, each field is added only
                            // when its text is not empty. An empty field leaves its bits as the
                            // builder had them and does not throw.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)PowerLossAccountingParametersFieldNames.Reserved)
                            {

                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {

                                    // The reserved value is decimal text.
                                    pkt.Add_B0_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }

                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)PowerLossAccountingParametersFieldNames.Alpha_FM)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    // Alpha FM, Alpha FM DC and G coil TX are all decimal text and
                                    // are converted to unsigned values.
                                    pkt.Add_Alpha_FM(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)PowerLossAccountingParametersFieldNames.Alpha_FM_DC)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    pkt.Add_Alpha_FM_DC(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)PowerLossAccountingParametersFieldNames.G_coil_TX)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    pkt.Add_G_coil_TX(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }

                            // The payload is read after each item.
                            payload = pkt.GetPowerLossAccountingParametersPacketPayload;
                        }
                        pkt.ClearPayloadData();
                    }
                    else if (qiPacketInfo.msgType == MsgType.MPP_Proprietary_1A || qiPacketInfo.msgType == MsgType.MPP_Proprietary_59 || qiPacketInfo.msgType == MsgType.MPP_Proprietary_49 || qiPacketInfo.msgType == MsgType.MPP_Proprietary_39 || qiPacketInfo.msgType == MsgType.MPP_Proprietary_2B || qiPacketInfo.msgType == MsgType.MPP_Proprietary_2A || qiPacketInfo.msgType == MsgType.MPP_Proprietary_1B || qiPacketInfo.msgType == MsgType.MPP_Proprietary_79 || qiPacketInfo.msgType == MsgType.MPP_Proprietary_85)
                    {
                        // The MPP proprietary types are handed to the same GetProprietaryPayload
                        // as the first chain's proprietary types.
                        payload = GetProprietaryPayload(qiPacketInfo.SelectedPacketsPayLoadList);
                    }
                    else if (qiPacketInfo.msgType == MsgType.PTx_MatedQCoeff_comms)
                    {
                        // The g0, g1 and d0 coefficients are signed and converted with ToInt32.
                        // The reserved bytes 7 to 12 are read as one decimal value converted with
                        // ToUInt64, so values wider than 32 bits fit.
                        MatedQCoeff mstQCoeff = new MatedQCoeff();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)AppFrameWork.CommonPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B0)")
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {

                                    // The byte 0 reserved value is decimal text.
                                    mstQCoeff.add_B0_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)MatedQCoeffFieldNames.Mstd_QCOEFF_G0)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    // Signed text such as "-250" is accepted for g0, g1 and d0.
                                    mstQCoeff.add_B1_B2_g0(Convert.ToInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)MatedQCoeffFieldNames.Mstd_QCOEFF_G1)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    mstQCoeff.add_B3_B4_g1(Convert.ToInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }

                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)MatedQCoeffFieldNames.Mstd_QCOEFF_D0)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    mstQCoeff.add_B5_B6_d0(Convert.ToInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }


                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)AppFrameWork.CommonPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B7-B12)")
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {

                                    // A single 64-bit value fills the span named for bytes 7 to
                                    // 12.
                                    mstQCoeff.add_reserved_B7_8_9_10_11_12_g2(Convert.ToUInt64(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }

                            // The payload is read after each item.
                            payload = mstQCoeff.GetmstedQCoeffayload;
                        }

                        mstQCoeff.ClearPayloadData();
                    }
                    else if (qiPacketInfo.msgType == MsgType.PTx_PLAP_2)
                    {
                        // The gb coil value is unsigned, and the three alpha values are signed.
                        PLAP_2 objPLAP = new PLAP_2();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)AppFrameWork.CommonPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B0)")
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {

                                    objPLAP.add_B0_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)PLAP_2FieldNames.PLAP_2_GBcoil)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    // The gb coil value is decimal and goes through the method
                                    // named for bytes 1 and 2.
                                    objPLAP.add_B1_B2_gb_Coil_TX_PLA2(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)PLAP_2FieldNames.PLAP_2_AlphaFM_Itx)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    // The ITX, IRECT and VRECT alphas accept negative text because
                                    // they use ToInt32.
                                    objPLAP.add_B3_B4_AlphaFM_ITX_PLA2(Convert.ToInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)PLAP_2FieldNames.PLAP_2_AlphaFM_Irect)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objPLAP.add_B5_B6_AlphaFM_IRECT_PLA2(Convert.ToInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)PLAP_2FieldNames.PLAP_2_AlphaFM_Vrect)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objPLAP.add_B7_AlphaFM_VRECT_PLA2(Convert.ToInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)AppFrameWork.CommonPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B7-b7:3)")
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {

                                    objPLAP.add_B7_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            // The payload is read after each item.
                            payload = objPLAP.GetPLAPPacketPayload;
                        }

                        objPLAP.ClearpayloadData();
                    }
                    else if (qiPacketInfo.msgType == MsgType.PTx_PLA_2)
                    {
                        // Every PLA_2 field is unsigned decimal text, and empty fields are
                        // skipped.
                        PLA_2 objPLA = new PLA_2();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)AppFrameWork.CommonPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B0)")
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {

                                    objPLA.add_B0_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)PLA_2_FieldNames.PLA_2_RecievedPower)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    // The received power, PRECT, VRECT and IRECT values go through
                                    // methods named for two-byte spans.
                                    objPLA.add_B1_B2_ReceivedPower(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)PLA_2_FieldNames.PLA_2_PRECT)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objPLA.add_B3_B4_PRECT(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)PLA_2_FieldNames.PLA_2_Vrect)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objPLA.add_B5_B6_VRECT(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)AppFrameWork.CommonPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B7-b7:3)")
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {

                                    objPLA.add_B7_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)PLA_2_FieldNames.PLA_2_Irect)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objPLA.add_B7_B8_IRECT(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            // The payload is read after each item.
                            payload = objPLA.GetPLAPacketPayload;
                        }

                        objPLA.ClearpayloadData();
                    }
                    else if (qiPacketInfo.msgType == MsgType.Mode_Select_Request)
                    {
                        // Two reserved fields are told apart by exact display string. The
                        // preference, main mode and aux mode are decimal text.
                        ModeSelectRequest objMSR = new ModeSelectRequest();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)ModeSelectRequestFiledNames.MSR_Preference)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objMSR.Add_B0_MSR_Preference(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)AppFrameWork.CommonPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B0-b5)")
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objMSR.Add_B0_MSR_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)ModeSelectRequestFiledNames.MSR_MainMode)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objMSR.Add_B0_MSR_MainMode(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)AppFrameWork.CommonPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B0-b2)")
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objMSR.Add_B0_MSR_Reserved_b2_1(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)ModeSelectRequestFiledNames.MSR_AuxMode)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objMSR.Add_B0_MSR_AuxMode(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            // The payload is read after each item.
                            payload = objMSR.GetModeSelectRequestPacketPayload;
                        }

                        objMSR.ClearPayloadData();


                    }
                    else if (qiPacketInfo.msgType == MsgType.KEST_Coefficients)
                    {
                        // The selector and the four parameters are decimal, and each parameter
                        // goes through its own byte method, bytes 1 to 4.
                        KEST_COEFF objKCOEFF = new KEST_COEFF();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)AppFrameWork.CommonPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B0-b7:b1)")
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objKCOEFF.AddB0_b7_b1_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)KEST_COEFF_FieldNames.KEST_COEFF_Selector)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objKCOEFF.AddB0_b0_Selector(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)KEST_COEFF_FieldNames.KEST_COEFF_Parameter1)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objKCOEFF.AddB1_Parameter_1(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)KEST_COEFF_FieldNames.KEST_COEFF_Parameter2)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objKCOEFF.AddB2_Parameter_2(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)KEST_COEFF_FieldNames.KEST_COEFF_Parameter3)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objKCOEFF.AddB3_Parameter_3(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)KEST_COEFF_FieldNames.KEST_COEFF_Parameter4)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objKCOEFF.AddB4_Parameter_4(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            // The payload is read through GetKestCoeffPacketObj after each item.
                            payload = objKCOEFF.GetKestCoeffPacketObj;
                        }

                        objKCOEFF.ClearPayloadData();

                    }
                    else if (qiPacketInfo.msgType == MsgType.CAL_ENTER)
                    {
                        // For CAL_ENTER, the two reserved fields are routed by display string. The
                        // resume and mode values are decimal.
                        CAL_ENTER objCENT = new CAL_ENTER();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)AppFrameWork.CommonPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B0-b7:b1)")
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objCENT.add_B0_CALENTER_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CAL_ENTER_FieldNames.CAL_ENTER_Resume)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objCENT.add_B0_CALENTER_Resume(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)AppFrameWork.CommonPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B1-b7:b1)")
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objCENT.add_B1_CALENTER_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CAL_ENTER_FieldNames.CAL_ENTER_Mode)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objCENT.add_B1_CALENTER_Mode(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            // The payload is read after each item.
                            payload = objCENT.GetCALENTERPacketPayload;
                        }

                        objCENT.ClearPayloadData();
                    }
                    else if (qiPacketInfo.msgType == MsgType.CAL_EXIT)
                    {
                        // For CAL_EXIT, the two reserved fields and the clear value are decimal
                        // text.
                        CAL_EXIT objCEXIT = new CAL_EXIT();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)AppFrameWork.CommonPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B0-b7:b1)")
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objCEXIT.add_B0_CALEXIT_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CAL_EXIT_FieldNames.CAL_EXIT_Clear)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objCEXIT.add_B0_CALEXIT_Clear(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)AppFrameWork.CommonPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B1-b7:b0)")
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objCEXIT.add_B1_CALEXIT_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            // The payload is read after each item.
                            payload = objCEXIT.GetCALEXITPacketPayload;
                        }

                        objCEXIT.ClearPayloadData();
                    }
                    else if (qiPacketInfo.msgType == MsgType.CAL_Capture)
                    {
                        // For CAL_CAPTURE, the reserved fields are routed by display string. Field
                        // 2116 is matched by its raw number and carries IRECT.
                        CAL_CAPTURE objCCAP = new CAL_CAPTURE();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)AppFrameWork.CommonPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B0-b7)")
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objCCAP.add_B0_Resrved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CAL_CAPTURE_FieldNames.CAL_CAPTURE_CalPointIndex)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objCCAP.add_B0_CalPointIndex(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)AppFrameWork.CommonPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B1-b7:b2)")
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objCCAP.add_B1_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CAL_CAPTURE_FieldNames.CAL_CAPTURE_Operation)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objCCAP.add_B1_Operation(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CAL_CAPTURE_FieldNames.CAL_CAPTURE_ReceivedPower)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    // The received power, Prect and Vrect go through methods named
                                    // for two-byte spans, bytes 2 to 7.
                                    objCCAP.add_B2_B3_ReceivedPower(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CAL_CAPTURE_FieldNames.PLA_Prect)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objCCAP.add_B4_B5_Prect(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CAL_CAPTURE_FieldNames.PLA_Vrect)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objCCAP.add_B6_B7_Vrect(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)AppFrameWork.CommonPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B8-b7:4)")
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objCCAP.add_B8_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 2116)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    // The IRECT value is decimal and goes through the method named
                                    // for bytes 8 and 9.
                                    objCCAP.add_B8_B9_Irect(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }

                            // The payload is read after each item.
                            payload = objCCAP.GetCALCAPTUREPacketPayload;
                        }

                        objCCAP.ClearpayloadData();
                    }
                    else if (qiPacketInfo.msgType == MsgType.CAL_OP_REQUEST)
                    {
                        // For CAL_OP, three reserved fields are routed by display string. The
                        // operation value is decimal text.
                        CAL_OP objCOP = new CAL_OP();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)AppFrameWork.CommonPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B0-b7)")
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objCOP.add_B0_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)CAL_OP_FieldNames.CAL_OP_Operation)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objCOP.add_B0_Operation(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)AppFrameWork.CommonPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B0-b4:0)")
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objCOP.add_B0_b4_0_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)AppFrameWork.CommonPacketFieldNames.Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B1-b7:0)")
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objCOP.add_B1_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            // The payload is read after each item.
                            payload = objCOP.GetCALOPPacketPayload;
                        }

                        objCOP.ClearPayloadData();
                    }
                    else if (qiPacketInfo.msgType == MsgType.General_Request)
                    {
                        // This MPP copy of General_Request skips empty text, unlike the first
                        // chain's copy. When the first chain has already thrown on empty text,
                        // control is at the catch and this block never runs.
                        PacketModuleLib.GeneralRequestPacket pkt = new PacketModuleLib.GeneralRequestPacket();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)GeneralRequestPacketFieldNames.Request)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    // The request code is parsed as hex, so "0F" writes 15.
                                    pkt.Add_B0_RequestPowerTransmitterDataPacket(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                }
                            }

                            // The payload is read after every item and replaces whatever the first
                            // chain produced for General_Request.
                            payload = pkt.GetGeneralRequestPacketPayload;
                        }
                        pkt.ClearPayloadData();
                    }
                    else if (qiPacketInfo.msgType == MsgType.SADT_26 || qiPacketInfo.msgType == MsgType.SADT_36 ||
                        qiPacketInfo.msgType == MsgType.SADT_46 || qiPacketInfo.msgType == MsgType.SADT_56 ||
                        qiPacketInfo.msgType == MsgType.SADT_66 || qiPacketInfo.msgType == MsgType.SADT_76 ||
                        qiPacketInfo.msgType == MsgType.SADT_27 || qiPacketInfo.msgType == MsgType.SADT_37 ||
                        qiPacketInfo.msgType == MsgType.SADT_47 || qiPacketInfo.msgType == MsgType.SADT_57 ||
                        qiPacketInfo.msgType == MsgType.SADT_67 || qiPacketInfo.msgType == MsgType.SADT_77)
                    {
                        // payloadByteIndex counts the data fields written so far, starting at 1
                        // for the first payload byte.
                        int payloadByteIndex = 1;
                        // The builder takes the message type, so every SADT variant shares this
                        // one block.
                        SimultaneousAuxiliaryDataTransport objSADT = new SimultaneousAuxiliaryDataTransport(qiPacketInfo.msgType);
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i = i + 1)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)AppFrameWork.CommonPacketFieldNames.Reserved)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    objSADT.Add_B0_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)SimultaneousDataStreamResponseFieldNames.StreamNumber)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex != "")
                                {
                                    // The stream number comes from the combo index and is
                                    // converted to a 16-bit value.
                                    objSADT.Add_B0_streamNumber(Convert.ToUInt16(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));
                                }
                            }
                            else if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == 2056)
                            {
                                // Each non-empty field 2056 fills the next payload byte, from byte
                                // 1 to byte 6. Empty fields do not advance the index, and a
                                // seventh non-empty field is ignored.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "" && payloadByteIndex <= 6)
                                {
                                    if (payloadByteIndex == 1)
                                        objSADT.Add_B1_PayLoad(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    else if (payloadByteIndex == 2)
                                        objSADT.Add_B2_PayLoad(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    else if (payloadByteIndex == 3)
                                        objSADT.Add_B3_PayLoad(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    else if (payloadByteIndex == 4)
                                        objSADT.Add_B4_PayLoad(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    else if (payloadByteIndex == 5)
                                        objSADT.Add_B5_PayLoad(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    else if (payloadByteIndex == 6)
                                        objSADT.Add_B6_PayLoad(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    // The index moves on only after a value was written. For
                                    // example, values "5", "", "7" fill byte 1 with 5 and byte 2
                                    // with 7.
                                    payloadByteIndex = payloadByteIndex + 1;
                                }
                            }
                            // The payload is read after every item.
                            payload = objSADT.GetSimultaneousAuxiliaryDataTransportPayload;
                        }
                        objSADT.ClearPayloadData();
                    }

                }
            }
            catch (Exception ex)
            {
                // The full exception text goes to the debug log. The method then returns normally
                // with the payload as it stood before the exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
            }

            // The result can be the empty array from the start, a partly built payload, or the
            // last payload read from the chosen builder.
            return payload;
        }
    }
}
