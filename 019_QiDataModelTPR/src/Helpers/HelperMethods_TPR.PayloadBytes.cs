/*
 * Turns the fields a user selected for one outgoing packet into that packet's payload bytes.
 * GetPayLoadByteArray switches on the message type and creates the matching PacketModuleLib
 * builder. It walks the selected field list in order and hands each recognised field's text, or
 * its combo-box position, to a builder Add method, parsing the text as hex or decimal. After each
 * step it reads the builder's current payload back, so the last read is what gets returned.
 * Several branches depend on the version in QIHelper.CustomVer and write values back into QIHelper
 * and CommonHelper. Any exception is logged, and the payload as it stood at that moment is
 * returned.
 */
using AppFrameWork;
using LordeLix;
using PacketModuleLib;
using QiDataResultsModel;
using QiDataResultsModel.Models;
using System;

namespace QiDataModelTPR.Helpers
{
    public partial class HelperMethods_TPR
    {

        #region  GetPayLoadByteArray
        /// <summary>
        /// Returns the payload for qiPacketInfo.msgType, built from
        /// qiPacketInfo.SelectedPacketsPayLoadList. A field is recognised by its FieldEnumName cast
        /// to int. Where several fields share an id, such as Field.Undefined_Reserved or
        /// Field.B2_Zero, the exact FieldDisplayString text must also match. A display string that
        /// differs by a space or a bracket is therefore passed over without any error. The result
        /// is an empty array when the type has no case, no field matches, or the version test
        /// selects no branch.
        /// </summary>
        public byte[] GetPayLoadByteArray(QiPacketInfoModel qiPacketInfo)
        {
            // This empty array is what comes back on every path that never reads a builder. That
            // includes an empty field list, an unhandled message type, an unmatched version and an
            // exception thrown before the first read.
            byte[] payload = new byte[0];
            // One try covers the whole switch. A bad number format, a Substring past the end of
            // the text, or a failure inside a builder stops the build at that point. The catch
            // then logs it and still returns the last payload that was read.
            try
            {
                // Each case follows the same pattern. It creates a new builder and visits every
                // field in list order, calling the Add method that belongs to each recognised id.
                // It then reads the payload and usually calls ClearPayloadData once the loop ends.
                switch (qiPacketInfo.msgType)
                {
                    // Identification takes up to five fields. Four of them are parsed as hex, and
                    // the extension bit is parsed as decimal.
                    case MsgType.Identification:

                        IdentificationPacket identificationPacket = new IdentificationPacket();
                        // A field whose id matches none of the five identification ids is passed
                        // over. The payload is still read at the end of that iteration.
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                        {
                            // Minor version, major version, manufacturer code and device
                            // identifier all go through Convert.ToUInt32 with base 16. A
                            // SelectedValue of "1A" therefore arrives at the builder as 26, and
                            // "FF" as 255.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_MinorVersion_ID)
                                identificationPacket.Add_B0_MinorVersion_ID(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_MajorVersion_ID)
                                identificationPacket.Add_B0_MajorVersion_ID(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B1B2_ManufactureCode_ID)
                            {
                                identificationPacket.Add_B1_B2_ManufactureCode_ID(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                            }
                            // This is the one identification field read in base 10. "1" gives 1,
                            // while hex text such as "A" throws FormatException and ends the build
                            // in the catch.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B3_Bit7_Ext_ID)
                                identificationPacket.Add_B3_Bit7_Ext_ID(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B3_to_B6_BasicDeviceIdentifier_ID)
                            {
                                // The parsed identifier is stored in CommonHelper.BdiValue before
                                // it is added to the packet. It stays there after this call and is
                                // overwritten on the next call that carries this field.
                                CommonHelper.BdiValue = Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16);
                                identificationPacket.Add_B3_to_B6_BasicDeviceIdentifier_ID(CommonHelper.BdiValue);
                            }
                            // The payload is read inside the loop rather than after it, so even a
                            // non-matching last entry triggers a fresh read of everything added so
                            // far. With an empty list the loop never runs and the initial empty
                            // array is returned.
                            payload = identificationPacket.GetIdentificationPayload;
                        }
                        // The reset comes only after the loop's final read, so every field has
                        // been added and read before the builder's data is cleared.
                        identificationPacket.ClearPayloadData();
                        break;
                    // Configuration has two layouts, chosen by the version in QIHelper.CustomVer.
                    case MsgType.Configuration:
                        // Only v1_2 uses ConfigurationPacket. Every other CustomVer value takes
                        // the else branch and ConfigurationPacketV1_3.
                        if (QIHelper.CustomVer == CustomModeVersion.v1_2)
                        {
                            ConfigurationPacket configurationPacket = new ConfigurationPacket();
                            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                            {
                                // MaximumPower, Count, Prop, Zero, WindowSize, WindowOffset,
                                // Depth, Pol and Neg are all converted as decimal text in this
                                // branch. Only the three reserved fields are converted from hex.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_MaximumPower)
                                    configurationPacket.Add_B0_MaximumPower(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                                // All reserved fields carry Field.Undefined_Reserved, so the
                                // FieldDisplayString decides which slot receives the value.
                                // "Reserved (B1:B1)" goes to Add_B1_Reserved, and a reserved field
                                // with any other text is skipped.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B1:B1)")
                                    configurationPacket.Add_B1_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));

                                // Count, Prop and Zero below all feed byte 2 through their own Add
                                // methods. Each is decimal, so "3" arrives as 3.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B2_Count)
                                    configurationPacket.Add_B2_Count(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B2_Prop)
                                    configurationPacket.Add_B2_Prop(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                // The second reserved slot, matched by the exact text "Reserved
                                // (B2-b6:4)", sends its hex value to Add_B2_Reserved rather than
                                // to the byte 1 slot.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B2-b6:4)")
                                    configurationPacket.Add_B2_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));

                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B2_Zero)
                                    configurationPacket.Add_B2_Zero(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                                // WindowSize and WindowOffset are separate fields with separate
                                // Add calls. Each is decimal text, so "4" arrives as 4.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B3_WindowSize)
                                    configurationPacket.Add_B3_WindowSize(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B3_WindowOffset)
                                    configurationPacket.Add_B3_WindowOffset(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                                // The third reserved slot, matched by "Reserved (B4-b3:0)",
                                // targets byte 4 together with the Depth, Pol and Neg fields that
                                // follow.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B4-b3:0)")
                                    configurationPacket.Add_B4_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B4_Depth)
                                    configurationPacket.Add_B4_Depth(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B4_Pol)
                                    configurationPacket.Add_B4_Pol(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B4_Neg)
                                    configurationPacket.Add_B4_Neg(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                                // As in the identification case, the payload is read on every
                                // iteration whether or not the field matched. The returned bytes
                                // hold every field added up to the end of the list.
                                payload = configurationPacket.GetConfigurationPacketPayload;
                            }
                            configurationPacket.ClearPayloadData();
                        }
                        else
                        {
                            // This builder serves every version other than v1_2. It adds B0_00 and
                            // Reference for byte 0, AI, OB and two zero fields for byte 2, and
                            // BufferSize and Dup for byte 4.
                            ConfigurationPacketV1_3 configurationPacket = new ConfigurationPacketV1_3();
                            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                            {
                                // B0_00 and Reference are decimal text. "1" for either arrives as
                                // 1.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_00)
                                    configurationPacket.Add_B0_00(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_Reference)
                                    configurationPacket.Add_B0_Reference(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B1:B1)")
                                    configurationPacket.Add_B1_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));

                                // Two fields share Field.B2_Zero here. "Zero (B2:b7)" goes to
                                // Add_B2_Zero_bit7 and "Zero (B2:b3)" goes to Add_B2_Zero, and a
                                // B2_Zero field with any other display text is dropped.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B2_Zero && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Zero (B2:b7)")
                                    configurationPacket.Add_B2_Zero_bit7(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B2_Zero && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Zero (B2:b3)")
                                    configurationPacket.Add_B2_Zero(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B2_AI)
                                    configurationPacket.Add_B2_AI(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                                // This reserved field, matched by "Reserved (B2:b5)", is converted
                                // in base 10. "10" gives 10, and hex text such as "A" throws.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved (B2:b5)")
                                    configurationPacket.Add_B2_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                                // OB and Count share byte 2 with the zero and reserved fields.
                                // Both are decimal text.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B2_OB)
                                    configurationPacket.Add_B2_OB(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B2_Count)
                                    configurationPacket.Add_B2_Count(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B3_WindowSize)
                                    configurationPacket.Add_B3_WindowSize(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B3_WindowOffset)
                                    configurationPacket.Add_B3_WindowOffset(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                                // Neg, Pol, Depth, BufferSize and Dup all target byte 4. Each is
                                // decimal and matched only by id, so their order in the list
                                // decides the order of the Add calls.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B4_Neg)
                                    configurationPacket.Add_B4_Neg(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B4_Pol)
                                    configurationPacket.Add_B4_Pol(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B4_Depth)
                                    configurationPacket.Add_B4_Depth(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B4_BufferSize)
                                    configurationPacket.Add_B4_BufferSize(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B4_Dup)
                                    configurationPacket.Add_B4_Dup(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                // The payload is read at the end of every iteration, as in the
                                // v1_2 branch, and returned after the loop.
                                payload = configurationPacket.GetConfigurationPacketPayload;
                            }
                            configurationPacket.ClearPayloadData();

                        }
                        break;

                    // The 24-bit received power packet comes in two field layouts, chosen by
                    // version.
                    case MsgType._24_bit_Received_Power:
                        // The builder is created before the version test, so the single
                        // ClearPayloadData call after both loops applies whichever branch ran.
                        _24bitReceivedPowerPacket _24bitReceivedPowerPacket = new _24bitReceivedPowerPacket();
                        // v1_2 identifies the power field as
                        // Field.B1_B2_EstimatedReceivedPowerValue.
                        if (QIHelper.CustomVer == CustomModeVersion.v1_2)
                        {
                            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                            {
                                // Mode comes from SelectedComboBoxEntryIndex, the position of the
                                // chosen entry held as text, not from SelectedValue. An index of
                                // "2" sends mode 2.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_Mode)
                                {
                                    _24bitReceivedPowerPacket.Add_B0_Mode(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));
                                }
                                // Any field with Field.Undefined_Reserved is taken as the byte 0
                                // reserved bits, with no display-string check. It is parsed as
                                // hex, so "3" gives 3 and "F" gives 15.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved)
                                    _24bitReceivedPowerPacket.Add_B0_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));

                                // The estimated power is decimal text, so "500" arrives as 500.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B1_B2_EstimatedReceivedPowerValue)
                                    _24bitReceivedPowerPacket.Add_B1_B2_EstimatedReceivedPowerValue(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                                payload = _24bitReceivedPowerPacket.GetReceivedPowerPayload;
                            }
                        }
                        else if (QIHelper.CustomVer == CustomModeVersion.V_1_3 || QIHelper.CustomVer == CustomModeVersion.h1_5 || QIHelper.CustomVer == CustomModeVersion.v1_4)
                        {
                            // Only V_1_3, h1_5 and v1_4 reach this loop. Any other version, v2 for
                            // example, runs neither loop and returns the empty array.
                            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_Mode)
                                {
                                    _24bitReceivedPowerPacket.Add_B0_Mode(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));
                                }
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved)
                                    _24bitReceivedPowerPacket.Add_B0_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));

                                // The field id differs from the v1_2 branch
                                // (_1_3_B0_B2_EstimatedReceivedPowerValue), but it reaches the
                                // same Add method with the same decimal parse.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field._1_3_B0_B2_EstimatedReceivedPowerValue)
                                    _24bitReceivedPowerPacket.Add_B1_B2_EstimatedReceivedPowerValue(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));

                                payload = _24bitReceivedPowerPacket.GetReceivedPowerPayload;
                            }
                        }

                        _24bitReceivedPowerPacket.ClearPayloadData();
                        break;

                    // The 8-bit received power packet takes a single decimal field.
                    case MsgType._8_bit_Received_Power:
                        _8BitReceivedPowerPacket _8BitReceivedPowerPacket = new _8BitReceivedPowerPacket();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                        {
                            // The payload is read only when this field matches. A list without it
                            // returns the empty array, and several such fields each make their own
                            // Add call.
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_EstimatedReceivedPowerValue)
                            {
                                _8BitReceivedPowerPacket.Add_B0_EstimatedReceivedPowerValue(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                payload = _8BitReceivedPowerPacket.GetReceivedPowerPayload;
                            }
                        }
                        _8BitReceivedPowerPacket.ClearPayloadData();
                        break;

                    // The charge status packet takes a single decimal field.
                    case MsgType.Charge_Status:
                        ChargeStatusPacket chargeStatusPacket = new ChargeStatusPacket();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_ChargeStatusValue)
                            {
                                // "100" arrives as 100. Blank text throws FormatException, and the
                                // catch returns the empty array.
                                chargeStatusPacket.Add_B0_ChargeStatusValue(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                payload = chargeStatusPacket.GetChargeStatusPayload;
                            }
                        }
                        chargeStatusPacket.ClearPayloadData();
                        break;

                    // The control error packet takes one value and is the only case here with a
                    // signed 32-bit field.
                    case MsgType.Control_Error:
                        ControlErrorPacket controlErrorPacket = new ControlErrorPacket();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_ControlErrorValue)
                            {
                                // Blank text is skipped rather than converted, so a field left
                                // empty keeps the payload empty instead of throwing.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    // Convert.ToInt32 accepts a sign, so "-5" arrives at the
                                    // builder as -5 and "12" as 12.
                                    controlErrorPacket.Add_B0_ControlErrorValue(Convert.ToInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = controlErrorPacket.GetControlErrorPacketPayload;
                                }
                            }
                        }

                        controlErrorPacket.ClearPayloadData();
                        break;

                    // The end power transfer code comes from the combo position, not from typed
                    // text.
                    case MsgType.End_Power_Transfer:
                        EndPowerTransferPacket endPowerTransferPacket = new EndPowerTransferPacket();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_EndPowerTransferCode)
                            {
                                // The chosen entry's position becomes the code. An index of "3"
                                // sends 3, so the order of entries in the combo decides the byte
                                // value.
                                endPowerTransferPacket.Add_B0_EndPowerTransferCode(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));
                                payload = endPowerTransferPacket.GetEndPowerTransferPacketPayload;
                            }
                        }
                        endPowerTransferPacket.ClearPayloadData();
                        break;

                    // Extended identification takes one hex identifier and a version flag.
                    case MsgType.Extended_Identification:
                        ExtendedIdentificationPacket extendedIdentificationPacket = new ExtendedIdentificationPacket();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_ExtenderDeviceIdentifier)
                            {
                                // The identifier is parsed as a 64-bit hex value, so it can exceed
                                // the UInt32 range used elsewhere. The second argument is true
                                // only when CustomVer is exactly V_1_3, so h1_5, v1_4 and all
                                // other versions pass false.
                                extendedIdentificationPacket.Add_ExtenderDeviceIdentifier(Convert.ToInt64(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16), (QIHelper.CustomVer == CustomModeVersion.V_1_3) ? true : false);
                                payload = extendedIdentificationPacket.GetExtendedIdentificationPacketPayload;
                            }
                        }
                        extendedIdentificationPacket.ClearPayloadData();
                        break;

                    // The signal strength packet takes one decimal value. A blank field is
                    // skipped, as in the control error case.
                    case MsgType.Signal_Strength:
                        SignalStrengthPacket signalStrengthPacket = new SignalStrengthPacket();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_SigalStrengthValue)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue != "")
                                {
                                    // "200" arrives as 200. Non-numeric text throws
                                    // FormatException, and the catch returns the empty array.
                                    signalStrengthPacket.Add_B0_SigalStrengthValue(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = signalStrengthPacket.GetSignalStrengthPacketPayload;
                                }
                            }
                        }
                        signalStrengthPacket.ClearPayloadData();
                        break;

                    // The FOD status packet uses the v1_2 field ids or the _1_4_ ids. The same
                    // three Add methods serve both.
                    case MsgType.FOD_Status:
                        FOD_StatusPacket fOD_StatusPacket = new FOD_StatusPacket();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                        {
                            // The version is tested for each field inside the loop rather than
                            // once. CustomVer is not changed here, so every field in one call
                            // takes the same side.
                            if (QIHelper.CustomVer == CustomModeVersion.v1_2)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_Type)
                                {
                                    // The type comes from the combo position. "1" sends 1.
                                    fOD_StatusPacket.Add_B0_Type(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));
                                    // Here the payload is read only after a matched field, so a
                                    // list with none of the three ids returns the empty array.
                                    payload = fOD_StatusPacket.GetFOD_StatusPacketPayload;
                                }

                                // Every Undefined_Reserved field counts as the byte 0 reserved
                                // bits, parsed as hex, with no display-string check.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved)
                                {
                                    fOD_StatusPacket.Add_B0_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                    payload = fOD_StatusPacket.GetFOD_StatusPacketPayload;
                                }

                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B1_FODSupportData)
                                {
                                    // Support data is decimal text. "7" arrives as 7.
                                    fOD_StatusPacket.Add_B1_FODSupportData(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = fOD_StatusPacket.GetFOD_StatusPacketPayload;
                                }
                            }
                            else
                            {
                                // For versions other than v1_2, the type is matched through
                                // _1_4_B0_PTx_TypeApplication but still sent from the combo
                                // position through Add_B0_Type.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field._1_4_B0_PTx_TypeApplication)
                                {
                                    fOD_StatusPacket.Add_B0_Type(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));
                                    payload = fOD_StatusPacket.GetFOD_StatusPacketPayload;
                                }

                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved)
                                {
                                    fOD_StatusPacket.Add_B0_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                    payload = fOD_StatusPacket.GetFOD_StatusPacketPayload;
                                }

                                // The _1_4_ support-data id goes to the same
                                // Add_B1_FODSupportData, again as decimal text.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field._1_4_B1_FOD_SupportData)
                                {
                                    fOD_StatusPacket.Add_B1_FODSupportData(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                    payload = fOD_StatusPacket.GetFOD_StatusPacketPayload;
                                }
                            }
                        }
                        fOD_StatusPacket.ClearPayloadData();
                        break;

                    // The general request packet carries one hex value.
                    case MsgType.General_Request:
                        GeneralRequestPacket generalRequestPacket = new GeneralRequestPacket();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_RequestPowerTransmitterDataPacket)
                            {
                                // The requested packet value is hex, so "31" arrives as 49 and "A"
                                // as 10.
                                generalRequestPacket.Add_B0_RequestPowerTransmitterDataPacket(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                payload = generalRequestPacket.GetGeneralRequestPacketPayload;
                            }
                        }
                        generalRequestPacket.ClearPayloadData();
                        break;

                    // Both WPID response types share one builder and one field layout.
                    case MsgType.WPID_RetrieveResponse:
                    case MsgType.WPID_StoreCommandResponse:
                        WirelessPowerIDPackets wirelessPowerIDPackets = new WirelessPowerIDPackets();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_B2_WPID)
                            {
                                // The WPID is converted from hex, while the CRC below is converted
                                // from decimal text. "1A2B" therefore arrives as 6699, and a CRC
                                // of "1A2B" would throw.
                                wirelessPowerIDPackets.Add_B0_B2_WPID(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                payload = wirelessPowerIDPackets.GetWPIDPayload;
                            }
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B3B4_CRC)
                            {
                                // The CRC field is read separately and its payload read replaces
                                // the previous one, so the returned bytes include both fields when
                                // both are present.
                                wirelessPowerIDPackets.Add_B3_B4_CRC(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                payload = wirelessPowerIDPackets.GetWPIDPayload;
                            }
                        }
                        wirelessPowerIDPackets.ClearPayloadData();
                        break;

                    // The specific request has three layouts. The V_1_3, h1_5, v2, v2_5 and
                    // vZenrelin layout comes first, then v1_4, then v1_2 with the older
                    // SpecificRequestPacket. Any other version leaves the payload empty.
                    case MsgType.Specific_Request:
                        if (QIHelper.CustomVer == CustomModeVersion.V_1_3 || QIHelper.CustomVer == CustomModeVersion.h1_5 || QIHelper.CustomVer == CustomModeVersion.v2 || QIHelper.CustomVer == CustomModeVersion.v2_5 || QIHelper.CustomVer == CustomModeVersion.vZenrelin)
                        {
                            // str keeps the combo text of the request field across iterations, and
                            // every later field is routed by that text. The request field must
                            // therefore come before its parameter fields, because fields seen
                            // earlier meet an empty str and fall to the last else branch.
                            string str = string.Empty;
                            // This becomes true when the request index is 0. It is read only in
                            // the final generic-parameter branch, where it decides what a blank
                            // parameter does.
                            bool blnRequest_EndNegop = false;
                            SpecificRequestV1_3 specificRequestPacket = new SpecificRequestV1_3();
                            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                            {
                                // Only the field with Field.B0_Request_v1_3 chooses the request
                                // byte. It also passes through the str checks below in the same
                                // iteration, but its id matches none of them.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_Request_v1_3)
                                {
                                    string strOptionVal = String.Empty;
                                    string strReservedOption = String.Empty;
                                    // Index 0 marks the request whose blank parameter is handled
                                    // specially further down.
                                    if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) == 0)
                                        blnRequest_EndNegop = true;
                                    // Entries past index 7 carry their code inside the display
                                    // text, as two characters at positions 14 and 15. Text shorter
                                    // than 16 characters makes Substring throw, and the catch
                                    // returns the last payload read.
                                    if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) > 7)
                                    {
                                        strOptionVal = qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBox.Substring(14, 2);
                                    }
                                    else if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) == 7)
                                    {
                                        // For index 7, the code comes from a separate valid field
                                        // with display text "Reserved(B0-b7:0)", found anywhere in
                                        // the list. When no such field exists, the null result
                                        // still passes the != "" test, and Convert.ToUInt32 of a
                                        // null string gives 0, so request 0 is sent.
                                        QiPacketField result = qiPacketInfo.SelectedPacketsPayLoadList.Find(x => x.isValid == true && x.FieldDisplayString == "Reserved(B0-b7:0)");
                                        strReservedOption = (result != null) ? result.SelectedValue : null;
                                    }

                                    // Three outcomes are possible. An index above 7 with extracted
                                    // text sends the hex-parsed code. An index of exactly 7 with a
                                    // non-empty reserved text sends that text parsed as decimal.
                                    // Anything else sends the combo index itself as the request
                                    // byte.
                                    if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) > 7 && strOptionVal != "")
                                    {
                                        // With "F0" extracted, Convert.ToUInt32 in base 16 gives
                                        // 240, which is passed to Add_B0_Request.
                                        uint uiSpecRequestVal = Convert.ToUInt32(strOptionVal, 16);
                                        specificRequestPacket.Add_B0_Request(uiSpecRequestVal);
                                    }
                                    else if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) == 7 && strReservedOption != "")
                                    {
                                        // The reserved text is decimal here, unlike the hex parse
                                        // of the extracted code. "12" sends 12.
                                        specificRequestPacket.Add_B0_Request(Convert.ToUInt32(strReservedOption));
                                    }
                                    else //Default Options
                                        specificRequestPacket.Add_B0_Request(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));

                                    // The request byte is read into payload right away, so a
                                    // request with no parameter fields still returns bytes. str is
                                    // set only afterwards, ready for the fields that follow.
                                    payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    str = qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBox;
                                }

                                // Each routing test is an exact string comparison with the chosen
                                // combo text. A difference in spacing or brackets sends the field
                                // to the final else branch.
                                if (str == "FSK configuration(0x03)")
                                {
                                    // Only v2 uses the _201 Add methods and the NCycle field.
                                    // V_1_3, h1_5, v2_5 and vZenrelin take the else branch, which
                                    // has no NCycle.
                                    if (QIHelper.CustomVer == CustomModeVersion.v2)
                                    {
                                        // isValid gates every parameter field of this request, so
                                        // an invalid field is skipped even when its id and display
                                        // text match. The reserved value is hex.
                                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved(B1-b7:3)")
                                        {
                                            specificRequestPacket.Add_B1_FSKParam_Reserved_201(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                            payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                        }

                                        // In v2, Ncycles is matched through
                                        // Field.FFSKParam_Ncycles and parsed from SelectedValue as
                                        // decimal. The v1_4 layout below takes it from the combo
                                        // position instead.
                                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.FFSKParam_Ncycles && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                        {
                                            specificRequestPacket.Add_B1_FSKParam_NCycle_201(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                            payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                        }
                                        // Polarity and Depth are decimal text. "1" arrives as 1.
                                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.FSKParam_Pol && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                        {
                                            specificRequestPacket.Add_B1_FSKParam_Pol_201(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                            payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                        }
                                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Depth && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                        {
                                            specificRequestPacket.Add_B1_Depth_201(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                            payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                        }
                                    }
                                    else
                                    {
                                        // The non-v2 FSK layout has the same reserved text and hex
                                        // parse, sent to Add_B1_FSKParam_Reserved.
                                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved(B1-b7:3)")
                                        {
                                            specificRequestPacket.Add_B1_FSKParam_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                            payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                        }

                                        // Polarity and Depth for these versions use the plain Add
                                        // methods, without the _201 suffix, and the same decimal
                                        // parse.
                                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.FSKParam_Pol && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                        {
                                            specificRequestPacket.Add_B1_FSKParam_Pol(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                            payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                        }
                                        if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Depth && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                        {
                                            specificRequestPacket.Add_B1_Depth(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                            payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                        }
                                    }
                                }
                                else if (str == "Guaranteed Load Power(0x01)")
                                {
                                    // Any valid reserved field counts for guaranteed load power,
                                    // with no display-string check, parsed as hex.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        specificRequestPacket.Add_B1_GP_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }

                                    // The requested load power is decimal text. "10" arrives as
                                    // 10.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field._1_3_RequestedLoadPower && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        specificRequestPacket.Add_B1_RequestedLoadPower(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }
                                    // This runs on every iteration while str holds this text, not
                                    // only after an Add. Each pass stores the second byte of the
                                    // current payload in QIHelper.Guaranteedpower_UI, so the last
                                    // field in the list makes the final write.
                                    LordeLix.QIHelper.Guaranteedpower_UI = payload[1];
                                }
                                else if (str == "Recalibration support(0x06)")
                                {
                                    // Recalibration support takes only a reserved value, parsed as
                                    // hex.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        specificRequestPacket.Add_B1_Recalib_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }
                                }
                                else if (str == "Re-ping delay(0x05)")
                                {
                                    // Re-ping delay uses a hex reserved field and a decimal delay
                                    // value.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        specificRequestPacket.Add_B1_RePing_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field._1_3_RePing_delayval && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        // The delay is decimal text. "20" arrives as 20.
                                        specificRequestPacket.Add_B1_Re_ping_Delayval(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }
                                }
                                else if (str == "Reference Power(0x04)")
                                {
                                    // Reference power uses a hex reserved field and a decimal new
                                    // reference value.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        specificRequestPacket.Add_B1_ReferncePow_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }

                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field._1_3_New_RefPower && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        // The new reference power is decimal text. "8" arrives as
                                        // 8.
                                        specificRequestPacket.Add_B1_RefPower_New_RefPower(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }
                                }
                                else if (str == "Power control hold-off (0x07)")
                                {
                                    // Power control hold-off is matched through
                                    // Field.B0_PowerHoldOffControl and parsed as hex into
                                    // Add_B1_PCHParam. Its routing text has a space before the
                                    // bracket, unlike the other texts.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_PowerHoldOffControl && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        specificRequestPacket.Add_B1_PCHParam(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }
                                }
                                else if (str == "Reserved(0x08-0xEF)")
                                {
                                    // For this routing text, a valid Parameter field is passed as
                                    // decimal with no end-negotiation handling.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Parameter && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        specificRequestPacket.Add_B1_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }
                                }
                                else
                                {
                                    // This catch-all branch covers every request text not named
                                    // above, including the index 0 request. It uses
                                    // Field.Parameter.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Parameter && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        // Only after a request index of 0 does a blank parameter
                                        // get special treatment. Other requests convert the text
                                        // directly.
                                        if (blnRequest_EndNegop == true)
                                        {
                                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue == "")
                                            {
                                                // A blank parameter sets
                                                // QIHelper.Is_EndNeg_Autoupdate_Enabled to true and
                                                // sends 0. The flag is a member of QIHelper, so the
                                                // setting stays after this method returns.
                                                LordeLix.QIHelper.Is_EndNeg_Autoupdate_Enabled = true;
                                                // The blank text itself is never converted here,
                                                // because Convert.ToUInt32 of "" would throw
                                                // FormatException.
                                                specificRequestPacket.Add_B1_Parameter(Convert.ToUInt32(0));
                                            }
                                            else
                                            {
                                                // A filled-in parameter clears the flag and sends
                                                // the decimal value. "5" sends 5.
                                                LordeLix.QIHelper.Is_EndNeg_Autoupdate_Enabled = false;
                                                specificRequestPacket.Add_B1_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                            }
                                        }
                                        else
                                            specificRequestPacket.Add_B1_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        // The read after each parameter Add replaces the payload
                                        // taken after the request byte.
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }
                                }
                            }


                        }
                        else if (QIHelper.CustomVer == CustomModeVersion.v1_4)
                        {
                            // The v1_4 layout has the same structure as the one above, with the
                            // index thresholds moved from 7 to 8. It offers "FFSK
                            // configuration(0x07)" where the earlier layout has power control
                            // hold-off, and it has no v2-only FSK methods.
                            string str = string.Empty;
                            bool blnRequest_EndNegop = false;
                            SpecificRequestV1_3 specificRequestPacket = new SpecificRequestV1_3();
                            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_Request_v1_3)
                                {
                                    string strOptionVal = String.Empty;
                                    string strReservedOption = String.Empty;
                                    // Index 0 again marks the request whose blank parameter sets
                                    // the auto-update flag.
                                    if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) == 0)
                                        blnRequest_EndNegop = true;
                                    // Past index 8, the code is taken from positions 14 and 15 of
                                    // the combo text and parsed as hex below. "F0" there sends
                                    // 240.
                                    if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) > 8)
                                    {
                                        strOptionVal = qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBox.Substring(14, 2);
                                    }
                                    else if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) == 8)
                                    {
                                        // Index 8 plays the role that index 7 plays above. With no
                                        // valid "Reserved(B0-b7:0)" field the result is null, and
                                        // null converts to request 0.
                                        QiPacketField result = qiPacketInfo.SelectedPacketsPayLoadList.Find(x => x.isValid == true && x.FieldDisplayString == "Reserved(B0-b7:0)");
                                        strReservedOption = (result != null) ? result.SelectedValue : null;
                                    }

                                    // There are three outcomes, as above: the hex-parsed extracted
                                    // code past index 8, the decimal reserved text at index 8, or
                                    // otherwise the index itself as the request byte.
                                    if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) > 8 && strOptionVal != "")
                                    {
                                        uint uiSpecRequestVal = Convert.ToUInt32(strOptionVal, 16);
                                        specificRequestPacket.Add_B0_Request(uiSpecRequestVal);
                                    }
                                    else if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) == 8 && strReservedOption != "")
                                    {
                                        specificRequestPacket.Add_B0_Request(Convert.ToUInt32(strReservedOption));
                                    }
                                    else //Default Options
                                        specificRequestPacket.Add_B0_Request(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));

                                    // As before, the request byte is read at once and str is
                                    // recorded for the fields that follow.
                                    payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    str = qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBox;
                                }

                                // FSK configuration in v1_4 has no NCycle field, only the hex
                                // reserved bits, polarity and depth.
                                if (str == "FSK configuration(0x03)")
                                {
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved(B1-b7:3)")
                                    {
                                        specificRequestPacket.Add_B1_FSKParam_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }

                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.FSKParam_Pol && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        specificRequestPacket.Add_B1_FSKParam_Pol(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Depth && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        specificRequestPacket.Add_B1_Depth(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }
                                }
                                else if (str == "Guaranteed Load Power(0x01)")
                                {
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        specificRequestPacket.Add_B1_GP_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }

                                    // The requested load power is decimal text. "10" arrives as
                                    // 10.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field._1_3_RequestedLoadPower && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        specificRequestPacket.Add_B1_RequestedLoadPower(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }
                                    // As in the layout above, this writes byte 1 of the current
                                    // payload into QIHelper.Guaranteedpower_UI on every iteration
                                    // while this request is selected.
                                    LordeLix.QIHelper.Guaranteedpower_UI = payload[1];
                                }
                                else if (str == "Recalibration support(0x06)")
                                {
                                    // Recalibration support again takes only a hex reserved value.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        specificRequestPacket.Add_B1_Recalib_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }
                                }
                                else if (str == "Re-ping delay(0x05)")
                                {
                                    // Re-ping delay again uses a hex reserved field and a decimal
                                    // delay.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        specificRequestPacket.Add_B1_RePing_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field._1_3_RePing_delayval && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        specificRequestPacket.Add_B1_Re_ping_Delayval(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }
                                }
                                else if (str == "Reference Power(0x04)")
                                {
                                    // Reference power again uses a hex reserved field and a
                                    // decimal new value.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        specificRequestPacket.Add_B1_ReferncePow_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }

                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field._1_3_New_RefPower && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        specificRequestPacket.Add_B1_RefPower_New_RefPower(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }
                                }
                                else if (str == "FFSK configuration(0x07)")
                                {
                                    // FFSK uses its own reserved text, "Reserved(B1-b7:6)", parsed
                                    // as hex through Add_B1_FFSKParam_Reserved.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid && qiPacketInfo.SelectedPacketsPayLoadList[i].FieldDisplayString == "Reserved(B1-b7:6)")
                                    {
                                        specificRequestPacket.Add_B1_FFSKParam_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }

                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.FFSKParam_Ncycles && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        // In v1_4, Ncycles is the combo position rather than typed
                                        // text. An index of "2" sends 2.
                                        specificRequestPacket.Add_B1_FFSKParam_Ncycles(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }

                                    // FFSK reuses the FSK polarity and depth Add methods, with
                                    // decimal text.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.FSKParam_Pol && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        specificRequestPacket.Add_B1_FSKParam_Pol(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Depth && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        specificRequestPacket.Add_B1_Depth(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }
                                }
                                else if (str == "Reserved(0x08-0xEF)")
                                {
                                    // A valid Parameter field under the reserved request range is
                                    // sent as decimal, with no end-negotiation handling.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Parameter && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        specificRequestPacket.Add_B1_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }
                                }
                                else
                                {
                                    // The generic branch follows the same end-negotiation rule as
                                    // the first layout.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Parameter && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        if (blnRequest_EndNegop == true)
                                        {
                                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue == "")
                                            {
                                                LordeLix.QIHelper.Is_EndNeg_Autoupdate_Enabled = true;
                                                // A blank parameter after request index 0 sets the
                                                // flag and sends 0, without converting the blank
                                                // text.
                                                specificRequestPacket.Add_B1_Parameter(Convert.ToUInt32(0));
                                            }
                                            else
                                            {
                                                LordeLix.QIHelper.Is_EndNeg_Autoupdate_Enabled = false;
                                                specificRequestPacket.Add_B1_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                            }
                                        }
                                        else
                                            specificRequestPacket.Add_B1_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        // The read after the parameter Add is the last one for
                                        // that field.
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }
                                }
                            }


                        }
                        else if (QIHelper.CustomVer == CustomModeVersion.v1_2)
                        {
                            // The v1_2 layout uses SpecificRequestPacket, matches the request
                            // through Field.B0_Request, and uses Field.B1_Parameter for the
                            // generic parameter.
                            SpecificRequestPacket specificRequestPacket = new SpecificRequestPacket();
                            string str = string.Empty;
                            // This is set when the request index is 0 and is used in the generic
                            // branch at the end of the loop.
                            bool blnRequest_EndNegop = false;
                            for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                            {
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_Request)
                                {
                                    string strReservedOption = String.Empty;
                                    if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) == 0)
                                        blnRequest_EndNegop = true;
                                    // Index 6 takes two characters at positions 11 and 12 of the
                                    // combo text, and higher indices take positions 14 and 15.
                                    // Both are parsed as hex below, so "3C" gives 60.
                                    if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) == 6)
                                    {
                                        strReservedOption = qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBox.Substring(11, 2);
                                    }
                                    else if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) > 6)
                                    {
                                        strReservedOption = qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBox.Substring(14, 2);
                                    }
                                    // The >= 6 test covers both substring cases. When the
                                    // extracted text is empty, the index itself is sent instead.
                                    if (Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex) >= 6 && strReservedOption != "")
                                    {
                                        uint uiSpecRequestVal = Convert.ToUInt32(strReservedOption, 16);
                                        specificRequestPacket.Add_B0_Request(uiSpecRequestVal);
                                    }
                                    else
                                        specificRequestPacket.Add_B0_Request(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex));
                                    // The request byte is read at once, and str then steers the
                                    // remaining fields.
                                    payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    str = qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBox;
                                }
                                // The three named requests share one block. Fields are told apart
                                // by id, and the shared Undefined_Reserved id is told apart by
                                // str.
                                if (((str == "FSK parameters(0x03)") || (str == "Maximum Power(0x04)") || (str == "Guaranteed Power(0x01)")))
                                {
                                    // The guaranteed power value, polarity, depth and maximum
                                    // power are checked only by id and isValid. Each is therefore
                                    // taken under any of the three texts and parsed as decimal.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B1_GuranteedPowerValue && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        specificRequestPacket.Add_B1_GuranteedPowerValue(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }

                                    // Here Guaranteedpower_UI is written only when the guaranteed
                                    // power reserved field is added, from byte 1 of the payload
                                    // read right after that Add.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid && str == "Guaranteed Power(0x01)")
                                    {
                                        specificRequestPacket.Add_B1_GP_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                        LordeLix.QIHelper.Guaranteedpower_UI = payload[1];
                                    }

                                    // This layout matches polarity through
                                    // Field.FSKParam_Polarity, not the FSKParam_Pol id used by the
                                    // later layouts.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.FSKParam_Polarity && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        specificRequestPacket.Add_B1_FSKParam_Polarity(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }

                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Depth && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        specificRequestPacket.Add_B1_Depth(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }

                                    // The FSK reserved bits are taken only while str is the FSK
                                    // text, and parsed as hex.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid && str == "FSK parameters(0x03)")
                                    {
                                        specificRequestPacket.Add_B1_FSKParam_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }

                                    // Maximum power is decimal text. "25" arrives as 25.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.MaximumPower && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        specificRequestPacket.Add_B1_MaximumPower(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }

                                    // The maximum power reserved bits are taken only while str is
                                    // the maximum power text, and parsed as hex.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid && str == "Maximum Power(0x04)")
                                    {
                                        specificRequestPacket.Add_B1_MP_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }
                                }

                                else
                                {
                                    // The generic parameter here is Field.B1_Parameter. The
                                    // end-negotiation rule matches the later layouts: blank after
                                    // index 0 sets the flag and sends 0, and filled text clears it
                                    // and sends the decimal value.
                                    if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B1_Parameter && qiPacketInfo.SelectedPacketsPayLoadList[i].isValid)
                                    {
                                        if (blnRequest_EndNegop == true)
                                        {
                                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue == "")
                                            {
                                                LordeLix.QIHelper.Is_EndNeg_Autoupdate_Enabled = true;
                                                specificRequestPacket.Add_B1_Parameter(0);
                                            }
                                            else
                                            {
                                                LordeLix.QIHelper.Is_EndNeg_Autoupdate_Enabled = false;
                                                specificRequestPacket.Add_B1_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                            }
                                        }
                                        else
                                            specificRequestPacket.Add_B1_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                        payload = specificRequestPacket.GetSpecificRequestPacketPayload;
                                    }
                                }
                            }
                            // The builder is reset once the whole list has been walked and read.
                            specificRequestPacket.ClearPayloadData();
                        }
                        break;

                    // The power control hold-off packet takes one decimal time value.
                    case MsgType.Power_Control_Hold_off:
                        PowerControlHoldOffPacket powerControlHoldOffPacket = new PowerControlHoldOffPacket();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_PowerControlHoldOffTime)
                            {
                                // "5" arrives as 5. Blank text throws, and the catch returns the
                                // empty array.
                                powerControlHoldOffPacket.Add_B0_PowerControlHoldOffTime(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                payload = powerControlHoldOffPacket.GetPowerControlHoldOffPacketPayload;
                            }
                        }
                        powerControlHoldOffPacket.ClearPayloadData();
                        break;

                    // The renegotiate packet carries only reserved bits.
                    case MsgType.Renegotiate:
                        RenegotiatePacket renegotiatePacket = new RenegotiatePacket();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.Undefined_Reserved)
                            {
                                // Every Undefined_Reserved field goes to the byte 0 reserved bits
                                // as hex, with no display-string check. Each match makes its own
                                // Add call and its own read.
                                renegotiatePacket.Add_B0_Reserved(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                payload = renegotiatePacket.GetRenegotiatePacketPayload;
                            }
                        }
                        renegotiatePacket.ClearPayloadData();
                        break;

                    case MsgType.Proprietary24:
                    case MsgType.Proprietary25:
                    case MsgType.Proprietary40:
                    case MsgType.Proprietary41:
                    case MsgType.Proprietary56:
                    case MsgType.Proprietary72:
                    case MsgType.Proprietary88:
                    case MsgType.Proprietary104:
                    case MsgType.Proprietary120:
                    case MsgType.Proprietary132:
                    case MsgType.Proprietary164:
                    case MsgType.Proprietary196:
                    case MsgType.Proprietary226:
                        // The whole field list is passed on, but the message type is not, so all
                        // these proprietary types go through one conversion.
                        payload = GetProprietaryPayload(qiPacketInfo.SelectedPacketsPayLoadList);
                        break;
                    case MsgType.Reserved228:
                    case MsgType.Reserved229:
                    case MsgType.Reserved230:
                    case MsgType.Reserved231:
                    case MsgType.Reserved232:
                    case MsgType.Reserved26:
                    case MsgType.Reserved27:
                    case MsgType.Reserved28:
                    case MsgType.Reserved29:
                    case MsgType.Reserved30:
                    case MsgType.Reserved31:
                        // Reserved types pass the message type as well as the list, so
                        // GetReservedPayload can tell them apart.
                        payload = GetReservedPayload(qiPacketInfo.msgType, qiPacketInfo.SelectedPacketsPayLoadList);
                        break;

                    // The data stream response takes one combo choice and turns it into a fixed
                    // bit pattern.
                    case MsgType.Data_Stream_Response:
                        PacketModuleLib.DataStreamResponse dataStreamResponseData = new PacketModuleLib.DataStreamResponse();

                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_Type_DSR)
                            {
                                byte bytebit = 0;

                                // The combo position is compared as text with "1", "2" and "3".
                                // Any other value, including "0" or null, leaves bytebit at 0.
                                if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex == "1")
                                    bytebit = 0b00110011;
                                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex == "2")
                                    bytebit = 0b01010101;
                                else if (qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedComboBoxEntryIndex == "3")
                                    bytebit = 0b11111111;

                                // Widening the byte to UInt32 cannot fail. The builder receives
                                // one of the three patterns, or 0.
                                dataStreamResponseData.Add_B0_Type(Convert.ToUInt32(bytebit));
                                payload = dataStreamResponseData.GetDataStreamResponsePayload;
                            }
                        }
                        dataStreamResponseData.ClearPayloadData();
                        break;
                    // These auxiliary transport types take the count they need from the message
                    // type's enum description.
                    case MsgType.AuxiliaryDataTransport23:
                    case MsgType.AuxiliaryDataTransport22:
                    case MsgType.AuxiliaryDataTransport39:
                    case MsgType.AuxiliaryDataTransport38:
                    case MsgType.AuxiliaryDataTransport55:
                    case MsgType.AuxiliaryDataTransport54:
                    case MsgType.AuxiliaryDataTransport71:
                    case MsgType.AuxiliaryDataTransport70:
                    case MsgType.AuxiliaryDataTransport87:
                    case MsgType.AuxiliaryDataTransport86:
                    case MsgType.AuxiliaryDataTransport103:
                    case MsgType.AuxiliaryDataTransport102:
                    case MsgType.AuxiliaryDataTransport119:
                    case MsgType.AuxiliaryDataTransport118:
                        // The description is read with the flag true, and its character at
                        // position 4 is taken below as a count.
                        string strVenSpecific = AppFrameWork.EnumHelper.GetEnumDescription(qiPacketInfo.msgType, true);
                        // Substring(4, 1) yields one character, so a "3" there becomes the count
                        // 3. A description shorter than five characters throws here, before any
                        // field is read, and the empty array is returned.
                        var strNoofPayload = strVenSpecific.Substring(4, 1);
                        AuxiliaryDataTransport auxiliaryDataTransport = new AuxiliaryDataTransport();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_PayloadData)
                            {
                                // The data value is decimal Int64 text, passed with the count. A
                                // count character that is not a digit makes Convert.ToInt32 throw,
                                // but only once a matching field is reached.
                                auxiliaryDataTransport.Add_Datalist(Convert.ToInt64(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue), Convert.ToInt32(strNoofPayload));
                                payload = auxiliaryDataTransport.GetAuxiliaryDataTransportPayload;
                            }
                        }
                        auxiliaryDataTransport.ClearPayloadData();
                        break;

                    // These auxiliary types build the payload directly, with no builder.
                    case MsgType.AuxiliaryDataTransport166:
                    case MsgType.AuxiliaryDataTransport167:
                    case MsgType.AuxiliaryDataTransport252:
                    case MsgType.AuxiliaryDataTransport253:
                        // The description is fetched and cut as in the cases above. A description
                        // shorter than five characters throws before the array is created, so the
                        // empty array is returned.
                        string strVenSpecificPV = AppFrameWork.EnumHelper.GetEnumDescription(qiPacketInfo.msgType, true);
                        var strNoofPayloadPV = strVenSpecificPV.Substring(4, 1);

                        // The array holds one byte per list entry, so entries that are not
                        // B0_PayloadData leave 0 at their own positions. An empty list gives an
                        // empty array.
                        payload = new byte[qiPacketInfo.SelectedPacketsPayLoadList.Count];
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_PayloadData)
                            {
                                // Each value is hex, so "FF" gives 255. The cast to byte keeps
                                // only the low 8 bits in the default unchecked context, so "1FF"
                                // also gives 255. If a later value fails to parse, the catch
                                // returns this partly filled array.
                                payload[i] = (byte)Convert.ToInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16);
                            }
                        }
                        break;

                    // Auxiliary data control combines a hex request with a decimal parameter in
                    // one builder.
                    case MsgType.Auxiliary_Data_Control:
                        AuxiliaryDataControl auxiliaryDataControl = new AuxiliaryDataControl();
                        for (int i = 0; i < qiPacketInfo.SelectedPacketsPayLoadList.Count; i++)
                        {
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_Request)
                            {

                                // The request is hex, so "1A" arrives as 26, while the parameter
                                // below is decimal text.
                                auxiliaryDataControl.Add_B0_Request(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue, 16));
                                payload = auxiliaryDataControl.GetAuxiliaryDataControlPayload;
                            }
                            if (qiPacketInfo.SelectedPacketsPayLoadList[i].FieldEnumName == (int)Field.B0_B1_Parameter)
                            {
                                // "300" arrives as 300. Each of the two fields makes its own read,
                                // so the returned bytes include both when both are present.
                                auxiliaryDataControl.Add_B0_B1_Parameter(Convert.ToUInt32(qiPacketInfo.SelectedPacketsPayLoadList[i].SelectedValue));
                                payload = auxiliaryDataControl.GetAuxiliaryDataControlPayload;
                            }
                        }
                        auxiliaryDataControl.ClearPayloadData();
                        break;

                    // Any message type not listed falls through and returns the empty array.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // The full exception text is written as an Error entry and nothing is rethrown.
                // The caller receives bytes either way, possibly empty or partly built.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ex.ToString());
            }
            // The caller receives the payload from the last read, the directly filled array, or
            // the initial empty array.
            return payload;
        }
        #endregion
    }
}
