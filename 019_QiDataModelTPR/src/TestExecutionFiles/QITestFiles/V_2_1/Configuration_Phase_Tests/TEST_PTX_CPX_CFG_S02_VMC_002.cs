/*
 * Sends a configuration packet whose second header byte is 0x11, with a random manufacturer code,
 * and validates what the tester reports. ExecuteTestcase builds the packet, drives the tester,
 * waits for the message that AddStatusMsgs describes and stores the capture. ValidateTest then
 * passes the first stored capture to ValidateSubTest, which chooses a validator with the
 * Valmedex13 check. The mancode field links the two phases, so execution must come first on the
 * same instance.
 */
using AppFrameWork;
using PacketModuleLib;
using QiDataModelTPR;
using System;
using System.Collections.Generic;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_VMC_002 : TCExecutionAbstract
    {
        /*
        * Verify that the PTx correctly reports a different manufacturer code.
        */
        List<Byte> payload = new List<byte>();
        /// <summary>
        /// Written when the packet is built and read back as the expected manufacturer code during
        /// validation.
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
        /// Unlike some sibling cases, this case sends the same header on both Valmedex13 settings;
        /// only the validation and the awaited message type change with it.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool status = false;
            //Starting the communication initialization
             ObjComm.Start_Service(testCase.TestId.ToString());
            // Proceed with capturing messages
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Two header bytes, the code high byte first, then four random bytes, for eight
                // bytes in total.
                List<byte> payload = new List<byte> { 0x71, 0x11 };

                // For example, 300 (0x012C) is sent as 0x01 then 0x2C. The range 1 to 65534 always
                // fits in the two bytes.
                mancode = ModuleHelperTPR.RandomValueWithinRange(1, 65534);
                payload.Add((byte)((mancode >> 8) & 0xFF));
                payload.Add((byte)(mancode & 0xFF));
                // The first random byte has its top bit cleared, so 0xFF is sent as 0x7F. The
                // remaining three bytes are unchanged.
                List<byte> plrandom = ObjComm.objhelper.getrandomData(4);
                plrandom[0] = (byte)(plrandom[0] & 0b01111111);
                payload.AddRange(plrandom);
                ObjComm.StartTestCase_V_1_3(5, CoilType.D390, SectionID.Configuration_Phase, false,
                true, payload);
                ObjComm.Pol_UserInteractions(TestAction.TestRun, CoilType.D390);
                ObjComm.Pol_UserInteractions(TestAction.UserInputs, CoilType.D390);
                // AddStatusMsgs is built before the wait begins, and its single element follows
                // the Valmedex13 setting.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages are stored here and only the first helper is validated
                // later. If the case is not selected, nothing is stored and ValidateTest reports
                // NoResult.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NobjectedCommand, CoilType.D390));
            }
            // Closing the independent socket connections
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return status;
        }

        /// <summary>
        /// The final result comes from the TestResultObject after ValidateSubTest has written into
        /// it; an empty helper list gives NoResult plus a setup hint.
        /// </summary>
        public override bool ValidateTest()
        {
            bool Validation = false;
            //Validate the captured messages
            if (qIvalidationhelpers.Count > 0)
            {
                // The same TestResultObject is passed in, so the result set by the validator is
                // the one committed below.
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
        /// Creates three numbered sub-results and delegates the comparison to one of two helper
        /// validators. Exceptions are written to the debug log and swallowed.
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
                    // The EPP validator gets only the first two sub-results, relabelled for the RP
                    // and ID packets, together with mancode and the response-parameters type.
                    QiTestResultCfg = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP data packet", 1);
                    QiTestResultMinver = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID data packet", 2);
                    ObjComm.objhelper.Validate8_2_21_VMC_EPPTestcase(qITest, qIvalidationhelper, QiTestResultCfg, QiTestResultMinver, 2, mancode, Phase_Type.RPPTSocket, msgType: MsgType.MSG_RESPONSE_PARAMETERS);
                }
                else
                {
                    // The older validator gets all three sub-results. The pair 1, 1 is this case's
                    // fixed value for the two version slots.
                    ObjComm.objhelper.Validate825VMCTestCase(qITest, qIvalidationhelper, QiTestResultCfg, QiTestResultMinver, QiTestResultManCode, 1, 1, mancode);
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
            // Defaults to Configuration and switches to MSG_RESPONSE_PARAMETERS only when
            // Valmedex13 exists and is active.
            MsgType mtype = MsgType.Configuration;

            if (AppFrameWork.AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.Valmedex13, out Notals notals13) && notals13.isActive)
            {
                mtype = MsgType.MSG_RESPONSE_PARAMETERS;
            }
            else { mtype = MsgType.Configuration; };
            // This waits for a single message whose type follows the same Valmedex13 check used
            // elsewhere in this class.
            StatusMessageElement objstatusOptimal2 = new StatusMessageElement(mtype, false, 1, MsgDecodedEnum.cfg);
            // The type name appears in both status texts, so the operator message changes with the
            // Valmedex13 setting.
            objstatusOptimal2.strReceivedExpData = string.Format("Tester sent {0} data packet.", mtype);
            objstatusOptimal2.strNotreceivedExpData = string.Format("Tester yet to send {0} data packet, please adjust the coil!", mtype);
            statusMsgList.Add(objstatusOptimal2);
            return new StatusMessage(statusMsgList, 1);
        }
        #endregion
    }
}
