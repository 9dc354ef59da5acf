/*
 * Holds the free-text identity and contact details entered for a test report, along with the path
 * the report is saved to.
 */
namespace QiDataResultsModel.Models
{
    public class ReportInputs
    {
        public string Manufacturer;

        public string ModelNumber;

        public string RemarksComments;

        public string SavePath;

        public string SerialNumber;

        public string TestEngineer;

        public string TestLabManager;

        public string TestLab;
        public string TestLabLocation;

        public string PhoneNumber;
        public string Email;

        /// <summary>
        /// Every field starts as an empty string rather than null, so a fresh instance holds no
        /// null strings to print or join.
        /// </summary>
        public ReportInputs()
        {
            this.SavePath = "";
            this.Manufacturer = "";
            this.ModelNumber = "";
            this.SerialNumber = "";
            this.TestLab = "";
            this.TestEngineer = "";
            this.RemarksComments = "";
            this.TestLabManager = "";
            this.TestLabLocation = "";
            this.PhoneNumber = "";
            this.Email = "";
        }
    }
}
