/*
 * Declares a partial helper class with an empty public parameterless constructor.
 */
namespace QiDataModelTPR.Helpers
{
    public partial class HelperMethods_MPP_TPR
    {
        public HelperMethods_MPP_TPR()
        {

        }
    }
}
