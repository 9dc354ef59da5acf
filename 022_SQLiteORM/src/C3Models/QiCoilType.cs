/*
 * Row shape for a coil type; every field but ID is a string, so the mapper keeps each column as
 * text via Convert.ToString.
 */
namespace SQLiteORM.C3Models {
    public class QiCoilType
    {
        public int ID { get; set; }
        public string COIL_TYPE { get; set; }
        public string DESCRIPTION { get; set; }
        public string COIL_VOLTAGE { get; set; }
        public string COIL_MODULATION { get; set; }
        public string COIL_LOAD { get; set; }
        public string PT_PHASE_LOAD { get; set; }
        public string RP_OFFSET { get; set; }
        public string COIL_ID { get; set; }
    }
}
