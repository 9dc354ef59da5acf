/*
 * Keeps in-memory copies of lookup tables keyed by integer row id, and builds name-keyed views and
 * sorted position lists from them. Subclasses load each table through a protected setter. The
 * public getters return the stored dictionary or list instance itself, so callers that change it
 * change the cache. The derived views depend on call order: SetCustomCompleteTestCasesDetails,
 * SetCustoumChapterSequenceView, SetCustomChapterDetails and SetCustomCoilTypeDetails read tables
 * that must already be set, and SetAPPPositionDB merges in the coil position list, so
 * SetCoilPositionDB has to run before it.
 */
using Newtonsoft.Json;
using SQLiteORM;
using SQLiteORM.C3Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AppFrameWork.DataBaseInfo
{
   public class TableInfoModel
    {

       

        /// <summary>
        /// Every table, view and list starts empty rather than null, so getters are safe to call
        /// before loading and the view builders can add straight into their dictionaries. The
        /// name-keyed views are filled only here and by the builders, and never cleared, so calling
        /// a builder again overwrites or adds keys but keeps keys from earlier calls.
        /// </summary>
        public TableInfoModel()
        {

            QiTestCase_DB = new Dictionary<int, QiTestCaseModel>();
            QiCTSVersion_DB = new Dictionary<int, QiCTSVersionModel>();
            QiCTSChapter_DB = new Dictionary<int, QiCTSChapterModel>();
            QiCoilType_DB = new Dictionary<int, QiCoilType>();
            QiCoilPosition_DB = new Dictionary<int, QiCoilPosition>();
            QiCoilPosition_CC = new List<string>();
            QiMCPEPosition_DB = new Dictionary<int, QiMCPEPosition>();
            QiMCPEPosition_CC = new List<string>();
            QiMCPMPosition_DB = new Dictionary<int, QiMCPMPosition>();
            QiMCPMPosition_CC = new List<string>();
            RfoCoilTypeC3_DB = new Dictionary<int, QiRfoDBModel_C3>();
            QiAPPPosition_DB = new Dictionary<int, QiAPPPosition>();
            QiAPPPosition_CC = new List<string>();
            QiLicenses_DB = new Dictionary<int, QiLicense>();
            QiValmedexDetails_DB = new Dictionary<int, QiValmedexDetails>();
            QiValmedexMapping_DB = new Dictionary<int, QiValmedexMapping>();
            QiApplicabiltyCondition_DB = new Dictionary<int, QiApplicabilityCondtion>();

            QiTestCase_CD = new Dictionary<string, Dictionary<CTS_Version, QiTestCaseModel>>();
            QiCTSChapter_CD = new Dictionary<string, QiCTSChapterModel>();
            QiCoilType_CD = new Dictionary<string, QiCoilType>();
            QiValmedexView = new Dictionary<int, ValmedexInfoView>();
            QiChapterSequenceView_CD = new Dictionary<string, Dictionary<CTS_Version, QiChapterSequenceView>>();
            
            QiChapterSequenceView_DB = new Dictionary<int, QiChapterSequenceView>();
         
        }



        /// <summary>
        /// Keyed by row id, and re-keyed by parsed ID when SetCustomCompleteTestCasesDetails swaps
        /// in the sorted copy.
        /// </summary>
        private Dictionary<int, QiTestCaseModel> QiTestCase_DB { get; set; }

        public Dictionary<int, QiTestCaseModel> GetTestCaseCompleteDetailsDB() => QiTestCase_DB;

        protected void SetTestCaseCompleteDetailsDB(Dictionary<int, QiTestCaseModel> value) => QiTestCase_DB = value;

        private Dictionary<int, QiChapterSequenceView> QiChapterSequenceView_DB { get; set; }

        public Dictionary<int, QiChapterSequenceView> GetChapterSequenceDetailsDB() => QiChapterSequenceView_DB;

        protected void SetChapterSequenceDB(Dictionary<int, QiChapterSequenceView> value) => QiChapterSequenceView_DB = value;

        private Dictionary<int, ValmedexInfoView> QiValmedexView {get;set;}

        public Dictionary<int, ValmedexInfoView> GetValmedexViewInfoDB() => QiValmedexView;

        protected void SetValmedexViewInfoDB(Dictionary<int, ValmedexInfoView> value) => QiValmedexView = value;

        private Dictionary<int, QiCTSVersionModel> QiCTSVersion_DB { get; set; }

        public Dictionary<int, QiCTSVersionModel> GetCTSVersionDB() => QiCTSVersion_DB;

        protected void SetCTSVersionDB(Dictionary<int, QiCTSVersionModel> value) => QiCTSVersion_DB = value;

        private Dictionary<int, QiCTSChapterModel> QiCTSChapter_DB { get; set; }

        public Dictionary<int, QiCTSChapterModel> GetCTSChapterDB() => QiCTSChapter_DB;

        protected void SetCTSChapterDB(Dictionary<int, QiCTSChapterModel> value) => QiCTSChapter_DB = value;


        private Dictionary<int, QiCoilType> QiCoilType_DB { get; set; }

        public Dictionary<int, QiCoilType> GetCoilTypeDB() => QiCoilType_DB;

        protected void SetCoilTypeDB(Dictionary<int, QiCoilType> value) => QiCoilType_DB = value;

        private Dictionary<int, QiCoilPosition> QiCoilPosition_DB { get; set; }

        private List<string> QiCoilPosition_CC { get; set; }

        protected void SetCoilPositionDB(Dictionary<int, QiCoilPosition> value)
        {
            QiCoilPosition_DB = value;
            // Each position setter stores the table and recomputes its ordered position strings
            // together, so the list always matches the last table set. Duplicate positions are
            // kept here, unlike in SetAPPPositionDB.
            QiCoilPosition_CC = GetPositionInOrder(value.Select(x => x.Value.COIL_POSITION).ToList());
        }

       



        private Dictionary<int, QiMCPEPosition> QiMCPEPosition_DB { get; set; }

        public Dictionary<int, QiMCPEPosition> GetMCPEPositionDB() => QiMCPEPosition_DB;

        private List<string> QiMCPEPosition_CC { get; set; }


        protected void SetMCPEPositionDB(Dictionary<int, QiMCPEPosition> value)
        {
            QiMCPEPosition_DB = value;
            QiMCPEPosition_CC = GetPositionInOrder(value.Select(x => x.Value.MCPE_COIL_POSITION).ToList());
        }

        private Dictionary<int, QiMCPMPosition> QiMCPMPosition_DB { get; set; }

       

        public Dictionary<int, QiMCPMPosition> GetMCPMPositionDB() => QiMCPMPosition_DB;

        private List<string> QiMCPMPosition_CC { get; set; }


        protected void SetMCPMPositionDB(Dictionary<int, QiMCPMPosition> value)
        {
            QiMCPMPosition_DB = value;
            QiMCPMPosition_CC = GetPositionInOrder(value.Select(x => x.Value.MCPM_COIL_POSITION).ToList());
        }

        private Dictionary<int, QiRfoDBModel_C3> RfoCoilTypeC3_DB {get;set;}

        public Dictionary<int, QiRfoDBModel_C3> GetRfoCoilTypeC3DB() => RfoCoilTypeC3_DB;

        protected void SetRFOPositionC3DB(Dictionary<int, QiRfoDBModel_C3> value) => RfoCoilTypeC3_DB = value;

        private Dictionary<int, QiAPPPosition> QiAPPPosition_DB { get; set; }

        public Dictionary<int, QiAPPPosition> GetAPPPositionDB() => QiAPPPosition_DB;

        private List<string> QiAPPPosition_CC { get; set; }
                

        protected void SetAPPPositionDB(Dictionary<int, QiAPPPosition> value)
        {
            QiAPPPosition_DB = value;
            // The set drops duplicates, both within the APP positions and between them and the
            // coil positions. For example, APP "(1,2)" and "(0,5)" plus coil "(1,2)" give "(0,5)",
            // "(1,2)".
            var positionSet = new HashSet<string>(value.Select(x => x.Value.APP_COIL_POSITION));
            // Coil positions are taken from whatever SetCoilPositionDB last stored. Before that
            // call this is the empty list from the constructor, so no coil positions are merged
            // in.
            var positionList = new List<string>(GetCoilPositionsList());
            if(positionList != null)
                positionSet.UnionWith(positionList);
            
            QiAPPPosition_CC = GetPositionInOrder(positionSet.ToList());
        }

        private Dictionary<int, QiLicense> QiLicenses_DB { get; set; }

        protected void SetLicensesDB(Dictionary<int, QiLicense> value) => QiLicenses_DB = value;

        private Dictionary<int, QiValmedexDetails> QiValmedexDetails_DB {get;set;}

        protected void SetValmedexDetailsDB(Dictionary<int, QiValmedexDetails> value) => QiValmedexDetails_DB = value;

        public Dictionary<int, QiValmedexDetails> GetValmedexDetailsDB() => QiValmedexDetails_DB;

        private Dictionary<int, QiValmedexMapping> QiValmedexMapping_DB {get;set;}

        protected void SetValmedexMappingDB(Dictionary<int, QiValmedexMapping> value)=> QiValmedexMapping_DB = value;

        public Dictionary<int, QiValmedexMapping> GetValmedexMappingDB()=> QiValmedexMapping_DB;

        private Dictionary<int, QiApplicabilityCondtion> QiApplicabiltyCondition_DB {get;set;}

        protected void SetApplicabiltyConditionDB(Dictionary<int, QiApplicabilityCondtion> value)=> QiApplicabiltyCondition_DB = value;

        public Dictionary<int, QiApplicabilityCondtion> GetApplicabiltyConditionDB() => QiApplicabiltyCondition_DB;


        public List<string> GetCoilPositionsList() => QiCoilPosition_CC;

        public List<string> GetMCPEPositionsList() => QiMCPEPosition_CC;

        public List<string> GetMCPMPositionsList() => QiMCPMPosition_CC;

        public List<string> GetAPPPositionsList() => QiAPPPosition_CC;
     
        private Dictionary<string, Dictionary<CTS_Version, QiTestCaseModel>> QiTestCase_CD {get;set;}

        
        public Dictionary<string, Dictionary<CTS_Version, QiTestCaseModel>> GetCustomCompleteTestCasesDetails()=> QiTestCase_CD;
      
        /// <summary>
        /// Sorts the test case table first, then groups the rows by TEST_NAME and then CTS_VERSION.
        /// When two rows share a name and version, the one that comes later in the loop replaces
        /// the earlier one.
        /// </summary>
        protected void SetCustomCompleteTestCasesDetails()
        {
            var values =  GetTestCaseCompleteDetailsDB();
            if (values != null)
            {

                // Replaces the stored table with the re-keyed copy, so the table getter returns
                // the same copy the loop below walks. If sorting fails, the original dictionary is
                // stored back unchanged.
                SetTestCaseCompleteDetailsDB(SortTestListWRTTestID(values));

                foreach (QiTestCaseModel tc in GetTestCaseCompleteDetailsDB().Values)
                {
                   
                   

                    if (!QiTestCase_CD.ContainsKey(tc.TEST_NAME))
                    {
                        QiTestCase_CD[tc.TEST_NAME] = new Dictionary<CTS_Version, QiTestCaseModel>();
                    }


                    QiTestCase_CD[tc.TEST_NAME][tc.CTS_VERSION] = tc;

                }

            }
            
        }

        /// <summary>
        /// Returns a new dictionary whose entries are added in dotted test ID order, with ties
        /// broken by the ID string. Null or empty input gives an empty dictionary. Any exception is
        /// logged and gives back the input dictionary unsorted, never a partial one.
        /// </summary>
        private static Dictionary<int, QiTestCaseModel> SortTestListWRTTestID(Dictionary<int, QiTestCaseModel> allTestCaseDict)
        {
            var idNumDict = new Dictionary<int, QiTestCaseModel>();
            
            try
            {
                if (allTestCaseDict?.Count > 0)
                {

                    // Orders rows by the numeric parts of TESTCASE_ID, then by the ID string. A
                    // null TESTCASE_ID or a part that is not an integer throws, and the catch
                    // below then returns the unsorted input.
                    var idNum = allTestCaseDict.Values.OrderBy(x => ParseTestCaseId(x.TESTCASE_ID),
                        Comparer<int[]>.Create(CompareTestCaseIds)).ThenBy(x => x.ID).ToList();

                    // Keys are the parsed ID, for example "17" becomes 17, and an unparsable ID
                    // becomes 0. Two rows with the same key make ToDictionary throw, which also
                    // falls back to the unsorted input.
                    idNumDict = idNum.ToDictionary(tc => int.TryParse(tc.ID, out var value) ? value : 0, tc => tc);

                }

            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, StaticHelpers.GetCurrentClassMethodName(ex));
                // The whole input is returned, so no partly built dictionary is left behind.
                idNumDict = allTestCaseDict;
            }
            return idNumDict;
        }

        /// <summary>
        /// Splits on dots and parses each part, for example "2.10.1" becomes [2, 10, 1]. Any part
        /// that is not an integer throws FormatException.
        /// </summary>
        internal static int[] ParseTestCaseId(string version)
        {
            return version.Split('.').Select(int.Parse).ToArray();
        }

        /// <summary>
        /// Compares part by part as numbers, so [2, 9] comes before [2, 10], unlike a string
        /// compare of "2.9" and "2.10". When one ID is a prefix of the other, the shorter one comes
        /// first, for example [2] before [2, 1].
        /// </summary>
        internal static int CompareTestCaseIds(int[] x, int[] y)
        {
            for (var i = 0; i < Math.Min(x.Length, y.Length); i++)
                if (x[i] != y[i]) return x[i].CompareTo(y[i]);

            return x.Length.CompareTo(y.Length);
        }

        private Dictionary<string, Dictionary<CTS_Version, QiChapterSequenceView>> QiChapterSequenceView_CD {get;set;}

        public Dictionary<string, Dictionary<CTS_Version, QiChapterSequenceView>> GetCustoumChapterSequenceDetails()=>QiChapterSequenceView_CD;

        /// <summary>
        /// Groups the chapter sequence rows by CHAPTER_NAME and then CTS_VERSION, without sorting
        /// them. A later row with the same name and version replaces the earlier one.
        /// </summary>
        protected void SetCustoumChapterSequenceView()
        {
            
            var values= GetChapterSequenceDetailsDB();
            if (values !=null)
                foreach(var chapterSequence in values.Values)
                {
                    if(!QiChapterSequenceView_CD.ContainsKey(chapterSequence.CHAPTER_NAME))
                    {
                        QiChapterSequenceView_CD[chapterSequence.CHAPTER_NAME] = new Dictionary<CTS_Version, QiChapterSequenceView>();
                    }

                    QiChapterSequenceView_CD[chapterSequence.CHAPTER_NAME][chapterSequence.CTS_VERSION] = chapterSequence;
                }


        }

        private Dictionary<string,QiCTSChapterModel> QiCTSChapter_CD {get;set;}

        /// <summary>
        /// Indexes chapters by CHAPTER_NAME, and the last chapter with a given name wins. This
        /// needs the chapter table set first, and a null name throws on the dictionary indexer.
        /// </summary>
        protected void SetCustomChapterDetails()
        {
           foreach(QiCTSChapterModel chapter in GetCTSChapterDB().Values)
           {
                QiCTSChapter_CD[chapter.CHAPTER_NAME] = chapter;
           }
        }

        private Dictionary<string, QiCoilType> QiCoilType_CD {get;set;}

        /// <summary>
        /// Indexes coil types by COIL_TYPE, and the last one with a given type wins. The coil type
        /// table must be set before this runs.
        /// </summary>
        protected void SetCustomCoilTypeDetails()
        {
           foreach(QiCoilType coilType in GetCoilTypeDB().Values)
           {
                QiCoilType_CD[coilType.COIL_TYPE] = coilType;
           }
        }



        public Dictionary<string, QiCTSChapterModel> GetCustomChapterDetails() => QiCTSChapter_CD;

        public Dictionary<string, QiCoilType> GetCustomCoilTypeDetails() => QiCoilType_CD;

        /// <summary>
        /// Sorts strings shaped like "(x,y)" by x and then by y as numbers. For example, "(2,1)",
        /// "(1,3)", "(1,-2)" become "(1,-2)", "(1,3)", "(2,1)". Ties keep their input order because
        /// OrderBy is stable. A null or empty input gives a new empty list.
        /// </summary>
        public List<string> GetPositionInOrder(List<string> coilPositions)
        {

            if (coilPositions == null || coilPositions.Count == 0)
                return new List<string>();
            return coilPositions
                .OrderBy(pos =>
                {
                    // Trim removes only parentheses at the two ends. A string with no comma makes
                    // parts[1] throw, and non-numeric parts make double.Parse throw, which ends
                    // the whole sort.
                    var trimmed = pos.Trim('(', ')');
                    var parts = trimmed.Split(',');
                    var x = double.Parse(parts[0]);
                    var y = double.Parse(parts[1]);
                    return (x, y);
                })
                .ToList();

        }
    }


}
