/*
 * Runs a configuration-phase case with a random version byte and a random manufacturer code, then
 * validates the tester's report. ExecuteTestcase records the version byte in MajorMinor and the
 * code in mancode, builds the packet, drives the tester and stores the capture. ValidateSubTest
 * takes the older path when Valmedex13 is missing or inactive, and that path derives the expected
 * version pair from the recorded byte. Validation depends on both fields, so it must follow
 * execution on the same instance.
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
    class TEST_PTX_CPX_CFG_S02_VMC_005 : TCExecutionAbstract
    {
        /*
         * Verify the PTx correctly reports the minor version in the configuration payload.
         */
        List<Byte> payload = new List<byte>();
        private uint mancode = 0;
        /// <summary>
        /// Holds the random byte placed after the first header byte. The older validation path
        /// reads its first element and splits it into nibbles.
        /// </summary>
        private List<byte> MajorMinor = new List<byte>();

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Start_Service and Stop_Service surround the selected-case block, so the service is
        /// closed even when the case is skipped.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool status = false;
            //Starting the communication initialization
            ObjComm.Start_Service(testCase.TestId.ToString());
            // Proceed with capturing messages
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The header begins with 0x71 alone, and the random byte appended next completes
                // it.
                List<byte> payload = new List<byte> { 0x71 };

                // One byte comes from getrandomData_nonzero, is stored for validation and is sent
                // unchanged.
                MajorMinor = ObjComm.objhelper.getrandomData_nonzero(1);
                payload.AddRange(MajorMinor);
                // For example, 513 (0x0201) is appended as 0x02 then 0x01. The range 1 to 65534
                // keeps the code within those two bytes.
                mancode = ModuleHelperTPR.RandomValueWithinRange(1, 65534);
                payload.Add((byte)((mancode >> 8) & 0xFF));
                payload.Add((byte)(mancode & 0xFF));
                // Clearing the top bit of the first random byte turns 0xE7 into 0x67. The other
                // three bytes are left as drawn.
                List<byte> plrandom = ObjComm.objhelper.getrandomData(4);
                plrandom[0] = (byte)(plrandom[0] & 0b01111111);
                payload.AddRange(plrandom);
                ObjComm.StartTestCase_V_1_3(5, CoilType.D390, SectionID.Configuration_Phase, false,
                true, payload);
                ObjComm.Pol_UserInteractions(TestAction.TestRun, CoilType.D390);
                ObjComm.Pol_UserInteractions(TestAction.UserInputs, CoilType.D390);
                // The wait uses the single message described by AddStatusMsgs, whose type is
                // chosen by the same Valmedex13 check used in validation.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only the first stored helper is validated; an unselected case stores none, and
                // ValidateTest then reports NoResult.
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
                // The validator writes into the same result object, so the following call commits
                // its TestResult.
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
        /// Creates three numbered sub-results and hands them to one of two validators. An
        /// exception, including one from First on an empty MajorMinor, is logged and not rethrown.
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
                    // With Valmedex13 active, a fixed 2 is passed and MajorMinor is not used. Only
                    // the relabelled RP and ID sub-results go to the validator.
                    ObjComm.objhelper.Validate8_2_21_VMC_EPPTestcase(qITest, qIvalidationhelper, QiTestResultCfg, QiTestResultMinver, 2, mancode, Phase_Type.RPPTSocket, msgType: MsgType.MSG_RESPONSE_PARAMETERS);
                }
                else
                {
                    // The high nibble fills the first version slot and the low nibble the second,
                    // so 0x2F gives 2 and 15, and 0x10 gives 1 and 0.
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
            // The type is MSG_RESPONSE_PARAMETERS only when Valmedex13 is present and active;
            // otherwise it is Configuration.
            MsgType mtype = MsgType.Configuration;

            if (AppFrameWork.AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.Valmedex13, out Notals notals13) && notals13.isActive)
            {
                mtype = MsgType.MSG_RESPONSE_PARAMETERS;
            }
            else { mtype = MsgType.Configuration; };
            // This waits for one message whose type follows the same Valmedex13 check used by the
            // other methods.
            StatusMessageElement objstatusOptimal2 = new StatusMessageElement(mtype, false, 1, MsgDecodedEnum.cfg);
            // The chosen type name is embedded in both texts shown while waiting.
            objstatusOptimal2.strReceivedExpData = string.Format("Tester sent {0} data packet.", mtype);
            objstatusOptimal2.strNotreceivedExpData = string.Format("Tester yet to send {0} data packet, please adjust the coil!", mtype);
            statusMsgList.Add(objstatusOptimal2);
            return new StatusMessage(statusMsgList, 1);
        }
        #endregion
    }
}
