using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace iHelper
{
    /// <summary>
    /// Log settings
    /// </summary>
    public enum LogSetting
    {
        //Disable trace
        Disable = 0,

        //Enable trace
        Enable,

       // Function rn trace
        Function_Trace_Mode,
    }

    /// <summary>
    /// Delagate for LogType
    /// </summary>
    public delegate void LogType(string message, Color color, LoggerLevel logLevel);

    /// <summary>
    /// LoggerLevel type used for log setting datasets
    /// </summary>
    public enum LoggerLevel
    {
        /// <summary>
        /// Run the seq file and log
        /// </summary>
        OnlyLogger,

        /// <summary>
        /// Run the seq file without log
        /// </summary>
        Logger,

        /// <summary>
        /// No logging and no execution
        /// </summary>
        UiLogger,

        /// <summary>
        /// None
        /// </summary>
        None
    }

    /// <summary>
    /// Same names and values as AppFrameWork.Mode; the two are distinct types and need a cast
    /// between them.
    /// </summary>
    public enum Mode
    {
        // Production Mode
        [Description("Production")]
        Production,

        // QT Mode
        [Description("QT")]
        QT,
    }
}
