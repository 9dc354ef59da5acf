
/*
 * Exposes fixed integer defaults as readonly instance fields, which are set by their initializers
 * because the constructor is empty.
 */
namespace QiDataModelTPR.Helpers
{
    public partial class HelperMethods_TPR
    {
        /// <summary>
        /// Being readonly, these values can change only inside a constructor.
        /// </summary>
        public readonly int Default_Alpha_FM_ITX = 1301;
        public readonly int Default_Alpha_FM_IRECT = -2692;
        public readonly int Default_Alpha_FM_VRECT = 662;
        public readonly int Default_Mated_Q_g1 = 1000;
        public HelperMethods_TPR()
        {

        }
    }
}
