namespace AppFrameWork.WebAppModels
{
    /// <summary>
    /// For internal use - To store notification configurations with timer.
    /// </summary>
    public class UserNotify : System.ICloneable
    {
        public string desc = "";
        public bool notifyUser = false;
        /// <summary>
        /// Defaults to a 120 second timer with notification off.
        /// </summary>
        public int timer_sec = 120;

        public UserNotify()
        {
            desc = "";
            notifyUser = false;
            timer_sec = 120;
        }

        /// <summary>
        /// Shallow copy; all fields are value types or immutable strings, so the clone is
        /// independent.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
