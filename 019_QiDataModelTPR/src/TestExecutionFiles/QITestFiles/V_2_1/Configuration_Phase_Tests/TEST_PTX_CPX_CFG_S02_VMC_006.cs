/*
 * Runs one configuration-phase test on the primary coil and validates what comes back.
 * ExecuteTestcase builds an eight-byte payload: the fixed bytes 0x71 and 0x21, a random mancode
 * split high byte first, and four random bytes. It starts the test with that payload, issues the
 * ON and then the OFF interaction, waits for the expected data packet and stores the captured
 * messages. ValidateTest passes the first stored capture to ValidateSubTest, which picks one of
 * two shared validators depending on whether the VMC_EPP entry in the tester configuration is
 * active. mancode is shared state that ExecuteTestcase must set before validation.
 */
using System;
using System.Collections.Generic;
using TelroTra;
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Configuration_Phase_Tests;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_VMC_006 : TCExecutionAbstract
    {
        /// <summary>
        /// Rebuilt on every ExecuteTestcase run, so the empty starting list is never sent.
        /// </summary>
        private List<byte> payload = new List<byte>();
        /// <summary>
        /// Stays 0 unless ExecuteTestcase ran with the test selected, and both validators receive
        /// it.
        /// </summary>
        uint mancode = 0;
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// Performs no checks and always reports success.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        List<byte> MajorMinor = new List<byte>();
        public override bool ExecuteTestcase()
        {
            bool Complete = false;
            // The service is started before the selection check and stopped after it, so an
            // unselected test still opens and closes it but records no capture.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = new List<byte> { 0x71, 0x21 };

                // The bounds 1 and 65534 keep the value within two bytes.
                mancode = ModuleHelperTPR.RandomValueWithinRange(1, 65534);

                // High byte first: mancode 4660 (0x1234) adds 0x12 and then 0x34.
                payload.Add((byte)((mancode >> 8) & 0xFF));
                payload.Add((byte)((mancode) & 0xFF));

                var Majorminor = ObjComm.objhelper.getrandomData(4);
                // Clears only the top bit of the first random byte, so 0xC5 becomes 0x45; the
                // other three bytes stay fully random.
                Majorminor[0] = (byte)(Majorminor[0] & 0x7F);
                payload.AddRange(Majorminor);



                // The payload now holds two fixed bytes, two mancode bytes and four random bytes,
                // eight in all.
                ObjComm.StartTestCase_V_1_3(5, CoilType.PRIMARY, SectionID.Tx_15mm_PARAMS_SECTION_WITHOUT_TEMPERATURE_SENSING_NO_FOD, false, true, payload);

                //pol

                ObjComm.Pol_UserInteractions(TestAction.ON, CoilType.PRIMARY, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.OFF, CoilType.PRIMARY, true, true);

                // Waits on the single expected-packet element from AddStatusMsgs, whose message
                // type follows the same configuration check as ValidateSubTest.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Only this capture is read later, because ValidateTest uses element 0 of
                // qIvalidationhelpers.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ProtocolValidation, CoilType.PRIMARY));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return Complete;
        }
        public override bool ValidateTest()
        {
            bool IsTest = false;

            // An empty list means the capture was skipped because the test was not selected, or
            // ExecuteTestcase never ran; the test is then marked aborted instead of validated.
            if (qIvalidationhelpers.Count > 0)
            {
                IsTest = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Re-submits the result already held on TestResultObject after the sub-test has
                // worked on it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TestCase_Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);

            }
            return IsTest;

        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Never set to true here, so any verdict has to come through the QITestResult objects
            // passed on.
            bool IsTest = false;
            try
            {
                QITestResult Var7_8_2_1_testResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify configuration packet", 1);
                QITestResult tr20 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify minor version", 2);
                QITestResult tr30 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Manufacturer code", 3);


                // When the VMC_EPP entry exists and is active, the first two results get new
                // labels and the EPP validator runs without tr30. Otherwise all three results go
                // to Validate825VMCTestCase.
                if (AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.VMC_EPP, out Notals VMC_EPP_Valmedex) && VMC_EPP_Valmedex.isActive)
                {
                    Var7_8_2_1_testResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP data packet", 1);
                    tr20 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID data packet", 2);

                    ObjComm.objhelper.Validate8_2_21_VMC_EPPTestcase(qITest, qIvalidationhelper, Var7_8_2_1_testResult, tr20, 2, mancode, Phase_Type.VMC_MEAS, MsgType.VMC_MEAS);
                }
                else
                {
                    // The values 2 and 1 equal the two nibbles of the second payload byte 0x21
                    // sent in ExecuteTestcase.
                    ObjComm.objhelper.Validate825VMCTestCase(qITest, qIvalidationhelper, Var7_8_2_1_testResult, tr20, tr30, 2, 1, mancode);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged to the host debug log and swallowed, leaving IsTest
                // false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HostDebugLog, testCase.TestId + "--> ValidateTest()" + ex);

            }
            return IsTest;
        }

        public StatusMessage AddStatusMsgs()
        {
            MsgType VMCMeamenment = MsgType.VMC;
            Notals VMCLbldMsnotals;
            // A missing or inactive VMC_EPP entry selects VMC; an active one selects VMC_MEAS.
            VMCMeamenment = AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.VMC_EPP, out VMCLbldMsnotals) && VMCLbldMsnotals.isActive ? MsgType.VMC_MEAS : MsgType.VMC;
            var StatusMessageElements = new List<StatusMessageElement>();

            StatusMessageElement Phase = new StatusMessageElement(VMCMeamenment, false, 1, MsgDecodedEnum.SENT, null);

            Phase.strReceivedExpData = string.Format("Tester sent {0} data packet.", VMCMeamenment);
            // Prompt shown while the packet is still missing; {0} becomes the chosen MsgType name.
            Phase.strNotreceivedExpData = string.Format("Tester yet to send {0} data packet, please adjust the coil!", VMCMeamenment);

            StatusMessageElements.Add(Phase);
            return new StatusMessage(StatusMessageElements);
        }
    }
}
