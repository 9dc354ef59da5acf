/*
 * Runs a CR1206 Valmedex check on the low-power coil whose payload's second byte is random instead
 * of fixed. If the CR1206 entry in the Valmedex configuration is active, ExecuteTestcase builds
 * the payload and opens the tester service. It then sends the start and power-up prompts, waits on
 * the low-power received power status from AddStatusMsgs and stores the captured messages.
 * ValidateTest runs the first stored helper through the shared Validate8_2_21_VMC_EPPTestcase
 * check for the power transfer phase and RX_REC_PWR_LOW_POWER. An empty capture yields INCOMPLETE
 * and an inactive CR1206 entry yields NA, so ExecuteTestcase must come first.
 */
using System;
using System.Collections.Generic;
using LordeLix;
using AppFrameWork;
using QiDataResultsModel;
using static QiDataResultsModel.QITestResult;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Valmedex_Tests
{
    class TEST_PTX_CPX_CFG_S02_VMC_EPP_004 : TCExecutionAbstract
    {
        List<byte> payload = new List<byte>();
        /// <summary>
        /// Code drawn in the latest run; its high and low bytes follow the second payload byte.
        /// </summary>
        UInt32 mancode = 0;

        /// <summary>
        /// The single byte from getrandomData_nonzero that fills the payload's second position; it
        /// is replaced on each run.
        /// </summary>
        List<byte> MajorMinor = new List<byte>();

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool retValue = false;
            Notals valmedexSet;
            // && stops at a missing CR1206 entry, so that case is treated as inactive and marked
            // NA.
            bool IsCR1206 = QIHelper.qIConfiguration.valmedex.TryGetValue(ValmedexNumber.Valmedex_CR1206, out valmedexSet) && valmedexSet.isActive;

            if (IsCR1206)
            {
                // Stop_Service below closes this service whether or not the test case is selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    // Payload: 0x71, the MajorMinor byte, code high byte, code low byte and four
                    // random bytes, eight in all; e.g. 0x71, 0x3A, 0x12, 0x34 followed by the
                    // random four.
                    List<byte> payload = new List<byte> { 0x71 };
                    MajorMinor = ObjComm.objhelper.getrandomData_nonzero(1);
                    payload.AddRange(MajorMinor);

                    mancode = ModuleHelperTPR.GetRandomPRMC(); payload.Add((byte)((mancode >> 8) & 0xff)); payload.Add((byte)(mancode & 0xff));
                    // The top bit of the first of the four random bytes is cleared, so 0xA0
                    // becomes 0x20.
                    List<byte> powerdp = ObjComm.objhelper.getrandomData(4); powerdp[0] = (byte)(powerdp[0] & 0x7f); payload.AddRange(powerdp);


                    // Low-power coil, section seventeen and no abort; ValidateSubTest checks the
                    // power transfer phase and RX_REC_PWR_LOW_POWER to match.
                    ObjComm.StartTestCase_V_1_3(abortCondition: (int)TxAbortCondition.NoAbort/*0*/, coilType: CoilType.CoilFiveLowPower,
                     sectionID: SectionID.Seventeen, calibrateBeddingLoss: false, controlPowerTransfer: true, payload: payload, zeroNoiseModule: false,
                     zeroNoiseMethodtype: (int)ZeroNoiseMethodType.RpFromInterval/*-1*/, vOUTRegulationEnable: true,
                      VOUTRegulationCommand: (int)VoutRegChargingCommand.ReserveforAbort /*0*/, spoofDevice: false, powerLoss: false, mancode8_2_21: -1);

                    // The start prompt names the primary coil; the power-up prompt names the
                    // low-power coil the test uses.
                    ObjComm.Pol_UserInteractions(TestAction.TestStart, CoilType.PrimaryCoil, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.A6SPowerup, CoilType.CoilFiveLowPower, true, true, false);

                    // The status list goes in with the current firmware message count;
                    // Getupdatedmsgs then supplies the messages that validation will read.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Undefined, CoilType.CoilFiveLowPower));
                }

                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                // With no helper stored, ValidateTest keeps this NA rather than reporting
                // INCOMPLETE.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Test case is applicable only when Valmedex CR1206 checkbox is checked", -1);
            }

            return retValue;
        }

        //Validate protocols based on the testcases
        public override bool ValidateTest()
        {
            bool retValue = false;
            if (this.qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is checked; the outcome the shared validator wrote is
                // pushed again through UpdateTestResult.
                retValue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.Aborted && testCase.TestResultObject.TestResult != TestResult.NA)
            {
                // Used only when nothing was captured and the result is neither Aborted nor NA.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retValue;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retValue = false;

            try
            {
               // Sub-results 1 and 2, for the received power and ID packets, are filled by the
               // shared validator.
               QITestResult receivedpower_result = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP data packet", 1);            
                QITestResult idpacket_result = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID data packet", 2);

                ObjComm.objhelper.Validate8_2_21_VMC_EPPTestcase(qITest, qIvalidationhelper, receivedpower_result, idpacket_result, 3, Phase_Type.Power_transfer_Phase, MsgType.RX_REC_PWR_LOW_POWER);
                 
            }
            catch (Exception ex)
            {
                // The exception is logged at Info level and swallowed, so ValidateSubTest returns
                // false and the result object stays as it was before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return retValue;
        }

        public StatusMessage AddStatusMsgs()
        {
            // One expected element: a low-power received power packet decoded as
            // RX_REC_PWR_SUCCESS, with prompts for arrived and not yet arrived.
            List<StatusMessageElement> messageElements = new List<StatusMessageElement>();

            // 1. Received Power Data check
            StatusMessageElement messageElement = new StatusMessageElement(MsgType.RX_REC_PWR_LOW_POWER, false, 1, MsgDecodedEnum.RX_REC_PWR_SUCCESS);
            messageElement.strReceivedExpData = "Tester sent Received Power data packet.";
            messageElement.strNotreceivedExpData = "Tester yet to send Received Power data packet, please adjust the coil!";
            messageElements.Add(messageElement);
            return new StatusMessage(messageElements, 1);
        }
    }
}
