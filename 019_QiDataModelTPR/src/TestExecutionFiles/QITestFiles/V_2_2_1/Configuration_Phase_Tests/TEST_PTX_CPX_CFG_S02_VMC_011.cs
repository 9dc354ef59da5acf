/*
 * Makes the tester send one configuration-phase data packet carrying a random 16-bit value, then
 * checks the captured replies, following the same shape as the VMC_001 class with 0x20 as the
 * second payload byte. ExecuteTestcase stores the value in mancode and the capture in
 * qIvalidationhelpers. ValidateTest reads both, so it depends on ExecuteTestcase having run on
 * this instance. The packet type waited for and validated is EPP when the CFG20 tester setting is
 * active and XPP otherwise.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_VMC_011 : TCExecutionAbstract
    {
        /// <summary>
        /// Stays 0 until a selected run draws the value; ValidateSubTest passes it on to the
        /// validator.
        /// </summary>
        public uint mancode { get; private set; } = 0;
        List<byte> payload = new List<byte>();
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
           
        }

        /// <summary>
        /// The tester only runs for a selected test, while Stop_Service runs either way. The method
        /// returns false on every path.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The eight bytes are 0x71, 0x20, the mancode high byte, the mancode low byte and
                // four random bytes. For mancode 300 (0x012C), the value bytes are 0x01 and 0x2C.
                List<byte> finalPayload = new List<byte>() { 0x71, 0x20 };
                mancode = ModuleHelperTPR.RandomValueWithinRange(1, 65534);
                finalPayload.Add((byte)((mancode >> 8) & 0xFF));
                finalPayload.Add((byte)(mancode & 0xFF));
                var data = ObjComm.objhelper.getrandomData(4);
                // Masking with 0x7F limits the first random byte to 0x00–0x7F; for example 0xFF
                // becomes 0x7F.
                data[0] = (byte)(data[0] & 0x7F);
                finalPayload.AddRange(data);
                ObjComm.StartTestCase_V_1_3(5, CoilType.COIL_1_RX, SectionID.Configuration_Phase,AdditionalBytes: finalPayload);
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
        /// With no capture stored, as when the test was not selected, the result becomes
        /// NOT_COMPLETE and nothing is validated.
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

        /// <summary>
        /// Any exception from the validator is logged, and the method still returns false.
        /// </summary>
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
        /// EPP is chosen only when the CFG20 entry is present and active; a missing entry falls
        /// back to XPP.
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
