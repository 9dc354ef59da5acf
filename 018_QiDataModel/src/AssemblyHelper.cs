using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QiBrowserAppUTFT
{
    /// <summary>
    /// Finds the unit-test methods written for one test case: the public methods declared by a loaded
    /// class named after the test, in the unit-test namespace of the app mode ("QiBrowserApp" + mode,
    /// e.g. QiBrowserAppUTFT). Methods marked [IgnoreUTFTMethod] are left out.
    /// </summary>
    public class AssemblyHelper
    {
        private readonly string m_Namespace;
        private readonly string m_TestName;

        public AssemblyHelper(string appMode, string testName)
        {
            m_Namespace = "QiBrowserApp" + appMode;
            m_TestName = testName;
        }

        public List<MethodInfo> GetMethodInfo()
        {
            List<MethodInfo> methods = new List<MethodInfo>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in types.Where(t => t.Name == m_TestName && t.Namespace != null && t.Namespace.StartsWith(m_Namespace)))
                {
                    methods.AddRange(type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly)
                        .Where(m => !m.IsSpecialName && m.GetCustomAttribute<AppFrameWork.IgnoreUTFTMethod>() == null));
                }
            }
            return methods;
        }
    }
}
