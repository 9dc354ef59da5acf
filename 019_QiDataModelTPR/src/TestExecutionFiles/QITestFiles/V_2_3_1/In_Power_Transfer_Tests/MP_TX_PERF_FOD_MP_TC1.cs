/*
 * Six test classes run foreign-object-detection performance tests by wrapping the V_1_3_3 tests of
 * the same names and handing all validation to them. Each ExecuteTestcase follows the same steps.
 * It turns on temperature streaming and copies testCase, ObjComm and the shared
 * qIvalidationhelpers list into the wrapped instance. It prompts the operator about the thermomux
 * probes and, if the case is selected and the FOD query is confirmed, calls RUN_Load until it
 * succeeds, records the captured messages in the shared list, and turns streaming off. The plain
 * variants use CoilType.LOW_POWER_STANDARD and set QIHelper.IsFODTestEnabled, while the "a"
 * variants use CoilType.MID_POWER_1A and configure SRQ for MP and GP with the potential power
 * value.
 */
using System.Windows.Forms;

using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

using static QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC1;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_3_1.In_Power_Transfer_Tests
{
    /// <summary>
    /// Runs the low-power-standard coil load through the wrapped V_1_3_3 TC1, then delegates
    /// validation to it.
    /// </summary>
    public class MP_TX_PERF_FOD_MP_TC1 : TCExecutionAbstract
    {
        /// <summary>
        /// The wrapped test keeps the load-running and validation logic; ValidateTest and
        /// ValidateSubTest work on the context that ExecuteTestcase copies into it, so
        /// ExecuteTestcase is expected to run first.
        /// </summary>
        QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC1 testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC1();
        /// <summary>
        /// Nothing to prepare before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Always reports the setup as ready, so execution is never blocked here.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Returns the local Result, which no path assigns after its initial false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            //Start executing the test case
            bool Result = false;

            // Streaming stays on for the load run and is turned off again just before the method
            // returns.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            // Global flag set for the FOD run; this method does not reset it afterwards.
            QIHelper.IsFODTestEnabled = true;

            // Because the list reference is shared rather than copied, the helper added after the
            // load run lands in the same list the wrapped validation reads.
            testInstance.testCase = this.testCase;
            testInstance.ObjComm = this.ObjComm;
            testInstance.qIvalidationhelpers = this.qIvalidationhelpers;

            // Shown even when the case is not selected; its result is overwritten by the FOD query
            // below, so it only serves as an operator prompt.
            DialogResult objRes = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            // Unselected cases skip the load run, add no validation helper and only toggle
            // temperature streaming.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Only an OK answer to the FOD query runs the load; any other answer leaves
                // qIvalidationhelpers unchanged.
                objRes = ObjComm.objhelper.Show230FOMessages(testCase.TestCaseEnum, TestCaseAttributes.FOD_QUERY);
                if (objRes == DialogResult.OK)
                {
                    // Clears the global skip flag before the load loop starts.
                    CommonHelper.IsSkip_testCase = false;
                    // Repeats the same run with no count or timeout, so execution moves on only
                    // once RUN_Load returns true.
                    do
                    {

                        if (testInstance.RUN_Load(testCase.TestResultObject, CoilType.LOW_POWER_STANDARD, 60) == true)
                        {
                            break;
                        }
                    }
                    while (true);



                    // Captures the messages gathered by the load run as one validation helper and
                    // appends it to the shared list used by ValidateTest.
                    QIvalidationhelper qIvalidationhelper = new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow());
                    qIvalidationhelpers.Add(qIvalidationhelper);
                }

            }

            // Turns temperature streaming off on both the selected and unselected paths.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return Result;
        }

        /// <summary>
        /// Validation is done entirely by the wrapped V_1_3_3 test.
        /// </summary>
        public override bool ValidateTest()
        {

            return testInstance.ValidateTest();
        }



        /// <summary>
        /// Sub-test validation is passed straight to the wrapped instance with the same arguments.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            return testInstance.ValidateSubTest(testobj, QiPktData);


        }

    }


    /// <summary>
    /// Variant of TC1 that loads the mid-power 1A coil, leaves IsFODTestEnabled alone and
    /// configures SRQ MP/GP with the potential power value.
    /// </summary>
    public class MP_TX_PERF_FOD_MP_TC1a : TCExecutionAbstract
    {
        QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC1a testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC1a();
        /// <summary>
        /// Starts at 1250 and is recomputed from QIHelper.PotentialPowerValue once the FOD query is
        /// confirmed.
        /// </summary>
        double MaxLoad = 1250;
        int icount = 0;
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Same flow as TC1, except for the coil type, the MaxLoad calculation and the SRQ
        /// configuration that follows.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            //Start executing the test case
            bool Result = false;

            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;

            testInstance.testCase = this.testCase;
            testInstance.ObjComm = this.ObjComm;
            testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            DialogResult objRes = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            if (testCase.TestResultObject.m_IsSelected)
            {
                objRes = ObjComm.objhelper.Show230FOMessages(testCase.TestCaseEnum, TestCaseAttributes.FOD_QUERY);
                if (objRes == DialogResult.OK)
                {
                    // Scales the potential power value by 1000, divides by 12000 and multiplies by
                    // 1000 again.
                    MaxLoad = QIHelper.PotentialPowerValue * 1000 / 12000 * 1000;

                    CommonHelper.IsSkip_testCase = false;
                    do
                    {

                        // Retries the mid-power 1A coil load until RUN_Load reports success.
                        if (testInstance.RUN_Load(testCase.TestResultObject, CoilType.MID_POWER_1A, 60) == true)
                        {
                            break;
                        }
                    }
                    while (true);


                    // Stores the captured messages for ValidateTest in the list shared with the
                    // wrapped instance.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow()));
                }
                // Inside the selected branch but after the OK check, so SRQ MP and GP are
                // configured even when the FOD query is not confirmed, using the potential power
                // value cast to byte.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, (byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, (byte)QIHelper.PotentialPowerValue);
            }
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return Result;
        }

        /// <summary>
        /// Defers to the wrapped V_1_3_3 TC1a for the pass or fail decision.
        /// </summary>
        public override bool ValidateTest()
        {

            return testInstance.ValidateTest();
        }



        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            return testInstance.ValidateSubTest(testobj, QiPktData);
        }

    }

    /// <summary>
    /// Runs the low-power-standard coil load through the wrapped V_1_3_3 TC2, following the same
    /// steps as TC1.
    /// </summary>
    public class MP_TX_PERF_FOD_MP_TC2 : TCExecutionAbstract
    {
        QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC2 testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC2();
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// The order is the same as in TC1: enable streaming and the FOD flag, share context,
        /// prompt, run the load, capture messages, disable streaming.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            //Start executing the test case
            bool Result = false;
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            QIHelper.IsFODTestEnabled = true;
            testInstance.testCase = this.testCase;
            testInstance.ObjComm = this.ObjComm;
            testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            DialogResult objRes = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            if (testCase.TestResultObject.m_IsSelected)
            {
                objRes = ObjComm.objhelper.Show230FOMessages(testCase.TestCaseEnum, TestCaseAttributes.FOD_QUERY);
                if (objRes == DialogResult.OK)
                {
                    CommonHelper.IsSkip_testCase = false;
                    do
                    {

                        // Repeats until the wrapped run succeeds, so this call can block
                        // indefinitely.
                        if (testInstance.RUN_Load(testCase.TestResultObject, CoilType.LOW_POWER_STANDARD, 60) == true)
                        {
                            break;
                        }
                    }
                    while (true);

                    // One helper per confirmed run is appended to the shared list.
                    QIvalidationhelper qIvalidationhelper = new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow());
                    qIvalidationhelpers.Add(qIvalidationhelper);
                }

            }

            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return Result;
        }

        /// <summary>
        /// Both validation methods forward to the wrapped V_1_3_3 TC2.
        /// </summary>
        public override bool ValidateTest()
        {
            return testInstance.ValidateTest();
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return testInstance.ValidateSubTest(testobj, QiPktData);

        }
    }

    /// <summary>
    /// Mid-power 1A coil variant of TC2 that configures SRQ MP/GP only after a confirmed FOD query.
    /// </summary>
    public class MP_TX_PERF_FOD_MP_TC2a : TCExecutionAbstract
    {
        QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC2a testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC2a();
        double MaxLoad = 1250;
        int icount = 0;
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Unlike TC1a, SRQ configuration here sits inside the OK branch, so a declined FOD query
        /// leaves it untouched.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            //Start executing the test case
            bool Result = false;
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;

            testInstance.testCase = this.testCase;
            testInstance.ObjComm = this.ObjComm;
            testInstance.qIvalidationhelpers = this.qIvalidationhelpers;

            DialogResult objRes = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            if (testCase.TestResultObject.m_IsSelected)
            {
                objRes = ObjComm.objhelper.Show230FOMessages(testCase.TestCaseEnum, TestCaseAttributes.FOD_QUERY);
                if (objRes == DialogResult.OK)
                {
                    // Same scaling of the potential power value as in TC1a.
                    MaxLoad = QIHelper.PotentialPowerValue * 1000 / 12000 * 1000;

                    CommonHelper.IsSkip_testCase = false;
                    do
                    {
                        // Loops until the mid-power 1A load run through the wrapped TC2a returns
                        // true.
                        if (testInstance.RUN_Load(testCase.TestResultObject, CoilType.MID_POWER_1A, 60) == true)
                        {
                            break;
                        }
                    }
                    while (true);

                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow()));
                    // Runs after the captured messages have been stored, and only when the FOD
                    // query was confirmed.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, (byte)QIHelper.PotentialPowerValue);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, (byte)QIHelper.PotentialPowerValue);
                }

            }
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return Result;
        }

        /// <summary>
        /// Validation is delegated to the wrapped V_1_3_3 TC2a.
        /// </summary>
        public override bool ValidateTest()
        {
            return testInstance.ValidateTest();
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return testInstance.ValidateSubTest(testobj, QiPktData);
        }
    }

    /// <summary>
    /// Runs the low-power-standard coil load through the wrapped V_1_3_3 TC3, with the same flow as
    /// TC1.
    /// </summary>
    public class MP_TX_PERF_FOD_MP_TC3 : TCExecutionAbstract
    {
        QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC3 testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC3();
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Sets the FOD flag, shares context with the wrapped test, then retries the load run until
        /// it succeeds.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            //Start executing the test case
            bool Result = false;
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            QIHelper.IsFODTestEnabled = true;
            testInstance.testCase = this.testCase;
            testInstance.ObjComm = this.ObjComm;
            testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            DialogResult objRes = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            if (testCase.TestResultObject.m_IsSelected)
            {
                objRes = ObjComm.objhelper.Show230FOMessages(testCase.TestCaseEnum, TestCaseAttributes.FOD_QUERY);
                if (objRes == DialogResult.OK)
                {
                    CommonHelper.IsSkip_testCase = false;
                    do
                    {

                        if (testInstance.RUN_Load(testCase.TestResultObject, CoilType.LOW_POWER_STANDARD, 60) == true)
                        {
                            break;
                        }
                    }
                    while (true);

                    // Captures the messages after the successful run and adds them to the shared
                    // list for validation.
                    QIvalidationhelper qIvalidationhelper = new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow());
                    qIvalidationhelpers.Add(qIvalidationhelper);
                }

            }

            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return Result;
        }

        /// <summary>
        /// Both validation methods forward unchanged to the wrapped V_1_3_3 TC3.
        /// </summary>
        public override bool ValidateTest()
        {
            return testInstance.ValidateTest();
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            return testInstance.ValidateSubTest(testobj, QiPktData);


        }

    }

    /// <summary>
    /// Mid-power 1A coil variant of TC3 that also configures SRQ MP/GP with the potential power
    /// value.
    /// </summary>
    public class MP_TX_PERF_FOD_MP_TC3a : TCExecutionAbstract
    {
        QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC3a testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC3a();
        double MaxLoad = 1250;
        int icount = 0;
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// In this variant SRQ is configured before the captured messages are stored, the reverse
        /// of TC1a and TC2a.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            //Start executing the test case
            bool Result = false;
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;

            testInstance.testCase = this.testCase;
            testInstance.ObjComm = this.ObjComm;
            testInstance.qIvalidationhelpers = this.qIvalidationhelpers;

            DialogResult objRes = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            if (testCase.TestResultObject.m_IsSelected)
            {
                objRes = ObjComm.objhelper.Show230FOMessages(testCase.TestCaseEnum, TestCaseAttributes.FOD_QUERY);
                if (objRes == DialogResult.OK)
                {
                    // Recomputes MaxLoad from the potential power value after the FOD query is
                    // confirmed.
                    MaxLoad = QIHelper.PotentialPowerValue * 1000 / 12000 * 1000;

                    CommonHelper.IsSkip_testCase = false;
                    do
                    {
                        if (testInstance.RUN_Load(testCase.TestResultObject, CoilType.MID_POWER_1A, 60) == true)
                        {
                            break;
                        }
                    }
                    while (true);
                    // Configures SRQ MP and GP only on the confirmed path, passing the potential
                    // power value cast to byte.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, (byte)QIHelper.PotentialPowerValue);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, (byte)QIHelper.PotentialPowerValue);

                    // The message snapshot is taken after the SRQ configuration calls.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow()));
                }

            }
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return Result;
        }

        /// <summary>
        /// Delegates to the wrapped V_1_3_3 TC3a.
        /// </summary>
        public override bool ValidateTest()
        {

            return testInstance.ValidateTest();
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return testInstance.ValidateSubTest(testobj, QiPktData);
        }
    }

    /// <summary>
    /// Runs the low-power-standard coil load through the wrapped V_1_3_3 TC4, following the TC1
    /// flow.
    /// </summary>
    public class MP_TX_PERF_FOD_MP_TC4 : TCExecutionAbstract
    {
        QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC4 testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC4();
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Identical sequence to TC1, driving the wrapped TC4 instance.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            //Start executing the test case
            bool Result = false;
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            QIHelper.IsFODTestEnabled = true;
            testInstance.testCase = this.testCase;
            testInstance.ObjComm = this.ObjComm;
            testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            DialogResult objRes = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            if (testCase.TestResultObject.m_IsSelected)
            {
                objRes = ObjComm.objhelper.Show230FOMessages(testCase.TestCaseEnum, TestCaseAttributes.FOD_QUERY);
                if (objRes == DialogResult.OK)
                {
                    CommonHelper.IsSkip_testCase = false;
                    do
                    {

                        if (testInstance.RUN_Load(testCase.TestResultObject, CoilType.LOW_POWER_STANDARD, 60) == true)
                        {
                            break;
                        }
                    }
                    while (true);

                    // Appends one message snapshot per confirmed run for the wrapped validation to
                    // read.
                    QIvalidationhelper qIvalidationhelper = new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow());
                    qIvalidationhelpers.Add(qIvalidationhelper);
                }

            }

            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return Result;
        }

        /// <summary>
        /// Both validation methods return whatever the wrapped V_1_3_3 TC4 decides.
        /// </summary>
        public override bool ValidateTest()
        {

            return testInstance.ValidateTest();
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            return testInstance.ValidateSubTest(testobj, QiPktData);


        }

    }
}
