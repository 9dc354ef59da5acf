/*
 * Drives one ping-phase transmitter test in which the tester sends an
 * Auxiliary_Data_Transport_1_Even packet, then checks through Validate812 that the captured
 * traffic classifies it as an illegal packet. ExecuteTestcase runs between Start_Service and
 * Stop_Service for the test id. Inside, it builds the packet, starts the test, runs two digital
 * ping interactions and waits on the status from AddStatusMsgs. It then stores the captured
 * messages as a QIvalidationhelper. ValidateTest later hands the first stored helper to
 * ValidateSubTest, so ExecuteTestcase has to run first or the result becomes Interrupted.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    class TEST_PTX_CPX_PNG_S01_ILL_008 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Each selected ExecuteTestcase call reassigns this to fresh random bytes, which are
        /// placed after the type byte of the sent packet.
        /// </summary>
        List<byte> payload = new List<byte>();

        public override bool ExecuteTestcase()
        {
            bool ret = false;
            // The service starts before the selection check, so Stop_Service runs even for an
            // unselected test, which stores no helper.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.getrandomData(1);
                List<byte> msg = new List<byte>();
                // The packet begins with the message type cast to one byte, followed by the random
                // payload bytes.
                msg.Add((byte)MsgType.Auxiliary_Data_Transport_1_Even);
                msg.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(2, CoilType.TX, SectionID.Ping_Phase, false, true, msg, false, -1, true, 0, false, false, -1, QISpecVersion.V_1v3CPS);
                ObjComm.Pol_UserInteractions(TestAction.DigitalPingPowerLoop, CoilType.TX, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.DigitalPingSignalStrenth, CoilType.TX, true, true, false);
                // The captured messages are read only after this wait, which uses the one-minute
                // delay from QITimingParameters and the status built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Getupdatedmsgs is called after the wait, so the helper holds what was captured
                // during it; only index 0 is validated later.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.TX));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return ret;
        }


        public override bool ValidateTest()
        {
            bool ret = false;
            // With no stored helper, for example after an unselected run, the test is marked
            // Interrupted with a rerun hint instead of being validated.
            if (qIvalidationhelpers.Count > 0)
            {
                // testCase.TestResultObject is passed in as qITest, so the verdict Validate812
                // writes is the one re-applied on the next line.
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
                QITestResult verifyADT1e = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Auxiliary Data Transport 1 Even packet");
                QITestResult verifyTTerminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 1);

                double dMeasured = 0.0;

                // The expected decode is MsgIllegalPkt for the Auxiliary_Data_Transport_1_Even
                // type; findings go to testCase.TestResultObject and the measurement object.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, AppFrameWork.MsgType.Auxiliary_Data_Transport_1_Even, -1, AppFrameWork.MsgDecodedEnum.MsgIllegalPkt, testCase.m_MeasurementObj);
            }
            catch (Exception ex)
            {
                // The exception is logged with the test id and swallowed, so ValidateTest still
                // re-applies whatever result the object already holds.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Trace, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return false;
        }

        /// <summary>
        /// Builds the one-element status used by the wait: a single Auxiliary_Data_Transport_1_Even
        /// packet decoded as illegal, with texts for the sent and not-yet-sent states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement m_Element1 = new StatusMessageElement(AppFrameWork.MsgType.Auxiliary_Data_Transport_1_Even, false, 1, AppFrameWork.MsgDecodedEnum.MsgIllegalPkt);
            m_Element1.strReceivedExpData = "Tester sent ADT/1e packet.";
            m_Element1.strNotreceivedExpData = "Tester yet to send ADT/1e packet!";
            statusMessageElements.Add(m_Element1);
            return new StatusMessage(statusMessageElements, 1);
        }

    }
}
