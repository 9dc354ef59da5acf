/*
 * Three test classes each make the tester send one configuration-phase data packet and then pass
 * what was captured to a shared validator, which gets sub-results for an RP and an ID data packet.
 * Each ExecuteTestcase builds an eight-byte payload from two fixed bytes, a random 16-bit value
 * kept in mancode and four random bytes. It starts the tester on coil 1, waits for the expected
 * packet and stores the capture in qIvalidationhelpers. ValidateTest reads that capture and
 * mancode, so ExecuteTestcase must run first on the same instance. The classes differ only in the
 * second payload byte, and in all three the packet type, EPP or XPP, follows the CFG20 tester
 * setting.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests
{
    /// <summary>
    /// Variant whose payload carries 0x10 as its second byte.
    /// </summary>
    class TEST_PTX_CPX_CFG_S02_VMC_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the random value sent in payload bytes 3 and 4. It stays 0 until ExecuteTestcase
        /// runs with the test selected, and ValidateSubTest hands it to the validator.
        /// </summary>
        public uint mancode { get; private set; } = 0;
        List<byte> payload = new List<byte>();
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns true unconditionally, so no precondition is checked before validation.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
           
        }

        /// <summary>
        /// Opens the service for this test id. Only when the test is selected in its result object
        /// does it build the payload, run the tester and capture messages. Stop_Service runs either
        /// way, and the method returns false on every path.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload starts with two fixed bytes, 0x71 and then the byte that sets this
                // class apart.
                List<byte> finalPayload = new List<byte>() { 0x71, 0x10 };
                // The value is appended high byte first: for mancode 4660 (0x1234) the bytes 0x12
                // and then 0x34 follow the fixed pair. Because the range tops out at 65534, the
                // right shift by 8 leaves at most 0xFF.
                mancode = ModuleHelperTPR.RandomValueWithinRange(1, 65534);
                finalPayload.Add((byte)((mancode >> 8)& 0xFF));
                finalPayload.Add((byte)(mancode & 0xFF)); 
                var data = ObjComm.objhelper.getrandomData(4);
                // Clearing bit 7 keeps the first random byte within 0x00–0x7F; for example 0xC5
                // becomes 0x45. The payload ends up as eight bytes: 0x71, 0x10, two mancode bytes
                // and four random bytes.
                data[0] = (byte)(data[0] & 0x7F);
                finalPayload.AddRange(data);
                // The payload reaches the tester as AdditionalBytes, on coil 1, in the
                // configuration phase.
                ObjComm.StartTestCase_V_1_3(5, CoilType.COIL_1_RX, SectionID.Configuration_Phase,AdditionalBytes: finalPayload);
                //User Interaction
                ObjComm.Pol_UserInteractions(TestAction.TestStart);
                //User Interaction
                ObjComm.Pol_UserInteractions(TestAction.TestAttempt);
                // Waits using the status list from AddStatusMsgs, whose message type follows the
                // CFG20 setting, and the count currently in ObjComm.iFWmsupdateCount.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The wait's outcome is not checked, so whatever Getupdatedmsgs returns is stored
                // as soon as the wait comes back.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return status;
        }

        /// <summary>
        /// Only the first capture is validated. When none was stored, for example because the test
        /// was not selected, the result is set to NOT_COMPLETE with a setup hint.
        /// </summary>
        public override bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's own current result back through UpdateTestResult once
                // the sub-results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_COMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return status;
        }

        /// <summary>
        /// Creates sub-results 1 and 2 and passes them to the validator along with mancode, the
        /// configuration phase type and the CFG20-dependent message type. Any exception is logged,
        /// and the method returns false either way.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;

            try
            {
                var Test2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify RP data packet", 1);
                var Test3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ID data packet", 2);
                 // The message type follows the same CFG20 rule as the wait above.
                 ObjComm.objhelper.Validate8_2_21_VMC_EPPTestcase(qITest, qIvalidationhelper, Test2, Test3, 2, mancode
                     , Phase_Type.QI_PHASE_CFG, (AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.CFG20_Load_Modulation_Prologue_or_Epilogue, out var val) && val.isActive) ? MsgType.MSG_EPP : MsgType.MSG_XPP);
            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{testCase.TestId}" + "--> ValidateTest()" + exc);
            }
            return status;
        }

        /// <summary>
        /// Builds the one-entry status list used while waiting. It picks EPP only when the CFG20
        /// entry exists in valmedex and is active; a missing or inactive entry gives XPP.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            MsgType msgType = 0;
            if (AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.CFG20_Load_Modulation_Prologue_or_Epilogue, out var val) && val.isActive)
                msgType = MsgType.MSG_EPP;
            else
                msgType = MsgType.MSG_XPP;

            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();
            // Expects one packet of the chosen type, with MSG_TIMEOUT as its decoded value. The
            // two strings give the text for the received and the not-yet-received states.
            StatusMessageElement cfg = new StatusMessageElement(msgType, false, 1, MsgDecodedEnum.MSG_TIMEOUT);
            cfg.strReceivedExpData = $"Tester sent {msgType} data packet.";
            cfg.strNotreceivedExpData = $"Tester yet to send {msgType} data packet, please adjust the coil!";
            StatusMsgs.Add(cfg);
            return new StatusMessage(StatusMsgs);
        }



    }

    /// <summary>
    /// Follows the same flow as TEST_PTX_CPX_CFG_S02_VMC_001, using 0x24 as the second payload
    /// byte.
    /// </summary>
    class TEST_PTX_CPX_CFG_S02_VMC_012 : TCExecutionAbstract
    {
        public uint mancode { get; private set; } = 0;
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
            bool status = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                // 0x24 is the only difference from the first class; the other seven payload bytes
                // are built the same way.
                List<byte> finalPayload = new List<byte>() { 0x71, 0x24 };
                mancode = ModuleHelperTPR.RandomValueWithinRange(1, 65534);
                finalPayload.Add((byte)((mancode >> 8) & 0xFF));
                finalPayload.Add((byte)(mancode & 0xFF));
                var data = ObjComm.objhelper.getrandomData(4);
                // Bit 7 of the first random byte is cleared here too, keeping it at or below 0x7F.
                data[0] = (byte)(data[0] & 0x7F);
                finalPayload.AddRange(data);
                ObjComm.StartTestCase_V_1_3(5, CoilType.COIL_1_RX, SectionID.Configuration_Phase, AdditionalBytes: finalPayload);
                //User Interaction
                ObjComm.Pol_UserInteractions(TestAction.TestStart);
                //User Interaction
                ObjComm.Pol_UserInteractions(TestAction.TestAttempt);
                // Waits for the single EPP or XPP packet that AddStatusMsgs describes and then
                // stores the capture.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return status;
        }

        /// <summary>
        /// Validates only the first capture and reports NOT_COMPLETE when none exists.
        /// </summary>
        public override bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_COMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return status;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;

            try
            {
                var Test2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify RP data packet", 1);
                var Test3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ID data packet", 2);
                ObjComm.objhelper.Validate8_2_21_VMC_EPPTestcase(qITest, qIvalidationhelper, Test2, Test3, 2, mancode
                    , Phase_Type.QI_PHASE_CFG, (AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.CFG20_Load_Modulation_Prologue_or_Epilogue, out var val) && val.isActive) ? MsgType.MSG_EPP : MsgType.MSG_XPP);
            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{testCase.TestId}" + "--> ValidateTest()" + exc);
            }
            return status;
        }

        /// <summary>
        /// Uses the same CFG20 rule as ValidateSubTest, so the packet waited for and the packet
        /// validated always share one type.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            MsgType msgType = 0;
            if (AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.CFG20_Load_Modulation_Prologue_or_Epilogue, out var val) && val.isActive)
                msgType = MsgType.MSG_EPP;
            else
                msgType = MsgType.MSG_XPP;

            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement cfg = new StatusMessageElement(msgType, false, 1, MsgDecodedEnum.MSG_TIMEOUT);
            cfg.strReceivedExpData = $"Tester sent {msgType} data packet.";
            cfg.strNotreceivedExpData = $"Tester yet to send {msgType} data packet, please adjust the coil!";
            StatusMsgs.Add(cfg);
            return new StatusMessage(StatusMsgs);
        }



    }

    /// <summary>
    /// Follows the same flow again, using 0x11 as the second payload byte.
    /// </summary>
    class TEST_PTX_CPX_CFG_S02_VMC_002 : TCExecutionAbstract
    {
        public uint mancode { get; private set; } = 0;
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
            bool status = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Here 0x11 follows 0x71, and the mancode and random bytes come after it exactly
                // as in the other two classes.
                List<byte> finalPayload = new List<byte>() { 0x71, 0x11 };
                mancode = ModuleHelperTPR.RandomValueWithinRange(1, 65534);
                finalPayload.Add((byte)((mancode >> 8) & 0xFF));
                finalPayload.Add((byte)(mancode & 0xFF));
                var data = ObjComm.objhelper.getrandomData(4);
                data[0] = (byte)(data[0] & 0x7F); 
                finalPayload.AddRange(data);
                ObjComm.StartTestCase_V_1_3(5, CoilType.COIL_1_RX, SectionID.Configuration_Phase, AdditionalBytes: finalPayload);
                //User Interaction
                ObjComm.Pol_UserInteractions(TestAction.TestStart);
                //User Interaction
                ObjComm.Pol_UserInteractions(TestAction.TestAttempt);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return status;
        }

        /// <summary>
        /// Validates only the first capture and reports NOT_COMPLETE when none exists.
        /// </summary>
        public override bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_COMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return status;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;

            try
            {
                var Test2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify RP data packet", 1);
                var Test3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ID data packet", 2);
                ObjComm.objhelper.Validate8_2_21_VMC_EPPTestcase(qITest, qIvalidationhelper, Test2, Test3, 2, mancode
                    , Phase_Type.QI_PHASE_CFG, (AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.CFG20_Load_Modulation_Prologue_or_Epilogue, out var val) && val.isActive) ? MsgType.MSG_EPP : MsgType.MSG_XPP);
            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{testCase.TestId}" + "--> ValidateTest()" + exc);
            }
            return status;
        }

        /// <summary>
        /// Returns one status element for EPP or XPP, chosen by whether the CFG20 entry is present
        /// and active.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            MsgType msgType = 0;
            if (AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.CFG20_Load_Modulation_Prologue_or_Epilogue, out var val) && val.isActive)
                msgType = MsgType.MSG_EPP;
            else
                msgType = MsgType.MSG_XPP;

            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();
            StatusMessageElement cfg = new StatusMessageElement(msgType, false, 1, MsgDecodedEnum.MSG_TIMEOUT);
            cfg.strReceivedExpData = $"Tester sent {msgType} data packet.";
            cfg.strNotreceivedExpData = $"Tester yet to send {msgType} data packet, please adjust the coil!";
            StatusMsgs.Add(cfg);
            return new StatusMessage(StatusMsgs);
        }
    }
}
