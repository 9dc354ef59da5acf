using System;
using System.Linq;
using System.Reflection;
using QiDataResultsModel;
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataModelTPR;
using System.Windows.Forms;

using System.Xml.Serialization;

namespace QiDataModelTPR.SyreZo
{
    /// <summary>
    /// Class to execute the selected technology development test cases
    /// </summary>
    class QItestEngineTechDevops
    {

        #region Private Instance Members

        /// <summary>
        /// Instance member for QI_TesterCommCfg class to access the Tester Communication Methods..
        /// </summary>
        private QI_TesterCommCfg ObjCommunication=null;

        #endregion 

        #region constructors

        /// <summary>
        /// Constructors for calling iTestCase Class
        /// </summary>
        
        public QItestEngineTechDevops()
        {

            // The engine and every test case it creates take the tester communication object from
            // the same accessor, and the engine assigns its own instance to each case before
            // running it.
            ObjCommunication = QI_TesterCommCfg.GetTesterCommCfgObject(false);
        } 

        #endregion 

        /// <summary>
        /// Method to execute the selected list of QI_Testcases.
        /// </summary>
        /// <returns>true if hardware reset is required else false</returns>
        public bool ExecuteQiTestcases()
        {

            QiApiLib_TPR TPRhandler = ObjCommunication.objTester;

            bool boolReset = false;

            try
            {
                //For QI Testcases
                for (int i = 0; i < CommonHelper.sortedTestcasesWrtCoil.Count; i++)
                {
                    TestCaseDetails testObj = CommonHelper.sortedTestcasesWrtCoil[i];
                    if (testObj.IsSelected)
                    {
                        Assembly assembly = Assembly.GetExecutingAssembly();
                        // A test class is found by matching its type name to the enum name,
                        // limited to namespaces containing "SyreZo". Renaming a
                        // class or enum member without the other means the case is skipped
                        // silently, with no result recorded.
                        Type type = assembly.GetTypes().FirstOrDefault(t => t.Name == testObj.TestCaseEnum.ToString() && t.Namespace.Contains("SyreZo"));

                        if (type != null)
                        {
                            // The stop flag is only checked once a selected case has resolved to a
                            // type, so a stop request takes effect between cases and never
                            // interrupts one that is running.
                            if (CommonHelper.ForceStoptestCase == true)
                            {
                                break;
                            }

                            // The skip flag is shared state, so it is cleared before each case to
                            // stop an earlier case's skip from carrying over.
                            CommonHelper.IsSkip_testCase = false;
                            iTestCase testCase = (iTestCase)Activator.CreateInstance(type);
                            testCase.ObjComm = ObjCommunication;
                            testCase.testCase = testObj;

                             
                            StatusWindow.Clearresults(); //Clear the Status window results before the usage
                            ObjCommunication.UpdatetestCurrentStep("Test: " + testObj.TestId + ": Started");

                            // The enum member's default value is read as the power profile the
                            // case needs, and it is checked against the device under test before
                            // anything runs.
                            SupportedPowerProfile profile = (SupportedPowerProfile)(EnumHelper.GetEnumDefaultValue(testObj.TestCaseEnum));
                           
                             ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                                
                            if (ObjCommunication.GettestCaseSupprotStatus(profile))
                            {
                                // Validating the OptimumCoil that is to be used for executing the testcase       
                                if (ObjCommunication.objhelper.ValidateOptimumCoilCheckForExecution(testObj.TestResultObject)) 
                                {
                                    // The start and stop times cover only ExecuteTestcase and do
                                    // not include validation.
                                    CommonHelper.TestStartTime = System.DateTime.Now;

                                    testCase.ExecuteTestcase();
                                    
                                    CommonHelper.TestStopTime = DateTime.Now;
                                 

                                    // A case can leave the full load resistance applied, so it is
                                    // removed here before validation. The flag is then cleared so
                                    // the next case does not remove it again.
                                    if (QIHelper.IsFullLoadResistanceApplied)
                                    {
                                        TPRhandler.ObjTesterAPI.ObjCommonAPILib.FullLoadResistance(false, 0);
                                        QIHelper.IsFullLoadResistanceApplied = false;
                                    }

                                    if (!QIHelper.test_Skipvalidation)
                                    {
                                        // A coil mismatch aborts the case and skips validation.
                                        // The flag is cleared here because nothing else in this
                                        // loop resets it.
                                        if (QIHelper.stopTestCase_CoilDetectionMismatch)
                                        {
                                            testObj.TestResultObject.UpdateTestDesc("Test execution is stopped due to coil Mismatch", -1);
                                            testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                                            QIHelper.stopTestCase_CoilDetectionMismatch = false; //setting it back to false
                                        }
                                        else if (ObjCommunication.objhelper.CheckPingInTrace(testObj, testCase.qIvalidationhelpers))
                                        {
                                            // An exception thrown during validation is logged and
                                            // swallowed, so the remaining cases still run. The
                                            // result keeps whatever was recorded before the
                                            // exception.
                                            try
                                            {
                                                testCase.ValidateTest();

                                                //Check for SS Match Condition
                                                ObjCommunication.objhelper.ValidateSSCheck(testObj.TestResultObject, testCase.qIvalidationhelpers);
                                            }
                                            catch (Exception exValidate)
                                            {
                                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "QiTestEngineTechDev -> ValidateTest()" + exValidate);
                                            }
                                        }

                                        // check if test has child test, then update the overall TestResult.
                                        for (int j = 0; j < testObj.TestResultObject.TestList.Count; j++)
                                        {
                                            // Each selected child result is folded into the parent
                                            // result. The parent's outcome therefore depends on
                                            // how UpdateTestResult combines repeated calls.
                                            if (testObj.TestResultObject.TestList[j].m_IsSelected)
                                                testObj.TestResultObject.UpdateTestResult(testObj.TestResultObject.TestList[j].TestResult);

                                        }

                                    }
                                }

                            }
                            else
                            {
                                // A case whose power profile is not supported is marked aborted
                                // without running, but it is still logged as finished below.
                                testObj.TestResultObject.UpdateTestResult(TestResult.Aborted);
                                testObj.TestResultObject.UpdateTestDesc("Test case is not supported for :" + QIHelper._dutProfile.ToString() + " Power Profile", -1);
                            }

                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                    }
                }//For QI Testcases End
                  
            }
            catch (Exception ex)
            {
                // Any exception outside validation ends the loop for all remaining cases, and the
                // method returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "QiTestEngineTechDev -> ExecuteQiTestcases()" + ex);
            }
            
            // This is always false, because nothing in the method changes it.
            return boolReset;
        }

    }
}
