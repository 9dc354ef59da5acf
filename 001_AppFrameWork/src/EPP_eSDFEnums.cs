namespace AppFrameWork
{
    /// <summary>
    /// This enum is used to rep the offline support only for element in eSDF
    /// </summary>
    public enum ESDFElement
    {
        [JsonPath(new string[] { @"SchemaVersion" })]
        SchemaVersion = 0,

        [JsonPath(new string[] { @"DutInfo.BrandName" })]
        ApplicantName,

        [JsonPath(new string[] { @"DutInfo.MemberCode" })]
        MemberCode,

        [JsonPath(new string[] { @"DutInfo.ProductName" })]
        ProductName,

        [JsonPath(new string[] { @"DutInfo.PartNumber" })]
        PartNumber,
        
        [JsonPath(new string[] { @"DutInfo.QiId" })]
        QIID,

        [JsonPath(new string[] { @"DutInfo.SerialNumber" })]
        SerialNumber,

        [JsonPath(new string[] { @"DutInfo.PowerProfile" })]
        PowerProfile,

        [JsonPath(new string[] { "DutInfo.SpecificationSupported" })]
        SpecificationSupported,

        /// <summary>
        /// Two paths are given so the same element is read from the PTx or the PRx section,
        /// whichever the file has.
        /// </summary>
        [JsonPath(new string[] { "DutInfo.PTx.AuthenticationSupport", "DutInfo.PRx.AuthenticationSupport" })]
        AuthenticationSupport,
        
        [JsonPath(new string[] { "DutInfo.PTx.WPIDSupport", "DutInfo.PRx.WPIDSupport" })]
        WPIDSupport,

        [JsonPath(new string[] { "DutInfo.PTx.SupportedOptionalProtocols", "DutInfo.PRx.SupportedOptionalProtocols" })]
        SupportedOptionalProtocols,

        [JsonPath(new string[] { "DutInfo.PTx.SupportedPTxPROPDataPackets", "DutInfo.PRx.SupportedPTxPROPDataPackets" })]
        SupportedPTxPROPDataPackets,

        [JsonPath(new string[] { "DutInfo.PTx.SupportedOptionalGetRequests", "DutInfo.PRx.SupportedOptionalGetRequests" })]
        SupportedOptionalGetRequests,

        [JsonPath(new string[] { "DutInfo.PTx.DPLOSSCalibrationSupport", "DutInfo.PRx.DPLOSSCalibrationSupport" })]
        DPLOSSCalibrationSupport,

        [JsonPath(new string[] { "DutInfo.PTx.SupportedPowerModes", "DutInfo.PRx.SupportedPowerModes" })]
        SupportedPowerModes,

        [JsonPath(new string[] { "DutInfo.PTx.PotentialLoadPower" })]
        PotentialLoadPower,

        [JsonPath(new string[] { "DutInfo.PTx.PTxDesign" })]
        PTxDesign,

        [JsonPath(new string[] { "DutInfo.PTx.USBPowerSupplySupport" })]
        USBPowerSupplySupport,

        [JsonPath(new string[] { "DutInfo.PTx.NFCTagProtectionSupport" })]
        NFCTagProtectionSupport,

        [JsonPath(new string[] { "DutInfo.PTx.SupportedOptionalGRQRequests" })]
        SupportedOptionalGRQRequests,

        [JsonPath(new string[] { "DutInfo.PTx.PotentialLoadPowerEP" })]
        PotentialLoadPowerEP,

        [JsonPath(new string[] { "DutInfo.PTx.UnpopulatedSlotNumbers" })]
        UnpopulatedSlotNumbers,

        [JsonPath(new string[] { "DutInfo.PTx.SupportedPRxPROPDataPackets" })]
        SupportedPRxPROPDataPackets,

        [JsonPath(new string[] { "DutInfo.PTx.SupportedSRQ/PROPDataPackets" })]
        SupportedSRQ_PROPDataPackets,

        [JsonPath(new string[] { "DutInfo.PTx.SupportedADC/PROPDataPackets" })]
        SupportedADC_PROPDataPackets,

        [JsonPath(new string[] { "DutInfo.PTx.PTxInitiatedCloakSupport" })]
        PTxInitiatedCloakSupport,

        [JsonPath(new string[] { "DutInfo.PTx.UniqueIdentifierSupport" })]
        UniqueIdentifierSupport,

        [JsonPath(new string[] { "DutInfo.PTx.IncreasedCoverThickness" })]
        IncreasedCoverThickness,

        /// <summary>
        /// The key starts with a digit, so the member name gets a leading underscore.
        /// </summary>
        [JsonPath(new string[] { "DutInfo.PTx.128HPMDigitalPingSupport" })]
        _128HPMDigitalPingSupport,

        [JsonPath(new string[] { "DutInfo.PTx.5VoltInputVoltageSupport" })]
        _5VoltInputVoltageSupport,

        [JsonPath(new string[] { "DutInfo.PTx.9VoltInputVoltageSupport" })]
        _9VoltInputVoltageSupport,

        [JsonPath(new string[] { "DutInfo.PRx.OBSupport" })]
        OBSupport,

        [JsonPath(new string[] { "DutInfo.PRx.DupSupport" })]
        DupSupport,

        [JsonPath(new string[] { "DutInfo.PRx.NegotiationSupport" })]
        NegotiationSupport,

        [JsonPath(new string[] { "DutInfo.PRx.XIDDataPacketSupport" })]
        XIDDataPacketSupport,

        [JsonPath(new string[] { "DutInfo.PRx.PCHDataPacketSupport" })]
        PCHDataPacketSupport,

        [JsonPath(new string[] { "DutInfo.PRx.GuaranteedLoadPower" })]
        GuaranteedLoadPower,

        [JsonPath(new string[] { "DutInfo.PRx.RestrictedModeSupport" })]
        RestrictedModeSupport,

        [JsonPath(new string[] { "DutInfo.PRx.RestrictedToFullMode" })]
        RestrictedToFullMode,

        [JsonPath(new string[] { "DutInfo.PRx.CloakSupport" })]
        CloakSupport,

        [JsonPath(new string[] { "DutInfo.PRx.SupportedCloakReasons" })]
        SupportedCloakReasons,

        [JsonPath(new string[] { "DutInfo.PRx.CloakRetryCount" })]
        CloakRetryCount,

        [JsonPath(new string[] { "DutInfo.PRx.DetectPingSupport" })]
        DetectPingSupport,

        [JsonPath(new string[] { "DutInfo.PRx.SRQVerSelSupport" })]
        SRQVerSelSupport,

        [JsonPath(new string[] { "DutInfo.PRx.MagneticCoverType" })]
        MagneticCoverType,

        /// <summary>
        /// Members from here have no JsonPath, so path lookups on them find no attribute.
        /// </summary>
        GRQ_xcapSupport,

        GainLinearizationSupport,

        PTxInitiatedCloakExitSupport,

        Setup_PowerSupply,

        PRxSupportsKEST_COEFF,
        PRxSupportsLPM,

        PRxSupportedPowerModes,

        SupportedGRQ_PROPDataPackets,

        SupportedPROPDataPackets,

        SupportedProtocols,

        SupportedGetRequests,

        PM_Preference,

        FiveVoltInputVoltageSupport,
        NineVoltInputVoltageSupport,
        HPMDigitalPingSupport128,
        DeltaPlossSupport,
        PTxSupportsDeltaPloss,
        PRxSupportsDeltaPloss,
        PRxSupportedSRQRequests,
        _128HMPPingSupport,
        ManufacturerCode,                   
        SupportedSpecification,     
        _128HPMPingSupport,
    }
    /// <summary>
    /// This enum is used to represent app is going to PTx mode or PRx mode
    /// </summary>
    public enum ESDFFieldMode
    {
        PTx,
        PRx,
        None
    }
    /// <summary>
    /// This enum is used to represent WPC Revision "<"1.3"
    /// </summary>
    public enum WPCRevision
    {
        /// <summary>
        /// Values start at 1, so zero is not a valid revision.
        /// </summary>
        Default = 1, // 1.2.4 and 1.2.4.1
        Legacy = 2 //Quavilor
    }
    /// <summary>
    /// Eload mode is used to represent the analoge mode for different version
    /// </summary>
    public enum ElectricalMetrics
    {
        /// <summary>
        /// Values form a three-bit set: volt 1, current 2, power 4 in effect, so voltAndCurrent is
        /// 4 by name but not by bit sum.
        /// </summary>
        none = 0,
        VoltOnly =1,
        currentOnly = 2,
        powerOnly = 3,
        voltAndCurrent = 4,
        voltAndpower = 5,
        currentAndPower = 6,
        voltCurrentAndPower = 7
    }
    /// <summary>
    /// Error is used to represent the error for error information
    /// </summary>
    public enum Error
    {
        Connection_Success = 0x00,
        Controller_Connection_Error = 0x01,
        Error_in_Reading_Calibration_Data = 0x02,
        Error_In_QC3_Mode = 0x03,
        Over_Current_Error = 0x04,
        Unknown_Error = 100,
        NONE = 101
    }

    public enum Get_Mode
    {
        /// <summary>
        /// Program is 0 and Boot is 1, matching the mode byte the controller reports; NONE is -1
        /// for no reading.
        /// </summary>
        NONE = -1,
        Boot = 0x01,
        Program = 0x00
    }


}
