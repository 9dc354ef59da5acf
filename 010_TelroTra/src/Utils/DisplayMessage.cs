/*
 * Relays three kinds of data-change notice through static events, so any subscriber can react when
 * code calls the matching On method. Each method passes the given object as the sender with empty
 * EventArgs. It does nothing when no handler is attached.
 */
using System;

namespace TelroTra.Utils
{
    public class DisplayMessage
    {
        public static event EventHandler EloadDataChanged;
        public static event EventHandler BaseBoardData;
        public static event EventHandler BaseBoardStreamerData;

        /// <summary>
        /// Listeners receive the changed data only through the sender argument, since EventArgs
        /// carries nothing.
        /// </summary>
        public static void OnDataChanged(object obj)
        {
            EventHandler handler = DisplayMessage.EloadDataChanged;
            if (handler != null)
            {
                // Raise the event
                EloadDataChanged.Invoke(obj, EventArgs.Empty);
            }
        }

        public static void OnBaseBoardDataChanged(object obj)
        {
            EventHandler handler = DisplayMessage.BaseBoardData;
            if (handler != null)
            {
                // Raise the event
                BaseBoardData.Invoke(obj, EventArgs.Empty);
            }
        }
        public static void OnBaseBoardStreamerDataChanged(object obj)
        {
            EventHandler handler = DisplayMessage.BaseBoardStreamerData;
            if (handler != null)
            {
                // Raise the event
                BaseBoardStreamerData.Invoke(obj, EventArgs.Empty);
            }
        }
    }

}
