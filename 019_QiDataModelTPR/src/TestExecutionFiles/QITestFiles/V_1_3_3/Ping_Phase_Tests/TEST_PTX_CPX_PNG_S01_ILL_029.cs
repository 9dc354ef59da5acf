/*
 * Runs one ping-phase compliance case: an Auxiliary Data Transport 5 Even message made of a fixed
 * leading byte and five random bytes is handed to StartTestCase_V_1_3, power on the primary coil
 * is removed and re-applied, and the resulting traffic is captured. ExecuteTestcase wraps the run
 * in Start_Service and Stop_Service. Only when the case is selected does it store the capture as
 * one entry in qIvalidationhelpers. ValidateTest must run afterwards: it passes that entry to
 * ValidateSubTest, or marks the case NOT_RUN when nothing was stored.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using TelroTra;

using static QiDataModelTPR.ModuleHelperTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    class TEST_PTX_CPX_PNG_S01_ILL_029 : TCExecutionAbstract
    {
        /// <summary>
        /// Random bytes drawn for the latest selected run; reassigned each time ExecuteTestcase
        /// builds a new message.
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
                // The message is the leading byte followed by the five random bytes, six bytes in
                // all.
                List<byte> ADT5_Msg = new List<byte> { 0x56 };
                ADT5_Msg.AddRange(payload);

                ObjComm.StartTestCase_V_1_3(2, CoilType.Primary, SectionID.Sec0_7__PingIdOnly, false, true, ADT5_Msg, false);
                // Power is removed and then re-applied on the primary coil, in that order, before
                // the capture wait begins.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Power, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Apply_Power, CoilType.Primary, true, true, false);
                // Waits on captured messages with the one-minute timing parameter and the prompt
                // from AddStatusMsgs; Getupdatedmsgs is read only after this returns.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx_Sec_0_7_VOL_ILL_TimingTest));
            }
            
            // Runs whether or not the case was selected, pairing with Start_Service above.
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retRes;
        }
        public override bool ValidateTest()
        {
            bool retRes = false;            
            // The list is empty when ExecuteTestcase skipped the capture; otherwise only its first
            // entry is validated.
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
                QITestResult ADT5e = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Auxiliary Data Transport 5 Even packet");
                QITestResult Terminate_Check = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 1);           
                // Validate812 receives the capture, the result and measurement objects, and the
                // expected Auxiliary_Data_Transport_5_Even type.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.Auxiliary_Data_Transport_5_Even, -1, MsgDecodedEnum.NONE, testCase.m_MeasurementObj);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retRes;

        }       
        public StatusMessage AddStatusMsgs()
        {
            // Single prompt for the ADT/5e packet, with the text shown once it is received and
            // while it is still awaited.
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement status = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_5_Even);          
            status.strReceivedExpData = "Tester sent ADT/5e packet.";
            status.strNotreceivedExpData = "Tester yet to send ADT/5e packet!";
            StatusMsgs.Add(status);
            return new StatusMessage(StatusMsgs, 1);
        }
    }
}
