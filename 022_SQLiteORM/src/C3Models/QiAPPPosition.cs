/*
 * Holds one APP coil position row: an ID and its position text.
 */
namespace SQLiteORM.C3Models
{
    public class QiAPPPosition { 
        public int ID { get; set; }
        public string APP_COIL_POSITION { get; set;}
    }
}
