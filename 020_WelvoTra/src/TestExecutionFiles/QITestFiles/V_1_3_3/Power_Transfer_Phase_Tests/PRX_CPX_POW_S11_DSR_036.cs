/*
 * Runs one power transfer phase test case and checks the power receiver's reply. ExecuteTestcase
 * opens the service and, for a selected case, starts test 19 with value 1. It then waits for
 * messages and stores them as a QIvalidationhelper in qIvalidationhelpers. ValidateTest passes
 * that first helper to ValidateSubtest, which expects a DSR/ND response to VEND_SPEC_MSG_xFF1E
 * with ATN 50 and ADT count 10. Execution has to come first, because validation only reads what
 * execution captured.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using ElteNor;
using QiDataResultsModel;
using WelvoTra;
using WelvoTra;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Has no access modifier, so the class is internal to its assembly.
    /// </summary>
    class PRX_CPX_POW_S11_DSR_036:TCExecutionAbstract
    {

        public PRX_CPX_POW_S11_DSR_036():base()
        {
            // Sets the pTPhaseCheck flag when the object is constructed, so it is already true
            // before ExecuteTestcase or ValidateTest runs.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        #region Override methods
        public override bool ExecuteTestcase()
        {
            bool bexecutionResult = false;
            ObjComm.Start_Service(testCase.TestId);

            // An unselected case skips the capture and adds no helper, but Stop_Service below
            // still runs.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //start test
                ObjComm.startTestCase_V201(SectionID_V201.PowerTransferPhaseTests, 19, 1, CoilType.SpecifyCoilType);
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
                // If no helper was added, Count is 0 and the case is marked STATUS_TCTIMEOUT with
                // a rerun hint instead of being checked.
                if (qIvalidationhelpers.Count > 0)
                {
                    // This calls ValidateSubtest with a lower-case t, which holds the real check;
                    // the ValidateSubTest override further down only returns true.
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
                // Logs the method name and the exception at ERRORS level without rethrowing, so
                // the method returns false either way.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERRORS, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return bExecute;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            try
            {
                QITestResult verify_Response_To_FSK_Pilot_Pulse_Validation = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Receiver responds with a DSR/nd", 1);
                ModuleHelperTPT.VerifyPowerReceiverResponse(QiPktData, verify_Response_To_FSK_Pilot_Pulse_Validation, MsgType.VEND_SPEC_MSG_xFF1E,MsgDecodedEnum.VENDOR_SPECIFIC, expectedATN: 50, expectedADTCount: 10, _Response: DSR_Response.ND);
                testCase.TestResultObject.AddTest(verify_Response_To_FSK_Pilot_Pulse_Validation);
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
