/*
 * Row shape for a notice; ISSUED_DATE and VALID_DATE stay plain text because both are string
 * properties.
 */
namespace SQLiteORM.C3Models { 
    public class QiValmedexDetails
    {
        public int ID { get; set; }
        public string NOTICENUMBER { get; set; }
        public string PR_CR { get; set; }
        public string POWER_PROFILE { get; set; }
        public string ISSUED_DATE { get; set; }
        public string VALID_DATE { get; set; }
        public int NOTALAPPLICABILITY { get; set; }
    }
}
