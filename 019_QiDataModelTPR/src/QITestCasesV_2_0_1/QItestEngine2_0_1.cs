/*
 * Runs the selected test cases of the QITestCasesV_2_0_1 namespace and supplies thirteen of those
 * test cases as thin wrapper classes. Each wrapper builds the same-named class from the
 * QITestCasesV_1_3_2 namespace in its constructor. When executed, it hands that object the current
 * TestCaseDetails, copies back its validation helper list, and forwards validation to it.
 * QItestEngine2_0_1.ExecuteQiTestcases walks the test list, finds each selected test's class by
 * name through reflection, and drives it through the coil checks, the coil prompt, execution, load
 * reset, trace validation and result roll-up. The engine sets ObjComm and testCase on a wrapper
 * before ExecuteTestcase and calls ValidateTest only afterwards, on the same object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using QiDataModelTPR.QITestCasesV_1_3_2;
using static QiDataModelTPR.ModuleHelperTPR;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    #region TD10_1_4_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC1a
    /// <summary>
    /// Wrapper that runs the QITestCasesV_1_3_2 class of the same name. The engine finds this class
    /// by matching its name to TestCaseEnum.ToString(), so renaming it breaks the lookup.
    /// </summary>
    public class TD_10_1_4_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC1a : iTestCase
    {
        /// <summary>
        /// The wrapped instance that does the work; every wrapper the engine activates builds a
        /// fresh one in its constructor.
        /// </summary>
        QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_4_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC1a reflectionTestObj;
        #region Data Members
        /// <summary>QI_TesterCommCfg class object- to hold Test detail information</summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>TestCaseDetails class object - to hold Test detail information</summary>
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Holds the wrapped object's validation helper list after ExecuteTestcase; until then it
        /// is the empty list made in the constructor.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #region Functions
        /// <summary>
        /// This method implements default constructor of this class
        /// </summary>
        public TD_10_1_4_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC1a()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_4_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC1a();
            // The engine overwrites this with its own communication object through ObjComm before
            // execution.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// This function executes the test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            var result = false;
            // The test details must reach the wrapped object before it runs; the engine sets
            // testCase just before calling this method.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Shares the wrapped object's list reference, so the engine's CheckPingInTrace and
            // ValidateSSCheck see the entries produced by the run. If the wrapped call throws,
            // this line is skipped and the earlier list stays.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;

            // Returns the local false; the engine ignores this value and reads outcomes from
            // testObj.TestResultObject instead.
            return result;
        }
        /// <summary>
        /// This function validates the test case
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            var result = false;
            // Forwards to the wrapped object made in the constructor, so it belongs after
            // ExecuteTestcase on this same wrapper instance.
            reflectionTestObj.ValidateTest();
            return result;
        }
        #endregion
    }
    #endregion
    #region TD10_1_5_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC2
    /// <summary>
    /// Wrapper delegating to the same-named QITestCasesV_1_3_2 class; its name must equal the
    /// matching TestCaseEnum value for the engine to run it.
    /// </summary>
    public class TD_10_1_5_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC2 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_5_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC2 reflectionTestObj;
        #region Data Members
        /// <summary>QI_TesterCommCfg class object- to hold Test detail information</summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>TestCaseDetails class object - to hold Test detail information</summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Replaced by the wrapped object's helper list once ExecuteTestcase completes.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #region Functions

        /// <summary>
        /// The parameterless constructor is what Activator.CreateInstance in the engine calls.
        /// </summary>
        public TD_10_1_5_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC2()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_5_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC2();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            var result = false;
            // Passes the details the engine assigned through testCase; if they were never set,
            // null is passed on.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Copies the helper list reference only after the wrapped run returns normally.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }
        public bool ValidateTest()
        {
            // The local false is returned whatever the wrapped validation does.
            var result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
        #endregion
    }
    #endregion
    #region TD10_1_6_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC2a
    /// <summary>
    /// Wrapper for the same-named QITestCasesV_1_3_2 test; all work is forwarded to that object.
    /// </summary>
    public class TD_10_1_6_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC2a : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_6_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC2a reflectionTestObj;
        #region Data Members
        /// <summary>QI_TesterCommCfg class object- to hold Test detail information</summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>TestCaseDetails class object - to hold Test detail information</summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #region Functions

        /// <summary>
        /// Each activation creates its own wrapped object, so no run state is shared between engine
        /// passes.
        /// </summary>
        public TD_10_1_6_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC2a()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_6_MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC2a();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            var result = false;
            // Order matters: testCase is handed over before the wrapped ExecuteTestcase reads it.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // After this, qIvalidationhelpers returns the list the wrapped object filled, which
            // the engine validates against.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }
        public bool ValidateTest()
        {
            var result = false;
            // Valid only after ExecuteTestcase on this instance, since it acts on the same wrapped
            // object.
            reflectionTestObj.ValidateTest();
            return result;
        }
        #endregion
    }
    #endregion
    #region TD10_1_7_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1
    /// <summary>
    /// Wrapper resolved by the engine from the TestCaseEnum name; it forwards execution and
    /// validation to the same-named QITestCasesV_1_3_2 class.
    /// </summary>
    public class TD_10_1_7_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_7_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1 reflectionTestObj;
        #region Data Members
        /// <summary>QI_TesterCommCfg class object- to hold Test detail information</summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>TestCaseDetails class object - to hold Test detail information</summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Starts as an empty list and is later replaced by the list the wrapped object exposes.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #region Functions

        public TD_10_1_7_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1()
        {
            // The wrapped test object is built here, so it exists before the engine sets ObjComm
            // or testCase.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_7_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            var result = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Exposes the wrapped object's helpers through qIvalidationhelpers for the engine's
            // trace check.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }
        public bool ValidateTest()
        {
            var result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
        #endregion
    }
    #endregion
    #region TD10_1_8_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1a
    /// <summary>
    /// Forwarding wrapper for the same-named QITestCasesV_1_3_2 test; the engine needs its public
    /// parameterless constructor.
    /// </summary>
    public class TD_10_1_8_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1a : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_8_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1a reflectionTestObj;
        #region Data Members
        /// <summary>QI_TesterCommCfg class object- to hold Test detail information</summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>TestCaseDetails class object - to hold Test detail information</summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// The engine reads this through qIvalidationhelpers after execution.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #region Functions

        public TD_10_1_8_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1a()
        {
            // Creates the wrapped same-named instance that every later call uses.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_8_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1a();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            var result = false;
            // The wrapped object receives the details right before it runs.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }
        public bool ValidateTest()
        {
            var result = false;
            // The result of the wrapped validation is discarded; the local false is returned.
            reflectionTestObj.ValidateTest();
            return result;
        }
        #endregion
    }
    #endregion
    #region TD10_1_9_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1b
    /// <summary>
    /// Wrapper whose name the engine matches against TestCaseEnum; it forwards to the same-named
    /// QITestCasesV_1_3_2 class.
    /// </summary>
    public class TD_10_1_9_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1b : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_9_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1b reflectionTestObj;
        #region Data Members
        /// <summary>QI_TesterCommCfg class object- to hold Test detail information</summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>TestCaseDetails class object - to hold Test detail information</summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #region Functions

        public TD_10_1_9_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1b()
        {
            // One wrapped object per wrapper instance, reused by both ExecuteTestcase and
            // ValidateTest.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_10_1_9_MP_TX_FOD_BEFORE_POWER_FO_CRITIC_TC1b();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            var result = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // If the wrapped run throws, this copy does not happen and the constructor's empty
            // list remains.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }
        public bool ValidateTest()
        {
            var result = false;
            // Runs the wrapped validation on the state left by this wrapper's ExecuteTestcase
            // call.
            reflectionTestObj.ValidateTest();
            return result;
        }
        #endregion
    }
    #endregion
    /// <summary>
    /// This class executes the selected test cases of this version
    /// </summary>
    internal class QItestEngine2_0_1
    {
        /// <summary>QI_TesterCommCfg class object- to hold communication handler</summary>
        private QI_TesterCommCfg ObjCommunication = null;

        /// <summary>
        /// Takes the shared tester communication configuration that is handed to every test wrapper
        /// it runs.
        /// </summary>
        public QItestEngine2_0_1()
        {
            ObjCommunication = QI_TesterCommCfg.GetTesterCommCfgObject(false);
        }

        /// <summary>
        /// Runs each selected test in CommonHelper.sortedTestcasesWrtCoil, in list order, and
        /// records outcomes in each test's TestResultObject. The returned flag is never changed
        /// from false.
        /// </summary>
        public bool ExecuteQiTestcases()
        {
            bool bFinalResult = false;
            QiApiLib_TPR ObjMyAPI;
            try
            {
                // Tester API used after each run to switch full load resistance back off.
                ObjMyAPI = ObjCommunication.objTester;

                // The list is read by index, so its order decides the run order and therefore when
                // coil change prompts appear.
                for (int testSelect = 0; testSelect < QiDataResultsModel.CommonHelper.sortedTestcasesWrtCoil.Count; testSelect++)
                {
                    TestCaseDetails testObj = QiDataResultsModel.CommonHelper.sortedTestcasesWrtCoil[testSelect];
                    if (testObj.IsSelected)
                    {
                        Assembly assembly = Assembly.GetExecutingAssembly();
                        // Finds the type whose simple name equals the enum value's name and whose
                        // namespace contains QITestCasesV_2_0_1; for example, the value
                        // TD_8_2_10_TEST_PTX_CPX_CFG_S04_PCH_001 resolves to the wrapper class of
                        // that name here. The first match in GetTypes order wins. A selected test
                        // without a matching class is passed over with no result written. This
                        // lookup sits outside the per-test try, so an exception here ends the
                        // whole run.
                        Type t = assembly.GetTypes().FirstOrDefault(x => x.Name == testObj.TestCaseEnum.ToString() && x.Namespace.Contains("QITestCasesV_2_0_1"));
                        
                        if (t != null)
                        {
                            // A force stop request ends the whole loop, not just this test; it is
                            // checked only for tests that resolved to a class.
                            if (CommonHelper.ForceStoptestCase)
                            {
                                break;
                            }
                            try
                            {
                            // Clears the skip flag before each test so a value left by the
                            // previous test does not carry over.
                            CommonHelper.IsSkip_testCase = false;
                            // Needs a public parameterless constructor, which each wrapper has; a
                            // failure here lands in the per-test catch and marks the test Error.
                            iTestCase _iTestObj = (iTestCase)Activator.CreateInstance(t);
                
                            // First coil check: if optimum coil data for this coil type is
                            // missing, the user may run the update now or cancel.
                            if (!ObjCommunication.objhelper.ValidateOptimumCoilCheckForExecution(testObj.TestResultObject))
                            {
                                WebUIMessageReply response = FWAppObj.FWHost.ShowMessage(String.Format("Optimum Coil Data is not updated for {0}. Click OK to execute Optimum coil check. Cancel to abort execution.", testObj.TestResultObject.TestCoilType), "", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                                if (response.ResponseButton == ResponseButton.OK)
                                {
                                    // The flag is raised only around updateCoilOptimumData; the
                                    // per-test catch lowers it again if the update throws.
                                    btnClickHelper.GetCoilOptimumPosition = true;
                                    ObjCommunication.updateCoilOptimumData(testObj.TestResultObject.TestCoilType);
                                    btnClickHelper.GetCoilOptimumPosition = false;
                                }
                                else
                                {
                                    // Cancel sets start and stop time to now, writes the reason
                                    // with -1, and breaks, so this test and all later ones are not
                                    // run.
                                    CommonHelper.TestStartTime = DateTime.Now;
                                    CommonHelper.TestStopTime = DateTime.Now;
                                    testObj.TestResultObject.UpdateTestDesc(String.Format("Optimum Coil Data is not updated for {0}", testObj.TestResultObject.TestCoilType), -1);
                                    break;
                                }
                            }
                            // Both must be set before ExecuteTestcase, since the wrapper passes
                            // testCase on to its wrapped object.
                            _iTestObj.ObjComm = ObjCommunication;
                            _iTestObj.testCase = testObj;
                            StatusWindow.Clearresults();
                            ObjCommunication.UpdatetestCurrentStep("Test: " + testObj.TestId + ": Started");
                            // EnumHelper maps the test's enum value to a SupportedPowerProfile,
                            // and GettestCaseSupprotStatus decides from it whether the test may
                            // run.
                            SupportedPowerProfile ifordcPowerProfile = (SupportedPowerProfile)EnumHelper.GetEnumDefaultValue(testObj.TestCaseEnum);
                            // Start log entry (true); a matching end entry (false) is written
                            // after the branches below or in the per-test catch.
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            if (ObjCommunication.GettestCaseSupprotStatus(ifordcPowerProfile))
                            {
                                // Second coil check after a possible update; if data is still
                                // missing, the test is left without running and without an Error
                                // result.
                                if (ObjCommunication.objhelper.ValidateOptimumCoilCheckForExecution(testObj.TestResultObject))
                                {
                                    // The coil change prompt logic runs only when Enable_Popup is
                                    // false.
                                    if (!QiDataResultsModel.CommonHelper.Enable_Popup)
                                    {
                                        // A coil type different from the last prompted one resets
                                        // the prompt table through DefaultValuesforPoPUp, so the
                                        // new coil can be prompted.
                                        if (QiDataResultsModel.CommonHelper.PrevCoilType != testObj.TestResultObject.TestCoilType)
                                            QiDataResultsModel.CommonHelper.DefaultValuesforPoPUp();
                                        // Coil types absent from PopUpRequired never get a prompt.
                                        // A false entry prompts once and is then set true, so
                                        // later tests on the same coil run without asking.
                                        if (QiDataResultsModel.CommonHelper.PopUpRequired.ContainsKey(testObj.TestResultObject.TestCoilType))
                                        {
                                            if (!QiDataResultsModel.CommonHelper.PopUpRequired[testObj.TestResultObject.TestCoilType])
                                            {
                                                QiDataResultsModel.CommonHelper.PrevCoilType = testObj.TestResultObject.TestCoilType;
                                                QiDataResultsModel.CommonHelper.PopUpRequired[testObj.TestResultObject.TestCoilType] = true;
                                                // Underscores in the coil type name are shown as '#'
                                                // in the prompt.
                                                FWAppObj.FWHost.ShowMessage("Please connect " + testObj.TestResultObject.TestCoilType.ToString().Replace('_', '#') + " coil and click Ok.", AppFrameWork.FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); // pop up when change the coil.
                                            }
                                        }
                                    }
                                    
                                    // Start time is taken right before execution and stop time
                                    // right after, even when execution throws.
                                    CommonHelper.TestStartTime = DateTime.Now;
                                    try
                                    {
                                        // An exception here marks the test Error but does not stop
                                        // the load reset or validation below.
                                        _iTestObj.ExecuteTestcase();
                                    }
                                    catch (Exception ex)
                                    {
                                        AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QItestEngine2_0_1 -> ExecuteTestcase()" + ex);
                                        testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                    }
                                    CommonHelper.TestStopTime = DateTime.Now;
                                    // Turns off full load resistance if the test left it on, so
                                    // the next test starts without it.
                                    if (QIHelper.IsFullLoadResistanceApplied)
                                    {
                                        ObjMyAPI.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(false, 0);
                                        QIHelper.IsFullLoadResistanceApplied = false;
                                    }
                                    // When test_Skipvalidation is set, neither validation nor the
                                    // result roll-up below happens.
                                    if (!QIHelper.test_Skipvalidation)
                                    {
                                        // A coil mismatch reported during the run takes
                                        // precedence: Error result with a reason, then the flag is
                                        // cleared for the next test.
                                        if (QIHelper.stopTestCase_CoilDetectionMismatch)
                                        {
                                            testObj.TestResultObject.UpdateTestDesc("Test execution is stopped due to coil Mismatch", -1);
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                            QIHelper.stopTestCase_CoilDetectionMismatch = false; ;

                                        }
                                        else if (ObjCommunication.objhelper.CheckPingInTrace(testObj, _iTestObj.qIvalidationhelpers))  // validate trace only if ping triggered 
                                        {
                                            // ValidateSSCheck runs before the test's own
                                            // ValidateTest. An exception in either is only logged,
                                            // leaving results as they were set so far.
                                            try
                                            {
                                                ObjCommunication.objhelper.ValidateSSCheck(testObj.TestResultObject, _iTestObj.qIvalidationhelpers);
                                                _iTestObj.ValidateTest();
                                            }
                                            catch (Exception ex)
                                            {
                                                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QItestEngine2_0_1 -> ValidateTest()" + ex);
                                            }
                                        }

                                        // Pushes the result of every selected TestList entry into
                                        // the overall test result in list order. This also runs
                                        // after a coil mismatch or when trace validation was
                                        // skipped.
                                        for (int i = 0; i < testObj.TestResultObject.TestList.Count; i++)
                                        {
                                            if (testObj.TestResultObject.TestList[i].m_IsSelected)
                                                testObj.TestResultObject.UpdateTestResult(testObj.TestResultObject.TestList[i].TestResult);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Unsupported power profile: the test is marked Error without
                                // executing, and the description names QIHelper._dutProfile.
                                testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                testObj.TestResultObject.UpdateTestDesc("Test case is not supported for :" + QIHelper._dutProfile.ToString() + " Power Profile", -1);
                            }
                            // End log entry for the normal path, written whether the test ran, was
                            // skipped by the second coil check, or was unsupported.
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                            catch (Exception ex)
                            {
                                // Lowers the optimum position flag in case the exception came from
                                // updateCoilOptimumData while it was raised.
                                btnClickHelper.GetCoilOptimumPosition = false;
                                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QItestEngine2_0_1 -> ExecuteQiTestcases()" + ex);
                                // Any failure inside the per-test block marks only this test
                                // Error; the loop then continues with the next test.
                                testObj.TestResultObject.UpdateTestResult(TestResult.Error);
                                ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-test block, such as reading objTester or the
                // type lookup; the loop stops and the remaining tests get no result.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QItestEngine2_0_1 -> ExecuteQiTestcases()" + ex);
            }
            return bFinalResult;
        }
    }
    #region TD8_2_10_TEST_PTX_CPX_CFG_S04_PCH_001
    /// <summary>
    /// Wrapper for the same-named QITestCasesV_1_3_2 test; the engine activates it when
    /// TestCaseEnum carries this name.
    /// </summary>
    public class TD_8_2_10_TEST_PTX_CPX_CFG_S04_PCH_001 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_10_TEST_PTX_CPX_CFG_S04_PCH_001 reflectionTestObj;
        #region Data Members
        /// <summary>QI_TesterCommCfg class object- to hold Test detail information</summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>TestCaseDetails class object - to hold Test detail information</summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Empty until ExecuteTestcase copies in the wrapped object's helper list.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #region Functions

        public TD_8_2_10_TEST_PTX_CPX_CFG_S04_PCH_001()
        {
            // Builds the wrapped same-named object used by both forwarding methods.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_10_TEST_PTX_CPX_CFG_S04_PCH_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            var result = false;
            reflectionTestObj.testCase = testObj;
            // testCase was just passed on, so the wrapped run works on the engine's current
            // TestCaseDetails.
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }
        public bool ValidateTest()
        {
            var result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
        #endregion
    }
    #endregion
    #region TD8_2_11_TEST_PTX_CPX_CFG_S04_PCH_002
    /// <summary>
    /// Forwarding wrapper; the engine finds it by matching its class name to
    /// TestCaseEnum.ToString().
    /// </summary>
    public class TD_8_2_11_TEST_PTX_CPX_CFG_S04_PCH_002 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_11_TEST_PTX_CPX_CFG_S04_PCH_002 reflectionTestObj;
        #region Data Members
        /// <summary>QI_TesterCommCfg class object- to hold Test detail information</summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>TestCaseDetails class object - to hold Test detail information</summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #region Functions

        public TD_8_2_11_TEST_PTX_CPX_CFG_S04_PCH_002()
        {
            // Every wrapper instance owns a separate wrapped object.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_11_TEST_PTX_CPX_CFG_S04_PCH_002();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            var result = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Afterwards the engine reads these helpers for CheckPingInTrace and ValidateSSCheck.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }
        public bool ValidateTest()
        {
            var result = false;
            // Relies on the wrapped object having run through this wrapper's ExecuteTestcase
            // first.
            reflectionTestObj.ValidateTest();
            return result;
        }
        #endregion
    }
    #endregion
    #region TD8_2_12_TEST_PTX_CPX_CFG_S04_RES_001
    /// <summary>
    /// Wrapper delegating to the same-named QITestCasesV_1_3_2 test.
    /// </summary>
    public class TD_8_2_12_TEST_PTX_CPX_CFG_S04_RES_001 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_12_TEST_PTX_CPX_CFG_S04_RES_001 reflectionTestObj;
        #region Data Members
        /// <summary>QI_TesterCommCfg class object- to hold Test detail information</summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>TestCaseDetails class object - to hold Test detail information</summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #region Functions

        public TD_8_2_12_TEST_PTX_CPX_CFG_S04_RES_001()
        {
            // Creates the wrapped object before any property is set, so testCase reaches it only
            // at execution time.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_12_TEST_PTX_CPX_CFG_S04_RES_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            var result = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // The list reference is shared, not copied, with the wrapped object.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }
        public bool ValidateTest()
        {
            var result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
        #endregion
    }
    #endregion
    #region TD8_2_13_TEST_PTX_CPX_CFG_S05_BPX_001
    /// <summary>
    /// Wrapper the engine reaches by name through reflection; all work happens in the same-named
    /// QITestCasesV_1_3_2 class.
    /// </summary>
    public class TD_8_2_13_TEST_PTX_CPX_CFG_S05_BPX_001 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_13_TEST_PTX_CPX_CFG_S05_BPX_001 reflectionTestObj;
        #region Data Members
        /// <summary>QI_TesterCommCfg class object- to hold Test detail information</summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>TestCaseDetails class object - to hold Test detail information</summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #region Functions

        public TD_8_2_13_TEST_PTX_CPX_CFG_S05_BPX_001()
        {
            // The wrapped instance created here serves both ExecuteTestcase and ValidateTest.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_13_TEST_PTX_CPX_CFG_S05_BPX_001();

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }
        public bool ExecuteTestcase()
        {
            var result = false;
            reflectionTestObj.testCase = testObj;
            // Runs the wrapped test with the details handed over on the line above.
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }
        public bool ValidateTest()
        {
            var result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
        #endregion
    }
    #endregion
    #region TD8_2_14_TEST_PTX_CPX_CFG_S05_BPX_012
    /// <summary>
    /// Wrapper delegating execution and validation to the same-named QITestCasesV_1_3_2 class.
    /// </summary>
    public class TD_8_2_14_TEST_PTX_CPX_CFG_S05_BPX_012 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_14_TEST_PTX_CPX_CFG_S05_BPX_012 reflectionTestObj;
        #region Data Members
        /// <summary>QI_TesterCommCfg class object- to hold Test detail information</summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>TestCaseDetails class object - to hold Test detail information</summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #region Functions

        public TD_8_2_14_TEST_PTX_CPX_CFG_S05_BPX_012()
        {
            // Built once per wrapper instance; the engine creates a new wrapper for every run.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_14_TEST_PTX_CPX_CFG_S05_BPX_012();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            var result = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // If the wrapped run throws, this is skipped and the constructor's empty list is what
            // the engine sees.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }
        public bool ValidateTest()
        {
            var result = false;
            reflectionTestObj.ValidateTest();
            return result;
        }
        #endregion
    }
    #endregion
    #region TD8_2_15_TEST_PTX_CPX_CFG_S05_CNT_001
    /// <summary>
    /// Wrapper resolved from TestCaseEnum by name; it forwards to the same-named QITestCasesV_1_3_2
    /// class.
    /// </summary>
    public class TD_8_2_15_TEST_PTX_CPX_CFG_S05_CNT_001 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_15_TEST_PTX_CPX_CFG_S05_CNT_001 reflectionTestObj;
        #region Data Members
        /// <summary>QI_TesterCommCfg class object- to hold Test detail information</summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>TestCaseDetails class object - to hold Test detail information</summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #region Functions

        public TD_8_2_15_TEST_PTX_CPX_CFG_S05_CNT_001() 
        {       
            // The wrapped object created here receives testCase only when ExecuteTestcase runs.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_15_TEST_PTX_CPX_CFG_S05_CNT_001();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            var result = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }
        public bool ValidateTest()
        {
            var result = false;
            // The wrapped validation's outcome is not returned; the local false is.
            reflectionTestObj.ValidateTest();
            return result;
        }
        #endregion
    }
    #endregion
    #region TD8_2_16_TEST_PTX_CPX_CFG_S05_CNT_002
    /// <summary>
    /// Wrapper the engine activates by name; it forwards all work to the same-named
    /// QITestCasesV_1_3_2 test.
    /// </summary>
    public class TD_8_2_16_TEST_PTX_CPX_CFG_S05_CNT_002 : iTestCase
    {
        QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_16_TEST_PTX_CPX_CFG_S05_CNT_002 reflectionTestObj;
        #region Data Members
        /// <summary>QI_TesterCommCfg class object- to hold Test detail information</summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>TestCaseDetails class object - to hold Test detail information</summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #region Functions

        public TD_8_2_16_TEST_PTX_CPX_CFG_S05_CNT_002()
        {
            // Creates the wrapped same-named test used by the forwarding methods below.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_2_16_TEST_PTX_CPX_CFG_S05_CNT_002();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            var result = false;
            reflectionTestObj.testCase = testObj;
            // Runs the wrapped test after handing over the engine's TestCaseDetails.
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return result;
        }
        public bool ValidateTest()
        {
            var result = false;
            // Valid only after ExecuteTestcase on this same wrapper, whose wrapped object holds
            // the run's state.
            reflectionTestObj.ValidateTest();
            return result;
        }
        #endregion
    }
    #endregion

}
