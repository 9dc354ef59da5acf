namespace WelvoTra
{
    /// <summary>
    /// Validator of the MPP 2.2 tests: the MPP checks, reached through objMPPHelper or directly.
    /// </summary>
    public class MPP_Helper_2_2 : MPP_Helper
    {
        public MPP_Helper objMPPHelper
        {
            get { return this; }
        }
    }
}
