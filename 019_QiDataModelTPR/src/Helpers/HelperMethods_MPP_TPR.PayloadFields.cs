/*
 * Turns a message type into an ordered list of QiPacketField descriptors for that message's
 * payload. Each descriptor holds a label with a position tag, the control type, text bounds, a
 * default and a preselected value, a units string and the packet name. The method branches once on
 * the message type and appends fields in the order they are added. Several defaults, field lengths
 * and even which fields appear depend on the mode and coil type read from LordeLix.QIHelper during
 * the call. The optional Freq text changes a few Configuration selections. GROUPID, hold-off,
 * ECAP, PLAPX, PLAP, XCE and EDS messages produce fields only in MPP custom mode, and any
 * unmatched case returns an empty list.
 */
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel.Models;

namespace QiDataModelTPR.Helpers
{
    /// <summary>
    /// Builds the editable field definitions for one packet payload. Each QiPacketField carries its
    /// display label, bounds, defaults and the packet it belongs to. Mode-dependent values are read
    /// from LordeLix.QIHelper at call time, so build the list again after the spec mode or
    /// coil type changes.
    /// </summary>
    public partial class HelperMethods_MPP_TPR
    {
        /// <summary>
        /// Returns a new list on every call, so callers can edit or keep it without affecting later
        /// calls. Freq is read only in the Configuration branch. It is compared as exact text:
        /// "360" and "128" are the values tested, and the default empty string falls into the "not
        /// 360" case there. The first if/else-if chain covers Signal_Strength, Identification,
        /// Configuration and Control_Error. The later MPP block is a separate if, so it is also
        /// evaluated after those branches, but none of its inner cases match them.
        /// </summary>
        public List<QiPacketField> UpdatePayloadData(MsgType msg, string Freq = "")
        {
            // List order is the order of the Add calls below, and a caller sees fields in exactly
            // that order. If no branch matches, the list is returned empty rather than null.
            List<QiPacketField> QiPacketFieldsData = new List<QiPacketField>();

            // Produces one field with empty default and selected values. Its FieldLength is 0, a
            // value also used by the Control Error, hold-off, XCE and EDS single-field packets.
            if (msg == MsgType.Signal_Strength)
            {
                QiPacketField SetSignalStrength = new QiPacketField();
                SetSignalStrength.FieldName = "Signal_Strength_value";
                SetSignalStrength.FieldDisplayString = "Signal Strength Value (B0-b7:0)";
                SetSignalStrength.FieldType = (FieldType.TEXT_FIELD);
                SetSignalStrength.DefaultValue = "";
                SetSignalStrength.Units = "";
                SetSignalStrength.MinValue = "0";
                // Bounds are stored as text; 0 to 255 is the range of one unsigned byte.
                SetSignalStrength.MaxValue = "255";
                SetSignalStrength.Multipliers = "";
                SetSignalStrength.ComboBoxEntries = new List<string>();
                SetSignalStrength.FieldEnumName = (FieldEnumType.SIGNAL_STRENGTH_VALUE);
                SetSignalStrength.ElementId = 0x0;
                SetSignalStrength.SelectedValue = "";
                // PacketName is the same literal on every field of a packet. Keep it identical
                // when adding a field to this packet so that anything grouping by name still finds
                // the field.
                SetSignalStrength.PacketName = "Signal Strength (0x01)";
                SetSignalStrength.FieldLength = 0;
                SetSignalStrength.SelectedComboBox = "";
                QiPacketFieldsData.Add(SetSignalStrength);
            }
            else if (msg == MsgType.Identification)
            {
                // Six descriptors are created up front. SetBasicDeviceId and SetCountryCode are
                // alternatives, and at most one of them is added depending on the mode. All
                // Identification fields use FieldLength 4.
                QiPacketField SetMajorVersion = new QiPacketField();
                QiPacketField SetMinorVersion = new QiPacketField();
                QiPacketField SetManufacturerCode = new QiPacketField();
                QiPacketField SetExt = new QiPacketField();
                QiPacketField SetBasicDeviceId = new QiPacketField();
                QiPacketField SetCountryCode = new QiPacketField();
                // Major Version is the first Identification field and is added in every mode.
                SetMajorVersion.FieldEnumName = FieldEnumType.MAJOR_VERSION;
                SetMajorVersion.FieldName = "Major Version";
                SetMajorVersion.FieldDisplayString = "Major Version(B0-b7:4)";
                SetMajorVersion.FieldType = FieldType.TEXT_FIELD;
                SetMajorVersion.Units = "hex";
                SetMajorVersion.MinValue = "0";
                // The upper bound of 15 is the largest value of four bits.
                SetMajorVersion.MaxValue = "15";
                SetMajorVersion.Multipliers = "";
                SetMajorVersion.ComboBoxEntries = new List<string>();
                SetMajorVersion.ElementId = 0x0;
                SetMajorVersion.SelectedComboBox = "";
                SetMajorVersion.PacketName = "Identification Packet (0x71)";
                // MPP custom mode preselects 2, and every other mode preselects 1. The default and
                // the selected value are kept equal, so restoring defaults does not change this
                // field.
                if (LordeLix.QIHelper.IsMPPCustomMode())
                {
                    SetMajorVersion.DefaultValue = "2";
                    SetMajorVersion.SelectedValue = "2";
                }
                else
                {
                    SetMajorVersion.DefaultValue = "1";
                    SetMajorVersion.SelectedValue = "1";
                }
                SetMajorVersion.FieldLength = 4;
                QiPacketFieldsData.Add(SetMajorVersion);

                // Minor Version is always added, but the code below gives it a value only for
                // specific mode and coil combinations. In any other combination, DefaultValue and
                // SelectedValue are never assigned here.
                SetMinorVersion.FieldEnumName = FieldEnumType.MINOR_VERSION;
                SetMinorVersion.FieldName = "Minor Version";
                SetMinorVersion.FieldDisplayString = "Minor Version(B0-b4:0)";
                SetMinorVersion.FieldType = FieldType.TEXT_FIELD;
                SetMinorVersion.Units = "hex";
                SetMinorVersion.MinValue = "0";
                SetMinorVersion.MaxValue = "15";
                SetMinorVersion.Multipliers = "";
                SetMinorVersion.ComboBoxEntries = new List<string>();
                SetMinorVersion.ElementId = 0x1;
                SetMinorVersion.PacketName = "Identification Packet (0x71)";
                SetMinorVersion.FieldLength = 4;
                SetMinorVersion.SelectedComboBox = "";
                // The checks run in order: QEARLY first, then QBASIC, then MPP custom mode. QEARLY
                // always gives 3 whatever the coil type. This field looks at the coil type only
                // under QBASIC or MPP custom mode.
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.QEARLY)
                {
                    SetMinorVersion.SelectedValue = "3";
                    SetMinorVersion.DefaultValue = "3";
                }
                else if (LordeLix.QIHelper.CustomVer == CustomModeVersion.QBASIC)
                {
                    //As per latest base spec, only few coil type can choose Minimum version as 0 changes
                    if (LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.APP_TYPE1 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.APP_TYPE2 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.APP_TYPE3 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.APP_TYPE4 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.APP_TYPE5 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.MPP_TYPE_A4 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.MPP_TYPE_A5 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.MPP_TYPE_A6)
                    {
                        // First QBASIC coil group: APP_TYPE1 to APP_TYPE5 and MPP_TYPE_A4 to
                        // MPP_TYPE_A6. For example, QBASIC with APP_TYPE3 gives 0 for both default
                        // and selection. The same coil list reappears in the Configuration branch
                        // to zero the window values, so the two lists have to stay in step.
                        SetMinorVersion.SelectedValue = "0";
                        SetMinorVersion.DefaultValue = "0";
                    }
                    else if (LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.TX_ACTIVE ||
                             LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.MPP_TYPE_D)
                    {
                        // Second QBASIC group: TX_ACTIVE and MPP_TYPE_D give 1. A QBASIC coil in
                        // none of the three groups leaves the field without a value from this
                        // method.
                        SetMinorVersion.SelectedValue = "1";
                        SetMinorVersion.DefaultValue = "1";
                    }
                    else if (LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.DELTAVI5 ||
                             LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.ACP3 ||
                             LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.MPP_TYPE_B4 ||
                             LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.ACPC ||
                             LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.MPP_TYPE_B5 ||
                             LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.MPP_TYPE_T ||
                             LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.APC7)
                    {
                        // Third QBASIC group gives 2. It overlaps the coils that get Neg = 1 in
                        // the Configuration branch, except that the Neg list also includes
                        // MPP_TYPE_T2.
                        SetMinorVersion.SelectedValue = "2";
                        SetMinorVersion.DefaultValue = "2";
                    }
                }
                else if (LordeLix.QIHelper.IsMPPCustomMode())
                {
                    //As per latest base spec, only few coil type can choose Minimum version as 0 changes
                    if (LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.MPP_TYPE_A1)
                    {
                        // In MPP custom mode only MPP_TYPE_A1 gets a value (0). Every other MPP
                        // coil leaves Minor Version unassigned here.
                        SetMinorVersion.SelectedValue = "0";
                        SetMinorVersion.DefaultValue = "0";
                    }
                }
                // Added after the branch in all cases, so the list position is second regardless
                // of which value, if any, was assigned.
                QiPacketFieldsData.Add(SetMinorVersion);

                // Manufacturer Code is the third Identification field in every mode. Only its
                // values depend on the mode.
                SetManufacturerCode.FieldName = "Manufacturer Code";
                SetManufacturerCode.FieldDisplayString = "Manufacturer Code(B1-B2)";
                SetManufacturerCode.FieldType = FieldType.TEXT_FIELD;
                // Under QBASIC or QEARLY, the default and selection are both "010E". In MPP custom
                // mode, the default stays "010E" but the selection is "005A", so a
                // restore-to-default in MPP mode changes the transmitted value. If no branch
                // matches, both stay unassigned.
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.QBASIC || LordeLix.QIHelper.CustomVer == CustomModeVersion.QEARLY)
                {
                    SetManufacturerCode.DefaultValue = "010E";
                    SetManufacturerCode.SelectedValue = "010E";
                }
                else if (LordeLix.QIHelper.IsMPPCustomMode())
                {
                    SetManufacturerCode.DefaultValue = "010E";
                    SetManufacturerCode.SelectedValue = "005A";
                }
                SetManufacturerCode.Units = "hex";
                SetManufacturerCode.MinValue = "0";
                // 65535 is the largest 16-bit value, which is room for four hex digits such as
                // "010E".
                SetManufacturerCode.MaxValue = "65535";
                SetManufacturerCode.Multipliers = "";
                SetManufacturerCode.ComboBoxEntries = new List<string>();
                SetManufacturerCode.FieldEnumName = FieldEnumType.MANUFACTURE_CODE;
                SetManufacturerCode.ElementId = 0x2;
                SetManufacturerCode.PacketName = "Identification Packet (0x71)";
                SetManufacturerCode.FieldLength = 4;
                SetManufacturerCode.SelectedComboBox = "";
                QiPacketFieldsData.Add(SetManufacturerCode);

                // Ext is shown as a checkbox. Its default is "0" but it starts selected as "1", so
                // a reset flips it off.
                SetExt.FieldName = "Ext";
                SetExt.FieldDisplayString = "Ext(B3-b7:7)";
                SetExt.FieldType = FieldType.CHECK_BOX;
                SetExt.DefaultValue = "0";
                SetExt.Units = "";
                SetExt.MinValue = "0";
                SetExt.MaxValue = "1";
                SetExt.Multipliers = "";
                SetExt.ComboBoxEntries = new List<string>();
                SetExt.FieldEnumName = FieldEnumType.EXT;
                SetExt.ElementId = 0x3;
                SetExt.SelectedValue = "1";
                SetExt.PacketName = "Identification Packet (0x71)";
                SetExt.FieldLength = 4;
                SetExt.SelectedComboBox = "";
                QiPacketFieldsData.Add(SetExt);

                // Exactly one of the two device identifiers is added when one of these branches
                // matches. Both use ElementId 0x4 and therefore take the same slot in the packet
                // layout. If neither the QBASIC/QEARLY test nor the MPP test passes, neither
                // identifier is added.
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.QBASIC || LordeLix.QIHelper.CustomVer == CustomModeVersion.QEARLY)
                {
                    SetBasicDeviceId.FieldName = "Basic Device Identifier";
                    SetBasicDeviceId.FieldDisplayString = "Basic Device Identifier(B3-B6)";
                    SetBasicDeviceId.FieldType = FieldType.TEXT_FIELD;
                    SetBasicDeviceId.DefaultValue = "30313235";
                    SetBasicDeviceId.Units = "hex";
                    SetBasicDeviceId.MinValue = "0";
                    // 2147483647 is the largest signed 32-bit integer. It is an upper bound on the
                    // value typed into this hex-unit field.
                    SetBasicDeviceId.MaxValue = "2147483647";
                    SetBasicDeviceId.Multipliers = "";
                    SetBasicDeviceId.ComboBoxEntries = new List<string>();
                    SetBasicDeviceId.FieldEnumName = FieldEnumType.BASIC_DEVICE_ID;
                    SetBasicDeviceId.ElementId = 0x4;
                    SetBasicDeviceId.SelectedValue = "30313235";
                    SetBasicDeviceId.PacketName = "Identification Packet (0x71)";
                    SetBasicDeviceId.FieldLength = 4;
                    SetBasicDeviceId.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetBasicDeviceId);
                }
                else if (LordeLix.QIHelper.IsMPPCustomMode())
                {
                    // In MPP custom mode, the SetCountryCode descriptor is the one that carries
                    // the Random Identifier field, with the enum value RANDOM_ID.
                    SetCountryCode.FieldName = "Random Identifier";
                    SetCountryCode.FieldDisplayString = "Random Identifier(B3-B5-b7:3)";
                    SetCountryCode.FieldType = FieldType.TEXT_FIELD;
                    SetCountryCode.DefaultValue = "1839B";
                    SetCountryCode.Units = "hex";
                    SetCountryCode.MinValue = "0";
                    SetCountryCode.MaxValue = "100000";
                    SetCountryCode.Multipliers = "";
                    SetCountryCode.ComboBoxEntries = new List<string>();
                    SetCountryCode.FieldEnumName = FieldEnumType.RANDOM_ID;
                    SetCountryCode.ElementId = 0x4;
                    SetCountryCode.SelectedValue = "1839B";
                    SetCountryCode.PacketName = "Identification Packet (0x71)";
                    SetCountryCode.FieldLength = 4;
                    SetCountryCode.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetCountryCode);
                }

                // Only in MPP custom mode does a reserved field follow the identifier, giving MPP
                // mode six Identification fields against five in QBASIC or QEARLY. Its selected
                // value "111" differs from its default "0".
                if (LordeLix.QIHelper.IsMPPCustomMode())
                {
                    QiPacketField SetReservedFieldInPkt = new QiPacketField();
                    SetReservedFieldInPkt.FieldName = "Reserved";
                    SetReservedFieldInPkt.FieldDisplayString = "Reserved (B5-b2:0 - B6)";
                    SetReservedFieldInPkt.FieldType = FieldType.TEXT_FIELD;
                    SetReservedFieldInPkt.DefaultValue = "0";
                    SetReservedFieldInPkt.Units = "";
                    SetReservedFieldInPkt.MinValue = "0";
                    // Bounds are text, so MaxValue 2048 is whatever the consumer parses from this
                    // string.
                    SetReservedFieldInPkt.MaxValue = "2048";
                    SetReservedFieldInPkt.Multipliers = "";
                    SetReservedFieldInPkt.ComboBoxEntries = new List<string>();
                    SetReservedFieldInPkt.FieldEnumName = FieldEnumType.RESERVED;
                    SetReservedFieldInPkt.ElementId = 0x5;
                    SetReservedFieldInPkt.SelectedValue = "111";
                    SetReservedFieldInPkt.PacketName = "Identification Packet (0x71)";
                    SetReservedFieldInPkt.FieldLength = 4;
                    SetReservedFieldInPkt.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetReservedFieldInPkt);
                }
            }
            else if (msg == MsgType.Configuration)
            {
                // All twenty Configuration descriptors are created before any is added. The shared
                // ones (Zero, Reserved, Count, Window Size and Offset, Neg, Polarity, Depth) are
                // filled once and then appended by whichever mode block runs. This lets each block
                // choose its own order, with the shared objects shared rather than rebuilt.
                QiPacketField SetPowerClass = new QiPacketField();
                QiPacketField SetWindowSize = new QiPacketField();
                QiPacketField SetWindowOffset = new QiPacketField();
                QiPacketField SetNeg = new QiPacketField();
                QiPacketField SetPolarity = new QiPacketField();
                QiPacketField SetDepth = new QiPacketField();
                QiPacketField SetZero = new QiPacketField();
                QiPacketField SetReservedFieldInPkt = new QiPacketField();
                QiPacketField SetCount = new QiPacketField();
                QiPacketField SetMaxPowerValue = new QiPacketField();
                QiPacketField SetProp = new QiPacketField();
                QiPacketField SetReserved3 = new QiPacketField();
                QiPacketField SetReserved4 = new QiPacketField();
                QiPacketField SetReferencePower = new QiPacketField();
                QiPacketField SetZero2 = new QiPacketField();
                QiPacketField SetInitial = new QiPacketField();
                QiPacketField SetReserved2 = new QiPacketField();
                QiPacketField SetOB = new QiPacketField();
                QiPacketField SetBufferSize = new QiPacketField();
                QiPacketField SetDup = new QiPacketField();

                // Power Class is filled and added before any mode check, so it is the first field
                // of every Configuration list. When none of the three mode blocks below runs, the
                // list holds Power Class alone.
                SetPowerClass.FieldName = "Power_Class";
                SetPowerClass.FieldDisplayString = "Power Class (B0-b7:6)";
                SetPowerClass.FieldType = FieldType.CHECK_BOX;
                SetPowerClass.DefaultValue = "0";
                SetPowerClass.Units = "";
                SetPowerClass.MinValue = "0";
                SetPowerClass.MaxValue = "3";
                SetPowerClass.Multipliers = "";
                SetPowerClass.ComboBoxEntries = new List<string>();
                SetPowerClass.FieldEnumName = FieldEnumType.POWER_CLASS;
                SetPowerClass.ElementId = 0x0;
                SetPowerClass.SelectedValue = "0";
                SetPowerClass.PacketName = "Configuration (0x51)";
                // Every shared Configuration field takes FieldLength 12 under QBASIC and 15
                // otherwise. The MPP-only and QEARLY-only fields hard-code 15, and the QBASIC-only
                // fields hard-code 12, which matches this rule.
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.QBASIC) SetPowerClass.FieldLength = 12;
                else SetPowerClass.FieldLength = 15;
                SetPowerClass.SelectedComboBox = "";
                QiPacketFieldsData.Add(SetPowerClass);

                // Filled here but not added yet. It is appended later inside each mode block,
                // after that block's own leading fields.
                SetZero.FieldName = "Zero";
                SetZero.FieldDisplayString = "Zero (B2:b3)";
                SetZero.FieldType = FieldType.CHECK_BOX;
                SetZero.DefaultValue = "0";
                SetZero.Units = "";
                SetZero.MinValue = "0";
                SetZero.MaxValue = "1";
                SetZero.Multipliers = "";
                SetZero.ComboBoxEntries = new List<string>();
                SetZero.FieldEnumName = FieldEnumType.ZERO;
                SetZero.ElementId = 0x5;
                SetZero.SelectedValue = "0";
                SetZero.PacketName = "Configuration (0x51)";
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.QBASIC) SetZero.FieldLength = 12;
                else SetZero.FieldLength = 15;
                SetZero.SelectedComboBox = "";

                // This single reserved descriptor is added second in whichever mode block runs,
                // right after Reference Power or Maximum Power Value.
                SetReservedFieldInPkt.FieldName = "Reserved";
                SetReservedFieldInPkt.FieldDisplayString = "Reserved (B1:B1)";
                SetReservedFieldInPkt.FieldType = FieldType.TEXT_FIELD;
                SetReservedFieldInPkt.DefaultValue = "0";
                SetReservedFieldInPkt.Units = "hex";
                SetReservedFieldInPkt.MinValue = "0";
                SetReservedFieldInPkt.MaxValue = "255";
                SetReservedFieldInPkt.Multipliers = "";
                SetReservedFieldInPkt.ComboBoxEntries = new List<string>();
                SetReservedFieldInPkt.FieldEnumName = FieldEnumType.RESERVED;
                SetReservedFieldInPkt.ElementId = 0x2;
                SetReservedFieldInPkt.SelectedValue = "0";
                SetReservedFieldInPkt.PacketName = "Configuration (0x51)";
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.QBASIC) SetReservedFieldInPkt.FieldLength = 12;
                else SetReservedFieldInPkt.FieldLength = 15;
                SetReservedFieldInPkt.SelectedComboBox = "";
                // isReservedPkt is set on this descriptor and on the two QBASIC reserved fields
                // further down, but not on the other reserved-named fields in this method.
                SetReservedFieldInPkt.isReservedPkt = true;

                // Count has a default of "0" and starts with a selection of "0". The Freq check
                // two lines later can change only the selection.
                SetCount.FieldName = "Count";
                SetCount.FieldDisplayString = "Count (B2-b2:0)";
                SetCount.FieldType = FieldType.CHECK_BOX;
                SetCount.DefaultValue = "0";
                SetCount.Units = "";
                SetCount.MinValue = "0";
                SetCount.MaxValue = "7";
                SetCount.Multipliers = "";
                SetCount.ComboBoxEntries = new List<string>();
                SetCount.FieldEnumName = FieldEnumType.COUNT;
                SetCount.ElementId = 0x6;
                SetCount.SelectedValue = "0";
                SetCount.PacketName = "Configuration (0x51)";
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.QBASIC) SetCount.FieldLength = 12;
                else SetCount.FieldLength = 15;
                // Freq "360" or "128" selects 1, and anything else, including the default "",
                // keeps 0. For example, UpdatePayloadData(MsgType.Configuration, "128") yields
                // Count selected 1 but default 0.
                if (Freq == "360" || Freq == "128") SetCount.SelectedValue = "1";
                SetCount.SelectedComboBox = "";

                // Window Size default is 64 ms. Its bounds and those of Window Offset are
                // multiples of the Multipliers value 4: 124 = 31 × 4 and 28 = 7 × 4.
                SetWindowSize.FieldName = "Window_Size";
                SetWindowSize.FieldDisplayString = "Window Size (B3-b7:3)";
                SetWindowSize.FieldType = FieldType.CHECK_BOX;
                SetWindowSize.DefaultValue = "64";
                SetWindowSize.Units = "ms";
                SetWindowSize.MinValue = "0";
                SetWindowSize.MaxValue = "124";
                SetWindowSize.Multipliers = "4";
                SetWindowSize.ComboBoxEntries = new List<string>();
                SetWindowSize.FieldEnumName = FieldEnumType.WINDOW_SIZE;
                SetWindowSize.ElementId = 0x7;
                // The selection follows the mode: 64 under QBASIC or QEARLY, 32 under MPP custom
                // mode, and unassigned otherwise. The default stays 64 in every case, and the
                // QBASIC coil check below can still override both.
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.QBASIC || LordeLix.QIHelper.CustomVer == CustomModeVersion.QEARLY) SetWindowSize.SelectedValue = "64";
                else if (LordeLix.QIHelper.IsMPPCustomMode()) { SetWindowSize.SelectedValue = "32"; }
                SetWindowSize.PacketName = "Configuration (0x51)";
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.QBASIC) SetWindowSize.FieldLength = 12;
                else SetWindowSize.FieldLength = 15;
                SetWindowSize.SelectedComboBox = "";

                SetWindowOffset.FieldName = "Window_Offset";
                SetWindowOffset.FieldDisplayString = "Window Offset (B3-b2:0)";
                SetWindowOffset.FieldType = FieldType.CHECK_BOX;
                SetWindowOffset.DefaultValue = "16";
                SetWindowOffset.Units = "ms";
                SetWindowOffset.MinValue = "0";
                SetWindowOffset.MaxValue = "28";
                SetWindowOffset.Multipliers = "4";
                SetWindowOffset.ComboBoxEntries = new List<string>();
                SetWindowOffset.FieldEnumName = FieldEnumType.WINDOW_OFFSET;
                SetWindowOffset.ElementId = 0x8;
                SetWindowOffset.SelectedValue = "16";
                SetWindowOffset.PacketName = "Configuration (0x51)";
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.QBASIC) SetWindowOffset.FieldLength = 12;
                else SetWindowOffset.FieldLength = 15;
                SetWindowOffset.SelectedComboBox = "";
                // Runs after the selections above, so for the QBASIC coil group (APP_TYPE1 to
                // APP_TYPE5, MPP_TYPE_A4 to MPP_TYPE_A6) it overrides Window Size 64 and Window
                // Offset 16 with 0 for both default and selection. Other QBASIC coils keep 64 and
                // 16.
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.QBASIC)
                {
                    if (LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.APP_TYPE1 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.APP_TYPE2 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.APP_TYPE3 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.APP_TYPE4 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.APP_TYPE5 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.MPP_TYPE_A4 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.MPP_TYPE_A5 ||
                        LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.MPP_TYPE_A6)
                    {
                        SetWindowSize.DefaultValue = "0";
                        SetWindowSize.SelectedValue = "0";
                        SetWindowOffset.DefaultValue = "0";
                        SetWindowOffset.SelectedValue = "0";
                    }
                }

                // Neg is 1 for ACPC, MPP_TYPE_T2, DELTAVI5, MPP_TYPE_B4, MPP_TYPE_B5, MPP_TYPE_T,
                // APC7 and ACP3, and 0 otherwise, in every mode.
                SetNeg.FieldName = "Neg";
                SetNeg.FieldDisplayString = "Neg (B4-b7:7)";
                SetNeg.FieldType = FieldType.CHECK_BOX;
                // The same coil list is written out twice, once for DefaultValue and once for
                // SelectedValue below. Both copies must change together, or the default and the
                // selection will disagree for some coils.
                if (LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.ACPC ||
                     LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.MPP_TYPE_T2 ||
                     LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.DELTAVI5 ||
                     LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.MPP_TYPE_B4 ||
                     LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.MPP_TYPE_B5 ||
                     LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.MPP_TYPE_T ||
                     LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.APC7 ||
                     LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.ACP3)
                    SetNeg.DefaultValue = "1";
                else
                    SetNeg.DefaultValue = "0";
                SetNeg.Units = "";
                SetNeg.MinValue = "0";
                SetNeg.MaxValue = "1";
                SetNeg.Multipliers = "";
                SetNeg.ComboBoxEntries = new List<string>();
                SetNeg.FieldEnumName = FieldEnumType.NEG;
                SetNeg.ElementId = 0x9;
                if (LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.ACPC ||
                     LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.MPP_TYPE_T2 ||
                     LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.DELTAVI5 ||
                     LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.MPP_TYPE_B4 ||
                     LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.MPP_TYPE_B5 ||
                     LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.MPP_TYPE_T ||
                     LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.APC7 ||
                     LordeLix.QIHelper.SelectedcoilTypeinFW == CoilType.ACP3)
                    SetNeg.SelectedValue = "1";
                else
                    SetNeg.SelectedValue = "0";
                SetNeg.PacketName = "Configuration (0x51)";
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.QBASIC) SetNeg.FieldLength = 12;
                else SetNeg.FieldLength = 15;
                SetNeg.SelectedComboBox = "";

                SetPolarity.FieldName = "Polarity";
                // Only the label differs by mode: "Polarity" under QBASIC and "Pol" otherwise. The
                // field name and enum stay the same.
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.QBASIC)
                    SetPolarity.FieldDisplayString = "Polarity (B4-b6:6)";
                else
                    SetPolarity.FieldDisplayString = "Pol (B4-b6:6)";
                SetPolarity.FieldType = FieldType.CHECK_BOX;
                SetPolarity.DefaultValue = "0";
                SetPolarity.Units = "";
                SetPolarity.MinValue = "0";
                SetPolarity.MaxValue = "1";
                SetPolarity.Multipliers = "";
                SetPolarity.ComboBoxEntries = new List<string>();
                SetPolarity.FieldEnumName = FieldEnumType.POLARITY;
                SetPolarity.ElementId = 0xa;
                SetPolarity.SelectedValue = "0";
                SetPolarity.PacketName = "Configuration (0x51)";
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.QBASIC) SetPolarity.FieldLength = 12;
                else SetPolarity.FieldLength = 15;
                SetPolarity.SelectedComboBox = "";

                // Depth is a 0 to 3 value shown as a checkbox. In MPP mode its selection, like
                // Polarity's, can be raised to 1 by the Freq test below.
                SetDepth.FieldName = "Depth";
                SetDepth.FieldDisplayString = "Depth (B4-b5:4)";
                SetDepth.FieldType = FieldType.CHECK_BOX;
                SetDepth.DefaultValue = "0";
                SetDepth.Units = "";
                SetDepth.MinValue = "0";
                SetDepth.MaxValue = "3";
                SetDepth.Multipliers = "";
                SetDepth.ComboBoxEntries = new List<string>();
                SetDepth.FieldEnumName = FieldEnumType.DEPTH;
                SetDepth.ElementId = 0xb;
                SetDepth.SelectedValue = "0";
                SetDepth.PacketName = "Configuration (0x51)";
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.QBASIC) SetDepth.FieldLength = 12;
                else SetDepth.FieldLength = 15;
                SetDepth.SelectedComboBox = "";

                // MPP custom mode appends, after Power Class, the fields Reference Power,
                // Reserved, Zero (B2:b7), AI, Reserved (B2:b5), OB, Zero (B2:b3), Count, Window
                // Size, Window Offset, Neg, Polarity, Depth, Buffer Size and Dup. That makes
                // sixteen fields in all.
                if (LordeLix.QIHelper.IsMPPCustomMode())
                {
                    SetReferencePower.FieldName = "Reference Power";
                    SetReferencePower.FieldDisplayString = "Reference Power (B0-b5:0)";
                    SetReferencePower.FieldType = FieldType.CHECK_BOX;
                    // Reference Power default and selection are both 10 within a 0 to 63 range.
                    // Its ElementId is 0x0, the same as several other MPP-only fields in this
                    // packet.
                    SetReferencePower.DefaultValue = "10";
                    SetReferencePower.Units = "";
                    SetReferencePower.MinValue = "0";
                    SetReferencePower.MaxValue = "63";
                    SetReferencePower.Multipliers = "";
                    SetReferencePower.ComboBoxEntries = new List<string>();
                    SetReferencePower.FieldEnumName = FieldEnumType.REFERENCE_POWER;
                    SetReferencePower.ElementId = 0x0;
                    SetReferencePower.SelectedValue = "10";
                    SetReferencePower.PacketName = "Configuration (0x51)";
                    SetReferencePower.FieldLength = 15;
                    SetReferencePower.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetReferencePower);

                    // The same SetReservedFieldInPkt object is added here as in the other mode
                    // blocks. Edits made to it after this call would show in every list position
                    // that refers to it within this returned list.
                    QiPacketFieldsData.Add(SetReservedFieldInPkt);

                    // A second Zero field, at B2:b7, separate from the shared SetZero at B2:b3.
                    // Both use FieldEnumType.ZERO, so the enum alone does not tell them apart; the
                    // label and list position do.
                    SetZero2.FieldName = "Zero";
                    SetZero2.FieldDisplayString = "Zero (B2:b7)";
                    SetZero2.FieldType = FieldType.CHECK_BOX;
                    SetZero2.DefaultValue = "0";
                    SetZero2.Units = "";
                    SetZero2.MinValue = "0";
                    SetZero2.MaxValue = "1";
                    SetZero2.Multipliers = "";
                    SetZero2.ComboBoxEntries = new List<string>();
                    SetZero2.FieldEnumName = FieldEnumType.ZERO;
                    SetZero2.ElementId = 0x0;
                    SetZero2.SelectedValue = "0";
                    SetZero2.PacketName = "Configuration (0x51)";
                    SetZero2.FieldLength = 15;
                    SetZero2.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetZero2);

                    // AI, Reserved (B2:b5) and OB are one-bit fields added only by the MPP and
                    // QEARLY blocks, each with a default and selection of 0.
                    SetInitial.FieldName = "AI";
                    SetInitial.FieldDisplayString = "AI (B2:b6)";
                    SetInitial.FieldType = FieldType.CHECK_BOX;
                    SetInitial.DefaultValue = "0";
                    SetInitial.Units = "";
                    SetInitial.MinValue = "0";
                    SetInitial.MaxValue = "1";
                    SetInitial.Multipliers = "";
                    SetInitial.ComboBoxEntries = new List<string>();
                    SetInitial.FieldEnumName = FieldEnumType.AI;
                    SetInitial.ElementId = 0x0;
                    SetInitial.SelectedValue = "0";
                    SetInitial.PacketName = "Configuration (0x51)";
                    SetInitial.FieldLength = 15;
                    SetInitial.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetInitial);

                    SetReserved2.FieldName = "Reserved";
                    SetReserved2.FieldDisplayString = "Reserved (B2:b5)";
                    SetReserved2.FieldType = FieldType.CHECK_BOX;
                    SetReserved2.DefaultValue = "0";
                    SetReserved2.Units = "";
                    SetReserved2.MinValue = "0";
                    SetReserved2.MaxValue = "1";
                    SetReserved2.Multipliers = "";
                    SetReserved2.ComboBoxEntries = new List<string>();
                    SetReserved2.FieldEnumName = FieldEnumType.RESERVED;
                    SetReserved2.ElementId = 0x0;
                    SetReserved2.SelectedValue = "0";
                    SetReserved2.PacketName = "Configuration (0x51)";
                    SetReserved2.FieldLength = 15;
                    SetReserved2.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetReserved2);

                    SetOB.FieldName = "OB";
                    SetOB.FieldDisplayString = "OB (B2:b4)";
                    SetOB.FieldType = FieldType.TEXT_FIELD;
                    SetOB.DefaultValue = "0";
                    SetOB.Units = "";
                    SetOB.MinValue = "0";
                    SetOB.MaxValue = "1";
                    SetOB.Multipliers = "";
                    SetOB.ComboBoxEntries = new List<string>();
                    SetOB.FieldEnumName = FieldEnumType.OB;
                    SetOB.ElementId = 0x0;
                    SetOB.SelectedValue = "0";
                    SetOB.PacketName = "Configuration (0x51)";
                    SetOB.FieldLength = 15;
                    SetOB.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetOB);

                    // From here the shared descriptors are appended. Their order in this block
                    // matches the QEARLY block exactly.
                    QiPacketFieldsData.Add(SetZero);
                    QiPacketFieldsData.Add(SetCount);
                    QiPacketFieldsData.Add(SetWindowSize);
                    QiPacketFieldsData.Add(SetWindowOffset);
                    QiPacketFieldsData.Add(SetNeg);
                    // Any Freq other than "360", including the default "", preselects 1 for
                    // Polarity and Depth. Only an explicit "360" keeps them at 0. For example,
                    // Freq "128" gives Count 1, Polarity 1 and Depth 1, while Freq "360" gives
                    // Count 1, Polarity 0 and Depth 0.
                    if (Freq != "360") SetPolarity.SelectedValue = "1";
                    QiPacketFieldsData.Add(SetPolarity);
                    if (Freq != "360") SetDepth.SelectedValue = "1";
                    QiPacketFieldsData.Add(SetDepth);

                    // Buffer Size defaults to 0 in MPP mode but to 7 in the QEARLY block. This is
                    // the main value difference between the two otherwise matching field sets.
                    SetBufferSize.FieldName = "Buffer Size";
                    SetBufferSize.FieldDisplayString = "Buffer Size (B4-b3:1)";
                    SetBufferSize.FieldType = FieldType.TEXT_FIELD;
                    SetBufferSize.DefaultValue = "0";
                    SetBufferSize.Units = "";
                    SetBufferSize.MinValue = "0";
                    SetBufferSize.MaxValue = "7";
                    SetBufferSize.Multipliers = "";
                    SetBufferSize.ComboBoxEntries = new List<string>();
                    SetBufferSize.FieldEnumName = FieldEnumType.BUFFER_SIZE;
                    SetBufferSize.ElementId = 0x0;
                    SetBufferSize.SelectedValue = "0";
                    SetBufferSize.PacketName = "Configuration (0x51)";
                    SetBufferSize.FieldLength = 15;
                    SetBufferSize.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetBufferSize);

                    // Dup is the last Configuration field in MPP mode.
                    SetDup.FieldName = "Dup";
                    SetDup.FieldDisplayString = "Dup (B4-b0)";
                    SetDup.FieldType = FieldType.TEXT_FIELD;
                    SetDup.DefaultValue = "0";
                    SetDup.Units = "";
                    SetDup.MinValue = "0";
                    SetDup.MaxValue = "1";
                    SetDup.Multipliers = "";
                    SetDup.ComboBoxEntries = new List<string>();
                    SetDup.FieldEnumName = FieldEnumType.DUP;
                    SetDup.ElementId = 0x0;
                    SetDup.SelectedValue = "0";
                    SetDup.PacketName = "Configuration (0x51)";
                    SetDup.FieldLength = 15;
                    SetDup.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetDup);
                }

                // QEARLY appends the same sixteen-field layout as MPP mode, re-filling the same
                // descriptors with the same values. There are two exceptions: the Freq test does
                // not touch Polarity and Depth here, and Buffer Size is preset to 7.
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.QEARLY)
                {
                    SetReferencePower.FieldName = "Reference Power";
                    SetReferencePower.FieldDisplayString = "Reference Power (B0-b5:0)";
                    SetReferencePower.FieldType = FieldType.CHECK_BOX;
                    SetReferencePower.DefaultValue = "10";
                    SetReferencePower.Units = "";
                    SetReferencePower.MinValue = "0";
                    SetReferencePower.MaxValue = "63";
                    SetReferencePower.Multipliers = "";
                    SetReferencePower.ComboBoxEntries = new List<string>();
                    SetReferencePower.FieldEnumName = FieldEnumType.REFERENCE_POWER;
                    SetReferencePower.ElementId = 0x0;
                    SetReferencePower.SelectedValue = "10";
                    SetReferencePower.PacketName = "Configuration (0x51)";
                    SetReferencePower.FieldLength = 15;
                    SetReferencePower.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetReferencePower);

                    // Shared reserved descriptor again, second after Reference Power.
                    QiPacketFieldsData.Add(SetReservedFieldInPkt);

                    SetZero2.FieldName = "Zero";
                    SetZero2.FieldDisplayString = "Zero (B2:b7)";
                    SetZero2.FieldType = FieldType.CHECK_BOX;
                    SetZero2.DefaultValue = "0";
                    SetZero2.Units = "";
                    SetZero2.MinValue = "0";
                    SetZero2.MaxValue = "1";
                    SetZero2.Multipliers = "";
                    SetZero2.ComboBoxEntries = new List<string>();
                    SetZero2.FieldEnumName = FieldEnumType.ZERO;
                    SetZero2.ElementId = 0x0;
                    SetZero2.SelectedValue = "0";
                    SetZero2.PacketName = "Configuration (0x51)";
                    SetZero2.FieldLength = 15;
                    SetZero2.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetZero2);

                    SetInitial.FieldName = "AI";
                    SetInitial.FieldDisplayString = "AI (B2:b6)";
                    SetInitial.FieldType = FieldType.CHECK_BOX;
                    SetInitial.DefaultValue = "0";
                    SetInitial.Units = "";
                    SetInitial.MinValue = "0";
                    SetInitial.MaxValue = "1";
                    SetInitial.Multipliers = "";
                    SetInitial.ComboBoxEntries = new List<string>();
                    SetInitial.FieldEnumName = FieldEnumType.AI;
                    SetInitial.ElementId = 0x0;
                    SetInitial.SelectedValue = "0";
                    SetInitial.PacketName = "Configuration (0x51)";
                    SetInitial.FieldLength = 15;
                    SetInitial.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetInitial);

                    SetReserved2.FieldName = "Reserved";
                    SetReserved2.FieldDisplayString = "Reserved (B2:b5)";
                    SetReserved2.FieldType = FieldType.CHECK_BOX;
                    SetReserved2.DefaultValue = "0";
                    SetReserved2.Units = "";
                    SetReserved2.MinValue = "0";
                    SetReserved2.MaxValue = "1";
                    SetReserved2.Multipliers = "";
                    SetReserved2.ComboBoxEntries = new List<string>();
                    SetReserved2.FieldEnumName = FieldEnumType.RESERVED;
                    SetReserved2.ElementId = 0x0;
                    SetReserved2.SelectedValue = "0";
                    SetReserved2.PacketName = "Configuration (0x51)";
                    SetReserved2.FieldLength = 15;
                    SetReserved2.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetReserved2);

                    SetOB.FieldName = "OB";
                    SetOB.FieldDisplayString = "OB (B2:b4)";
                    SetOB.FieldType = FieldType.TEXT_FIELD;
                    SetOB.DefaultValue = "0";
                    SetOB.Units = "";
                    SetOB.MinValue = "0";
                    SetOB.MaxValue = "1";
                    SetOB.Multipliers = "";
                    SetOB.ComboBoxEntries = new List<string>();
                    SetOB.FieldEnumName = FieldEnumType.OB;
                    SetOB.ElementId = 0x0;
                    SetOB.SelectedValue = "0";
                    SetOB.PacketName = "Configuration (0x51)";
                    SetOB.FieldLength = 15;
                    SetOB.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetOB);

                    QiPacketFieldsData.Add(SetZero);
                    QiPacketFieldsData.Add(SetCount);
                    QiPacketFieldsData.Add(SetWindowSize);
                    QiPacketFieldsData.Add(SetWindowOffset);
                    QiPacketFieldsData.Add(SetNeg);
                    // Unlike the MPP block, Polarity and Depth are added without the Freq
                    // adjustment, so they stay at their preset 0.
                    QiPacketFieldsData.Add(SetPolarity);
                    QiPacketFieldsData.Add(SetDepth);

                    SetBufferSize.FieldName = "Buffer Size";
                    SetBufferSize.FieldDisplayString = "Buffer Size (B4-b3:1)";
                    SetBufferSize.FieldType = FieldType.TEXT_FIELD;
                    // 7 is both the default and the upper bound, so Buffer Size starts at its
                    // maximum under QEARLY.
                    SetBufferSize.DefaultValue = "7";
                    SetBufferSize.Units = "";
                    SetBufferSize.MinValue = "0";
                    SetBufferSize.MaxValue = "7";
                    SetBufferSize.Multipliers = "";
                    SetBufferSize.ComboBoxEntries = new List<string>();
                    SetBufferSize.FieldEnumName = FieldEnumType.BUFFER_SIZE;
                    SetBufferSize.ElementId = 0x0;
                    SetBufferSize.SelectedValue = "7";
                    SetBufferSize.PacketName = "Configuration (0x51)";
                    SetBufferSize.FieldLength = 15;
                    SetBufferSize.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetBufferSize);

                    SetDup.FieldName = "Dup";
                    SetDup.FieldDisplayString = "Dup (B4-b0)";
                    SetDup.FieldType = FieldType.TEXT_FIELD;
                    SetDup.DefaultValue = "0";
                    SetDup.Units = "";
                    SetDup.MinValue = "0";
                    SetDup.MaxValue = "1";
                    SetDup.Multipliers = "";
                    SetDup.ComboBoxEntries = new List<string>();
                    SetDup.FieldEnumName = FieldEnumType.DUP;
                    SetDup.ElementId = 0x0;
                    SetDup.SelectedValue = "0";
                    SetDup.PacketName = "Configuration (0x51)";
                    SetDup.FieldLength = 15;
                    SetDup.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetDup);
                }

                // QBASIC appends, after Power Class, the fields Maximum Power Value, Reserved,
                // Prop, Reserved (B2-b6:4), Zero, Count, Window Size, Window Offset, Neg,
                // Polarity, Depth and Reserved (B4-b3:0). That makes thirteen fields in all. There
                // is no Reference Power, AI, OB, Buffer Size or Dup.
                if (LordeLix.QIHelper.CustomVer == CustomModeVersion.QBASIC)
                {

                    SetMaxPowerValue.FieldName = "Maximum_Power_Value";
                    SetMaxPowerValue.FieldDisplayString = "Maximum Power Value (B0-b5:0)";
                    SetMaxPowerValue.FieldType = FieldType.CHECK_BOX;
                    // Maximum Power Value takes the first-byte slot that Reference Power holds in
                    // the other modes. It has the same preset 10 but a range of 0 to 31 instead of
                    // 0 to 63.
                    SetMaxPowerValue.DefaultValue = "10";
                    SetMaxPowerValue.Units = "";
                    SetMaxPowerValue.MinValue = "0";
                    SetMaxPowerValue.MaxValue = "31";
                    SetMaxPowerValue.Multipliers = "";
                    SetMaxPowerValue.ComboBoxEntries = new List<string>();
                    SetMaxPowerValue.FieldEnumName = FieldEnumType.MAXIMUM_POWER_VALUE;
                    SetMaxPowerValue.ElementId = 0x1;
                    SetMaxPowerValue.SelectedValue = "10";
                    SetMaxPowerValue.PacketName = "Configuration (0x51)";
                    SetMaxPowerValue.FieldLength = 12;
                    SetMaxPowerValue.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetMaxPowerValue);

                    QiPacketFieldsData.Add(SetReservedFieldInPkt);

                    // Prop is a one-bit field that exists only in the QBASIC layout.
                    SetProp.FieldName = "Prop";
                    SetProp.FieldDisplayString = "Prop(B2 - b7:7)";
                    SetProp.FieldType = FieldType.CHECK_BOX;
                    SetProp.DefaultValue = "0";
                    SetProp.Units = "";
                    SetProp.MinValue = "0";
                    SetProp.MaxValue = "1";
                    SetProp.Multipliers = "";
                    SetProp.ComboBoxEntries = new List<string>();
                    SetProp.FieldEnumName = FieldEnumType.PROP;
                    SetProp.ElementId = 0x3;
                    SetProp.SelectedValue = "0";
                    SetProp.PacketName = "Configuration (0x51)";
                    SetProp.FieldLength = 12;
                    SetProp.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetProp);

                    SetReserved3.FieldName = "Reserved";
                    SetReserved3.FieldDisplayString = "Reserved (B2-b6:4)";
                    SetReserved3.FieldType = FieldType.TEXT_FIELD;
                    SetReserved3.DefaultValue = "0";
                    SetReserved3.Units = "hex";
                    SetReserved3.MinValue = "0";
                    SetReserved3.MaxValue = "7";
                    SetReserved3.Multipliers = "";
                    SetReserved3.ComboBoxEntries = new List<string>();
                    SetReserved3.FieldEnumName = FieldEnumType.RESERVED;
                    SetReserved3.ElementId = 0x4;
                    SetReserved3.SelectedValue = "0";
                    SetReserved3.PacketName = "Configuration (0x51)";
                    SetReserved3.FieldLength = 12;
                    SetReserved3.SelectedComboBox = "";
                    // Marked as reserved like the shared reserved descriptor. Its bound 7 is the
                    // largest three-bit value.
                    SetReserved3.isReservedPkt = true;
                    QiPacketFieldsData.Add(SetReserved3);

                    // The shared descriptors are appended in the same relative order as in the
                    // other modes, so only the fields around them differ between layouts.
                    QiPacketFieldsData.Add(SetZero);

                    QiPacketFieldsData.Add(SetCount);

                    QiPacketFieldsData.Add(SetWindowSize);

                    QiPacketFieldsData.Add(SetWindowOffset);

                    QiPacketFieldsData.Add(SetNeg);

                    QiPacketFieldsData.Add(SetPolarity);

                    QiPacketFieldsData.Add(SetDepth);

                    // Closes the QBASIC layout. It uses ElementId 0xc, continuing the 0x0 to 0xb
                    // sequence of the shared fields, and its bound 15 is the largest four-bit
                    // value.
                    SetReserved4.FieldName = "Reserved";
                    SetReserved4.FieldDisplayString = "Reserved (B4-b3:0)";
                    SetReserved4.FieldType = FieldType.TEXT_FIELD;
                    SetReserved4.DefaultValue = "0";
                    SetReserved4.Units = "hex";
                    SetReserved4.MinValue = "0";
                    SetReserved4.MaxValue = "15";
                    SetReserved4.Multipliers = "";
                    SetReserved4.ComboBoxEntries = new List<string>();
                    SetReserved4.FieldEnumName = FieldEnumType.RESERVED;
                    SetReserved4.ElementId = 0xc;
                    SetReserved4.SelectedValue = "0";
                    SetReserved4.PacketName = "Configuration (0x51)";
                    SetReserved4.FieldLength = 12;
                    SetReserved4.SelectedComboBox = "";
                    SetReserved4.isReservedPkt = true;
                    QiPacketFieldsData.Add(SetReserved4);
                }
            }
            else if (msg == MsgType.Control_Error)
            {
                // A single field whose default and selection are both empty, so the caller must
                // supply a value. The bounds run from -127 to 128 as text.
                QiPacketField SetControlErrorValue = new QiPacketField();
                SetControlErrorValue.FieldName = "Control Error value";
                SetControlErrorValue.FieldDisplayString = "Control Error value (B0-b7:0)";
                SetControlErrorValue.FieldType = (FieldType.TEXT_FIELD);
                SetControlErrorValue.DefaultValue = "";
                SetControlErrorValue.Units = "";
                SetControlErrorValue.MinValue = "-127";
                SetControlErrorValue.MaxValue = "128";
                SetControlErrorValue.Multipliers = "";
                SetControlErrorValue.ComboBoxEntries = new List<string>();
                SetControlErrorValue.FieldEnumName = (FieldEnumType.CONTROL_ERROR_VALUE);
                SetControlErrorValue.ElementId = 0x0;
                SetControlErrorValue.SelectedValue = "";
                SetControlErrorValue.PacketName = "Control Error (0x03)";
                SetControlErrorValue.FieldLength = 0;
                SetControlErrorValue.SelectedComboBox = "";
                QiPacketFieldsData.Add(SetControlErrorValue);
            }
            // Every message type handled inside this block returns an empty list unless MPP custom
            // mode is active.
            if (LordeLix.QIHelper.IsMPPCustomMode())
            {
                if (msg == MsgType.GROUPID)
                {
                    // The packet named "XID (0x81)" has ten fields, all with FieldLength 12. Their
                    // ElementIds run from 0x0 upward, with 0x8 shared by VRECT and Alpha0.
                    QiPacketField SetSelector = new QiPacketField();
                    QiPacketField SetRestricted = new QiPacketField();
                    QiPacketField SetReserved = new QiPacketField();
                    QiPacketField SetPrefFreq = new QiPacketField();
                    QiPacketField SetRsv3 = new QiPacketField();
                    QiPacketField SetVrect = new QiPacketField();
                    QiPacketField SetAlpha0 = new QiPacketField();
                    QiPacketField SetAlpha1 = new QiPacketField();
                    QiPacketField SetAlphaKth = new QiPacketField();
                    QiPacketField SetRsv6 = new QiPacketField();

                    SetSelector.FieldName = "Selector";
                    SetSelector.FieldDisplayString = "Selector (B0-b7:0)";
                    SetSelector.FieldType = FieldType.TEXT_FIELD;
                    // Selector default and selection are both "FE". Its MaxValue is written in hex
                    // as "FF", unlike the decimal bounds of most other fields, so consumers see
                    // mixed notations.
                    SetSelector.DefaultValue = "FE";
                    SetSelector.Units = "hex";
                    SetSelector.MinValue = "0";
                    SetSelector.MaxValue = "FF";
                    SetSelector.Multipliers = "";
                    SetSelector.ComboBoxEntries = new List<string>();
                    SetSelector.FieldEnumName = FieldEnumType.SELECTOR;
                    SetSelector.ElementId = 0x0;
                    SetSelector.SelectedValue = "FE";
                    SetSelector.PacketName = "XID (0x81)";
                    SetSelector.FieldLength = 12;
                    SetSelector.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetSelector);

                    SetRestricted.FieldName = "Restricted";
                    SetRestricted.FieldDisplayString = "Restricted (B1-b7:7)";
                    SetRestricted.FieldType = FieldType.TEXT_FIELD;
                    SetRestricted.DefaultValue = "0";
                    SetRestricted.Units = "";
                    SetRestricted.MinValue = "0";
                    SetRestricted.MaxValue = "1";
                    SetRestricted.Multipliers = "";
                    SetRestricted.ComboBoxEntries = new List<string>();
                    SetRestricted.FieldEnumName = FieldEnumType.RESTRICTED;
                    SetRestricted.ElementId = 0x1;
                    SetRestricted.SelectedValue = "0";
                    SetRestricted.PacketName = "XID (0x81)";
                    SetRestricted.FieldLength = 12;
                    SetRestricted.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetRestricted);

                    SetReserved.FieldName = "Reserved";
                    SetReserved.FieldDisplayString = "Reserved (B1-b6:0)";
                    SetReserved.FieldType = FieldType.TEXT_FIELD;
                    SetReserved.DefaultValue = "0";
                    SetReserved.Units = "";
                    SetReserved.MinValue = "0";
                    SetReserved.MaxValue = "127";
                    SetReserved.Multipliers = "";
                    SetReserved.ComboBoxEntries = new List<string>();
                    SetReserved.FieldEnumName = FieldEnumType.RESERVED;
                    SetReserved.ElementId = 0x2;
                    SetReserved.SelectedValue = "0";
                    SetReserved.PacketName = "XID (0x81)";
                    SetReserved.FieldLength = 12;
                    SetReserved.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetReserved);

                    SetPrefFreq.FieldName = "Preferred Frequency";
                    SetPrefFreq.FieldDisplayString = "Preferred Frequency (B2-b7:6)";
                    // The only combo box in this method. SelectedValue "0", SelectedComboBox "128
                    // kHz" and SelectedComboBoxEntryIndex "0" all point at the first entry. Change
                    // the three together when altering the preset, and keep the entries in this
                    // order, since index 1 is "360 kHz".
                    SetPrefFreq.FieldType = FieldType.COMBO_BOX;
                    SetPrefFreq.DefaultValue = "0";
                    SetPrefFreq.Units = "";
                    // MinValue and MaxValue are left empty because the range is given by the four
                    // combo entries.
                    SetPrefFreq.MinValue = "";
                    SetPrefFreq.MaxValue = "";
                    SetPrefFreq.Multipliers = "";
                    SetPrefFreq.ComboBoxEntries = new List<string>() { "128 kHz", "360 kHz", "Reserved (0x02)", "Reserved (0x03)" };
                    SetPrefFreq.FieldEnumName = FieldEnumType.PREFERRED_FREQUENCY;
                    SetPrefFreq.ElementId = 0x6;
                    SetPrefFreq.SelectedValue = "0";
                    SetPrefFreq.PacketName = "XID (0x81)";
                    SetPrefFreq.FieldLength = 12;
                    SetPrefFreq.SelectedComboBox = "128 kHz";
                    SetPrefFreq.SelectedComboBoxEntryIndex = "0";
                    QiPacketFieldsData.Add(SetPrefFreq);

                    SetRsv3.FieldName = "Reserved";
                    SetRsv3.FieldDisplayString = "Reserved (B2-b5:4)";
                    SetRsv3.FieldType = FieldType.TEXT_FIELD;
                    SetRsv3.DefaultValue = "0";
                    SetRsv3.Units = "";
                    SetRsv3.MinValue = "0";
                    SetRsv3.MaxValue = "3";
                    SetRsv3.Multipliers = "";
                    SetRsv3.ComboBoxEntries = new List<string>();
                    SetRsv3.FieldEnumName = FieldEnumType.RESERVED;
                    SetRsv3.ElementId = 0x7;
                    SetRsv3.SelectedValue = "0";
                    SetRsv3.PacketName = "XID (0x81)";
                    SetRsv3.FieldLength = 12;
                    SetRsv3.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetRsv3);

                    // The label places VRECT across the low bits of B2 and all of B3. Its upper
                    // bound is 4096 as text.
                    SetVrect.FieldName = "VRECT";
                    SetVrect.FieldDisplayString = "VRECT (B2-b3:0 B3-b7:0)";
                    SetVrect.FieldType = FieldType.TEXT_FIELD;
                    SetVrect.DefaultValue = "0";
                    SetVrect.Units = "";
                    SetVrect.MinValue = "0";
                    SetVrect.MaxValue = "4096";
                    SetVrect.Multipliers = "";
                    SetVrect.ComboBoxEntries = new List<string>();
                    SetVrect.FieldEnumName = FieldEnumType.VRECT;
                    SetVrect.ElementId = 0x8;
                    SetVrect.SelectedValue = "0";
                    SetVrect.PacketName = "XID (0x81)";
                    SetVrect.FieldLength = 12;
                    SetVrect.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetVrect);

                    SetAlpha0.FieldName = "Alpha0 Rx";
                    SetAlpha0.FieldDisplayString = "Alpha0 Rx (B4-b7:0)";
                    SetAlpha0.FieldType = FieldType.TEXT_FIELD;
                    SetAlpha0.DefaultValue = "0";
                    SetAlpha0.Units = "hex";
                    SetAlpha0.MinValue = "0";
                    SetAlpha0.MaxValue = "FF";
                    SetAlpha0.Multipliers = "";
                    SetAlpha0.ComboBoxEntries = new List<string>();
                    SetAlpha0.FieldEnumName = FieldEnumType.ALPHA_0;
                    SetAlpha0.ElementId = 0x8;
                    // The three alpha fields share this pattern: a default of "0" and a selection
                    // of "64", entered as text in a hex-unit field.
                    SetAlpha0.SelectedValue = "64";
                    SetAlpha0.PacketName = "XID (0x81)";
                    SetAlpha0.FieldLength = 12;
                    SetAlpha0.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetAlpha0);

                    SetAlpha1.FieldName = "Alpha1 Rx";
                    SetAlpha1.FieldDisplayString = "Alpha1 Rx (B5-b7:0)";
                    SetAlpha1.FieldType = FieldType.TEXT_FIELD;
                    SetAlpha1.DefaultValue = "0";
                    SetAlpha1.Units = "hex";
                    SetAlpha1.MinValue = "0";
                    SetAlpha1.MaxValue = "FF";
                    SetAlpha1.Multipliers = "";
                    SetAlpha1.ComboBoxEntries = new List<string>();
                    SetAlpha1.FieldEnumName = FieldEnumType.ALPHA_1;
                    SetAlpha1.ElementId = 0x9;
                    SetAlpha1.SelectedValue = "64";
                    SetAlpha1.PacketName = "XID (0x81)";
                    SetAlpha1.FieldLength = 12;
                    SetAlpha1.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetAlpha1);

                    SetAlphaKth.FieldName = "Alpha-Kth Rx";
                    SetAlphaKth.FieldDisplayString = "Alpha-Kth Rx (B6-b7:0)";
                    SetAlphaKth.FieldType = FieldType.TEXT_FIELD;
                    SetAlphaKth.DefaultValue = "0";
                    SetAlphaKth.Units = "hex";
                    SetAlphaKth.MinValue = "0";
                    SetAlphaKth.MaxValue = "FF";
                    SetAlphaKth.Multipliers = "";
                    SetAlphaKth.ComboBoxEntries = new List<string>();
                    SetAlphaKth.FieldEnumName = FieldEnumType.ALPHA_KTH;
                    SetAlphaKth.ElementId = 0xa;
                    SetAlphaKth.SelectedValue = "64";
                    SetAlphaKth.PacketName = "XID (0x81)";
                    SetAlphaKth.FieldLength = 12;
                    SetAlphaKth.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetAlphaKth);

                    SetRsv6.FieldName = "Reserved";
                    SetRsv6.FieldDisplayString = "Reserved (B7-b7:0)";
                    SetRsv6.FieldType = FieldType.TEXT_FIELD;
                    SetRsv6.DefaultValue = "0";
                    SetRsv6.Units = "";
                    SetRsv6.MinValue = "0";
                    SetRsv6.MaxValue = "255";
                    SetRsv6.Multipliers = "";
                    SetRsv6.ComboBoxEntries = new List<string>();
                    SetRsv6.FieldEnumName = FieldEnumType.RESERVED;
                    SetRsv6.ElementId = 0xb;
                    // This trailing reserved byte starts selected as 17 while its default is 0, so
                    // restoring defaults changes it. ECAP's last reserved field follows the same
                    // pattern.
                    SetRsv6.SelectedValue = "17";
                    SetRsv6.PacketName = "XID (0x81)";
                    SetRsv6.FieldLength = 12;
                    SetRsv6.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetRsv6);
                }
                else if (msg == MsgType.Power_Control_Hold_off)
                {
                    // The only field of this packet. Units is null here rather than the empty
                    // string used by earlier packets, so consumers reading Units must handle both.
                    QiPacketField SetPowerControlHoldOffTime = new QiPacketField();
                    SetPowerControlHoldOffTime.FieldName = "Power Control Hold Off Time";
                    SetPowerControlHoldOffTime.FieldDisplayString = "Power Control Hold Off Time(B0-b7:0)";
                    SetPowerControlHoldOffTime.FieldType = FieldType.TEXT_FIELD;
                    // Default "FE" and selection "20" differ, so a reset changes the transmitted
                    // value.
                    SetPowerControlHoldOffTime.DefaultValue = "FE";
                    SetPowerControlHoldOffTime.Units = null;
                    SetPowerControlHoldOffTime.MinValue = "0";
                    SetPowerControlHoldOffTime.MaxValue = "255";
                    SetPowerControlHoldOffTime.Multipliers = "";
                    SetPowerControlHoldOffTime.ComboBoxEntries = new List<string>();
                    SetPowerControlHoldOffTime.FieldEnumName = FieldEnumType.POWER_CNTRL_HOLD_OFF_TIME;
                    SetPowerControlHoldOffTime.ElementId = 0x0;
                    SetPowerControlHoldOffTime.SelectedValue = "20";
                    SetPowerControlHoldOffTime.PacketName = "Power Control Hold Off (0x06)";
                    SetPowerControlHoldOffTime.FieldLength = 0;
                    SetPowerControlHoldOffTime.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetPowerControlHoldOffTime);
                }
                else  if (msg == MsgType.Extended_Power_Receiver_Capabilities)
                {
                    #region fields
                    // ECAP has thirteen fields, all with FieldLength 19 and ElementId 0x0. Here
                    // only list order and the enum tell them apart.
                    QiPacketField SetSelector = new QiPacketField();
                    QiPacketField SetReserved = new QiPacketField();
                    QiPacketField SetBattery = new QiPacketField();
                    QiPacketField SetTethered = new QiPacketField();
                    QiPacketField SetReserved1 = new QiPacketField();
                    QiPacketField SetMinimumChargingPower = new QiPacketField();
                    QiPacketField SetReserved2 = new QiPacketField();
                    QiPacketField SetConcurrentDataStrm = new QiPacketField();
                    QiPacketField SetDataStrmBufferSize = new QiPacketField();
                    QiPacketField SetReserved3 = new QiPacketField();
                    QiPacketField SetNFCTag = new QiPacketField();
                    QiPacketField SetReserved4 = new QiPacketField();
                    QiPacketField SetReserved5 = new QiPacketField();
                    #endregion
                    #region  filling fields
                    SetSelector.FieldName = "Selector";
                    SetSelector.FieldDisplayString = "Selector (B0-b7:0)";
                    SetSelector.FieldType = FieldType.TEXT_FIELD;
                    SetSelector.DefaultValue = "0";
                    SetSelector.Units = "hex";
                    SetSelector.MinValue = "0";
                    SetSelector.MaxValue = "FF";
                    SetSelector.Multipliers = "";
                    SetSelector.ComboBoxEntries = new List<string>();
                    SetSelector.FieldEnumName = FieldEnumType.SELECTOR;
                    SetSelector.ElementId = 0x0;
                    SetSelector.SelectedValue = "0";
                    SetSelector.PacketName = "ECAP (0x84)";
                    SetSelector.FieldLength = 19;
                    SetSelector.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetSelector);

                    SetReserved.FieldName = "Reserved";
                    SetReserved.FieldDisplayString = "Reserved (B1-B2)";
                    SetReserved.FieldType = FieldType.TEXT_FIELD;
                    SetReserved.DefaultValue = "0";
                    SetReserved.Units = null;
                    SetReserved.MinValue = "0";
                    SetReserved.MaxValue = "15";
                    SetReserved.Multipliers = "";
                    SetReserved.ComboBoxEntries = new List<string>();
                    SetReserved.FieldEnumName = FieldEnumType.RESERVED;
                    SetReserved.ElementId = 0x0;
                    SetReserved.SelectedValue = "0";
                    SetReserved.PacketName = "ECAP (0x84)";
                    SetReserved.FieldLength = 19;
                    SetReserved.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetReserved);

                    SetBattery.FieldName = "Battery";
                    SetBattery.FieldDisplayString = "Battery (B3-b7:7)";
                    SetBattery.FieldType = FieldType.TEXT_FIELD;
                    // Battery has default and selection both 1. The Tethered field below has
                    // default 1 but selection 0.
                    SetBattery.DefaultValue = "1";
                    SetBattery.Units = null;
                    SetBattery.MinValue = "0";
                    SetBattery.MaxValue = "1";
                    SetBattery.Multipliers = "";
                    SetBattery.ComboBoxEntries = new List<string>();
                    SetBattery.FieldEnumName = FieldEnumType.BATTERY;
                    SetBattery.ElementId = 0x0;
                    SetBattery.SelectedValue = "1";
                    SetBattery.PacketName = "ECAP (0x84)";
                    SetBattery.FieldLength = 19;
                    SetBattery.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetBattery);

                    SetTethered.FieldName = "Tethered";
                    SetTethered.FieldDisplayString = "Tethered (B3-b6:6)";
                    SetTethered.FieldType = FieldType.TEXT_FIELD;
                    SetTethered.DefaultValue = "1";
                    SetTethered.Units = null;
                    SetTethered.MinValue = "0";
                    SetTethered.MaxValue = "1";
                    SetTethered.Multipliers = "";
                    SetTethered.ComboBoxEntries = new List<string>();
                    SetTethered.FieldEnumName = FieldEnumType.TETHERED;
                    SetTethered.ElementId = 0x0;
                    SetTethered.SelectedValue = "0";
                    SetTethered.PacketName = "ECAP (0x84)";
                    SetTethered.FieldLength = 19;
                    SetTethered.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetTethered);

                    SetReserved1.FieldName = "Reserved";
                    SetReserved1.FieldDisplayString = "Reserved (B3-b5:4)";
                    SetReserved1.FieldType = FieldType.TEXT_FIELD;
                    SetReserved1.DefaultValue = "0";
                    SetReserved1.Units = null;
                    SetReserved1.MinValue = "0";
                    SetReserved1.MaxValue = "3";
                    SetReserved1.Multipliers = "";
                    SetReserved1.ComboBoxEntries = new List<string>();
                    SetReserved1.FieldEnumName = FieldEnumType.RESERVED;
                    SetReserved1.ElementId = 0x0;
                    SetReserved1.SelectedValue = "0";
                    SetReserved1.PacketName = "ECAP (0x84)";
                    SetReserved1.FieldLength = 19;
                    SetReserved1.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetReserved1);

                    SetMinimumChargingPower.FieldName = "Minimum Charging Power Level";
                    SetMinimumChargingPower.FieldDisplayString = "Minimum Charging Power Level (B3-b3:0)";
                    SetMinimumChargingPower.FieldType = FieldType.TEXT_FIELD;
                    SetMinimumChargingPower.DefaultValue = "0";
                    SetMinimumChargingPower.Units = "hex";
                    SetMinimumChargingPower.MinValue = "0";
                    // This bound is written with a 0x prefix, unlike the plain "7" used for other
                    // three-bit fields.
                    SetMinimumChargingPower.MaxValue = "0x07";
                    SetMinimumChargingPower.Multipliers = "";
                    SetMinimumChargingPower.ComboBoxEntries = new List<string>();
                    SetMinimumChargingPower.FieldEnumName = FieldEnumType.MIMIMUM_CHARGING_POWER;
                    SetMinimumChargingPower.ElementId = 0x0;
                    SetMinimumChargingPower.SelectedValue = "0";
                    SetMinimumChargingPower.PacketName = "ECAP (0x84)";
                    SetMinimumChargingPower.FieldLength = 19;
                    SetMinimumChargingPower.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetMinimumChargingPower);

                    SetReserved2.FieldName = "Reserved";
                    SetReserved2.FieldDisplayString = "Reserved (B4-b7:0)";
                    SetReserved2.FieldType = FieldType.TEXT_FIELD;
                    SetReserved2.DefaultValue = "0";
                    SetReserved2.Units = null;
                    SetReserved2.MinValue = "0";
                    SetReserved2.MaxValue = "255";
                    SetReserved2.Multipliers = "";
                    SetReserved2.ComboBoxEntries = new List<string>();
                    SetReserved2.FieldEnumName = FieldEnumType.RESERVED;
                    SetReserved2.ElementId = 0x0;
                    SetReserved2.SelectedValue = "0";
                    SetReserved2.PacketName = "ECAP (0x84)";
                    SetReserved2.FieldLength = 19;
                    SetReserved2.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetReserved2);

                    SetConcurrentDataStrm.FieldName = "Concurrent Data Streams";
                    SetConcurrentDataStrm.FieldDisplayString = "Concurrent Data Streams (B5-b7:5)";
                    SetConcurrentDataStrm.FieldType = FieldType.TEXT_FIELD;
                    // Concurrent Data Streams defaults to 2 of a possible 3, and Data Stream
                    // Buffer Size below defaults to 3 of a possible 7.
                    SetConcurrentDataStrm.DefaultValue = "2";
                    SetConcurrentDataStrm.Units = null;
                    SetConcurrentDataStrm.MinValue = "0";
                    SetConcurrentDataStrm.MaxValue = "3";
                    SetConcurrentDataStrm.Multipliers = "";
                    SetConcurrentDataStrm.ComboBoxEntries = new List<string>();
                    SetConcurrentDataStrm.FieldEnumName = FieldEnumType.CONCURRENT_DATA_STREAM;
                    SetConcurrentDataStrm.ElementId = 0x0;
                    SetConcurrentDataStrm.SelectedValue = "2";
                    SetConcurrentDataStrm.PacketName = "ECAP (0x84)";
                    SetConcurrentDataStrm.FieldLength = 19;
                    SetConcurrentDataStrm.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetConcurrentDataStrm);

                    SetDataStrmBufferSize.FieldName = "Data Stream Buffer Size";
                    SetDataStrmBufferSize.FieldDisplayString = "Data Stream Buffer Size (B5-b4:2)";
                    SetDataStrmBufferSize.FieldType = FieldType.TEXT_FIELD;
                    SetDataStrmBufferSize.DefaultValue = "3";
                    SetDataStrmBufferSize.Units = null;
                    SetDataStrmBufferSize.MinValue = "0";
                    SetDataStrmBufferSize.MaxValue = "7";
                    SetDataStrmBufferSize.Multipliers = "";
                    SetDataStrmBufferSize.ComboBoxEntries = new List<string>();
                    SetDataStrmBufferSize.FieldEnumName = FieldEnumType.DATA_STREAM_BUFER_SIZE;
                    SetDataStrmBufferSize.ElementId = 0x0;
                    SetDataStrmBufferSize.SelectedValue = "3";
                    SetDataStrmBufferSize.PacketName = "ECAP (0x84)";
                    SetDataStrmBufferSize.FieldLength = 19;
                    SetDataStrmBufferSize.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetDataStrmBufferSize);

                    SetReserved3.FieldName = "Reserved";
                    SetReserved3.FieldDisplayString = "Reserved (B5-b1:0)";
                    SetReserved3.FieldType = FieldType.TEXT_FIELD;
                    SetReserved3.DefaultValue = "0";
                    SetReserved3.Units = null;
                    SetReserved3.MinValue = "0";
                    SetReserved3.MaxValue = "1";
                    SetReserved3.Multipliers = "";
                    SetReserved3.ComboBoxEntries = new List<string>();
                    SetReserved3.FieldEnumName = FieldEnumType.RESERVED;
                    SetReserved3.ElementId = 0x0;
                    SetReserved3.SelectedValue = "0";
                    SetReserved3.PacketName = "ECAP (0x84)";
                    SetReserved3.FieldLength = 19;
                    SetReserved3.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetReserved3);

                    SetNFCTag.FieldName = "NFC Tag";
                    SetNFCTag.FieldDisplayString = "NFC Tag (B6-b7:7)";
                    SetNFCTag.FieldType = FieldType.TEXT_FIELD;
                    SetNFCTag.DefaultValue = "0";
                    SetNFCTag.Units = null;
                    SetNFCTag.MinValue = "0";
                    SetNFCTag.MaxValue = "1";
                    SetNFCTag.Multipliers = "";
                    SetNFCTag.ComboBoxEntries = new List<string>();
                    SetNFCTag.FieldEnumName = FieldEnumType.NFC_TAG;
                    SetNFCTag.ElementId = 0x0;
                    SetNFCTag.SelectedValue = "0";
                    SetNFCTag.PacketName = "ECAP (0x84)";
                    SetNFCTag.FieldLength = 19;
                    SetNFCTag.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetNFCTag);

                    SetReserved4.FieldName = "Reserved";
                    SetReserved4.FieldDisplayString = "Reserved (B6-b6:0)";
                    SetReserved4.FieldType = FieldType.TEXT_FIELD;
                    SetReserved4.DefaultValue = "0";
                    SetReserved4.Units = null;
                    SetReserved4.MinValue = "0";
                    // The reserved field at B6 carries an upper bound of 64.
                    SetReserved4.MaxValue = "64";
                    SetReserved4.Multipliers = "";
                    SetReserved4.ComboBoxEntries = new List<string>();
                    SetReserved4.FieldEnumName = FieldEnumType.RESERVED;
                    SetReserved4.ElementId = 0x0;
                    SetReserved4.SelectedValue = "0";
                    SetReserved4.PacketName = "ECAP (0x84)";
                    SetReserved4.FieldLength = 19;
                    SetReserved4.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetReserved4);

                    SetReserved5.FieldName = "Reserved";
                    SetReserved5.FieldDisplayString = "Reserved (B7-b7:0)";
                    SetReserved5.FieldType = FieldType.TEXT_FIELD;
                    SetReserved5.DefaultValue = "0";
                    SetReserved5.Units = null;
                    SetReserved5.MinValue = "0";
                    SetReserved5.MaxValue = "255";
                    SetReserved5.Multipliers = "";
                    SetReserved5.ComboBoxEntries = new List<string>();
                    SetReserved5.FieldEnumName = FieldEnumType.RESERVED;
                    SetReserved5.ElementId = 0x0;
                    // Like the XID trailing reserved byte, this starts selected as 17 with a
                    // default of 0.
                    SetReserved5.SelectedValue = "17";
                    SetReserved5.PacketName = "ECAP (0x84)";
                    SetReserved5.FieldLength = 19;
                    SetReserved5.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetReserved5);
                    #endregion
                }

                else if (msg == MsgType.PLAPX)
                {
                    #region fields
                    // PLAPX has four two-byte fields at B0-B1 through B6-B7, each with FieldLength
                    // 3 and an upper bound of 65536 as text.
                    QiPacketField SetAlphaFM = new QiPacketField();
                    QiPacketField SetAlphaFMDC = new QiPacketField();
                    QiPacketField SetGCoilTX = new QiPacketField();
                    QiPacketField SetReserved7 = new QiPacketField();
                    #endregion
                    #region fill fields
                    SetAlphaFM.FieldName = "Alpha_FM";
                    SetAlphaFM.FieldDisplayString = "Alpha_FM (B0-B1)";
                    SetAlphaFM.FieldType = FieldType.TEXT_FIELD;
                    SetAlphaFM.DefaultValue = "0";
                    SetAlphaFM.Units = null;
                    SetAlphaFM.MinValue = "0";
                    SetAlphaFM.MaxValue = "65536";
                    SetAlphaFM.Multipliers = "";
                    SetAlphaFM.ComboBoxEntries = new List<string>();
                    SetAlphaFM.FieldEnumName = FieldEnumType.ALPHA_FM;
                    SetAlphaFM.ElementId = 0x0;
                    // Alpha_FM selection is 26 while its default is 0.
                    SetAlphaFM.SelectedValue = "26";
                    SetAlphaFM.PacketName = "PLAPX (0x86)";
                    SetAlphaFM.FieldLength = 3;
                    SetAlphaFM.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetAlphaFM);

                    SetAlphaFMDC.FieldName = "Alpha_FM_DC";
                    SetAlphaFMDC.FieldDisplayString = "Alpha_FM_DC (B2-B3)";
                    SetAlphaFMDC.FieldType = FieldType.TEXT_FIELD;
                    // Alpha_FM_DC has default "FE" but selection "408". The PLAP packet below uses
                    // default "0" for the same field with the same selection.
                    SetAlphaFMDC.DefaultValue = "FE";
                    SetAlphaFMDC.Units = null;
                    SetAlphaFMDC.MinValue = "0";
                    SetAlphaFMDC.MaxValue = "65536";
                    SetAlphaFMDC.Multipliers = "";
                    SetAlphaFMDC.ComboBoxEntries = new List<string>();
                    SetAlphaFMDC.FieldEnumName = FieldEnumType.ALPHA_FM_DC;
                    SetAlphaFMDC.ElementId = 0x0;
                    SetAlphaFMDC.SelectedValue = "408";
                    SetAlphaFMDC.PacketName = "PLAPX (0x86)";
                    SetAlphaFMDC.FieldLength = 3;
                    SetAlphaFMDC.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetAlphaFMDC);

                    SetGCoilTX.FieldName = "g_coil_TX";
                    SetGCoilTX.FieldDisplayString = "g_coil_TX (B4-B5)";
                    SetGCoilTX.FieldType = FieldType.TEXT_FIELD;
                    SetGCoilTX.DefaultValue = "0";
                    SetGCoilTX.Units = null;
                    SetGCoilTX.MinValue = "0";
                    SetGCoilTX.MaxValue = "65536";
                    SetGCoilTX.Multipliers = "";
                    SetGCoilTX.ComboBoxEntries = new List<string>();
                    SetGCoilTX.FieldEnumName = FieldEnumType.G_COIL_TX;
                    SetGCoilTX.ElementId = 0x0;
                    // g_coil_TX starts selected at 10000 with a default of 0, the same as in the
                    // PLAP packet.
                    SetGCoilTX.SelectedValue = "10000";
                    SetGCoilTX.PacketName = "PLAPX (0x86)";
                    SetGCoilTX.FieldLength = 3;
                    SetGCoilTX.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetGCoilTX);

                    SetReserved7.FieldName = "Reserved";
                    SetReserved7.FieldDisplayString = "Reserved (B6-B7)";
                    SetReserved7.FieldType = FieldType.TEXT_FIELD;
                    SetReserved7.DefaultValue = "0";
                    SetReserved7.Units = null;
                    SetReserved7.MinValue = "0";
                    SetReserved7.MaxValue = "65536";
                    SetReserved7.Multipliers = "";
                    SetReserved7.ComboBoxEntries = new List<string>();
                    SetReserved7.FieldEnumName = FieldEnumType.RESERVED;
                    SetReserved7.ElementId = 0x0;
                    SetReserved7.SelectedValue = "0";
                    SetReserved7.PacketName = "PLAPX (0x86)";
                    SetReserved7.FieldLength = 3;
                    SetReserved7.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetReserved7);
                    #endregion
                }
                else if (msg == MsgType.Power_Loss_Accounting_Parameters_Extended)
                {
                    #region fields
                    // Power_Loss_Accounting_Parameters_Extended builds the packet named "PLAP
                    // (0x78)". It has the same three values as PLAPX, shifted one byte later by a
                    // leading reserved byte (B0), so Alpha_FM is at B1-B2 here against B0-B1 in
                    // PLAPX.
                    QiPacketField SetReserved = new QiPacketField();
                    QiPacketField SetAlphaFM = new QiPacketField();
                    QiPacketField SetAlphaFMDC = new QiPacketField();
                    QiPacketField SetGCoilTX = new QiPacketField();
                    #endregion
                    #region setting fields
                    SetReserved.FieldName = "Reserved";
                    SetReserved.FieldDisplayString = "Reserved (B0)";
                    SetReserved.FieldType = FieldType.TEXT_FIELD;
                    SetReserved.DefaultValue = "0";
                    SetReserved.Units = null;
                    SetReserved.MinValue = "0";
                    SetReserved.MaxValue = "255";
                    SetReserved.Multipliers = "";
                    SetReserved.ComboBoxEntries = new List<string>();
                    SetReserved.FieldEnumName = FieldEnumType.RESERVED;
                    SetReserved.ElementId = 0x0;
                    SetReserved.SelectedValue = "0";
                    // This packet's fields use the name "PLAP (0x78)", distinct from "PLAPX
                    // (0x86)", so fields of the two packets do not mix under one name.
                    SetReserved.PacketName = "PLAP (0x78)";
                    SetReserved.FieldLength = 3;
                    SetReserved.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetReserved);

                    SetAlphaFM.FieldName = "Alpha_FM";
                    SetAlphaFM.FieldDisplayString = "Alpha_FM (B1-B2)";
                    SetAlphaFM.FieldType = FieldType.TEXT_FIELD;
                    SetAlphaFM.DefaultValue = "0";
                    SetAlphaFM.Units = null;
                    SetAlphaFM.MinValue = "0";
                    SetAlphaFM.MaxValue = "65536";
                    SetAlphaFM.Multipliers = "";
                    SetAlphaFM.ComboBoxEntries = new List<string>();
                    SetAlphaFM.FieldEnumName = FieldEnumType.ALPHA_FM;
                    SetAlphaFM.ElementId = 0x0;
                    SetAlphaFM.SelectedValue = "26";
                    SetAlphaFM.PacketName = "PLAP (0x78)";
                    SetAlphaFM.FieldLength = 3;
                    SetAlphaFM.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetAlphaFM);

                    SetAlphaFMDC.FieldName = "Alpha_FM_DC";
                    SetAlphaFMDC.FieldDisplayString = "Alpha_FM_DC (B3-B4)";
                    SetAlphaFMDC.FieldType = FieldType.TEXT_FIELD;
                    SetAlphaFMDC.DefaultValue = "0";
                    SetAlphaFMDC.Units = null;
                    SetAlphaFMDC.MinValue = "0";
                    SetAlphaFMDC.MaxValue = "65536";
                    SetAlphaFMDC.Multipliers = "";
                    SetAlphaFMDC.ComboBoxEntries = new List<string>();
                    SetAlphaFMDC.FieldEnumName = FieldEnumType.ALPHA_FM_DC;
                    SetAlphaFMDC.ElementId = 0x0;
                    SetAlphaFMDC.SelectedValue = "408";
                    SetAlphaFMDC.PacketName = "PLAP (0x78)";
                    SetAlphaFMDC.FieldLength = 3;
                    SetAlphaFMDC.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetAlphaFMDC);

                    SetGCoilTX.FieldName = "g_coil_TX";
                    SetGCoilTX.FieldDisplayString = "g_coil_TX (B5-B6)";
                    SetGCoilTX.FieldType = FieldType.TEXT_FIELD;
                    SetGCoilTX.DefaultValue = "0";
                    SetGCoilTX.Units = null;
                    SetGCoilTX.MinValue = "0";
                    SetGCoilTX.MaxValue = "65536";
                    SetGCoilTX.Multipliers = "";
                    SetGCoilTX.ComboBoxEntries = new List<string>();
                    SetGCoilTX.FieldEnumName = FieldEnumType.G_COIL_TX;
                    SetGCoilTX.ElementId = 0x0;
                    SetGCoilTX.SelectedValue = "10000";
                    SetGCoilTX.PacketName = "PLAP (0x78)";
                    SetGCoilTX.FieldLength = 3;
                    SetGCoilTX.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetGCoilTX);
                    #endregion
                }
                else if (msg == MsgType.NEGOTIATE_CONTROL_ERROR)
                {
                    // Matches the Control Error field in every property except PacketName "XCE
                    // (0x19)". Both start empty and both use the -127 to 128 text bounds.
                    QiPacketField SetControlErrorValue = new QiPacketField();
                    SetControlErrorValue.FieldName = "Control Error value";
                    SetControlErrorValue.FieldDisplayString = "Control Error value (B0-b7:0)";
                    SetControlErrorValue.FieldType = (FieldType.TEXT_FIELD);
                    SetControlErrorValue.DefaultValue = "";
                    SetControlErrorValue.Units = "";
                    SetControlErrorValue.MinValue = "-127";
                    SetControlErrorValue.MaxValue = "128";
                    SetControlErrorValue.Multipliers = "";
                    SetControlErrorValue.ComboBoxEntries = new List<string>();
                    SetControlErrorValue.FieldEnumName = (FieldEnumType.CONTROL_ERROR_VALUE);
                    SetControlErrorValue.ElementId = 0x0;
                    SetControlErrorValue.SelectedValue = "";
                    SetControlErrorValue.PacketName = "XCE (0x19)";
                    SetControlErrorValue.FieldLength = 0;
                    SetControlErrorValue.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetControlErrorValue);
                }
                else if (msg == MsgType.Enabled_Data_Streams)
                {
                    // A single two-byte bitmask field. Its default is empty but its selection is
                    // "0", so with no edits it starts with no bits set.
                    QiPacketField SetEDS_StreamsBitmask = new QiPacketField();
                    SetEDS_StreamsBitmask.FieldName = "Streams Bitmask";
                    SetEDS_StreamsBitmask.FieldDisplayString = "Streams Bitmask (B0-B1)";
                    SetEDS_StreamsBitmask.FieldType = (FieldType.TEXT_FIELD);
                    SetEDS_StreamsBitmask.DefaultValue = "";
                    SetEDS_StreamsBitmask.Units = "";
                    SetEDS_StreamsBitmask.MinValue = "0";
                    SetEDS_StreamsBitmask.MaxValue = "65536";
                    SetEDS_StreamsBitmask.Multipliers = "";
                    SetEDS_StreamsBitmask.ComboBoxEntries = new List<string>();
                    SetEDS_StreamsBitmask.FieldEnumName = (FieldEnumType.EDS_STREAMSBITMASK);
                    SetEDS_StreamsBitmask.ElementId = 0x0;
                    SetEDS_StreamsBitmask.SelectedValue = "0";
                    SetEDS_StreamsBitmask.PacketName = "EDS (0x29)";
                    SetEDS_StreamsBitmask.FieldLength = 0;
                    SetEDS_StreamsBitmask.SelectedComboBox = "";
                    QiPacketFieldsData.Add(SetEDS_StreamsBitmask);
                }
            }
            // Single exit point. The list holds whatever the matched branch appended, in that
            // order, or nothing when no branch applied to the message type and mode.
            return QiPacketFieldsData;
        }
    }
}
