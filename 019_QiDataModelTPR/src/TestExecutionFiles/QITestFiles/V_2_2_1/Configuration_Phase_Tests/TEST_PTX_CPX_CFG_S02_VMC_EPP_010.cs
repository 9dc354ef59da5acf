/*
 * Runs one configuration-phase capture in which the tester sends a custom payload carrying a
 * random value, mancode. Validate8_2_21_VMC_EPPTestcase then checks the received power and ID
 * packets against that value. ExecuteTestcase builds the payload, starts the EPP_Timing run, waits
 * for a Received Power packet and stores the capture. ValidateTest passes the first capture to
 * ValidateSubTest. The mancode field is the state shared between the two methods, so
 * ExecuteTestcase must run a selected test first; otherwise validation is handed 0.
 */
using AppFrameWork;
using LordeLix;
using Newtonsoft.Json;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using QiDataModelTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_VMC_EPP_010 : TCExecutionAbstract
    {
        List<byte> payload = new List<byte>();
        /// <summary>
        /// Written by ExecuteTestcase and read by ValidateSubTest; it stays 0 when the test is not
        /// selected.
        /// </summary>
        UInt32 mancode = 0;

        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool ret_value = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, QIDataPackets.Extensions.Standard);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payload = new List<byte>() { 0x71, 0xff };
                // Keeping the value between 1 and 65534 means it fits in 16 bits, so the two byte
                // writes below lose nothing.
                mancode = ModuleHelperTPR.RandomValueWithinRange(1, 65534);
                // The high byte is written before the low byte; for example, 4660 (0x1234) is
                // added as 0x12 and then 0x34.
                payload.Add((byte)((mancode >> 8) & 0xff));
                payload.Add((byte)(mancode & 0xff));
                var tmp_payload = ObjComm.objhelper.getrandomData(4);
                // Clears the top bit of the first random byte only; for example, 0xC5 becomes
                // 0x45.
                tmp_payload[0] &= 0x7f;
                payload.AddRange(tmp_payload);
                // The built list goes in as the custom payload of the EPP_Timing run for spec
                // V2_2_1.
                ObjComm.StartTestCase_V_1_3(0, CoilType._6_78uHCoil, SectionID.EPP_Timing, false, true, payload, false, -1, true, 0, false, false, -1, QISpecVersion.V2_2_1);
                ObjComm.Pol_UserInteractions(TestAction.StartReadingData, CoilType._6_78uHCoil, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Intervention, CoilType._6_78uHCoil, true, true);
                // Waits against the AddStatusMsgs checklist; the capture is stored on the next
                // line even if the wait ends without it.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Normal, CoilType._6_78uHCoil));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);


            return ret_value;
        }
        public override bool ValidateTest()
        {
            bool ret_value = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest returns false on every path; the verdict is what the validator
                // writes into TestResultObject, which the next line passes back through
                // UpdateTestResult.
                ret_value = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.PASS && testCase.TestResultObject.TestResult != TestResult.PENDING)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return ret_value;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret_value = false;
            try
            {

                QITestResult rpPacketTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP data packet", 1);
                QITestResult idPacketTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID data packet", 2);
                // Sub-results 1 and 2 are created here but filled by
                // Validate8_2_21_VMC_EPPTestcase, which also receives mancode from
                // ExecuteTestcase, the phase and the packet type to look for.
                ObjComm.objhelper.Validate8_2_21_VMC_EPPTestcase(qITest, qIvalidationhelper, rpPacketTest, idPacketTest, 3, mancode, Phase_Type.Identification_And_Configuration_Phase, MsgType.ReceivedPowerPacket);
            }
            catch (Exception ex)
            {
                // Exceptions are logged at ERROR level and swallowed, so the result stays as the
                // validator last left it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return ret_value;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stsmsgs = new List<StatusMessageElement>();

            // The single element watches for one Received Power packet. The two strings set below
            // are the texts for the received and the not-yet-received states.
            StatusMessageElement mlaxmsgelem = new StatusMessageElement(MsgType.ReceivedPowerPacket, false, 1, MsgDecodedEnum.NONE);
            mlaxmsgelem.strReceivedExpData = "Tester sent Received Power data packet.";
            mlaxmsgelem.strNotreceivedExpData = "Tester yet to send Received Power data packet, please adjust the coil!";
            stsmsgs.Add(mlaxmsgelem);
            StatusMessage stsmsg = new StatusMessage(stsmsgs, 1);
            return stsmsg;
        }
    }
}
