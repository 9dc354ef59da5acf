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
        /// Status values, held in the low three bits of a response code, that mark a fast response.
        /// </summary>
        public static List<int> FASTPMEstatusList = new List<int>{ 1,3,6,7 };

        /// <summary>
        /// Status values 2, 4 and 5 mark a slow response.
        /// </summary>
        public static List<int> SLOWPMEstatusList = new List<int> { 2,4,5 };


        /// <summary>
        /// Returns true when the low three bits of the code equal a value in the fast list. Example: 3
        /// returns true; 2 and 8 return false.
        /// </summary>
        public static bool IsResponseCodeFoundHeaderFastPME(this int responsecode)
        {
            foreach (int i in FASTPMEstatusList)
            {
                if ((responsecode & 7) == i)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same test with the slow list. Example: 2 returns true; 1 and 8 return false.
        /// </summary>
        public static bool IsResponseCodeFoundHeaderSlowPME(this int responsecode)
        {
            foreach (int i in SLOWPMEstatusList)
            {
                if ((responsecode & 7) == i)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
