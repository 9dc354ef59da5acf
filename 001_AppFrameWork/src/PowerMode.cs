/*
 * Values 0xAE (174) and 0x11 (17); default 0 matches neither.
 */
using System.ComponentModel;

namespace AppFrameWork
{
    public enum PowerMode
    {
        [Description("LPM+NPM+HPM")] LPM_NPM_HPM = 0xAE, // LPM+NPM+HPM
        [Description("CPM")] CPM = 0x11 //CPM
    }
}
