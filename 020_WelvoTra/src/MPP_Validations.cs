namespace WelvoTra
{
    /// <summary>
    /// The MPP validation set that the common check creates before it runs; the checks themselves
    /// are the MPP_Helper methods.
    /// </summary>
    public class MPP_Validations
    {
    }
}
