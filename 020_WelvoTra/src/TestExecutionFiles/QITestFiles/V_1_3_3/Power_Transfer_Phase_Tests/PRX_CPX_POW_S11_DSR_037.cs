using System;
using System.Collections.Generic;
using AppFrameWork;
using ElteNor;
using QiDataResultsModel;
using WelvoTra;
using WelvoTra;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    public class PRX_CPX_POW_S11_DSR_037 :  TCExecutionAbstract
    {
        public PRX_CPX_POW_S11_DSR_037():base()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        #region Override methods
        public override bool ExecuteTestcase()
        {
            bool bexecutionResult = false;
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                //start test
                ObjComm.startTestCase_V201(SectionID_V201.PowerTransferPhaseTests, 19, 2, CoilType.SpecifyCoilType);
                // Passes 10, the ten-minute timing parameter, the current update count and the
                // empty status message from AddStatusMsgs; the messages are read only after this
                // call returns.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest reads only index 0, so any helper appended after the first is not
                // validated there.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, testCase.TestResultObject.TestCoilType));
            }
            // Runs whether or not the case was selected, closing the service opened above for the
            // same TestId.
            ObjComm.Stop_Service(testCase.TestId);
            return bexecutionResult;
        }
        public override bool ValidateTest()
        {
            bool bExecute = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Passes the result object's current TestResult back to UpdateTestResult after
                    // the child check has been attached.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.STATUS_TCTIMEOUT);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception ex)

            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERRORS, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return bExecute;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            try
            {
                QITestResult verify_Response_To_Unilateral_FSK_Low_Validation = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Receiver responds with a DSR/nd", 1);
                // The child result is built first and passed in, then attached with AddTest; the
                // expected values are ATN 50 and ADT count 10 with response ND.
                ModuleHelperTPT.VerifyPowerReceiverResponse(QiPktData, verify_Response_To_Unilateral_FSK_Low_Validation, MsgType.VEND_SPEC_MSG_xFF1F , MsgDecodedEnum.VENDOR_SPECIFIC,  expectedATN: 50, expectedADTCount: 10, _Response: DSR_Response.ND);
                testCase.TestResultObject.AddTest(verify_Response_To_Unilateral_FSK_Low_Validation);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERRORS, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return retVal;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> sme = new List<StatusMessageElement>();
            StatusMessage smsg1;
            smsg1 = new StatusMessage(sme);
            return smsg1;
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
        #endregion

    }
}
