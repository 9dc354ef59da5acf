/*
 * Wraps thirteen configuration-phase test cases so they can run from this namespace. Each class
 * holds one instance of the same-named class in the V_2_2_1 Configuration_Phase_Tests namespace,
 * forwards every lifecycle call to it and returns its results unchanged. Only ExecuteTestcase
 * hands state across, assigning the wrapper's testCase, ObjComm and qIvalidationhelpers to the
 * inner instance before running it. The inner ValidateTest and ValidateSubTest then work from
 * those assigned members, so ExecuteTestcase must be called on a wrapper before its validation
 * methods.
 */
using AppFrameWork;
using LordeLix;
using TelroTraTPR;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Valmedex_250624_1
{      
    internal class TEST_PTX_CPX_CFG_S02_VMC_EPP_004 : TCExecutionAbstract
    {
        /// <summary>
        /// The fully qualified type name is required because, inside this class, the simple name
        /// would resolve to the wrapper itself.
        /// </summary>
        private readonly QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_004 testInstance;
        public TEST_PTX_CPX_CFG_S02_VMC_EPP_004() : base()
        {
            // The inner test is created once, after the base constructor runs, and stays for the
            // wrapper's lifetime because the field is readonly.
            this.testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_004();
        }
        public override void PreExecutionCheck()
        {
            this.testInstance.PreExecutionCheck();
        }

        public override bool PreValidationCheck()
        {
            return this.testInstance.PreValidationCheck();
        }
        public override bool ExecuteTestcase()
        {
            // These three assignments must come before the inner call, since the inner test reads
            // its testCase, ObjComm and helper list while it runs and again when it validates.
            this.testInstance.testCase = this.testCase;
            this.testInstance.ObjComm = this.ObjComm;
            this.testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            return this.testInstance.ExecuteTestcase();
        }
        public override bool ValidateTest()
        {
            // Returns the inner verdict unchanged; the wrapper adds no result handling of its own.
            return this.testInstance.ValidateTest();
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            return this.testInstance.ValidateSubTest(qITest, qIvalidationhelper);
        }
    }

    /// <summary>
    /// Delegates to the 005 configuration test in the same way as the 004 wrapper above.
    /// </summary>
    internal class TEST_PTX_CPX_CFG_S02_VMC_EPP_005 : TCExecutionAbstract
    {
        private readonly QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_005 testInstance;
        public TEST_PTX_CPX_CFG_S02_VMC_EPP_005() : base()
        {
            this.testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_005();
        }
        public override void PreExecutionCheck()
        {
            // Runs on the inner instance before ExecuteTestcase has assigned any of the wrapper's
            // members. The inner check therefore sees only what its own constructor set up.
            this.testInstance.PreExecutionCheck();
        }

        public override bool PreValidationCheck()
        {
            return this.testInstance.PreValidationCheck();
        }
        public override bool ExecuteTestcase()
        {
            // Only these three members are handed over. Any other state the inner test uses comes
            // from its own construction.
            this.testInstance.testCase = this.testCase;
            this.testInstance.ObjComm = this.ObjComm;
            this.testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            return this.testInstance.ExecuteTestcase();
        }
        public override bool ValidateTest()
        {
            return this.testInstance.ValidateTest();
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // The caller's result object and helper go straight through; the wrapper's own helper
            // list is not consulted here.
            return this.testInstance.ValidateSubTest(qITest, qIvalidationhelper);
        }
    }

    /// <summary>
    /// Delegates every call to the 006 configuration test.
    /// </summary>
    internal class TEST_PTX_CPX_CFG_S02_VMC_EPP_006 : TCExecutionAbstract
    {
        private readonly QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_006 testInstance;
        public TEST_PTX_CPX_CFG_S02_VMC_EPP_006() : base()
        {
            this.testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_006();
        }
        public override void PreExecutionCheck()
        {
            this.testInstance.PreExecutionCheck();
        }

        public override bool PreValidationCheck()
        {
            // The inner pre-validation verdict is returned as is, so the wrapper adds no
            // conditions of its own.
            return this.testInstance.PreValidationCheck();
        }
        public override bool ExecuteTestcase()
        {
            this.testInstance.testCase = this.testCase;
            this.testInstance.ObjComm = this.ObjComm;
            this.testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            return this.testInstance.ExecuteTestcase();
        }
        public override bool ValidateTest()
        {
            // Depends on the members assigned in ExecuteTestcase. If called first, the inner test
            // validates against whatever its constructor left in those members.
            return this.testInstance.ValidateTest();
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            return this.testInstance.ValidateSubTest(qITest, qIvalidationhelper);
        }
    }

    /// <summary>
    /// Delegates every call to the 007 configuration test.
    /// </summary>
    internal class TEST_PTX_CPX_CFG_S02_VMC_EPP_007 : TCExecutionAbstract
    {
        private readonly QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_007 testInstance;
        public TEST_PTX_CPX_CFG_S02_VMC_EPP_007() : base()
        {
            this.testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_007();
        }
        public override void PreExecutionCheck()
        {
            this.testInstance.PreExecutionCheck();
        }

        public override bool PreValidationCheck()
        {
            return this.testInstance.PreValidationCheck();
        }
        public override bool ExecuteTestcase()
        {
            // Reassigned on every call, so each run points the inner test at the wrapper's current
            // testCase and communication object.
            this.testInstance.testCase = this.testCase;
            this.testInstance.ObjComm = this.ObjComm;
            this.testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            return this.testInstance.ExecuteTestcase();
        }
        public override bool ValidateTest()
        {
            return this.testInstance.ValidateTest();
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Subtest grading is entirely the inner test's; the arguments are not inspected.
            return this.testInstance.ValidateSubTest(qITest, qIvalidationhelper);
        }
    }

    /// <summary>
    /// Delegates every call to the 008 configuration test.
    /// </summary>
    internal class TEST_PTX_CPX_CFG_S02_VMC_EPP_008 : TCExecutionAbstract
    {
        private readonly QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_008 testInstance;
        public TEST_PTX_CPX_CFG_S02_VMC_EPP_008() : base()
        {
            // Built with the inner class's parameterless constructor; no arguments or shared
            // objects are passed at construction.
            this.testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_008();
        }
        public override void PreExecutionCheck()
        {
            this.testInstance.PreExecutionCheck();
        }

        public override bool PreValidationCheck()
        {
            return this.testInstance.PreValidationCheck();
        }
        public override bool ExecuteTestcase()
        {
            this.testInstance.testCase = this.testCase;
            this.testInstance.ObjComm = this.ObjComm;
            this.testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            // The inner return value becomes the wrapper's execution result without change.
            return this.testInstance.ExecuteTestcase();
        }
        public override bool ValidateTest()
        {
            return this.testInstance.ValidateTest();
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            return this.testInstance.ValidateSubTest(qITest, qIvalidationhelper);
        }
    }

    /// <summary>
    /// Delegates every call to the 009 configuration test.
    /// </summary>
    internal class TEST_PTX_CPX_CFG_S02_VMC_EPP_009 : TCExecutionAbstract
    {
        private readonly QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_009 testInstance;
        public TEST_PTX_CPX_CFG_S02_VMC_EPP_009() : base()
        {
            this.testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_009();
        }
        public override void PreExecutionCheck()
        {
            // No wrapper-side setup happens here; any pre-execution work belongs to the inner
            // test.
            this.testInstance.PreExecutionCheck();
        }

        public override bool PreValidationCheck()
        {
            return this.testInstance.PreValidationCheck();
        }
        public override bool ExecuteTestcase()
        {
            // testCase is assigned first, then ObjComm, then the helper list, all before the inner
            // run starts.
            this.testInstance.testCase = this.testCase;
            this.testInstance.ObjComm = this.ObjComm;
            this.testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            return this.testInstance.ExecuteTestcase();
        }
        public override bool ValidateTest()
        {
            return this.testInstance.ValidateTest();
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            return this.testInstance.ValidateSubTest(qITest, qIvalidationhelper);
        }
    }

    /// <summary>
    /// Delegates every call to the 010 configuration test.
    /// </summary>
    internal class TEST_PTX_CPX_CFG_S02_VMC_EPP_010 : TCExecutionAbstract
    {
        private readonly QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_010 testInstance;
        public TEST_PTX_CPX_CFG_S02_VMC_EPP_010() : base()
        {
            this.testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_010();
        }
        public override void PreExecutionCheck()
        {
            this.testInstance.PreExecutionCheck();
        }

        public override bool PreValidationCheck()
        {
            // Passes the inner decision through, so whether validation may proceed is decided by
            // the 010 test alone.
            return this.testInstance.PreValidationCheck();
        }
        public override bool ExecuteTestcase()
        {
            this.testInstance.testCase = this.testCase;
            this.testInstance.ObjComm = this.ObjComm;
            this.testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            return this.testInstance.ExecuteTestcase();
        }
        public override bool ValidateTest()
        {
            return this.testInstance.ValidateTest();
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            return this.testInstance.ValidateSubTest(qITest, qIvalidationhelper);
        }
    }

    /// <summary>
    /// Delegates every call to the 001 configuration test, although it is declared after the 010
    /// wrapper.
    /// </summary>
    internal class TEST_PTX_CPX_CFG_S02_VMC_EPP_001 : TCExecutionAbstract
    {
        private readonly QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_001 testInstance;
        public TEST_PTX_CPX_CFG_S02_VMC_EPP_001() : base()
        {
            this.testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_001();
        }
        public override void PreExecutionCheck()
        {
            this.testInstance.PreExecutionCheck();
        }

        public override bool PreValidationCheck()
        {
            return this.testInstance.PreValidationCheck();
        }
        public override bool ExecuteTestcase()
        {
            // Without these assignments, the inner test would run with whatever testCase, ObjComm
            // and helper list its own constructor gave it.
            this.testInstance.testCase = this.testCase;
            this.testInstance.ObjComm = this.ObjComm;
            this.testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            return this.testInstance.ExecuteTestcase();
        }
        public override bool ValidateTest()
        {
            return this.testInstance.ValidateTest();
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            return this.testInstance.ValidateSubTest(qITest, qIvalidationhelper);
        }
    }

    /// <summary>
    /// Delegates every call to the 011 configuration test.
    /// </summary>
    internal class TEST_PTX_CPX_CFG_S02_VMC_EPP_011 : TCExecutionAbstract
    {
        private readonly QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_011 testInstance;
        public TEST_PTX_CPX_CFG_S02_VMC_EPP_011() : base()
        {
            this.testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_011();
        }
        public override void PreExecutionCheck()
        {
            // Forwarded before any state transfer, like the other pre-execution checks in this
            // namespace.
            this.testInstance.PreExecutionCheck();
        }

        public override bool PreValidationCheck()
        {
            return this.testInstance.PreValidationCheck();
        }
        public override bool ExecuteTestcase()
        {
            this.testInstance.testCase = this.testCase;
            this.testInstance.ObjComm = this.ObjComm;
            this.testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            // Execution and result recording happen inside the 011 test; the wrapper only supplies
            // the three members beforehand.
            return this.testInstance.ExecuteTestcase();
        }
        public override bool ValidateTest()
        {
            return this.testInstance.ValidateTest();
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            return this.testInstance.ValidateSubTest(qITest, qIvalidationhelper);
        }
    }

    /// <summary>
    /// Delegates every call to the 012 configuration test.
    /// </summary>
    internal class TEST_PTX_CPX_CFG_S02_VMC_EPP_012 : TCExecutionAbstract
    {
        private readonly QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_012 testInstance;
        public TEST_PTX_CPX_CFG_S02_VMC_EPP_012() : base()
        {
            this.testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_012();
        }
        public override void PreExecutionCheck()
        {
            this.testInstance.PreExecutionCheck();
        }

        public override bool PreValidationCheck()
        {
            // Returns the 012 test's own decision unchanged.
            return this.testInstance.PreValidationCheck();
        }
        public override bool ExecuteTestcase()
        {
            this.testInstance.testCase = this.testCase;
            this.testInstance.ObjComm = this.ObjComm;
            this.testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            // The helper list is assigned before the call so that the 012 test's later
            // ValidateTest reads it through its own member.
            return this.testInstance.ExecuteTestcase();
        }
        public override bool ValidateTest()
        {
            return this.testInstance.ValidateTest();
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            return this.testInstance.ValidateSubTest(qITest, qIvalidationhelper);
        }
    }

    /// <summary>
    /// Delegates every call to the 013 configuration test.
    /// </summary>
    internal class TEST_PTX_CPX_CFG_S02_VMC_EPP_013 : TCExecutionAbstract
    {
        private readonly QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_013 testInstance;
        public TEST_PTX_CPX_CFG_S02_VMC_EPP_013() : base()
        {
            this.testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_013();
        }
        public override void PreExecutionCheck()
        {
            this.testInstance.PreExecutionCheck();
        }

        public override bool PreValidationCheck()
        {
            return this.testInstance.PreValidationCheck();
        }
        public override bool ExecuteTestcase()
        {
            // Same three-member handover as the other wrappers, required before the 013 test runs.
            this.testInstance.testCase = this.testCase;
            this.testInstance.ObjComm = this.ObjComm;
            this.testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            return this.testInstance.ExecuteTestcase();
        }
        public override bool ValidateTest()
        {
            return this.testInstance.ValidateTest();
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Passes the caller's result and helper through; this wrapper keeps no state of its
            // own besides the inner instance.
            return this.testInstance.ValidateSubTest(qITest, qIvalidationhelper);
        }
    }

    /// <summary>
    /// Delegates every call to the 014 configuration test.
    /// </summary>
    internal class TEST_PTX_CPX_CFG_S02_VMC_EPP_014 : TCExecutionAbstract
    {
        private readonly QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_014 testInstance;
        public TEST_PTX_CPX_CFG_S02_VMC_EPP_014() : base()
        {
            this.testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_014();
        }
        public override void PreExecutionCheck()
        {
            this.testInstance.PreExecutionCheck();
        }

        public override bool PreValidationCheck()
        {
            return this.testInstance.PreValidationCheck();
        }
        public override bool ExecuteTestcase()
        {
            // The handover must happen here, since this is the only method that sets the inner
            // test's testCase, ObjComm and helper list.
            this.testInstance.testCase = this.testCase;
            this.testInstance.ObjComm = this.ObjComm;
            this.testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            return this.testInstance.ExecuteTestcase();
        }
        public override bool ValidateTest()
        {
            // Valid only after ExecuteTestcase on this wrapper, which gave the inner test its
            // members.
            return this.testInstance.ValidateTest();
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            return this.testInstance.ValidateSubTest(qITest, qIvalidationhelper);
        }
    }

    /// <summary>
    /// Delegates every call to the 015 configuration test, the last wrapper in this namespace.
    /// </summary>
    internal class TEST_PTX_CPX_CFG_S02_VMC_EPP_015 : TCExecutionAbstract
    {
        private readonly QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_015 testInstance;
        public TEST_PTX_CPX_CFG_S02_VMC_EPP_015() : base()
        {
            this.testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests.TEST_PTX_CPX_CFG_S02_VMC_EPP_015();
        }
        public override void PreExecutionCheck()
        {
            this.testInstance.PreExecutionCheck();
        }

        public override bool PreValidationCheck()
        {
            return this.testInstance.PreValidationCheck();
        }
        public override bool ExecuteTestcase()
        {
            // Assigns the wrapper's testCase, ObjComm and helper list to the 015 test just before
            // it runs.
            this.testInstance.testCase = this.testCase;
            this.testInstance.ObjComm = this.ObjComm;
            this.testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            return this.testInstance.ExecuteTestcase();
        }
        public override bool ValidateTest()
        {
            return this.testInstance.ValidateTest();
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Forwards subtest grading to the 015 test and returns its result as is.
            return this.testInstance.ValidateSubTest(qITest, qIvalidationhelper);
        }
    }
}
