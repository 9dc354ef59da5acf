/*
 * Two selections, 15W as 0 and 25W as 1.
 */
using System.ComponentModel;
//PowerModeSelection
namespace AppFrameWork
{
    public enum PowerModeSelection
    {
        [Description("15W")] PowerMode15W,
        [Description("25W")] PowerMode25W
    }
}
