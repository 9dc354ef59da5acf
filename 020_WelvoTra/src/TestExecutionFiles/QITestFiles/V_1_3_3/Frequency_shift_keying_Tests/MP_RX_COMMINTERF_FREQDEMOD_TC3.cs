/*
 * Runs a frequency-shift-keying demodulation test case and checks its power-transfer phase. The
 * constructor reads the RequestCsv setting and makes sure a ReferenceData folder exists under the
 * temp report directory. ExecuteTestcase starts the service for the test id. For a selected test
 * it starts the FrequencyShiftKeying section with coil type MP_MCA_A6, waits for messages, and
 * saves them as a Mandatory validation helper. ValidateTest must come after it: it hands the first
 * helper to ValidateSubtest for VerifyPTphase, or records Error when the list is empty.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Frequency_shift_keying_Tests
{
    public class MP_RX_COMMINTERF_FREQDEMOD_TC3 : TCExecutionAbstract
    {
        #region variable declarations
        /// <summary>
        /// To request csv file, This will be enabled by tool config value
        /// </summary>
        bool isCsvReq = false;
        string runReferencePath = "";
        private bool isNewApproach;
        #endregion
        public MP_RX_COMMINTERF_FREQDEMOD_TC3()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
            //check for request csv file in tool config
            this.isCsvReq = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.RequestCsv);
            // The reference folder path is DirTempreport plus \ReferenceData; a directory R
            // becomes R\ReferenceData.
            runReferencePath = FWAppObj.FWHost.DirTempreport + "\\ReferenceData";
            //create folder to temp report if not exists
            if (!Directory.Exists(runReferencePath))
            {
                // Runs only when the folder is missing, so an existing folder and its contents are
                // kept.
                Directory.CreateDirectory(runReferencePath);
            }//end if
            isNewApproach = true;
        }

        public override bool ExecuteTestcase()
        {
            bool status = false;

            this.ObjComm.Start_Service(this.testCase.TestId);
            // This section always uses coil type MP_MCA_A6, while the helper is tagged with the
            // test's TestCoilType.
            if (this.testCase.TestResultObject.m_IsSelected)
            {

                //TPT: Execute default PTx configuration
                ObjComm.startTestCase_V201(SectionID_V201.FrequencyShiftKeying, 1, 1, CoilType.MP_MCA_A6);

                //wait for 10 mins
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, this.ObjComm.iFWmsupdateCount, AddStatusMsgs());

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
                    this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
                }
                else
                {
                    // Recorded when no helper was captured, such as when the test was not
                    // selected.
                    this.testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }


            }

            catch (Exception e)
            {

                // Logs any exception not handled inside ValidateSubtest and leaves the result
                // unchanged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e));
            }

            return status;
        }

        private void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // An id of TC3 gives the sub-result name "TC3 : Verify PowerTransfer Phase", with
            // index 1.
            QITestResult subTest1Obj = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify PowerTransfer Phase", 1);
            try
            {
                // VerifyPTphase takes the overall result, the captured packets and the sub-result,
                // and it sets the outcome.
                ObjComm.objhelper.VerifyPTphase(testobj, QiPktData, subTest1Obj);
            }
            catch (Exception e)
            {
                // A failure here is logged and marks the result Error before ValidateTest
                // re-applies it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e));
                testobj.UpdateTestResult(TestResult.Error);
            }
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            // An element-less status message with the WaitingForInput code, handed to
            // waitforvalidMsgs during execution.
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
