/*
 * Runs one compliance case that checks whether the power receiver answers with a DSR/nd data
 * stream response. ExecuteTestcase launches the case, waits for valid messages and stores the
 * capture as one QIvalidationhelper in qIvalidationhelpers. ValidateTest then passes that helper
 * to ValidateSubtest, which leaves the packet check to
 * ModuleHelperTPT.VerifyPowerReceiverResponse. ExecuteTestcase must run first; if it has not, the
 * list is empty and the case is reported as TestResult.FM.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    public class PRX_CPX_POW_S11_DSR_045 : TCExecutionAbstract
    {
        /// <summary>
        /// Sets pTPhaseCheck on ModuleHelperTPT.testSpecificPhaseCheck when the test object is
        /// built, so the flag is already set before ExecuteTestcase runs.
        /// </summary>
        public PRX_CPX_POW_S11_DSR_045()
        {        ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
       
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // Stop_Service below runs whether or not the case is selected. A deselected case adds
            // no helper, so ValidateTest takes its FM branch.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
               ObjComm.startTestCase_V201(SectionID_V201.Section_7_2, 19, 512, CoilType.NONE);

                //status messages captured during execution phase
               ObjComm.waitforvalidMsgs(QITimingParameters._10_MinutesDelay, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                //collecting validation helper
               qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NotAvailable, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return retVal;
        }

        public override bool ValidateTest()
        {
            // retVal is never changed, so this method returns false, as ExecuteTestcase does. The
            // verdict is kept only in testCase.TestResultObject.
            bool retVal = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    // Only the helper at index 0 is validated. After the sub-result is added, the
                    // object's own current result is passed back to UpdateTestResult.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FM);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged with the method name. The result object keeps
                // whatever state it had when the throw happened.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return retVal;
        }

        //Validation Code
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            try
            {
                QITestResult VerifyRndResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Receiver responds with a DSR/nd", 1);
                // The whole DSR/nd check is left to this helper. It gets the captured packets, the
                // sub-result to fill, Data_Stream_Response, the decoded field Response_Code_CHS
                // and the expected DSR_Response.ND. DSR_046 makes the same call with 250 and 50 in
                // place of 50 and 10.
                ModuleHelperTPT.VerifyPowerReceiverResponse(QiPktData, VerifyRndResult, MsgType.Data_Stream_Response, MsgDecodedEnum.Response_Code_CHS, 0, false, 50, 10, 0, MsgType.Unknown, DSR_Response.ND);
                testCase.TestResultObject.AddTest(VerifyRndResult);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return retVal;
        }

       
        #region ``Status Message``

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();
            // No status elements are given to waitforvalidMsgs; the StatusMessage carries only the
            // value 1.
            return new StatusMessage(StatusMsgs, 1);

        }

        #endregion
        #region``helpermethod``
        /// <summary>
        /// These overrides do no checking. PreValidationCheck and the ValidateSubTest override
        /// return true without reading packets. The real check is the differently cased
        /// ValidateSubtest above.
        /// </summary>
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
        #endregion
      
    }
}
