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
        Phase_Calibration = Calibration_Phase,
        [Description("Calibration phase")]
        [TestIDShortForm("Calib")]
        calibration_phase = Calibration_Phase,
        [Description("Calibration phase")]
        [TestIDShortForm("Calib")]
        CALIBRATION_PHASE = Calibration_Phase,
        [Description("Renegotiation phase")] [TestIDShortForm("ReNeg")] Renegotiation_phase = 7,
        [Description("Renegotiation phase")]
        [TestIDShortForm("ReNeg")]
        Renego = Renegotiation_phase,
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
        MPP_Power_Transfer = MPP_Power_transfer_phase,
        [Description("cloak phase")] [TestIDShortForm("Cloak")] Cloak_Phase = 10,
        [Description("cloak phase")]
        [TestIDShortForm("Cloak")]
        Cloak = Cloak_Phase,
        [Description("Unknown")] [TestIDShortForm("Unknown")] Unknown = 11
        , [Description("ID and Config phase")] [TestIDShortForm("ID&CFG")] Convs = Identification_And_Configuration_Phase
        , [Description("ID and Config phase")] [TestIDShortForm("ID&CFG")] Configuration_Phase = Identification_And_Configuration_Phase
        , NonFODDeviceid = 13
        , MPP_Neg_PT = 14
        , MPP_CloakPhase = 15
        , NotSet = 16
        , QI_NEG = 17
        , QI_NEGOTIATION_PHASE = QI_NEG
        , QiNegotiationPhase = QI_NEG
        , QINegotiationPhase = QI_NEG
        , [Description("Calibration phase")] [TestIDShortForm("Calib")] Calibration_phase = Calibration_Phase
        , [Description("Calibration phase")] [TestIDShortForm("Calib")] CalibrationPhase = Calibration_Phase
        , QI_PHASE_NEGO = QI_NEG
        , RPT = 38
        , Select = SelectPhase
        , SELECT_PHASE = SelectPhase
        , PowerTransmission = 20
        , Default = 21
        , PT360 = PT_360
        , PTx_Signal2K = 85
        , NegCaps = 22
        , Control_Phase = 23
        , EOP_PHASE = 47
        , default_Ping = 219
        , Control = Control_Phase
        , ControlPhase = Control_Phase
        , Mpp_128_K = 24
        , [Description("cloak phase")] [TestIDShortForm("Cloak")] CloakPhase = Cloak_Phase
        , FM_CFG = 27
        , TYPE_H_POWER_TRANSFER = 35
        , PTMaxLoad = 28
        , InsufficientPowerPhase = 30
        , [Description("PT phase")] [TestIDShortForm("PT")] PowerTransferPhase = Power_transfer_Phase
        , PLAP_RPP = 206
        , Prnt1 = 32
        , [Description("MPP PT phase")] [TestIDShortForm("PT")] MPP_PowerTransfer = MPP_Power_transfer_phase
        , PT_360 = 33
        , Calibration_Start = 813
        , MPP_STD_FiftyPercentDutyCycle = 63
        , PT_115KHz_Init_Phase = 41
        , PT_Start = 291
        , TYPE_J_NON_CLOAK = 34
        , Qi_Negotiation = QI_NEG
        , PHASE_1 = 134
        , WPT_TC_CPT = 294
        , I2C = 788
        , ReservedPhase_1 = 131
        , Power_Transfer_Control_Phase = PT_Phase_Control_Phase
        , Negotiations = 43
        , IDandConfig = 64
        , PT_PR_RXD = 679
        , Stabilized_Hold = 149
        , PT_Phase_360 = PT_360
        , S_428KHz = 56
        , [Description("Negotiation phase")] [TestIDShortForm("Nego")] negotiation = Negotiation_phase
        , Null = 89
        , Detach_AfterEOP = 44
        , IDandCfg = IDandConfig
        , AC_Sign = 220
        , Initial_Digital_Ping = 204
        , NEG_360_KHZ = 623
        , Flag_128kHz = 25
        , S_Cloak = 54
        , ThreeHundredSixtyKHzPhase = 52
        , LOW_POWER = LowPowerPhase
        , MP_NEGO = 267
        , PTyp = 208
        , FULLMODE = 26
        , TYPE_360kHz = 31
        , eS_ADT = 147
        , PT128 = 62
        , PowerPhase = Power
        , TPRPhase_1_1_0 = 65
        , PHASE_QI_TESTCASE_MPP_TEST = 125
        , PhContractEstablishment = 123
        , Neg_Invalid_ID_Phase = 107
        , PowerTransferPhaseRegulationPhase = 318
        , PHASE_7 = PHASE7
        , ft_SAT = 283
        , Power_Transmitter = 271
        , PTx_Digital_Ping = 86
        , PT2 = PowerTransfer_Phase_2
        , DIGITAL_PING = Digital_Ping
        , SubPhase = 307
        , PTX128KHz = 74
        , PS_TransferPhase = PS_trans
        , Shutdown = 103
        , Calibrate = 273
        , CP = 57
        , S_Ping = 55
        , Power_Loss_Error_Handling = 174
        , Termination_Phase = Termination
        , PTtr = 229
        , IdendificationConfiguration = 223
        , COMMUNICATION = Communication
        , Type_Power = Power
        , BPP_POWER = 78
        , CLOAK_PHASE_PWR = 45
        , TxCalibrationPhase = 141
        , PTX_XPT = 181
        , qiPhase_ReceiverDigitalPing_Outside128kHzLegacySubset = 80
        , ExtTest_exit_EOC = 187
        , PT_TaskedPing_128_KHz = 82
        , Phase_2 = PHASE_2
        , EPP = 756
        , QI_PowerTransfer = QI_PHASE_PT
        , Power_xfer_ReCfg_Phase_2 = 240
        , _360kHzNegotiation = 157
        , IdentificationConfiguration_P0 = 67
        , _IDandConfig = IDandConfig
        , CommunicationPhase = Communication
        , DigitalPingStage = 366
        , ControlErrorPhase = ControlError
        , ThermalPhase = 274
        , ANALOG_PING = AnalogPing
        , ReNegotiation = Re_Negotiation
        , POWER = Power
        , COMCHK_NORMAL = 237
        , PHASE_TYPE_POWER_TRANSFER_360_KHZ = Power_Transfer_Phase_360Khz
        , Power_Transfer_Phase_360Khz = 158
        , RenegotiationPhase_7 = 246
        , INITIATION_PHASE = 224
        , ACK_PHASE = 716
        , PingResponse = 119
        , End = 101
        , Progress = 173
        , PT_Phase_CPX_Cloak = 49
        , MPP_Nego = MPPNegotiation
        , Communication = 90
        , CLOAK_PHASE_2 = 46
        , Instant_Phase = 112
        , Navigation_removed = 182
        , Connection = 99
        , QI_240_360_NEGOTIATION = 142
        , PowerRemoval = 167
        , NonCompliantData = 489
        , FOD = 155
        , [Description("Selection phase")] [TestIDShortForm("Selection")] SelectionPhase = Selection_Phase
        , QI_PHASE_PT = 59
        , Phase0 = 215
        , MPP_Power_Transfer_360KHz_LoadStability = 162
        , Send = 249
        , qiPhase_DigitalPing_MPP = 81
        , _360Khz = 110
        , IDCFG = IDCFGPhase
        , PTX_corrections_and_controls = 111
        , TE = 227
        , PHASE_COMM_360KHZ_TX = 114
        , Interrogation = 344
        , MPP_145k_CLK_128KHzSeq = 115
        , QiNegotiation_Type = QI_NEG
        , NP = 234
        , Fod = FOD
        , MPP_Detection = 124
        , PTX_POW = 180
        , LegacyOperationTestStep1 = 128
        , RPP_Null = 250
        , ShutDownPhase = 170
        , MPPNegotiation = 97
        , IDCFGPhase = 214
        , ENTER_DIGITALPING_PHASE = 255
        , RetractPowerSignal = 87
        , PT_360kHz = 172
        , ReceivedPowerAdjustmentPhase = 127
        , Power_transfer_MPP = Power_Transfer_MPP
        , [Description("Negotiation phase")] [TestIDShortForm("Nego")] PhaseTypeNeg = Negotiation_phase
        , Power_Transfer_Phase_4 = PowerTransferPhaseType_4
        , Phase_Power_Removal = PowerRemoval
        , PT_InpowerTisk = 83
        , PT_360KHz_Init_Phase = 40
        , Proprietary = 221
        , QCPE_128_ATTACH_PHASE = 191
        , DIGITAL_PING_PHASE = Digital_Ping
        , OpFrequencyPhase = 75
        , PingPT_128_ = 93
        , Phase7 = PHASE7
        , BPP_NEGO = 268
        , POW = Power
        , Power_Transfer_Mode = 253
        , Power_Transfer_FSK = 150
        , TYPE_H_CLOAK = 37
        , PTx_Calibration_Static = 446
        , FrstPing_compltd = 277
        , Digital_Ping_Phase = Digital_Ping
        , Closure_Phase = 186
        , PO_LNP = 401
        , TERMINATION = Termination
        , Terminate = 109
        , Renegotiatephase = 269
        , Pow = Power
        , PHASE8 = 137
        , PHASE_2 = 132
        , PRoff = 94
        , MPP_Negotiation = MPPNegotiation
        , WndwAfterREJwithEPT = 295
        , Phase4 = Phase_4
        , PT_Phase_Standard = 515
        , PHASE5 = 138
        , COMMUNICATIONS = Phase_Communications
        , QI_PHASE_PR_EX = 61
        , Cloak_Calibration = 145
        , PHASE_3 = Phase_3
        , Initial = 818
        , BPP_360KHzIdentificationConfiguration = 29
        , POWERPRESERVATION = 88
        , PTx_Phase = 390
        , PT3_Phase_PwrTrans = 18
        , DigitalPing = Digital_Ping
        , Re_PhasePowerDelivery = 118
        , BPP_128kHz_phase = 194
        , Id9 = 507
        , AnalogPing = 104
        , QI_PHASE_PR_CL = 60
        , QiPhase_PT_TerminationPhase = 438
        , PHASE_ANALOG_PING = AnalogPing
        , Power_TX_Phase = 185
        , PHASE7 = 136
        , QiXphase = 263
        , DET_PHASE_8 = 245
        , QiSelectionPhase = 211
        , MaxPowerPhase = 831
        , [Description("Calibration phase")] [TestIDShortForm("Calib")] CALIBRATION = Calibration_Phase
        , Neg_DoP_Illegal_Phase = 106
        , PHASE4 = Phase_4
        , WPT_TC_PTP = 391
        , [Description("cloak phase")] [TestIDShortForm("Cloak")] CLOAK_PHASE = Cloak_Phase
        , QI_EPP_3 = 284
        , PHASE1 = PHASE_1
        , Phase_Communications = 98
        , Power_Removal = PowerRemoval
        , NgtnPhase = 557
        , [Description("cloak phase")] [TestIDShortForm("Cloak")] cloak = Cloak_Phase
        , Control_Error = ControlError
        , Full_Power = 39
        , EndPowerTransfer = End_PowerTransfer
        , PAYMENT_CAPABILNEG = 389
        , Power_Transfer_Ph = 476
        , Termination_phase = Termination
        , NEGOTIATION_OPERATING = 151
        , TX_CALIBRATION = TxCalibrationPhase
        , AnalogPingPhase = AnalogPing
        , ADT = 259
        , PhaseMPPCloakPTx = 510
        , CPX_III_BEGIN_SUB_PHASE = 348
        , BPPTransition = 200
        , Power_Transfer_Phase_360kHz = PT_360kHz
        , SPT = 287
        , PTx_Specific_Phases = 178
        , _6 = type6
        , DATA_TXN = 260
        , SignalStrengthPhase = Signal_Strength
        , COOLDOWN = 828
        , BASELINE_COLLECTION = 84
        , End_PowerTransfer = 92
        , PHASE_TYPE_NEGOTIATION_CHECK = 108
        , ChangedPhase_80kHz = 69
        , FOD_CALIBRATION = 252
        , PHASE_DETECTION = Detection
        , ID_Auth = 190
        , PowerTransfer_Begins = 163
        , QiEphase = 262
        , MPP_NegotiationPhase = MPPNegotiation
        , WaitForHost_Req = 202
        , PowerTransferNegotiation_P1 = 68
        , postReneogiation = 177
        , Power_Phase_Type = Power
        , _4 = Phase_4
        , QCTE_TX_TRANSPORT_BLOCKS_PHASE = 192
        , Pusdphase = 73
        , WAIT_POWER_TERMINATION_PHASE = 256
        , InitialPowerTransfer = 270
        , POWTRA_NORMAL = 236
        , LoadModulation = 324
        , MPP_145k_ClkImgMatchSeq = 116
        , Neg_SoP_Illegal_Phase = 105
        , Re_negotiation = Re_Negotiation
        , DEEP_PT_360 = 152
        , PHASE2 = PHASE_2
        , CfgPhase_OneWay = 643
        , Transfer = TransferPhase
        , LPP = 102
        , ToPTPhase = 212
        , TEST_CASE_PHASE = 293
        , DIG_POW_PHASE_3 = 243
        , PHASE6 = type6
        , PHASE_PWR_TRFER = 113
        , Ping360CloakConfigPhase = 611
        , Termination = 169
        , Power_Hold_Off = 201
        , Phase_3 = 133
        , TRANSFER = TransferPhase
        , End_Power_Transfer = End_PowerTransfer
        , disconnect_phase = 58
        , In_Negotiation = 663
        , HoldOff_Phase_3 = 281
        , PhaseIV = 807
        , ENTER_POWER_TRANSFER_PHASE = 254
        , MPP_NR = 518
        , NegotiatePowerPhase = Negotiation_power
        , PPpower = 248
        , PT_TaskedPower_128_KHz = 79
        , BPP_PT = 153
        , BSUT_Power_Removed = 226
        , CSA_Phase = 517
        , Power = 96
        , Transition = 166
        , AlgorithmFODTask = 266
        , PowerTransferPhaseType_4 = 239
        , Activation = 427
        , Negotiation_power = 48
        , PHASE_4 = Phase_4
        , RETENTION = 377
        , Identification_Negotiation = 222
        , SubScriberDataTx = 203
        , POWER_TX_DISABLED = 402
        , BSUT_FirstCEP = 205
        , PowerTransferPhase_6 = 242
        , ControlError = 129
        , CommonMode_Phase = 184
        , Phase = 342
        , PowerTransfer_360khz = Power_Transfer_Phase_360Khz
        , ProtocolStartFinalizationPhase = 140
        , AntiCollision_Detection = 218
        , Identification_and_Negotiation = Identification_Negotiation
        , qiPhase_ID_Extended = 72
        , REQ_PWR = 762
        , ILLEGAL_PTx_TO_PTx_ID1 = 431
        , PTx = PTx_Phase
        , Illegal_packet = Illegal
        , TESTER_WPC = 216
        , high90 = 767
        , S_369KHz = 53
        , Phase3 = Phase_3
        , QiNetwork = 188
        , Analog_Ping = AnalogPing
        , S1_Phase = 175
        , Discovery = 144
        , NegotiationOrReNegotiation = 247
        , Signal_Strength = 280
        , PowerTransfer_Phase_2 = 159
        , TerminateRemoveGUI = 168
        , T_PowerTransfer = 233
        , IDNT_CFG_PHASE_4 = 244
        , LINEAR_POWER_TX = 285
        , POWER_PHASE = Power
        , Phase_1 = PHASE_1
        , PTN = 811
        , QI_Idle = 312
        , type6 = 135
        , QCOM = 759
        , PTx_PowerTransfer = PTx_Power_Transfer
        , Report = 120
        , TYPE_H_NON_CLOAK = 36
        , Negonn = 363
        , Power_delivery = Power_Delivery
        , Post = 326
        , ICPhase = 213
        , PTnego = 209
        , SelectPhase = 19
        , TritationPhase = 171
        , eMPP_QiPh_Ping = 599
        , Power_Transfer_MPP = 70
        , ReadingConfigurationPacketInformation = 161
        , Phase_BPP_PT = BPP_PT
        , ePAYLOAD_DATA_CYCLE = 352
        , RTxPwrLossPhase = 276
        , Waiting_for_Response_Phase = 633
        , PTx_Power_Transfer = 304
        , _09 = 417
        , ConnectionPhase = Connection
        , power = Power
        , PWR = Power
        , Black_Packet = 328
        , eS_ADC = 146
        , Power_Transfer_Ind_Duty_cycle = 384
        , Possible_Negotiation_Phase_Type = 261
        , Parameter = 183
        , PTx_Phase_PowerTransferReady = 809
        , TM = 564
        , Re_Negotiation = 176
        , OP_STATE_0 = 567
        , NEG_TO_NEXT_PHASE = 165
        , Command = 362
        , qiPhase_PowerTransfer = QI_PHASE_PT
        , SELC = 703
        , PHASE3 = Phase_3
        , PowerTransfer_State = 618
        , Phase_5 = PHASE5
        , Maximum_Power = 286
        , QI_Processing_Phase_3 = 793
        , CommandPhase = Command
        , LowPowerPhase = 289
        , POWER_CONTROL = Power_Control
        , [Description("Negotiation phase")] [TestIDShortForm("Nego")] NEGO = Negotiation_phase
        , DigitalPingPhase = Digital_Ping
        , None = Null
        , PT_DETACH = 154
        , QIPowerTransferPhase = QI_PHASE_PT
        , Extended = 282
        , T_bit_Detection = 232
        , CONTRACT_POWER = 506
        , FAR_Field_Ping = 583
        , tag_CalibrationPhase = 531
        , PT_Phase_Ping = 50
        , TransferPhase = 251
        , GlobalPhase = 306
        , PTx_Full_Power_Transfer = 354
        , PT_Phase_660 = 51
        , PTC = 657
        , PHASE_EXCHANGE = 689
        , PhaseType_ReNego = Re_Negotiation
        , EPT_REP_PHASE = 544
        , Initial_Communication = 334
        , Combined_Comms_And_Control = 405
        , RePower_Phase = 443
        , PTX_POWER_SXF = 725
        , eMPP_QiPh_Restricted_Mode = 598
        , BSUT_Tx_Power = 225
        , NEG_CFG = 661
        , PT_Phase_Control_Phase = 42
        , JammingDetection = 487
        , PTX = 385
        , Comm_received = 430
        , EXT_COIL_PRESENT = 672
        , PDT = 682
        , XCV_PhaseType = 805
        , FreqAcqWithExt = 776
        , TransmitType_RefCoil = 473
        , CloakProtection = 484
        , phPower_Transfer = 673
        , PTX_In_Power_Transfer_Phase = 795
        , QIPTxLoadModulation_Phase = 499
        , Modulation = ModulationPhase
        , FSK_Modulated_Power_Signal = 265
        , eData = Data_Phase
        , IdntConfig = 547
        , Sldectionphase = 76
        , XprnSWDN = 470
        , LOW_POWER_ID = 369
        , _4_TX_COM_MOD_TC4C = 738
        , eSpecificPacket = 585
        , IdentificationNConfigPhase = 626
        , EXTENDED_SIG = 726
        , CommunicationAnalog = 91
        , TYPE_CONTROL_GRPS = 461
        , SPEC_REQ_RESPONSE_PHASE = 381
        , Scramble = 325
        , QI_POST_POWER_TRANSFER = 420
        , PT128kHz = PT_128kHz_phase
        , PowerControl = Power_Control
        , IPT = 712
        , MPP_FOD = 553
        , ClkExitPhase = 486
        , FIRST_POWER_TRANSFER_TYPE = 824
        , PowerTransfer_Mod0Pkt_1 = 451
        , CPMD_Calibration = 464
        , PT_NEGOTIATION = PT_NEG
        , eMPP_QiPh_Idle_ID_Config = 597
        , INITIALIZATION = InitializationPhase
        , PowerOff = 576
        , eRequestSent = 586
        , ChrgMntrgSpcShutdwnState = 502
        , Validation = 374
        , Interphase_Communication_3 = 241
        , WPIDMessage_Phase = 649
        , CPX_I_BEGIN_SUB_PHASE = 346
        , Communications_phase4 = 636
        , External_Object_Detection = 330
        , Over_Voltage_Protection = 707
        , eloadProgramming = 827
        , MPP_Data = 468
        , QIPhase_4 = 631
        , PT_NegotiationPhase = PT_NEG
        , FSK = 95
        , AUTHENTICATION = 350
        , PhaseType_Response = 603
        , NegoNBack_Phase = 628
        , ZA = 397
        , TPRDApproachPhase = 327
        , powerOffset_phase = 669
        , tag_PingPhase = 532
        , PingAndCFGFull = 778
        , [Description("MPP PT phase")] [TestIDShortForm("PT")] MPP_POWER_TRANSFER = MPP_Power_transfer_phase
        , BSUT_WPC = 217
        , PTtoTRconfig = 392
        , PTPhaseIncmpt = 556
        , Test_Sequence = 356
        , Ping_Neg_Phase = 424
        , RxPower360 = 495
        , RxPowerConfirmation360 = 497
        , WPC_MPP_PHASE_PWR_XFER = 796
        , Negotiation_Ph = 790
        , NE_PHASE = NE_Phase
        , Fullpower = 439
        , BatteryCharging = 595
        , Ph_3_AttachementProcedure = 339
        , Power_Transfer_4 = PowerTransferPhaseType_4
        , IdlePhase = Idle
        , SSapInitialPing = 494
        , Configuration_Ph = 791
        , Authentication_Phase = AUTHENTICATION
        , [Description("cloak phase")] [TestIDShortForm("Cloak")] CLOAK = Cloak_Phase
        , FT = 815
        , OperatingFre_Calibration_SS_Ping = 737
        , PTx_Analog_Ping = 353
        , Power_Control_Protocol = 525
        , Complete = 711
        , ePowTran = 676
        , PowerTxIdent = 533
        , NPP = 608
        , CALIBARTION = 450
        , Ptx_Negotiate = Phase_PTX_NEG
        , DetectPhase = 806
        , PWTX = 702
        , Negotiation_BPP_PowerTx = 758
        , PTxInitAXI = 336
        , QIMessage = 349
        , X_Calibration = 479
        , PowerSignalOff = 577
        , RX_Req_Phase = 664
        , ND_State = 619
        , Power_Transfer_Negotiation = PT_NEG
        , Startup = 835
        , D_Phase = PHASE_D
        , Deactivation = 719
        , QiData_Analysis_through_illegalCmd_Analysis = 652
        , Phase_Not_Selected = 783
        , ce_MessageExchange = 435
        , eIN_TRANSFER_PHASE_ANALOG_PING = 563
        , Display_Popup_For_FOD_Run1 = 838
        , IndentificationandConfigurationPhase = 659
        , MPP_Ping = 582
        , CDP_delay = 474
        , QI_TPT_DETACH_PHASE_DETACH = 685
        , Monitoring = 425
        , [Description("Detach")] [TestIDShortForm("Shutdown")] Phase_Detach = Detach
        , Power_Transmit = 645
        , Any_Phase = 797
        , Power_tranfser = 695
        , [Description("ID and Config phase")] [TestIDShortForm("ID&CFG")] ID_CONFIG_PHASE = Identification_And_Configuration_Phase
        , TP = 428
        , PPM = 718
        , PowerTransfer_P9_1 = 257
        , Stop = 471
        , Power_Carrier = 746
        , Calibration_Phase_6 = 744
        , TF = 230
        , ADT_NEG = 681
        , NegioationPhase = 715
        , PHT_1_NEGOTIATION_PTx = 748
        , EPT = 412
        , MPP_PING_SHUTDOWN_PE4_FOD = 614
        , NEGOTIATION_INDEX = 522
        , CONFIGURATION_SENT = 798
        , Power_Save_Phase = 692
        , _2_PING = 231
        , TX_PT = 382
        , Static_PT = 199
        , POWER_TRANSFER_INDEX = 520
        , Post_ADT = 640
        , LOADMOD = 448
        , QiPowerTransferPhase = QI_PHASE_PT
        , Pow_Trf = 742
        , Powerup = 683
        , DataPhase_2 = 373
        , Power_Save = Power_Save_Phase
        , Digital_Ping = 130
        , Removal = 581
        , [Description("ID and Config phase")] [TestIDShortForm("ID&CFG")] IdentificationAndConfiguration = Identification_And_Configuration_Phase
        , QI_Identification = 122
        , Active_Power_Transfer = 459
        , NP_RP0 = 264
        , ID_CONFIG_NEG = 541
        , BSID = 407
        , In_PowerTransfer = InPowerTransfer
        , Int_PowerTransfer_ID = 388
        , _Proprietary = Proprietary
        , InPower = 527
        , MPP_PTx = 526
        , _PropAlignmentNegotiationP = 629
        , Phase_PingPhaseIDCFG = 482
        , BEACON_PHASE = 341
        , PTX_CPX_POW = 452
        , GetConfiguration_Phase = 638
        , ModulationPhase = 570
        , [Description("Unknown")] [TestIDShortForm("Unknown")] unknown_phase = Unknown
        , [Description("Calibration phase")] [TestIDShortForm("Calib")] calibration = Calibration_Phase
        , OPERATING = 653
        , IllegalPacket = Illegal
        , PowerIdentification = 787
        , QINEG = 371
        , CE = 644
        , _3_2_REQUEST_POWER = 739
        , Negoitation = 641
        , notpowertransfer = 323
        , Type_E = 441
        , FC_PPm = 528
        , FreeAir = 607
        , One_One = 387
        , PowerTransferPt = 587
        , PostPT = POST_POWER_TRANSFER_PHASE
        , Ext_PT = 503
        , PTx_Ping = 302
        , Calibration1 = 822
        , PowerSavingClassification = 400
        , No_ReverseCommunication_Phase = 364
        , FODandTreTest = 594
        , IDphase = 290
        , power_removed = 709
        , DV_FW_LEGACY = 705
        , QIIdConfigPhase = 799
        , SSAPing = 197
        , Phase5_Re_Evaluation = 837
        , DETECTION_GROUP = 351
        , power_transfer_phase_tr = 627
        , IDNCON_SCAN_NORMAL = 238
        , P_PwrTrfr = 558
        , JustBeforeDetach = 571
        , VERSION_SELECTION = 621
        , NO_NEGOTIATION_PHASE = 800
        , ATTACH = 298
        , eNegotiation_or_Power_Transfer_Phase = 734
        , Digital_Ping_6_780_kHz = 580
        , Data_phase = Data_Phase
        , DENEGOTIATION = 409
        , QPP_Identification = 361
        , Phase_9 = 730
        , Power_Transfer_PT = PowerTransferPt
        , ePower_Transfer_reporting_1 = 444
        , Negotitation = 812
        , QI_CLOAK_DETECT_TEST = 143
        , Neg_PNegGuaranteedDelivered = 550
        , LOOKError = 419
        , Ping_128khz = 493
        , Incomplete = 780
        , PhaseType_Pin_Delay = 839
        , WPT_CPX_PHASE = 740
        , NEG_128kHz_phase = 195
        , PhaseType_PTA = 600
        , PowerTRansfer = 772
        , PS_trans = 71
        , Idle_Phase = Idle
        , PWE = 393
        , PhaseTestStep = 677
        , PT1 = Power_Transfer_Phase1
        , PTshutdown = 210
        , PhaseG = 320
        , QI_COMMUNICATIONS = 784
        , RPP = 305
        , ConfigurationUpdatePhase = 338
        , Phase_3_Power_Transfer = 315
        , Extended_Power_Transfer = 786
        , SSAPingResponse = 198
        , QI_TPT_NEG_PHASE_QUAL_INIT_PING = 686
        , MPP_Power_Transfer_360KHz = 160
        , PWR_XFER_PHASE = 728
        , Pinging = 825
        , ApplicationLayerForwardCommunication = 782
        , PowerTransfer_4 = PowerTransferPhaseType_4
        , Negoiation = 694
        , ContinuedPower = 414
        , _360KhzPingNCompatibility = 501
        , RECTIFIED_CALIBRATION_PHASE = 821
        , TYPE_POWER_DRIVE = 462
        , Adapt_Phase = 826
        , CAPABILITIES = 508
        , BSUT_data_IO_xfers = 410
        , [Description("MPP PT phase")] [TestIDShortForm("PT")] MPP_PowerTransferPhase = MPP_Power_transfer_phase
        , QI_PHASE_3 = 690
        , PowerMaintainingPhase = 609
        , ManualPing = 578
        , F357_NEGOTIATION = 804
        , CableIdentification_And_ConfigurationPhase = 275
        , PTx_Digest_Request = 775
        , POST_POWER_TRANSFER_PHASE = 421
        , MPP_Identification = 539
        , Power_Transfer_Phase_PTx = 700
        , PWRTRANSFERPHASE = 396
        , Operational_Phase = Phase_Operational
        , PWR_CHARGE = 743
        , Test_Part_1 = 335
        , Timing = 355
        , Removeal_of_Coil = 513
        , Track_SearchConnect = 693
        , PT_Power_Transfer_Phase = PowerTransferPt
        , Negpwr = 498
        , NegoAndCntrct = 463
        , Notifiation = 810
        , QIphase_PMR_SC = 708
        , IdentificationEnd = 662
        , _Power = Power
        , WP_Detach = 723
        , i360kHzNegotiation = 537
        , DCP = 722
        , TPT = 714
        , GND_Placement = 755
        , Inactive_Legacy_State_ = 481
        , tag_PowerTransfer = 519
        , CollectResult_Phase = 423
        , Type_A = 440
        , Illegal = 313
        , eMPP_QiPh_Power_Transfer = 596
        , PTx_Cfg = PTx_Configuration_Phase
        , QI_Restricted = 121
        , Power_Signal_Interrogation = 710
        , Negotiation_Test = 765
        , RemovePowerSignal = 415
        , ILDP = 433
        , WPT_PT_IEC_PHASE = 741
        , CPX_COMM_TX = 368
        , Disabled = 727
        , OnPowerDetection = 418
        , phCoil_Detach = 674
        , QI_PHASE_2 = 691
        , Configuration_360khz = 554
        , LoadRamp = 561
        , TESTER_INITIAL_DETACHING = 379
        , Discussion_Boxx = 480
        , Phase_2_Full_WPT = 314
        , PhaseIII = 808
        , Phase_PTX_NEG = 769
        , POL = 574
        , MPP_Restricted = 477
        , TXRXNegSpeedPhase = 311
        , iNegotiationPhase = 380
        , TPRDConfigPhase = 331
        , ELT = 713
        , Calibration_NoPowerTransfer = 604
        , Phase_EndofPowerTransfer = 458
        , F357_DETECTION = 803
        , Power_Signal = 475
        , plPingphase = 736
        , eIdenConfigPhase = 584
        , Fod_and_Termination_check = 605
        , TxNegotiatePower360 = 496
        , Communications_phase3 = 635
        , PowerTransferPhaseOutOfRegulationPhase = 317
        , ENUM_NP = NP
        , Unknown_Invalid_Phase8 = 637
        , FC_Idnp = 529
        , MultiPortPowerTransferPhase = 732
        , BSUT_Termination_state = 411
        , ExplicitPowerControl = 545
        , InitilizationAndPowerTrasferPhase = 449
        , [Description("Renegotiation phase")] [TestIDShortForm("ReNeg")] Renegotiation = Renegotiation_phase
        , REPinghPhase = 590
        , PTXPOWER = 454
        , Calibration_and_Power_Transfer = 832
        , Configuration_Phase_BPP = 654
        , PhaseG_1 = 319
        , FC_PTEs = 530
        , Step_11__Power_Transfer = 699
        , PHT_2_PWR_TRANSFER_PTx = 749
        , CONFIGURATION_PTX = 309
        , TEST = 559
        , Detection = 408
        , PTTransferPhase = 272
        , FWAMusgdet = 642
        , ID_Config_INDEX = 521
        , PhaseExitLoad = 509
        , iDetach = 538
        , ItemizedEndPower = 399
        , _07 = 416
        , PT_2_Contract = 760
        , [Description("Unknown")] [TestIDShortForm("Unknown")] PhaseTypeUnknown = Unknown
        , Test = TEST
        , SSp_V1_0 = 422
        , PreConfiguration = 447
        , MARG_PT = 624
        , PhaseType_DET = 602
        , Power_transfer_SRM = 467
        , Power_Transfer_Cycle = 549
        , FirstNeg = 777
        , GlobalSubPhase = 308
        , PTx_Configuration = PTx_Configuration_Phase
        , ILLEGAL_PTx_TO_PTx_XID1 = 432
        , Selection_Ping_Identification_Configuration_360kHz = 505
        , EndSession = 830
        , Select_Digital_Pings = 667
        , PT_PowerTransfer = PowerTransferPt
        , Active_Power_Transfer_Deactivated = 460
        , PTXCALIB = 456
        , PC = 514
        , restart_power_transfer = 617
        , _3 = Phase_3
        , DigitalPingResponse = 771
        , START_TP = 207
        , ReconfigureQIphase = 593
        , PHASE_DEADLINE = 403
        , MPP_PING_DETECTION_PE2_FOD = 613
        , PT_Extended_Power_Control_Phase = 752
        , PingPhase_128Khz = Ping_128khz
        , CalibrationPhase_Before = 616
        , PowerTranfer = 761
        , DIG_PING = 834
        , PCT = 228
        , IDENTIFIACTION = 817
        , QI_PHASE_CFG = 754
        , ANNEXD_PTx = 704
        , ActivePhase = 731
        , InPowerTransfer = 665
        , CommunicationsandControlAnalog = 426
        , Phase_4 = 139
        , ReceiverToShutdown = 792
        , Power_Delivery = 126
        , IloadGrant = 671
        , Communication5 = 300
        , QIPhase_5 = 632
        , IPP = 429
        , ProtocolHandlingPhase = 660
        , Communication_Established_Negotiation = 572
        , PT_RENEGOTIATION = 814
        , QiPhase_PT_Exchange = 437
        , Data = Data_Phase
        , High_Power_Transfer_Phase = 292
        , Cmd_Negotiation = 650
        , Begin_of_Phase = 310
        , OP_STATE_3 = 565
        , UnknwonPhase = 823
        , Idenfication_Config = 543
        , PowerTrasferPhase = 588
        , ConnRes_or_CarrNego = 647
        , ce_Termination = 436
        , SIGNAL = 770
        , [Description("ID and Config phase")] [TestIDShortForm("ID&CFG")] Identification_Configuration = Identification_And_Configuration_Phase
        , MPP360kHzPingPhase = 622
        , PRx_Auth_Cloak_Ping = 774
        , FaultDetection = 540
        , Config_Phase_Power_Profile_Messages_Exchange_3 = 745
        , CCMeasurement = 820
        , RPPTSocket = 750
        , PT_NEG = 359
        , plPowerphase = 735
        , PPP = 779
        , PTX_In_Use = 666
        , QI_TPT_POWERTRANS_PHASE_CALIBRATION_WPID = 687
        , Ntg = 794
        , RxLoadPhysics_PhaseB_PowerLevel = 569
        , Configuartion = 372
        , Resonance_Burst = 375
        , Equilibrium_Stage = 840
        , UNDEF = 488
        , ReDetection_360khz = 555
        , TERM = 434
        , i360kHzpowertransfer = 536
        , MPP_TT = 469
        , PTx_PowerSignalon_360kHz_Phase = 535
        , ComDetection_P3 = 258
        , PTx_Phase_PowerTransfer = PTx_Power_Transfer
        , ReConfiguration = 235
        , RESTRICTED_POWER_TRANSFER = 568
        , NegotPhase = 560
        , PT_HiPower = 358
        , ReceivePower = 278
        , XPT_XCE = 552
        , Two = 386
        , DPPD_ConfigurationPhase = 332
        , Negotiation2 = 625
        , Idle = 337
        , PHT_0_COMMUNICATION_PTx = 747
        , NegPhaseFBPkts = 321
        , QI_POWER_TRANSFER = QI_PHASE_PT
        , Guarded_phase = 634
        , [Description("MPP PT phase")] [TestIDShortForm("PT")] MPP_PT_Phase = MPP_Power_transfer_phase
        , PhaseType_RP = 601
        , Pre_Regulation_Phase = 757
        , STATE_TRANSITION_EVENT_BSUT_READY = 333
        , ART = 465
        , QIphase_Power_Transfer = 696
        , Power_Transfer_Phase1 = 575
        , POWER_TRANSFER_PHASE_3 = 395
        , PhysicalPing = 189
        , Data_Phase = 316
        , PT_SS = 717
        , CNT_RESP = 299
        , BX_SIGNAL_RESPONSES = 383
        , Conn_Check_Transaction = 648
        , LightLoad_Phase = 656
        , IdentnConfig = 279
        , Ping_360kHz = 490
        , MandatoryResponsesStage = 365
        , BSUT_Power_Signal = 117
        , TestProcessing = 678
        , OperationPhase = 345
        , Digital_Ping_MPP = 100
        , End_of_Activation_Phase = 376
        , POWER_TRANSFERING = 801
        , Data_TX = 367
        , In_Data = 329
        , NEG_NEGOTIATION = 542
        , PowerTransfer_P2 = 66
        , Remove_Power_Signal_002 = 548
        , SRQ_128_Switching_Cycle = 766
        , Reconfiguration = 819
        , PHASE_ENDCOND = 404
        , Negotiation_XTPS = 546
        , PTx_Negotiation_Phase = 534
        , CableDetect = 478
        , Out_Localization = 301
        , WPID = 322
        , TerminatePT_ILL_CMDTimeOut = 492
        , QI_RENDEZVOUS = 785
        , powerTransferEPTidentification = 706
        , PTx_Power_Transfer_Phase = PTx_Power_Transfer
        , Removal_of_Power = 413
        , [Description("Renegotiation phase")] [TestIDShortForm("ReNeg")] RenegotiationPhase = Renegotiation_phase
        , ReTurn = 445
        , Null_Power_Phase = 724
        , WndwAftrCNTY = 296
        , _360kHzPowerTranfer = 156
        , OP_STATE_2 = 566
        , VerificationImmediate = 688
        , Qi_Ping_Phase = 606
        , IDnConfigPhase = 592
        , QINGEXIT = 370
        , Contract_and_Foreign_Object_Detection = 573
        , Chk_Cloak = 148
        , ContinuePowerTransfer = 179
        , PTxConfiguration = PTx_Configuration_Phase
        , Demodulation = 406
        , PLA_PKT = 768
        , PT_Measurement = 763
        , PP = 733
        , VMC_MEAS = 751
        , PT_128kHz_phase = 196
        , NDS = 466
        , PTXIDENT = 455
        , POLLING_DETECT = 658
        , PPhase_128 = 485
        , PSPhase = 721
        , QI_TPT_NEG_PHASE_QUAL_INIT_NO = 684
        , Power_Control = 394
        , Configuration_Phase_EPP = 655
        , ExtendedPing = 764
        , _360KhzNegotiation = 504
        , QCTE_RX_TRANSPORT_BLOCK_CONFIGURATION_PHASE = 193
        , PropLevelCtrlPhase = 591
        , MPP_CHECKING_PHASE_PE1_HSPCP = 612
        , POWERING = 453
        , TerminationPhase = Termination
        , PHASE_D = 343
        , PTx_CC = 720
        , CONFIG_TO_NULL = 680
        , INEGOTIATION = 610
        , EloadModulation = 829
        , InitPeriodStart = 523
        , InitializationPhase = 630
        , PTx_Configuration_Phase = 303
        , NP_DligentDetach = 668
        , Pwr_Phase = Power
        , _360KhzPwrTransfer = 500
        , POWERTRANSMISSION = 164
        , MPP_ReceiverRemovePowerSignalRestart = 589
        , Phase_Operational = 472
        , PhasePr_Off = 511
        , EPP_restart_phase = 524
        , Pre_Power = 729
        , QIphase_Calibration = 697
        , SPECIFIC_COIL_VTG_MEAS = 378
        , QIphase_Configuration = 698
        , POWER_TRANSFER_0 = 360
        , Phase_StartofPowerTransfer = 457
        , CommDataCloak = 781
        , PT_Extended_Power_Negotiation_Phase = 753
        , User_Interaction = 357
        , PPhase_360 = 483
        , RelaxPhase = 297
        , CPX_II_BEGIN_SUB_PHASE = 347
        , MultiCommTransport = 77
        , LastPacket = 562
        , ConfigurationService = 651
        , Capabilty_Phase = 639
        , QiPowerTransfer = QI_PowerTransfer
        , MSG_PHASE = Phase
        , PT_PropPT = 802
        , Recognition = 646
        , PTX_ENTER_ATTACH = 398
        , CurrPhase = 701
        , kPower_Transfer = 816
        , SinglePing = 773
        , CommunicationsAndControlPhase = 288
        , PTx_to_PRx_Negotiation = 675
        , Packet_Hop_Phase = 442
        , ContractingPhase = 833
        , NE_Phase = 516
        , PT_TPR_CommunicationAt128kHz = 491
        , Tx_XCE_PR = 551
        , FixedPowerTransferPhase = 670
        , [Description("Renegotiation phase")] [TestIDShortForm("ReNeg")] Renegotiation_Phase = Renegotiation_phase
        , REQ_ACK = 620
        , Ph_6_Termination = 340
        , Tdeselect = 579
        , Read_fod = 836
        , ReAuthentication = 512
        , FOD_Detection = 615
        , Phase_4_Negotiation = 789
        , Power_Control_Phase = Power_Control
    }
}
