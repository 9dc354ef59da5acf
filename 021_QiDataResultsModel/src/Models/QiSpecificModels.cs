/*
 * Small request models that each wrap one or two integer settings, such as a resistive load, phase
 * window values or enable flags.
 */
namespace QiDataResultsModel.Models
{
    public class DisableEload
    {
        public int resistiveLoad { get; set; }
    }
    public class DirectPTPhase
    {
        public int rpWithCE { get; set; }
        public int windowSize { get; set; }
    }
    public class PowerAssertion_C3TPR
    {
        public int enableDisable { get; set; }
    }
    public class PutMaskFSKInterrupt_C3TPR
    {
        public int enableDisable_FSK { get; set; }
    }
    public class PutProtocolDisable
    {
        public int enableDisProtocol { get; set; }
    }
}
