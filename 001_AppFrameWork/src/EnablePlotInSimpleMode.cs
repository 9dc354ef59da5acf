using System;
using System.Linq;
using System.Windows.Forms;

namespace AppFrameWork
{
    /// <summary>
    /// Declared for any target, so it can mark an analysis class or member; reading it needs
    /// reflection on that target.
    /// </summary>
    [AttributeUsage(System.AttributeTargets.All)]
    public class EnablePlotInSimpleMode : System.Attribute//Attribute to make it possible to legacy support of the simple mode that plots are printable for the  the analysis
    {

        private bool simpleModePlot = false;
        public EnablePlotInSimpleMode(bool boolean)
        {
            simpleModePlot = boolean;
        }

        /// <summary>
        /// Returns the constructor flag; false means the analysis's plots stay unprintable in
        /// simple mode.
        /// </summary>
        public virtual bool getPlotInSimpleMode { get { return simpleModePlot; } }
    }
}
