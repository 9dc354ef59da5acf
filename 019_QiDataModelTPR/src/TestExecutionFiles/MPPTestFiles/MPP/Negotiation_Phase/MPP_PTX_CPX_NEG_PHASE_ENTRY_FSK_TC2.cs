/*
 * Runs one captured session with the PTx under test and grades it as three sub-results.
 * ExecuteTestcase starts the service, drives the tester through startTestCase_MPP and two
 * user-interaction steps, waits for messages and stores them as one QIvalidationhelper.
 * ValidateTest passes the first stored helper to ValidateSubTest. ValidateSubTest walks the
 * captured phases in order: first a power transfer phase holding EPT/rep, then the identification
 * phase after it, then the explicit power control phase after that. Each search after the first
 * starts at the index of the phase found before it, so a missing phase stops the chain and the
 * results for later steps are not added.
 */
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using System;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    public class MPP_PTX_CPX_NEG_PHASE_ENTRY_FSK_TC2 : TCExecutionAbstract
    {

        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool statusCheck = false;
            // The service is started before the selection check and stopped at the end. Because of
            // this pairing, Stop_Service runs even when the case is not selected and nothing is
            // captured.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                var coltype = CoilType.RefinedCoil;
                // The coil type chosen above is reused for both user interactions and for the
                // stored helper. The sub-test ID comes from the test case enum.
                ObjComm.startTestCase_MPP(5, coltype, MPP_TestCase_Phase.Power_Transfer_Phase, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum), 0, false, true, -1);
                ObjComm.Pol_UserInteractions(TestAction.DisplayMessage, coltype, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.WaitVerification, coltype, true, true, false);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Wraps the messages gathered so far as the capture that ValidateTest reads. When
                // the case is not selected nothing is added here, and ValidateTest then takes its
                // Aborted branch if the list is empty.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), coltype));
            }

            ObjComm.Stop_Service(testCase.TestId, null, false);
            return statusCheck;
        }

        public override bool ValidateTest()
        {
            bool status = false;

            // Only the first helper is validated. An empty list means no capture was stored, so
            // the whole case is marked Aborted instead of being checked.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Applies the object's own current result back to it, after ValidateSubTest has
                // added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.");
            }
            
            return status;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool status = false;

            try
            {
                QITestResult TestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID packet Major, Minor versions and Ext field", 1);
                QITestResult TestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify XID selector, restricted and frequency change request bits", 2);
                QITestResult TestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify PTx entering negotiation phase", 3);
                
                // This search anchors the chain. It is called with 0 and requires a phase holding
                // an EPT/rep message. The index of the phase it finds is where the
                // identification-phase search below starts.
                QIPhaseControl qIPhase_Ping = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.EPT_rep);
               
                if (qIPhase_Ping != null)
                {
                    QIPhaseControl qIPhase_Id = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, qIPhase_Ping.index);
                    if(qIPhase_Id != null)
                    {
                        //1.10.3.5 - check 1 version packet - 8.0, 21- 01
                        QIMsg qITestData1_Id = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_Id.qIMsgs, MsgType.Identification, MsgDecodedEnum.ID_VERSION, -1);
                        if (qITestData1_Id != null)
                        {
                            // Writes its verdict into TestResult1. TestResult1 is then added
                            // whether the packet was found or the result was aborted.
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(TestResult1, qITestData1_Id, 2, 0, -1, 1, -1, -1);
                        }
                        else
                        {
                            TestResult1.UpdateTestResult(TestResult.Aborted);
                            TestResult1.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
                        }
                        testobj.AddTest(TestResult1);
                        QIMsg qITestData2_Xid = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_Id.qIMsgs, MsgType.NegoPXIDPacket, MsgDecodedEnum.XID_Selector, -1);
                        if (qITestData2_Xid != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(TestResult2, qITestData2_Xid, 254, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                        }
                        else
                        {
                            TestResult2.UpdateTestResult(TestResult.Aborted);
                            TestResult2.UpdateTestDesc("XID packet was not sent. Verify setup and rerun.");
                        }
                        testobj.AddTest(TestResult2);
                        // The search starts from the identification phase's index. Only an
                        // explicit power control phase after identification counts as the PTx
                        // entering negotiation.
                        QIPhaseControl qIPhase_Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.ExplicitPowerControl, qIPhase_Id.index);

                        if (qIPhase_Neg != null)
                        {
                            TestResult3.UpdateTestResult(TestResult.PASS);
                            // First() throws when the phase has no messages. The catch below then
                            // only logs the exception, and in that case TestResult3 has not been
                            // added yet.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult3, qIPhase_Neg.qIMsgs.First());
                            TestResult3.UpdateTestDesc(string.Format("PTx entered {0}.", qIPhase_Neg.PhaseType));

                            testobj.AddTest(TestResult3);
                            // List.Find returns the first phase, in list order, whose index is
                            // past the negotiation phase. It returns null when the negotiation
                            // phase is the last one in the list. The result is passed along with
                            // the negotiation messages to the switching-cycle check.
                            QIPhaseControl nextQIPhase = QIPktData.QIPhaseControl.Find(x => x.index > qIPhase_Neg.index);

                            List<QITestResult> TestResult5 = ObjComm.obj_MPPhelper.validateAllAPacketF_switchingCycle(ObjComm.obj_MPPhelper.mandatoryValidationPacket_1_10_3_5(), qIPhase_Neg.qIMsgs, 1, QIPktData.FWassersionMsgs, "TD_1_10_3_5", nextQIPhase);
                            // Every result returned by the helper is appended, so the number of
                            // entries depends on the mandatory packet list it was given.
                            TestResult5.ForEach(x => testobj.AddTest(x));
                        }
                        else
                        {
                            TestResult3.UpdateTestResult(TestResult.Aborted);
                            TestResult3.UpdateTestDesc("PTx did not enter negotiation phase at 360kHz operating frequency. Verify setup and rerun.");

                            testobj.AddTest(TestResult3);
                        }
                    }
                    else
                    {
                        TestResult2.UpdateTestResult(TestResult.Aborted);
                        TestResult2.UpdateTestDesc("Identification phase was not found at 360kHz operating frequency. Verify setup and rerun.");

                        testobj.AddTest(TestResult2);
                    }
                }
                else
                {
                    TestResult1.UpdateTestResult(TestResult.Aborted);
                    TestResult1.UpdateTestDesc("Power transfer phase was not found at 360kHz operating frequency. Verify setup and rerun.");

                    testobj.AddTest(TestResult1);
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, with the test ID. Results already added to testobj
                // stay there, and the method still returns false.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.PCT_C, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return status;
        }
    }
}
