/*
 * Holds a single prect offset value that starts at zero.
 */
namespace QiDataResultsModel.UIModels
{
    public class PrectOffset
    {
        public int prectOffsetValue = 0;       

        public PrectOffset()
        {
           
        }
    }
}
