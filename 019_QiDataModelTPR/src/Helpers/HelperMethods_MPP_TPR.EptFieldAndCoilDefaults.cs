/*
 * Supplies per-coil default settings and preset packet sequences for one partial part of
 * HelperMethods_MPP_TPR, keyed on a CoilType value. Some methods take the coil as a parameter;
 * updateCoilQFactor and updateCoilResonenseFreq read QIHelper.SelectedcoilTypeinFW, and
 * GetDefault_RPOffsetvalues reads QIHelper.CustomVer, so those shared static settings must be set
 * before these methods are called. GetDefaultPackets builds a QiControllerInfoModel with
 * ID/config, optional negotiation and power-transfer packets, and calls Get_SRQ_GPValue and
 * Get_SRQ_MPValue to fill its specific-request payloads. GetDefaultIDandCFGpackets and
 * GetNegopacketsforReadcaps instead return raw AppFrameWork.QiPacket lists whose bytes are written
 * directly in the code.
 */
using System.Collections.Generic;
using QiDataResultsModel.Models;
using AppFrameWork;
using LordeLix;
namespace QiDataModelTPR.Helpers
{
    public partial class HelperMethods_MPP_TPR
    {
        /// <summary>
        /// Builds a one-element field list describing the End Power Transfer code as a combo box,
        /// with the entry chosen from EptType. The default "0x00" and any unmatched text select the
        /// first entry.
        /// </summary>
        public List<QiPacketField> UpdatePayloadData_EPT(string EptType = "0x00")
        {
            List<QiPacketField> listfields = new List<QiPacketField>();

            QiPacketField endpowertransfer = new QiPacketField();
            endpowertransfer.FieldName = "End Power Transfer Code";
            endpowertransfer.FieldDisplayString = "End Power Transfer Code (B0-b7:0)";
            endpowertransfer.FieldType = 2;
            endpowertransfer.DefaultValue = "";
            endpowertransfer.Units = "";
            endpowertransfer.MinValue = "";
            endpowertransfer.MaxValue = "";
            endpowertransfer.Multipliers = "";
            // Each entry's position in this list must equal the SelectedComboBoxEntryIndex set for
            // it in the switch below. For example, "Re-ping(0x0C)" sits at position 12 and case
            // "0x0C" stores "12". Adding or reordering an entry means changing both places.
            endpowertransfer.ComboBoxEntries = new List<string>() {
                "Unknown(0x00)",
 "Charge Complete(0x01)",
 "Internal Fault(0x02)",
 "Over Temperature(0x03)",
 "Over Voltage(0x04)",
 "Over Current(0x05)",
 "Battery Failure(0x06)",
 "Reserved(0x07)",
 "No Response(0x08)",
 "Reserved(0x09)",
 "Aborted Negotiation(0x0A)",
 "Restart Power Transfer(0x0B)",
 "Re-ping(0x0C)",
 "RFID/NFC(0x0D)"};
            endpowertransfer.FieldEnumName = 11;
            endpowertransfer.ElementId = 0;
            endpowertransfer.SelectedValue = "";
            endpowertransfer.PacketName = "End Power Transfer (0x02)";
            endpowertransfer.FieldLength = 0;
            // Matching is exact and case-sensitive, so "0x0a" or "10" does not hit case "0x0A".
            // Such input, and null, falls to the default branch and yields Unknown at index 0.
            switch (EptType)
            {
                case "0x00":
                // The default label shares the "0x00" body, so every unrecognised code, including
                // the 0x0E and higher values that have no entry, is shown as Unknown rather than
                // raising an error.
                default:
                    endpowertransfer.SelectedComboBox = "Unknown(0x00)";
                    endpowertransfer.SelectedComboBoxEntryIndex = "0";
                    break;

                case "0x01":
                    endpowertransfer.SelectedComboBox = "Charge Complete(0x01)";
                    endpowertransfer.SelectedComboBoxEntryIndex = "1";
                    break;

                case "0x02":
                    endpowertransfer.SelectedComboBox = "Internal Fault(0x02)";
                    endpowertransfer.SelectedComboBoxEntryIndex = "2";
                    break;

                case "0x03":
                    endpowertransfer.SelectedComboBox = "Over Temperature(0x03)";
                    endpowertransfer.SelectedComboBoxEntryIndex = "3";
                    break;

                case "0x04":
                    endpowertransfer.SelectedComboBox = "Over Voltage(0x04)";
                    endpowertransfer.SelectedComboBoxEntryIndex = "4";
                    break;

                case "0x05":
                    endpowertransfer.SelectedComboBox = "Over Current(0x05)";
                    endpowertransfer.SelectedComboBoxEntryIndex = "5";
                    break;

                case "0x06":
                    endpowertransfer.SelectedComboBox = "Battery Failure(0x06)";
                    endpowertransfer.SelectedComboBoxEntryIndex = "6";
                    break;

                case "0x07":
                    endpowertransfer.SelectedComboBox = "Reserved(0x07)";
                    endpowertransfer.SelectedComboBoxEntryIndex = "7";
                    break;
                case "0x08":
                    endpowertransfer.SelectedComboBox = "No Response(0x08)";
                    endpowertransfer.SelectedComboBoxEntryIndex = "8";
                    break;
                case "0x09":
                    endpowertransfer.SelectedComboBox = "Reserved(0x09)";
                    endpowertransfer.SelectedComboBoxEntryIndex = "9";
                    break;
                case "0x0A":
                    endpowertransfer.SelectedComboBox = "Aborted Negotiation(0x0A)";
                    endpowertransfer.SelectedComboBoxEntryIndex = "10";
                    break;
                case "0x0B":
                    endpowertransfer.SelectedComboBox = "Restart Power Transfer(0x0B)";
                    endpowertransfer.SelectedComboBoxEntryIndex = "11";
                    break;
                case "0x0C":
                    endpowertransfer.SelectedComboBox = "Re-ping(0x0C)";
                    endpowertransfer.SelectedComboBoxEntryIndex = "12";
                    break;
                case "0x0D":
                    endpowertransfer.SelectedComboBox = "RFID/NFC(0x0D)";
                    endpowertransfer.SelectedComboBoxEntryIndex = "13";
                    break;
            }
            // The caller always gets a fresh list holding exactly this one field.
            listfields.Add(endpowertransfer);
            return listfields;
        }
        public void SAVEJSONfileData(string file)
        {
        }
        /// <summary>
        /// Maps a coil to the string value used for the Req_GP specific request in
        /// GetDefaultPackets. The five extra-large-style coils give "30", PROD_A1_Medium gives
        /// "24", the two MID_SIPP_1 variants give "10" and LARGE_PROD gives "16". Any other coil
        /// returns an empty string.
        /// </summary>
        public string Get_SRQ_GPValue(CoilType enCoiltyp)
        {
            string SRQ_GPValue = "";

            // The checks run in order, but no coil appears in more than one condition, so the
            // order does not change the result.
            if (enCoiltyp == CoilType.XTRA_LARGE_PRODUCTION ||
                enCoiltyp == CoilType.XTRA_LARGE_DEVELOPMENT ||
                enCoiltyp == CoilType.PROD_A1_XL || enCoiltyp == CoilType.XTRA_LARGE_ENG_LOWER ||
                enCoiltyp == CoilType.XTRA_LARGE_STACK)
                SRQ_GPValue = "30";


            else if (enCoiltyp == CoilType.PROD_A1_Medium)
                SRQ_GPValue = "24";
            else if (enCoiltyp == CoilType.MID_SIPP_1 || enCoiltyp == CoilType.MID_SIPP_1_ENG)
                SRQ_GPValue = "10";
            else if (enCoiltyp == CoilType.LARGE_PROD)
                SRQ_GPValue = "16";
            return SRQ_GPValue;
        }
        /// <summary>
        /// Returns the Req_MP specific-request value for a coil. It uses the same coil-to-value
        /// table as Get_SRQ_GPValue, only with its branches in a different order, so for example
        /// LARGE_PROD gives "16" from both. An unlisted coil returns an empty string.
        /// </summary>
        public string Get_SRQ_MPValue(CoilType enCoiltyp)
        {
            string SRQ_GPValue = "";
            if (enCoiltyp == CoilType.XTRA_LARGE_PRODUCTION ||
                enCoiltyp == CoilType.XTRA_LARGE_DEVELOPMENT || enCoiltyp == CoilType.PROD_A1_XL || enCoiltyp == CoilType.XTRA_LARGE_ENG_LOWER ||
                enCoiltyp == CoilType.XTRA_LARGE_STACK)
                SRQ_GPValue = "30";

            else if (enCoiltyp == CoilType.MID_SIPP_1 || enCoiltyp == CoilType.MID_SIPP_1_ENG)
                SRQ_GPValue = "10";
            else if (enCoiltyp == CoilType.PROD_A1_Medium)
                SRQ_GPValue = "24";
            else if (enCoiltyp == CoilType.LARGE_PROD)
                SRQ_GPValue = "16";
            return SRQ_GPValue;
        }
        /// <summary>
        /// Returns the light-load and full-load defaults for a coil as strings through the two out
        /// parameters. The switch assigns both in every branch, which C# requires before the method
        /// returns.
        /// </summary>
        public void GetDefault_Light_Full_LoadValues(CoilType enCoil, out string LightLoad, out string FullLoad)
        {
            // Each listed coil has its own pair. For example, PROD_A1_Medium gives LightLoad "120"
            // and FullLoad "12". Coils such as XTRA_LARGE_PRODUCTION and XTRA_LARGE_STACK share a
            // light load of "100" but differ in full load ("9.6" and "5.4").
            switch (enCoil)
            {
                case CoilType.LARGE_PROD:
                    LightLoad = "84";
                    FullLoad = "4.2";
                    break;
                case CoilType.PROD_A1_XL:
                    LightLoad = "96";
                    FullLoad = "9.6";
                    break;
                case CoilType.PROD_A1_Medium:
                    LightLoad = "120";
                    FullLoad = "12";
                    break;
                case CoilType.MID_SIPP_1:
                    LightLoad = "32";
                    FullLoad = "8.7";
                    break;
                case CoilType.XTRA_LARGE_PRODUCTION:
                    LightLoad = "100";
                    FullLoad = "9.6";
                    break;
                case CoilType.XTRA_LARGE_STACK:
                    LightLoad = "100";
                    FullLoad = "5.4";
                    break;
                case CoilType.XTRA_LARGE_ENG_LOWER:
                    LightLoad = "96";
                    FullLoad = "9.6";
                    break;
                case CoilType.MID_SIPP_1_ENG:
                    LightLoad = "100";
                    FullLoad = "5";
                    break;
                // Any coil without a case, including those in the seven-coil family handled by
                // CheckCoilType_RPoffset_0, gets "0" for both loads.
                default:
                    LightLoad = "0";
                    FullLoad = "0";
                    break;
            }
        }
        /// <summary>
        /// Returns the first received-power offset for a coil and, for some coils, two more offsets
        /// with isRPP_Multioffset set to true. The result depends on both the coil and
        /// QIHelper.CustomVer. For example, LARGE_PROD in Default mode returns "175" with outputs
        /// "250", "375" and true, while in INTEROP mode it returns "160" with empty outputs and
        /// false.
        /// </summary>
        public string GetDefault_RPOffsetvalues(CoilType enCoil, out bool isRPP_Multioffset, out string RpOffset_1, out string RpOffset_2)
        {
            // These starting values are what the caller gets for any coil or mode that no branch
            // below changes. That means "0", two empty strings and false.
            string RPOffset_0 = "0";
            RpOffset_1 = "";
            RpOffset_2 = "";
            isRPP_Multioffset = false;
            double potentialPower = QIHelper.PotentialPowerValue;

            // A coil that CheckCoilType_RPoffset_0 places in the PRMC profile, combined with
            // INTEROP mode, skips the switch and returns "0". The same coils in any other mode
            // reach their case below, which returns "175".
            if (CheckCoilType_RPoffset_0(enCoil) == DutProfile.PRMC_Profile && QIHelper.CustomVer == CustomModeVersion.INTEROP)
                RPOffset_0 = "0";
            else
                switch (enCoil)
                {
                    case CoilType.FORD_N5:
                    case CoilType.MEDIUM_SIPP_3:
                    case CoilType.MID_SIPP_2:
                    case CoilType.MID_SIPP_3:
                    case CoilType.MEDIUM_WLPC_2:
                    case CoilType.MID_SIPP_1_2:
                    case CoilType.MID_SIPP_3_ENG:
                        RPOffset_0 = "175";
                        break;

                    // The result depends on the mode. If CustomVer is neither INTEROP nor Default,
                    // RPOffset_0 keeps its starting value "0". The same holds for every
                    // mode-dependent case below.
                    case CoilType.MID_SIPP_1:
                        if (QIHelper.CustomVer == CustomModeVersion.INTEROP)
                            RPOffset_0 = "150";
                        else if (QIHelper.CustomVer == CustomModeVersion.Default)
                            RPOffset_0 = "175";
                        break;
                    case CoilType.SMALL_FOD:
                        RPOffset_0 = "35";
                        break;
                    case CoilType.TOYOTA_SPARE:
                        RPOffset_0 = "-115";
                        break;
                    case CoilType.MID_SIPP_1_ENG:
                        if (QIHelper.CustomVer == CustomModeVersion.INTEROP)
                            RPOffset_0 = "350";
                        else if (QIHelper.CustomVer == CustomModeVersion.Default)
                            RPOffset_0 = "335";
                        break;


                    // For these production coils, INTEROP gives a single offset that differs per
                    // coil. Default mode always gives the three-point set 175/250/375 and turns on
                    // the multi-offset flag.
                    case CoilType.LARGE_PROD:
                        if (QIHelper.CustomVer == CustomModeVersion.INTEROP)
                        {
                            RPOffset_0 = "160";
                        }
                        else if (QIHelper.CustomVer == CustomModeVersion.Default)
                        {
                            RPOffset_0 = "175"; // multi point offset [250, 375] 
                            RpOffset_1 = "250";
                            RpOffset_2 = "375";
                            isRPP_Multioffset = true;
                        }
                        break;
                    case CoilType.PROD_A1_XL:
                        if (QIHelper.CustomVer == CustomModeVersion.INTEROP)
                        {
                            RPOffset_0 = "300";
                        }
                        else if (QIHelper.CustomVer == CustomModeVersion.Default)
                        {
                            RPOffset_0 = "175";// multi point offset [250, 375] 
                            RpOffset_1 = "250";
                            RpOffset_2 = "375";
                            isRPP_Multioffset = true;
                        }
                        break;
                    case CoilType.PROD_A1_Medium:
                        if (QIHelper.CustomVer == CustomModeVersion.INTEROP)
                        {
                            RPOffset_0 = "240";
                        }
                        else if (QIHelper.CustomVer == CustomModeVersion.Default)
                        {
                            RPOffset_0 = "175"; // multi point offset [250, 375] 
                            RpOffset_1 = "250";
                            RpOffset_2 = "375";
                            isRPP_Multioffset = true;
                        }
                        break;
                    // This INTEROP branch sets isRPP_Multioffset to false explicitly, although
                    // false is already its starting value. The result is the same single offset as
                    // in the cases that leave the flag untouched.
                    case CoilType.XTRA_LARGE_PRODUCTION:
                        if (QIHelper.CustomVer == CustomModeVersion.INTEROP)
                        {
                            RPOffset_0 = "-115";
                            isRPP_Multioffset = false;
                        }
                        else if (QIHelper.CustomVer == CustomModeVersion.Default)
                        {
                            RPOffset_0 = "175";// multi point offset [250, 375] 
                            RpOffset_1 = "250";
                            RpOffset_2 = "375";
                            isRPP_Multioffset = true;
                        }
                        break;
                    case CoilType.XTRA_LARGE_STACK:
                        if (QIHelper.CustomVer == CustomModeVersion.INTEROP)
                        {
                            RPOffset_0 = "375";
                        }
                        else if (QIHelper.CustomVer == CustomModeVersion.Default)
                        {
                            RPOffset_0 = "175";// multi point offset [250, 375] 
                            RpOffset_1 = "250";
                            RpOffset_2 = "375";
                            isRPP_Multioffset = true;
                        }
                        break;
                    case CoilType.FOD_5W:
                        RPOffset_0 = "175";
                        break;
                    // XTRA_LARGE_ENG_LOWER is the only coil with a multi-point offset in INTEROP
                    // mode. There it gives 350/500/750, and in Default mode it gives the common
                    // 175/250/375.
                    case CoilType.XTRA_LARGE_ENG_LOWER:
                        if (QIHelper.CustomVer == CustomModeVersion.INTEROP)
                        {
                            RPOffset_0 = "350"; // multi point offset 
                            RpOffset_1 = "500";
                            RpOffset_2 = "750";
                            isRPP_Multioffset = true;
                        }
                        else if (QIHelper.CustomVer == CustomModeVersion.Default)
                        {
                            RPOffset_0 = "175";// multi point offset [250, 375] 
                            RpOffset_1 = "250";
                            RpOffset_2 = "375";
                            isRPP_Multioffset = true;
                        }
                        break;
                    // Unlisted coils leave all four results at their starting values: "0", two
                    // empty strings and false.
                    default:
                        break;
                }
            // Only the first offset is returned. The other two, and the flag, reach the caller
            // solely through the out parameters.
            return RPOffset_0;
        }
        /// <summary>
        /// Returns a per-coil time value as a double. It is 1500 for the eight-coil family (the
        /// seven PRMC coils plus FOD_5W), 3900 for SMALL_FOD and 2000 for any other coil.
        /// </summary>
        public double Get_1_3_tReceived_BasedonCoil(CoilType selectedCoil)
        {
            double recvdTime = 0;
            switch (selectedCoil)
            {
                case CoilType.FORD_N5:
                case CoilType.MEDIUM_SIPP_3:
                case CoilType.MID_SIPP_2:
                case CoilType.MID_SIPP_3:
                case CoilType.MEDIUM_WLPC_2:
                case CoilType.MID_SIPP_3_ENG:
                case CoilType.MID_SIPP_1_2:
                case CoilType.FOD_5W:
                    recvdTime = 1500;
                    break;
                case CoilType.SMALL_FOD:
                    recvdTime = 3900;
                    break;
                default:
                    recvdTime = 2000;
                    break;
            }
            return recvdTime;

        }
        /// <summary>
        /// Classifies a coil as PRMC_Profile when it is one of seven explicitly listed coils, and
        /// as Neg_Profile otherwise. GetDefault_RPOffsetvalues uses this list to choose its INTEROP
        /// zero-offset shortcut. FOD_5W is absent here, although the other coil switches group it
        /// with these seven.
        /// </summary>
        public DutProfile CheckCoilType_RPoffset_0(CoilType enCoil)
        {
            DutProfile currDUTProfile = DutProfile.Neg_Profile;
            switch (enCoil)
            {
                case CoilType.FORD_N5:
                case CoilType.MEDIUM_SIPP_3:
                case CoilType.MID_SIPP_2:
                case CoilType.MID_SIPP_3:
                case CoilType.MEDIUM_WLPC_2:
                case CoilType.MID_SIPP_3_ENG:
                case CoilType.MID_SIPP_1_2:
                    currDUTProfile = DutProfile.PRMC_Profile;
                    break;
                default:
                    currDUTProfile = DutProfile.Neg_Profile;
                    break;
            }
            return currDUTProfile;
        }

        /// <summary>
        /// Classifies a coil by its position in the CoilType declaration instead of by name.
        /// Reordering or inserting enum members can therefore change which coils count as
        /// PRMC_Profile.
        /// </summary>
        public DutProfile GetDUTProfilebasedonCoil(CoilType enCoil)
        {
            DutProfile dUTProfile = DutProfile.Neg_Profile;
            // The three PRMC conditions are: any coil from FORD_N5 through MEDIUM_WLPC_2
            // inclusive, any coil after MID_SIPP_1 up to and including TOYOTA_SPARE, and FOD_5W.
            // MID_SIPP_1 itself is excluded by the strict greater-than. Every other coil is
            // Neg_Profile.
            if ((enCoil >= CoilType.FORD_N5 && enCoil <= CoilType.MEDIUM_WLPC_2) || (enCoil > CoilType.MID_SIPP_1 && enCoil <= CoilType.TOYOTA_SPARE) || enCoil == CoilType.FOD_5W)
                dUTProfile = DutProfile.PRMC_Profile;
            else
                dUTProfile = DutProfile.Neg_Profile;
            return dUTProfile;
        }
        /// <summary>
        /// Builds a controller model holding three ID/config packets and, for seven coils, seven
        /// negotiation packets, followed by one Control Error packet for the power-transfer phase.
        /// Each packet is added to the model's phase collection as it is built, so the order of the
        /// calls fixes the order within each phase.
        /// </summary>
        public QiControllerInfoModel GetDefaultPackets(CoilType coil)
        {
            QiControllerInfoModel CurrentControllerInfoModel = new QiControllerInfoModel();
            List<QiPacketInfoModel> QiPackets = new List<QiPacketInfoModel>();
            // The three ID/config packets share the same preamble count and T_Silent, T_Start and
            // T_Wake values, and differ only in Id, label and payload type. Their Ids, 0, 1 and 2,
            // follow the order in which they are added.
            QiPacketInfoModel Packet_1 = new QiPacketInfoModel()
            {
                PreambleCount = 11.0000,
                repetmsgindex = 0,
                T_Silent = 9.5000,
                T_Start = 15.0000,
                T_Wake = 40.0000,
                PacketPhase = "ID/Config Phase",
                PacketStrength = "Signal Strength (0x01)",
                Id = 0,
                SelectedPacketsPayLoadList = UpdatePayloadData(AppFrameWork.MsgType.Signal_Strength)
            };
            QiPackets.Add(Packet_1);
            CurrentControllerInfoModel.ConfigPhase.Add(Packet_1);
            QiPacketInfoModel Packet_2 = new QiPacketInfoModel()
            {
                PreambleCount = 11.0000,
                repetmsgindex = 0,
                T_Silent = 9.5000,
                T_Start = 15.0000,
                T_Wake = 40.0000,
                Id = 1,
                PacketPhase = "ID/Config Phase",
                PacketStrength = "Identification Packet (0x71)",
                SelectedPacketsPayLoadList = UpdatePayloadData(AppFrameWork.MsgType.Identification)
            };
            QiPackets.Add(Packet_2);
            CurrentControllerInfoModel.ConfigPhase.Add(Packet_2);
            QiPacketInfoModel Packet_3 = new QiPacketInfoModel()
            {
                PreambleCount = 11.0000,
                repetmsgindex = 0,
                T_Silent = 9.5000,
                T_Start = 15.0000,
                T_Wake = 40.0000,
                Id = 2,
                PacketPhase = "ID/Config Phase",
                SelectedPacketsPayLoadList = UpdatePayloadData(AppFrameWork.MsgType.Configuration),
                PacketStrength = "Configuration (0x51)"
            };
            QiPackets.Add(Packet_3);
            CurrentControllerInfoModel.ConfigPhase.Add(Packet_3);
            // This flag records whether the negotiation block ran, so the Control Error packet can
            // take the next free Id afterwards.
            bool addNegotiation = false;
            // Only the seven coils listed here get negotiation packets. Other coils, including
            // XTRA_LARGE_STACK (which Get_SRQ_GPValue still handles), go straight from
            // configuration to power transfer.
            switch (coil)
            {
                case CoilType.XTRA_LARGE_PRODUCTION:
                case CoilType.PROD_A1_Medium:
                case CoilType.MID_SIPP_1:
                case CoilType.LARGE_PROD:
                case CoilType.XTRA_LARGE_ENG_LOWER:
                case CoilType.PROD_A1_XL:
                case CoilType.MID_SIPP_1_ENG:
                    // Negotiation packets differ from the config packets in two ways. They set
                    // msgType explicitly, and they use T_ResponseTimeOut where the config packets
                    // use T_Wake. Their Ids run from 3 to 9 in the order they are added.
                    QiPacketInfoModel Packet_NPX = new QiPacketInfoModel()
                    {
                        PreambleCount = 11.0000,
                        msgType = AppFrameWork.MsgType.FOD_Status,
                        repetmsgindex = 0,
                        T_Start = 15.0000,
                        T_Silent = 9.5000,
                        T_ResponseTimeOut = 15.0000,
                        PacketPhase = "Negotiation Phase",
                        PacketStrength = "FOD Status (0x22)",
                        Id = 3
                    };
                    // The FOD Status payload is always built with "0", "0" and "20", regardless of
                    // coil.
                    string uncalibated = "20";
                    Packet_NPX.SelectedPacketsPayLoadList = UpdateFODStatusPayload("0", "0", uncalibated);
                    QiPackets.Add(Packet_NPX);
                    CurrentControllerInfoModel.NegotiationPhase.Add(Packet_NPX);
                    QiPacketInfoModel Packet_1_3 = new QiPacketInfoModel()
                    {
                        PreambleCount = 11.0000,
                        msgType = AppFrameWork.MsgType.General_Request,
                        repetmsgindex = 0,
                        T_Start = 15.0000,
                        T_Silent = 9.5000,
                        T_ResponseTimeOut = 15.0000,
                        PacketPhase = "Negotiation Phase",
                        PacketStrength = "General Request (0x07)",
                        Id = 4,
                        SelectedPacketsPayLoadList = UpdateGenralRequestPayload("30")
                    };
                    QiPackets.Add(Packet_1_3);
                    CurrentControllerInfoModel.NegotiationPhase.Add(Packet_1_3);
                    QiPacketInfoModel Packet_2_3 = new QiPacketInfoModel()
                    {
                        PreambleCount = 11.0000,
                        msgType = AppFrameWork.MsgType.General_Request,
                        repetmsgindex = 0,
                        T_Start = 15.0000,
                        T_Silent = 9.5000,
                        T_ResponseTimeOut = 15.0000,
                        PacketPhase = "Negotiation Phase",
                        PacketStrength = "General Request (0x07)",
                        Id = 5,
                        SelectedPacketsPayLoadList = UpdateGenralRequestPayload("31")
                    };
                    QiPackets.Add(Packet_2_3);
                    CurrentControllerInfoModel.NegotiationPhase.Add(Packet_2_3);

                    // The GP and MP specific requests take their values from Get_SRQ_GPValue and
                    // Get_SRQ_MPValue. Every coil that reaches this case has an entry in both
                    // tables, so neither value is empty here. For example, LARGE_PROD gives "16"
                    // for both.
                    QiPacketInfoModel Packet_3_1_3 = new QiPacketInfoModel()
                    {
                        PreambleCount = 11.0000,
                        msgType = AppFrameWork.MsgType.Specific_Request,
                        repetmsgindex = 0,
                        T_Start = 15.0000,
                        T_Silent = 9.5000,
                        T_ResponseTimeOut = 15.0000,
                        PacketPhase = "Negotiation Phase",
                        PacketStrength = "Specific Request (0x20)",
                        Id = 6,
                        SelectedPacketsPayLoadList = UpdateSpecificRequestPayload(SpecificRequestField.Req_GP, Get_SRQ_GPValue(coil))
                    };
                    QiPackets.Add(Packet_3_1_3);
                    CurrentControllerInfoModel.NegotiationPhase.Add(Packet_3_1_3);
                    QiPacketInfoModel Packet_4_1_3 = new QiPacketInfoModel()
                    {
                        PreambleCount = 11.0000,
                        msgType = AppFrameWork.MsgType.Specific_Request,
                        repetmsgindex = 0,
                        T_Start = 15.0000,
                        T_Silent = 9.5000,
                        T_ResponseTimeOut = 15.0000,
                        PacketPhase = "Negotiation Phase",
                        PacketStrength = "Specific Request (0x20)",
                        Id = 7,
                        SelectedPacketsPayLoadList = UpdateSpecificRequestPayload(SpecificRequestField.Req_MP, Get_SRQ_MPValue(coil))
                    };
                    QiPackets.Add(Packet_4_1_3);
                    CurrentControllerInfoModel.NegotiationPhase.Add(Packet_4_1_3);
                    // The signal-strength specific request uses a fixed "49" for every coil in
                    // this group.
                    QiPacketInfoModel Packet_5_1_3 = new QiPacketInfoModel()
                    {
                        PreambleCount = 11.0000,
                        msgType = AppFrameWork.MsgType.Specific_Request,
                        repetmsgindex = 0,
                        T_Start = 15.0000,
                        T_Silent = 9.5000,
                        T_ResponseTimeOut = 15.0000,
                        PacketPhase = "Negotiation Phase",
                        PacketStrength = "Specific Request (0x20)",
                        Id = 8,
                        SelectedPacketsPayLoadList = UpdateSpecificRequestPayload(SpecificRequestField.Signal_strength, "49")
                    };


                    QiPackets.Add(Packet_5_1_3);
                    CurrentControllerInfoModel.NegotiationPhase.Add(Packet_5_1_3);
                    QiPacketInfoModel Packet_6_1_3 = new QiPacketInfoModel()
                    {
                        PreambleCount = 11.0000,
                        msgType = AppFrameWork.MsgType.Specific_Request,
                        repetmsgindex = 0,
                        T_Start = 15.0000,
                        T_Silent = 9.5000,
                        T_ResponseTimeOut = 15.0000,
                        PacketPhase = "Negotiation Phase",
                        PacketStrength = "Specific Request (0x20)",
                        Id = 9,

                    };
                    // The Req_DP_7475_7717 value is "1" for the two MID_SIPP_1 variants and "3"
                    // for the other five coils in this group. It is set after the object
                    // initializer because it depends on the coil.
                    string dpVal = "3";
                    if (coil == CoilType.MID_SIPP_1 || coil == CoilType.MID_SIPP_1_ENG)
                        dpVal = "1";
                    Packet_6_1_3.SelectedPacketsPayLoadList = UpdateSpecificRequestPayload(SpecificRequestField.Req_DP_7475_7717, dpVal);
                    QiPackets.Add(Packet_6_1_3);
                    CurrentControllerInfoModel.NegotiationPhase.Add(Packet_6_1_3);
                    addNegotiation = true;

                    break;
                default:
                    break;
            }
            // The Control Error packet is the only power-transfer packet. It carries interval,
            // received, control and charge timings instead of the negotiation timeout.
            QiPacketInfoModel Packet_7 = new QiPacketInfoModel()
            {
                PreambleCount = 11.0000,
                repetmsgindex = 0,
                T_Interval = 250,
                T_Silent = 9.5000,
                T_Recevied = 5000,
                T_Control = 24,
                T_Charge = 1000,
                PacketPhase = "Power Tx Phase",
                PacketStrength = "Control Error (0x03)"
            };
            // The Id continues the sequence. With negotiation the previous Ids end at 9, so this
            // packet gets 10; without it they end at 2, so it gets 3.
            if (addNegotiation)
                Packet_7.Id = 10;
            else
                Packet_7.Id = 3;
            Packet_7.SelectedPacketsPayLoadList = UpdatePayloadData(MsgType.Control_Error);
            QiPackets.Add(Packet_7);
            CurrentControllerInfoModel.PowerTxPhase.Add(Packet_7);
            return CurrentControllerInfoModel;
        }

        /// <summary>
        /// Builds the raw ID/config sequence: a ping packet, an identification packet and a
        /// configuration packet, in that order. Only the configuration payload actually varies by
        /// coil.
        /// </summary>
        public List<AppFrameWork.QiPacket> GetDefaultIDandCFGpackets(CoilType coiltype)
        {

            List<AppFrameWork.QiPacket> idcfgPackets = new List<AppFrameWork.QiPacket>();
            // This first packet uses 40 as its first constructor argument, where the two packets
            // after it use 15. Its third argument is 0x01, where they use 0x71 and 0x51, the codes
            // shown in GetDefaultPackets' Identification and Configuration labels.
            AppFrameWork.QiPacket Ping = new AppFrameWork.QiPacket(40, 0x00, 0x01, 0x01, false, false)
            {
                Phase_Type = Phase_Type.Default
            };

            idcfgPackets.Add(Ping);
            // The identification payload starts as a fixed seven-byte list. The switch below may
            // overwrite only its first byte.
            AppFrameWork.QiPacket packetid = new AppFrameWork.QiPacket(15, 0x00, 0x71, 0x01, false, false)
            {
                Phase_Type = Phase_Type.Default,
                packetInd = 0,
                payload = new List<byte>() { 0x13, 0x01, 0x0E, 0x30, 0x31, 0x32, 0x35 }

            };
            // Whichever branch runs, the first byte ends as 0x13, the value the list was built
            // with, so every coil sends the same identification payload. A per-coil value would be
            // set in the matching case group.
            switch (coiltype)
            {
                case CoilType.FORD_N5:
                case CoilType.MEDIUM_SIPP_3:
                case CoilType.MID_SIPP_2:
                case CoilType.MID_SIPP_3:
                case CoilType.MEDIUM_WLPC_2:
                case CoilType.MID_SIPP_3_ENG:
                case CoilType.MID_SIPP_1_2:
                case CoilType.FOD_5W:
                    packetid.payload[0] = 0x13;
                    break;
                case CoilType.SMALL_FOD:
                case CoilType.TOYOTA_SPARE:
                    packetid.payload[0] = 0x13;
                    break;
                case CoilType.MID_SIPP_1:
                case CoilType.MID_SIPP_1_ENG:
                case CoilType.LARGE_PROD:
                case CoilType.PROD_A1_XL:
                case CoilType.PROD_A1_Medium:
                case CoilType.XTRA_LARGE_PRODUCTION:
                case CoilType.XTRA_LARGE_ENG_LOWER:
                    packetid.payload[0] = 0x13;
                    break;
                default:

                    break;
            }

            idcfgPackets.Add(packetid);



            // packetInd is 1 here and 0 on the identification packet, which keeps the two packets
            // distinguishable by index as well as by type.
            AppFrameWork.QiPacket packetcfg = new AppFrameWork.QiPacket(15, 0x00, 0x51, 0x01, false, false)
            {
                Phase_Type = Phase_Type.Default,
                packetInd = 1
            };

            // The eight-coil family (the seven PRMC coils plus FOD_5W) gets a configuration
            // payload whose last four bytes are zero. Every other coil gets 0x84 and 0x80 in the
            // last two bytes. Both payloads are five bytes long and start with 0x0A.
            switch (coiltype)
            {
                case CoilType.FORD_N5:
                case CoilType.MEDIUM_SIPP_3:
                case CoilType.MID_SIPP_2:
                case CoilType.MID_SIPP_3:
                case CoilType.MEDIUM_WLPC_2:
                case CoilType.MID_SIPP_3_ENG:
                case CoilType.MID_SIPP_1_2:
                case CoilType.FOD_5W:
                    packetcfg.payload = new List<byte>() { 0x0A, 0x00, 0x00, 0x00, 0x00 };
                    break;
                default:
                    packetcfg.payload = new List<byte>() { 0x0A, 0x00, 0x00, 0x84, 0x80 };
                    break;
            }
            idcfgPackets.Add(packetcfg);

            return idcfgPackets;
        }
        /// <summary>
        /// Returns a per-coil default quality factor as a string, based on
        /// QIHelper.SelectedcoilTypeinFW rather than on a parameter. That field must be set to the
        /// wanted coil before the call. Coils without a branch get "20", for example.
        /// </summary>
        public string updateCoilQFactor()
        {
            string qFactor = "20";
            // Each branch tests a different coil, so at most one matches. XTRA_LARGE_STACK, for
            // example, returns "40".
            if (QIHelper.SelectedcoilTypeinFW == CoilType.PROD_A1_XL)
                qFactor = "141";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.MID_SIPP_1)
                qFactor = "156";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.LARGE_PROD)
                qFactor = "165";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.MID_SIPP_1_ENG)
                qFactor = "149";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.PROD_A1_Medium)
                qFactor = "126";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.XTRA_LARGE_PRODUCTION)
                qFactor = "132";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.XTRA_LARGE_STACK)
                qFactor = "40";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.XTRA_LARGE_ENG_LOWER)
                qFactor = "106";
            return qFactor;
        }

        /// <summary>
        /// Returns a per-coil default resonance frequency as a string, also based on
        /// QIHelper.SelectedcoilTypeinFW. Unlisted coils get "108". PROD_A1_Medium gives the lowest
        /// listed value ("93") and MID_SIPP_1_ENG the highest ("128").
        /// </summary>
        public string updateCoilResonenseFreq()
        {
            string respFreq = "108";
            if (QIHelper.SelectedcoilTypeinFW == CoilType.PROD_A1_XL)
                respFreq = "105";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.MID_SIPP_1)
                respFreq = "111";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.LARGE_PROD)
                respFreq = "104";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.MID_SIPP_1_ENG)
                respFreq = "128";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.PROD_A1_Medium)
                respFreq = "93";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.XTRA_LARGE_PRODUCTION)
                respFreq = "127";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.XTRA_LARGE_STACK)
                respFreq = "115";
            else if (QIHelper.SelectedcoilTypeinFW == CoilType.XTRA_LARGE_ENG_LOWER)
                respFreq = "110";
            return respFreq;
        }
        /// <summary>
        /// Builds the fixed negotiation sequence used for reading capabilities: one FOD status
        /// packet, two general requests and three specific requests, all tagged Phase_Type.NegCaps.
        /// The byte values are the same for every coil type passed in.
        /// </summary>
        public List<AppFrameWork.QiPacket> GetNegopacketsforReadcaps(CoilType coiltype)
        {

            List<AppFrameWork.QiPacket> negopackets = new List<AppFrameWork.QiPacket>();

            // The third constructor argument, 0x22, matches the FOD Status code in
            // GetDefaultPackets' label. Its second payload byte is written in decimal (20), unlike
            // the hex literals around it.
            AppFrameWork.QiPacket FODs = new AppFrameWork.QiPacket(15, 0x00, 0x22, 0x01, false, false)
            {
                Phase_Type = Phase_Type.NegCaps,
                payload = new List<byte>() { 0x00, 20 }
            };
            negopackets.Add(FODs);
            // The two general requests share type 0x07 and differ only in payload and packetInd (0
            // and 1). packetInd is what lets the two be told apart within the list.
            AppFrameWork.QiPacket grind0 = new AppFrameWork.QiPacket(15, 0x00, 0x07, 0x01, false, false)
            {
                Phase_Type = Phase_Type.NegCaps,
                packetInd = 0,
                payload = new List<byte>() { 0x30 }
            };
            negopackets.Add(grind0);
            AppFrameWork.QiPacket grind1 = new AppFrameWork.QiPacket(15, 0x00, 0x07, 0x01, false, false)
            {
                Phase_Type = Phase_Type.NegCaps,
                packetInd = 1,
                payload = new List<byte>() { 0x31 }
            };
            negopackets.Add(grind1);
            // The three specific requests share type 0x20, are numbered 0 to 2 by packetInd, and
            // each carries a two-byte payload.
            AppFrameWork.QiPacket srqIDC0 = new AppFrameWork.QiPacket(15, 0x00, 0x20, 0x01, false, false)
            {
                Phase_Type = Phase_Type.NegCaps,
                packetInd = 0,
                payload = new List<byte> { 0x01, 0x0A }
            };
            negopackets.Add(srqIDC0);

            AppFrameWork.QiPacket srqIDC1 = new AppFrameWork.QiPacket(15, 0x00, 0x20, 0x01, false, false)
            {
                Phase_Type = Phase_Type.NegCaps,
                packetInd = 1,
                payload = new List<byte> { 0x04, 0x0A }
            };
            negopackets.Add(srqIDC1);
            AppFrameWork.QiPacket srqIDC2 = new AppFrameWork.QiPacket(15, 0x00, 0x20, 0x01, false, false)
            {
                Phase_Type = Phase_Type.NegCaps,
                packetInd = 2,
                payload = new List<byte> { 0x00, 0x02 }
            };
            negopackets.Add(srqIDC2);

            return negopackets;
        }
    }
}
