/*
 * Holds one digital ping flag, off unless a caller sets it.
 */
namespace MelreVan
{
    public class DigitalPingModel
    {
        public bool EnableDigitalPing = false;
    }
}
