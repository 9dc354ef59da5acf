/*
 * Serializable list of 61 design names with implicit values, A2 as 0 through MP_B1 as 60.
 */
using System;

namespace AppFrameWork
{
    [Serializable]
    public enum PTxDesign
    {
        A2,
        A3,
        A6,
        A7,
        A8,
        A10,
        A11,
        A11a,
        A13,
        A14,
        A16,
        A17,
        A18,
        A20,
        A21,
        A22,
        A23,
        A26,
        A28,
        A28a,
        A28b,
        A30,
        A31,
        A32,
        A34,
        A36,
        A38,
        A40,
        A41,
        B2,
        /// <summary>
        /// MP_A1 is 30; inserting a member anywhere above shifts it and every later value, which
        /// changes the meaning of any number already stored.
        /// </summary>
        MP_A1,
        MP_A2,
        MP_A3,
        MP_A6,
        MP_A9,
        MP_A10,
        MP_A11,
        MP_A12a,
        MP_A13, 
        MP_A14,
        MP_A15,
        MP_A16,
        MP_A17,
        MP_A19,
        MP_A20,
        MP_A21,
        MP_A22,
        MP_A23,
        MP_A24,
        MP_A25,
        MP_A26,
        MP_A27,
        MP_A28,
        MP_A29,
        MP_A30,
        MP_A31,
        MP_A32,
        MP_A33,
        MP_A34, 
        MP_A35,
        MP_B1
    }
}
