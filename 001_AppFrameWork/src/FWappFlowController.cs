/*
 * Defines hardware and test-group enumerations, plus an attribute that tags any code element with
 * a test execution group. The group defaults to Independent and is replaced only by the
 * constructor argument.
 */
using System;
using System.Linq;

namespace AppFrameWork
{
    public enum HardwareType
    {
        MPP_TPT = 0,
        MPP_TPR = 1,
        UUT = 2,
        COMMON = 3,
    }

    [System.AttributeUsage(System.AttributeTargets.All)]
    public class TestGrouping : System.Attribute
    {
        private	testExeGrp _testGrp = testExeGrp.Independent;

        public TestGrouping(testExeGrp grpTest)
        {
            this._testGrp = grpTest;
        }

        public virtual testExeGrp testGroup
        {
            get { return _testGrp; }
        }
    }
    
    public enum testExeGrp
    {
        Independent = 0,
        grp1 = 1,
        /// <summary>
        /// Has no explicit value, so it takes 2, one after grp1.
        /// </summary>
        mppInBPP
    }
}
