namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Frequency_shift_keying_Tests
{
    /// <summary>
    /// Signal kinds QISignalLane.ReadSignal reads from a saved capture.
    /// </summary>
    public static class WaveForms
    {
        public enum APBI
        {
            /// <summary>The frequency-modulation signal, which every other FSK test reads as 45 (0x2D).</summary>
            Frequencymodulation = 45
        }
    }
}
