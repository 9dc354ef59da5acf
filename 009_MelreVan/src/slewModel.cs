/*
 * Holds a single slew flag, off by default.
 */
namespace MelreVan
{
    public class slewModel
    {
        public bool Enableslew = false;
    }
}
