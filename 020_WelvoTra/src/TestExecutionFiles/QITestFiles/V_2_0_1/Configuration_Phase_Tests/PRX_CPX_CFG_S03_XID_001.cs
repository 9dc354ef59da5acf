/*
 * Runs a configuration-phase test for the XID packet: it starts test number 4 of the configuration
 * section, waits for the messages the helper expects, and stores the capture for later checking.
 * Validation passes the first capture to the helper's XID packet check. The capture also goes to a
 * byte-0 check, but only when a configured valmedex flag is active. The helper is created in
 * ExecuteTestcase, so ValidateTest depends on execution having run first.
 */
using AppFrameWork;
using WelvoTra.TestExecutionFiles.QITestFiles;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_2_0_1.Configuration_Phase_Tests
{
    public class PRX_CPX_CFG_S03_XID_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Fully qualified because the helper type has the same name as this class; it is null
        /// until ExecuteTestcase runs.
        /// </summary>
        WelvoTra.HelperMthd_TestCase.QI_Development.PRX_CPX_CFG_S03_XID_001 _helperClass = null;
        /// <summary>
        /// Stays false when the valmedex entry is missing from the configuration, so the extra
        /// check is off unless configured.
        /// </summary>
        bool enableValmedex_241202_1 = false;
        public PRX_CPX_CFG_S03_XID_001()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
            // Valmedex state is read once at construction, so later configuration changes are not
            // seen by this instance.
            if (AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.Valmedex_241202_1, out Notals tempVariable))
            {
                enableValmedex_241202_1 = tempVariable.isActive;
            }
        }
        public override bool ExecuteTestcase()
        {
            bool executed = false;
            // Built on each execution from the current test case, replacing any earlier instance.
            _helperClass = new WelvoTra.HelperMthd_TestCase.QI_Development.PRX_CPX_CFG_S03_XID_001(testCase);            
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The section, test number 4, command and coil type select what the tester runs;
                // Stop_Service below runs even if the test is not selected.
                ObjComm.startTestCase_V201((int)SectionID.SectionID_V201_Configuration_Tests, 4, (int)ConfigCommands.ConfigurationResponse, testCase.TestResultObject.TestCoilType);
                ObjComm.waitforvalidMsgs(_TestResultTimeOut_Sec, _TestResultPollingPeriod_Sec, ObjComm.iFWmsupdateCount, _helperClass.AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Not_Applicable, testCase.TestResultObject.TestCoilType));
            }
            //Stop the service with the test id
            ObjComm.Stop_Service(testCase.TestId);
            return executed;
        }
        public override bool ValidateTest()
        {
            bool valid = false;            
            try
            {
                // An empty list means nothing was captured, for example when the test was not
                // selected.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]); //receive test result object
                    // Re-submits the result that ValidateSubtest left on the object.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);//workaround for maxforce
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_COMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return valid;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool executed = false;
            try
            {
                // The returned flag comes only from this check; the byte-0 check below does not
                // change it.
                executed = _helperClass.VerifyXIDDataPacket(testobj, QiPktData);
                //from Connected Case 8
                if(enableValmedex_241202_1)//Not applicable for ACP
                {
                    // Runs only when the valmedex is active; otherwise this check is skipped
                    // entirely.
                    _helperClass.XIDByte0Check(testobj, QiPktData.qIMsgs);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; if the XID check throws, the byte-0 check
                // is skipped and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return executed;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
    }
}
