/*
 * Builds the editable payload field descriptors for one packet type and returns them as a new list
 * of QiPacketField entries. Each entry carries a label that names its byte and bit position, an
 * input kind, an allowed range, default and preselected values, a packet name and an element
 * index. Which fields appear, and their starting values, depend on global state read from
 * LordeLix.QIHelper: the custom mode version, whether MPP custom mode is on, the selected coil
 * type, and certification and app mode. The Freq string also affects a few fields. Some
 * preselected values come from GetPLAP_alpha_params, GetDatafromDict and IsEPPCoilSupported, and
 * the list order is the order of the Add calls.
 */
using System;
using System.Collections.Generic;
using LordeLix;
 using QiDataResultsModel.Models;
namespace QiDataModelTPR.Helpers
{
    public partial class HelperMethods_TPR
    {
        /// <summary>
        /// Tests msg against a run of independent if blocks, each checking a different MsgType
        /// member, and each block appends its own fields to one list. The last group of packet
        /// types is reached only while QIHelper.IsMPPCustomMode() is true. Freq defaults to the
        /// empty string, which matches none of the "360", "128" or "128reset" checks. For example,
        /// a Configuration call in MPP custom mode with no Freq preselects Polarity 1, and a
        /// hold-off packet preselects 20.
        /// </summary>
        public List<QiPacketField> UpdatePayloadData(AppFrameWork.MsgType msg,string Freq="", Dictionary<AppFrameWork.CoefficientData_TPR25W, string> coefficients = null)
        {
            // A new list is built on every call, so callers can change the returned descriptors
            // without affecting later calls. If no block below matches msg, this list comes back
            // empty.
            List<QiPacketField> payloadfieldsToadd = new List<QiPacketField>();
            // One descriptor covers the whole single-byte value (B0 bits 7..0), so the range is
            // 0..255. Default and selected values are empty strings, so no number is preset and
            // the user must enter one.
            if (msg == AppFrameWork.MsgType.Signal_Strength)
            {
                QiPacketField v1 = new QiPacketField();
                v1.FieldName = "Signal_Strength_value";
                v1.FieldDisplayString = "Signal Strength Value (B0-b7:0)";
                v1.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                v1.DefaultValue = "";
                v1.Units = "";
                v1.MinValue = "0";
                v1.MaxValue = "255";
                v1.Multipliers = "";
                v1.ComboBoxEntries = new List<string>();
                // The popup enum is cast to int because FieldEnumName is stored as an integer.
                // Text-input fields in this method mostly use TextInputPopupNames, but some, such
                // as major version and OB, use ComboBoxFieldEnumName instead.
                v1.FieldEnumName = (Int32)TextInputPopupNames.QI_Signal_Strength_Value;
                v1.ElementId = 0;
                v1.SelectedValue = "";
                v1.PacketName = "Signal Strength (0x01)";
                v1.FieldLength = 0;
                v1.SelectedComboBox = "";
                payloadfieldsToadd.Add(v1);

            }
            // Major version, minor version, manufacturer code and Ext are always added. Basic
            // Device Identifier is added for the listed versions, Random Identifier in MPP custom
            // mode, and neither otherwise. Reserved is added only in MPP custom mode. ElementId
            // runs 0 to 5 in the same order the fields are appended.
            if (msg == AppFrameWork.MsgType.IdentificationInfo)
            {
                QiPacketField major_version = new QiPacketField();
                QiPacketField minor_version = new QiPacketField();
                QiPacketField MFG_Code = new QiPacketField();
                QiPacketField Ext = new QiPacketField();
                QiPacketField BDID = new QiPacketField();
                QiPacketField Reserved = new QiPacketField();

                // Major version is labelled as the high nibble of byte 0 (b7:4), which is why the
                // range is 0..15. The minor version below takes the low nibble of the same byte.
                major_version.FieldEnumName = (Int32)ComboBoxFieldEnumName.MajorVersionBits7_4;
                major_version.FieldName = "Major Version";
                major_version.FieldDisplayString = "Major Version(B0-b7:4)";
                major_version.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                major_version.Units = "hex";
                major_version.MinValue = "0";
                major_version.MaxValue = "15";
                major_version.Multipliers = "";
                major_version.ComboBoxEntries = new List<string>();
                major_version.ElementId = 0;
                major_version.SelectedComboBox = "";
                major_version.PacketName = "Identification Packet (0x71)";
                // Default and selected values are kept equal. The version is 2 for MPP custom
                // mode, MPPCustomv4P0_1, MPPCustomv4P0_4 or WPCCert_v1p4, and 1 for every other
                // mode. For example, MPPCustomv3P0_2 gives major 1, while MPPCustomv4P0_4 gives
                // major 2.
                if (LordeLix.QIHelper.IsMPPCustomMode() ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv4P0_1 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv4P0_4 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.WPCCert_v1p4)
                {
                    major_version.DefaultValue = "2";
                    major_version.SelectedValue = "2";
                }
                else
                {
                    major_version.DefaultValue = "1";
                    major_version.SelectedValue = "1";
                }
                // FieldLength is 5 under MPP custom mode and 4 otherwise. The same test is
                // repeated for minor version and manufacturer code, so these identification fields
                // share one length. Ext is the exception: its length is keyed on MFC6113 instead.
                if (LordeLix.QIHelper.IsMPPCustomMode())
                    major_version.FieldLength = 5;
                else
                    major_version.FieldLength = 4;
                payloadfieldsToadd.Add(major_version);

                // Minor version occupies the low nibble of byte 0 (b3:0), giving 0..15. It is
                // configured right after major version, so the two values together describe one
                // byte.
                minor_version.FieldEnumName = (Int32)ComboBoxFieldEnumName.MinorVersionBits3_0;
                minor_version.FieldName = "Minor Version";
                minor_version.FieldDisplayString = "Minor Version(B0-b3:0)";
                minor_version.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                minor_version.Units = "hex";
                minor_version.MinValue = "0";
                minor_version.MaxValue = "15";
                minor_version.Multipliers = "";
                minor_version.ComboBoxEntries = new List<string>();
                minor_version.ElementId = 1;
                minor_version.PacketName = "Identification Packet (0x71)";
                if (LordeLix.QIHelper.IsMPPCustomMode())
                    minor_version.FieldLength = 5;
                else
                    minor_version.FieldLength = 4;
                minor_version.SelectedComboBox = "";


                // The first matching branch sets the minor version. MPPCustomv3P0_2,
                // MPPCustomv3P0_6 and WPCCert_v1p2 give 3. MPPCustomv3P0_1_A2 depends on the coil
                // type. MPPCustomv4P0_1, WPCCert_v1p4 and MPP custom mode go through the
                // certification checks. MPPCustomv4P0_4 gives 1. Any other mode leaves
                // SelectedValue and DefaultValue unassigned by this method.
                if (LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_2 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_6 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.WPCCert_v1p2)
                {
                    minor_version.SelectedValue = "3";
                    minor_version.DefaultValue = "3";
                }
                else if (LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_1_A2)
                {
                    // Under MPPCustomv3P0_1_A2 the minor version follows the firmware coil type.
                    // The A-series coils listed here and the certification BAMS profile give 0,
                    // CoilA6 and CoilJ1 give 1, and the W-series group gives 2. A coil type in
                    // none of these lists leaves the minor version unassigned.
                    if (LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilA1 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilA2 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilA3 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilA4 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilA5L ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilA11 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilA17 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.WPC12_CoilProfileForCertBAMS)
                    {
                        minor_version.SelectedValue = "0";
                        minor_version.DefaultValue = "0";
                    }
                    else if (LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilA6
                      || LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilJ1)
                    {
                        minor_version.SelectedValue = "1";
                        minor_version.DefaultValue = "1";
                    }
                    else if (LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilW6
                            || LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilW12
                            || LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilJ1W6
                            || LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilW15
                            || LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.W35W15
                            || LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.W35W15_NXp
                            || LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilW4)
                    {
                        minor_version.SelectedValue = "2";
                        minor_version.DefaultValue = "2";
                    }
                }
                else if (LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv4P0_1 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.WPCCert_v1p4 ||
                     LordeLix.QIHelper.IsMPPCustomMode())
                {
                    // The certification check runs before the MPP custom mode check, so a run in
                    // CertificationMode_980WPC_TPR_CEM_BPP gets minor 3 even when MPP custom mode
                    // is also on. Otherwise, MPP custom mode gets 2.
                    if (LordeLix.QIHelper.CustomVerCertitification == AppFrameWork.QIAppMode.CertificationMode_980WPC_TPR_CEM_BPP)
                    {
                        minor_version.SelectedValue = "3";
                        minor_version.DefaultValue = "3";
                    }
                    else if (LordeLix.QIHelper.IsMPPCustomMode())
                    {
                        minor_version.SelectedValue = "2";
                        minor_version.DefaultValue = "2";
                    }
                    else if (LordeLix.QIHelper._dutProfile == AppFrameWork.DutProfile.wpcHC2 && LordeLix.QIHelper.QIAppmode == AppFrameWork.QIAppMode.CertificationMode_TRXPartial_BPP_TPRwith_Wv1p3)
                    {
                        // Both conditions must hold: the DUT profile must be wpcHC2 and the app
                        // mode must be CertificationMode_TRXPartial_BPP_TPRwith_Wv1p3. A wpcHC2
                        // profile in any other app mode falls through to 0.
                        minor_version.SelectedValue = "1";
                        minor_version.DefaultValue = "1";
                    }
                    else
                    {
                        // Fallback for MPPCustomv4P0_1 and WPCCert_v1p4 outside the cases above.
                        // Combined with the major-version rule, these modes send major 2 with
                        // minor 0.
                        minor_version.SelectedValue = "0";
                        minor_version.DefaultValue = "0";
                    }
                }
                else if (LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv4P0_4
                    || LordeLix.QIHelper.IsMPPCustomMode())
                {
                    // MPPCustomv4P0_4 lands here. With the major-version rule above, it sends
                    // major 2 and minor 1.
                    minor_version.SelectedValue = "1";
                    minor_version.DefaultValue = "1";
                }
                // Minor version is appended even when no branch above set its values. The list
                // always keeps major then minor at positions 0 and 1 of the identification fields.
                payloadfieldsToadd.Add(minor_version);


                MFG_Code.FieldName = "Manufacturer Code";
                MFG_Code.FieldDisplayString = "Manufacturer Code(B1-B2)";
                MFG_Code.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                // The "010E" default is set only for the listed versions or MPP custom mode. In
                // other modes the manufacturer code has no default or selected value from this
                // method. The range 0..65535 matches the two bytes B1-B2 named in the label.
                if (LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_1_A2 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_2 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_6 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv4P0_1 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv4P0_4 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.WPCCert_v1p2 ||
                LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.WPCCert_v1p4 ||
                    LordeLix.QIHelper.IsMPPCustomMode()
                    )
                {
                    MFG_Code.DefaultValue = "010E";
                    MFG_Code.SelectedValue = "010E";
                }
                MFG_Code.Units = "hex";
                MFG_Code.MinValue = "0";
                MFG_Code.MaxValue = "65535";
                MFG_Code.Multipliers = "";
                MFG_Code.ComboBoxEntries = new List<string>();
                MFG_Code.FieldEnumName = (int)TextInputPopupNames.MFG_CODE;
                MFG_Code.ElementId = 2;
                MFG_Code.PacketName = "Identification Packet (0x71)";
                if (LordeLix.QIHelper.IsMPPCustomMode())
                    MFG_Code.FieldLength = 5;
                else
                    MFG_Code.FieldLength = 4;
                MFG_Code.SelectedComboBox = "";
                payloadfieldsToadd.Add(MFG_Code);


                // Ext is a one-bit combo box in bit 7 of byte 3, hence the range 0..1. Its default
                // is always "0", while its selected value depends on the mode below.
                Ext.FieldName = "Ext";
                Ext.FieldDisplayString = "Ext(B3-b7:7)";
                Ext.FieldType = (Int32)AppFrameWork.FCD_FormFields.PacketComboBox;
                Ext.DefaultValue = "0";
                Ext.Units = "";
                Ext.MinValue = "0";
                Ext.MaxValue = "1";
                Ext.Multipliers = "";
                Ext.ComboBoxEntries = new List<string>();
                Ext.FieldEnumName = (Int32)ComboBoxFieldEnumName.Identification_Info_Packet;
                Ext.ElementId = 3;
                // The version list is tested before MPP custom mode, so a listed version selects 0
                // even if MPP custom mode also reports true. Only MPP custom mode outside that
                // list selects 1. Other modes leave SelectedValue unassigned.
                if (LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_1_A2 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_2 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_6 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.WPCCert_v1p2 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv4P0_1 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv4P0_4 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.WPCCert_v1p4) Ext.SelectedValue = "0";
                else if (LordeLix.QIHelper.IsMPPCustomMode())
                    Ext.SelectedValue = "1";
                Ext.PacketName = "Identification Packet (0x71)";
                // Unlike the surrounding identification fields, Ext chooses its length by
                // comparing CustomVer with MFC6113, not by IsMPPCustomMode(): MFC6113 gives 5,
                // everything else gives 4.
                if (LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MFC6113)
                    Ext.FieldLength = 5;
                else
                    Ext.FieldLength = 4;
                Ext.SelectedComboBox = "";
                payloadfieldsToadd.Add(Ext);
                // BDID is one descriptor object filled in one of two ways. The listed versions get
                // a four-byte Basic Device Identifier. MPP custom mode outside that list gets a
                // Random Identifier. Both use ElementId 4, and in any other mode no identifier
                // field is added at all.
                if (LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_1_A2 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_2 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_6 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.WPCCert_v1p2 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv4P0_1
                    || LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv4P0_4 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.WPCCert_v1p4)
                {
                    BDID.FieldName = "Basic Device Identifier";
                    BDID.FieldDisplayString = "Basic Device Identifier(B3-B6)";
                    BDID.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    // The default and selected values are the same hex string. MaxValue 2147483647
                    // is int.MaxValue, the upper bound allowed for the four-byte B3-B6 field.
                    BDID.DefaultValue = "30313235";
                    BDID.Units = "hex";
                    BDID.MinValue = "0";
                    BDID.MaxValue = "2147483647";
                    BDID.Multipliers = "";
                    BDID.ComboBoxEntries = new List<string>();
                    BDID.FieldEnumName = (Int32)TextInputPopupNames.BASIC_DEVICE_IDENTIFIER;
                    BDID.ElementId = 4;
                    BDID.SelectedValue = "30313235";
                    BDID.PacketName = "Identification Packet (0x71)";
                    BDID.FieldLength = 4;
                    BDID.SelectedComboBox = "";
                    payloadfieldsToadd.Add(BDID);
                }
                else if (LordeLix.QIHelper.IsMPPCustomMode())
                {
                    // In MPP custom mode the identifier covers B3, B4 and bits 7..3 of B5, so it
                    // is shorter than the Basic Device Identifier. It uses FieldLength 5, matching
                    // the other MPP-mode identification fields.
                    BDID.FieldName = "Random Identifier";
                    BDID.FieldDisplayString = "Random Identifier(B3-B5-b7:3)";
                    BDID.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    BDID.DefaultValue = "1839B";
                    BDID.Units = "hex";
                    BDID.MinValue = "0";
                    BDID.MaxValue = "100000";
                    BDID.Multipliers = "";
                    BDID.ComboBoxEntries = new List<string>();
                    BDID.FieldEnumName = (int)TextInputPopupNames.RANDOM_IDENTIFIER;
                    BDID.ElementId = 4;
                    BDID.SelectedValue = "1839B";
                    BDID.PacketName = "Identification Packet (0x71)";
                    BDID.FieldLength = 5;
                    BDID.SelectedComboBox = "";
                    payloadfieldsToadd.Add(BDID);
                }

                // Reserved fills the bits left after the Random Identifier: bits 2..0 of B5 plus
                // all of B6. It is appended only in MPP custom mode, as ElementId 5.
                if (LordeLix.QIHelper.IsMPPCustomMode())
                {
                    Reserved.FieldName = "Reserved";
                    Reserved.FieldDisplayString = "Reserved (B5-b2:0 - B6)";
                    Reserved.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    Reserved.DefaultValue = "0";
                    Reserved.Units = "";
                    Reserved.MinValue = "0";
                    Reserved.MaxValue = "2048";
                    Reserved.Multipliers = "";
                    Reserved.ComboBoxEntries = new List<string>();
                    Reserved.FieldEnumName = (Int32)TextInputPopupNames.Reserved;
                    Reserved.ElementId = 5;
                    Reserved.SelectedValue = "0";
                    Reserved.PacketName = "Identification Packet (0x71)";
                    Reserved.FieldLength = 5;
                    Reserved.SelectedComboBox = "";
                    payloadfieldsToadd.Add(Reserved);
                }
            }
            // Every Configuration descriptor is created and filled first, and only Power_Class is
            // appended straight away. One of the branches below then decides which of the rest are
            // added and in what order. When neither the MPP branch, the version-list branch nor
            // the MPPCustomv3P0_1_A2 block applies, the returned list holds Power_Class alone.
            if (msg == AppFrameWork.MsgType.Configuration)
            {
                QiPacketField power_class = new QiPacketField();
                QiPacketField ZERO = new QiPacketField();
                QiPacketField Reserved = new QiPacketField();
                
                QiPacketField count = new QiPacketField();
                QiPacketField Window_size = new QiPacketField();
                QiPacketField Window_offset = new QiPacketField();
                QiPacketField neg = new QiPacketField();
                QiPacketField Polarity = new QiPacketField();
                QiPacketField depth = new QiPacketField();
                QiPacketField reference_power = new QiPacketField();
                QiPacketField ZERO2 = new QiPacketField();
                QiPacketField AI = new QiPacketField();
                QiPacketField Reserved2 = new QiPacketField();
                QiPacketField OB = new QiPacketField();
               
                QiPacketField buffer_size = new QiPacketField();
                QiPacketField dup = new QiPacketField();
                QiPacketField prop = new QiPacketField();
                QiPacketField ReservedP = new QiPacketField();
                QiPacketField reserved_Id = new QiPacketField();

            

                // Power class is two bits, b7:6 of byte 0, so the range is 0..3. It is always the
                // first configuration field in the list.
                power_class.FieldName = "Power_Class";
                power_class.FieldDisplayString = "Power Class (B0-b7:6)";
                power_class.FieldType = (Int32)AppFrameWork.FCD_FormFields.PacketComboBox;
                power_class.DefaultValue = "0";
                power_class.Units = "";
                power_class.MinValue = "0";
                power_class.MaxValue = "3";
                power_class.Multipliers = "";
                power_class.ComboBoxEntries = new List<string>();
                power_class.FieldEnumName = (Int32)ComboBoxFieldEnumName.Power_Class;
                power_class.ElementId = 0;
                power_class.SelectedValue = "0";
                power_class.PacketName = "Configuration (0x51)";
                // Every configuration field prepared before the branches uses FieldLength 12 under
                // MPPCustomv3P0_1_A2 and 15 otherwise. Fields created inside the branches use a
                // fixed 15 or 12 that matches the branch.
                if (LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_1_A2)
                    power_class.FieldLength = 12;
                else
                    power_class.FieldLength = 15;
                power_class.SelectedComboBox = "";
                payloadfieldsToadd.Add(power_class);
                // ZERO is the single bit b3 of byte 2. It is configured here but appended later,
                // after the higher bits of byte 2, so the fields of each byte appear from the top
                // bit down.
                ZERO.FieldName = "Zero";
                ZERO.FieldDisplayString = "Zero (B2:b3)";
                ZERO.FieldType = (Int32)AppFrameWork.FCD_FormFields.PacketComboBox;
                ZERO.DefaultValue = "0";
                ZERO.Units = "";
                ZERO.MinValue = "0";
                ZERO.MaxValue = "1";
                ZERO.Multipliers = "";
                ZERO.ComboBoxEntries = new List<string>();
                ZERO.FieldEnumName = (Int32)ComboBoxFieldEnumName.Zero;
                ZERO.ElementId = 5;
                ZERO.SelectedValue = "0";
                ZERO.PacketName = "Configuration (0x51)";
                if (LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_1_A2)
                    ZERO.FieldLength = 12;
                else
                    ZERO.FieldLength = 15;
                ZERO.SelectedComboBox = "";

                // Reserved covers all of byte 1 as a hex value 0..255 and is flagged with
                // isReservedPkt. This one instance is appended by each branch that includes it, so
                // the three branches share the same Reserved object.
                Reserved.FieldName = "Reserved";
                Reserved.FieldDisplayString = "Reserved (B1:B1)";
                Reserved.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                Reserved.DefaultValue = "0";
                Reserved.Units = "hex";
                Reserved.MinValue = "0";
                Reserved.MaxValue = "255";
                Reserved.Multipliers = "";
                Reserved.ComboBoxEntries = new List<string>();
                Reserved.FieldEnumName = (Int32)TextInputPopupNames.Reserved;
                Reserved.ElementId = 2;
                Reserved.SelectedValue = "0";
                Reserved.PacketName = "Configuration (0x51)";
                if (LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_1_A2)
                    Reserved.FieldLength = 12;
                else
                    Reserved.FieldLength = 15;
                Reserved.SelectedComboBox = "";
                Reserved.isReservedPkt = true;
                
                // Count is three bits, b2:0 of byte 2, giving 0..7. It is always appended right
                // after ZERO, completing byte 2.
                count.FieldName = "Count";
                count.FieldDisplayString = "Count (B2-b2:0)";
                count.FieldType = (Int32)AppFrameWork.FCD_FormFields.PacketComboBox;
                count.DefaultValue = "0";
                count.Units = "";
                count.MinValue = "0";
                count.MaxValue = "7";
                count.Multipliers = "";
                count.ComboBoxEntries = new List<string>();
                count.FieldEnumName = (Int32)ComboBoxFieldEnumName.Count;
                count.ElementId = 6;
                count.SelectedValue = "0";
                count.PacketName = "Configuration (0x51)";
                if (LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_1_A2)
                    count.FieldLength = 12;
                else
                    count.FieldLength = 15;
                // For Freq "360" or "128" the count stays 0. No other Freq value changes it here.
                if (Freq == "360" || Freq == "128") count.SelectedValue = "0";
                count.SelectedComboBox = "";
                
                   
                // Window size is entered in milliseconds with a multiplier of 4. The maximum of
                // 124 is 31 steps of 4, which matches the five bits b7:3 in the label. The default
                // of 64 ms corresponds to 16 steps.
                Window_size.FieldName = "Window_Size";
                Window_size.FieldDisplayString = "Window Size (B3-b7:3)";
                Window_size.FieldType = (Int32)AppFrameWork.FCD_FormFields.PacketComboBox;
                Window_size.DefaultValue = "64";
                Window_size.Units = "ms";
                Window_size.MinValue = "0";
                Window_size.MaxValue = "124";
                Window_size.Multipliers = "4";
                Window_size.ComboBoxEntries = new List<string>();
                Window_size.FieldEnumName = (Int32)ComboBoxFieldEnumName.Window_Size;
                Window_size.ElementId = 7;
                // The listed versions preselect 64 ms. MPP custom mode outside that list
                // preselects 32 ms. Other modes leave SelectedValue unassigned, although
                // DefaultValue is still 64.
                if (LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_1_A2 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_2 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_6 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.WPCCert_v1p2 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv4P0_1 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv4P0_4 ||
                    LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.WPCCert_v1p4) Window_size.SelectedValue = "64";
                else if(LordeLix.QIHelper.IsMPPCustomMode())
                {
                    Window_size.SelectedValue = "32";
                }
                Window_size.PacketName = "Configuration (0x51)";
                if (LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_1_A2)
                    Window_size.FieldLength = 12;
                else
                    Window_size.FieldLength = 15;
                Window_size.SelectedComboBox = "";
                // Window offset uses the same 4 ms multiplier. Its maximum of 28 is 7 steps,
                // fitting the three bits b2:0 of byte 3, and its default of 16 ms corresponds to 4
                // steps.
                Window_offset.FieldName = "Window_Offset";
                Window_offset.FieldDisplayString = "Window Offset (B3-b2:0)";
                Window_offset.FieldType = (Int32)AppFrameWork.FCD_FormFields.PacketComboBox;
                Window_offset.DefaultValue = "16";
                Window_offset.Units = "ms";
                Window_offset.MinValue = "0";
                Window_offset.MaxValue = "28";
                Window_offset.Multipliers = "4";
                Window_offset.ComboBoxEntries = new List<string>();
                Window_offset.FieldEnumName = (Int32)ComboBoxFieldEnumName.Window_Offset;
                Window_offset.ElementId = 8;
                Window_offset.SelectedValue = "16";
                Window_offset.PacketName = "Configuration (0x51)";
                if (LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_1_A2)
                    Window_offset.FieldLength = 12;
                else
                    Window_offset.FieldLength = 15;
                Window_offset.SelectedComboBox = "";
                // This override must stay after both window fields are configured. Under
                // MPPCustomv3P0_1_A2 with one of the listed coils, it replaces the 64 ms and 16 ms
                // values with 0 for both default and selection. Coils not in the list keep the
                // earlier values.
                if (LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_1_A2)
                {
                    if (LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilA1 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilA2 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilA3 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilA4 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilA5L ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilA11 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilA17 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.WPC12_CoilProfileForCertBAMS)
                    {
                        Window_size.DefaultValue = "0";
                        Window_size.SelectedValue = "0";
                        Window_offset.DefaultValue = "0";
                        Window_offset.SelectedValue = "0";
                    }
                }
                neg.FieldName = "Neg";
                neg.FieldDisplayString = "Neg (B4-b7:7)";
                neg.FieldType = (Int32)AppFrameWork.FCD_FormFields.PacketComboBox;
                // Neg defaults to 1 for the W-series coils and CircularInterOpComplianceHigh, and
                // to 0 for every other coil. The same coil list is tested again below for
                // SelectedValue, so the two checks must be edited together to keep default and
                // selection equal.
                if (LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilW15 ||
                    LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CircularInterOpComplianceHigh ||
                    LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilW6 ||
                    LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilJ1W6 ||
                    LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.W35W15 ||
                    LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.W35W15_NXp ||
                    LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilW4 ||
                    LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilW12)
                    neg.DefaultValue = "1";
                else neg.DefaultValue = "0";
                neg.Units = "";
                neg.MinValue = "0";
                neg.MaxValue = "1";
                neg.Multipliers = "";
                neg.ComboBoxEntries = new List<string>();
                neg.FieldEnumName = (Int32)ComboBoxFieldEnumName.Neg;
                neg.ElementId = 9;
                if (LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilW15 ||
                    LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CircularInterOpComplianceHigh ||
                    LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilW6 ||
                    LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilJ1W6 ||
                    LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.W35W15 ||
                    LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.W35W15_NXp ||
                    LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilW4 ||
                    LordeLix.QIHelper.SelectedcoilTypeinFW == AppFrameWork.CoilType.CoilW12)
                    neg.SelectedValue = "1";
                else neg.SelectedValue = "0";

                neg.PacketName = "Configuration (0x51)";
                if (LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_1_A2)
                    neg.FieldLength = 12;
                else
                    neg.FieldLength = 15;
                neg.SelectedComboBox = "";
                Polarity.FieldName = "Polarity";
                // Only the label changes with the mode: MPPCustomv3P0_1_A2 shows "Polarity",
                // others show "Pol". The field, its range and its bit position b6 of byte 4 stay
                // the same.
                if (LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_1_A2)
                    Polarity.FieldDisplayString = "Polarity (B4-b6:6)";
                else
                    Polarity.FieldDisplayString = "Pol (B4-b6:6)";
                Polarity.FieldType = (Int32)AppFrameWork.FCD_FormFields.PacketComboBox;
                Polarity.DefaultValue = "0";
                Polarity.Units = "";
                Polarity.MinValue = "0";
                Polarity.MaxValue = "1";
                Polarity.Multipliers = "";
                Polarity.ComboBoxEntries = new List<string>();
                Polarity.FieldEnumName = (Int32)ComboBoxFieldEnumName.Polarity;
                Polarity.ElementId = 10;
                Polarity.SelectedValue = "0";
                Polarity.PacketName = "Configuration (0x51)";
                if (LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_1_A2)
                    Polarity.FieldLength = 12;
                else
                    Polarity.FieldLength = 15;
                Polarity.SelectedComboBox = "";
                // Depth is two bits, b5:4 of byte 4, so the range is 0..3. Its preselected 0 can
                // be changed by Freq, but only in the MPP branch.
                depth.FieldName = "Depth";
                depth.FieldDisplayString = "Depth (B4-b5:4)";
                depth.FieldType = (Int32)AppFrameWork.FCD_FormFields.PacketComboBox;
                depth.DefaultValue = "0";
                depth.Units = "";
                depth.MinValue = "0";
                depth.MaxValue = "3";
                depth.Multipliers = "";
                depth.ComboBoxEntries = new List<string>();
                depth.FieldEnumName = (Int32)ComboBoxFieldEnumName.Depth;
                depth.ElementId = 11;
                depth.SelectedValue = "0";
                depth.PacketName = "Configuration (0x51)";
                if (LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_1_A2)
                    depth.FieldLength = 12;
                else
                    depth.FieldLength = 15;
                depth.SelectedComboBox = "";
                // The MPP custom mode branch appends 15 more fields after Power_Class, in bit
                // order, byte by byte. Byte 0 gets Reference Power. Byte 1 gets Reserved. Byte 2
                // gets Zero b7, AI, Reserved b5, OB, Zero b3 and Count. Byte 3 gets the two window
                // fields. Byte 4 gets Neg, Polarity, Depth, Buffer Size and Dup.
                if (LordeLix.QIHelper.IsMPPCustomMode())
                {
                    reference_power.FieldName = "Reference Power";
                    reference_power.FieldDisplayString = "Reference Power (B0-b5:0)";
                    reference_power.FieldType = (Int32)AppFrameWork.FCD_FormFields.PacketComboBox;
                    reference_power.DefaultValue = "10";
                    reference_power.Units = "";
                    reference_power.MinValue = "0";
                    reference_power.MaxValue = "63";
                    reference_power.Multipliers = "";
                    reference_power.ComboBoxEntries = new List<string>();
                    reference_power.FieldEnumName = (Int32)ComboBoxFieldEnumName.Reference_Power;
                    reference_power.ElementId = 0;
                    reference_power.SelectedValue = "10";
                    reference_power.PacketName = "Configuration (0x51)";

                    // Fields created inside this branch use a fixed FieldLength of 15, not the
                    // 12/15 switch. That matches the earlier fields, which resolve to 15 whenever
                    // CustomVer is not MPPCustomv3P0_1_A2.
                    reference_power.FieldLength = 15;
                    reference_power.SelectedComboBox = "";

                    payloadfieldsToadd.Add(reference_power);

                    // The shared Reserved descriptor for byte 1 is appended here, between
                    // Reference Power and the byte 2 fields.
                    payloadfieldsToadd.Add(Reserved);

                    // ZERO2 is bit 7 of byte 2, while ZERO is bit 3. Both share the Zero popup
                    // enum but are separate objects, so each keeps its own position in the list.
                    ZERO2.FieldName = "Zero";
                    ZERO2.FieldDisplayString = "Zero (B2:b7)";
                    ZERO2.FieldType = (Int32)AppFrameWork.FCD_FormFields.PacketComboBox;
                    ZERO2.DefaultValue = "0";
                    ZERO2.Units = "";
                    ZERO2.MinValue = "0";
                    ZERO2.MaxValue = "1";
                    ZERO2.Multipliers = "";
                    ZERO2.ComboBoxEntries = new List<string>();
                    ZERO2.FieldEnumName = (Int32)ComboBoxFieldEnumName.Zero;
                    // Fields created inside this branch use ElementId 0. Only the descriptors
                    // prepared before the branches (Reserved 2, ZERO 5, Count 6, window fields 7
                    // and 8, Neg 9, Polarity 10, Depth 11) carry other ids.
                    ZERO2.ElementId = 0;
                    ZERO2.SelectedValue = "0";
                    ZERO2.PacketName = "Configuration (0x51)";
                    ZERO2.FieldLength = 15;
                    ZERO2.SelectedComboBox = "";
                    payloadfieldsToadd.Add(ZERO2);

                    AI.FieldName = "AI";
                    AI.FieldDisplayString = "AI (B2:b6)";
                    AI.FieldType = (Int32)AppFrameWork.FCD_FormFields.PacketComboBox;
                    AI.DefaultValue = "0";
                    AI.Units = "";
                    AI.MinValue = "0";
                    AI.MaxValue = "1";
                    AI.Multipliers = "";
                    AI.ComboBoxEntries = new List<string>();
                    AI.FieldEnumName = (Int32)ComboBoxFieldEnumName.AI;
                    AI.ElementId = 0;
                    AI.SelectedValue = "0";
                    AI.PacketName = "Configuration (0x51)";
                    AI.FieldLength = 15;
                    AI.SelectedComboBox = "";
                    payloadfieldsToadd.Add(AI);

                    Reserved2.FieldName = "Reserved";
                    Reserved2.FieldDisplayString = "Reserved (B2:b5)";
                    Reserved2.FieldType = (Int32)AppFrameWork.FCD_FormFields.PacketComboBox;
                    Reserved2.DefaultValue = "0";
                    Reserved2.Units = "";
                    Reserved2.MinValue = "0";
                    Reserved2.MaxValue = "1";
                    Reserved2.Multipliers = "";
                    Reserved2.ComboBoxEntries = new List<string>();
                    Reserved2.FieldEnumName = (Int32)TextInputPopupNames.Reserved;
                    Reserved2.ElementId = 0;
                    Reserved2.SelectedValue = "0";
                    Reserved2.PacketName = "Configuration (0x51)";
                    Reserved2.FieldLength = 15;
                    Reserved2.SelectedComboBox = "";
                    payloadfieldsToadd.Add(Reserved2);

                    // OB is a one-bit value (b4 of byte 2, 0..1) presented as a numeric text
                    // input. It still takes its popup id from ComboBoxFieldEnumName.
                    OB.FieldName = "OB";
                    OB.FieldDisplayString = "OB (B2:b4)";
                    OB.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    OB.DefaultValue = "0";
                    OB.Units = "";
                    OB.MinValue = "0";
                    OB.MaxValue = "1";
                    OB.Multipliers = "";
                    OB.ComboBoxEntries = new List<string>();
                    OB.FieldEnumName = (Int32)ComboBoxFieldEnumName.OB;
                    OB.ElementId = 0;
                    OB.SelectedValue = "0";
                    OB.PacketName = "Configuration (0x51)";
                    OB.FieldLength = 15;
                    OB.SelectedComboBox = "";
                    payloadfieldsToadd.Add(OB);

                    // The fields set up before the branch are appended here in bit order: Zero b3,
                    // Count b2:0, then byte 3's window size and offset, then Neg at the top of
                    // byte 4.
                    payloadfieldsToadd.Add(ZERO);

                    payloadfieldsToadd.Add(count);

                    payloadfieldsToadd.Add(Window_size);

                    payloadfieldsToadd.Add(Window_offset);
                    payloadfieldsToadd.Add(neg);

                    // Polarity is preselected as 1 for every Freq except "360", including the
                    // empty default. Freq "360" keeps 0.
                    if (Freq != "360") Polarity.SelectedValue = "1";
                    payloadfieldsToadd.Add(Polarity);

                    // Depth becomes 0 for Freq "360" and 2 for Freq "128". Any other Freq,
                    // including the empty default, keeps the 0 set earlier.
                    if (Freq == "360") depth.SelectedValue = "0";
                    else if (Freq == "128") depth.SelectedValue = "2";
                    payloadfieldsToadd.Add(depth);

                    // Buffer Size is three bits, b3:1 of byte 4, giving 0..7. In MPP custom mode
                    // both its default and its selection are 0.
                    buffer_size.FieldName = "Buffer Size";
                    buffer_size.FieldDisplayString = "Buffer Size (B4-b3:1)";
                    buffer_size.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    buffer_size.DefaultValue = "0";
                    buffer_size.Units = "";
                    buffer_size.MinValue = "0";
                    buffer_size.MaxValue = "7";
                    buffer_size.Multipliers = "";
                    buffer_size.ComboBoxEntries = new List<string>();
                    buffer_size.FieldEnumName = (int)TextInputPopupNames.BufferSize;
                    buffer_size.ElementId = 0;
                    buffer_size.SelectedValue = "0";
                    buffer_size.PacketName = "Configuration (0x51)";
                    buffer_size.FieldLength = 15;
                    buffer_size.SelectedComboBox = "";
                    payloadfieldsToadd.Add(buffer_size);

                    // Dup is the lowest bit of byte 4 and is always the last field appended in
                    // this branch.
                    dup.FieldName = "Dup";
                    dup.FieldDisplayString = "Dup (B4-b0)";
                    dup.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    dup.DefaultValue = "0";
                    dup.Units = "";
                    dup.MinValue = "0";
                    dup.MaxValue = "1";
                    dup.Multipliers = "";
                    dup.ComboBoxEntries = new List<string>();
                    dup.FieldEnumName = (Int32)ComboBoxFieldEnumName.Dup;
                    dup.ElementId = 0;
                    dup.SelectedValue = "0";
                    dup.PacketName = "Configuration (0x51)";
                    dup.FieldLength = 15;
                    dup.SelectedComboBox = "";
                    payloadfieldsToadd.Add(dup);
                }

                else if (LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_2 ||
                LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_6 ||
                LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.WPCCert_v1p2 ||
                LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv4P0_1 ||
                LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv4P0_4 ||
                LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.WPCCert_v1p4)
                {
                    // This branch runs for the listed versions when the MPP branch above did not.
                    // It appends the same 15 fields in the same order. The differences are that AI
                    // and Buffer Size follow IsEPPCoilSupported(), Buffer Size defaults to 7, and
                    // Freq does not adjust Polarity or Depth.
                    reference_power.FieldName = "Reference Power";
                    reference_power.FieldDisplayString = "Reference Power (B0-b5:0)";
                    reference_power.FieldType = (Int32)AppFrameWork.FCD_FormFields.PacketComboBox;
                    reference_power.DefaultValue = "10";
                    reference_power.Units = "";
                    reference_power.MinValue = "0";
                    reference_power.MaxValue = "63";
                    reference_power.Multipliers = "";
                    reference_power.ComboBoxEntries = new List<string>();
                    reference_power.FieldEnumName = (Int32)ComboBoxFieldEnumName.Reference_Power;
                    reference_power.ElementId = 0;
                    reference_power.SelectedValue = "10";
                    reference_power.PacketName = "Configuration (0x51)";

                    reference_power.FieldLength = 15;
                    reference_power.SelectedComboBox = "";
                    payloadfieldsToadd.Add(reference_power);

                    payloadfieldsToadd.Add(Reserved);

                    ZERO2.FieldName = "Zero";
                    ZERO2.FieldDisplayString = "Zero (B2:b7)";
                    ZERO2.FieldType = (Int32)AppFrameWork.FCD_FormFields.PacketComboBox;
                    ZERO2.DefaultValue = "0";
                    ZERO2.Units = "";
                    ZERO2.MinValue = "0";
                    ZERO2.MaxValue = "1";
                    ZERO2.Multipliers = "";
                    ZERO2.ComboBoxEntries = new List<string>();
                    ZERO2.FieldEnumName = (Int32)ComboBoxFieldEnumName.Zero;
                    ZERO2.ElementId = 0;
                    ZERO2.SelectedValue = "0";
                    ZERO2.PacketName = "Configuration (0x51)";
                    ZERO2.FieldLength = 15;
                    ZERO2.SelectedComboBox = "";
                    payloadfieldsToadd.Add(ZERO2);

                    AI.FieldName = "AI";
                    AI.FieldDisplayString = "AI (B2:b6)";
                    AI.FieldType = (Int32)AppFrameWork.FCD_FormFields.PacketComboBox;
                    AI.DefaultValue = "0";
                    AI.Units = "";
                    AI.MinValue = "0";
                    AI.MaxValue = "1";
                    AI.Multipliers = "";
                    AI.ComboBoxEntries = new List<string>();
                    AI.FieldEnumName = (Int32)ComboBoxFieldEnumName.AI;
                    AI.ElementId = 0;
                    // AI is preselected as 1 when IsEPPCoilSupported() returns true and 0
                    // otherwise. Its default stays 0 either way.
                    AI.SelectedValue = IsEPPCoilSupported() ? "1" : "0";
                    AI.PacketName = "Configuration (0x51)";
                    AI.FieldLength = 15;
                    AI.SelectedComboBox = "";
                    payloadfieldsToadd.Add(AI);

                    Reserved2.FieldName = "Reserved";
                    Reserved2.FieldDisplayString = "Reserved (B2:b5)";
                    Reserved2.FieldType = (Int32)AppFrameWork.FCD_FormFields.PacketComboBox;
                    Reserved2.DefaultValue = "0";
                    Reserved2.Units = "";
                    Reserved2.MinValue = "0";
                    Reserved2.MaxValue = "1";
                    Reserved2.Multipliers = "";
                    Reserved2.ComboBoxEntries = new List<string>();
                    Reserved2.FieldEnumName = (Int32)TextInputPopupNames.Reserved;
                    Reserved2.ElementId = 0;
                    Reserved2.SelectedValue = "0";
                    Reserved2.PacketName = "Configuration (0x51)";
                    Reserved2.FieldLength = 15;
                    Reserved2.SelectedComboBox = "";
                    payloadfieldsToadd.Add(Reserved2);

                    OB.FieldName = "OB";
                    OB.FieldDisplayString = "OB (B2:b4)";
                    OB.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    OB.DefaultValue = "0";
                    OB.Units = "";
                    OB.MinValue = "0";
                    OB.MaxValue = "1";
                    OB.Multipliers = "";
                    OB.ComboBoxEntries = new List<string>();
                    OB.FieldEnumName = (Int32)ComboBoxFieldEnumName.OB;
                    OB.ElementId = 0;
                    OB.SelectedValue = "0";
                    OB.PacketName = "Configuration (0x51)";
                    OB.FieldLength = 15;
                    OB.SelectedComboBox = "";
                    payloadfieldsToadd.Add(OB);

                    payloadfieldsToadd.Add(ZERO);

                    payloadfieldsToadd.Add(count);

                    payloadfieldsToadd.Add(Window_size);

                    payloadfieldsToadd.Add(Window_offset);
                    payloadfieldsToadd.Add(neg);

                    // Polarity and Depth are appended with the 0 values set earlier, because this
                    // branch has no Freq adjustment.
                    payloadfieldsToadd.Add(Polarity);

                    payloadfieldsToadd.Add(depth);

                    buffer_size.FieldName = "Buffer Size";
                    buffer_size.FieldDisplayString = "Buffer Size (B4-b3:1)";
                    buffer_size.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    // In this branch Buffer Size defaults to 7, its maximum. It is preselected as
                    // 7 only when IsEPPCoilSupported() is true and 0 otherwise, so the
                    // preselection can differ from the default.
                    buffer_size.DefaultValue = "7";
                    buffer_size.Units = "";
                    buffer_size.MinValue = "0";
                    buffer_size.MaxValue = "7";
                    buffer_size.Multipliers = "";
                    buffer_size.ComboBoxEntries = new List<string>();
                    buffer_size.FieldEnumName = (int)TextInputPopupNames.BufferSize;
                    buffer_size.ElementId = 0;
                    buffer_size.SelectedValue = IsEPPCoilSupported() ? "7" : "0";
                    buffer_size.PacketName = "Configuration (0x51)";
                    buffer_size.FieldLength = 15;
                    buffer_size.SelectedComboBox = "";
                    payloadfieldsToadd.Add(buffer_size);

                    dup.FieldName = "Dup";
                    dup.FieldDisplayString = "Dup (B4-b0)";
                    dup.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    dup.DefaultValue = "0";
                    dup.Units = "";
                    dup.MinValue = "0";
                    dup.MaxValue = "1";
                    dup.Multipliers = "";
                    dup.ComboBoxEntries = new List<string>();
                    dup.FieldEnumName = (Int32)ComboBoxFieldEnumName.Dup;
                    dup.ElementId = 0;
                    dup.SelectedValue = "0";
                    dup.PacketName = "Configuration (0x51)";
                    dup.FieldLength = 15;
                    dup.SelectedComboBox = "";
                    payloadfieldsToadd.Add(dup);
                }


                // This is a separate if, not part of the else chain above, so it is tested for
                // every Configuration call. Under MPPCustomv3P0_1_A2 it appends Maximum Power
                // Value, Reserved, Prop, a three-bit Reserved, Zero, Count, the window fields,
                // Neg, Polarity, Depth and a four-bit Reserved. All of these use FieldLength 12.
                if (LordeLix.QIHelper.CustomVer == AppFrameWork.CustomModeVersion.MPPCustomv3P0_1_A2)
                {
                    // Maximum Power Value is created only inside this block. It takes the low bits
                    // of byte 0 below Power_Class, with a default and selection of 10 and a range
                    // of 0..31.
                    QiPacketField maximum_power_value = new QiPacketField();
                    maximum_power_value.FieldName = "Maximum_Power_Value";
                    maximum_power_value.FieldDisplayString = "Maximum Power Value (B0-b5:0)";
                    maximum_power_value.FieldType = (Int32)AppFrameWork.FCD_FormFields.PacketComboBox;
                    maximum_power_value.DefaultValue = "10";
                    maximum_power_value.Units = "";
                    maximum_power_value.MinValue = "0";
                    maximum_power_value.MaxValue = "31";
                    maximum_power_value.Multipliers = "";
                    maximum_power_value.ComboBoxEntries = new List<string>();
                    maximum_power_value.FieldEnumName = (Int32)ComboBoxFieldEnumName.Maximum_Power_Value;
                    maximum_power_value.ElementId = 1;
                    maximum_power_value.SelectedValue = "10";
                    maximum_power_value.PacketName = "Configuration (0x51)";
                    maximum_power_value.FieldLength = 12;
                    maximum_power_value.SelectedComboBox = "";
                    payloadfieldsToadd.Add(maximum_power_value);

                    // The shared byte 1 Reserved descriptor is appended here too, so this layout
                    // also keeps byte 1 as one reserved value.
                    payloadfieldsToadd.Add(Reserved);

                    // Prop is bit 7 of byte 2, a one-bit combo box that is preselected as 0.
                    prop.FieldName = "Prop";
                    prop.FieldDisplayString = "Prop(B2 - b7:7)";
                    prop.FieldType = (Int32)AppFrameWork.FCD_FormFields.PacketComboBox;
                    prop.DefaultValue = "0";
                    prop.Units = "";
                    prop.MinValue = "0";
                    prop.MaxValue = "1";
                    prop.Multipliers = "";
                    prop.ComboBoxEntries = new List<string>();
                    prop.FieldEnumName = (Int32)ComboBoxFieldEnumName.PROP;
                    prop.ElementId = 3;
                    prop.SelectedValue = "0";
                    prop.PacketName = "Configuration (0x51)";
                    prop.FieldLength = 12;
                    prop.SelectedComboBox = "";
                    payloadfieldsToadd.Add(prop);

                    // ReservedP fills bits 6..4 of byte 2 (0..7) and, like the other Reserved
                    // fields in this layout, is flagged with isReservedPkt. It sits between Prop
                    // and ZERO, so byte 2 still lists from bit 7 downward.
                    ReservedP.FieldName = "Reserved";
                    ReservedP.FieldDisplayString = "Reserved (B2-b6:4)";
                    ReservedP.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    ReservedP.DefaultValue = "0";
                    ReservedP.Units = "hex";
                    ReservedP.MinValue = "0";
                    ReservedP.MaxValue = "7";
                    ReservedP.Multipliers = "";
                    ReservedP.ComboBoxEntries = new List<string>();
                    ReservedP.FieldEnumName = (int)TextInputPopupNames.Reserved;
                    ReservedP.ElementId = 4;
                    ReservedP.SelectedValue = "0";
                    ReservedP.PacketName = "Configuration (0x51)";
                    ReservedP.FieldLength = 12;
                    ReservedP.SelectedComboBox = "";
                    ReservedP.isReservedPkt = true;
                    payloadfieldsToadd.Add(ReservedP);

                    payloadfieldsToadd.Add(ZERO);

                    payloadfieldsToadd.Add(count);

                    payloadfieldsToadd.Add(Window_size);
                    payloadfieldsToadd.Add(Window_offset);
                    payloadfieldsToadd.Add(neg);

                    payloadfieldsToadd.Add(Polarity);
                    payloadfieldsToadd.Add(depth);

                    // reserved_Id takes the low nibble of byte 4 (b3:0, 0..15), where the MPP
                    // layouts place Buffer Size and Dup. It uses ElementId 12, continuing the
                    // numbering of the earlier configuration fields.
                    reserved_Id.FieldName = "Reserved";
                    reserved_Id.FieldDisplayString = "Reserved (B4-b3:0)";
                    reserved_Id.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    reserved_Id.DefaultValue = "0";
                    reserved_Id.Units = "hex";
                    reserved_Id.MinValue = "0";
                    reserved_Id.MaxValue = "15";
                    reserved_Id.Multipliers = "";
                    reserved_Id.ComboBoxEntries = new List<string>();
                    reserved_Id.FieldEnumName = (int)TextInputPopupNames.Reserved;
                    reserved_Id.ElementId = 12;
                    reserved_Id.SelectedValue = "0";
                    reserved_Id.PacketName = "Configuration (0x51)";
                    reserved_Id.FieldLength = 12;
                    reserved_Id.SelectedComboBox = "";
                    reserved_Id.isReservedPkt = true;
                    payloadfieldsToadd.Add(reserved_Id);
                }
            }
            // Control Error is one byte with no preset value, so both default and selection are
            // empty strings. FieldLength is 0, as for the other single-value packets here.
            if (msg == AppFrameWork.MsgType.Control_Error)
            {
                QiPacketField CtrlError = new QiPacketField();
                CtrlError.FieldName = "Control Error value";
                CtrlError.FieldDisplayString = "Control Error value (B0-b7:0)";
                CtrlError.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                CtrlError.DefaultValue = "";
                CtrlError.Units = "";
                CtrlError.MinValue = "-127";
                CtrlError.MaxValue = "128";
                CtrlError.Multipliers = "";
                CtrlError.ComboBoxEntries = new List<string>();
                CtrlError.FieldEnumName = (Int32)TextInputPopupNames.Control_Error_Value;
                CtrlError.ElementId = 0;
                CtrlError.SelectedValue = "";
                CtrlError.PacketName = "Control Error (0x03)";
                CtrlError.FieldLength = 0;
                CtrlError.SelectedComboBox = "";
                payloadfieldsToadd.Add(CtrlError);
            }
            // The remaining packet types exist only under MPP custom mode. When IsMPPCustomMode()
            // is false, any of these msg values returns an empty list. Inside, an else-if chain
            // picks exactly one packet layout.
            if (LordeLix.QIHelper.IsMPPCustomMode())
            {
                if (msg == AppFrameWork.MsgType.Extended_Identification)
                {
                    QiPacketField selector = new QiPacketField();
                    QiPacketField Restriced = new QiPacketField();
                    QiPacketField MfgRsvd1 = new QiPacketField();
                    QiPacketField MfgRsvd2 = new QiPacketField();
                    QiPacketField VRECT = new QiPacketField();
                    QiPacketField Alpha0Rx = new QiPacketField();
                    QiPacketField Alpha1Rx = new QiPacketField();
                    QiPacketField AlphaKthRx = new QiPacketField();
                    QiPacketField MfgRsvd3 = new QiPacketField();

                    // The XID selector fills byte 0 and is entered as hex (0..FF), with "FE" as
                    // both default and selection. Every XID field uses FieldLength 9.
                    selector.FieldName = "Selector";
                    selector.FieldDisplayString = "Selector (B0-b7:0)";
                    selector.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    selector.DefaultValue = "FE";
                    selector.Units = "hex";
                    selector.MinValue = "0";
                    selector.MaxValue = "FF";
                    selector.Multipliers = "";
                    selector.ComboBoxEntries = new List<string>();
                    selector.FieldEnumName = (Int32)TextInputPopupNames.Selector;
                    selector.ElementId = 0;
                    selector.SelectedValue = "FE";
                    selector.PacketName = "XID (0x81)";
                    selector.FieldLength = 9;
                    selector.SelectedComboBox = "";
                    payloadfieldsToadd.Add(selector);

                    // Restricted is bit 7 of byte 1 (0..1), and the following Mfg Rsvd takes the
                    // other seven bits (0..127). Together they fill the byte: 1 + 7 = 8 bits.
                    Restriced.FieldName = "Restricted";
                    Restriced.FieldDisplayString = "Restricted (B1-b7:7)";
                    Restriced.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    Restriced.DefaultValue = "0";
                    Restriced.Units = "";
                    Restriced.MinValue = "0";
                    Restriced.MaxValue = "1";
                    Restriced.Multipliers = "";
                    Restriced.ComboBoxEntries = new List<string>();
                    Restriced.FieldEnumName = (Int32)TextInputPopupNames.Restricted;
                    Restriced.ElementId = 1;
                    Restriced.SelectedValue = "0";
                    Restriced.PacketName = "XID (0x81)";
                    Restriced.FieldLength = 9;
                    Restriced.SelectedComboBox = "";
                    payloadfieldsToadd.Add(Restriced);

                    MfgRsvd1.FieldName = "Mfg Rsvd";
                    MfgRsvd1.FieldDisplayString = "Mfg Rsvd (B1-b6:0)";
                    MfgRsvd1.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    MfgRsvd1.DefaultValue = "0";
                    MfgRsvd1.Units = "";
                    MfgRsvd1.MinValue = "0";
                    MfgRsvd1.MaxValue = "127";
                    MfgRsvd1.Multipliers = "";
                    MfgRsvd1.ComboBoxEntries = new List<string>();
                    MfgRsvd1.FieldEnumName = (Int32)TextInputPopupNames.MFG_RSVD;
                    MfgRsvd1.ElementId = 2;
                    MfgRsvd1.SelectedValue = "0";
                    MfgRsvd1.PacketName = "XID (0x81)";
                    MfgRsvd1.FieldLength = 9;
                    MfgRsvd1.SelectedComboBox = "";
                    payloadfieldsToadd.Add(MfgRsvd1);

                    // This Mfg Rsvd is the upper nibble of byte 2 (0..15). VRECT follows in the
                    // low nibble of byte 2 plus all of byte 3, entered in millivolts up to 14000.
                    MfgRsvd2.FieldName = "Mfg Rsvd";
                    MfgRsvd2.FieldDisplayString = "Mfg Rsvd (B2-b7:4)";
                    MfgRsvd2.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    MfgRsvd2.DefaultValue = "0";
                    MfgRsvd2.Units = "";
                    MfgRsvd2.MinValue = "0";
                    MfgRsvd2.MaxValue = "15";
                    MfgRsvd2.Multipliers = "";
                    MfgRsvd2.ComboBoxEntries = new List<string>();
                    MfgRsvd2.FieldEnumName = (Int32)TextInputPopupNames.MFG_RSVD;
                    MfgRsvd2.ElementId = 3;
                    MfgRsvd2.SelectedValue = "0";
                    MfgRsvd2.PacketName = "XID (0x81)";
                    MfgRsvd2.FieldLength = 9;
                    MfgRsvd2.SelectedComboBox = "";
                    payloadfieldsToadd.Add(MfgRsvd2);

                    VRECT.FieldName = "VRECT";
                    VRECT.FieldDisplayString = "VRECT (B2-b3:0 B3-b7:0)";
                    VRECT.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    VRECT.DefaultValue = "0";
                    VRECT.Units = "mV";
                    VRECT.MinValue = "0";
                    VRECT.MaxValue = "14000";
                    VRECT.Multipliers = "";
                    VRECT.ComboBoxEntries = new List<string>();
                    VRECT.FieldEnumName = (Int32)TextInputPopupNames.VRECT_MIN;
                    VRECT.ElementId = 4;
                    VRECT.SelectedValue = "0";
                    VRECT.PacketName = "XID (0x81)";
                    VRECT.FieldLength = 9;
                    VRECT.SelectedComboBox = "";
                    payloadfieldsToadd.Add(VRECT);

                    // The three alpha fields take one byte each (B4, B5, B6) as hex 0..FF. Each
                    // has default "0" but a preselected "64", so resetting to the default does not
                    // give the same value as the preselection.
                    Alpha0Rx.FieldName = "Alpha0 Rx";
                    Alpha0Rx.FieldDisplayString = "Alpha0 Rx (B4-b7:0)";
                    Alpha0Rx.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    Alpha0Rx.DefaultValue = "0";
                    Alpha0Rx.Units = "hex";
                    Alpha0Rx.MinValue = "0";
                    Alpha0Rx.MaxValue = "FF";
                    Alpha0Rx.Multipliers = "";
                    Alpha0Rx.ComboBoxEntries = new List<string>();
                    Alpha0Rx.FieldEnumName = (Int32)TextInputPopupNames.ShuntVCRA;
                    Alpha0Rx.ElementId = 5;
                    Alpha0Rx.SelectedValue = "64";
                    Alpha0Rx.PacketName = "XID (0x81)";
                    Alpha0Rx.FieldLength = 9;
                    Alpha0Rx.SelectedComboBox = "";
                    payloadfieldsToadd.Add(Alpha0Rx);

                    Alpha1Rx.FieldName = "Alpha1 Rx";
                    Alpha1Rx.FieldDisplayString = "Alpha1 Rx (B5-b7:0)";
                    Alpha1Rx.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    Alpha1Rx.DefaultValue = "0";
                    Alpha1Rx.Units = "hex";
                    Alpha1Rx.MinValue = "0";
                    Alpha1Rx.MaxValue = "FF";
                    Alpha1Rx.Multipliers = "";
                    Alpha1Rx.ComboBoxEntries = new List<string>();
                    Alpha1Rx.FieldEnumName = (Int32)TextInputPopupNames.ShuntVCRB;
                    Alpha1Rx.ElementId = 6;
                    Alpha1Rx.SelectedValue = "64";
                    Alpha1Rx.PacketName = "XID (0x81)";
                    Alpha1Rx.FieldLength = 9;
                    Alpha1Rx.SelectedComboBox = "";
                    payloadfieldsToadd.Add(Alpha1Rx);

                    AlphaKthRx.FieldName = "Alpha-Kth Rx";
                    AlphaKthRx.FieldDisplayString = "Alpha-Kth Rx (B6-b7:0)";
                    AlphaKthRx.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    AlphaKthRx.DefaultValue = "0";
                    AlphaKthRx.Units = "hex";
                    AlphaKthRx.MinValue = "0";
                    AlphaKthRx.MaxValue = "FF";
                    AlphaKthRx.Multipliers = "";
                    AlphaKthRx.ComboBoxEntries = new List<string>();
                    AlphaKthRx.FieldEnumName = (Int32)TextInputPopupNames.ShuntVCRC;
                    AlphaKthRx.ElementId = 7;
                    AlphaKthRx.SelectedValue = "64";
                    AlphaKthRx.PacketName = "XID (0x81)";
                    AlphaKthRx.FieldLength = 9;
                    AlphaKthRx.SelectedComboBox = "";
                    payloadfieldsToadd.Add(AlphaKthRx);

                    // The last XID byte, B7, is a manufacturer-reserved value with range 0..255,
                    // preselected as 17.
                    MfgRsvd3.FieldName = "Mfg Rsvd";
                    MfgRsvd3.FieldDisplayString = "Mfg Rsvd (B7-b7:0)";
                    MfgRsvd3.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    MfgRsvd3.DefaultValue = "0";
                    MfgRsvd3.Units = "";
                    MfgRsvd3.MinValue = "0";
                    MfgRsvd3.MaxValue = "255";
                    MfgRsvd3.Multipliers = "";
                    MfgRsvd3.ComboBoxEntries = new List<string>();
                    MfgRsvd3.FieldEnumName = (Int32)TextInputPopupNames.MFG_RSVD;
                    MfgRsvd3.ElementId = 8;
                    MfgRsvd3.SelectedValue = "17";
                    MfgRsvd3.PacketName = "XID (0x81)";
                    MfgRsvd3.FieldLength = 9;
                    MfgRsvd3.SelectedComboBox = "";
                    payloadfieldsToadd.Add(MfgRsvd3);

                }
                else if (msg == AppFrameWork.MsgType.PowerControlHoldOffpkt)
                {
                    // The hold-off time is one byte, 0..255. Its preselection depends on Freq, and
                    // its Units are null rather than an empty string.
                    QiPacketField powerControlHoldOff = new QiPacketField();
                    powerControlHoldOff.FieldName = "Power Control Hold Off Time";
                    powerControlHoldOff.FieldDisplayString = "Power Control Hold Off Time(B0-b7:0)";
                    powerControlHoldOff.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    powerControlHoldOff.DefaultValue = "FE";
                    powerControlHoldOff.Units = null;
                    powerControlHoldOff.MinValue = "0";
                    powerControlHoldOff.MaxValue = "255";
                    powerControlHoldOff.Multipliers = "";
                    powerControlHoldOff.ComboBoxEntries = new List<string>();
                    powerControlHoldOff.FieldEnumName = (Int32)TextInputPopupNames.POWER_CONTROL_HOLD_OFF;
                    powerControlHoldOff.ElementId = 0;
                    // Freq "128" or "128reset" preselects 50; anything else, including the empty
                    // default, preselects 20. This uses Equals instead of ==, so it is the only
                    // Freq check here that calls a method on Freq.
                    if (Freq.Equals("128") || Freq.Equals("128reset")) powerControlHoldOff.SelectedValue = "50";
                    else powerControlHoldOff.SelectedValue = "20";
                    powerControlHoldOff.PacketName = "Power Control Hold Off (0x06)";
                    powerControlHoldOff.FieldLength = 0;
                    powerControlHoldOff.SelectedComboBox = "";

                    payloadfieldsToadd.Add(powerControlHoldOff);
                }
                else if (msg == AppFrameWork.MsgType.ExtendedCapability)
                {
                    // ECAP has ten descriptors, appended in byte order B0 to B7. Byte 3 is split
                    // into a reserved upper nibble and the minimum charging power level. Byte 5 is
                    // split into streams b7:5, buffer size b4:2 and reserved b1:0, which is 3 + 3
                    // + 2 = 8 bits. The variable numbers do not follow this order: reserveExtCap7
                    // (B5) is appended before reserveExtCap6 (B6).
                    QiPacketField reserveExtCap = new QiPacketField();
                    QiPacketField reserveExtCap2 = new QiPacketField();
                    QiPacketField reserveExtCap3 = new QiPacketField();
                    QiPacketField reserveExtCap4 = new QiPacketField();
                    QiPacketField Streams = new QiPacketField();
                    QiPacketField Buffer = new QiPacketField();
                    QiPacketField reserveExtCap5 = new QiPacketField();
                    QiPacketField reserveExtCap7 = new QiPacketField();
                    QiPacketField reserveExtCap6 = new QiPacketField();
                    QiPacketField MfgRsvd = new QiPacketField();

                    reserveExtCap.FieldName = "Reserved";
                    reserveExtCap.FieldDisplayString = "Reserved (B0-b7:0)";
                    reserveExtCap.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    reserveExtCap.DefaultValue = "0";
                    reserveExtCap.Units = "";
                    reserveExtCap.MinValue = "0";
                    reserveExtCap.MaxValue = "255";
                    reserveExtCap.Multipliers = "";
                    reserveExtCap.ComboBoxEntries = new List<string>();
                    reserveExtCap.FieldEnumName = (Int32)TextInputPopupNames.Reserved;
                    reserveExtCap.ElementId = 0;
                    reserveExtCap.SelectedValue = "0";
                    reserveExtCap.PacketName = "ECAP (0x84)";
                    reserveExtCap.FieldLength = 12;
                    reserveExtCap.SelectedComboBox = "";
                    payloadfieldsToadd.Add(reserveExtCap);

                    reserveExtCap2.FieldName = "Reserved";
                    // This reserved field spans two whole bytes, B1 and B2, hence 0..65535. Like
                    // reserveExtCap5 and reserveExtCap7 it uses FieldLength 19, while the other
                    // ECAP fields use 12.
                    reserveExtCap2.FieldDisplayString = "Reserved (B1-B2)";
                    reserveExtCap2.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    reserveExtCap2.DefaultValue = "0";
                    reserveExtCap2.Units = "";
                    reserveExtCap2.MinValue = "0";
                    reserveExtCap2.MaxValue = "65535";
                    reserveExtCap2.Multipliers = "";
                    reserveExtCap2.ComboBoxEntries = new List<string>();
                    reserveExtCap2.FieldEnumName = (Int32)TextInputPopupNames.Reserved;
                    reserveExtCap2.ElementId = 0;
                    reserveExtCap2.SelectedValue = "0";
                    reserveExtCap2.PacketName = "ECAP (0x84)";
                    reserveExtCap2.FieldLength = 19;
                    reserveExtCap2.SelectedComboBox = "";
                    payloadfieldsToadd.Add(reserveExtCap2);

                    reserveExtCap3.FieldName = "Reserved";
                    reserveExtCap3.FieldDisplayString = "Reserved (B3-b7:4)";
                    reserveExtCap3.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    reserveExtCap3.DefaultValue = "0";
                    reserveExtCap3.Units = "";
                    reserveExtCap3.MinValue = "0";
                    reserveExtCap3.MaxValue = "15";
                    reserveExtCap3.Multipliers = "";
                    reserveExtCap3.ComboBoxEntries = new List<string>();
                    reserveExtCap3.FieldEnumName = (Int32)TextInputPopupNames.Reserved;
                    reserveExtCap3.ElementId = 0;
                    reserveExtCap3.SelectedValue = "0";
                    reserveExtCap3.PacketName = "ECAP (0x84)";
                    reserveExtCap3.FieldLength = 12;
                    reserveExtCap3.SelectedComboBox = "";
                    payloadfieldsToadd.Add(reserveExtCap3);

                    reserveExtCap4.FieldName = "Minimum Charging Power Level";
                    reserveExtCap4.FieldDisplayString = "Minimum Charging Power Level (B3-b3:0)";
                    reserveExtCap4.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    reserveExtCap4.DefaultValue = "0";
                    reserveExtCap4.Units = "";
                    reserveExtCap4.MinValue = "0";
                    reserveExtCap4.MaxValue = "15";
                    reserveExtCap4.Multipliers = "";
                    reserveExtCap4.ComboBoxEntries = new List<string>();
                    reserveExtCap4.FieldEnumName = (Int32)TextInputPopupNames.MINIMUM_CHARGING_POWER_LEVEL;
                    reserveExtCap4.ElementId = 0;
                    reserveExtCap4.SelectedValue = "0";
                    reserveExtCap4.PacketName = "ECAP (0x84)";
                    reserveExtCap4.FieldLength = 12;
                    reserveExtCap4.SelectedComboBox = "";
                    payloadfieldsToadd.Add(reserveExtCap4);

                    reserveExtCap5.FieldName = "Reserved";
                    reserveExtCap5.FieldDisplayString = "Reserved (B4-b7:0)";
                    reserveExtCap5.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    reserveExtCap5.DefaultValue = "0";
                    reserveExtCap5.Units = "";
                    reserveExtCap5.MinValue = "0";
                    reserveExtCap5.MaxValue = "255";
                    reserveExtCap5.Multipliers = "";
                    reserveExtCap5.ComboBoxEntries = new List<string>();
                    reserveExtCap5.FieldEnumName = (Int32)TextInputPopupNames.Reserved;
                    reserveExtCap5.ElementId = 0;
                    reserveExtCap5.SelectedValue = "0";
                    reserveExtCap5.PacketName = "ECAP (0x84)";
                    reserveExtCap5.FieldLength = 19;
                    reserveExtCap5.SelectedComboBox = "";
                    payloadfieldsToadd.Add(reserveExtCap5);

                    // Concurrent Data Streams is three bits (0..7), preselected as 2. The Data
                    // Stream Buffer Size that follows is also three bits, preselected as 3.
                    Streams.FieldName = "Concurrent Data Streams";
                    Streams.FieldDisplayString = "Concurrent Data Streams (B5-b7:5)";
                    Streams.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    Streams.DefaultValue = "2";
                    Streams.Units = null;
                    Streams.MinValue = "0";
                    Streams.MaxValue = "7";
                    Streams.Multipliers = "";
                    Streams.ComboBoxEntries = new List<string>();
                    Streams.FieldEnumName = (Int32)TextInputPopupNames.CONCURRENT_DATA_STREAMS;
                    Streams.ElementId = 0;
                    Streams.SelectedValue = "2";
                    Streams.PacketName = "ECAP (0x84)";
                    Streams.FieldLength = 12;
                    Streams.SelectedComboBox = "";
                    payloadfieldsToadd.Add(Streams);

                    Buffer.FieldName = "Data Stream Buffer Size";
                    Buffer.FieldDisplayString = "Data Stream Buffer Size (B5-b4:2)";
                    Buffer.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    Buffer.DefaultValue = "3";
                    Buffer.Units = null;
                    Buffer.MinValue = "0";
                    Buffer.MaxValue = "7";
                    Buffer.Multipliers = "";
                    Buffer.ComboBoxEntries = new List<string>();
                    Buffer.FieldEnumName = (Int32)TextInputPopupNames.DATA_STREAM_BUFFER_SIZE;
                    Buffer.ElementId = 0;
                    Buffer.SelectedValue = "3";
                    Buffer.PacketName = "ECAP (0x84)";
                    Buffer.FieldLength = 12;
                    Buffer.SelectedComboBox = "";
                    payloadfieldsToadd.Add(Buffer);

                    reserveExtCap7.FieldName = "Reserved";
                    reserveExtCap7.FieldDisplayString = "Reserved (B5-b1:0)";
                    reserveExtCap7.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    reserveExtCap7.DefaultValue = "0";
                    reserveExtCap7.Units = "";
                    reserveExtCap7.MinValue = "0";
                    reserveExtCap7.MaxValue = "3";
                    reserveExtCap7.Multipliers = "";
                    reserveExtCap7.ComboBoxEntries = new List<string>();
                    reserveExtCap7.FieldEnumName = (Int32)TextInputPopupNames.Reserved;
                    reserveExtCap7.ElementId = 0;
                    reserveExtCap7.SelectedValue = "0";
                    reserveExtCap7.PacketName = "ECAP (0x84)";
                    reserveExtCap7.FieldLength = 19;
                    reserveExtCap7.SelectedComboBox = "";
                    payloadfieldsToadd.Add(reserveExtCap7);


                    reserveExtCap6.FieldName = "Reserved";
                    reserveExtCap6.FieldDisplayString = "Reserved (B6-b7:0)";
                    reserveExtCap6.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    reserveExtCap6.DefaultValue = "0";
                    reserveExtCap6.Units = "";
                    reserveExtCap6.MinValue = "0";
                    reserveExtCap6.MaxValue = "255";
                    reserveExtCap6.Multipliers = "";
                    reserveExtCap6.ComboBoxEntries = new List<string>();
                    reserveExtCap6.FieldEnumName = (Int32)TextInputPopupNames.Reserved;
                    reserveExtCap6.ElementId = 0;
                    reserveExtCap6.SelectedValue = "0";
                    reserveExtCap6.PacketName = "ECAP (0x84)";
                    reserveExtCap6.FieldLength = 12;
                    reserveExtCap6.SelectedComboBox = "";
                    payloadfieldsToadd.Add(reserveExtCap6);

                    MfgRsvd.FieldName = "Mfg Rsvd";
                    MfgRsvd.FieldDisplayString = "Mfg Rsvd (B7-b7:0)";
                    MfgRsvd.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    MfgRsvd.DefaultValue = "0";
                    MfgRsvd.Units = "";
                    MfgRsvd.MinValue = "0";
                    MfgRsvd.MaxValue = "255";
                    MfgRsvd.Multipliers = "";
                    MfgRsvd.ComboBoxEntries = new List<string>();
                    MfgRsvd.FieldEnumName = (Int32)TextInputPopupNames.MFG_RSVD;
                    MfgRsvd.ElementId = 0;
                    // The ECAP manufacturer-reserved byte B7 is preselected as 17, the same as the
                    // last XID byte.
                    MfgRsvd.SelectedValue = "17";
                    MfgRsvd.PacketName = "ECAP (0x84)";
                    MfgRsvd.FieldLength = 12;
                    MfgRsvd.SelectedComboBox = "";
                    payloadfieldsToadd.Add(MfgRsvd);

                }
                else if (msg == AppFrameWork.MsgType.PLAPX)
                {
                    // GetPLAP_alpha_params fills three integers through out parameters. A zero
                    // result is treated as "no value" and replaced by 26, 408 or 10000 below. For
                    // example, alpha_FM 0 gives "26", while alpha_FM 31 gives "31".
                    int alpha_FM;
                    int alpha_FM_DC;
                    int g_coil_TX;

                    GetPLAP_alpha_params(out alpha_FM, out alpha_FM_DC, out g_coil_TX);

                    QiPacketField alphaFM = new QiPacketField();
                    QiPacketField alphaFM_DC = new QiPacketField();
                    QiPacketField gCoilTX = new QiPacketField();
                    QiPacketField reservedpack10 = new QiPacketField();

                    alphaFM.FieldName = "Alpha_FM";
                    alphaFM.FieldDisplayString = "Alpha_FM (B0-B1)";
                    alphaFM.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    alphaFM.DefaultValue = "0";
                    alphaFM.Units = null;
                    alphaFM.MinValue = "0";
                    alphaFM.MaxValue = "65536";
                    alphaFM.Multipliers = "";
                    alphaFM.ComboBoxEntries = new List<string>();
                    alphaFM.FieldEnumName = (Int32)TextInputPopupNames.ALPHA_FM;
                    alphaFM.ElementId = 0;
                    // The zero test means a real value of 0 can never be preselected here; it
                    // always turns into the fallback.
                    alphaFM.SelectedValue = alpha_FM == 0 ? "26" : alpha_FM.ToString();
                    alphaFM.PacketName = "PLAPX (0x86)";
                    alphaFM.FieldLength = 3;
                    alphaFM.SelectedComboBox = "";
                    payloadfieldsToadd.Add(alphaFM);

                    alphaFM_DC.FieldName = "Alpha_FM_DC";
                    alphaFM_DC.FieldDisplayString = "Alpha_FM_DC (B2-B3)";
                    alphaFM_DC.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    alphaFM_DC.DefaultValue = "FE";
                    alphaFM_DC.Units = null;
                    alphaFM_DC.MinValue = "0";
                    alphaFM_DC.MaxValue = "65536";
                    alphaFM_DC.Multipliers = "";
                    alphaFM_DC.ComboBoxEntries = new List<string>();
                    alphaFM_DC.FieldEnumName = (Int32)TextInputPopupNames.ALPHA_FM_DC;
                    alphaFM_DC.ElementId = 0;
                    // The same zero fallback applies to alpha_FM_DC, with 408 as the substitute
                    // value.
                    alphaFM_DC.SelectedValue = alpha_FM_DC == 0 ? "408" : alpha_FM_DC.ToString();
                    alphaFM_DC.PacketName = "PLAPX (0x86)";
                    alphaFM_DC.FieldLength = 3;
                    alphaFM_DC.SelectedComboBox = "";
                    payloadfieldsToadd.Add(alphaFM_DC);

                    gCoilTX.FieldName = "g_coil_TX";
                    gCoilTX.FieldDisplayString = "g_coil_TX (B4-B5)";
                    gCoilTX.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    gCoilTX.DefaultValue = "0";
                    gCoilTX.Units = null;
                    gCoilTX.MinValue = "0";
                    gCoilTX.MaxValue = "65536";
                    gCoilTX.Multipliers = "";
                    gCoilTX.ComboBoxEntries = new List<string>();
                    gCoilTX.FieldEnumName = (Int32)TextInputPopupNames.G_COIL_TX;
                    gCoilTX.ElementId = 0;
                    // g_coil_TX follows the same rule: 0 becomes "10000", and any other value is
                    // written in decimal.
                    gCoilTX.SelectedValue = g_coil_TX == 0 ? "10000" : g_coil_TX.ToString();
                    gCoilTX.PacketName = "PLAPX (0x86)";
                    gCoilTX.FieldLength = 3;
                    gCoilTX.SelectedComboBox = "";
                    payloadfieldsToadd.Add(gCoilTX);

                    // The last two bytes of PLAPX are reserved, with a preselected 0. All four
                    // PLAPX fields use FieldLength 3 and ElementId 0.
                    reservedpack10.FieldName = "Reserved";
                    reservedpack10.FieldDisplayString = "Reserved (B6-B7)";
                    reservedpack10.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    reservedpack10.DefaultValue = "0";
                    reservedpack10.Units = null;
                    reservedpack10.MinValue = "0";
                    reservedpack10.MaxValue = "65536";
                    reservedpack10.Multipliers = "";
                    reservedpack10.ComboBoxEntries = new List<string>();
                    reservedpack10.FieldEnumName = (Int32)TextInputPopupNames.Reserved;
                    reservedpack10.ElementId = 0;
                    reservedpack10.SelectedValue = "0";
                    reservedpack10.PacketName = "PLAPX (0x86)";
                    reservedpack10.FieldLength = 3;
                    reservedpack10.SelectedComboBox = "";
                    payloadfieldsToadd.Add(reservedpack10);

                }
                else if (msg == AppFrameWork.MsgType.Power_Loss_Accounting_Parameters_Extended)
                {
                    // The same three parameters and the same zero fallbacks feed this packet. Here
                    // a reserved byte B0 comes first, so each alpha field sits one byte later than
                    // in PLAPX: Alpha_FM is B1-B2 here and B0-B1 there.
                    int alpha_FM;
                    int alpha_FM_DC;
                    int g_coil_TX;

                    // This is a separate call from the PLAPX branch, so each build reads fresh
                    // parameter values rather than reusing earlier ones.
                    GetPLAP_alpha_params(out alpha_FM, out alpha_FM_DC, out g_coil_TX);

                    QiPacketField Reserved = new QiPacketField();
                    QiPacketField alphaFM = new QiPacketField();
                    QiPacketField alphaFM_DC = new QiPacketField();
                    QiPacketField gCoilTX = new QiPacketField();

                    Reserved.FieldName = "Reserved";
                    Reserved.FieldDisplayString = "Reserved (B0)";
                    Reserved.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    Reserved.DefaultValue = "0";
                    Reserved.Units = null;
                    Reserved.MinValue = "0";
                    Reserved.MaxValue = "255";
                    Reserved.Multipliers = "";
                    Reserved.ComboBoxEntries = new List<string>();
                    Reserved.FieldEnumName = (Int32)TextInputPopupNames.Reserved;
                    Reserved.ElementId = 0;
                    Reserved.SelectedValue = "0";
                    Reserved.PacketName = "PLAP (0x78)";
                    Reserved.FieldLength = 3;
                    Reserved.SelectedComboBox = "";
                    payloadfieldsToadd.Add(Reserved);

                    alphaFM.FieldName = "Alpha_FM";
                    alphaFM.FieldDisplayString = "Alpha_FM (B1-B2)";
                    alphaFM.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    alphaFM.DefaultValue = "0";
                    alphaFM.Units = null;
                    alphaFM.MinValue = "0";
                    alphaFM.MaxValue = "65536";
                    alphaFM.Multipliers = "";
                    alphaFM.ComboBoxEntries = new List<string>();
                    alphaFM.FieldEnumName = (Int32)TextInputPopupNames.ALPHA_FM;
                    alphaFM.ElementId = 0;
                    alphaFM.SelectedValue = alpha_FM == 0 ? "26" : alpha_FM.ToString();
                    alphaFM.PacketName = "PLAP (0x78)";
                    alphaFM.FieldLength = 3;
                    alphaFM.SelectedComboBox = "";
                    payloadfieldsToadd.Add(alphaFM);

                    alphaFM_DC.FieldName = "Alpha_FM_DC";
                    alphaFM_DC.FieldDisplayString = "Alpha_FM_DC (B3-B4)";
                    alphaFM_DC.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    alphaFM_DC.DefaultValue = "0";
                    alphaFM_DC.Units = null;
                    alphaFM_DC.MinValue = "0";
                    alphaFM_DC.MaxValue = "65536";
                    alphaFM_DC.Multipliers = "";
                    alphaFM_DC.ComboBoxEntries = new List<string>();
                    alphaFM_DC.FieldEnumName = (Int32)TextInputPopupNames.ALPHA_FM_DC;
                    alphaFM_DC.ElementId = 0;
                    alphaFM_DC.SelectedValue = alpha_FM_DC == 0 ? "408" : alpha_FM_DC.ToString();
                    alphaFM_DC.PacketName = "PLAP (0x78)";
                    alphaFM_DC.FieldLength = 3;
                    alphaFM_DC.SelectedComboBox = "";
                    payloadfieldsToadd.Add(alphaFM_DC);

                    gCoilTX.FieldName = "g_coil_TX";
                    gCoilTX.FieldDisplayString = "g_coil_TX (B5-B6)";
                    gCoilTX.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    gCoilTX.DefaultValue = "0";
                    gCoilTX.Units = null;
                    gCoilTX.MinValue = "0";
                    gCoilTX.MaxValue = "65536";
                    gCoilTX.Multipliers = "";
                    gCoilTX.ComboBoxEntries = new List<string>();
                    gCoilTX.FieldEnumName = (Int32)TextInputPopupNames.G_COIL_TX;
                    gCoilTX.ElementId = 0;
                    gCoilTX.SelectedValue = g_coil_TX == 0 ? "10000" : g_coil_TX.ToString();
                    gCoilTX.PacketName = "PLAP (0x78)";
                    gCoilTX.FieldLength = 3;
                    gCoilTX.SelectedComboBox = "";
                    payloadfieldsToadd.Add(gCoilTX);


                }
                else if (msg == AppFrameWork.MsgType.Extended_Control_Error)
                {
                    // Same one-byte, empty-default layout as the Control Error packet above,
                    // labelled for the XCE packet instead.
                    QiPacketField CtrlError = new QiPacketField();
                    CtrlError.FieldName = "Control Error value";
                    CtrlError.FieldDisplayString = "Control Error value (B0-b7:0)";
                    CtrlError.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    CtrlError.DefaultValue = "";
                    CtrlError.Units = "";
                    CtrlError.MinValue = "-127";
                    CtrlError.MaxValue = "128";
                    CtrlError.Multipliers = "";
                    CtrlError.ComboBoxEntries = new List<string>();
                    CtrlError.FieldEnumName = (Int32)TextInputPopupNames.Control_Error_Value;
                    CtrlError.ElementId = 0;
                    CtrlError.SelectedValue = "";
                    CtrlError.PacketName = "XCE (0x19)";
                    CtrlError.FieldLength = 0;
                    CtrlError.SelectedComboBox = "";
                    payloadfieldsToadd.Add(CtrlError);
                }
                else if (msg == AppFrameWork.MsgType.Enabled_Data_Streams)
                {
                    // The stream mask spans bytes B0-B1. Its default is an empty string but its
                    // preselection is "0", so a fresh field starts with no streams selected.
                    QiPacketField StreamMask = new QiPacketField();
                    StreamMask.FieldName = "Streams Bitmask";
                    StreamMask.FieldDisplayString = "Streams Bitmask (B0-B1)";
                    StreamMask.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    StreamMask.DefaultValue = "";
                    StreamMask.Units = "";
                    StreamMask.MinValue = "0";
                    StreamMask.MaxValue = "65536";
                    StreamMask.Multipliers = "";
                    StreamMask.ComboBoxEntries = new List<string>();
                    StreamMask.FieldEnumName = (Int32)TextInputPopupNames.STREAM_RESERVED_BITMASK;
                    StreamMask.ElementId = 0;
                    StreamMask.SelectedValue = "0";
                    StreamMask.PacketName = "EDS (0x29)";
                    StreamMask.FieldLength = 0;
                    StreamMask.SelectedComboBox = "";
                    payloadfieldsToadd.Add(StreamMask);
                }
                else if (msg == AppFrameWork.MsgType.MatedQ25W)
                {
                    // The Mated-Q layout is a reserved byte, three signed two-byte coefficients
                    // (g0, g1, d0), then a reserved block over B7-B12. All use FieldLength 3.
                    QiPacketField reserved = new QiPacketField();
                    QiPacketField g0TX = new QiPacketField();
                    QiPacketField g1TX = new QiPacketField();
                    QiPacketField d0TX = new QiPacketField();

                    reserved.FieldName = "Reserved";
                    reserved.FieldDisplayString = "Reserved (B0)";
                    reserved.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    reserved.DefaultValue = "0";
                    reserved.Units = null;
                    reserved.MinValue = "0";
                    reserved.MaxValue = "255";
                    reserved.Multipliers = "";
                    reserved.ComboBoxEntries = new List<string>();
                    reserved.FieldEnumName = (Int32)TextInputPopupNames.Reserved;
                    reserved.ElementId = 0;
                    reserved.SelectedValue = "0";
                    reserved.PacketName = "Mated-Q Coefficents (0xA8)";
                    reserved.FieldLength = 3;
                    reserved.SelectedComboBox = "";
                    payloadfieldsToadd.Add(reserved);

                    g0TX.FieldName = "g0";
                    g0TX.FieldDisplayString = "g0(B1-B2)";
                    g0TX.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    g0TX.DefaultValue = "0";
                    g0TX.Units = null;
                    g0TX.MinValue = "-32766";
                    g0TX.MaxValue = "32767";
                    g0TX.Multipliers = "";
                    g0TX.ComboBoxEntries = new List<string>();
                    g0TX.FieldEnumName = (Int32)TextInputPopupNames.G0;
                    g0TX.ElementId = 0;
                  
                    // The coefficient is looked up by its CoefficientData_TPR25W key through
                    // GetDatafromDict and converted to a string with ToString. g1 and d0 below
                    // follow the same pattern with their own keys.
                    g0TX.SelectedValue = GetDatafromDict(AppFrameWork.CoefficientData_TPR25W.g0_TX_25W).ToString();
                    g0TX.PacketName = "Mated-Q Coefficents (0xA8)";
                    g0TX.FieldLength = 3;
                    g0TX.SelectedComboBox = "";
                    payloadfieldsToadd.Add(g0TX);

                    g1TX.FieldName = "g1";
                    g1TX.FieldDisplayString = "g1(B3-B4)";
                    g1TX.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    // g1 is the only Mated-Q coefficient whose default comes from a member,
                    // Default_Mated_Q_g1. The defaults for g0 and d0 are fixed at "0".
                    g1TX.DefaultValue = Default_Mated_Q_g1.ToString();
                    g1TX.Units = null;
                    g1TX.MinValue = "-32766";
                    g1TX.MaxValue = "32767";
                    g1TX.Multipliers = "";
                    g1TX.ComboBoxEntries = new List<string>();
                    g1TX.FieldEnumName = (Int32)TextInputPopupNames.G1;
                    g1TX.ElementId = 0;
    
                    g1TX.SelectedValue = GetDatafromDict(AppFrameWork.CoefficientData_TPR25W.g1_TX_25W).ToString();
                    g1TX.PacketName = "Mated-Q Coefficents (0xA8)";
                    g1TX.FieldLength = 3;
                    g1TX.SelectedComboBox = "";
                    payloadfieldsToadd.Add(g1TX);

                    d0TX.FieldName = "d0";
                    d0TX.FieldDisplayString = "d0(B5-B6)";
                    d0TX.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    d0TX.DefaultValue = "0"; 
                    d0TX.Units = null;
                    d0TX.MinValue = "-32766";
                    d0TX.MaxValue = "32767";
                    d0TX.Multipliers = "";
                    d0TX.ComboBoxEntries = new List<string>();
                    d0TX.FieldEnumName = (Int32)TextInputPopupNames.D0;
                    d0TX.ElementId = 0;
                    d0TX.SelectedValue = GetDatafromDict(AppFrameWork.CoefficientData_TPR25W.d0_TX_25W).ToString();
                    d0TX.PacketName = "Mated-Q Coefficents (0xA8)";
                    d0TX.FieldLength = 3;
                    d0TX.SelectedComboBox = "";
                    payloadfieldsToadd.Add(d0TX);


                    // A new object is required here because the first reserved descriptor is
                    // already in the list. Reassigning fields on that same instance would change
                    // the B0 entry, leaving two references to one object labelled B7-B12.
                    reserved = new QiPacketField();
                    reserved.FieldName = "Reserved";
                    reserved.FieldDisplayString = "Reserved (B7-B12)";
                    reserved.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    reserved.DefaultValue = "0";
                    reserved.Units = null;
                    reserved.MinValue = "0";
                    reserved.MaxValue = "1152921504606846975";
                    reserved.Multipliers = "";
                    reserved.ComboBoxEntries = new List<string>();
                    reserved.FieldEnumName = (Int32)TextInputPopupNames.Reserved;
                    reserved.ElementId = 0;
                    reserved.SelectedValue = "0";
                    reserved.PacketName = "Mated-Q Coefficents (0xA8)";
                    reserved.FieldLength = 3;
                    reserved.SelectedComboBox = "";
                    payloadfieldsToadd.Add(reserved);
                }
                else if (msg == AppFrameWork.MsgType.Power_Loss_Accounting_parameters_2)
                {
                    // PLAP_2 is laid out as a reserved byte, g_Coil_Tx in B1-B2, two signed
                    // coefficients in B3-B6, a five-bit reserved field at the top of B7, and
                    // Alpha_FM_vRECT running from B7 to B9.
                    QiPacketField reserved = new QiPacketField();
                    QiPacketField gCoilTX = new QiPacketField();
                    QiPacketField AlphaITX = new QiPacketField();
                    QiPacketField AlphaIRec = new QiPacketField();
                    QiPacketField reserved2 = new QiPacketField();
                    QiPacketField AlphaVrect = new QiPacketField();

                    reserved.FieldName = "Reserved";
                    reserved.FieldDisplayString = "Reserved (B0)";
                    reserved.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    reserved.DefaultValue = "0";
                    reserved.Units = null;
                    reserved.MinValue = "0";
                    reserved.MaxValue = "255";
                    reserved.Multipliers = "";
                    reserved.ComboBoxEntries = new List<string>();
                    reserved.FieldEnumName = (Int32)TextInputPopupNames.Reserved;
                    reserved.ElementId = 0;
                    reserved.SelectedValue = "0";
                    reserved.PacketName = "PLAP_2 (0x90)";
                    reserved.FieldLength = 3;
                    reserved.SelectedComboBox = "";
                    payloadfieldsToadd.Add(reserved);

                    gCoilTX.FieldName = "g_Coil_Tx";
                    gCoilTX.FieldDisplayString = "g_Coil_Tx (B1 - B2)";
                    gCoilTX.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    gCoilTX.DefaultValue = "0";
                    gCoilTX.Units = null;
                    gCoilTX.MinValue = "0";
                    gCoilTX.MaxValue = "65535";
                    gCoilTX.Multipliers = "";
                    gCoilTX.ComboBoxEntries = new List<string>();
                    gCoilTX.FieldEnumName = (Int32)TextInputPopupNames.POWER_LOSS_G_COIL_25W;
                    gCoilTX.ElementId = 0;

                    // g_Coil_Tx always preselects 20000 here. Unlike the PLAP and PLAPX packets,
                    // it is not taken from GetPLAP_alpha_params or the coefficient dictionary,
                    // while its default stays "0".
                    gCoilTX.SelectedValue = "20000";
                    gCoilTX.PacketName = "PLAP_2 (0x90)";
                    gCoilTX.FieldLength = 3;
                    gCoilTX.SelectedComboBox = "";
                    payloadfieldsToadd.Add(gCoilTX);

                    AlphaITX.FieldName = "Alpha_FM_ITX";
                    AlphaITX.FieldDisplayString = "Alpha_FM_ITX (B3 - B4)";
                    AlphaITX.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    // Defaults come from the Default_Alpha_FM_* members, and selections come from
                    // GetDatafromDict with the matching key. Default and selection can therefore
                    // differ when the dictionary holds another value.
                    AlphaITX.DefaultValue = Default_Alpha_FM_ITX.ToString();
                    AlphaITX.Units = null;
                    AlphaITX.MinValue = "-32766";
                    AlphaITX.MaxValue = "32767";
                    AlphaITX.Multipliers = "";
                    AlphaITX.ComboBoxEntries = new List<string>();
                    AlphaITX.FieldEnumName = (Int32)TextInputPopupNames.ALPHA_FM_ITX;
                    AlphaITX.ElementId = 0;
                    AlphaITX.SelectedValue = GetDatafromDict(AppFrameWork.CoefficientData_TPR25W.Alpha_FM_ITX).ToString();
                    AlphaITX.PacketName = "PLAP_2 (0x90)";
                    AlphaITX.FieldLength = 3;
                    AlphaITX.SelectedComboBox = "";
                    payloadfieldsToadd.Add(AlphaITX);

                    AlphaIRec.FieldName = "Alpha_FM_IRECT";
                    AlphaIRec.FieldDisplayString = "Alpha_FM_IRECT (B5 - B6)";
                    AlphaIRec.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    AlphaIRec.DefaultValue = Default_Alpha_FM_IRECT.ToString();
                    AlphaIRec.Units = null;
                    AlphaIRec.MinValue = "-32766";
                    AlphaIRec.MaxValue = "32767";
                    AlphaIRec.Multipliers = "";
                    AlphaIRec.ComboBoxEntries = new List<string>();
                    AlphaIRec.FieldEnumName = (Int32)TextInputPopupNames.ALPHA_FM_IRECT;
                    AlphaIRec.ElementId = 0;
                    AlphaIRec.SelectedValue = GetDatafromDict(AppFrameWork.CoefficientData_TPR25W.Alpha_FM_IRECT).ToString();
                    AlphaIRec.PacketName = "PLAP_2 (0x90)";
                    AlphaIRec.FieldLength = 3;
                    AlphaIRec.SelectedComboBox = "";
                    payloadfieldsToadd.Add(AlphaIRec);

                    // This reserved field takes bits 7..3 of byte 7, five bits, hence 0..31.
                    // Alpha_FM_vRECT continues in the rest of B7 through B9, which is why its
                    // range is much wider than that of the two-byte coefficients.
                    reserved2.FieldName = "Reserved";
                    reserved2.FieldDisplayString = "Reserved (B7-b7:3)";
                    reserved2.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    reserved2.DefaultValue = "0";
                    reserved2.Units = null;
                    reserved2.MinValue = "0";
                    reserved2.MaxValue = "31";
                    reserved2.Multipliers = "";
                    reserved2.ComboBoxEntries = new List<string>();
                    reserved2.FieldEnumName = (Int32)TextInputPopupNames.Reserved;
                    reserved2.ElementId = 0;
                    reserved2.SelectedValue = "0";
                    reserved2.PacketName = "PLAP_2 (0x90)";
                    reserved2.FieldLength = 3;
                    reserved2.SelectedComboBox = "";
                    payloadfieldsToadd.Add(reserved2);

                    AlphaVrect.FieldName = "Alpha_FM_vRECT";
                    AlphaVrect.FieldDisplayString = "Alpha_FM_vRECT (B7 - B9)";
                    AlphaVrect.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    AlphaVrect.DefaultValue = Default_Alpha_FM_VRECT.ToString();
                    AlphaVrect.Units = null;
                    AlphaVrect.MinValue = "-262142";
                    AlphaVrect.MaxValue = "262143";
                    AlphaVrect.Multipliers = "";
                    AlphaVrect.ComboBoxEntries = new List<string>();
                    AlphaVrect.FieldEnumName = (Int32)TextInputPopupNames.ALPHA_FM_VRECT;
                    AlphaVrect.ElementId = 0;
                    AlphaVrect.SelectedValue = GetDatafromDict(AppFrameWork.CoefficientData_TPR25W.Alpha_FM_VRECT).ToString();
                    AlphaVrect.PacketName = "PLAP_2 (0x90)";
                    AlphaVrect.FieldLength = 3;
                    AlphaVrect.SelectedComboBox = "";
                    payloadfieldsToadd.Add(AlphaVrect);

                }
                else if (msg == AppFrameWork.MsgType.Mode_Select_Request)
                {
                    // The Mode Select Request packs five fields into byte 0 from the top bit down:
                    // Preference b7:6, Reserved b5, Main_Mode b4:3, Reserved b2:1, and Aux_Mode
                    // b0. Their widths add up to 2 + 1 + 2 + 2 + 1 = 8 bits.
                    QiPacketField Preference = new QiPacketField();
                    QiPacketField RectAndOTGF = new QiPacketField();
                    QiPacketField MainMode = new QiPacketField();
                    QiPacketField AuxMode = new QiPacketField();

                    Preference.FieldName = "Preference";
                    Preference.FieldDisplayString = "Preference (B0-b7:6)";
                    Preference.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    Preference.DefaultValue = "0";
                    Preference.Units = null;
                    Preference.MinValue = "0";
                    Preference.MaxValue = "3";
                    Preference.Multipliers = "";
                    Preference.ComboBoxEntries = new List<string>();
                    Preference.FieldEnumName = (Int32)TextInputPopupNames.PREFERENCE;
                    Preference.ElementId = 0;
                    Preference.SelectedValue = "0";
                    Preference.PacketName = "Mode Select Request (0x13)";
                    Preference.FieldLength = 3;
                    Preference.SelectedComboBox = "";
                    payloadfieldsToadd.Add(Preference);

                    // The variable name differs from the field, which is labelled and configured
                    // as a reserved single bit (b5, 0..1).
                    RectAndOTGF.FieldName = "Reserved";
                    RectAndOTGF.FieldDisplayString = "Reserved (B0-b5)";
                    RectAndOTGF.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    RectAndOTGF.DefaultValue = "0";
                    RectAndOTGF.Units = null;
                    RectAndOTGF.MinValue = "0";
                    RectAndOTGF.MaxValue = "1";
                    RectAndOTGF.Multipliers = "";
                    RectAndOTGF.ComboBoxEntries = new List<string>();
                    RectAndOTGF.FieldEnumName = (Int32)TextInputPopupNames.Reserved;
                    RectAndOTGF.ElementId = 0;
                    RectAndOTGF.SelectedValue = "0";
                    RectAndOTGF.PacketName = "Mode Select Request (0x13)";
                    RectAndOTGF.FieldLength = 3;
                    RectAndOTGF.SelectedComboBox = "";
                    payloadfieldsToadd.Add(RectAndOTGF);

                    MainMode.FieldName = "Main_Mode";
                    MainMode.FieldDisplayString = "Main_Mode (B0-b4:3)";
                    MainMode.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    MainMode.DefaultValue = "0";
                    MainMode.Units = null;
                    MainMode.MinValue = "0";
                    MainMode.MaxValue = "3";
                    MainMode.Multipliers = "";
                    MainMode.ComboBoxEntries = new List<string>();
                    // Main_Mode uses the same 0..3 range as Preference.
                    MainMode.FieldEnumName = (Int32)TextInputPopupNames.MAIN_MODE;
                    MainMode.ElementId = 0;
                    MainMode.SelectedValue = "0";
                    MainMode.PacketName = "Mode Select Request (0x13)";
                    MainMode.FieldLength = 3;
                    MainMode.SelectedComboBox = "";
                    payloadfieldsToadd.Add(MainMode);

                    // A new object is needed because the first reserved descriptor is already in
                    // the list. Without it, relabelling this one as b2:1 with range 0..3 would
                    // also change the b5 entry.
                    RectAndOTGF = new QiPacketField();
                    RectAndOTGF.FieldName = "Reserved";
                    RectAndOTGF.FieldDisplayString = "Reserved (B0-b2:1)";
                    RectAndOTGF.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    RectAndOTGF.DefaultValue = "0";
                    RectAndOTGF.Units = null;
                    RectAndOTGF.MinValue = "0";
                    RectAndOTGF.MaxValue = "3";
                    RectAndOTGF.Multipliers = "";
                    RectAndOTGF.ComboBoxEntries = new List<string>();
                    RectAndOTGF.FieldEnumName = (Int32)TextInputPopupNames.Reserved;
                    RectAndOTGF.ElementId = 0;
                    RectAndOTGF.SelectedValue = "0";
                    RectAndOTGF.PacketName = "Mode Select Request (0x13)";
                    RectAndOTGF.FieldLength = 3;
                    RectAndOTGF.SelectedComboBox = "";
                    payloadfieldsToadd.Add(RectAndOTGF);

                    // Aux_Mode is the lowest bit of byte 0 (0..1) and completes the byte.
                    AuxMode.FieldName = "Aux_Mode";
                    AuxMode.FieldDisplayString = "Aux_Mode (B0-b0)";
                    AuxMode.FieldType = (Int32)AppFrameWork.FCD_FormFields.QI15_TextInput_DcTestNumeric;
                    AuxMode.DefaultValue = "0";
                    AuxMode.Units = null;
                    AuxMode.MinValue = "0";
                    AuxMode.MaxValue = "1";
                    AuxMode.Multipliers = "";
                    AuxMode.ComboBoxEntries = new List<string>();
                    AuxMode.FieldEnumName = (Int32)TextInputPopupNames.AuxModeRequest;
                    AuxMode.ElementId = 0;
                    AuxMode.SelectedValue = "0";
                    AuxMode.PacketName = "Mode Select Request (0x13)";
                    AuxMode.FieldLength = 3;
                    AuxMode.SelectedComboBox = "";
                    payloadfieldsToadd.Add(AuxMode);


                }
            }



            // Returns the list built above. It is empty when msg matched no block, for example
            // Extended_Identification when MPP custom mode is off, or any MsgType this method does
            // not handle.
            return payloadfieldsToadd;
        }

    }
}
