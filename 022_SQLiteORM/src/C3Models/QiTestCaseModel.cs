/*
 * Row shape for one test case, which the reflection mapper reads into a dictionary keyed by ID.
 * Enum, bool and int columns are converted according to the property type. TESTCASEDEPENDENCY is
 * filled from JSON text.
 */
namespace SQLiteORM.C3Models
{
    public class QiTestCaseModel
    {

        /// <summary>
        /// This ID is kept as text. The mapper keys the dictionary by running int.TryParse on it,
        /// so "12" becomes key 12, while a row with an ID like "TC-12" is left out.
        /// </summary>
        public string ID { get; set; }
        public string TEST_NAME { get; set; }
        public string TEST_DESCRIPTION { get; set; }
        public HWType HW_TYPE { get; set; }
        public CTS_Version CTS_VERSION { get; set; }
        public string POWER_PROFILE { get; set; }
        public string COIL_TYPE { get; set; }
        public string CHAPTER_NAME { get; set; }
        public string PARENT_TESTCASE { get; set; }
        public string REQUIRED_DMA { get; set; }
        public string COIL_POSITION { get; set; }
        public string FOD_POSITION { get; set; }

        public string RFO_POSITION { get; set; }
        public string RFO_POSITION_C3_TPR { get; set; }
        public string MCPE_COIL_POSITION { get; set; }
        public string MCPM_COIL_POSITION { get; set; }
        public string APP_COIL_POSITION { get; set; }
        public string SUBTESTCASE_ID { get; set; }
        public bool IS_SS_ENABLED_TEST { get; set; }
        public string TESTTAGS { get; set; }
        public int TESTSTOP_IF_NOPING { get; set; }
        public string TESTCASE_ID { get; set; }
        public string TC_SHORT_NAME { get; set; }
        public string TC_STATUS { get; set; }
        public string DESCRIPTION { get; set; }
        public string POWERMODES { get; set; }
        /// <summary>
        /// This is set only when the column text starts with "{" or "["; that text is deserialized
        /// as JSON into the dependency model.
        /// </summary>
        public TestCaseDependencyModel TESTCASEDEPENDENCY { get; set; }
        public string ESDFCONDITION { get; set; }
        public int NOTALINFO { get; set; }
        public bool SUBSTANTIALTESTCASE { get; set; }
        public string SUBSTANTIALCONDITION { get; set; }


    }
}
