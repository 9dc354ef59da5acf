/*
 * Holds one boolean per protocol phase check (ping, config, pT, negotiation), and a new instance
 * starts with all four false.
 */
namespace WelvoTra
{
    public class ProtocolSeqCheck
    {
        public bool pingPhaseCheck;
        public bool configPhaseCheck;
        public bool pTPhaseCheck;
        public bool negPhaseCheck;

        public ProtocolSeqCheck()
        {
            pingPhaseCheck   = false;
            configPhaseCheck = false;
            pTPhaseCheck     = false;
            negPhaseCheck    = false;
        }
    }
}
