/*
 * Lets code read and call public static members of a Type through the dynamic keyword, choosing
 * the 32- or 64-bit VISA bindings by process size, and defines small value holders for signal
 * edges, equipment identity and eye UI bounds. DynamicStaticWrapper resolves member reads as a
 * field first, then a static property, and resolves calls by exact name, falling back to a
 * per-argument type match across overloads. Edge derives its upper and lower thresholds once, in
 * its constructors, from a reference and a hysteresis.
 */
using System;
using Newtonsoft.Json;
using System.Dynamic;
using System.Reflection;
using System.IO.Ports;
using CalibLibrary;
using Microsoft.Win32;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Windows.Forms;

namespace AppFrameWork
{
    /// <summary>
    /// Helper Class to fetch Instrument properties.
    /// </summary>
    public class DynamicStaticWrapper : DynamicObject
    {
        /// <summary>
        /// The Type whose static members are read and invoked; set once by the constructor and
        /// never changed.
        /// </summary>
        Type _type;

        public DynamicStaticWrapper(Type type)
        {
            _type = type;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = null;

            try
            {
                // GetField without flags also finds public instance fields, and GetValue(null) on
                // one throws, which sends control to the catch and retries the name as a static
                // property.
                var memberInfo = _type.GetField(binder.Name);
                if (memberInfo != null)
                {
                    result = memberInfo.GetValue(null);
                }
                else
                {
                    // A missing field falls back to a public static property of the same name.
                    var propInfo = _type.GetProperty(binder.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                    if (propInfo == null)
                    {
                        result = null;
                        return false;
                    }
                    result = propInfo.GetValue(null, null);
                    return true;
                }

                // A field that exists but holds null is reported as not found rather than returned
                // as a null value.
                if (result == null)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                //Sometime you can't find a field so just return a property    
                var pinfo = _type.GetProperty(binder.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                if (pinfo == null)
                {
                    result = null;
                    return false;
                }
                else
                {
                    result = pinfo.GetValue(null, null);
                }
                return true;
            }


            return true;
        }


        /// <summary>
        /// Each vi* method calls visa64 when IntPtr.Size is 8, meaning a 64-bit process, and visa32
        /// otherwise, passing arguments and out values straight through and returning that call's
        /// status code.
        /// </summary>
        public int viOpenDefaultRM(out int Sesssion)
        {
            if (IntPtr.Size == 8)
            {
                return visa64.viOpenDefaultRM(out Sesssion);
            }
            else
            {
                return visa32.viOpenDefaultRM(out Sesssion);
            }
        }
        public int viOpen(int sesn, string viDesc, int mode, int timeout, out int vi)
        {
            if (IntPtr.Size == 8)
            {
                return visa64.viOpen(sesn, viDesc, mode, timeout, out vi);
            }
            else
            {
                return visa32.viOpen(sesn, viDesc, mode, timeout, out vi);
            }
        }
        public int viRead(int vi, byte[] buffer, int count, out int retCount)
        {
            if (IntPtr.Size == 8)
            {
                return visa64.viRead(vi, buffer, count, out retCount);
            }
            else
            {
                return visa32.viRead(vi, buffer, count, out retCount);
            }
        }
        public int viWrite(int vi, byte[] buffer, int count, out int retCount)
        {
            if (IntPtr.Size == 8)
            {
                return visa64.viWrite(vi, buffer, count, out retCount);
            }
            else
            {
                return visa32.viWrite(vi, buffer, count, out retCount);
            }
        }
        public int viRead(int vi, out string asciiResults, int maxCount)
        {
            if (IntPtr.Size == 8)
            {
                return visa64.viRead(vi, out asciiResults, maxCount);
            }
            else
            {
                return visa32.viRead(vi, out asciiResults, maxCount);
            }
        }
        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            result = null;

            try
            {
                // GetMethod by name alone throws when the type has several overloads of that name,
                // which moves the call into the catch and its overload matching.
                var memberInfo = _type.GetMethod(
                    binder.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy | BindingFlags.PutRefDispProperty);

                if (memberInfo == null)
                {
                    result = null;
                    return false;
                }

                // A method taking a single object gets the arguments as they are; otherwise the
                // whole argument array is wrapped as one parameter, so a single object array fits.
                var methodParams = memberInfo.GetParameters();
                var parameters = methodParams.Length == 1 && methodParams[0].ParameterType == typeof(object) ? args : new object[] { args };
                result = memberInfo.Invoke(null, parameters);

                for (int i = 0; i < args.Length; i++)
                {
                    args[i] = parameters[i];
                }
            }
            catch (Exception ex)
            {
                // GetMethods without flags returns public instance methods as well as static ones;
                // the first one whose name, parameter count and per-argument types all match and
                // whose Invoke does not throw supplies the result, and if none does the method
                // returns false.
                MethodInfo[] methodInfo = _type.GetMethods();
                foreach (MethodInfo miInfo in methodInfo)
                {
                    if (miInfo.Name == binder.Name)
                    {
                        ParameterInfo[] paramsInfo = miInfo.GetParameters();
                        int miMatchCount = 0;
                        if (paramsInfo.Length == args.Length)
                        {
                            // Example: for args (5, "x") against a parameter list (int, out
                            // string), "System.String&" loses its '&' and equals "System.String",
                            // so both arguments count and the overload is invoked.
                            for (int iCount = 0; iCount < args.Length; iCount++)
                            {
                                // Compares type names with '&' removed so a ref or out parameter
                                // matches its plain type; a null argument matches a non-value type.
                                if (args[iCount] == null ? !paramsInfo[iCount].ParameterType.IsValueType : paramsInfo[iCount].ParameterType.ToString().Replace("&", "") == args[iCount].GetType().ToString().Replace("&", ""))
                                {
                                    miMatchCount++;
                                }
                            }
                            if (miMatchCount == paramsInfo.Length)
                            {
                                try
                                {
                                    // Invoke writes ref and out results back into the args array;
                                    // an overload that throws is skipped and the search continues
                                    // with the next one.
                                    result = miInfo.Invoke(null, args);
                                    return true;
                                }
                                catch (Exception excpetion)
                                {
                                }
                            }
                        }
                    }
                }
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Pairs an EdgeType with a value and a glitch flag; the parameterless constructor gives 0,
    /// EdgeType.NO_EDGE and false.
    /// </summary>
    public class EdgeData
    {
        private double m_EdgeValue;
        private EdgeType m_Type;
        public bool IsGlitchFound { get; set; }
        public double EdgeValue { get => m_EdgeValue; set => m_EdgeValue = value; }
        public EdgeType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }
        public EdgeData()
        {
            m_EdgeValue = 0;
            m_Type = EdgeType.NO_EDGE;
        }
        public EdgeData(double edgeVal, EdgeType type)
        {
            m_EdgeValue = edgeVal;
            m_Type = type;
        }
    }

    public class Edge
    {
        private EdgeType m_Type;
        private double m_Reference;
        private double m_Hysterisis;
        private double m_HighRef;
        private double m_LowRef;
        public EdgeType Type { get => m_Type; set => m_Type = value; }
        public double Reference { get => m_Reference; set => m_Reference = value; }
        public double Hysterisis { get => m_Hysterisis; set => m_Hysterisis = value; }

        /// <summary>
        /// Example: reference 1.5 with hysteresis 0.1 gives HighRef 1.6 and LowRef 1.4.
        /// </summary>
        public Edge(double absReference, double absHysterisys, EdgeType edgeType)
        {
            m_Reference = absReference;
            m_Hysterisis = absHysterisys;
            m_HighRef = m_Reference + m_Hysterisis;
            m_LowRef = m_Reference - m_Hysterisis;
            m_Type = edgeType;
        }

        /// <summary>
        /// Example: high 3.3, low 0, 50 percent reference and 10 percent hysteresis give Reference
        /// 1.65, Hysterisis 0.33, HighRef 1.98 and LowRef 1.32; Math.Abs keeps the hysteresis
        /// positive even when high is below low.
        /// </summary>
        public Edge(double percentReference, double percentHysterisys, double high, double low, EdgeType edgeType)
        {
            m_Reference = low + (((high - low) * (percentReference / 100)));
            m_Hysterisis = Math.Abs(((high - low) * (percentHysterisys / 100)));
            m_HighRef = m_Reference + m_Hysterisis;
            m_LowRef = m_Reference - m_Hysterisis;
            m_Type = edgeType;
        }

        /// <summary>
        /// HighRef and LowRef are computed only in the constructors, so setting Reference or
        /// Hysterisis afterwards leaves them unchanged unless they are set too.
        /// </summary>
        public double HighRef { get => m_HighRef; set => m_HighRef = value; }
        public double LowRef { get => m_LowRef; set => m_LowRef = value; }

        public override string ToString()
        {
            string result = string.Format("{0} Reference:{1} Hysterisis:{2}", this.Type, this.Reference, this.Hysterisis)
                            + string.Format(" HighRef:{0} LowRef:{1}", this.HighRef, this.LowRef);
            return result;
        }
    }

    /// <summary>
    /// Holds an identification string and a VISA resource name exactly as passed in, with no
    /// checks.
    /// </summary>
    public class TestEquipmentInfo
    {
        public string IdnValue;
        public string VisaName;
        public TestEquipmentInfo(string idn, string vName)
        {
            IdnValue = idn;
            VisaName = vName;
        }
    }

    /// <summary>
    /// Stores the start and end of a UI span as given; nothing enforces that start lies before end.
    /// </summary>
    public class EyeUI
    {
        public double StartOfUI;
        public double EndOfUI;

        public EyeUI(double start, double end)
        {
            StartOfUI = start;
            EndOfUI = end;
        }
    }
}
