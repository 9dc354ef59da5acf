/*
 * Runs one configuration-phase test and then checks its result. ExecuteTestcase starts the service
 * for this test id and builds a payload that carries a random two-byte manufacturer code. It runs
 * the tester with that payload, waits for the message that AddStatusMsgs describes, and stores the
 * captured messages in a validation helper. ValidateTest passes the first stored helper to
 * ValidateSubTest, which picks a validator with the same Valmedex13 check and compares the capture
 * with the remembered mancode. Because mancode carries the expected value from one phase to the
 * next, validation has to follow execution on the same instance; before execution it is still 0.
 */
using AppFrameWork;
using Newtonsoft.Json.Linq;
using PacketModuleLib;
using QiDataModelTPR;
using System;
using System.Collections.Generic;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Configuration_Phase_Tests
{
    /// <summary>
    /// Test case that sends a configuration packet with a random manufacturer code and checks that
    /// the reported version and manufacturer code match. Valmedex13 switches between the older and
    /// newer packet layouts.
    /// </summary>
    class TEST_PTX_CPX_CFG_S02_VMC_001 : TCExecutionAbstract
    {
        List<Byte> payload = new List<byte>();
        /// <summary>
        /// The manufacturer code that was sent. ExecuteTestcase writes it and ValidateSubTest reads
        /// it as the expected value, so both branches must assign it before the packet goes out.
        /// </summary>
        private uint mancode = 0;

        /// <summary>
        /// No setup runs before execution, and PreValidationCheck below returns true
        /// unconditionally, so validation is never blocked at this stage.
        /// </summary>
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
            // Valmedex13 must be both present and active. A missing entry falls back to the older
            // layout. ValidateSubTest and AddStatusMsgs make the same check, so all three must
            // stay in step.
            if (AppFrameWork.AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.Valmedex13, out Notals notals13) && notals13.isActive)
            {
                 // Each branch keeps its own Start_Service/Stop_Service pair keyed by the test id,
                 // and runs it even when the case is not selected. Moving or dropping one side
                 // would leave the pair unbalanced.
                 ObjComm.Start_Service(testCase.TestId.ToString());
                // Proceed with capturing messages
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Eight bytes in all: two fixed header bytes, the manufacturer code with its
                    // high byte first, then four random bytes. The second header byte is 0x10 here
                    // and 0x20 in the other branch.
                    List<byte> payload = new List<byte> { 0x71, 0x10 };

                    // Codes from 1 to 65534 fit in two bytes. For example, 4660 (0x1234) is sent
                    // as 0x12 followed by 0x34.
                    mancode = ModuleHelperTPR.RandomValueWithinRange(1, 65534);
                    payload.Add((byte)((mancode >> 8) & 0xFF));
                    payload.Add((byte)(mancode & 0xFF));
                    // Masking the first random byte clears its top bit, so 0xC5 becomes 0x45. The
                    // other three random bytes are sent as drawn.
                    List<byte> plrandom = ObjComm.objhelper.getrandomData(4);
                    plrandom[0] = (byte)(plrandom[0] & 0b01111111);
                    payload.AddRange(plrandom);
                    // The literal arguments here are the same in every test case of this group;
                    // only the payload differs.
                    ObjComm.StartTestCase_V_1_3(5, CoilType.D390, SectionID.Configuration_Phase, false,
                    true, payload);
                    // The run step is polled before the user-input step, and both calls come
                    // before the wait.
                    ObjComm.Pol_UserInteractions(TestAction.TestRun, CoilType.D390);
                    ObjComm.Pol_UserInteractions(TestAction.UserInputs, CoilType.D390);
                    // AddStatusMsgs is evaluated here to describe the single expected message. On
                    // this branch its type is MSG_RESPONSE_PARAMETERS, which matches what
                    // ValidateSubTest later checks.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // The messages returned by Getupdatedmsgs are wrapped for validation.
                    // ValidateTest reads only the first helper in the list.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NobjectedCommand, CoilType.D390));

                }
                // Closing the independent socket connections
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                //Starting the communication initialization
                ObjComm.Start_Service(testCase.TestId.ToString());
                // Proceed with capturing messages
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Same eight-byte shape as the other branch, but with 0x20 as the second
                    // header byte. This is the payload used whenever Valmedex13 is missing or
                    // inactive.
                    List<byte> payloadtwo = new List<byte> { 0x71, 0x20 };

                    mancode = ModuleHelperTPR.RandomValueWithinRange(1, 65534);
                    payloadtwo.Add((byte)((mancode >> 8) & 0xFF));
                    payloadtwo.Add((byte)(mancode & 0xFF));
                    List<byte> plrandom = ObjComm.objhelper.getrandomData(4);
                    plrandom[0] = (byte)(plrandom[0] & 0b01111111);
                    payloadtwo.AddRange(plrandom);

                    ObjComm.StartTestCase_V_1_3(5, CoilType.D390, SectionID.Configuration_Phase, false,
                    true, payloadtwo);
                    ObjComm.Pol_UserInteractions(TestAction.TestRun, CoilType.D390);
                    ObjComm.Pol_UserInteractions(TestAction.UserInputs, CoilType.D390);
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NobjectedCommand, CoilType.D390));

                }
                // Closing the independent socket connections
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            return status;
        }

        /// <summary>
        /// Turns the stored capture into the final result. If no helper exists, for example because
        /// the case was not selected, the result becomes NoResult and the operator is asked to
        /// check the setup.
        /// </summary>
        public override bool ValidateTest()
        {
            bool Validation = false;
            //Validate the captured messages
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest receives this same TestResultObject, so the next line commits
                // whatever TestResult the validator left in it.
                Validation = ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);

                //Update the final result
                this.testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.NoResult);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return Validation;
        }

        /// <summary>
        /// Builds three numbered sub-results and lets the chosen helper validator fill them from
        /// the captured messages. Any exception is logged with the test id and not rethrown.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isValidated = false;
            try
            {
                QITestResult QiTestResultCfg = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify configuration packet", 1);
                QITestResult QiTestResultMinver = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify minor version", 2);
                QITestResult QiTestResultManCode = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Manufacturer code", 3);

                if (AppFrameWork.AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.Valmedex13, out Notals notals13) && notals13.isActive)
                
                {
                    // With Valmedex13 active, the first two sub-results are relabelled for the RP
                    // and ID data packets. Only those two are passed, together with the expected
                    // mancode and the response-parameters message type.
                    QiTestResultCfg = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP data packet", 1);
                    QiTestResultMinver = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID data packet", 2);
                    ObjComm.objhelper.Validate8_2_21_VMC_EPPTestcase(qITest, qIvalidationhelper, QiTestResultCfg, QiTestResultMinver, 2, mancode, Phase_Type.RPPTSocket, msgType: MsgType.MSG_RESPONSE_PARAMETERS);
                }
                else
                {
                    // The older validator receives all three sub-results and the expected mancode.
                    // The fixed pair 2, 0 belongs to this case; the 002 and 003 cases put 1, 1 and
                    // 1, 2 in the same two slots.
                    ObjComm.objhelper.Validate825VMCTestCase(qITest, qIvalidationhelper, QiTestResultCfg, QiTestResultMinver, QiTestResultManCode, 2, 0, mancode);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return isValidated;
        }

        #region "Message handling methods"
        //To update the expected messages in trace and user-end
        public StatusMessage AddStatusMsgs()
        {
            //To capture the read message subscribe
            List<StatusMessageElement> statusMsgList = new List<StatusMessageElement>();
            // Starts as Configuration and is replaced only when Valmedex13 is present and active,
            // so a missing entry keeps the older type.
            MsgType mtype = MsgType.Configuration;

            if (AppFrameWork.AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.Valmedex13, out Notals notals13) && notals13.isActive)
            {
                mtype = MsgType.MSG_RESPONSE_PARAMETERS; 
            }
            else { mtype = MsgType.Configuration; };

            // Only one message is expected. Its type follows the same Valmedex13 switch that
            // ExecuteTestcase and ValidateSubTest use.
            StatusMessageElement objstatusOptimal2 = new StatusMessageElement(mtype, false, 1, MsgDecodedEnum.cfg);
            // Both texts embed the message type name, so the operator sees which packet is being
            // awaited in either mode.
            objstatusOptimal2.strReceivedExpData = string.Format("Tester sent {0} data packet.", mtype);
            objstatusOptimal2.strNotreceivedExpData = string.Format("Tester yet to send {0} data packet, please adjust the coil!", mtype);
            statusMsgList.Add(objstatusOptimal2);
            // A new list and StatusMessage are built on every call, so each wait gets its own
            // description.
            return new StatusMessage(statusMsgList, 1);
        }
        #endregion

    }
}
