/*
 * Holds coefficient data as plain objects: a header with equation count, coefficient count and a
 * scaling factor, plus a list of rows. Each row carries two sets of scaling factor, sign and
 * value. The default constructor zeroes the counts and starts an empty list, so rows can be added
 * without a null check. Nothing here ties the list length to the counts.
 */
using System.Collections.Generic;
using CalibLibrary.Helper;

namespace CalibLibrary.SysData.Data
{
    public class Irms_Coefficients
    {
        public int No_Of_Equation { get; set; } /* no of equation */
        public int No_Of_Coefficient { get; set; } /* no of co-effieient */
        public int SCALING_FACTOR { get; set; } /* scale factor */
        public List<Irms_Coefficients_Data> Irms_Data { get; set; }

        public Irms_Coefficients()
        {
            No_Of_Equation = 0;
            No_Of_Coefficient = 0;
            SCALING_FACTOR = 0;
            Irms_Data = new List<Irms_Coefficients_Data>();
        }


    }

    public class Irms_Coefficients_Data
    {
        public int SCALING_Factor_1 { get; set; }
        public int IRMS_SIGN_1 { get; set; }
        public int IRMS_1 { get; set; }
        public int SCALING_Factor_2 { get; set; }
        public int IRMS_SIGN_2 { get; set; }
        public int IRMS_2 { get; set; }

        /// <summary>
        /// Takes the two sets in order: scaling factor, sign and value for the first, then the same
        /// three for the second.
        /// </summary>
        public Irms_Coefficients_Data(int scaling_fact, int iRMS_SIGN_1, int iRMS_1, 
            int scalingFactor_2, int iRMS_SIGN_2, int iRMS_2)
        {
            SCALING_Factor_1 = scaling_fact;
            IRMS_SIGN_1 = iRMS_SIGN_1;
            IRMS_1 = iRMS_1;
            SCALING_Factor_2 = scalingFactor_2;
            IRMS_SIGN_2 = iRMS_SIGN_2;
            IRMS_2 = iRMS_2;
        }

    }
}
