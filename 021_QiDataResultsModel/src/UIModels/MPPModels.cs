/*
 * An empty model class with only a parameterless constructor.
 */
namespace QiDataResultsModel.UIModels
{
    public class MppModels
    {
        public MppModels()
        {

        }
    }
    
}
