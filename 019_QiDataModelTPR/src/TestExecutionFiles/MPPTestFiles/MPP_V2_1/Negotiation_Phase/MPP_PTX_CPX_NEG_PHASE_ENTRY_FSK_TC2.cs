/*
 * Runs one MPP negotiation-phase capture with a WPC coil and grades it, anchoring every check on a
 * power-transfer phase that ends with End Power Transfer. After that phase it looks for
 * identification and configuration, checks the identification and extended identification packets,
 * and then checks negotiation entry and the mandatory negotiation packets. Each search starts from
 * the index of the phase found before it. ExecuteTestcase must fill qIvalidationhelpers before
 * ValidateTest runs, or the test is marked FAIL.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Negotiation_Phase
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
            bool res = false;

            // Started before the selection check and stopped after it, so the service calls stay
            // paired on every run.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                var coil = CoilType.WPC;
                // SubTestID comes from this test's TestCaseEnum, so the started case matches this
                // class.
                ObjComm.startTestCase_MPP(5, coil, MPP_TestCase_Phase.Negotiation_Phase, SubTestID: EnumHelper.GetSubTestIDFromENUM(this.testCase.TestCaseEnum));
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, coil);
                // The capture is read at the next line only after this wait returns.
                ObjComm.waitforvalidMsgs();
                // A single helper tagged SubTest01 is stored. ValidateTest reads it as index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SubTest01, coil));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return res;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            // An empty list means nothing was captured, which is reported as FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the result left on the object after the child results were added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.", -1);
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool result = false;

            try
            {
                QITestResult itest6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID packet Ext field", 1);
                QITestResult itest7 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify XID selector, restricted and frequency change request bits", 2);
                QITestResult itest8 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx entering negotiation phase", 3);


                // The anchor search starts at index 0. If no such phase exists, the failure is
                // recorded on itest6 and nothing else is checked.
                var powerTransferPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.End_Power_Transfer);
                if (powerTransferPhase != null)
                {
                    // Identification is searched from the power-transfer phase's index, so an
                    // identification phase before the EPT is not used.
                    var identificationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, powerTransferPhase.index);
                    if (identificationPhase != null)
                    {
                        var idPacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(identificationPhase.qIMsgs, MsgType.Identification, MsgDecodedEnum.ExtField);
                        // itest6 is attached below whether the packet was verified or failed.
                        if (idPacket != null)
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(itest6, idPacket, -1, -1, -1, 1);
                        else
                        {
                            itest6.UpdateTestResult(TestResult.FAIL);
                            itest6.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.", -1);
                        }

                        testobj.AddTest(itest6);

                        // The extended identification packet is checked even when the
                        // identification packet was missing.
                        var XID_Packet = ObjComm.obj_MPPhelper.GetExpectedQIMessage(identificationPhase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.MPPSupportedFeatures);
                        if (XID_Packet != null)
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(itest7, XID_Packet, 254, 0);
                        else
                        {
                            itest7.UpdateTestResult(TestResult.FAIL);
                            itest7.UpdateTestDesc("XID packet was not sent. Verify setup and rerun.", -1);
                        }

                        testobj.AddTest(itest7);

                        // Negotiation is searched from the identification phase's index onward.
                        var qIPhase_Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, identificationPhase.index);

                        if (qIPhase_Neg != null)
                        {
                            var qIMsgs = new List<QIMsg>();
                            // PASS is set as soon as a negotiation phase exists. If that phase has
                            // no messages, First throws and the catch logs it.
                            itest8.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest8, qIPhase_Neg.qIMsgs.First()); 
                            // The mapping call gets no description, so the entry text is set
                            // separately here.
                            itest8.UpdateTestDesc($"PTx entered {qIPhase_Neg.PhaseType}.", -1);
                            testobj.AddTest(itest8);
                            // The first phase indexed after negotiation bounds the
                            // mandatory-packet check. It is null when negotiation is the last
                            // phase.
                            var endIndex = QIPktData.QIPhaseControl.Find(x => x.index > qIPhase_Neg.index);
                            // The test ID passed to the mandatory-packet check is the literal
                            // "TD_1_10_3_5". Each returned child result is added to testobj.
                            var results = ObjComm.obj_MPPhelper.validateAllAPacketF_switchingCycle(ObjComm.obj_MPPhelper.mandatoryValidationPacket_1_10_3_5(), qIPhase_Neg.qIMsgs, 1, QIPktData.FWassersionMsgs, "TD_1_10_3_5", endIndex);
                            results.ForEach(x => testobj.AddTest(x));
                        }
                        else
                        {
                            // Without a negotiation phase, the mandatory-packet check does not
                            // run.
                            itest8.UpdateTestResult(TestResult.FAIL);
                            itest8.UpdateTestDesc("PTx did not enter negotiation phase at 360kHz operating frequency. Verify setup and rerun.", -1);
                            testobj.AddTest(itest8);
                        }
                    }
                    else
                    {
                        // A missing identification phase is recorded on itest7, and itest6 is not
                        // attached in this branch.
                        itest7.UpdateTestResult(TestResult.FAIL);
                        itest7.UpdateTestDesc("Identification phase was not found at 360kHz operating frequency. Verify setup and rerun.", -1);
                        testobj.AddTest(itest7);
                    }
                }
                else
                {
                    // Only itest6 is attached when the anchor phase is missing.
                    itest6.UpdateTestResult(TestResult.FAIL);
                    itest6.UpdateTestDesc("Power transfer phase was not found at 360kHz operating frequency. Verify setup and rerun.", -1);
                    testobj.AddTest(itest6);
                }
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex.ToString()); }

            // Exceptions are logged with the test ID and swallowed, so child results added before
            // the throw remain on testobj.
            return result;
        }
    }
}
