/*
 * Row shape for a license bit: BYTENUMBER and BITNUMBER are read through Convert.ToInt32, and the
 * descriptive columns, LASTLOGINTIME included, stay strings.
 */
namespace SQLiteORM.C3Models {
    public class QiLicense
    {
        public int ID { get; set; }
        public int BYTENUMBER { get; set; }
        public int BITNUMBER { get; set; }
        public string FRAMID { get; set; }
        public string LICENSEUSAGE { get; set; }
        public string LICENSETYPE { get; set; }
        public string CTSDESCRIPTION { get; set; }
        public string DISPLAYDESCRIPTION { get; set; }
        public string POWERPROFILE { get; set; }
        public string LASTLOGINTIME { get; set; }
    }
}
