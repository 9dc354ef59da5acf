/*
 * Holds two strings, Enable and Disable, both empty by default.
 */
namespace MelreVan
{
    public class EnableiLim
    {
        public string Enable = "";
        public string Disable = "";
    }
}
