/*
 * Performs one test exchange with a random byte and grades the result. For a selected case,
 * ExecuteTestcase stores the byte from getEPTRandomPayload in eptRandom and sends 2 followed by
 * that byte with the start command. It then requests place and remove, waits for one
 * End_Power_Transfer step and keeps the captured messages as a QIvalidationhelper. ValidateTest
 * then hands the helper to ValidateSubTest, which checks End_Power_Transfer against eptRandom via
 * Validate812. Since eptRandom and the helper list are both set during execution, ExecuteTestcase
 * must run first.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    internal class TEST_PTX_CPX_PNG_S01_EPT_302 : TCExecutionAbstract
    {
        #region PreValidations
        /// <summary>
        /// Nothing happens before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {


		}

        /// <summary>
        /// Accepts the case without checking it.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        #endregion

        #region Execute and Validate - Testcase
        /// <summary>
        /// Stores the byte sent during execution for comparison in ValidateSubTest. It keeps 0 if
        /// the case is unselected, in which case no helper is added and no comparison is made.
        /// </summary>
        byte eptRandom = 0;
        public override bool ExecuteTestcase()
        {
            bool status = false;
            // Start_Service is paired with the Stop_Service call after the if block, which runs
            // either way.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Each selected run draws a fresh value, replacing any earlier one.
                eptRandom = ObjComm.objhelper.getEPTRandomPayload();
                List<byte> payloads = new List<byte>();
                // The payload is assembled directly as 2 and then the random byte. For instance, a
                // random value of 4 gives AdditionalBytes [2, 4] and an expected value of 4 during
                // validation.
                payloads.Add(2);
                payloads.Add(eptRandom);

                ObjComm.StartTestCase_V_1_3(1, CoilType.ParallelPrimaryCoil, SectionID.QI1_3_3_PING_PHASE, AdditionalBytes: payloads);
                // The remove action follows the place action before the wait begins.
                ObjComm.Pol_UserInteractions(TestAction.Place_Tx_Ping);
                ObjComm.Pol_UserInteractions(TestAction.Remove_Tx_Ping);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages become the helper that ValidateTest grades from index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return status;
        }

        public override bool ValidateTest()
        {
            bool status = false;
            // An empty helper list skips grading and records OTHER_CAPTURE_MISSED with a setup
            // hint.
            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the result object's TestResult once ValidateSubTest is done.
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
                QITestResult qTR_EPTrandom = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/random packet");
                QITestResult qTR_EPTterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 1);

                // Validate812 gets eptRandom as the expected value, so the check matches whatever
                // byte was sent.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.End_Power_Transfer, eptRandom, MsgDecodedEnum.End_Power_Transfer, testCase.m_MeasurementObj);
            }
            catch (Exception ex)
            {
                // Failures are logged with the test id and are not rethrown.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return status; //false-fail, true-pass
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsg = new List<StatusMessageElement>();
            // The lone expected step is End_Power_Transfer, decoded as Others.
            StatusMessageElement step1 = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.Others);
            step1.strReceivedExpData = "Tester sent EPT packet.";
            step1.strNotreceivedExpData = "Tester yet to send EPT packet!";
            statusMsg.Add(step1);

            // Wraps the step list with the value 1 for waitforvalidMsgs.
            return new StatusMessage(statusMsg, 1);
        }
        #endregion
    }
}
