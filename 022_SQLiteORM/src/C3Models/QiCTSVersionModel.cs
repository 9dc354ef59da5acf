/*
 * Row shape for a version: an ID plus version and description.
 */
namespace SQLiteORM.C3Models {
    public class QiCTSVersionModel
    {
        public int ID { get; set; }
        public string CTS_VERSION { get; set; }
        public string CTS_DESCRIPTION { get; set; }
    }
}
