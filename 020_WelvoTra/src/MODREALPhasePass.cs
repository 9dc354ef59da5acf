/*
 * Holds six double settings and an expected result for one test case, as plain settable properties
 * with no checks.
 */
namespace WelvoTra
{
    public class MODREALPhasePass
    {
        public double v_off_I { get; set; }
        public double v_off_Q { get; set; }
        public double magnitude_depth { get; set; }
        public double phase_depth_deg { get; set; }
        public double v_carrier { get; set; }
        public double target_SNR_dB { get; set; }
        public ExpectedResult __expected_result { get; set; }
    }
}
