using System;
using System.Collections.Generic;
using AppFrameWork;
using ElteNor;
using QiDataResultsModel;
using WelvoTra;
using WelvoTra;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    public class PRX_CPX_POW_S11_DSR_038 : TCExecutionAbstract
    {
        public PRX_CPX_POW_S11_DSR_038():base()
        {
            // Sets pTPhaseCheck on ModuleHelperTPT's testSpecificPhaseCheck to true; nothing in
            // this class sets it back.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        #region Override methods
        public override bool ExecuteTestcase()
        {
            bool bexecutionResult = false;
            ObjComm.Start_Service(testCase.TestId);

            // Capture runs only for a selected case; otherwise the method goes straight to
            // Stop_Service and adds nothing.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //start test
                ObjComm.startTestCase_V201(SectionID_V201.PowerTransferPhaseTests, 19, 4, CoilType.SpecifyCoilType);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, testCase.TestResultObject.TestCoilType));
            }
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
                // Logs at ERRORS level with the name from GetCurrentMethod, here ValidateTest, and
                // swallows the exception.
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
                // Checks for ATN 50, an ADT count of 10 and a DSR/ND reply to VEND_SPEC_MSG_xFF2E,
                // writing into the new child result.
                ModuleHelperTPT.VerifyPowerReceiverResponse(QiPktData, verify_Response_To_Unilateral_FSK_Low_Validation, MsgType.VEND_SPEC_MSG_xFF2E,MsgDecodedEnum.VENDOR_SPECIFIC, expectedATN: 50, expectedADTCount: 10, _Response: DSR_Response.ND);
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
            // The list stays empty, so waitforvalidMsgs receives a StatusMessage with no elements.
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

        /// <summary>
        /// This override returns true without checking anything; the working check is the
        /// lower-case ValidateSubtest above.
        /// </summary>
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
