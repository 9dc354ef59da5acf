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
        SelectionPhase = Selection_Phase,
        [Description("Selection phase")]
        [TestIDShortForm("Selection")]
        SELECTION_PHASE = Selection_Phase,
        [Description("Ping phase")] [TestIDShortForm("Ping")] Ping_Phase = 2,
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
        ID_CONFIG_PHASE = Identification_And_Configuration_Phase,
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
        PT = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        PowerTransfer = Power_transfer_Phase,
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
        powerTransfer_phase = Power_transfer_Phase,
        [Description("PT phase")]
        [TestIDShortForm("PT")]
        power_transfer = Power_transfer_Phase,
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
        CALIBRATION = Calibration_Phase,
        [Description("Calibration phase")]
        [TestIDShortForm("Calib")]
        Calibration_phase = Calibration_Phase,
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
        Renegotiation = Renegotiation_phase,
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
        Phase_Detach = Detach,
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
        Power_Transfer_MPP = MPP_Power_transfer_phase,
        [Description("MPP PT phase")]
        [TestIDShortForm("PT")]
        MPP_PowerTransfer = MPP_Power_transfer_phase,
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
        Power_transfer_MPP = MPP_Power_transfer_phase,
        [Description("MPP PT phase")]
        [TestIDShortForm("PT")]
        MPP_POWER_TRANSFER = MPP_Power_transfer_phase,
        [Description("cloak phase")] [TestIDShortForm("Cloak")] Cloak_Phase = 10,
        [Description("cloak phase")]
        [TestIDShortForm("Cloak")]
        CloakPhase = Cloak_Phase,
        [Description("Unknown")]
        [TestIDShortForm("Unknown")]
        unknown_phase = Unknown,
        [Description("Unknown")]
        [TestIDShortForm("Unknown")]
        PhaseTypeUnknown = Unknown,
        [Description("cloak phase")]
        [TestIDShortForm("Cloak")]
        cloak = Cloak_Phase,
        [Description("cloak phase")]
        [TestIDShortForm("Cloak")]
        CLOAK_PHASE = Cloak_Phase,
        [Description("cloak phase")]
        [TestIDShortForm("Cloak")]
        Cloak = Cloak_Phase,
        [Description("cloak phase")]
        [TestIDShortForm("Cloak")]
        CLOAK = Cloak_Phase,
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
        , QiNegotiation_Type = QI_NEG
        , QI_PHASE_NEGO = QI_NEG
        , Qi_Negotiation = QI_NEG
        , PT3_Phase_PwrTrans = 18
        , SelectPhase = 19
        , Select = SelectPhase
        , SELECT_PHASE = SelectPhase
        , PowerTransmission = 20
        , Default = 21
        , NegCaps = 22
        , Control_Phase = 23
        , Control = Control_Phase
        , ControlPhase = Control_Phase
        , Mpp_128_K = 24
        , Flag_128kHz = 25
        , FULLMODE = 26
        , FM_CFG = 27
        , PTMaxLoad = 28
        , BPP_360KHzIdentificationConfiguration = 29
        , InsufficientPowerPhase = 30
        , TYPE_360kHz = 31
        , Prnt1 = 32
        , PT_360 = 33
        , PT360 = PT_360
        , PT_Phase_360 = PT_360
        , TYPE_J_NON_CLOAK = 34
        , TYPE_H_POWER_TRANSFER = 35
        , TYPE_H_NON_CLOAK = 36
        , TYPE_H_CLOAK = 37
        , RPT = 38
        , Full_Power = 39
        , PT_360KHz_Init_Phase = 40
        , PT_115KHz_Init_Phase = 41
        , PT_Phase_Control_Phase = 42
        , Power_Transfer_Control_Phase = PT_Phase_Control_Phase
        , Negotiations = 43
        , Detach_AfterEOP = 44
        , CLOAK_PHASE_PWR = 45
        , CLOAK_PHASE_2 = 46
        , EOP_PHASE = 47
        , Negotiation_power = 48
        , NegotiatePowerPhase = Negotiation_power
        , PT_Phase_CPX_Cloak = 49
        , PT_Phase_Ping = 50
        , PT_Phase_660 = 51
        , ThreeHundredSixtyKHzPhase = 52
        , S_369KHz = 53
        , S_Cloak = 54
        , S_Ping = 55
        , S_428KHz = 56
        , CP = 57
        , disconnect_phase = 58
        , QI_PHASE_PT = 59
        , qiPhase_PowerTransfer = QI_PHASE_PT
        , QiPowerTransferPhase = QI_PHASE_PT
        , QI_PowerTransfer = QI_PHASE_PT
        , QI_POWER_TRANSFER = QI_PHASE_PT
        , QIPowerTransferPhase = QI_PHASE_PT
        , QI_PHASE_PR_CL = 60
        , QI_PHASE_PR_EX = 61
        , PT128 = 62
        , MPP_STD_FiftyPercentDutyCycle = 63
        , IDandConfig = 64
        , IDandCfg = IDandConfig
        , _IDandConfig = IDandConfig
        , TPRPhase_1_1_0 = 65
        , PowerTransfer_P2 = 66
        , IdentificationConfiguration_P0 = 67
        , PowerTransferNegotiation_P1 = 68
        , ChangedPhase_80kHz = 69
        , PS_trans = 70
        , PS_TransferPhase = PS_trans
        , qiPhase_ID_Extended = 71
        , Pusdphase = 72
        , PTX128KHz = 73
        , OpFrequencyPhase = 74
        , Sldectionphase = 75
        , MultiCommTransport = 76
        , BPP_POWER = 77
        , PT_TaskedPower_128_KHz = 78
        , qiPhase_ReceiverDigitalPing_Outside128kHzLegacySubset = 79
        , qiPhase_DigitalPing_MPP = 80
        , PT_TaskedPing_128_KHz = 81
        , PT_InpowerTisk = 82
        , BASELINE_COLLECTION = 83
        , PTx_Signal2K = 84
        , PTx_Digital_Ping = 85
        , RetractPowerSignal = 86
        , POWERPRESERVATION = 87
        , Null = 88
        , None = Null
        , Communication = 89
        , CommunicationPhase = Communication
        , COMMUNICATION = Communication
        , CommunicationAnalog = 90
        , End_PowerTransfer = 91
        , EndPowerTransfer = End_PowerTransfer
        , End_Power_Transfer = End_PowerTransfer
        , PingPT_128_ = 92
        , PRoff = 93
        , FSK = 94
        , Power = 95
        , POWER = Power
        , Pwr_Phase = Power
        , PowerPhase = Power
        , Pow = Power
        , Power_Phase_Type = Power
        , Type_Power = Power
        , PWR = Power
        , POW = Power
        , power = Power
        , POWER_PHASE = Power
        , _Power = Power
        , MPPNegotiation = 96
        , MPP_Negotiation = MPPNegotiation
        , MPP_Nego = MPPNegotiation
        , MPP_NegotiationPhase = MPPNegotiation
        , Phase_Communications = 97
        , COMMUNICATIONS = Phase_Communications
        , Connection = 98
        , ConnectionPhase = Connection
        , Digital_Ping_MPP = 99
        , End = 100
        , LPP = 101
        , Shutdown = 102
        , AnalogPing = 103
        , ANALOG_PING = AnalogPing
        , PHASE_ANALOG_PING = AnalogPing
        , AnalogPingPhase = AnalogPing
        , Analog_Ping = AnalogPing
        , Neg_SoP_Illegal_Phase = 104
        , Neg_DoP_Illegal_Phase = 105
        , Neg_Invalid_ID_Phase = 106
        , PHASE_TYPE_NEGOTIATION_CHECK = 107
        , Terminate = 108
        , _360Khz = 109
        , PTX_corrections_and_controls = 110
        , Instant_Phase = 111
        , PHASE_PWR_TRFER = 112
        , PHASE_COMM_360KHZ_TX = 113
        , MPP_145k_CLK_128KHzSeq = 114
        , MPP_145k_ClkImgMatchSeq = 115
        , BSUT_Power_Signal = 116
        , Re_PhasePowerDelivery = 117
        , PingResponse = 118
        , Report = 119
        , QI_Restricted = 120
        , QI_Identification = 121
        , PhContractEstablishment = 122
        , MPP_Detection = 123
        , PHASE_QI_TESTCASE_MPP_TEST = 124
        , Power_Delivery = 125
        , Power_delivery = Power_Delivery
        , ReceivedPowerAdjustmentPhase = 126
        , LegacyOperationTestStep1 = 127
        , ControlError = 128
        , Control_Error = ControlError
        , ControlErrorPhase = ControlError
        , Digital_Ping = 129
        , DIGITAL_PING_PHASE = Digital_Ping
        , DigitalPing = Digital_Ping
        , Digital_Ping_Phase = Digital_Ping
        , DigitalPingPhase = Digital_Ping
        , ReservedPhase_1 = 130
        , PHASE_2 = 131
        , PHASE2 = PHASE_2
        , Phase_2 = PHASE_2
        , Phase_3 = 132
        , PHASE3 = Phase_3
        , _3 = Phase_3
        , Phase3 = Phase_3
        , PHASE_3 = Phase_3
        , PHASE_1 = 133
        , PHASE1 = PHASE_1
        , Phase_1 = PHASE_1
        , type6 = 134
        , PHASE6 = type6
        , _6 = type6
        , PHASE7 = 135
        , Phase7 = PHASE7
        , PHASE_7 = PHASE7
        , PHASE8 = 136
        , PHASE5 = 137
        , Phase_5 = PHASE5
        , Phase_4 = 138
        , PHASE4 = Phase_4
        , _4 = Phase_4
        , PHASE_4 = Phase_4
        , Phase4 = Phase_4
        , ProtocolStartFinalizationPhase = 139
        , TxCalibrationPhase = 140
        , TX_CALIBRATION = TxCalibrationPhase
        , QI_240_360_NEGOTIATION = 141
        , QI_CLOAK_DETECT_TEST = 142
        , Discovery = 143
        , Cloak_Calibration = 144
        , eS_ADC = 145
        , eS_ADT = 146
        , Chk_Cloak = 147
        , Stabilized_Hold = 148
        , Power_Transfer_FSK = 149
        , NEGOTIATION_OPERATING = 150
        , DEEP_PT_360 = 151
        , BPP_PT = 152
        , Phase_BPP_PT = BPP_PT
        , PT_DETACH = 153
        , FOD = 154
        , Fod = FOD
        , _360kHzPowerTranfer = 155
        , _360kHzNegotiation = 156
        , Power_Transfer_Phase_360Khz = 157
        , PHASE_TYPE_POWER_TRANSFER_360_KHZ = Power_Transfer_Phase_360Khz
        , _360KhzPwrTransfer = Power_Transfer_Phase_360Khz
        , PowerTransfer_360khz = Power_Transfer_Phase_360Khz
        , PowerTransfer_Phase_2 = 158
        , PT2 = PowerTransfer_Phase_2
        , MPP_Power_Transfer_360KHz = 159
        , ReadingConfigurationPacketInformation = 160
        , MPP_Power_Transfer_360KHz_LoadStability = 161
        , PowerTransfer_Begins = 162
        , POWERTRANSMISSION = 163
        , NEG_TO_NEXT_PHASE = 164
        , Transition = 165
        , PowerRemoval = 166
        , Phase_Power_Removal = PowerRemoval
        , Power_Removal = PowerRemoval
        , Removal_of_Power = PowerRemoval
        , TerminateRemoveGUI = 167
        , Termination = 168
        , Termination_Phase = Termination
        , TerminationPhase = Termination
        , Termination_phase = Termination
        , TERMINATION = Termination
        , ShutDownPhase = 169
        , TritationPhase = 170
        , PT_360kHz = 171
        , Power_Transfer_Phase_360kHz = PT_360kHz
        , Progress = 172
        , Power_Loss_Error_Handling = 173
        , S1_Phase = 174
        , Re_Negotiation = 175
        , Re_negotiation = Re_Negotiation
        , ReNegotiation = Re_Negotiation
        , PhaseType_ReNego = Re_Negotiation
        , postReneogiation = 176
        , PTx_Specific_Phases = 177
        , ContinuePowerTransfer = 178
        , PTX_POW = 179
        , PTX_XPT = 180
        , Navigation_removed = 181
        , Parameter = 182
        , CommonMode_Phase = 183
        , Power_TX_Phase = 184
        , Closure_Phase = 185
        , ExtTest_exit_EOC = 186
        , QiNetwork = 187
        , PhysicalPing = 188
        , ID_Auth = 189
        , QCPE_128_ATTACH_PHASE = 190
        , QCTE_TX_TRANSPORT_BLOCKS_PHASE = 191
        , QCTE_RX_TRANSPORT_BLOCK_CONFIGURATION_PHASE = 192
        , BPP_128kHz_phase = 193
        , NEG_128kHz_phase = 194
        , PT_128kHz_phase = 195
        , PT128kHz = PT_128kHz_phase
        , SSAPing = 196
        , SSAPingResponse = 197
        , Static_PT = 198
        , BPPTransition = 199
        , Power_Hold_Off = 200
        , WaitForHost_Req = 201
        , SubScriberDataTx = 202
        , Initial_Digital_Ping = 203
        , BSUT_FirstCEP = 204
        , PLAP_RPP = 205
        , START_TP = 206
        , PTyp = 207
        , PTnego = 208
        , PTshutdown = 209
        , QiSelectionPhase = 210
        , ToPTPhase = 211
        , ICPhase = 212
        , IDCFGPhase = 213
        , IDCFG = IDCFGPhase
        , Phase0 = 214
        , TESTER_WPC = 215
        , BSUT_WPC = 216
        , AntiCollision_Detection = 217
        , default_Ping = 218
        , AC_Sign = 219
        , Proprietary = 220
        , _Proprietary = Proprietary
        , Identification_Negotiation = 221
        , Identification_and_Negotiation = Identification_Negotiation
        , IdendificationConfiguration = 222
        , INITIATION_PHASE = 223
        , BSUT_Tx_Power = 224
        , BSUT_Power_Removed = 225
        , TE = 226
        , PCT = 227
        , PTtr = 228
        , TF = 229
        , _2_PING = 230
        , T_bit_Detection = 231
        , T_PowerTransfer = 232
        , NP = 233
        , ENUM_NP = NP
        , ReConfiguration = 234
        , POWTRA_NORMAL = 235
        , COMCHK_NORMAL = 236
        , IDNCON_SCAN_NORMAL = 237
        , PowerTransferPhaseType_4 = 238
        , Power_Transfer_4 = PowerTransferPhaseType_4
        , Power_Transfer_Phase_4 = PowerTransferPhaseType_4
        , Power_xfer_ReCfg_Phase_2 = 239
        , Interphase_Communication_3 = 240
        , PowerTransferPhase_6 = 241
        , DIG_POW_PHASE_3 = 242
        , IDNT_CFG_PHASE_4 = 243
        , DET_PHASE_8 = 244
        , RenegotiationPhase_7 = 245
        , NegotiationOrReNegotiation = 246
        , PPpower = 247
        , Send = 248
        , RPP_Null = 249
        , TransferPhase = 250
        , TRANSFER = TransferPhase
        , Transfer = TransferPhase
        , FOD_CALIBRATION = 251
        , Power_Transfer_Mode = 252
        , ENTER_POWER_TRANSFER_PHASE = 253
        , ENTER_DIGITALPING_PHASE = 254
        , WAIT_POWER_TERMINATION_PHASE = 255
        , PowerTransfer_P9_1 = 256
        , ComDetection_P3 = 257
        , ADT = 258
        , DATA_TXN = 259
        , Possible_Negotiation_Phase_Type = 260
        , QiEphase = 261
        , QiXphase = 262
        , NP_RP0 = 263
        , AlgorithmFODTask = 264
        , BPP_NEGO = 265
        , Renegotiatephase = 266
        , InitialPowerTransfer = 267
        , PTTransferPhase = 268
        , Calibrate = 269
        , ThermalPhase = 270
        , CableIdentification_And_ConfigurationPhase = 271
        , RTxPwrLossPhase = 272
        , FrstPing_compltd = 273
        , ReceivePower = 274
        , IdentnConfig = 275
        , Signal_Strength = 276
        , SignalStrengthPhase = Signal_Strength
        , HoldOff_Phase_3 = 277
        , Extended = 278
        , ft_SAT = 279
        , QI_EPP_3 = 280
        , LINEAR_POWER_TX = 281
        , Maximum_Power = 282
        , SPT = 283
        , CommunicationsAndControlPhase = 284
        , LowPowerPhase = 285
        , LOW_POWER = LowPowerPhase
        , IDphase = 286
        , PT_Start = 287
        , High_Power_Transfer_Phase = 288
        , TEST_CASE_PHASE = 289
        , WPT_TC_CPT = 290
        , WndwAfterREJwithEPT = 291
        , WndwAftrCNTY = 292
        , RelaxPhase = 293
        , ATTACH = 294
        , CNT_RESP = 295
        , Communication5 = 296
        , Out_Localization = 297
        , PTx_Ping = 298
        , PTx_Configuration_Phase = 299
        , PTx_Cfg = PTx_Configuration_Phase
        , PTxConfiguration = PTx_Configuration_Phase
        , PTx_Configuration = PTx_Configuration_Phase
        , PTx_Power_Transfer = 300
        , PTx_PowerTransfer = PTx_Power_Transfer
        , PTx_Power_Transfer_Phase = PTx_Power_Transfer
        , Power_Transfer_Phase_PTx = PTx_Power_Transfer
        , PTx_Phase_PowerTransfer = PTx_Power_Transfer
        , RPP = 301
        , GlobalPhase = 302
        , SubPhase = 303
        , GlobalSubPhase = 304
        , CONFIGURATION_PTX = 305
        , Begin_of_Phase = 306
        , TXRXNegSpeedPhase = 307
        , QI_Idle = 308
        , Illegal = 309
        , Illegal_packet = Illegal
        , IllegalPacket = Illegal
        , Phase_2_Full_WPT = 310
        , Phase_3_Power_Transfer = 311
        , POWER_TRANSFER_PHASE_3 = Phase_3_Power_Transfer
        , Data_Phase = 312
        , Data_phase = Data_Phase
        , Data = Data_Phase
        , eData = Data_Phase
        , PowerTransferPhaseOutOfRegulationPhase = 313
        , PowerTransferPhaseRegulationPhase = 314
        , PhaseG_1 = 315
        , PhaseG = 316
        , NegPhaseFBPkts = 317
        , WPID = 318
        , notpowertransfer = 319
        , LoadModulation = 320
        , Scramble = 321
        , Post = 322
        , TPRDApproachPhase = 323
        , Black_Packet = 324
        , In_Data = 325
        , External_Object_Detection = 326
        , TPRDConfigPhase = 327
        , DPPD_ConfigurationPhase = 328
        , STATE_TRANSITION_EVENT_BSUT_READY = 329
        , Initial_Communication = 330
        , Test_Part_1 = 331
        , PTxInitAXI = 332
        , Idle = 333
        , IdlePhase = Idle
        , Idle_Phase = Idle
        , ConfigurationUpdatePhase = 334
        , Ph_3_AttachementProcedure = 335
        , Ph_6_Termination = 336
        , BEACON_PHASE = 337
        , Phase = 338
        , MSG_PHASE = Phase
        , PHASE_D = 339
        , D_Phase = PHASE_D
        , Interrogation = 340
        , OperationPhase = 341
        , CPX_I_BEGIN_SUB_PHASE = 342
        , CPX_II_BEGIN_SUB_PHASE = 343
        , CPX_III_BEGIN_SUB_PHASE = 344
        , QIMessage = 345
        , AUTHENTICATION = 346
        , Authentication_Phase = AUTHENTICATION
        , DETECTION_GROUP = 347
        , ePAYLOAD_DATA_CYCLE = 348
        , PTx_Analog_Ping = 349
        , PTx_Full_Power_Transfer = 350
        , Timing = 351
        , Test_Sequence = 352
        , User_Interaction = 353
        , PT_HiPower = 354
        , PT_NEG = 355
        , Power_Transfer_Negotiation = PT_NEG
        , PT_NegotiationPhase = PT_NEG
        , PT_NEGOTIATION = PT_NEG
        , POWER_TRANSFER_0 = 356
        , QPP_Identification = 357
        , Command = 358
        , CommandPhase = Command
        , Negonn = 359
        , No_ReverseCommunication_Phase = 360
        , MandatoryResponsesStage = 361
        , DigitalPingStage = 362
        , Data_TX = 363
        , CPX_COMM_TX = 364
        , LOW_POWER_ID = 365
        , QINGEXIT = 366
        , QINEG = 367
        , Configuartion = 368
        , DataPhase_2 = 369
        , Validation = 370
        , Resonance_Burst = 371
        , End_of_Activation_Phase = 372
        , RETENTION = 373
        , SPECIFIC_COIL_VTG_MEAS = 374
        , TESTER_INITIAL_DETACHING = 375
        , iNegotiationPhase = 376
        , SPEC_REQ_RESPONSE_PHASE = 377
        , TX_PT = 378
        , BX_SIGNAL_RESPONSES = 379
        , Power_Transfer_Ind_Duty_cycle = 380
        , PTX = 381
        , Two = 382
        , One_One = 383
        , Int_PowerTransfer_ID = 384
        , PAYMENT_CAPABILNEG = 385
        , PTx_Phase = 386
        , PTx = PTx_Phase
        , WPT_TC_PTP = 387
        , PTtoTRconfig = 388
        , PWE = 389
        , Power_Control = 390
        , PowerControl = Power_Control
        , Power_Control_Phase = Power_Control
        , POWER_CONTROL = Power_Control
        , PWRTRANSFERPHASE = 391
        , ZA = 392
        , PTX_ENTER_ATTACH = 393
        , ItemizedEndPower = 394
        , PowerSavingClassification = 395
        , PO_LNP = 396
        , POWER_TX_DISABLED = 397
        , PHASE_DEADLINE = 398
        , PHASE_ENDCOND = 399
        , Combined_Comms_And_Control = 400
        , Demodulation = 401
        , BSID = 402
        , Detection = 403
        , PHASE_DETECTION = Detection
        , DENEGOTIATION = 404
        , BSUT_data_IO_xfers = 405
        , BSUT_Termination_state = 406
        , EPT = 407
        , ContinuedPower = 408
        , RemovePowerSignal = 409
        , _07 = 410
        , _09 = 411
        , OnPowerDetection = 412
        , LOOKError = 413
        , QI_POST_POWER_TRANSFER = 414
        , POST_POWER_TRANSFER_PHASE = 415
        , PostPT = POST_POWER_TRANSFER_PHASE
        , SSp_V1_0 = 416
        , CollectResult_Phase = 417
        , Ping_Neg_Phase = 418
        , Monitoring = 419
        , CommunicationsandControlAnalog = 420
        , Activation = 421
        , TP = 422
        , IPP = 423
        , Comm_received = 424
        , ILLEGAL_PTx_TO_PTx_ID1 = 425
        , ILLEGAL_PTx_TO_PTx_XID1 = 426
        , ILDP = 427
        , TERM = 428
        , ce_MessageExchange = 429
        , ce_Termination = 430
        , QiPhase_PT_Exchange = 431
        , QiPhase_PT_TerminationPhase = 432
        , Fullpower = 433
        , Type_A = 434
        , Type_E = 435
        , Packet_Hop_Phase = 436
        , RePower_Phase = 437
        , ePower_Transfer_reporting_1 = 438
        , ReTurn = 439
        , PTx_Calibration_Static = 440
        , PreConfiguration = 441
        , LOADMOD = 442
        , InitilizationAndPowerTrasferPhase = 443
        , CALIBARTION = 444
        , PowerTransfer_Mod0Pkt_1 = 445
        , PTX_CPX_POW = 446
        , POWERING = 447
        , PTXPOWER = 448
        , PTXIDENT = 449
        , PTXCALIB = 450
        , Phase_StartofPowerTransfer = 451
        , Phase_EndofPowerTransfer = 452
        , Active_Power_Transfer = 453
        , Active_Power_Transfer_Deactivated = 454
        , TYPE_CONTROL_GRPS = 455
        , TYPE_POWER_DRIVE = 456
        , NegoAndCntrct = 457
        , CPMD_Calibration = 458
        , ART = 459
        , NDS = 460
        , Power_transfer_SRM = 461
        , MPP_Data = 462
        , MPP_TT = 463
        , XprnSWDN = 464
        , Stop = 465
        , Phase_Operational = 466
        , TransmitType_RefCoil = 467
        , CDP_delay = 468
        , Power_Signal = 469
        , phPower_Transfer = 470
        , Power_Transfer_Ph = phPower_Transfer
        , MPP_Restricted = 471
        , CableDetect = 472
        , X_Calibration = 473
        , Discussion_Boxx = 474
        , Inactive_Legacy_State_ = 475
        , Phase_PingPhaseIDCFG = 476
        , PPhase_360 = 477
        , CloakProtection = 478
        , PPhase_128 = 479
        , ClkExitPhase = 480
        , JammingDetection = 481
        , UNDEF = 482
        , NonCompliantData = 483
        , Ping_360kHz = 484
        , PT_TPR_CommunicationAt128kHz = 485
        , TerminatePT_ILL_CMDTimeOut = 486
        , Ping_128khz = 487
        , PingPhase_128Khz = Ping_128khz
        , SSapInitialPing = 488
        , RxPower360 = 489
        , TxNegotiatePower360 = 490
        , RxPowerConfirmation360 = 491
        , Negpwr = 492
        , QIPTxLoadModulation_Phase = 493
        , _360KhzPingNCompatibility = 494
        , ChrgMntrgSpcShutdwnState = 495
        , Ext_PT = 496
        , _360KhzNegotiation = 497
        , NEG_360_KHZ = _360KhzNegotiation
        , Selection_Ping_Identification_Configuration_360kHz = 498
        , CONTRACT_POWER = 499
        , Id9 = 500
        , CAPABILITIES = 501
        , PhaseExitLoad = 502
        , PhaseMPPCloakPTx = 503
        , PhasePr_Off = 504
        , ReAuthentication = 505
        , Removeal_of_Coil = 506
        , PC = 507
        , PT_Phase_Standard = 508
        , NE_Phase = 509
        , NE_PHASE = NE_Phase
        , CSA_Phase = 510
        , MPP_NR = 511
        , tag_PowerTransfer = 512
        , POWER_TRANSFER_INDEX = 513
        , ID_Config_INDEX = 514
        , NEGOTIATION_INDEX = 515
        , InitPeriodStart = 516
        , EPP_restart_phase = 517
        , Power_Control_Protocol = 518
        , MPP_PTx = 519
        , InPower = 520
        , FC_PPm = 521
        , FC_Idnp = 522
        , FC_PTEs = 523
        , tag_CalibrationPhase = 524
        , tag_PingPhase = 525
        , PowerTxIdent = 526
        , PTx_Negotiation_Phase = 527
        , PTx_PowerSignalon_360kHz_Phase = 528
        , i360kHzpowertransfer = 529
        , i360kHzNegotiation = 530
        , iDetach = 531
        , MPP_Identification = 532
        , FaultDetection = 533
        , ID_CONFIG_NEG = 534
        , NEG_NEGOTIATION = 535
        , Idenfication_Config = 536
        , EPT_REP_PHASE = 537
        , ExplicitPowerControl = 538
        , Negotiation_XTPS = 539
        , IdntConfig = 540
        , Remove_Power_Signal_002 = 541
        , Power_Transfer_Cycle = 542
        , Neg_PNegGuaranteedDelivered = 543
        , Tx_XCE_PR = 544
        , XPT_XCE = 545
        , MPP_FOD = 546
        , Configuration_360khz = 547
        , ReDetection_360khz = 548
        , PTPhaseIncmpt = 549
        , NgtnPhase = 550
        , P_PwrTrfr = 551
        , TEST = 552
        , Test = TEST
        , NegotPhase = 553
        , LoadRamp = 554
        , LastPacket = 555
        , eIN_TRANSFER_PHASE_ANALOG_PING = 556
        , TM = 557
        , OP_STATE_3 = 558
        , OP_STATE_2 = 559
        , OP_STATE_0 = 560
        , RESTRICTED_POWER_TRANSFER = 561
        , RxLoadPhysics_PhaseB_PowerLevel = 562
        , ModulationPhase = 563
        , Modulation = ModulationPhase
        , JustBeforeDetach = 564
        , Communication_Established_Negotiation = 565
        , Contract_and_Foreign_Object_Detection = 566
        , POL = 567
        , Power_Transfer_Phase1 = 568
        , PT1 = Power_Transfer_Phase1
        , PowerOff = 569
        , PowerSignalOff = 570
        , ManualPing = 571
        , Tdeselect = 572
        , Digital_Ping_6_780_kHz = 573
        , Removal = 574
        , MPP_Ping = 575
        , FAR_Field_Ping = 576
        , eIdenConfigPhase = 577
        , eSpecificPacket = 578
        , eRequestSent = 579
        , PowerTransferPt = 580
        , PT_PowerTransfer = PowerTransferPt
        , Power_Transfer_PT = PowerTransferPt
        , PT_Power_Transfer_Phase = PowerTransferPt
        , PowerTrasferPhase = 581
        , MPP_ReceiverRemovePowerSignalRestart = 582
        , REPinghPhase = 583
        , PropLevelCtrlPhase = 584
        , IDnConfigPhase = 585
        , ReconfigureQIphase = 586
        , FODandTreTest = 587
        , BatteryCharging = 588
        , eMPP_QiPh_Power_Transfer = 589
        , eMPP_QiPh_Idle_ID_Config = 590
        , eMPP_QiPh_Restricted_Mode = 591
        , eMPP_QiPh_Ping = 592
        , PhaseType_PTA = 593
        , PhaseType_RP = 594
        , PhaseType_DET = 595
        , PhaseType_Response = 596
        , Calibration_NoPowerTransfer = 597
        , Fod_and_Termination_check = 598
        , Qi_Ping_Phase = 599
        , FreeAir = 600
        , NPP = 601
        , PowerMaintainingPhase = 602
        , INEGOTIATION = 603
        , Ping360CloakConfigPhase = 604
        , MPP_CHECKING_PHASE_PE1_HSPCP = 605
        , MPP_PING_DETECTION_PE2_FOD = 606
        , MPP_PING_SHUTDOWN_PE4_FOD = 607
        , FOD_Detection = 608
        , CalibrationPhase_Before = 609
        , restart_power_transfer = 610
        , PowerTransfer_State = 611
        , ND_State = 612
        , REQ_ACK = 613
        , VERSION_SELECTION = 614
        , MPP360kHzPingPhase = 615
        , MARG_PT = 616
        , Negotiation2 = 617
        , IdentificationNConfigPhase = 618
        , power_transfer_phase_tr = 619
        , _PropAlignmentNegotiationP = 620
        , InitializationPhase = 621
        , INITIALIZATION = InitializationPhase
        , QIPhase_4 = 622
        , QIPhase_5 = 623
        , Waiting_for_Response_Phase = 624
        , Guarded_phase = 625
        , Communications_phase3 = 626
        , Communications_phase4 = 627
        , Unknown_Invalid_Phase8 = 628
        , GetConfiguration_Phase = 629
        , Capabilty_Phase = 630
        , Post_ADT = 631
        , Negoitation = 632
        , FWAMusgdet = 633
        , CfgPhase_OneWay = 634
        , CE = 635
        , Power_Transmit = 636
        , Recognition = 637
        , ConnRes_or_CarrNego = 638
        , Conn_Check_Transaction = 639
        , WPIDMessage_Phase = 640
        , Cmd_Negotiation = 641
        , ConfigurationService = 642
        , QiData_Analysis_through_illegalCmd_Analysis = 643
        , OPERATING = 644
        , Configuration_Phase_BPP = 645
        , Configuration_Phase_EPP = 646
        , LightLoad_Phase = 647
        , PTC = 648
        , POLLING_DETECT = 649
        , IndentificationandConfigurationPhase = 650
        , ProtocolHandlingPhase = 651
        , NEG_CFG = 652
        , IdentificationEnd = 653
        , In_Negotiation = 654
        , PTX_In_Use = 655
        , Select_Digital_Pings = 656
        , NP_DligentDetach = 657
        , powerOffset_phase = 658
        , FixedPowerTransferPhase = 659
        , IloadGrant = 660
        , EXT_COIL_PRESENT = 661
        , phCoil_Detach = 662
        , PTx_to_PRx_Negotiation = 663
        , ePowTran = 664
        , PhaseTestStep = 665
        , TestProcessing = 666
        , PT_PR_RXD = 667
        , CONFIG_TO_NULL = 668
        , ADT_NEG = 669
        , PDT = 670
        , Powerup = 671
        , QI_TPT_NEG_PHASE_QUAL_INIT_NO = 672
        , QI_TPT_DETACH_PHASE_DETACH = 673
        , QI_TPT_NEG_PHASE_QUAL_INIT_PING = 674
        , QI_TPT_POWERTRANS_PHASE_CALIBRATION_WPID = 675
        , VerificationImmediate = 676
        , PHASE_EXCHANGE = 677
        , QI_PHASE_3 = 678
        , QI_PHASE_2 = 679
        , Power_Save_Phase = 680
        , Power_Save = Power_Save_Phase
        , Track_SearchConnect = 681
        , Negoiation = 682
        , Power_tranfser = 683
        , QIphase_Power_Transfer = 684
        , QIphase_Calibration = 685
        , QIphase_Configuration = 686
        , Step_11__Power_Transfer = 687
        , CurrPhase = 688
        , PWTX = 689
        , SELC = 690
        , ANNEXD_PTx = 691
        , DV_FW_LEGACY = 692
        , powerTransferEPTidentification = 693
        , Over_Voltage_Protection = 694
        , QIphase_PMR_SC = 695
        , power_removed = 696
        , Power_Signal_Interrogation = 697
        , Complete = 698
        , IPT = 699
        , ELT = 700
        , TPT = 701
        , NegioationPhase = 702
        , ACK_PHASE = 703
        , PT_SS = 704
        , PPM = 705
        , Deactivation = 706
        , PTx_CC = 707
        , PSPhase = 708
        , DCP = 709
        , WP_Detach = 710
        , Null_Power_Phase = 711
        , PTX_POWER_SXF = 712
        , EXTENDED_SIG = 713
        , Disabled = 714
        , Pre_Power = 715
        , Phase_9 = 716
        , ActivePhase = 717
        , MultiPortPowerTransferPhase = 718
        , PP = 719
        , eNegotiation_or_Power_Transfer_Phase = 720
        , plPowerphase = 721
        , plPingphase = 722
        , OperatingFre_Calibration_SS_Ping = 723
        , _4_TX_COM_MOD_TC4C = 724
        , _3_2_REQUEST_POWER = 725
        , WPT_CPX_PHASE = 726
        , WPT_PT_IEC_PHASE = 727
        , Pow_Trf = 728
        , PWR_CHARGE = 729
        , Calibration_Phase_6 = 730
        , Config_Phase_Power_Profile_Messages_Exchange_3 = 731
        , Power_Carrier = 732
        , PHT_0_COMMUNICATION_PTx = 733
        , PHT_1_NEGOTIATION_PTx = 734
        , PHT_2_PWR_TRANSFER_PTx = 735
        , RPPTSocket = 736
        , VMC_MEAS = 737
        , PT_Extended_Power_Control_Phase = 738
        , PT_Extended_Power_Negotiation_Phase = 739
        , QI_PHASE_CFG = 740
        , GND_Placement = 741
        , EPP = 742
        , Pre_Regulation_Phase = 743
        , Negotiation_BPP_PowerTx = 744
        , QCOM = 745
        , PT_2_Contract = 746
        , PowerTranfer = 747
        , REQ_PWR = 748
        , PT_Measurement = 749
        , ExtendedPing = 750
        , Negotiation_Test = 751
        , SRQ_128_Switching_Cycle = 752
        , high90 = 753
        , PLA_PKT = 754
        , Phase_PTX_NEG = 755
        , Ptx_Negotiate = Phase_PTX_NEG
        , SIGNAL = 756
        , DigitalPingResponse = 757
        , PowerTRansfer = 758
        , SinglePing = 759
        , PRx_Auth_Cloak_Ping = 760
        , PTx_Digest_Request = 761
        , FreqAcqWithExt = 762
        , FirstNeg = 763
        , PingAndCFGFull = 764
        , PPP = 765
        , Incomplete = 766
        , CommDataCloak = 767
        , ApplicationLayerForwardCommunication = 768
        , Phase_Not_Selected = 769
        , QI_COMMUNICATIONS = 770
        , QI_RENDEZVOUS = 771
        , Extended_Power_Transfer = 772
        , PowerIdentification = 773
        , I2C = 774
        , Phase_4_Negotiation = 775
        , Negotiation_Ph = 776
        , Configuration_Ph = 777
        , ReceiverToShutdown = 778
        , QI_Processing_Phase_3 = 779
        , Ntg = 780
        , PTX_In_Power_Transfer_Phase = 781
        , WPC_MPP_PHASE_PWR_XFER = 782
        , Any_Phase = 783
        , CONFIGURATION_SENT = 784
        , QIIdConfigPhase = 785
        , NO_NEGOTIATION_PHASE = 786
        , POWER_TRANSFERING = 787
        , PT_PropPT = 788
        , F357_DETECTION = 789
        , F357_NEGOTIATION = 790
        , XCV_PhaseType = 791
        , DetectPhase = 792
        , In_PowerTransfer = 793
        , PhaseIV = 794
        , PhaseIII = 795
        , PTx_Phase_PowerTransferReady = 796
        , Notifiation = 797
        , PTN = 798
        , Negotitation = 799
        , Calibration_Start = 800
        , PT_RENEGOTIATION = 801
        , FT = 802
        , kPower_Transfer = 803
        , IDENTIFIACTION = 804
        , Initial = 805
        , Reconfiguration = 806
    }
}
