/*
 * Sends an Auxiliary Data Transport 6 Even message during the ping phase and captures what follows
 * a power cycle of the primary coil. ExecuteTestcase builds the message from one leading byte and
 * six random bytes and passes it to StartTestCase_V_1_3. It then removes and re-applies power,
 * waits for messages, and stores the capture in qIvalidationhelpers. The capture is stored only
 * for a selected case, and the run always ends with Stop_Service. ValidateTest validates the first
 * stored capture against the even ADT/6 type, or sets NOT_RUN when none exists.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using TelroTra;

using static QiDataModelTPR.ModuleHelperTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    class TEST_PTX_CPX_PNG_S01_ILL_032 : TCExecutionAbstract
    {
        /// <summary>
        /// Random bytes from the latest selected run; six are drawn here, one more than in the
        /// ADT/5 cases.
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
                // One leading byte followed by six random bytes makes a seven-byte message.
                List<byte> ADT6_Msg = new List<byte> { 0x66};
                ADT6_Msg.AddRange(payload);

                ObjComm.StartTestCase_V_1_3(2, CoilType.Primary, SectionID.Sec0_7__PingIdOnly, false, true, ADT6_Msg, false);
                // Remove_Power comes before Apply_Power, so capture follows a full power cycle.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Power, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Apply_Power, CoilType.Primary, true, true, false);
                // Waits with the one-minute timing value and the ADT/6e prompt; the gathered
                // messages are collected on the next line.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx_Sec_0_7_VOL_ILL_TimingTest));
            }
            
            // Pairs with Start_Service above and runs on both branches.
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retRes;
        }
        public override bool ValidateTest()
        {
            bool retRes = false;                      

            // Without a stored capture there is nothing to validate, so the case is reported as
            // not run.
            if (qIvalidationhelpers.Count > 0)
            {
                retRes = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result currently held on the result object once ValidateSubTest
                // has returned.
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
                
                QITestResult ADT6e = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Auxiliary Data Transport 6 even packet");
                QITestResult Terminate_Check = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 1);
            
                // The capture is validated against the Auxiliary_Data_Transport_6_Even type.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.Auxiliary_Data_Transport_6_Even, -1, MsgDecodedEnum.NONE, testCase.m_MeasurementObj);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retRes;

        }      
        public StatusMessage AddStatusMsgs()
        {
            // One prompt for the ADT/6e packet, with its received and awaited texts.
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement status = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_6_Even);           
            status.strReceivedExpData = "Tester sent ADT/6e packet.";
            status.strNotreceivedExpData = "Tester yet to send ADT/6e packet!";
            StatusMsgs.Add(status);
            return new StatusMessage(StatusMsgs, 1);
        }
    }
}
