/*
 * Row shape for one notice, together with its display text, tooltip, version, hardware type and
 * status. HW_TYPE is parsed into the enum by name. Every other column, including both dates and
 * CTS_VERSION, stays a string.
 */
namespace SQLiteORM.C3Models
{
    /// <summary>
    /// Get the Data view from SQlite
    /// </summary>
    public class ValmedexInfoView
    {
        ///<summary> 
        /// TC ID
        ///</summary>
        public int ID { get; set; }
        public string NOTICENUMBER { get; set; }
        public string PR_CR { get; set; }
        public string POWER_PROFILE{ get; set; }
        public string ISSUED_DATE { get; set; }
        public string VALID_DATE { get; set; }
        public string DISPLAYDATA { get; set; }
        public string TOOLTIP { get; set; }
        public string CTS_VERSION { get; set; }
        public HWType HW_TYPE { get; set; }
        public string ESDFCONDITION { get; set; }
        public string STATUS { get; set; }
    }
}
