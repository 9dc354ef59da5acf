/*
 * Pairs a boolean result with an error message; both are set in the constructor and can be changed
 * afterward.
 */
namespace CalibLibrary.SysData.Model
{
    public class BinFileDecoderReturnModel
    {
        public bool ReturnValue { get; set; }
        public string ErrorMsg { get; set; }

        public BinFileDecoderReturnModel(bool returnData, string error)
        {
            ReturnValue = returnData;
            ErrorMsg = error;
        }
    }
}
