/*
 * Enumerations that fix integer codes for test-case phases in three families (general, 25W and
 * TPT), a TPT chapter list, timing parameters, SRQ packet codes, temperature outcomes and power
 * modes. Nothing here executes. The types only bind names to numbers, and many members also carry
 * strings through attributes: Description comes from System.ComponentModel, and the SRQ codes add
 * PacketShortForm. Reflection can read these strings per member. Many members share a value
 * through aliases, so converting a number back to text, as Enum.ToString or Enum.GetName do, may
 * return any of the names that share it.
 */
using System.ComponentModel;

namespace AppFrameWork
{
    /// <summary>
    /// Mixes two numbering schemes. The head from PlugFest_Tests counts up implicitly. Every later
    /// member takes either a literal or the value of another member, which C# allows even when that
    /// member is declared further down. Aliases collapse onto one constant: Ping_Phase, PING_PHASE
    /// and ping_phase all equal Ping, 21; None equals NONE, 176; InPowerTransfer,
    /// In_Power_Transfer_Phase and InPTPhase equal In_PowerTransfer, 51. A switch on this type
    /// cannot list two aliases as separate cases, because they are the same constant.
    /// </summary>
    public enum MPP_TestCase_Phase
    {
        /// <summary>
        /// Zero is the value of any unassigned field or array slot of this type, so an
        /// uninitialized phase reads as PlugFest_Tests rather than None or NONE, which are 176.
        /// </summary>
        PlugFest_Tests = 0,
        /// <summary>
        /// From here each member without an initializer is one more than the member before it:
        /// Additional_Tests is 1, and the run climbs by one per line.
        /// </summary>
        Additional_Tests,
        /// <summary>
        /// Inserting a member above Cloak_Phase renumbers every implicit member after it. For
        /// example, a new entry before K_estimation would move K_estimation from 2 to 3 and
        /// Cloak_Phase from 11 to 12, the value Extended_Data_Stream already holds.
        /// </summary>
        K_estimation,
        Digital_Ping,
        Power_Delivery_Requirements,
        Legacy,
        Physical_Layer,
        General_Comm,
        /// <summary>
        /// Ping_ID_Phase is 8 by position: PlugFest_Tests 0 plus eight steps. Negotiation_Phase and
        /// Power_Transfer_Phase follow at 9 and 10.
        /// </summary>
        Ping_ID_Phase,
        Negotiation_Phase,
        Power_Transfer_Phase,
        /// <summary>
        /// Cloak_Phase ends the implicit run at 11. All members after it carry explicit values or
        /// name another member, so their numbers no longer depend on position.
        /// </summary>
        Cloak_Phase,
        /// <summary>
        /// Explicit values need not follow declaration order. 13 is set here, while 12 and 14 go to
        /// Extended_Data_Stream and Authentication a few members later. Together with the implicit
        /// head, every value from 0 through 16 is named in this first block.
        /// </summary>
        Other_MPP_Tests = 13,
        FOD_Requirements_PrePower = 15,
        FOD_Requirements_InPower = 16,
        /// <summary>
        /// Takes 12, the value directly after the implicit Cloak_Phase. Lengthening the implicit
        /// run by one member would therefore give two names the value 12.
        /// </summary>
        Extended_Data_Stream=12,
        Authentication = 14,
        /// <summary>
        /// MovingCoilPTX at 19 and CR_1206 at 20 sit just below the explicitly numbered tail, which
        /// continues with Ping at 21, IDLE at 22 and MPP_FullMode_DP2 at 23.
        /// </summary>
        MovingCoilPTX = 19,
        CR_1206 = 20
        , MPP_FullMode_DP2 = 23
        , Normal = Normal_MPP
        , ExecuteTill_Negotiation = 64
        , MPPTest_LoadTransient = 26
        , TX_CINF_Transmission_Start = 152
        , Ping_Phase = Ping
        , PING_PHASE = Ping
        , TESTCASE_REL_1_28_1_1 = 87
        , None = NONE
        , PTmode_360KHz = 41
        , phase_Steady = 37
        , InPowerTransfer = In_PowerTransfer
        , ToDetach = 44
        , TD_1_12_6 = 36
        , FOD_Test_Phase = FOD
        , START = 27
        , Full_Test = full
        , Valmedex_251004_20 = 207
        , PowerTransferPhase_PhaseII = 182
        , New_Testcases_without_connect = 215
        , CLOAK_369KHZ_ILLEGAL_Commands = 34
        , TEST_COUPLING_PHASE = 202
        , PTphase = 39
        , until_CE_NEG = 197
        , MPP_PHASE_ENTER_CLOAK = 31
        , FOD = 53
        , CLOAK_EXIT_CLOAK_VALID = 35
        , MPP_20sec = 104
        , TP360_FOD = 58
        , AT = 158
        , mpp_ChkCloakAtNeg360kHz = 99
        , PTx_CPX_Cloak_EXIT_1_11 = 30
        , MPP_360kHz_Ping = 50
        , full = 29
        , MPP_TestCase_PTx_NegEnter = 76
        , PTX_DOES_NOT_ENTER_POWER_PROFILE_LEVEL1_STATE = 187
        , CUSTOMDUT_Power_Transfer = 213
        , Load = 160
        , MaxLoad = 24
        , Ping = 21
        , PowerStatics = 59
        , In_Power_Transfer_Phase = In_PowerTransfer
        , PT_PT_Cfg = 48
        , _3_Power_Transfer = 61
        , MPP_NEGOTIATION_360_KHZ_PHASE = 112
        , TestCase = 167
        , PTX_IDENTIFIED = 75
        , MPP_Calibration_Phase = 92
        , PTX_FOD_REQTEST_INIT = 102
        , TD_1_9_x_1_11_x_MPP_PTX_CLOAK_EXIT_UNDEFINEDPACKET_POST_CLOAK_IDENTIFICATION_PHASE = 33
        , Enum_ForAuthPTMD = 140
        , Phase_negotiaion = 73
        , BF = 70
        , QPP_PTX_CPX_POW_RESTRICTED_TO_FULL_POWERON = 184
        , iNITIAL = 65
        , TC8 = 190
        , TC_MPP_Power_Transfer_Phase = 205
        , MPP_Invalid = 141
        , InPTPhase = In_PowerTransfer
        , BeforePowerFO = 60
        , MPP_TP_Test_Chip = 211
        , MPP_Controls = 139
        , FP_CommonTestStaring = 162
        , ExecuteTill_PhaseControl = 56
        , DoCharging = 168
        , Full_Execution_Mode = 156
        , PTU = 136
        , MPP_Communication_Priority = 47
        , POL_MP_6 = 125
        , MPP_PTX_CPX = 82
        , Mix_TC_Phase_7_8 = 216
        , PreStart = 57
        , Idenfication = 43
        , eS_ADT = 97
        , TESTCASE_1105_PTX_CPX_CLOAK_DETECT_PING = 95
        , Init = 28
        , FOD_Analog_Ping = 128
        , Full_Power_Transfer_Phase_For_Classes_Comparison = 100
        , Ping_Detected = 145
        , Communication = 208
        , MPP_PT3 = 209
        , PassiveForeignObjectDetection = 52
        , In_FO_Response_FO_Present = 164
        , MPP_3rd_Power_Transfer_Phase = 38
        , MPP_Ext_ID_Req_ID_Config = 69
        , PTX_Only = 119
        , Phase_Certificates = 132
        , PowerTranferPhase = Power_Tranfer
        , Phase_FSK_PTX_Extended_Capability_Introduction = 67
        , CLK_128_In_Use = 83
        , Identification_and_Negotiation_Phase = 173
        , PingCloak = 149
        , In_PowerTransfer = 51
        , TL = 122
        , Power_Control_Phase_FOD_Test = 105
        , MPP_PCP_SPT_detected_WITHVALIDKTStrictpower = 124
        , MPP_CPX_NEGO = 181
        , PTx_PwrTransferPhase = 147
        , MPP_SL_AND_NEGO_360KHZ_PHASE = 110
        , HandshakingPhase = 127
        , Negoriation = 170
        , Pre = 185
        , NotSpecified = 107
        , Connection = 121
        , MPP_TestCase_Standard = 174
        , PTmode = 46
        , ProprietaryPDT_ResPower = 63
        , PTATestPhase = 204
        , MPP_PreTPT = 186
        , MPP_TestCase = 116
        , Negotiation_Rx = 96
        , MPP_BASIC_PING = 188
        , ModulationCheck = 40
        , MPP_Currentlimit_Phase = 155
        , QiPower = 179
        , Valmedex_251004_8 = 196
        , TRACKING = 191
        , ExecutionPhase0 = 218
        , E_MPP_TESTCASE_INJECT_AFTER_ID_SENT_BEFORE_CFG_RCVD_01 = 227
        , MPP_StartBackupTimerForUnknownPkt = 123
        , ToBPT = 42
        , PHASE_361_Khz_Seq = 81
        , Default = 71
        , MPP_ExecuteTestcase = 101
        , MM = 220
        , MPP = 163
        , IDLE = 22
        , MPP_PTX_CPX_CLOAK_EXIT_TEST = 91
        , Discovery_Short = 206
        , Phase3_2_4_Power_Tx_Supporting_Authentication_5W = 143
        , PTX_Auth_Phase1 = 133
        , MPP_TD_Phase_9 = 32
        , Only_In_360Khz = 161
        , PTpwr = 153
        , ReceivedPowerAdjusmentPhase_AND_PowerTransferPhase = 88
        , Active_Alignment = 192
        , Neg_CPx = 157
        , APX_CRT_ACQ = 138
        , QI_60KHz = 54
        , MPP_TP_Modulation = 212
        , CPX_PTX_NEG_FSK_TRESPONSE_TC1 = 62
        , IDENTIFICATION = 98
        , Phase_0 = 146
        , Normal_MPP = 72
        , PTx = 114
        , DigialPingPhase = 106
        , BASE = 142
        , MPPTESTCASE_PTX_CPX_Neg = 111
        , NONE = 176
        , TD939a = 131
        , ExecuteMPP = 178
        , PhaseContinueFullPower = 85
        , CommunicationAndControl = 126
        , FOD_LimitPt = 118
        , MPP_DIGEST_RESPONSE_AND_COMMUNICATION_HOST_INITIATED = 148
        , MPP_NormalOp_Phase = 93
        , PTx_phase5 = 90
        , QI_APP_MPP926_PTx_APx_Content = 135
        , ExecutionNoControl = 78
        , PTADRXProductUniqueRSIDandECCPublicKey = 171
        , Customer_Feature_Sharing = 193
        , PTx_phase4 = 89
        , MPPOption1Default = 103
        , Rx_COMPLIANT_MODE = 134
        , UPTO_POWER_TRANSFER_STATE = 169
        , TC20 = 194
        , Ping_Config_Follow = 172
        , MPP_Detach_TC_pending_phase = 166
        , PHASE_INIT = Init
        , Digital_Ping_SRM = 130
        , ping_phase = Ping
        , ExecuteVRTestCase = 183
        , TestXlimit_Flow = 222
        , PHASE3 = 94
        , PTX_POW = 120
        , eMPP_PTX_CPX_POW_REG_IDE_STRT = 203
        , MPP_TCase_Negotiation = 68
        , Fitting_and_Removal = 199
        , BEFORE_POWERTRANSFER = 109
        , UntilPowerTransfer = 180
        , MPPFSK_PTxErrorResponse = 214
        , DetectionOBSERVED = 189
        , MPP_CPX_XDATAS_CRC16_REPORT = 159
        , All_Phases = 177
        , PhaseAll = 45
        , MPP926_PowerTransferPhase = 226
        , DEFAULT_QCA_SEQ = 25
        , qiInit = 66
        , CloakPhase_removeObject_placeObject = 151
        , MPP_PTX_POWER_TRANSFER_PHASE = 113
        , PT_InpowerTisk = 55
        , MPP_StartTestCases = 117
        , TP360_POW = 49
        , Valmedex_251004_9 = 198
        , Power_Delivery_Requirements_Recharge_Mode_PrimaryMode = 86
        , MPP_ExtnDataSequence = 144
        , InPowerTransfer_TestPhases = 165
        , QI_phase5_Neg = 77
        , PowerTransfer_In_Progress = 154
        , MPP_Active_Phase = 210
        , SendingPowerSignalBeforePower = 108
        , PHASE_SRMtoPT = 223
        , ePhaseControl_HP_NEX_NIP = 201
        , XCE_Pkt_Validation = 115
        , Extd_Id_Neg = 150
        , Neg_SoP_Illegal_Phase = 79
        , Phase6_Negotiation = 80
        , PHASE_N_14 = 137
        , Power_Tranfer = 84
        , MPP_PING_CFGPKT_NEGOTIATION = 200
        , MPPVerification_MPP6MW15 = 195
        , PTx_APWR_TR_1 = 221
        , Reset_to_ID = 74
        , PTx_Present_Run = 219
        , P_Tran_Exit = 175
        , P14 = 217
        , NDS = 129
        , NEG_ID = 224
        , MPP_TestCase_Phase15 = 225
    }


    /// <summary>
    /// Numbered without gaps from 0 to 76. The implicit head reaches Development at 14, and each
    /// later literal is one above the previous distinct value. Four aliases reuse an earlier number
    /// instead of taking a new one: Negotiation_Phase, PowerTransferPhase, PowerTransfer and Ping.
    /// </summary>
    public enum MPP_TestCase_Phase_25W
    {
        /// <summary>
        /// Zero, so an unset field of this type reads as this member rather than None, which is 62.
        /// </summary>
        V2_2_Prot_25WTests = 0,
        Digital_ping_Compliance,
        MatedQ_Compliance,
        DPLoss_Compliance,
        MPLA_2_Compliance,
        Power_delivery_Compliance,
        PhyLayer_Compliance,
        Gain_linearization_Compliance,
        OVP_Compliance,
        Power_Mode_Compliance,
        Comm_protocol_Compliance,
        Thermal_Compliance,
        Kest_Compliance,
        /// <summary>
        /// Cloak_Phase_Test is 13 and Development 14 by position. The literal 15 that follows
        /// continues the count, so adding a member above here would push Development onto 15,
        /// shared with Power_Transfer_at_CPx_cloak_phase.
        /// </summary>
        Cloak_Phase_Test,
        Development,
        Power_Transfer_at_CPx_cloak_phase = 15,
        Comm = 16,
        PTX_360_kHz_Ping_Phase_MPP = 17,
        Power_Transfer_at_BPP_Mode = 18,
        TC_MPP_PTX_Cpx_MISC_IN_PT = 19,
        Negotiation = 20,
        /// <summary>
        /// Alias of Negotiation: both names are the constant 20. Only one of them may appear as a
        /// switch case, and converting 20 to text may yield either.
        /// </summary>
        Negotiation_Phase = Negotiation,
        TC_PTX_CPX_PT_360 = 21,
        BEFORE_PTR_PP_DPLOSS = 22,
        Rectification_Voltage_Calibration_Setting_Phase = 23,
        Phase_COUNTER = 24,
        MPP_OVP = 25,
        Power_Transfer = 26,
        /// <summary>
        /// PowerTransferPhase and PowerTransfer both resolve to Power_Transfer, so all three
        /// compare equal at 26.
        /// </summary>
        PowerTransferPhase = Power_Transfer,
        PowerTransfer = Power_Transfer,
        GainSweepPhase = 27,
        Normal_Operation = 28,
        SPEC2_NEG360_POWER_MODE = 29,
        PING = 30,
        /// <summary>
        /// C# identifiers are case-sensitive, so Ping and PING exist side by side as two names for
        /// the single value 30.
        /// </summary>
        Ping = PING,
        TXPhase = 31,
        FSK_Packet = 32,
        BPP = 33,
        Initial_Stabilization = 34,
        In_Power_Transfer_Phase = 35,
        Complete = 36,
        TestCaseStart = 37,
        Powering_Phase_One = 38,
        MPP_V_2_2_1_sec_5_1_8 = 39,
        PowerTransferAndControlErrorPacket = 40,
        K_Est = 41,
        QiDefault = 42,
        PTx_Version_Selection_Phase = 43,
        MPP_PTX_CPX_NEG_WITH_RESTRICTED_BLOCK = 44,
        Ext_Test_Ind_PhoneDetection = 45,
        PhaseAfterPowerPacket = 46,
        calibration_xid_2 = 47,
        PowerDelivery15W = 48,
        Target_PPL_With_ILim_3_75A = 49,
        Guaranteed_Power_Transfer = 50,
        ReadMeasurementParameters = 51,
        PowerMeasurement = 52,
        Pre_Cooling_5_FO_and_RFO_present_within_0_to_15mm = 53,
        FOD = 54,
        Pre_Power = 55,
        ThreshDetm = 56,
        Init = 57,
        Enegotiation_Thermal = 58,
        SPEC2_THERMAL_NPM_TC4 = 59,
        eMPP_PTX_CPX_POW_REG_IDE_STRT = 60,
        Charge = 61,
        /// <summary>
        /// None sits at 62 in the middle of the range, not at zero, so a default-initialized value
        /// of this type is V2_2_Prot_25WTests, not None.
        /// </summary>
        None = 62,
        Phase6_25W = 63,
        Communication = 64,
        MPP_25W_ActivePhase = 65,
        Testsetup_Phase = 66,
        Phase1_25W = 67,
        MPP_PTX_Power_Transfer = 68,
        Perform_Calibration_Or_Control_Error = 69,
        Power_Transfer_Only = 70,
        Perform_Power_Transfer = 71,
        Phase_Id_4 = 72,
        MPP_TP_Calibration = 73,
        DEFAULT = 74,
        MPL_Send_Response_Validation = 75,
        /// <summary>
        /// Last member, at 76. The trailing comma after it is allowed by C# and adds no member.
        /// </summary>
        FOD_Rx_Activation = 76,
    }

    /// <summary>
    /// Declaration order and numeric order differ here. Physical_Layer is pinned to 11 right after
    /// power_transfer_phase (3), and Digital_Ping then resets the implicit count to 4, so
    /// K_est_requirements through Cloak_Phase run from 5 to 9. After MPLA_Test_Case = 13, the
    /// implicit count runs again up to Power_transfer_phase_25W at 23. The explicit tail then
    /// continues from 24, and IPT is an alias of IPT_Phase, 88.
    /// </summary>
    public enum MPP_TestCase_Phase_TPT
    {
        Additional_Tests = 0,
        Ping_ID_Phase,
        Negotiation_Phase,
        power_transfer_phase,
        /// <summary>
        /// Pinned to 11, which fills the slot between Other_MPP_Test (10) and Extended_Data_Stream
        /// (12). Without the literal it would take 4, the value Digital_Ping sets explicitly on the
        /// next member.
        /// </summary>
        Physical_Layer = 11,
        /// <summary>
        /// Restarts the count at 4. K_est_requirements becomes 5, Cloak_Phase becomes 9, and
        /// Other_MPP_Test then sets 10 explicitly.
        /// </summary>
        Digital_Ping = 4,
        K_est_requirements,
        Power_Delivery_Requirements,
        Pre_Power_Transfer,
        In_Power_Transfer,
        Cloak_Phase,
        Extended_Data_Stream = 12,
        Other_MPP_Test = 10,
        /// <summary>
        /// MPLA_Test_Case fixes 13, and the 25W members count up implicitly from it:
        /// Physical_Layer_25W_Debug 14, MCP_Magnetic_requirements 15, MatedQ 16, DPloss 17, up to
        /// Power_transfer_phase_25W at 23.
        /// </summary>
        MPLA_Test_Case = 13,
        Physical_Layer_25W_Debug,
        MCP_Magnetic_requirements,
        MatedQ,
        DPloss,
        Gain_Linearization,
        K_Est_25W,
        Physical_Layer_25W,
        MPLA2_25W,
        Negotiation_phase_25W,
        /// <summary>
        /// Power_transfer_phase_25W is 23, and INIT_MPP takes 24 by literal. A new implicit member
        /// placed right after this one would also take 24.
        /// </summary>
        Power_transfer_phase_25W
        , GuideLine = 93
        , INIT_MPP = 24
        , ASK_128KHZ_SW_TX_PSK = 25
        , RUNTEST = 27
        , SubTestMain = 28
        , PRX_ID_AND_TYPE = 29
        , LOAD_CHANGE = 31
        , AUTH_CTR_SK = 32
        , RUN_UI0_PTX_PRX_HANDOVER_AND_4SecKeepAlive_TEST_CASE = 33
        , EDS_DTS_TIMING = 34
        , execution = 36
        , NONE = 26
        , MAX_POWER = 91
        , STATIC_PHASE = 39
        , PhaseTestCase_Based_MPLA2_Res = 94
        , Phase1_EmulatePRx_at_128Hz_360Hz_after_NegPhase_RxPing = 40
        , MPP_CPX_CLOAK = 37
        , READ_CONTROL_ERROR_PKTS = 41
        , Configuration_Phase = 43
        , PT_TO_BE_DETERMINED = 42
        , IdentificationAndConfiguration_Phase_SubTest = 96
        , HIGH_POWER_MODE = 44
        , ReceiptCount_Validation = 50
        , PHSAE1 = 49
        , HSK_MPPXXX = 58
        , CLOAK_PHASE_CLOAK_ENTRY_INIT_STARTED = 59
        , MPP_ModTestID22 = 100
        , PowerTransferStart = 48
        , TC_EXTENDED_POWER_TRANSFER_PHASE = 72
        , TEST_CASE_EXECUTING_PHASE_FOD = 51
        , TEST_CASE_EXECUTING_PHASE = 52
        , FODPhase = 55
        , ID_XID_Only = 46
        , IdentificationPhase = 56
        , ASK_PHY_MOD = 62
        , MPP_TPT = 57
        , Pre_power_transfer_test_DetectChgPhase_device_detection__Q_defection = 85
        , PTPhase_Test_Initialization = 99
        , Comm_Stability_with_Tx_Power_Drop = 53
        , tpt_testcase_expect_negotiation = 66
        , FullPropagation = 83
        , TD_TTV = 86
        , Test_EDS_CLOAK_SET_No_AUTHENTICATION_Sol_RESPONSE = 67
        , SenderPingPhase_MPP = 47
        , LOW_POWER_TPT = 69
        , POST_Transfer = 74
        , LogPacketsPhase = 101
        , MPLA_CHECK_25W = 75
        , MPP_BPP = 68
        , DIGITAL_PING_FLOW_1xN = 65
        , Power_Transfer_QIGRL_AI_EDS_FOD_CLOAK = 71
        , MPP_CLOAK_EXIT_RETRY = 60
        , CaptureAll = 54
        , Power_Transfer_Phase_SubTest = 95
        , MPP_TestCase_Phase_1_3_1_1_8_6_SADC_Auth_and_1_3_1_1_8_7_Repeated_SADC_Auth = 73
        , XCEs_POST_IDPWRTX_TO_XCE = 76
        , TPT_TEST_CASE_COMMUNICATIONS_PHASE = 77
        , XDS_PRX = 35
        , PRx_RXCE = 78
        , Ping_Phase_extTimeoutControlError_2s = 80
        , MPP_PROFILE_ACTIVATION = 81
        , Ping_Phase_1s = 82
        , MPL_ActPwrTransferLevel = 84
        , MPP_PHASE_PWR_XFER = 63
        , NO_LOAD = 45
        , ASK_CLOAK_RESPONSE_TEST_PROC = 30
        , IPT_Phase = 88
        , All_phases = 89
        , Negotiation_7_2_3 = 102
        , IPT = IPT_Phase
        , TC_EXECUTION = 70
        , Testing = 90
        , PTtoPRx_AuthDataStreamer = 38
        , Communication_and_physical_layer_requirements_1_FSK_run_identification_or_configuration = 64
        , IN_POWER_TRANSFER_FOD = 92
        , PhaseTestCase_Based_KEST = 97
        , CD_DCP = 61
        , Ping_and_config_Phase = 87
        , PhaseTestCase_Based_LPP = 98
        , LinearPowerTransfer_Vrect = 79
        , Calibration = 103
    }

    /// <summary>
    /// Chapters counted implicitly from 0 to 14 in declaration order, each with a Description
    /// caption. The member names are independent of the captions; for example,
    /// MPP_protocol_version_3 carries "Additional Test case". The numbers do not line up with
    /// MPP_TestCase_Phase_TPT. TD_6, captioned "Digital Ping", is 3, while
    /// MPP_TestCase_Phase_TPT.Digital_Ping is 4, so an integer cast from one type to the other
    /// lands on a different entry.
    /// </summary>
    public enum MPP_TestChapater_TPT
    {
        /// <summary>
        /// Zero, so the default value of this type is this first chapter.
        /// </summary>
        [Description("Additional Test case")]
        MPP_protocol_version_3 = 0,
        [Description("TTV Requirements")]
        TD_TTV,
        [Description("MCP magnetic requirements")]
        TD_4,
        [Description("Digital Ping")]
        TD_6,
        [Description("K-est requirements")]
        TD_7,
        [Description("Power Delivery Requirements")]
        TD_8,
        [Description("Communication physical layer requirement")]
        TD_9,
        [Description("Ping and Configuration Phase")]
        TD_10_1,
        [Description("Negotiation Phase")]
        TD_10_2,
        [Description("Power Transfer Phase")]
        TD_10_3,
        [Description("Cloak Phase")]
        TD_10_4,
        [Description("Extended Data Stream")]
        TD_10_5,
        [Description("Other MPP Tests")]
        TD_10_6,
        [Description("Pre-Power Transfer Test")]
        TD_12_1,
        /// <summary>
        /// TD_12_2 closes the list at 14. Adding a chapter anywhere earlier would shift it and
        /// every member after the insertion by one.
        /// </summary>
        [Description("In-Power Transfer Test")]
        TD_12_2
    }

    /// <summary>
    /// tTerminate, tNopower and tReping count 0 to 2 implicitly. The explicit members carry on from
    /// 3 to 7 with no gaps or aliases, so the type holds eight distinct values.
    /// </summary>
    public enum MPP_TimingParam
    {
        tTerminate = 0,
        tNopower,
        tReping
        , TCESS = 3
        , tT_Terminate = 4
        , Tspc2 = 5
        , Ting = 6
        , Tinflee = 7
    }

    /// <summary>
    /// Packet codes written mostly in hexadecimal: en is 0x00, rp 4, rep 5 and pch 7, then values
    /// from 0xA0 (160) to 0xF8 (248). Every value fits in one byte, although the underlying type
    /// stays int. Each member carries a PacketShortForm string and a Description string. The
    /// sixteen members SRQ_E0 to SRQ_EF share an identical pair of strings, so matching attribute
    /// text back to a member cannot single one of them out, even though their numbers differ.
    /// </summary>
    public enum MPP_SRQ
    {
        [PacketShortForm("SRQ/en")]
        [Description("SRQ")]
        en = 0x00,
        [PacketShortForm("SRQ/rp")]
        [Description("SRQ")]
        rp = 4,
        [PacketShortForm("SRQ/rep")]
        [Description("SRQ")]
        rep = 5,
        [PacketShortForm("SRQ/pch")]
        [Description("SRQ")]
        pch = 7,
        /// <summary>
        /// The A-range codes are not contiguous: pla 0xA0 is 160, xceMethod 0xA1 161, verSel 0xA7
        /// 167 and xceGain 0xA9 169.
        /// </summary>
        [PacketShortForm("SRQ/pla")]
        [Description("SRQ")]
        pla = 0xA0,
        [PacketShortForm("SRQ/xceMethod")]
        [Description("SRQ")]
        xceMethod = 0xA1,
        [PacketShortForm("SRQ/verSel")]
        [Description("SRQ")]
        verSel = 0xA7,
        [PacketShortForm("SRQ/xceGain")]
        [Description("SRQ")]
        xceGain = 0xA9,
        [PacketShortForm("SRQ/freqsel")]
        [Description("SRQ")]
        freqsel = 0xF0,
        [PacketShortForm("SRQ/egpl")]
        [Description("SRQ")]
        egpl = 0xF3,
        /// <summary>
        /// The short form reads cloakl while the member is named cloak. Code matching on the
        /// attribute text and code matching on the enum name therefore see different strings for
        /// 0xF5, 245.
        /// </summary>
        [PacketShortForm("SRQ/cloakl")]
        [Description("SRQ")]
        cloak = 0xF5,
        [PacketShortForm("SRQ/pcp")]
        [Description("SRQ")]
        pcp = 0xF6,
        [PacketShortForm("SRQ/cloakh")]
        [Description("SRQ")]
        cloakh = 0xF7,
        [PacketShortForm("SRQ/detect")]
        [Description("SRQ")]
        detect = 0xF8,
        /// <summary>
        /// From 0xE0 (224) to 0xEF (239), each member is named after its own hexadecimal value,
        /// while its Description and short form are shared with the other fifteen.
        /// </summary>
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_E0 = 0xE0,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_E1 = 0xE1,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_E2 = 0xE2,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_E3 = 0xE3,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_E4 = 0xE4,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_E5 = 0xE5,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_E6 = 0xE6,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_E7 = 0xE7,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_E8 = 0xE8,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_E9 = 0xE9,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_EA = 0xEA,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_EB = 0xEB,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_EC = 0xEC,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_ED = 0xED,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_EE = 0xEE,
        [PacketShortForm("SRQ/MppProp")]
        [Description("SRQ/MppProp")]
        SRQ_EF = 0xEF
    }
    /// <summary>
    /// Implicit values 0 to 6 in declaration order. None comes last, at 6, with the caption
    /// Unknown, so a default-initialized value reads as Temperature_No_Error rather than None.
    /// </summary>
    public enum MPP_Temperature_Info
    {
        [Description("Tempearature no error")]
        Temperature_No_Error,
        [Description("Tempearature read error")]
        Temperature_Read_Error,
        [Description("TFO stabilized to 1degree")]
        TFO_Stabilized_to_1Degree,
        [Description("TFO below 80 percentage of FOs safelimit")]
        TFO_Below_80_Percentage_Of_FOs_SafeLimit,
        [Description("TFO exceeds FOs safelimit")]
        TFO_Exceeds_FOs_SafeLimit,
        [Description("Temperature at Detach")]
        TemperatureAtDetach,
        [Description("Unknown")]
        None
    }

    /// <summary>
    /// Four modes numbered 0 to 3 in declaration order, each captioned through Description.
    /// Reserved is 0, so a default-initialized value is Reserved.
    /// </summary>
    public enum MSRPowerMode
    {
        [Description("Reserved")]
        Reserved,
        [Description("Nominal Power")]
        NominalPower,
        [Description("Light Load")]
        LightLoad,
        [Description("High Power")]
        HighPower
    }
}
