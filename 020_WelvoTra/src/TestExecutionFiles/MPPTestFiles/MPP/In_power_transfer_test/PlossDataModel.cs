/*
 * Holds three averaged power values as plain settable doubles, with no logic or validation.
 */
using System;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.In_power_transfer_test
{
    public class PlossDataModel
    {
       public Double PPR_AVE { get; set; }
        public Double PRECT_AVE { get; set; }
        public double PLoss_ave_RX_Pn { get; set; }
    }
}
