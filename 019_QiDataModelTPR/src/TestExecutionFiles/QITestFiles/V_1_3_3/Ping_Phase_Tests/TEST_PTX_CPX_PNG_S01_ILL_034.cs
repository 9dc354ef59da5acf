/*
 * Drives the ping phase with a proprietary/6 message: one leading byte and six random bytes go to
 * StartTestCase_V_1_3. Power on the primary coil is then removed and re-applied, and the captured
 * messages are collected. Only a selected case stores its capture in qIvalidationhelpers, though
 * Start_Service and Stop_Service always run. ValidateTest later checks the first capture for the
 * PRP_6 type through Validate812, or reports NOT_RUN with a setup hint if nothing was captured.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using TelroTra;

using static QiDataModelTPR.ModuleHelperTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    class TEST_PTX_CPX_PNG_S01_ILL_034 : TCExecutionAbstract
    {
        /// <summary>
        /// The six random bytes used in the latest message; a new draw happens on every selected
        /// run.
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
                // One leading byte plus the six random bytes gives a seven-byte message.
                List<byte> ADT6_Msg = new List<byte> { 0x68};
                ADT6_Msg.AddRange(payload);

                ObjComm.StartTestCase_V_1_3(2, CoilType.Primary, SectionID.Sec0_7__PingIdOnly, false, true, ADT6_Msg, false);
                // Power is taken off and then restored on the primary coil before the wait.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Power, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Apply_Power, CoilType.Primary, true, true, false);
                // The wait uses the one-minute timing value and the proprietary/6 prompt built by
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx_Sec_0_7_VOL_ILL_TimingTest));

            }
           
            // Stops the service for this test id whether or not anything was captured.
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retRes;
        }
        public override bool ValidateTest()
        {
            bool retRes = false;            

            // Decides between validating the stored capture and reporting the case as not run.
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
                QITestResult PRP6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary/6 packet");
                QITestResult Terminate_Check = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 1);
               
                // The capture is validated against the PRP_6 type together with the result and
                // measurement objects.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.PRP_6, -1, MsgDecodedEnum.NONE, testCase.m_MeasurementObj);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retRes;
        }       
        public StatusMessage AddStatusMsgs()
        {
            // One status element for the proprietary/6 packet, with the texts for received and
            // still awaited.
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement status = new StatusMessageElement(MsgType.PRP_6);
            status.strReceivedExpData = "Tester sent Proprietary/6  packet.";
            status.strNotreceivedExpData = "Tester yet to send Proprietary/6 packet!";
            StatusMsgs.Add(status);
            return new StatusMessage(StatusMsgs, 1);
        }
    }
}
