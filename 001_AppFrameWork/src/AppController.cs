/*
 * Holds process-wide settings, license state and small helpers for a compliance test application.
 * AppController's static fields are initialised in textual order on first access. The license
 * table, the manufacturer-code list read from a CSV and the project configuration all consult
 * FWAppObj.FWHost, so that host must be set up before any AppController member is touched.
 * C3LicenseInfo keeps license states in LicenseList and a flattened copy in C3LicenseList that
 * only UpdateLicenseList refreshes, so IsLicenseValid sees changes only after that call. The
 * remaining classes are plain data holders.
 */
using System;
using System.Collections.Generic;
using CalibLibrary.SysData.Data;
using CalibLibrary.SysData;
using AppFrameWork.MOIConfiguration;
using AppFrameWork.DataBaseInfo;
using System.IO;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using System.Reflection;

namespace AppFrameWork
{
    /// <summary>
    /// Being static, it can host the KeyByValue extension method, and all of its state is shared by
    /// the whole process.
    /// </summary>
    public static class AppController
    {
        /// <summary>
        /// Builds the final report name from the mode's short code, e.g. QIAppMode.V_2_2_1 gives
        /// "V221_BRIVATRA_C3_FinalReport".
        /// </summary>
        public static string GetFinalReportFileName(QIAppMode qIApp)
        {
            string lFinal_Mpp_v2_2_Report = "_BRIVATRA_C3_FinalReport";

            // A mode without a case in getShotNameForAppMode contributes its enum name, so
            // Technology_Development yields a name starting "Technology_Development_".
            string lStr = getShotNameForAppMode(qIApp) + lFinal_Mpp_v2_2_Report;
            return lStr;

        }

        /// <summary>
        /// Maps a mode to the short code used in file names. Several modes share a code: V_2_1 and
        /// MPP_V2_1 both give "V21", and the same holds for the V_2_2_1/MPP_V2_2_1 and
        /// V_2_3_1/MPP_V2_3_1 pairs, so names built from the code don't tell those modes apart. Any
        /// mode not listed falls through to its enum name.
        /// </summary>
        public static string getShotNameForAppMode(QIAppMode qIApp)
        {
            string shortName_ForAppMode = "";


            switch (qIApp)
            {
                case QIAppMode.V_1_2_4:
                    shortName_ForAppMode = "V124";
                    break;
                case QIAppMode.V_1_3:
                    shortName_ForAppMode = "V13";
                    break;
                case QIAppMode.V_1_3_3:
                    shortName_ForAppMode = "V133";
                    break;
                case QIAppMode.Quavilor_PPDE:
                    shortName_ForAppMode = "FWC1";
                    break;
                case QIAppMode.Quavilor_PPDE_2_0:
                    shortName_ForAppMode = "FWC2";
                    break;
                case QIAppMode.V_2_0_0:
                    shortName_ForAppMode = "V200";
                    break;
                case QIAppMode.V_2_0_1:
                    shortName_ForAppMode = "V201";
                    break;
                case QIAppMode.V_2_1:
                    shortName_ForAppMode = "V21";
                    break;
                case QIAppMode.V_2_2_1:
                    shortName_ForAppMode = "V221";
                    break;
                case QIAppMode.V_2_3_1:
                    shortName_ForAppMode = "V231";
                    break;
                // MPP is the only mode here that yields "V20".
                case QIAppMode.MPP:
                    shortName_ForAppMode = "V20";
                    break;
                case QIAppMode.MPP_V2_1:
                    shortName_ForAppMode = "V21";
                    break;
                case QIAppMode.MPP_V2_2_1:
                    shortName_ForAppMode = "V221";
                    break;
                case QIAppMode.MPP_V2_3_1:
                    shortName_ForAppMode = "V231";
                    break;
                default:
                    shortName_ForAppMode = qIApp.ToString();
                    break;

            }
            return shortName_ForAppMode;

        }
        
        /// <summary>
        /// Reverse lookup by linear scan over all entries. Values are compared with
        /// EqualityComparer&lt;W&gt;.Default, so a null value matches null. When several keys share
        /// the value, the first in the dictionary's enumeration order wins. When none matches,
        /// default(T) is returned, which for an enum key is the value 0 and can't be told apart
        /// from a real match on that key.
        /// </summary>
        public static T KeyByValue< T, W>( this Dictionary< T, W > dict, W val)
        {
            T key = default;
            foreach( KeyValuePair<T, W> entry in dict) 
            {
                if (EqualityComparer<W>.Default.Equals(entry.Value, val)) 
                {
                    key = entry.Key;
                    break;
                }
            }
            return key;
        }

        /// <summary>
        /// Depth-first copy: each subdirectory of source is created under target and copied before
        /// the files of the current level, and files overwrite existing ones. A missing source does
        /// nothing. Each recursive call has its own try, so a failure inside one subdirectory is
        /// logged and only that subdirectory's copy stops, while the caller goes on with its
        /// remaining entries.
        /// </summary>
        public static void CopyFilesRecursively(System.IO.DirectoryInfo source, System.IO.DirectoryInfo target)
        {

            try
            {
                if (Directory.Exists(source.FullName))
                {
                    foreach (DirectoryInfo dir in source.GetDirectories())
                        CopyFilesRecursively(dir, target.CreateSubdirectory(dir.Name));
                    foreach (FileInfo file in source.GetFiles())
                        file.CopyTo(Path.Combine(target.FullName, file.Name), true);
                }
            }
            catch (Exception ex)
            {
                // Logs the method name followed by the exception text; nothing is rethrown, so
                // callers can't tell a partial copy from a full one.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// These file names and board values start empty or at a fixed default and are assigned
        /// elsewhere; being static, each holds one value for the whole process.
        /// </summary>
        public static string DMA3Filename = "";
        public static string DMA2RawbytesFilename = "";
        public static string MPP_TPT_EYE_RAWDataLogFile = "MPP_Eye_Raw_EYE.bin";
        public static string BoardSerialNumber = "";
        public static string DBFileErrMsg = "";
        public static int C3_TPR_FRAMVersion = 0;


        /// <summary>
        /// Created during type initialisation, and its constructor reads FWHost.AppMode and the
        /// configuration, so the set of license entries is fixed by the mode current at first
        /// access to AppController.
        /// </summary>
        public static C3LicenseInfo LicenseInfo = new C3LicenseInfo();
        public static MaxPowerInfo MaxPowerInfo = new MaxPowerInfo();
        public static TestCaseExtractorFromDB DatabaseQueriedData = new TestCaseExtractorFromDB();
        public static int VSB_BoardRework = 0;
        public static string FWVersion = "";
        /// <summary>
        /// Reads the C3LicenseList snapshot, not LicenseList, so states changed by UpdateLicenseMod
        /// or UpdateDemoLicense count only after UpdateLicenseList. A missing key gives false. Any
        /// state other than NOT_AVAILABLE and NOT_ISSUED gives true, which is broader than
        /// C3LicenseInfo.GetLicenseStatus, where only ACTIVE or DEMO count.
        /// </summary>
        public static bool IsLicenseValid(C3_hardwareLicense c3license)
        {
            bool lRet = false;

            if (LicenseInfo.C3LicenseList.ContainsKey(c3license))
            {
                LicenseType type = LicenseInfo.C3LicenseList[c3license];
                if (type != LicenseType.NOT_AVAILABLE && type != LicenseType.NOT_ISSUED)
                    lRet = true;
            }

            return lRet;
        }


        public static bool isEnableDMA_1 = false;
        public static bool enableToDecodeDMA3Data = false;
        /// <summary>
        /// Maps the mode held in DecodeHelper.DecodedAppmode to a spec version, so DecodedAppmode
        /// must be set first. V_1_3_3 gives V_1_3, the 2.0 modes give V_2_0, and so on. Modes with
        /// an empty case or no case, such as V_2_3_0 or Technology_Development, keep the starting
        /// V_1_2_4.
        /// </summary>
        public static QISpecVersion UpdateQiSpecVersionWrtCert(QIAppMode qIAppMode)
        {
            QISpecVersion qiSpecversion = QISpecVersion.V_1_2_4;
            switch (DecodeHelper.DecodedAppmode)
            {
                case QIAppMode.V_1_3_3:
                    qiSpecversion = QISpecVersion.V_1_3;
                    break;

                case QIAppMode.MPP:
                case QIAppMode.V_2_0_1:
                case QIAppMode.V_2_0_0:
                    qiSpecversion = QISpecVersion.V_2_0;
                    break;
                case QIAppMode.MPP_V2_1:
                case QIAppMode.V_2_1:
                    qiSpecversion = QISpecVersion.V_2_1;
                    break;
                case QIAppMode.MPP_V2_2:
                case QIAppMode.V_2_2:
                case QIAppMode.V_2_2_1:
                case QIAppMode.MPP_V2_2_1:
                    qiSpecversion = QISpecVersion.V_2_2;
                    break;
                case QIAppMode.V_2_3_1:
                case QIAppMode.MPP_V2_3_1:
                    qiSpecversion = QISpecVersion.V_2_3;
                    break;
                case QIAppMode.Technology_Development:
                    break;
                case QIAppMode.BPP_V_2_0_1:
                    break;
                case QIAppMode.EPP_V_2_0_1:
                    break;
                case QIAppMode.V_2_3_0:
                    break;
                case QIAppMode.MPP_V2_3_0:
                    break;
                default:
                    break;
            }

            return qiSpecversion;
        }

        public static  ESDFModel defaultESDFModel = new ESDFModel();
        
        public static bool ignoreOCPPosition = false;

        /// <summary>
        /// Filled by a method call during type initialisation, so the CSV is read once, at first
        /// access, using the AppMode current at that moment; later changes to the file are seen
        /// only if the method is called again.
        /// </summary>
        public static List<uint> DefaultMCcode = GetDefaultDataFromCSVFileForPrmcData();

        /// <summary>
        /// Obtained once during type initialisation and shared afterwards.
        /// </summary>
        public static CompleteProjectConfiguration projectConfiguration = CompleteProjectConfiguration.GetInstance(false);

        /// <summary>
        /// Computed once during type initialisation from the description of the Position_0_0
        /// member.
        /// </summary>
        public static string defaultOptimumCoilPosition = EnumHelper.GetEnumDescription(CoilPositionField.Position_0_0, true);

        public static CoilOptimumModel currentTestcaseOCP = null; // Optimal coil position for every test case..

        public static List<CoilOptimumModel> CoilOptimumPosition = new List<CoilOptimumModel> ();

        /// <summary>
        /// Picks PrmcPoolData.csv for the MPP and MPP_TPR modes and PtmcPoolData.csv otherwise,
        /// reads the whole file and hands the text to StaticHelpers.GetManufacturerCodefromdata. A
        /// missing file, or any read or parse failure, leaves the list empty; failures are also
        /// logged.
        /// </summary>
        static public List<uint> GetDefaultDataFromCSVFileForPrmcData()
        {
            List<uint> lMc_codes = new List<uint>();
            string filename = "\\PtmcPoolData.csv";
            if (FWAppObj.FWHost.AppMode == AppModule.MPP || FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
            {
                filename = "\\PrmcPoolData.csv";
            }
            // No separator is added before "AppData", so AppDataFolder has to end with one:
            // "C:\Data\" gives "C:\Data\AppData\PrmcPoolData.csv", while "C:\Data" would give
            // "C:\DataAppData\PrmcPoolData.csv".
            string filePath = FWAppObj.FWHost.AppDataFolder + "AppData" + filename;

            try
            {
                if (File.Exists(filePath))
                {
                    using (StreamReader streamReader = new StreamReader(filePath))
                    {
                        String lcontent = streamReader.ReadToEnd();
                        lMc_codes = StaticHelpers.GetManufacturerCodefromdata(lcontent);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
            return lMc_codes;
        }
       
    }

    /// <summary>
    /// Tracks license state per hardware license. LicenseList owns mutable C3LicenseMod objects
    /// keyed by license, and C3LicenseList is a flat copy of their states rebuilt by
    /// UpdateLicenseList. Both dates hold DateTime.MinValue until UpdateStartDate or UpdateStopDate
    /// sets them.
    /// </summary>
    public class C3LicenseInfo
    {
        public Dictionary<C3_hardwareLicense, C3LicenseMod> LicenseList = new Dictionary<C3_hardwareLicense, C3LicenseMod>();
        public Dictionary< C3_hardwareLicense, LicenseType> C3LicenseList = new Dictionary<C3_hardwareLicense, LicenseType>();
        public DateTime LicStartDate= new DateTime();
        public DateTime LicStopDate= new DateTime();

        public C3LicenseInfo()
        {
            InitLicense();
        }

        /// <summary>
        /// Seeds LicenseList with every license the current module can have, all NOT_AVAILABLE: 8
        /// for MPP_TPR, 18 for MPP_TPT, and otherwise 15 or 11 depending on a configuration flag
        /// read with default false. Because AddLicenseMod uses Dictionary.Add, calling this again
        /// on the same instance throws on the first key; the constructor calls it once.
        /// </summary>
        public void InitLicense()
        {
            if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
            {
                AddLicenseMod(C3_hardwareLicense.MPP_PTx_ComplianceV2_1, new C3LicenseMod(C3_hardwareLicense.MPP_PTx_ComplianceV2_1, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.MPP_PTx_ComplianceAPP, new C3LicenseMod(C3_hardwareLicense.MPP_PTx_ComplianceAPP, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.MPP_PTx_ComplianceV2_2, new C3LicenseMod(C3_hardwareLicense.MPP_PTx_ComplianceV2_2, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.MPP_PTx_ComplianceV2_2_15, new C3LicenseMod(C3_hardwareLicense.MPP_PTx_ComplianceV2_2_15, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.APP_PTx_ComplianceV2_2, new C3LicenseMod(C3_hardwareLicense.APP_PTx_ComplianceV2_2, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.MPP_PTx_ComplianceV2_3, new C3LicenseMod(C3_hardwareLicense.MPP_PTx_ComplianceV2_3, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.MPP_PTx_ComplianceV2_3_15, new C3LicenseMod(C3_hardwareLicense.MPP_PTx_ComplianceV2_3_15, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.APP_PTx_ComplianceV2_3, new C3LicenseMod(C3_hardwareLicense.APP_PTx_ComplianceV2_3, LicenseType.NOT_AVAILABLE));

            }
            else if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
            {
                AddLicenseMod(C3_hardwareLicense.Qi_PRx_Compliance_V133BPP, new C3LicenseMod(C3_hardwareLicense.Qi_PRx_Compliance_V133BPP, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.Qi_PRx_Compliance_V133EPP, new C3LicenseMod(C3_hardwareLicense.Qi_PRx_Compliance_V133EPP, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.Qi_PRx_Compliance_V20_V21BPP, new C3LicenseMod(C3_hardwareLicense.Qi_PRx_Compliance_V20_V21BPP, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.Qi_PRx_Compliance_V20EPP, new C3LicenseMod(C3_hardwareLicense.Qi_PRx_Compliance_V20EPP, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.MPP_PRx_Compliance, new C3LicenseMod(C3_hardwareLicense.MPP_PRx_Compliance, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.Qi_PRx_Compliance_V21EPP, new C3LicenseMod(C3_hardwareLicense.Qi_PRx_Compliance_V21EPP, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.MPP_PRx_Compliance_V21, new C3LicenseMod(C3_hardwareLicense.MPP_PRx_Compliance_V21, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.MCMPP_PRx_Compliance_V21, new C3LicenseMod(C3_hardwareLicense.MCMPP_PRx_Compliance_V21, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.MPP_PRx_Compliance_V22, new C3LicenseMod(C3_hardwareLicense.MPP_PRx_Compliance_V22, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.Qi_PRx_Compliance_V22BPP, new C3LicenseMod(C3_hardwareLicense.Qi_PRx_Compliance_V22BPP, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.Qi_PRx_Compliance_V22EPP, new C3LicenseMod(C3_hardwareLicense.Qi_PRx_Compliance_V22EPP, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.MCMPP_PRx_Compliance_V22, new C3LicenseMod(C3_hardwareLicense.MCMPP_PRx_Compliance_V22, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.MPP_PRx_Compliance_V22_15, new C3LicenseMod(C3_hardwareLicense.MPP_PRx_Compliance_V22_15, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.MPP_PRx_Compliance_V23, new C3LicenseMod(C3_hardwareLicense.MPP_PRx_Compliance_V23, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.Qi_PRx_Compliance_V23EPP, new C3LicenseMod(C3_hardwareLicense.Qi_PRx_Compliance_V23EPP, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.Qi_PRx_Compliance_V23BPP, new C3LicenseMod(C3_hardwareLicense.Qi_PRx_Compliance_V23BPP, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.MCMPP_PRx_Compliance_V23, new C3LicenseMod(C3_hardwareLicense.MCMPP_PRx_Compliance_V23, LicenseType.NOT_AVAILABLE));
                AddLicenseMod(C3_hardwareLicense.MPP_PRx_Compliance_V23_15, new C3LicenseMod(C3_hardwareLicense.MPP_PRx_Compliance_V23_15, LicenseType.NOT_AVAILABLE));
            }
            else
            {
                // When the flag is set, four entries are added to the same 11 licenses as the else
                // branch: the two QI_V1_2_4 licenses and the two PPDE licenses.
                if (FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.Display124_QuavilorMOI, false))
                {
                    AddLicenseMod(C3_hardwareLicense.QI_V1_2_4_BPP, new C3LicenseMod(C3_hardwareLicense.QI_V1_2_4_BPP, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.QI_V1_2_4_EPP, new C3LicenseMod(C3_hardwareLicense.QI_V1_2_4_EPP, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.QI_V1_3_BPP, new C3LicenseMod(C3_hardwareLicense.QI_V1_3_BPP, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.QI_V1_3_EPP5, new C3LicenseMod(C3_hardwareLicense.QI_V1_3_EPP5, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.QI_V1_3_EPP, new C3LicenseMod(C3_hardwareLicense.QI_V1_3_EPP, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.Quavilor_V1_1_PPDE, new C3LicenseMod(C3_hardwareLicense.Quavilor_V1_1_PPDE, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.Quavilor_PPDE_V2_0, new C3LicenseMod(C3_hardwareLicense.Quavilor_PPDE_V2_0, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.Qi_PTx_EPP_EPP5_V2_0_1, new C3LicenseMod(C3_hardwareLicense.Qi_PTx_EPP_EPP5_V2_0_1, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.Qi_PTx_BPP_V2_0_1, new C3LicenseMod(C3_hardwareLicense.Qi_PTx_BPP_V2_0_1, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.Qi_PTx_EPP_EPP5_V2_1, new C3LicenseMod(C3_hardwareLicense.Qi_PTx_EPP_EPP5_V2_1, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.Qi_PTx_BPP_V2_1, new C3LicenseMod(C3_hardwareLicense.Qi_PTx_BPP_V2_1, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.Qi_PTx_EPP_EPP5_V2_2_0, new C3LicenseMod(C3_hardwareLicense.Qi_PTx_EPP_EPP5_V2_2_0, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.Qi_PTx_BPP_V2_2_0, new C3LicenseMod(C3_hardwareLicense.Qi_PTx_BPP_V2_2_0, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.Qi_PTx_BPP_V2_3, new C3LicenseMod(C3_hardwareLicense.Qi_PTx_BPP_V2_3, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.Qi_PTx_EPP_EPP5_V2_3, new C3LicenseMod(C3_hardwareLicense.Qi_PTx_EPP_EPP5_V2_3, LicenseType.NOT_AVAILABLE));
                }
                else
                {
                    AddLicenseMod(C3_hardwareLicense.QI_V1_3_BPP, new C3LicenseMod(C3_hardwareLicense.QI_V1_3_BPP, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.QI_V1_3_EPP5, new C3LicenseMod(C3_hardwareLicense.QI_V1_3_EPP5, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.QI_V1_3_EPP, new C3LicenseMod(C3_hardwareLicense.QI_V1_3_EPP, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.Qi_PTx_BPP_V2_0_1, new C3LicenseMod(C3_hardwareLicense.Qi_PTx_BPP_V2_0_1, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.Qi_PTx_EPP_EPP5_V2_0_1, new C3LicenseMod(C3_hardwareLicense.Qi_PTx_EPP_EPP5_V2_0_1, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.Qi_PTx_BPP_V2_1, new C3LicenseMod(C3_hardwareLicense.Qi_PTx_BPP_V2_1, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.Qi_PTx_EPP_EPP5_V2_1, new C3LicenseMod(C3_hardwareLicense.Qi_PTx_EPP_EPP5_V2_1, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.Qi_PTx_BPP_V2_2_0, new C3LicenseMod(C3_hardwareLicense.Qi_PTx_BPP_V2_2_0, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.Qi_PTx_EPP_EPP5_V2_2_0, new C3LicenseMod(C3_hardwareLicense.Qi_PTx_EPP_EPP5_V2_2_0, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.Qi_PTx_BPP_V2_3, new C3LicenseMod(C3_hardwareLicense.Qi_PTx_BPP_V2_3, LicenseType.NOT_AVAILABLE));
                    AddLicenseMod(C3_hardwareLicense.Qi_PTx_EPP_EPP5_V2_3, new C3LicenseMod(C3_hardwareLicense.Qi_PTx_EPP_EPP5_V2_3, LicenseType.NOT_AVAILABLE));
                }
            }
        }

        /// <summary>
        /// Uses Dictionary.Add, so a key already present throws ArgumentException. UpdateLicenseMod
        /// checks for the key first, and InitLicense relies on its keys being distinct.
        /// </summary>
        public void AddLicenseMod(C3_hardwareLicense licType, C3LicenseMod licMod)
        {
            LicenseList.Add(licType, licMod);
        }

        /// <summary>
        /// A missing key gives a new NONE/NOT_AVAILABLE object that isn't stored, so changes to it
        /// are lost. A found key returns the stored object itself, so changing its licType changes
        /// LicenseList.
        /// </summary>
        public C3LicenseMod GetLicenseMod(C3_hardwareLicense licMod)
        {
            C3LicenseMod lic = new C3LicenseMod(C3_hardwareLicense.NONE, LicenseType.NOT_AVAILABLE);

            if (LicenseList.ContainsKey(licMod))
                lic = LicenseList[licMod];
            return lic;
        }

        /// <summary>
        /// Reads LicenseList directly, so no UpdateLicenseList call is needed first. Returns true
        /// only for ACTIVE or DEMO and false for a missing key.
        /// </summary>
        public bool GetLicenseStatus(C3_hardwareLicense licMod)
        {
            bool status = false;
            if (LicenseList.ContainsKey(licMod))
            {
                if (LicenseList[licMod].licType == LicenseType.ACTIVE)
                    status = true;
                if (LicenseList[licMod].licType == LicenseType.DEMO)
                    status = true;
            }

            return status;
        }

        /// <summary>
        /// Changes the stored object in place, or adds a new entry for an unknown license.
        /// C3LicenseList isn't touched, so IsLicenseValid sees the change only after
        /// UpdateLicenseList.
        /// </summary>
        public void UpdateLicenseMod(C3_hardwareLicense licMod, LicenseType type)
        {
            try
            {
                if (LicenseList.ContainsKey(licMod))
                    LicenseList[licMod].licType = type;
                else
                {
                    AddLicenseMod(licMod, new C3LicenseMod(licMod, type));
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Arguments come as day, month, year, but DateTime takes year, month, day. Year 0 means
        /// "not set" and leaves the date alone. An impossible date such as (30, 2, 2024) throws in
        /// the DateTime constructor, the exception is caught, and the previous date is kept.
        /// </summary>
        public void UpdateStartDate(int Date, int Month, int Year)
        {
            try
            {
                if (Year != 0)
                    LicStartDate = new DateTime(Year, Month, Date);
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Follows the same rules as UpdateStartDate. LicStopDate is what UpdateDemoLicense
        /// compares against, so while it is unset (DateTime.MinValue) every DEMO entry is treated
        /// as expired.
        /// </summary>
        public void UpdateStopDate(int Date, int Month, int Year)
        {
            try
            {
                if (Year != 0)
                    LicStopDate = new DateTime(Year, Month, Date);
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Sets every entry to NOT_AVAILABLE but keeps the keys, so later UpdateLicenseMod calls
        /// update in place. C3LicenseList is unchanged until UpdateLicenseList.
        /// </summary>
        public void ResetLicense()
        {
            foreach (KeyValuePair<C3_hardwareLicense, C3LicenseMod> entry in LicenseList)
            {
                entry.Value.licType = LicenseType.NOT_AVAILABLE;
            }
        }

        /// <summary>
        /// Looks only at DEMO entries. A demo stays DEMO while DateTime.Now is strictly before
        /// LicStopDate; at or after that point the entry becomes NOT_AVAILABLE and ClearFRAM runs,
        /// once for each expired demo entry. Changing licType on the value object doesn't modify
        /// the dictionary itself, so the enumeration isn't disturbed.
        /// </summary>
        public void UpdateDemoLicense()
        {
            foreach (KeyValuePair<C3_hardwareLicense, C3LicenseMod> entry in LicenseList)
            {
                if (entry.Value.licType == LicenseType.DEMO)
                {
                    entry.Value.licType = LicenseType.NOT_AVAILABLE;
                    DateTime current = DateTime.Now;
                    int retVal = DateTime.Compare(current, LicStopDate );
                    if (retVal < 0)
                        entry.Value.licType = LicenseType.DEMO;
                    else
                    {
                        entry.Value.licType = LicenseType.NOT_AVAILABLE;
                        ClearFRAM();
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new dictionary and swaps it in, so code still holding the old C3LicenseList
        /// reference keeps the old states. The copy holds only the enum values, not the
        /// C3LicenseMod objects.
        /// </summary>
        public void UpdateLicenseList()
        {
            C3LicenseList = new Dictionary<C3_hardwareLicense, LicenseType>();
            foreach (KeyValuePair<C3_hardwareLicense, C3LicenseMod> entry in LicenseList)
            {
                C3LicenseList.Add( entry.Key,entry.Value.licType );
            }
        }

        /// <summary>
        /// Clears calibration data at a fixed path for one specific board only. The part of
        /// BoardSerialNumber before the first '.' is appended to a fixed prefix and compared with a
        /// fixed serial. An empty BoardSerialNumber splits into one empty string, so the comparison
        /// fails and nothing is cleared. Any exception, including one from Clear, is swallowed.
        /// </summary>
        public void ClearFRAM()
        {
            try
            {

            string dir = "C:\\BRIVATRA\\BRIVATRA-C3-MP-TPR\\AppData\\FramHandler.gfile";
            string[] sn = AppController.BoardSerialNumber.Split('.');
            if (sn.Length == 0)
            {
                return;
            }
            string appendSN = "BRIVATRA-C3-MP-2024" + sn[0];
            if (appendSN != "BRIVATRA-C3-MP-2024097")// Check the calibration rework SN before resetting the calibration data
            {
                return;
            }
            SystemData_Mpp Mpp = FWAppObj.FWHost.RTDataManager.SystemData_Mpp_Calib;
            // Uses the object held in RTDataManager.SystemData_Mpp_Calib; what Clear does with the
            // path is defined by that type.
            Mpp.Clear(dir);
            }
            catch (Exception ex)
            { }
        }

    }

    /// <summary>
    /// Pairs one license with its state. licType is public and mutable, and LicenseList shares the
    /// object by reference, so writing it through the result of GetLicenseMod updates the table.
    /// </summary>
    public class C3LicenseMod
    {
        public C3_hardwareLicense moduleType = C3_hardwareLicense.NONE;
        public LicenseType licType = LicenseType.NOT_AVAILABLE;

        public C3LicenseMod(C3_hardwareLicense mod,LicenseType type)
        {
            moduleType = mod;
            licType = type;
        }
    }

    /// <summary>
    /// Holds one reading from a measurement channel: scaled value, raw code, and start and stop
    /// times. The constructor doesn't set dminVolt or dmaxVolt, so they stay 0 until assigned; the
    /// start and stop times default to 0.0.
    /// </summary>
    public class LSADC_DataRead
    {
        public MeasurementChannels m_Channel = MeasurementChannels.NONE;
        public double dValue = 0.0;
        public uint uiRawVal = 0;
        public double dminVolt = 0;
        public double dmaxVolt = 0;
        public double ulStTime = 0.0;
        public double ulSpTime = 0.0;

        public LSADC_DataRead(MeasurementChannels chnl, double dval, uint raw, double ulStartTime = 0.0,
                                  double ulStopTime = 0.0)
        {
            m_Channel = chnl;
            dValue = dval;
            uiRawVal = raw;
            ulStTime = ulStartTime;
            ulSpTime = ulStopTime;
        }
    }


    /// <summary>
    /// Plain data holder for capability values; the constructor assigns the same defaults as the
    /// field initialisers.
    /// </summary>
    public class GetDutCap
    {
        public string bsutName = "";
        public int majorVersion = 0;
        public int minorVersion = 0;
        public string manufacturerCode = "";
        public double guaranteedPower = 0.0;
        public double potentialPower = 0.0;
        public bool wpid = false;
        public bool AI = false;
        public bool OB = false;
        public bool dupSupport = false;
        public int BufferSize = 0;
        public bool NRS = false;
        public double negotiablePower = 0.0;
        public int concurrentDataStreams = 0;
        public int g_coil_Rx = 0;
        public int estimatedK = 0;

        public GetDutCap()
        {
            bsutName = "";
            majorVersion = 0;
            minorVersion = 0;
            manufacturerCode = "";
            guaranteedPower = 0.0;
            potentialPower = 0.0;
            wpid = false;
            AI = false;
            OB = false;
            dupSupport = false;
            BufferSize = 0;
            NRS = false;
            negotiablePower = 0.0;
            concurrentDataStreams = 0;
            g_coil_Rx = 0;
            estimatedK = 0;
        }
    }

}
