/*
 * Runs a CR1206 Valmedex check on the low-power coil with a random second payload byte. When the
 * CR1206 entry in the Valmedex configuration is active, ExecuteTestcase builds the payload and
 * opens the tester service. It then drives the start and power-up prompts, waits on the low-power
 * received power status from AddStatusMsgs and stores the captured messages. ValidateTest sends
 * the first stored helper to the shared Validate8_2_21_VMC_EPPTestcase check for the power
 * transfer phase and RX_REC_PWR_LOW_POWER. ExecuteTestcase has to run first; no capture gives
 * INCOMPLETE, and an inactive CR1206 gives NA.
 */
using System;
using System.Collections.Generic;
using LordeLix;
using AppFrameWork;
using QiDataResultsModel;
using static QiDataResultsModel.QITestResult;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Valmedex_Tests
{
    class TEST_PTX_CPX_CFG_S02_VMC_EPP_005 : TCExecutionAbstract
    {
        List<byte> payload = new List<byte>();
        /// <summary>
        /// Keeps the code from the latest run; only its two low bytes are used.
        /// </summary>
        UInt32 mancode = 0;
        /// <summary>
        /// Holds the one byte from getrandomData_nonzero that becomes the payload's second byte;
        /// each run draws a new value.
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
            // A missing CR1206 entry makes TryGetValue false, so isActive is never read and the
            // test is marked NA.
            bool IsCR1206 = QIHelper.qIConfiguration.valmedex.TryGetValue(ValmedexNumber.Valmedex_CR1206, out valmedexSet) && valmedexSet.isActive;

            if (IsCR1206)
            {
                // Closed by Stop_Service after the selection block, even for an unselected case.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    // Eight bytes: 0x71, the MajorMinor byte, code high byte, code low byte, four
                    // random bytes; a code of 0x00FF adds 0x00 then 0xFF.
                    List<byte> payload = new List<byte> { 0x71 };
                    MajorMinor = ObjComm.objhelper.getrandomData_nonzero(1); 
                    payload.AddRange(MajorMinor);
                    mancode = ModuleHelperTPR.GetRandomPRMC(); payload.Add((byte)((mancode >> 8) & 0xff)); payload.Add((byte)(mancode & 0xff));
                    // Bit 7 of the first random byte is cleared, so 0x80 becomes 0x00.
                    List<byte> powerdp = ObjComm.objhelper.getrandomData(4); powerdp[0] = (byte)(powerdp[0] & 0x7f); payload.AddRange(powerdp);

                    // Low-power coil, section seventeen and no abort, matching the power transfer
                    // phase and RX_REC_PWR_LOW_POWER checked later.
                    ObjComm.StartTestCase_V_1_3(abortCondition: (int)TxAbortCondition.NoAbort/*0*/, coilType: CoilType.CoilFiveLowPower,
                     sectionID: SectionID.Seventeen, calibrateBeddingLoss: false, controlPowerTransfer: true, payload: payload, zeroNoiseModule: false,
                     zeroNoiseMethodtype: (int)ZeroNoiseMethodType.RpFromInterval/*-1*/, vOUTRegulationEnable: true,
                      VOUTRegulationCommand: (int)VoutRegChargingCommand.ReserveforAbort /*0*/, spoofDevice: false, powerLoss: false, mancode8_2_21: -1);
                    
                    // The start prompt names the primary coil, and the power-up prompt names the
                    // low-power coil under test.
                    ObjComm.Pol_UserInteractions(TestAction.TestStart, CoilType.PrimaryCoil, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.A6SPowerup, CoilType.CoilFiveLowPower, true, true, false);

                    // The current firmware message count and the status list go to the wait;
                    // Getupdatedmsgs then provides the messages stored for validation.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Undefined, CoilType.CoilFiveLowPower));

                }

                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                // No helper is stored here, so ValidateTest keeps NA instead of reporting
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
                // Only the first helper is validated; the result the validator wrote is reapplied
                // on the next line.
                retValue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.Aborted && testCase.TestResultObject.TestResult != TestResult.NA)
            {
                // Applies when nothing was captured and the result is neither Aborted nor NA, e.g.
                // a selected run whose capture list stayed empty.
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
                // The received power and ID sub-results are numbered 1 and 2 and are filled by the
                // shared validator together with 3 and the phase.
                QITestResult receivedpower_result = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP data packet", 1);          
                QITestResult idpacket_result = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID data packet", 2);

                ObjComm.objhelper.Validate8_2_21_VMC_EPPTestcase(qITest, qIvalidationhelper, receivedpower_result, idpacket_result, 3, Phase_Type.Power_transfer_Phase, MsgType.RX_REC_PWR_LOW_POWER);
                
            }
            catch (Exception ex)
            {
                // The exception is logged at Info level and swallowed; ValidateSubTest then
                // returns false and the result object keeps its earlier state.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return retValue;
        }

        public StatusMessage AddStatusMsgs()
        {
            // A single expected element: a low-power received power packet decoded as
            // RX_REC_PWR_SUCCESS, with the texts for arrived and missing.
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
