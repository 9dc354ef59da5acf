using WelriNo;

namespace TelroTraTPR
{
    /// <summary>
    /// Power-transmitter (PCTx) commands of the TPR tester; they go out as named commands.
    /// </summary>
    public class PCTxAPILib_TPR
    {
        private readonly C3APILibCommon_TPR m_objCommonAPILib;

        public PCTxAPILib_TPR(C3APILibCommon_TPR commonAPILib)
        {
            m_objCommonAPILib = commonAPILib;
        }

        /// <summary>Sets the FOD negotiation packets (Q-factor and reference-frequency packet bytes).</summary>
        public bool ConfigPCTXFODNegoPkts(byte[] negoFODQ, byte[] negoFODR)
        {
            return m_objCommonAPILib.SendCommand(TesterCommand.ConfigPCTXFODNegoPkts, negoFODQ, negoFODR);
        }
    }
}
