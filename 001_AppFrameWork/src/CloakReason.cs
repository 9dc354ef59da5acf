/*
 * Lists the reasons a cloak can be entered, with readable Description text attached to the first
 * nine values.
 */
using System;
using System.CodeDom;
using System.ComponentModel;

namespace AppFrameWork
{
    public enum CloakReason
    {
        [Description("Generic")]
        Generic,
        [Description("Forced")]
        Forced,
        [Description("Thermally Constrained")]
        Thermally_Constrained,
        [Description("Insufficient Power")]
        Insufficient_Power,
        [Description("Coex Mitigation")]
        Coex_Mitigation,
        [Description("End Of Charge")]
        End_of_Charge,
        [Description("PTx Initiated")]
        PTx_initiated,
        [Description("Foreign Object Detection")]
        Foreign_Object_Detection,
        /// <summary>
        /// None falls at 8, so the explicit values from 9 to 14 follow on without a gap; those six
        /// carry no Description attribute.
        /// </summary>
        [Description("None")]
        None
        , OCP = 9
        , OPP = 10
        , OTP = 11
        , OVP = 12
        , UNDER_VOLTAGE_PROTECTION = 13
        , INTERNAL_EVENT = 14
    }
}
