/*
 * Defines the test-case record that MapResult fills. Each property name must equal a column name
 * exactly, and each property type selects the conversion branch used for that column.
 */
namespace SQLiteORM
{
    public class QiTestCaseModel
    {
        public string ID { get; set; }
        public string TEST_NAME { get; set; }
        public string TEST_DESCRIPTION { get; set; }
        public HWType HW_TYPE { get; set; }
        public CTS_Version CTS_VERSION { get; set; }
        /// <summary>
        /// This is a single value rather than a List, so a stored value containing '|' does not
        /// reach any of the list-splitting branches.
        /// </summary>
        public PowerProfile POWER_PROFILE { get; set; }
        public string COIL_TYPE { get; set; }
        public string COIL_POSITION { get; set; }
        public string TESTCASE_ID { get; set; }
        public string TC_SHORT_NAME { get; set; }
        public string SUBTESTCASE_ID { get; set; }
        /// <summary>
        /// Both flags are filled by Convert.ToBoolean, so the columns may hold 0 or 1 or the text
        /// True or False.
        /// </summary>
        public bool IS_SS_ENABLED_TEST { get; set; }
        public bool IS_BETA_TEST { get; set; }
        public string REQUIRED_DMA { get; set; }
        public string PARENT_TESTCASE { get; set; }
        public int TESTSTOP_IF_NOPING { get; set; }
        public string CHAPTER_NAME { get; set; }
        public string RFO_POSITION { get; set; }
        public string FOD_POSITION { get; set; }
        public string MCPE_COIL_POSITION { get; set; }
        public string MCPM_COIL_POSITION { get; set; }
    }
}
