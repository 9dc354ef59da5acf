/*
 * Holds configuration data for test sessions, with the default each setting starts with.
 * MPPConfiguration takes fixed defaults. QIConfiguration's constructor reads AppMode and
 * Is25WSupported from FWAppObj.FWHost, so the host must already be set up before a QIConfiguration
 * is built or Valmedex_Default_Initilization runs. That method builds the per-mode dictionary of
 * Notals entries that QIConfiguration keeps in valmedex. Each Notals turns its enum inputs into
 * description strings when constructed, and refills missing profile descriptions after
 * data-contract deserialization. OptimumDataFromjson carries a per-coil-type value map together
 * with a tolerance.
 */
using CalibLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using static AppFrameWork.StaticHelpers;

namespace AppFrameWork
{
    /// <summary>
    /// Plain field container whose defaults come only from its constructor; unlike QIConfiguration,
    /// nothing here depends on the host mode.
    /// </summary>
    public class MPPConfiguration
    {
        public string TransmitterType;
        public int PotentialPower;
        public bool ValidationMode;
        public string PRMCCode;
        public string BdiValue;
        public DutProfile DutProfile;
        public string RpMode;
        public int guaranteedPower;
        public int maximumPower;
        public bool isGuaranteedPowerEnabled;
        public bool isMaximumPowerEnabled;
        public List<string> supportedProps;
        public List<string> supportedSRQProps;
        public List<string> supportedADCProps;
        public string manufacturer;
        public string modelNumber;
        public string serialNumber;
        public string testLab;
        public string testlablocation;
        public string testlabmanager;
        public string testEngineer;
        public string email;
        public string phonenumber;
        public string remarksComments;
        public bool support25W;
        public string qiID;
        public bool isMultiTx;
        public string noOfCoils;
        public bool ssCheckForTestcases;
        public string productName;
        public bool disablePopup;
        public int mppFodOffset;

        public MPPConfiguration()
        {
            TransmitterType = "A5";
            PotentialPower = 5;
            ValidationMode = true;
            PRMCCode = "005A";
            BdiValue = "30313235";
            DutProfile = DutProfile.MPP;
            RpMode = "Mode 0";
            guaranteedPower = 5;
            maximumPower = 5;
            isGuaranteedPowerEnabled = false;
            isMaximumPowerEnabled = false;
            supportedProps = new List<string>();
            supportedSRQProps = new List<string>();
            supportedADCProps = new List<string>();
            manufacturer = "";
            modelNumber = "";
            serialNumber = "";
            testLab = "";
            testEngineer = "";
            remarksComments = "";
            support25W = false;
            qiID = "";
            isMultiTx = false;
            // The coil count is kept as text, starting at "1", not as a number.
            noOfCoils = "1";
            testlabmanager = "";
            testlablocation = "";
            email = "";
            phonenumber = "";
            ssCheckForTestcases = false;
            productName = "";
            disablePopup = false;
            mppFodOffset= 0;
        }
    }

    /// <summary>
    /// All fields are public and mutable. The constructor gives every collection field a new empty
    /// instance and valmedex a filled dictionary, so readers can add to them without null checks.
    /// </summary>
    public class QIConfiguration
    {
        public string TransmitterType;
        public double PotentialPower;
        public bool ValidationMode;
        public string PRMCCode;
        public string ptmcCode;
        public string BdiValue;
        public DutProfile DutProfile;
        public int mppFodOffset;
        public string projectName;

        public int repCount;
        public string RpMode;
        public int guaranteedPower;
        public int maximumPower;
        public bool isGuaranteedPowerEnabled;
        public bool isMaximumPowerEnabled;
        public List<string> supportedProps;
        public List<string> supportedSRQProps;
        public List<string> supportedADCProps;
        public List<string> unpopulatedSlotNumbers;
        public List<string> powerModeSupport;
        public string manufacturer;
        public string modelNumber;
        public string serialNumber;
        public string testLab;
        public string testlablocation;
        public string testlabmanager;
        public string testEngineer;
        public string email;
        public string phonenumber;
        public string remarksComments;
        public bool support25W;
        public string qiID;
        public bool isMultiTx;
        public string noOfCoils;
        public bool ssCheckForTestcases;
        public string productName;
        public bool enablePopup;
        public bool debugMode;
        public bool simpleMode;
        public bool enableInternalMeasurements;
        /// <summary>
        /// These sets ignore duplicate strings, unlike the List fields above.
        /// </summary>
        public HashSet<string> cloaking;
        public HashSet<string> eds;
        public string restrictFullMode;
        public bool supportATNCloaking;
        public bool supportDataStreams;
        public bool ambientTempCheck;
        public int mplaOffset;
        public bool tptEnableDUTLoad;
        public bool isNfcSupport;
        public bool isGrqXcapSupport;

        public bool IsEPPSupported;
        public bool IsPRxSuppprtMPP;
        public double referenceResonance;
        public double referenceQuality;

        public bool pTxSupportUniqueIdentifier;
        public bool pTxSupportAppIdentifier;


        public List <string> GetRequestPTxParameterSupport;

        /// <summary>
        /// Keyed by ValmedexNumber, so each number appears at most once; the constructor fills it
        /// for the current host mode.
        /// </summary>
        public Dictionary<ValmedexNumber, Notals> valmedex;

        public bool is16bitRPForced;

        public double kiActualP1;
        public double kiActualP2;

        public HashSet<string> cloakingReason;

        public List<string> supportProprietary;

        public bool ptxInitCloakExit;

        public int maxPower_MPTPT;
        public double Kest_P1_MPTPT;
        public double Kest_P2_MPTPT;
        public double Kest_P3_MPTPT;
        public int prxCloakRetry;

        public string isCloaking;

        public bool prxPLAP_support_MPTPT;
        public bool prxID_support_MPTPT;
        public bool prxChargeStatus_support_MPTPT;
        public bool prxEDS_support_MPTPT;

        public bool generic;
        public bool thermallyConstrained;
        public bool insufficientPower;
 
        public bool coexMitigation;
        public bool endOfCharge;
        public bool pRx_authSupport;
        public bool mppTransition;
        public string pRx_detectPing;
        public int prxCloakWaitTime;
        public bool isEDSPopUpReq;
        public bool isPrxSupportHighPower;
        public bool isPrxSupportGainLinearization;

        public string manufacturingCode;

        public bool isNegSup;
        public bool isOutOfBand;
        public bool isSimulIncomingAndOutgng;
        public bool isPCHSupported;
        public bool xIDdatapacketSupport;
        public int batteryCharge;
        public bool isWpidSupport;

		/// <summary>
		/// Ptx Configuration
		/// </summary>
        public QIConfiguration()
        {
            TransmitterType = "";
            UpdatePotentialpower();
            ValidationMode = true;
            PRMCCode = "0x010E";
            ptmcCode = "0x010E";
            BdiValue = "30313235";
            // C3_TPR starts with the MPP15 profile and a guaranteed power of 5; any other mode
            // starts with EPP5 and 15.
            DutProfile = FWAppObj.FWHost.AppMode == AppModule.C3_TPR? DutProfile.MPP15:DutProfile.EPP5;
            RpMode = "Mode 0";
            guaranteedPower = FWAppObj.FWHost.AppMode == AppModule.C3_TPR ? 5:15;
            // Unlike guaranteedPower, the maximum power default is 15 in every mode.
            maximumPower = 15;
            maxPower_MPTPT = 15;
            Kest_P1_MPTPT = 0.0;
            Kest_P2_MPTPT = 0.0;
            Kest_P3_MPTPT = 0.0;
            prxCloakRetry = 1;
            isCloaking = "No";

            isGuaranteedPowerEnabled = false;
            isMaximumPowerEnabled = false;
            supportedProps = new List<string>();
            supportedSRQProps = new List<string>();
            supportedADCProps = new List<string>();
            unpopulatedSlotNumbers = new List<string>();
            powerModeSupport = new List<string>();
            manufacturer = "";
            modelNumber = "";
            serialNumber = "";
            testLab = "";
            testEngineer = "";
            remarksComments = "";
            support25W = false;
            qiID = "";
            isMultiTx = false;
            noOfCoils = "1";
            testlabmanager = "";
            testlablocation = "";
            email = "";
            phonenumber = "";
            ssCheckForTestcases = true;
            productName = "";
            enablePopup = true;
            debugMode = false;
            mppFodOffset = 0;
            simpleMode = false;
            enableInternalMeasurements = true;
            restrictFullMode = "With Interruption";
            supportATNCloaking = true;
            supportDataStreams = false;
            projectName = "";
            repCount = 0;
            mplaOffset = 0;
            ambientTempCheck = true;
            tptEnableDUTLoad = false;

            prxPLAP_support_MPTPT = false;
            prxID_support_MPTPT = false;
            prxChargeStatus_support_MPTPT = false;
            prxEDS_support_MPTPT = false;

            supportProprietary = new List<string>();


            generic = false;
            thermallyConstrained = false;
            insufficientPower = false;
            coexMitigation = false;
            endOfCharge = false;
            pRx_authSupport = true;
            mppTransition = false;
            pRx_detectPing = "No";
            prxCloakWaitTime = 2;
            isNfcSupport = false;
            isGrqXcapSupport= false;
            IsEPPSupported = false;
            ptxInitCloakExit = true;
            pTxSupportUniqueIdentifier = false;
            pTxSupportAppIdentifier = false;

            GetRequestPTxParameterSupport = new List<string>();

            // Each configuration gets its own freshly built dictionary, so toggling isActive on
            // one instance's entries does not affect another instance.
            valmedex = Valmedex_Default_Initilization();

            is16bitRPForced = false;

            manufacturingCode = "";

            isNegSup = false;
            isOutOfBand = false;
            isSimulIncomingAndOutgng = false;
            isPCHSupported= false;
            xIDdatapacketSupport = false;
            batteryCharge = 0;
            isWpidSupport = false;

            cloaking = new HashSet<string>();
            eds = new HashSet<string>();
            cloakingReason = new HashSet<string>();

            IsPRxSuppprtMPP = false;
            referenceResonance = 50.0;
            referenceQuality = 10.0;

            isEDSPopUpReq = false;
            isPrxSupportHighPower = false;
            isPrxSupportGainLinearization = false;
            kiActualP1 = 0.0;
            kiActualP2 = 0.0;
        }

        /// <summary>
        /// Sets 25 only when the host is in MPP_TPR mode and Is25WSupported is true; every other
        /// combination gives 5.
        /// </summary>
        private void UpdatePotentialpower()
        {
            if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR && FWAppObj.FWHost.Is25WSupported)
                this.PotentialPower = 25;
            else
                this.PotentialPower = 5;
        }

        /// <summary>
        /// Returns a new dictionary on each call. AppMode holds one value, so at most one of the
        /// three blocks contributes: four entries for MPP_TPR, four for C3_TPR, three for MPP_TPT,
        /// and an empty dictionary for any other mode. Every entry starts inactive (flag false) and
        /// passes its own key as the label, so the key and the entry's display text always name the
        /// same number. Each entry also lists the app modes and DUT profiles it applies to.
        /// </summary>
        public static Dictionary<ValmedexNumber, Notals> Valmedex_Default_Initilization()
        {
            Dictionary<ValmedexNumber, Notals> notalassert = new Dictionary<ValmedexNumber, Notals>();
            if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
            {
                ValmedexNumber notalnumber = ValmedexNumber.Valmedex_240703_1_MPP_PTX_POW_VRECT_CONTROL;
                // Each key is added with Add, so listing the same ValmedexNumber twice within one
                // mode block would throw ArgumentException.
                notalassert.Add(notalnumber, new Notals(false, new List<QIAppMode>() { QIAppMode.MPP },
                    notalnumber, new List<DutProfile> {
                        DutProfile.MPP
                    }));  //240703_1,MPP_PTX_POW_VRECT_CONTROL	

                notalnumber = ValmedexNumber.Valmedex_240718_1_MPP_PTX_PHY_FSK_MOD_TC3;
                notalassert.Add(notalnumber, new Notals(false, new List<QIAppMode>() { QIAppMode.MPP },
                    notalnumber,new List<DutProfile> {
                        DutProfile.MPP
                    }));  //240718_1,MPP_PTX_PHY_FSK_MOD_TC3	

                 notalnumber = ValmedexNumber.Valmedex_205624_1MPP_PTX_CPX_PNG_VMC_MPP;
                notalassert.Add(notalnumber, new Notals(false, new List<QIAppMode>() { QIAppMode.MPP_V2_1 },
                    notalnumber, new List<DutProfile> {
                        DutProfile.MPP,
                        DutProfile.APP
                    }));  //205624_1,MPP_PTX_CPX_PNG_VMC_MPP	


                 notalnumber = ValmedexNumber.Valmedex_250716_1_MPP_PTX_PHY_FSK_MOD_TC1;
                notalassert.Add(notalnumber, new Notals(false, new List<QIAppMode>() { QIAppMode.MPP_V2_1 },
                    notalnumber, new List<DutProfile> {
                        DutProfile.MPP,
                        DutProfile.APP
                    }));  //250716_1,MPP_PTX_PHY_FSK_MOD_TC1	
            }
            if (FWAppObj.FWHost.AppMode == AppModule.C3_TPR)
            {

                // In this block the key is passed inline twice, as the dictionary key and as the
                // Notals label; both must name the same value.
                notalassert.Add(ValmedexNumber.Valmedex_240627_1, new Notals(false, new List<QIAppMode>() { QIAppMode.V_2_0_1, QIAppMode.V_2_0_0 },
                    ValmedexNumber.Valmedex_240627_1, new List<DutProfile>() { DutProfile.BPP, DutProfile.EPP, DutProfile.EPP5 }));  //240627_1
                notalassert.Add(ValmedexNumber.Valmedex_205624_1_PTX_CPX_PNG_VMC, new Notals(false, new List<QIAppMode>() { QIAppMode.V_2_1 },
                    ValmedexNumber.Valmedex_205624_1_PTX_CPX_PNG_VMC, new List<DutProfile>() { DutProfile.BPP, DutProfile.EPP, DutProfile.EPP5 }));  //205624_1,PTX_CPX_PNG_VMC
                notalassert.Add(ValmedexNumber.Valmedex_230516_1, new Notals(false, new List<QIAppMode>() { QIAppMode.V_1_3_3 },
                    ValmedexNumber.Valmedex_230516_1, new List<DutProfile>() { DutProfile.EPP, DutProfile.EPP5 }));  //230516_1
                notalassert.Add(ValmedexNumber.Valmedex_251210_1, new Notals(false, new List<QIAppMode>() { QIAppMode.V_2_3_1 },
                    ValmedexNumber.Valmedex_251210_1, new List<DutProfile> { DutProfile.MPP15,DutProfile.MPP25,
                        DutProfile.APP15,DutProfile.APP25 }));  //251210_1
            }
            if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
            {
                notalassert.Add(ValmedexNumber.Valmedex_240420_1_PRX_CPX_CFG_S03_XID_001, new Notals(false, new List<QIAppMode>() { QIAppMode.V_2_0_1 },
                    ValmedexNumber.Valmedex_240420_1_PRX_CPX_CFG_S03_XID_001, new List<DutProfile>() { DutProfile.BPP, DutProfile.EPP }));
                notalassert.Add(ValmedexNumber.Valmedex_240606_1_PRX_CPX_CFG_S06_BPX_002, new Notals(false, new List<QIAppMode>() { QIAppMode.V_2_0_1 },
                    ValmedexNumber.Valmedex_240606_1_PRX_CPX_CFG_S06_BPX_002, new List<DutProfile>() { DutProfile.EPP }));
                notalassert.Add(ValmedexNumber.Valmedex_241204_1_MPP_PRX_CPX_CFG_PROFILE_ACTIVATION, new Notals(false, new List<QIAppMode>() { QIAppMode.MPP_V2_1 },
                    ValmedexNumber.Valmedex_241204_1_MPP_PRX_CPX_CFG_PROFILE_ACTIVATION, new List<DutProfile>() { DutProfile.MPP }));
                
            }

            return notalassert;

        }
    }

    /// <summary>
    /// Starts with IsJsonDatatobeconsidered false, an empty ActiveReferenceCoilType map and a
    /// tolerance of 10. The field initialisers and the constructor set the same values.
    /// </summary>
    public class OptimumDataFromjson
    {

        public Boolean IsJsonDatatobeconsidered = false;
        public Dictionary<CoilType,double> ActiveReferenceCoilType = null;
        public int Tolerance = 10;

        public OptimumDataFromjson()
        {
            IsJsonDatatobeconsidered = false;
            ActiveReferenceCoilType = new Dictionary <CoilType, double>();
            Tolerance = 10;
        }

        /// <summary>
        /// Builds a new dictionary holding -1 for each of the 23 listed coil types. It does not
        /// touch ActiveReferenceCoilType, so a caller must assign the result if the object is to
        /// hold these values. Coil types not listed are absent, and indexing the map with one of
        /// them throws KeyNotFoundException.
        /// </summary>
        public  Dictionary<CoilType, double> GetDefaultValue()
        {
            Dictionary<CoilType, double> active15PBRefresult = new Dictionary<CoilType, double>()
             {
                 {CoilType.TPR_1A,-1},
                 { CoilType.TPR_1B,-1},
                 { CoilType.TPR_1C,-1},
                 { CoilType.TPR_1D,-1},
                 { CoilType.TPR_1E,-1},
                 { CoilType.TPR_1F,-1},
                 { CoilType.TPR_2,-1},
                 { CoilType.TPR_3,-1},
                 { CoilType.TPR_4,-1},
                 { CoilType.TPR_5,-1},
                 { CoilType.TPR_6,-1},
                 { CoilType.TPR_7,-1},
                 { CoilType.TPR_MP1A,-1},
                 { CoilType.TPR_MP1B,-1},
                 { CoilType.TPR_MP1C,-1},
                 { CoilType.TPR_MP2,-1},
                 { CoilType.TPR_MP3,-1},
                 { CoilType.TPR_MP4,-1},
                 { CoilType.TPR_PP1A,-1},
                 { CoilType.TPR_THERMAL_15W,-1},
                 { CoilType.TPR_THERMAL_5W,-1},
                 { CoilType.TPR_THERMAL_PP,-1},
                 { CoilType.TPR_THERMAL_PP_15W,-1}

            };

            return active15PBRefresult;
        }


    }


    /// <summary>
    /// One entry of QIConfiguration.valmedex: an on/off flag, display text, tooltip, and the app
    /// modes and DUT profiles it applies to. Only the DataMember fields take part in data-contract
    /// serialization.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class Notals
    {
        /// <summary>
        /// Only the description strings of the app modes are kept; the QIAppMode values passed to
        /// the constructors are not stored. DUT profiles, by contrast, are kept both as enum values
        /// and as descriptions.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<string> appModeDescription;
        [System.Runtime.Serialization.DataMember]
        public bool isActive;
        [System.Runtime.Serialization.DataMember]
        public string displayString;
        [System.Runtime.Serialization.DataMember]
        public List<DutProfile> dutProfile;
        [System.Runtime.Serialization.DataMember]
        public List<string> dutProfileDescription;
        [System.Runtime.Serialization.DataMember]
        public string toolTip;
        /// <summary>
        /// The display text and tooltip come from attributes on the ValmedexNumber enum value, so
        /// renaming or re-describing an enum member changes what users see.
        /// </summary>
        public Notals(bool flag, List<QIAppMode> mode, ValmedexNumber label, List<DutProfile> profile)
        {
            displayString = EnumHelper.GetEnumDescription(label, isCombinedOptionsEnabled:true);
            isActive = flag;
            appModeDescription = GetappModeDescription(mode);
            dutProfile = profile;
            // Computed once here; later edits to dutProfile do not refresh it, apart from the
            // backfill in OnDeserialized.
            dutProfileDescription = GetappModeDescription(profile);
            toolTip = EnumHelper.GetToolTipFromENUM(label);
        }
        /// <summary>
        /// For entries whose text and tooltip are supplied directly rather than read from a
        /// ValmedexNumber's attributes.
        /// </summary>
        public Notals(bool flag, List<QIAppMode> mode, string displaydata, string tooltip, List<DutProfile> profile)
        {
            displayString = displaydata;
            isActive = flag;
            appModeDescription = GetappModeDescription(mode);
            dutProfile = profile;
            dutProfileDescription = GetappModeDescription(profile);
            toolTip = tooltip;
        }
        /// <summary>
        /// Leaves both strings empty and every list empty; dutProfileDescription comes out empty
        /// because dutProfile has no entries yet.
        /// </summary>
        public Notals()
        {
            appModeDescription = new List<string>();
            isActive = false;
            displayString = string.Empty;
            dutProfile = new List<DutProfile>();
            dutProfileDescription = GetappModeDescription(dutProfile);
            toolTip = string.Empty;
        }
        /// <summary>
        /// To Get The QIAPplication Description For App Modes.
        /// </summary>
        /// <param name="appMode">appMode</param>
        /// <returns>List Of App Description</returns>
        public List<string> GetappModeDescription(List<QIAppMode> appMode)
        {
            List<string> list = new List<string>();
            if (appMode != null && appMode.Count > 0)
            {
                list.AddRange(from item in appMode
                              let describtion = EnumHelper.GetEnumDescription(item, isCombinedOptionsEnabled: true)
                              select describtion);
            }
            return list;
        }
        /// <summary>
        /// To Get The QIAPplication Description For Dut Profile.
        /// </summary>
        /// <param name="appMode">appMode</param>
        /// <returns>List Of App Description</returns>
        public List<string> GetappModeDescription(List<DutProfile> appMode)
        {
            List<string> list = new List<string>();
            try
            {
                if (appMode != null && appMode.Count > 0)
                {
                    list.AddRange(from item in appMode
                                  let describtion = EnumHelper.GetEnumDescription(item, isCombinedOptionsEnabled: true)
                                  select describtion);
                }
            }
            catch(Exception Excep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG,StaticHelpers.GetCurrentClassMethodName(Excep));
            }
            return list;
        }
        /// <summary>
        /// Since the DutProfileDesription is added newly, existing jsons will not be having the DutProfileDescription. To handle backward compatibility, we are setting the value if is not available.
        /// </summary>
        /// <param name="context"></param>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Backfills only when profiles exist and the descriptions are missing or empty. A
            // non-empty description list is kept as deserialized, even if it does not match
            // dutProfile.
            if ((dutProfile != null && dutProfile.Count > 0) && (dutProfileDescription == null || dutProfileDescription.Count == 0))
            {
                dutProfileDescription = GetappModeDescription(dutProfile);
            }
        }
    }
}
