/*
 * Runs the configuration-phase case that sends 0x71 0x12 as the header, followed by a random
 * manufacturer code and four random bytes, then checks the reply. ExecuteTestcase drives the
 * tester and stores the capture. ValidateTest passes the first capture to ValidateSubTest, which
 * chooses between two helper validators with the Valmedex13 check used throughout the class. The
 * expected code is kept in mancode between the two phases, so the same instance must execute
 * before it validates.
 */
using AppFrameWork;
using PacketModuleLib;
using QiDataModelTPR;
using System;
using System.Collections.Generic;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_VMC_003 : TCExecutionAbstract
    {
        List<Byte> payload = new List<byte>();
        /// <summary>
        /// Holds the sent manufacturer code until ValidateSubTest compares it with the capture. It
        /// is 0 until the case has been executed.
        /// </summary>
        private uint mancode = 0;

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// The service is started and stopped for this test id whether or not the case is selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool status = false;
            //Starting the communication initialization
            ObjComm.Start_Service(testCase.TestId.ToString());
            // Proceed with capturing messages
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload is eight bytes long: header 0x71 0x12, two code bytes with the high
                // byte first, and four random bytes.
                List<byte> payload = new List<byte> { 0x71, 0x12 };

                // For example, 65534 (0xFFFE) is sent as 0xFF then 0xFE, and 1 as 0x00 then 0x01.
                mancode = ModuleHelperTPR.RandomValueWithinRange(1, 65534);
                payload.Add((byte)((mancode >> 8) & 0xFF));
                payload.Add((byte)(mancode & 0xFF));
                // Only the first random byte is masked to seven bits, so 0x9A becomes 0x1A.
                List<byte> plrandom = ObjComm.objhelper.getrandomData(4);
                plrandom[0] = (byte)(plrandom[0] & 0b01111111);
                payload.AddRange(plrandom);
                ObjComm.StartTestCase_V_1_3(5, CoilType.D390, SectionID.Configuration_Phase, false,
                true, payload);
                ObjComm.Pol_UserInteractions(TestAction.TestRun, CoilType.D390);
                ObjComm.Pol_UserInteractions(TestAction.UserInputs, CoilType.D390);
                // The expected message passed to the wait comes from AddStatusMsgs, so its type
                // follows Valmedex13 in the same way as the validator choice.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only a selected case adds a helper. ValidateTest uses the first one and reports
                // NoResult if the list is empty.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NobjectedCommand, CoilType.D390));
            }
            // Closing the independent socket connections
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return status;
        }

        /// <summary>
        /// Commits the TestResult that ValidateSubTest left on the shared result object. With no
        /// capture, it sets NoResult and a setup hint instead.
        /// </summary>
        public override bool ValidateTest()
        {
            bool Validation = false;
            //Validate the captured messages
            if (qIvalidationhelpers.Count > 0)
            {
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
        /// Builds three numbered sub-results, then one validator fills them from the capture. Any
        /// exception ends validation and is only written to the debug log.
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
                    // With Valmedex13 active, sub-results 1 and 2 are relabelled for the RP and ID
                    // packets, and the manufacturer-code sub-result is not passed.
                    QiTestResultCfg = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP data packet", 1);
                    QiTestResultMinver = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID data packet", 2);
                    ObjComm.objhelper.Validate8_2_21_VMC_EPPTestcase(qITest, qIvalidationhelper, QiTestResultCfg, QiTestResultMinver, 2, mancode, Phase_Type.RPPTSocket, msgType: MsgType.MSG_RESPONSE_PARAMETERS);
                }
                else
                {
                    // The older validator receives all three sub-results and mancode. The pair 1,
                    // 2 is this case's fixed value in the two version slots.
                    ObjComm.objhelper.Validate825VMCTestCase(qITest, qIvalidationhelper, QiTestResultCfg, QiTestResultMinver, QiTestResultManCode, 1, 2, mancode);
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
            // Configuration stays the awaited type unless Valmedex13 is present and active.
            MsgType mtype = MsgType.Configuration;

            if (AppFrameWork.AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.Valmedex13, out Notals notals13) && notals13.isActive)
            {
                mtype = MsgType.MSG_RESPONSE_PARAMETERS;
            }
            else { mtype = MsgType.Configuration; };
            // This waits for one message whose type follows the same Valmedex13 check used in the
            // other methods.
            StatusMessageElement objstatusOptimal2 = new StatusMessageElement(mtype, false, 1, MsgDecodedEnum.cfg);
            // Both texts include the type name, so the operator can tell which packet is still
            // missing.
            objstatusOptimal2.strReceivedExpData = string.Format("Tester sent {0} data packet.", mtype);
            objstatusOptimal2.strNotreceivedExpData = string.Format("Tester yet to send {0} data packet, please adjust the coil!", mtype);
            statusMsgList.Add(objstatusOptimal2);
            return new StatusMessage(statusMsgList, 1);
        }
        #endregion
    }
}
