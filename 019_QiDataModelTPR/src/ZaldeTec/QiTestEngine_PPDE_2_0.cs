/*
 * Runs every selected test case in CommonHelper.sortedTestcasesWrtCoil in list order. For each
 * one, it finds the class in this assembly whose name equals the test's enum value, creates it and
 * hands it the shared tester connection and test details. It then calls ExecuteTestcase, followed
 * by ValidateTest unless validation is skipped. Before running, the test's power profile is
 * checked against what is supported, and the operator may be asked to connect the coil a test
 * needs. Afterwards, the selected sub-results are folded into the test's overall result.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace QiDataModelTPR.ZaldeTec
{
    /// <summary>
    /// Holds one tester connection and gives that same object to every test case it creates.
    /// </summary>
    public class QiTestEngine_PPDE_2_0
    {
        QI_TesterCommCfg ObjCommunication = null;
        public QiTestEngine_PPDE_2_0()
        {
            ObjCommunication = QI_TesterCommCfg.GetTesterCommCfgObject();
        }
        /// <summary>
        /// Returns true when the loop finishes or stops on ForceStoptestCase. Any exception outside
        /// ValidateTest, including one from ExecuteTestcase, aborts the remaining tests, is logged,
        /// and returns false.
        /// </summary>
        public bool ExecuteQiTestcases()
        {
            bool bRet = false;
            try
            {
                for (int testItemCount = 0; testItemCount < CommonHelper.sortedTestcasesWrtCoil.Count; testItemCount++)
                {
                    TestCaseDetails testObj = CommonHelper.sortedTestcasesWrtCoil[testItemCount];
                    if (testObj.IsSelected)
                    {
                        Assembly an = Assembly.GetExecutingAssembly();

                        // Unselected tests and tests with no matching class are skipped without a
                        // message. The force-stop flag is checked only for tests that do have a
                        // class.
                        Type type = an.GetTypes().FirstOrDefault(t => t.Name == testObj.TestCaseEnum.ToString());
                        if (type != null)
                        {
                            if (CommonHelper.ForceStoptestCase)
                            {
                                break;
                            }

                            // The skip flag is reset before each test so a skip set during one
                            // test does not carry over to the next.
                            CommonHelper.IsSkip_testCase = false;
                            iTestCase testCaseObj = (iTestCase)Activator.CreateInstance(type);
                            ObjCommunication.DebugLogging(testObj.DisplayName, true, DateTime.Now.ToLongTimeString(), testObj);
                            testCaseObj.ObjComm = ObjCommunication;
                            testCaseObj.testCase = testObj;
                            StatusWindow.Clearresults();
                            ObjCommunication.UpdatetestCurrentStep("Test: " + testObj.TestId + ": Started");

                            // GetEnumDefaultValue on the test's enum value gives the
                            // SupportedPowerProfile it is checked against; an unsupported test is
                            // marked TestNotSupported without running.
                            SupportedPowerProfile binpowerProfleSupported = (SupportedPowerProfile)testObj.TestCaseEnum.GetEnumDefaultValue();
                            if (ObjCommunication.GettestCaseSupprotStatus(binpowerProfleSupported))
                            {


                                if (!CommonHelper.Enable_Popup)
                                {
                                    // DefaultValuesforPoPUp runs only when the coil type differs
                                    // from the previous one. The braces that follow are not part
                                    // of that if, so the PopUpRequired check runs for every test.
                                    if (CommonHelper.PrevCoilType != testObj.TestResultObject.TestCoilType)
                                        CommonHelper.DefaultValuesforPoPUp();
                                    {
                                        if (CommonHelper.PopUpRequired.ContainsKey(testObj.TestResultObject.TestCoilType))
                                        {
                                            // A true entry means the prompt was already shown for
                                            // this coil. A false entry shows the prompt once, then
                                            // records the coil and sets the entry to true.
                                            if (CommonHelper.PopUpRequired[testObj.TestResultObject.TestCoilType])
                                            {
                                            }

                                            else
                                            {
                                                CommonHelper.PrevCoilType = testObj.TestResultObject.TestCoilType;
                                                CommonHelper.PopUpRequired[testObj.TestResultObject.TestCoilType] = true;


                                                // Underscores in the coil name are shown as '#', so
                                                // Quavilor_3a is displayed as "Quavilor#3a".
                                                FWAppObj.FWHost.ShowMessage("Please connect " + testObj.TestResultObject.TestCoilType.ToString().Replace('_', '#') + " coil and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);


                                            }
                                        }
                                    }
                                }
                                // The start and stop times bracket ExecuteTestcase only, not
                                // validation.
                                CommonHelper.TestStartTime = DateTime.Now;
                                testCaseObj.ExecuteTestcase();
                                CommonHelper.TestStopTime = DateTime.Now;
                                if (!QIHelper.test_Skipvalidation)
                                {
                                    try
                                    {
                                        // A ValidateTest failure is logged here so the loop
                                        // continues, and the sub-results added before the failure
                                        // are still folded below.
                                        testCaseObj.ValidateTest();
                                    }
                                    catch (Exception ex)
                                    {
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QiTestEngineFWC2.0 -> ValidateTest()" + ex);
                                    }

                                    // Each selected sub-result is passed, in list order, to the
                                    // parent's UpdateTestResult, so the final state depends on how
                                    // UpdateTestResult combines successive values.
                                    for (int TestResultItemCount = 0; TestResultItemCount < testObj.TestResultObject.TestList.Count; TestResultItemCount++)
                                    {
                                        if (testObj.TestResultObject.TestList[TestResultItemCount].m_IsSelected)
                                            testObj.TestResultObject.UpdateTestResult(testObj.TestResultObject.TestList[TestResultItemCount].TestResult);
                                    }
                                }
                            }
                            else
                            {
                                testObj.TestResultObject.UpdateTestResult(TestResult.TestNotSupported);
                                testObj.TestResultObject.UpdateTestDesc("Test case is not supported for :" + QIHelper._dutProfile.ToString() + " Power Profile", -1);
                            }
                            // Closes the debug log entry opened when the test started, for
                            // supported and unsupported tests alike.
                            ObjCommunication.DebugLogging(testObj.DisplayName, false, DateTime.Now.ToLongTimeString(), testObj);
                        }
                    }
                }
                bRet = true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QiTestEngineFWC2.0 -> ExecuteQiTestcases()" + ex);
            }

            return bRet;
        }

    }

}
