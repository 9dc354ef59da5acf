/*
 * Row shape for an MCPE coil position: an ID and its text.
 */
namespace SQLiteORM.C3Models {
    public class QiMCPEPosition
    {
        public int ID { get; set; }
        public string MCPE_COIL_POSITION { get; set; }
    }
}
