/*
 * Runs a configuration-phase case in which the second payload byte is random instead of fixed,
 * alongside a random manufacturer code. ExecuteTestcase keeps that byte in MajorMinor and the code
 * in mancode, drives the tester and stores the capture. ValidateSubTest splits the byte into its
 * high and low nibbles when it takes the older validation path, and ignores the byte when
 * Valmedex13 is active. Both fields are filled only during execution, so validation must follow it
 * on the same instance.
 */
using AppFrameWork;
using PacketModuleLib;
using QiDataModelTPR;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_VMC_004 : TCExecutionAbstract
    {
        /*
         * Verify the PTx correctly reports the minor version in the configuration payload.
         * The version byte is chosen at random.
        */
        List<Byte> payload = new List<byte>();
        private uint mancode = 0;
        /// <summary>
        /// The single random version byte that was sent. ValidateSubTest reads its first element,
        /// so the list must hold a byte before the older validation path runs.
        /// </summary>
        private List<byte> MajorMinor = new List<byte>();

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
            //Starting the communication initialization
            ObjComm.Start_Service(testCase.TestId.ToString());
            // Proceed with capturing messages
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Only the first header byte is fixed here; the random version byte is appended
                // next to complete the header.
                List<byte> payload = new List<byte> { 0x71 };

                // Requests one byte through getrandomData_nonzero and places it in the second
                // header position.
                MajorMinor = ObjComm.objhelper.getrandomData_nonzero(1);
                payload.AddRange(MajorMinor);
                // For example, 4660 (0x1234) is appended as 0x12 then 0x34, making the payload
                // eight bytes once the random tail is added.
                mancode = ModuleHelperTPR.RandomValueWithinRange(1, 65534);
                payload.Add((byte)((mancode >> 8) & 0xFF));
                payload.Add((byte)(mancode & 0xFF));
                // The first of the four random bytes is masked to seven bits, so 0x80 becomes
                // 0x00.
                List<byte> plrandom = ObjComm.objhelper.getrandomData(4);
                plrandom[0] = (byte)(plrandom[0] & 0b01111111);
                payload.AddRange(plrandom);
                ObjComm.StartTestCase_V_1_3(5, CoilType.D390, SectionID.Configuration_Phase, false,
                true, payload);
                ObjComm.Pol_UserInteractions(TestAction.TestRun, CoilType.D390);
                ObjComm.Pol_UserInteractions(TestAction.UserInputs, CoilType.D390);
                // The awaited message comes from AddStatusMsgs, whose type follows Valmedex13 just
                // as the validator choice does.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is stored only for a selected case. ValidateTest reads the first
                // helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NobjectedCommand, CoilType.D390));
            }
            // Closing the independent socket connections
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return status;
        }

        public override bool ValidateTest()
        {
            bool Validation = false;
            //Validate the captured messages
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest writes into this same result object, and the line below commits
                // what it left there.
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
        /// Three numbered sub-results are created and one of two validators fills them. If
        /// MajorMinor is empty, First throws, and the catch below only logs the error.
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
                    QiTestResultCfg = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP data packet", 1);
                    QiTestResultMinver = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID data packet", 2);
                    // This path passes a fixed 2 and does not use MajorMinor, so the random
                    // version byte affects only the sent packet.
                    ObjComm.objhelper.Validate8_2_21_VMC_EPPTestcase(qITest, qIvalidationhelper, QiTestResultCfg, QiTestResultMinver, 2, mancode, Phase_Type.RPPTSocket, msgType: MsgType.MSG_RESPONSE_PARAMETERS);
                }
                else
                {
                    // The shift runs before the mask, so 0x3A gives 3 in the first version slot
                    // and 10 in the second, and 0xF1 gives 15 and 1.
                    ObjComm.objhelper.Validate825VMCTestCase(qITest, qIvalidationhelper, QiTestResultCfg, QiTestResultMinver, QiTestResultManCode, MajorMinor.First() >> 4 & 0x0F, MajorMinor.First() & 0x0F, mancode);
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
            // Configuration is kept unless Valmedex13 is present and active, in which case
            // MSG_RESPONSE_PARAMETERS is awaited.
            MsgType mtype = MsgType.Configuration;

            if (AppFrameWork.AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.Valmedex13, out Notals notals13) && notals13.isActive)
            {
                mtype = MsgType.MSG_RESPONSE_PARAMETERS;
            }
            else { mtype = MsgType.Configuration; };
            // This waits for one message whose type is chosen by the same Valmedex13 check.
            StatusMessageElement objstatusOptimal2 = new StatusMessageElement(mtype, false, 1, MsgDecodedEnum.cfg);
            // The type name goes into both status texts, so the operator prompt follows the
            // Valmedex13 setting.
            objstatusOptimal2.strReceivedExpData = string.Format("Tester sent {0} data packet.", mtype);
            objstatusOptimal2.strNotreceivedExpData = string.Format("Tester yet to send {0} data packet, please adjust the coil!", mtype);
            statusMsgList.Add(objstatusOptimal2);
            return new StatusMessage(statusMsgList, 1);
        }
        #endregion
    }
}
