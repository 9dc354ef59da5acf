/*
 * Runs one MPP negotiation-phase capture with a WPC coil and grades it in a chain. First it checks
 * the identification packet and the extended identification packet. Then it checks that the PTx
 * entered negotiation and that the mandatory packets appear inside that phase. Last, it checks
 * that an End Power Transfer in the following power phase is followed by a re-ping. Each phase
 * search starts from the index of the phase found before it, so the checks follow the capture in
 * time order. ExpectedPacketAndResponse bundles the four values that describe one request and its
 * expected reply.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Negotiation_Phase
{
    public class MPP_PTX_CPX_NEG_PHASE_ENTRY_FSK_TC1 : TCExecutionAbstract
    {
        /// <summary>
        /// Describes one expected exchange: the message type sent, the decoded field to read from
        /// it, the value that field must hold and the message type expected in reply. In the code
        /// shown, the fields are set only by the constructor.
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
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                var coil = CoilType.WPC;
                // SubTestID is derived from this test's TestCaseEnum, so the started case matches
                // this class's enum entry.
                ObjComm.startTestCase_MPP(5, coil, MPP_TestCase_Phase.Negotiation_Phase, SubTestID: EnumHelper.GetSubTestIDFromENUM(this.testCase.TestCaseEnum));
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, coil);
                // The snapshot at the next line is taken only after valid messages have arrived.
                ObjComm.waitforvalidMsgs();
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SubTest01, coil));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return res;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            // An empty helper list means ExecuteTestcase captured nothing, which becomes FAIL with
            // a rerun hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back whatever result the child tests left on the object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify the setup and rerun.", -1);
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool result = false;

            try
            {
                // Child results are created up front and attached only as their branches run. The
                // numbers passed to each constructor are kept as shown.
                QITestResult itest6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID packet Ext field", 1);
                QITestResult itest7 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify XID selector, restricted and frequency change request bits", 2);
                QITestResult itest8 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx entering negotiation phase", 3);
                QITestResult itest9 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/rep", 7);

                // The identification phase is searched from the start of the capture with no
                // anchor. Its index then anchors the negotiation search.
                var identificationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);
                if (identificationPhase != null)
                {
                    // Looks for an Identification message with ExtField decoded. itest6 is
                    // attached afterwards whether it was verified or failed.
                    var idPacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(identificationPhase.qIMsgs, MsgType.Identification, MsgDecodedEnum.ExtField);
                    if (idPacket != null)
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(itest6, idPacket, -1, -1, -1, 1);
                    else
                    {
                        itest6.UpdateTestResult(TestResult.FAIL);
                        itest6.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.", -1);
                    }

                    testobj.AddTest(itest6);

                    // The extended identification check runs even when the identification packet
                    // was missing, so itest6 and itest7 are graded independently.
                    var XID_Packet = ObjComm.obj_MPPhelper.GetExpectedQIMessage(identificationPhase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.MPPSupportedFeatures);
                    if (XID_Packet != null)
                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(itest7, XID_Packet, 254, 0);
                    else
                    {
                        itest7.UpdateTestResult(TestResult.FAIL);
                        itest7.UpdateTestDesc("XID packet was not found, Verify setup and rerun", -1);
                    }

                    testobj.AddTest(itest7);

                    // The negotiation phase is searched only from the identification phase's index
                    // onward.
                    var qIPhase_Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, identificationPhase.index);

                    if (qIPhase_Neg != null)
                    {
                        var qIMsgs = new List<QIMsg>();
                        // itest8 passes as soon as a negotiation phase exists, and is mapped to
                        // that phase's first message. If the phase has no messages, First throws
                        // and the catch below logs it, so itest8 is never attached.
                        itest8.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest8, qIPhase_Neg.qIMsgs.First(), $"PTx entered {qIPhase_Neg.PhaseType}.");
                        testobj.AddTest(itest8);
                        // Finds the first phase whose index is greater than the negotiation
                        // phase's, which bounds the mandatory-packet check. For phases indexed 2,
                        // 3 and 4 with negotiation at 3, this gives phase 4. It is null when
                        // negotiation is the last phase.
                        var endIndex = QIPktData.QIPhaseControl.Find(x => x.index > qIPhase_Neg.index);
                        // Checks the negotiation messages against the mandatory packet set, using
                        // the firmware assertion messages and the spec test ID. Each child result
                        // it returns is added to testobj.
                        var results = ObjComm.obj_MPPhelper.validateAllAPacketF_switchingCycle(ObjComm.obj_MPPhelper.mandatoryValidationPacket_1_10_3_5(), qIPhase_Neg.qIMsgs, 1, QIPktData.FWassersionMsgs, testCase.TestDetailsfromSpecVersion._testID, endIndex);
                        results.ForEach(x => testobj.AddTest(x));

                        // The re-ping check fills itest9 and attaches it inside the helper.
                        ValidateRepingAfterNegPhase(testobj, QIPktData, itest9, qIPhase_Neg);

                    }
                    else
                    {
                        // Without a negotiation phase, neither the mandatory-packet check nor the
                        // re-ping check runs.
                        itest8.UpdateTestResult(TestResult.FAIL);
                        itest8.UpdateTestDesc("PTx did not enter negotiation phase. Verify setup and rerun.", -1);
                        testobj.AddTest(itest8);
                    }
                }
                else
                {
                    // Without an identification phase nothing else is checked, and the failure is
                    // recorded on itest6.
                    itest6.UpdateTestResult(TestResult.FAIL);
                    itest6.UpdateTestDesc("Tester could not establish communication with PTx. Verify setup and rerun.", -1);
                    testobj.AddTest(itest6);
                }
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex.ToString()); }

            return result;
        }

        /// <summary>
        /// Walks three steps after negotiation: a power-transfer phase containing End Power
        /// Transfer, the last EPT in it whose endofSentAfter_switchingFreq field is 12, and then a
        /// manual-ping phase with S_Reping after that power phase. The parameter named itest8
        /// receives whichever result the caller passes, and it is attached at the end on every
        /// branch.
        /// </summary>
        private void ValidateRepingAfterNegPhase(QITestResult testobj, QIvalidationhelper QIPktData, QITestResult itest8, QIPhaseControl qIPhase_Neg)
        {
            var powerTransferPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, qIPhase_Neg.index, 0, MsgType.End_Power_Transfer);
            if (powerTransferPhase != null)
            {
                // Takes the last matching EPT in the phase rather than the first.
                var EPT_rep = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(powerTransferPhase.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.endofSentAfter_switchingFreq, 12);
                if (EPT_rep != null)
                {
                    var qIPhase_Ping = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.ManualPing, powerTransferPhase.index, 0, MsgType.S_Reping);
                    // Finds the first firmware assertion message after the EPT whose type is
                    // S_IDReq and whose description does not contain "Depth".
                    var Reping = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > EPT_rep.iMsgInd && x.msgType == MsgType.S_IDReq && !x.MsgDesc.Contains("Depth"));
                    // Pass or fail here depends on whether the manual-ping phase was found.
                    if(qIPhase_Ping != null)
                    {
                        itest8.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest8, qIPhase_Ping.qIMsgs.First(), "After EPT / rep PTx reping to 360kHz");
                    }
                    else
                    {
                        itest8.UpdateTestResult(TestResult.FAIL);
                        itest8.UpdateTestDesc("Reping to 360kHz operating frequency was not found after EPT/rep PTx. Verify setup and rerun.", -1);
                    }    
                }
                else
                {
                    itest8.UpdateTestResult(TestResult.FAIL);
                    itest8.UpdateTestDesc("EPT/rep packet was not found. Verify setup and rerun.", -1);
                }
            }
            else
            {
                itest8.UpdateTestResult(TestResult.FAIL);
                itest8.UpdateTestDesc("Power phase at 128kHz operating frequency was not found. Verify setup and rerun.", -1);
            }
            // Attached once, after whichever branch set its result.
            testobj.AddTest(itest8);
        }
    }
}
