using System;
using System.Collections.Generic;
using AppFrameWork;
using ElteNor;
using QiDataResultsModel;
using WelvoTra;
using WelvoTra;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    public class PRX_CPX_POW_S11_DSR_040 : TCExecutionAbstract
    {
        public PRX_CPX_POW_S11_DSR_040():base()
        {
            // The constructor only sets pTPhaseCheck to true; test state is built by the later
            // calls.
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
                ObjComm.startTestCase_V201(SectionID_V201.PowerTransferPhaseTests, 19, 16, CoilType.SpecifyCoilType);
                // Blocks here with the ten-minute timing parameter, the count value and the empty
                // status message from AddStatusMsgs before any messages are read.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, testCase.TestResultObject.TestCoilType));
            }
            // Called on both the selected and unselected paths for the same TestId that
            // Start_Service used.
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
                    // Calls the lower-case ValidateSubtest; the capital-T override below returns
                    // true and is not part of this path.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    // An empty helper list leads here, so the case reports STATUS_TCTIMEOUT and
                    // tells the user to check the setup.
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
                // Expects ATN 50, ADT count 10 and a DSR/ND reply to VEND_SPEC_MSG_xFF3F; the new
                // child result is passed in for the outcome.
                ModuleHelperTPT.VerifyPowerReceiverResponse(QiPktData, verify_Response_To_Unilateral_FSK_Low_Validation, MsgType.VEND_SPEC_MSG_xFF3F, MsgDecodedEnum.VENDOR_SPECIFIC, expectedATN: 50, expectedADTCount: 10, _Response: DSR_Response.ND);
                testCase.TestResultObject.AddTest(verify_Response_To_Unilateral_FSK_Low_Validation);
            }
            catch (Exception ex)
            {
                // Any exception from building or checking the child result is logged at ERRORS
                // level and is not added to the test result.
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
