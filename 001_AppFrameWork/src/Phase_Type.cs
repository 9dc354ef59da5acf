using System.ComponentModel;

namespace AppFrameWork
{
    /// <summary>
    /// Description gives the long label and TestIDShortForm the short tag used in test IDs.
    /// </summary>
    public enum Phase_Type
    {
        [Description("Reset phase")] [TestIDShortForm("Reset")] Reset_Phase = 0,
        [Description("Selection phase")] [TestIDShortForm("Selection")] Selection_Phase = 1,
        [Description("Selection phase")]
        [TestIDShortForm("Selection")]
        PhaseType_Selection = Selection_Phase,
        [Description("Selection phase")]
        [TestIDShortForm("Selection")]
        Selection = Selection_Phase,
        [Description("Selection phase")]
        [TestIDShortForm("Selection")]
        PhaseSelectionPhase = Selection_Phase,
        [Description("Selection phase")]
        [TestIDShortForm("Selection")]
        Selection_phase = Selection_Phase,
        [Description("Selection phase")]
        [TestIDShortForm("Selection")]
        SELECTION = Selection_Phase,
        [Description("Selection phase")]
        [TestIDShortForm("Selection")]
        SELECTION_PHASE = Selection_Phase,
        [Description("Ping phase")] [TestIDShortForm("Ping")] Ping_Phase = 2,
        [Description("Ping phase")]
        [TestIDShortForm("Ping")]
        ping_phase = Ping_Phase,
        [Description("Ping phase")]
        [TestIDShortForm("Ping")]
        Ping = Ping_Phase,
        [Description("Ping phase")]
        [TestIDShortForm("Ping")]
        PING = Ping_Phase,
        [Description("Ping phase")]
        [TestIDShortForm("Ping")]
        PING_PHASE = Ping_Phase,
        [Description("Ping phase")]
        [TestIDShortForm("Ping")]
        PingPhase = Ping_Phase,
        [Description("Ping phase")]
        [TestIDShortForm("Ping")]
        PingMsg = Ping_Phase,
        [Description("Ping phase")]
        [TestIDShortForm("Ping")]
        ePing_Phase = Ping_Phase,
        [Description("Ping phase")]
        [TestIDShortForm("Ping")]
        PhasePing = Ping_Phase,
        [Description("Ping phase")]
        [TestIDShortForm("Ping")]
        Ping_phase = Ping_Phase,
        [Description("Ping phase")]
        [TestIDShortForm("Ping")]
        ePing = Ping_Phase,
        [Description("ID and Config phase")] [TestIDShortForm("ID&CFG")] Identification_And_Configuration_Phase = 3,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        Configuration = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        ID_Config_Phase = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        CFG = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        ID_CFG = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        IdentificationPhase = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        ID_Phase = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        Identification = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        Identification_and_configuration = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        ID = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        Identification_Phase = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        Id_Config = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        Id_and_config_phase = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        Identification_and_Config = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        Phase_Configuration = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        ConfigPhase = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        PhaseType_IdentificationConfiguration = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        IDENTIFICATION = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        IdentificationConfiguration = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        IdentificationAndConfiguration = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        Identification_Configuration = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        Configuration_Phase = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        Config = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        Identification_and_Configuration = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        ENUM_IDENT = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        Identification_And_Config_Phase = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        Identification_and_Configuration_Phase = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        ID_phase = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        CONFIGURATION = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        ConfigurationPhase = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        eConfiguration = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        Identification_phase = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        Configuration_phase = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        configuration_phase = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        CONFIG = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        IdentificationAndConfigurationPhase = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        ID_Cfg = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        IDENTIFICATION_PHASE = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        PhaseType_Configuration = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        IDPhase = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        PHASE_IDENTIFICATION = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        Identification_Config = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        IdentificationConfigPhase = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        id_phase = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        configuration = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        Cfg = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        _Config = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        CFG_Phase = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        IDENTIFICATION_CONFIG = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        CfgPhase = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        ID_and_Configuration_phase = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        Identification_And_Configuration = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        ID_Config = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        IdAndCfg = Identification_And_Configuration_Phase,
        [Description("ID and Config phase")]
        [TestIDShortForm("ID&CFG")]
        ID_CONFIG = Identification_And_Configuration_Phase,
        [Description("PT phase")] [TestIDShortForm("PT")] Power_transfer_Phase = 4,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        POWERTRANSFERPHASE = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        PT = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        PowerTransfer = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        powertransfer = PowerTransfer,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        POWER_TRANSFER = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        PTphase = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        PTPhase = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        Power_Transfer = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        PowerTransferPhase = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        POWERTRANSFER = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        Power_transfer = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        Power_Transfer_Phase = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        PowTransPhase = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        Power_Transfer_phase = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        Phase_Power_Transfer = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        ePower_Transfer = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        ePT_Phase = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        PHASE_POWER_TRANSFER = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        Pow_TransferPhase = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        PhaseType_PowerTransfer = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        ePwrTransfer = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        ENUM_PT = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        PhasePowerTransfer = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        PowerTransfer_Phase = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        PWR_TRANSFER_PHASE = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        Phase_Type_Power_Transfer = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        POWER_TRANSFER_PHASE = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        power_transfer = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        Power__Transfer = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        POWER_TRANSFERPHASE = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        PT_PHASE = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        Powertransfer = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        Phase_PowerTransfer = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        power_transfer_phase = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        PowerTrans = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        PwrTransfer = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        PT_phase = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        powerTransfer = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        TYPE_PowerTransfer = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        powerTransfer_phase = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        powerTransferPhase = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        Pwr_Transfer = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        PT_Phase = Power_transfer_Phase,
        [Description("Negotiation phase")] [TestIDShortForm("Nego")] Negotiation_phase = 5,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        Nego = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        NegotiationPhase = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        Negotiation = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        NEGOTIATION = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        NEGO = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        Negotiationphase = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        Neg = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        Negotiation_Phase = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        Neg_Phase = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        PhaseTypeNeg = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        Negotiate = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        eNeg_Phase = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        PhaseType_Negotiation = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        eTypeNeg = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        NEGO_PHASE = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        NEGOTIATE = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        NEG = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        negotiation = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        NEGOTIATION_PHASE = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        Phase_Negotiation = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        PhaseNegotiation = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        PHASE_NEGOTIATION = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        eNegotiation = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        NegoPhase = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        PhaseType_NEG = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        NegPhase = Negotiation_phase,
        [Description("Negotiation phase")]
        [TestIDShortForm("Nego")]
        NEG_phase = Negotiation_phase,
        [Description("Calibration phase")] [TestIDShortForm("Calib")] Calibration_Phase = 6,
        [Description("Calibration phase")]
        [TestIDShortForm("Calib")]
        Calibration = Calibration_Phase,
        [Description("Calibration phase")]
        [TestIDShortForm("Calib")]
        eCalib_Phase = Calibration_Phase,
        [Description("Calibration phase")]
        [TestIDShortForm("Calib")]
        Cal = Calibration_Phase,
        [Description("Calibration phase")]
        [TestIDShortForm("Calib")]
        CalibrationPhase = Calibration_Phase,
        [Description("Calibration phase")]
        [TestIDShortForm("Calib")]
        Phase_Calibration = Calibration_Phase,
        [Description("Calibration phase")]
        [TestIDShortForm("Calib")]
        calibration_phase = Calibration_Phase,
        [Description("Calibration phase")]
        [TestIDShortForm("Calib")]
        calibration = Calibration_Phase,
        [Description("Calibration phase")]
        [TestIDShortForm("Calib")]
        CALIBRATION_PHASE = Calibration_Phase,
        [Description("Renegotiation phase")] [TestIDShortForm("ReNeg")] Renegotiation_phase = 7,
        [Description("Renegotiation phase")]
        [TestIDShortForm("ReNeg")]
        Renego = Renegotiation_phase,
        [Description("Renegotiation phase")]
        [TestIDShortForm("ReNeg")]
        RenegotiationPhase = Renegotiation_phase,
        [Description("Renegotiation phase")]
        [TestIDShortForm("ReNeg")]
        RENEGOTIATION = Renegotiation_phase,
        [Description("Renegotiation phase")]
        [TestIDShortForm("ReNeg")]
        Reneg = Renegotiation_phase,
        [Description("Renegotiation phase")]
        [TestIDShortForm("ReNeg")]
        RenegPhase = Renegotiation_phase,
        [Description("Renegotiation phase")]
        [TestIDShortForm("ReNeg")]
        Renegotiation_Phase = Renegotiation_phase,
        [Description("Renegotiation phase")]
        [TestIDShortForm("ReNeg")]
        renegotiation = Renegotiation_phase,
        [Description("Renegotiation phase")]
        [TestIDShortForm("ReNeg")]
        Re_Negotiation_Phase = Renegotiation_phase,
        /// <summary>
        /// The short form "Shutdown" differs from the Description "Detach".
        /// </summary>
        [Description("Detach")] [TestIDShortForm("Shutdown")] Detach = 8,
        [Description("Detach")]
        [TestIDShortForm("Shutdown")]
        DetachPhase = Detach,
        [Description("Detach")]
        [TestIDShortForm("Shutdown")]
        DETACH = Detach,
        [Description("Detach")]
        [TestIDShortForm("Shutdown")]
        PhaseType_Detach = Detach,
        /// <summary>
        /// Shares the short form "PT" with Power_transfer_Phase, so the short tag alone cannot tell
        /// these two phases apart.
        /// </summary>
        [Description("MPP PT phase")] [TestIDShortForm("PT")] MPP_Power_transfer_phase = 9,
        [Description("MPP PT phase")]
        [TestIDShortForm("PT")]
        MPP_PT = MPP_Power_transfer_phase,
        [Description("MPP PT phase")]
        [TestIDShortForm("PT")]
        MPP_PT_Phase = MPP_Power_transfer_phase,
        [Description("MPP PT phase")]
        [TestIDShortForm("PT")]
        MPP_Power_Transfer = MPP_Power_transfer_phase,
        [Description("MPP PT phase")]
        [TestIDShortForm("PT")]
        MPP_PowerTransferPhase = MPP_Power_transfer_phase,
        [Description("MPP PT phase")]
        [TestIDShortForm("PT")]
        MPP_POWER_TRANSFER = MPP_Power_transfer_phase,
        [Description("cloak phase")] [TestIDShortForm("Cloak")] Cloak_Phase = 10,
        [Description("cloak phase")]
        [TestIDShortForm("Cloak")]
        cloak = Cloak_Phase,
        [Description("cloak phase")]
        [TestIDShortForm("Cloak")]
        CLOAK_PHASE = Cloak_Phase,
        [Description("cloak phase")]
        [TestIDShortForm("Cloak")]
        Cloak = Cloak_Phase,
        [Description("Unknown")] [TestIDShortForm("Unknown")] Unknown = 11
        , Convs = 12
        , NonFODDeviceid = 13
        , MPP_Neg_PT = 14
        , MPP_CloakPhase = 15
        , NotSet = 16
        , QI_NEG = 17
        , QI_NEGOTIATION_PHASE = QI_NEG
        , QiNegotiationPhase = QI_NEG
        , QINegotiationPhase = QI_NEG
        , [Description("Calibration phase")] [TestIDShortForm("Calib")] Calibration_phase = Calibration_Phase
        , QI_PHASE_NEGO = QI_NEG
        , Qi_Negotiation = QI_NEG
        , PT3_Phase_PwrTrans = 18
        , RPT = 38
        , Select = SelectPhase
        , SELECT_PHASE = SelectPhase
        , PowerTransmission = 20
        , QiNegotiation_Type = QI_NEG
        , Default = 21
        , NegCaps = 22
        , Control_Phase = 23
        , EOP_PHASE = 47
        , Control = Control_Phase
        , ControlPhase = Control_Phase
        , Mpp_128_K = 24
        , [Description("cloak phase")] [TestIDShortForm("Cloak")] CloakPhase = Cloak_Phase
        , FM_CFG = 27
        , PTMaxLoad = 28
        , InsufficientPowerPhase = 30
        , PLAP_RPP = 206
        , Prnt1 = 32
        , [Description("MPP PT phase")] [TestIDShortForm("PT")] MPP_PowerTransfer = MPP_Power_transfer_phase
        , PT_360 = 33
        , Calibration_Start = 813
        , MPP_STD_FiftyPercentDutyCycle = 63
        , PT_115KHz_Init_Phase = 41
        , PT_Start = 291
        , PT360 = PT_360
        , TYPE_J_NON_CLOAK = 34
        , TYPE_H_POWER_TRANSFER = 35
        , POWERPRESERVATION = 88
        , TYPE_H_NON_CLOAK = 36
        , Full_Power = 39
        , PT_360KHz_Init_Phase = 40
        , Power_Transfer_Control_Phase = PT_Phase_Control_Phase
        , Negotiations = 43
        , PT_PR_RXD = 679
        , PT_Phase_360 = PT_360
        , S_428KHz = 56
        , Detach_AfterEOP = 44
        , Fod = FOD
        , IDandCfg = IDandConfig
        , Flag_128kHz = 25
        , PT_Phase_Ping = 50
        , ThreeHundredSixtyKHzPhase = 52
        , TYPE_H_CLOAK = 37
        , Phase_2 = PHASE_2
        , NegotiatePowerPhase = Negotiation_power
        , LOW_POWER = LowPowerPhase
        , MP_NEGO = 267
        , NonCompliantData = 489
        , PT_Phase_CPX_Cloak = 49
        , QI_PowerTransfer = QI_PHASE_PT
        , FULLMODE = 26
        , ToPTPhase = 212
        , TYPE_360kHz = 31
        , [Description("Unknown")] [TestIDShortForm("Unknown")] PhaseTypeUnknown = Unknown
        , PT128 = 62
        , QI_POWER_TRANSFER = QI_PHASE_PT
        , PowerPhase = Power
        , PRoff = 94
        , TPRPhase_1_1_0 = 65
        , PHASE_QI_TESTCASE_MPP_TEST = 125
        , PHASE_7 = PHASE7
        , Report = 120
        , IdentificationConfiguration_P0 = 67
        , Re_negotiation = Re_Negotiation
        , PTx_Digital_Ping = 86
        , PowerTransferNegotiation_P1 = 68
        , DIGITAL_PING = Digital_Ping
        , ChangedPhase_80kHz = 69
        , SubPhase = 307
        , PTx_Signal2K = 85
        , disconnect_phase = 58
        , Power_Transfer_MPP = 70
        , Power_transfer_MPP = Power_Transfer_MPP
        , PS_TransferPhase = PS_trans
        , Initial = 818
        , S_Ping = 55
        , IdendificationConfiguration = 223
        , OpFrequencyPhase = 75
        , BPP_POWER = 78
        , CLOAK_PHASE_PWR = 45
        , TxCalibrationPhase = 141
        , PT_TaskedPower_128_KHz = 79
        , PTX_XPT = 181
        , PT_TaskedPing_128_KHz = 82
        , BASELINE_COLLECTION = 84
        , Proprietary = 221
        , [Description("Calibration phase")] [TestIDShortForm("Calib")] CALIBRATION = Calibration_Phase
        , BSUT_Tx_Power = 225
        , ReadingConfigurationPacketInformation = 161
        , Interphase_Communication_3 = 241
        , _360kHzNegotiation = 157
        , _IDandConfig = IDandConfig
        , Neg_Invalid_ID_Phase = 107
        , Null = 89
        , Stabilized_Hold = 149
        , None = Null
        , Communication = 90
        , CommunicationPhase = Communication
        , COMMUNICATION = Communication
        , ThermalPhase = 274
        , EndPowerTransfer = End_PowerTransfer
        , ANALOG_PING = AnalogPing
        , Closure_Phase = 186
        , Power = 96
        , POWER = Power
        , PHASE_TYPE_POWER_TRANSFER_360_KHZ = Power_Transfer_Phase_360Khz
        , Phase_5 = PHASE5
        , Termination_Phase = Termination
        , RenegotiationPhase_7 = 246
        , ConnectionPhase = Connection
        , INITIATION_PHASE = 224
        , PowerTransferPhaseRegulationPhase = 318
        , SignalStrengthPhase = Signal_Strength
        , PingResponse = 119
        , End = 101
        , TERMINATION = Termination
        , I2C = 788
        , PTtr = 229
        , POWER_PHASE = Power
        , MPP_Nego = MPPNegotiation
        , BPPTransition = 200
        , QI_EPP_3 = 284
        , AC_Sign = 220
        , Connection = 99
        , ExtTest_exit_EOC = 187
        , START_TP = 207
        , Power_Transfer_FSK = 150
        , AnalogPingPhase = AnalogPing
        , Analog_Ping = AnalogPing
        , QI_PHASE_PT = 59
        , BPP_PT = 153
        , PTX_POW = 180
        , default_Ping = 219
        , Phase0 = 215
        , _360Khz = 110
        , IDCFG = IDCFGPhase
        , PTX_corrections_and_controls = 111
        , TE = 227
        , QI_PHASE_PR_CL = 60
        , Instant_Phase = 112
        , PHASE_COMM_360KHZ_TX = 114
        , BPP_NEGO = 268
        , Interrogation = 344
        , MPP_145k_CLK_128KHzSeq = 115
        , NP = 234
        , PowerTransfer_Phase_2 = 159
        , BSUT_Power_Signal = 117
        , Pow = Power
        , Shutdown = 103
        , PhContractEstablishment = 123
        , MPP_Detection = 124
        , _4 = Phase_4
        , LegacyOperationTestStep1 = 128
        , qiPhase_ReceiverDigitalPing_Outside128kHzLegacySubset = 80
        , ControlErrorPhase = ControlError
        , IDCFGPhase = 214
        , Termination = 169
        , ReceivedPowerAdjustmentPhase = 127
        , ControlError = 129
        , Power_Transfer_Phase_4 = PowerTransferPhaseType_4
        , PT_InpowerTisk = 83
        , QCPE_128_ATTACH_PHASE = 191
        , DIGITAL_PING_PHASE = Digital_Ping
        , Signal_Strength = 280
        , PingPT_128_ = 93
        , Phase7 = PHASE7
        , POW = Power
        , Power_Transfer_Mode = 253
        , Extended = 282
        , Digital_Ping_Phase = Digital_Ping
        , ft_SAT = 283
        , PO_LNP = 401
        , Power_delivery = Power_Delivery
        , Terminate = 109
        , TESTER_WPC = 216
        , ADT = 259
        , type6 = 135
        , Renegotiatephase = 269
        , PHASE8 = 137
        , PWR = Power
        , PHASE_2 = 132
        , Stop = 471
        , PHASE4 = Phase_4
        , [Description("Renegotiation phase")] [TestIDShortForm("ReNeg")] Renegotiation = Renegotiation_phase
        , Phase4 = Phase_4
        , PowerTransfer_P9_1 = 257
        , ProtocolStartFinalizationPhase = 140
        , QI_PHASE_PR_EX = 61
        , PhaseMPPCloakPTx = 510
        , PHASE5 = 138
        , PHASE_TYPE_NEGOTIATION_CHECK = 108
        , LPP = 102
        , MPPNegotiation = 97
        , NEG_TO_NEXT_PHASE = 165
        , Cloak_Calibration = 145
        , POWER_TX_DISABLED = 402
        , Discovery = 144
        , PT_360kHz = 172
        , Transition = 166
        , PHASE_DETECTION = Detection
        , PT_DETACH = 154
        , _6 = type6
        , DigitalPingPhase = Digital_Ping
        , PHASE_4 = Phase_4
        , Phase_Communications = 98
        , DigitalPing = Digital_Ping
        , postReneogiation = 177
        , PTTransferPhase = 272
        , Re_PhasePowerDelivery = 118
        , BPP_128kHz_phase = 194
        , PHASE_ANALOG_PING = AnalogPing
        , PHASE7 = 136
        , Power_Transfer_Phase_360Khz = 158
        , DET_PHASE_8 = 245
        , QiSelectionPhase = 211
        , PTyp = 208
        , WPT_TC_PTP = 391
        , PHASE1 = PHASE_1
        , BPP_360KHzIdentificationConfiguration = 29
        , PT2 = PowerTransfer_Phase_2
        , MPP_Negotiation = MPPNegotiation
        , Phase_Power_Removal = PowerRemoval
        , End_PowerTransfer = 92
        , Phase_BPP_PT = BPP_PT
        , Power_Removal = PowerRemoval
        , ACK_PHASE = 716
        , NgtnPhase = 557
        , MPP_NegotiationPhase = MPPNegotiation
        , PTx_Calibration_Static = 446
        , PAYMENT_CAPABILNEG = 389
        , Type_Power = Power
        , Termination_phase = Termination
        , NEGOTIATION_OPERATING = 151
        , Send = 249
        , TX_CALIBRATION = TxCalibrationPhase
        , Power_Transfer_Phase_360kHz = PT_360kHz
        , DIG_POW_PHASE_3 = 243
        , PTx_Specific_Phases = 178
        , Progress = 173
        , ENUM_NP = NP
        , BSUT_FirstCEP = 205
        , Power_Phase_Type = Power
        , IDNT_CFG_PHASE_4 = 244
        , Control_Error = ControlError
        , Power_Loss_Error_Handling = 174
        , MPP_Power_Transfer_360KHz_LoadStability = 162
        , PHASE_3 = Phase_3
        , DATA_TXN = 260
        , S1_Phase = 175
        , ReservedPhase_1 = 131
        , PhaseType_ReNego = Re_Negotiation
        , RetractPowerSignal = 87
        , Power_TX_Phase = 185
        , WaitForHost_Req = 202
        , AnalogPing = 104
        , GlobalPhase = 306
        , QCTE_TX_TRANSPORT_BLOCKS_PHASE = 192
        , WAIT_POWER_TERMINATION_PHASE = 256
        , InitialPowerTransfer = 270
        , POWTRA_NORMAL = 236
        , ENTER_DIGITALPING_PHASE = 255
        , Initial_Digital_Ping = 204
        , LoadModulation = 324
        , Neg_DoP_Illegal_Phase = 106
        , Neg_SoP_Illegal_Phase = 105
        , PHASE2 = PHASE_2
        , Transfer = TransferPhase
        , PHASE_PWR_TRFER = 113
        , Power_Hold_Off = 201
        , Power_Transfer_Ph = 476
        , PHASE6 = type6
        , FrstPing_compltd = 277
        , Phase_3 = 133
        , TRANSFER = TransferPhase
        , End_Power_Transfer = End_PowerTransfer
        , SubScriberDataTx = 203
        , ENTER_POWER_TRANSFER_PHASE = 254
        , MPP_NR = 518
        , BSUT_WPC = 217
        , Navigation_removed = 182
        , CSA_Phase = 517
        , _09 = 417
        , POWERTRANSMISSION = 164
        , COMMUNICATIONS = Phase_Communications
        , QiPhase_PT_TerminationPhase = 438
        , qiPhase_DigitalPing_MPP = 81
        , Phase_1 = PHASE_1
        , QIPowerTransferPhase = QI_PHASE_PT
        , IDphase = 290
        , CP = 57
        , PowerTransferPhaseType_4 = 239
        , eS_ADC = 146
        , Negotiation_power = 48
        , Identification_Negotiation = 222
        , QI_240_360_NEGOTIATION = 142
        , DEEP_PT_360 = 152
        , S_Cloak = 54
        , ReNegotiation = Re_Negotiation
        , FSK_Modulated_Power_Signal = 265
        , BSUT_Power_Removed = 226
        , PPpower = 248
        , IDandConfig = 64
        , TF = 230
        , PowerTransferPhase_6 = 242
        , PowerTransfer_Begins = 163
        , _2_PING = 231
        , CPX_III_BEGIN_SUB_PHASE = 348
        , AntiCollision_Detection = 218
        , PT_Phase_660 = 51
        , ComDetection_P3 = 258
        , Pusdphase = 73
        , Power_Transfer_4 = PowerTransferPhaseType_4
        , COMCHK_NORMAL = 237
        , PTx_Phase = 390
        , Calibrate = 273
        , [Description("Unknown")] [TestIDShortForm("Unknown")] unknown_phase = Unknown
        , QCOM = 759
        , Phase3 = Phase_3
        , QiNetwork = 188
        , NegotiationOrReNegotiation = 247
        , ConnRes_or_CarrNego = 647
        , TerminationPhase = Termination
        , SSAPingResponse = 198
        , LINEAR_POWER_TX = 285
        , CommonMode_Phase = 184
        , RPP_Null = 250
        , qiPhase_PowerTransfer = QI_PHASE_PT
        , PTX128KHz = 74
        , PHASE_1 = 134
        , PT_128kHz_phase = 196
        , ShutDownPhase = 170
        , FOD_CALIBRATION = 252
        , PowerRemoval = 167
        , power = Power
        , PowerTransfer_P2 = 66
        , EPP = 756
        , PTnego = 209
        , SPT = 287
        , T_PowerTransfer = 233
        , qiPhase_ID_Extended = 72
        , MPP_145k_ClkImgMatchSeq = 116
        , Identification_and_Negotiation = Identification_Negotiation
        , S_369KHz = 53
        , CLOAK_PHASE_2 = 46
        , Possible_Negotiation_Phase_Type = 261
        , QiEphase = 262
        , QiXphase = 263
        , PCT = 228
        , SelectPhase = 19
        , T_bit_Detection = 232
        , TritationPhase = 171
        , eS_ADT = 147
        , RTxPwrLossPhase = 276
        , ICPhase = 213
        , PTshutdown = 210
        , AlgorithmFODTask = 266
        , high90 = 767
        , Id9 = 507
        , Power_Transmitter = 271
        , FOD = 155
        , PTx_Power_Transfer = 304
        , ID_Auth = 190
        , Parameter = 183
        , Re_Negotiation = 176
        , PT128kHz = PT_128kHz_phase
        , PowerTransfer_4 = PowerTransferPhaseType_4
        , PHASE3 = Phase_3
        , SELC = 703
        , HoldOff_Phase_3 = 281
        , WPC_MPP_PHASE_PWR_XFER = 796
        , IDNCON_SCAN_NORMAL = 238
        , TerminateRemoveGUI = 168
        , Maximum_Power = 286
        , PowerTransfer_360khz = Power_Transfer_Phase_360Khz
        , BX_SIGNAL_RESPONSES = 383
        , LowPowerPhase = 289
        , PropLevelCtrlPhase = 591
        , Ping360CloakConfigPhase = 611
        , Power_xfer_ReCfg_Phase_2 = 240
        , WPT_TC_CPT = 294
        , TEST_CASE_PHASE = 293
        , CalibrationPhase_Before = 616
        , eMPP_QiPh_Ping = 599
        , Int_PowerTransfer_ID = 388
        , TransferPhase = 251
        , Power_Save = Power_Save_Phase
        , CommDataCloak = 781
        , CAPABILITIES = 508
        , FirstNeg = 777
        , PTxConfiguration = PTx_Configuration_Phase
        , PT_Phase_Standard = 515
        , PTC = 657
        , PHASE_EXCHANGE = 689
        , Command = 362
        , WndwAfterREJwithEPT = 295
        , QIphase_Power_Transfer = 696
        , WndwAftrCNTY = 296
        , eMPP_QiPh_Restricted_Mode = 598
        , BSUT_data_IO_xfers = 410
        , PTPhaseIncmpt = 556
        , MPP_Restricted = 477
        , Active_Power_Transfer_Deactivated = 460
        , PT_2_Contract = 760
        , Fod_and_Termination_check = 605
        , _4_TX_COM_MOD_TC4C = 738
        , PDT = 682
        , LightLoad_Phase = 656
        , PT_Phase_Control_Phase = 42
        , _07 = 416
        , BSUT_Termination_state = 411
        , Power_Transfer_Cycle = 549
        , ZA = 397
        , Illegal = 313
        , Packet_Hop_Phase = 442
        , phCoil_Detach = 674
        , Tdeselect = 579
        , PTX_POWER_SXF = 725
        , TEST = 559
        , Negoitation = 641
        , QIPTxLoadModulation_Phase = 499
        , REQ_ACK = 620
        , IdntConfig = 547
        , DigitalPingResponse = 771
        , kPower_Transfer = 816
        , PWTX = 702
        , Scramble = 325
        , PowerControl = Power_Control
        , Black_Packet = 328
        , FODandTreTest = 594
        , FOD_Detection = 615
        , Begin_of_Phase = 310
        , OnPowerDetection = 418
        , QIphase_Configuration = 698
        , Phase_EndofPowerTransfer = 458
        , Incomplete = 780
        , WPIDMessage_Phase = 649
        , Waiting_for_Response_Phase = 633
        , Communication5 = 300
        , Phase_3_Power_Transfer = 315
        , CPX_I_BEGIN_SUB_PHASE = 346
        , PTx_Configuration_Phase = 303
        , QI_TPT_NEG_PHASE_QUAL_INIT_NO = 684
        , ClkExitPhase = 486
        , Test_Part_1 = 335
        , Over_Voltage_Protection = 707
        , PT_NegotiationPhase = PT_NEG
        , InitializationPhase = 630
        , Idle = 337
        , NegoAndCntrct = 463
        , ADT_NEG = 681
        , RePower_Phase = 443
        , PhaseType_Response = 603
        , VerificationImmediate = 688
        , WP_Detach = 723
        , ePower_Transfer_reporting_1 = 444
        , MSG_PHASE = Phase
        , TP = 428
        , NEG_360_KHZ = 623
        , STATE_TRANSITION_EVENT_BSUT_READY = 333
        , Calibration_NoPowerTransfer = 604
        , PWRTRANSFERPHASE = 396
        , Notifiation = 810
        , IdentificationEnd = 662
        , QI_PHASE_CFG = 754
        , PTx_Full_Power_Transfer = 354
        , EXTENDED_SIG = 726
        , PT_NEG = 359
        , QiData_Analysis_through_illegalCmd_Analysis = 652
        , Activation = 427
        , Chk_Cloak = 148
        , PingPhase_128Khz = Ping_128khz
        , ePAYLOAD_DATA_CYCLE = 352
        , No_ReverseCommunication_Phase = 364
        , ePowTran = 676
        , QI_TPT_NEG_PHASE_QUAL_INIT_PING = 686
        , PTX_ENTER_ATTACH = 398
        , _360KhzPwrTransfer = 500
        , IPP = 429
        , Ph_6_Termination = 340
        , PT1 = Power_Transfer_Phase1
        , Configuartion = 372
        , PTx_to_PRx_Negotiation = 675
        , FT = 815
        , BEACON_PHASE = 341
        , OperatingFre_Calibration_SS_Ping = 737
        , ReTurn = 445
        , Ext_PT = 503
        , iNegotiationPhase = 380
        , PT_Measurement = 763
        , ProtocolHandlingPhase = 660
        , External_Object_Detection = 330
        , QIPhase_5 = 632
        , PTX_In_Use = 666
        , Two = 386
        , QIphase_Calibration = 697
        , PTx_Configuration = PTx_Configuration_Phase
        , powerTransferEPTidentification = 706
        , TestProcessing = 678
        , Power_Delivery = 126
        , POWER_TRANSFERING = 801
        , Communications_phase4 = 636
        , PTx = PTx_Phase
        , Power_Signal_Interrogation = 710
        , PTtoTRconfig = 392
        , EXT_COIL_PRESENT = 672
        , POWER_TRANSFER_PHASE_3 = 395
        , Null_Power_Phase = 724
        , Negotiation_XTPS = 546
        , PT_SS = 717
        , tag_CalibrationPhase = 531
        , Detection = 408
        , TM = 564
        , CableIdentification_And_ConfigurationPhase = 275
        , Negotiation_Ph = 790
        , _360KhzNegotiation = 504
        , FWAMusgdet = 642
        , ce_MessageExchange = 435
        , Monitoring = 425
        , Step_11__Power_Transfer = 699
        , In_PowerTransfer = InPowerTransfer
        , PT_TPR_CommunicationAt128kHz = 491
        , CONFIGURATION_PTX = 309
        , powerOffset_phase = 669
        , Ping_Neg_Phase = 424
        , Timing = 355
        , IdlePhase = Idle
        , Select_Digital_Pings = 667
        , [Description("ID and Config phase")] [TestIDShortForm("ID&CFG")] ID_CONFIG_PHASE = Identification_And_Configuration_Phase
        , TPT = 714
        , PowerOff = 576
        , OPERATING = 653
        , ce_Termination = 436
        , Power_Transfer_Phase_PTx = 700
        , QiPowerTransferPhase = QI_PHASE_PT
        , eIN_TRANSFER_PHASE_ANALOG_PING = 563
        , Any_Phase = 797
        , TERM = 434
        , Static_PT = 199
        , POWER_TRANSFER_INDEX = 520
        , CableDetect = 478
        , CommunicationsAndControlPhase = 288
        , TransmitType_RefCoil = 473
        , SRQ_128_Switching_Cycle = 766
        , LOADMOD = 448
        , iDetach = 538
        , RX_Req_Phase = 664
        , PowerIdentification = 787
        , FC_PPm = 528
        , Idenfication_Config = 543
        , Communications_phase3 = 635
        , PHASE_DEADLINE = 403
        , Deactivation = 719
        , Active_Power_Transfer = 459
        , GND_Placement = 755
        , BSID = 407
        , CDP_delay = 474
        , QI_Processing_Phase_3 = 793
        , Complete = 711
        , DPPD_ConfigurationPhase = 332
        , PTx_Cfg = PTx_Configuration_Phase
        , JammingDetection = 487
        , Phase_Operational = 472
        , Configuration_Ph = 791
        , PTxInitAXI = 336
        , INITIALIZATION = InitializationPhase
        , IDENTIFIACTION = 817
        , PTXCALIB = 456
        , PT_RENEGOTIATION = 814
        , Idle_Phase = Idle
        , eData = Data_Phase
        , NO_NEGOTIATION_PHASE = 800
        , Configuration_Phase_BPP = 654
        , MandatoryResponsesStage = 365
        , NegPhaseFBPkts = 321
        , ART = 465
        , GetConfiguration_Phase = 638
        , RelaxPhase = 297
        , Type_E = 441
        , LastPacket = 562
        , SIGNAL = 770
        , NEG_128kHz_phase = 195
        , QI_POST_POWER_TRANSFER = 420
        , Removal_of_Power = 413
        , Validation = 374
        , eIdenConfigPhase = 584
        , Power_Signal = 475
        , QCTE_RX_TRANSPORT_BLOCK_CONFIGURATION_PHASE = 193
        , Post = 326
        , Inactive_Legacy_State_ = 481
        , ELT = 713
        , [Description("Detach")] [TestIDShortForm("Shutdown")] Phase_Detach = Detach
        , DV_FW_LEGACY = 705
        , PTx_Phase_PowerTransferReady = 809
        , Remove_Power_Signal_002 = 548
        , DETECTION_GROUP = 351
        , IdentificationNConfigPhase = 626
        , TXRXNegSpeedPhase = 311
        , NE_PHASE = NE_Phase
        , Extended_Power_Transfer = 786
        , PhaseIII = 808
        , InPower = 527
        , VERSION_SELECTION = 621
        , PT_PowerTransfer = PowerTransferPt
        , PTx_Power_Transfer_Phase = PTx_Power_Transfer
        , PTX_In_Power_Transfer_Phase = 795
        , Tx_XCE_PR = 551
        , PHT_1_NEGOTIATION_PTx = 748
        , PTx_Negotiation_Phase = 534
        , QIIdConfigPhase = 799
        , QI_COMMUNICATIONS = 784
        , RemovePowerSignal = 415
        , RETENTION = 377
        , CurrPhase = 701
        , NP_DligentDetach = 668
        , PPhase_360 = 483
        , WPT_CPX_PHASE = 740
        , eNegotiation_or_Power_Transfer_Phase = 734
        , FC_PTEs = 530
        , MPP_Identification = 539
        , INEGOTIATION = 610
        , Phase = 342
        , In_Negotiation = 663
        , POWER_TRANSFER_0 = 360
        , _3_2_REQUEST_POWER = 739
        , FreqAcqWithExt = 776
        , tag_PowerTransfer = 519
        , Phase_PingPhaseIDCFG = 482
        , restart_power_transfer = 617
        , One_One = 387
        , ReconfigureQIphase = 593
        , Track_SearchConnect = 693
        , ExplicitPowerControl = 545
        , X_Calibration = 479
        , WPT_PT_IEC_PHASE = 741
        , CONFIGURATION_SENT = 798
        , LOOKError = 419
        , Ph_3_AttachementProcedure = 339
        , Type_A = 440
        , PPM = 718
        , Configuration_Phase_EPP = 655
        , QINGEXIT = 370
        , ManualPing = 578
        , ConfigurationService = 651
        , TxNegotiatePower360 = 496
        , SSp_V1_0 = 422
        , PTx_Digest_Request = 775
        , Disabled = 727
        , IllegalPacket = Illegal
        , PreConfiguration = 447
        , DigitalPingStage = 366
        , PHASE_ENDCOND = 404
        , NegotPhase = 560
        , Digital_Ping_MPP = 100
        , ChrgMntrgSpcShutdwnState = 502
        , PowerTxIdent = 533
        , DataPhase_2 = 373
        , PTx_PowerTransfer = PTx_Power_Transfer
        , Phase_4 = 139
        , _Power = Power
        , ID_CONFIG_NEG = 541
        , PPhase_128 = 485
        , CloakProtection = 484
        , MPP_TT = 469
        , i360kHzpowertransfer = 536
        , Power_Save_Phase = 692
        , SPEC_REQ_RESPONSE_PHASE = 381
        , ModulationPhase = 570
        , Data_TX = 367
        , Negotiation_Test = 765
        , QI_Identification = 122
        , MPP_PTx = 526
        , EPT_REP_PHASE = 544
        , Communication_Established_Negotiation = 572
        , Initial_Communication = 334
        , PS_trans = 71
        , PRx_Auth_Cloak_Ping = 774
        , Phase_2_Full_WPT = 314
        , Digital_Ping_6_780_kHz = 580
        , PHASE_D = 343
        , PowerTransferPhaseOutOfRegulationPhase = 317
        , PT_NEGOTIATION = PT_NEG
        , ILDP = 433
        , MPP_Power_Transfer_360KHz = 160
        , MPP_ReceiverRemovePowerSignalRestart = 589
        , DCP = 722
        , Configuration_360khz = 554
        , POST_POWER_TRANSFER_PHASE = 421
        , FaultDetection = 540
        , eMPP_QiPh_Idle_ID_Config = 597
        , MPP_PING_DETECTION_PE2_FOD = 613
        , Ping_128khz = 493
        , User_Interaction = 357
        , PTx_CC = 720
        , QIMessage = 349
        , F357_DETECTION = 803
        , ExtendedPing = 764
        , IndentificationandConfigurationPhase = 659
        , Pre_Power = 729
        , ND_State = 619
        , NEGOTIATION_INDEX = 522
        , CommunicationsandControlAnalog = 426
        , MultiPortPowerTransferPhase = 732
        , PTx_Phase_PowerTransfer = PTx_Power_Transfer
        , Combined_Comms_And_Control = 405
        , RPP = 305
        , Reconfiguration = 819
        , PhaseExitLoad = 509
        , MARG_PT = 624
        , PowerMaintainingPhase = 609
        , Phase_PTX_NEG = 769
        , PhaseType_PTA = 600
        , Removal = 581
        , DENEGOTIATION = 409
        , IloadGrant = 671
        , PTXPOWER = 454
        , eSpecificPacket = 585
        , PhasePr_Off = 511
        , RxPower360 = 495
        , _Proprietary = Proprietary
        , Data_Phase = 316
        , tag_PingPhase = 532
        , IPT = 712
        , Selection_Ping_Identification_Configuration_360kHz = 505
        , UNDEF = 488
        , Power_Control_Phase = Power_Control
        , PTX_CPX_POW = 452
        , CPMD_Calibration = 464
        , OperationPhase = 345
        , eMPP_QiPh_Power_Transfer = 596
        , OP_STATE_0 = 567
        , Power_Transfer_PT = PowerTransferPt
        , REQ_PWR = 762
        , PHT_2_PWR_TRANSFER_PTx = 749
        , LOW_POWER_ID = 369
        , REPinghPhase = 590
        , CommunicationAnalog = 91
        , i360kHzNegotiation = 537
        , Post_ADT = 640
        , MPP_CHECKING_PHASE_PE1_HSPCP = 612
        , MPP_FOD = 553
        , ReConfiguration = 235
        , PostPT = POST_POWER_TRANSFER_PHASE
        , CONTRACT_POWER = 506
        , Negonn = 363
        , Contract_and_Foreign_Object_Detection = 573
        , PTx_Ping = 302
        , Power_Control = 394
        , PTX = 385
        , ID_Config_INDEX = 521
        , FC_Idnp = 529
        , Cmd_Negotiation = 650
        , POWER_CONTROL = Power_Control
        , POWERING = 453
        , Power_transfer_SRM = 467
        , F357_NEGOTIATION = 804
        , Power_Transfer_Phase1 = 575
        , GlobalSubPhase = 308
        , Test = TEST
        , RxLoadPhysics_PhaseB_PowerLevel = 569
        , FixedPowerTransferPhase = 670
        , PT_HiPower = 358
        , PowerTranfer = 761
        , Illegal_packet = Illegal
        , Config_Phase_Power_Profile_Messages_Exchange_3 = 745
        , Power_tranfser = 695
        , PhaseType_RP = 601
        , PhaseTestStep = 677
        , Negotiation_BPP_PowerTx = 758
        , JustBeforeDetach = 571
        , PC = 514
        , QINEG = 371
        , QI_PHASE_2 = 691
        , ILLEGAL_PTx_TO_PTx_ID1 = 431
        , RPPTSocket = 750
        , PTx_Analog_Ping = 353
        , DetectPhase = 806
        , NP_RP0 = 264
        , ANNEXD_PTx = 704
        , QiPhase_PT_Exchange = 437
        , notpowertransfer = 323
        , CfgPhase_OneWay = 643
        , Powerup = 683
        , High_Power_Transfer_Phase = 292
        , Ping_360kHz = 490
        , power_removed = 709
        , Power_Transmit = 645
        , Phase_9 = 730
        , MPP360kHzPingPhase = 622
        , PhaseIV = 807
        , phPower_Transfer = 673
        , NegioationPhase = 715
        , QIPhase_4 = 631
        , CALIBARTION = 450
        , QPP_Identification = 361
        , OP_STATE_3 = 565
        , CE = 644
        , Conn_Check_Transaction = 648
        , FAR_Field_Ping = 583
        , Power_Control_Protocol = 525
        , PPP = 779
        , NegoNBack_Phase = 628
        , QI_Restricted = 121
        , QI_TPT_DETACH_PHASE_DETACH = 685
        , Comm_received = 430
        , P_PwrTrfr = 558
        , PWR_XFER_PHASE = 728
        , ApplicationLayerForwardCommunication = 782
        , PowerTransfer_Mod0Pkt_1 = 451
        , Negoiation = 694
        , ReDetection_360khz = 555
        , PHT_0_COMMUNICATION_PTx = 747
        , Discussion_Boxx = 480
        , PT_Power_Transfer_Phase = PowerTransferPt
        , PhaseG_1 = 319
        , PP = 733
        , Ptx_Negotiate = Phase_PTX_NEG
        , MPP_PING_SHUTDOWN_PE4_FOD = 614
        , NE_Phase = 516
        , ILLEGAL_PTx_TO_PTx_XID1 = 432
        , TerminatePT_ILL_CMDTimeOut = 492
        , ConfigurationUpdatePhase = 338
        , IdentnConfig = 279
        , Test_Sequence = 356
        , Power_Transfer_Ind_Duty_cycle = 384
        , power_transfer_phase_tr = 627
        , Sldectionphase = 76
        , EPT = 412
        , IDnConfigPhase = 592
        , XPT_XCE = 552
        , TESTER_INITIAL_DETACHING = 379
        , Negotiation2 = 625
        , POLLING_DETECT = 658
        , MPP_Ping = 582
        , WPID = 322
        , POL = 574
        , _PropAlignmentNegotiationP = 629
        , [Description("cloak phase")] [TestIDShortForm("Cloak")] CLOAK = Cloak_Phase
        , QI_RENDEZVOUS = 785
        , VMC_MEAS = 751
        , PowerSignalOff = 577
        , PT_Extended_Power_Control_Phase = 752
        , InitilizationAndPowerTrasferPhase = 449
        , TPRDApproachPhase = 327
        , PowerTransferPt = 587
        , NEG_NEGOTIATION = 542
        , Removeal_of_Coil = 513
        , PT_PropPT = 802
        , TX_PT = 382
        , Recognition = 646
        , CommandPhase = Command
        , Digital_Ping = 130
        , Pow_Trf = 742
        , InitPeriodStart = 523
        , In_Data = 329
        , RxPowerConfirmation360 = 497
        , PingAndCFGFull = 778
        , Negpwr = 498
        , Guarded_phase = 634
        , Power_Carrier = 746
        , PhaseG = 320
        , ActivePhase = 731
        , QI_TPT_POWERTRANS_PHASE_CALIBRATION_WPID = 687
        , CollectResult_Phase = 423
        , PowerSavingClassification = 400
        , PhaseType_DET = 602
        , MPP_Data = 468
        , ContinuedPower = 414
        , ATTACH = 298
        , plPowerphase = 735
        , _360kHzPowerTranfer = 156
        , OP_STATE_2 = 566
        , Data = Data_Phase
        , Authentication_Phase = AUTHENTICATION
        , XprnSWDN = 470
        , ContinuePowerTransfer = 179
        , Unknown_Invalid_Phase8 = 637
        , Modulation = ModulationPhase
        , QI_Idle = 312
        , InPowerTransfer = 665
        , ReceiverToShutdown = 792
        , plPingphase = 736
        , eRequestSent = 586
        , TYPE_POWER_DRIVE = 462
        , SPECIFIC_COIL_VTG_MEAS = 378
        , ItemizedEndPower = 399
        , PowerTRansfer = 772
        , TYPE_CONTROL_GRPS = 461
        , NPP = 608
        , RESTRICTED_POWER_TRANSFER = 568
        , XCV_PhaseType = 805
        , QI_CLOAK_DETECT_TEST = 143
        , PWR_CHARGE = 743
        , TPRDConfigPhase = 331
        , CNT_RESP = 299
        , _360KhzPingNCompatibility = 501
        , Capabilty_Phase = 639
        , Power_Transfer_Negotiation = PT_NEG
        , Resonance_Burst = 375
        , PLA_PKT = 768
        , QIphase_PMR_SC = 708
        , FSK = 95
        , Ntg = 794
        , Phase_Not_Selected = 783
        , EPP_restart_phase = 524
        , Phase_StartofPowerTransfer = 457
        , PowerTrasferPhase = 588
        , PTXIDENT = 455
        , SinglePing = 773
        , _3 = Phase_3
        , Calibration_Phase_6 = 744
        , PSPhase = 721
        , Phase_4_Negotiation = 789
        , Fullpower = 439
        , CPX_COMM_TX = 368
        , Qi_Ping_Phase = 606
        , CONFIG_TO_NULL = 680
        , SSAPing = 197
        , NDS = 466
        , PTx_PowerSignalon_360kHz_Phase = 535
        , QI_PHASE_3 = 690
        , BatteryCharging = 595
        , PhysicalPing = 189
        , ReAuthentication = 512
        , PTN = 811
        , CPX_II_BEGIN_SUB_PHASE = 347
        , D_Phase = PHASE_D
        , ReceivePower = 278
        , Pwr_Phase = Power
        , PT_Extended_Power_Negotiation_Phase = 753
        , Demodulation = 406
        , Negotitation = 812
        , FreeAir = 607
        , AUTHENTICATION = 350
        , Pre_Regulation_Phase = 757
        , LoadRamp = 561
        , Data_phase = Data_Phase
        , SSapInitialPing = 494
        , Out_Localization = 301
        , Neg_PNegGuaranteedDelivered = 550
        , PWE = 393
        , MultiCommTransport = 77
        , End_of_Activation_Phase = 376
        , PowerTransfer_State = 618
        , NEG_CFG = 661
        , [Description("Selection phase")] [TestIDShortForm("Selection")] SelectionPhase = Selection_Phase
        , Operational_Phase = Phase_Operational
        , QiPowerTransfer = QI_PowerTransfer
        , CCMeasurement = 820
        , RECTIFIED_CALIBRATION_PHASE = 821
        , Calibration1 = 822
        , UnknwonPhase = 823
        , FIRST_POWER_TRANSFER_TYPE = 824
        , Pinging = 825
        , Adapt_Phase = 826
        , eloadProgramming = 827
        , COOLDOWN = 828
        , EloadModulation = 829
        , EndSession = 830
        , MaxPowerPhase = 831
        , Calibration_and_Power_Transfer = 832
        , ContractingPhase = 833
        , DIG_PING = 834
        , Startup = 835
        , Read_fod = 836
        , Phase5_Re_Evaluation = 837
        , Display_Popup_For_FOD_Run1 = 838
        , PhaseType_Pin_Delay = 839
        , Equilibrium_Stage = 840
    }
}
