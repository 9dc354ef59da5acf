/*
 * Pairs a fop value with a phase depth and expected result.
 */
namespace WelvoTra
{
    public class PhasePassFop128kHz
    {
        public double fop { get; set; }
        public double phase_depth_deg { get; set; }
        public ExpectedResult __expected_result { get; set; }
    }
}
