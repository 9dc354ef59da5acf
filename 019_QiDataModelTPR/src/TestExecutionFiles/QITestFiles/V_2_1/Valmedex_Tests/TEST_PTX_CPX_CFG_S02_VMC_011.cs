/*
 * Runs one CR1206 Valmedex check on the primary coil. If the CR1206 entry in the Valmedex
 * configuration is active, ExecuteTestcase builds an eight-byte payload and opens the tester
 * service. It then drives the start and power-up prompts, waits on the received power status list
 * from AddStatusMsgs and stores the captured messages in qIvalidationhelpers. ValidateTest later
 * passes the first stored helper through ValidateSubTest to the shared
 * Validate8_2_21_VMC_EPPTestcase check, using the negotiation phase and RX_REC_PWR.
 * ExecuteTestcase must run first: with nothing captured the result becomes INCOMPLETE, and an
 * inactive CR1206 entry gives NA.
 */
using System;
using System.Collections.Generic;
using LordeLix;
using AppFrameWork;
using QiDataResultsModel;
using static QiDataResultsModel.QITestResult;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Valmedex_Tests
{
    class TEST_PTX_CPX_CFG_S02_VMC_011 : TCExecutionAbstract
    {
        List<byte> payload = new List<byte>();
        /// <summary>
        /// Holds the code drawn in the latest ExecuteTestcase run; only its low 16 bits go into the
        /// payload.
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
            bool retValue = false;
            Notals valmedexSet;
            // The && short-circuits, so a configuration with no CR1206 entry counts as inactive
            // and the test is marked NA without touching the service.
            bool IsCR1206 = QIHelper.qIConfiguration.valmedex.TryGetValue(ValmedexNumber.Valmedex_CR1206, out valmedexSet) && valmedexSet.isActive;

            if (IsCR1206)
            {
                // The service opened here is closed after the selection block, so it is stopped
                // even when the test case is not selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    // The payload is two fixed bytes, the code's high and low bytes, then four
                    // random bytes, eight bytes in all; a code of 0x1234 adds 0x12 then 0x34.
                    List<byte> payload = new List<byte> { 0x71, 0x20 };
                    mancode = ModuleHelperTPR.GetRandomPRMC();
                    payload.Add((byte)((mancode >> 8) & 0xff));
                    payload.Add((byte)(mancode & 0xff));
                    List<byte> powerdp = ObjComm.objhelper.getrandomData(4);
                    // Masking with 0x7f clears the top bit of the first random byte, so 0xC5
                    // becomes 0x45 and values stay at or below 0x7F.
                    powerdp[0] = (byte)(powerdp[0] & 0x7f);
                    payload.AddRange(powerdp);


                    // This run uses the primary coil, section eight and abort condition 5, and
                    // ValidateSubTest matches it with the negotiation phase and RX_REC_PWR.
                    ObjComm.StartTestCase_V_1_3(abortCondition: 5, coilType: CoilType.PrimaryCoil,
                         sectionID: SectionID.Eight, calibrateBeddingLoss: false, controlPowerTransfer: true, payload: payload, zeroNoiseModule: false,
                         zeroNoiseMethodtype: (int)ZeroNoiseMethodType.RpFromInterval/*-1*/, vOUTRegulationEnable: true,
                          VOUTRegulationCommand: (int)VoutRegChargingCommand.ReserveforAbort /*0*/, spoofDevice: false, powerLoss: false,
                         mancode8_2_21: -1);

                    ObjComm.Pol_UserInteractions(TestAction.TestStart, CoilType.PrimaryCoil, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.A6SPowerup, CoilType.PrimaryCoil, true, true, false);
                    
                    // The status list is passed with the current firmware message count;
                    // Getupdatedmsgs then supplies the messages kept for validation.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Undefined, CoilType.PrimaryCoil));
                }

                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                // No helper is stored on this path, so ValidateTest leaves the NA result in place.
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
                // Only the first helper is validated; the shared check writes into the result
                // object, and the next line reapplies that result through UpdateTestResult.
                retValue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.Aborted && testCase.TestResultObject.TestResult != TestResult.NA)
            {
                // Aborted and NA results are kept; any other result with no stored helper becomes
                // INCOMPLETE.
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
                // The two sub-results, numbered 1 and 2, are filled by the shared validator, which
                // also receives 3, the phase and the expected message type.
                QITestResult receivedpower_result = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP data packet", 1);            
                QITestResult idpacket_result = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID data packet", 2);

                ObjComm.objhelper.Validate8_2_21_VMC_EPPTestcase(qITest, qIvalidationhelper, receivedpower_result, idpacket_result, 3, Phase_Type.Negotiation_phase, MsgType.RX_REC_PWR);
                
            }
            catch (Exception ex)
            {
                // An exception is logged at Info level with the test id and swallowed, so
                // ValidateSubTest returns false and keeps whatever the result object held before
                // the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return retValue;
        }

        public StatusMessage AddStatusMsgs()
        {
            // One expected element: a received power packet decoded as RX_REC_PWR_SUCCESS, with
            // the prompts shown when it has or has not arrived.
            List<StatusMessageElement> messageElements = new List<StatusMessageElement>();

            // 1. Received Power Data check
            StatusMessageElement messageElement = new StatusMessageElement(MsgType.RX_REC_PWR, false, 1,MsgDecodedEnum.RX_REC_PWR_SUCCESS);
            messageElement.strReceivedExpData = "Tester sent Received power data packet.";
            messageElement.strNotreceivedExpData = "Tester yet to send Received power data packet, please adjust the coil!";
            messageElements.Add(messageElement);

           

            return new StatusMessage(messageElements, 1);
        }
    }
}
