/*
 * Four implicit values, Bpp 0 through Epp 3, in declared order.
 */
namespace AppFrameWork
{
    public enum PAdjEnums
    {
        Bpp,
        EppLightLoad,
        EppFullLoad,
        Epp
    }
}
