using System;
using System.Collections.Generic;
using AppFrameWork;
using ElteNor;
using QiDataResultsModel;
using WelvoTra;
using WelvoTra;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    public class PRX_CPX_POW_S11_DSR_041:TCExecutionAbstract
    {
        public PRX_CPX_POW_S11_DSR_041():base()
        {
            // Sets pTPhaseCheck to true as soon as the object exists, ahead of ExecuteTestcase.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        #region Override methods
        public override bool ExecuteTestcase()
        {
            bool bexecutionResult = false;
            ObjComm.Start_Service(testCase.TestId);

            // When the case is not selected, no test is started and no helper is stored, so
            // validation later takes the timeout branch if the list is empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //start test
                ObjComm.startTestCase_V201(SectionID_V201.PowerTransferPhaseTests, 19, 32, CoilType.SpecifyCoilType);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Appends to qIvalidationhelpers; only index 0 is read by ValidateTest.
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
                    // Writes the result object's current TestResult back through UpdateTestResult
                    // once the child check is attached.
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
                // Logs the method name and exception at ERRORS level; the method still returns
                // false.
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
                // The child result is filled by this verify call and then attached with AddTest
                // below.
                ModuleHelperTPT.VerifyPowerReceiverResponse(QiPktData, verify_Response_To_Unilateral_FSK_Low_Validation, MsgType.VEND_SPEC_MSG_xFF4F, MsgDecodedEnum.VENDOR_SPECIFIC,  expectedATN: 50, expectedADTCount: 10, _Response: DSR_Response.ND);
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

        /// <summary>
        /// This override always returns true; the real check sits in the lower-case
        /// ValidateSubtest.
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
