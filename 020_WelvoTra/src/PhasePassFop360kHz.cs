/*
 * Phase depth and expected result only, without the 128 kHz case's fop.
 */
namespace WelvoTra
{
    public class PhasePassFop360kHz
    {
        public double phase_depth_deg { get; set; }
        public ExpectedResult __expected_result { get; set; }
    }
}
