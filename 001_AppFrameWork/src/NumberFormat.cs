/*
 * Five number notations, numbered 0 to 4 in declared order.
 */
namespace AppFrameWork
{
    public enum NumberFormat
    {
        HEX = 0,
        Decimal = 1,
        Binary = 2,
        Octal = 3,
        ASCII = 4
    }
}
