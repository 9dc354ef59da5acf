/*
 * Runs one foreign-object-detection power-loss test case and reports its result. ExecuteTestcase
 * starts the service for the test id. For a selected test it starts the
 * ForeignObjectDetectionPowerLossMethod section with the test's coil type, waits for messages,
 * then wraps them in a Mandatory validation helper. ValidateTest must follow ExecuteTestcase
 * because it reads the helper list that ExecuteTestcase fills. When nothing was captured, the
 * result is set to Error with a rerun message.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using QiDataResultsModel;
using AppFrameWork;
using WelvoTra.TestExecutionFiles.QITestFiles;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Foreign_Object_Detection_Power_Loss_Method_Tests
{
    public class MP_RX_FOREIGNOBJDET_POWLOSSMETHOD_TC3 : TCExecutionAbstract

    {

        #region Events

        #endregion
        public MP_RX_FOREIGNOBJDET_POWLOSSMETHOD_TC3()
        {
            // pTPhaseCheck is switched on when the object is created, so it already holds before
            // execution starts.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {
            bool status = false;

            this.ObjComm.Start_Service(this.testCase.TestId);
            // Start_Service and Stop_Service run for every call. An unselected test skips the
            // capture, so no helper is added and ValidateTest reports Error.
            if (this.testCase.TestResultObject.m_IsSelected)
            {

                //TPT: Execute default PTx configuration
                ObjComm.startTestCase_V201(SectionID_V201.ForeignObjectDetectionPowerLossMethod, 1, 1, testCase.TestResultObject.TestCoilType);

                //wait for 10 mins
                ObjComm.waitforvalidMsgs(1, ObjComm.QITimingParameters._10_MinutesDelay, this.ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The captured messages are taken after the wait and tagged with the test's coil
                // type. ValidateTest uses only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Mandatory, this.testCase.TestResultObject.TestCoilType));
            }
            this.ObjComm.Stop_Service(this.testCase.TestId);
            return status;
        }

        public override bool ValidateTest()
        {
            bool status = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Commits the TestResult currently held on the result object by passing it
                    // back to UpdateTestResult.
                    this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
                }
                else
                {
                    this.testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }

            catch (Exception e)
            {

                // A thrown exception is logged and swallowed; the result keeps its value from
                // before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e));
            }

            return status;
        }

        private void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            return new StatusMessage(elements, (int)StatusMessages.WaitingForInput);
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

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
    }
}
