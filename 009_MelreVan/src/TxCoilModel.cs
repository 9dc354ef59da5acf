/*
 * The constructor overrides the false initializer, so new instances start with BppSelected true.
 */
namespace MelreVan
{
    public class TxCoilModel
    {
        public bool BppSelected = false;

        public TxCoilModel()
        {
            BppSelected = true;
        }
    }
}
