/*
 * Pairs a ValidationResults outcome with a text description.
 */
namespace QiDataResultsModel.Models
{
    public class ValidationResult
    {

        public ValidationResults Result{ get; set; }
        public string ResultDescription{ get; set; }
    }
}
