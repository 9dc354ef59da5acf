/*
 * Each class wraps one test object from the V_1_3_3 namespace, hands it this object's test case,
 * communication object and helper collection, and forwards ValidateTest and ValidateSubTest to it.
 * ExecuteTestcase shows a probe-connection prompt first. Then, only when the result object is
 * selected and the instruction dialog returns OK, it clears the static skip flag, drives the
 * wrapped load or RunFOD step and records a QIvalidationhelper from the latest messages. The MP_TX
 * classes switch the temperature stream on before this and off after it. TC4a, TC5a and TC6a load
 * the Full_Frequency_Sweep coil and then call ConfigSRQMP and ConfigSRQGP with the potential power
 * value.
 */
using System.Xml.Serialization;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_3_1.In_Power_Transfer_Tests
{
    /// <summary>
    /// Reuses the V_1_3_3 class of the same name for the load run and validation. It adds a
    /// Full_Frequency_Sweep load loop and two ConfigSRQ calls after it.
    /// </summary>
    public class MP_TX_PERF_FOD_MP_TC4a : TCExecutionAbstract
    {
       /// <summary>
       /// Does the actual load run and validation. Its testCase, ObjComm and qIvalidationhelpers
       /// are set only in ExecuteTestcase, so ExecuteTestcase must run before ValidateTest or
       /// ValidateSubTest if the wrapped object is to see this test's data.
       /// </summary>
       private QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC4a testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC4a();
        /// <summary>
        /// Replaced in ExecuteTestcase by a value scaled from QIHelper.PotentialPowerValue; 1250 is
        /// what that scaling gives for a value of 15.
        /// </summary>
        double MaxLoad = 1250.00;
        int icount = 0;
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// Always returns true, so nothing in this class blocks validation from being reached.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// The returned value is retval, which no step in this method changes from false. The work
        /// that matters is the side effects: the wrapped load run and the helper added to
        /// qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
          
            bool retval = false;
            // Stays on through both prompts and the load loop, and is switched off only just
            // before returning.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            // These three assignments come before any dialog or load call, so RUN_Load and the
            // later forwarded validation work with the objects assigned here.
            testInstance.testCase = this.testCase;
            testInstance.ObjComm = this.ObjComm;
            testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            // Shown whether or not the test is selected. Its result is overwritten by the
            // instruction dialog below and is never checked.
            DialogResult dr = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, null);
            // An unselected test skips the instruction dialog, the load run and the helper
            // recording. Only the probe prompt and the temperature stream toggling still happen.
            if (testCase.TestResultObject.m_IsSelected)
            {                
                // Shows the instructions tied to this test's enum. Any result other than OK ends
                // the run without loading, without ConfigSRQ calls and without recording a helper.
                dr = ObjComm.objhelper.Show230FOMessages(testCase.TestCaseEnum,TestCaseAttributes.Instructions_Other_MsgBoxButtons);
                if (dr == DialogResult.OK)
                {
                    // Worked example for a potential power of 15: 15 × 1000 = 15000, then / 12000
                    // = 1.25, then × 1000 = 1250, which equals the field's starting value. A value
                    // of 5 gives about 416.67.
                    MaxLoad = QIHelper.PotentialPowerValue * 1000.00 / 12000.00 * 1000.00;
                    // The flag is static and shared across test cases, so it is set to false here,
                    // right before the load run, rather than relying on its previous value.
                    CommonHelper.IsSkip_testCase = false;
                    // Calls RUN_Load again and again until it returns true, with no delay and no
                    // attempt limit, so the method moves on only after a successful run. The sweep
                    // coil type and 60 are passed unchanged on every attempt.
                    while (testInstance.RUN_Load(testCase.TestResultObject, CoilType.Full_Frequency_Sweep, 60) == false)
                    {
                        
                    }
                    // Captures the messages GetupdatedmsgsforPre_Inpow returns at this moment,
                    // tagged NONE and UUT. In this class the helper is recorded before the
                    // ConfigSRQ calls, whereas TC5a and TC6a record it after them.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.NONE, CoilType.UUT));
                    // Casting through byte limits the value passed to the range 0 to 255 before it
                    // is widened to int. MP and GP are configured with the same value and the same
                    // false flag, MP first.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, (int)(byte)QIHelper.PotentialPowerValue);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, (int)(byte)QIHelper.PotentialPowerValue);
                }
               
            }
            // Reached on both the selected and unselected paths, so the stream is switched off
            // whenever the method returns normally.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return retval;
        }
        public override bool ValidateTest()
        {
            // Validation belongs entirely to the wrapped object, working from the test case and
            // helper collection assigned in ExecuteTestcase.
            return testInstance.ValidateTest();
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Forwards each sub-test check unchanged, with the same result object and helper.
            return testInstance.ValidateSubTest(testobj, QiPktData);
        }
    }

    /// <summary>
    /// Same flow as TC4a, but it loads the MP coil, sets the static FOD flag and makes no ConfigSRQ
    /// calls.
    /// </summary>
    public class MP_TX_PERF_FOD_MP_TC5 : TCExecutionAbstract
    {
       /// <summary>
       /// Wraps the V_1_3_3 class of the same name; it is wired up only inside ExecuteTestcase.
       /// </summary>
       private QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC5 testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC5();
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
           
            bool retval = false;
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            // Set before the run and not reset anywhere in this method, so the static flag stays
            // true for whatever runs afterwards.
            QIHelper.IsFODTestEnabled = true;
            testInstance.testCase = this.testCase;
            testInstance.ObjComm = this.ObjComm;
            // Wiring happens after the FOD flag is set but before any dialog, so the wrapped
            // object already shares this test's data when the load loop begins.
            testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            DialogResult dr = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, null);
            if (testCase.TestResultObject.m_IsSelected)
            {                
                dr = ObjComm.objhelper.Show230FOMessages(testCase.TestCaseEnum, TestCaseAttributes.Instructions_Other_MsgBoxButtons);
                if (dr == DialogResult.OK)
                {
                    CommonHelper.IsSkip_testCase = false;
                    // Retries on the MP coil with 60 until RUN_Load returns true. There is no
                    // attempt limit, so the method returns only after a successful run.
                    while (testInstance.RUN_Load(testCase.TestResultObject, CoilType.MP, 60) == false)
                    {
                        
                    }
                    // The helper is added only after the loop has succeeded, so it holds the
                    // messages gathered after a successful MP run.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.NONE, CoilType.UUT));
                }
                
            }
            // Turns off the stream switched on at the start. The FOD flag set earlier is left as
            // it is.
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return retval;
        }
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
    /// Follows TC4a's steps with the V_1_3_3 TC5a object. The difference is that the helper is
    /// recorded after both ConfigSRQ calls rather than before them.
    /// </summary>
    public class MP_TX_PERF_FOD_MP_TC5a : TCExecutionAbstract
    {
        /// <summary>
        /// Wraps the V_1_3_3 class of the same name; validation later depends on the fields
        /// ExecuteTestcase assigns to it.
        /// </summary>
        private QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC5a testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC5a();
        /// <summary>
        /// Overwritten in ExecuteTestcase with the potential power value × 1000 / 12000 × 1000;
        /// 1250 corresponds to a value of 15.
        /// </summary>
        double MaxLoad = 1250.00;
        int icount = 0;
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
           
            bool retval = false;
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            testInstance.testCase = this.testCase;
            testInstance.ObjComm = this.ObjComm;
            testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            DialogResult dr = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, null);
            if (testCase.TestResultObject.m_IsSelected)
            {                
                dr = ObjComm.objhelper.Show230FOMessages(testCase.TestCaseEnum, TestCaseAttributes.Instructions_Other_MsgBoxButtons);
                if (dr == DialogResult.OK)
                {
                    // Worked example: a potential power of 12 gives 12 × 1000 / 12000 = 1, then ×
                    // 1000 = 1000.
                    MaxLoad = QIHelper.PotentialPowerValue * 1000.00 / 12000.00 * 1000.00;
                    CommonHelper.IsSkip_testCase = false;
                    // Loops until RUN_Load succeeds on the sweep coil with 60; nothing after it
                    // runs until that happens.
                    while (testInstance.RUN_Load(testCase.TestResultObject, CoilType.Full_Frequency_Sweep, 60) == false)
                    {
                        
                    }
                    // Both calls take the potential power narrowed through byte to 0–255, and they
                    // come before the helper is recorded below.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, (int)(byte)QIHelper.PotentialPowerValue);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, (int)(byte)QIHelper.PotentialPowerValue);
                    // Reads the updated messages only after ConfigSRQMP and ConfigSRQGP have run,
                    // so the helper reflects the state after both configurations.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.NONE, CoilType.UUT));
               }
               
            }
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return retval;
        }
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
    /// An MP coil run like TC5, but it passes 80 as the third RUN_Load argument. It is the only
    /// non-sweep class in this file to pass 80.
    /// </summary>
    public class MP_TX_PERF_FOD_MP_TC6 : TCExecutionAbstract
    {
       private QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC6 testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC6();
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
           
            bool retval = false;
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            // Static FOD flag set before the run and left true when the method returns.
            QIHelper.IsFODTestEnabled = true;
            testInstance.testCase = this.testCase;
            testInstance.ObjComm = this.ObjComm;
            testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            DialogResult dr = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, null);
            if (testCase.TestResultObject.m_IsSelected)
            {                
                dr = ObjComm.objhelper.Show230FOMessages(testCase.TestCaseEnum,TestCaseAttributes.Instructions_Other_MsgBoxButtons);
                if (dr == DialogResult.OK)
                {
                    CommonHelper.IsSkip_testCase = false;
                    // Same retry-until-true loop as TC5, with 80 in place of 60 on every attempt.
                    while (testInstance.RUN_Load(testCase.TestResultObject, CoilType.MP, 80) == false)
                    {
                        
                    }
                    // Recorded only on the OK path, after the loop has exited with a successful
                    // RUN_Load.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.NONE, CoilType.UUT));
                }
               
            }
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return retval;
        }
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
    /// Sweep variant that passes 80 to RUN_Load. Otherwise its steps and their order match TC5a,
    /// including recording the helper after the ConfigSRQ calls.
    /// </summary>
    public class MP_TX_PERF_FOD_MP_TC6a : TCExecutionAbstract
    {
       private QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC6a testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC6a();
        /// <summary>
        /// Overwritten in ExecuteTestcase from the potential power value, using the same scaling as
        /// TC4a and TC5a.
        /// </summary>
        double MaxLoad = 1250.00;
        int icount = 0;
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            
            bool retval = false;
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            testInstance.testCase = this.testCase;
            testInstance.ObjComm = this.ObjComm;
            testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            DialogResult dr = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, null);
            if (testCase.TestResultObject.m_IsSelected)
            {                
                dr = ObjComm.objhelper.Show230FOMessages(testCase.TestCaseEnum, TestCaseAttributes.Instructions_Other_MsgBoxButtons);
                if (dr == DialogResult.OK)
                {
                    // Same scaling as the other sweep classes: potential power × 1000 / 12000 ×
                    // 1000, so 15 gives 1250.
                    MaxLoad = QIHelper.PotentialPowerValue * 1000.00 / 12000.00 * 1000.00;
                    CommonHelper.IsSkip_testCase = false;
                    // Retries on the sweep coil with 80 until RUN_Load returns true, with no
                    // attempt limit.
                    while (testInstance.RUN_Load(testCase.TestResultObject, CoilType.Full_Frequency_Sweep, 80) == false)
                    {
                        
                    }
                    // Uses the same byte-narrowed potential power for MP and then GP before the
                    // helper is captured.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, (int)(byte)QIHelper.PotentialPowerValue);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, (int)(byte)QIHelper.PotentialPowerValue);
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.NONE, CoilType.UUT));
                }
                
            }
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return retval;
        }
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
    /// Named TC8, but it wraps the V_1_3_3 MP_TX_PERF_FOD_MP_TC2 class, so loading and validation
    /// follow that class's logic. This class runs it on the MP coil with 60.
    /// </summary>
    public class MP_TX_PERF_FOD_MP_TC8 : TCExecutionAbstract
    {
       /// <summary>
       /// Because this is the TC2 class, every call forwarded from this class, including
       /// ValidateSubTest, runs TC2's code.
       /// </summary>
       private QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC2 testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC2();
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            
            bool retval = false;
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            QIHelper.IsFODTestEnabled = true;
            testInstance.testCase = this.testCase;
            testInstance.ObjComm = this.ObjComm;
            testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            DialogResult dr = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, null);
            if (testCase.TestResultObject.m_IsSelected)
            {                
                dr = ObjComm.objhelper.Show230FOMessages(testCase.TestCaseEnum, TestCaseAttributes.Instructions_Other_MsgBoxButtons);
                if (dr == DialogResult.OK)
                {
                    CommonHelper.IsSkip_testCase = false;
                    // Retries on the MP coil with 60 until the wrapped TC2 object's RUN_Load
                    // returns true.
                    while (testInstance.RUN_Load(testCase.TestResultObject, CoilType.MP, 60) == false) 
                    {
                        
                    }
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.NONE, CoilType.UUT));
                }
               
            }
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return retval;
        }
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
    /// Named TC9, but it wraps the V_1_3_3 MP_TX_PERF_FOD_MP_TC3 class. Execution takes the MP coil
    /// path with 60 and sets the FOD flag.
    /// </summary>
    public class MP_TX_PERF_FOD_MP_TC9 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the TC3 instance that receives the load run and all validation calls from this
        /// class.
        /// </summary>
        private QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC3 testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC3();
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            
            bool retval = false;
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            QIHelper.IsFODTestEnabled = true;
            testInstance.testCase = this.testCase;
            testInstance.ObjComm = this.ObjComm;
            testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            DialogResult dr = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, null);
            if (testCase.TestResultObject.m_IsSelected)
            {                
                dr = ObjComm.objhelper.Show230FOMessages(testCase.TestCaseEnum, TestCaseAttributes.Instructions_Other_MsgBoxButtons);
                if (dr == DialogResult.OK)
                {
                    CommonHelper.IsSkip_testCase = false;
                    // Retries on the MP coil with 60 until RUN_Load returns true; the helper below
                    // is added only after that.
                    while (testInstance.RUN_Load(testCase.TestResultObject, CoilType.MP, 60) == false)
                    {
                    }
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.NONE, CoilType.UUT));
                }
                
            }
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return retval;
        }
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
    /// Named TC7, but it wraps the V_1_3_3 MP_TX_PERF_FOD_MP_TC1 class. Its execution path matches
    /// TC8 and TC9 apart from the wrapped type.
    /// </summary>
    public class MP_TX_PERF_FOD_MP_TC7 : TCExecutionAbstract
    {
       /// <summary>
       /// Holds the TC1 instance; ValidateTest and ValidateSubTest below are answered by TC1's
       /// code.
       /// </summary>
       private QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC1 testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.MP_TX_PERF_FOD_MP_TC1();
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            
            bool retval = false;
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
            QIHelper.IsFODTestEnabled = true;
            testInstance.testCase = this.testCase;
            testInstance.ObjComm = this.ObjComm;
            testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            DialogResult dr = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, null);
            if (testCase.TestResultObject.m_IsSelected)
            {                
                dr = ObjComm.objhelper.Show230FOMessages(testCase.TestCaseEnum, TestCaseAttributes.Instructions_Other_MsgBoxButtons);
                if (dr == DialogResult.OK)
                {
                    CommonHelper.IsSkip_testCase = false;
                    // MP coil, 60, repeated until the wrapped TC1 object reports success.
                    while (testInstance.RUN_Load(testCase.TestResultObject, CoilType.MP, 60) == false)
                    {
                        
                    }
                   qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.NONE, CoilType.UUT));
                }
                
            }
            FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = false;
            return retval;
        }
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
    /// Calls RunFOD once, with no retry loop. It neither toggles the temperature stream nor sets
    /// the FOD flag, though it shows the same probe prompt as the MP_TX classes.
    /// </summary>
    public class Test_25a : TCExecutionAbstract
    {
        private QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.Test_25a testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.Test_25a();
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            // The wrapped object is wired before any prompt, so RunFOD and the later validation
            // use this test's case, communication object and helper collection.
            testInstance.testCase = this.testCase;
            testInstance.ObjComm = this.ObjComm;
            testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            bool retval = false;
            DialogResult dr = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, null);
            if (testCase.TestResultObject.m_IsSelected)
            {                
                // A result other than OK leaves RunFOD uncalled and no helper recorded, just as in
                // the MP_TX classes.
                dr = ObjComm.objhelper.Show230FOMessages(testCase.TestCaseEnum, TestCaseAttributes.Instructions_Other_MsgBoxButtons);
                if (dr == DialogResult.OK)
                {
                    CommonHelper.IsSkip_testCase = false;
                    // Called a single time with 1000, the result object and 60. Nothing here
                    // checks its outcome before the helper is recorded.
                    testInstance.RunFOD(1000, testCase.TestResultObject, 60);
                    // Tagged MediumPower instead of UUT, as in the other two Test_25 classes.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.NONE, CoilType.MediumPower));
                }
                
            }

            return retval;
        }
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
    /// Same steps and arguments as Test_25a, but it wraps the V_1_3_3 Test_25a1 class, so only
    /// validation and the RunFOD behaviour can differ.
    /// </summary>
    public class Test_25a1 : TCExecutionAbstract
    {
       private QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.Test_25a1 testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.Test_25a1();
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            testInstance.testCase = this.testCase;
            testInstance.ObjComm = this.ObjComm;
            testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            bool retval = false;
            DialogResult dr = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, null);
            if (testCase.TestResultObject.m_IsSelected)
            {                
                dr = ObjComm.objhelper.Show230FOMessages(testCase.TestCaseEnum, TestCaseAttributes.Instructions_Other_MsgBoxButtons);
                if (dr == DialogResult.OK)
                {
                    CommonHelper.IsSkip_testCase = false;
                    // Single RunFOD call with 1000 and 60, identical to Test_25a. The helper below
                    // is recorded regardless of what it does.
                    testInstance.RunFOD(1000, testCase.TestResultObject, 60);
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.NONE, CoilType.MediumPower));
                }
                
            }

            return retval;
        }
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
    /// Same steps and arguments as Test_25a, but it wraps the V_1_3_3 Test_25a2 class.
    /// </summary>
    public class Test_25a2 : TCExecutionAbstract
    {
       private QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.Test_25a2 testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests.Test_25a2();
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            testInstance.testCase = this.testCase;
            testInstance.ObjComm = this.ObjComm;
            testInstance.qIvalidationhelpers = this.qIvalidationhelpers;
            bool retval = false;
            DialogResult dr = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, null);
            if (testCase.TestResultObject.m_IsSelected)
            {                
                dr = ObjComm.objhelper.Show230FOMessages(testCase.TestCaseEnum, TestCaseAttributes.Instructions_Other_MsgBoxButtons);
                if (dr == DialogResult.OK)
                {
                    CommonHelper.IsSkip_testCase = false;
                    // Single RunFOD call with 1000 and 60. There is no temperature stream toggling
                    // around it in this class.
                    testInstance.RunFOD(1000, testCase.TestResultObject, 60);
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.NONE, CoilType.MediumPower));
                }
                
            }

            return retval;
        }
        public override bool ValidateTest()
        {
            return testInstance.ValidateTest();
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Forwards the sub-test check to the wrapped Test_25a2 object, which holds the helpers
            // recorded with the MediumPower tag.
            return testInstance.ValidateSubTest(testobj, QiPktData);
        }
    }
}
