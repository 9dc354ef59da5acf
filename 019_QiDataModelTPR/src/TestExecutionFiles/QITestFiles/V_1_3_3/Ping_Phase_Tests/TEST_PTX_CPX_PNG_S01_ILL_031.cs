/*
 * Exercises the ping phase with a proprietary/5 message: a leading byte and five random bytes are
 * passed to StartTestCase_V_1_3 before the primary coil's power is removed and re-applied. The
 * traffic captured during the wait is appended to qIvalidationhelpers, but only when the test case
 * is selected. Start_Service and Stop_Service bracket the run in every case. ValidateTest then
 * checks the first stored capture for the PRP_5 type through Validate812, and reports NOT_RUN with
 * a setup hint when no capture exists.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using TelroTra;

using static QiDataModelTPR.ModuleHelperTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    class TEST_PTX_CPX_PNG_S01_ILL_031 : TCExecutionAbstract
    {
        /// <summary>
        /// Random part of the message for the most recent run; reassigned whenever a selected
        /// execution builds its message.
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
                // The leading byte plus the five random bytes from getrandomData gives a six-byte
                // message.
                List<byte> ADT5_Msg = new List<byte> { 0x58};
                ADT5_Msg.AddRange(payload);

                ObjComm.StartTestCase_V_1_3(2, CoilType.Primary, SectionID.Sec0_7__PingIdOnly, false, true, ADT5_Msg, false);
                // Power is cycled, off then on, after the message is set up and before collection
                // starts.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Power, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Apply_Power, CoilType.Primary, true, true, false);
                // The wait uses the one-minute timing value and the proprietary/5 prompt from
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx_Sec_0_7_VOL_ILL_TimingTest));
            }

            // Closes the service opened for this test id, even when the case was not selected.
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retRes;
        }
        public override bool ValidateTest()
        {
            bool retRes = false;

            // An empty list means no capture was stored, which leads to the NOT_RUN branch below.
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
                QITestResult PRP5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary/5 packet");
                QITestResult Terminate_Check = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 1);
                
                // Checks the capture for the PRP_5 type; the result and measurement objects travel
                // with it.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.PRP_5, -1, MsgDecodedEnum.NONE, testCase.m_MeasurementObj);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retRes;

        }        
        public StatusMessage AddStatusMsgs()
        {
            // Single prompt naming the proprietary/5 packet, with the text for received and for
            // still awaited.
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement status = new StatusMessageElement(MsgType.PRP_5);
            status.strReceivedExpData = "Tester sent proprietary/5 packet.";
            status.strNotreceivedExpData = "Tester yet to send proprietary/5 packet!";
            StatusMsgs.Add(status);
            return new StatusMessage(StatusMsgs, 1);
        }
    }
}
