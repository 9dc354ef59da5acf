/*
 * Enable is 0, hence the default; Disable is 1, NORMAL 2.
 */
using System.ComponentModel;

namespace AppFrameWork
{
    public enum PowerFlowAPI
    {
        [Description("Disable power flow")] Disable = 1,
        [Description("Enable power flow")] Enable = 0
        , NORMAL = 2
    }
}
