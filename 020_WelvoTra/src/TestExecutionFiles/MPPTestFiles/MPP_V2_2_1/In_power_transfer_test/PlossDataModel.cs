/*
 * Holds three averaged power values, PPR_AVE, PRECT_AVE and PLoss_ave_RX_Pn, as settable doubles
 * with no logic.
 */
using AppFrameWork;
using System.Windows.Forms;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    public class PlossDataModel
    {
        public double PPR_AVE { get; set; }
        public double PRECT_AVE { get; set; }
        public double PLoss_ave_RX_Pn { get; set; }
    }
}
