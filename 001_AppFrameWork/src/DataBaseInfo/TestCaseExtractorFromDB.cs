/*
 * Loads test-case and lookup data from a local SQLite file as soon as an instance is constructed.
 * The constructor fixes the database path and the connected hardware type, then calls
 * GetRequiredDataFromDB. That method walks a fixed list of table and view names, reads each one
 * through a new QiReadOperations reader, and hands the resulting dictionary to the matching Set
 * method. Some tables are read only in particular app modes, and the hardware type filters the
 * views and the coil positions. After all reads, four custom steps run in a fixed order; the
 * remaining methods are stateless enum-to-enum mappings.
 */
using System;
using SQLiteORM;
using C3Models = SQLiteORM.C3Models;
using System.Collections.Generic;
using System.IO;


namespace AppFrameWork.DataBaseInfo
{
    /// <summary>
    /// Constructing an instance performs the whole load, so there is no separate initialisation
    /// call to make before the Set data is available.
    /// </summary>
    public class TestCaseExtractorFromDB : TableInfoModel
    {
        #region privates
        /// <summary>
        /// Full path of the database file. It is set once in the constructor and passed to every
        /// reader, so it must be assigned before GetRequiredDataFromDB runs.
        /// </summary>
        string m_DBFileLoaction = "";
        /// <summary>
        /// Scratch field that the loop overwrites on each entry. After a complete load it holds the
        /// last listed name, "TABLE_QI_LICENSE".
        /// </summary>
        string m_DBTestCaseTableName = "";
        /// <summary>
        /// Fixes which tables and views are read and in what order. A name is read only if it
        /// appears here and has a case in the switch below. The switch has no default branch, so a
        /// name added here without a case is passed over silently.
        /// </summary>
        readonly List<TableViewName> tableViewNames = new List<TableViewName>
        {
            TableViewName.VIEW_QI_COMPLETE_TESTCASES_DETAILS,
            TableViewName.VIEW_QI_VALMEDEX_INFO,
            TableViewName.VIEW_QI_CHAPTER_SEQUENCE_INFO,
            TableViewName.TABLE_QI_CTS_CHAPTER,
            TableViewName.TABLE_QI_COIL_TYPE,
            TableViewName.TABLE_QI_COIL_POS,
            TableViewName.TABLE_QI_APP_POSITION,
            TableViewName.TABLE_QI_MCP_EAST_POSITION,
            TableViewName.TABLE_QI_MCP_MAIN_POSITION,
            TableViewName.TABLE_QI_PROPRIETARY,
            TableViewName.TABLE_QI_PPM_TPT,
            TableViewName.TABLE_QI_RFO_POS,
            TableViewName.TABLE_QI_APPLICABILITY_CONDTION,
            TableViewName.TABLE_QI_VALMEDEX_MAPPING,
            TableViewName.TABLE_QI_LICENSE
        };
        /// <summary>
        /// Starts as MPP but is always replaced in the constructor. It is the filter value for the
        /// complete test-case view, the Valmedex and chapter-sequence views, and the coil position
        /// table.
        /// </summary>
        HWType HwConnected = HWType.MPP;

        #endregion

        #region Constructors
        public TestCaseExtractorFromDB()
        {
            // Appends the file name directly, which relies on BaseDirectory ending in a directory
            // separator, as it normally does.
            m_DBFileLoaction = AppDomain.CurrentDomain.BaseDirectory + "TestDataFile.db";
            // The current app mode is passed to DBHelper as its name string, for example the text
            // "MPP_TPT", and the result becomes the hardware type.
            HwConnected = DBHelper.ParseEnumFromDB<HWType>(FWAppObj.FWHost.AppMode.ToString());
            // Overrides the parsed value: when the app mode is MPP_TPT and QI specification mode
            // is on, the data is filtered as C3 hardware instead.
            if (FWAppObj.FWHost.AppMode is AppModule.MPP_TPT && FWAppObj.FWHost.isQiSpecificationMode)
                HwConnected = HWType.C3;
            
            // Runs last so that the file path and HwConnected are both set before any query is
            // built from them.
            GetRequiredDataFromDB();
        }
        #endregion

        #region DataExtraction Methods
        /// <summary>
        /// This method is public, so it can be called again after construction. Each call re-reads
        /// every listed table and calls the Set methods again.
        /// </summary>
        public void GetRequiredDataFromDB()
        {
            try
            {
                // The file is made from the SQL text shipped in this assembly when it is missing.
                if (!File.Exists(m_DBFileLoaction))
                    DBHelper.CreateTestDataFile(m_DBFileLoaction);
                // Checked again after the create attempt. If the file still does not exist, the
                // else branch records an error message instead of attempting any reads.
                if (File.Exists(m_DBFileLoaction))
                {
                    foreach (TableViewName name in tableViewNames)
                    {
                        // An enum interpolates as its member name, so the name in the file must
                        // match the member exactly. For example, TableViewName.TABLE_QI_COIL_TYPE
                        // reads "TABLE_QI_COIL_TYPE".
                        m_DBTestCaseTableName = $"{name}";
                        switch (name)
                        {
                            case TableViewName.VIEW_QI_COMPLETE_TESTCASES_DETAILS:
                                // Builds a query that carries the connected hardware type. Passing
                                // any query object makes GetDataFromDB use the reader's filtered
                                // overload.
                                QiQueryObject completequeryObj = new QiQueryObject()
                                {
                                    HardwareType = HwConnected,
                                };
                                SetTestCaseCompleteDetailsDB(GetDataFromDB<C3Models.QiTestCaseModel>(m_DBTestCaseTableName, completequeryObj));
                                break;
                            case TableViewName.VIEW_QI_CTS_VERSION:
                                SetCTSVersionDB(GetDataFromDB<C3Models.QiCTSVersionModel>(m_DBTestCaseTableName));
                                break;
                            case TableViewName.TABLE_QI_CTS_CHAPTER:
                                SetCTSChapterDB(GetDataFromDB<C3Models.QiCTSChapterModel>(m_DBTestCaseTableName));
                                break;
                            case TableViewName.TABLE_QI_COIL_TYPE:
                                SetCoilTypeDB(GetDataFromDB<C3Models.QiCoilType>(m_DBTestCaseTableName));
                                break;
                            case TableViewName.TABLE_QI_COIL_POS:
                                QiQueryObject coilCompleteqQueryObj = new QiQueryObject()
                                {
                                    IsPositionFilter = (true,HwConnected),
                                };
                                SetCoilPositionDB(GetDataFromDB<C3Models.QiCoilPosition>(m_DBTestCaseTableName,coilCompleteqQueryObj));
                                break;
                            case TableViewName.TABLE_QI_APP_POSITION:
                                SetAPPPositionDB(GetDataFromDB<C3Models.QiAPPPosition>(m_DBTestCaseTableName));
                                break;
                            case TableViewName.TABLE_QI_MCP_MAIN_POSITION:
                                SetMCPMPositionDB(GetDataFromDB<C3Models.QiMCPMPosition>(m_DBTestCaseTableName));
                                break;
                            case TableViewName.TABLE_QI_MCP_EAST_POSITION:
                                SetMCPEPositionDB(GetDataFromDB<C3Models.QiMCPEPosition>(m_DBTestCaseTableName));
                                break;
                            // MPP specific proprietary table
                            case TableViewName.TABLE_QI_PROPRIETARY:
                                // A continue inside the switch moves to the next list entry. In
                                // any mode other than MPP_TPT, this table is therefore neither
                                // read nor stored.
                                if (FWAppObj.FWHost.AppMode is not AppModule.MPP_TPT)
                                    continue;
                                SetLicensesDB(GetDataFromDB<C3Models.QiLicense>(m_DBTestCaseTableName));
                                break;
                            // C3 specific Rfotable
                            case TableViewName.TABLE_QI_RFO_POS:
                                // Read only when the app mode is C3_TPR. C3_TPR is AppModule's
                                // zero value, so a mode left at its default also passes this
                                // check.
                                if (FWAppObj.FWHost.AppMode is not AppModule.C3_TPR)
                                    continue;
                                SetRFOPositionC3DB(GetDataFromDB<C3Models.QiRfoDBModel_C3>(m_DBTestCaseTableName));
                                break;

                            case TableViewName.TABLE_QI_PPM_TPT:
                                // Read only in MPP_TPR; in every other mode the continue skips
                                // both the read and the Set call.
                                if (FWAppObj.FWHost.AppMode is not AppModule.MPP_TPR)
                                    continue;
                                SetLicensesDB(GetDataFromDB<C3Models.QiLicense>(m_DBTestCaseTableName));
                                break;
                            case TableViewName.TABLE_QI_VALMEDEX_DETAILS:
                                SetValmedexDetailsDB(GetDataFromDB<C3Models.QiValmedexDetails>(m_DBTestCaseTableName));
                                break;
                            case TableViewName.TABLE_QI_VALMEDEX_MAPPING:
                                SetValmedexMappingDB(GetDataFromDB<C3Models.QiValmedexMapping>(m_DBTestCaseTableName));
                                break;
                            case TableViewName.TABLE_QI_APPLICABILITY_CONDTION:
                                SetApplicabiltyConditionDB(GetDataFromDB<C3Models.QiApplicabilityCondtion>(m_DBTestCaseTableName));
                                break;
                            case TableViewName.VIEW_QI_VALMEDEX_INFO:
                                QiQueryObject valmedexQueryObj = new QiQueryObject()
                                {
                                    HardwareType = HwConnected,
                                };
                                SetValmedexViewInfoDB(GetDataFromDB<C3Models.ValmedexInfoView>(m_DBTestCaseTableName,valmedexQueryObj));
                                break;
                            case TableViewName.VIEW_QI_CHAPTER_SEQUENCE_INFO:
                                QiQueryObject chapterSeqQueryObj = new QiQueryObject() 
                                {
                                    HardwareType = HwConnected,
                                };
                                SetChapterSequenceDB(GetDataFromDB<C3Models.QiChapterSequenceView>(m_DBTestCaseTableName, chapterSeqQueryObj));
                                break;
                            case TableViewName.TABLE_QI_LICENSE:
                                // Gated on C3_TPR, the same condition as the RFO position table.
                                if (FWAppObj.FWHost.AppMode is not AppModule.C3_TPR)
                                    continue;
                                SetLicensesDB(GetDataFromDB<C3Models.QiLicense>(m_DBTestCaseTableName));
                                break;
                        }
                    }
                    // Runs only after the loop, so each custom step sees every table stored above.
                    // It has its own try/catch, so a failure there is logged and the success
                    // message below is still written.
                    UpdateCustomCases();
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "DB File Loaded Successfully, FilePath - " + m_DBFileLoaction);
                }
                else
                {
                    // Within this method, only this branch sets DBFileErrMsg. An exception caught
                    // below is logged but leaves the message unchanged.
                    AppController.DBFileErrMsg = "Required database file missing.";
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "DB file not found, FilePath - " + m_DBFileLoaction);
                }
            }
            catch (Exception ex)
            {
                // Any failed read stops the loop, so later tables, the custom steps and the
                // success log are all skipped. The exception is not rethrown, so the constructor
                // still completes with whatever was stored before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        
        /// <summary>
        /// The four steps run in this order. An exception in one step skips the steps after it, and
        /// it is logged rather than passed to the caller.
        /// </summary>
        void UpdateCustomCases()
        {
            try
            {
                SetCustomCompleteTestCasesDetails();
                SetCustomChapterDetails();
                SetCustomCoilTypeDetails();
                SetCustoumChapterSequenceView();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Opens a new reader on each call with the stored path and the given name. A null query
        /// object selects the unfiltered overload, and any other value selects the filtered one.
        /// </summary>
        Dictionary<int, T> GetDataFromDB<T>(string tableName, QiQueryObject? queryObj = null) where T :class, new()
        {
            var _iRead = new QiReadOperations<T>(m_DBFileLoaction, tableName);
            return queryObj != null ? _iRead.GetDataFromDB(queryObj):
                                      _iRead.GetDataFromDB();
        }
       


        /// <summary>
        /// Maps an app mode to its CTS version. Modes with no case of their own, such as the
        /// BPP/EPP 1.3.3 combinations, V_2_3_0 and Technology_Development, fall back to V_2_1.
        /// </summary>
        public CTS_Version GetCTS_Version(QIAppMode qIAppMode)
        {   
            CTS_Version cTS_Version = CTS_Version.V_2_1;
            switch (qIAppMode)
            {
                case QIAppMode.V_1_2_4:
                    cTS_Version = CTS_Version.V_1_2_4;
                    break;
                case QIAppMode.V_1_3_3:
                    cTS_Version = CTS_Version.V_1_3_3;
                    break;
                case QIAppMode.Quavilor_PPDE:
                    cTS_Version = CTS_Version.Quavilor_PPDE;
                    break;
                case QIAppMode.Quavilor_PPDE_2_0:
                    cTS_Version = CTS_Version.Quavilor_PPDE_2_0; ;
                    break;
                case QIAppMode.V_2_0_1:
                    cTS_Version = CTS_Version.V_2_0_1;
                    break;
                case QIAppMode.MPP:
                    cTS_Version = CTS_Version.MPP;
                    break;
                case QIAppMode.V_2_1:
                    cTS_Version = CTS_Version.V_2_1;
                    break;
                case QIAppMode.MPP_V2_1:
                    cTS_Version = CTS_Version.MPP_V2_1;
                    break;
                case QIAppMode.V_2_2:
                case QIAppMode.V_2_2_1:
                    cTS_Version = CTS_Version.V_2_2_1;
                    break;
                // MPP_V2_2 and MPP_V2_2_1 both map to MPP_V2_2_1, so the reverse mapping returns
                // MPP_V2_2_1 for either of them.
                case QIAppMode.MPP_V2_2:
                case QIAppMode.MPP_V2_2_1:
                    cTS_Version = CTS_Version.MPP_V2_2_1;
                    break;
                case QIAppMode.V_2_0_0:
                    cTS_Version = CTS_Version.V_2_0_0;
                    break;
                case QIAppMode.V_2_3_1:
                    cTS_Version = CTS_Version.V_2_3_1;
                    break;
                case QIAppMode.MPP_V2_3_1:
                    cTS_Version = CTS_Version.MPP_V2_3_1;
                    break;
                case QIAppMode.BPP_V1_3_3:
                case QIAppMode.EPP_V1_3_3:
                case QIAppMode.BPP_and_EPP_V1_3_3:
                case QIAppMode.BPP_and_EPP5_V1_3_3:
                case QIAppMode.EPP_and_EPP5_V1_3_3:
                case QIAppMode.EPP5_V1_3_3:
                case QIAppMode.BPP_EPP_EPP5_V1_3_3:
                case QIAppMode.Technology_Development:
                case QIAppMode.BPP_V_2_0_1:
                case QIAppMode.EPP_V_2_0_1:
                case QIAppMode.V_2_3_0:
                // MPP_V2_3_0 is in this group too, so it returns the plain V_2_1 even though
                // MPP_V2_3_1 has its own MPP version.
                case QIAppMode.MPP_V2_3_0:
                default:
                    break;
            }
            return cTS_Version;
        }

        /// <summary>
        /// This is only a partial inverse of GetCTS_Version. For example, V_2_2 maps to
        /// CTS_Version.V_2_2_1, which maps back to V_2_2_1, and any unlisted version gives V_2_1.
        /// </summary>
        public QIAppMode GetCTS_QiAPPMode(CTS_Version cTS_Version)
        {
            QIAppMode qIAppMode = QIAppMode.V_2_1;
            switch (cTS_Version)
            {
                case CTS_Version.V_1_2_4:
                    qIAppMode = QIAppMode.V_1_2_4;
                    break;
                case CTS_Version.V_1_3_3:
                    qIAppMode = QIAppMode.V_1_3_3;
                    break;
                case CTS_Version.Quavilor_PPDE:
                    qIAppMode = QIAppMode.Quavilor_PPDE;
                    break;
                case CTS_Version.Quavilor_PPDE_2_0:
                    qIAppMode =  QIAppMode.Quavilor_PPDE_2_0;
                    break;
                case CTS_Version.V_2_0_1:
                    qIAppMode = QIAppMode.V_2_0_1;
                    break;
                case CTS_Version.MPP:
                    qIAppMode = QIAppMode.MPP;
                    break;
                case CTS_Version.V_2_1:
                    qIAppMode = QIAppMode.V_2_1;
                    break;
                case CTS_Version.MPP_V2_1:
                    qIAppMode = QIAppMode.MPP_V2_1;
                    break;
                case CTS_Version.V_2_2_1:
                    qIAppMode = QIAppMode.V_2_2_1;
                    break;
                case CTS_Version.MPP_V2_2_1:
                    qIAppMode= QIAppMode.MPP_V2_2_1;
                    break;
                case CTS_Version.V_2_0_0:
                    qIAppMode = QIAppMode.V_2_0_0;
                    break;
                case CTS_Version.V_2_3_1:
                    qIAppMode = QIAppMode.V_2_3_1;
                    break;
                case CTS_Version.MPP_V2_3_1:
                    qIAppMode = QIAppMode.MPP_V2_3_1;
                    break;
            }
            return qIAppMode;
        }

        /// <summary>
        /// Maps each DUT profile to the power profile of the same name. NONE and any unlisted value
        /// keep the initial BPP, so a result of BPP does not show whether the input was BPP or
        /// NONE.
        /// </summary>
        public PowerProfile GetPowerProfile(DutProfile dutProfile)
        {
            PowerProfile powerProfile = PowerProfile.BPP;
            switch (dutProfile)
            {
                case DutProfile.BPP:
                    powerProfile = PowerProfile.BPP;
                    break;
                case DutProfile.EPP5:
                    powerProfile = PowerProfile.EPP5;
                    break;
                case DutProfile.EPP:
                    powerProfile = PowerProfile.EPP;
                    break;
                case DutProfile.MPP:
                    powerProfile = PowerProfile.MPP;
                    break;
                case DutProfile.APP:
                    powerProfile = PowerProfile.APP;
                    break;
                case DutProfile.MPP15:
                    powerProfile = PowerProfile.MPP15;
                    break;
                case DutProfile.MPP25:
                    powerProfile = PowerProfile.MPP25;
                    break;
                case DutProfile.APP15:
                    powerProfile = PowerProfile.APP15;
                    break;
                case DutProfile.APP25:
                    powerProfile = PowerProfile.APP25;
                    break;
                case DutProfile.NONE:
                default:
                    break;
            }
            return (powerProfile);
        }

        #endregion
    }
}
