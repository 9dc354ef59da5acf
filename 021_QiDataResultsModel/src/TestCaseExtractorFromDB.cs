/*
 * Turns an application mode and a device power profile into a filtered list of test-case details
 * read from a SQLite file. The constructor creates a single QiReadOperations reader for a fixed
 * file path and view name, and every later call reuses it. GetTestList builds a QiQueryObject
 * through two switch-based translators, passes it to the reader and hands the returned models to
 * GetFinalTestlist.
 */
using AppFrameWork;
using LordeLix;
using SQLiteORM;
using System.Collections.Generic;

namespace QiDataResultsModel
{
    public class TestCaseExtractorFromDB
    {
        QiReadOperations qiReadfromDB = null;
        string m_DBFileLoaction = "";
        string m_DBTestCaseTableName = "";
        /// <summary>
        /// The path and view name are read only here, when the reader is created. Changing either
        /// field after construction does not redirect later queries.
        /// </summary>
        public TestCaseExtractorFromDB()
        {
            m_DBFileLoaction = @"D:\SW Docs\DB Files\TestCaseDatabase_v0.3.db";
            m_DBTestCaseTableName = "TestCaseCompleteDetailsView";
            qiReadfromDB = new QiReadOperations(m_DBFileLoaction, m_DBTestCaseTableName);
        }
        
        /// <summary>
        /// The calls must run in this order: the query object is filled first, the reader filters
        /// by it, and the resulting models become the returned list.
        /// </summary>
        public List<TestCaseDetails> GetTestList(QIAppMode qIAppMode, DutProfile powerProfile)
        {
            var qitest_queryobjc = CreateDatabaseQueryObject(qIAppMode, powerProfile);
            var qiTestCaseModels = qiReadfromDB.GetFilteredTestCasesList(qitest_queryobjc);
            return GetFinalTestlist(qiTestCaseModels);
        }

        private QiQueryObject CreateDatabaseQueryObject(QIAppMode qIAppMode, DutProfile powerProfile)
        {
            var qiQueryObject = new QiQueryObject();
            qiQueryObject.HardwareType = (HWType)FWAppObj.FWHost.AppMode;
            qiQueryObject.HardwareType = HWType.HwMPP;
            qiQueryObject.CTS_SpecificationVersion = GetCTS_Version(qIAppMode);
            qiQueryObject.powerProfile = GetPowerProfile(powerProfile);
            return qiQueryObject;
        }

        /// <summary>
        /// Any mode without an assignment, including QiAppMode_24, 26 and 27 and any value not
        /// listed, returns CTS_Version.Invalid. For example, QiAppMode_28 gives MPP_3_0, while
        /// QiAppMode_26 leaves the initial Invalid unchanged.
        /// </summary>
        private CTS_Version GetCTS_Version(QIAppMode qIAppMode)
        {
            // QI 1.3  : QIAppMode.QiAppMode_13
            // QI 1.3A  : QIAppMode.QiAppMode_14
            // MPP TE_1.6_WPOW : QIAppMode.QiAppMode_15
            // MPP TE_Legacy  : QIAppMode.QiAppMode_25
            // MPP TE_MPP-1.0  : QIAppMode.QiAppMode_29

            // QI 2.0.1  : QIAppMode.QiAppMode_23
            // MPP TE_MPP-3.0  : QIAppMode.QiAppMode_28

            CTS_Version cTS_Version = CTS_Version.Invalid;
            switch (qIAppMode)
            {
                case QIAppMode.QiAppMode_1: cTS_Version = CTS_Version.QI_1_2_4; break;
                case QIAppMode.QiAppMode_13: cTS_Version = CTS_Version.QI_1_3; break;
                case QIAppMode.QiAppMode_14: cTS_Version = CTS_Version.QI_1_3A; break;
                case QIAppMode.QiAppMode_15: cTS_Version = CTS_Version.TE_1_6_WPOW; break;
                case QIAppMode.QiAppMode_25: cTS_Version = CTS_Version.MPP_Legacy; break;
                case QIAppMode.QiAppMode_29: cTS_Version = CTS_Version.MPP_1_0; break;

                case QIAppMode.QiAppMode_23: cTS_Version = CTS_Version.QI_2_0_1; break;
                case QIAppMode.QiAppMode_28: cTS_Version = CTS_Version.MPP_3_0; break;

                case QIAppMode.QiAppMode_24: break;
                case QIAppMode.QiAppMode_26: break;
                case QIAppMode.QiAppMode_27: break;
            }
            return cTS_Version;
        }
        /// <summary>
        /// The result starts at Power5W, so ALLPOWERPROFILE and any unlisted profile also produce
        /// Power5W rather than a distinct value. A caller cannot tell "all profiles" apart from a
        /// 5W device in the query object.
        /// </summary>
        private PowerProfile GetPowerProfile(DutProfile dutProfile)
        {
            PowerProfile powerprofile = PowerProfile.Power5W;
            switch (dutProfile)
            {
                case DutProfile.Power5W: powerprofile = PowerProfile.Power5W; break;
                case DutProfile.Power15W: powerprofile = PowerProfile.Power15W; break;
                case DutProfile.Power25W:powerprofile = PowerProfile.Power25W; break;
                case DutProfile.Power30W: powerprofile = PowerProfile.Power30W; break;
                case DutProfile.Power50W: powerprofile = PowerProfile.Power50W; break;
                case DutProfile.ALLPOWERPROFILE: break;
                default:
                    break;

            }
            return powerprofile;
        }

        private List<TestCaseDetails> GetFinalTestlist(List<QiTestCaseModel> qiTestCaseModels)
        {
            var SelectedTestParameterObj = new List<TestCaseDetails>();
            for (int i = 0; i < qiTestCaseModels.Count; i++)
            {
            }
            return SelectedTestParameterObj;
        }
    }
}
