using System.Collections.Generic;

namespace AppFrameWork
{
    /// <summary>
    /// Classifies the PME response state.
    /// </summary>
    public enum PMEStatus
    {
        None,
        Fast,
        Slow
    }

    public static partial class ExtraMethods
    {
        /// <summary>
        /// Bit masks tested against a response code; together 1, 3, 6 and 7 cover the low three
        /// bits.
        /// </summary>
        public static List<int> FASTPMEstatusList = new List<int>{ 1,3,6,7 };

        /// <summary>
        /// Masks 2, 4 and 5 also cover the low three bits.
        /// </summary>
        public static List<int> SLOWPMEstatusList = new List<int> { 2,4,5 };


        /// <summary>
        /// Returns true when the code shares any bit with a mask in the fast list. Example: 2
        /// returns true because 2 &amp; 3 is 2; 8 returns false.
        /// </summary>
        public static bool IsResponseCodeFoundHeaderFastPME(this int responsecode)
        {
            foreach (int i in FASTPMEstatusList)
            {
                if ((responsecode & i) != 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same test with the slow list. Example: 1 returns true because 1 &amp; 5 is 1; 8 returns
        /// false.
        /// </summary>
        public static bool IsResponseCodeFoundHeaderSlowPME(this int responsecode)
        {
            foreach (int i in SLOWPMEstatusList)
            {
                if ((responsecode & i) != 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
