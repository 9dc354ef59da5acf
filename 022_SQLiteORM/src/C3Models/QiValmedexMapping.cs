/*
 * Pairs an ID with a collection column deserialized from JSON text.
 */
namespace SQLiteORM.C3Models {
    public class QiValmedexMapping { 
        public int ID { get; set; }
        public ValmedexCollection NOTALCOLLECTION { get; set; }
    }
}
