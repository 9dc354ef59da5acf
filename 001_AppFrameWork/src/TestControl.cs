/*
 * Maps string keys to Functions entries, each holding a beta flag. The map starts empty and uses
 * the default comparer, so key lookups are case-sensitive.
 */
using System.Collections.Generic;

namespace AppFrameWork
{
    public class TestControl
    {
        public Dictionary<string, Functions> _TestFunctioning;

        public TestControl()
        {
            _TestFunctioning = new Dictionary<string, Functions>();
        }
    }

    public class Functions
    {
        public bool BetaTag = false;

        public Functions(bool beta)
        {
            this.BetaTag = beta;
        }
    }
}
