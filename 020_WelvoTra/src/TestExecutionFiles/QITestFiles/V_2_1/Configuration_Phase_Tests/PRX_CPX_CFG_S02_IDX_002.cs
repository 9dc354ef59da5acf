/*
 * Runs configuration-phase test section 2 on the responder coil and then checks the ID data packet
 * it captured. ExecuteTestcase creates the shared helper and starts the service. It then waits up
 * to 120 seconds for the helper's status messages and stores the capture as the first validation
 * helper. ValidateTest reads both that list and the helper, so it must come after an execution.
 * The valmedex flag is read once when the object is built; it picks the major-to-minor version
 * table and decides whether the manufacturer ID subtest runs.
 */
using System;
using AppFrameWork;
using ElteNor;
using static WelvoTra.ModuleHelperTPT;
using WelvoTra.TestExecutionFiles.QITestFiles.CommonTCHelperClasses;
using System.Collections.Generic;
using System.Reflection;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_2_1.Configuration_Phase_Tests
{
/// <summary>
/// PRX_CPX_CFG_S02_IDX_002
/// </summary>
    public class PRX_CPX_CFG_S02_IDX_002 : TCExecutionAbstract
    {
        /// <summary>
        /// Created in ExecuteTestcase rather than in the constructor and used again by
        /// ValidateSubtest, so validation depends on an execution having run first on the same
        /// instance.
        /// </summary>
        Helper_PRX_CPX_CFG_S02_IDX_004 _helperClass = null;
        /// <summary>
        /// Maps each accepted major version to its accepted minor versions: key 2 with list {0, 1}
        /// lists version 2.1 but not 2.2, and a major version such as 3 has no entry at all. The
        /// constructor fills it once, and it is handed whole to the helper's combination check.
        /// </summary>
        Dictionary<int, List<int>> MajorMinorVersionCombo = new Dictionary<int, List<int>>();
                                    
        /// <summary>
        /// Defaults to false when the tester configuration has no entry for this valmedex.
        /// </summary>
        bool enableValmedex_250617_1 = false;
        public PRX_CPX_CFG_S02_IDX_002()
        {
            testSpecificPhaseCheck.configPhaseCheck = true;
            // The valmedex setting is read once in the constructor, so changing the configuration
            // later does not affect an instance that already exists.
            if (AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.Valmedex_250617_1, out Notals getnotal))
                enableValmedex_250617_1 = getnotal.isActive;
            // The two tables differ only in that minor version 2 is accepted with major version 2
            // when the valmedex is active.
            if (enableValmedex_250617_1) InitializeMajorMinorVersionComboBasedOnValmedex(); else InitializeMajorMinorVersionCombo();
        }
        /// <summary>
        /// Table used when the valmedex is inactive. Dictionary.Add throws on a duplicate key, so
        /// each initializer may run only once per instance, and the constructor's single if/else
        /// ensures that.
        /// </summary>
        private void InitializeMajorMinorVersionCombo()
        {
            MajorMinorVersionCombo.Add(1, new List<int> { 1, 2, 3 });
            MajorMinorVersionCombo.Add(2, new List<int> { 0, 1 });
        }

        private void InitializeMajorMinorVersionComboBasedOnValmedex()
        {
            MajorMinorVersionCombo.Add(1, new List<int> { 1, 2, 3 });
            // Under the valmedex, major version 2 also accepts minor version 2.
            MajorMinorVersionCombo.Add(2, new List<int> { 0, 1, 2 });
        }
        public override bool ExecuteTestcase()
        {
            bool retValue = false;

            _helperClass = new Helper_PRX_CPX_CFG_S02_IDX_004(ObjComm, testCase);
            ObjComm.Start_Service(testCase.TestId);
            // When the test case is not selected, no validation helper is added, so ValidateTest
            // later records Error. The service is still stopped below either way.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.PDX_PRX_CFG, 2, coilType: CoilType.RESPONDER_SIDE);
                // Passes the framework's current message update count as iPrevIndex together with
                // the helper's status messages, and waits at most 120 seconds.
                ObjComm.waitforvalidMsgs(iEstTimeSecs: 120, iPrevIndex: ObjComm.iFWmsupdateCount, statusmsgdatalst: _helperClass.AddStatusMsgs());
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            this.ObjComm.Stop_Service(testCase.TestId);
            return retValue;
        }

        public override bool ValidateTest()
        {
            bool retValue = false;
            try
            {
                // Only the first stored helper is validated. An empty list means nothing was
                // captured or the test was not selected, and the result becomes Error.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the method name and not rethrown, so the test result
                // keeps whatever state it had reached before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return retValue;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retValue = false;
            QITestResult subTestResult_0 = new QITestResult("Verify Major version and Minor version of ID data packet", 1), subTestResult_1 = new QITestResult("Verify Manufacturer ID", 2);

            QIMsg id_msg;
            try
            {
                // List.Find returns the first Identification message or null, so only the first ID
                // packet logged is checked.
                id_msg = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.Identification);

                if (id_msg != null)
                {
                    _helperClass.ValidateMajorMinorVersionsCombo(testobj, subTestResult_0, id_msg, MajorMinorVersionCombo);                    
                    // When the valmedex is active, the manufacturer ID check is skipped and subtest 2
                    // is never recorded.
                    if (!enableValmedex_250617_1) _helperClass.ValidateManufacturereCode(testobj, subTestResult_1, id_msg);
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("TPT didn't logged ID packet");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e));
            }
            return retValue;
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// This override is separate from ValidateSubtest above, whose name differs only in case.
        /// ValidateTest calls ValidateSubtest, and this one returns true without checking anything.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
