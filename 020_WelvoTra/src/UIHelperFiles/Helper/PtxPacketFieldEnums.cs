/*
 * Defines the enums that name packet fields for the exerciser screen: PtxFieldType, whose members
 * carry fixed values 0 to 5, and a set of field enums whose members take their values from their
 * position, counting from 0. Because those values follow declaration order, inserting, removing or
 * reordering a member renumbers every member after it. Several enums share member names such as
 * Reserved, yet each is its own type, and a shared name need not share a value.
 */
namespace QiDataResultsModel.Models
{
    /// <summary>
    /// How the exerciser screen edits a PtxPacketField (PtxPacketField.FieldType: 0 undefined, 1 integer,
    /// 2 float, 3 string, 4 combo box, 5 check box).
    /// </summary>
    public enum PtxFieldType
    {
        /// <summary>
        /// Undefined is also default(PtxFieldType), so a field whose type is never set reads as
        /// Undefined.
        /// </summary>
        Undefined = 0,
        NumericTextOnly = 1,
        Float = 2,
        String = 3,
        ComboBox = 4,
        /// <summary>
        /// These values are written out, so moving members leaves each number as it is, unlike the
        /// enums below.
        /// </summary>
        CheckBox = 5
    }

    // Field identities of the TPT packet payloads (PtxPacketField.FieldEnumName): HelperMethods_MPP_TPT
    // builds the fields with them and routes the edited fields back by them, one enum per packet.
    public enum XIDFieldType { B0_7_4_Selector, Reserved, B4_5_6_Device_Identifier, B0_1_APP, B0_0_UID }
    public enum ECAPFieldType { B7_4_Selector, Reserved, B2_PotentialLoadPower, B4_NegotiableloadPower, B5_3_0_PowerLimitReason, B6_3_5_Buffer_size, B6_0_2_ConcurrentDataStreams, Cal, SRC }
    /// <summary>
    /// Reserved is 0 here but 1 in XIDFieldType and 5 in PrxPacketFieldType, so its number alone
    /// does not tell which packet a field belongs to.
    /// </summary>
    public enum PLAPFieldType { Reserved, B1_B2_gcoilRX }
    public enum EDSFieldType { EnableDataStreamsField }
    public enum MatedQFieldType { ReservedB0, B0_0_ForeignObject }
    public enum CloakFieldType { B0_b4_7_Selector, B0_b0_3_Reason }
    public enum ErrorStatusFieldType { B0_B0_1_ErrorData, Reserved, B0_5_7_Additional_Information }
    /// <summary>
    /// Fifteen members numbered 0 to 14 by position: Reserved is 5 and TDS_Value is 14.
    /// </summary>
    public enum PrxPacketFieldType { B0_b0_3_Minor_Version, B0_b7_4_Major_Version, B1_2_Manufacture_Code, B0_b0_5_Negotiable_Load_Power, B1_b0_5_Potential_Load_Power, Reserved, B2_0_NRS, B2_1_WPID, B2_2_3_Buffer_Size, B2_5_OB, B2_6_AR, B2_7_Dup, TPS_Value, TDE_Value, TDS_Value }
    /// <summary>
    /// Its one member Reserved is 0, so default(NullFieldType) is Reserved.
    /// </summary>
    public enum NullFieldType { Reserved }
    public enum CHSFieldType { ChargeStatusValue }
    public enum RCSFieldType { B7_4_Selector, B0_3_0_RegulationCtrlStatus }
    public enum KESTFieldType { B0_selector_Value, Reserved_B1, ESTIMATED_K }
    public enum INVFieldType { Selector_Value, Reserved_B1, Vinv }
    public enum SDSRFieldType { Selector_Value, Reserved, StreamNo, Type }
    public enum SADCFieldType { ReservedB0, SADCRequest, StreamNumber, Parameter }
    public enum SADTFieldType { Reserved, StreamNo, PayLoadB1 }
    public enum PropFieldType { ReservedField }
    public enum ADTFieldType { NumberField }
    public enum ADCFieldType { Request, Parameter }
    public enum CALStartType { B0_5_7_Reason, B0_0_Response, Reserved, B1_0_6_ParameterA, B2_0_7_ParameterB }
    /// <summary>
    /// CALCaptureType and CALOperationType list the same members, but as separate types a value of
    /// one does not convert to the other without a cast.
    /// </summary>
    public enum CALCaptureType { Reserved, B0_0_2_Status }
    public enum CALOperationType { Reserved, B0_0_2_Status }
    public enum CALCapType { Reserved, B0_0_2_Status, B1_0_CalMO }
    public enum PLA2Type { Reserved, B1_B2_2_gb_coil_Rx_pla2 }
    public enum MSS_Type { Reserved, B0_b0_1_MSS_Status, B1_b0_1_Error_Code }
    public enum MC_Type { Reserved, B0_b3_4_Active_main_mode, B0_b0_Active_Aux, B1_b5_NPM_Aux, B1_b4_NPM, B1_b1_CPM_Aux, B1_b0_CPM, B2_b5_HPM_Aux, B2_b4_HPM, B2_b0_LLPM }
    public enum EPTR_Type { Reserved, B0_0_Reason }
    public enum MSN_Type { Reserved, B0_b3_4_main_mode }
    public enum PTxGetReqMP_Type { ReservedB0, ParameterVal }
    public enum dPCalParamType { Reserved, B0_0_Unavailable, B1_2_dP_Loss_Alpha, B3_4_dP_Loss_Beta }
    /// <summary>
    /// No Reserved member here; the twelve members run from 0 to 11.
    /// </summary>
    public enum MXC_Type { B0_b7_0_CPMVoltageRef0, B1_b7_0_CPMVoltageRef1, B2_b7_0_Continuous_Power_Mode, B3_b7_0_LPMVoltageRef0, B4_b7_0_LPMVoltageRef1, B5_b7_0_Low_Power_Mode, B6_b7_0_NPMVoltageRef0, B7_b7_0_NPMVoltageRef1, B8_b7_0_Nominal_Power_Mode, B9_b7_0_HPMVoltageRef0, B10_b7_0_HPMVoltageRef1, B11_b7_0_High_Voltage_Power_Mode }
    public enum GainCalParamType { Reserved, B1_B0_G_NPM_CO, B3_B2_G_HPM_CO, B5_B4_G_CPM_CO }
}
