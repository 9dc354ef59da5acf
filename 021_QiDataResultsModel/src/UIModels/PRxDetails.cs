/*
 * Declares UI-side configuration models as classes of public fields whose constructors fill in
 * defaults; some pair a list of choices with a config field naming the picked entry.
 * PRxDetailsModel bundles ten of them: its parameterless constructor leaves all ten null, while
 * the specMode constructor builds each one and lets TptCoilConfiguration choose coil lists by
 * spec. Some constructors write shared state: TptCoilConfiguration's spec constructor sets
 * ElteNor.QIHelper.SelectedcoilTypeinFW, and MatedQConig sets
 * ElteNor.QIHelper.PingGenerationMechanism. So merely building one of these models changes those
 * globals. MatedQConig prefers runtime values from the data manager and falls back to built-in
 * numbers.
 */
using System;
using System.Collections.Generic;

namespace QiDataResultsModel.UIModels
{
    public class PRxDetailsModel
    {
        /// <summary>
        /// Each part stays null until the specMode constructor runs. Code using a model built with
        /// the parameterless constructor must create or assign parts before dereferencing them.
        /// </summary>
        public TptCoilConfiguration tptCoilConfiguration = null;
        public InverterConfiguration inverterConfiguration = null;
        public PfoOffsetConfig pfoOffsetConfiguration = null;
        public CloakConfig cloakConfig = null;
        public ConfigTuningClamp_DataModel configTuningClamp_DataModel = null;
        public CalibPointsConfig calibPointsConfig = null;
        public GainConfig gainConfig = null;        
        public SupportedPowerModesConfig supportedPowerModesConfig = null;
        public ModeXCAPConfig modeXCAPConfig = null;
        public dPLossOffsetConfig dPLossOffsetConfig = null;

        public PRxDetailsModel() { }

        /// <summary>
        /// specMode reaches only TptCoilConfiguration, and the other nine parts get fixed defaults
        /// whatever the spec. Building this model also overwrites QIHelper.SelectedcoilTypeinFW
        /// through that constructor whenever specMode is MPP, BPP, EPP, MPP15 or MPP25.
        /// </summary>
        public PRxDetailsModel(String specMode)
        {
            tptCoilConfiguration = new TptCoilConfiguration(specMode);
            inverterConfiguration = new InverterConfiguration();
            pfoOffsetConfiguration = new PfoOffsetConfig();
            cloakConfig = new CloakConfig();
            configTuningClamp_DataModel = new ConfigTuningClamp_DataModel();
            calibPointsConfig = new CalibPointsConfig();
            gainConfig = new GainConfig();
            supportedPowerModesConfig = new SupportedPowerModesConfig();
            modeXCAPConfig = new ModeXCAPConfig();
            dPLossOffsetConfig = new dPLossOffsetConfig();
        }
    }

    public class PRxDetails
    {
        /// <summary>
        /// powerProfile and suppliedPower list the offered choices, while configpowerProfile and
        /// configsuppliedPower hold the current pick. Both picks start at the first entry of their
        /// list: BPP and 5.
        /// </summary>
        public List<String> powerProfile;
        public List<int> suppliedPower;
        public String configpowerProfile;
        public int configsuppliedPower;
        public PRxDetails()
        {
            powerProfile = new List<String>() { "BPP", "MPP" };
            suppliedPower = new List<int>() { 5, 8, 12, 15 };
            configpowerProfile = "BPP";
            configsuppliedPower = 5;
        }
    }

    public class TptCoilConfiguration
    {

        /// <summary>
        /// coilType, FskDepth, FskCycles and coilDemodConfig list choices, and each config-prefixed
        /// string holds the selected entry. In every branch below, the selected default is a member
        /// of its list.
        /// </summary>
        public List<String> coilType;
        public bool EnableCoilDetection;
        public int HalfBridgeVoltage;
        public int FullBridgeVoltage;
        public String configcoilType;
        public List<String> FskDepth;
        public List<String> FskCycles;
        public String configFskDepth;
        public String configFskCycles;
        public double FskCyclesOffset;
        public double FskCyclesSum;
        public List<String> coilDemodConfig;
        public String configcoilDemodConfig;
        public double openLoopFrequency;
        public double openLoopDutyCycle;
        public String pIdSettings;

        /// <summary>
        /// A call with no arguments binds to this overload, because C# prefers it over the one
        /// whose parameter defaults to "MPP". It gives the same field values as the MPP branch but
        /// leaves QIHelper.SelectedcoilTypeinFW untouched.
        /// </summary>
        public TptCoilConfiguration()
        {
            coilType = new List<String>() { "TPT_MPP1" };
            HalfBridgeVoltage = 19;
            FullBridgeVoltage = 19;
            EnableCoilDetection = false;
            configcoilType = "TPT_MPP1";
            FskDepth = new List<String>() { "0", "1", "2", "3" };
            FskCycles = new List<String>() { "64 kHz", "128 kHz", "256 kHz", "512 kHz" };
            configFskDepth = "0";
            // The selected cycle text keeps its unit, so it reads "64 kHz", exactly the first
            // FskCycles entry.
            configFskCycles = "64 kHz";
            FskCyclesOffset = 0.0;
            FskCyclesSum = 0.0;
            coilDemodConfig = new List<String>() { "Current", "Voltage", "Phase", "Auto" };
            configcoilDemodConfig = "Current";
            openLoopFrequency = 0.0;
            openLoopDutyCycle = 0.0;
            pIdSettings = "";
        }
        /// <summary>
        /// Branches on an exact, case-sensitive string match. Any other value, such as null or
        /// "mpp", matches no branch, leaving the lists null, numbers 0, booleans false, strings
        /// null and the global coil type unchanged.
        /// </summary>
        public TptCoilConfiguration(String specification = "MPP")
        {
            if (specification == "MPP")
            {
                coilType = new List<String>() { "TPT_MPP1" };
                HalfBridgeVoltage = 19;
                FullBridgeVoltage = 19;
                EnableCoilDetection = false;
                configcoilType = "TPT_MPP1";
                // Writes the selection into a shared static, so the most recently built instance's
                // spec decides what QIHelper holds afterwards.
                ElteNor.QIHelper.SelectedcoilTypeinFW = AppFrameWork.CoilType.TPT_MPP1;
                FskDepth = new List<String>() { "0", "1", "2", "3" };
                FskCycles = new List<String>() { "64 kHz", "128 kHz", "256 kHz", "512 kHz" };
                configFskDepth = "0";
                configFskCycles = "64 kHz";
                FskCyclesOffset = 0.0;
                FskCyclesSum = 0.0;
                coilDemodConfig = new List<String>() { "Current", "Voltage", "Phase", "Auto" };
                configcoilDemodConfig = "Current";
                openLoopFrequency = 0.0;
                openLoopDutyCycle = 0.0;
                pIdSettings = "";
            }
            else if (specification == "BPP" || specification == "EPP")
            {
                coilType = new List<String>() { "TPT_2" };
                // EPP ends up with two coil choices (TPT_2, then TPT_MP1), while BPP keeps only
                // TPT_2. Both start with TPT_2 selected.
                if (specification == "EPP") coilType.Add("TPT_MP1");
                HalfBridgeVoltage = 19;
                FullBridgeVoltage = 19;
                EnableCoilDetection = false;
                configcoilType = "TPT_2";
                ElteNor.QIHelper.SelectedcoilTypeinFW = AppFrameWork.CoilType.TPT_2;
                FskDepth = new List<String>() { "0", "1", "2", "3" };
                FskCycles = new List<String>() { "64 kHz", "128 kHz", "256 kHz", "512 kHz" };
                configFskDepth = "0";
                configFskCycles = "64 kHz";
                FskCyclesOffset = 0.0;
                FskCyclesSum = 0.0;
                coilDemodConfig = new List<String>() { "Current", "Voltage", "Phase", "Auto" };
                configcoilDemodConfig = "Current";
                openLoopFrequency = 0.0;
                openLoopDutyCycle = 0.0;
                pIdSettings = "";
            }
            else if (specification == "MPP15" || specification == "MPP25")
            {
                // These list strings use '#', while the global is set from the enum member
                // TPT_MPP4. The selected default is the second entry, not the first.
                coilType = new List<String>() { "TPT#MPP1", "TPT#MPP4", "TPT#MPP4 - Configuration B"};
                HalfBridgeVoltage = 19;
                FullBridgeVoltage = 19;
                EnableCoilDetection = false;
                configcoilType = "TPT#MPP4";
                ElteNor.QIHelper.SelectedcoilTypeinFW = AppFrameWork.CoilType.TPT_MPP4;
                FskDepth = new List<String>() { "0", "1", "2", "3" };
                FskCycles = new List<String>() { "64 kHz", "128 kHz", "256 kHz", "512 kHz" };
                configFskDepth = "0";
                configFskCycles = "64 kHz";
                FskCyclesOffset = 0.0;
                FskCyclesSum = 0.0;
                coilDemodConfig = new List<String>() { "Current", "Voltage", "Phase", "Auto" };
                configcoilDemodConfig = "Current";
                openLoopFrequency = 0.0;
                openLoopDutyCycle = 0.0;
                pIdSettings = "";
            }
        }
    }

    public class InverterConfiguration
    {
        public double minFreq;
        public double maxFreq;
        public double minPhase;
        public double maxPhase;
        /// <summary>
        /// frequency and capacitance are strings, both "128", so a caller needs to parse them
        /// before doing arithmetic.
        /// </summary>
        public String frequency;
        public double pingPhaseDeg;
        public bool hbFbSwitch;
        public bool enablePingFullBridge;
        public bool enableHighCoupling;
        public double phase;
        public double ppsVolt;
        public bool ppsVoltCheck;
        public String pwmModeConfig;
        public double dutyCycle;
        public double phaseShift;
        public bool phaseIncrement;
        public bool phaseDecrement;
        public bool qFactor;
        public String capacitance;
        public int deadDelay;
        public String pingType;


        /// <summary>
        /// Frequency and phase limits, duty cycle and phase shift all start at 0.0, and ppsVolt is
        /// the only non-zero double at 5.0. Every boolean starts false, pwmModeConfig reads "Full
        /// Mode" and pingType reads "Low".
        /// </summary>
        public InverterConfiguration()
        {
            minFreq = 0.0;
            maxFreq = 0.0;
            minPhase = 0.0;
            maxPhase = 0.0;
            phase = 0.0;
            ppsVolt = 5.0;
            frequency = "128";
            pingPhaseDeg = 0.0;
            hbFbSwitch = false;
            enablePingFullBridge = false;
            enableHighCoupling = false;
            pwmModeConfig = "Full Mode";
            dutyCycle = 0.0;
            phaseShift = 0.0;
            phaseIncrement = false;
            phaseDecrement = false;
            qFactor = false;
            capacitance = "128";
            deadDelay = 0;
            ppsVoltCheck = false;
            pingType = "Low";
        }

    }

    public class PfoOffsetConfig
    {

        public int pfoBelowTenWatt;
        public int pfoAboveTenWatt;
        public AppFrameWork.Control control;

        /// <summary>
        /// The two ranges get different defaults: 0 below ten watts and 10 above. control starts as
        /// NOCHANGE.
        /// </summary>
        public PfoOffsetConfig()
        {
            pfoBelowTenWatt = 0;
            pfoAboveTenWatt = 10;
            control = AppFrameWork.Control.NOCHANGE;
        }
    }

    public class dPLossOffsetConfig
    {
        public int offsetValue;
        public AppFrameWork.Control control;

        /// <summary>
        /// offsetValue starts at 770 and, as in PfoOffsetConfig, control starts as NOCHANGE.
        /// </summary>
        public dPLossOffsetConfig()
        {
            offsetValue = 770;
            control = AppFrameWork.Control.NOCHANGE;
        }
    }

    /// <summary>
    /// Eight independent flags, all false at first; nothing here limits how many may be set
    /// together.
    /// </summary>
    public class DMA3ChannelConfig
    {
        public bool vctx;
        public bool phase;
        public bool magnitude;
        public bool realI;
        public bool realQ;
        public bool ISlope;
        public bool voltage;
        public bool current;

        public DMA3ChannelConfig()
        {
            vctx = false;
            phase = false;
            magnitude = false;
            realI = false;
            realQ = false;
            ISlope = false;
            voltage = false;
            current = false;
        }
    }

    public class CloakConfig
    {
        public bool enableCloak;

        public CloakConfig()
        {
            enableCloak = false;
        }
    }

    public class CalibPointsConfig
    {
        public int calibPoints;
        public int calibPointsTimeOut;
        /// <summary>
        /// calibPoints starts at 100 and calibPointsTimeOut at 4. Both are plain ints with no range
        /// checks, so zero or negative values pass through as given.
        /// </summary>
        public CalibPointsConfig()
        {
            calibPoints = 100;
            calibPointsTimeOut = 4;
        }
    }

    public class SupportedPowerModesConfig
    {
        public bool cpm;
        public bool nm;
        public bool lpm;
        public bool hpm;
        public bool aux;

        /// <summary>
        /// One flag per mode, and every flag starts false.
        /// </summary>
        public SupportedPowerModesConfig()
        {
            cpm = false;
            nm = false;
            lpm = false;
            hpm = false;
            aux = false;
        }
    }

    public class ModeXCAPConfig
    {
        public bool voltageRef;

        public double cpmRef0;
        public double cpmRef1;
        public int continuousPowerMode;

        public double llmRef0;
        public double llmRef1;
        public int lightPowerMode;

        public double npmRef0;
        public double npmRef1;
        public int nominalPowerMode;

        public double hpmRef0;
        public double hpmRef1;
        public int highPowerMode;

        /// <summary>
        /// Each mode has two reference doubles and an int. The cpm group starts at zero, while the
        /// others get non-zero defaults: llm 6.5/12.5 with lightPowerMode 5, npm 11.5/20 with 20,
        /// hpm 15/20 with 25. voltageRef starts false.
        /// </summary>
        public ModeXCAPConfig()
        {
            voltageRef = false;

            cpmRef0 = 0.0;
            cpmRef1 = 0.0;
            continuousPowerMode = 0;

            llmRef0 = 6.5;
            llmRef1 = 12.5;
            lightPowerMode = 5;

            npmRef0 = 11.5;
            npmRef1 = 20;
            nominalPowerMode = 20;

            hpmRef0 = 15;
            hpmRef1 = 20;
            highPowerMode = 25;
        }
    }

    public class ExerFwAPIWrite
    {
        /// <summary>
        /// The field initializers do all the setup: apiRawData starts empty, the response reads
        /// "Success" with tooltip "No Error", CurrIndex is 0 and IsSend is false. The empty
        /// constructor adds nothing.
        /// </summary>
        public List<String> apiRawData = new List<string>();
        public bool hexFlag = false;
        public String fwResponse = "Success";
        public String fwResTooltip = "No Error";
        public int CurrIndex = 0;
        public bool IsSend = false;
        public ExerFwAPIWrite() { }
    }

    public class SyntheticFileFeature
    {
        /// <summary>
        /// Each String field shows a choice as "0 : " plus an enum description, and its _BE twin
        /// holds the enum value itself. The initializers and the constructor start both on the same
        /// member, so changing one default means changing its twin too.
        /// </summary>
        public String channelType;
        public AppFrameWork.TestMode channelType_BE = AppFrameWork.TestMode.QI_CHMODE_NORMAL;
        public String syntheticFileSource;
        public AppFrameWork.FileSource syntheticFileSource_BE = AppFrameWork.FileSource.LOCAL_LOOP;
        public bool enableVctx;
        /// <summary>
        /// The constructor never assigns fskCycle, so it stays null.
        /// </summary>
        public String fskCycle;
        public String syntheticFileTestType;
        public AppFrameWork.TestType syntheticFileTestType_BE = AppFrameWork.TestType.CONFIG;
        public String testType;
        public AppFrameWork.TestCycle testType_BE = AppFrameWork.TestCycle.QI_TEST_CCC;
        public String syntheticPathUrl;

        

        public SyntheticFileFeature()
        {
            channelType = "0 : " + AppFrameWork.EnumHelper.GetEnumDescription(AppFrameWork.TestMode.QI_CHMODE_NORMAL, true);
            syntheticFileSource = "0 : " + AppFrameWork.EnumHelper.GetEnumDescription(AppFrameWork.FileSource.LOCAL_LOOP, true);
            enableVctx = true;
            syntheticFileTestType = "0 : " + AppFrameWork.EnumHelper.GetEnumDescription(AppFrameWork.TestType.CONFIG, true);
            testType = "0 : " + AppFrameWork.EnumHelper.GetEnumDescription(AppFrameWork.TestCycle.QI_TEST_CCC, true);
            syntheticPathUrl = string.Empty;
        }


       
    }

    public class MatedQConig
    {
        public String pingGeneration;
        public double aoConif;
        public double a1Conif;
        public double a2Conif;
        public double frequency;
        public double qConfig;
        public double qOpenAir;

        /// <summary>
        /// Each coefficient is looked up by its MatedQData_TPT25W key and otherwise takes the
        /// literal beside it. Instances built before and after RTDataManager's MatedQConfig_TPT25W
        /// is filled can therefore hold different values.
        /// </summary>
        public MatedQConig()
        {
            pingGeneration = AppFrameWork.EnumHelper.GetEnumDescription(AppFrameWork.CustomModePingType.PHASE_SHIFT, true);
            aoConif = GetMatedQValue(AppFrameWork.MatedQData_TPT25W.AO_BASELINE, 2.659453691);
            a1Conif = GetMatedQValue(AppFrameWork.MatedQData_TPT25W.A1_BASELINE, -1.64685279);
            a2Conif = GetMatedQValue(AppFrameWork.MatedQData_TPT25W.A2_BASELINE, 0.0349165);
            frequency = GetMatedQValue(AppFrameWork.MatedQData_TPT25W.FREQUENCY, 187.7675);
            qConfig = GetMatedQValue(AppFrameWork.MatedQData_TPT25W.Q_CONFIG, 25.05891);
            qOpenAir = GetMatedQValue(AppFrameWork.MatedQData_TPT25W.TPT_MatedQ_OpenAir, 32.825);

            // Overwrites the shared QIHelper.PingGenerationMechanism with the same description as
            // pingGeneration, replacing any earlier value on every construction.
            ElteNor.QIHelper.PingGenerationMechanism = AppFrameWork.EnumHelper.GetEnumDescription(AppFrameWork.CustomModePingType.PHASE_SHIFT, true);
        }

        /// <summary>
        /// Returns the stored value only when the manager and its dictionary exist, the key is
        /// present and the value is non-zero; otherwise it returns defaultValue. For example, a
        /// missing FREQUENCY key gives 187.7675, and a stored 0 gives 187.7675 too.
        /// </summary>
        private double GetMatedQValue(AppFrameWork.MatedQData_TPT25W key, double defaultValue)
        {
            double value = 0;
            // The ?. operators turn a missing manager or dictionary into null, and null == true is
            // false. So the call falls back to the default instead of throwing.
            return (AppFrameWork.FWAppObj.FWHost.RTDataManager?.MatedQConfig_TPT25W?.TryGetValue(key, out value) == true) && value != 0
                ? value
                : defaultValue;
        }

    }

    public class GainConfig
    {
        public bool gainLinearization;

        public GainConfig()
        {
            gainLinearization = false;
        }
    }

    public class PowerModeType
    {
        public int vmaxVoltage;
        public int vMinVoltage;
        public int timerValue;

        public string modeType { get; set; }

        /// <summary>
        /// Only timerValue (4) and modeType, the description text of ModeType.NORMAL, get defaults;
        /// vmaxVoltage and vMinVoltage stay 0.
        /// </summary>
        public PowerModeType() 
        { 
            timerValue = 4;
            modeType = AppFrameWork.EnumHelper.GetEnumDescription(AppFrameWork.ModeType.NORMAL, true);
        }
    }

    public class CtxIndex
    {
        public string setMaxCtxIndex { get; set; }

        public CtxIndex() 
        {
            setMaxCtxIndex = AppFrameWork.EnumHelper.GetEnumDescription(AppFrameWork.MaxCtsIndex.DISABLE, true);
        }
    }

    /// <summary>
    /// There is no constructor, so both ints start at the language default of 0.
    /// </summary>
    public class VinverterValue
    {
        public int vInverterReduce;
        public int vInverterincrease;
    }

    public class OCPMaximumlimit
    {
        public int positivePeak;
        public int negativePeak;
        public int raiseCycle;
        public int fallCycle;

        /// <summary>
        /// The positive and negative peaks both start at 4900, with raiseCycle 3 and fallCycle 7.
        /// </summary>
        public OCPMaximumlimit() 
        {
            positivePeak = 4900;
            negativePeak = 4900;
            raiseCycle = 3;
            fallCycle = 7;
        }
    }

    public class LoadPowerConfig
    {
        public int negoLoadPower;

        public int potentialLoadPower;

        public LoadPowerConfig()
        {
            // Both load power values start at 25.
            negoLoadPower = 25;
            potentialLoadPower = 25;
        }
    }

    public class PowerFlow
    {
        public string powerFlow { get; set; }

        public PowerFlow()
        {
            // Stores the description text of PowerFlowAPI.NORMAL, not the enum value, so
            // comparisons need the same GetEnumDescription output.
            powerFlow = AppFrameWork.EnumHelper.GetEnumDescription(AppFrameWork.PowerFlowAPI.NORMAL, true);
        }
    }

    public class InverterVoltageConfig
    {
        public int inverterVoltage;

        public int holdTime;

        private InverterVoltageConfig()
        {
            inverterVoltage = 0;
            holdTime = 0;
        }
    }

    /// <summary>
    /// This class and the request models after it, through InverterMaxVoltageRequest, set every
    /// field to 0, 0.0, false or an empty string. So strings start as "" rather than null.
    /// </summary>
    public class PingTypeSelection 
    {
        public int pingTypeSelection { get; set; }
        public int kHzConfig { get; set; }
        public int phaseShiftConfig { get; set; }

        public PingTypeSelection()
        {
            pingTypeSelection = 0;
            kHzConfig = 0;
            phaseShiftConfig = 0;
        }
    }

    public class AssopenLoopConfig
    {
        public int openLoop { get; set; }
        public int timeInterval { get; set; }

        public AssopenLoopConfig()
        {
            openLoop = 0;
            timeInterval = 0;
        }
    }

    public class PPSSetVoltage
    {
        public int ppsVoltageConfig { get; set; }
        public int ppsVoltage{ get; set; }

        public PPSSetVoltage()
        {
            ppsVoltageConfig = 0;
            ppsVoltage = 0;
        }
    }

    public class LoopImpedenceconfig
    {
        public int loopImpedence { get; set; }

        public LoopImpedenceconfig()
        {
            loopImpedence = 0;
        }
    }

    public class SyncRectifierConfig
    {
        public int syncRectifier { get; set; }

        public SyncRectifierConfig()
        {
            syncRectifier = 0;
        }
    }

    public class CrxSelectionConfig
    {
        public int crxConfig { get; set; }
        public int tuningmode { get; set; }

        public CrxSelectionConfig()
        {
            crxConfig = 0;
            tuningmode = 0;
        }
    }

    public class AssertionMeasure_TPR
    {
        public int configAssertion { get; set; }

        public AssertionMeasure_TPR()
        {
            configAssertion = 0;
        }
    }

    public class AnalogPingTimingConfig
    {
        public int tStartup { get; set; }
        public int tDischarge1 { get; set; }
        public int tBias { get; set; }
        public int tDischarge2 { get; set; }
        public int tPing { get; set; }
        public int tResponse { get; set; }

        public AnalogPingTimingConfig()
        {
            tStartup = 0;
            tDischarge1 = 0;
            tBias = 0;
            tDischarge2 = 0;
            tPing = 0;
            tResponse = 0;
        }
    }

    public class OpenloopConfig
    {
        public int enDisable { get; set; }
        public int modeConfig { get; set; }
        public int powerFlow { get; set; }
        public int dataCapture { get; set; }
        public int tWindow { get; set; }
        public int tOffset { get; set; }
        public int loopPwrData { get; set; }


        public OpenloopConfig()
        {
            enDisable = 0;
            modeConfig = 0;
            powerFlow = 0;
            dataCapture = 0;
            tWindow = 0;
            tOffset = 0;
            loopPwrData = 0;
        }
    }

    public class FrequencyPhaseDuty
    {
        public int freqPhaseDutyMode {  get; set; }
        public double modeConfigVale { get; set; }
        public FrequencyPhaseDuty()
        {
            freqPhaseDutyMode = 0;
            modeConfigVale = 0.0;
        }
    }

    public class StepControlConfig
    {
        public int stepCtrlValue { get; set; }
        public StepControlConfig()
        {
            stepCtrlValue = 0;
        }
    }

    public class SelectCoilType
    {
        public int coilType { get; set; }
        public SelectCoilType()
        {
            coilType = 0;
        }
    }

    public class MPLA2APIEnabled
    {
        public bool isMPLAShow { get; set; }

        public MPLA2APIEnabled()
        {
            isMPLAShow = false;
        }
    }

    /// <summary>
    /// The member names match PPSSetVoltage, but ppsVoltageConfig is a String here rather than an
    /// int, so values moved between the two need conversion.
    /// </summary>
    public class PPSVoltageConfig
    {
        public String ppsVoltageConfig { get; set; }
        public int ppsVoltage { get; set; }

        public PPSVoltageConfig()
        {
            ppsVoltageConfig = "";
            ppsVoltage = 0;
        }
    }

    public class FreqModeConfig
    {
        public String ping { get; set; }
        public String frequency { get; set; }
        public String pwmMode { get; set; }
        public int deadDelay { get; set; }
        public String pingType { get; set; }
        /// <summary>
        /// Unlike InverterConfiguration, frequency and dutyCycle are strings here, so copying
        /// between the two models needs parsing or formatting.
        /// </summary>
        public String dutyCycle { get; set; }

        public FreqModeConfig()
        {
            ping = "";
            frequency = "";
            pwmMode = "";
            deadDelay = 0;
            pingType = "";
            dutyCycle = "";
        }
    }

    public class PhaseShiftConfig
    {
        public String frequency { get; set; }
        public int phaseShift { get; set; }
        public String voltageConfig { get; set; }

        public PhaseShiftConfig()
        {
            frequency = "";
            phaseShift = 0;
            voltageConfig = "";
        }
    }

    public class TuningConfig
    {
        public String ctxConfig { get; set; }
        public String ctxValueConfig { get; set; }
        public String ctxChange { get; set; }

        public TuningConfig()
        {
            ctxConfig = "";
            ctxValueConfig = "";
            ctxChange = "";
        }
    }

    public class PingEnableDisable
    {
        public String pingEnableDisable { get; set; }
        public PingEnableDisable()
        {
            pingEnableDisable = "";
        }
    }

    public class CloakPingLevelRequest
    {
        public int cloakPingVoltage { get; set; }
        public CloakPingLevelRequest()
        {
            cloakPingVoltage = 0;
        }
    }

    public class InverterMaxVoltageRequest
    {
        public int inverterMaxVoltage { get; set; }
        public InverterMaxVoltageRequest()
        {
            inverterMaxVoltage = 0;
        }
    }
    
    public class ADCassertionRegister
    {
        public string enableAssertion { get; set; }
        public string noOfbytes { get; set; }
        public int receivedPowerConfig { get; set; }

        /// <summary>
        /// Two settings start as enum description text (Disable_trigger, SINGLE_BYTE_DATA), and
        /// receivedPowerConfig starts as the number 250.
        /// </summary>
        public ADCassertionRegister()
        {
            enableAssertion = AppFrameWork.EnumHelper.GetEnumDescription(AppFrameWork.TriggerType.Disable_trigger, true);
            noOfbytes = AppFrameWork.EnumHelper.GetEnumDescription(AppFrameWork.ADC_asset_byte_data.SINGLE_BYTE_DATA, true);
            receivedPowerConfig = 250;
        }
    }

    public class TunningCapData
    {
        public string highLow { get; set; }

        public TunningCapData()
        {
            // Holds the description of TuningCaps_calib.High as text, not the enum.
            highLow = AppFrameWork.EnumHelper.GetEnumDescription(AppFrameWork.TuningCaps_calib.High, true);
        }
    }
}
