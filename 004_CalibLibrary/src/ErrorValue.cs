/*
 * Holds one error record: an optional exception, the time it was created, a type defaulting to
 * DEBUG, and a message.
 */
using System;

namespace CalibLibrary
{
    public class ErrorValue
    {

        public Exception Exception { get; set; } = null;

        public DateTime DateTime { get; set; } = DateTime.Now;

        public DebugType Type { get; set; } = DebugType.DEBUG;

        public String Message { get; set; } = "";
        public ErrorValue()
        {
        }
    }
}
