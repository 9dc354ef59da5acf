/*
 * Drives a single test exchange and grades the result. A selected case sends the bytes decoded
 * from EPT_RST with the start command, requests the place and remove actions, waits for one
 * End_Power_Transfer step and keeps the captured messages as a QIvalidationhelper. ValidateTest
 * then routes that helper into ValidateSubTest, which checks the End_Power_Transfer message
 * against 11 via Validate812. If no helper exists, it marks OTHER_CAPTURE_MISSED. Execution must
 * come before validation, because only the helper list carries data between them.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    internal class TEST_PTX_CPX_PNG_S01_EPT_010 : TCExecutionAbstract
    {
        #region PreValidations
        /// <summary>
        /// Nothing is set up here.
        /// </summary>
        public override void PreExecutionCheck()
        {


		}

        /// <summary>
        /// No checks are made; true is returned directly.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        #endregion

        #region Execute and Validate - Testcase
        public override bool ExecuteTestcase()
        {
            bool status = false;
            // The service is started and later stopped under the same test id, and the stop call
            // sits outside the selection check.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // The exchange runs only for a selected case. Skipping it leaves no helper, and
            // ValidateTest then reports a missed capture.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payloads = new List<byte>(); //523
                // The bytes decoded from EPT_RST become the extra bytes of the start command.
                payloads = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.EPT_RST);
                ObjComm.StartTestCase_V_1_3(1, CoilType.ParallelPrimaryCoil, SectionID.QI1_3_3_PING_PHASE, AdditionalBytes: payloads);
                // Place is requested first and remove second; the message wait starts only after
                // both.
                ObjComm.Pol_UserInteractions(TestAction.Place_Tx_Ping);
                ObjComm.Pol_UserInteractions(TestAction.Remove_Tx_Ping);
                // Waits with 10 and the one-minute delay for the End_Power_Transfer step defined
                // in AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return status;
        }

        public override bool ValidateTest()
        {
            bool status = false;
            // Index 0 is read only when a helper exists; otherwise the else branch reports a
            // missed capture with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Stores back the TestResult that the result object holds after the sub-test.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.OTHER_CAPTURE_MISSED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return status;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                QITestResult qTR_EPTRST = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/rst packet");
                QITestResult qTR_EPTterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 1);

                // Checks the End_Power_Transfer message against the expected value 11 and records
                // the outcome on testCase.TestResultObject.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.End_Power_Transfer, 11, MsgDecodedEnum.End_Power_Transfer, testCase.m_MeasurementObj);
            }
            catch (Exception ex)
            {
                // Exceptions are caught and logged with the test id and are not rethrown.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return status; //false-fail, true-pass
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsg = new List<StatusMessageElement>();
            // The single expected step is an End_Power_Transfer message, decoded as Others, with
            // false and 1 passed as given.
            StatusMessageElement step1 = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.Others);
            step1.strReceivedExpData = "Tester sent EPT packet.";
            step1.strNotreceivedExpData = "Tester yet to send EPT packet!";
            statusMsg.Add(step1);

            // Combines the step list with the value 1 into the message set that the wait uses.
            return new StatusMessage(statusMsg, 1);
        }
        #endregion
    }
}
