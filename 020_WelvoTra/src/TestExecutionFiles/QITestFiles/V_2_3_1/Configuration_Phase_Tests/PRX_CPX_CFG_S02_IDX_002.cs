/*
 * Configuration-phase test that captures messages through the tester and checks the PRx
 * identification packet's version combination and manufacturer code. The constructor enables the
 * configuration-phase common check and fills the allowed version map. ExecuteTestcase starts the
 * service, runs the test, collects messages into one validation helper and stops the service.
 * ValidateTest then passes that helper to ValidateSubtest, which delegates both checks to
 * Helper_PRX_CPX_CFG_S02_IDX_004.
 */
using AppFrameWork;
using ElteNor;
using WelvoTra.TestExecutionFiles.QITestFiles.CommonTCHelperClasses;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;
using static AppFrameWork.EnumHelper;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_2_3_1.Configuration_Phase_Tests
{
    public class PRX_CPX_CFG_S02_IDX_002 : TCExecutionAbstract
    {
        Helper_PRX_CPX_CFG_S02_IDX_004 _helperClass = null;
        /// <summary>
        /// Maps each major version to the minor versions handed to ValidateMajorMinorVersionsCombo.
        /// Major 1 lists minors 1 to 3, and major 2 lists minors 0 to 3.
        /// </summary>
        Dictionary<int,List<int>> MajorMinorVersionCombo = new Dictionary<int, List<int>>();
        public PRX_CPX_CFG_S02_IDX_002()
        {
            // The engine resets common checks before it creates the instance, so setting the flag
            // during construction keeps it in force for this run.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
            InitializeMajorMinorVersionCombo();
        }
        /// <summary>
        /// Used to initialize the dictionary
        /// </summary>
        private void InitializeMajorMinorVersionCombo()
        {
            MajorMinorVersionCombo.Add(1, new List<int>() { 1,2, 3 });
            MajorMinorVersionCombo.Add(2, new List<int>() { 0,1,2, 3 });
        }
        /// <summary>
        /// Start service, start active set testcase, wait for valid msgs and stop service of the testcase
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            // Created fresh on each execution. ValidateSubtest uses this instance, so
            // ExecuteTestcase must run before validation.
            _helperClass = new Helper_PRX_CPX_CFG_S02_IDX_004(ObjComm, testCase);
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // An unselected test captures nothing and leaves qIvalidationhelpers empty.
            // ValidateTest then reports Invalid, and the engine skips UpdateTestCaseValParams.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.CONFIGURATION_PHASE_Tests, 2, 1, CoilType.Baseline);
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, _helperClass.AddStatusMsgs());
                // A single helper as SubTest0; ValidateTest reads index 0, and the engine appends
                // its copy after this one.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SubTest0, testCase.TestResultObject.TestCoilType));
            }
            // Stops the service whether or not the test was selected, pairing with the
            // Start_Service call above.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return result;
        }

        /// <summary>
        /// Used to validate the test case
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool result = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    // ValidateSubtest writes its results into TestResultObject; the next line
                    // re-applies whatever result those checks left there.
                    ValidateSubtest(testCase.TestResultObject,qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return result;
        }

        /// <summary>
        /// Used to validate the version combination and manufacturer code of the ID packet
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            // New sub-result objects, numbered 1 and 2, are built on each call and filled by the
            // helper checks.
            var MajorMinorVersionSubtest =  new QITestResult($"Verify Major version and Minor version of ID data packet", 1);
            var ManufacturereCodeSubtest = new QITestResult($"Verify Manufacturer ID", 2);
            try
            {
                // Only the first PRx_Identification message is checked; any later identification
                // packets are ignored.
                var idPkt = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.PRx_Identification);
                if (idPkt != null)
                {
                    _helperClass.ValidateMajorMinorVersionsCombo(testobj,MajorMinorVersionSubtest, idPkt, MajorMinorVersionCombo);
                    _helperClass.ValidateManufacturereCode(testobj, ManufacturereCodeSubtest, idPkt);
                }
                else
                {
                    // Without an identification packet neither sub-check runs, and the whole test
                    // is marked Invalid.
                    testobj.UpdateTestResult(TestResult.Invalid);
                    testobj.UpdateTestDesc("TPT didn't logged ID packet");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return result;
        }

        /// <summary>
        /// Abstract method inherited
        /// </summary>
        public override void PreExecutionCheck()
        {

        }
        /// <summary>
        /// Abstract method inherited
        /// </summary>
        /// <returns></returns>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Differs from ValidateSubtest above only in the letter case of its name. This override
        /// does no checking and always returns true.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        /// <summary>
        /// Left empty, so when the engine calls it before validation the helper list is unchanged.
        /// </summary>
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
    }
}
