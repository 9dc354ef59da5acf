/*
 * Runs an MPP capture into the negotiation phase and checks the entry sequence: the PTx
 * identification and extended identification packets in the selection phase, the move into
 * negotiation, the packets required during negotiation, and a new power phase after an
 * end-power-transfer. ExecuteTestcase stores one QIvalidationhelper in the shared list, and
 * ValidateTest has to follow so it can read the first entry. ValidateSubTest passes each found
 * phase's index to the next phase lookup, which ties the checks to one sequence in the capture.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using static AppFrameWork.ExtensionMethods;
using static AppFrameWork.StaticHelpers;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    /// <summary>
    /// Testcase Name : PTX_CPX_NEGPHASE_ENTRY_FSK_TC1
    /// Testcase Title : Testcase-1 : Check PTx’s ID and XID identification packets and transition from a Power Phase to a Negotiation phase
    /// Created On : 13-Feb-2021
    /// Description: Checks that the transition of a power transmitter between Power and Negotiation phases is per protocol requirements.Check that the EPT / rep message following power phase switches the operating frequency to the negotiation frequency.
    /// </summary>
    public class MPP_PTX_CPX_NEG_PHASE_ENTRY_FSK_TC1 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
            //Put Logic here to Check if any dependant testcase need to executed first
        }

        // Pre validation check will return true/false to indicate if testcase can proceed with execution aspects, if it return false in that case testcase is auto failed.
        // If not implemented / invoked then default is true  
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// ExecuteTestcase() - Testcase execution will be implemented here
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            // This is never reassigned, so the method returns false on every path.
            bool executeTest = false;

            // The service starts before the selection check and stops at the end in both cases.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                var secondaryCoil = CoilType.SecondCoil2;
                //Put Testcase specific steps here
                ObjComm.startTestCase_MPP(5, secondaryCoil, MPP_TestCase_Phase.Negotiation_Phase, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                //Method to remove Primary coil
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.PrimaryCoil, true, true, false);

                //Method to add secondary coil
                ObjComm.Pol_UserInteractions(TestAction.Add, secondaryCoil, true, true, false);

                // Waits for valid messages with the limits passed here, counting from the current
                // firmware message update count.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Stores the snapshot that ValidateTest reads; if nothing is added, validation
                // reports NOT_EXECUTED.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, secondaryCoil));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return executeTest;
        }

        /// <summary>
        /// ValidateTest() - Testcase Validation
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool validationStatus = false;

            //Put Testcase Validation Logic here

            //Method to Validate the acquired data
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is validated.
                ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);

                // Applies the current TestResult again after all the subtests have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify the setup and rerun.");
            }
            return validationStatus;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool validationStatus = false;

            //Put Testcase Validation Logic here
            try
            {
                QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID packet Major, Minor versions and Ext field", 1);
                QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify XID selector, restricted and frequency change request bits", 2);
                QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx entering negotiation phase", 3);
                // itest7 is passed to ValidateRepingAfterNegPhase, where the parameter is named
                // itest8.
                QITestResult itest7 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/rep", 7);

                // Everything depends on the selection phase; if it is missing, only itest1 is
                // added, as NOT_EXECUTED.
                QIPhaseControl phase0 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Selection_Phase);
                if (phase0 != null)
                {
                    var identificationMessage = ObjComm.obj_MPPhelper.GetExpectedQIMessage(phase0.qIMsgs, MsgType.COM_PROTVERSION, MsgDecodedEnum.COM_PROTOCOL_MAJ_VER_KEY, -1);
                    if (identificationMessage != null)
                    {
                        // The helper does the verification and sets itest1's result with the
                        // expected values passed here.
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(itest1, identificationMessage, 2, 0, -1, 1, -1, -1);
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.NOT_EXECUTED);
                        itest1.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
                    }
                    // itest1 and itest2 are both added whether or not their packets are found.
                    testobj.AddTest(itest1);

                    QIMsg xIdentificationmessage = ObjComm.obj_MPPhelper.GetExpectedQIMessage(phase0.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.EXTENDED_IDENTIFICATION, -1);
                    if (xIdentificationmessage != null)
                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(itest2, xIdentificationmessage, 254, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                    else
                    {
                        itest2.UpdateTestResult(TestResult.NOT_EXECUTED);
                        itest2.UpdateTestDesc("XID packet was not found, Verify setup and rerun");
                    }
                    testobj.AddTest(itest2);

                    // Passes phase0.index to the lookup, which ties the negotiation phase to the
                    // selection phase found above.
                    QIPhaseControl qIPhase_Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, phase0.index);
                    if (qIPhase_Neg != null)
                    {
                        itest3.UpdateTestResult(TestResult.PASS);
                        // First() throws on a phase that has no messages; the catch then logs the
                        // error, and the later subtests are not added.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, qIPhase_Neg.qIMsgs.First(), string.Format("PTx entered {0}.", qIPhase_Neg.PhaseType));
                        testobj.AddTest(itest3);

                        // List.Find returns the first phase in list order whose index is greater,
                        // or null when no such phase exists; the result is passed on to the
                        // switching-cycle packet checks.
                        var nextPhase = QIPktData.QIPhaseControl.Find(x => x.index > qIPhase_Neg.index);
                        var resultList = ObjComm.obj_MPPhelper.validateAllAPacketF_switchingCycle(ObjComm.obj_MPPhelper.mandatoryValidationPacket_1_10_3_5(),
                            qIPhase_Neg.qIMsgs, 1, QIPktData.FWassersionMsgs, "TD_1_10_3_5", nextPhase);
                        // Each returned result is added to testobj as its own subtest.
                        resultList.ForEach(x => testobj.AddTest(x));

                        ValidateRepingAfterNegPhase(testobj, QIPktData, itest7, qIPhase_Neg);
                    }
                    else
                    {
                        itest3.UpdateTestResult(TestResult.NOT_EXECUTED);
                        itest3.UpdateTestDesc("PTx did not enter negotiation phase. Verify setup and rerun.");
                        testobj.AddTest(itest3);
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.NOT_EXECUTED);
                    itest1.UpdateTestDesc("Tester could not establish communication with PTx. Verify setup and rerun.");
                    testobj.AddTest(itest1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return validationStatus;
        }
        /// <summary>
        /// Looks for the EPT/rep phase using the negotiation phase's index, then for the EPT
        /// message inside it, then for a power phase using the rep phase's index. Each missing step
        /// sets NOT_EXECUTED with its own text, and the subtest is added in every branch.
        /// </summary>
        private void ValidateRepingAfterNegPhase(QITestResult testobj, QIvalidationhelper QIPktData, QITestResult itest8, QIPhaseControl qIPhase_Neg)
        {
            // of kind normal ept_rep            
            var tempRep = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.EPT_REP_PHASE, qIPhase_Neg.index, 0, MsgType.End_Power_Transfer, 0);

            if (tempRep != null)
            {
                // Selects the End_Power_Transfer message by the Reason filter passed here; a phase
                // of the right type that lacks the message still ends as NOT_EXECUTED.
                var EPT_rep = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(tempRep.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.Reason, 12, -1);
                if (EPT_rep != null)
                {
                    // find powerphase
                    var tempPowerPhase1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PowerPhase, tempRep.index, 0, MsgType.Signal_Strength, 0);

                    // PASS needs only that this power phase exists; no message inside it is
                    // checked beyond the lookup.
                    if (tempPowerPhase1 != null)
                    {
                        itest8.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest8, tempPowerPhase1.qIMsgs.First(), string.Format("After EPT / rep PTx reping to 360kHz"));
                    }
                    else
                    {
                        itest8.UpdateTestResult(TestResult.NOT_EXECUTED);
                        itest8.UpdateTestDesc("Reping to 360kHz operating frequency was not found after EPT/rep PTx. Verify setup and rerun.");
                    }
                }
                else
                {
                    itest8.UpdateTestResult(TestResult.NOT_EXECUTED);
                    itest8.UpdateTestDesc("EPT/rep packet was not found. Verify setup and rerun.");
                }
            }
            else
            {
                itest8.UpdateTestResult(TestResult.NOT_EXECUTED);
                itest8.UpdateTestDesc("Power phase at 128kHz operating frequency was not found. Verify setup and rerun.");
            }
            testobj.AddTest(itest8, true);
        }

        /// <summary>
        /// Pairs an expected request, given as its message type, decoded field and value, with the
        /// message type expected in reply; the constructor copies its four arguments into the
        /// public fields.
        /// </summary>
        public class ExpectedPacketAndResponse
        {
            public MsgType expectedAskMsgType;
            public MsgDecodedEnum expectedMsgDecodedEnum;
            public int expectedParamVal;
            public MsgType expectedResponseMsgType;

            public ExpectedPacketAndResponse(MsgType msg, MsgDecodedEnum enumdecode, int expectedValue, MsgType expectedResponseType)
            {
                expectedAskMsgType = msg;
                expectedMsgDecodedEnum = enumdecode;
                expectedParamVal = expectedValue;
                expectedResponseMsgType = expectedResponseType;
            }
        }
    }
}
