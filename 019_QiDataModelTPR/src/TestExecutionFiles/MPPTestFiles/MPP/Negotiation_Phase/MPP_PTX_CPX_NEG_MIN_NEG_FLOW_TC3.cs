/*
 * Runs one MPP negotiation test case and grades the messages captured during it. ExecuteTestcase
 * starts the service and drives the tester on a low coil. It then waits for messages and stores
 * them as a single QIvalidationhelper in qIvalidationhelpers, which ValidateTest later reads at
 * index 0, so the run must come before validation. ValidateSubTest walks the captured phases in
 * order: identification and configuration, negotiation with a frequency-selection SRQ and its PTx
 * ACK, a further SRQ and ACK, power transfer with a reply packet, then a second identification and
 * negotiation labelled 360 kHz, where a Get_Request must draw a PTx NAK. Each step fills one of
 * eight child results and adds it to the parent; the first missing or failing step records
 * Undetermined or NonCompliant on its own result and ends the chain.
 */
using AppFrameWork;
using TelroTra;
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    /// <summary>
    /// ObjComm, testCase, qIvalidationhelpers and FWAppObj are used but not declared in this class,
    /// so they are inherited from TCExecutionAbstract or reached through its scope.
    /// </summary>
    public class MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC3 : TCExecutionAbstract
    {  
        /// <summary>
        /// Does nothing for this test case; no setup is needed before the run.
        /// </summary>
        public override void PreExecutionCheck()
        {
            
        }

        public override bool PreValidationCheck()
        {
            // Returns true unconditionally, so pre-validation never stops this test from running.
            return true;
        }

        public override bool ExecuteTestcase()
        {
            // Stays false for the whole method, so ExecuteTestcase returns false whether or not
            // the test ran; the captured data is handed on through qIvalidationhelpers instead.
            bool bRetStatus = false;           
            // Start_Service and the Stop_Service call below bracket the run, and the stop runs
            // even when the test case is not selected.
            ObjComm.Start_Service(testCase.TestId);

            // An unselected test adds no helper, so ValidateTest later finds the list empty and
            // reports Undetermined.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Coil is passed to the start call and StartMPPvalidation and stored in the
                // helper, while LoadPlacement is given CoilType.Medium directly.
                CoilType Coil = CoilType.Low;
                // The 9 is passed to startTestCase_MPP as it stands, together with the chosen
                // coil.
                ObjComm.startTestCase_MPP(9, Coil);
                // Placement is requested before MPP validation starts, so the load is in position
                // when validation begins.
                ObjComm.Pol_UserInteractions(TestAction.LoadPlacement, CoilType.Medium);
                ObjComm.Pol_UserInteractions(TestAction.StartMPPvalidation, Coil);

                //wait for the Test to complete
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));                
                // waitforvalidMsgs above is given 10, 180, the current ObjComm.iFWmsupdateCount
                // and an empty StatusMessage; once it returns, Getupdatedmsgs supplies the
                // captured messages, which are wrapped with ComplianceSubtestEnum.NA and the coil
                // into the helper that ValidateTest reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, Coil));

            }

            // Runs after the selected and unselected paths alike, pairing with Start_Service
            // above.
            ObjComm.Stop_Service(testCase.TestId);
            return bRetStatus;
        }

        public override bool ValidateTest()
        {
            // Never set to true, so ValidateTest returns false; the verdict is recorded on
            // testCase.TestResultObject.
            bool bRetStatus = false;

            // An empty list means nothing was captured, most directly because the test case was
            // not selected during ExecuteTestcase.
            if (qIvalidationhelpers.Count > 0)
            {               
                // Only the first helper is checked; the sub-results are added to the same
                // TestResultObject that is passed in.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                
                
                // Re-applies the result object's own current TestResult after ValidateSubTest has
                // added its child results to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Undetermined rather than NonCompliant, since with no captured messages nothing
                // could be judged.
                testCase.TestResultObject.UpdateTestResult(TestResult.Undetermined);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return bRetStatus;
        }

        /// <summary>
        /// Builds eight named child results and fills them in protocol order through nested lookups
        /// on QIPktData.QIPhaseControl, each lookup anchored on the index of the phase found before
        /// it. Every child that is reached is added to testobj with AddTest(..., true), and a
        /// branch that fails adds only the result for that step. Returns false in every case, and
        /// an exception is logged and not rethrown.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            // Never changes, so the method returns false whatever the outcome.
            bool bRetStatus = false;
            try
            {
                // Each child result is named with the spec test ID, " : " and a description, and
                // its second argument runs 1 to 8 in the order the checks appear below.
                QiDataResultsModel.QITestResult QITR_ID = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + ("Verify Tester ID Packet"), 1);

                QiDataResultsModel.QITestResult QITR_XID = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + ("Verify Tester XID Request"), 2);

                QiDataResultsModel.QITestResult QITR_EN_FreqSelection = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + ("Verify in 128khz, Tester sending 360khz request in Freq/sel packet"), 3);

                QiDataResultsModel.QITestResult QITR_ENTR_ACK = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + ("Verify After PTx ACK, verify SRQ/en & EPT/re are sent from tester"), 4);

                QiDataResultsModel.QITestResult QITR_full_NEG = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + ("verify SRQ/en & EPT/re are sent from tester"), 5);

                QiDataResultsModel.QITestResult QITR_360_ID = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + ("Verify in 360khz ID Packet"), 6);

                QiDataResultsModel.QITestResult QITR_360_XID = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + ("Verify in 360khz Extended_ID Packet"), 7);

                QiDataResultsModel.QITestResult QITR_360_ACK = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + ("In 360khz MPP negotiation, verify tester is sending Get_request PLAP & its response"), 8);
               
                // Searches the captured phases from the start for an identification and
                // configuration phase holding an Identification message; the zeros are passed as
                // they stand.
                QIPhaseControl QIPHase_ID = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Identification, 0);

                if (QIPHase_ID != null)
                {
                    // Compliant is set as soon as the phase is found, before its ID packet is
                    // checked; if that packet is missing, the else branch further down overwrites
                    // this with Undetermined.
                    QITR_ID.UpdateTestResult(TestResult.Compliant);
                    QITR_ID.UpdateTestDesc("Tester entered ID & Config phase Phase");
                    // The -1 is passed to GetExpectedQIMessage as it stands; a null result sends
                    // control to the Undetermined branch for QITR_ID.
                    QIMsg QIms_ID_XID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIPHase_ID.qIMsgs, MsgType.Identification, MsgDecodedEnum.IDEN, -1);
                    if (QIms_ID_XID != null)
                    {
                        // The verify helper receives QITR_ID after it was marked Compliant, and
                        // QITR_ID is added only after that call.
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(QITR_ID, QIms_ID_XID);
                        testobj.AddTest(QITR_ID,true);
                        QIMsg QIms_ID_XID_N = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIPHase_ID.qIMsgs, MsgType.Ext_Identification_Packet, MsgDecodedEnum.ExtendedID, -1);
                        
                        if (QIms_ID_XID_N != null)
                        {                            
                            // No result is set on QITR_XID here, so it carries whatever
                            // Verify_MPP_ExtendedIdentificationPacket records; 0xFE is passed as
                            // it stands.
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(QITR_XID, QIms_ID_XID_N, 0xFE);
                            testobj.AddTest(QITR_XID, true);

                            // Starting the search at the ID phase's index makes only a negotiation
                            // phase after that ID phase count, and it must contain a
                            // BPP_Power_Control_Hold_Off message.
                            QIPhaseControl Neg_QIPHase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, QIPHase_ID.index, 0, MsgType.BPP_Power_Control_Hold_Off);
                            if (Neg_QIPHase != null)
                            {

                                // Takes the last matching NegotiationDataBlocks2 message of the
                                // phase through GetExpectedLastQIMessage, while the
                                // full-negotiation lookup further down uses GetExpectedQIMessage
                                // with 0 on the same phase.
                                QIMsg QIms_ENTR_FREQSEL_IN_128 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Neg_QIPHase.qIMsgs, MsgType.BPP_Power_Control_Hold_Off, MsgDecodedEnum.NegotiationDataBlocks2);

                                if (QIms_ENTR_FREQSEL_IN_128 != null)
                                {
                                    // The returned element is not null-checked; if no
                                    // SRQ_EN_RESPONSE element comes back, the dereference below
                                    // throws, the catch logs it, and the result for this step is
                                    // never added.
                                    QIMsgElement PowerNegQueryResponseIndEle = QIms_ENTR_FREQSEL_IN_128.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQ_EN_RESPONSE);

                                    // Only a ParamValue of exactly 1 passes, matching the 360 kHz
                                    // text in the mapping below; any other value makes
                                    // QITR_EN_FreqSelection NonCompliant.
                                    if (PowerNegQueryResponseIndEle.ParamValue == 1)
                                    {

                                        QITR_EN_FreqSelection.UpdateTestResult(TestResult.Compliant);
                                        // The mapping text includes the packet's formatted start
                                        // time, so the report shows when the request was seen.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QITR_EN_FreqSelection, QIms_ENTR_FREQSEL_IN_128, "Tester sent SRQ/freqsel set to 360khz  at " + QIms_ENTR_FREQSEL_IN_128.dStartTime.FormatTime());
                                        testobj.AddTest(QITR_EN_FreqSelection, true);
                                        
                                        // Looks up the transmitter response to that exact
                                        // frequency-selection message within the same negotiation
                                        // phase.
                                        QIMsg QIms_ENTR_ACK = ObjComm.obj_MPPhelper.GetQImessageResponse(Neg_QIPHase.qIMsgs, QIms_ENTR_FREQSEL_IN_128, MsgDecodedEnum.TransmitterAck);


                                        if (QIms_ENTR_ACK != null)
                                        {
                                            // A response of any other type is NonCompliant, while
                                            // no response at all is Undetermined further down.
                                            if (QIms_ENTR_ACK.msgType == MsgType.PTx_Ack)
                                            {
                                                QITR_ENTR_ACK.UpdateTestResult(TestResult.Compliant);
                                                // The mapping text is built from the response's
                                                // message type and formatted start time.
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QITR_ENTR_ACK, QIms_ENTR_ACK, string.Format("PTx sent {0} at {1}", QIms_ENTR_ACK.msgType, QIms_ENTR_ACK.dStartTime.FormatTime()));

                                                testobj.AddTest(QITR_ENTR_ACK, true);

                                                //full negotiation-

                                                QIMsg full_Neg_SRQ = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Neg_QIPHase.qIMsgs, MsgType.BPP_Power_Control_Hold_Off, MsgDecodedEnum.NegotiationDataBlocks2, 0);
                                                // The lookup above passes 0 to GetExpectedQIMessage;
                                                // if it finds no message, QITR_full_NEG becomes
                                                // Undetermined with the SRQ/EndNeg text.
                                                if (full_Neg_SRQ != null)
                                                {
                                                    // Looks up the response to this second SRQ in the
                                                    // same negotiation phase, in the same way as the
                                                    // frequency-selection ACK lookup.
                                                    QIMsg full_Neg_SRQ_ACK = ObjComm.obj_MPPhelper.GetQImessageResponse(Neg_QIPHase.qIMsgs, full_Neg_SRQ, MsgDecodedEnum.TransmitterAck);

                                                    if (full_Neg_SRQ_ACK != null)
                                                    {
                                                        // Here a response other than PTx_Ack gives
                                                        // Undetermined, unlike the frequency-selection ACK,
                                                        // where the same case gives NonCompliant.
                                                        if (full_Neg_SRQ_ACK.msgType == MsgType.PTx_Ack)
                                                        {                                                            
                                                            // The power transfer phase is searched across all
                                                            // captured phases, with no start index.
                                                            QIPhaseControl PW_QIPHase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);

                                                            if (PW_QIPHase != null)
                                                            {
                                                                // The 12 is passed as it stands; if no matching
                                                                // reply exists, QITR_full_NEG is NonCompliant rather
                                                                // than Undetermined.
                                                                QIMsg full_Neg_Reply = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PW_QIPHase.qIMsgs, MsgType.Power_Transfer_Packet, MsgDecodedEnum.REP, 12);

                                                                if (full_Neg_Reply != null)
                                                                {
                                                                    // The mapping is applied before the Compliant result
                                                                    // is set and before the result is added to the
                                                                    // parent.
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QITR_full_NEG, full_Neg_Reply, string.Format("Tester sent {0} packet at {1}", full_Neg_Reply.msgType, full_Neg_Reply.dStartTime.FormatTime()));
                                                                    QITR_full_NEG.UpdateTestResult(TestResult.Compliant);
                                                                    testobj.AddTest(QITR_full_NEG, true);
                                                                    //frequency 360
                                                                    QIPhaseControl ID360QIPHase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, PW_QIPHase.index);
                                                                    // The second ID phase is searched from the power
                                                                    // transfer phase's index, so the ID phase already
                                                                    // checked before power transfer is not matched
                                                                    // again.
                                                                    if (ID360QIPHase != null)
                                                                    {
                                                                        // Uses the same lookup arguments as the first ID
                                                                        // packet check, but within the later phase.
                                                                        QIMsg QIms_ID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(ID360QIPHase.qIMsgs, MsgType.Identification, MsgDecodedEnum.IDEN, -1);
                                                                        if (QIms_ID != null)
                                                                        {
                                                                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(QITR_360_ID, QIms_ID);
                                                                            // Compliant is set after
                                                                            // Verify_MPP_IdentificationPacket, so any result
                                                                            // that call records on QITR_360_ID is replaced.
                                                                            QITR_360_ID.UpdateTestResult(TestResult.Compliant);
                                                                            testobj.AddTest(QITR_360_ID, true);

                                                                            QIMsg QIms_ID_XID_N360 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(ID360QIPHase.qIMsgs, MsgType.Ext_Identification_Packet, MsgDecodedEnum.ExtendedID, -1);

                                                                            if (QIms_ID_XID_N360 != null)
                                                                            {

                                                                                // As with the first XID check, no result is set
                                                                                // here, so QITR_360_XID carries only what the verify
                                                                                // call records.
                                                                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(QITR_360_XID, QIms_ID_XID_N360, 0xFE);
                                                                                testobj.AddTest(QITR_360_XID, true);

                                                                                // The search starts at the second ID phase's index,
                                                                                // so only a negotiation phase that follows it is
                                                                                // used.
                                                                                QIPhaseControl Neg360QIPHase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, ID360QIPHase.index);
                                                                                if (Neg360QIPHase != null)
                                                                                {
                                                                                    // Takes the last Get_Request carrying SRQ_EN in that
                                                                                    // phase; the 3 is passed as it stands.
                                                                                    QIMsg QIms_SRQ360 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Neg360QIPHase.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.SRQ_EN, 3);
                                                                                    if (QIms_SRQ360 != null)
                                                                                    {
                                                                                        QIMsg SRQ360REsponse = ObjComm.obj_MPPhelper.GetQImessageResponse(Neg360QIPHase.qIMsgs, QIms_SRQ360, MsgDecodedEnum.TransmitterAck);
                                                                                        if (SRQ360REsponse != null)
                                                                                        {
                                                                                            // In this step a PTx_Nak is the compliant outcome,
                                                                                            // and any other response type is NonCompliant.
                                                                                            if (SRQ360REsponse.msgType == MsgType.PTx_Nak)
                                                                                            {
                                                                                                QITR_360_ACK.UpdateTestResult(TestResult.Compliant);
                                                                                            }
                                                                                            else QITR_360_ACK.UpdateTestResult(TestResult.NonCompliant);

                                                                                            // Applied to both the NAK and the non-NAK outcome,
                                                                                            // recording the response type and its start time.
                                                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QITR_360_ACK, SRQ360REsponse, string.Format("PTX sent {0} at {1} ", SRQ360REsponse.msgType, SRQ360REsponse.dStartTime.FormatTime()));
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // A missing response is Undetermined, not
                                                                                            // NonCompliant, because there is nothing to judge.
                                                                                            QITR_360_ACK.UpdateTestResult(TestResult.Undetermined);
                                                                                            QITR_360_ACK.UpdateTestDesc("PTX failed to send response for GET_PLAPX Packet");
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        QITR_360_ACK.UpdateTestResult(TestResult.Undetermined);
                                                                                        // Raised when no Get_Request matching the lookup
                                                                                        // exists in the second negotiation phase.
                                                                                        QITR_360_ACK.UpdateTestDesc("GET_PLAPX Packet was not found, verify & rerun");
                                                                                    }                                                                                    
                                                                                }
                                                                                else
                                                                                {
                                                                                    // If the second negotiation phase is missing, only
                                                                                    // QITR_360_ACK reports it; QITR_360_XID has already
                                                                                    // been added.
                                                                                    QITR_360_ACK.UpdateTestResult(TestResult.Undetermined);
                                                                                    QITR_360_ACK.UpdateTestDesc("360KHZ Negotiation is missing, verify setup & rerun");
                                                                                }

                                                                                // QITR_360_ACK is added once after all three of its
                                                                                // outcomes, whereas the other steps add their result
                                                                                // inside each failure branch.
                                                                                testobj.AddTest(QITR_360_ACK, true);
                                                                            }
                                                                            else
                                                                            {
                                                                                // When the second XID is missing, QITR_360_ACK is
                                                                                // never added; QITR_360_ID has already been added as
                                                                                // Compliant.
                                                                                QITR_360_XID.UpdateTestResult(TestResult.Undetermined);
                                                                                QITR_360_XID.UpdateTestDesc("Extended id packet missing in 360khz MPP Power Negotiation");
                                                                                testobj.AddTest(QITR_360_XID, true);
                                                                            }

                                                                        }
                                                                        else
                                                                        {
                                                                            // When the second ID packet is missing, neither
                                                                            // QITR_360_XID nor QITR_360_ACK is added.
                                                                            QITR_360_ID.UpdateTestResult(TestResult.Undetermined);
                                                                            QITR_360_ID.UpdateTestDesc("ID packet missing in 360khz MPP Power Negotiation");
                                                                            testobj.AddTest(QITR_360_ID, true);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // A missing second ID phase is reported on
                                                                        // QITR_360_ID, and the later 360 kHz results are not
                                                                        // added.
                                                                        QITR_360_ID.UpdateTestResult(TestResult.Undetermined);
                                                                        QITR_360_ID.UpdateTestDesc("Identification & configuration phase is missing in 360KHZ ");
                                                                        testobj.AddTest(QITR_360_ID, true);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // A missing reply packet counts against the tester
                                                                    // as NonCompliant, unlike the missing-phase cases,
                                                                    // which are Undetermined.
                                                                    QITR_full_NEG.UpdateTestResult(TestResult.NonCompliant);
                                                                    QITR_full_NEG.UpdateTestDesc("EPT/rep packet was not found");
                                                                    testobj.AddTest(QITR_full_NEG, true);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // The negotiation passed this far, but with no power
                                                                // transfer phase captured, none of the 360 kHz
                                                                // checks can run.
                                                                QITR_full_NEG.UpdateTestResult(TestResult.Undetermined);
                                                                QITR_full_NEG.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun");
                                                                testobj.AddTest(QITR_full_NEG, true);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            QITR_full_NEG.UpdateTestResult(TestResult.Undetermined);
                                                            // Reached when the response to the second SRQ is not
                                                            // a PTx_Ack.
                                                            QITR_full_NEG.UpdateTestDesc("PTx failed to respond ACK for SRQ/EndNeg Packet packet");
                                                            testobj.AddTest(QITR_full_NEG, true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Reached when no response to the second SRQ was
                                                        // found at all; its text matches the wrong-type case
                                                        // except for one word.
                                                        QITR_full_NEG.UpdateTestResult(TestResult.Undetermined);
                                                        QITR_full_NEG.UpdateTestDesc("PTx failed to respond ACK for SRQ/EndNeg packet");
                                                        testobj.AddTest(QITR_full_NEG, true);
                                                    }
                                                }
                                                else
                                                {
                                                    // The earlier results for ID, XID, frequency
                                                    // selection and ACK are already in testobj when this
                                                    // is added.
                                                    QITR_full_NEG.UpdateTestResult(TestResult.Undetermined);
                                                    QITR_full_NEG.UpdateTestDesc("SRQ/EndNeg Packet was not found, verify setup and rerun");
                                                    testobj.AddTest(QITR_full_NEG, true);
                                                }
                                            }
                                            else
                                            {
                                                // The response existed but was not an ACK, so this
                                                // is graded NonCompliant.
                                                QITR_ENTR_ACK.UpdateTestResult(TestResult.NonCompliant);
                                                QITR_ENTR_ACK.UpdateTestDesc("PTx failed to respond ACK for SRQ/Freqsel packet");
                                                testobj.AddTest(QITR_ENTR_ACK, true);
                                            }

                                        }
                                        else
                                        {
                                            // No response to the frequency-selection message was
                                            // found, so the step stays Undetermined.
                                            QITR_ENTR_ACK.UpdateTestResult(TestResult.Undetermined);
                                            QITR_ENTR_ACK.UpdateTestDesc("PTx failed to respond for SRQ/Freqsel packet");
                                            testobj.AddTest(QITR_ENTR_ACK, true);
                                        }
                                    }
                                    else
                                    {
                                        // The SRQ was present but its response indicator was not
                                        // 1, so it is NonCompliant.
                                        QITR_EN_FreqSelection.UpdateTestResult(TestResult.NonCompliant);
                                        QITR_EN_FreqSelection.UpdateTestDesc("Preferred frequency not set to 360khz in SRQ/freqsel packet");
                                        testobj.AddTest(QITR_EN_FreqSelection, true);
                                    }
                                }
                                else
                                {
                                    // The negotiation phase existed but held no
                                    // NegotiationDataBlocks2 message matching the lookup.
                                    QITR_EN_FreqSelection.UpdateTestResult(TestResult.Undetermined);
                                    QITR_EN_FreqSelection.UpdateTestDesc("SRQ/FreqSelection packet was not found");
                                    testobj.AddTest(QITR_EN_FreqSelection, true);
                                }
                            }
                            else
                            {
                                // The negotiation search anchored at the ID phase found nothing,
                                // so none of the negotiation results past QITR_EN_FreqSelection
                                // are added.
                                QITR_EN_FreqSelection.UpdateTestResult(TestResult.Undetermined);
                                QITR_EN_FreqSelection.UpdateTestDesc("Negotiation phase was not found, Verify the setup & rerun ");
                                testobj.AddTest(QITR_EN_FreqSelection, true);
                            }
                        }
                        else
                        {
                            // The ID result has already been added, so only the XID failure is
                            // recorded here.
                            QITR_XID.UpdateTestResult(TestResult.Undetermined);
                            QITR_XID.UpdateTestDesc("XID packet not found in ID & CFG, verify setup and rerun");
                            testobj.AddTest(QITR_XID, true);
                        }
                    }
                    else
                    {
                        // This overwrites the Compliant value set when the phase was found,
                        // because the Identification message itself was not located.
                        QITR_ID.UpdateTestResult(TestResult.Undetermined);
                        QITR_ID.UpdateTestDesc("Identification and Configuration Phase was not found, verify setup and rerun");
                        testobj.AddTest(QITR_ID, true);
                    }
                }
                else
                {
                    // With no ID phase, no other child result is created in testobj.
                    QITR_ID.UpdateTestResult(TestResult.Undetermined);
                    QITR_ID.UpdateTestDesc("Tester failed to enter Identification and Configuration Phase, verify setup and rerun");
                    testobj.AddTest(QITR_ID, true);
                }
            
            }
            catch (Exception ex)
            {
                // The exception is logged with the test ID and not rethrown, and any child results
                // added before the throw stay in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            // Always false; callers read the outcome from testobj's child results instead.
            return bRetStatus;
        }
    }
}
