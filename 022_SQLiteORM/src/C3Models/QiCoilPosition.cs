/*
 * Row shape for a coil position, with its APPMODE column text.
 */
namespace SQLiteORM.C3Models {
    public class QiCoilPosition
    {
        public int ID { get; set; }
        public string COIL_POSITION { get; set; }
        public string APPMODE { get; set; }
    }
}
