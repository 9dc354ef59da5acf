/*
 * Defaults to BppSelected true and a Selected_PP_Value of "5".
 */
namespace QiDataResultsModel.Models
{
    public class TxCoilModel
    {
        public bool BppSelected;
        public string Selected_PP_Value;

        public TxCoilModel()
        {
            BppSelected = true;
            Selected_PP_Value = "5";
        }
    }

}
