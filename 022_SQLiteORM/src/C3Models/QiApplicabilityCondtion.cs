/*
 * Row shape pairing an ID with description and condition text.
 */
namespace SQLiteORM.C3Models {
    public class QiApplicabilityCondtion { 
        public int ID { get; set; }
        public string DESCRIPTION {  get; set; }
        public string ESDFCONDITION { get; set; }   
    }
}
