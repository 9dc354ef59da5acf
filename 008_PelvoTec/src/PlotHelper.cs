namespace PelvoTec
{
    /// <summary>
    /// Plot settings shared by the data stores and the debug page.
    /// </summary>
    public static class PlotHelper
    {
        /// <summary>Samples in the level-3 (display) buffer.</summary>
        public static int L3BufferSize_DisplayBuffer = 10000;
        /// <summary>True while the plot follows live data.</summary>
        public static bool IsLiveUpdate = false;
        /// <summary>True to plot the full buffer instead of the reduced display buffer.</summary>
        public static bool IsFullBufferImplementation = false;
    }
}
