/*
 * Runs a ping-phase transmitter test in which the tester sends the packet that EnumDecodeV_1_3
 * builds for CPX_Payld_SRQ. Validate812 then checks that the captured traffic marks the
 * Specific_Request packet as having an invalid payload. ExecuteTestcase wraps the run in
 * Start_Service and Stop_Service, triggers two digital ping interactions, waits on the
 * AddStatusMsgs status and stores the capture as a QIvalidationhelper. ValidateTest checks the
 * first stored helper and reports Interrupted when none exists.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    class TEST_PTX_CPX_PNG_S01_ILL_012 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool ret = false;
            // Started before the selection check, so Stop_Service always runs even when no packet
            // is sent.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The whole packet comes from EnumDecodeV_1_3 for the CPX_Payld_SRQ entry, with -1
                // passed as the second argument.
                List<byte> msg = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.CPX_Payld_SRQ, -1);
                ObjComm.StartTestCase_V_1_3(2, CoilType.TX, SectionID.Ping_Phase, false, true, msg, false, -1, true, 0, false, false, -1, QISpecVersion.V_1v3CPS);
                ObjComm.Pol_UserInteractions(TestAction.DigitalPingPowerLoop, CoilType.TX, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.DigitalPingSignalStrenth, CoilType.TX, true, true, false);
                // The wait uses the status from AddStatusMsgs and the one-minute delay;
                // Getupdatedmsgs reads the capture only afterwards.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // ValidateTest reads only index 0, so this is the helper that gets checked.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.TX));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return ret;
        }


        public override bool ValidateTest()
        {
            bool ret = false;
            // No helper, as after an unselected run, gives Interrupted with a rerun hint.
            if (qIvalidationhelpers.Count > 0)
            {
                // qITest is testCase.TestResultObject itself, whose result the next line
                // re-applies.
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
                QITestResult verifySRQ = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Specific Request packet");
                QITestResult verifyTTerminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 1);

                double dMeasured = 0.0;

                // The expected decode is MsgInvalidPayload for the Specific_Request type, with 1
                // passed through as given; findings go to testCase.TestResultObject.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, AppFrameWork.MsgType.Specific_Request, 1, AppFrameWork.MsgDecodedEnum.MsgInvalidPayload, testCase.m_MeasurementObj);
            }
            catch (Exception ex)
            {
                // The exception is logged with the test id and swallowed.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Trace, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return false;
        }

        /// <summary>
        /// Builds the one-element wait status for a Specific_Request packet decoded as
        /// MsgIllegalPkt, with texts for the sent and not-yet-sent states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement m_Element1 = new StatusMessageElement(AppFrameWork.MsgType.Specific_Request, false, 1, AppFrameWork.MsgDecodedEnum.MsgIllegalPkt);
            m_Element1.strReceivedExpData = "Tester sent SRQ packet.";
            m_Element1.strNotreceivedExpData = "Tester yet to send SRQ packet!";
            statusMessageElements.Add(m_Element1);
            return new StatusMessage(statusMessageElements, 1);
        }

    }
}
