/*
 * Groups seventeen named test-case objects under one root, one settable property per case, with no
 * logic of its own; each stays null until assigned.
 */
namespace WelvoTra
{
    public class MainRoot
    {
        public Default __default { get; set; }
        /// <summary>
        /// The 128 kHz and 360 kHz groups each carry a magnitude pass, a phase pass and four FClk
        /// entries.
        /// </summary>
        public MagPassFop128kHz MagPass_fop128kHz { get; set; }
        public PhasePassFop128kHz PhasePass_fop128kHz { get; set; }
        public FClkLLFop128kHz FClkLL_fop128kHz { get; set; }
        public FClkLFop128kHz FClkL_fop128kHz { get; set; }
        public FClkHFop128kHz FClkH_fop128kHz { get; set; }
        public FClkHHFop128kHz FClkHH_fop128kHz { get; set; }
        public MagPassFop360kHz MagPass_fop360kHz { get; set; }
        public PhasePassFop360kHz PhasePass_fop360kHz { get; set; }
        public FClkLLFop360kHz FClkLL_fop360kHz { get; set; }
        public FClkLFop360kHz FClkL_fop360kHz { get; set; }
        public FClkHFop360kHz FClkH_fop360kHz { get; set; }
        public FClkHHFop360kHz FClkHH_fop360kHz { get; set; }
        /// <summary>
        /// The four MOD_REAL entries carry no frequency suffix and use their own case types.
        /// </summary>
        public MODREALMagPass MOD_REAL_MagPass { get; set; }
        public MODREALMagFail MOD_REAL_MagFail { get; set; }
        public MODREALPhasePass MOD_REAL_PhasePass { get; set; }
        public MODREALPhaseFail MOD_REAL_PhaseFail { get; set; }
    }
}
