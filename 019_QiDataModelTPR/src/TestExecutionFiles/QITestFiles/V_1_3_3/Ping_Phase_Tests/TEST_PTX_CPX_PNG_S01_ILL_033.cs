/*
 * Checks the ping-phase response to an Auxiliary Data Transport 6 Odd message built from a fixed
 * leading byte and six random bytes. After StartTestCase_V_1_3 receives the message, power on the
 * primary coil is removed and applied again. The captured messages are added to
 * qIvalidationhelpers, but only for a selected case, inside a Start_Service and Stop_Service pair.
 * ValidateTest must follow ExecuteTestcase: it hands the first capture to ValidateSubTest, which
 * looks for the odd ADT/6 type. Otherwise it records NOT_RUN with a setup hint.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using TelroTra;

using static QiDataModelTPR.ModuleHelperTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    class TEST_PTX_CPX_PNG_S01_ILL_033 : TCExecutionAbstract
    {
        /// <summary>
        /// Six random bytes for the current run, replaced on each selected execution.
        /// </summary>
        List<byte> payload = new List<byte>();

        public override void PreExecutionCheck()
        {            
        }
        public override bool PreValidationCheck()
        {           
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool retRes = false;

            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.getrandomData(6);
                // The message totals seven bytes: the leading byte, then the six random bytes
                // appended next.
                List<byte> ADT6_Msg = new List<byte> { 0x67};
                ADT6_Msg.AddRange(payload);

                ObjComm.StartTestCase_V_1_3(2, CoilType.Primary, SectionID.Sec0_7__PingIdOnly, false, true, ADT6_Msg, false);
                // The power cycle, removal then re-application, happens after the message is set
                // up.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Power, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Apply_Power, CoilType.Primary, true, true, false);
                // Collects messages with the one-minute timing value and the ADT/6o prompt before
                // Getupdatedmsgs is read.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx_Sec_0_7_VOL_ILL_TimingTest));
            }
            
            // Executed on every path, so the service opened above is always stopped.
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retRes;
        }
        public override bool ValidateTest()
        {
            bool retRes = false;           

            // Only qIvalidationhelpers[0] is used, so a second capture would be ignored.
            if (qIvalidationhelpers.Count > 0)
            {
                retRes = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_RUN);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retRes;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            
            bool retRes = false;            
            try
            {
                QITestResult ADT6o = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Auxiliary Data Transport 6 Odd packet");
                QITestResult Terminate_Check = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 1);
           
                // Validates the capture against the Auxiliary_Data_Transport_6_Odd type, passing
                // the result and measurement objects.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.Auxiliary_Data_Transport_6_Odd, -1, MsgDecodedEnum.NONE, testCase.m_MeasurementObj);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retRes;
        }        
        public StatusMessage AddStatusMsgs()
        {
            // Prompt for the odd ADT/6 packet, shown while waitforvalidMsgs runs.
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement status = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_6_Odd);
            status.strReceivedExpData = "Tester sent ADT/6o packet.";
            status.strNotreceivedExpData = "Tester yet to send ADT/6o packet!";
            StatusMsgs.Add(status);
            return new StatusMessage(StatusMsgs, 1);
        }
    }
}
