/*
 * Captures the tester's response when an Auxiliary Data Transport 5 Odd message is supplied during
 * the ping phase. The message is one leading byte plus five random bytes and goes to
 * StartTestCase_V_1_3. Power on the primary coil is then cycled and the captured messages are kept
 * in qIvalidationhelpers. ValidateTest reads the first stored capture and checks it for the odd
 * ADT/5 packet through ValidateSubTest. When ExecuteTestcase stored nothing, for instance because
 * the case was not selected, the result becomes NOT_RUN with a setup hint.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using TelroTra;

using static QiDataModelTPR.ModuleHelperTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    class TEST_PTX_CPX_PNG_S01_ILL_030 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the five random bytes from the latest selected run; a fresh set is drawn on every
        /// execution.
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
                payload = ObjComm.objhelper.getrandomData(5);
                // The leading byte differs from the even-packet case; the five random bytes
                // appended next give a six-byte message.
                List<byte> ADT5_Msg = new List<byte> { 0x57};
                ADT5_Msg.AddRange(payload);

                ObjComm.StartTestCase_V_1_3(2, CoilType.Primary, SectionID.Sec0_7__PingIdOnly, false, true, ADT5_Msg, false);
                // Remove_Power precedes Apply_Power, so the tester starts again from a power cycle
                // before capture.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Power, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Apply_Power, CoilType.Primary, true, true, false);
                // The capture wait uses the one-minute timing value and the ADT/5o prompt; the
                // messages it gathers are read by Getupdatedmsgs next.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx_Sec_0_7_VOL_ILL_TimingTest));

            }
            
            // Stop_Service is reached on both the selected and the unselected path.
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retRes;
        }
        public override bool ValidateTest()
        {
            bool retRes = false;           
            // Only the first capture is checked; an empty list means no selected run stored one.
            if (qIvalidationhelpers.Count > 0)
            {
                retRes = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Pushes the result already held on the result object back through
                // UpdateTestResult after the sub-test call.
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
                QITestResult ADT5o = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Auxiliary Data Transport 5 Odd packet");
                QITestResult Terminate_Check = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 1);                
                // The capture is checked against the Auxiliary_Data_Transport_5_Odd type, with the
                // result and measurement objects passed along.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.Auxiliary_Data_Transport_5_Odd, -1, MsgDecodedEnum.NONE, testCase.m_MeasurementObj);
            }
            catch (Exception ex)
            {
               FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retRes;

        }      
        public StatusMessage AddStatusMsgs()
        {
            // Builds one status element for the odd ADT/5 packet, used as the prompt while
            // waitforvalidMsgs runs.
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement status = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_5_Odd);          
            status.strReceivedExpData = "Tester sent ADT/5o packet.";
            status.strNotreceivedExpData = "Tester yet to send ADT/5o packet!";
            StatusMsgs.Add(status);
            return new StatusMessage(StatusMsgs, 1);
        }
    }
}
