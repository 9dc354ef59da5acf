/*
 * Puts a random manufacturer code into a ping-phase message, power-cycles the primary coil, and
 * then confirms that the captured Identification packet carries that same code. ExecuteTestcase
 * draws the code into the mancode field and builds the message from two fixed bytes, the code's
 * two bytes and four random bytes. It stores the capture only when the case is selected.
 * ValidateSubTest reads mancode back, so ExecuteTestcase must run first on the same instance.
 * Without a stored capture, ValidateTest records NOT_RUN.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using TelroTra;

using static QiDataModelTPR.ModuleHelperTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    class TEST_PTX_CPX_PNG_S01_ILL_035 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Manufacturer code chosen in ExecuteTestcase and compared in ValidateSubTest; it stays 0
        /// until a selected run sets it.
        /// </summary>
        uint mancode = 0;
        public override bool ExecuteTestcase()
        {
            bool retRes = false;

            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Two fixed bytes, then the code's high and low bytes, then four random bytes:
                // eight bytes in all.
                List<byte> ADT7Msg = new List<byte> { 0x71, 0x13 };
                // The code is drawn with bounds 1 and UInt16.MaxValue - 1 (65534), so it fits in
                // the two bytes written below.
                mancode = RandomValueWithinRange(1, UInt16.MaxValue-1);
                // High byte first: a code of 4660 (0x1234) gives 0x12 here and 0x34 on the next
                // line.
                ADT7Msg.Add((byte)((mancode & 0xFF00) >>8));
                ADT7Msg.Add((byte)((mancode & 0x00FF)));
                ADT7Msg.AddRange(ObjComm.objhelper.getrandomData(4));
                ObjComm.StartTestCase_V_1_3(2, CoilType.Primary, SectionID.Sec0_7__PingIdOnly, false, true, ADT7Msg, false);
                // Power is removed and re-applied after the message is set up and before capture.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Power, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Apply_Power, CoilType.Primary, true, true, false);
                // Waits with the one-minute timing value, prompting for the ID packet.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx_Sec_0_7_VOL_ILL_TimingTest));
            }
            
            // Runs on both branches, closing the service opened above.
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retRes;
        }
        public override bool ValidateTest()
        {
            bool retRes = false;
            
            // An empty list means no capture, so the manufacturer check is never reached and the
            // case becomes NOT_RUN.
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
                QITestResult Identification = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Identification packet");
                QITestResult Terminate_Check = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 1);
                // The packet check uses the Identification type and MsgDecodedEnum.ID, unlike the
                // transport and proprietary cases.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.Identification, 3, MsgDecodedEnum.ID, testCase.m_MeasurementObj);
                
                    // Find returns the first Identification message in the capture, or null if
                    // there is none.
                    QIMsg ADT7 = qIvalidationhelper.qIMsgs.Find(s => s.msgType == MsgType.Identification);
                    if (ADT7 != null)
                    {
                        // Compares the stored code against that message, then records the
                        // Identification sub-result on qITest; both steps are skipped when no ID
                        // message was captured.
                        ObjComm.objhelper.VerifyManufacturerCode(Identification, mancode, ADT7);
                        qITest.AddTest(Identification, true);
                    }
                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retRes;
        }           
            public StatusMessage AddStatusMsgs()
            {
                // Single prompt for the ID packet, used by the capture wait in ExecuteTestcase.
                List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();
                StatusMessageElement status = new StatusMessageElement(MsgType.Identification);
                status.strReceivedExpData = "Tester sent ID packet.";
                status.strNotreceivedExpData = "Tester yet to send ID packet!";
                StatusMsgs.Add(status);
                return new StatusMessage(StatusMsgs, 1);
            }
        
    }
}
