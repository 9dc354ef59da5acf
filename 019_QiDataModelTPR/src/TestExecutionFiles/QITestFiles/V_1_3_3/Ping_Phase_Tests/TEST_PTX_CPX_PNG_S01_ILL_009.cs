/*
 * Runs a ping-phase transmitter test in which the tester sends an Auxiliary_Data_Transport_1_Odd
 * packet, then has Validate812 confirm that the captured traffic marks it as an illegal packet.
 * ExecuteTestcase wraps the run in Start_Service and Stop_Service. Between them it sends the type
 * byte plus random data, triggers two digital ping interactions and waits on the status from
 * AddStatusMsgs. It then keeps the captured messages in a QIvalidationhelper. ValidateTest
 * consumes the first kept helper, so it depends on ExecuteTestcase having stored one; otherwise it
 * reports Interrupted.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    class TEST_PTX_CPX_PNG_S01_ILL_009 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Reassigned on every selected run with new random bytes that follow the type byte in the
        /// sent packet.
        /// </summary>
        List<byte> payload = new List<byte>();

        public override bool ExecuteTestcase()
        {
            bool ret = false;
            // Started before the selection check, so the matching Stop_Service always runs even
            // when nothing is sent.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.getrandomData(1);
                List<byte> msg = new List<byte>();
                // The first byte is the Auxiliary_Data_Transport_1_Odd type, and the random
                // payload bytes are appended after it.
                msg.Add((byte)MsgType.Auxiliary_Data_Transport_1_Odd);
                msg.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(2, CoilType.TX, SectionID.Ping_Phase, false, true, msg, false, -1, true, 0, false, false, -1, QISpecVersion.V_1v3CPS);
                ObjComm.Pol_UserInteractions(TestAction.DigitalPingPowerLoop, CoilType.TX, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.DigitalPingSignalStrenth, CoilType.TX, true, true, false);
                // The wait uses the status from AddStatusMsgs and the one-minute delay, and must
                // finish before Getupdatedmsgs reads the capture.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Only the first helper in qIvalidationhelpers is read by ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.TX));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return ret;
        }


        public override bool ValidateTest()
        {
            bool ret = false;
            // An empty helper list, as after an unselected run, leads to Interrupted plus a rerun
            // hint rather than validation.
            if (qIvalidationhelpers.Count > 0)
            {
                // The same testCase.TestResultObject arrives as qITest, so the next line
                // re-applies the verdict Validate812 wrote.
                ret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Interrupted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return ret;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            try
            {
                QITestResult verifyADT1e = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Auxiliary Data Transport 1 Odd packet");
                QITestResult verifyTTerminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 1);

                double dMeasured = 0.0;

                // The expected decode is MsgIllegalPkt for the odd packet type; results land on
                // testCase.TestResultObject and the measurement object.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, AppFrameWork.MsgType.Auxiliary_Data_Transport_1_Odd, -1, AppFrameWork.MsgDecodedEnum.MsgIllegalPkt, testCase.m_MeasurementObj);
            }
            catch (Exception ex)
            {
                // Any exception is logged at Trace level with the test id and not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Trace, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return false;
        }

        /// <summary>
        /// One expected element: an Auxiliary_Data_Transport_1_Odd packet decoded as illegal, with
        /// texts for the sent and not-yet-sent states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement m_Element1 = new StatusMessageElement(AppFrameWork.MsgType.Auxiliary_Data_Transport_1_Odd, false, 1, AppFrameWork.MsgDecodedEnum.MsgIllegalPkt);
            m_Element1.strReceivedExpData = "Tester sent ADT/1o packet.";
            m_Element1.strNotreceivedExpData = "Tester yet to send ADT/1o packet!";
            statusMessageElements.Add(m_Element1);
            return new StatusMessage(statusMessageElements, 1);
        }

    }
}
