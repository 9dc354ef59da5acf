using System;


namespace AppFrameWork
{
    /// <summary>
    /// Every member has an explicit value, so the order of members here does not affect any value.
    /// Because StringEnumConverter writes members by name, renaming a member changes the JSON that
    /// is produced and read back, even though its numeric value stays the same. NA is the one
    /// member written as "N/A", because its EnumMember value overrides the name. Values reach
    /// 0xF00000D, which is above 16 bits but still fits the default int. Short forms repeat across
    /// members, for example "WPID", "ID", "XID", "PLAP", "PROP/8" and "FSK Error", so a short form
    /// cannot be mapped back to a single member. Where a Header is given and differs from the
    /// value, as with 0xA8 on 0xFFA8, the enum value keeps members distinct when they share a
    /// header byte on the wire. For example, 0x23 is the header of both CAL_OP (0x23) and
    /// Mode_Select_Status (0xFF23).
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum MsgType
    {
        // 0x00 is undefined.
        // 0x01 is Signal Strength
        [PacketShortForm("NONE")]
        [System.ComponentModel.Description("NONE")]
        [MessageLength(0)]
        NONE = 0x00,
        [PacketShortForm("NONE")]
        [System.ComponentModel.Description("NONE")]
        [MessageLength(0)]
        None = NONE,
        [PacketShortForm("NONE")]
        [System.ComponentModel.Description("NONE")]
        [MessageLength(0)]
        _None = NONE,
        [PacketShortForm("NONE")]
        [System.ComponentModel.Description("NONE")]
        [MessageLength(0)]
        _NONE = NONE,
        [PacketShortForm("NONE")]
        [System.ComponentModel.Description("NONE")]
        [MessageLength(0)]
        MSG_NONE = NONE,
        [PacketShortForm("NONE")]
        [System.ComponentModel.Description("NONE")]
        [MessageLength(0)]
        NULL_PKT = NONE,
        [PacketShortForm("NONE")]
        [System.ComponentModel.Description("NONE")]
        [MessageLength(0)]
        NoneType = NONE,

        /// <summary>
        /// Nonzero MessageLength values rise in steps of 5.5 from 21.75: 21.75, 27.25, 32.75, 38.25
        /// and so on. So a member two steps up is 21.75 + 2 × 5.5 = 32.75. Members with a length of
        /// 0 carry no length of their own to decode by.
        /// </summary>
        [PacketShortForm("SIG")]
        [System.ComponentModel.Description("Signal strength")]
        [MessageLength(21.75)]
        Signal_Strength = 0x01,
        [PacketShortForm("SIG")]
        [System.ComponentModel.Description("Signal strength")]
        [MessageLength(21.75)]
        SignalStrength = Signal_Strength,
        [PacketShortForm("SIG")]
        [System.ComponentModel.Description("Signal strength")]
        [MessageLength(21.75)]
        SignalStrengthPacket = Signal_Strength,
        [PacketShortForm("SIG")]
        [System.ComponentModel.Description("Signal strength")]
        [MessageLength(21.75)]
        SIG = Signal_Strength,
        [PacketShortForm("SIG")]
        [System.ComponentModel.Description("Signal strength")]
        [MessageLength(21.75)]
        SIGNAL_STRENGTH = Signal_Strength,
        [PacketShortForm("SIG")]
        [System.ComponentModel.Description("Signal strength")]
        [MessageLength(21.75)]
        SIGNALSTRENGTH = Signal_Strength,
        [PacketShortForm("SIG")]
        [System.ComponentModel.Description("Signal strength")]
        [MessageLength(21.75)]
        SS = Signal_Strength,
        [PacketShortForm("SIG")]
        [System.ComponentModel.Description("Signal strength")]
        [MessageLength(21.75)]
        SIG_Packet = Signal_Strength,
        [PacketShortForm("SIG")]
        [System.ComponentModel.Description("Signal strength")]
        [MessageLength(21.75)]
        Signal_Strength_Packet = Signal_Strength,
        [PacketShortForm("SIG")]
        [System.ComponentModel.Description("Signal strength")]
        [MessageLength(21.75)]
        MSG_SIGNAL_STRENGTH_PACKET = Signal_Strength,
        [PacketShortForm("SIG")]
        [System.ComponentModel.Description("Signal strength")]
        [MessageLength(21.75)]
        Msg_SignalStrengthPacket = Signal_Strength,
        [PacketShortForm("SIG")]
        [System.ComponentModel.Description("Signal strength")]
        [MessageLength(21.75)]
        SSPkt = Signal_Strength,
        [PacketShortForm("SIG")]
        [System.ComponentModel.Description("Signal strength")]
        [MessageLength(21.75)]
        msgSignalStrength = Signal_Strength,
        [PacketShortForm("SIG")]
        [System.ComponentModel.Description("Signal strength")]
        [MessageLength(21.75)]
        SS_Packet = Signal_Strength,
        [PacketShortForm("SIG")]
        [System.ComponentModel.Description("Signal strength")]
        [MessageLength(21.75)]
        msg_type_signal_strength = Signal_Strength,
        [PacketShortForm("SIG")]
        [System.ComponentModel.Description("Signal strength")]
        [MessageLength(21.75)]
        SignalStrengthPkt = Signal_Strength,
        [PacketShortForm("SIG")]
        [System.ComponentModel.Description("Signal strength")]
        [MessageLength(21.75)]
        Signalstrength = Signal_Strength,
        [PacketShortForm("SIG")]
        [System.ComponentModel.Description("Signal strength")]
        [MessageLength(21.75)]
        Sig = Signal_Strength,
        [PacketShortForm("SIG")]
        [System.ComponentModel.Description("Signal strength")]
        [MessageLength(21.75)]
        Packet_SIG = Signal_Strength,
        [PacketShortForm("SIG")]
        [System.ComponentModel.Description("Signal strength")]
        [MessageLength(21.75)]
        Signal__Strength = Signal_Strength,
        [PacketShortForm("SIG")]
        [System.ComponentModel.Description("Signal strength")]
        [MessageLength(21.75)]
        SIGNAL_STRENGTH_PKT = Signal_Strength,
        // 0x02 is End Power Transfer
        [PacketShortForm("EPT")]
        [System.ComponentModel.Description("End Power Transfer")]
        [MessageLength(21.75)]
        End_Power_Transfer = 0x02,
        [PacketShortForm("EPT")]
        [System.ComponentModel.Description("End Power Transfer")]
        [MessageLength(21.75)]
        EndPowerTransfer = End_Power_Transfer,
        [PacketShortForm("EPT")]
        [System.ComponentModel.Description("End Power Transfer")]
        [MessageLength(21.75)]
        EndPowerTransferPacket = End_Power_Transfer,
        [PacketShortForm("EPT")]
        [System.ComponentModel.Description("End Power Transfer")]
        [MessageLength(21.75)]
        EPT = End_Power_Transfer,
        [PacketShortForm("EPT")]
        [System.ComponentModel.Description("End Power Transfer")]
        [MessageLength(21.75)]
        END_OF_POWER_TRANSFER = End_Power_Transfer,
        [PacketShortForm("EPT")]
        [System.ComponentModel.Description("End Power Transfer")]
        [MessageLength(21.75)]
        ept = End_Power_Transfer,
        [PacketShortForm("EPT")]
        [System.ComponentModel.Description("End Power Transfer")]
        [MessageLength(21.75)]
        EndPowerTransfer_pkt = End_Power_Transfer,
        [PacketShortForm("EPT")]
        [System.ComponentModel.Description("End Power Transfer")]
        [MessageLength(21.75)]
        MSG_END_POWER_TRANSFER = End_Power_Transfer,
        [PacketShortForm("EPT")]
        [System.ComponentModel.Description("End Power Transfer")]
        [MessageLength(21.75)]
        END_POWER_TRANSFER = End_Power_Transfer,
        [PacketShortForm("EPT")]
        [System.ComponentModel.Description("End Power Transfer")]
        [MessageLength(21.75)]
        End_Power_Transfer_Packet = End_Power_Transfer,
        [PacketShortForm("EPT")]
        [System.ComponentModel.Description("End Power Transfer")]
        [MessageLength(21.75)]
        EPT_Packet = End_Power_Transfer,
        [PacketShortForm("EPT")]
        [System.ComponentModel.Description("End Power Transfer")]
        [MessageLength(21.75)]
        TypeEPT = End_Power_Transfer,
        [PacketShortForm("EPT")]
        [System.ComponentModel.Description("End Power Transfer")]
        [MessageLength(21.75)]
        EndPower__Transfer = End_Power_Transfer,
        [PacketShortForm("EPT")]
        [System.ComponentModel.Description("End Power Transfer")]
        [MessageLength(21.75)]
        End_PowerTransfer = End_Power_Transfer,
        [PacketShortForm("EPT")]
        [System.ComponentModel.Description("End Power Transfer")]
        [MessageLength(21.75)]
        eEPT = End_Power_Transfer,
        [PacketShortForm("EPT")]
        [System.ComponentModel.Description("End Power Transfer")]
        [MessageLength(21.75)]
        EPT_PACKET = End_Power_Transfer,
        [PacketShortForm("EPT")]
        [System.ComponentModel.Description("End Power Transfer")]
        [MessageLength(21.75)]
        msg_type_end_power_transfer = End_Power_Transfer,
        [PacketShortForm("EPT")]
        [System.ComponentModel.Description("End Power Transfer")]
        [MessageLength(21.75)]
        Ept = End_Power_Transfer,
        // 0x03 is Control Error
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        Control_Error = 0x03,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        ControlError = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        ControlErrorPacket = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        CONTROLERROR = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        ControlErr = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        CE = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        MSG_CE = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        ce = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        CONTROL_ERROR_PACKET = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        MsgControlErr = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        CONTROL_ERROR = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        Control_Error_Packet = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        MSG_CONTROL_ERROR = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        CONTROL_ERROR_MSG = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        ControlErrorMsg = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        CE_Packet = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        Controlerror = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        _CE_pkt = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        CE_PACKET = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        CONTROL_ERROR_PKT = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        msg_CE = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        CE_MSG = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        ControlError_Packet = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        ControlErrorPkt = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        CEPacket = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        Control_error = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        MsgControlError = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        msgTypeCE = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        SIG_STRENGTH = Control_Error,
        [PacketShortForm("CE")]
        [System.ComponentModel.Description("Control Error")]
        [MessageLength(21.75)]
        CommRequest = Control_Error,
        // 0x04 is 8-Bit Received Power
        [PacketShortForm("RP8")]
        [System.ComponentModel.Description("8 bit Received Power")]
        [MessageLength(21.75)]
        _8_bit_Received_Power = 0x04,
        [PacketShortForm("RP8")]
        [System.ComponentModel.Description("8 bit Received Power")]
        [MessageLength(21.75)]
        _8BitReceivedPowerPacket = _8_bit_Received_Power,
        [PacketShortForm("RP8")]
        [System.ComponentModel.Description("8 bit Received Power")]
        [MessageLength(21.75)]
        RP8 = _8_bit_Received_Power,
        [PacketShortForm("RP8")]
        [System.ComponentModel.Description("8 bit Received Power")]
        [MessageLength(21.75)]
        MSG_RECEIVED_POWER_8BIT = _8_bit_Received_Power,
        [PacketShortForm("RP8")]
        [System.ComponentModel.Description("8 bit Received Power")]
        [MessageLength(21.75)]
        rp_8 = _8_bit_Received_Power,
        [PacketShortForm("RP8")]
        [System.ComponentModel.Description("8 bit Received Power")]
        [MessageLength(21.75)]
        MSG_RP_8 = _8_bit_Received_Power,
        [PacketShortForm("RP8")]
        [System.ComponentModel.Description("8 bit Received Power")]
        [MessageLength(21.75)]
        RP_8 = _8_bit_Received_Power,
        [PacketShortForm("RP8")]
        [System.ComponentModel.Description("8 bit Received Power")]
        [MessageLength(21.75)]
        RECEIVED_POWER_8BIT = _8_bit_Received_Power,
        // 0x05 is Charge Status
        [PacketShortForm("CHS")]
        [System.ComponentModel.Description("Charge Status")]
        [MessageLength(21.75)]
        Charge_Status = 0x05,
        [PacketShortForm("CHS")]
        [System.ComponentModel.Description("Charge Status")]
        [MessageLength(21.75)]
        ChargeStatus = Charge_Status,
        [PacketShortForm("CHS")]
        [System.ComponentModel.Description("Charge Status")]
        [MessageLength(21.75)]
        ChargeStatusPacket = Charge_Status,
        [PacketShortForm("CHS")]
        [System.ComponentModel.Description("Charge Status")]
        [MessageLength(21.75)]
        CHARGE_STATUS = Charge_Status,
        [PacketShortForm("CHS")]
        [System.ComponentModel.Description("Charge Status")]
        [MessageLength(21.75)]
        eChargeStatus = Charge_Status,
        [PacketShortForm("CHS")]
        [System.ComponentModel.Description("Charge Status")]
        [MessageLength(21.75)]
        CHS = Charge_Status,
        [PacketShortForm("CHS")]
        [System.ComponentModel.Description("Charge Status")]
        [MessageLength(21.75)]
        ChS = Charge_Status,
        [PacketShortForm("CHS")]
        [System.ComponentModel.Description("Charge Status")]
        [MessageLength(21.75)]
        msgTypeCHS = Charge_Status,
        [PacketShortForm("CHS")]
        [System.ComponentModel.Description("Charge Status")]
        [MessageLength(21.75)]
        RPP = Charge_Status,
        // 0x06 is Power control hold-off packet
        [PacketShortForm("PCH")]
        [System.ComponentModel.Description("Power control hold off")]
        [MessageLength(21.75)]
        Power_Control_Hold_off = 0x06,
        [PacketShortForm("PCH")]
        [System.ComponentModel.Description("Power control hold off")]
        [MessageLength(21.75)]
        PowerControlHoldoff = Power_Control_Hold_off,
        [PacketShortForm("PCH")]
        [System.ComponentModel.Description("Power control hold off")]
        [MessageLength(21.75)]
        PowerControlHoldOff = Power_Control_Hold_off,
        [PacketShortForm("PCH")]
        [System.ComponentModel.Description("Power control hold off")]
        [MessageLength(21.75)]
        Power_Control_Hold_Off = Power_Control_Hold_off,
        [PacketShortForm("PCH")]
        [System.ComponentModel.Description("Power control hold off")]
        [MessageLength(21.75)]
        POWER_CONTROL_HOLD_OFF = Power_Control_Hold_off,
        [PacketShortForm("PCH")]
        [System.ComponentModel.Description("Power control hold off")]
        [MessageLength(21.75)]
        pch = Power_Control_Hold_off,
        [PacketShortForm("PCH")]
        [System.ComponentModel.Description("Power control hold off")]
        [MessageLength(21.75)]
        PCH = Power_Control_Hold_off,
        [PacketShortForm("PCH")]
        [System.ComponentModel.Description("Power control hold off")]
        [MessageLength(21.75)]
        Power_Control_Hold_Off_Packet = Power_Control_Hold_off,
        [PacketShortForm("PCH")]
        [System.ComponentModel.Description("Power control hold off")]
        [MessageLength(21.75)]
        MSG_POWER_CONTROL_HOLD_OFF = Power_Control_Hold_off,
        [PacketShortForm("PCH")]
        [System.ComponentModel.Description("Power control hold off")]
        [MessageLength(21.75)]
        POWER_CONTROL_HOLD_OFF_PACKET = Power_Control_Hold_off,
        [PacketShortForm("PCH")]
        [System.ComponentModel.Description("Power control hold off")]
        [MessageLength(21.75)]
        _PCH_pkt = Power_Control_Hold_off,
        [PacketShortForm("PCH")]
        [System.ComponentModel.Description("Power control hold off")]
        [MessageLength(21.75)]
        PCHPacket = Power_Control_Hold_off,
        [PacketShortForm("PCH")]
        [System.ComponentModel.Description("Power control hold off")]
        [MessageLength(21.75)]
        PCH_Pkt = Power_Control_Hold_off,
        [PacketShortForm("PCH")]
        [System.ComponentModel.Description("Power control hold off")]
        [MessageLength(21.75)]
        PchPkt = Power_Control_Hold_off,
        [PacketShortForm("PCH")]
        [System.ComponentModel.Description("Power control hold off")]
        [MessageLength(21.75)]
        msg_type_power_control_hold_off = Power_Control_Hold_off,
        [PacketShortForm("PCH")]
        [System.ComponentModel.Description("Power control hold off")]
        [MessageLength(21.75)]
        Power_control_hold_off = Power_Control_Hold_off,
        [PacketShortForm("PCH")]
        [System.ComponentModel.Description("Power control hold off")]
        [MessageLength(21.75)]
        Pch_Pkt = Power_Control_Hold_off,
        [PacketShortForm("PCH")]
        [System.ComponentModel.Description("Power control hold off")]
        [MessageLength(21.75)]
        MsgPowerControlHoldOff = Power_Control_Hold_off,
        // ox07 is General Request
        [System.ComponentModel.Description("General Request")]
        [MessageLength(21.75)]
        [PacketShortForm("GRQ")]
        General_Request = 0x07,
        [System.ComponentModel.Description("General Request")]
        [MessageLength(21.75)]
        [PacketShortForm("GRQ")]
        GeneralRequest = General_Request,
        [System.ComponentModel.Description("General Request")]
        [MessageLength(21.75)]
        [PacketShortForm("GRQ")]
        GeneralRequestPacket = General_Request,
        [System.ComponentModel.Description("General Request")]
        [MessageLength(21.75)]
        [PacketShortForm("GRQ")]
        GRQ = General_Request,
        [System.ComponentModel.Description("General Request")]
        [MessageLength(21.75)]
        [PacketShortForm("GRQ")]
        GeneralRequestPkt = General_Request,
        [System.ComponentModel.Description("General Request")]
        [MessageLength(21.75)]
        [PacketShortForm("GRQ")]
        General_request = General_Request,
        [System.ComponentModel.Description("General Request")]
        [MessageLength(21.75)]
        [PacketShortForm("GRQ")]
        GENERAL_REQUEST = General_Request,
        [System.ComponentModel.Description("General Request")]
        [MessageLength(21.75)]
        [PacketShortForm("GRQ")]
        MSG_GRQ = General_Request,
        [System.ComponentModel.Description("General Request")]
        [MessageLength(21.75)]
        [PacketShortForm("GRQ")]
        GENERAL_REQUEST_PKT = General_Request,
        // 0x08 is undefined.
        // 0x09 is LPP/HPP + requested change (To provide an entity that MAY have a PLIM, 
        // that allows the Qi system to operate in the LPP when feasible, 
        // and then renegotiate for HPP when desired.)
        [PacketShortForm("NEGO")]
        [System.ComponentModel.Description("Renegotiate")]
        [MessageLength(21.75)]
        Renegotiate = 0x09,
        [PacketShortForm("NEGO")]
        [System.ComponentModel.Description("Renegotiate")]
        [MessageLength(21.75)]
        RenegotiatePacket = Renegotiate,
        [PacketShortForm("NEGO")]
        [System.ComponentModel.Description("Renegotiate")]
        [MessageLength(21.75)]
        Renegotiation = Renegotiate,
        [PacketShortForm("NEGO")]
        [System.ComponentModel.Description("Renegotiate")]
        [MessageLength(21.75)]
        NEGO = Renegotiate,
        [PacketShortForm("NEGO")]
        [System.ComponentModel.Description("Renegotiate")]
        [MessageLength(21.75)]
        NEGOTIATION = Renegotiate,
        [PacketShortForm("NEGO")]
        [System.ComponentModel.Description("Renegotiate")]
        [MessageLength(21.75)]
        ReNegotiate = Renegotiate,
        [PacketShortForm("NEGO")]
        [System.ComponentModel.Description("Renegotiate")]
        [MessageLength(21.75)]
        Negotiation = Renegotiate,
        [PacketShortForm("NEGO")]
        [System.ComponentModel.Description("Renegotiate")]
        [MessageLength(21.75)]
        NEG = Renegotiate,
        [PacketShortForm("NEGO")]
        [System.ComponentModel.Description("Renegotiate")]
        [MessageLength(21.75)]
        RENEGOTIATE = Renegotiate,
        [PacketShortForm("NEGO")]
        [System.ComponentModel.Description("Renegotiate")]
        [MessageLength(21.75)]
        Nego_Msg = Renegotiate,
        [PacketShortForm("NEGO")]
        [System.ComponentModel.Description("Renegotiate")]
        [MessageLength(21.75)]
        MSG_NEGO = Renegotiate,
        [PacketShortForm("NEGO")]
        [System.ComponentModel.Description("Renegotiate")]
        [MessageLength(21.75)]
        RenegotiationPacket = Renegotiate,
        [PacketShortForm("NEGO")]
        [System.ComponentModel.Description("Renegotiate")]
        [MessageLength(21.75)]
        msg_type_negotiation = Renegotiate,
        [PacketShortForm("NEGO")]
        [System.ComponentModel.Description("Renegotiate")]
        [MessageLength(21.75)]
        NEGOTIATION_PKT = Renegotiate,
        [PacketShortForm("NEGO")]
        [System.ComponentModel.Description("Renegotiate")]
        [MessageLength(21.75)]
        RENEGOTIATION = Renegotiate,
        [PacketShortForm("NEGO")]
        [System.ComponentModel.Description("Renegotiate")]
        [MessageLength(21.75)]
        RENEG = Renegotiate,
        [PacketShortForm("NEGO")]
        [System.ComponentModel.Description("Renegotiate")]
        [MessageLength(21.75)]
        NegotiationMSG = Renegotiate,
        [PacketShortForm("NEGO")]
        [System.ComponentModel.Description("Renegotiate")]
        [MessageLength(21.75)]
        Nego = Renegotiate,
        [PacketShortForm("NEGO")]
        [System.ComponentModel.Description("Renegotiate")]
        [MessageLength(21.75)]
        Negotiation_Phase = Renegotiate,
        [PacketShortForm("NEGO")]
        [System.ComponentModel.Description("Renegotiate")]
        [MessageLength(21.75)]
        NEGOTIATE = Renegotiate,
        [PacketShortForm("NEGO")]
        [System.ComponentModel.Description("Renegotiate")]
        [MessageLength(21.75)]
        Reneg = Renegotiate,
        [PacketShortForm("NEGO")]
        [System.ComponentModel.Description("Renegotiate")]
        [MessageLength(21.75)]
        FSK = Renegotiate,
        // 0x18 -- PROP
        [PacketShortForm("PROP/1e")]
        [System.ComponentModel.Description("PROP/1e")]
        [MessageLength(21.75)]
        Proprietary_0x18 = 0x18,
        [PacketShortForm("PROP/1e")]
        [System.ComponentModel.Description("PROP/1e")]
        [MessageLength(21.75)]
        Prop_1E = Proprietary_0x18,
        [PacketShortForm("PROP/1e")]
        [System.ComponentModel.Description("PROP/1e")]
        [MessageLength(21.75)]
        PROP_1E = Proprietary_0x18,
        // 0x19 -- PROP
        [PacketShortForm("PROP/1o")]
        [System.ComponentModel.Description("PROP/1o")]
        [MessageLength(21.75)]
        Proprietary_0x19 = 0x19,
        [PacketShortForm("PROP/1o")]
        [System.ComponentModel.Description("PROP/1o")]
        [MessageLength(21.75)]
        PROP_1O = Proprietary_0x19,
        //0x20
        [PacketShortForm("SRQ")]
        [System.ComponentModel.Description("Specific Request")]
        [Header(0x20)]
        [MessageLength(27.25)]
        Specific_Request = 0x20,
        [PacketShortForm("SRQ")]
        [System.ComponentModel.Description("Specific Request")]
        [Header(0x20)]
        [MessageLength(27.25)]
        SpecificRequest = Specific_Request,
        [PacketShortForm("SRQ")]
        [System.ComponentModel.Description("Specific Request")]
        [Header(0x20)]
        [MessageLength(27.25)]
        SpecificRequestPacket = Specific_Request,
        [PacketShortForm("SRQ")]
        [System.ComponentModel.Description("Specific Request")]
        [Header(0x20)]
        [MessageLength(27.25)]
        SRQ = Specific_Request,
        [PacketShortForm("SRQ")]
        [System.ComponentModel.Description("Specific Request")]
        [Header(0x20)]
        [MessageLength(27.25)]
        MSG_SRQ = Specific_Request,
        [PacketShortForm("SRQ")]
        [System.ComponentModel.Description("Specific Request")]
        [Header(0x20)]
        [MessageLength(27.25)]
        SPECIFIC_REQUEST = Specific_Request,
        [PacketShortForm("SRQ")]
        [System.ComponentModel.Description("Specific Request")]
        [Header(0x20)]
        [MessageLength(27.25)]
        SRQ_Packet = Specific_Request,
        [PacketShortForm("SRQ")]
        [System.ComponentModel.Description("Specific Request")]
        [Header(0x20)]
        [MessageLength(27.25)]
        Srq = Specific_Request,
        [PacketShortForm("SRQ")]
        [System.ComponentModel.Description("Specific Request")]
        [Header(0x20)]
        [MessageLength(27.25)]
        SPECIFIC_REQ = Specific_Request,
        [PacketShortForm("SRQ")]
        [System.ComponentModel.Description("Specific Request")]
        [Header(0x20)]
        [MessageLength(27.25)]
        SpecificRequestMsg = Specific_Request,
        [PacketShortForm("SRQ")]
        [System.ComponentModel.Description("Specific Request")]
        [Header(0x20)]
        [MessageLength(27.25)]
        SRQ_PACKET = Specific_Request,
        [PacketShortForm("SRQ")]
        [System.ComponentModel.Description("Specific Request")]
        [Header(0x20)]
        [MessageLength(27.25)]
        Specific_Request_Packet = Specific_Request,
        [PacketShortForm("SRQ")]
        [System.ComponentModel.Description("Specific Request")]
        [Header(0x20)]
        [MessageLength(27.25)]
        SrqMsg = Specific_Request,
        //0x22
        [PacketShortForm("FOD")]
        [System.ComponentModel.Description("FOD Status")]
        [MessageLength(27.25)]
        FOD_Status = 0x22,
        [PacketShortForm("FOD")]
        [System.ComponentModel.Description("FOD Status")]
        [MessageLength(27.25)]
        FODStatus = FOD_Status,
        [PacketShortForm("FOD")]
        [System.ComponentModel.Description("FOD Status")]
        [MessageLength(27.25)]
        FODStatusPacket = FOD_Status,
        [PacketShortForm("FOD")]
        [System.ComponentModel.Description("FOD Status")]
        [MessageLength(27.25)]
        FOD_STATUS = FOD_Status,
        [PacketShortForm("FOD")]
        [System.ComponentModel.Description("FOD Status")]
        [MessageLength(27.25)]
        FOD = FOD_Status,
        [PacketShortForm("FOD")]
        [System.ComponentModel.Description("FOD Status")]
        [MessageLength(27.25)]
        FODSTATUS = FOD_Status,
        [PacketShortForm("FOD")]
        [System.ComponentModel.Description("FOD Status")]
        [MessageLength(27.25)]
        Fod = FOD_Status,
        [PacketShortForm("FOD")]
        [System.ComponentModel.Description("FOD Status")]
        [MessageLength(27.25)]
        FODstatus = FOD_Status,
        [PacketShortForm("FOD")]
        [System.ComponentModel.Description("FOD Status")]
        [MessageLength(27.25)]
        FodStatus = FOD_Status,
        [PacketShortForm("FOD")]
        [System.ComponentModel.Description("FOD Status")]
        [MessageLength(27.25)]
        fod = FOD_Status,
        [PacketShortForm("FOD")]
        [System.ComponentModel.Description("FOD Status")]
        [MessageLength(27.25)]
        MsgFOD = FOD_Status,
        [PacketShortForm("FOD")]
        [System.ComponentModel.Description("FOD Status")]
        [MessageLength(27.25)]
        FOD_Packet = FOD_Status,
        // 0x28 -- PROP
        [PacketShortForm("PROP/2e")]
        [System.ComponentModel.Description("PROP/2e")]
        [MessageLength(27.25)]
        Proprietary_0x28 = 0x28,
        [PacketShortForm("PROP/2e")]
        [System.ComponentModel.Description("PROP/2e")]
        [MessageLength(27.25)]
        Prop_E2 = Proprietary_0x28,
        [PacketShortForm("PROP/2e")]
        [System.ComponentModel.Description("PROP/2e")]
        [MessageLength(27.25)]
        PROP_2e = Proprietary_0x28,
        [PacketShortForm("PROP/2e")]
        [System.ComponentModel.Description("PROP/2e")]
        [MessageLength(27.25)]
        PROP_E2 = Proprietary_0x28,
        [PacketShortForm("PROP/2e")]
        [System.ComponentModel.Description("PROP/2e")]
        [MessageLength(27.25)]
        PROP_2E = Proprietary_0x28,
        // 0x29 -- PROP
        [PacketShortForm("PROP/2o")]
        [System.ComponentModel.Description("PROP/2o")]
        [MessageLength(27.25)]
        Proprietary_0x29 = 0x29,
        [PacketShortForm("PROP/2o")]
        [System.ComponentModel.Description("PROP/2o")]
        [MessageLength(27.25)]
        PROP_2o = Proprietary_0x29,
        // 0x31 is 24-bit Received Power
        [PacketShortForm("RP")]
        [System.ComponentModel.Description("24 bit Received Power")]
        [MessageLength(32.75)]
        _24_bit_Received_Power = 0x31,
        [PacketShortForm("RP")]
        [System.ComponentModel.Description("24 bit Received Power")]
        [MessageLength(32.75)]
        _24bitReceivedPowerPacket = _24_bit_Received_Power,
        [PacketShortForm("RP")]
        [System.ComponentModel.Description("24 bit Received Power")]
        [MessageLength(32.75)]
        RP = _24_bit_Received_Power,
        [PacketShortForm("RP")]
        [System.ComponentModel.Description("24 bit Received Power")]
        [MessageLength(32.75)]
        RP_ = _24_bit_Received_Power,
        [PacketShortForm("RP")]
        [System.ComponentModel.Description("24 bit Received Power")]
        [MessageLength(32.75)]
        RP_PACKET = _24_bit_Received_Power,
        [PacketShortForm("RP")]
        [System.ComponentModel.Description("24 bit Received Power")]
        [MessageLength(32.75)]
        ReceivedPowerPacket_24bit = _24_bit_Received_Power,
        [PacketShortForm("RP")]
        [System.ComponentModel.Description("24 bit Received Power")]
        [MessageLength(32.75)]
        RPMsg = _24_bit_Received_Power,
        [PacketShortForm("RP")]
        [System.ComponentModel.Description("24 bit Received Power")]
        [MessageLength(32.75)]
        msgTypeRP = _24_bit_Received_Power,
        // 0x38 -- PROP
        [PacketShortForm("PROP/3")]
        [System.ComponentModel.Description("PROP/3")]
        [MessageLength(32.75)]
        Proprietary_0x38 = 0x38,
        [PacketShortForm("PROP/3")]
        [System.ComponentModel.Description("PROP/3")]
        [MessageLength(32.75)]
        Prop3 = Proprietary_0x38,
        // 0x48 -- PROP
        [PacketShortForm("PROP/4")]
        [System.ComponentModel.Description("PROP/4")]
        [MessageLength(38.25)]
        Proprietary_0x48 = 0x48,
        [PacketShortForm("PROP/4")]
        [System.ComponentModel.Description("PROP/4")]
        [MessageLength(38.25)]
        Prop4 = Proprietary_0x48,
        // 0x51 is Configuration
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        Configuration = 0x51,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        ConfigurationPacket = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        ConfigPacket = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        Config = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        CFG = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        CONFIGURATION = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        CONFIG = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        CFG_PACKET = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        Configuration_Packet = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        ConfPkt = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        configPacket = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        Config_Packet = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        MSG_CONFIGURATION_PACKET = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        CONFIGURATION_PACKET = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        ConfigurationMsgType = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        Cfg = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        ConfigPkt = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        _CFG_pkt = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        Configuration_MSG = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        cfg = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        CFG_PKT = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        config_packet = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        MSG_CFG = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        configuration = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        msg_type_configuration = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        ConfigurationPkt = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        type_cfg = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        CfgPkt = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        MSG_TYPE_CONFIGURATION = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        ConfigurationMsg = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        CFG_Pkt = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        MsgConfiguration = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        Configuration_msg = Configuration,
        [PacketShortForm("CFG")]
        [System.ComponentModel.Description("Configuration")]
        [MessageLength(43.75)]
        MSG_TYPE_CFG = Configuration,
        // 0x54 is WPID (MSB)
        [PacketShortForm("WPID")]
        [System.ComponentModel.Description("WPID(0x54)")]
        [MessageLength(43.75)]
        WPID_MSB = 0x54,
        [PacketShortForm("WPID")]
        [System.ComponentModel.Description("WPID(0x54)")]
        [MessageLength(43.75)]
        WPID = WPID_MSB,
        [PacketShortForm("WPID")]
        [System.ComponentModel.Description("WPID(0x54)")]
        [MessageLength(43.75)]
        WPIDPacket = WPID_MSB,
        // 0x55 is WPID (LSB)
        [PacketShortForm("WPID")]
        [System.ComponentModel.Description("WPID(0x55)")]
        [MessageLength(43.75)]
        WPID_LSB = 0x55,
        // 0x58 -- PROP
        [PacketShortForm("PROP/5")]
        [System.ComponentModel.Description("PROP/5")]
        [MessageLength(43.75)]
        Proprietary_0x58 = 0x58,
        [PacketShortForm("PROP/5")]
        [System.ComponentModel.Description("PROP/5")]
        [MessageLength(43.75)]
        MSG_Prop_5 = Proprietary_0x58,
        [PacketShortForm("PROP/5")]
        [System.ComponentModel.Description("PROP/5")]
        [MessageLength(43.75)]
        Prop_5 = Proprietary_0x58,
        [PacketShortForm("PROP/5")]
        [System.ComponentModel.Description("PROP/5")]
        [MessageLength(43.75)]
        PROP_5 = Proprietary_0x58,
        [PacketShortForm("PROP/5")]
        [System.ComponentModel.Description("PROP/5")]
        [MessageLength(43.75)]
        Prop5 = Proprietary_0x58,
        // 0x68 -- PROP
        [PacketShortForm("PROP/6")]
        [System.ComponentModel.Description("PROP/6")]
        [MessageLength(49.25)]
        Proprietary_0x68 = 0x68,
        [PacketShortForm("PROP/6")]
        [System.ComponentModel.Description("PROP/6")]
        [MessageLength(49.25)]
        PROP_6 = Proprietary_0x68,
        [PacketShortForm("PROP/6")]
        [System.ComponentModel.Description("PROP/6")]
        [MessageLength(49.25)]
        Prop6 = Proprietary_0x68,
        [PacketShortForm("PROP/6")]
        [System.ComponentModel.Description("PROP/6")]
        [MessageLength(49.25)]
        Prop_6 = Proprietary_0x68,
        // 0x71 is Identification
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        Identification = 0x71,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        IdentificationPacket = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        IdPkt = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        ID = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        IDENTIFICATION = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        Id = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        Identification_Packet = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        Identification_pkt = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        MSG_IDENTIFICATION = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        IDPacket = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        IdentPhase = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        IdentificationPkt = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        MSG_IDENTIFICATION_PACKET = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        IDENTIFICATION_PACKET = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        IdPacket = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        IDENT_PKT = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        identification = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        id = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        ID_PACKET = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        ID_packet = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        msg_type_identification = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        msg_type_id = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        IdentPkt = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        MSG_ID = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        Ident = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        MSG_TYPE_IDENTIFICATION = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        Identification_Type = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        ID_PKT = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        Phase_Id_Packet = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        Packet_ID = Identification,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Identification")]
        [MessageLength(54.75)]
        EV_CHARGE_STATUS = Identification,
        // 0x78 -- PROP
        [PacketShortForm("PROP/7")]
        [System.ComponentModel.Description("PROP/7")]
        [MessageLength(54.75)]
        Proprietary_0x78 = 0x78,
        [PacketShortForm("PROP/7")]
        [System.ComponentModel.Description("PROP/7")]
        [MessageLength(54.75)]
        Prop_7 = Proprietary_0x78,
        [PacketShortForm("PROP/7")]
        [System.ComponentModel.Description("PROP/7")]
        [MessageLength(54.75)]
        PROP_7 = Proprietary_0x78,
        // 0x81 is eXtended Identification
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        Extended_Identification = 0x81,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        ExtendedIdentification = Extended_Identification,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        ExtendedIdentificationPacket = Extended_Identification,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        XID = Extended_Identification,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        Extended_Id = Extended_Identification,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        XIDPacket = Extended_Identification,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        EXTENDED_IDENTIFICATION = Extended_Identification,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        ExtendedIdentificationPkt = Extended_Identification,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        XID_PACKET = Extended_Identification,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        XID_pkt = Extended_Identification,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        Extended_Identification_Packet = Extended_Identification,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        ExtendedIdentification_pkt = Extended_Identification,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        EXTENDEDIDENTIFICATION = Extended_Identification,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        ExtendedID = Extended_Identification,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        Extended_ID = Extended_Identification,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        XID_Pkt = Extended_Identification,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        MsgType_Extended_Identification = Extended_Identification,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        ExtendedIDPacket = Extended_Identification,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        MSG_XID = Extended_Identification,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        XID_PKT = Extended_Identification,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        ExtendedId = Extended_Identification,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        Xid = Extended_Identification,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        EXTENDED_ID = Extended_Identification,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(60.25)]
        eXtended_Identification = Extended_Identification,
        // 0x84 -- PROP
        [PacketShortForm("PROP/8")]
        [System.ComponentModel.Description("PROP/8")]
        [MessageLength(60.25)]
        Proprietary_0x84 = 0x84,
        [PacketShortForm("PROP/8")]
        [System.ComponentModel.Description("PROP/8")]
        [MessageLength(60.25)]
        PROP_8 = Proprietary_0x84,
        [PacketShortForm("PROP/8")]
        [System.ComponentModel.Description("PROP/8")]
        [MessageLength(60.25)]
        PROP8 = Proprietary_0x84,
        [PacketShortForm("PROP/8")]
        [System.ComponentModel.Description("PROP/8")]
        [MessageLength(60.25)]
        Prop8 = Proprietary_0x84,
        // 0x86 -- PROP
        [PacketShortForm("PROP/8")]
        [System.ComponentModel.Description("Proprietary(0x86)")]
        [MessageLength(60.75)]
        Proprietary_0x86 = 0x86,
        // 0xA4 -- PROP
        [PacketShortForm("PROP/12")]
        [System.ComponentModel.Description("PROP/12")]
        [MessageLength(82.25)]
        Proprietary_0xA4 = 0xA4,
        [PacketShortForm("PROP/12")]
        [System.ComponentModel.Description("PROP/12")]
        [MessageLength(82.25)]
        PROP_12 = Proprietary_0xA4,
        [PacketShortForm("PROP/12")]
        [System.ComponentModel.Description("PROP/12")]
        [MessageLength(82.25)]
        PROP12 = Proprietary_0xA4,
        // 0xC4 -- PROP
        [PacketShortForm("PROP/16")]
        [System.ComponentModel.Description("PROP/16")]
        [MessageLength(104.25)]
        Proprietary_0xC4 = 0xC4,
        [PacketShortForm("PROP/16")]
        [System.ComponentModel.Description("PROP/16")]
        [MessageLength(104.25)]
        PROP_16 = Proprietary_0xC4,
        [PacketShortForm("PROP/16")]
        [System.ComponentModel.Description("PROP/16")]
        [MessageLength(104.25)]
        PROP16 = Proprietary_0xC4,
        // 0xE2 -- PROP
        [PacketShortForm("PROP/20")]
        [System.ComponentModel.Description("PROP/20")]
        [MessageLength(126.25)]
        Proprietary_0xE2 = 0xE2,
        [PacketShortForm("PROP/20")]
        [System.ComponentModel.Description("PROP/20")]
        [MessageLength(126.25)]
        PROP_20 = Proprietary_0xE2,
        // 0xFF1E -- PROP
        [PacketShortForm("PROP/1e")]
        [System.ComponentModel.Description("PROP/1e")]
        [MessageLength(21.75)]
        Proprietary_0x1E = 0xFF1E,
        // 0xFF1F -- PROP
        [PacketShortForm("PROP/1o")]
        [System.ComponentModel.Description("PROP/1o")]
        [MessageLength(21.75)]
        Proprietary_0x1F = 0xFF1F,
        // 0x2E -- PROP
        [PacketShortForm("PROP/2e")]
        [System.ComponentModel.Description("PROP/2e")]
        [MessageLength(27.25)]
        Proprietary_0x2E = 0xFF2E,
        // 0x2F -- PROP
        [PacketShortForm("PROP/2o")]
        [System.ComponentModel.Description("PROP/2o")]
        [MessageLength(27.25)]
        Proprietary_0x2F = 0xFF2F,
        // 0x3F -- PROP
        [PacketShortForm("PROP/3")]
        [System.ComponentModel.Description("PROP/3")]
        [MessageLength(32.75)]
        Proprietary_0x3F = 0xFF3F,
        // 0x4F -- PROP
        [PacketShortForm("PROP/4")]
        [System.ComponentModel.Description("PROP/4")]
        [MessageLength(38.25)]
        Proprietary_0x4F = 0xFF4F,
        // 0x5F -- PROP
        [PacketShortForm("PROP/5")]
        [System.ComponentModel.Description("PROP/5")]
        [MessageLength(43.75)]
        Proprietary_0x5F = 0xFF5F,
        // 0x6F -- PROP
        [PacketShortForm("PROP/6")]
        [System.ComponentModel.Description("PROP/6")]
        [MessageLength(49.25)]
        Proprietary_0x6F = 0xFF6F,
        // 0x7F -- PROP
        [PacketShortForm("PROP/7")]
        [System.ComponentModel.Description("PROP/7")]
        [MessageLength(54.75)]
        Proprietary_0x7F = 0xFF7F,
        // 0x8F -- PROP
        [PacketShortForm("PROP/9")]
        [System.ComponentModel.Description("PROP/9")]
        [MessageLength(60.25)]
        Proprietary_0x8F = 0xFF8F,
        [PacketShortForm("PROP/9")]
        [System.ComponentModel.Description("PROP/9")]
        [MessageLength(60.25)]
        PROP_9 = Proprietary_0x8F,
        [PacketShortForm("PROP/9")]
        [System.ComponentModel.Description("PROP/9")]
        [MessageLength(60.25)]
        Prop9 = Proprietary_0x8F,
        // 0xFF00 PTx Data Not Aavailable
        [PacketShortForm("NULL")]
        [System.ComponentModel.Description("Power Transmitter Data Not Available")]
        [MessageLength(21.75)]
        Power_Transmitter_Data_Not_Available = 0xFF00,
        [PacketShortForm("NULL")]
        [System.ComponentModel.Description("Power Transmitter Data Not Available")]
        [MessageLength(21.75)]
        PowerTransmitterDataNotAvailablePacket = Power_Transmitter_Data_Not_Available,
        [PacketShortForm("NULL")]
        [System.ComponentModel.Description("Power Transmitter Data Not Available")]
        [MessageLength(21.75)]
        PowerTransmitterDataNotAvailable = Power_Transmitter_Data_Not_Available,
        [PacketShortForm("NULL")]
        [System.ComponentModel.Description("Power Transmitter Data Not Available")]
        [MessageLength(21.75)]
        Null = Power_Transmitter_Data_Not_Available,
        [PacketShortForm("NULL")]
        [System.ComponentModel.Description("Power Transmitter Data Not Available")]
        [MessageLength(21.75)]
        NULL = Power_Transmitter_Data_Not_Available,
        // 0xFF30 PTx Identification
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Power Transmitter Identification")]
        [MessageLength(32.75)]
        Power_Transmitter_Identification = 0xFF30,
        [PacketShortForm("ID")]
        [System.ComponentModel.Description("Power Transmitter Identification")]
        [MessageLength(32.75)]
        Power_Transmitter_ID = Power_Transmitter_Identification,
        // 0xFF31 PTx Capability
        [PacketShortForm("CAP")]
        [System.ComponentModel.Description("Power Transmitter Capability")]
        [MessageLength(32.75)]
        Power_Transmitter_Capability = 0xFF31,
        [PacketShortForm("CAP")]
        [System.ComponentModel.Description("Power Transmitter Capability")]
        [MessageLength(32.75)]
        PowerTransmitterCapabilityPacket = Power_Transmitter_Capability,
        [PacketShortForm("CAP")]
        [System.ComponentModel.Description("Power Transmitter Capability")]
        [MessageLength(32.75)]
        PowerTransmitterCapability = Power_Transmitter_Capability,
        [PacketShortForm("CAP")]
        [System.ComponentModel.Description("Power Transmitter Capability")]
        [MessageLength(32.75)]
        PwrTransmitterCapabilityPkt = Power_Transmitter_Capability,
        [PacketShortForm("CAP")]
        [System.ComponentModel.Description("Power Transmitter Capability")]
        [MessageLength(32.75)]
        POWER_TRANSMITTER_CAPABILITY = Power_Transmitter_Capability,
        [PacketShortForm("CAP")]
        [System.ComponentModel.Description("Power Transmitter Capability")]
        [MessageLength(32.75)]
        cap = Power_Transmitter_Capability,
        [PacketShortForm("CAP")]
        [System.ComponentModel.Description("Power Transmitter Capability")]
        [MessageLength(32.75)]
        CAP = Power_Transmitter_Capability,
        [PacketShortForm("CAP")]
        [System.ComponentModel.Description("Power Transmitter Capability")]
        [MessageLength(32.75)]
        msgTypeCap = Power_Transmitter_Capability,
        [PacketShortForm("CAP")]
        [System.ComponentModel.Description("Power Transmitter Capability")]
        [MessageLength(32.75)]
        TransmitterPowerCapability = Power_Transmitter_Capability,
        // 0xFF02 USER ID pkt - CAN TX
        [PacketShortForm("PP TX")]
        [System.ComponentModel.Description("PP TX")]
        [MessageLength(0)]
        PP_TX = 0xFF02,
        [PacketShortForm("PP TX")]
        [System.ComponentModel.Description("PP TX")]
        [MessageLength(0)]
        MSG_PP_TX = PP_TX,
        [PacketShortForm("PP TX")]
        [System.ComponentModel.Description("PP TX")]
        [MessageLength(0)]
        PPTX = PP_TX,
        // 0xFFF1 Tx Type
        [PacketShortForm("TX Type")]
        [System.ComponentModel.Description("Tx Type")]
        [MessageLength(0)]
        Tx_Type = 0xFFF1,
        [PacketShortForm("TX Type")]
        [System.ComponentModel.Description("Tx Type")]
        [MessageLength(0)]
        TX = Tx_Type,
        // 0xFF01 USER ID pkt - BLE
        [PacketShortForm("PP ID")]
        [System.ComponentModel.Description("PP ID")]
        [MessageLength(0)]
        PP_ID = 0xFF01,
        [PacketShortForm("PP ID")]
        [System.ComponentModel.Description("PP ID")]
        [MessageLength(0)]
        PPID = PP_ID,
        // 0xFF0A PP_SET pkt - BLE 
        [PacketShortForm("PP SET")]
        [System.ComponentModel.Description("PP SET")]
        [MessageLength(0)]
        PP_SET = 0xFF0A,
        // 0xFF05
        [PacketShortForm("Charge stop")]
        [System.ComponentModel.Description("Charge stop")]
        [MessageLength(0)]
        Charge_stop = 0xFF05,
        // 0xBB03 
        [PacketShortForm("FSK Error")]
        [System.ComponentModel.Description("FSK Error")]
        [MessageLength(0)]
        FSK_Error = 0xBB03,
        // 0xBBC1
        [PacketShortForm("FSK Error")]
        [System.ComponentModel.Description("FSK Error 01")]
        [MessageLength(0)]
        FSK_Error_01 = 0xBBC1,
        // 0xBBC2
        [PacketShortForm("FSK Error")]
        [System.ComponentModel.Description("FSK Error 02")]
        [MessageLength(0)]
        FSK_Error_02 = 0xBBC2,
        // 0xBBC3
        [PacketShortForm("FSK Error")]
        [System.ComponentModel.Description("FSK Error 04")]
        [MessageLength(0)]
        FSK_Error_04 = 0xBBC3,
        // 0xBBC4
        [PacketShortForm("FSK Error")]
        [System.ComponentModel.Description("FSK Error 08")]
        [MessageLength(0)]
        FSK_Error_08 = 0xBBC4,
        // 0xBBC5
        [PacketShortForm("FSK Error")]
        [System.ComponentModel.Description("FSK Error 10")]
        [MessageLength(0)]
        FSK_Error_10 = 0xBBC5,
        // 0xBBC6
        [PacketShortForm("FSK Error")]
        [System.ComponentModel.Description("FSK Error 20")]
        [MessageLength(0)]
        FSK_Error_20 = 0xBBC6,
        // 0xBBC7
        [PacketShortForm("FSK Error")]
        [System.ComponentModel.Description("FSK Error 40")]
        [MessageLength(0)]
        FSK_Error_40 = 0xBBC7,
        // 0xBBC8
        [PacketShortForm("FSK Error")]
        [System.ComponentModel.Description("FSK Error 80")]
        [MessageLength(0)]
        FSK_Error_80 = 0xBBC8,
        // 0xAAE7
        [PacketShortForm("ACK")]
        [System.ComponentModel.Description("ACK")]
        [MessageLength(0)]
        ACK = 0xAAE7,
        [PacketShortForm("ACK")]
        [System.ComponentModel.Description("ACK")]
        [MessageLength(0)]
        Ack = ACK,
        [PacketShortForm("ACK")]
        [System.ComponentModel.Description("ACK")]
        [MessageLength(0)]
        ACK_pkt = ACK,
        [PacketShortForm("ACK")]
        [System.ComponentModel.Description("ACK")]
        [MessageLength(0)]
        AckPkt = ACK,
        [PacketShortForm("ACK")]
        [System.ComponentModel.Description("ACK")]
        [MessageLength(0)]
        ACK_Packet = ACK,
        [PacketShortForm("ACK")]
        [System.ComponentModel.Description("ACK")]
        [MessageLength(0)]
        ACKPkt = ACK,
        [PacketShortForm("ACK")]
        [System.ComponentModel.Description("ACK")]
        [MessageLength(0)]
        MSG_ACK = ACK,
        [PacketShortForm("ACK")]
        [System.ComponentModel.Description("ACK")]
        [MessageLength(0)]
        ACK_MSG_PACKET = ACK,
        [PacketShortForm("ACK")]
        [System.ComponentModel.Description("ACK")]
        [MessageLength(0)]
        ACK_PACKET = ACK,
        [PacketShortForm("ACK")]
        [System.ComponentModel.Description("ACK")]
        [MessageLength(0)]
        MsgAck = ACK,
        // 0xAAE8
        [PacketShortForm("NAK")]
        [System.ComponentModel.Description("NAK")]
        [MessageLength(0)]
        NAK = 0xAAE8,
        [PacketShortForm("NAK")]
        [System.ComponentModel.Description("NAK")]
        [MessageLength(0)]
        NAKPkt = NAK,
        [PacketShortForm("NAK")]
        [System.ComponentModel.Description("NAK")]
        [MessageLength(0)]
        Nak = NAK,
        [PacketShortForm("NAK")]
        [System.ComponentModel.Description("NAK")]
        [MessageLength(0)]
        MSG_NAK = NAK,
        // 0xAAE9
        [PacketShortForm("ND")]
        [System.ComponentModel.Description("ND")]
        [MessageLength(0)]
        ND = 0xAAE9,
        [PacketShortForm("ND")]
        [System.ComponentModel.Description("ND")]
        [MessageLength(0)]
        ND_Packet = ND,
        [PacketShortForm("ND")]
        [System.ComponentModel.Description("ND")]
        [MessageLength(0)]
        nd = ND,
        // 0xAAF0
        [PacketShortForm("MPP ACK")]
        [System.ComponentModel.Description("MPP ACK")]
        [MessageLength(0)]
        MPP_ACK = 0xAAF0,
        [PacketShortForm("MPP ACK")]
        [System.ComponentModel.Description("MPP ACK")]
        [MessageLength(0)]
        MPPACK = MPP_ACK,
        [PacketShortForm("MPP ACK")]
        [System.ComponentModel.Description("MPP ACK")]
        [MessageLength(0)]
        MPP_Ack = MPP_ACK,
        [PacketShortForm("MPP ACK")]
        [System.ComponentModel.Description("MPP ACK")]
        [MessageLength(0)]
        Mpp_Ack = MPP_ACK,
        [PacketShortForm("MPP ACK")]
        [System.ComponentModel.Description("MPP ACK")]
        [MessageLength(0)]
        MsgMPPAck = MPP_ACK,
        [PacketShortForm("MPP ACK")]
        [System.ComponentModel.Description("MPP ACK")]
        [MessageLength(0)]
        MPPAckMsg = MPP_ACK,
        [PacketShortForm("MPP ACK")]
        [System.ComponentModel.Description("MPP ACK")]
        [MessageLength(0)]
        MPPAck = MPP_ACK,
        [PacketShortForm("MPP ACK")]
        [System.ComponentModel.Description("MPP ACK")]
        [MessageLength(0)]
        ACK_MPP = MPP_ACK,
        [PacketShortForm("MPP ACK")]
        [System.ComponentModel.Description("MPP ACK")]
        [MessageLength(0)]
        MppAck = MPP_ACK,
        // 0xAAF1
        [PacketShortForm("APP")]
        [System.ComponentModel.Description("APP")]
        [MessageLength(0)]
        APP = 0xAAF1,
        // 0xAAF2
        [PacketShortForm("SGC")]
        [System.ComponentModel.Description("SGC")]
        [MessageLength(0)]
        SGC = 0xAAF2,
        // 0xAAF3
        [PacketShortForm("DDSSS")]
        [System.ComponentModel.Description("DDSSS")]
        [MessageLength(0)]
        DDSSS = 0xAAF3,
        // 0xAAFF
        [PacketShortForm("ATN")]
        [System.ComponentModel.Description("ATN")]
        [MessageLength(0)]
        ATN = 0xAAFF,
        // 0xAAAA0 Reserved
        [PacketShortForm("Reserved")]
        [System.ComponentModel.Description("Reserved")]
        Reserved = 0xAAAA0,
        [PacketShortForm("Reserved")]
        [System.ComponentModel.Description("Reserved")]
        RESERVED = Reserved,
        // 0xAAAA1 Reserved Response
        [PacketShortForm("Reserved_Response_1")]
        [System.ComponentModel.Description("Reserved Response1")]
        Reserved_Response_1 = 0xAAAA1,
        // 0xAAAA2 Reserved Response
        [PacketShortForm("Reserved_Response_2")]
        [System.ComponentModel.Description("Reserved Response2")]
        Reserved_Response_2 = 0xAAAA2,
        // 0xAAAA3 Re-Ping pkt MPP ADD
        [PacketShortForm("Reping")]
        [System.ComponentModel.Description("RePing Time")]
        [MessageLength(0)]
        Re_Ping_time = 0xAAAA3,
        [PacketShortForm("Reping")]
        [System.ComponentModel.Description("RePing Time")]
        [MessageLength(0)]
        Re_Ping = Re_Ping_time,
        /// <summary>
        /// From here to 0x1080, members have no PacketShortForm, so code that reads the short form
        /// must handle it being absent. All of these members have a length of 0.
        /// </summary>
        [System.ComponentModel.Description("Ping Detected")]
        [MessageLength(0)]
        Ping_Detected = 0x0FE1,
        // 0F E2
        [System.ComponentModel.Description("Shutdown")]
        [MessageLength(0)]
        Shutdown = 0x0FE2,
        [System.ComponentModel.Description("Shutdown")]
        [MessageLength(0)]
        Shutdown_Msg = Shutdown,
        [System.ComponentModel.Description("Shutdown")]
        [MessageLength(0)]
        ShutdownPkt = Shutdown,
        [System.ComponentModel.Description("Shutdown")]
        [MessageLength(0)]
        ShutDown = Shutdown,
        [System.ComponentModel.Description("Shutdown")]
        [MessageLength(0)]
        SHUTDOWN = Shutdown,
        // 0F E3
        [System.ComponentModel.Description("GroupCmdTimingPkt")]
        [MessageLength(0)]
        GroupCmdTimingPkt = 0x0FE3,
        // 0F E4
        [System.ComponentModel.Description("Unknown")]
        [MessageLength(0)]
        Unknown = 0x0FE4,
        [System.ComponentModel.Description("Unknown")]
        [MessageLength(0)]
        UNKNOWN_MSG = Unknown,
        [System.ComponentModel.Description("Unknown")]
        [MessageLength(0)]
        unknown = Unknown,
        [System.ComponentModel.Description("Unknown")]
        [MessageLength(0)]
        UNKNOWN = Unknown,
        [System.ComponentModel.Description("Unknown")]
        [MessageLength(0)]
        UNDEFINED = Unknown,
        [System.ComponentModel.Description("Unknown")]
        [MessageLength(0)]
        MsgUnknown = Unknown,
        [System.ComponentModel.Description("Unknown")]
        [MessageLength(0)]
        undefined = Unknown,
        [System.ComponentModel.Description("Unknown")]
        [MessageLength(0)]
        Undefined = Unknown,
        [System.ComponentModel.Description("Unknown")]
        [MessageLength(0)]
        MSG_UNKNOWN_PKT = Unknown,
        [System.ComponentModel.Description("Unknown")]
        [MessageLength(0)]
        MSG_TYPE_UNKNOWN = Unknown,
        [System.ComponentModel.Description("Unknown")]
        [MessageLength(0)]
        UnknownMsg = Unknown,
        [System.ComponentModel.Description("Unknown")]
        [MessageLength(0)]
        Unknown_ = Unknown,
        // 0FE5   Assertion Test Sequence	Result of full test run
        [System.ComponentModel.Description("Assertion Test Sequence")]
        [MessageLength(0)]
        Assertion_Test_Sequence = 0x0FE5,
        // 0FE6			Test Execution State	Busy/Idle
        [System.ComponentModel.Description("Test Execution State")]
        [MessageLength(0)]
        Test_Execution_State = 0x0FE6,
        // 0FE7	ScopeTrigger		
        [System.ComponentModel.Description("ScopeTrigger")]
        [MessageLength(0)]
        Scope_Trigger = 0x0FE7,
        // 0FE8			Interrupt Message
        [System.ComponentModel.Description("Interrupt Message")]
        [MessageLength(0)]
        Interrupt_Message = 0x0FE8,
        // 0fea
        [System.ComponentModel.Description("Test Status")]
        [MessageLength(0)]
        Test_Status = 0x0FEA,
        [System.ComponentModel.Description("Test Status")]
        [MessageLength(0)]
        TEST_STATUS = Test_Status,
        // 0feb 
        [System.ComponentModel.Description("Test Execution")]
        [MessageLength(0)]
        Test_Execution = 0x0FEB,
        // 0fec			HW Peripheral Control		
        [System.ComponentModel.Description("HW Peripheral Control")]
        [MessageLength(0)]
        HW_Peripheral_Control = 0x0FEC,
        // 0fed	Frequency in kHz		
        [System.ComponentModel.Description("F OperatingFrequency")]
        [MessageLength(0)]
        F_OperatingFrequency = 0x0FED,
        // OFEF	Ambient Temperature sensor reading		
        [System.ComponentModel.Description("Amb Temperature")]
        [MessageLength(0)]
        Amb_Temperature = 0x0FEF,
        // 0FF0	Ambient Temperature Fault		
        [System.ComponentModel.Description("Amb Fault")]
        [MessageLength(0)]
        Amb_Fault = 0x0FF0,
        // 0ff1	Coil Temperarture		
        [System.ComponentModel.Description("Coil Temperature")]
        [MessageLength(0)]
        Coil_Temperature = 0x0FF1,
        // ff2	Coli Temperature Fault		
        [System.ComponentModel.Description("Coil Fault")]
        [MessageLength(0)]
        Coil_Fault = 0x0FF2,
        // 0ff3	HW-SS Info: HW-SS Info: Rectified voltage and Current value	
        [System.ComponentModel.Description("Signal Strength Rectified Voltage")]
        [MessageLength(0)]
        Signal_Strength_Rectified_Voltage = 0x0FF3,
        // 0ff4	Sig Strength beat tiem count (512-7FF)		
        [System.ComponentModel.Description("Signal Strength Value")]
        [MessageLength(0)]
        Signal_Strength_Value = 0x0FF4,
        [System.ComponentModel.Description("Signal Strength Value")]
        [MessageLength(0)]
        SignalStrengthValue = Signal_Strength_Value,
        // 0ff5	FOD TC Numbe, Pwr values metal,FOD	
        [System.ComponentModel.Description("FOD Test Case Info")]
        [MessageLength(0)]
        FOD_Test_Case_Info = 0x0FF5,
        //0FF6	Authentication Execution status	
        [System.ComponentModel.Description("Authentication status")]
        [MessageLength(0)]
        Authentication_status = 0x0FF6,
        [System.ComponentModel.Description("Authentication status")]
        [MessageLength(0)]
        AuthenticationStatus = Authentication_status,
        // Result of the ADC Trigger threshold status
        //0FF7 //ADC Trigger threshold status
        [System.ComponentModel.Description("Threshold status")]
        [MessageLength(0)]
        Threshold_status = 0x0FF7,
        // 0FF8		Rectifed voltage and current values	
        [System.ComponentModel.Description("Rectified Voltage Current")]
        [MessageLength(0)]
        Rectified_Volt_Current = 0x0FF8,
        // 0FF9 Rectified & received power values
        [System.ComponentModel.Description("Rectified Pwr Received Pwr")]
        [MessageLength(0)]
        Rectified_Pwr_Received_Pwr = 0x0FF9,
        // 0FFa	MPp Calibration Configuration	
        [System.ComponentModel.Description("calibration Info")]
        [MessageLength(0)]
        calibration_Info = 0x0FFA,
        //0FFB // Voltage regulation config + sample count
        [System.ComponentModel.Description("Voltage regulation")]
        [MessageLength(0)]
        Voltage_regulation = 0x0FFB,
        //0FFC  // loss value config
        [System.ComponentModel.Description("Loss Value")]
        [MessageLength(0)]
        Loss_Value = 0x0FFC,
        //0FFD  // Adjustment Loss Mode config
        [System.ComponentModel.Description("Adjustment loss")]
        [MessageLength(0)]
        Adjustment_Loss = 0x0FFD,
        //0FFE  // CE In Range Config
        [System.ComponentModel.Description("CE InRange")]
        [MessageLength(0)]
        CE_InRange = 0x0FFE,
        /// <summary>
        /// The Description "Load Set Done" differs from the member name, and JSON carries the name
        /// Load_Ramp_End, not the description.
        /// </summary>
        [System.ComponentModel.Description("Load Set Done")]
        [MessageLength(0)]
        Load_Ramp_End = 0x0fff,
        [System.ComponentModel.Description("Load Set Done")]
        [MessageLength(0)]
        LoadRampEnd = Load_Ramp_End,
        [System.ComponentModel.Description("Load Set Done")]
        [MessageLength(0)]
        LOAD_RAMP_END = Load_Ramp_End,
        [System.ComponentModel.Description("Load Set Done")]
        [MessageLength(0)]
        loadRampEnd = Load_Ramp_End,
        // 1001	Power Offset	
        [System.ComponentModel.Description("Power Offset")]
        [MessageLength(0)]
        MPP_FOD = 0x1001,
        //1002	MPP XCEV Time out	// MPP XCEV Ideal
        [System.ComponentModel.Description("MPP XCEV Ideal")]
        [MessageLength(0)]
        MPP_XCEV_Ideal = 0x1002,
        //1003	MPP Parity Invert	
        [System.ComponentModel.Description("MPP Parity Invert")]
        [MessageLength(0)]
        MPP_Parity_Invert = 0x1003,
        //1004	MPP Cloak Entry	
        [System.ComponentModel.Description("MPP Cloak Enter")]
        [MessageLength(0)]
        MPP_Cloak_Enter = 0x1004,
        //1005	MPP Cloak Exit	
        [System.ComponentModel.Description("MPP Cloak Exit")]
        [MessageLength(0)]
        MPP_Cloak_Exit = 0x1005,
        //1006	MPP Checksum Invert	
        [System.ComponentModel.Description("MPP_Checksum_Invert")]
        [MessageLength(0)]
        MPP_Checksum_Invert = 0x1006,
        //1007	MPP FCLK	
        [System.ComponentModel.Description("MPP_FCLK")]
        [MessageLength(0)]
        MPP_FCLK = 0x1007,
        //1008	Fop DutyCycle	
        [System.ComponentModel.Description("Fop_DutyCycle")]
        [MessageLength(0)]
        Fop_DutyCycle = 0x1008,
        //1009	Coil Voltage Peak to Peak	
        [System.ComponentModel.Description("CoilVoltpkpk")]
        [MessageLength(0)]
        CoilVoltpkpk = 0x1009,
        //100A	FWLog	
        [System.ComponentModel.Description("FWLog")]
        [MessageLength(0)]
        FWLog = 0x100a,
        //100B	DiodeMode_Info	
        [System.ComponentModel.Description("DiodeMode_Info")]
        [MessageLength(0)]
        DiodeMode_Info = 0x100b,
        //100C	Eload_Status	
        [System.ComponentModel.Description("Eload_Status")]
        [MessageLength(0)]
        Eload_Status = 0x100c,
        //100D	MPLA Loss Values	
        [System.ComponentModel.Description("MPLA_Loss_Values")]
        [MessageLength(0)]
        MPLA_Loss_Values = 0x100d,
        //100E	Error code	
        [System.ComponentModel.Description("Error")]
        [MessageLength(0)]
        QDef_Error = 0x100e,
        [System.ComponentModel.Description("Error")]
        [MessageLength(0)]
        ERROR = QDef_Error,
        [System.ComponentModel.Description("Error")]
        [MessageLength(0)]
        Error = QDef_Error,
        [System.ComponentModel.Description("Error")]
        [MessageLength(0)]
        ERRO = QDef_Error,
        [System.ComponentModel.Description("Error")]
        [MessageLength(0)]
        ErrorPacket = QDef_Error,
        [System.ComponentModel.Description("Error")]
        [MessageLength(0)]
        Error_packet = QDef_Error,
        //1011	Execution count no	
        [System.ComponentModel.Description("Execution\u00A0count\u00A0no")]
        [MessageLength(0)]
        Execution_count_no = 0x1011,
        //1012	MPLA AC DC Current	
        [System.ComponentModel.Description("MPLA AC DC Current")]
        [MessageLength(0)]
        MPLA_AC_DC_Current = 0x1012,
        //1013	MPLA Losses	
        [System.ComponentModel.Description("MPLA Losses")]
        [MessageLength(0)]
        MPLA_Losses = 0x1013,
        //1014	MPLA Vin Ppt	
        [System.ComponentModel.Description("MPLA Vin Ppt")]
        [MessageLength(0)]
        MPLA_Vin_Ppt = 0x1014,
        //1015	MPLA PFO Offset	
        [System.ComponentModel.Description("MPLA PFO Offset")]
        [MessageLength(0)]
        MPLA_PFO_Offset = 0x1015,
        //1016	RMS Data	
        [System.ComponentModel.Description("RMS Data")]
        [MessageLength(0)]
        RMS_Data = 0x1016,
        //1017 MPP XCE Stabilized
        [System.ComponentModel.Description("MPP XCE Stabilized")]
        [MessageLength(0)]
        MPP_XCE_Stabilized = 0x1017,
        //1018 Voltage Change
        [System.ComponentModel.Description("Voltage Change")]
        [MessageLength(0)]
        Voltage_Change = 0x1018,
        [System.ComponentModel.Description("Voltage Change")]
        [MessageLength(0)]
        VoltageChange = Voltage_Change,
        //1019 MPP XCE Stabilized Timeout
        [System.ComponentModel.Description("MPP XCE Stabilized Timeout")]
        [MessageLength(0)]
        MPP_XCE_Stabilized_Timeout = 0x1019,
        //101A Force Response Change
        [System.ComponentModel.Description("Force Response Change")]
        [MessageLength(0)]
        Force_Response_Change = 0x101A,
        [System.ComponentModel.Description("Force Response Change")]
        [MessageLength(0)]
        ForceResponseChange = Force_Response_Change,
        //101B Phy Mode Enable
        [System.ComponentModel.Description("Phy Mode Enable")]
        [MessageLength(0)]
        Phy_Mode_Enable = 0x101B,
        //101C Phy Mode Disable
        [System.ComponentModel.Description("Phy Mode Disable")]
        [MessageLength(0)]
        Phy_Mode_Disable = 0x101C,
        //101D CTx and Cclamp
        [System.ComponentModel.Description("Ctx_Cclamp")]
        [MessageLength(0)]
        Ctx_Cclamp = 0x101D,
        //101E FPDI
        [System.ComponentModel.Description("FPDI")]
        [MessageLength(0)]
        FPDI = 0x101E,
        //101F PWM
        [System.ComponentModel.Description("PWM")]
        [MessageLength(0)]
        PWM_Config = 0x101f,
        //1020	    //Qdef-first-set-value, Qdef-first-value-captured, Qdef-2nd-set-value, Qdef-2nd-value-captured, Qdef-Count
        [System.ComponentModel.Description("First Set Value")]
        [MessageLength(0)]
        Qdef_First_Set_Value = 0x1020,
        //1021	Q-measured Value, Resistance
        [System.ComponentModel.Description("Q-Measured Value")]
        [MessageLength(0)]
        QMeasured = 0x1021,
        [System.ComponentModel.Description("Q-Measured Value")]
        [MessageLength(0)]
        Special_Measurement_Data = QMeasured,
        //1022	K_est
        [System.ComponentModel.Description("K_est")]
        [MessageLength(0)]
        K_est = 0x1022,
        [System.ComponentModel.Description("K_est")]
        [MessageLength(0)]
        KEST = K_est,
        //1023	K-est second set value
        [System.ComponentModel.Description("K-est second set value")]
        [MessageLength(0)]
        Kest_First_Set_Value = 0x1023,
        //1024	Eye plot channel details
        [System.ComponentModel.Description("Eye Plot Channel Details")]
        [MessageLength(0)]
        Eye_Plot_Channel_Details = 0x1024,
        //1025	Channel being throtted
        [System.ComponentModel.Description("Throttling Power Stopped")]
        [MessageLength(0)]
        Throttling_Power_Stopped = 0x1025,
        //1026	Other channel who gets the power
        [System.ComponentModel.Description("Throttling Power Started")]
        [MessageLength(0)]
        Throttling_Power_Started = 0x1026,
        //1027	CRx status
        [System.ComponentModel.Description("CRx Status")]
        [MessageLength(0)]
        CRx_Status = 0x1027,
        [System.ComponentModel.Description("CRx Status")]
        [MessageLength(0)]
        CRXStatus = CRx_Status,
        //1028	Modulation Type
        [System.ComponentModel.Description("Modulation Type")]
        [MessageLength(0)]
        Modulation_Type = 0x1028,
        //1029	FSK cycle depth and polarity
        [System.ComponentModel.Description("FSK cycle depth and polarity")]
        [MessageLength(0)]
        FSKCycle_Depth_And_Polarity = 0x1029,
        //102A	Parity and checksum inversion
        [System.ComponentModel.Description("Parity and checksum inversion")]
        [MessageLength(0)]
        Parity_And_Checksum_Inversion = 0x102a,
        //102B	FW Info
        [System.ComponentModel.Description("FW Info")]
        [MessageLength(0)]
        FWInfo = 0x102b,
        //102C RMS Assertion
        [System.ComponentModel.Description("RMS Assertion")]
        [MessageLength(0)]
        RMSAssertion = 0x102c,
        //102D	Remove PRx
        [System.ComponentModel.Description("Remove_PRx")]
        [MessageLength(0)]
        Remove_PRx = 0x102d,
        //102E	Cloak Ping detected at standby	
        [System.ComponentModel.Description("Cloak Ping Detach")]
        [MessageLength(0)]
        Cloak_Ping_Detach = 0x102E,
        //102F	Cloak Ping attach
        [System.ComponentModel.Description("Cloak Ping Attach")]
        [MessageLength(0)]
        Cloak_Ping_Attach = 0x102F,
        //1030	Cloak Detect Ping detach	
        [System.ComponentModel.Description("Cloak Detect Ping Detected")]
        [MessageLength(0)]
        Cloak_Detect_Ping_Detach = 0x1030,
        //1031	Cloak Detect Ping Attach 
        [System.ComponentModel.Description("Cloak Detect Ping Attach")]
        [MessageLength(0)]
        Cloak_Detect_Ping_Attach = 0x1031,
        //1032	User Notify None	
        [PacketShortForm("User Notify None")]
        [System.ComponentModel.Description("User Notify None")]
        [MessageLength(0)]
        User_Notify_None = 0x1032,
        //1033	User Notify Cloak Entry 
        [PacketShortForm("User Notify Cloak Entry")]
        [System.ComponentModel.Description("User Notify Cloak Entry")]
        [MessageLength(0)]
        User_Notify_Cloak_Entry = 0x1033,
        //1034	User Notify Cloak Exit	
        [PacketShortForm("User Notify Cloak Exit")]
        [System.ComponentModel.Description("User Notify Cloak Exit")]
        [MessageLength(0)]
        User_Notify_Cloak_Exit = 0x1034,
        //1035	User Notify EDS Request 1	
        [PacketShortForm("User Notify EDS Request 1")]
        [System.ComponentModel.Description("User Notify EDS Request 1")]
        [MessageLength(0)]
        User_Notify_EDS_Request_1 = 0x1035,
        //1036	User Notify EDS Request 2	
        [PacketShortForm("User Notify EDS Request 2")]
        [System.ComponentModel.Description("User Notify EDS Request 2")]
        [MessageLength(0)]
        User_Notify_EDS_Request_2 = 0x1036,
        //1037	Reached OC detect
        [System.ComponentModel.Description("Reached OC")]
        [MessageLength(0)]
        Reached_OC = 0x1037,
        //1038 Dither
        [System.ComponentModel.Description("Dither")]
        [MessageLength(0)]
        Dither = 0x1038,
        //1039  Hardware OVP Enabled
        [System.ComponentModel.Description("Hardware OVP Enabled")]
        [MessageLength(0)]
        Hardware_OVP_Enabled = 0x1039,
        //103A	Estimated Transmitted Power Value
        [System.ComponentModel.Description("Estimated Transmitted Power Value")]
        [MessageLength(0)]
        Estimated_Transmitted_Power_Value = 0x103A,
        //103B	MPP Timeout
        [System.ComponentModel.Description("MPP Test Timeout")]
        [MessageLength(0)]
        MPP_Test_Timeout = 0x103B,
        //103D	Get_Request Assertion
        [System.ComponentModel.Description("Get_Request Assertion")]
        [MessageLength(0)]
        Assertion_Get_Request = 0x103D,
        //103E Negotiable Load Timeout Assertion
        [System.ComponentModel.Description("Negotiable Load Timeout Assertion")]
        [MessageLength(0)]
        MPP_Negotiable_Load_Timeout = 0x103E,
        //103F  Short Fixture Status 
        [System.ComponentModel.Description("Short Fixture Status")]
        [MessageLength(0)]
        Short_Fixture_Status = 0x103F,
        //1040 MPP XCE Ideal Timeout
        [System.ComponentModel.Description("MPP XCEV Ideal Timeout")]
        [MessageLength(0)]
        MPP_XCEV_Ideal_Timeout = 0x1040,
        //MPP Runtime Info	
        [System.ComponentModel.Description("MPP Runtime Info")]
        [MessageLength(0)]
        MPP_Runtime_Info = 0x1041,
        //0x1042 Insert count
        [System.ComponentModel.Description("Insert Count")]
        [MessageLength(0)]
        Insert_Count = 0x1042,
        //0x1043 Calib RMS Count
        [System.ComponentModel.Description("Calib RMS Count")]
        [MessageLength(0)]
        Calib_RMS_Count = 0x1043,
        // Freq dutycycle
        [System.ComponentModel.Description("Frequency DutyCycle")]
        [MessageLength(0)]
        Assertion_Freq_DutyCycle = 0x1044,
        //0x1045 - Miscellanious assertion
        [System.ComponentModel.Description("Miscellanious")]
        [MessageLength(0)]
        Miscellanious = 0x1045,
        //0x1046 FSK Cycle Config
        [System.ComponentModel.Description("FSK Cycle Configuration")]
        [MessageLength(0)]
        FSK_Cycle_Configuration = 0x1046,
        //0x1047 Resonant Freq
        [System.ComponentModel.Description("Resonant frequency peak values")]
        [MessageLength(0)]
        Resonant_frequency_peak_values = 0x1047,
        //0x1048 SW Trigger for Resonant Freq
        [System.ComponentModel.Description("Resonant frequency value")]
        [MessageLength(0)]
        Resonant_frequency = 0x1048,
        [System.ComponentModel.Description("Resonant frequency value")]
        [MessageLength(0)]
        MPP_Freq_Measurement = Resonant_frequency,
        //0x1049 Alpha - DeltaQ, Alpha - TimeStep
        [System.ComponentModel.Description("Delta Q")]
        [MessageLength(0)]
        Delta_Q = 0x1049,
        //0x104A Mated Q Assertion
        [System.ComponentModel.Description("Mated Q")]
        [MessageLength(0)]
        Mated_Q = 0x104A,
        //0x104B Depth Polarity config
        [System.ComponentModel.Description("Depth_Pol")]
        [MessageLength(0)]
        Depth_Pol = 0x104B,
        //0x104C Phase info and count
        [System.ComponentModel.Description("Phase_Info")]
        [MessageLength(0)]
        Phase_Info = 0x104C,
        [System.ComponentModel.Description("Phase_Info")]
        [MessageLength(0)]
        PHASE_INFORMATION = Phase_Info,
        //0x104D Dead Delay Config
        [System.ComponentModel.Description("Dead Delay")]
        [MessageLength(0)]
        DeadDelay = 0x104D,
        //0x104E Alpha and beta 
        [System.ComponentModel.Description("Alpha and Beta Value")]
        [MessageLength(0)]
        Alpha_Beta = 0x104E,
        //0x104F DP Loss
        [System.ComponentModel.Description("Delta P Loss")]
        [MessageLength(0)]
        DeltaPLoss = 0x104F,
        //0x1050 DP Loss Mask cycles
        [System.ComponentModel.Description("Mask start and stop")]
        [MessageLength(0)]
        MaskStartStop = 0x1050,
        //0x1051 Phase and Gain value
        [System.ComponentModel.Description("Phase and Voltage Gain")]
        [MessageLength(0)]
        Phase_Voltage_Gain = 0x1051,
        //0x1052 User Action Pass/Fail
        [System.ComponentModel.Description("User Action status")]
        [MessageLength(0)]
        User_Action_status = 0x1052,
        //0x1053 MPP Eload timeout
        [System.ComponentModel.Description("MPP Eload Timeout")]
        [MessageLength(0)]
        MPP_Eload_Timeout = 0x1053,
        //0x1054 XID Vrect
        [System.ComponentModel.Description("XID Vrect")]
        [MessageLength(0)]
        XID_Vrect = 0x1054,
        //0x1055 Parallel Circuit info.
        [System.ComponentModel.Description("Parallel Circuit")]
        [MessageLength(0)]
        Parallel_Circuit = 0x1055,
        //0x1056 Power Mode Status
        [System.ComponentModel.Description("Power Mode Status")]
        [MessageLength(0)]
        Power_Mode_Status = 0x1056,
        //0x1057 DP Loss Load
        [System.ComponentModel.Description("DP Loss Load Status")]
        [MessageLength(0)]
        DP_Loss_Load_Status = 0x1057,
        //0x1058 Load off loss error.
        [System.ComponentModel.Description("DP Loss Error Status")]
        [MessageLength(0)]
        DP_Loss_Error_Status = 0x1058,
        //0x1059 CRx switching status.
        [System.ComponentModel.Description("CRx switching status")]
        [MessageLength(0)]
        CRx_switching_status = 0x1059,
        //0x1060 CRx Desired Power
        [System.ComponentModel.Description("CRx Desired Power")]
        [MessageLength(0)]
        CRx_Desired_Power = 0x1060,
        //0x1061 CRx Switching Cap.
        [System.ComponentModel.Description("CRx Switching Cap")]
        [MessageLength(0)]
        CRx_Switching_Cap = 0x1061,
        //0x1062 CRx Switching Cap Low
        [System.ComponentModel.Description("CRx Switching Cap Low")]
        [MessageLength(0)]
        CRx_Switching_Cap_Low = 0x1062,
        //0x1063 CRx Switching Cap High
        [System.ComponentModel.Description("CRx Switching Cap High")]
        [MessageLength(0)]
        CRx_Switching_Cap_High = 0x1063,
        //0x1064 DPLoss status during switching.
        [System.ComponentModel.Description("DP Loss Status")]
        [MessageLength(0)]
        DP_Loss_Status = 0x1064,
        //0x1065 Execution start
        [System.ComponentModel.Description("Execution start")]
        [MessageLength(0)]
        Execution_start = 0x1065,
        [System.ComponentModel.Description("Execution start")]
        [MessageLength(0)]
        Execution_Start = Execution_start,
        //0x1066 PFM Losses
        [System.ComponentModel.Description("PFM Losses")]
        [MessageLength(0)]
        PFM_Losses = 0x1066,
        //0x1067 Mated Q Result
        [System.ComponentModel.Description("Mated Q Result")]
        [MessageLength(0)]
        MatedQ_Result = 0x1067,
        //0x1068 Mode and Ping Test
        [System.ComponentModel.Description("Mode and Ping type")]
        [MessageLength(0)]
        Mode_PingType = 0x1068,
        //0x1069 Mated Q Status
        [System.ComponentModel.Description("MatedQ Status")]
        [MessageLength(0)]
        MatedQ_Status = 0x1069,
        //0x106A QMeasured Log Value
        [System.ComponentModel.Description("Q-Measured log Value")]
        [MessageLength(0)]
        QMeasured_log = 0x106A,
        //0x106B FMeasured_log	
        [System.ComponentModel.Description("Resonant frequency log value")]
        [MessageLength(0)]
        FMeasured_log = 0x106B,
        //0x106C    //Q-def Value, Resistance		
        [System.ComponentModel.Description("Q-deflection Value")]
        [MessageLength(0)]
        Qdeflection_Value = 0x106C,
        //0x106D     //Resonant Freq definition		
        [System.ComponentModel.Description("F-deflection Value")]
        [MessageLength(0)]
        Fdeflection_Value = 0x106D,
        //0x106E Temperature related information	
        [System.ComponentModel.Description("MPP Temperature Info")]
        [MessageLength(0)]
        MPP_Temperature_Info = 0x106E,
        //106F TA Calib Start Timeout
        [System.ComponentModel.Description("TA CalibStart Timeout")]
        [MessageLength(0)]
        TA_CalibStart_Timeout = 0x106F,
        //1070 TA Calib Complete Timeout.
        [System.ComponentModel.Description("TA CalibComplete Timeout")]
        [MessageLength(0)]
        TA_CalibComplete_Timeout = 0x1070,
        //1071 MPP Gain Measurement
        [System.ComponentModel.Description("MPP GainMeasurement")]
        [MessageLength(0)]
        MPP_GainMeasurement = 0x1071,
        //1072 Power Assertion
        [System.ComponentModel.Description("Power")]
        [MessageLength(0)]
        Power = 0x1072,
        [System.ComponentModel.Description("Power")]
        [MessageLength(0)]
        PWR = Power,
        [System.ComponentModel.Description("Power")]
        [MessageLength(0)]
        POWER_PACKET = Power,
        [System.ComponentModel.Description("Power")]
        [MessageLength(0)]
        MSG_POWER = Power,
        [System.ComponentModel.Description("Power")]
        [MessageLength(0)]
        PowerPacket = Power,
        //1073 Active Power Mode
        [System.ComponentModel.Description("Active Power Mode")]
        [MessageLength(0)]
        Active_Power_Mode = 0x1073,
        //1074 Gain and Impedance
        [System.ComponentModel.Description("Gain and Impedance")]
        [MessageLength(0)]
        Gain_and_Impedance = 0x1074,
        //1075	User Action
        [System.ComponentModel.Description("User Action")]
        [MessageLength(0)]
        User_Action = 0x1075,
        //1076	sw-trigger-assertions
        [System.ComponentModel.Description("Sw trigger assersions")]
        [MessageLength(0)]
        Sw_Trigger_assersions = 0x1076,
        //1077	Vrect VTarget.
        [System.ComponentModel.Description("Vrect VTarget")]
        [MessageLength(0)]
        Vrect_VTarget = 0x1077,
        //1078	Interrupt Assertion	
        [System.ComponentModel.Description("Interrupt Assertion")]
        [MessageLength(0)]
        Interrupt_Assertion = 0x1078,
        //1079 Connect Irect Jumper
        [System.ComponentModel.Description("Connect Irect Jumper")]
        [MessageLength(0)]
        Connect_Irect_Jumper = 0x1079,
        //107A TA Preamble Count
        [System.ComponentModel.Description("TA Preamble Count Config")]
        [MessageLength(0)]
        TA_Preamble_Count_Config = 0x107A,
        //107B Subtone,Frequency Count
        [System.ComponentModel.Description("Ping and Frequency count Assertion")]
        [MessageLength(0)]
        Sub_FrequencyCnt = 0x107B,
        //107C Vctx peak Values
        [System.ComponentModel.Description("Vctx Peak Values Assertion")]
        [MessageLength(0)]
        Sub_VcTxPeakValues = 0x107C,
        //107D Coil Current Peak Values
        [System.ComponentModel.Description("Coil Current Peak Values Assertion")]
        [MessageLength(0)]
        Sub_CoilCurrentPeakValues = 0x107D,
        //107E  Repeat Count
        [System.ComponentModel.Description("TC Repeat Count")]
        [MessageLength(0)]
        TC_Repeat_Count = 0x107E,
        // 107F ADC Coil Data Assertion
        [System.ComponentModel.Description("ADC Coil Data Assertion")]
        [MessageLength(0)]
        ADC_Coil_Data_Assrn = 0x107F,
        //1080 ADC PHy trigger assertion
        [System.ComponentModel.Description("AC ADC PHY Trigger Assertion")]
        [MessageLength(0)]
        ADC_ASRN_Config = 0x1080,


        // 0x15	Data Stream Response
        [PacketShortForm("DSR")]
        [System.ComponentModel.Description("DSR")]
        [MessageLength(21.75)]
        Data_Stream_Response = 0x15,
        [PacketShortForm("DSR")]
        [System.ComponentModel.Description("DSR")]
        [MessageLength(21.75)]
        DataStream_Response_packet = Data_Stream_Response,
        [PacketShortForm("DSR")]
        [System.ComponentModel.Description("DSR")]
        [MessageLength(21.75)]
        Data_Stream_response = Data_Stream_Response,
        [PacketShortForm("DSR")]
        [System.ComponentModel.Description("DSR")]
        [MessageLength(21.75)]
        DataStreamResponse = Data_Stream_Response,
        [PacketShortForm("DSR")]
        [System.ComponentModel.Description("DSR")]
        [MessageLength(21.75)]
        DSR = Data_Stream_Response,
        [PacketShortForm("DSR")]
        [System.ComponentModel.Description("DSR")]
        [MessageLength(21.75)]
        DSRPacketType = Data_Stream_Response,
        [PacketShortForm("DSR")]
        [System.ComponentModel.Description("DSR")]
        [MessageLength(21.75)]
        msgTypeDSR = Data_Stream_Response,
        [PacketShortForm("DSR")]
        [System.ComponentModel.Description("DSR")]
        [MessageLength(21.75)]
        STR = Data_Stream_Response,
        // 0x16 -- ADT
        [PacketShortForm("ADT/1e")]
        [System.ComponentModel.Description("ADT/1e")]
        [MessageLength(21.75)]
        Auxiliary_Data_Transport_1_Even = 0x16,
        [PacketShortForm("ADT/1e")]
        [System.ComponentModel.Description("ADT/1e")]
        [MessageLength(21.75)]
        ADT_1e = Auxiliary_Data_Transport_1_Even,
        [PacketShortForm("ADT/1e")]
        [System.ComponentModel.Description("ADT/1e")]
        [MessageLength(21.75)]
        ADT_1E = Auxiliary_Data_Transport_1_Even,
        [PacketShortForm("ADT/1e")]
        [System.ComponentModel.Description("ADT/1e")]
        [MessageLength(21.75)]
        ADT1E = Auxiliary_Data_Transport_1_Even,
        [PacketShortForm("ADT/1e")]
        [System.ComponentModel.Description("ADT/1e")]
        [MessageLength(21.75)]
        ADT1e = Auxiliary_Data_Transport_1_Even,
        // 0x17 -- ADT
        [PacketShortForm("ADT/1o")]
        [System.ComponentModel.Description("ADT/1o")]
        [MessageLength(21.75)]
        Auxiliary_Data_Transport_1_Odd = 0x17,
        [PacketShortForm("ADT/1o")]
        [System.ComponentModel.Description("ADT/1o")]
        [MessageLength(21.75)]
        ADT1o = Auxiliary_Data_Transport_1_Odd,
        [PacketShortForm("ADT/1o")]
        [System.ComponentModel.Description("ADT/1o")]
        [MessageLength(21.75)]
        ADT_1o = Auxiliary_Data_Transport_1_Odd,
        [PacketShortForm("ADT/1o")]
        [System.ComponentModel.Description("ADT/1o")]
        [MessageLength(21.75)]
        ADT1O = Auxiliary_Data_Transport_1_Odd,
        [PacketShortForm("ADT/1o")]
        [System.ComponentModel.Description("ADT/1o")]
        [MessageLength(21.75)]
        ADT_1O = Auxiliary_Data_Transport_1_Odd,
        //0x25
        [PacketShortForm("ADC")]
        [System.ComponentModel.Description("ADC")]
        [MessageLength(21.75)]
        Auxiliary_Data_Control = 0x25,
        [PacketShortForm("ADC")]
        [System.ComponentModel.Description("ADC")]
        [MessageLength(21.75)]
        Auxiliary_Data_control = Auxiliary_Data_Control,
        [PacketShortForm("ADC")]
        [System.ComponentModel.Description("ADC")]
        [MessageLength(21.75)]
        AuxiliaryDataControl_ = Auxiliary_Data_Control,
        [PacketShortForm("ADC")]
        [System.ComponentModel.Description("ADC")]
        [MessageLength(21.75)]
        ADC = Auxiliary_Data_Control,
        [PacketShortForm("ADC")]
        [System.ComponentModel.Description("ADC")]
        [MessageLength(21.75)]
        ADC_MSG = Auxiliary_Data_Control,
        [PacketShortForm("ADC")]
        [System.ComponentModel.Description("ADC")]
        [MessageLength(21.75)]
        _ADC = Auxiliary_Data_Control,
        [PacketShortForm("ADC")]
        [System.ComponentModel.Description("ADC")]
        [MessageLength(21.75)]
        msgTypeADC = Auxiliary_Data_Control,
        [PacketShortForm("ADC")]
        [System.ComponentModel.Description("ADC")]
        [MessageLength(21.75)]
        ADC_Prop = Auxiliary_Data_Control,
        // 0x26 -- ADT
        [PacketShortForm("ADT/2e")]
        [System.ComponentModel.Description("ADT/2e")]
        [MessageLength(27.25)]
        Auxiliary_Data_Transport_2_Even = 0x26,
        [PacketShortForm("ADT/2e")]
        [System.ComponentModel.Description("ADT/2e")]
        [MessageLength(27.25)]
        ADT2e = Auxiliary_Data_Transport_2_Even,
        [PacketShortForm("ADT/2e")]
        [System.ComponentModel.Description("ADT/2e")]
        [MessageLength(27.25)]
        ADT_2E_MSG = Auxiliary_Data_Transport_2_Even,
        [PacketShortForm("ADT/2e")]
        [System.ComponentModel.Description("ADT/2e")]
        [MessageLength(27.25)]
        ADT_2e = Auxiliary_Data_Transport_2_Even,
        [PacketShortForm("ADT/2e")]
        [System.ComponentModel.Description("ADT/2e")]
        [MessageLength(27.25)]
        ADT_2E = Auxiliary_Data_Transport_2_Even,
        // 0x27 -- ADT
        [PacketShortForm("ADT/2o")]
        [System.ComponentModel.Description("ADT/2o")]
        [MessageLength(27.25)]
        Auxiliary_Data_Transport_2_Odd = 0x27,
        [PacketShortForm("ADT/2o")]
        [System.ComponentModel.Description("ADT/2o")]
        [MessageLength(27.25)]
        ADT2o = Auxiliary_Data_Transport_2_Odd,
        [PacketShortForm("ADT/2o")]
        [System.ComponentModel.Description("ADT/2o")]
        [MessageLength(27.25)]
        ADT_2o = Auxiliary_Data_Transport_2_Odd,
        [PacketShortForm("ADT/2o")]
        [System.ComponentModel.Description("ADT/2o")]
        [MessageLength(27.25)]
        ADT_2O = Auxiliary_Data_Transport_2_Odd,
        //FC31 16bit received power	
        [PacketShortForm("RP")]
        [System.ComponentModel.Description("16 bit Received Power")]
        [MessageLength(32.75)]
        _16_bit_Received_Power = 0xFC31,
        //FC04	    Rectified power 8bit	
        [PacketShortForm("RE")]
        [System.ComponentModel.Description("Rectified Power")]
        [MessageLength(21.75)]
        Rectified_Power = 0xFC04,
        // 0x36 -- ADT
        [PacketShortForm("ADT/3e")]
        [System.ComponentModel.Description("ADT/3e")]
        [MessageLength(32.75)]
        Auxiliary_Data_Transport_3_Even = 0x36,
        [PacketShortForm("ADT/3e")]
        [System.ComponentModel.Description("ADT/3e")]
        [MessageLength(32.75)]
        ADT3e = Auxiliary_Data_Transport_3_Even,
        [PacketShortForm("ADT/3e")]
        [System.ComponentModel.Description("ADT/3e")]
        [MessageLength(32.75)]
        ADT_3e = Auxiliary_Data_Transport_3_Even,
        [PacketShortForm("ADT/3e")]
        [System.ComponentModel.Description("ADT/3e")]
        [MessageLength(32.75)]
        ADT_3E = Auxiliary_Data_Transport_3_Even,
        // 0x37 -- ADT
        [PacketShortForm("ADT/3o")]
        [System.ComponentModel.Description("ADT/3o")]
        [MessageLength(32.75)]
        Auxiliary_Data_Transport_3_Odd = 0x37,
        [PacketShortForm("ADT/3o")]
        [System.ComponentModel.Description("ADT/3o")]
        [MessageLength(32.75)]
        ADT_3o = Auxiliary_Data_Transport_3_Odd,
        [PacketShortForm("ADT/3o")]
        [System.ComponentModel.Description("ADT/3o")]
        [MessageLength(32.75)]
        ADT3o = Auxiliary_Data_Transport_3_Odd,
        [PacketShortForm("ADT/3o")]
        [System.ComponentModel.Description("ADT/3o")]
        [MessageLength(32.75)]
        ADT_3O = Auxiliary_Data_Transport_3_Odd,
        // 0x46 -- ADT
        [PacketShortForm("ADT/4e")]
        [System.ComponentModel.Description("ADT/4e")]
        [MessageLength(38.25)]
        Auxiliary_Data_Transport_4_Even = 0x46,
        [PacketShortForm("ADT/4e")]
        [System.ComponentModel.Description("ADT/4e")]
        [MessageLength(38.25)]
        ADT4e = Auxiliary_Data_Transport_4_Even,
        [PacketShortForm("ADT/4e")]
        [System.ComponentModel.Description("ADT/4e")]
        [MessageLength(38.25)]
        ADT_4e = Auxiliary_Data_Transport_4_Even,
        [PacketShortForm("ADT/4e")]
        [System.ComponentModel.Description("ADT/4e")]
        [MessageLength(38.25)]
        ADTPkt_4E = Auxiliary_Data_Transport_4_Even,
        [PacketShortForm("ADT/4e")]
        [System.ComponentModel.Description("ADT/4e")]
        [MessageLength(38.25)]
        ADT_4E = Auxiliary_Data_Transport_4_Even,
        // 0x47 -- ADT
        [PacketShortForm("ADT/4o")]
        [System.ComponentModel.Description("ADT/4o")]
        [MessageLength(38.25)]
        Auxiliary_Data_Transport_4_Odd = 0x47,
        [PacketShortForm("ADT/4o")]
        [System.ComponentModel.Description("ADT/4o")]
        [MessageLength(38.25)]
        ADT4o = Auxiliary_Data_Transport_4_Odd,
        [PacketShortForm("ADT/4o")]
        [System.ComponentModel.Description("ADT/4o")]
        [MessageLength(38.25)]
        ADT_4o = Auxiliary_Data_Transport_4_Odd,
        [PacketShortForm("ADT/4o")]
        [System.ComponentModel.Description("ADT/4o")]
        [MessageLength(38.25)]
        Adt_4o = Auxiliary_Data_Transport_4_Odd,
        [PacketShortForm("ADT/4o")]
        [System.ComponentModel.Description("ADT/4o")]
        [MessageLength(38.25)]
        ADT_4O = Auxiliary_Data_Transport_4_Odd,
        // 0x56	-- ADT
        [PacketShortForm("ADT/5e")]
        [System.ComponentModel.Description("ADT/5e")]
        [MessageLength(43.75)]
        Auxiliary_Data_Transport_5_Even = 0x56,
        [PacketShortForm("ADT/5e")]
        [System.ComponentModel.Description("ADT/5e")]
        [MessageLength(43.75)]
        ADT_5e = Auxiliary_Data_Transport_5_Even,
        [PacketShortForm("ADT/5e")]
        [System.ComponentModel.Description("ADT/5e")]
        [MessageLength(43.75)]
        MSG_ADT_5e = Auxiliary_Data_Transport_5_Even,
        [PacketShortForm("ADT/5e")]
        [System.ComponentModel.Description("ADT/5e")]
        [MessageLength(43.75)]
        ADT_5_e = Auxiliary_Data_Transport_5_Even,
        [PacketShortForm("ADT/5e")]
        [System.ComponentModel.Description("ADT/5e")]
        [MessageLength(43.75)]
        MsgADT_5e = Auxiliary_Data_Transport_5_Even,
        [PacketShortForm("ADT/5e")]
        [System.ComponentModel.Description("ADT/5e")]
        [MessageLength(43.75)]
        ADT5e = Auxiliary_Data_Transport_5_Even,
        [PacketShortForm("ADT/5e")]
        [System.ComponentModel.Description("ADT/5e")]
        [MessageLength(43.75)]
        Adt_5e = Auxiliary_Data_Transport_5_Even,
        [PacketShortForm("ADT/5e")]
        [System.ComponentModel.Description("ADT/5e")]
        [MessageLength(43.75)]
        ADT_5E = Auxiliary_Data_Transport_5_Even,
        // 0x57	-- ADT
        [PacketShortForm("ADT/5o")]
        [System.ComponentModel.Description("ADT/5o")]
        [MessageLength(43.75)]
        Auxiliary_Data_Transport_5_Odd = 0x57,
        [PacketShortForm("ADT/5o")]
        [System.ComponentModel.Description("ADT/5o")]
        [MessageLength(43.75)]
        ADT_5o = Auxiliary_Data_Transport_5_Odd,
        [PacketShortForm("ADT/5o")]
        [System.ComponentModel.Description("ADT/5o")]
        [MessageLength(43.75)]
        MSG_ADT_5o = Auxiliary_Data_Transport_5_Odd,
        [PacketShortForm("ADT/5o")]
        [System.ComponentModel.Description("ADT/5o")]
        [MessageLength(43.75)]
        ADT_5_o = Auxiliary_Data_Transport_5_Odd,
        [PacketShortForm("ADT/5o")]
        [System.ComponentModel.Description("ADT/5o")]
        [MessageLength(43.75)]
        Msg_ADT_5o = Auxiliary_Data_Transport_5_Odd,
        [PacketShortForm("ADT/5o")]
        [System.ComponentModel.Description("ADT/5o")]
        [MessageLength(43.75)]
        MsgADT_5o = Auxiliary_Data_Transport_5_Odd,
        [PacketShortForm("ADT/5o")]
        [System.ComponentModel.Description("ADT/5o")]
        [MessageLength(43.75)]
        ADT_5O = Auxiliary_Data_Transport_5_Odd,
        [PacketShortForm("ADT/5o")]
        [System.ComponentModel.Description("ADT/5o")]
        [MessageLength(43.75)]
        ADT5o = Auxiliary_Data_Transport_5_Odd,
        // 0x66	-- ADT
        [PacketShortForm("ADT/6e")]
        [System.ComponentModel.Description("ADT/6e")]
        [MessageLength(49.25)]
        Auxiliary_Data_Transport_6_Even = 0x66,
        [PacketShortForm("ADT/6e")]
        [System.ComponentModel.Description("ADT/6e")]
        [MessageLength(49.25)]
        MSG_ADT_6e = Auxiliary_Data_Transport_6_Even,
        [PacketShortForm("ADT/6e")]
        [System.ComponentModel.Description("ADT/6e")]
        [MessageLength(49.25)]
        ADT_6_e = Auxiliary_Data_Transport_6_Even,
        [PacketShortForm("ADT/6e")]
        [System.ComponentModel.Description("ADT/6e")]
        [MessageLength(49.25)]
        Msg_ADT_6e = Auxiliary_Data_Transport_6_Even,
        [PacketShortForm("ADT/6e")]
        [System.ComponentModel.Description("ADT/6e")]
        [MessageLength(49.25)]
        ADT_6E = Auxiliary_Data_Transport_6_Even,
        [PacketShortForm("ADT/6e")]
        [System.ComponentModel.Description("ADT/6e")]
        [MessageLength(49.25)]
        MsgADT_6e = Auxiliary_Data_Transport_6_Even,
        [PacketShortForm("ADT/6e")]
        [System.ComponentModel.Description("ADT/6e")]
        [MessageLength(49.25)]
        ADT_6e = Auxiliary_Data_Transport_6_Even,
        [PacketShortForm("ADT/6e")]
        [System.ComponentModel.Description("ADT/6e")]
        [MessageLength(49.25)]
        ADT6e = Auxiliary_Data_Transport_6_Even,
        // 0x67 -- ADT
        [PacketShortForm("ADT/6o")]
        [System.ComponentModel.Description("ADT/6o")]
        [MessageLength(49.25)]
        Auxiliary_Data_Transport_6_Odd = 0x67,
        [PacketShortForm("ADT/6o")]
        [System.ComponentModel.Description("ADT/6o")]
        [MessageLength(49.25)]
        ADT_6_o = Auxiliary_Data_Transport_6_Odd,
        [PacketShortForm("ADT/6o")]
        [System.ComponentModel.Description("ADT/6o")]
        [MessageLength(49.25)]
        ADT_6o = Auxiliary_Data_Transport_6_Odd,
        [PacketShortForm("ADT/6o")]
        [System.ComponentModel.Description("ADT/6o")]
        [MessageLength(49.25)]
        ADT_6O = Auxiliary_Data_Transport_6_Odd,
        [PacketShortForm("ADT/6o")]
        [System.ComponentModel.Description("ADT/6o")]
        [MessageLength(49.25)]
        ADT6o = Auxiliary_Data_Transport_6_Odd,
        // 0x76	-- ADT
        [PacketShortForm("ADT/7e")]
        [System.ComponentModel.Description("ADT/7e")]
        [MessageLength(54.75)]
        Auxiliary_Data_Transport_7_Even = 0x76,
        [PacketShortForm("ADT/7e")]
        [System.ComponentModel.Description("ADT/7e")]
        [MessageLength(54.75)]
        ADT_7e = Auxiliary_Data_Transport_7_Even,
        [PacketShortForm("ADT/7e")]
        [System.ComponentModel.Description("ADT/7e")]
        [MessageLength(54.75)]
        ADT_7E = Auxiliary_Data_Transport_7_Even,
        [PacketShortForm("ADT/7e")]
        [System.ComponentModel.Description("ADT/7e")]
        [MessageLength(54.75)]
        ADT7e = Auxiliary_Data_Transport_7_Even,
        // 0x77 -- ADT		
        [PacketShortForm("ADT/7o")]
        [System.ComponentModel.Description("ADT/7o")]
        [MessageLength(54.75)]
        Auxiliary_Data_Transport_7_Odd = 0x77,
        [PacketShortForm("ADT/7o")]
        [System.ComponentModel.Description("ADT/7o")]
        [MessageLength(54.75)]
        ADT_7o = Auxiliary_Data_Transport_7_Odd,
        [PacketShortForm("ADT/7o")]
        [System.ComponentModel.Description("ADT/7o")]
        [MessageLength(54.75)]
        ADT_7O = Auxiliary_Data_Transport_7_Odd,
        [PacketShortForm("ADT/7o")]
        [System.ComponentModel.Description("ADT/7o")]
        [MessageLength(54.75)]
        ADT7oPacket = Auxiliary_Data_Transport_7_Odd,
        [PacketShortForm("ADT/7o")]
        [System.ComponentModel.Description("ADT/7o")]
        [MessageLength(54.75)]
        ADT7o = Auxiliary_Data_Transport_7_Odd,
        // 0x98	-- ADT
        [PacketShortForm("ADT/11e")]
        [System.ComponentModel.Description("ADT/11e")]
        [MessageLength(76.75)]
        Auxiliary_Data_Transport_11_Even = 0x98,
        [PacketShortForm("ADT/11e")]
        [System.ComponentModel.Description("ADT/11e")]
        [MessageLength(76.75)]
        ADT11e = Auxiliary_Data_Transport_11_Even,
        // 0x99 -- ADT
        [PacketShortForm("ADT/11o")]
        [System.ComponentModel.Description("ADT/11o")]
        [MessageLength(76.75)]
        Auxiliary_Data_Transport_11_Odd = 0x99,
        [PacketShortForm("ADT/11o")]
        [System.ComponentModel.Description("ADT/11o")]
        [MessageLength(76.75)]
        ADT11o = Auxiliary_Data_Transport_11_Odd,
        // 0xA6	-- ADT
        [PacketShortForm("ADT/12e")]
        [System.ComponentModel.Description("ADT/12e")]
        [MessageLength(82.25)]
        Auxiliary_Data_Transport_12_Even = 0xA6,
        // 0xA7 -- ADT
        [PacketShortForm("ADT/12o")]
        [System.ComponentModel.Description("ADT/12o")]
        [MessageLength(82.25)]
        Auxiliary_Data_Transport_12_Odd = 0xA7,
        // 0xB8 -- ADT
        [PacketShortForm("ADT/15e")]
        [System.ComponentModel.Description("ADT/15e")]
        [MessageLength(98.75)]
        Auxiliary_Data_Transport_15_Even = 0xB8,
        [PacketShortForm("ADT/15e")]
        [System.ComponentModel.Description("ADT/15e")]
        [MessageLength(98.75)]
        ADT15e = Auxiliary_Data_Transport_15_Even,
        // 0xB9 -- ADT
        [PacketShortForm("ADT/15o")]
        [System.ComponentModel.Description("ADT/15o")]
        [MessageLength(98.75)]
        Auxiliary_Data_Transport_15_Odd = 0xB9,
        [PacketShortForm("ADT/15o")]
        [System.ComponentModel.Description("ADT/15o")]
        [MessageLength(98.75)]
        ADT15o = Auxiliary_Data_Transport_15_Odd,
        // 0xE0	-- ADT
        [PacketShortForm("ADT/19e")]
        [System.ComponentModel.Description("ADT/19e")]
        [MessageLength(120.75)]
        Auxiliary_Data_Transport_19_Even = 0xE0,
        [PacketShortForm("ADT/19e")]
        [System.ComponentModel.Description("ADT/19e")]
        [MessageLength(120.75)]
        ADT19e = Auxiliary_Data_Transport_19_Even,
        // 0xE1 -- ADT
        [PacketShortForm("ADT/19o")]
        [System.ComponentModel.Description("ADT/19o")]
        [MessageLength(120.75)]
        Auxiliary_Data_Transport_19_Odd = 0xE1,
        [PacketShortForm("ADT/19o")]
        [System.ComponentModel.Description("ADT/19o")]
        [MessageLength(120.75)]
        ADT19o = Auxiliary_Data_Transport_19_Odd,
        // 0xEC	-- ADT
        [PacketShortForm("ADT/23e")]
        [System.ComponentModel.Description("ADT/23e")]
        [MessageLength(142.75)]
        Auxiliary_Data_Transport_23_Even = 0xEC,
        [PacketShortForm("ADT/23e")]
        [System.ComponentModel.Description("ADT/23e")]
        [MessageLength(142.75)]
        ADT23e = Auxiliary_Data_Transport_23_Even,
        // 0xED -- ADT
        [PacketShortForm("ADT/23o")]
        [System.ComponentModel.Description("ADT/23o")]
        [MessageLength(142.75)]
        Auxiliary_Data_Transport_23_Odd = 0xED,
        [PacketShortForm("ADT/23o")]
        [System.ComponentModel.Description("ADT/23o")]
        [MessageLength(142.75)]
        ADT23o = Auxiliary_Data_Transport_23_Odd,
        // 0xFC	-- ADT
        [PacketShortForm("ADT/27e")]
        [System.ComponentModel.Description("ADT/27e")]
        [MessageLength(164.75)]
        Auxiliary_Data_Transport_27_Even = 0xFC,
        [PacketShortForm("ADT/27e")]
        [System.ComponentModel.Description("ADT/27e")]
        [MessageLength(164.75)]
        ADT27e = Auxiliary_Data_Transport_27_Even,
        // 0xFD -- ADT
        [PacketShortForm("ADT/27o")]
        [System.ComponentModel.Description("ADT/27o")]
        [MessageLength(164.75)]
        Auxiliary_Data_Transport_27_Odd = 0xFD,
        [PacketShortForm("ADT/27o")]
        [System.ComponentModel.Description("ADT/27o")]
        [MessageLength(164.75)]
        ADT27o = Auxiliary_Data_Transport_27_Odd,
        // 0x1A	Reserved
        [PacketShortForm("Reserved1A")]
        [System.ComponentModel.Description("Reserved1A")]
        [MessageLength(21.75)]
        Reserved_1A = 0x1A,
        [PacketShortForm("Reserved1A")]
        [System.ComponentModel.Description("Reserved1A")]
        [MessageLength(21.75)]
        ReservedPacket_1A = Reserved_1A,
        // 0x1B	Reserved
        [PacketShortForm("Reserved1B")]
        [System.ComponentModel.Description("Reserved1B")]
        [MessageLength(21.75)]
        Reserved_1B = 0x1B,
        [PacketShortForm("Reserved1B")]
        [System.ComponentModel.Description("Reserved1B")]
        [MessageLength(21.75)]
        ReservedPacket_1B = Reserved_1B,
        // 0x1C	Reserved
        [PacketShortForm("Reserved1C")]
        [System.ComponentModel.Description("Reserved1C")]
        [MessageLength(21.75)]
        Reserved_1C = 0x1C,
        [PacketShortForm("Reserved1C")]
        [System.ComponentModel.Description("Reserved1C")]
        [MessageLength(21.75)]
        ReservedPacket_1C = Reserved_1C,
        // 0x1D	Reserved
        [PacketShortForm("Reserved1D")]
        [System.ComponentModel.Description("Reserved1D")]
        [MessageLength(21.75)]
        Reserved_1D = 0x1D,
        [PacketShortForm("Reserved1D")]
        [System.ComponentModel.Description("Reserved1D")]
        [MessageLength(21.75)]
        ReservedPacket_1D = Reserved_1D,
        // 0x1E	Reserved
        [PacketShortForm("Reserved1E")]
        [System.ComponentModel.Description("Reserved1E")]
        [MessageLength(21.75)]
        Reserved_1E = 0x1E,
        [PacketShortForm("Reserved1E")]
        [System.ComponentModel.Description("Reserved1E")]
        [MessageLength(21.75)]
        ReservedPacket_1E = Reserved_1E,
        // 0x1F	Reserved
        [PacketShortForm("Reserved1F")]
        [System.ComponentModel.Description("Reserved1F")]
        [MessageLength(21.75)]
        Reserved_1F = 0x1F,
        [PacketShortForm("Reserved1F")]
        [System.ComponentModel.Description("Reserved1F")]
        [MessageLength(21.75)]
        ReservedPacket_F1 = Reserved_1F,
        [PacketShortForm("Reserved1F")]
        [System.ComponentModel.Description("Reserved1F")]
        [MessageLength(21.75)]
        ReservedPacket_1F = Reserved_1F,
        // 0xE4	Reserved
        [PacketShortForm("Reserved1")]
        [System.ComponentModel.Description("Reserved1")]
        [MessageLength(131.75)]
        Reserved_1 = 0xE4,
        [PacketShortForm("Reserved1")]
        [System.ComponentModel.Description("Reserved1")]
        [MessageLength(131.75)]
        Reserved1 = Reserved_1,
        // 0xE5	Reserved
        [PacketShortForm("Reserved2")]
        [System.ComponentModel.Description("Reserved2")]
        [MessageLength(131.75)]
        Reserved_2 = 0xE5,
        [PacketShortForm("Reserved2")]
        [System.ComponentModel.Description("Reserved2")]
        [MessageLength(131.75)]
        Reserved2 = Reserved_2,
        // 0xE6	Reserved
        [PacketShortForm("Reserved3")]
        [System.ComponentModel.Description("Reserved3")]
        [MessageLength(131.75)]
        Reserved_3 = 0xE6,
        [PacketShortForm("Reserved3")]
        [System.ComponentModel.Description("Reserved3")]
        [MessageLength(131.75)]
        Reserved3 = Reserved_3,
        // 0xE7	Reserved
        [PacketShortForm("Reserved4")]
        [System.ComponentModel.Description("Reserved4")]
        [MessageLength(131.75)]
        Reserved_4 = 0xE7,
        [PacketShortForm("Reserved4")]
        [System.ComponentModel.Description("Reserved4")]
        [MessageLength(131.75)]
        Reserved4 = Reserved_4,
        // 0xE8	Reserved
        [PacketShortForm("Reserved5")]
        [System.ComponentModel.Description("Reserved5")]
        [MessageLength(137.25)]
        Reserved_5 = 0xE8,
        [PacketShortForm("Reserved5")]
        [System.ComponentModel.Description("Reserved5")]
        [MessageLength(137.25)]
        Reserved5 = Reserved_5,
        // 0xE9	Reserved
        [PacketShortForm("Reserved6")]
        [System.ComponentModel.Description("Reserved6")]
        [MessageLength(137.25)]
        Reserved_6 = 0xE9,
        // 0xEA	Reserved
        [PacketShortForm("Reserved7")]
        [System.ComponentModel.Description("Reserved7")]
        [MessageLength(137.25)]
        Reserved_7 = 0xEA,
        // 0xEB	Reserved
        [PacketShortForm("Reserved8")]
        [System.ComponentModel.Description("Reserved8")]
        [MessageLength(137.25)]
        Reserved_8 = 0xEB,
        // 0xFFEC Reserved
        [PacketShortForm("Reserved9")]
        [System.ComponentModel.Description("Reserved9")]
        [MessageLength(104.25)]
        Reserved_9 = 0xFFEC,  // Reserved
        // 0xFFED Reserved
        [PacketShortForm("Reserved10")]
        [System.ComponentModel.Description("Reserved10")]
        [MessageLength(104.25)]
        Reserved_10 = 0xFFED, // Reserved
        // 0xEE Reserved
        [PacketShortForm("Reserved11")]
        [System.ComponentModel.Description("Reserved11")]
        [MessageLength(142.75)]
        Reserved_11 = 0xEE,
        // 0xEF Reserved
        [PacketShortForm("Reserved12")]
        [System.ComponentModel.Description("Reserved12")]
        [MessageLength(142.75)]
        Reserved_12 = 0xEF,
        // 0xF0 Reserved
        [PacketShortForm("Reserved13")]
        [System.ComponentModel.Description("Reserved13")]
        [MessageLength(148.25)]
        Reserved_13 = 0xF0,
        // 0xF1 Reserved
        [PacketShortForm("Reserved14")]
        [System.ComponentModel.Description("Reserved14")]
        [MessageLength(148.25)]
        Reserved_14 = 0xF1,
        // 0xF2 Reserved
        [PacketShortForm("Reserved15")]
        [System.ComponentModel.Description("Reserved15")]
        [MessageLength(148.25)]
        Reserved_15 = 0xF2,


        // Proprietary Packets code
        //0xFF32 PPX Extended Capability
        [PacketShortForm("XCAP")]
        [System.ComponentModel.Description("Power Transmitter Extended Capability")]
        [MessageLength(32.75)]
        Power_Transmitter_Extended_Capability = 0xFF32,
        [PacketShortForm("XCAP")]
        [System.ComponentModel.Description("Power Transmitter Extended Capability")]
        [MessageLength(32.75)]
        PowerTransmitterExtendedCapabilityPacket = Power_Transmitter_Extended_Capability,
        [PacketShortForm("XCAP")]
        [System.ComponentModel.Description("Power Transmitter Extended Capability")]
        [MessageLength(32.75)]
        PowerTransmitterExtendedCapability = Power_Transmitter_Extended_Capability,
        [PacketShortForm("XCAP")]
        [System.ComponentModel.Description("Power Transmitter Extended Capability")]
        [MessageLength(32.75)]
        XCAP = Power_Transmitter_Extended_Capability,
        [PacketShortForm("XCAP")]
        [System.ComponentModel.Description("Power Transmitter Extended Capability")]
        [MessageLength(32.75)]
        Xcap = Power_Transmitter_Extended_Capability,
        [PacketShortForm("XCAP")]
        [System.ComponentModel.Description("Power Transmitter Extended Capability")]
        [MessageLength(32.75)]
        MSG_XCAP = Power_Transmitter_Extended_Capability,
        [PacketShortForm("XCAP")]
        [System.ComponentModel.Description("Power Transmitter Extended Capability")]
        [MessageLength(32.75)]
        XCAPPacket = Power_Transmitter_Extended_Capability,
        [PacketShortForm("XCAP")]
        [System.ComponentModel.Description("Power Transmitter Extended Capability")]
        [MessageLength(32.75)]
        _XCAP = Power_Transmitter_Extended_Capability,
        [PacketShortForm("XCAP")]
        [System.ComponentModel.Description("Power Transmitter Extended Capability")]
        [MessageLength(32.75)]
        xcap = Power_Transmitter_Extended_Capability,
        [PacketShortForm("XCAP")]
        [System.ComponentModel.Description("Power Transmitter Extended Capability")]
        [MessageLength(32.75)]
        Xcap_Pkt = Power_Transmitter_Extended_Capability,
        //0xFF1800 Cloak pkt -CAN RX
        [PacketShortForm("CLOAK")]
        [System.ComponentModel.Description("Cloak")]
        [MessageLength(0)]
        Cloak = 0xFF1800,
        [PacketShortForm("CLOAK")]
        [System.ComponentModel.Description("Cloak")]
        [MessageLength(0)]
        CLOAK = Cloak,
        [PacketShortForm("CLOAK")]
        [System.ComponentModel.Description("Cloak")]
        [MessageLength(0)]
        P_EndPower = Cloak,
        //0xFF1801 PRS Request pkt -CAN RX
        [PacketShortForm("PRS")]
        [System.ComponentModel.Description("Power Role Swap")]
        [MessageLength(0)]
        Power_Role_Swap_Request = 0xFF1801,
        [PacketShortForm("PRS")]
        [System.ComponentModel.Description("Power Role Swap")]
        [MessageLength(0)]
        PowerRoleSwapRequest = Power_Role_Swap_Request,
        //0xFF19 — XCE pkt
        [PacketShortForm("XCE")]
        [System.ComponentModel.Description("Extended Control Error")]
        [MessageLength(21.75)]
        Extended_Control_Error = 0xFF19,
        [PacketShortForm("XCE")]
        [System.ComponentModel.Description("Extended Control Error")]
        [MessageLength(21.75)]
        ExtendedControlError = Extended_Control_Error,
        [PacketShortForm("XCE")]
        [System.ComponentModel.Description("Extended Control Error")]
        [MessageLength(21.75)]
        ExtendedControlErrorPacket = Extended_Control_Error,
        [PacketShortForm("XCE")]
        [System.ComponentModel.Description("Extended Control Error")]
        [MessageLength(21.75)]
        XCE = Extended_Control_Error,
        [PacketShortForm("XCE")]
        [System.ComponentModel.Description("Extended Control Error")]
        [MessageLength(21.75)]
        MSG_XCE = Extended_Control_Error,
        [PacketShortForm("XCE")]
        [System.ComponentModel.Description("Extended Control Error")]
        [MessageLength(21.75)]
        XCEPacketType = Extended_Control_Error,
        //0xFF2800 — GET packet
        [PacketShortForm("GET")]
        [System.ComponentModel.Description("Get Request")]
        [MessageLength(0)]
        Get_Request = 0xFF2800,
        [PacketShortForm("GET")]
        [System.ComponentModel.Description("Get Request")]
        [MessageLength(0)]
        GetRequest = Get_Request,
        [PacketShortForm("GET")]
        [System.ComponentModel.Description("Get Request")]
        [MessageLength(0)]
        Get = Get_Request,
        [PacketShortForm("GET")]
        [System.ComponentModel.Description("Get Request")]
        [MessageLength(0)]
        GET_REQUEST = Get_Request,
        [PacketShortForm("GET")]
        [System.ComponentModel.Description("Get Request")]
        [MessageLength(0)]
        Get_pkt = Get_Request,
        [PacketShortForm("GET")]
        [System.ComponentModel.Description("Get Request")]
        [MessageLength(0)]
        GET = Get_Request,
        [PacketShortForm("GET")]
        [System.ComponentModel.Description("Get Request")]
        [MessageLength(0)]
        Get_Packet = Get_Request,
        [PacketShortForm("GET")]
        [System.ComponentModel.Description("Get Request")]
        [MessageLength(0)]
        GET_REQ = Get_Request,
        [PacketShortForm("GET")]
        [System.ComponentModel.Description("Get Request")]
        [MessageLength(0)]
        GetRequestPacket = Get_Request,
        [PacketShortForm("GET")]
        [System.ComponentModel.Description("Get Request")]
        [MessageLength(0)]
        GetPkt = Get_Request,
        [PacketShortForm("GET")]
        [System.ComponentModel.Description("Get Request")]
        [MessageLength(0)]
        GetReq = Get_Request,
        //0xFF29 — EDS packet
        [PacketShortForm("EDS")]
        [System.ComponentModel.Description("Enabled Data Streams")]
        [MessageLength(0)]
        Enabled_Data_Streams = 0xFF29,
        [PacketShortForm("EDS")]
        [System.ComponentModel.Description("Enabled Data Streams")]
        [MessageLength(0)]
        EDS = Enabled_Data_Streams,
        [PacketShortForm("EDS")]
        [System.ComponentModel.Description("Enabled Data Streams")]
        [MessageLength(0)]
        EDS_Type = Enabled_Data_Streams,
        //0xFF3800 — SDSR
        [PacketShortForm("SDSR")]
        [System.ComponentModel.Description("SDSR")]
        [MessageLength(0)]
        Simultaneous_Data_Stream_Response = 0xFF3800,
        [PacketShortForm("SDSR")]
        [System.ComponentModel.Description("SDSR")]
        [MessageLength(0)]
        SimultaneousDataStreamResponse = Simultaneous_Data_Stream_Response,
        [PacketShortForm("SDSR")]
        [System.ComponentModel.Description("SDSR")]
        [MessageLength(0)]
        SDSR = Simultaneous_Data_Stream_Response,
        [PacketShortForm("SDSR")]
        [System.ComponentModel.Description("SDSR")]
        [MessageLength(0)]
        S_DSR = Simultaneous_Data_Stream_Response,
        [PacketShortForm("SDSR")]
        [System.ComponentModel.Description("SDSR")]
        [MessageLength(0)]
        T_SDSR = Simultaneous_Data_Stream_Response,
        //0xFF38FF — Ping pkt
        [PacketShortForm("PING")]
        [System.ComponentModel.Description("Ping")]
        [MessageLength(0)]
        Ping = 0xFF38FF,
        [PacketShortForm("PING")]
        [System.ComponentModel.Description("Ping")]
        [MessageLength(0)]
        Ping_Packet = Ping,
        [PacketShortForm("PING")]
        [System.ComponentModel.Description("Ping")]
        [MessageLength(0)]
        PING_PACKET = Ping,
        [PacketShortForm("PING")]
        [System.ComponentModel.Description("Ping")]
        [MessageLength(0)]
        PingMsg = Ping,
        [PacketShortForm("PING")]
        [System.ComponentModel.Description("Ping")]
        [MessageLength(0)]
        PING = Ping,
        [PacketShortForm("PING")]
        [System.ComponentModel.Description("Ping")]
        [MessageLength(0)]
        Msg_Ping = Ping,
        [PacketShortForm("PING")]
        [System.ComponentModel.Description("Ping")]
        [MessageLength(0)]
        PingPacket = Ping,
        [PacketShortForm("PING")]
        [System.ComponentModel.Description("Ping")]
        [MessageLength(0)]
        Ping_Pkt = Ping,
        //0xFF4800 — SADC —
        [PacketShortForm("SADC")]
        [System.ComponentModel.Description("SADC")]
        [MessageLength(0)]
        Simultaneous_Auxilory_Data_Control = 0xFF4800,
        [PacketShortForm("SADC")]
        [System.ComponentModel.Description("SADC")]
        [MessageLength(0)]
        SADC = Simultaneous_Auxilory_Data_Control,
        [PacketShortForm("SADC")]
        [System.ComponentModel.Description("SADC")]
        [MessageLength(0)]
        S_ADC = Simultaneous_Auxilory_Data_Control,
        //0xFF5800 — Report pkt
        [PacketShortForm("REPORT")]
        [System.ComponentModel.Description("Report")]
        [MessageLength(0)]
        Report = 0xFF5800,
        [PacketShortForm("REPORT")]
        [System.ComponentModel.Description("Report")]
        [MessageLength(0)]
        ReportPacket = Report,
        [PacketShortForm("REPORT")]
        [System.ComponentModel.Description("Report")]
        [MessageLength(0)]
        REPORT = Report,
        [PacketShortForm("REPORT")]
        [System.ComponentModel.Description("Report")]
        [MessageLength(0)]
        P_Report = Report,
        [PacketShortForm("REPORT")]
        [System.ComponentModel.Description("Report")]
        [MessageLength(0)]
        T_Report = Report,
        //0xFF5F00 — Report_ pkt
        [PacketShortForm("Report_")]
        [System.ComponentModel.Description("Report_")]
        [MessageLength(0)]
        Report_ = 0xFF5F00,
        //0xFF5801 — PLA pkt
        [PacketShortForm("PLA")]
        [System.ComponentModel.Description("Power Loss Accounting")]
        [MessageLength(0)]
        Power_Loss_Accounting = 0xFF5801,
        [PacketShortForm("PLA")]
        [System.ComponentModel.Description("Power Loss Accounting")]
        [MessageLength(0)]
        PowerLossAccounting = Power_Loss_Accounting,
        [PacketShortForm("PLA")]
        [System.ComponentModel.Description("Power Loss Accounting")]
        [MessageLength(0)]
        PLA = Power_Loss_Accounting,
        [PacketShortForm("PLA")]
        [System.ComponentModel.Description("Power Loss Accounting")]
        [MessageLength(0)]
        PLAPacket = Power_Loss_Accounting,
        [PacketShortForm("PLA")]
        [System.ComponentModel.Description("Power Loss Accounting")]
        [MessageLength(0)]
        MSG_PLA = Power_Loss_Accounting,
        [PacketShortForm("PLA")]
        [System.ComponentModel.Description("Power Loss Accounting")]
        [MessageLength(0)]
        P_PLA = Power_Loss_Accounting,
        //0xFF68 — PLA-Extended
        [PacketShortForm("PLAE")]
        [System.ComponentModel.Description("Power Loss Accounting Extended")]
        [MessageLength(0)]
        Power_Loss_Accounting_Extended = 0xFF68,
        [PacketShortForm("PLAE")]
        [System.ComponentModel.Description("Power Loss Accounting Extended")]
        [MessageLength(0)]
        PowerLossAccountingExtended = Power_Loss_Accounting_Extended,
        //0xFF8600 - PLA-parameters Extended
        [PacketShortForm("PLAP")]
        [System.ComponentModel.Description("Power Loss Accounting Parameters Extended")]
        [MessageLength(0)]
        Power_Loss_Accounting_Parameters_Extended = 0xFF8600,
        [PacketShortForm("PLAP")]
        [System.ComponentModel.Description("Power Loss Accounting Parameters Extended")]
        [MessageLength(0)]
        PLAP = Power_Loss_Accounting_Parameters_Extended,
        [PacketShortForm("PLAP")]
        [System.ComponentModel.Description("Power Loss Accounting Parameters Extended")]
        [MessageLength(0)]
        MSG_PLAP = Power_Loss_Accounting_Parameters_Extended,
        //0xFF7800 - PLA-parameters
        [PacketShortForm("PLAP")]
        [System.ComponentModel.Description("Power Loss Accounting Parameters")]
        [MessageLength(0)]
        Power_Loss_Accounting_Parameters = 0xFF7800,
        [PacketShortForm("PLAP")]
        [System.ComponentModel.Description("Power Loss Accounting Parameters")]
        [MessageLength(0)]
        P_PLA_Params = Power_Loss_Accounting_Parameters,
        [PacketShortForm("PLAP")]
        [System.ComponentModel.Description("Power Loss Accounting Parameters")]
        [MessageLength(0)]
        T_PLA_Params = Power_Loss_Accounting_Parameters,
        //0xFF81FE eXtended Identification Pkt (XID)
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(0)]
        MPP_Extended_Identification = 0xFF81FE,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Identification")]
        [MessageLength(0)]
        MPP_ExtendedIdentificationPacketMsgType = MPP_Extended_Identification,
        //0xFF8400 External Power Receiver Capabilities (ECAP)
        [PacketShortForm("ECAP")]
        [System.ComponentModel.Description("Extended Power Receiver Capabilities")]
        [MessageLength(0)]
        Extended_Power_Receiver_Capabilities = 0xFF8400,
        [PacketShortForm("ECAP")]
        [System.ComponentModel.Description("Extended Power Receiver Capabilities")]
        [MessageLength(0)]
        ECAPPacket = Extended_Power_Receiver_Capabilities,
        [PacketShortForm("ECAP")]
        [System.ComponentModel.Description("Extended Power Receiver Capabilities")]
        [MessageLength(0)]
        ECAP = Extended_Power_Receiver_Capabilities,
        //0xFF2600 - Simultaneous Auxiliary Data Transport 1 even
        [PacketShortForm("SADT/1e")]
        [System.ComponentModel.Description("SADT/1e")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_1_even = 0xFF2600,
        [PacketShortForm("SADT/1e")]
        [System.ComponentModel.Description("SADT/1e")]
        [MessageLength(0)]
        SADT1e = Simultaneous_Auxiliary_Data_Transport_1_even,
        // 0xFF2700----Simultaneous Auxiliary Data Transport 1 odd
        [PacketShortForm("SADT/1o")]
        [System.ComponentModel.Description("SADT/1o")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_1_odd = 0xFF2700,
        [PacketShortForm("SADT/1o")]
        [System.ComponentModel.Description("SADT/1o")]
        [MessageLength(0)]
        SADT1o = Simultaneous_Auxiliary_Data_Transport_1_odd,
        // 0xFF3600----Simultaneous Auxiliary Data Transport 2 even
        [PacketShortForm("SADT/2e")]
        [System.ComponentModel.Description("SADT/2e")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_2_even = 0xFF3600,
        [PacketShortForm("SADT/2e")]
        [System.ComponentModel.Description("SADT/2e")]
        [MessageLength(0)]
        SADT2e = Simultaneous_Auxiliary_Data_Transport_2_even,
        // 0xFF3700 - Simultaneous Auxiliary Data Transport 2 odd
        [PacketShortForm("SADT/2o")]
        [System.ComponentModel.Description("SADT/2o")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_2_odd = 0xFF3700,
        [PacketShortForm("SADT/2o")]
        [System.ComponentModel.Description("SADT/2o")]
        [MessageLength(0)]
        SADT2o = Simultaneous_Auxiliary_Data_Transport_2_odd,
        // 0xFF4600----Simultaneous Auxiliary Data Transport 3 even
        [PacketShortForm("SADT/3e")]
        [System.ComponentModel.Description("SADT/3e")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_3_even = 0xFF4600,
        [PacketShortForm("SADT/3e")]
        [System.ComponentModel.Description("SADT/3e")]
        [MessageLength(0)]
        SADT3e = Simultaneous_Auxiliary_Data_Transport_3_even,
        // 0xFF4700--Simultaneous Auxiliary Data Transport 3 odd
        [PacketShortForm("SADT/3o")]
        [System.ComponentModel.Description("SADT/3o")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_3_odd = 0xFF4700,
        [PacketShortForm("SADT/3o")]
        [System.ComponentModel.Description("SADT/3o")]
        [MessageLength(0)]
        SADT3o = Simultaneous_Auxiliary_Data_Transport_3_odd,
        // 0xFF5600 --Simultaneous Auxiliary Data Transport 4 even
        [PacketShortForm("SADT/4e")]
        [System.ComponentModel.Description("SADT/4e")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_4_even = 0xFF5600,
        [PacketShortForm("SADT/4e")]
        [System.ComponentModel.Description("SADT/4e")]
        [MessageLength(0)]
        SADT4e = Simultaneous_Auxiliary_Data_Transport_4_even,
        // 0xFF5700 ---Simultaneous Auxiliary Data Transport 4 odd
        [PacketShortForm("SADT/4o")]
        [System.ComponentModel.Description("SADT/4o")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_4_odd = 0xFF5700,
        [PacketShortForm("SADT/4o")]
        [System.ComponentModel.Description("SADT/4o")]
        [MessageLength(0)]
        SADT4o = Simultaneous_Auxiliary_Data_Transport_4_odd,
        // 0xFF6600 --Simultaneous Auxiliary Data Transport 5 even
        [PacketShortForm("SADT/5e")]
        [System.ComponentModel.Description("SADT/5e")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_5_even = 0xFF6600,
        [PacketShortForm("SADT/5e")]
        [System.ComponentModel.Description("SADT/5e")]
        [MessageLength(0)]
        SADT5e = Simultaneous_Auxiliary_Data_Transport_5_even,
        // 0xFF6700--Simultaneous Auxiliary Data Transport 5 odd
        [PacketShortForm("SADT/5o")]
        [System.ComponentModel.Description("SADT/5o")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_5_odd = 0xFF6700,
        [PacketShortForm("SADT/5o")]
        [System.ComponentModel.Description("SADT/5o")]
        [MessageLength(0)]
        SADT5o = Simultaneous_Auxiliary_Data_Transport_5_odd,
        // 0xFF7600 ---Simultaneous Auxiliary Data Transport 6 even
        [PacketShortForm("SADT/6e")]
        [System.ComponentModel.Description("SADT/6e")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_6_even = 0xFF7600,
        [PacketShortForm("SADT/6e")]
        [System.ComponentModel.Description("SADT/6e")]
        [MessageLength(0)]
        SADT6e = Simultaneous_Auxiliary_Data_Transport_6_even,
        // 0xFF7700 ---Simultaneous Auxiliary Data Transport 6 odd
        [PacketShortForm("SADT/6o")]
        [System.ComponentModel.Description("SADT/6o")]
        [MessageLength(0)]
        Simultaneous_Auxiliary_Data_Transport_6_odd = 0xFF7700,
        [PacketShortForm("SADT/6o")]
        [System.ComponentModel.Description("SADT/6o")]
        [MessageLength(0)]
        SADT6o = Simultaneous_Auxiliary_Data_Transport_6_odd,
        //0xFF1E03- RCS – Regulation Control Status
        [PacketShortForm("RCS")]
        [System.ComponentModel.Description("Regulation Control Status")]
        [MessageLength(0)]
        Regulation_Control_Status = 0xFF1E03,
        [PacketShortForm("RCS")]
        [System.ComponentModel.Description("Regulation Control Status")]
        [MessageLength(0)]
        RCS = Regulation_Control_Status,
        //0xFF1E04 --  VCS – Voltage Control Status
        [PacketShortForm("VCS")]
        [System.ComponentModel.Description("Voltage Control Status")]
        [MessageLength(0)]
        Voltage_Control_Status = 0xFF1E04,
        //0xFF3F00 -- INV – Inverter Voltage PPX
        [PacketShortForm("INV")]
        [System.ComponentModel.Description("Inverter Voltage")]
        [MessageLength(0)]
        Inverter_Voltage = 0xFF3F00,
        [PacketShortForm("INV")]
        [System.ComponentModel.Description("Inverter Voltage")]
        [MessageLength(0)]
        T_InvertorVoltage = Inverter_Voltage,
        //0xFF3F02 -- KEST – Estimated K
        [PacketShortForm("KEST")]
        [System.ComponentModel.Description("Estimated K")]
        [MessageLength(0)]
        Estimated_K = 0xFF3F02,
        [PacketShortForm("KEST")]
        [System.ComponentModel.Description("Estimated K")]
        [MessageLength(0)]
        ESTIMATED_K = Estimated_K,
        //0xFF0100 -- ERR – PTx Error status
        [PacketShortForm("ERR")]
        [System.ComponentModel.Description("PTx Error status")]
        [MessageLength(0)]
        PTx_Error_status = 0xFF0100,
        [PacketShortForm("ERR")]
        [System.ComponentModel.Description("PTx Error status")]
        [MessageLength(0)]
        ERR = PTx_Error_status,
        //0xFF3FFF - Pong Pkt
        [PacketShortForm("Pong")]
        [System.ComponentModel.Description("Pong")]
        [MessageLength(0)]
        Pong = 0xFF3FFF,
        // ---extended identification when adding new pkt will get conflict(
        //0xFF8F00 -- XID -–Extended Power Transmitter Identification
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Power Transmitter Identification")]
        [MessageLength(0)]
        Extended_Power_Transmitter_Identification = 0xFF8F00,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Power Transmitter Identification")]
        [MessageLength(0)]
        ExtendedPowerTransmitter_Identification = Extended_Power_Transmitter_Identification,
        [PacketShortForm("XID")]
        [System.ComponentModel.Description("Extended Power Transmitter Identification")]
        [MessageLength(0)]
        T_EXID = Extended_Power_Transmitter_Identification,
        //0xFF8F10 -- ECAP – Power Transmitter Extended Capabilities
        [PacketShortForm("ECAP")]
        [System.ComponentModel.Description("Power Transmitter Extended Capabilities")]
        [MessageLength(0)]
        Extended_Power_Transmitter_Extended_Capabilities = 0xFF8F10,
        [PacketShortForm("ECAP")]
        [System.ComponentModel.Description("Power Transmitter Extended Capabilities")]
        [MessageLength(0)]
        T_PXCAP = Extended_Power_Transmitter_Extended_Capabilities,
        //0xFF1A - MPPPRx_Prop 1A
        [PacketShortForm("PROP/1a")]
        [System.ComponentModel.Description("MPP PRX Proprietary 1A")]
        [MessageLength(0)]
        MPP_PRx_Prop_1A = 0xFF1A,
        [PacketShortForm("PROP/1a")]
        [System.ComponentModel.Description("MPP PRX Proprietary 1A")]
        [MessageLength(0)]
        Prop_1A = MPP_PRx_Prop_1A,
        //0xFF1B - MPPPRx_Prop 1B
        [PacketShortForm("PROP/1b")]
        [System.ComponentModel.Description("MPP PRX Proprietary 1B")]
        [MessageLength(0)]
        MPP_PRx_Prop_1B = 0xFF1B,
        [PacketShortForm("PROP/1b")]
        [System.ComponentModel.Description("MPP PRX Proprietary 1B")]
        [MessageLength(0)]
        Prop_1B = MPP_PRx_Prop_1B,
        //0xFF2A - MPPPRx_Prop 2A
        [PacketShortForm("PROP/2a")]
        [System.ComponentModel.Description("MPP PRX Proprietary 2A")]
        [MessageLength(0)]
        MPP_PRx_Prop_2A = 0xFF2A,
        //0xFF2B - MPPPRx_Prop 2B
        [PacketShortForm("PROP/2b")]
        [System.ComponentModel.Description("MPP PRX Proprietary 2B")]
        [MessageLength(0)]
        MPP_PRx_Prop_2B = 0xFF2B,
        //0xFF39 - MPPPRx_Prop 39
        [PacketShortForm("PROP/39")]
        [System.ComponentModel.Description("MPP PRX Proprietary 39")]
        [MessageLength(0)]
        MPP_PRx_Prop_39 = 0xFF39,
        //0xFF49 - MPPPRx_Prop 49
        [PacketShortForm("PROP/49")]
        [System.ComponentModel.Description("MPP PRX Proprietary 49")]
        [MessageLength(0)]
        MPP_PRx_Prop_49 = 0xFF49,
        //0xFF59 - MPPPRx_Prop 59
        [PacketShortForm("PROP/59")]
        [System.ComponentModel.Description("MPP PRX Proprietary 59")]
        [MessageLength(0)]
        MPP_PRx_Prop_59 = 0xFF59,
        //0x79 - MPPPRx_Prop 79
        [PacketShortForm("PROP/79")]
        [System.ComponentModel.Description("MPP PRX Proprietary 79")]
        [MessageLength(0)]
        MPP_PRx_Prop_79 = 0x79,
        //0x85 - MPPPRx_Prop 85
        [PacketShortForm("PROP/85")]
        [System.ComponentModel.Description("MPP PRX Proprietary 85")]
        [MessageLength(0)]
        MPP_PRx_Prop_85 = 0x85,

        // These ID are already supported

        [PacketShortForm("MATEDQ-COEFF")]
        [System.ComponentModel.Description("Mated-Q Coefficients")]
        [Header(0xA8)]//MPP_Request
        [MessageLength(0)]
        Mated_Q_Coefficients = 0xFFA8,
        [PacketShortForm("MATEDQ-COEFF")]
        [System.ComponentModel.Description("Mated-Q Coefficients")]
        [Header(0xA8)]
        [MessageLength(0)]
        Mated_Q_Coeff = Mated_Q_Coefficients,
        [PacketShortForm("MATEDQ-COEFF")]
        [System.ComponentModel.Description("Mated-Q Coefficients")]
        [Header(0xA8)]
        [MessageLength(0)]
        MatedQCoefficientsPacket = Mated_Q_Coefficients,
        /// <summary>
        /// Here the Header equals the enum value (0x2C). Keep the two equal if the value changes,
        /// or the header byte and the enum will disagree.
        /// </summary>
        [PacketShortForm("CAL_ENTER")]
        [System.ComponentModel.Description("Enter Calibration")]
        [Header(0x2C)]
        [MessageLength(0)]
        CAL_ENTER = 0x2C,

        /// <summary>
        /// As with CAL_ENTER, the Header and the value are both 0x2D and should be changed
        /// together.
        /// </summary>
        [PacketShortForm("CAL_EXIT")]
        [System.ComponentModel.Description("Exit Calibration")]
        [Header(0x2D)]
        [MessageLength(0)]
        CAL_EXIT = 0x2D,

        // 0x96	Calibration Capture
        [PacketShortForm("CAL_CAPTURE")]
        [System.ComponentModel.Description("Calibration Capture")]
        [Header(0x96)]
        [MessageLength(0)]
        CAL_Capture = 0x96,
        [PacketShortForm("CAL_CAPTURE")]
        [System.ComponentModel.Description("Calibration Capture")]
        [Header(0x96)]
        [MessageLength(0)]
        CAL_CAPTURE = CAL_Capture,

        // 0x23	Specific Reguest Operation
        [PacketShortForm("CAL_OP")]
        [System.ComponentModel.Description("Calibration Operation")]
        [Header(0x23)]
        [MessageLength(0)]
        CAL_OP = 0x23,
        [PacketShortForm("CAL_OP")]
        [System.ComponentModel.Description("Calibration Operation")]
        [Header(0x23)]
        [MessageLength(0)]
        CAL_OPERATION = CAL_OP,

        // 0x88	Power loss accounting 2
        [PacketShortForm("PLA_2")]
        [System.ComponentModel.Description("Power Loss Accounting 2")]
        [Header(0x88)]
        [MessageLength(0)]
        Power_Loss_Accounting_2 = 0x88,
        [PacketShortForm("PLA_2")]
        [System.ComponentModel.Description("Power Loss Accounting 2")]
        [Header(0x88)]
        [MessageLength(0)]
        PLA_2 = Power_Loss_Accounting_2,
        [PacketShortForm("PLA_2")]
        [System.ComponentModel.Description("Power Loss Accounting 2")]
        [Header(0x88)]
        [MessageLength(0)]
        PLA2 = Power_Loss_Accounting_2,
        [PacketShortForm("PLA_2")]
        [System.ComponentModel.Description("Power Loss Accounting 2")]
        [Header(0x88)]
        [MessageLength(0)]
        PLA_2_PACKET = Power_Loss_Accounting_2,

        // 0x90	Power loss accounting parameters 2
        [PacketShortForm("PLAP_2")]
        [System.ComponentModel.Description("Power Loss Accounting parameters 2")]
        [Header(0x90)]
        [MessageLength(0)]
        Power_Loss_Accounting_parameters_2 = 0x90,
        [PacketShortForm("PLAP_2")]
        [System.ComponentModel.Description("Power Loss Accounting parameters 2")]
        [Header(0x90)]
        [MessageLength(0)]
        PLAP_2 = Power_Loss_Accounting_parameters_2,
        [PacketShortForm("PLAP_2")]
        [System.ComponentModel.Description("Power Loss Accounting parameters 2")]
        [Header(0x90)]
        [MessageLength(0)]
        PLAP_Type2 = Power_Loss_Accounting_parameters_2,


        // 0x13 MSR Mode select request
        [PacketShortForm("MSR")]
        [System.ComponentModel.Description("Mode Select Request")]
        [Header(0x13)]
        [MessageLength(0)]
        Mode_Select_Request = 0x13,
        [PacketShortForm("MSR")]
        [System.ComponentModel.Description("Mode Select Request")]
        [Header(0x13)]
        [MessageLength(0)]
        Mode_Select_Req = Mode_Select_Request,
        [PacketShortForm("MSR")]
        [System.ComponentModel.Description("Mode Select Request")]
        [Header(0x13)]
        [MessageLength(0)]
        ModeSelectRequestPacket = Mode_Select_Request,
        [PacketShortForm("MSR")]
        [System.ComponentModel.Description("Mode Select Request")]
        [Header(0x13)]
        [MessageLength(0)]
        ModeSelectRequest = Mode_Select_Request,
        [PacketShortForm("MSR")]
        [System.ComponentModel.Description("Mode Select Request")]
        [Header(0x13)]
        [MessageLength(0)]
        MSR = Mode_Select_Request,


        // 0x50	KEST coefficients
        [PacketShortForm("KEST-COEFF")]
        [System.ComponentModel.Description("KEST Coefficients")]
        [Header(0x50)]
        [MessageLength(0)]
        KEST_Coefficients = 0x50,
        [PacketShortForm("KEST-COEFF")]
        [System.ComponentModel.Description("KEST Coefficients")]
        [Header(0x50)]
        [MessageLength(0)]
        KEST_COEFF = KEST_Coefficients,
        [PacketShortForm("KEST-COEFF")]
        [System.ComponentModel.Description("KEST Coefficients")]
        [Header(0x50)]
        [MessageLength(0)]
        KEST_Coeff = KEST_Coefficients,
        //0xFF1C MPPPTx_Prop 1C
        [PacketShortForm("PROP/1c")]
        [System.ComponentModel.Description("MPP PTx Proprietary 1C")]
        [MessageLength(0)]
        MPP_PTx_Prop_1C = 0xFF1C,
        [PacketShortForm("PROP/1c")]
        [System.ComponentModel.Description("MPP PTx Proprietary 1C")]
        [MessageLength(0)]
        Prop_1C = MPP_PTx_Prop_1C,
        //0xFF1D MPPPTx_Prop 1D
        [PacketShortForm("PROP/1d")]
        [System.ComponentModel.Description("MPP PTx Proprietary 1D")]
        [MessageLength(0)]
        MPP_PTX_Prop_1D = 0xFF1D,
        [PacketShortForm("PROP/1d")]
        [System.ComponentModel.Description("MPP PTx Proprietary 1D")]
        [MessageLength(0)]
        Prop_1D = MPP_PTX_Prop_1D,
        //0xFF2C MPPPTx_Prop 2C
        [PacketShortForm("PROP/2c")]
        [System.ComponentModel.Description("MPP PTx Proprietary 2C")]
        [MessageLength(0)]
        MPP_PTx_Prop_2C = 0xFF2C,
        //0xFF2D MPPPTx_Prop 2D
        [PacketShortForm("PROP/2d")]
        [System.ComponentModel.Description("MPP PTx Proprietary 2D")]
        [MessageLength(0)]
        MPP_PTx_Prop_2D = 0xFF2D,
        //0xFF3E MPPPTx_Prop 3E
        [PacketShortForm("PROP/3e")]
        [System.ComponentModel.Description("MPP PTx Proprietary 3E")]
        [MessageLength(0)]
        MPP_PTx_Prop_3E = 0xFF3E,
        //0xFF4E MPPPTx_Prop 4E
        [PacketShortForm("PROP/4e")]
        [System.ComponentModel.Description("MPP PTx Proprietary 4E")]
        [MessageLength(0)]
        MPP_PTx_Prop_4E = 0xFF4E,
        [PacketShortForm("PROP/4e")]
        [System.ComponentModel.Description("MPP PTx Proprietary 4E")]
        [MessageLength(0)]
        Prop_E4 = MPP_PTx_Prop_4E,
        //0xFF5E MPPPTx_Prop 5E
        [PacketShortForm("PROP/5e")]
        [System.ComponentModel.Description("MPP PTx Proprietary 5E")]
        [MessageLength(0)]
        MPP_PTx_Prop_5E = 0xFF5E,
        [PacketShortForm("PROP/5e")]
        [System.ComponentModel.Description("MPP PTx Proprietary 5E")]
        [MessageLength(0)]
        Prop_E5 = MPP_PTx_Prop_5E,
        //0xFF8E MPPPTx_Prop 8E
        [PacketShortForm("PROP/8e")]
        [System.ComponentModel.Description("MPP PTx Proprietary 8E")]
        [MessageLength(0)]
        MPP_PTx_Prop_8E = 0xFF8E,
        [PacketShortForm("PROP/8e")]
        [System.ComponentModel.Description("MPP PTx Proprietary 8E")]
        [MessageLength(0)]
        Prop_E8 = MPP_PTx_Prop_8E,

        // 0x40	Mated-Q result
        [PacketShortForm("MATEDQ_RES")]
        [System.ComponentModel.Description("Mated-Q Result")]
        [Header(0x40)]// MPP_Response
        [MessageLength(0)]
        Mated_Q_Result = 0xFF40,

        //0x34	Enter Calibration Response
        [PacketShortForm("CAL_ENTER_RSP")]
        [System.ComponentModel.Description("Enter Calibration Response")]
        [Header(0x34)]
        [MessageLength(0)]
        CAL_ENTER_RSP = 0x34,
        [PacketShortForm("CAL_ENTER_RSP")]
        [System.ComponentModel.Description("Enter Calibration Response")]
        [Header(0x34)]
        [MessageLength(0)]
        Cal_Enter_Rsp = CAL_ENTER_RSP,
        [PacketShortForm("CAL_ENTER_RSP")]
        [System.ComponentModel.Description("Enter Calibration Response")]
        [Header(0x34)]
        [MessageLength(0)]
        CalEnterResponse = CAL_ENTER_RSP,

        // 0x14	Calibration Capture Response
        [PacketShortForm("CAL_CAPTURE_RSP")]
        [System.ComponentModel.Description("Calibration Capture Response")]
        [Header(0x14)]
        [MessageLength(0)]
        CAL_Capture_Rsp = 0x14,
        [PacketShortForm("CAL_CAPTURE_RSP")]
        [System.ComponentModel.Description("Calibration Capture Response")]
        [Header(0x14)]
        [MessageLength(0)]
        Cal_Capture_Rsp = CAL_Capture_Rsp,

        // 0x1B	Specific Request Response
        [PacketShortForm("CAL_OP_RSP")]
        [System.ComponentModel.Description("Calibration Operation Response")]
        [Header(0x1B)]
        [MessageLength(0)]
        CAL_Op_Rsp = 0xFFFF1B,
        [PacketShortForm("CAL_OP_RSP")]
        [System.ComponentModel.Description("Calibration Operation Response")]
        [Header(0x1B)]
        [MessageLength(0)]
        Cal_Op_Rsp = CAL_Op_Rsp,
        [PacketShortForm("CAL_OP_RSP")]
        [System.ComponentModel.Description("Calibration Operation Response")]
        [Header(0x1B)]
        [MessageLength(0)]
        CAL_OP_RSP = CAL_Op_Rsp,
        [PacketShortForm("CAL_OP_RSP")]
        [System.ComponentModel.Description("Calibration Operation Response")]
        [Header(0x1B)]
        [MessageLength(0)]
        CAL_OPRSP = CAL_Op_Rsp,

        // 0x43	Calibration capabilities
        [PacketShortForm("CAL_CAP")]
        [System.ComponentModel.Description("Calibration Capabilities")]
        [Header(0x43)]
        [MessageLength(0)]
        CAL_Cap = 0x43,
        [PacketShortForm("CAL_CAP")]
        [System.ComponentModel.Description("Calibration Capabilities")]
        [Header(0x43)]
        [MessageLength(0)]
        Cal_Cap = CAL_Cap,
        [PacketShortForm("CAL_CAP")]
        [System.ComponentModel.Description("Calibration Capabilities")]
        [Header(0x43)]
        [MessageLength(0)]
        CAL_CAP = CAL_Cap,


        // 0x88	Power loss accounting parameters 2
        [PacketShortForm("PLAP_2")]
        [System.ComponentModel.Description("Power Loss Accounting 2 Parameters")]
        [Header(0x88)]
        [MessageLength(0)]
        Power_Loss_Accounting_Parameters_PTx_2 = 0xFF88,

        // 0x23	Mode select status
        [PacketShortForm("MSS")]
        [System.ComponentModel.Description("Mode Select Status")]
        [Header(0x23)]
        [MessageLength(0)]
        Mode_Select_Status = 0xff23,
        [PacketShortForm("MSS")]
        [System.ComponentModel.Description("Mode Select Status")]
        [Header(0x23)]
        [MessageLength(0)]
        MSS = Mode_Select_Status,
        [PacketShortForm("MSS")]
        [System.ComponentModel.Description("Mode Select Status")]
        [Header(0x23)]
        [MessageLength(0)]
        Mode_SelectStatus = Mode_Select_Status,

        // 0x5A	Power mode capabilities
        [PacketShortForm("MODECAP")]
        [System.ComponentModel.Description("Power Mode Capabilities")]
        [Header(0x5a)]
        [MessageLength(0)]
        Power_Mode_Capabilities = 0x5a,
        [PacketShortForm("MODECAP")]
        [System.ComponentModel.Description("Power Mode Capabilities")]
        [Header(0x5a)]
        [MessageLength(0)]
        MODECAP = Power_Mode_Capabilities,
        [PacketShortForm("MODECAP")]
        [System.ComponentModel.Description("Power Mode Capabilities")]
        [Header(0x5a)]
        [MessageLength(0)]
        ModeCAP = Power_Mode_Capabilities,

        // 0x0A	End power transfer request
        [PacketShortForm("EPTR")]
        [System.ComponentModel.Description("End Power Transfer Request")]
        [Header(0x0A)]
        [MessageLength(0)]
        End_Power_Transfer_Request = 0x0A,
        [PacketShortForm("EPTR")]
        [System.ComponentModel.Description("End Power Transfer Request")]
        [Header(0x0A)]
        [MessageLength(0)]
        End_Power_Transfer_Req = End_Power_Transfer_Request,
        [PacketShortForm("EPTR")]
        [System.ComponentModel.Description("End Power Transfer Request")]
        [Header(0x0A)]
        [MessageLength(0)]
        End_Power_Transfer_req = End_Power_Transfer_Request,
        [PacketShortForm("EPTR")]
        [System.ComponentModel.Description("End Power Transfer Request")]
        [Header(0x0A)]
        [MessageLength(0)]
        EPTR = End_Power_Transfer_Request,

        // 0x54	Calibration parameter
        [PacketShortForm("dPCAL_PARAM")]
        [System.ComponentModel.Description("Calibration Parameter")]
        [Header(0x54)]
        [MessageLength(0)]
        DPCAL_Param = 0xFF54,
        [PacketShortForm("dPCAL_PARAM")]
        [System.ComponentModel.Description("Calibration Parameter")]
        [Header(0x54)]
        [MessageLength(0)]
        DPCAL_PARAM = DPCAL_Param,
        [PacketShortForm("dPCAL_PARAM")]
        [System.ComponentModel.Description("Calibration Parameter")]
        [Header(0x54)]
        [MessageLength(0)]
        DPCAL_PARAM_PACKET = DPCAL_Param,
        [PacketShortForm("dPCAL_PARAM")]
        [System.ComponentModel.Description("Calibration Parameter")]
        [Header(0x54)]
        [MessageLength(0)]
        dPCAL_PARAM = DPCAL_Param,

        // 0x61	Gain measurement parameters
        [PacketShortForm("GMP")]
        [System.ComponentModel.Description("Gain Measurement Parameters")]
        [Header(0x61)]
        [MessageLength(0)]
        Gain_Measurement_Parameters = 0x61,

        // 0xA0	Power mode extended capabilities
        [PacketShortForm("MODEXCAP")]
        [System.ComponentModel.Description("Power Mode Extended Capabilities")]
        [Header(0xa0)]
        [MessageLength(0)]
        Power_Mode_Extended_Capabilities = 0xa0,
        [PacketShortForm("MODEXCAP")]
        [System.ComponentModel.Description("Power Mode Extended Capabilities")]
        [Header(0xa0)]
        [MessageLength(0)]
        MODEXCAP = Power_Mode_Extended_Capabilities,
        [PacketShortForm("MODEXCAP")]
        [System.ComponentModel.Description("Power Mode Extended Capabilities")]
        [Header(0xa0)]
        [MessageLength(0)]
        ModeXCAP = Power_Mode_Extended_Capabilities,

        // 0xFF13	Mode selection notification
        [PacketShortForm("MSN")]
        [System.ComponentModel.Description("Mode Selection Notification")]
        [Header(0x13)]
        [MessageLength(0)]
        Mode_Selection_Notification = 0xff13,

        // 0xF000000	ASK Error Packet
        [PacketShortForm("ASK Error")]
        [System.ComponentModel.Description("ASK Error")]
        [MessageLength(0)]
        ASK_Error = 0xF000000,

        // 0xF000001	ASK Payload Error Packet
        [PacketShortForm("ASK Payload Error")]
        [System.ComponentModel.Description("ASK Payload Error")]
        [MessageLength(0)]
        ASK_Payload_Error = 0xF000001,

        // 0xF000002	ASK Transmission Terminated Packet
        [PacketShortForm("ASK Transmission Terminated")]
        [System.ComponentModel.Description("ASK Transmission Terminated")]
        [MessageLength(0)]
        ASK_Transmission_Terminated = 0xF000002,



        //0xF000003 -- QiPrx_ACRMS_curr_volt
        [System.ComponentModel.Description("QiPrx AC RMS Current Voltage")]
        [MessageLength(0)]
        QiPrx_AC_RMS_Current_Voltage = 0xF000003,
        //0xF000004 -- QiPrx_Powerloss_PwrInv
        [System.ComponentModel.Description("QiPrx Power Loss and Inverter Power")]
        [MessageLength(0)]
        QiPrx_PowerLoss_InverterPower = 0xF000004,
        //0xF000005 -- QiPrx_Invcurr_volt
        [System.ComponentModel.Description("QiPrx Inverter Current Voltage")]
        [MessageLength(0)]
        QiPrx_Inverter_Current_Voltage = 0xF000005,
        //0xF000006 -- QiPrx_PFO_InvPwr
        [System.ComponentModel.Description("QiPrx PFO Inverter Power")]
        [MessageLength(0)]
        QiPrx_PFO_InvPwr = 0xF000006,
        //0xF000007 -- Qi_Eye_On_Off
        [System.ComponentModel.Description("Qi Eye On-Off")]
        [MessageLength(0)]
        Qi_Eye_On_Off = 0xF000007,
        //0xF000008 -- QiPrx_Freq_ACRMSCur_RawData
        [System.ComponentModel.Description("QiPrx Freq AC RMS Current Reg Raw Data")]
        [MessageLength(0)]
        QiPrx_Freq_ACRMSCur_RawData = 0xF000008,
        //0xF000009 -- PID 
        [System.ComponentModel.Description("PID")]
        [MessageLength(0)]
        PID = 0xF000009,
        [System.ComponentModel.Description("PID")]
        [MessageLength(0)]
        P_ID = PID,
        //0xF00000A -- PowerLoss_Offset
        [System.ComponentModel.Description("PowerLoss and Offset")]
        [MessageLength(0)]
        PowerLoss_Offset = 0xF00000A,
        [System.ComponentModel.Description("PowerLoss and Offset")]
        [MessageLength(0)]
        Power_Loss_Offset = PowerLoss_Offset,
        // 0xF00000B -- FSK DEPTH
        [System.ComponentModel.Description("FSK Depth")]
        [MessageLength(0)]
        FSK_Depth_Polarity = 0xF00000B,
        // 0xF00000C -- FSK CYCLE
        [System.ComponentModel.Description("FSK Cycle")]
        [MessageLength(0)]
        FSK_Cycle = 0xF00000C,
        // 0xF00000D
        [System.Runtime.Serialization.EnumMember(Value = "N/A")]
        [System.ComponentModel.Description("N/A")]
        [MessageLength(0)]
        NotApplicable = NA,
        [System.Runtime.Serialization.EnumMember(Value = "N/A")]
        [System.ComponentModel.Description("N/A")]
        [MessageLength(0)]
        _NA_ = NA,
        [System.Runtime.Serialization.EnumMember(Value = "N/A")]
        [System.ComponentModel.Description("N/A")]
        [MessageLength(0)]
        N_A = NA,
        [System.Runtime.Serialization.EnumMember(Value = "N/A")]
        [System.ComponentModel.Description("N/A")]
        [MessageLength(0)]
        NA = 0xF00000D
        , FSKDATA = 0xf00000e
        , MPLAPacket = 0xf00000f
        , PowerMeasurement = 0xf000010
        , PowerDemand = 0xf000011
        , PacketTimeStamp = 0xf000012
        , PowerMeasurement1 = 0xf000013
        , MPLATimestamp = 0xf000014
        , OpenLoopMeasurement = 0xf000015
        , VRectRipple = 0xf000016
        , MPLA2Packet = 0xf000017
        , MPLA2 = MPLA2Packet
        , Packettimestamp = 0xf000018
        , Packetendtimestamp = 0xf000019
        , DataBlock_measurement = 0xf00001a
        , Packetendtimestamp2 = 0xf00001b
        , MSG_CSEPCH_RMS = 0xf00001c
        , MSG_PCH_RMS = 0xf00001d
        , MSG_ASK = 0xf00001e
        , ASK = MSG_ASK
        , TestExecutionRequest = 0xf00001f
        , SystemActionRequest = 0xf000020
        , VoutCharactList = 0xf000021
        , NTCTestLogData = 0xf000022
        , TestLogData = 0xf000023
        , ControllerAssert = 0xf000024
        , ErrorMessage = 0xf000025
        , WarningMessage = 0xf000026
        , CaptureTestStateData = 0xf000027
        , EepromReadWriteResponse = 0xf000028
        , TestStartRequest = 0xf000029
        , TestStopRequest = 0xf00002a
        , StartPointBLETC = 0xf00002b
        , StopPointBLETC = 0xf00002c
        , TXCapturePerStep = 0xf00002d
        , TXCapturePerStepNTC = 0xf00002e
        , SocInitiateMeasureWriteStep1 = 0xf00002f
        , WriteStep1Attachcnt = 0xf000030
        , CapturePerTestId = 0xf000031
        , PassivePingTestSummary = 0xf000032
        , Image1Step = 0xf000033
        , SaveChannelLog = 0xf000034
        , NegativeRecoveryStart = 0xf000035
        , ResetCurrentTestEvaluation = 0xf000036
        , ZeroCrossingPeakChecking = 0xf000037
        , StartActiveTestStep = 0xf000038
        , PostConditionsNTC = 0xf000039
        , MsgFromMPP = 0xf00003a
        , GUIButton4EoC = 0xf00003b
        , GUIButton4Iloop = 0xf00003c
        , GUIButton4Lpp = 0xf00003d
        , GUIButton4Li = 0xf00003e
        , CE_Error_Handling = 0xf00003f
        , WriteRTXCorrectedImage = 0xf000040
        , RefreshDRP = 0xf000041
        , ResetRp = 0xf000042
        , attach = 0xf000043
        , Attach = attach
        , ATTACH = attach
        , Detach = 0xf000044
        , detach = Detach
        , Detach_packet = Detach
        , DETACH = Detach
        , DetachPacket = Detach
        , FSK_BMC_ERROR = 0xf000045
        , FSK_SOP_ERROR = 0xf000046
        , FSK_PARITY_ERROR = 0xf000047
        , FSK_EOP_ERROR = 0xf000048
        , FSK_CHECKSUM_ERROR = 0xf000049
        , FSK_BYTEORDER_ERROR = 0xf00004a
        , SysStatus = 0xf00004b
        , TestExeSteps = 0xf00004c
        , E_Load = 0xf00004d
        , SMPS_PSUPY = 0xf00004e
        , QILoopPhaseShift = 0xf00004f
        , UnitOfUnitTracking = 0xf000050
        , Auth = 0xf000051
        , Auth_Pkt = Auth
        , Auth_Msg = Auth
        , FaultCondition = 0xf000052
        , Rectifi_VI_Value = 0xf000053
        , Rectifi_Power = 0xf000054
        , CalibrationStatus = 0xf000055
        , VoltageAdjust = 0xf000056
        , TX_Rx_PowerLoss = 0xf000057
        , TX_Rx_PowerLoss_Packet = TX_Rx_PowerLoss
        , Rx_Tx_PowerLoss_Packet = TX_Rx_PowerLoss
        , IRQ_ILIM = 0xf000058
        , Load_Ramp_Endpacket = 0xf000059
        , StateInfo_FOD = 0xf00005a
        , StateInfo_XCEVIdeal = 0xf00005b
        , StateInfo_ParityInvert = 0xf00005c
        , StateInfo_CloakEnter = 0xf00005d
        , StateInfo_CloakExit = 0xf00005e
        , StateInfo_CheckSumInvert = 0xf00005f
        , StateInfo_FCLK = 0xf000060
        , TestData = 0xf000061
        , OPP_CAP = 0xf000062
        , TX_Analog_Temp = 0xf000063
        , ActualFrequency = 0xf000064
        , ChecksumFlag = 0xf000065
        , InterruptAssertionValue = 0xf000066
        , QscopeTrigger_StatusPAcket = 0xf000067
        , packestCountValueResp = 0xf000068
        , PP_CHARGE_STOP = 0xf000069
        , ReceivedPower0_7 = 0xf00006a
        , Proprietary1 = 0xf00006b
        , ProprietaryPacket1 = Proprietary1
        , Proprietary2 = 0xf00006c
        , ProprietaryPacket2 = Proprietary2
        , Proprietary0 = 0xf00006d
        , ProprietaryPacket0 = Proprietary0
        , CustomProprietary1 = 0xf00006e
        , CustomProprietary0 = 0xf00006f
        , Proprietary_3 = 0xa9
        , Proprietary3 = Proprietary_3
        , ProprietaryPacket3 = Proprietary_3
        , CustomProprietary4 = 0xf000071
        , CustomProprietary3 = 0xf000072
        , CustomProprietary2 = 0xf000073
        , CustomWPID = 0xf000074
        , DataS_request_message_from_Mobile = 0xf000075
        , DataS_request_message_from_Mobile_ACK = 0xf000076
        , Auxillary_Data_Transport_Client = 0xf000077
        , Auxillary_Data_Transport_Client_ACK = 0xf000078
        , Auxillary_Data_Transport_TX = 0xf000079
        , Auxillary_Data_Transport_TX_ACK = 0xf00007a
        , ADT_Server_descriptor = 0xf00007b
        , ADT_Server_descriptor_ACK = 0xf00007c
        , ADT_Request_digests = 0xf00007d
        , ADT_Request_digests_ACK = 0xf00007e
        , ADT_Client_descriptor = 0xf00007f
        , ADT_Client_descriptor_ACK = 0xf000080
        , ADT_Read = 0xf000081
        , ADT_Read_ACK = 0xf000082
        , ADT_Control = 0xf000083
        , ADTResponse = 0xf000084
        , ADT_Response = ADTResponse
        , P_XID = 0xf000085
        , P_SRQ = 0xf000086
        , P_GRQ = 0xf000087
        , P_EDS = 0xf000088
        , P_SDSR = 0xf000089
        , P_Ping = 0xf00008a
        , P_SADC = 0xf00008b
        , P_PLA_E = 0xf00008c
        , P_EXID = 0xf00008d
        , P_PowerReceiver = 0xf00008e
        , P_Aux_Setup_Response_09 = 0xf00008f
        , P_Aux_Setup_Request_09 = 0xf000090
        , P_Aux_Setup_Response_0A = 0xf000091
        , P_Aux_Setup_Request_0A = 0xf000092
        , P_Aux_Setup_Response_0B = 0xf000093
        , P_Aux_Setup_Request_0B = 0xf000094
        , P_Aux_Setup_Response_0C = 0xf000095
        , P_Aux_Setup_Request_0C = 0xf000096
        , P_Aux_Setup_Response_0D = 0xf000097
        , P_Aux_Setup_Request_0D = 0xf000098
        , P_Aux_Setup_Response_0E = 0xf000099
        , P_Aux_Setup_Request_0E = 0xf00009a
        , T_EndPower = 0xf00009b
        , T_RegulationControlStatus = 0xf00009c
        , T_ChargeStatus = 0xf00009d
        , T_GRQ = 0xf00009e
        , T_EDS = 0xf00009f
        , T_KEST = 0xf0000a0
        , T_Pong = 0xf0000a1
        , T_SADC = 0xf0000a2
        , END_POWER = 0xf0000a3
        , EndOfPower = END_POWER
        , EndPower = END_POWER
        , EndPowerPkt = END_POWER
        , End_power = END_POWER
        , EnableDataStreams = 0xf0000a4
        , PowerReceiverCapabilities = 0xf0000a5
        , PTx_RegulationControlStatus = 0xf0000a6
        , PTx_VoltageControlStatus = 0xf0000a7
        , PTx_InvertorVoltage = 0xf0000a8
        , PTx_EstimatedK = 0xf0000a9
        , PTx_Report = 0xf0000aa
        , ExtendedPowerTransmitter_ExtendedCaps = 0xf0000ab
        , PowerLossAccounting_Params = 0xf0000ac
        , EightBitReceivedPower = 0xf0000ad
        , EightbitRectifiedPower = 0xf0000ae
        , ProprietaryOneByte = 0xf0000af
        , ProprietaryByte = 0xf0000b0
        , Proprietary_4 = 0xaa
        , Proprietary4 = Proprietary_4
        , ProprietaryPacket4 = Proprietary_4
        , Proprietary5 = 0xf0000b2
        , PROPRIETARY_5 = Proprietary5
        , ProprietaryPacket5 = Proprietary5
        , PROPRIETARY_TYPE_6 = 0xf0000b3
        , Proprietary6 = PROPRIETARY_TYPE_6
        , ProprietaryPacket6 = PROPRIETARY_TYPE_6
        , DynamicPowerManagement4 = 0xf0000b4
        , DynamicPowerManagement5 = 0xf0000b5
        , DynamicPowerManagement6 = 0xf0000b6
        , DynamicPowerManagement7 = 0xf0000b7
        , WPID73 = 0xf0000b8
        , WPID72 = 0xf0000b9
        , EPPSecondaryPacket = 0xf0000ba
        , PT_Capability_Packet = 0xf0000bb
        , PTCapability = PT_Capability_Packet
        , PTCapabilityMsg = PT_Capability_Packet
        , PTDataNotAvailable = 0xf0000bc
        , PowerTransferIdentification = 0xf0000bd
        , PowerTransferIdentificationPacket = PowerTransferIdentification
        , PT_IDENT = PowerTransferIdentification
        , SquareBraces_Parameter = 0xf0000be
        , PowerControlHoldoffPacket = 0xf0000bf
        , ReceivedPowerEightBits = 0xf0000c0
        , Ascending_Power_Control_Loop = 0xf0000c1
        , Shut_Down_WPT_and_Power_Bank = 0xf0000c2
        , Transporter_ON_and_Battery_Charging = 0xf0000c3
        , Power_Transmitter_In_Control_Mode = 0xf0000c4
        , Transmit_Reactive_Power = 0xf0000c5
        , Termination_of_Power_Transmission = 0xf0000c6
        , Monitoring_of_Power_Receivers_Depended_Power_Usage = 0xf0000c7
        , Transition_to_External_Power_Amplifier = 0xf0000c8
        , Descending_Power_Control_Loop = 0xf0000c9
        , Remove_Power_From_Power_Receivers_For_Discharging = 0xf0000ca
        , Transporter_Off_and_Light_Sleep = 0xf0000cb
        , Slow_CP_Based_FOD_No_Longer_Operable = 0xf0000cc
        , PTx_Receives_Authentication_on_Behalf_of_PRx = 0xf0000cd
        , walletpower_identifier = 0xf0000ce
        , ReceivedPowerFloatingPointBits = 0xf0000cf
        , SysInfo = 0xf0000d0
        , SPPData = 0xf0000d1
        , ALERT = 0xf0000d2
        , Alert = ALERT
        , HallData = 0xf0000d3
        , HALLData = HallData
        , CoilId = 0xf0000d4
        , HallArray = 0xf0000d5
        , TempData = 0xf0000d6
        , Proximity = 0xf0000d7
        , Temperature = 0xf0000d8
        , AdaptiveContext = 0xf0000d9
        , GenericAccessoryData = 0xf0000da
        , AccessoryID = 0xf0000db
        , XClassData = 0xf0000dc
        , AuxiliaryData_1 = 0xf0000dd
        , AuxiliaryData_2 = 0xf0000de
        , AuxiliaryData_3 = 0xf0000df
        , AuxiliaryData_4 = 0xf0000e0
        , AuxiliaryData_5 = 0xf0000e1
        , Auxiliary_Data_Transport_control = 0xf0000e2
        , MfrReserved_1_Min = 0xf0000e3
        , MfrReserved_Max = 0xf0000e4
        , MfrReserved_Min = 0xf0000e5
        , MfrReserved_2_Max = 0xf0000e6
        , MfrReserved_2_Min = 0xf0000e7
        , MfrReserved_1_Max = 0xf0000e8
        , MfrReserved_4_Min = 0xf0000e9
        , MfrReserved_3_Max = 0xf0000ea
        , MfrReserved_3_Min = 0xf0000eb
        , MfrReserved_5_Max = 0xf0000ec
        , MfrReserved_5_Min = 0xf0000ed
        , MfrReserved_4_Max = 0xf0000ee
        , MfrReserved_7_Min = 0xf0000ef
        , MfrReserved_6_Max = 0xf0000f0
        , MfrReserved_6_Min = 0xf0000f1
        , Reserveddata_2 = 0xf0000f2
        , Reserveddata_1 = 0xf0000f3
        , MfrReserved_7_Max = 0xf0000f4
        , Reserveddata = 0xf0000f5
        , Reserveddata_4 = 0xf0000f6
        , Reserveddata_3 = 0xf0000f7
        , XID_Req_08 = 0xf0000f8
        , XID_Req_0F = 0xf0000f9
        , XID_Req_0E = 0xf0000fa
        , XID_Req_0D = 0xf0000fb
        , XID_Req_0C = 0xf0000fc
        , XID_Req_0B = 0xf0000fd
        , XID_Req_0A = 0xf0000fe
        , XID_Req_09 = 0xf0000ff
        , XID_Req_16 = 0xf000100
        , XID_Req_15 = 0xf000101
        , XID_Req_14 = 0xf000102
        , XID_Req_13 = 0xf000103
        , XID_Req_12 = 0xf000104
        , XID_Req_11 = 0xf000105
        , XID_Req_10 = 0xf000106
        , XRP_Res_1F = 0xf000107
        , XRP_Res_1E = 0xf000108
        , XRP_Res_1D = 0xf000109
        , XRP_Res_1C = 0xf00010a
        , XRP_Res_1B = 0xf00010b
        , XRP_Res_1A = 0xf00010c
        , MPPNDevOP_ReportQ2_Offset = 0xf00010d
        , MPPNDevOP_ReportQ2_MP = 0xf00010e
        , MPP_REPORTQ2_OFFSET = 0xf00010f
        , MPP_REPORTQ2_MP = 0xf000110
        , MPP_ReportQ2_Offset_V2 = 0xf000111
        , MPP_ReportQ2_MP_V2 = 0xf000112
        , SetSimultaneousAuxDataTransport1Byte = 0xf000113
        , GetSimultaneousAuxDataTransport1Byte = 0xf000114
        , SetSimultaneousAuxDataTransport2Byte = 0xf000115
        , GetSimultaneousAuxDataTransport2Byte = 0xf000116
        , SetSimultaneousAuxDataTransport3Byte = 0xf000117
        , GetSimultaneousAuxDataTransport3Byte = 0xf000118
        , SetSimultaneousAuxDataTransport4Byte = 0xf000119
        , GetSimultaneousAuxDataTransport4Byte = 0xf00011a
        , SetSimultaneousAuxDataTransport5Byte = 0xf00011b
        , GetSimultaneousAuxDataTransport5Byte = 0xf00011c
        , ADT_1 = 0xf00011d
        , ADTStop_1 = 0xf00011e
        , ADT_2 = 0xf00011f
        , ADTStop_2 = 0xf000120
        , ADT3 = 0xf000121
        , ADT_3 = ADT3
        , ADTStop_3 = 0xf000122
        , ADT_4 = 0xf000123
        , ADTStop_4 = 0xf000124
        , ADT_5 = 0xf000125
        , ADTStop_5 = 0xf000126
        , ADT_6 = 0xf000127
        , ADTStop_6 = 0xf000128
        , ADT_7 = 0xf000129
        , ADTStop_7 = 0xf00012a
        , ADT_11 = 0xf00012b
        , ADTStop_11 = 0xf00012c
        , ADT_15 = 0xf00012d
        , ADTStop_15 = 0xf00012e
        , ADT_19 = 0xf00012f
        , ADTStop_19 = 0xf000130
        , ADT_23 = 0xf000131
        , ADTStop_23 = 0xf000132
        , ADT_27 = 0xf000133
        , ADTStop_27 = 0xf000134
        , FSK_SEND_CMD_Msg = 0xf000135
        , FSK_SEND_RSP_Msg = 0xf000136
        , ASK_SEND_CMD_Msg = 0xf000137
        , ASK_SEND_RSP_Msg = 0xf000138
        , APP_SEND_CMD_Msg = 0xf000139
        , TC_SEND_CMD_Msg = 0xf00013a
        , DCAT_SEND_CMD_Msg = 0xf00013b
        , PIN_SEND_CMD_Msg = 0xf00013c
        , FSK_RX_Response = 0xf00013d
        , FSK_RX_Notification = 0xf00013e
        , ASK_RX_Response = 0xf00013f
        , ASK_RX_Notification = 0xf000140
        , APP_RX_Response = 0xf000141
        , TC_RX_Response = 0xf000142
        , DCAT_RX_Response = 0xf000143
        , PIN_RX_Response = 0xf000144
        , PIN_RX_Notification = 0xf000145
        , HW_RX_Response = 0xf000146
        , SADT_PTx_Short_Msg = 0xf000147
        , SADT_PRx_Short_Msg = 0xf000148
        , SADT_PTx_Medium_Msg = 0xf000149
        , SADT_PRx_Medium_Msg = 0xf00014a
        , SADT_PTx_Long_Msg = 0xf00014b
        , SADT_PRx_Long_Msg = 0xf00014c
        , SADT_PTx_Extended_Msg = 0xf00014d
        , SADT_PRx_Extended_Msg = 0xf00014e
        , SADT_PTx_64_Msg = 0xf00014f
        , SADT_PRx_64_Msg = 0xf000150
        , SADT_PTx_128_Msg = 0xf000151
        , SADT_PRx_128_Msg = 0xf000152
        , GPH0 = 0xf000153
        , XDS = 0xf000154
        , GPH3 = 0xf000155
        , PLAReport1 = 0xf000156
        , XID2 = 0xf000157
        , XID3 = 0xf000158
        , PLAReport0 = 0xf000159
        , HIDControlGoticks = 0xf00015a
        , HIDControlData = 0xf00015b
        , PLAReport2 = 0xf00015c
        , HIDRelativePointer = 0xf00015d
        , HIDKeyboardGoticks = 0xf00015e
        , HIDKeyboardData = 0xf00015f
        , HIDAbsoluteGoticks = 0xf000160
        , HIDAbsolutePointer = 0xf000161
        , HIDRelativeGoticks = 0xf000162
        , ADT = 0x8
        , ADTGoticks = 0xf000164
        , PRxProp2A = 0xf000165
        , PRxProp1B = 0xf000166
        , PRxProp1A = 0xf000167
        , PRxProp49 = 0xf000168
        , PRxProp39 = 0xf000169
        , PRxProp2B = 0xf00016a
        , GPH11 = 0xf00016b
        , PRxProp79 = 0xf00016c
        , PRxProp59 = 0xf00016d
        , CSR = 0x4b
        , IOV = 0xf00016f
        , EKEST = 0xf000170
        , GPH7 = 0xf000171
        , XID4 = 0xf000172
        , XI5 = 0xf000173
        , GPH08 = 0xf000174
        , PROP_HEPP = 0xf000175
        , PROP_EPPGoticks = 0xf000176
        , PROP_EPP = 0xf000177
        , PROP_IPPGoticks = 0xf000178
        , PROP_IPP = 0xf000179
        , PROP_HEPPGoticks = 0xf00017a
        , GPHDepE = 0xf00017b
        , PROP_SPP = 0xf00017c
        , PKT_EPP_TX_EXT_CAPS_PTx = 0xf00017d
        , PKT_SPEC_REQ_PRX = 0xf00017e
        , PKT_EPP_TX_IDENT_PTx = 0xf00017f
        , CAL_Enter_req = 0xf000180
        , CAL_Exit_req = 0xf000181
        , CAL_Capture_req = 0xf000182
        , CAL_Op_req = 0xf000183
        , CAL_OP_REQUEST = CAL_Op_req
        , Auth_Request = 0xf000184
        , AUTH_REQ = Auth_Request
        , Auth_Response = 0xf000185
        , Cooling_req = 0xf000186
        , Cooling_rsp = 0xf000187
        , Unknow_Cooling_req = 0xf000188
        , Unknow_Cooling_rsp = 0xf000189
        , Cloak_MPPTPR = 0xf00018a
        , ExtendedPowerTransmitter_ExtendedCaps_PTx = 0xf00018b
        , PLAP_2_FSK = 0xf00018c
        , Mode_Select_Stat = 0xf00018d
        , Gain_Parameters = 0xf00018e
        , Auth_Request_FSK = 0xf00018f
        , Auth_Response_FSK = 0xf000190
        , Cooling_req_FSK = 0xf000191
        , Cooling_rsp_FSK = 0xf000192
        , Unknow_Cooling_req_FSK = 0xf000193
        , Unknow_Cooling_rsp_FSK = 0xf000194
        , Error_Stat = 0xf000195
        , PRU_MPP_REQUEST_CAL_ENTER = 0xf000196
        , PTx_MPP_REPORT_MPP_DATA = 0xf000197
        , PRx_MPP_MSG_MPP_STATUS = 0xf000198
        , EPTValue = 0xf000199
        , ControlErrorValue = 0xf00019a
        , ChargeStatusValue = 0xf00019b
        , ReceivedPowerPacket = 0xf00019c
        , ReceivedPower = ReceivedPowerPacket
        , Received_Power = ReceivedPowerPacket
        , RECEIVED_POWER = ReceivedPowerPacket
        , Received_Power_Packet = ReceivedPowerPacket
        , ReceivedPwr = ReceivedPowerPacket
        , ReceivedPowerPkt = ReceivedPowerPacket
        , RECEIVED_POWER_PACKET = ReceivedPowerPacket
        , MSG_ReceivedPowerPkt = ReceivedPowerPacket
        , Proprietary_Ox24 = 0xf00019d
        , Proprietary_OX38 = 0xf00019e
        , Proprietary_OX28 = 0xf00019f
        , Proprietary_OX48 = 0xf0001a0
        , WPID55 = 0xf0001a1
        , WPID54 = 0xf0001a2
        , Ext_Identification = 0xf0001a3
        , Ext_ID = Ext_Identification
        , EXT_ID = Ext_Identification
        , ExtIdentification = Ext_Identification
        , EXT_IDENT = Ext_Identification
        , Ext_Identification_Packet = Ext_Identification
        , ReceivedPowerEight = 0xf0001a4
        , RENEGOTIATION__REQUEST = 0xf0001a5
        , RenegotiateRequest = RENEGOTIATION__REQUEST
        , Renegotiation_Request = RENEGOTIATION__REQUEST
        , RenegotiationRequest = RENEGOTIATION__REQUEST
        , RENEG_REQ = RENEGOTIATION__REQUEST
        , ADT_Ox27 = 0xf0001a6
        , ADT_Ox26 = 0xf0001a7
        , ADT_Ox17 = 0xf0001a8
        , Data_Stream_Request = 0xf0001a9
        , ADT_Ox37 = 0xf0001aa
        , ADT_Ox36 = 0xf0001ab
        , ADT_Ox57 = 0xf0001ac
        , ADT_Ox56 = 0xf0001ad
        , ADT_Ox47 = 0xf0001ae
        , ADT_Ox46 = 0xf0001af
        , ADT_Ox77 = 0xf0001b0
        , ADT_Ox76 = 0xf0001b1
        , ADT_Ox67 = 0xf0001b2
        , ADT_Ox66 = 0xf0001b3
        , ADT_OxFD = 0xf0001b4
        , ADT_OxFC = 0xf0001b5
        , ADT_Oxa7 = 0xf0001b6
        , ADT_Oxa6 = 0xf0001b7
        , Reserved_Ox45 = 0xf0001b8
        , Reserved_Ox44 = 0xf0001b9
        , Reserved_Ox35 = 0xf0001ba
        , Reserved_Ox34 = 0xf0001bb
        , Reserved_Ox55 = 0xf0001bc
        , Reserved_Ox54 = 0xf0001bd
        , Reserved_Ox53 = 0xf0001be
        , Reserved_Ox52 = 0xf0001bf
        , Reserved_Ox6F = 0xf0001c0
        , Reserved_Ox6E = 0xf0001c1
        , Reserved_OxFF2D = 0xf0001c2
        , Reserved_OxFF2C = 0xf0001c3
        , Reserved_Ox72 = 0xf0001c4
        , Reserved_0x71 = 0xf0001c5
        , Reserved_Ox70 = 0xf0001c6
        , Reserved_0x1A = 0xf0001c7
        , Reserved_OxAAAA = 0xf0001c8
        , Reserved_0x0B = 0xf0001c9
        , Reserved_0x1B = 0xf0001ca
        , Reserved_0x0A = 0xf0001cb
        , Reserved_0x0F = 0xf0001cc
        , Reserved_0x1F = 0xf0001cd
        , RESPONSE_OPERATING = 0xf0001ce
        , EDSRequestPacket = 0xf0001cf
        , PrimaryLifetimeAlignmentPacket = 0xf0001d0
        , PrimaryLifetimeAlignmentPacket2 = 0xf0001d1
        , Signal = 0xf0001d2
        , SignalPacket = Signal
        , SIGNAL_PACKET = Signal
        , ExtendedCapabilityPacket = 0xf0001d3
        , ExtendedCapability = ExtendedCapabilityPacket
        , ExtendedCapabilityMsg = ExtendedCapabilityPacket
        , PrimaryCellPowerLevelAdvertisementPacket = 0xf0001d4
        , Communication_Frequency = 0xf0001d5
        , Received_PowerA = 0xf0001d6
        , NegotiatePowerTransmission = 0xf0001d7
        , CustomRpPackets = 0xf0001d8
        , Rppingconfiguration = 0xf0001d9
        , MSG_SRQ_POSTNEG_TPR_128kHz = 0xf0001da
        , MSG_SRQ_POSTNEG_TPR_133kHz = 0xf0001db
        , MSG_SRQ_POSTNEG_TPR_140 = 0xf0001dc
        , MSG_BRQ_CrossCheck_TPR = 0xf0001dd
        , MSG_SRQ_TPR_128kHz = 0xf0001de
        , PRU_SYNC_PULSE = 0x95
        , MSG_SRQ_POSTNEG_TPR = 0xf0001e0
        , MSG_SRQ_TPR = 0xf0001e1
        , MSG_TPR_Prop_SRQ = 0xf0001e2
        , EXT = 0xf0001e3
        , GRQRP = 0xf0001e4
        , PTCSO = 0xf0001e5
        , PRE = 0xf0001e6
        , VAL = 0xf0001e7
        , DAT = 0xf0001e8
        , TXID = 0xf0001e9
        , RXID = 0xf0001ea
        , SRQRP = 0xf0001eb
        , PWC = 0xf0001ec
        , RPT = 0xf0001ed
        , RPT_MSG = RPT
        , ALARM = 0xf0001ee
        , CTL = 0xf0001ef
        , USERMESSAGE = 0xf0001f0
        , SSERR = 0xf0001f1
        , PIN = 0xf0001f2
        , CHK = 0xf0001f3
        , HIUVCTRL = 0xf0001f4
        , ILIM = 0xf0001f5
        , ILIMABN = 0xf0001f6
        , PER = 0xf0001f7
        , TSD = 0xf0001f8
        , PPRAV = 0xf0001f9
        , INTCONF = 0xf0001fa
        , REPCONF = 0xf0001fb
        , UsePing = 0xf0001fc
        , UsePing2 = 0xf0001fd
        , CHS_Start = 0xf0001fe
        , CHS_Stop = 0xf0001ff
        , FOD_Start = 0xf000200
        , FOD_Stop = 0xf000201
        , RPT_Start = 0xf000202
        , RPT_Count = 0xf000203
        , RPT_Stop = 0xf000204
        , UseCount = 0xf000205
        , GetConfiguration = 0xf000206
        , Stop = 0xf000207
        , eMsgStop = Stop
        , Idle = 0xf000208
        , AFP_Start = 0xf000209
        , AFP_Count = 0xf00020a
        , AFP_Stop = 0xf00020b
        , Renegotiation_Start = 0xf00020c
        , Renegotiation_Stop = 0xf00020d
        , genralRequest = 0xf00020e
        , RecievedPower = 0xf00020f
        , Recieved_Power = RecievedPower
        , MSGCustMpp_Readcap_PT = 0xf000210
        , MSGCustMpp_Readcap_PI = 0xf000211
        , MSGCustMpp_ReadCap_Req = 0xf000212
        , MSGCustMpp_Get_PLUS = 0xf000213
        , MSGCustMpp_Control_PDL_Read = 0xf000214
        , MSGCustMpp_Control_PDL_Update = 0xf000215
        , MSGCustMpp_Authenticate_1 = 0xf000216
        , MSGCustMpp_Control_ID_PDL_read_req = 0xf000217
        , MSGCustMpp_Auth_Cert_1 = 0xf000218
        , MSGCustMpp_Control_Profile_PDL_read = 0xf000219
        , MSGCustMpp_Req_18 = 0xf00021a
        , MSGCustMpp_SECC_Req_FF = 0xf00021b
        , MSGCustMpp_SECC_Req = 0xf00021c
        , MSGCustMpp_ReadCap_Req_26 = 0xf00021d
        , MSGCustMpp_ReadCap_Req_27 = 0xf00021e
        , MSGCustMpp_ReadCap_Req_36 = 0xf00021f
        , MSGCustMpp_ReadCap_Req_37 = 0xf000220
        , MSGCustMpp_ReadCap_Req_46 = 0xf000221
        , MSGCustMpp_ReadCap_Req_47 = 0xf000222
        , MSGCustMpp_ReadCap_Req_56 = 0xf000223
        , MSGCustMpp_ReadCap_Req_57 = 0xf000224
        , MSGCustMpp_ReadCap_Req_66 = 0xf000225
        , MSGCustMpp_ReadCap_Req_67 = 0xf000226
        , MSGCustMpp_ReadCap_Req_76 = 0xf000227
        , MSGCustMpp_ReadCap_Req_77 = 0xf000228
        , MSGCustMpp_Authenticate_2 = 0xf000229
        , MSGCustMpp_Authenticate_3 = 0xf00022a
        , MSGCustMpp_Auth_Cert_2 = 0xf00022b
        , MSGCustMpp_Auth_Cert_3 = 0xf00022c
        , MSGCustMpp_Random_Gen_1 = 0xf00022d
        , MSGCustMpp_Random_Gen_2 = 0xf00022e
        , MSGCustMpp_Random_Gen_3 = 0xf00022f
        , MSGCustMpp_NewPowerRequest = 0xf000230
        , MSGCustMpp_Control_Profile_PDL_read_value = 0xf000231
        , MSGCustMpp_STA_Req = 0xf000232
        , MessageLibrary_Version = 0xf000233
        , AlignmentAssessment = 0xf000234
        , MSGCustMpp_Power_Mode_Transition = 0xf000235
        , ProprietaryHeader_23 = 0xf000236
        , Wireless_Power_ID_Packets_Part_Two = 0xf000237
        , Wireless_Power_ID_Packets = 0xf000238
        , nn_bit_Proprietary = 0xf000239
        , n48_bit_Proprietary = 0xf00023a
        , n40_bit_Proprietary = 0xf00023b
        , n32_bit_Proprietary = 0xf00023c
        , n24_bit_Proprietary = 0xf00023d
        , n16_bit_Proprietary = 0xf00023e
        , n8_bit_Proprietary = 0xf00023f
        , _48_bit_Proprietary = 0xf000240
        , _40_bit_Proprietary = 0xf000241
        , _32_bit_Proprietary = 0xf000242
        , _24_bit_Proprietary = 0xf000243
        , _16_bit_Proprietary = 0xf000244
        , _8_bit_Proprietary = 0xf000245
        , ADT_17 = 0xf000246
        , ADT_16 = 0xf000247
        , ADT_26 = 0xf000248
        , ADT_37 = 0xf000249
        , ADT_36 = 0xf00024a
        , ADT_47 = 0xf00024b
        , ADT_46 = 0xf00024c
        , ADT_57 = 0xf00024d
        , ADT_56 = 0xf00024e
        , ADT_67 = 0xf00024f
        , ADT_66 = 0xf000250
        , ADT_77 = 0xf000251
        , ADT_76 = 0xf000252
        , Control_Error_vPower = 0xf000253
        , Simultaneous_Auxiliary_Data_Control_Request = 0xf000254
        , Report_Request = 0xf000255
        , Power_Loss_Accounting_AP = 0xf000256
        , QiExtended_Identificationnew = 0xf000257
        , QiExtended_Power_Reciever_Capabilities = 0xf000258
        , Control_Error_vFC = 0xf000259
        , MPP_Proprietary_85 = 0xf00025a
        , MPP_Proprietary_79 = 0xf00025b
        , MPP_Proprietary_1B = 0xf00025c
        , MPP_Proprietary_2A = 0xf00025d
        , MPP_Proprietary_2B = 0xf00025e
        , MPP_Proprietary_39 = 0xf00025f
        , MPP_Proprietary_49 = 0xf000260
        , MPP_Proprietary_59 = 0xf000261
        , MPP_Proprietary_1A = 0xf000262
        , PTx_MatedQCoeff_comms = 0xf000263
        , PTx_PLAP_2 = 0xf000264
        , PTx_PLA_2 = 0xf000265
        , SADT_36 = 0xf000266
        , SADT_26 = 0xf000267
        , SADT_56 = 0xf000268
        , SADT_46 = 0xf000269
        , SADT_76 = 0xf00026a
        , SADT_66 = 0xf00026b
        , SADT_37 = 0xf00026c
        , SADT_27 = 0xf00026d
        , SADT_57 = 0xf00026e
        , SADT_47 = 0xf00026f
        , SADT_77 = 0xf000270
        , SADT_67 = 0xf000271
        , RECEIVED_POWER_8_BIT_VALUE = 0xf000272
        , SEND_REDUCED_RP = 0xf000273
        , RECEIVED_POWER_16_BIT_VALUE = 0xf000274
        , WPT_MAJOR_VERSION = 0xf000275
        , WPT_MINOR_VERSION = 0xf000276
        , CONDITIONAL_ECHO = 0xf000277
        , SET_CONTROL = 0xf000278
        , GET_CONTROL = 0xf000279
        , QUIET_CURRENT = 0xf00027a
        , RQCOIL_OFFSET = 0xf00027b
        , DISCHRG_COUNT = 0xf00027c
        , EXTENDED_SET_CONTROL = 0xf00027d
        , EXTENDED_GET_CONTROL = 0xf00027e
        , ENABLE_PROTECTION = 0xf00027f
        , QUIETIC_OPERATING = 0xf000280
        , OPTIONAL_CONFIG_WPT_1_3_4 = 0xf000281
        , OPTIONAL_CONFIG_WPT_1_5 = 0xf000282
        , PROP_C4 = 0xf000283
        , Prop_C4 = PROP_C4
        , INTERNAL_FAULT = 0xf000284
        , OPTIONAL_CONFIGURATION_1 = 0xf000285
        , OPTIONAL_CONFIGURATION_2 = 0xf000286
        , OPTIONAL_CONFIGURATION_3 = 0xf000287
        , OPTIONAL_CONFIGURATION_4 = 0xf000288
        , BOOTSTRAP_CERTIFICATE = 0xf000289
        , GROUPID = 0xf00028a
        , PLAPX = 0xf00028b
        , MSG_PLAPX = PLAPX
        , NEGOTIATE_CONTROL_ERROR = 0xf00028c
        , WPID_RetrieveResponse = 0xf00028d
        , WPID_StoreCommandResponse = 0xf00028e
        , Proprietary24 = 0xf00028f
        , Proprietary25 = 0xf000290
        , PROPRIETARY_40 = 0xf000291
        , Proprietary40 = PROPRIETARY_40
        , PROPRIETARY_41 = 0xf000292
        , Proprietary41 = PROPRIETARY_41
        , Proprietary56 = 0xf000293
        , Proprietary72 = 0xf000294
        , Proprietary88 = 0xf000295
        , Proprietary104 = 0xf000296
        , Proprietary120 = 0xf000297
        , Proprietary132 = 0xf000298
        , Proprietary164 = 0xf000299
        , Proprietary196 = 0xf00029a
        , Proprietary226 = 0xf00029b
        , RESERVED_228 = 0xb0
        , Reserved228 = RESERVED_228
        , Reserved_228 = RESERVED_228
        , Reserved229 = 0xf00029d
        , Reserved_229 = Reserved229
        , Reserved230 = 0xf00029e
        , Reserved231 = 0xf00029f
        , Reserved232 = 0xf0002a0
        , Reserved26 = 0xf0002a1
        , Reserved27 = 0xf0002a2
        , Reserved28 = 0xf0002a3
        , Reserved29 = 0xf0002a4
        , Reserved30 = 0xf0002a5
        , Reserved31 = 0xf0002a6
        , AuxiliaryDataTransport23 = 0xf0002a7
        , AuxiliaryDataTransport22 = 0xf0002a8
        , AuxiliaryDataTransport39 = 0xf0002a9
        , AuxiliaryDataTransport38 = 0xf0002aa
        , AuxiliaryDataTransport55 = 0xf0002ab
        , AuxiliaryDataTransport54 = 0xf0002ac
        , AuxiliaryDataTransport71 = 0xf0002ad
        , AuxiliaryDataTransport70 = 0xf0002ae
        , AuxiliaryDataTransport87 = 0xf0002af
        , AuxiliaryDataTransport86 = 0xf0002b0
        , AuxiliaryDataTransport103 = 0xf0002b1
        , AuxiliaryDataTransport102 = 0xf0002b2
        , AuxiliaryDataTransport119 = 0xf0002b3
        , AuxiliaryDataTransport118 = 0xf0002b4
        , AuxiliaryDataTransport166 = 0xf0002b5
        , AuxiliaryDataTransport167 = 0xf0002b6
        , AuxiliaryDataTransport252 = 0xf0002b7
        , AuxiliaryDataTransport253 = 0xf0002b8
        , ReceivedPower8 = 0xf0002b9
        , eReceivedPowerPkt8 = ReceivedPower8
        , RECEIVED_POWER_8 = ReceivedPower8
        , Nego1 = 0xf0002ba
        , ReceivedPower24 = 0xf0002bb
        , PowerControlHold = 0xf0002bc
        , ePowerControlHold = PowerControlHold
        , Power_Control_Hold = PowerControlHold
        , Prop_18 = 0xf0002bd
        , Prop_19 = 0xf0002be
        , Prop_28 = 0xf0002bf
        , Prop_29 = 0xf0002c0
        , Prop_38 = 0xf0002c1
        , PROP_48 = 0xf0002c2
        , Prop_48 = PROP_48
        , PROP_58 = 0xf0002c3
        , Prop_58 = PROP_58
        , Prop_68 = 0xf0002c4
        , Prop_78 = 0xf0002c5
        , Prop_84 = 0xf0002c6
        , Prop_A4 = 0xf0002c7
        , Prop_E6 = 0xf0002c8
        , Prop_E7 = 0xf0002c9
        , Prop_1F = 0xf0002ca
        , IdentificationInfo = 0xf0002cb
        , IdentificationInformation = IdentificationInfo
        , PowerControlHoldOffpkt = 0xf0002cc
        , MatedQ25W = 0xf0002cd
        , SIG_STR = 0xf0002ce
        , Sig_str = SIG_STR
        , sig_str = SIG_STR
        , MSG_SIG_STR = SIG_STR
        , SigStr = SIG_STR
        , IDEN = 0xf0002cf
        , GENREQ = 0xf0002d0
        , SPECIFICREQ = 0xf0002d1
        , CTL_error_packet = 0xf0002d2
        , CTL_ERROR = CTL_error_packet
        , CTL_ERR = CTL_error_packet
        , CtlError = CTL_error_packet
        , PT_CAPABILITIES_V1P3 = 0xf0002d3
        , PT_IDENT_V1P3 = 0xf0002d4
        , GCOILRX = 0xf0002d5
        , KESTREADCAPSRESP = 0xf0002d6
        , PT_CAPABILITIES = 0xf0002d7
        , NEGOTIATION_360000kHz = 0xf0002d8
        , PRP = 0xf0002d9
        , Reply = 0xf0002da
        , REPLY = Reply
        , Control_primitive_transmission = 0xf0002db
        , GetM1000 = 0xf0002dc
        , QIMSG_TYPE_DATA_REQ = 0xf0002dd
        , QIMSG_TYPE_CONFIGURE = 0xf0002de
        , QIMSG_TYPE_IDENTIFICATION = 0xf0002df
        , QIMSG_TYPE_XID = 0xf0002e0
        , QIMSG_TYPE_GET_REQ = 0xf0002e1
        , QIMSG_TYPE_SET_REQ = 0xf0002e2
        , QIMSG_TYPE_DATA_RESP = 0xf0002e3
        , QIMSG_TYPE_ALLOW_HP_ACCESS = 0xf0002e4
        , QIMSG_TYPE_XCAP = 0xf0002e5
        , QIMSG_TYPE_PLAPX = 0xf0002e6
        , QIMSG_TYPE_XCE = 0xf0002e7
        , QIMSG_TYPE_Power_Transmitter_Control = 0xf0002e8
        , MsgStart = 0xf0002e9
        , START = MsgStart
        , QI_CFG = 0xf0002ea
        , QI_Config = QI_CFG
        , QI_Identification = 0xf0002eb
        , QI_ID = QI_Identification
        , Qi_ID = QI_Identification
        , qi_msg_ID = QI_Identification
        , QI_IDENTIFICATION = QI_Identification
        , qi_pkt_XID = 0xf0002ec
        , QI_XID = qi_pkt_XID
        , QI_GRQ = 0xf0002ed
        , QI_SRQ = 0xf0002ee
        , QI_ACK = 0xf0002ef
        , QiACK = QI_ACK
        , QiAck = QI_ACK
        , QI_NEG = 0xf0002f0
        , qi_msg_NEGO = QI_NEG
        , QI_RESIDUAL = 0xf0002f1
        , QI_PCH = 0xf0002f2
        , QI_NULL = 0xf0002f3
        , QI_XCAP = 0xf0002f4
        , QI_PLAP = 0xf0002f5
        , QI_XCE = 0xf0002f6
        , QI_PLAX = 0xf0002f7
        , NAK1b = 0xf0002f8
        , DET = 0xf0002f9
        , MSG_DET = DET
        , PLA_Max = 0xf0002fa
        , TEA = 0xf0002fb
        , NCR = 0xf0002fc
        , NCN = 0xf0002fd
        , PLAX = 0xf0002fe
        , TxAveraging = 0xf0002ff
        , PWR_LOAD_ADJUST_3 = 0xf000300
        , MSG_DSSRQ = 0xf000301
        , MSG_PLR = 0xf000302
        , MSG_CMD = 0xf000303
        , CMD = MSG_CMD
        , Load_Change_ = 0xf000304
        , LOAD_CHANGE = Load_Change_
        , LOAD_END = 0x6d
        , Load_end = LOAD_END
        , Load_End = LOAD_END
        , AckNak = 0xf000306
        , SEND_FOD_RESPONSE = 0xf000307
        , GSM_PACKET = 0xf000308
        , SET_CONFIGURATION_PACKET = 0xf000309
        , ALL_QIbinaries_RECEIVED = 0xf00030a
        , SRQ_DETECT_PACKET = 0xf00030b
        , VOUT_REGULATION_ENABLE = 0xf00030c
        , MPP_Ext_ID = 0xf00030d
        , eMPP_ExtIdentificationPacket = MPP_Ext_ID
        , MPP_ExtIdentificationPkt = MPP_Ext_ID
        , Recefs = 0xf00030e
        , EPT_RST = 0xf00030f
        , ept_rst = EPT_RST
        , EPT_rst = EPT_RST
        , MPP_PT_360KHz_SysConfig = 0xf000310
        , PRU_PT_CloakData = 0xf000311
        , PT_115kHz_SS_1 = 0xf000312
        , MPP_PT_DetachInd = 0xf000313
        , ReceivedPowerOrSlowPingPhyInterfaceIndReceived = 0xf000314
        , PT_Power_Control_Error_Packet = 0xf000315
        , MPP_BINARY_360KHZ = 0xf000316
        , MPP_BINARY_PT_EOP = 0xf000317
        , MSGTYPE_QIANY_FROM_RX = 0xf000318
        , MSGTYPE_RXSIGNAL_SRQSENT = 0xf000319
        , MSGTYPE_RXSIGNAL_EOT = 0xf00031a
        , MSGTYPE_QIANY_TO_TX = 0xf00031b
        , MSGTYPE_ADPPROBEDET = 0xf00031c
        , CLOAK_SRQ = 0xf00031d
        , SRQ_DATA = 0xf00031e
        , DATA_SRQ = SRQ_DATA
        , SrqData = SRQ_DATA
        , CLOAK_EPT = 0xf00031f
        , DATA_EPT = 0xf000320
        , BPP_PKT5 = 0xf000321
        , SI_PKT1 = 0xf000322
        , SRQ_COEX_TS_MSG = 0xf000323
        , SRQ_EOP_MSG = 0xf000324
        , PCH_RENEGOTIATE_TOP = 0xf000325
        , PCH_TIMEOUT_TX_CPX_ERROR = 0xf000326
        , MPP_BINARY_660KHZ = 0xf000327
        , MPP_BINARY_SRQ = 0xf000328
        , MPP_BINARY_EOP = 0xf000329
        , MPP_BINARY_SS = 0xf00032a
        , QppMsg = 0xf00032b
        , Autonomous = 0xf00032c
        , QI_REMOVED = 0xf00032d
        , NegoReq = 0xf00032e
        , NEG_REQ = NegoReq
        , Negotiate_Request = NegoReq
        , NEG_REQUEST = NegoReq
        , Negotiation_Request = NegoReq
        , PTMulti_PPTMod = 0xf00032f
        , FreqSweep = 0xf000330
        , Ready = 0xf000331
        , READY = Ready
        , Illegal = 0x62
        , IllegalPacket = Illegal
        , illegal_packet = Illegal
        , Illegal_Packet = Illegal
        , Receive_FS = 0xf000333
        , IllegalPacket1 = 0xf000334
        , IllegalSendFSpackt2 = 0xf000335
        , Q_SIGxxxx = 0xf000336
        , Q_CLOAKxx = 0xf000337
        , Q_UNRECPxx = 0xf000338
        , Q_CLOAKSTOP = 0xf000339
        , Q_MPTxID = 0xf00033a
        , Q_ATNxxxxx = 0xf00033b
        , Q_CLOAKSTART = 0xf00033c
        , MSG_SS_360 = 0xf00033d
        , MSG_SS_TEST_EXT = 0xf00033e
        , MSG_SS_FIRST = 0xf00033f
        , MSG_SS_XCE = 0xf000340
        , XCE_SS = MSG_SS_XCE
        , Qualitative_UFOMessage = 0xf000341
        , Quantitative_UFOMessage = 0xf000342
        , WS_SS_PTMeasurements = 0xf000343
        , BSU_MPP_FMODOUT_Specified = 0xf000344
        , TDMM_LoadTestRend = 0xf000345
        , PTX_SRQ = 0xf000346
        , TPRpropdatanopreamble = 0xf000347
        , QiMatchConfigPassWithByte_1 = 0xf000348
        , QiMatchConfigPass = 0xf000349
        , QiMatchConfigPassWithByte_0 = 0xf00034a
        , Cnum = 0xf00034b
        , ReceivedPower_P1 = 0xf00034c
        , PTX_DecodedMsg6 = 0xf00034d
        , MODMore = 0xf00034e
        , ID_0_MOD_PTx = 0xf00034f
        , ID_0_ADTT_PTx = 0xf000350
        , NEG_PHASE_RES = 0xf000351
        , PT_360KHZ_START = 0xf000352
        , MPPPingInvalid = 0xf000353
        , MPPACKTimingAchr = 0xf000354
        , MPPACKNoParity = 0xf000355
        , MPPPing = 0xf000356
        , OperatingPoint = 0xf000357
        , ExtndSignStrgth = 0xf000358
        , Get_ASKPckt_360KHZ = 0xf000359
        , Load_Ramp_Control_Request = 0xf00035a
        , ASK_Demod_Select = 0xf00035b
        , ENDPT = 0xf00035c
        , ASK_Encode_Select = 0xf00035d
        , EPTS = 0xf00035e
        , CommandPacket = 0xf00035f
        , Command = CommandPacket
        , MSG_COMMAND = CommandPacket
        , xcevIdeal = 0xf000360
        , XIdPkt = 0xf000361
        , XIdentification = XIdPkt
        , Uro = 0xf000362
        , MPP_Cfg = 0xf000363
        , mpp_config = MPP_Cfg
        , MPPConfiguration = MPP_Cfg
        , MPP_ConfigurationPacket = MPP_Cfg
        , IDPACKET = 0xf000364
        , SD = 0xf000365
        , Assertion = 0xf000366
        , ASSERTION = Assertion
        , ASSERTION_MSG = Assertion
        , FC = 0xf000367
        , Digital_Ping = 0xf000368
        , DIGITAL_PING = Digital_Ping
        , DigitalPing = Digital_Ping
        , QI_Extended_Identification = 0xf000369
        , QI_RemovedPowerSignal = 0xf00036a
        , QI_MPP_Indication = 0xf00036b
        , QI_Serial_Number_MPPRestrictedMode = 0xf00036c
        , QI_MPP_ACK = 0xf00036d
        , QI_128K_Ping = 0xf00036e
        , MPP_128K_PCH = 0xf00036f
        , IdentificationErrorPckt = 0xf000370
        , ShutdownPckt = 0xf000371
        , PingPckt = 0xf000372
        , CFG_Mask = 0xf000373
        , OperatingFrequency = 0xf000374
        , Operating_frequency = OperatingFrequency
        , Operating_Frequency = OperatingFrequency
        , MultiPayLoad = 0xf000375
        , DATA = 0xf000376
        , DataPkt = DATA
        , DATA_PACKET = DATA
        , Data_Pkt = DATA
        , Data = DATA
        , MSG_DATA = DATA
        , DataPacket = DATA
        , Data_Packet = DATA
        , DATA_PKT = DATA
        , Ping_AssMsg = 0xf000377
        , CPOP_Mask = 0xf000378
        , SIG_CLD = 0xf000379
        , DYNADOPF_Mask = 0xf00037a
        , PROP = 0xf00037b
        , GCOIL_REQUEST = 0xf00037c
        , MSG_LOADEND = 0xf00037d
        , LOADMODULATION = 0xf00037e
        , END = 0xf00037f
        , MSG__End = END
        , End_of_packet = END
        , Set_Sys_Op_Param = 0xf000380
        , Get_Sys_Op_Param = 0xf000381
        , EloadEnd = 0xf000382
        , Data_TX_Phase = 0xf000383
        , EPP_PRX_VALIDATION_PACKET = 0x4f
        , RENEGOITATION_ST_LOAD_PWR_VP = 0xae
        , TargetLoadPowerModulationMSG = 0xf000386
        , SetTargetLoad = 0xf000387
        , ETSIObjectDetectionStatusMSG = 0xf000388
        , DataReceivedNAK = 0xf000389
        , DataReceivedACK = 0xf00038a
        , ANY_Mask = 0xf00038b
        , PLAFence = 0xf00038c
        , PLAPPN = 0xf00038d
        , PLAPPP = 0xf00038e
        , PRMpingDu = 0xf00038f
        , SSPPHeader = 0xf000390
        , Assersion_MSTXLOADEND = 0xf000391
        , BC_LD_Shutdown = 0xf000392
        , EPT_req_MPP = 0xf000393
        , MsgTyp_ID_PACKET = 0xf000394
        , MsgTyp_XID_PACKET = 0xf000395
        , NFC_PERIOD = 0xf000396
        , MsgTyp_PTx_REQUEST = 0xf000397
        , MSGPWR_TX_ACK = 0xf000398
        , MsgTyp_PT_PACKET = 0xf000399
        , MsgTyp_GET_ID_PACKET = 0xf00039a
        , PowerTransfer360kHzOperatingFrequency = 0xf00039b
        , SpecificRequest_0x20 = 0xf00039c
        , ReprimandCode_0x03 = 0xf00039d
        , ACK_Code_0x02 = 0xf00039e
        , NoResponse_0x01 = 0xf00039f
        , Config_0x05 = 0xf0003a0
        , FodStatus_0x06 = 0xf0003a1
        , EPT_0x09 = 0xf0003a2
        , ControlErr_0x15 = 0xf0003a3
        , ControlErrX_0xFFB4 = 0xf0003a4
        , ControlErrE_0xFF84 = 0xf0003a5
        , Neg_PP_0x50 = 0xf0003a6
        , MPP_PP_0x70 = 0xf0003a7
        , ID_DATA_MPP_0x81 = 0xf0003a8
        , MPP_PTXP_0xFF47 = 0xf0003a9
        , DOCA_WPC_appcode_0xFF41 = 0xf0003aa
        , Power_Profile_Negotiation_0x03 = 0xf0003ab
        , MPP_Capability_0xFF81 = 0xf0003ac
        , UndefinedMessage = 0xf0003ad
        , PTchBasedPings = 0xf0003ae
        , APig = 0xf0003af
        , EPTCdRsn = 0xf0003b0
        , PRoff = 0xf0003b1
        , PTx_0xFF19 = 0xf0003b2
        , PRMan = 0xf0003b3
        , PRMfmt = 0xf0003b4
        , PRMcap = 0xf0003b5
        , PRMaxRtn = 0xf0003b6
        , PRMloss = 0xf0003b7
        , PRMsiss = 0xf0003b8
        , PTidf = 0xf0003b9
        , PFman = 0xf0003ba
        , SsrqenMessage = 0xf0003bb
        , PowerControlRSS = 0xf0003bc
        , AnalogRenegotiation = 0xf0003bd
        , GetResp_XCAP = 0xf0003be
        , Set = 0xf0003bf
        , OptioPowerValueSetAck = 0xf0003c0
        , Get_XIdentification = 0xf0003c1
        , GetResp = 0xf0003c2
        , RespGetType = GetResp
        , SetRespAck = 0xf0003c3
        , ID_32 = 0xf0003c4
        , SRQ_32 = 0xf0003c5
        , AnalogPing_FoD_Identification = 0xf0003c6
        , ExtendedAnalogPing_FoD_Identification = 0xf0003c7
        , ControlByte = 0xf0003c8
        , AckBytePTX = 0xf0003c9
        , AckBitPTX = 0xf0003ca
        , MPPpulseSeq = 0xf0003cb
        , SetResourceQuery = 0xf0003cc
        , MPPfskResponse = 0xf0003cd
        , RECP_Fragment = 0xf0003ce
        , AnalogPing = 0xf0003cf
        , Ping_Analog = AnalogPing
        , AnalogPingPhase = AnalogPing
        , AnalogPingFrequencyMeasurement = 0xf0003d0
        , GetGeneral = 0xf0003d1
        , PRU_Data = 0xf0003d2
        , MPP_NegotiationRequest = 0xf0003d3
        , XIDreq_4583 = 0xf0003d4
        , ExtendedCapabilities = 0xf0003d5
        , Extended_Capabilities = ExtendedCapabilities
        , GENERIC_8BIT_W = 0xf0003d6
        , PLAPX_ADVERTISED_RESTRICTED_PEAK = 0xf0003d7
        , QI_Extd_Identification = 0xf0003d8
        , GET_PLAPX = 0xf0003d9
        , MSG_GET_PLAPX = GET_PLAPX
        , NegotiationEndPacket = 0xf0003da
        , EndNegotiation = NegotiationEndPacket
        , SetRequest = 0xf0003db
        , RESPONSE_ACK = 0xf0003dc
        , ACKResponse = RESPONSE_ACK
        , ACK_RESPONSE_PACKET = RESPONSE_ACK
        , ACK_RESPONSE = RESPONSE_ACK
        , AckResponseMsg = RESPONSE_ACK
        , msg_type_ack_response = RESPONSE_ACK
        , MPP_ACK_FSK = 0xf0003dd
        , MPP_FSK_REQ = 0xf0003de
        , FreqSelect = 0xf0003df
        , PCP_pkt = 0xf0003e0
        , Power_ControlMsgs = 0xf0003e1
        , ID_71 = 0xf0003e2
        , Extended_Identification_1FF01E = 0xf0003e3
        , EPT_1FF301 = 0xf0003e4
        , SET_FreqSel_20 = 0xf0003e5
        , PTx_Response_ACK_18 = 0xf0003e6
        , EPT_02 = 0xf0003e7
        , ECAP_FF01 = 0xf0003e8
        , MSG_EX_IDENTIFICATION = 0xf0003e9
        , MSG_SYSTEM_COMMAND = 0xf0003ea
        , MSG_STATUS_QUERY = 0xf0003eb
        , MSG_REQ_ACK = 0xf0003ec
        , ReqAck = MSG_REQ_ACK
        , AFS = 0xf0003ed
        , FreqAssert = 0xf0003ee
        , Mpp_Demod_FSK_Bits = 0xf0003ef
        , Set_Power = 0xf0003f0
        , eMsgStandardCompliant = 0xf0003f1
        , ePropPacketVersion = 0xf0003f2
        , eMsgShutdownIndicator = 0xf0003f3
        , eMsgStopDigitalPing = 0xf0003f4
        , DigitalPingStop = eMsgStopDigitalPing
        , eMsgLocationIndependentPing = 0xf0003f5
        , ePropPacketRevision = 0xf0003f6
        , PTx_Digital_Ping = 0xf0003f7
        , PTx_DigitalPing = PTx_Digital_Ping
        , CEPD_Temperature_Event = 0xf0003f8
        , PRU_Static = 0xf0003f9
        , PRUStatic = PRU_Static
        , PTx_Analog_Ping = 0xf0003fa
        , Long_Proprietary = 0xf0003fb
        , MSG_ID_ILLEGAL_PKT_38 = 0xf0003fc
        , MSG_ID_SHUTDOWN = 0xf0003fd
        , MSG_ID_POWER_TRANS_DESC = 0xf0003fe
        , MSG_ID_DIGITAL_PING = 0xf0003ff
        , MSG_ID_ILLEGAL_PKT_26 = 0xf000400
        , MSG_ID_PING = 0xf000401
        , MSG_ID_UNILATERAL_ID = 0xf000402
        , Parameter_Reset = 0xf000403
        , XID_PingFreq = 0xf000404
        , Power_Transfer = 0xf000405
        , Power_Transfer_Type = Power_Transfer
        , PowerTransferPacket = Power_Transfer
        , PT = Power_Transfer
        , POWER_TRANSFER = Power_Transfer
        , PowerTransfer = Power_Transfer
        , Power_Transfer_Packet = Power_Transfer
        , SigStrength = 0xf000406
        , Sig_Strength = SigStrength
        , SigStrengthPkt = SigStrength
        , MSG_SIG_STRENGTH = SigStrength
        , CE_ID = 0xf000407
        , SRQFreq_sel_mppRD1_3 = 0xf000408
        , Illegal_Data_Pkt_d72_all_0_mppRD1_3 = 0xf000409
        , Shutdown_0xfe2_mppRD1_3 = 0xf00040a
        , Reping_0xff19_mppRD1_3 = 0xf00040b
        , Re_Ping_Pkt_d26_mppRD1_3 = 0xf00040c
        , Illegal_Data_Pkt_d56_all_0_mppRD1_3 = 0xf00040d
        , Illegal_Data_Pkt_d38_all_0_mppRD1_3 = 0xf00040e
        , SRQ_FREQ_SEL_16 = 0xf00040f
        , IllegalPktX51 = 0xf000410
        , ENDPOWERTRANSFER_4066 = 0xf000411
        , NegoStart_FF19 = 0xf000412
        , REPING_4065 = 0xf000413
        , IllegalPkt_71 = 0xf000414
        , IllegalPkt_81 = 0xf000415
        , Initiate = 0xf000416
        , SRQ_FreqSel = 0xf000417
        , SRQFreqSel = SRQ_FreqSel
        , Fixed_Identification = 0xf000418
        , BC_LD_ReInititate = 0xf000419
        , eMsgPropPMCompliance = 0xf00041a
        , MPP_RESPONSE_TIMEOUT = 0xf00041b
        , Rx_to_Tx_Data = 0xf00041c
        , SPP_COMMUNICATIONS_ERROR = 0xf00041d
        , P_TX_INPUT_POWER = 0xf00041e
        , SPP_COMMUNICATIONS_ERROR_retransmit_requested = 0xf00041f
        , ConfigurationPhaseTX = 0xf000420
        , Tx_configuration = ConfigurationPhaseTX
        , IN_BAND_COMMUNICATION = 0xf000421
        , Renegotiate_Reason = 0xf000422
        , DSID = 0xf000423
        , CPGetReq = 0xf000424
        , CPAck = 0xf000425
        , CPtRPond = 0xf000426
        , CPtBEACONMAX = 0xf000427
        , CPtRPonlegacy = 0xf000428
        , CPtPING = 0xf000429
        , CPLastTxPing = 0xf00042a
        , CPtBEACONMIN = 0xf00042b
        , CPtBEACONMEDIUM = 0xf00042c
        , PROT_MSG_SIMPLE_REQ_FROM_PRIM = 0xf00042d
        , PROT_MSG_SIMPLE_GET_REQ = 0xf00042e
        , PROT_MSG_SIMPLE_GET_RESP = 0xf00042f
        , PROT_MSG_SIMPLE_GET_RESP_BYTE = 0xf000430
        , PROT_MSG_SIMPLE_GET_RESP_WORD = 0xf000431
        , PROT_MSG_SIMPLE_GET_RESP_QWORD = 0xf000432
        , PROT_MSG_PT_MSG_FROM_PRIM = 0xf000433
        , MPP_SPP_TELEM_FOD_CLBR_POWER = 0xf000434
        , MPP_SPP_TELEM_PTX_NEG_MSG = 0xf000435
        , PP_PTX_CPX_MISC_GET_REQ = 0xf000436
        , MPP_SPP_TELEM_PTX_CPX_MSG = 0xf000437
        , MPP_PTX_CLIENT_REQ = 0xf000438
        , MPP_SPP_TELEM_PTX_STATUS_MSG = 0xf000439
        , MPP_SPP_TELEM_PTX_CPX_ADTNL_SGNL_QLTY_FCTRS = 0xf00043a
        , MPP_PowerTransfer = 0xf00043b
        , MPP_POWER_TRANSFER_MSG = MPP_PowerTransfer
        , MPP_Power_Transfer = MPP_PowerTransfer
        , CEV = 0xf00043c
        , LPT = 0xf00043d
        , MPP_ECAP = 0xf00043e
        , MPP_Ecap = MPP_ECAP
        , MPP_XID = 0xf00043f
        , TPR = 0xf000440
        , TPR_ECAP = 0xf000441
        , FSKPattern_0 = 0xf000442
        , MPP_ECAPFSK = 0xf000443
        , Configuration_16 = 0xf000444
        , Identification_1 = 0xf000445
        , ID1 = Identification_1
        , Power_Control_Hold_off_6 = 0xf000446
        , CE_3 = 0xf000447
        , EPT_RST_2 = 0xf000448
        , Replay_d7 = 0xf000449
        , MPP_TX_XCE = 0xf00044a
        , MPP_TX_VRECT_SET = 0xf00044b
        , MPP_TX_END_POWER_TRANSFER = 0xf00044c
        , Xdpkt = 0xf00044d
        , Idpkt_Msg = 0xf00044e
        , Idpkt = Idpkt_Msg
        , XCE4 = 0xf00044f
        , XCE4098 = 0xf000450
        , XCE4160 = 0xf000451
        , ReceivedPowerXC = 0xf000452
        , EnvOpMsgPKT = 0xf000453
        , DPKT_PING_FREQ = 0xf000454
        , XCE_VIDEAL_NOT_MET = 0xf000455
        , STR8095_RS485_ON = 0xf000456
        , EXTENDED_XACT_1 = 0xf000457
        , HDR_POWER_TRANSMITTER_ID = 0xf000458
        , CFPBC = 0xf000459
        , Extended_TPP_Rx_Status = 0xf00045a
        , TPP_Support_Response = 0xf00045b
        , Extended_TPP = 0xf00045c
        , ReceivedPowercontrolLimit = 0xf00045d
        , VRECT_TPR = 0xf00045e
        , Qi_Digital_Ping = 0xf00045f
        , PTX_TPC_Ping = 0xf000460
        , PTX_Load_Modulation = 0xf000461
        , Qi_S_REQ = 0xf000462
        , Qi_Received_Power = 0xf000463
        , Received_Power_OL = 0xf000464
        , ReceivedPowerCloakEn = 0xf000465
        , IdReportProp = 0xf000466
        , CPC = 0xf000467
        , OperatingFreq = 0xf000468
        , PNR = 0xf000469
        , RX_READY = 0xf00046a
        , LI_QX = 0xf00046b
        , POWER_CAP = 0xf00046c
        , MtpMsgCloakRequest = 0xf00046d
        , FW_CloakExit = 0xf00046e
        , TxFSKDone = 0xf00046f
        , MtpMsgControlError = 0xf000470
        , MtpMsgData = 0xf000471
        , MtpMsgCalibrationIBegin = 0xf000472
        , MtpMsgsPBidsInfo = 0xf000473
        , PingFreqPkt = 0xf000474
        , PingFreq = PingFreqPkt
        , PING_FREQ = PingFreqPkt
        , MPP_LDScan = 0xf000475
        , QHidSrqsnegn = 0xf000476
        , PRxAckResponsePkt = 0xf000477
        , QHidErrIinsfpwrCloak = 0xf000478
        , QHidExtndrpt = 0xf000479
        , GetPtxXid = 0xf00047a
        , GetPtxXid_Response = 0xf00047b
        , QHidErrRxnoCloak = 0xf00047c
        , QHidAlgoNull = 0xf00047d
        , BSUT_Power = 0xf00047e
        , ExtendedDataStreamPkt = 0xf00047f
        , xDataSet = 0xf000480
        , S_ADT = 0xf000481
        , S_DS_REQ = 0xf000482
        , XCE_VideLESS_0X21 = 0xf000483
        , CHALLENGE = 0xf000484
        , Challenge = CHALLENGE
        , XCP = 0xf000485
        , XCE_IdealState = 0xf000486
        , CEPP = 0xf000487
        , ABORT = 0xf000488
        , MSG_EPP = 0xf000489
        , EPP = MSG_EPP
        , SDR = 0xf00048a
        , _360K_Communications_Mode_Command = 0xf00048b
        , _353K_MPP_Communications_Mode = 0xf00048c
        , auxiliary_power_needs_off = 0xf00048d
        , XCE_Duty_Cycle = 0xf00048e
        , _9_byte_Authentication_Request_with_CRC16_Hi_res = 0xf00048f
        , _8_octet_SADT_for_device_ID_reporting_uses_this_msg_ID = 0xf000490
        , _8_octet_SADT_for_device_ID_reporting_response = 0xf000491
        , _Control_ACK = 0xf000492
        , _8_octet_SADT_for_Class_0_TX_Power_measurement = 0xf000493
        , _32_octet_SADT_for_System_Configuration = 0xf000494
        , _12_octet_SADT_for_TX_FOD_Calibration = 0xf000495
        , _20_octet_SADT_for_New_Device_Description = 0xf000496
        , PRx_Data_from_S_ADT = 0xf000497
        , _20_byte_SADT_for_Energy_collection_window = 0xf000498
        , CEP = 0xf000499
        , MSG_CEP = CEP
        , MSG_XPP = 0xf00049a
        , XPP = MSG_XPP
        , RRP = 0xf00049b
        , ASSERT_String = 0xf00049c
        , MPPRAMP_FINISHED = 0xf00049d
        , ASSERT_XCE_IDEAL_PASSED = 0xf00049e
        , NAK_PLA = 0xf00049f
        , PLA_NAK = NAK_PLA
        , SPOquery = 0xf0004a0
        , GPP = 0xf0004a1
        , BLE_PACKET = 0xf0004a2
        , ASSERTION_80MS = 0xf0004a3
        , PPP = 0xf0004a4
        , ReceivedPowerHold = 0xf0004a5
        , FodLowPowerLimit = 0xf0004a6
        , Controlled_Stable_reached = 0xf0004a7
        , NegativeAcknowledgement = 0xf0004a8
        , Config_Phase_Acknowledgement = 0xf0004a9
        , ConfigurationAcknowledgement = Config_Phase_Acknowledgement
        , Reneg_Incomplete = 0xf0004aa
        , Reneg_Complete = 0xf0004ab
        , RenegotiationComplete = Reneg_Complete
        , MPP_VOLTAGE_CONTROL_ERROR = 0xf0004ac
        , MPP_Pla = 0xf0004ad
        , MPP_PLA_PACKET = MPP_Pla
        , PLA_MPP = MPP_Pla
        , eMsgControlCommandEnd = 0xf0004ae
        , ASRegulationControl = 0xf0004af
        , EPTPacketIdPower = 0xf0004b0
        , ASTerminationPacket = 0xf0004b1
        , PowerLevelAdvertisement = 0xf0004b2
        , QI_ASSERTION_OBJ = 0xf0004b3
        , QI_MSG_DETACH = 0xf0004b4
        , QI_MSG_PLA = 0xf0004b5
        , XCF_PACKET = 0xf0004b6
        , REPS = 0xf0004b7
        , MAX_POWER = 0xf0004b8
        , GET_OR_RESPONSE = 0xf0004b9
        , VALUE_RESPONSE = 0xf0004ba
        , Config_PktFromMsP_128KHz = 0xf0004bb
        , Configuration_PacketwithError1 = 0xf0004bc
        , MPP = 0xf0004bd
        , MPP_Packet = MPP
        , MSG_ILLFORMED = 0xf0004be
        , ENDPOWERTRANSFERPacket = 0xf0004bf
        , MSG_ENDPOWERTRANSFER = ENDPOWERTRANSFERPacket
        , MSG_POWERCONTROLHOLD = 0xf0004c0
        , PTx_SRQFREQ_Sel = 0xf0004c1
        , PTx_Dig_Ping = 0xf0004c2
        , PTx_Shutdown = 0xf0004c3
        , PTx_Data = 0xf0004c4
        , PTx_Digital_Ping_Response = 0xf0004c5
        , PTx_SRQ_Illegal = 0xf0004c6
        , PRx_ReqCNSUpdate = 0xf0004c7
        , PTx_Illegal_Data = 0xf0004c8
        , SetSignalShutdownCommand = 0xf0004c9
        , OFF_Ping = 0xf0004ca
        , UNSUPPORTED = 0xf0004cb
        , Get_Op_Fq = 0xf0004cc
        , RST = 0xf0004cd
        , Notification_Packet = 0xf0004ce
        , PowerReceiverDataPacket = 0xf0004cf
        , EXTENDED_IDENTIFICATION_CFG = 0xf0004d0
        , Extended_Configuration_ID_Packet = EXTENDED_IDENTIFICATION_CFG
        , Data_Read = 0xf0004d1
        , Data_Write = 0xf0004d2
        , Data_Write_DELAY = 0xf0004d3
        , Data_Read_DELAY = 0xf0004d4
        , Extended_DATA_READ_DELAY = 0xf0004d5
        , BasePowerSignal = 0xf0004d6
        , PingSignal = 0xf0004d7
        , SignalPingMsg = PingSignal
        , ProprietaryConfigurationPacket = 0xf0004d8
        , EndofLoadStepRamping = 0xf0004d9
        , Assert_tCE = 0xf0004da
        , ExtendedCapabilityResponse = 0xf0004db
        , PrimaryLoadAlignReport = 0xf0004dc
        , SpecificCoil = 0xf0004dd
        , FSK_Packet = 0xf0004de
        , eFSK = FSK_Packet
        , tst_mpp = 0xf0004df
        , mpp_eot = 0xf0004e0
        , VRectFixedAssert = 0xf0004e1
        , CEidealAssert = 0xf0004e2
        , st_mpp = 0xf0004e3
        , VendorSpecificXIDPacket = 0xf0004e4
        , MPPSER_0xFE2 = 0xf0004e5
        , MPPSER_0xFE1 = 0xf0004e6
        , MPPSER_0x12C8 = 0xf0004e7
        , SSP_PROP_360KHzPingFreq_PTx = 0xf0004e8
        , ASSERT_CPT_EVENT = 0xf0004e9
        , PROP_IDEAL_XCE_EVENT = 0xf0004ea
        , PROP_RECEIVED_SPEC_PARAMS = 0xf0004eb
        , PROP_RECEIVED_SPEC_PARAMS_ACK = 0xf0004ec
        , SSP_PROP_330KHzPingFreq_PTx = 0xf0004ed
        , ASSERT_APPLY_REMOVE_OFFSET = 0xf0004ee
        , PRC_ERR = 0xf0004ef
        , ATN_RESPONSE_PRC_ERR = 0xf0004f0
        , PowerTransferPhaseControlTransfer = 0xf0004f1
        , DSR_ACK = 0xf0004f2
        , ACK_DSR = DSR_ACK
        , RP_CONTROL_ERROR_PKT = 0xf0004f3
        , RP_XCE_RESPONSE_PACKET = 0xf0004f4
        , eRampEnd = 0xf0004f5
        , eFixedLoad = 0xf0004f6
        , RP_CONFIGURATION_PKT = 0xf0004f7
        , ic = 0xf0004f8
        , Load_ModulationMsg = 0xf0004f9
        , StopPower = 0xf0004fa
        , Power_Transfer_Start = 0xf0004fb
        , PowerTransferStart = Power_Transfer_Start
        , MPP_IDENTIFICATION = 0xf0004fc
        , MPP_IDENT_PKT = MPP_IDENTIFICATION
        , eMPP_IdentificationPacket = MPP_IDENTIFICATION
        , Mpp_ReP1 = 0xf0004fd
        , MPP_Reping = 0xf0004fe
        , MPP_PTX_LOAD_RAMP_END = 0xf0004ff
        , MPP_FWASSERTION_XCEPKT_SENT_IDEAL = 0xf000500
        , MPP_FWASSERTION_OPERATING_FREQ = 0xf000501
        , CE_Assertion = 0xf000502
        , Power_Signal_on = 0xf000503
        , Power_Signal_Off = 0xf000504
        , RPP_LoadRampEnd = 0xf000505
        , MPP_XceIdealAssertion = 0xf000506
        , SRQ_EN = 0xf000507
        , SRQ_en = SRQ_EN
        , RPP_MPP_UROpPeakPeakAssertion = 0xf000508
        , XCE_65305 = 0xf000509
        , RPP_416_mA = 0xf00050a
        , CLE_43751 = 0xf00050b
        , SpecificCommandResponse = 0xf00050c
        , ConfigExtended = 0xf00050d
        , LoadModulationPacket_FSK = 0xf00050e
        , RampMsg = 0xf00050f
        , ExtPackMod_2 = 0xf000510
        , Control = 0xf000511
        , MsgControl = Control
        , control = Control
        , Control_Msg = Control
        , ControlMsg = Control
        , CONTROL = Control
        , MPPPowerLevel = 0xf000512
        , Specific = 0xf000513
        , PTXTestControl = 0xf000514
        , ReNegotiatingPowerContracts = 0xf000515
        , Specific1 = 0xf000516
        , PowerLossAuthentication = 0xf000517
        , BPP_AllCaps = 0xf000518
        , DSR_POLL = 0xf000519
        , DSR_Poll = DSR_POLL
        , DSR_POLL_PKT = DSR_POLL
        , MSG_PRU_ASS__XCE_3000 = 0xf00051a
        , MSG_PRU_ASS__LL_RAMP_COMPLATE = 0xf00051b
        , MSG_IDAC_XCE_PACKET = 0xf00051c
        , BPP_GRL_INTERNAL_OPERATING_POINT = 0xf00051d
        , XPC = 0xf00051e
        , XDC = 0xf00051f
        , PP_FIRST_BYTE_IN_FIXED_LENGTH_PACKETS = 0xf000520
        , HEADERIP = 0xf000521
        , MSG_PRU_ASS__XCE_4100 = 0xf000522
        , CEPMSG = 0xf000523
        , FOP_NORMAL = 0xf000524
        , StartMPPEntryRequest = 0xf000525
        , FrequencyHopRequest = 0xf000526
        , GetResponse = 0xf000527
        , ExtendedControl = 0xf000528
        , CRT = 0xf000529
        , XIDStable = 0xf00052a
        , PP32 = 0xf00052b
        , Duratn = 0xf00052c
        , RP_2 = 0xf00052d
        , RP2 = RP_2
        , RamP = 0xf00052e
        , RamU = 0xf00052f
        , XCE_I = 0xf000530
        , MSG_TARGETVALUE = 0xf000531
        , XIDE = 0xf000532
        , MPHS_End = 0xf000533
        , XCE_v_IDEAL = 0xf000534
        , TestStop = 0xf000535
        , Request_to_renegotiate_the_power_contract = 0xf000536
        , Subscript_MPP_Offset_Values = 0xf000537
        , Execution_Count = 0xf000538
        , ifod = 0xf000539
        , Extended_ifod = 0xf00053a
        , Stable_Power = 0xf00053b
        , vrect_rising_power = 0xf00053c
        , Test_Comm_Mode_0_Major = 0xf00053d
        , vrect = 0xf00053e
        , VRECT = vrect
        , Vrect = vrect
        , COIL_CONDITION = 0xf00053f
        , FOP = 0xf000540
        , ERROR_INVALID_RPP = 0xf000541
        , ERROR_TIMEOUT = 0xf000542
        , ERROR_NOT_SUPPORTED = 0xf000543
        , ERROR_UNKNOWN = 0xf000544
        , ERROR_UNEXPECTED = 0xf000545
        , ERROR_OUT_OF_RANGE = 0xf000546
        , AR = 0xf000547
        , MFGCAPABILITY_RESP = 0xf000548
        , COILHIGHVALUE_RESP = 0xf000549
        , FODTAGOFF_RESP = 0xf00054a
        , COILLOFFSET_RESP = 0xf00054b
        , CROSSCUR_RESP = 0xf00054c
        , COILOWVALUE_RESP = 0xf00054d
        , SPP_RESP_3RDSET = 0xf00054e
        , SPP_RESP = 0xf00054f
        , SPP_RESP_2NDSET = 0xf000550
        , ECHO = 0xf000551
        , NEG_RESP_3RD_SET = 0xf000552
        , NEG_RESP = 0xf000553
        , NEG_RESP_2ND_SET = 0xf000554
        , NEG_RESP_GPPm = 0xf000555
        , NEG_RESP_4TH_SET = 0xf000556
        , XCT = 0xf000557
        , Invalid = 0xf000558
        , MsgInvalidMsg = Invalid
        , INVALID = Invalid
        , InvalidMsg = Invalid
        , InvalidPkt = Invalid
        , CommTestADTs = 0xf000559
        , CommTestADTtp = 0xf00055a
        , ExtTestADTpc = 0xf00055b
        , ExtTestADTc = 0xf00055c
        , CapTestADTs = 0xf00055d
        , CapTestADTp = 0xf00055e
        , RCC_ADT1 = 0xf00055f
        , RCC_ADT30 = 0xf000560
        , OCM_dut_Cooling = 0xf000561
        , OCM_Receiver_Cooling = 0xf000562
        , Generic_Packet1 = 0xf000563
        , Generic_Packet2 = 0xf000564
        , POWER_CONTROL = 0xf000565
        , Power_Control = POWER_CONTROL
        , PowerControlPacket = POWER_CONTROL
        , PowerControl = POWER_CONTROL
        , PowerTransferRequest = 0xf000566
        , PowerCommand = 0xf000567
        , PTXid = 0xf000568
        , XsquiggleXY = 0xf000569
        , XsquiggleX = 0xf00056a
        , QC_128K_MSBP_MSG = 0xf00056b
        , QC_AUTH_MSG_RESPONSE_NACK = 0xf00056c
        , QC_AUTH_MSG_RESPONSE_ACK = 0xf00056d
        , QC_ASSERTION_EXEC_COUNT = 0xf00056e
        , DSR_REQ = 0xf00056f
        , PTX_STATIC = 0xf000570
        , SSA_Ping = 0xf000571
        , WRITE = 0xf000572
        , MPP_GPP_Write = 0xf000573
        , READ = 0xf000574
        , PMC_Write = 0xf000575
        , MPP_Enable = 0xf000576
        , PMC_Write_Register = 0xf000577
        , PMC_Write_Register2 = 0xf000578
        , Assertion_Dploss_Status = 0xf000579
        , ECAP_Load_Power_Parameters_A = 0xf00057a
        , Detach_Event = 0xf00057b
        , Assertion_Volt_Op_Peak_To_Peak = 0xf00057c
        , Assertion_FOP = 0xf00057d
        , Assertion_RxCommErrCount = 0xf00057e
        , VALIDATION_XceIdelTOEntry = 0xf00057f
        , VALIDATION_XceEntry = 0xf000580
        , QI_EXE_COUNT = 0xf000581
        , VALIDATION_txSendData = 0xf000582
        , Empty = 0xf000583
        , EMPTY_PACKET = Empty
        , empty = Empty
        , MsgEmpty = Empty
        , PTX_INVERTER_VOLTAGE = 0xf000584
        , FOD2_RPP_Power = 0xf000585
        , MSG_CLASS_GENERAL_DATA_TYPE = 0xf000586
        , GENERAL_REQUEST_ACK = 0xf000587
        , MPP_LowPow_SRMC_MP = 0xf000588
        , QI_GETMSG = 0xf000589
        , QI_SETGETPRIVMSG_RES = 0xf00058a
        , _128KPT_SEL = 0xf00058b
        , _128KPT_PROP_SEL = 0xf00058c
        , _128KPT_TYPE_A_SEL = 0xf00058d
        , _128KPT_TYPE_B_SEL = 0xf00058e
        , _128KPT_TYPE_C_SEL = 0xf00058f
        , _128KPT_TYPE_D_SEL = 0xf000590
        , _128KPT_TYPE_E_SEL = 0xf000591
        , _128KPT_TYPE_F_SEL = 0xf000592
        , _360KHz_MSG = 0xf000593
        , COMMON_IDENT = 0xf000594
        , COMMON_CONFIG = 0xf000595
        , AC_MEASUREMENT = 0xf000596
        , HOLD_OFF = 0xf000597
        , GP_1 = 0xf000598
        , GP_2 = 0xf000599
        , GP_3 = 0xf00059a
        , COMMON_PROP_61 = 0xf00059b
        , COMMON_PROP_71 = 0xf00059c
        , COMMON_PROP_7A = 0xf00059d
        , _128KPT_SPECIFIC = 0xf00059e
        , IDP = 0xf00059f
        , SIL = 0xf0005a0
        , PNU = 0xf0005a1
        , PLA_1 = 0xf0005a2
        , PRU_STAT = 0xf0005a3
        , Configuration_packet1 = 0xf0005a4
        , ConfigurationPacket1 = Configuration_packet1
        , _CFG_1_ = Configuration_packet1
        , SpecificRequestPacketPower5W = 0xf0005a5
        , SpecificRequestPacketPower15W = 0xf0005a6
        , GeneralRequestPowerTransferCapability = 0xf0005a7
        , SpecificRequestPacketPing = 0xf0005a8
        , MsgType_FODstatus = 0xf0005a9
        , FODstatusPacket = MsgType_FODstatus
        , FSK_Response = 0xf0005aa
        , FSK_RESPONSE = FSK_Response
        , Certificate = 0xf0005ab
        , C_RPP = 0xf0005ac
        , C_Ping = 0xf0005ad
        , Proprietary = 0x9f
        , ProprietaryPacket = Proprietary
        , MSG_PROPRIETARY = Proprietary
        , Power_Receiver_MsgStatus_Packet = 0xf0005af
        , PCHO = 0xf0005b0
        , STOP_ND = 0xf0005b1
        , STOP_SHORT = 0xf0005b2
        , STOP_Large = 0xf0005b3
        , PowerCE = 0xf0005b4
        , RP0CheckForPowerChange = 0xf0005b5
        , M_SSAGMT_OP = 0xf0005b6
        , HP_Packet = 0xf0005b7
        , BaseGSR = 0xf0005b8
        , Base_Reserved_0 = 0xf0005b9
        , M_A4WP_AC_MEASUREMENT_STARTED = 0xf0005ba
        , M_A4WP_DIGITAL_PING_SENT = 0xf0005bb
        , M_SINGLE_SAMPLE_RECTIFIED_VOLTAGE = 0xf0005bc
        , M_A4WP_TRANSMITTER_ID_RECEIVED = 0xf0005bd
        , Eval_Analog_Metrics = 0xf0005be
        , Eval_Ping_Active = 0xf0005bf
        , OscillatorOutputFrequency = 0xf0005c0
        , Eval_Ping_Digital = 0xf0005c1
        , StartTransmitting_7 = 0xf0005c2
        , DigitalPing_65 = 0xf0005c3
        , ReceivedPowerPkt_1 = 0xf0005c4
        , ReceivedSignalStrengthPkt_66 = 0xf0005c5
        , EnableDigitalPingPacket = 0xf0005c6
        , RemoveDigitalPingPacket = 0xf0005c7
        , Frequency = 0xf0005c8
        , CommandSSE = 0xf0005c9
        , ComBlock = 0xf0005ca
        , ProprietaryPacketpingterm1Ext = 0xf0005cb
        , ProprietaryPacket28 = 0xf0005cc
        , ProprietaryPacketpingterm2Ext = 0xf0005cd
        , EOT = 0xf0005ce
        , srd = 0xf0005cf
        , Prop0x18 = 0x9b
        , PROP_0x18 = Prop0x18
        , _11Bit_Preamble = 0xf0005d1
        , ChargeStatusScopeSensitiveData = 0xf0005d2
        , _80Bit_Proprietary6_Packet = 0xf0005d3
        , _64Bit_Proprietary5_Packet = 0xf0005d4
        , _48Bit_Proprietary4_Packet = 0xf0005d5
        , _32Bit_Proprietary3_Packet = 0xf0005d6
        , _16Bit_Proprietary2_Packet = 0xf0005d7
        , _8Bit_Proprietary1_Packet = 0xf0005d8
        , RectificationPacket = 0xf0005d9
        , ProprietaryPacketUCD = 0xf0005da
        , ProprietaryPacketiDt = 0xf0005db
        , _FF0 = 0xf0005dc
        , _FF1 = 0xf0005dd
        , Ping_State = 0xf0005de
        , CROSSED_THE_LINE_PING = 0xf0005df
        , SIGNAL_STRENGH = 0xf0005e0
        , CHARGE_HOLD = 0xf0005e1
        , SSHeader = 0xf0005e2
        , IdentificationHeader = 0xf0005e3
        , IDHeader = IdentificationHeader
        , Configuration_0H = 0xf0005e4
        , ControlHeader = 0xf0005e5
        , ACSignalEnd = 0xf0005e6
        , Grp_0xFF30 = 0xf0005e7
        , Grp_0xFF31 = 0xf0005e8
        , Grp_0xFF00 = 0xf0005e9
        , Grp_0xAAE7 = 0xf0005ea
        , Grp_0xAAE8 = 0xf0005eb
        , Grp_0xAAE9 = 0xf0005ec
        , Grp_0x07 = 0xf0005ed
        , Grp_0x20 = 0xf0005ee
        , Grp_0x22 = 0xf0005ef
        , PCTMessage = 0xf0005f0
        , Grp_0x0FE2 = 0xf0005f1
        , ASK_SERIES = 0xf0005f2
        , FSK_SERIES = 0xf0005f3
        , WPID_4_mA = 0xf0005f4
        , WPID_100_mA = 0xf0005f5
        , WPID_SET_BRIDGE_HALF = 0xf0005f6
        , WPID_10_mA = 0xf0005f7
        , WPID_SET_BRIDGE_FULL = 0xf0005f8
        , RMMessage = 0xf0005f9
        , Configuration_Query = 0xf0005fa
        , ndefWPID = 0xf0005fb
        , ssdWPID = 0xf0005fc
        , Mutual_Detection = 0xf0005fd
        , BstPowerSignal = 0xf0005fe
        , ConfigHeader = 0xf0005ff
        , RPHeader = 0xf000600
        , BstStatus = 0xf000601
        , Vendor_Specific24 = 0xf000602
        , Vendor_Specific25 = 0xf000603
        , Vendor_Specific40 = 0xf000604
        , Vendor_Specific41 = 0xf000605
        , Vendor_Specific56 = 0xf000606
        , Vendor_Specific72 = 0xf000607
        , Vendor_Specific88 = 0xf000608
        , Vendor_Specific104 = 0xf000609
        , Vendor_Specific120 = 0xf00060a
        , Vendor_Specific132 = 0xf00060b
        , Vendor_Specific164 = 0xf00060c
        , Vendor_Specific196 = 0xf00060d
        , Vendor_Specific226 = 0xf00060e
        , ProprietaryHeader = 0xf00060f
        , EPP_16 = 0xf000610
        , ACK_OR_ATN_MSG = 0xf000611
        , ConfigurationMessageHeader = 0xf000612
        , SignalStrengthMessageHeader = 0xf000613
        , HostDigitalPingMsg = 0xf000614
        , HostDetachMsg = 0xf000615
        , ControlErrorMessageHeader = 0xf000616
        , MSG_RECEIVED_POWER_EPP_ALT = 0xf000617
        , MSG_RECEIVED_POWER_EPP = 0xf000618
        , MSG_RECEIVED_POWER_8BIT_ALT = 0xf000619
        , SignalStrenghth = 0xf00061a
        , PropertyResponse = 0xf00061b
        , BiState = 0xf00061c
        , RTC = 0xf00061d
        , PowerBuffer = 0xf00061e
        , SuccessCounts = 0xf00061f
        , SIGNAL_STRENTH_PACKET = 0xf000620
        , SignalStrenth = SIGNAL_STRENTH_PACKET
        , TPR_WAKE_ACK_PACKET = 0xf000621
        , TPR_CAPABILITY_CONFIRMATION_PACKET = 0xf000622
        , CONFIGURATION_WINDOW_MSG = 0xf000623
        , TPR_EPT_POWER_LOSS = 0xf000624
        , CTRERR = 0xf000625
        , SGNSTR = 0xf000626
        , EXTID = 0xf000627
        , LST = 0xf000628
        , CFPCXR = 0xf000629
        , RCPCRQ = 0xf00062a
        , RCPC = 0xf00062b
        , Control_Error_3 = 0xf00062c
        , EnHanceLongEPP = 0xf00062d
        , PropriertaryEndpower = 0xf00062e
        , Long = 0xf00062f
        , EPP4_ExtendedID = 0xf000630
        , SIG_STRENGTH_1 = 0xf000631
        , PROP_CFG_81 = 0xf000632
        , PROP_ID_113 = 0xf000633
        , END_POW_TRANSFER_2 = 0xf000634
        , PROP_DETECTED = 0xf000635
        , RENEG_9 = 0xf000636
        , Specific_Request_10705 = 0xf000637
        , DATA_3 = 0xf000638
        , RECEIVED_POWER_49 = 0xf000639
        , PROP_CfgLoad_36 = 0xf00063a
        , CC = 0xf00063b
        , CcMsg = CC
        , NegPowerPacket = 0xf00063c
        , CCwithRect = 0xf00063d
        , Ctrl = 0xf00063e
        , UnDefinedAssersion = 0xf00063f
        , BasicControl = 0xf000640
        , Extended = 0xf000641
        , Eload_Assertion = 0xf000642
        , SourceMsg = 0xf000643
        , GetXID = 0xf000644
        , GetXid = GetXID
        , SetCap = 0xf000645
        , QiSimpTxData = 0xf000646
        , QI_CONTROL_ERROR = 0xf000647
        , QI_Control_Error = QI_CONTROL_ERROR
        , QI_PropRect_Power = 0xf000648
        , PROP_PE_DENSFREQPOWER = 0xf000649
        , ASSERTION_ADD = 0xf00064a
        , QMN_EPT_SYSTEM_ERROR = 0xf00064b
        , Fault = 0xf00064c
        , QI_EPT = 0xf00064d
        , rx24 = 0xf00064e
        , COMMUNICATION = 0xf00064f
        , Communication = COMMUNICATION
        , CHARGE_CONTROL = 0xf000650
        , TIMEDOUT = 0xf000651
        , ESTABLISH_COMM = 0xf000652
        , Transmitter = 0xf000653
        , ReceivedPowerTransferPhaseBeginningLoadTransitionStepResponse = 0xf000654
        , IdCfgPacket = 0xf000655
        , ConfigurationIdentificationPkt = IdCfgPacket
        , IdentAndConfig = IdCfgPacket
        , Configuration_Pkt_Id = IdCfgPacket
        , PTx_PROT_ERROR_RX = 0xf000656
        , qiMsg = 0xf000657
        , QiMsg = qiMsg
        , msg_Qi = qiMsg
        , QiPacket = qiMsg
        , iReceive = 0xf000658
        , EloadChange = 0xf000659
        , Adapt = 0xf00065a
        , TxInfoPkt = 0xf00065b
        , TxInfoMsg = TxInfoPkt
        , RxFODMsg = 0xf00065c
        , EXT_BSUT_FOD_REPORT_0x4E = 0xf00065d
        , MsgType_PowerTransmitterStatus = 0xf00065e
        , AssertMsg = 0xf00065f
        , Assert = AssertMsg
        , RxHi = 0xf000660
        , TxQIPhaseControl = 0xf000661
        , IDLE_Status = 0xf000662
        , PowerLoadStepStatus = 0xf000663
        , TX_CL_SET_EPP_DIG_PING = 0xf000664
        , QiCTrl = 0xf000665
        , EPT_FOD = 0xf000666
        , EPT_Fod = EPT_FOD
        , END_POWER_TRANFER = 0xf000667
        , USER_MSG = 0xf000668
        , ELOAD_RESULT = 0xf000669
        , BPP_EPP_POWER_SIGNAL = 0xf00066a
        , SIG_STRNGTH = 0xf00066b
        , SigStrngthPkt = SIG_STRNGTH
        , RemoveConn = 0xf00066c
        , KeepAlive = 0xf00066d
        , TPR_ACP9_FOD_Status = 0xf00066e
        , PowerTransmission_END_POWER_TRANSFER_ERR_FOD = 0xf00066f
        , TestResponse_ACK_SIGNAL_STRENGTH = 0xf000670
        , foreignobjectstatuspacket = 0xf000671
        , ctrlerror_nak = 0xf000672
        , receivedpowerpacket = 0xf000673
        , rpp = 0xf000674
        , RP2_8PP = 0xf000675
        , BSUT = 0xf000676
        , Bsut = BSUT
        , TPRDataPacket4 = 0xf000677
        , TPRDataPacket3 = 0xf000678
        , EDpReceived = 0xf000679
        , COMM_RP = 0xf00067a
        , PTx_PID = 0xf00067b
        , PTx_PPM = 0xf00067c
        , ENTER_END_PWR_TRANSFER = 0xf00067d
        , POWER_TERMINATION = 0xf00067e
        , OtherMsgs = 0xf00067f
        , PropDefinedPkt = 0xf000680
        , ACKPkt2 = 0xf000681
        , ACK_2 = ACKPkt2
        , NAKPkt2 = 0xf000682
        , NAK_2 = NAKPkt2
        , V_1_3_PropDefinedPkt2 = 0xf000683
        , COM_1 = 0xf000684
        , COM_FWAssertSts = 0xf000685
        , COM_3 = 0xf000686
        , MOC_4 = 0xf000687
        , PTasComDetect = 0xf000688
        , ADT_7_ODD = 0x2f
        , ADT_Odd_7 = ADT_7_ODD
        , ADT_7_EVEN = 0x2e
        , ADT_Even_7 = ADT_7_EVEN
        , ADT_6_ODD = 0x2b
        , ADT_Odd_6 = ADT_6_ODD
        , TX_ADT_1_ODD = 0xf00068c
        , COIL_VOLTAGE_STOP = 0xf00068d
        , TX_DSR = 0xf00068e
        , TX_NEGO = 0xf00068f
        , TX_GENERAL_REQUEST = 0xf000690
        , ADT_FFh = 0xf000691
        , DSR_PollFFh = 0xf000692
        , NEGO_FFh = 0xf000693
        , GRQ_EN = 0xf000694
        , GRQ_MPRU = 0xf000695
        , SRQ_DATA_EN = 0xf000696
        , SRQ_data_gp = 0xf000697
        , SRQ_DATA_GP = SRQ_data_gp
        , GRQ_MPRA = 0xf000698
        , DCDC_Request = 0xf000699
        , TERM = 0xf00069a
        , term = TERM
        , Term = TERM
        , RFPowerRequest = 0xf00069b
        , SupportedMsgs = 0xf00069c
        , StrengthParameter = 0xf00069d
        , PowerLoss = 0xf00069e
        , Power_Loss = PowerLoss
        , MSG_FOD_RESPONSE_PACKET = 0xf00069f
        , FOD_Response = MSG_FOD_RESPONSE_PACKET
        , MSG_FOD_RESPONSE = MSG_FOD_RESPONSE_PACKET
        , QI_FO_Type = 0xf0006a0
        , None_commonQi_msg = 0xf0006a1
        , Power_Spec_Report = 0xf0006a2
        , CEPMessage = 0xf0006a3
        , QiRPevent = 0xf0006a4
        , qiMsgFOD = 0xf0006a5
        , QiFOD = qiMsgFOD
        , QI_FOD = qiMsgFOD
        , QIPtkChrStatusTxMsg = 0xf0006a6
        , QIIdTxMsg = 0xf0006a7
        , QIIdTxMsg_RP = 0xf0006a8
        , CED = 0xf0006a9
        , DataPkt_NegotiationPhase = 0xf0006aa
        , NEGO_DATA_PKT = DataPkt_NegotiationPhase
        , _Neg_Data = DataPkt_NegotiationPhase
        , NAK_CommunicationError = 0xf0006ab
        , ACK_ReceivedCommunication = 0xf0006ac
        , StatusPkt_TX_Unpowered = 0xf0006ad
        , AckReceiveOnly = 0xf0006ae
        , qiMsgEndPowerTransfer = 0xf0006af
        , qiMsgNegotiationControl = 0xf0006b0
        , QiFODStatusPacket = 0xf0006b1
        , QiFODStatus = QiFODStatusPacket
        , QiCableLoss = 0xf0006b2
        , QiNak = 0xf0006b3
        , qi_msg_NAK = QiNak
        , RP3 = 0xf0006b4
        , RP_3 = RP3
        , RP_TYPE_3 = RP3
        , FOD_33 = 0xf0006b5
        , RP_X_42 = 0xf0006b6
        , Rx_ReceivedPower = 0xf0006b7
        , CP_FOD_Status_Packet = 0xf0006b8
        , Neg_Control_Error_Assertion = 0xf0006b9
        , PT_Coil_Identification_Packet = 0xf0006ba
        , Power_Transmitter_Data_Packet = 0xf0006bb
        , Stop_Digial_Ping_Response = 0xf0006bc
        , CommandResponse = 0xf0006bd
        , FODdetection = 0xf0006be
        , RPP_Ctrl_Status = 0xf0006bf
        , QI_POWER_TRANSFER = 0xf0006c0
        , Eload_Setting = 0xf0006c1
        , ReceivedPowerTransferCommand = 0xf0006c2
        , Pkt_COMMAND_ECHO = 0xf0006c3
        , DataContinue = 0xf0006c4
        , eQIDataMsg04 = 0xf0006c5
        , ELOAD_STATUS_APDU = 0xf0006c6
        , QI_ND_DIGITALPING = 0xf0006c7
        , MPP_Long_Bidirection_Packet = 0xf0006c8
        , StartDPT = 0xf0006c9
        , Cloaded = 0xf0006ca
        , RXSSSTAT = 0xf0006cb
        , Phase = 0xf0006cc
        , FOD_walkin_1n8 = 0xf0006cd
        , COMM_ERROR = 0xf0006ce
        , sendTestSignal = 0xf0006cf
        , sendIdentification = 0xf0006d0
        , sendFOD_NAK = 0xf0006d1
        , QIdigitalPingException = 0xf0006d2
        , QIPowerControlHoldoff = 0xf0006d3
        , QIchargeStatus = 0xf0006d4
        , QIdigitalPing = 0xf0006d5
        , PP = 0xf0006d6
        , PPMsg = PP
        , ReceivedMessage = 0xf0006d7
        , FoEnabled = 0xf0006d8
        , Transfer_Error = 0xf0006d9
        , DigitalPingResponse = 0xf0006da
        , Digital_Ping_Response = DigitalPingResponse
        , QI_PROTOCOL_VERSION = 0xf0006db
        , QI_SIGNAL_STRENGTH = 0xf0006dc
        , QI_RESERVED = 0xf0006dd
        , QI_PARAMETER_CONFIG = 0xf0006de
        , instance_283 = 0xf0006df
        , ReceiverStatusPkt = 0xf0006e0
        , ReceiverStatus = ReceiverStatusPkt
        , SessionParametersNegotiation = 0xf0006e1
        , CmblMsgPkt = 0xf0006e2
        , SpecificationRevisionResponseExtended = 0xf0006e3
        , GetFWStatusMessage = 0xf0006e4
        , FOD_NegotiationDecodedFO_Specific = 0xf0006e5
        , ELoadChange = 0xf0006e6
        , AssertLoadModulation = 0xf0006e7
        , Stable_FOD_Packet = 0xf0006e8
        , BIST = 0xf0006e9
        , DataSignalStrength = 0xf0006ea
        , PowerSignalFrequency = 0xf0006eb
        , OperFreqPing = 0xf0006ec
        , FSK_ASK_MODULATION = 0xf0006ed
        , DATA_MODULATION = 0xf0006ee
        , FSKCommSig = 0xf0006ef
        , FSK_From_BSUT = 0xf0006f0
        , FSKOperatingFreqMsg = 0xf0006f1
        , FSK_To_BSUT = 0xf0006f2
        , AperiodicTransmitterDataMessageV3 = 0xf0006f3
        , PingfrequencyV3 = 0xf0006f4
        , FreqPkt = 0xf0006f5
        , T_StartPacket = 0xf0006f6
        , F_OperaptingPacketFSK = 0xf0006f7
        , EPPoperatingFreqincase2 = 0xf0006f8
        , _71 = 0xf0006f9
        , _72 = 0xf0006fa
        , CEData = 0xf0006fb
        , VendorTPREPP_Resistance = 0xf0006fc
        , ControlError_4 = 0xf0006fd
        , EPP_246 = 0xf0006fe
        , PCC = 0xf0006ff
        , VOUT = 0xf000700
        , FWAssertion = 0xf000701
        , AssertionFwMSG = FWAssertion
        , LOAD_REPLY = 0xf000702
        , EPP_MSG_SS = 0xf000703
        , EPP_MSG_CE = 0xf000704
        , EPP_MSG_PSS_CTRL = 0xf000705
        , Zeros = 0xf000706
        , SIG_STRGTH_COMM_ERR_PHSE_4066 = 0xf000707
        , DIG_PING_MSG_3 = 0xf000708
        , PROPRIETARY_24_11001000 = 0xf000709
        , OutofIdentificationPhase = 0xf00070a
        , TurnOnProcedureFinish = 0xf00070b
        , WiPowerCommand = 0xf00070c
        , DisplayRequest = 0xf00070d
        , PC = 0xf00070e
        , Not_Specified = 0xf00070f
        , PPP_Control_Error = 0xf000710
        , STAT = 0xf000711
        , Power_Control_ACK = 0xf000712
        , AnyMsgtype = 0xf000713
        , Power_Control_Ampere = 0xf000714
        , Actuator_Close_Pulse_Train = 0xf000715
        , Actuator_Close_Pulse = 0xf000716
        , CFG_0x51 = 0xf000717
        , Configuration_0x51 = CFG_0x51
        , StopReq_Nego = 0xf000718
        , Type40 = 0xf000719
        , Type10Packet1 = 0xf00071a
        , PropietaryPacket = 0xf00071b
        , propietary = PropietaryPacket
        , voltage = 0xf00071c
        , ProprietaryPkt20 = 0xa5
        , Proprietary20 = ProprietaryPkt20
        , Proprietary_20 = ProprietaryPkt20
        , Collision = 0xf00071e
        , RPP_1 = 0xf00071f
        , NAK_0A = 0xf000720
        , ACK_00 = 0xf000721
        , FRAGMENT_08 = 0xf000722
        , Timeout = 0xf000723
        , TXPACKET = 0xf000724
        , ADT2_AUX_DATA_X2 = 0xf000725
        , ADT6_AUX_DATA_y2 = 0xf000726
        , PROP_DATA_6 = 0xf000727
        , ADT7_AUX_DATA_x3 = 0xf000728
        , ADT7_AUX_DATA_y3 = 0xf000729
        , ADT_conditional_access_ADTPkt_1_odd = 0xf00072a
        , Proprietary_2_MSPkt = 0xf00072b
        , rp_RPI_Pkt = 0xf00072c
        , ADT_conditional_access_ADTPkt_3_even = 0xf00072d
        , ADT_conditional_access_ADTPkt_3_odd = 0xf00072e
        , ADT_Even_4 = 0xf00072f
        , ADT_4_Even = ADT_Even_4
        , ADT_Odd_4 = 0xf000730
        , ADT_4_Odd = ADT_Odd_4
        , WPID_HI = 0xf000731
        , MSG_WPID_HI = WPID_HI
        , WPID_hi = WPID_HI
        , WPID_LO = 0xf000732
        , MSG_WPID_LO = WPID_LO
        , WPID_lo = WPID_LO
        , PROPRIETARY_TYPE_7 = 0xf000733
        , Proprietary7 = PROPRIETARY_TYPE_7
        , Proprietary_7 = PROPRIETARY_TYPE_7
        , ProprietaryPacket7 = PROPRIETARY_TYPE_7
        , PROPRIETARY_TYPE_8 = 0xf000734
        , Proprietary8 = PROPRIETARY_TYPE_8
        , Proprietary_8 = PROPRIETARY_TYPE_8
        , PROPRIETARY_8 = PROPRIETARY_TYPE_8
        , Proprietary_12 = 0xf000735
        , Proprietary12 = Proprietary_12
        , ProprietaryPkt16 = 0xa3
        , Proprietary16 = ProprietaryPkt16
        , Proprietary_16 = ProprietaryPkt16
        , RP5 = 0xf000737
        , Proprietary1even = 0xf000738
        , Proprietary1odd = 0xf000739
        , RP45_CPX = 0xf00073a
        , RP19_CPX = 0xf00073b
        , SPPINGFRAME = 0xf00073c
        , Receiver = 0xf00073d
        , ErrEvent = 0xf00073e
        , NEGOTIATE_Guaentee = 0xf00073f
        , msg_type_request = 0xf000740
        , Request = msg_type_request
        , REQ = msg_type_request
        , REQUEST = msg_type_request
        , RequestMsg = msg_type_request
        , SpecificReqProp = 0xf000741
        , PTData = 0xf000742
        , MsgDataTransferPower = PTData
        , Ping_CE = 0xf000743
        , PCH_CE = 0xf000744
        , PCH_TYPE_C = 0x8b
        , PRU_CFG = 0xf000746
        , SPT = 0xf000747
        , Interface_Cfg = 0xf000748
        , EOI = 0xf000749
        , SRR = 0xf00074a
        , TPP = 0xf00074b
        , QUIET = 0xf00074c
        , OpVoltage = 0xf00074d
        , Power_Down_Pulses = 0xf00074e
        , RP_zero = 0xf00074f
        , RP_RP_WITH_PAYLOAD_1 = 0xf000750
        , CFG_RP_CFG = 0xf000751
        , RP4 = 0xf000752
        , RP_4 = RP4
        , ADCAuth = 0xf000753
        , Power_transmission_mode_control_MSG = 0xf000754
        , Detach_1k_DSR_MSG_3KBits = 0xf000755
        , Detach_1k_DSR_MSG = 0xf000756
        , Schedule_information_MSG = 0xf000757
        , TX_COILVTG = 0xf000758
        , COMBINED_CHARGE_STATUS_AND_POWER_CONTROL_HOLD_OFF = 0xf000759
        , ADC_Authentication = 0xf00075a
        , QI_BEACON = 0xf00075b
        , BLE_DISCONNECT = 0xf00075c
        , COIL_OFF_Internal = 0xf00075d
        , AuxilliaryData_1e = 0xf00075e
        , Standard1a = 0xf00075f
        , Proprietary_Ext_1e = 0xf000760
        , Proprietary_Ext_1o = 0xf000761
        , TYPE_20_SRQ_DATA_RECORD = 0xf000762
        , Read_PRU_Dynamic_Values_Req = 0xf000763
        , TYPE_22_FOD_STATUS = 0xf000764
        , TYPE_25_AUTH_DATA_RECORD = 0xf000765
        , TYPE_26_AUTH_DATA_TRANSPORT = 0xf000766
        , AuxilDataTransport = 0xf000767
        , Qi40 = 0xf000768
        , Unmodulated = 0xf000769
        , Qi41 = 0xf00076a
        , Qi64561 = 0xf00076b
        , ptuData = 0xf00076c
        , ADT_3_odd_section_id = 0x21
        , assertionMsg_id = 0xf00076e
        , BrivatraDecodedMsgs_id = 0xf00076f
        , A_UUID_type = 0x3a
        , ADT_4_even_section_id = 0x24
        , ADT_4_odd_section_id = 0x2a
        , ProprietaryIDd_4 = 0xa2
        , FreqDetPkt = 0xf000774
        , WPID_x = 0xf000775
        , WPID_y = 0xf000776
        , Set_Power_Profile = 0xc9
        , QI_INVALID_PACKET = 0xf000778
        , Load_Release = 0x6e
        , QI_REQUEST_PROP = 0xac
        , Request_Configuration = 0xb5
        , RequestConfiguration = Request_Configuration
        , qi_pkt_PropRx = 0xf00077c
        , AssertionMsg_LinkReestablished = 0xf00077d
        , AssertionMsg_LinkTerminated = 0xf00077e
        , qi_pkt_PropTx = 0xf00077f
        , qi_pkt_Prop12 = 0xf000780
        , VcoilAssertion = 0xf000781
        , QIPowerControlMsg = 0xf000782
        , M4066 = 0xf000783
        , M113 = 0xf000784
        , M81 = 0xf000785
        , CONFIGURATION_59 = 0xf000786
        , IDENTIFICATIONIM_18 = 0xf000787
        , TPRDiscoveryReq = 0xf000788
        , TPRD_Config = 0xf000789
        , TPRDQueryResponse = 0xf00078a
        , PRU_EID = 0xf00078b
        , AssertedVrect = 0xf00078c
        , Tx_EPT = 0xf00078d
        , TX_EPT = Tx_EPT
        , EPT_Tx = Tx_EPT
        , C_ReceivedPower = 0xf00078e
        , NEGO_Illegal_Pkt = 0xf00078f
        , TPRD_Illegal_Pkt = 0xf000790
        , Illegal_ADT_1e_DATA = 0x6a
        , V2VIDMsg = 0xf000792
        , COIL_VOLTAGE_DROP = 0xf000793
        , STATE_TRANSITION_EVENT_BSUT_RELEASE = 0xf000794
        , Illegal_ADT_1o_DATA = 0x6b
        , Illegal_Full_RestartReqMsg_PropOneEData = 0x6c
        , QUALIFIER = 0xf000797
        , ID_4_5 = 0xf000798
        , VcoilValue = 0xf000799
        , ADTE_PKTS_RESPECTIVE = 0xf00079a
        , PTIA = 0xf00079b
        , ADTI_PKTS_RESPECTIVE = 0xf00079c
        , PROPI_PKTS_RESPECTIVE = 0xf00079d
        , ICN_CFG_DI_PACKET_4E = 0x5c
        , ADEPT_4PP_4E = 0xf00079f
        , RES_IDENT = 0xf0007a0
        , FODetectionFailure = 0xf0007a1
        , ADT_4M_1 = 0xf0007a2
        , ICN_CFG_DI_PACKET_4O = 0x5d
        , ADEPT_4PP_4O = 0xf0007a4
        , ICN_DLI_DETACH_PROP4 = 0x5e
        , RES_DATA_SHORT_RX = 0xf0007a6
        , ADT_ILLEGAL_WPID_HI = 0xf0007a7
        , ADT0_PING_COIL_DEACTIVE = 0xf0007a8
        , QIdelaymsg = 0xf0007a9
        , ADT_ILLEGAL_WPID_LO = 0xf0007aa
        , ADT_ILLEGAL_ADT_CONFIG = 0xf0007ab
        , I_PTx_CPx = 0xf0007ac
        , Ack_PTx_CPx = 0xf0007ad
        , PTx = 0xf0007ae
        , T_ADT_T_e = 0xf0007af
        , MT_804 = 0xf0007b0
        , MT_SUP_PE_PTX_CPX_CFG_S03 = 0xf0007b1
        , MT_SUP_PS_S04 = 0xf0007b2
        , MT_802 = 0xf0007b3
        , Restrict = 0xf0007b4
        , FALL_VOLTAGE_BELOW_LOWER_THRESHOLD = 0xf0007b5
        , A13_OutOfRange_PowerTransmissionDisablingCompatibilityIndicator = 0xf0007b6
        , COIL_A_VOLTAGE = 0xf0007b7
        , QIA_START_OF_DETECT = 0xf0007b8
        , WPCC_COIL = 0xf0007b9
        , CoilCurrentZero = 0xf0007ba
        , PRU_PROP_TYPE129 = 0xf0007bb
        , CONTROL_ERROR_PACKET2 = 0xf0007bc
        , SIGNAL_STRENGTH_1 = 0xf0007bd
        , TEMPORARY_REJECT_PACKET113 = 0xf0007be
        , EXTENDED_PAYLOAD_TECH1_2 = 0xf0007bf
        , REPORT_POWER_8 = 0xf0007c0
        , AUX_DATA_1E = 0xf0007c1
        , IL_MSGS = 0xf0007c2
        , STAT_MET_P1 = 0xf0007c3
        , AUX_DATA_1O = 0xf0007c4
        , MOB = 0xf0007c5
        , DEACTIVATE = 0xf0007c6
        , UA_REM = 0xf0007c7
        , TriggerADTsignalpackettype2o = 0xcf
        , Beacon_Message = 0xf0007c9
        , NotifyMsg_CoilA_Power_Loss = 0xf0007ca
        , Indctr_EPP_Not_Detached = 0xf0007cb
        , Padding_message = 0xf0007cc
        , TriggerADTsignalpackettype3e = 0xd0
        , TriggerADTsignalPackettype3o = 0xce
        , COMPLIANCE_QI2PS_CONFIGURATION_EXTENDED = 0xf0007cf
        , COMPLIANCE_QI2PS_CONFIGURATION = 0xf0007d0
        , COMPLIANCE_QI2PS_DESPECIFIC_LEGACY = 0xf0007d1
        , COMPLIANCE_QI2PS_DESPECIFIC = 0xf0007d2
        , COIL_DETACHED_STATUS_RESP = 0xf0007d3
        , POLLING = 0xf0007d4
        , PTU_COIL_VOLTAGE_ON = 0xf0007d5
        , ANT_Data_Transfer_CFG = 0x33
        , ANT_Data_Transfer_CFG_type2 = 0x35
        , CPQ = 0xf0007d8
        , IDN = 0xf0007d9
        , mNONE = 0xf0007da
        , mCFG = 0xf0007db
        , mEXTENDED_Y1 = 0xf0007dc
        , mEXTENDED_Y2 = 0xf0007dd
        , sCMD_RPR = 0xf0007de
        , sNACK_RPR = 0xf0007df
        , mCTL = 0xf0007e0
        , FixedIDParameter = 0xf0007e1
        , NotSupported = 0xf0007e2
        , NoAuthentication = 0xf0007e3
        , POWER_CURTAILMENT_REQUEST = 0xf0007e4
        , POWER_CURTAILMENT_BROADCAST = 0xf0007e5
        , GUARANTEED_POWER = 0xf0007e6
        , AcknowledgeRenegotiation = 0xf0007e7
        , PT_NEG_OVER = 0xf0007e8
        , baserp_8 = 0xf0007e9
        , SRQ_PING_RPR = 0xf0007ea
        , CLR_EN = 0xf0007eb
        , SRQ_ACK_CON_RSP = 0xf0007ec
        , SRQ_PROP_DATA = 0xf0007ed
        , MSG_SRQ_PROP_DATA_PACKET = SRQ_PROP_DATA
        , InvalidCRCPacket = 0xf0007ee
        , ReceivedPowerReport = 0xf0007ef
        , NRPP = 0xf0007f0
        , STOPPP = 0xf0007f1
        , NINITPP = 0xf0007f2
        , Unresolved = 0xf0007f3
        , BST = 0xf0007f4
        , rpr = 0xf0007f5
        , Rpr = rpr
        , RPR = rpr
        , WPIDlo = 0xf0007f6
        , SSTATUSLO = 0xf0007f7
        , ERRORPACKETRECEIVEDINVALIDCRC = 0xf0007f8
        , CONFIGURATION_DATA = 0xf0007f9
        , COIL_POWER_PTC_CAPABILITIES = 0xf0007fa
        , CSRP = 0xf0007fb
        , PT2PR_MSG_SRQ = 0xf0007fc
        , PT2PR_MSG_GRQ = 0xf0007fd
        , SRQ_rp = 0xf0007fe
        , SRQ_counter_ping_ack = 0xf0007ff
        , SRQ_Cpeak_Ack = 0xf000800
        , SRQ_new_phone = 0xf000801
        , SRQ_data_acknack = 0xf000802
        , SRQ_gp = 0xf000803
        , SRQ_GP_Pkt = SRQ_gp
        , SRQ_GP_Packet = SRQ_gp
        , SRQ_GP = SRQ_gp
        , SRQ_FSK = 0xf000804
        , SRQ_fsk = SRQ_FSK
        , MSG_SRQ_FSK = SRQ_FSK
        , SRQ_rep = 0xf000805
        , PowerTerminate = 0xf000806
        , coilvtgsw = 0xf000807
        , QiPMU_Packet = 0xf000808
        , PkA = 0xf000809
        , Gen_Purp = 0xf00080a
        , CFG_PckComm = 0xf00080b
        , COILVTG = 0xf00080c
        , VID_Pkt = 0xf00080d
        , PTx_ADT_1o_data_pkt = 0xf00080e
        , Results = 0xf00080f
        , PTx_SRQ_gp_pkt = 0xf000810
        , QI_CONFIGURABLE_EXTENDED = 0xf000811
        , QI_CONFIGURABLE = 0xf000812
        , QI_TESTER_STATUS = 0xf000813
        , QI_END_OF_STATUS = 0xf000814
        , ADDITIONAL_TESTCASES = 0xf000815
        , PTx_ADT_2e_data_pkt = 0xf000816
        , Power_Removal = 0xf000817
        , PowerRemoval = Power_Removal
        , Coil_Voltage_Removal = 0xf000818
        , ILL_pkt_7e = 0xf000819
        , BSUT_ID = 0xf00081a
        , CoilVoltage = 0xf00081b
        , COIL_VOLTAGE = CoilVoltage
        , Coil_Voltage = CoilVoltage
        , PWR_CTRL_81 = 0xf00081c
        , CFG_32 = 0xf00081d
        , ILL_pkt_7o = 0xf00081e
        , CPX_T_DATA_ILLEGAL_ADT_PAYLOAD_3_0x3E = 0x4a
        , MP2A_LARGE_ASYNC = 0xf000820
        , CPX_T_DATA_OPERATING_SPACE_FREQ_3D = 0xf000821
        , CPX_T_DATA_ILLEGAL_ADT_PAYLOAD_2_0x27 = 0x49
        , QI_VAL_SPECIFIC_REQUEST_P = 0xf000823
        , QI_VAL_SPECIFIC_REQUEST_GP = 0xf000824
        , QI_VAL_SRQ_RESP_ACK_ACTION_TERMINATE = 0xf000825
        , QI_VAL_SRQ_RESP_RESPONSE_TERM_NO_SERVICE = 0xf000826
        , QI_VAL_ACK_RESPONSE_NCS = 0xf000827
        , QI_VAL_RESPONSE_TERMINATE_NCS = 0xf000828
        , mEXTENDED_Y5 = 0xf000829
        , sACK_RPR = 0xf00082a
        , sEOT = 0xf00082b
        , SRP = 0xf00082c
        , SRPunsupported = 0xf00082d
        , SRPxERR = 0xf00082e
        , SRPvERR = 0xf00082f
        , AckAttach3_64 = 0xf000830
        , RenegotiationInProcessAckAttach3_64 = 0xf000831
        , NAK3_64 = 0xf000832
        , SpecificNotSup = 0xf000833
        , NotSupp = 0xf000834
        , OSQISR = 0xf000835
        , QI_VAL_CFG_EXT_POWER_TXCAP = 0xf000836
        , ASSEMBLED_FWM = 0xf000837
        , AT_CX_BYTE_COLLECTION = 0xf000838
        , ODSP_TO_CPP_NOTIFICATION = 0xf000839
        , DTC = 0xf00083a
        , Spec_Req_fsk = 0xf00083b
        , CFG_ep = 0xf00083c
        , CFG_EP = CFG_ep
        , CFG__ep = CFG_ep
        , CFG_WAK_Authenticated = 0xf00083d
        , CFG_rr = 0xf00083e
        , CFG_WAK_Not_Authenticated = 0xf00083f
        , GENERAL_SEC_A2_motion_detected = 0xf000840
        , AIAG_Command = 0xf000841
        , Resolver_Specific = 0xf000842
        , Acknowledgement = 0xf000843
        , ResponseTimeout = 0xf000844
        , InvalidResponse = 0xf000845
        , invalid_response = InvalidResponse
        , NoResponse = 0xf000846
        , SRQ_PROPRIETARY = 0xf000847
        , PARAMETER_FOR_CURRENT_SET = 0xf000848
        , ACK_SUCCESS_EXTENDED_STATUS_VOLATILE_MEMORY_WRITTEN = 0xf000849
        , NACK_NONSPECIFIC_NOT_ALLOWED = 0xf00084a
        , NACK_NONSPECIFIC_MEMORY_FAILURE = 0xf00084b
        , NACK_EXTENDED_STATUS_VOLATILE_MEMORY_WRITTEN = 0xf00084c
        , MSG_CFG_EXECUTION_PACKET = 0xf00084d
        , STARTUP_STATUS_MSG = 0xf00084e
        , COIL_CHANGED_FOLLOWOPERATE = 0xf00084f
        , CFG_EP_1 = 0xf000850
        , NO_RSP = 0xf000851
        , PROP_DATA = 0xf000852
        , TPT_SRQ_PROP_DATA = 0xf000853
        , TPT_CFG_EP = 0xf000854
        , RMAlert = 0xf000855
        , TPT_PwrRmvl_EstablishmentAbort = 0xf000856
        , TPT_Link_EstablishmentAbort = 0xf000857
        , TPT_Link_EstablishmentFailure = 0xf000858
        , TPT_FOD_DATA = 0xf000859
        , Proprietary_1o = 0xf00085a
        , ProprietaryPacket1o = Proprietary_1o
        , Proprietary_2e = 0xf00085b
        , Proprietary2e = Proprietary_2e
        , ProprietaryPacket2e = Proprietary_2e
        , PRx_Cfg_Response_23 = 0xf00085c
        , PRx_DataDLSS2o = 0xf00085d
        , PRx_R2o_RTR_28 = 0xf00085e
        , PRx_R2o_NAK_27 = 0xf00085f
        , PRx_R2o_ACK_26 = 0xf000860
        , PTx_ResponseRequest = 0xf000861
        , PTx_PowerTransferStatus = 0xf000862
        , TXProprietaryHeader = 0xf000863
        , RXCfg = 0xf000864
        , RX_CONFIGURATION = RXCfg
        , RxConfig = RXCfg
        , BusyHeader = 0xf000865
        , RXAcknowledgement = 0xf000866
        , eopHeader = 0xf000867
        , RXNegotiationResponse = 0xf000868
        , TXProprietaryHeader1 = 0xf000869
        , TXProprietaryHeader4 = 0xcd
        , Prop_0x68 = 0xf00086b
        , NAK_Incorrect_CRC = 0xf00086c
        , NAK_Invalid_Msg_Type = 0xf00086d
        , NAK_Invalid_Msg_Content = 0xf00086e
        , PROP_0x78 = 0xf00086f
        , Prop_0x78 = PROP_0x78
        , Proprietary_Data_32_SupplierID = 0xf000870
        , Capabilities_poll_Action_ep_81 = 0xf000871
        , UnSupported_Data_Negative_Ack_AF = 0xf000872
        , Proprietary_Data_Acknowledgement_E1 = 0xf000873
        , Event_Notification_Request_41 = 0xf000874
        , Event_Notification_Response_61 = 0xf000875
        , Capabilities_poll_Action_ep_Ecosystem_0x20 = 0xf000876
        , CFG_Ext1 = 0xf000877
        , Nack_NoResp = 0xf000878
        , Nack_GT4ms = 0xf000879
        , Nack_5msto1s = 0xf00087a
        , Nack_LT4ms = 0xf00087b
        , FullMatch = 0xf00087c
        , ReservedTypeFF = 0xf00087d
        , MSG_RP_4_64561 = 0xf00087e
        , QIMSG_1_0_RP8 = 0xf00087f
        , QIFW_CURRENT_COMM_STATE_MESSAGE = 0xf000880
        , QIMSG_1_0_RP = 0xf000881
        , QIFW_MSG_ASSERT_FIELD_DET_PING = 0xf000882
        , QIMSG_NONE = 0xf000883
        , QIMSG_POL_SIGNAL_END = 0xf000884
        , UTP = 0xf000885
        , CommandExt = 0xf000886
        , ADC_authenticationdata = 0xf000887
        , ADC_authenticationcontrol = 0xf000888
        , Status = 0xf000889
        , T_Neg_ADT_OR_MSG_ADT = 0xf00088a
        , T_PING_FRAME_MSG = 0xf00088b
        , T_EPT_MSG = 0xf00088c
        , T_OR_MSG_Config = 0xf00088d
        , T_PING_MSG = 0xf00088e
        , T_ADT_5e_MSG = 0xf00088f
        , ADT1o_2e = 0xf000890
        , ADT2e_2e = 0xf000891
        , _0x27_ = 0xf000892
        , _3_ = 0xf000893
        , _0x36_ = 0xf000894
        , SSTResponse = 0xf000895
        , ADT4eResponse = 0xf000896
        , QI_EVT = 0xf000897
        , Msg_Ack_03 = 0xf000898
        , Msg_ACK_FF = 0xf000899
        , QI_POWR_Entry = 0xf00089a
        , AckReceivedFromRx = 0xf00089b
        , AckReceived = 0xf00089c
        , AckFromRx = 0xf00089d
        , ID_3 = 0xf00089e
        , ID3 = ID_3
        , ReceivedPowerDataPacket_MPP = 0xf00089f
        , WaitACK = 0xf0008a0
        , NoResponsePacket_ACK_NAK = 0xf0008a1
        , TransmitPowerIdentificationPacket = 0xf0008a2
        , RefPingReq_AE = 0xf0008a3
        , RefPingRes = 0xf0008a4
        , SSPP = 0xf0008a5
        , P134 = 0xf0008a6
        , QMsg = 0xf0008a7
        , Q = QMsg
        , ReceivedPwrState = 0xf0008a8
        , TypedepPacket = 0xf0008a9
        , RP_0 = 0xf0008aa
        , RP0 = RP_0
        , MSG_RP_0 = RP_0
        , RP_TYPE_0 = RP_0
        , RP0_packet = RP_0
        , msgTypeRP0 = RP_0
        , ADT_2O_OLD_MSG = 0x12
        , SetParameter_0 = 0xf0008ac
        , ChargeStatus_3 = 0xf0008ad
        , Ping_4 = 0xf0008ae
        , SetParameter_1 = 0xf0008af
        , kAppPropDevData = 0xf0008b0
        , kNegotiatedDigitalPingPing = 0xf0008b1
        , kApp_Prop_Respons = 0xf0008b2
        , kFODDetectMsg = 0xf0008b3
        , kAppPropCpRW = 0xf0008b4
        , ReceiverAuth = 0xf0008b5
        , TransmitterAuth = 0xf0008b6
        , EPP_PTCx_ADT_5 = 0xf0008b7
        , EPP_PTRx_ADT_5 = 0xf0008b8
        , EPP_PTCx_ADT_4 = 0xf0008b9
        , EPP_PTRx_ADT_4 = 0xf0008ba
        , EPP_PTCx_ADT_3 = 0xf0008bb
        , EPP_PTRx_ADT_3 = 0xf0008bc
        , EPP_PTCx_ADT_2 = 0xf0008bd
        , EPP_PTRx_ADT_2 = 0xf0008be
        , EPP_PTCx_ADT_1 = 0xf0008bf
        , EPP_PTRx_ADT_1 = 0xf0008c0
        , PER_TCx_ADT = 0xf0008c1
        , PER_TRx_ADT = 0xf0008c2
        , PTCx_ADT = 0xf0008c3
        , PTRx_ADT = 0xf0008c4
        , PT2TR_ACK = 0xf0008c5
        , EPP_PTRx_ADT_0 = 0xf0008c6
        , ADC_END = 0xf0008c7
        , COMM = 0xf0008c8
        , Comm = COMM
        , RX_NEGOTIATION_COMPLETE = 0xf0008c9
        , ADC_Authentication_ALERT = 0xf0008ca
        , _191_12 = 0xf0008cb
        , Goodbye = 0xf0008cc
        , SRQ_UEVENT = 0xf0008cd
        , CommandComplete = 0xf0008ce
        , ADC_Rst_Ack = 0xf0008cf
        , ADC_Prop_Ack = 0xf0008d0
        , DownMessageNackInvalid = 0xf0008d1
        , DownMessageAck = 0xf0008d2
        , REQUEST_POWER = 0xaf
        , ADC_RESERVED = 0xf0008d4
        , POWERPROFILE = 0xf0008d5
        , COMMID = 0xf0008d6
        , CTL_PCC = 0xf0008d7
        , LD_ON_STATUS = 0xf0008d8
        , FC_ACK = 0xf0008d9
        , AC_MISSING = 0xf0008da
        , LD_ACK = 0xf0008db
        , Ignored = 0xf0008dc
        , ATR = 0xf0008dd
        , NAK_Unrecognized_Msg = 0xf0008de
        , NAK_Unexpected_Msg = 0xf0008df
        , AMD_2h = 0xf0008e0
        , NAK1 = 0xf0008e1
        , NAK_1 = NAK1
        , BC1 = 0xf0008e2
        , BC = 0xf0008e3
        , PP_ADTE = 0xf0008e4
        , PP_ADTO = 0xf0008e5
        , ADT_CE = 0xf0008e6
        , ADT_RP = 0xf0008e7
        , RLQ = 0xf0008e8
        , RLQ_STR = 0xf0008e9
        , RLQ_STRQ = 0xf0008ea
        , RLQ_STRNG = 0xf0008eb
        , MT_FREE_P_STR_76 = 0x75
        , MT_FREE_PB = 0xf0008ed
        , MT_ADPC_INFO_RESP = 0xf0008ee
        , FSK_O_REJECT = 0xf0008ef
        , FSK_D_REJECT = 0xf0008f0
        , FSK_F_13 = 0xf0008f1
        , FSK_D_13 = 0xf0008f2
        , MT_COMM_CERT = 0xf0008f3
        , MT_FREE_P_DC_77 = 0x74
        , PROP_1n = 0xf0008f5
        , RPROP = 0xf0008f6
        , RP_RESP = 0xf0008f7
        , SPROP = 0xf0008f8
        , ST = 0xf0008f9
        , PROP_0x28 = 0x8f
        , CHARACTERISTIC_INFORMATION = 0xf0008fb
        , COILDET_PROP_0x68 = 0xf0008fc
        , PROP_PROT_RESP_TYPE9 = 0xf0008fd
        , PROP_PROT_RESP_TYPE2 = 0xf0008fe
        , PROP_PROT_RESP_TYPE4 = 0xf0008ff
        , PROP_PROT_RESP_TYPE1 = 0xf000900
        , PROP_PROT_RESP_TYPE3 = 0xf000901
        , COMMAND_PACKET_0x84 = 0xf000902
        , REQUEST_PACKET_0x3f = 0xf000903
        , COMMAND_PACKET_0xA4 = 0xf000904
        , Proprietary_C4_1_Response = 0xf000905
        , Proprietary_C4_0_Respons = 0xf000906
        , Prop_C4_1 = 0xf000907
        , Proprietary_C4_0 = 0xf000908
        , PowerRemoved = 0xf000909
        , _PowerRemoved = PowerRemoved
        , MSG_PWR_REMOVED = PowerRemoved
        , EHHO_Start = 0xf00090a
        , EHHO_End = 0xf00090b
        , EHHO_1 = 0xf00090c
        , EHHO_2 = 0xf00090d
        , DPTDataPacket_ADT_SET0 = 0xf00090e
        , DPTDataPacket_ADT_SET0_Last = 0xf00090f
        , DPTDataPacket_ADT_SET0_Last_Chunked = 0xf000910
        , DPTDataPacket_ADT_SET0_Chunked = 0xf000911
        , DPTDataPacket_ADT_SET1 = 0xf000912
        , DPTDataPacket_ADT_SET1_Last = 0xf000913
        , DPTDataPacket_ADT_SET1_Last_Chunked = 0xf000914
        , DPTDataPacket_ADT_SET1_Chunked = 0xf000915
        , DPTDataPacket_ADT_SET2 = 0xf000916
        , DPTDataPacket_ADT_SET2_Last = 0xf000917
        , DPTDataPacket_ADT_SET2_Last_Chunked = 0xf000918
        , DPTDataPacket_ADT_SET2_Chunked = 0xf000919
        , DPTDataPacket_ADT_SET3 = 0xf00091a
        , DPTDataPacket_ADT_SET3_Chunked = 0xf00091b
        , Connection_Layer___Identification_Response__mV_3_ = 0xf00091c
        , Any = 0xf00091d
        , MSG_ANY = Any
        , MSG_COMMUNICATION_START = 0xf00091e
        , ADT1_ANALOG_DATA_TABLE = 0xf00091f
        , ADT1_IDT_ANALOG_DATA_TABLE = 0xf000920
        , ADT2_ANALOG_DATA_TABLE = 0xf000921
        , ADT2_IDT_ANALOG_DATA_TABLE = 0xf000922
        , ADT3_ANALOG_DATA_TABLE = 0xf000923
        , ADT3_IDT_ANALOG_DATA_TABLE = 0xf000924
        , ADT4_ANALOG_DATA_TABLE = 0xf000925
        , ADT4_IDT_ANALOG_DATA_TABLE = 0xf000926
        , ADT5_ANALOG_DATA_TABLE = 0xf000927
        , ADT5_IDT_ANALOG_DATA_TABLE = 0xf000928
        , ADT6_ANALOG_DATA_TABLE = 0xf000929
        , ADT6_IDT_ANALOG_DATA_TABLE = 0xf00092a
        , ADT7_ANALOG_DATA_TABLE = 0xf00092b
        , ADT7_IDT_ANALOG_DATA_TABLE = 0xf00092c
        , ADC7_IDT_ANALOG_DATA_COLLECT = 0xf00092d
        , FSK_DATA_PACKET = 0xf00092e
        , FSK_DATA = FSK_DATA_PACKET
        , NOTDEF = 0xf00092f
        , Other = 0xf000930
        , OTHER = Other
        , POWER_TRANSMISSION = 0xf000931
        , CHR = 0xf000932
        , Query = 0xf000933
        , QUERY = Query
        , EOP = 0xf000934
        , All = 0xf000935
        , ALL = All
        , AllMsg = All
        , AllMsgType = All
        , POWER_TX_OFF = 0xf000936
        , GENERAL_PC = 0xf000937
        , TXSelfTestCmd = 0xf000938
        , TPSDetect = 0xf000939
        , NegoPing = 0xf00093a
        , FW_VERIFY_OP_MODE = 0xf00093b
        , qi_msg_SRQ_FSK = 0xf00093c
        , qi_fw_RP_MODULATION_RESPONSE = 0xf00093d
        , RPId = 0xf00093e
        , SRQOrFSKId = 0xf00093f
        , NEGOCOId = 0xf000940
        , PowerTrasContractEstablished = 0xf000941
        , IdentificationAck = 0xf000942
        , ACKId = IdentificationAck
        , ackId = IdentificationAck
        , IREQPacket = 0xf000943
        , ControlPackets = 0xf000944
        , DataPackets = 0xf000945
        , Tnak03 = 0xf000946
        , Tnak02 = 0xf000947
        , Trcv02 = 0xf000948
        , BeaconPackets = 0xf000949
        , SRQ_FSK_DATA_PACKET = 0xf00094a
        , SRQ_data_fsk = SRQ_FSK_DATA_PACKET
        , NEGO_RESPONSE_PACKET = 0xf00094b
        , NegotiationResponse = NEGO_RESPONSE_PACKET
        , NEG_RESPONSE = NEGO_RESPONSE_PACKET
        , ACK_ATN_DATA_PACKET = 0xf00094c
        , ACK_DATA_PACKET = 0xf00094d
        , DATA_ACK = ACK_DATA_PACKET
        , RESPONSE_NAK = 0xf00094e
        , NAK_RESPONSE_PACKET = RESPONSE_NAK
        , EN_ACK_ATN = 0xf00094f
        , EN_ACK = 0xf000950
        , EN_NAK = 0xf000951
        , BSUT_DATA_PKT = 0xf000952
        , TESTER_STATUS_MSG = 0xf000953
        , BASEPWRMODE = 0xf000954
        , RX_EPT = 0xb4
        , EPT_Rx = RX_EPT
        , RX_ID_PACKET = 0xf000956
        , EXT_WPC_ID_1 = 0xf000957
        , TX_TEXT = 0xf000958
        , PWE = 0xf000959
        , EPT_PACKET_PTX = 0xf00095a
        , SELECT_PACKET_PTX = 0xf00095b
        , READ_STATUS_PTX = 0xf00095c
        , BSC_HOST_CANCEL_CMD = 0xf00095d
        , Ready_For_Power_Transfer = 0xf00095e
        , LDC = 0xf00095f
        , PingFrequency_Response = 0xf000960
        , RX = 0xf000961
        , START_WPC_PROT = 0xf000962
        , deactivate_d1_config_packet = 0xf000963
        , PowerTransferMode = 0xf000964
        , ConfigurationMode = 0xf000965
        , Pulse = 0xf000966
        , OD = 0xf000967
        , CCD = 0xf000968
        , END_OF_DATA_TRANSACTION = 0xf000969
        , BsutDetach = 0xf00096a
        , ILLhi = 0xf00096b
        , MCD = 0xf00096c
        , ILLlo = 0xf00096d
        , ILLEGAL_PTx_TO_PTx_ID = 0x5f
        , T_TERMINATE = 0xf00096f
        , Terminationpkt = 0xf000970
        , ILLEGAL_PTx_TO_PTx_XID = 0x60
        , Coil_Voltage_Droop = 0xf000972
        , msgIllegal_6B = 0xf000973
        , msgtReadingLInkAccessControlConfigure = 0xf000974
        , Fault_criteria_accept_KT = 0xf000975
        , Cfg_ExtExtPacket = 0x4c
        , Cfg_ControlError = 0xf000977
        , Ext_ExtPacket = 0xf000978
        , Sig_SignalStrength = 0xf000979
        , Comm_Ping = 0xf00097a
        , COMM_PING = Comm_Ping
        , msgRp_127D = 0xf00097b
        , Illegal_54H = 0x65
        , CE_03H = 0xf00097d
        , MSG_01H = 0xf00097e
        , CFG_51H = 0xf00097f
        , Illegal_55H = 0x69
        , ADT_Packet_control_point_6e = 0xf000981
        , End_Power_Transfer_0x6a = 0xf000982
        , VoltageReading = 0xf000983
        , BPP_Packet = 0xf000984
        , BPP = BPP_Packet
        , ADT_Packet_control_point_6o = 0xf000985
        , PROP_0x19 = 0xf000986
        , P0x29 = 0xf000987
        , PROP_0x38 = 0x92
        , P0x48 = 0xf000989
        , P0x58 = 0xf00098a
        , Alt_Rep = 0xf00098b
        , Alt_Rep_Ack_GrQiStrp = 0xf00098c
        , EndNegotitation = 0xf00098d
        , RecPkts = 0xf00098e
        , ErrChk = 0xf00098f
        , SendPkts = 0xf000990
        , DISPLAY_MESSAGE = 0xf000991
        , SSP = 0xf000992
        , Authentication = 0xf000993
        , AuthenticationMsg = Authentication
        , PKT_TYPE_AUTHENTICATION = Authentication
        , DIEGEST = 0xf000994
        , Get_Diegest = 0xf000995
        , Get_Certificate = 0xf000996
        , GET_CERTIFICATE = Get_Certificate
        , Get_Challenge_Auth = 0xf000997
        , GET_CHALLENGE_AUTH = Get_Challenge_Auth
        , Proprietary_Authentication_Response = 0xf000998
        , Get_Proprietary_Authentication_Response = 0xf000999
        , Challenge_Auth = 0xf00099a
        , Get_Challenge = 0xf00099b
        , GET_CHALLENGE = Get_Challenge
        , Proprietary_Authentication_Init = 0xf00099c
        , Get_Proprietary_Authentication_Init = 0xf00099d
        , Authentication_Error = 0xf00099e
        , Get_Authentication_Error = 0xf00099f
        , Ping_short = 0xf0009a0
        , Digest = 0xf0009a1
        , Digest_short = 0xf0009a2
        , C_flow = 0xf0009a3
        , C_flow_Short = 0xf0009a4
        , Power_Transfer_short = 0xf0009a5
        , Power_Transfer_long = 0xf0009a6
        , Power_Transfer_long_short = 0xf0009a7
        , Power_Transfer_longest = 0xf0009a8
        , Power_Transfer_longest_short = 0xf0009a9
        , Rx_Status = 0xf0009aa
        , RX_STATUS = Rx_Status
        , Rx_Status_short = 0xf0009ab
        , eCommiOP = 0xf0009ac
        , eUnlimitedSleep = 0xf0009ad
        , POLFODDetectionStatus = 0xf0009ae
        , AdditionalControlRequestinBPP = 0xf0009af
        , ACK_42_201 = 0xf0009b0
        , NAK_01 = 0xf0009b1
        , NAK_00 = 0xf0009b2
        , NAK_02 = 0xf0009b3
        , PTxCPxPowerControlData = 0xf0009b4
        , SS_PwrDwn = 0xf0009b5
        , PT_NEG = 0xf0009b6
        , GenericRequest = 0xf0009b7
        , GenericRequestMsg = GenericRequest
        , QMESSAGE7 = 0xf0009b8
        , NFC_EPP_REQUEST = 0xf0009b9
        , MSG_PTXNFC = 0xf0009ba
        , MSG_IDT_Req = 0xf0009bb
        , AssersionMessage = 0xf0009bc
        , COIL_STATUS_3 = 0xf0009bd
        , PTX = 0xf0009be
        , PCT = 0xf0009bf
        , SetStateDetached = 0xf0009c0
        , PNG = 0xf0009c1
        , MPP_RP0 = 0xf0009c2
        , PROP_40 = 0xf0009c3
        , SIA = 0xf0009c4
        , PROP_41 = 0xf0009c5
        , PROP_56 = 0xf0009c6
        , Resonant_Freq_Phase_RP0 = 0xf0009c7
        , UserDefined_4 = 0xf0009c8
        , Beacon = 0xf0009c9
        , UserDefined_5 = 0xf0009ca
        , UserDefined_6 = 0xf0009cb
        , PRU_Product_Data = 0xf0009cc
        , CCD_GP = 0xf0009cd
        , SPP = 0xf0009ce
        , SPP_Pkt = SPP
        , IDp = 0xf0009cf
        , CommunicationsPhase = 0xf0009d0
        , Communications = CommunicationsPhase
        , COMMUNICATION_MODULATION_RESPONSE = 0xf0009d1
        , SPECIFIC_REQUEST_SPECIFIC_RESPONSE = 0xf0009d2
        , SEND_CONFIGURATION_MESSAGE = 0xf0009d3
        , _1_0_start_up_valid = 0xf0009d4
        , _1_2_identification_rpr = 0xf0009d5
        , _1_3_configuration = 0xf0009d6
        , SSP_Msg_Others_Packet_Stream = 0xf0009d7
        , Negotiation_Complete_Packet = 0xf0009d8
        , Nego_Complete = Negotiation_Complete_Packet
        , SRQ_control_variable_change = 0xf0009d9
        , ID_Info_Packet_S2P = 0xf0009da
        , FSK_parameter_support_data_packet = 0xf0009db
        , Special_Pkt = 0xf0009dc
        , Special = Special_Pkt
        , Digital = 0xf0009dd
        , CONN_TEMPERATURE = 0xf0009de
        , COMPLIANCE_DATA_TEKSCOPE = 0xf0009df
        , RP_ACK = 0xf0009e0
        , COMPLIANCE_DATA_TVERTER = 0xf0009e1
        , Rpa = 0xf0009e2
        , PowerTransfer_FreqModulationPkt_1 = 0xf0009e3
        , SpecificRequirement = 0xf0009e4
        , RP1 = 0xf0009e5
        , RP_1 = RP1
        , MSG_RP1b = 0xf0009e6
        , MSG_RPE = 0xf0009e7
        , COMM_DECODED = 0xf0009e8
        , CCOM = 0xf0009e9
        , AirInterface = 0xf0009ea
        , NoTrigger = 0xf0009eb
        , LitePing = 0xf0009ec
        , Rqst = 0xf0009ed
        , Data_Packet_FSKTransmit_Window_In_Send = 0xf0009ee
        , CRq = 0xf0009ef
        , CRR = 0xf0009f0
        , NoChange = 0xf0009f1
        , SReq = 0xf0009f2
        , ERROR_RSP = 0xf0009f3
        , DISCOVERY_RSP = 0xf0009f4
        , CONFIG_RSP = 0xf0009f5
        , PHY_CONFIG = 0xf0009f6
        , ProprietaryMsg_ReverseDir = 0xf0009f7
        , SysInfo_XcAP_Catalog = 0xf0009f8
        , GeneralRequestData = 0xf0009f9
        , PROTECTION_EVENT = 0xf0009fa
        , pTxExtendedCapabilities = 0xf0009fb
        , SpecRevision = 0xf0009fc
        , DACK = 0xf0009fd
        , Sequence = 0xf0009fe
        , SRQ_data_sc = 0xf0009ff
        , SRQ_data_rep = 0xf000a00
        , CapabilityResponse = 0xf000a01
        , msgCapabilityResponse = CapabilityResponse
        , kSRQ_General_Packet = 0xf000a02
        , kGPCmd_Test_LowPower = 0xf000a03
        , kGPCmd_Test_Replay = 0xf000a04
        , kGPCmd_Test_Ping = 0xf000a05
        , kGPCmd_Test_FSK = 0xf000a06
        , RPP_4_7_4 = 0xf000a07
        , CurrentMsgType = 0xf000a08
        , CurrentPhase_MsgType = CurrentMsgType
        , Power_Control_Error = 0x9a
        , MsgType_Data_NAK_PCH = 0xf000a0a
        , Data_RP0_RP1 = 0xf000a0b
        , MsgType_Data_NAK_CH = 0xf000a0c
        , MsgType_Data_ACK_CH = 0xf000a0d
        , MsgType_Data_ACK_PCH = 0xf000a0e
        , ACKD = 0xf000a0f
        , Out_SRQpacket = 0xf000a10
        , In_Ack = 0xf000a11
        , Out_RPpacket = 0xf000a12
        , In_AckSpecified = 0xf000a13
        , In_AkhPrime = 0xf000a14
        , In_Nak = 0xf000a15
        , In_Mps = 0xf000a16
        , ReqControlInfo = 0xf000a17
        , DataReq = 0xf000a18
        , ReqData = DataReq
        , DataRequest = DataReq
        , REQUEST_DATA = DataReq
        , AccessCtrl = 0xf000a19
        , COMMOUT = 0xf000a1a
        , COMMINPROP_ACK = 0xf000a1b
        , COMMIN = 0xf000a1c
        , DATAOUT = 0xf000a1d
        , Poll_Request = 0xf000a1e
        , POW_TRANSFER__EXTPOWER_PROFILE_CHANGE = 0x8e
        , PING__REQUEST = 0xf000a20
        , MSG_FSK_RESPONSE_PATTERN = 0xf000a21
        , ACKTransitiontostrongerPowerSource = 0xf000a22
        , Start_Nego = 0xf000a23
        , Start_Negotiation = Start_Nego
        , NegotiationStart = Start_Nego
        , Attention = 0xf000a24
        , Negotiate_NAK_Request = 0xf000a25
        , FSK_Configuration_Packet = 0xf000a26
        , CTRL_EPT = 0xf000a27
        , CTRL_CFG = 0xf000a28
        , STA_CURRENT = 0xf000a29
        , ASSERTION_RXPOWERSIGNAL = 0xf000a2a
        , STA_SEP = 0xf000a2b
        , PTU = 0xf000a2c
        , FAPP_CMD = 0xf000a2d
        , DIGESTS_Response = 0xf000a2e
        , CertificateResponse = 0xf000a2f
        , CERTIFICATE_Response = CertificateResponse
        , DIGESTS_Request = 0xf000a30
        , CERTIFICATE_Request = 0xf000a31
        , CHALLENGE_Request = 0xf000a32
        , CHALLENGE_Response = 0xf000a33
        , CHALLENGE_AUTH_Request = 0xf000a34
        , CHALLENGE_AUTH_Response = 0xf000a35
        , GET_DIGESTS = 0xf000a36
        , ERROR_Request = 0xf000a37
        , ERROR_Response = 0xf000a38
        , DIGESTS = 0xf000a39
        , MPP_GET_DIGETS = 0xf000a3a
        , MPP_DIGETS = 0xf000a3b
        , SRMPP_GET_DIGESTS = 0xf000a3c
        , SRMPP_DIGEST = 0xf000a3d
        , FPP_GET_DIGETS = 0xf000a3e
        , FPP_DIGETS = 0xf000a3f
        , Java_GET_DIGESTS = 0xf000a40
        , Java_DIGESTS = 0xf000a41
        , EPP_GET_DIGESTS = 0xf000a42
        , EPP_DIGESTS = 0xf000a43
        , power_transmitter_certificate = 0xf000a44
        , COM = 0xf000a45
        , Online_Status = 0xf000a46
        , USER_DEF_IDR_04 = 0xf000a47
        , USER_DEF_IDR_03 = 0xf000a48
        , USER_DEF_IDR_14 = 0xf000a49
        , USER_DEF_IDR_13 = 0xf000a4a
        , USER_DEF_IDR_24 = 0xf000a4b
        , USER_DEF_IDR_23 = 0xf000a4c
        , USER_DEF_IDR_34 = 0xf000a4d
        , USER_DEF_IDR_33 = 0xf000a4e
        , USER_DEF_IDR_44 = 0xf000a4f
        , USER_DEF_IDR_43 = 0xf000a50
        , USER_DEF_IDR_54 = 0xf000a51
        , USER_DEF_IDR_53 = 0xf000a52
        , USER_DEF_IDR_63 = 0xf000a53
        , USER_DEF_IDR_64 = 0xf000a54
        , QUERY_ID = 0xf000a55
        , BASIC_ID = 0xf000a56
        , AdcAppliedSignalMeasurement = 0xf000a57
        , TPx_SS_LS_State_Req = 0xf000a58
        , PTH05_ADC = 0xf000a59
        , AuthidentificationMsg = 0xf000a5a
        , PTH16730112_0100_ADC = 0xf000a5b
        , MPP_ADC_END = 0xf000a5c
        , APPPowerProfileAvailable = 0xf000a5d
        , GrlIdPingStats = 0xf000a5e
        , AckFreqFailure = 0xf000a5f
        , EpacketFreqFail = 0xf000a60
        , PrepPingReadyStatus = 0xf000a61
        , RenegoAckData = 0xf000a62
        , PTM = 0xf000a63
        , PRM = 0xf000a64
        , Transmitter_0x18 = 0xf000a65
        , Transmitter_0x19 = 0xf000a66
        , Transmitter_0x28 = 0xf000a67
        , Transmitter_0x29 = 0xf000a68
        , Transmitter_0x38 = 0xf000a69
        , Transmitter_0x48 = 0xf000a6a
        , Transmitter_0x58 = 0xf000a6b
        , Transmitter_0x68 = 0xf000a6c
        , Transmitter_0x78 = 0xf000a6d
        , EPP_RP = 0xf000a6e
        , IDH = 0xf000a6f
        , DAT8SL = 0xf000a70
        , DTH = 0xf000a71
        , DTO = 0xf000a72
        , ADL = 0xf000a73
        , CMD_ADT_QUERY_REQ = 0xf000a74
        , RSP_ADT_QUERY_ACK = 0xf000a75
        , CMD_ADT_DENY_REQ = 0xf000a76
        , RSP_ADT_DENY_ACK = 0xf000a77
        , CMD_ADT_LOCK_REQ = 0xf000a78
        , RSP_ADT_LOCK_ACK = 0xf000a79
        , CMD_ADT_WRITE_REQ = 0xf000a7a
        , RSP_ADT_WRITE_ACK = 0xf000a7b
        , CMD_ADT_UNLOCK_REQ = 0xf000a7c
        , RSP_ADT_UNLOCK_ACK = 0xf000a7d
        , CMD_ADT_ERASE_REQ = 0xf000a7e
        , RSP_ADT_ERASE_ACK = 0xf000a7f
        , CMD_ADT_STATUS_REQ = 0xf000a80
        , RSP_ADT_STATUS_ACK = 0xf000a81
        , RSP_ADT_READ_ACK = 0xf000a82
        , CMD_ADT_READ_REQ = 0xf000a83
        , MsgType_ADT_V11 = 0xf000a84
        , MsgType_ADT_V1E = 0xf000a85
        , MsgType_ADT_V1D = 0xf000a86
        , MsgType_ADT_V1C = 0xf000a87
        , MsgType_ADT_V1B = 0xf000a88
        , MsgType_ADT_V1A = 0xf000a89
        , MsgType_ADT_V19 = 0xf000a8a
        , MsgType_ADT_V18 = 0xf000a8b
        , MsgType_ADT_V17 = 0xf000a8c
        , MsgType_ADT_V16 = 0xf000a8d
        , MsgType_ADT_V15 = 0xf000a8e
        , MsgType_ADT_V14 = 0xf000a8f
        , MsgType_ADT_V13 = 0xf000a90
        , MsgType_ADT_V12 = 0xf000a91
        , MsgType_ADT_V10 = 0xf000a92
        , MsgType_FWAssersion_SS_Value = 0xf000a93
        , FWAssersion_ExecutionCnt = 0xf000a94
        , MsgType_qi_Paketmode = 0xf000a95
        , PTC = 0xf000a96
        , Ptc = PTC
        , ExtendedHeader = 0xf000a97
        , UEA = 0xf000a98
        , AFT = 0xf000a99
        , SBZ = 0xf000a9a
        , PTI = 0xf000a9b
        , PJC = 0xf000a9c
        , RAD = 0xf000a9d
        , PFC = 0xf000a9e
        , PNC = 0xf000a9f
        , PRC = 0xf000aa0
        , Detach_FFFD = 0xf000aa1
        , GTI_1a = 0xf000aa2
        , GET_19 = 0xf000aa3
        , EPT_13 = 0xf000aa4
        , DCT_11 = 0xf000aa5
        , DET_0f = 0xf000aa6
        , Attach_FFFC = 0xf000aa7
        , SBH = 0xf000aa8
        , NAT = 0xf000aa9
        , ReservedForFutureVersion = 0xf000aaa
        , RES235 = 0xf000aab
        , NCK_FFF5 = 0xf000aac
        , ACK_FFF4 = 0xf000aad
        , All_others = 0xf000aae
        , ATT_30 = 0xf000aaf
        , SDT_2e = 0xf000ab0
        , EXT_UNSIGN_BYT = 0xf000ab1
        , loopExceeded_C3_TPR = 0xf000ab2
        , isPresent_C3_TPR = 0xf000ab3
        , rectifiedVoltage_C3_TPR = 0xf000ab4
        , zLoadMag_C3_TPR = 0xf000ab5
        , measurement_C3_TPR = 0xf000ab6
        , measDone_C3_TPR = 0xf000ab7
        , pingTargetDone_C3_TPR = 0xf000ab8
        , TransmitterManufacturerInformationResponse_TPR = 0xf000ab9
        , qControl_C3_TPR = 0xf000aba
        , SetBias_TPR = 0xf000abb
        , XX_XX = 0xf000abc
        , eLoad_C3_TPR = 0xf000abd
        , PingACK = 0xf000abe
        , FrequencyHopped = 0xf000abf
        , RequestSpecificConfiguration = 0xf000ac0
        , E2ESETUPRESP = 0xf000ac1
        , CTRLREQ = 0xf000ac2
        , PPBS_Message = 0xf000ac3
        , PP_Message = 0xf000ac4
        , EVT_NOTIFICATION = 0xf000ac5
        , DPINGRESPONSE = 0xf000ac6
        , DPING = 0xf000ac7
        , QI_CTL_RRX = 0xf000ac8
        , QI_RP = 0xf000ac9
        , QI_ANALOACQTNPLGPM_PING = 0xf000aca
        , QI_SIG = 0xf000acb
        , QI_CI = 0xf000acc
        , PowerIn = 0xf000acd
        , OUT_POW = 0xf000ace
        , PowerOut = OUT_POW
        , GSXXXX = 0xf000acf
        , Pwr_Tx_End = 0xf000ad0
        , EndPwrTx = Pwr_Tx_End
        , END_POWER_TX = Pwr_Tx_End
        , StartUpConfigMsg = 0xf000ad1
        , TriggerTestCaseFilter = 0xf000ad2
        , ProtocolGaps = 0xf000ad3
        , ID0 = 0xf000ad4
        , COMM_XCE = 0xf000ad5
        , COMM_XCF = 0xf000ad6
        , PowerTransferControl = 0xf000ad7
        , POWER_TRANSFER_CONTROL = PowerTransferControl
        , POWER_CONTROL_CONTROL = 0xf000ad8
        , QI_APP = 0xf000ad9
        , noSupport = 0xf000ada
        , PTX_CPX_DET_SetReq = 0xf000adb
        , PTX_CPX_DATA_MsgInitialisation = 0xf000adc
        , PTX_CPX_DATA_MsgReject = 0xf000add
        , PTX_CPX_DATA_MsgDataReq = 0xf000ade
        , PTX_CPX_DATA_EOBNotification = 0xf000adf
        , PTX_CPX_DATA_RFU_2 = 0xf000ae0
        , QUAVILOR_SID_01_Packet = 0xf000ae1
        , Power_Transfer_Control_ID = 0xf000ae2
        , CtrlErrPkt = 0xf000ae3
        , CtrlError = CtrlErrPkt
        , MSG_CTRL_ERR = CtrlErrPkt
        , CtrlErr = CtrlErrPkt
        , QI_PROP = 0xf000ae4
        , QI_PROP_PPEX = 0xf000ae5
        , QI_PROP_PPID = 0xf000ae6
        , QI_PROP_PPSET = 0xf000ae7
        , LV_RCVR = 0xf000ae8
        , PPDE = 0xf000ae9
        , ProprietaryData = 0xf000aea
        , TimestampStatus = 0xf000aeb
        , MSG_CAPABILITY = 0xf000aec
        , CEofSig = 0xf000aed
        , TC1_Step_Current = 0xf000aee
        , VloadDataStart = 0xf000aef
        , ERR__Signal_Strength = 0xf000af0
        , RESPONSE_COMM_ERROR = 0xf000af1
        , CoControlError = 0xf000af2
        , DestroystreamID3 = 0xf000af3
        , ReceivedMsg = 0xf000af4
        , ReceivedPkt = ReceivedMsg
        , RECEIVED = ReceivedMsg
        , RCVD = ReceivedMsg
        , ReceivedPkt3 = 0xf000af5
        , PowerTransmitterDataPacket_GP = 0xf000af6
        , current_message_with_1_octet = 0xf000af7
        , two_octet_message = 0xf000af8
        , current_message_with_2_octet = 0xf000af9
        , FFSK_MSG = 0xf000afa
        , CA_DIGESTS_REQ = 0xf000afb
        , ADConfigStatus = 0xf000afc
        , ADC_INDICATION = 0xf000afd
        , AUTH_FC = 0xf000afe
        , PTX_XID = 0xf000aff
        , MPPControlError = 0xf000b00
        , MPP_CONTROL_ERROR_PKT = MPPControlError
        , GPIO_8 = 0xf000b01
        , EREV = 0xf000b02
        , MPPPowerTransferRestrictedConfiguration = 0xf000b03
        , ReceivedPowerTransferError = 0xf000b04
        , TestStep100 = 0xf000b05
        , TestMPPFSKAfterCEV = 0xf000b06
        , LFDPP = 0xf000b07
        , eFWStatusMsg = 0xf000b08
        , eExtCoilActionRespMsg = 0xf000b09
        , PC_V2 = 0xf000b0a
        , F_OP_M_V2 = 0xf000b0b
        , F_OP_V2 = 0xf000b0c
        , F_OP_T_V2 = 0xf000b0d
        , RP_9_LOAD = 0xf000b0e
        , RP_3_CE = 0xf000b0f
        , RP_6_DETECT = 0xf000b10
        , QI_SRQ_Request = 0xf000b11
        , QI_NAK1 = 0xf000b12
        , Auxiliary_Data_Transport_5o = 0x40
        , BSUT_Modulation_Band_Characteristics_Response_Message_fe = 0xf000b14
        , BSUTInfo = 0xf000b15
        , QI_Config_Response_51 = 0xf000b16
        , SRQ_GP_Response_Message_20 = 0xf000b17
        , Auxiliary_Data_Transport_6e = 0x41
        , RP_CDh = 0xf000b19
        , SF = 0xf000b1a
        , AS = 0xf000b1b
        , QIP_Msg_associated_with_this_phase = 0xf000b1c
        , CEPLUS = 0xf000b1d
        , _118E = 0xf000b1e
        , _119E = 0xf000b1f
        , _120E = 0xf000b20
        , _129E = 0xf000b21
        , _132E = 0xf000b22
        , _164E = 0xf000b23
        , _196E = 0xf000b24
        , AirTestResult = 0xf000b25
        , ADT_ACK = 0xf000b26
        , AirTestResult_Odd = 0xf000b27
        , GETM = 0xf000b28
        , GET_x80 = 0xf000b29
        , CAL_RSP = 0xf000b2a
        , PingFrame = 0xf000b2b
        , UNDEF = 0xf000b2c
        , IPP_SDP__UHBX_DATA_PKT = 0xf000b2d
        , CLOAK_DATA_PKT = 0xf000b2e
        , ASSER_CLOK_EXIT = 0xf000b2f
        , LP_DATA_PKT = 0xf000b30
        , IPP_SDP__SHUTDOWN = 0xf000b31
        , MSG_RESET_WITH_ROUTING = 0xf000b32
        , ASSER_BEFORERST = 0xf000b33
        , PPM_STR = 0xf000b34
        , ASSER_128KHZ = 0xf000b35
        , CPX_DATA_PKT = 0xf000b36
        , RPP__CFG = 0xf000b37
        , MSG_TYPE_RPP_CONFIG = RPP__CFG
        , IPP_SDP__IDENT = 0xf000b38
        , UHBX_DATA_PKT = 0xf000b39
        , IPP__CKD_BL = 0xf000b3a
        , UHBX_REC_UHB_DATA_PKT = 0xf000b3b
        , UHB_DATA_PKT = 0xf000b3c
        , RPPX_DAT = 0xf000b3d
        , RPP__DAT = 0xf000b3e
        , IPP_SDP__SETUP = 0xf000b3f
        , IPP__CKD = 0xf000b40
        , GeneralRequest_PTxID = 0xf000b41
        , InValid = 0xf000b42
        , EndPowerTransferConfiguration = 0xf000b43
        , CoilPwr_VPeak = 0xf000b44
        , Voltmatch_Started = 0xf000b45
        , General_Request_DataControl = 0xf000b46
        , DataControl_ChoiceOneHot = 0xf000b47
        , Configuration_DataControl = 0xf000b48
        , MPP_PowerControl_15W = 0xf000b49
        , Mode_Entry = 0xf000b4a
        , Mode_Exit = 0xf000b4b
        , Multi_Power_Slot_NFC_device = 0xf000b4c
        , Press_Signal = 0xf000b4d
        , MSM_ServiceRequest = 0xf000b4e
        , Idnetification_Packet = 0xf000b4f
        , MPP_FOD_Status = 0xf000b50
        , TPPConfigurationPkt = 0xf000b51
        , Configuration_DataInRsp = 0xf000b52
        , Invalid_Checksum_Packet = 0xf000b53
        , PTx_ControlError = 0xf000b54
        , PTx_SwitchDownCommand = 0xf000b55
        , PTx_Asserted_COILPWR_Capability = 0xf000b56
        , PTx_Assertion_Voltage = 0xf000b57
        , MPP_PTx = 0xf000b58
        , CTRL_IDEAL_SETTING = 0xf000b59
        , PRECTPPR_OFFSET = 0xf000b5a
        , XCE_VALUES = 0xf000b5b
        , OID_PLAP = 0xf000b5c
        , XC_VECV2U16 = 0xf000b5d
        , MPPEOPEncodedInImpp = 0xf000b5e
        , MPPFABEncodedInImpp = 0xf000b5f
        , MPPFA9EncodedInImpp = 0xf000b60
        , MPP_Default_Response = 0xf000b61
        , MPP_Response_ACK_Handshake_Pattern = 0xf000b62
        , ShutdownEOP = 0xf000b63
        , DigitalPingResponseDataPacket = 0xf000b64
        , CPS2SPPRDPkt = 0xf000b65
        , EXTPLT360_SS = 0xf000b66
        , MsgTCompflag = 0xf000b67
        , SSC = 0xf000b68
        , PTx_Assertion_Pulse_Frequency = 0xf000b69
        , PTx_Assertion_DPCalError = 0xf000b6a
        , PTx_Assertion_TFOHotTemp = 0xf000b6b
        , PTx_Assertion_ControlStabilized = 0xf000b6c
        , EXTPLT360_PT = 0xf000b6d
        , XCEIdeal = 0xf000b6e
        , XCE_IDEAL = XCEIdeal
        , QUIETL = 0xf000b6f
        , ObservedInvVolt_Foregin_Object = 0xf000b70
        , A = 0xf000b71
        , QiCalibrationInfoEnd = 0xf000b72
        , QiCalibrationInfoStart = 0xf000b73
        , AuthRespFSK_Coil1 = 0xf000b74
        , PrUnitary_1 = 0xf000b75
        , PTxIdentificationExtendedPacket_1 = 0xf000b76
        , RPPControl = 0xf000b77
        , ACK_Rx = 0xf000b78
        , ACK_Tx = 0xf000b79
        , AlertMessage_Rx = 0xf000b7a
        , AlertMessage_Tx = 0xf000b7b
        , NAK_Rx = 0xf000b7c
        , NAK_Tx = 0xf000b7d
        , Negotiable_Rx = 0xf000b7e
        , Negotiable_Tx = 0xf000b7f
        , None_Rx = 0xf000b80
        , None_Tx = 0xf000b81
        , ADT_Rx = 0xf000b82
        , ADT_Tx = 0xf000b83
        , MSGTYPE_EPT_0000_0110 = 0xf000b84
        , MSGTYPE_EPT_0000_0111 = 0xf000b85
        , MSGTYPE_EPT_0000_1001 = 0xf000b86
        , MSGTYPE_EPT_0000_1000 = 0xf000b87
        , MSGTYPE_EPT_0000_1111 = 0xf000b88
        , MSGTYPE_EPT_0000_1110 = 0xf000b89
        , MSGTYPE_EPT_0001_0111 = 0xf000b8a
        , MSGTYPE_EPT_0001_0110 = 0xf000b8b
        , MSGTYPE_EPT_0001_1001 = 0xf000b8c
        , MSGTYPE_EPT_0001_1000 = 0xf000b8d
        , MSGTYPE_EPT_0001_1111 = 0xf000b8e
        , MSGTYPE_EPT_0001_1110 = 0xf000b8f
        , MSGTYPE_TRAINING_DRSS = 0xf000b90
        , MSGTYPE_DIGEST_REQ = 0xf000b91
        , VOut = 0xf000b92
        , SPC_PROPRIETARY_NEGOTIATION_360 = 0xf000b93
        , SPC_PROPRIETARY_SERVICE_REQUEST = 0xf000b94
        , LP_COIL_FERTOD = 0xf000b95
        , POWER_TRANSMITTING_STARTING = 0xf000b96
        , SPC_PROPRIETARY_CHARGE_STATUS = 0xf000b97
        , LP_RECTIFIERVOLTAGE_ROCTEST = 0xf000b98
        , MSG_ID_POWER_SIGNAL = 0xf000b99
        , MSG_ID_SAR_8bit = 0xf000b9a
        , FODDetectedPacket = 0xf000b9b
        , InitializationRequired = 0xf000b9c
        , ParallelPowerReductionPacket = 0xf000b9d
        , ParallelPowerControlPacket = 0xf000b9e
        , PRUChangeParametersPacket = 0xf000b9f
        , PTxGetPTXXIDPacket = 0xf000ba0
        , ActivePowerTransferRequestPacket = 0xf000ba1
        , PTxReportPacketwithEXID = 0xf000ba2
        , NegotiatedPowerPacket = 0xf000ba3
        , InAssertionStatePacket = 0xf000ba4
        , FSKPingPacket = 0xf000ba5
        , PPWithComPacket = 0xf000ba6
        , RI_DTX_RefOperatingFrequency = 0xf000ba7
        , MSG_ID_SAR_RELEASE = 0xf000ba8
        , MSG_ID_SAR_FSK_31 = 0xf000ba9
        , MSG_ID_SAR_FSK_ATN = 0xf000baa
        , MSG_ID_SAR_Mapped = 0xf000bab
        , MSG_ID_SET_CONFIG_RESPONSE = 0xf000bac
        , MSG_ID_SAR_DSD = 0xf000bad
        , MSG_ID_SET_CONFIG_RESPONSE_w_optional_args = 0xf000bae
        , MSG_ID_PT_IND = 0xf000baf
        , MSG_ID_DSR = 0xf000bb0
        , DCP_SRQ = 0xf000bb1
        , DCP_EOP_Cloak = 0xf000bb2
        , EOP_FlagByte = 0xf000bb3
        , PTX_Confirm_Removal = 0xf000bb4
        , PINGReq_Response = 0xf000bb5
        , CONFIGSTART_Data_none = 0xf000bb6
        , NeAdDataMppNeg2 = 0xf000bb7
        , LoadRampComplete = 0xf000bb8
        , NeDataMppNegCommon = 0xf000bb9
        , Ping_Response_Ack = 0xf000bba
        , CloakFlag = 0xf000bbb
        , PtReportingPacket = 0xf000bbc
        , MppNegMsgIn = 0xf000bbd
        , MppNegMsgOut = 0xf000bbe
        , NeAdDataMppNeg3 = 0xf000bbf
        , id_msg_XCE = 0xf000bc0
        , XCE_ID = id_msg_XCE
        , id_assertion_xcevIdeal = 0xf000bc1
        , id_assertion_ctChksumInverted = 0xf000bc2
        , id_msg_0fe2 = 0xf000bc3
        , negconfigpacket = 0xf000bc4
        , ldoenablepacket = 0xf000bc5
        , xceidentify = 0xf000bc6
        , xceIdentityPkt = 0xf000bc7
        , MPPNak = 0xf000bc8
        , MPP_Nak = MPPNak
        , MPP_NAK = MPPNak
        , MPP_HI_NEGO_RTR = 0xf000bc9
        , MPPRTR = 0xf000bca
        , MPPNeg = 0xf000bcb
        , MPPCMD = 0xf000bcc
        , NCAF = 0xf000bcd
        , NCAE = 0xf000bce
        , ATN_POLL = 0xf000bcf
        , RESPONSE = 0xf000bd0
        , RPTH = 0xf000bd1
        , SVC = 0xf000bd2
        , CED2 = 0xf000bd3
        , MPP_RPP = 0xf000bd4
        , MPP_Ramp_End = 0xf000bd5
        , MPP_V_Ideal = 0xf000bd6
        , SED = 0xf000bd7
        , ADE = 0xf000bd8
        , SDSRACK = 0xf000bd9
        , S_ADT_1 = 0xf000bda
        , S_ADT_2 = 0xf000bdb
        , S_ADT_3 = 0xf000bdc
        , S_ADT_4 = 0xf000bdd
        , S_ADT_5 = 0xf000bde
        , EPP_xdScrq = 0xf000bdf
        , PTx_STATIC_XC = 0xf000be0
        , MPP_Spec_ReservedFA = 0xf000be1
        , FOD_CollMeas = 0xf000be2
        , MPP_DATA_360kHz = 0xf000be3
        , Chg_Status = 0xf000be4
        , CPP = 0xf000be5
        , MPPXceIdeal = 0xf000be6
        , MPP_IDEAL_XCE = MPPXceIdeal
        , PLAReply = 0xf000be7
        , MPPPpDynamicOffsetA = 0xf000be8
        , id_msg_5b90 = 0xf000be9
        , id_msg091e = 0xf000bea
        , id_msg_ab08 = 0xf000beb
        , id_msg_ab07 = 0xf000bec
        , id_msg_0001 = 0xf000bed
        , Dynamic_Control = 0xf000bee
        , Sent_Received_PLA = 0xf000bef
        , Neg_Ack = 0xf000bf0
        , MPP_Xhlf = 0xf000bf1
        , MPP_Atn = 0xf000bf2
        , FWMSGWAITTIME = 0xf000bf3
        , XIDrx = 0xf000bf4
        , TaskBoardIA = 0xf000bf5
        , PowerSettle = 0xf000bf6
        , NOT_0_ACK = 0xf000bf7
        , MPP_EXT_IDNFCN_PKT = 0xf000bf8
        , MPP_IDEAL_REGULATED_NEG = 0xf000bf9
        , MPP_PROP_RCVD_PWR_PKT = 0xf000bfa
        , MPP_ASSERT_FREQ_VALUES = 0xf000bfb
        , SRQ_MPP = 0xf000bfc
        , UserPlacedPtxconfirmation = 0xf000bfd
        , CFG_X_MPP = 0xf000bfe
        , OPTIONAL_CONFIGURATION = 0xf000bff
        , GET64_MANDATORY = 0xf000c00
        , Set_StatusRequest = 0xf000c01
        , ACK_SROL = 0xf000c02
        , GetStatus = 0xf000c03
        , StatusResponse = 0xf000c04
        , ReadCoil = 0xf000c05
        , qIConfiguration_FF23 = 0xf000c06
        , qISpecificRequest_0020 = 0xf000c07
        , qIResponseCode_AB07 = 0xf000c08
        , qIEndPowerTransfer_03 = 0xf000c09
        , qIPowerReception_FF3F = 0xf000c0a
        , qIConfigurationPacket_FF24 = 0xf000c0b
        , Wrong_EPT_EPTrst = 0xf000c0c
        , WrongEPT_EPTrstZeroReason = 0xf000c0d
        , Wrong_EPT_EPTpsWrongByte3BMaxP = 0xf000c0e
        , GetHostIdentification = 0xf000c0f
        , XGET_REQUEST = 0xf000c10
        , XDATA = 0xf000c11
        , ELOAD_POWER = 0xf000c12
        , XERR_ABORT = 0xf000c13
        , MPP_GetXid = 0xf000c14
        , MPP_PTX_XID = 0xf000c15
        , PTX_ID = 0xf000c16
        , XID_Extended_ID = 0xf000c17
        , SRQ_FreqSelection = 0xf000c18
        , SRQ_NegotiationComplete = 0xf000c19
        , MPP_OpCmd_ECAP = 0xf000c1a
        , BPP_Power_Control_Hold_Off = 0xf000c1b
        , PTx_Ack = 0xf000c1c
        , PTx_Nak = 0xf000c1d
        , ExtendedXID = 0xf000c1e
        , SetFrequency = 0xf000c1f
        , EPTRequest = 0xf000c20
        , AssertionMessage = 0xf000c21
        , GetECAP = 0xf000c22
        , PTxECAP = 0xf000c23
        , COM_PROTVERSION = 0xf000c24
        , EPT_rep = 0xf000c25
        , NegoPXIDPacket = 0xf000c26
        , GET_UUID = 0xf000c27
        , MPP_ACK_Response = 0xf000c28
        , qIIdentificationPacket_0600 = 0xf000c29
        , qIExtendedIdentificationPacket_0FF6 = 0xf000c2a
        , qIDataPacket_FF30 = 0xf000c2b
        , qIModulationControl_51 = 0xf000c2c
        , qIFODFSK_AB10 = 0xf000c2d
        , MPP_TX_MSG = 0xf000c2e
        , MPP_RX_MSG = 0xf000c2f
        , MPP_GET_REQUEST = 0xf000c30
        , MPP_GetRequest = MPP_GET_REQUEST
        , MPP_TX_MSG2 = 0xf000c31
        , XTPS = 0xf000c32
        , CommunicationsAssertionInformation = 0xf000c33
        , DurningPowerTransfer = 0xf000c34
        , FODandShortCircuitAssertionInformation = 0xf000c35
        , PowerTransferControls = 0xf000c36
        , NegotiationControls = 0xf000c37
        , XPowerTransferPhaseEntered = 0xf000c38
        , CFGAck1 = 0xf000c39
        , CFGAck2 = 0xf000c3a
        , CFGMPP1 = 0xf000c3b
        , GetErrorStatus = 0xf000c3c
        , ReShutdwnPing = 0xf000c3d
        , QI_MSG_FORWARD_ACTIVE = 0xf000c3e
        , QI_MSG_REVERSE_POWER_LIMIT = 0xf000c3f
        , ABS_GAIN_UPDATE = 0xf000c40
        , PING_START = 0xf000c41
        , ASSERTION_PP_STATE = 0xf000c42
        , ASSERTION_SS_PING = 0xf000c43
        , ASSERTION_MPRESP_PING = 0xf000c44
        , P140StaticMode = 0xf000c45
        , SendASKRC = 0xf000c46
        , EPT_LitePing = 0xf000c47
        , EPT_FSK = 0xf000c48
        , V_EPT_Mand_Signal_ON_OFF = 0xf000c49
        , V_EPT_LoadRamp = 0xf000c4a
        , xCE_idealComparator = 0xf000c4b
        , configurationcontrol = 0xf000c4c
        , FWasst_Timeout = 0xf000c4d
        , FWasst_load_ramp_end_mA = 0xf000c4e
        , XPTERR = 0xf000c4f
        , XCEMessage = 0xf000c50
        , ConfigurationMessage = 0xf000c51
        , EndPowerTransferMessage = 0xf000c52
        , MPP_STRUCUTURE_SINGLE_PACKET = 0xf000c53
        , MPP_SID_Defenition = 0xf000c54
        , XCE_Transmit3weight = 0xf000c55
        , LBT_IdAndConfiguration = 0xf000c56
        , assersion_CE_XCE_EXT_POWER_RAMP_END = 0xf000c57
        , Assersion_XCE_IDEALIZED = 0xf000c58
        , CEPsusxcevId = 0xf000c59
        , xceV = 0xf000c5a
        , RecPwr = 0xf000c5b
        , plaId = 0xf000c5c
        , aciId = 0xf000c5d
        , pteAciId = 0xf000c5e
        , PowerBasedAlignmentData = 0xf000c5f
        , LoadRamp = 0xf000c60
        , Application = 0xf000c61
        , PLA_timeout = 0xf000c62
        , RenegRqst = 0xf000c63
        , CEPid = 0xf000c64
        , ex_SilencePeriod = 0xf000c65
        , ex_ReduceApplieddelPwr = 0xf000c66
        , ExtendedConfigurationMessage = 0xf000c67
        , MPP_FSK_Pattern = 0xf000c68
        , uS_CE = 0xf000c69
        , extnd_XID = 0xf000c6a
        , Extnded_ID_PRU = 0xf000c6b
        , REQ_xCPx_CAP_PTU = 0xf000c6c
        , uS_PTU_Pwr_Trfr = 0xf000c6d
        , prg_PTU = 0xf000c6e
        , mpp_LDR_end = 0xf000c6f
        , xcvideal = 0xf000c70
        , uS_REQ_STOP = 0xf000c71
        , ID_PACKET_EXTENTION = 0xf000c72
        , STARTPOWERTRANSFER = 0xf000c73
        , LOAD_RAMP_REQUEST = 0xf000c74
        , PROP_CLASS_HDR = 0xf000c75
        , REN_PACKET = 0xf000c76
        , ECAP_REN = 0xf000c77
        , XID_ECAP_REN = 0xf000c78
        , ECAP_RESPONSE = 0xf000c79
        , PLAP_RESPONSE = 0xf000c7a
        , PROP_ERROR_CAPABILITIES = 0xf000c7b
        , Extract_vload1_success = 0xf000c7c
        , XCE_vload_ideal_and_vrect_min_level1 = 0xf000c7d
        , ErorResponsepktType = 0xf000c7e
        , PropridatyTestEvent = 0xf000c7f
        , QPP_CTRL_XID = 0xf000c80
        , AST_PTX_PS_REMOVED = 0xf000c81
        , AST_PTX_PING_START = 0xf000c82
        , RPP_PWR_CTRL_PCH = 0xf000c83
        , AST_PTX_LOAD_RAMP_START = 0xf000c84
        , AST_PTX_POW_STABLE_DET = 0xf000c85
        , RPP_CRTL_PNEG = 0xf000c86
        , QPP_CTRL_ECAP = 0xf000c87
        , RPP_PWR_CTRL_GET = 0xf000c88
        , QPP_CTRL_PLAP = 0xf000c89
        , MPP_RESTRICTED_PT = 0xf000c8a
        , AST_ON_URO_10mV = 0xf000c8b
        , Startup = 0xf000c8c
        , SetLoadPLAInfo = 0xf000c8d
        , MppFODInfo = 0xf000c8e
        , StartTestCaseMsgEnt_Ack_MsgType = 0xf000c8f
        , MPP_MSG_PWM_COMMAND_0110 = 0xf000c90
        , PPP_PTHL = 0xf000c91
        , PLA_ACK = 0xf000c92
        , MSGTYPE_PPT = 0xf000c93
        , MSGTYPE_DETACH = 0xf000c94
        , ASSERTION_MSGTYPE_INITIALIZE = 0xf000c95
        , ASSERTION_MSGTYPE_LOADRAMP_END = 0xf000c96
        , ASSERTION_MSGTYPE_VIDEAL = 0xf000c97
        , MSGTYPE_EPT = 0xf000c98
        , MSGTYPE_PLA = 0xf000c99
        , MPPIdentificationandConfigurationConfirmationMessage = 0xf000c9a
        , PropRequestMessage = 0xf000c9b
        , GRQ_PTX_ID = 0xf000c9c
        , MPP_ADVT = 0xf000c9d
        , EPR_RENEGOTIATE_REQUEST = 0xf000c9e
        , MPP_NEGO_END = 0xf000c9f
        , TXValidReceivedPowerMsg = 0xf000ca0
        , PTx_Confirmation = 0xf000ca1
        , Cloak_Response = 0xf000ca2
        , EPR_MISSING_CAPABILITY = 0xf000ca3
        , PTX_PLACED = 0xf000ca4
        , Test_Response = 0xf000ca5
        , Test_Response_AtnId = 0xf000ca6
        , CTRL_UPDATE_TOKEN = 0xf000ca7
        , RECTIFIER_PARMS_PTU = 0xf000ca8
        , STAT_TAP_PN = 0xf000ca9
        , RCPN = 0xf000caa
        , CC_OK = 0xf000cab
        , CTRL_TAP_PN = 0xf000cac
        , MsgStopTiming = 0xf000cad
        , ctrl_clkRateRef = 0xf000cae
        , ACK_FOD = 0xf000caf
        , EPT_Renegotiate = 0xf000cb0
        , DataX_Config = 0xf000cb1
        , GetX = 0xf000cb2
        , WHATWEREYOUDOING = 0xf000cb3
        , PseudoXID = 0xf000cb4
        , ARQ = 0xf000cb5
        , RPT_Depth = 0xf000cb6
        , S_Reping = 0xf000cb7
        , S_IDReq = 0xf000cb8
        , ID_HDR = 0xf000cb9
        , XID_Selector = 0xf000cba
        , PowerTxObject = 0xf000cbb
        , CS_XID = 0xf000cbc
        , MPP_ACKFSK = 0xf000cbd
        , RenewPowerPTX = 0xf000cbe
        , PTX_INFO = 0xf000cbf
        , MPP_MPPDescriptor = 0xf000cc0
        , RETURNDATA = 0xf000cc1
        , NearField_Power_Reduction = 0xf000cc2
        , MPPACK_FSK_Preamble = 0xf000cc3
        , EPT_Complete_128kHz = 0xf000cc4
        , FAR_Field_Power_Reduction = 0xf000cc5
        , ePTx_XCE = 0xf000cc6
        , eXID_2p = 0xf000cc7
        , eID_2p = 0xf000cc8
        , ePingAfterPinterrupt = 0xf000cc9
        , ePCH_x = 0xf000cca
        , PhaseSummary_QC = 0xf000ccb
        , EpcMessage = 0xf000ccc
        , PowerSignalRemoved = 0xf000ccd
        , Power_Signal_Removed = PowerSignalRemoved
        , DigitalPing360kHz = 0xf000cce
        , FSKMPPLoadRampEnd = 0xf000ccf
        , xCEV_ideal = 0xf000cd0
        , M_CE = 0xf000cd1
        , M_MPP_ExtendedIndentificationPacket = 0xf000cd2
        , M_fdp_identificationPAcket = 0xf000cd3
        , M_ssdp_Mpp_Mpp_ReceiverRemovePowerSignalRestart = 0xf000cd4
        , M_SRP = 0xf000cd5
        , M_ccp = 0xf000cd6
        , M_fod_Mpp_FODGoodResultPacket = 0xf000cd7
        , SingleModeExtendedIdentificationPkt = 0xf000cd8
        , SingleModeIDenticationPkt = 0xf000cd9
        , RCE = 0xf000cda
        , LoadRampStart = 0xf000cdb
        , XpwrChangeSuccess = 0xf000cdc
        , REG = 0xf000cdd
        , ExtendedCalibrationPkt = 0xf000cde
        , EPP_ECAP = 0xf000cdf
        , EPP_PLAP = 0xf000ce0
        , HeloPkt = 0xf000ce1
        , UROPTX = 0xf000ce2
        , eMPP_powerTransmitterSignalStrengthPacket = 0xf000ce3
        , eMPP_chargeStatusPacket = 0xf000ce4
        , eMPP_powerReceiverControlDataPacket = 0xf000ce5
        , eMPP_powerTransmitterConfigurationPacket = 0xf000ce6
        , PRx = 0xf000ce7
        , MPP_SystemRequests = 0xf000ce8
        , MPP_SystemRequestResponses = 0xf000ce9
        , MPP_CommunicationsAndControl = 0xf000cea
        , DR_GET_PTX_XID = 0xf000ceb
        , DR_PTX_XID = 0xf000cec
        , Test_Setup = 0xf000ced
        , PLA_2_Power_Level_Change_Request = 0xf000cee
        , MPP_Offset = 0xf000cef
        , PCAL = 0xf000cf0
        , MPP_XCE_Idle = 0xf000cf1
        , EPP_ReservedSet_ID8a = 0xf000cf2
        , EPP_RESERVED = 0xf000cf3
        , PDET = 0xf000cf4
        , SADTq = 0xf000cf5
        , SADT = 0xf000cf6
        , SCoolAq = 0xf000cf7
        , SCoolAS = 0xf000cf8
        , HSDTq = 0xf000cf9
        , HSDT = 0xf000cfa
        , SRQ_PLA = 0xf000cfb
        , An_ACK = 0xf000cfc
        , An_NAK = 0xf000cfd
        , An_DATA = 0xf000cfe
        , An_MODECAP = 0xf000cff
        , BIST_REPORT_HPM_FOD_CXP_ESA = 0xf000d00
        , HPM_ESA = 0xf000d01
        , PROPRIETARY_MSGS = 0xf000d02
        , IMPROVED_POWER_TRANSFER = 0xf000d03
        , QIG_PT_PROP = 0xf000d04
        , ID_REPORT = 0xf000d05
        , Report_ID = ID_REPORT
        , BPP_ST = 0xf000d06
        , BPP_IID = 0xf000d07
        , NOT_SET = 0xf000d08
        , SendPing = 0xf000d09
        , PowerModeExtCapabilities = 0xf000d0a
        , PowerModeChangeRequest = 0xf000d0b
        , A5_A51000 = 0xf000d0c
        , Data_Fault = 0xf000d0d
        , CAS = 0xf000d0e
        , POWER_SIGNAL = 0xf000d0f
        , Power_Signal = POWER_SIGNAL
        , XCE_CAL = 0xf000d10
        , XCE_CALRSP = 0xf000d11
        , Ping_End = 0xf000d12
        , ServiceReq = 0xf000d13
        , Service_Request = ServiceReq
        , ServiceRequest = ServiceReq
        , XCE_3_0 = 0xf000d14
        , Power_Detach = 0xf000d15
        , CommandatedLoad_Applied = 0xf000d16
        , QiPowerControlChargeStatus = 0xf000d17
        , Acknowledge = 0xf000d18
        , DigitalSpecificData_Control = 0xf000d19
        , Get_ModeXcap_Request = 0xf000d1a
        , Change_State_Request = 0xf000d1b
        , XCE_Event = 0xf000d1c
        , comTRNSFR_ReqComPhaseEntryMSG = 0xf000d1d
        , comTRNSFR_VSetInCloakKFreqPingMSG = 0xf000d1e
        , CloakEntryPacket = 0xf000d1f
        , MSG_ASK_PING_CLOAK_ACK = 0xf000d20
        , FSK_SYNC_PING_MESSAGE = 0xf000d21
        , MSG_ASK_PING_CLOAK = 0xf000d22
        , qHBPE2 = 0xf000d23
        , qSSPP = 0xf000d24
        , qFOPQ8 = 0xf000d25
        , Get_PtxMaxPwrDissipationThreshold = 0xf000d26
        , Get_Q_AccuratePingDC = 0xf000d27
        , Get_PtxStatus = 0xf000d28
        , comPRU_STATUSMSG = 0xf000d29
        , comUnknownMsg = 0xf000d2a
        , comDATA = 0xf000d2b
        , ReportedFreqOPPacket = 0xf000d2c
        , UNDF = 0xf000d2d
        , ENDP = 0xf000d2e
        , MPP_CAL_ENTER_CMD = 0xf000d2f
        , MPP_CAL_ENTER_RSP = 0xf000d30
        , MPP_MODECAP = 0xf000d31
        , MPP_360_ID = 0xf000d32
        , PTxInitiatedGetReq = 0xf000d33
        , PTxMatedQResultResponse = 0xf000d34
        , CalibrationControl = 0xf000d35
        , PropSet_Def_NoSig = 0xf000d36
        , PropSet_Def = 0xf000d37
        , Prop_Def_PLA2 = 0xf000d38
        , PropGet_Def = 0xf000d39
        , DataRejected = 0xf000d3a
        , PowerControlStart = 0xf000d3b
        , Crx = 0xf000d3c
        , XCEEntry = 0xf000d3d
        , CONTROL_ERROR_CODE = 0xf000d3e
        , OTHER_EXIT_PACKUPDATEDMSG = 0xf000d3f
        , OTHER_TPREFPACKET = 0xf000d40
        , MP_NAK = 0xf000d41
        , TPP_x_Sig = 0xf000d42
        , SSQ = 0xf000d43
        , SRQ_R2 = 0xf000d44
        , SRQ_verSel = 0xf000d45
        , SRQ_prc_dac = 0xf000d46
        , FW2 = 0xf000d47
        , SRQ_Control_ACK = 0xf000d48
        , SRQ_Control_NAK = 0xf000d49
        , SRQ_Control_ND = 0xf000d4a
        , SRQ_DMP_Version_Selection = 0xf000d4b
        , PTxPLA_2Parameters = 0xf000d4c
        , AcknowledgeSignalStrengthPacket = 0xf000d4d
        , AcknowledgeInvalidChecksum = 0xf000d4e
        , ProprietaryXceCommandMessage = 0xf000d4f
        , ID_PRMC = 0xf000d50
        , PING360kHz = 0xf000d51
        , PLA_0RC1FSK = 0xf000d52
        , Packet16Bytes = 0xf000d53
        , Next_Cntrl_Err_Pkt = 0xf000d54
        , ActtoCmdtoDetect = 0xf000d55
        , _WPC_EPT = 0xf000d56
        , _WPC_ExecutionStart = 0xf000d57
        , CPF = 0xf000d58
        , PRU_ALERT = 0xf000d59
        , FW_GainMeasurement_v2_2_1 = 0xf000d5a
        , PCH_160 = 0xf000d5b
        , FW_XCE_To_Ideal_v2_3 = 0xf000d5c
        , FW_XCE_To_Ideal_v2_2 = 0xf000d5d
        , ACK_497 = 0xf000d5e
        , ACK_495B = 0xf000d5f
        , PPM_INIT = 0xf000d60
        , VERIFY_PWR_CTRL_STABALISES = 0xf000d61
        , PPPCM_CONFIRMED = 0xf000d62
        , END_POWER_TRANSFER_ReconfigurePowerTransmittingPhase = 0xf000d63
        , POWERING_PROPAGATION_CONFIRMED = 0xf000d64
        , PTX_DUT_LOADS_POWER_GUARANTEE_since_PTX_DUT_SUPPORTS_GUARANTEED_POWER = 0xf000d65
        , PRL = 0xf000d66
        , MSG_ID_CAL_ENTER_REQ = 0xf000d67
        , MSG_ID_MODECAP = 0xf000d68
        , MSG_ID_GET_REQ = 0xf000d69
        , MSG_ID_RSP_REQ = 0xf000d6a
        , MSG_ID_CAL_COMMIT_REQ = 0xf000d6b
        , Temperature_Info = 0xf000d6c
        , NegotiatedPowerLevelAlert_NeitherXNorY = 0xf000d6d
        , AcknowledgeAttention = 0xf000d6e
        , Offset = 0xf000d6f
        , CFG_DOD_PRECT_PT = 0xf000d70
        , SCP_2_PACKET = 0xf000d71
        , CFG_Temp_RTD_TYPE = 0xf000d72
        , msg_type_data_stream_control = 0xf000d73
        , msg_type_stream_data = 0xf000d74
        , msg_type_stream_data_cont = 0xf000d75
        , msg_type_capabilities = 0xf000d76
        , Capabilities = msg_type_capabilities
        , msg_type_Extended1 = 0xf000d77
        , EPT_ACK_WAIT_LONG = 0xf000d78
        , EPP_ID = 0xf000d79
        , msg_type_cloaked_power_transfer_end = 0xf000d7a
        , RenegotiationResponse = 0xf000d7b
        , MPP_TestResponse = 0xf000d7c
        , VoltageDropTriggerPacket = 0xf000d7d
        , SSTRENGTH = 0xc8
        , PRUCompatibleMode = 0xf000d7f
        , ACKMSGID = 0xf000d80
        , NAKMSGID = 0xf000d81
        , MPPMSGID = 0xf000d82
        , GetErr = 0xf000d83
        , ERRMSGID = 0xf000d84
        , IDT = 0xf000d85
        , RXSTAT = 0xf000d86
        , MPP_GeneralRequestResponsePacket = 0xf000d87
        , MPP_NegotiationPowerPacket = 0xf000d88
        , PRUDynamic = 0x94
        , AdEx = 0x3b
        , PTXProprietary = 0xf000d8b
        , PRUAuthenticate = 0xf000d8c
        , PRUAuthenticateResponse = 0xf000d8d
        , GenProprietary = 0x52
        , PTXReset = 0xf000d8f
        , GetSSTRENGTH = 0x53
        , DigPingControl = 0x4e
        , MPP_AcknowledgePacket = 0xf000d92
        , IdReq = 0xf000d93
        , IdentificationRequest = IdReq
        , ID_Request = IdReq
        , msg_TPconfiguration_packet = 0xf000d94
        , msg_typeRxPmaximumPowerPMax = 0xf000d95
        , msg_typeRxExpectedPower = 0xf000d96
        , RSP = 0xf000d97
        , CAL_ENTER_RSP_V2 = 0xf000d98
        , PowerTransmitterSignalingState = 0xf000d99
        , CCD_SENT = 0xf000d9a
        , DigestsSrvcSpcfcMode2 = 0xf000d9b
        , DigestsSrvcSpcfcMode1 = 0xf000d9c
        , DigestsSrvcSpcfcMode4 = 0xf000d9d
        , DigestsSrvcSpcfcMode3 = 0xf000d9e
        , DigestsSrvcSpcfcMode6 = 0xf000d9f
        , DigestsSrvcSpcfcMode5 = 0xf000da0
        , DigestsSrvcSpcfcMode8 = 0xf000da1
        , DigestsSrvcSpcfcMode7 = 0xf000da2
        , DigestsSrvcSpcfcMode10 = 0xf000da3
        , DigestsSrvcSpcfcMode9 = 0xf000da4
        , DigestsSrvcSpcfcMode12 = 0xf000da5
        , DigestsSrvcSpcfcMode11 = 0xf000da6
        , DigestsSrvcSpcfcMode13 = 0xf000da7
        , DigestsSrvcSpcfcRlyExt = 0xf000da8
        , ePOL = 0xf000da9
        , EndPwrTrsfSlot = 0xf000daa
        , NUL = 0xf000dab
        , Power_Txm_Sync = 0xf000dac
        , Unk = 0xf000dad
        , Setup_Phase = 0xf000dae
        , EOCPT = 0xf000daf
        , _GeneralRequest_CAP_Data = 0xf000db0
        , _FWPowerRemoved = 0xf000db1
        , _Disparity_Data = 0xf000db2
        , _Additional_Config_Data_1_Even = 0xf000db3
        , AuxDataTransport001o_ID23 = 0xf000db4
        , EndPowerTransfer5ms_ID4105 = 0xf000db5
        , EndPowerTransferPacket_ID4066 = 0xf000db6
        , ProprietaryPackettypesfromIUToverPerndantUART1e_ID24 = 0xf000db7
        , ProprietaryPackettypesfromIUToverPerndantUART1o_ID25 = 0xf000db8
        , SpecificRequestDataPacketfromIUToverBTLEso_ID32 = 0xf000db9
        , FWAssertMsg = 0xf000dba
        , Type_000_32MSG = 0xf000dbb
        , AuxDatTran = 0xf000dbc
        , AuxDat2tran = 0xf000dbd
        , PropEven = 0x9c
        , PropOdd = 0x9d
        , ADT3_Even = 0xb
        , ADT_Even_3 = ADT3_Even
        , ADT_03_Odd_Transport = 0xf
        , Proprietary_03 = 0xa8
        , ADT_04_Even_Transport = 0x10
        , ADT_04_Odd_Transport = 0x11
        , QiIllegalPkt72 = 0xad
        , Qilast41 = 0xf000dc6
        , Qi65 = 0xf000dc7
        , QiIllegalPkt81 = 0xf000dc8
        , QiIllegalPkt84 = 0xf000dc9
        , QiIllegalPkt85 = 0xf000dca
        , MsgCoilVoltageError = 0xf000dcb
        , MsgPTx_Termination = 0xf000dcc
        , MsgPropPrTx_Type5 = 0x7a
        , e_type_IllegalPacketTest_Am = 0xf000dce
        , e_type_Dll_Command_Response = 0xf000dcf
        , e_type_Detach = 0xf000dd0
        , e_type_IllegalPacketTest_Proprietary = 0xf000dd1
        , e_type_IllegalPacketTest_Am2 = 0xf000dd2
        , e_type_IllegalPacketTest_Am2_Odd = 0xf000dd3
        , Framework_012_Assertion_50ms = 0xf000dd4
        , PowerControl_Reset_Packet = 0xf000dd5
        , UnidentifiedXID = 0xf000dd6
        , Fixed_PackegeType = 0xf000dd7
        , QI_COMMAND = 0xf000dd8
        , QI_Command = QI_COMMAND
        , ASSERTION_S2P_LOW = 0xf000dd9
        , DETACHING_REGISTRATION = 0xf000dda
        , IDENTIFICATION_DATA = 0xf000ddb
        , DataID = IDENTIFICATION_DATA
        , BSUT_CONFIGURATION_DATA = 0xf000ddc
        , Configurationdata = 0xf000ddd
        , TXST = 0xf000dde
        , PTx_ILLEGAL_PKT = 0xf000ddf
        , FODPingRespPKt = 0xf000de0
        , DigPingRes = 0xf000de1
        , PTCtrl = 0xf000de2
        , ID_PKT_GER_CPX = 0xf000de3
        , DSR_data = 0xf000de4
        , IDReq_BSUT_id_header = 0xf000de5
        , Slug_Measure = 0xf000de6
        , Illegal_Packet_0x18 = 0xf000de7
        , Qi_Capabilities = 0xf000de8
        , PacketType_Requested_Power = 0xf000de9
        , Requested_Power = PacketType_Requested_Power
        , Authentication_Request_auth_0 = 0x3d
        , PacketType_Authentication_Request = 0xf000deb
        , Request_Authentication = PacketType_Authentication_Request
        , Outofrange_voltage = 0xf000dec
        , Reset = 0xf000ded
        , ReservedMessage_2e = 0xf000dee
        , ReservedMessage_2o = 0xf000def
        , AdditionalData_ChgCapLim_17 = 0xf000df0
        , AdditionalData_ChgCapLim_18 = 0xf000df1
        , MSG_PROP_COMM_0 = 0x72
        , MSG_ADT_REQ_IDENT = 0xf000df3
        , NotifyFull = 0xf000df4
        , MSG_ADT_COMM_E = 0x6f
        , MSG_ADT_COMM_O = 0x70
        , Proprietary_4_Data = 0xab
        , BREAK_REASON = 0xf000df8
        , IDHi = 0xf000df9
        , Q_DEMOD_ACK = 0xf000dfa
        , Notify = 0xf000dfb
        , PTx_End_Power_Transfer = 0xf000dfc
        , ADT_e = 0xf000dfd
        , ADT_o = 0xf000dfe
        , ILL_CFG_Phase_Sent = 0xf000dff
        , WPT_Link_Entry_Request = 0xf000e00
        , ASC_ACP_Stop_Asserted = 0xf000e01
        , BPP_Detach_Detected = 0xf000e02
        , Proprietary76 = 0xa1
        , _119_Illegal5 = 0xf000e04
        , _113_Attach = 0xf000e05
        , _1_Ping = 0xf000e06
        , _4105_assert_set = 0xf000e07
        , _4066_SetTempCoilCurrent = 0xf000e08
        , _120_Illegal6 = 0xf000e09
        , _132_Illegal8 = 0xf000e0a
        , _164_Illegal12 = 0xf000e0b
        , QIDT_PING = 0xf000e0c
        , XidUsage = 0xf000e0d
        , DD_CE = 0xf000e0e
        , VALIDMSG = 0xf000e0f
        , QI_DATA = 0xf000e10
        , FOD_PING_PKT = 0xf000e11
        , SRQGP = 0xf000e12
        , srqgp = SRQGP
        , VOUT_OUT_OF_COIL = 0xf000e13
        , ChargeServiceStop = 0xf000e14
        , Detachment = 0xf000e15
        , Detached = 0xf000e16
        , BW_DetachII = 0xf000e17
        , UT_Detach = 0xf000e18
        , _3t = 0xf000e19
        , _3u = 0xf000e1a
        , host2powerTx_ADTo = 0xfe
        , FSK_IdleRising = 0xf000e1c
        , FSK_Idle_ND_RISING = 0xf000e1d
        , host2powerTx_ADToN = 0xff
        , power2hostTx_XID = 0xf000e1f
        , PXDa = 0xf000e20
        , PhaseTransition = 0xf000e21
        , PCHPA = 0xf000e22
        , StartBit = 0xf000e23
        , EndOfData = 0xf000e24
        , ConfigurationReceived = 0xf000e25
        , ERROR_NoPrintingCPX = 0xf000e26
        , Ctrl_12 = 0xf000e27
        , Ctrl_05 = 0xf000e28
        , SN = 0xf000e29
        , NG = 0xf000e2a
        , ConfigurationPowerControl = 0xf000e2b
        , CoilControlID = 0xf000e2c
        , CmdControlId = 0xf000e2d
        , WPID_HI_IEC = 0xf000e2e
        , CFG_IEC = 0xf000e2f
        , Coil_Voltage_Response = 0xf000e30
        , InTx_BASE = 0xf000e31
        , WPID_LO_IEC = 0xf000e32
        , AM_IEC = 0xf000e33
        , B1IllegalRegisterPkt = 0xf000e34
        , B1Configuration = 0xf000e35
        , VRC2_Coil_Voltage = 0xf000e36
        , FW_Error = 0xf000e37
        , Type_ADCData = 0xf000e38
        , Vtg_Termination_Request = 0xf000e39
        , e_DataPkts_Invalid = 0xf000e3a
        , Type_DSRDetails = 0xf000e3b
        , SRQgpPkt = 0xf000e3c
        , SRQgp = SRQgpPkt
        , ConfigServicePkt = 0xf000e3d
        , TerminationCoilFault = 0xf000e3e
        , FODStatPkt = 0xf000e3f
        , WPIDmiPkt = 0xf000e40
        , WpidLoDataPkt = 0xf000e41
        , Data_WPID_Lo = WpidLoDataPkt
        , Disc = 0xf000e42
        , UPDTTYPE_UNDEFINED = 0xf000e43
        , PWRLOSS_ILLEGALPACKETS = 0xf000e44
        , CFGTYPE = 0xf000e45
        , COILVTG_RANGE = 0xf000e46
        , FW_OP_MODE_STATUS = 0xf000e47
        , ADCTYPE = 0xf000e48
        , COILTR_ENABLE = 0xf000e49
        , DSR_Modulation = 0xf000e4a
        , NEGO_Modulation = 0xf000e4b
        , NACK = 0xf000e4c
        , Nack = NACK
        , GP_SMP_M_d = 0xf000e4d
        , NEGO_d = 0xf000e4e
        , CFG_d = 0xf000e4f
        , LPP_ex = 0xf000e50
        , SRQ_d = 0xf000e51
        , GRQ_d = 0xf000e52
        , TPR_RX_51_ACK = 0xf000e53
        , MSG_INTERACTION_BIT_MASK = 0xf000e54
        , PeakToPeak = 0xf000e55
        , AssertionPacket2 = 0xf000e56
        , ACE_Measured_Load = 0xf000e57
        , TRequestIDsendID = 0xf000e58
        , ENHANCEDCONFIG = 0xf000e59
        , Assersion = 0xf000e5a
        , AssersionMsg = Assersion
        , QIVout = 0xf000e5b
        , assertMsgsType = 0xf000e5c
        , RECEIVED_RECTIFIEDPOWER = 0xf000e5d
        , APPLY_RESISTIVELOAD = 0xf000e5e
        , RXACCal = 0xf000e5f
        , ASR = 0xf000e60
        , EPTCOILFHOD = 0xf000e61
        , EPT_RO = 0xf000e62
        , EPT_CC = 0xf000e63
        , CommandPayload = 0xf000e64
        , LdStep = 0xf000e65
        , RECEIVE_POWER = 0xf000e66
        , ReceivePower = RECEIVE_POWER
        , MSG_RECEIVE_POWER = RECEIVE_POWER
        , LOST_POWER_SIGNAL = 0xf000e67
        , REC = 0xf000e68
        , ePropRect = 0xf000e69
        , PROPRECT = 0xf000e6a
        , HEADER = 0xf000e6b
        , AssertLoad = 0xf000e6c
        , EXTIDENT = 0xf000e6d
        , EPPSS = 0xf000e6e
        , CONFIG_EXTENDED_CAPABILITIES = 0xf000e6f
        , COMMUNICATIONS_LOW_PRIORITY_REQUEST = 0xf000e70
        , msg_SetLoadMod = 0xf000e71
        , Identification_View = 0xf000e72
        , Negotiation_View = 0xf000e73
        , Test_Frequency = 0xf000e74
        , LowVoltageStart = 0xf000e75
        , AllOtherFoD = 0xf000e76
        , DigitalPingStart = 0xf000e77
        , OPFrequency = 0xf000e78
        , VoltageRegulated = 0xf000e79
        , PowerTransferContract = 0xf000e7a
        , PowermessageMultipingtype1 = 0xf000e7b
        , PowermessageMultipingtype2 = 0xf000e7c
        , PowerTransmitterSignalvalue = 0xf000e7d
        , OperatingFrequence = 0xf000e7e
        , DynamicLoadModulation = 0xf000e7f
        , V_Rectifier = 0xf000e80
        , FREQUENCY_3_7 = 0xf000e81
        , FREQUENCY_7_7 = 0xf000e82
        , PHASE_OR_POWERUP = 0xf000e83
        , DataRP2 = 0xf000e84
        , QueryRequest = 0xf000e85
        , CC_XX = 0xf000e86
        , SRQ_Ping_Device = 0xf000e87
        , CDR_0 = 0xf000e88
        , Rx_Fod_Status = 0xf000e89
        , FOD_Status_NAK = 0xf000e8a
        , QI_POWER_TRANSFER_STATUS = 0xf000e8b
        , ReceivedTestScript = 0xf000e8c
        , DataStream_Comm = 0xf000e8d
        , POWER_TRANSMITTER_MAX_POWER = 0xf000e8e
        , MsgsRcvd = 0xf000e8f
        , DATA_LOG_I_Error_Status_CP = 0xf000e90
        , Ping_NRST = 0xf000e91
        , DIG_PING_RESPONSE = 0xf000e92
        , Evt_Pkt_Bst_Non_TI_PTx_SS = 0xf000e93
        , Evt_Idt_Begin_Power_Transfer = 0xf000e94
        , E32_QI_POWER_NEGOTIATION_START = 0xf000e95
        , E20_QI_PRM_PING = 0xf000e96
        , IdentificationMessage = 0xf000e97
        , AbortSequence_FOD = 0xf000e98
        , AbortSequence = 0xf000e99
        , LDR_FROM_PRU = 0xf000e9a
        , DIG_PMB = 0xf000e9b
        , SetELoadCmdMsg = 0xf000e9c
        , PTm = 0xf000e9d
        , SSD = 0xf000e9e
        , CurrentLastUpdated = 0xf000e9f
        , SCOMS = 0xf000ea0
        , WPC = 0xf000ea1
        , DIGPING = 0xf000ea2
        , C3T_Message = 0xf000ea3
        , ASER = 0xf000ea4
        , PACKET = 0xf000ea5
        , SystemStart = 0xf000ea6
        , DataReceived = 0xf000ea7
        , _7 = 0xf000ea8
        , GRQ_28 = 0xf000ea9
        , XCAP_65330 = 0xf000eaa
        , iMsg = 0xf000eab
        , QI_MSG_PROP_DATA = 0xf000eac
        , QI_MSG_CFG_EXTENDED = 0xf000ead
        , QI_MSG_CMD_STOP = 0xf000eae
        , QI_MSG_CMD_NAK = 0xf000eaf
        , QI_MSG_CMD_ACK = 0xf000eb0
        , QI_MSG_CMD_PING = 0xf000eb1
        , QI_MSG_FOREIGN_OBJECT_PRESENT = 0xf000eb2
        , Coil_Vtg_Removed = 0xf000eb3
        , PTx_Power_Removed = 0xf000eb4
        , COIL = 0xf000eb5
        , Rx_Idle = 0xf000eb6
        , AttachPing_DetachCommandFound = 0xf000eb7
        , Idle_Row9_Byte2 = 0xf000eb8
        , QiSpecificDataPacket = 0xf000eb9
        , FoDPrTPacket = 0xf000eba
        , CoilVoltage_Detach = 0xf000ebb
        , CHS_V1_2_Charge_Status_Data_Packet = 0xf000ebc
        , Transmit_Orthogonal_Pulse = 0xf000ebd
        , CoilVoltageMeasurement = 0xf000ebe
        , SRQ_Global_Packet_SRQ_X1 = 0xf000ebf
        , PCH_Power_Control_Hold_Off_Packet = 0xf000ec0
        , MsgAuxiliaryControl = 0xf000ec1
        , PowerHasAttached = 0xf000ec2
        , MsgAuxiliaryData = 0xf000ec3
        , ILL_PKT2o = 0xf000ec4
        , gp = 0xf000ec5
        , GP = gp
        , MSG_GP = gp
        , ILL_PKT3e = 0xf000ec6
        , KO = 0xf000ec7
        , Ntag_DataTransport = 0xf000ec8
        , Ntag_A1_Fop_Switch = 0xf000ec9
        , Ntag_CFG = 0xf000eca
        , Ntag_SRQ = 0xf000ecb
        , WPT = 0xf000ecc
        , Handoff = 0xf000ecd
        , RemovePower = 0xf000ece
        , Illegal6E = 0x63
        , illegalType_6e = Illegal6E
        , Undefined_0x00 = 0xf000ed0
        , CFG_PACKET_Chirp = 0xf000ed1
        , None_1009 = 0xf000ed2
        , Tag_0x51 = 0xf000ed3
        , None_20 = 0xf000ed4
        , illegalType_6o = 0xf000ed5
        , MSG_TYPE_LPP_HANDOVER_END = 0xf000ed6
        , MSG_ASSERSION_COIL2VOLTAGE_DECREASE = 0xf000ed7
        , MSG_CATEGORY_ASSERTION = 0xf000ed8
        , MSG_TYPE_AUX_DATA_TRANSPORT = 0x73
        , Motion = 0xf000eda
        , ASS = 0xf000edb
        , CommandConfiguration = 0xf000edc
        , Xpacket = 0xfb
        , SPP8 = 0xf000ede
        , PP8 = 0xf000edf
        , Rsrvd_DIGITAL_PING = 0xf000ee0
        , e_1B = 0xf000ee1
        , e_e = 0xf000ee2
        , e_19 = 0xf000ee3
        , RESPONSE_PT = 0xf000ee4
        , RESPONSE_FT = 0xf000ee5
        , SProprWithEP = 0xf000ee6
        , SNoPr = 0xf000ee7
        , SProNoPr = 0xf000ee8
        , SProprNoEP = 0xf000ee9
        , gc = 0xf000eea
        , gd = 0xf000eeb
        , cd = 0xf000eec
        , CD = cd
        , rd = 0xf000eed
        , DataUp = 0xf000eee
        , P_EPinfo = 0xf000eef
        , PowerTransferRestoreStart = 0xf000ef0
        , PowerTransferRestoreCanceled = 0xf000ef1
        , P_NegotiationCanceled = 0xf000ef2
        , PowerTransferRestoreNotAllowed = 0xf000ef3
        , type1WPT_ApplicationPkt = 0xf000ef4
        , type1WPT_Id_Packet = 0xf000ef5
        , type1WPT_ConfigurationPkt = 0xf000ef6
        , type1WPT_ServiceRequest_ACKPacket = 0xf000ef7
        , type1WPT_ServiceRequest_RenegotiatePacket = 0xf000ef8
        , type1WPT_ServiceRequest_NACKPacket = 0xf000ef9
        , Test = 0xf000efa
        , NegotiableNack = 0xf000efb
        , ChargerAbort = 0xf000efc
        , MSG_TX_REQ = 0xf000efd
        , MSG_RESP_SRQ_CMD_IDENTIFICATION = 0xf000efe
        , MSG_RESP_COMMON_921_RESPONSE = 0xf000eff
        , MSG_RESP_COMMON_912_RESPONSE = 0xf000f00
        , MSG_RESP_COMMON_911_REQUEST = 0xf000f01
        , EPRP = 0xf000f02
        , NEGNXDR = 0xf000f03
        , ACKPROMO = 0xf000f04
        , ACKPRIM = 0xf000f05
        , PropAppData = 0xf000f06
        , LTPConfigOrEnableQI = 0xf000f07
        , SpecificRequestProprietaryACK = 0xf000f08
        , SpecificRequestProprietaryNACK = 0xf000f09
        , SpecificRequestProprietaryError = 0xf000f0a
        , SpecificRequestError = 0xf000f0b
        , Foreign_Object_Detection = 0xf000f0c
        , ForeignObjectDetection = Foreign_Object_Detection
        , EndRenegotiation = 0xf000f0d
        , AckNakRx = 0xf000f0e
        , Reserved00 = 0xf000f0f
        , Proprietary_18 = 0xf000f10
        , Proprietary_19 = 0xf000f11
        , PC_0x51 = 0xf000f12
        , DAT_0xAF = 0xf000f13
        , REG_0x37 = 0xf000f14
        , REG_0x36 = 0xf000f15
        , REG_0x10 = 0xf000f16
        , PROP_0x29 = 0x91
        , PROP_0x48 = 0x93
        , CFG_negotiated_power_level = 0xf000f19
        , ACK_SUCCESS = 0xf000f1a
        , Prw_6 = 0xf000f1b
        , Continue_Pulse_or_Failure = 0xf000f1c
        , Not_Acknowledge_packet = 0xf000f1d
        , NotAcknowledge = Not_Acknowledge_packet
        , Foreign_object_detected_packet = 0xf000f1e
        , Optional_configuration_packet_or_Transition = 0xf000f1f
        , Prw_7 = 0xf000f20
        , Prw_8 = 0xf000f21
        , Prw_12 = 0xf000f22
        , CFGep = 0xf000f23
        , PTXCMD3 = 0xf000f24
        , PTXCMD7 = 0xf000f25
        , PTXCMD0 = 0xf000f26
        , QiCmdToSetSection = 0xf000f27
        , BlId = 0xf000f28
        , ReplyPosAck = 0xf000f29
        , CmdPosAck2 = 0xf000f2a
        , ReplyPosAck2 = 0xf000f2b
        , CmdPosAck = 0xf000f2c
        , MSG_AYT = 0xf000f2d
        , MSG_NEGRES = 0xf000f2e
        , SIG_DC = 0xf000f2f
        , Q_FOREIGN_OBJECT_DETECTION = 0xf000f30
        , Q_ACKNOWLEDGEMENT = 0xf000f31
        , Q_NEGOTIATION_TIMEOUT = 0xf000f32
        , Q_NEGOTIATION_WARNING = 0xf000f33
        , Q_NEGOTIATION_ERROR = 0xf000f34
        , Q_SPECIFIC_REQUEST = 0xf000f35
        , Q_GENERAL_REQUEST = 0xf000f36
        , Start_Rx = 0xf000f37
        , PRMNC = 0xf000f38
        , BUSY = 0xf000f39
        , QiRep = 0xf000f3a
        , Start_DC_Load_Mod_Pkt = 0xf000f3b
        , Undefined_Pkt_Id = 0xf000f3c
        , Extended_Identification_Pkt_Id = 0xf000f3d
        , New_Config_Supported = 0xf000f3e
        , DataPacket_1_0 = 0xf000f3f
        , CommandResponsePacket_1_0 = 0xf000f40
        , SpecificRequestPacket_1_0 = 0xf000f41
        , CommandRejectPacket_1_0 = 0xf000f42
        , NegotiationRequestPacket_1_0 = 0xf000f43
        , Negotiation_8_Error = 0xf000f44
        , Negotiation_8_7 = 0xf000f45
        , Negotiation_8_2_Carry_PT = 0xf000f46
        , Negotiation_8_1_Caps = 0xf000f47
        , SRQRES = 0xf000f48
        , PostPwrTransferPhaseRes = 0xf000f49
        , Data_WPID_Hi = 0xf000f4a
        , SRQ_RT_REQ = 0xf000f4b
        , RPx_Config_Data = 0xf000f4c
        , Specific_Application_Data = 0xf000f4d
        , Negotiation_WPID_hi_lo_Req_Ack = 0xf000f4e
        , Negotiation_User_Select_Req_Chg_WPID_lo_WAck = 0xf000f4f
        , Negotiation_User_Select_Req_Chg_WPID_hi_WAck = 0xf000f50
        , Negotiation_WPID_hi_Req_Ack = 0xf000f51
        , SRQ_RPR = 0xf000f52
        , SrqRpr = SRQ_RPR
        , SR = 0xf000f53
        , SRMsg = SR
        , QPPMessage = 0xf000f54
        , PowerTxIDPacket = 0xf000f55
        , DeviceDataResponsePacket = 0xf000f56
        , dt_p2h_srq = 0xf000f57
        , dt_h2p_cmd_acknak = 0xf000f58
        , dt_h2p_cmd_2048bit_respdata = 0xf000f59
        , dt_h2p_cmd_digresp_2 = 0xf000f5a
        , dt_h2p_cmd_digresp = 0xf000f5b
        , E_MSGTYPE_UNKNOWN = 0xf000f5c
        , msg_S16_BaseExtendedIdentificationGotoAck = 0xf000f5d
        , msg_S16_BaseExtendedIdentificationNAck = 0xf000f5e
        , msg_S16_BaseExtendedIdentificationQuitAck = 0xf000f5f
        , msg_S16_SecondExtendedIdentificationAck = 0xf000f60
        , ControlMsg_20Bytes = 0xf000f61
        , NAK_43752 = 0xf000f62
        , FXPWR_mode_20Bytes = 0xf000f63
        , CustomMsg = 0xf000f64
        , PowerControlErrorResponse = 0xf000f65
        , PowerControlReceivedPacket = 0xf000f66
        , ProtocolErrorReceivedPacket = 0xf000f67
        , FirstCharTimeout = 0xf000f68
        , Auxdata2e = 0xf000f69
        , Auxdata2o = 0xf000f6a
        , Proprietary2o = 0xf000f6b
        , ProprietaryPacket2o = Proprietary2o
        , Auxdata3e = 0xf000f6c
        , Auxdata3o = 0xf000f6d
        , AuxChanData_4e = 0x3e
        , AuxChanData_4o = 0x3f
        , PRP_5 = 0xf000f70
        , PRP_6 = 0xf000f71
        , ProprietaryPacketwithHeader = 0xf000f72
        , ACDC_Est_PKT = 0xf000f73
        , ACDC_EstablishPT = 0xf000f74
        , PTC_CFG = 0xf000f75
        , RPo = 0xf000f76
        , CPX_POW_S11_OPT_003 = 0x42
        , CPX_POW_S11_OPT_003_RP = 0xf000f78
        , CPX_POW_S11_OPT_002 = 0xf000f79
        , COMTestCE_Start = 0xf000f7a
        , CPX_POW_S11_OPT_004 = 0x44
        , CPX_POW_S11_OPT_004_RP = 0xf000f7c
        , POWER_CONTRACT_ESTABLISHED = 0xf000f7d
        , RPPackets = 0xf000f7e
        , DataPktsProRxSrc_1_0 = 0xf000f7f
        , COMPLETE = 0xf000f80
        , CPX_POW_S11_OPT_010 = 0x45
        , CPX_POW_S11_OPT_010_RP = 0xf000f82
        , PropPrgmd = 0x9e
        , DevRepInd = 0xf000f84
        , IDPrgmd = 0xf000f85
        , CD_Monitoring = 0xf000f86
        , RPP_0 = 0xf000f87
        , Proprietary_0xE6 = 0xf000f88
        , ExtSync = 0xf000f89
        , AckODa = 0xf000f8a
        , AckOD = 0xf000f8b
        , SIMPLE_CE = 0xf000f8c
        , CR_MSG = 0xf000f8d
        , CR = CR_MSG
        , DID_MSG = 0xf000f8e
        , GROUP_ADT_1e = 0xf000f8f
        , PT_RP = 0xf000f90
        , GROUP_CE_01 = 0xf000f91
        , GROUP_FOD_01 = 0xf000f92
        , GROUP_PACK = 0xf000f93
        , GROUP_FOD_04 = 0xf000f94
        , GROUP_FOD_05 = 0xf000f95
        , RES_AllowedPowerLevel_1p2To6p5W = 0xf000f96
        , GROUP_ADT_1o = 0xf000f97
        , ADT_2ch = 0xf000f98
        , ADT_2p = 0xf000f99
        , ADT_2chw = 0xf000f9a
        , ADD_2oa = 0xf000f9b
        , ADT_3210 = 0xf000f9c
        , ACK_0000 = 0xf000f9d
        , ERR_0000 = 0xf000f9e
        , NAK_0000 = 0xf000f9f
        , NAK_0001 = 0xf000fa0
        , CCC = 0xf000fa1
        , ARR = 0xf000fa2
        , ADTFive_erp_Packet = 0xd
        , LRPDataLayer_PacketResponse_Erp_Packet = 0xf000fa4
        , ContinueACKDataLayer_Packet = 0xf000fa5
        , ContinueACKDataLayer_Packet_alt = 0xf000fa6
        , ContinueNACKDataLayer_Packet = 0xf000fa7
        , ContinueNACKDataLayer_AltPkt = 0xf000fa8
        , ADTFive_ero_Packet = 0xc
        , iADT_6e = 0xf000faa
        , iChange_Encoding = 0xf000fab
        , iDigital_RP_Packet = 0xf000fac
        , iVent_Pressure_Response = 0xf000fad
        , iCall_Sign_Response = 0xf000fae
        , iProceed_Connection_Err_Response = 0xf000faf
        , iACK = 0xf000fb0
        , iADT_6o = 0xf000fb1
        , ADT_71 = 0xf000fb2
        , ADT_72 = 0xf000fb3
        , APP_CE_OP3 = 0xf000fb4
        , APP_CE_OP1 = 0xf000fb5
        , APP_CE_OP2 = 0xf000fb6
        , APP_CE_OP0 = 0xf000fb7
        , Proprietary_Only_0x28 = 0xf000fb8
        , Command_Status_0x03 = 0xf000fb9
        , Command_Status_ACK = 0xf000fba
        , Command_Status_With_TID = 0xf000fbb
        , Command_Status_NAK = 0xf000fbc
        , Command_Status_NAK_Ignored = 0xf000fbd
        , Proprietary_Only_0x29 = 0xf000fbe
        , ReceivedControlErrorProp = 0xf000fbf
        , SetECPrimitive = 0xf000fc0
        , CommAck_HSmessage = 0xf000fc1
        , CommAckMsg = 0xf000fc2
        , NAK_HSmessage = 0xf000fc3
        , ReceivedProprietary3WirePacket = 0xf000fc4
        , MSG_PROP_RP_BA = 0xf000fc5
        , MSG_DECODED_DHCP_S_VIOCONFIG = 0xf000fc6
        , MSG_RESPONSE_ACK_GINFO = 0xf000fc7
        , MSG_RESPONSE_ACK_PROP = 0xf000fc8
        , MSG_RESPONSE_NACK_PROP = 0xf000fc9
        , MSG_RESPONSE_RETRY_PDATA = 0xf000fca
        , MSG_PROP_RP_BE = 0xf000fcb
        , Com_PROP = 0xf000fcc
        , IPP = 0xf000fcd
        , AVP = 0xf000fce
        , COM_PROP_PLUS = 0xf000fcf
        , Prop_Reply = 0xf000fd0
        , AliasRejection_Prop = 0xf000fd1
        , SSPing = 0xf000fd2
        , CMND = 0xf000fd3
        , COIL_VTG = 0xf000fd4
        , PWTX = 0xf000fd5
        , ENd_EPT = 0xf000fd6
        , SentMsg = 0xf000fd7
        , AllMsgs = 0xf000fd8
        , SentMessage = 0xf000fd9
        , AllPckts = 0xf000fda
        , PTH = 0xf000fdb
        , Switch_to_Digital_Ping = 0xf000fdc
        , Inquire = 0xf000fdd
        , LPP_DET = 0xf000fde
        , AFC = 0xf000fdf
        , BSUTCoilvoltage = 0xf000fe0
        , PropChange = 0xf000fe1
        , End_Of_Charge = 0xf000fe2
        , Phase_Summary = 0xf000fe3
        , xEnd_Of_Charge = 0xf000fe4
        , SinglePkt_General_Request = 0xca
        , Specific_Request_packet_first_data_byte = 0xf000fe6
        , CONNECT_ = 0xf000fe7
        , Power_Transfer_Phase_Entry = 0xf000fe8
        , ILL = 0xf000fe9
        , Terminate = 0xf000fea
        , CoilVtgDrop = 0xf000feb
        , Start_Modulation = 0xf000fec
        , Modulation_Start = Start_Modulation
        , Start_Stop = 0xf000fed
        , Emergency_Stop = 0xf000fee
        , ID_List = 0xf000fef
        , RefPwrCnfg = 0xf000ff0
        , COMStopMsg = 0xf000ff1
        , BRCHGvoltage = 0xf000ff2
        , BPP_BCH_Selection = 0xf000ff3
        , ADTmsg2E = 0x30
        , FCPwrtxrepkt = 0xf000ff5
        , ConfigDebugMsg = 0xf000ff6
        , ADTmsg2O = 0x32
        , PPM_CE = 0xf000ff8
        , PTX_CPX = 0xf000ff9
        , Enable_Power = 0xf000ffa
        , ADTPdu_3o = 0xe
        , FWGenByteValMsg = 0xf000ffc
        , FWGenericPdu = 0xf000ffd
        , WhdrVIiloutMsg = 0xf000ffe
        , CFGpkt = 0xf000fff
        , Deactivation_f = 0xf001000
        , VoltageAssertion = 0xf001001
        , Deactivation_EPT = 0xf001002
        , Power2Status = 0xf001003
        , Illegal6E_2 = 0x64
        , _PROP_103 = 0xf001005
        , EndOfChargeExtRemoval = 0xf001006
        , _PROP_118 = 0xf001007
        , CommunicationTerminated = 0xf001008
        , PROP_0x58 = 0xf001009
        , PROPRIETARY_68 = 0xf00100a
        , PROPRIETARY_78 = 0xf00100b
        , PROPRIETARY_84 = 0xf00100c
        , opt164 = 0xf00100d
        , opt196 = 0xf00100e
        , opt226 = 0xf00100f
        , EPR = 0xf001010
        , SRQ_iD = 0xf001011
        , SRQ_iD_ACK = 0xf001012
        , En = 0xf001013
        , RPx = 0xf001014
        , RET = 0xf001015
        , DataNone = 0xf001016
        , ALL_AUTHFMSG = 0xf001017
        , Removal_Of_Power_Signal = 0xf001018
        , Acknowledgment = 0xf001019
        , RequestAuthenticationSignature = 0xf00101a
        , NotDefinedResponse = 0xf00101b
        , PwrCntrlHold = 0xf00101c
        , AdjustableDetectionCycle = 0x3c
        , RPP_Symbol_33 = 0xb1
        , CalibrationPkt = 0xf00101f
        , CalPkt = CalibrationPkt
        , PrentationOfCapabilies = 0xf001020
        , StartTime_TPrimeTX = 0xf001021
        , ATR_af59 = 0xf001022
        , ATR_af7f = 0xf001023
        , Comp_ID_Packet = 0xf001024
        , UndefinedForGlobalUse = 0xf001025
        , DEND = 0xf001026
        , TPR_NEGOTIATED_POWER_CONTRACT_ADT_4E = 0xcc
        , ITX_QVALUE_MEASURED_INTERNALLY = 0xf001028
        , PreamblePing = 0xf001029
        , TPR_GENERAL_POWER_CONTRACT_ADT_4O = 0xcb
        , MSG_ADT_6el = 0xf00102b
        , MSG_ADT_6eo = 0xf00102c
        , RP_Packet_64561 = 0xf00102d
        , RP_64561 = RP_Packet_64561
        , CR_EndCCPowerTransfer = 0xf00102e
        , ConfigurationComplete = 0xf00102f
        , CE_PowerControl = 0xf001030
        , CEP_Negotiation = 0xf001031
        , PropRP = 0xf001032
        , unspecified_Error = 0xf001033
        , HI_RESOLUTION_RECEIVED_POWER_PACKET_RPP = 0xf001034
        , NEGOTIOATION_PHASE_ACK = 0xf001035
        , PING_PHASE_OR_NEGOTIATION_PHASE = 0xf001036
        , PTx_Control = 0xf001037
        , ADT_0x2e = 0xf001038
        , ACK_4 = 0xf001039
        , ADT_0x2o = 0xf00103a
        , PLATOP_PROP = 0x8d
        , CE_PARAMETER = 0xf00103c
        , RP_PARAMETER = 0xf00103d
        , PLATOP_PACKET = 0x8c
        , xB0_AuthDevETDesiredResponse = 0xf00103f
        , x03_ID = 0xf001040
        , x3F_RandomDevById = 0xf001041
        , xB1_AuthDevO1DesiredResponse = 0xf001042
        , DFU_ADT_6e = 0xf001043
        , CommandsMsgType__Extended_ID = 0xf001044
        , DFU_ADT_6o = 0xf001045
        , Serial_type_message_2 = 0xf001046
        , MsgUnAssigned = 0xf001047
        , ProprietaryAck = 0xf001048
        , IDHeaderQFactorResponse = 0xf001049
        , MsgRpShortDataAck = 0xf00104a
        , MsgAdRequest = 0xf00104b
        , One_byte_command_64561 = 0xf00104c
        , RenegotiationReqResp = 0xf00104d
        , ADT_Even_1 = 0xf00104e
        , ADT_Odd_1 = 0xf00104f
        , ADT_Even_2 = 0xf001050
        , ADT_Odd_2 = 0xf001051
        , ADT_Odd_3 = 0xf001052
        , ADT_Even_5 = 0xf001053
        , ADT_Odd_5 = 0xf001054
        , ADT_Even_6 = 0xf001055
        , PTX_ADT = 0xf001056
        , Poll_DataStrength_Request = 0x97
        , EAPResponse_AUTHENTICATE = 0xf001058
        , EAPResponse_CERTIFICATE = 0xf001059
        , EAPResponse_DIGESTS = 0xf00105a
        , EAPResponse_PACKET_ERROR = 0xf00105b
        , EAPResponse_PRIVATE_KEY_OPERATION = 0xf00105c
        , EAPResponse_SECRET = 0xf00105d
        , EAPResponse_SECRET_ALTERNATIVE_LOCATION = 0xf00105e
        , EAPResponse_SERIAL_NUMBER = 0xf00105f
        , EAPResponse_NotificationInstruction = 0xf001060
        , GetCertificateResp = 0xf001061
        , GetDigestsResp = 0xf001062
        , SystemAlertNotification = 0xf001063
        , StartupMessage = 0xf001064
        , Tester_QMessages = 0xf001065
        , Poll = 0xf001066
        , Received_Idle_State = 0xf001067
        , Advertisement = 0xf001068
        , ADVERTISEMENT = Advertisement
        , CFG_1_6 = 0xf001069
        , ApplicationTriggerMsg = 0xf00106a
        , NullPowerPhaseStart = 0xf00106b
        , PowerTransmitterSignal = 0xf00106c
        , TPT_TPR_POWER_PACKET_NFC = 0xf00106d
        , PTX_POWER_CFG_SIG_STRENGTH_PACKET = 0xf00106e
        , QiEPT_CHARGE_COMPLETE = 0xf00106f
        , message_type_81 = 0xf001070
        , SIG_QUALITY = 0xf001071
        , DP = 0xf001072
        , DataPkt_SpecReq = 0xf001073
        , DataPkt_Specreq_ClearConditional = 0xf001074
        , RC = 0xf001075
        , FSKModDepthResults = 0xf001076
        , ResponsePattern = 0xf001077
        , Response_Pattern = ResponsePattern
        , RO_AC = 0xf001078
        , RO_NR = 0xf001079
        , RO_NAK = 0xf00107a
        , IRO = 0xf00107b
        , FOD_DataCollected = 0xf00107c
        , DETECT_RP_ACK = 0xf00107d
        , SRP_PKT_TP = 0xf00107e
        , ACQ_PKT_TP = 0xf00107f
        , CTR_PKT_TP = 0xf001080
        , REN_PKT_TP = 0xf001081
        , NEG_PKT_TP = 0xf001082
        , CE_PKT_TP = 0xf001083
        , SSID = 0xf001084
        , TT = 0xf001085
        , PWT = 0xf001086
        , MSG_PROP_END_POWER_TX = 0xf001087
        , MsgID_CAPABILITY_PKT = 0xf001088
        , PROP_TEST_START_PKT = 0xf001089
        , outgoing_TEST_COMMAND_PKT = 0xf00108a
        , StopCharging_12 = 0xf00108b
        , CFWTESTCASE = 0xf00108c
        , PropCMD_22 = 0xf00108d
        , CfgChange_3 = 0xf00108e
        , PT_PHASE_TRANS = 0xf00108f
        , SSK_SIGNAL_STR = 0xf001090
        , FOD_NAK = 0xf001091
        , FODStatus_EPOffNACK = 0xf001092
        , TPR_DIGITAL_PING = 0xf001093
        , FODHWResponsePacket_NAK = 0xf001094
        , EPTPacketZeroGrant = 0xf001095
        , FODHWResponsePacket_ACK = 0xf001096
        , QiDynamicNAKPacket = 0xf001097
        , QiPowerSignalPacket = 0xf001098
        , QiDynamicACKPacket = 0xf001099
        , Control_ERRMSG = 0xf00109a
        , Actual_Operating_Freq = 0xf00109b
        , AdcMag = 0xf00109c
        , Select_Msg = 0xf00109d
        , _QUERY_TYPE_EPP = 0xf00109e
        , Not_Regulated = 0xf00109f
        , Digests_Power_Transfer_2 = 0xf0010a0
        , Digests_Power_Transfer_3 = 0xf0010a1
        , Digests_Wireless_Power_Transfer_3 = 0xf0010a2
        , Digests_Wireless_Power_Transfer_4 = 0xf0010a3
        , Digests_Wireless_Power_Transfer_4_With_Authentication = 0xf0010a4
        , Digests_Wireless_Power_Transfer_5_With_Authentication = 0xf0010a5
        , Digests_ExtendedID_Wireless_Power_Transfer_1 = 0xf0010a6
        , Digests_ExtendedID_Wireless_Power_Transfer_2 = 0xf0010a7
        , Digests_ExtendedID_Wireless_Power_Transfer_3 = 0xf0010a8
        , Digests_ExtendedID_Wireless_Power_Transfer_4 = 0xf0010a9
        , Digests_PeriodicXID_Wireless_Power_Transfer_1 = 0xf0010aa
        , Digests_PeriodicXID_Wireless_Power_Transfer_2 = 0xf0010ab
        , Digests_PeriodicXID_Wireless_Power_Transfer_3 = 0xf0010ac
        , Device_Selection = 0xf0010ad
        , CCH_DIGEST1 = 0xf0010ae
        , CCH_DIGEST2 = 0xf0010af
        , CCH_DIGEST3 = 0xf0010b0
        , CCH_DIGEST4 = 0xf0010b1
        , CCH_DIGEST5 = 0xf0010b2
        , CCH_DIGEST6 = 0xf0010b3
        , CCH_DIGEST7 = 0xf0010b4
        , CCH_DIGEST8 = 0xf0010b5
        , CCH_DIGEST9 = 0xf0010b6
        , CCH_DIGEST10 = 0xf0010b7
        , CCH_DIGEST11 = 0xf0010b8
        , CCH_DIGEST12 = 0xf0010b9
        , CCH_DIGEST13 = 0xf0010ba
        , CCH_DIGEST14 = 0xf0010bb
        , DataLinkEstablishedPt = 0xf0010bc
        , Get_MSG_DIGEST_REQUEST_MPP_34 = 0xf0010bd
        , Get_MSG_Digest_Request_MPP_40_34 = 0xf0010be
        , Get_MSGDigestRequest_MPP_51_34 = 0xf0010bf
        , Get_MSGDigest_Request_MPP_58_34 = 0xf0010c0
        , Get_MSG_Digest_Request_MPP_68_34 = 0xf0010c1
        , Get_MSG_Digest_Request_MPP_75_34 = 0xf0010c2
        , Get_MSG_Digest_Request_MPP_86_34 = 0xf0010c3
        , Get_MSG_Digest_Request_MPP_93_34 = 0xf0010c4
        , Get_MSG_Digest_Request_MPP_103_34 = 0xf0010c5
        , Get_MSG_Digest_Request_MPP_110_34 = 0xf0010c6
        , Get_MSG_Digest_Request_MPP_120_34 = 0xf0010c7
        , Get_MSG_Digest_Request_MPP_127_34 = 0xf0010c8
        , Get_MSG_DIGEST_REQUEST_ExtMPP_34 = 0xf0010c9
        , Get_MSGDigestRequest_ExtMPP_00_34 = 0xf0010ca
        , RX_IDT = 0xf0010cb
        , TX_ID = 0xf0010cc
        , Service = 0xf0010cd
        , MeasuredDataTprOne = 0xf0010ce
        , GP_TX_Proprietary_1 = 0xf0010cf
        , CE_Complex_Error_3 = 0xf0010d0
        , Set_Power_Control_Limit_3 = 0xf0010d1
        , ID_PRU_Static_Data_3 = 0xf0010d2
        , RPUniqueAck = 0xf0010d3
        , RPFlashingStart = 0xf0010d4
        , END_PT_IC_Hdr = 0xf0010d5
        , End_of_message_MSG = 0xf0010d6
        , DigitalPingMsg_MsgNumber = 0xf0010d7
        , IfoRequestMsg_MsgNumber = 0xf0010d8
        , MeasureFopMsg_MsgNumber = 0xf0010d9
        , PingPwrTraGntMsg_MsgNumber = 0xf0010da
        , MeasureRectVoltageMsg_MsgNumber = 0xf0010db
        , RCVD_DIGITAL_PING = 0xf0010dc
        , OPERATING_TIME = 0xf0010dd
        , RECTIFIED_VOLTAGE = 0xf0010de
        , CLR_DIGITAL_PING = 0xf0010df
        , PP_TYPE_A_DIGITALPING = 0xf0010e0
        , DEBUG_OPERATING_FREQUENCY = 0xf0010e1
        , DEBUG_DEMODULATION_FREQUENCY = 0xf0010e2
        , PP_SELECT_POWER_CLASS = 0xf0010e3
        , VoltageAndOperatingFrequency_QI13 = 0xf0010e4
        , DigitalPingDataHandling = 0xf0010e5
        , DigitalPingFSKParms = 0xf0010e6
        , EndofCommunicationPacket = 0xf0010e7
        , Configure_0_Packet = 0xf0010e8
        , ConfigureNAKPacket = 0xf0010e9
        , QI_BPP_POWER_PACKET_0 = 0xf0010ea
        , NO_MSG = 0xf0010eb
        , NAV_COM_SRQ_1 = 0xf0010ec
        , RPR_3 = 0xf0010ed
        , NAV_COM_RPR_1 = 0xf0010ee
        , SRQ_or_fsk = 0xf0010ef
        , SRQ_or_rpr = 0xf0010f0
        , COM_fsk = 0xf0010f1
        , TestStart_GA9x51 = 0xf0010f2
        , FSK_Parameters = 0xf0010f3
        , ProprietaryMessage = 0xf0010f4
        , SAP = 0xf0010f5
        , SRQrp = 0xf0010f6
        , FAIL = 0xf0010f7
        , CFG_CFG = 0xf0010f8
        , CFGfld = 0xf0010f9
        , RPrp = 0xf0010fa
        , SPECIFIC_REQUEST_GUI = 0xf0010fb
        , UNKNOWN_STATE_MESSAGE = 0xf0010fc
        , MP_TX_COM_MsgType_836D = 0xf0010fd
        , MP_TX_COM_MsgType_ABDB = 0xf0010fe
        , SRQPriceInfo = 0xf0010ff
        , RPFskAck = 0xf001100
        , SrqFskt = 0xf001101
        , CertFail = 0xf001102
        , Cfgstat = 0xf001103
        , _FF71 = 0xf001104
        , _FF93 = 0xf001105
        , SRQFSK = 0xf001106
        , srqfsk = SRQFSK
        , NEACK = 0xf001107
        , CHGRQ = 0xf001108
        , EOC = 0xf001109
        , NEGFSK = 0xf00110a
        , BSUT_Entered_Calibration = 0xf00110b
        , EPT_id = 0xf00110c
        , MsgID_EPT = EPT_id
        , EPT_sr = 0xf00110d
        , BPP_lr = 0xf00110e
        , QI_WPT_CPX_NEGOTIATIONS = 0xf00110f
        , QI_WPT_CPX_ACK_OK = 0xf001110
        , srqen = 0xf001111
        , srqrep = 0xf001112
        , MSG_END_OF_USB_CHARGING_SESSION = 0xf001113
        , individualMsg = 0xf001114
        , I_Ping = 0xf001115
        , OPTX_Data_Packet = 0x89
        , ATXOnOFF_Data_Packet = 0x39
        , Offset_Data_Packet = 0x8a
        , ReceivedPowerPacket_0 = 0xf001119
        , ReceivedPowerPacket_2by = 0xf00111a
        , ReceivedPowerPacket_3 = 0xf00111b
        , ReceivedPowerPacket_4 = 0xf00111c
        , Prop_0x20_Packet = 0xf00111d
        , RP_230 = 0xb2
        , CommRequestPacket = 0xf00111f
        , RP_231 = 0xb3
        , QIMsg32B2_V1_0_SRQ = 0xf001121
        , QIMsg20B6_V1_0_ACK = 0xf001122
        , QIMsg32F1_V1_3_RP_1 = 0xf001123
        , QIMsg281F_V1_0_RejectAttachRP = 0xf001124
        , QIMsg3F4E_V1_0_RejectAttachRP = 0xf001125
        , QIMsg287A_V1_1_RejectAttachRP = 0xf001126
        , QIMsg3F51_V1_1_RejectAttachRP = 0xf001127
        , DECODED_DATA = 0xf001128
        , SRQ_Extd = 0xf001129
        , Res_ACK = 0xf00112a
        , Reserved_0xFC31 = 0xf00112b
        , Res_ACK_OR_NAK = 0xf00112c
        , Res_ST = 0xf00112d
        , Res_ATN = 0xf00112e
        , SSQ_ACK = 0xf00112f
        , SelEvntAppr = 0xf001130
        , GPC = 0xf001131
        , RP_8BIT = 0xf001132
        , NegotiationsState = 0xf001133
        , GenericPkt = 0xf001134
        , RESERVED_RP = 0xf001135
        , BSDL = 0xf001136
        , RealQAByte = 0xf001137
        , SpecSpecificMeasurement = 0xf001138
        , RenegotiationResponseNEW = 0xf001139
        , Start_Service = 0xf00113a
        , MSG_RESPONSE_PARAMETERS = 0xf00113b
        , VMC_MEAS = 0xf00113c
        , VMC = 0xf00113d
        , Not_Known = 0xf00113e
        , CCIDPCI = 0xf00113f
        , CCDPTC = 0xf001140
        , CONFG = 0xf001141
        , PTID = 0xf001142
        , AVAILABLE_RESPONSE = 0xf001143
        , SPECIFIC_REQUEST_EN = 0xf001144
        , NEG_ACKNOWLEDGMENT = 0xf001145
        , SRQ_PCH_Data_Packet = 0xf001146
        , RX_REC_PWR = 0xf001147
        , _0xFC31 = 0xf001148
        , RX_REC_PWR_LOW_POWER = 0xf001149
        , Renegotiation_NAK = 0xf00114a
        , Epp_Rec_Pwr_Neg = 0xf00114b
        , F5 = 0xf00114c
        , B8 = 0xf00114d
        , VarMgr_Pkt_CC_DHP = 0xf00114e
        , MSG_POWER_PD_RP = 0xf00114f
        , CE_Trem = 0xf001150
        , CFGFB = 0xf001151
        , QI_PKT_NOT_KNOWN_UNDEFINED = 0xf001152
        , CoilVoltageStats = 0xf001153
        , QI_PKT_OBSOLETE_LEGACY_POWER_TRANSFER = 0xf001154
        , CheckForIDDatapck_01_ID_msg = 0xf001155
        , ExtendedPowerControl_05_EPC_msg = 0xf001156
        , ExtendedPowerCapability_50_EPP_msg = 0xf001157
        , SE = 0xf001158
        , FW_TestStatus = 0xf001159
        , FW_TestConfig = 0xf00115a
        , CoilVoltage_MinMax_pkpk = 0xf00115b
        , ShutdownQuorum = 0xf00115c
        , Reserved_22 = 0xc0
        , Reserved_23 = 0xc2
        , Reserved_24 = 0xc3
        , Reserved_25 = 0xc5
        , Not_defined_38 = 0x7b
        , Not_defined_39 = 0x7c
        , Not_defined_40 = 0x7d
        , Not_defined_41 = 0x7e
        , Not_defined_54 = 0x7f
        , Not_defined_55 = 0x80
        , Not_defined_56 = 0x82
        , Not_defined_70 = 0x83
        , Reserved_71 = 0xc6
        , Not_defined_72 = 0x87
        , Reserved_86 = 0xc7
        , HostControllerFTM_Extended_Command = 0x59
        , HostControllerSTM_Extended_Command = 0x5b
        , Reserved_102 = 0xb6
        , Reserved_103 = 0xb7
        , Reserved_104 = 0xba
        , Reserved_118 = 0xbb
        , Reserved_119 = 0xbc
        , Reserved_120 = 0xbd
        , Reserved_132 = 0xbe
        , Reserved_164 = 0xbf
        , Reserved_226 = 0xc1
        , FwAssrtCalRxData = 0xf001177
        , FwAssrtPktRx = 0xf001178
        , CommMngrExtPkt1 = 0xf001179
        , CoilPowerPkt1 = 0xf00117a
        , CoilPowerPkt2 = 0xf00117b
        , FwAssrtTestDbgDat7 = 0xf00117c
        , FwAssrtPtxFault = 0xf00117d
        , ExtendedWindowparameters = 0xf00117e
        , EXT_CAP = 0xf00117f
        , RxEPPParameter = 0xf001180
        , CpmSrqPkt = 0x4d
        , PmaProtocolExe_MsgStatus = 0xf001182
        , PmaPtxConfig_Wpt = 0xf001183
        , PmaPtxConfig_UserDefWpc = 0xf001184
        , CoilDummy_Pulse = 0xf001185
        , Wpc5_0_5Hz_Wpt = 0xf001186
        , Wpc87_5Hz_Wpt = 0xdf
        , Wpc31MHz_Wpt = 0xd1
        , Wpc32MHz_Wpt = 0xd2
        , Wpc33MHz_Wpt = 0xd3
        , Wpc33P5MHz_Wpt = 0xd4
        , Wpc42d5kHz_Wpt = 0xd5
        , Wpc43kHz_Wpt = 0xd7
        , Wpc43k5Hz_Wpt = 0xd6
        , Wpc44kHz_Wpt = 0xd8
        , P9Wpt = 0xf001190
        , Wpc55kHz_Wpt = 0xda
        , Wpc55k5Hz_Wpt = 0xd9
        , Wpc56kHz_Wpt = 0xdb
        , Wpc70kHz_Wpt = 0xdd
        , Wpc70k5Hz_Wpt = 0xdc
        , Wpc71kHz_Wpt = 0xde
        , WpcE61kHz_Wpt = 0xf3
        , WpcE61k5Hz_Wpt = 0xe3
        , WpcE62kHz_Wpt = 0xf4
        , WpcE66kHz_Wpt = 0xf6
        , WpcE66k5Hz_Wpt = 0xf5
        , WpcE67kHz_Wpt = 0xf7
        , WpcE71kHz_Wpt = 0xf9
        , WpcE71k5Hz_Wpt = 0xf8
        , WpcE72kHz_Wpt = 0xfa
        , MsgID_Control_Error = 0xf0011a0
        , MsgID_ID = 0xf0011a1
        , MsgID_SSP = 0xf0011a2
        , MsgID_Cal1 = 0xf0011a3
        , MsgID_EPPsharingmod = 0xf0011a4
        , MsgID_UPT = 0xf0011a5
        , MsgID_PropSpecPktID = 0xf0011a6
        , MsgID_PropProtLastPkt = 0xf0011a7
        , MsgID_GPP = 0xf0011a8
        , MsgID_GPP2 = 0xf0011a9
        , MsgID_PropPower_Transfer = 0xf0011aa
        , MsgID_PPT = 0xf0011ab
        , MsgID_PwrStatica = 0xf0011ac
        , MsgID_PwrStaticb = 0xf0011ad
        , MsgID_PwrDynamice = 0xf0011ae
        , MsgID_PwrDynamicf = 0xf0011af
        , MsgID_PwrDynamicg = 0xf0011b0
        , MsgID_WPID = 0xf0011b1
        , MsgID_RPA = 0xf0011b2
        , MsgID_RPP = 0xf0011b3
        , MsgID_PwrPropA = 0xf0011b4
        , MsgID_PwrPropB = 0xf0011b5
        , MsgID_PwrPropF = 0xf0011b6
        , MsgID_PwrPropG = 0xf0011b7
        , MsgID_PressurSource_Advertisement = 0xf0011b8
        , MsgID_USB_Power_Transfer = 0xf0011b9
        , MsgID_DeviceLoadMismatch = 0xf0011ba
        , MsgID_Enclosed_Multi_Coils = 0xf0011bb
        , PropCntlError = 0xf0011bc
        , QI_PROPRIETARY = 0xf0011bd
        , QIPPDE = 0xf0011be
        , QIPPDE_Respon = 0xf0011bf
        , QICNTL = 0xf0011c0
        , PPDE_PPTX = 0xf0011c1
        , PPDE_PPID = 0xf0011c2
        , PDE = 0xf0011c3
        , Data_Hlafword2 = 0xf0011c4
        , Data_QTP = 0xf0011c5
        , Data_QDP = 0xf0011c6
        , Data_PTT = 0xf0011c7
        , Data_PDT = 0xf0011c8
        , Data_FOD = 0xf0011c9
        , CCE = 0xf0011ca
        , Prop_02_01 = 0xf0011cb
        , Prop_02_00 = 0xf0011cc
        , Prop_0A_96 = 0xf0011cd
        , Prop_05_00 = 0xf0011ce
        , DigitalAnalogReset = 0xf0011cf
        , Stop_AUP = 0xf0011d0
        , ExtPropPacket_PPTX = 0xf0011d1
        , ExtPropPacket = 0xf0011d2
        , ControlMessage = 0xf0011d3
        , PF0_RXCONFIG = 0xf0011d4
        , SADT3_1 = 0xf0011d5
        , SADT2_1 = 0xf0011d6
        , SADT1_1 = 0xf0011d7
        , SADT0_1 = 0xf0011d8
        , SADT4 = 0xf0011d9
        , SADT3 = 0xf0011da
        , SADT2 = 0xf0011db
        , SADT1 = 0xf0011dc
        , SADT0 = 0xf0011dd
        , SADT5_1 = 0xf0011de
        , SADT4_1 = 0xf0011df
        , SADT5 = 0xf0011e0
        , XCE_RESPONSE = 0xf0011e1
        , SACA_RESPONSE = 0xf0011e2
        , SDSR_RESPONSE = 0xf0011e3
        , ACCESS_RESPONSE = 0xf0011e4
        , SADT_RESPONSE = 0xf0011e5
        , CDPX_RESPONSE = 0xf0011e6
        , T_PING_RESPONSE_PGSR1 = 0xf0011e7
        , T_STAR = 0xf0011e8
        , DigitalPingFull = 0xf0011e9
        , DigitalPingExtended = 0xf0011ea
        , IdPktnDynamicConfig = 0xf0011eb
        , XidPktnDynamicConfigTsk = 0xf0011ec
        , Transfer = 0xf0011ed
        , ReadRequest = 0xf0011ee
        , PlapxRequest = 0xf0011ef
        , PlaxRequest = 0xf0011f0
        , LIDiagMessage = 0xf0011f1
        , DynamicMessage = 0xf0011f2
        , XidResp = 0xf0011f3
        , AskCloak = 0xf0011f4
        , ASK_CLOAK = AskCloak
        , ASK_Cloak = AskCloak
        , Att = 0xf0011f5
        , CloakPhaseBegin = 0xf0011f6
        , ASKserviceReq = 0xf0011f7
        , ASKmpp1_0EpgAskPacket = 0xf0011f8
        , ASKmpp1_0EpgAckPacket = 0xf0011f9
        , EPGassertionPingShort = 0xf0011fa
        , EPGassertionCloakPingAttachTime = 0xf0011fb
        , CTRL_UNKNOWN_0xAAEE = 0xf0011fc
        , AssertionTable = 0xf0011fd
        , CTRL_UNKNOWN_0xAAEF = 0xf0011fe
        , CTRL_PACKET_0xFF0200 = 0xf0011ff
        , CTRL_PACKET_0xFF0201 = 0xf001200
        , CTRL_ACK_0xAA = 0xf001201
        , PRX_NO_PING_CLOAK = 0xf001202
        , Req_dig = 0xf001203
        , DCATransmitterReportHeader = 0xf001204
        , XPowerControl = 0xf001205
        , AuthenticationPRxRequestHeader = 0xf001206
        , SDF = 0xf001207
        , SDF_Packet = SDF
        , DSRAuth = 0xf001208
        , Feature = 0xf001209
        , ActiveDevEngageType = 0xf00120a
        , AppDevAuthStatus = 0xf00120b
        , PowerStatisticsType = 0xf00120c
        , ATN_Response = 0xf00120d
        , StartXmit = 0xf00120e
        , PING_DET = 0xf00120f
        , MPP_REPORT = 0xf001210
        , Start_Stop_DATA_Protocol_Status = 0xf001211
        , Start_Stop_DATA_Protocol_Control = 0xf001212
        , ADC_25 = 0xf001213
        , ADT_FD = 0xf001214
        , ADT_FC = 0xf001215
        , ADT_A7 = 0xf001216
        , ADT_A6 = 0xf001217
        , SendXIDir = 0xf001218
        , AttentionControl = 0xf001219
        , SendADCdata = 0xf00121a
        , SendDataBlockReady = 0xf00121b
        , TPT_Command = 0xf00121c
        , TPT_Request = 0xf00121d
        , EvtSysStatStp = 0xf00121e
        , DataEN = 0xf00121f
        , Start_Config = 0xf001220
        , Rx_DecodeExtendedIdentificationInfo = 0xf001221
        , M_ID = 0xf001222
        , SetNegMode_ACK = 0xf001223
        , NegModeDetachICA_PTn_4066 = 0xf001224
        , DC_PING_PING_V2 = 0xf001225
        , NegModeDetach_PTn = 0xf001226
        , NegModeDetach_PTn_4137 = 0xf001227
        , SetNegMode_FSK_Receiver = 0xf001228
        , FC_Assert_Pot_128kHz = 0xf001229
        , Ping_Phase_Completed = 0xf00122a
        , COMMS_CTRL = 0xf00122b
        , FCP_RGL = 0xf00122c
        , POWER_CTRL = 0xf00122d
        , MISC = 0xf00122e
        , MT_DSR_WPT_PING_RESTART_Y_7_ND_0 = 0xf00122f
        , MT_DSR_WPT_NEGOTIATION_Y_7_ND_0 = 0xf001230
        , MT_DSR_SUTYPE_Y_4_ROLES_Y_5_MAX_CMU_Y_PLA_Y_HALL_Y_COMMSPWR_7_ND_0 = 0xf001231
        , MT_DSR_WPT_EXTENDED_EPP_CAPABILITY_EDS_Y_4_MLS_2_MIS_7_ND_0 = 0xf001232
        , MT_DSR_WPT_REQUEST_TO_TERMINATE_Y_CONFIGURATION_N_GET_PROP_W4091_L5_9_ND_0 = 0xf001233
        , MT_SDF_GET_TIME = 0xf001234
        , MT_SDF_EXTENDED_CONTROL_ERROR_17_ND = 0xf001235
        , MT_COMM_FSK_ANA_PING_ID_0_ND = 0xf001236
        , MT_DSR_WPT_EPT_5_MENDATORY_BFTO_DETECTION_7_ND_0_Y_WPT_VERSION_7_6_Y_EPT_FIELD_5_4_3_MENDATORY = 0xf001237
        , MT_DSR_WPT_CONVERTER_SETTING_Y_13_PROP_LOOP1k = 0xf001238
        , MT_DSR_WPT_CONVERTER_SETTING_Y_14_PROP_LOOP2k = 0xf001239
        , MT_DSR_WPT_CONVERTER_SETTING_Y_15_PROP_LOOP3k = 0xf00123a
        , MT_DSR_WPT_CONVERTER_SETTING_Y_18_PROP_LOOP4k = 0xf00123b
        , MT_DSR_WPT_CONVERTER_SETTING_Y_23_PROP_LOOP51k = 0xf00123c
        , MT_DSR_WPT_CONVERTER_SETTING_Y_28_PROP_LOOP61k = 0xf00123d
        , MT_DSR_WPT_CONVERTER_SETTING_Y_46_PROP_LOOP7k = 0xf00123e
        , MT_DSR_WPT_CONVERTER_SETTING_Y_86_PROP_LOOP8k = 0xf00123f
        , MT_ATN = 0xf001240
        , SRC_ID_INFORMATIONPACKET = 0xf001241
        , PTX_NEGO = 0xf001242
        , HOST_ENDPACKET = 0xf001243
        , DPPatPck = 0xf001244
        , XID1 = 0xf001245
        , RECEIVED_POWER_8TH = 0xf001246
        , FW_ASSERTION_EVENT = 0xf001247
        , MPP_Pattern = 0xf001248
        , PRx_REMOVED_POWER_PKT = 0xf001249
        , Phase_Id_Packet_Response = 0xf00124a
        , BXM = 0xf00124b
        , PRMBL_DIGPING_SRC = 0xf00124c
        , PRMBL_BISTAT_SINK = 0xf00124d
        , PRx_REQUEST = 0xf00124e
        , MSG_PLAP_PRX = 0xf00124f
        , MSG_QUIETLPAT = 0xf001250
        , CE_ACK = 0xf001251
        , Precovery = 0xf001252
        , HW_Prentdet = 0xf001253
        , PLA_WTXO = 0xf001254
        , Est = 0xf001255
        , RPP_ASSERTION_GENERAL_QOPENMEAS = 0xf001256
        , RPPING_RX_POWER_CONTROL_MIX_MODE_SUPPORT_CHANGE_NOTIFICATION = 0xf001257
        , RPP_ASSERTION_QUALIFICATION_RX_CALIBRATION_COEFFICIENTS_MEASUREMENTS = 0xf001258
        , RPP_ASSERTION_VALIDATION_TX_MATCHING_MEASUREMENTS = 0xf001259
        , XCEFirmwareAssertionID = 0xf00125a
        , CPI_FROM_PRX = 0xf00125b
        , PWR_TFR_PHASE = 0xf00125c
        , XCEDriverAssertionID = 0xf00125d
        , F2PPacket = 0xf00125e
        , CEP_XCE_Packet = 0xf00125f
        , PRX_PLA_Packet = 0xf001260
        , FW_MPLA_AC_DC_Current = 0xf001261
        , NEGOTIABLE_LOAD_APPLIED_ASSERTION = 0xf001262
        , V3_Packet = 0xf001263
        , QIEPT_MPTPT_SIGNAL = 0xf001264
        , QIEPT_MPTPT_SRQ = 0xf001265
        , QIEPT_MPTPT_REQ_BACK_PWR = 0xf001266
        , QIEPT_MPTPT_PLA = 0xf001267
        , M_Auth_Assertion = 0xf001268
        , QIEPT_MPTPT_IDEN = 0xf001269
        , REQ_SIG = 0xf00126a
        , AssertionMode = 0xf00126b
        , TxModulationFreq = 0xf00126c
        , AllocatedReceivedPower = 0xf00126d
        , ExtendedConfigurationAltPowerCapabilities = 0xf00126e
        , ReceivedSignalStrengthPacket = 0xf00126f
        , CustomPingDiscriminator = 0xf001270
        , XCE_STABILIZED_TIMEOUT = 0xf001271
        , EACP = 0xf001272
        , ABB = 0xf001273
        , XID_002_0 = 0xf001274
        , EPP_EDS_VENDOR = 0xf001275
        , ASP_ATN = 0xf001276
        , PRX_RESP_TO_PING_REQ = 0xf001277
        , RPP_Cloak = 0xf001278
        , ASK_Cloak_Ack = 0xf001279
        , ID_SIG = 0xf00127a
        , PROP1_ATTACH = 0xf00127b
        , ASK_CLOAK2 = 0xf00127c
        , PPTPROP1_ATTACH = 0xf00127d
        , PROP1_ATTACH_2 = 0xf00127e
        , StateXferAck = 0xf00127f
        , DEF = 0xf001280
        , XEOP = 0xf001281
        , AckCloak = 0xf001282
        , AttnCloak = 0xf001283
        , PRU_PRX_REPORT = 0xf001284
        , PRU_PTX_GET_REQ = 0xf001285
        , PRU_PTX_SET_CFG_REQ = 0xf001286
        , AFE_CRC_READ = 0xf001287
        , PRU_PRX_DATA = 0xf001288
        , ID_128FREQ_CFG = 0xf001289
        , PRU_PTX_SET_REQ = 0xf00128a
        , PRU_PRX_SET_REQ = 0xf00128b
        , DCCF_SET_REQ = 0xf00128c
        , EXIT_CLOAK = 0xf00128d
        , MLT_FREQ_CFG = 0xf00128e
        , PRU_DAC_SET_CNTR_REQ = 0xf00128f
        , PRU_PTX_CAP_RESP = 0xf001290
        , PRU_PTX_EXT_CAP_RESP = 0xf001291
        , DataPow640mW = 0xf001292
        , SystemState = 0xf001293
        , ConfigCap640mW = 0xf001294
        , IDFull640mW = 0xf001295
        , XIDFull640mW = 0xf001296
        , Default = 0xf001297
        , GetRequestPTable = 0xf001298
        , SetRQ = 0xf001299
        , CmdACK610mW = 0xf00129a
        , CmdNAK610mW = 0xf00129b
        , PP0_360mW = 0xf00129c
        , PLAPRequest = 0xf00129d
        , Base_Id_Pkt = 0xf00129e
        , Ex1_XId_Pkt = 0xf00129f
        , CapMppAck_Pkt = 0xf0012a0
        , SNP_Pkt = 0xf0012a1
        , Pwr_Tr = 0xf0012a2
        , Fld_PktX = 0xf0012a3
        , Req_FSK_Packet = 0xf0012a4
        , Latch_Packet = 0xf0012a5
        , Next_ping = 0xf0012a6
        , Any_Ask_Packet = 0xf0012a7
        , Next_ping_Response = 0xf0012a8
        , Ext_Configuration = 0xf0012a9
        , Any_Fsk_Packet = 0xf0012aa
        , Mode_Control_Packet = 0xf0012ab
        , ContractedMinimumPower = 0xf0012ac
        , DebugMsg = 0xf0012ad
        , CaliInfo = 0xf0012ae
        , RP_Validation = 0xf0012af
        , AbortRequest = 0xf0012b0
        , ForeignObjectDebug = 0xf0012b1
        , ReceivedStrengthResponse = 0xf0012b2
        , CHO = 0xf0012b3
        , InducedAttachTone = 0xf0012b4
        , DataStandRequest = 0xf0012b5
        , NewRequestedPower = 0xf0012b6
        , ADT_RP1 = 0xf0012b7
        , ADT_RP2 = 0xf0012b8
        , ADT_RP3 = 0xf0012b9
        , ADT_RP4 = 0xf0012ba
        , ADT_RP5 = 0xf0012bb
        , ADT_RP6 = 0xf0012bc
        , ADT_RP7 = 0xf0012bd
        , ADT_RP8 = 0xf0012be
        , ADT_RP9 = 0xf0012bf
        , ADT_RP10 = 0xf0012c0
        , ADT_RP11 = 0xf0012c1
        , ADT_RP12 = 0xf0012c2
        , ADT_RP13 = 0xf0012c3
        , ADT_RP14 = 0xf0012c4
        , PTx_PowerCap = 0xf0012c5
        , ExtendedS3F4 = 0xf0012c6
        , AuthenticationData = 0xf0012c7
        , AuthenticationDigest = 0xf0012c8
        , ReceivedPowerLevel2 = 0xf0012c9
        , SendConfiguration = 0xf0012ca
        , CellPhoneManuIndication = 0xf0012cb
        , ACKforGET_XID = 0xf0012cc
        , ACKforGET_PLA2 = 0xf0012cd
        , ACKforGET_PLA = 0xf0012ce
        , RPPingButXIDOrPLA = 0xf0012cf
        , ReceivedPwr360KHz = 0xf0012d0
        , VoltageChangeIndication = 0xf0012d1
        , EndPower_Extra4 = 0xf0012d2
        , EndPower_Extra2 = 0xf0012d3
        , CCSID = 0xf0012d4
        , Cfg_Info = 0xf0012d5
        , sigstrength = 0xf0012d6
        , Standard_Identification = 0xf0012d7
        , ReceivedPowerSeg8 = 0xf0012d8
        , CommunicationsandControl = 0xf0012d9
        , Msg = 0xf0012da
        , RenogotiateRequestPkt = 0xf0012db
        , Assert_SIG_0009 = 0xf0012dc
        , CoilVoltagePKPK = 0xf0012dd
        , AssertionLine = 0xf0012de
        , PRx_ControlStatus = 0xf0012df
        , Request_Authentication_Response_AC = 0xf0012e0
        , PROP_9E = 0xf0012e1
        , ChainSum = 0xf0012e2
        , CertificateChunk = 0xf0012e3
        , DigSig_SignedMeasurements = 0xf0012e4
        , ADCauth = 0xf0012e5
        , ReceivedPowerAdvancePacket_CEPT = 0xf0012e6
        , ReceivedPowerAdvancePacket = 0xf0012e7
        , DataPacketRetransmitFailure = 0xf0012e8
        , AttachDetachCondition_BPP = 0xf0012e9
        , RP8_Received_power_Packet = 0xf0012ea
        , PRx_ChargeStatus = 0xf0012eb
        , CAT = 0xf0012ec
        , CommNak = 0xf0012ed
        , SrQEn = 0xf0012ee
        , SSReq = 0xf0012ef
        , Received_Power_Packet_RP = 0xf0012f0
        , ReceivedPower_RP = Received_Power_Packet_RP
        , CE_NEGOTIATE = 0xf0012f1
        , ATN_RSP_44 = 0xf0012f2
        , ATN_RSP_35 = 0xf0012f3
        , ATN_RSP_36 = 0xf0012f4
        , GENERAL_DPR_53 = 0xf0012f5
        , REN_52 = 0xf0012f6
        , SIG_STR_23 = 0xf0012f7
        , COIL_A_PW_CHR = 0xf0012f8
        , PTx_Capabilities = 0xf0012f9
        , DSRP = 0xf0012fa
        , CapPckt = 0xf0012fb
        , AckMssg = 0xf0012fc
        , RP32 = 0xf0012fd
        , BPP_43752 = 0xf0012fe
        , BPP_43775 = 0xf0012ff
        , EPP_43753 = 0xf001300
        , ChargeCtrlErrExt = 0xf001301
        , ChargeCtrlErr = 0xf001302
        , Rp8_Strength = 0xf001303
        , ChargeCtrlMode = 0xf001304
        , AFC_ND_108 = 0xf001305
        , DIE_SRQ_05 = 0xf001306
        , DIE_05_CloseTollerance = 0xf001307
        , DIE_05 = 0xf001308
        , SendInformationDown = 0xf001309
        , SendRequestData = 0xf00130a
        , ReceiveSignalStrengthAmbSignal = 0xf00130b
        , ReceiveSpecificAcknowledgement = 0xf00130c
        , qF_Packet = 0xf00130d
        , Pointer = 0xf00130e
        , PFD = 0xf00130f
        , EPR_AC1_5_ENA = 0xf001310
        , SSPtupMode1 = 0xf001311
        , SSMode1 = 0xf001312
        , SetEload = 0xf001313
        , CTX_CC_Clamp = 0xf001314
        , RX_Power_ControlErrorPacket = 0xf001315
        , Rx_Power_Packet = 0xf001316
        , PSTHLL_StatusFactorPacket = 0xf001317
        , PTHP_StatusPacket = 0xf001318
        , CE_rem = 0xf001319
        , CustomRectifiedPower = 0xf00131a
        , RptAverageLoadPw = 0xf00131b
        , RX_Power_ProxCPExtendedPacket = 0xf00131c
        , RX_Power_QSIAssertionPacket = 0xf00131d
        , DeltaTempOffset15_MPP = 0xf00131e
        , RX_Power_QSIAssertionPacket_2 = 0xf00131f
        , DeltaTempOffset_MPP = 0xf001320
        , NAKReceived = 0xf001321
        , ETPV_Packet = 0xf001322
        , MAC_REG_ACTIVE_LOAD_CHARACTERIZATION_PROCE1 = 0xf001323
        , MAC_PRU_CONTROL = 0xf001324
        , MPP_ENGINEERING = 0xf001325
        , MPP_TRANSFER = 0xf001326
        , MP_STATUS = 0xf001327
        , PT_230B = 0xf001328
        , ND_230C = 0xf001329
        , MPP_LoadStep_Bx = 0xf00132a
        , MPP_CE_EPT_MAG_MPP_IN_RESTHYST = 0xf00132b
        , CEP_CMD = 0xf00132c
        , PROP_MAX_POWER_MPLA2 = 0xf00132d
        , PROP_MPLA2 = 0xf00132e
        , AMD = 0xf00132f
        , Vendor_Specific = 0xf001330
        , Assertion_FORCE_RESPONSE_CHANGE = 0xf001331
        , RPP_ACK = 0xf001332
        , Assertion_FOBLOCK = 0xf001333
        , Assertion_FO_ERROR_MGMT = 0xf001334
        , ReceivedPowerControlLoopReplyFromPowerReceiver = 0xf001335
        , ReceivedPowerControlLoopAlignmentForNonDUT = 0xf001336
        , ReceivedPowerControlLoopAlignmentFromPowerReceiver = 0xf001337
        , KeyInformationOperatingPoint = 0xf001338
        , ExtCapacity = 0xf001339
        , GetXXXX = 0xf00133a
        , PowerLossAlgorithm = 0xf00133b
        , PTstableData = 0xf00133c
        , Miscellaneous = 0xf00133d
        , TRT_Report_Request = 0xf00133e
        , XCE_67554 = 0xf00133f
        , EPT2_65280 = 0xf001340
        , FSK_Cloak = 0xf001341
        , PRx_Poll = 0xf001342
        , REPORT_PRX_MEAUSRED_OUT_POWER_IN_MW = 0xf001343
        , REPORT_MEAUSRED_OUT_POWER = 0xf001344
        , REPORT_CLOAK = 0xf001345
        , REPORT_PRX_ID = 0xf001346
        , PtTxXID = 0xf001347
        , PTx_PLA_Power_Transfer_Contract_Payload = 0xf001348
        , GetID = 0xf001349
        , Ext_PTx_Extended_ID_Response = 0xf00134a
        , POWERTRANSFERPHASE_ASSERT = 0xf00134b
        , CLOAK_ASSERTION = 0xf00134c
        , REPORT_PRxID = 0xf00134d
        , GETXID = 0xf00134e
        , qi_msg_invalid_response = 0xf00134f
        , get_data_request = 0xf001350
        , qi_msg_ATN = 0xf001351
        , qi_msg_report = 0xf001352
        , AST_PRX_CTRL_ERR = 0xf001353
        , SIC = 0xf001354
        , XID_LONG = 0xf001355
        , ASK_CLK_USERPROPRIATE_INLINE = 0xf001356
        , DETECT_PING_ANALOG = 0xf001357
        , CAP_LOW_DURING_DET_PING = 0xf001358
        , ASK_CONTROL = 0xf001359
        , QCOM_EXT_ID = 0xf00135a
        , IdentificationMode_MPP = 0xf00135b
        , MPP_INIT = 0xf00135c
        , QUALIFICATION_CONTINUE = 0xf00135d
        , PTU_STATIC_RX_CAP = 0xf00135e
        , PROP_DSR_POLL_Q_18_0 = 0xf00135f
        , SADC_2_0_6_Extended = 0xf001360
        , Intlv_SADT_2_0_0 = 0xf001361
        , ShortRPP = 0xf001362
        , SDF_DEF_PKT = 0xf001363
        , EXTENDED_PWR_TXFER_STATUS_PKT = 0xf001364
        , SDF_ATTEN_PKT = 0xf001365
        , MPP_AUTH_CHALLENGE_PKT = 0xf001366
        , SDSR_PACK = 0xf001367
        , Sys_ModeTransit_PowTrans_NBBPP = 0xf001368
        , Sys_ModeTransit_PowTrans = 0xf001369
        , Sys_ModeTransit_PowTrans_zero_NBBPP = 0xf00136a
        , Sys_ModeTransit_PowTrans_zero = 0xf00136b
        , Sys_Streamer_Info_NBBPP = 0xf00136c
        , Sys_Streamer_Info = 0xf00136d
        , Sys_ModeTransit_PowTrans_session_switch_NBBPP = 0xf00136e
        , Sys_ModeTransit_PowTrans_session_switch = 0xf00136f
        , Sys_ModeTransit_PowTrans_idle_NBBPP = 0xf001370
        , Sys_ModeTransit_PowTrans_idle = 0xf001371
        , Sys_Streamer_Debug_NBBPP = 0xf001372
        , Sys_Streamer_Debug = 0xf001373
        , SADC_AUTH = 0xf001374
        , SDSR_ACK = 0xf001375
        , PowerTransferContract_xFF09 = 0xf001376
        , ATN_PRx2PTx_65361 = 0xf001377
        , DSR_Poll_S2P_21 = 0xf001378
        , SAP_XmtrDataPhase_FF7F = 0xf001379
        , SS_DSR_PRx2PTx_FF81 = 0xf00137a
        , PropReport = 0xf00137b
        , Power_Levels_Accepted__PLA_ = 0xf00137c
        , Assertions = 0xf00137d
        , PT_Pwr = 0xf00137e
        , XidReq = 0xf00137f
        , MSG_TYPE_C_HOST_ASK_RECV_EPT = 0xf001380
        , MSG_TYPE_RPP_KEST = 0xf001381
        , MSG_TYPE_KEST_VCTX_VIN = 0xf001382
        , CFG_NAK = 0xf001383
        , SPT_Configuration_Packet = 0xf001384
        , SPP_SawtoothSwitching128To156_Packet = 0xf001385
        , SPP_Control_Error_Packet = 0xf001386
        , AST_MPP_128kHzOperatingFrequencyAssertion = 0xf001387
        , AST_MPP_OperatingFrequencyRemoved = 0xf001388
        , EPT_reply = 0xf001389
        , MPP_RECFG = 0xf00138a
        , FSK_Ping360 = 0xf00138b
        , PrxPropBpSuc = 0xf00138c
        , PrxPropBpFail = 0xf00138d
        , PrxPropCepSuc = 0xf00138e
        , PrxPropCepFail = 0xf00138f
        , PropDsrChange = 0xf001390
        , PropDsrRenegotiation = 0xf001391
        , PropDsrRemoval = 0xf001392
        , PropPtPropDinternalignored = 0xf001393
        , ExtCtrlError = 0xf001394
        , MFI = 0xf001395
        , InterfaceECoilRef = 0xf001396
        , ExtControlError = 0xf001397
        , RespPRxStatus = 0xf001398
        , RespChargeStatus = 0xf001399
        , GetPrxChrgStatus = 0xf00139a
        , ExtCapsError = 0xf00139b
        , F357_ID = 0xf00139c
        , F357_CONFIGURATION = 0xf00139d
        , F357_NEGOTIATION = 0xf00139e
        , F357_ACK = 0xf00139f
        , F357_PATTERN = 0xf0013a0
        , STOP_TRANSFER_FSK = 0xf0013a1
        , CoilEfficiency = 0xf0013a2
        , SingleByteReceivePower = 0xf0013a3
        , ExtendedIDReply = 0xf0013a4
        , ConfigRestrictedMode = 0xf0013a5
        , flow025 = 0xf0013a6
        , Authentication_Response = 0xf0013a7
        , PowerControlRuntimeDataReportRPP2 = 0xf0013a8
        , PowerLimitApplied = 0xf0013a9
        , MPLA_AC_DC_Current_Assertion = 0xf0013aa
        , PLA__2048 = 0xf0013ab
        , CAT_None = 0xf0013ac
        , CAT_SS_MPP_PLA = 0xf0013ad
        , CAT_SS_MPP_NAK = 0xf0013ae
        , CAT_SS_MPP_Control_Error = 0xf0013af
        , CAT_SS_MPP_ACK = 0xf0013b0
        , PowerLossAccounting_PLA = 0xf0013b1
        , AssertionNumberDetected = 0xf0013b2
        , MPP_0xFF75 = 0xf0013b3
        , iMsgtype_OEM = 0xf0013b4
        , MPP_0xFF71 = 0xf0013b5
        , MPP_0xC000 = 0xf0013b6
        , Extended_Control_End_Power_Transfer = 0xf0013b7
        , Topology_Dynamic_Sw_Reg = 0xf0013b8
        , ASK_w_XCEtoCloseLoop_360k = 0xf0013b9
        , SelectionRequestConfigurationID = 0xf0013ba
        , JoinRequest_PT_to_PTU = 0xf0013bb
        , PropPowerLevelAdvertisement = 0xf0013bc
        , CALStartRequest = 0xf0013bd
        , CALEndRequest = 0xf0013be
        , CALCaptureReport = 0xf0013bf
        , CalControlState = 0xf0013c0
        , FOD_PRx_DATA_7 = 0xf0013c1
        , FO_DETECTED_1057 = 0xf0013c2
        , PRU_PTx_Static_DynamicNegotiationPhase = 0xf0013c3
        , PRU_PRx_PID = 0xf0013c4
        , XCE_STABILIZED = 0xf0013c5
        , VRECT_VOLT_SET_POINT_VV_VI_VP = 0xf0013c6
        , PP_GAIN_IMPEDANCE = 0xf0013c7
        , NEGOTIATED_FSK_INFO_2 = 0xf0013c8
        , ASSERTION_KEST = 0xf0013c9
        , ASSERTION_VIN_VCTX = 0xf0013ca
        , AssertPowerRequirements = 0xf0013cb
        , Power_Txstatus = 0xf0013cc
        , PowerControlHold_4114 = 0xf0013cd
        , noErr = 0xf0013ce
        , DSR_PP = 0xf0013cf
        , Com_Control_Error = 0xf0013d0
        , xInternalControlInformation = 0xf0013d1
        , FOD_Statistics = 0xf0013d2
        , _0x000000 = 0xf0013d3
        , _0x00AAE8 = 0xf0013d4
        , _0x00AAE9 = 0xf0013d5
        , _0x00AAFF = 0xf0013d6
        , _0x0AAAA1 = 0xf0013d7
        , _0x0AAAA2 = 0xf0013d8
        , _0x000004 = 0xf0013d9
        , _0x000003 = 0xf0013da
        , _0x000005 = 0xf0013db
        , Prop_Tx_Identification = 0xf0013dc
        , RS = 0xf0013dd
        , QualA = 0xf0013de
        , ASS_DigPingSent = 0xf0013df
        , ASS_DigPingEnd = 0xf0013e0
        , PTx_RectifiedPowerPacket = 0xf0013e1
        , PTx_EN = 0xf0013e2
        , PRx_ACK = 0xf0013e3
        , PCH_Protocol_Error_AssertionMsg = 0xf0013e4
        , RESERVED_0x00 = 0xf0013e5
        , PTN_PowerTransfer_NotificationMsg = 0xf0013e6
        , SK = 0xf0013e7
        , CHS_8070 = 0xf0013e8
        , GP_RgltrRqst = 0xf0013e9
        , DP_Ack = 0xf0013ea
        , DP_Nak = 0xf0013eb
        , PTCAP = 0xf0013ec
        , FurtherIdentification = 0xf0013ed
        , SignaltoRXOn = 0xf0013ee
        , ParameterFromIdentification = 0xf0013ef
        , PayloadNGMRequestReply = 0xf0013f0
        , PTx_CAP_25w = 0xf0013f1
        , PRU_ACK = 0xf0013f2
        , PTX_RPREQ_RP = 0xf0013f3
        , PRU_RPSTAT = 0xf0013f4
        , SRQS = 0xf0013f5
        , NRT = 0xf0013f6
        , CI = 0xf0013f7
        , ANY_RX = 0xf0013f8
        , QIMsgPwr01 = 0xf0013f9
        , QIMsgPwr02 = 0xf0013fa
        , TX_ADC = 0xf0013fb
        , QIMsgPwr21 = 0xf0013fc
        , VEND_SPEC_MSG_xFF1E = 0xf0013fd
        , VEND_SPEC_MSG_xFF1F = 0xf0013fe
        , VEND_SPEC_MSG_xFF2E = 0xf0013ff
        , VEND_SPEC_MSG_xFF2F = 0xf001400
        , VEND_SPEC_MSG_xFF3F = 0xf001401
        , VEND_SPEC_MSG_xFF4F = 0xf001402
        , VEND_SPEC_MSG_xFF5F = 0xf001403
        , VEND_SPEC_MSG_xFF6F = 0xf001404
        , VEND_SPEC_MSG_xFF7F = 0xf001405
        , AC = 0xf001406
        , ReceivedPowerDataPacket = 0xf001407
        , RXACK = 0xf001408
        , DigitalSignal_Ping = 0xf001409
        , RP8_AskList = 0xf00140a
        , Control_Error_0x03 = 0xf00140b
        , RP4756_Extended = 0xf00140c
        , EPT_DigitalPingResponse_CE_0x03 = 0xf00140d
        , EPT_EndPowerTransfer_0x02 = 0xf00140e
        , CEDuringPowerTransferPhase_0xF0F1 = 0xf00140f
        , PTx_AuthenticationInit_AUT_0x15 = 0xf001410
        , NAK_0x00 = 0xf001411
        , ACK_0x01 = 0xf001412
        , EPT_ChargeStatus_CHS_0x05 = 0xf001413
        , DigitalPingResponse_RP_0x04 = 0xf001414
        , AcknowledgeAdditionalInformation_CR_0x08 = 0xf001415
        , UNSPECIFIED = 0xf001416
        , msgTypeRenegotiateCap = 0xf001417
        , msgCapabilityAck = 0xf001418
        , msgCapabilityNak = 0xf001419
        , CHS_5BYTE = 0xf00141a
        , RP_1BYTE = 0xf00141b
        , CRX_ATN = 0xf00141c
        , CET = 0xf00141d
        , INCORRECT_PACKET = 0xf00141e
        , IdendtificationPkt = 0xf00141f
        , ExpandedIdentificationPkt = 0xf001420
        , NOTYPE = 0xf001421
        , RP_8_RAW_PWR_DATA = 0xf001422
        , PRx_Identification = 0xf001423
        , ProprietaryPacket1c = 0xf001424
        , ProprietaryPacket1d = 0xf001425
        , ProprietaryPacket2c = 0xf001426
        , ProprietaryPacket2d = 0xf001427
        , ProprietaryPacket3e = 0xf001428
        , ProprietaryPacket4e = 0xf001429
        , ProprietaryPacket5e = 0xf00142a
        , ProprietaryPacket8e = 0xf00142b
        , ProprietaryPacket1e = 0xf00142c
        , ProprietaryPacket9 = 0xf00142d
        , DataResponse = 0xf00142e
        , RP16 = 0xf00142f
        , Prop1 = 0xf001430
        , Prop2 = 0xf001431
        , Prop6_7 = 0xf001432
        , Prop10 = 0xf001433
        , Prop11 = 0xf001434
        , Prop_8_4 = 0xf001435
        , Prop_AD = 0xf001436
        , BpkpGRQ = 0xf001437
        , BpkpFeedbackGRQ = 0xf001438
        , FodPropGRQ = 0xf001439
        , FodPropFeedbackGRQ = 0xf00143a
        , AlertPropGRQ = 0xf00143b
        , PropGRQ = 0xf00143c
        , PropFeedbackGRQ = 0xf00143d
        , Prop_E2_GRQ = 0xf00143e
        , Prop_E2_FeedbackGRQ = 0xf00143f
        , Prop_C4_GRQ = 0xf001440
        , ReservedPacket_E4 = 0xf001441
        , ReservedPacket_E5 = 0xf001442
        , ReservedPacket_E6 = 0xf001443
        , ReservedPacket_E7 = 0xf001444
        , ReservedPacket_E8 = 0xf001445
        , ReservedPacket_E9 = 0xf001446
        , ReservedPacket_EA = 0xf001447
        , ReservedPacket_EB = 0xf001448
        , ReservedPacket_FC_ReservedInstanceSetupRsp = 0xf001449
        , ReservedPacket_FD = 0xf00144a
        , ReservedPacket_EE = 0xf00144b
        , ReservedPacket_EF = 0xf00144c
        , ReservedPacket_F0 = 0xf00144d
        , ReservedPacket_F2 = 0xf00144e
        , ADT_Mode0_Req = 0xf00144f
        , ADT_Mode0_Rsp = 0xf001450
        , ADT_Mode1_Req = 0xf001451
        , ADT_Mode1_Rsp = 0xf001452
        , ADT_Mode2_Req = 0xf001453
        , ADT_Mode2_Rsp = 0xf001454
        , ADT_Mode3_Req = 0xf001455
        , ADT_Mode3_Rsp = 0xf001456
        , ADT_Mode4_Req = 0xf001457
        , ADT_Mode4_Rsp = 0xf001458
        , ADT_Mode5_Req = 0xf001459
        , ADT_Mode5_Rsp = 0xf00145a
        , ADT_Mode6_Error_Rpt = 0xf00145b
        , ADT_Mode7_Error_Rpt = 0xf00145c
        , Prop7_Rsp = 0xf00145d
        , Prop6_Req = 0xf00145e
        , PTU_FOD_REQ = 0xf00145f
        , PTU_FOD_Rsp = 0xf001460
        , S_ADT_Mode0_Req = 0xf001461
        , S_ADT_Mode0_Rsp = 0xf001462
        , S_ADT_Mode1_Req = 0xf001463
        , S_ADT_Mode1_Rsp = 0xf001464
        , S_ADT_Mode2_Req = 0xf001465
        , S_ADT_Mode2_Rsp = 0xf001466
        , S_ADT_Mode3_Req = 0xf001467
        , S_ADT_Mode3_Rsp = 0xf001468
        , S_ADT_Mode4_Req = 0xf001469
        , S_ADT_Mode4_Rsp = 0xf00146a
        , S_ADT_Mode5_Req = 0xf00146b
        , S_ADT_Mode5_Rsp = 0xf00146c
        , Prop_BB_RECTIFIER_CTRL_ERR_RPT = 0xf00146d
        , Prop_BF_RECTIFIER_CTRL_ERR_RPT = 0xf00146e
        , ADT_Mode6_ERR_RPT_TO_TX = 0xf00146f
        , ADT_Mode7_ERR_RPT_TO_TX = 0xf001470
        , REV_ERR_RPT_TO_TX = 0xf001471
        , FOD_THROTTLE_TIME_EXPIRED_ERR_RPT = 0xf001472
        , PRU_CTRL_ERR_RPT_TO_TX = 0xf001473
        , S_ADT_ParamBased = 0xf001474
        , AckParamBased = 0xf001475
        , AlertParamBased = 0xf001476
        , RecmdFomtParamBased = 0xf001477
        , Prop7_Req = 0xf001478
        , Prop_FC = 0xf001479
        , Fixed_Power_Control_Hold_off = 0xf00147a
        , Extended_ID_start_time = 0xf00147b
        , Optional_information = 0xf00147c
    };
}
