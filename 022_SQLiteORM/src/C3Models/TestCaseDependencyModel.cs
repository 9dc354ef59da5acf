/*
 * Holds a dependency on other tests by name, plus the required field values.
 */
using System.Collections.Generic;

namespace SQLiteORM.C3Models {
    public class TestCaseDependencyModel
    {
        public List<string> TestNames { get; set; }
        public Dictionary<string,object> RequiredFields { get; set; }
    }
}
