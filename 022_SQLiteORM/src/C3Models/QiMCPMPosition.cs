/*
 * Row shape for an MCPM coil position: an ID and its text.
 */
namespace SQLiteORM.C3Models {
    public class QiMCPMPosition
    {
        public int ID { get; set; }
        public string MCPM_COIL_POSITION { get; set; }
    }
}
