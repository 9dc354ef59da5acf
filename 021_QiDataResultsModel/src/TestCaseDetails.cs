/*
 * Models one compliance test case: its identity (enum, display name, group, id), selection and
 * execution state, QITestResult, measurements and dependency data, plus a TestCaseHeader of
 * counters. Both main constructors go through Initialize, which creates a fresh result object
 * named after the display name and an empty measurement list. Reset clears result state in place
 * so the same instance can run again. The copy constructor deep-copies the result object but
 * shares the measurement list and dependency collections with its source. The read-only wrapper
 * properties carry JsonIgnore, so Newtonsoft.Json writes those values only through the public m_
 * fields.
 */
using AppFrameWork;
using QiDataResultsModel.UIModels;
using System.Collections.Generic;

namespace QiDataResultsModel
{
    public class TestCaseDetails
    {
        public AppFrameWork.ComplianceTestEnum m_TestCaseEnum;
        public string m_DisplayName;
        public AppFrameWork.TestGroup m_TestGroup;
        public string m_TestId;
        public bool m_IsBetaVersion = false;
        public bool m_IsSelected = false;
        public string m_FilenameCCLine = "";
        public bool m_IsExecuted = false;
        public QITestResult m_TestResults;
        public TestChangeData m_TestDetailsfromSpecVersion;
        public List<Measurement> m_MeasurementObj = null;
        public string Plot_Or_Image_to_string = string.Empty;
        public string m_GRLplotTraceLoc = "";
        public CTS_ChapterGroup m_ChapterGroup = CTS_ChapterGroup.CHAPTER_1;
        public TestRunningStatus testStat = TestRunningStatus.NOT_STARTED;
        public int DatabaseID;
        public List<ComplianceTestEnum> testDependentNames;
        public Dictionary<string, object> testDependencyFields;
        public string m_CreationTime;
        public QIAppMode MoiEnumValue = QIAppMode.NONE;
        public TestCaseHeader Header = new TestCaseHeader();

        public bool IsSelected
        {
            get { return m_IsSelected; }
            set { m_IsSelected = value; }
        }

        public TestGroup TestGroup
        {
            get { return m_TestGroup; }
            set { m_TestGroup = value; }
        }

        public bool IsExecuted
        {
            get { return m_IsExecuted; }
            set { m_IsExecuted = value; }
        }

        public TestRunningStatus TestExecutionStatus
        {
            get { return testStat; }
            set { testStat = value; }
        }

        /// <summary>
        /// Reads and writes m_FilenameCCLine, so this property and that field are one stored value
        /// under two names.
        /// </summary>
        public string groupingFolderName
        {
            get { return m_FilenameCCLine; }
            set { m_FilenameCCLine = value; }
        }

        /// <summary>
        /// Reads and writes m_GRLplotTraceLoc; both names refer to the same value.
        /// </summary>
        public string BRIVATRAPlotTraceLoc
        {
            get { return m_GRLplotTraceLoc; }
            set { m_GRLplotTraceLoc = value; }
        }

        /// <summary>
        /// Excluded from JSON because m_TestCaseEnum, which is public, already carries the same
        /// value.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ComplianceTestEnum TestCaseEnum
        {
            get
            {
                return m_TestCaseEnum;
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public string DisplayName
        {
            get
            {
                return m_DisplayName;
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public string TestId
        {
            get
            {
                return m_TestId;
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public QITestResult TestResultObject
        {
            get
            {
                return m_TestResults;
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public TestChangeData TestDetailsfromSpecVersion
        {
            get
            {
                return m_TestDetailsfromSpecVersion;
            }
        }

        public TestCaseDetails(AppFrameWork.ComplianceTestEnum compliamceEnum, string displayName, TestGroup testGroup, string testId, bool isBetaVersion = false, QIAppMode qIAppMode = QIAppMode.NONE)
        {
            Initialize(compliamceEnum, displayName, testGroup, testId, isBetaVersion, qIAppMode);
        }

        /// <summary>
        /// Uses a placeholder identity (NONE, "sample", COILPROCESS, "1"), so m_TestResults and
        /// m_MeasurementObj are non-null even without real arguments.
        /// </summary>
        public TestCaseDetails()
        {
            Initialize(ComplianceTestEnum.NONE, "sample", TestGroup.COILPROCESS, "1", false);
        }

        /// <summary>
        /// Replaces m_TestResults and m_MeasurementObj with new objects. Calling it on an existing
        /// instance therefore discards earlier results and measurements but keeps selection,
        /// execution status, chapter and dependency fields.
        /// </summary>
        public void Initialize(AppFrameWork.ComplianceTestEnum compliamceEnum, string displayName, TestGroup testGroup, string testId, bool isBetaVersion = false, QIAppMode qIAppMode = QIAppMode.NONE)
        {
            MoiEnumValue = qIAppMode;
            m_TestCaseEnum = compliamceEnum;
            m_DisplayName = displayName;
            m_TestGroup = testGroup;
            m_TestId = testId;
            m_IsBetaVersion = isBetaVersion;
            m_TestResults = new QITestResult();
            m_TestResults.TestName = displayName;
            m_MeasurementObj = new List<Measurement>();
        }

        /// <summary>
        /// Keeps the outer TestList entries and empties each entry's own TestList, then sets the
        /// verdict to NONE and the description to empty. Measurements, m_IsExecuted and testStat
        /// are left as they were.
        /// </summary>
        public void Reset()
        {
            m_TestResults.TestResult = TestResult.NONE;
            for (int i = 0; i < m_TestResults.TestList.Count; i++)
            {
                m_TestResults.TestList[i].TestList.Clear();
            }
            m_TestResults.TestResult = TestResult.NONE;
            m_TestResults.TestDesc = "";
        }
        public TestCaseDetails(TestCaseDetails tcDetailsObj)
        {
            this.MoiEnumValue = tcDetailsObj.MoiEnumValue;
            this.m_FilenameCCLine = tcDetailsObj.m_FilenameCCLine;
            this.m_IsExecuted = tcDetailsObj.m_IsExecuted;
            this.m_TestCaseEnum = tcDetailsObj.m_TestCaseEnum;
            this.m_DisplayName = tcDetailsObj.m_DisplayName;
            this.m_TestGroup = tcDetailsObj.m_TestGroup;
            this.m_TestId = tcDetailsObj.m_TestId;
            this.m_IsBetaVersion = tcDetailsObj.m_IsBetaVersion;
            this.m_IsSelected = tcDetailsObj.m_IsSelected;
            // Deep-copies the results, so changing the copy's results does not touch the source.
            this.m_TestResults = tcDetailsObj.m_TestResults.DeepCopy();
            this.m_TestDetailsfromSpecVersion = tcDetailsObj.m_TestDetailsfromSpecVersion;
            this.m_GRLplotTraceLoc = tcDetailsObj.m_GRLplotTraceLoc;
            this.m_CreationTime = tcDetailsObj.m_CreationTime;
            m_ChapterGroup = tcDetailsObj.m_ChapterGroup;
            testStat = tcDetailsObj.testStat;
            DatabaseID = tcDetailsObj.DatabaseID;
            // The dependency list and dictionary, and below them the measurement list, are shared
            // by reference, so changes made through either object appear in both. Header and
            // Plot_Or_Image_to_string are not copied; the copy keeps their initial values, a new
            // header with a zero counter and an empty string.
            testDependentNames = tcDetailsObj.testDependentNames;
            testDependencyFields = tcDetailsObj.testDependencyFields;
            this.m_MeasurementObj = tcDetailsObj.m_MeasurementObj;
        }
        /// <summary>
        /// Creates the dictionary on first use. Dictionary.Add throws ArgumentException on a
        /// duplicate key and ArgumentNullException on a null key.
        /// </summary>
        public void AddtestDependencyFields(string key, object value)
        {
            if (testDependencyFields == null) testDependencyFields = new Dictionary<string, object>();
            testDependencyFields.Add(key, value);
        }
    }

    /// <summary>
    /// Per-test counters written to the run's metadata.
    /// </summary>
    public class TestCaseHeader
    {
        public FalseProtectionCount FALSE_PROTECTION = new FalseProtectionCount();
    }

    public class FalseProtectionCount
    {
        /// <summary>
        /// Defaults to 0 until a caller counts errors into it.
        /// </summary>
        public int iTotalFalseProtectionErrors;
    }
}
