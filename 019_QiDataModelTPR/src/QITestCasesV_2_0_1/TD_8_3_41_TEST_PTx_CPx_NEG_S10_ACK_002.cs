/*
 * Runs and then checks one Qi compliance case for a power transmitter. ExecuteTestcase drives the
 * tester through case start-up, base-station power-on and the final test, waits for the expected
 * traffic, and stores the captured messages as a QIvalidationhelper in qIvalidationhelpers.
 * ValidateTest then takes the first stored capture, finds its negotiation phase and follows a
 * fixed chain of eight SRQ packets, each lookup starting from the index of the packet found before
 * it. Every check is written as a numbered QITestResult into the case's TestResultObject, so
 * ExecuteTestcase has to run before ValidateTest, or validation finds no capture and reports
 * Undefined.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows;
using System.Diagnostics;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    class TD_8_3_41_TEST_PTX_CPX_NEG_S10_ACK_002 : QiDataModelTPR.iTestCase
    {
        #region private variables
        /// <summary>
        /// Tester communication object; every tester action in ExecuteTestcase and every packet
        /// search in ValidateTest goes through it or its objhelper.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Holds the TestId and TestResultObject; the caller must set it through testCase before
        /// ExecuteTestcase, which reads both members without a null check.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Receives one capture for each ExecuteTestcase run that reaches the capture step;
        /// ValidateTest only reads the element at index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region public variables and Properties
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }
        #endregion

        #region CONSTRUCTORs
        /// <summary>
        /// Creates the capture list empty so ValidateTest can test Count without a null check;
        /// testCase stays null until the caller assigns it.
        /// </summary>
        public TD_8_3_41_TEST_PTX_CPX_NEG_S10_ACK_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region Implemented Methods

        /// <summary>
        /// Execute Testcases
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            // rFlag is never changed in this method, so it returns false; what this step produces
            // is the capture added to qIvalidationhelpers.
            bool rFlag = false;
            // Start_Service and Stop_Service bracket the run by TestId, and Stop_Service runs even
            // when the case is not selected.
            ObjComm.Start_Service(testCase.TestId);
            // An unselected case does no tester work and adds no capture, so a later ValidateTest
            // finds Count 0 and reports Undefined.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The case is configured first, then the base station is powered and the final
                // test started, and only after that does the wait for messages begin.
                ObjComm.StartTestCase_V_1_3(35, CoilType.PTx_CPP, SectionID.SEC_9, false, true);
                ObjComm.Pol_UserInteractions(TestAction.Power_on_BSS, CoilType.PTx_CPP_NORMAL, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.final_test, CoilType.PTx_CPP, true, true, false);
                // Waits using the criterion built by AddStatusMsgs; the 10 and 180 arguments and
                // the current iFWmsupdateCount are passed through unchanged.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Getupdatedmsgs is read only after the wait has returned, and the capture is
                // tagged as a QI subtest for the PTx_CPP coil.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QI, CoilType.PTx_CPP));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return rFlag;
        }

        /// <summary>
        /// Validate Testcases
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            // rFlag also stays false here; the verdict is carried by TestResultObject, not by the
            // return value.
            bool rFlag = false;
            // Only the first capture is validated; further entries left by repeated
            // ExecuteTestcase calls are ignored.
            if (qIvalidationhelpers.Count > 0)
            {
                rFlag = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own TestResult once the sub-tests have been
                // added, so the overall verdict goes through UpdateTestResult after validation.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No capture means nothing can be checked, so the whole case is Undefined rather
                // than FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.Undefined);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return rFlag;
        }

        /// <summary>
        /// Checks the negotiation phase for the SRQ chain fsk, gp, rep, rp, rpr, fsk, rep, en and
        /// adds up to four sub-results to qITest. A missing packet ends the chain and marks
        /// InsertedPacket Undefined naming that packet; a missing capability response to an SRQ/fsk
        /// ends it and marks InsertedPacketValidated Undefined instead. If an exception is thrown,
        /// sub-results already added stay in qITest and the rest are lost, since the catch only
        /// logs.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool rFlag = false;
            try
            {
                // The second constructor argument numbers each sub-result within the case: 2
                // negotiation, 3 packet sequence, 4 packet contents, 5 response to SRQ/en.
                QITestResult NegoResult = new QITestResult("TD_8_3_41 : Verify Negotiation Phase", 2);
                QITestResult InsertedPacket = new QITestResult("TD_8_3_41 : Verify Inserted Packet sequence", 3);
                QITestResult InsertedPacketValidated = new QITestResult("TD_8_3_41 : Validate Inserted Packet sequence", 4);
                QITestResult LastDataResponse = new QITestResult("TD_8_3_41 : Verify Response of SRQ/en data packet", 5);
                QIPhaseControl NegoQIphase = null;
                // The negotiation phase is found in three tries: the negotiation phase before the
                // first FSK phase, else one holding an SRQ sequence message searched with the flag
                // true, else the same search with the flag false. When the true search succeeds it
                // runs twice, once in the test and once for the assignment.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.FSK, 0);
                if (qIPhaseControl != null)
                    NegoQIphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, qIPhaseControl.index);
                else if (ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Sequence, 0, MsgDecodedEnum.Sequence_SRQ, true) != null)
                    NegoQIphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Sequence, 0, MsgDecodedEnum.Sequence_SRQ, true);
                else
                    NegoQIphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Sequence, 0, MsgDecodedEnum.Sequence_SRQ, false);

                // Without a negotiation phase no packet checks run, and only NegoResult, set to
                // Undefined, is added.
                if (NegoQIphase != null)
                {

                    NegoResult.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(NegoResult, true);
                    List<QIMsg> SRQs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(NegoQIphase.qIMsgs, MsgType.Sequence);
                    QIMsg QI_fsk = null; QIMsg Gp_1 = null; QIMsg rep_5 = null; QIMsg rp_4 = null; QIMsg rpr_2 = null; QIMsg fsk_3 = null; QIMsg rep_5_2 = null;
                    QIMsg en_6 = null;
                    List<MsgType> msgTypes = new List<MsgType>() { MsgType.SRQ_data_fsk, MsgType.SRQ_data_gp, MsgType.SRQ_data_rep, MsgType.SRQ_data_sc, };
                    //Verify inserted SRQ packet sequence
                    QI_fsk = ObjComm.objhelper.GetExpectedQIMessage(NegoQIphase.qIMsgs, MsgType.Sequence, MsgDecodedEnum.Sequence_SRQ, 3);
                    // The chain starts at the first SRQ with value 3, which the messages below
                    // call SRQ/fsk; InsertedPacket is set to PASS here and set to Undefined later
                    // if a following packet is missing.
                    if (QI_fsk != null && QI_fsk.msgType == MsgType.Sequence)
                    {
                        InsertedPacket.UpdateTestResult(TestResult.PASS);
                        InsertedPacket.UpdateTestDesc("Tester sent SRQ/fsk at " + StaticHelpers.FormatTime(QI_fsk.dStartTime), -1);
                        // Writes the SRQ/fsk content check into InsertedPacketValidated; both
                        // SRQ/fsk packets use VerifySpecificRequest_V2_0, with trailing arguments
                        // 3, 1, 0 for this one and -1, 0, 0 for the repeated one.
                        ObjComm.objhelper.VerifySpecificRequest_V2_0(InsertedPacketValidated, QI_fsk, 3, -1, 3, 1, 0);
                        // Links the sequence result to the global index and start and stop times
                        // of the first SRQ/fsk.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(InsertedPacket, QI_fsk.GlobalPktIndex, QI_fsk.dStartTime, QI_fsk.dStopTime);
                        QIMsg fsk_ = ObjComm.objhelper.GetQImessageResponse(NegoQIphase.qIMsgs, QI_fsk, MsgDecodedEnum.Main_CapabilityResp);
                        // The chain goes on only if the reply to SRQ/fsk is a capability response;
                        // no reply or any other type is reported as the transmitter not supporting
                        // the requested FSK setting.
                        if (fsk_ != null && fsk_.msgType == MsgType.CapabilityResponse)
                        {
                            // Each lookup passes the previous packet's iMsgInd, so finding SRQ/gp
                            // (value 1) depends on where SRQ/fsk was found; the same link joins
                            // rep (5), rp (4), rpr (2), fsk (3), rep (5) and en (0).
                            Gp_1 = ObjComm.objhelper.GetExpectedLastQIMessage(NegoQIphase.qIMsgs, MsgType.Sequence, MsgDecodedEnum.Sequence_SRQ, 1, QI_fsk.iMsgInd);
                            if (Gp_1 != null)
                            {
                                InsertedPacket.UpdateTestDesc("Tester sent SRQ/gp at " + StaticHelpers.FormatTime(Gp_1.dStartTime), -1);
                                ObjComm.objhelper.VerifySpecificRequest(InsertedPacketValidated, Gp_1, 1, -1, 10, -1);
                                rep_5 = ObjComm.objhelper.GetExpectedLastQIMessage(NegoQIphase.qIMsgs, MsgType.Sequence, MsgDecodedEnum.Sequence_SRQ, 5, Gp_1.iMsgInd);
                                if (rep_5 != null)
                                {
                                    InsertedPacket.UpdateTestDesc("Tester sent SRQ/rep at " + StaticHelpers.FormatTime(rep_5.dStartTime), -1);
                                    // The two SRQ/rep checks pass different expected arguments, 62
                                    // here and 63 for the second one, so each is compared against
                                    // its own content.
                                    ObjComm.objhelper.VerifySpecificRequest(InsertedPacketValidated, rep_5, 5, -1, 62, -1);
                                    rp_4 = ObjComm.objhelper.GetExpectedLastQIMessage(NegoQIphase.qIMsgs, MsgType.Sequence, MsgDecodedEnum.Sequence_SRQ, 4, rep_5.iMsgInd);
                                    if (rp_4 != null)
                                    {
                                        InsertedPacket.UpdateTestDesc("Tester sent SRQ/rp at " + StaticHelpers.FormatTime(rp_4.dStartTime), -1);
                                        ObjComm.objhelper.VerifySpecificRequest(InsertedPacketValidated, rp_4, 4, -1, 10, -1);
                                        rpr_2 = ObjComm.objhelper.GetExpectedLastQIMessage(NegoQIphase.qIMsgs, MsgType.Sequence, MsgDecodedEnum.Sequence_SRQ, 2, rp_4.iMsgInd);
                                        if (rpr_2 != null)
                                        {
                                            InsertedPacket.UpdateTestDesc("Tester sent SRQ/rpr at " + StaticHelpers.FormatTime(rpr_2.dStartTime), -1);
                                            // SRQ/rpr is only located, with no content check, and
                                            // its iMsgInd anchors the search for the second
                                            // SRQ/fsk.
                                            fsk_3 = ObjComm.objhelper.GetExpectedLastQIMessage(NegoQIphase.qIMsgs, MsgType.Sequence, MsgDecodedEnum.Sequence_SRQ, 3, rpr_2.iMsgInd);
                                            if (fsk_3 != null)
                                            {
                                                InsertedPacket.UpdateTestDesc("Tester sent SRQ/fsk at " + StaticHelpers.FormatTime(fsk_3.dStartTime), -1);
                                                ObjComm.objhelper.VerifySpecificRequest_V2_0(InsertedPacketValidated, fsk_3, 3, -1, -1, 0, 0);
                                                QIMsg fsk_Resp = ObjComm.objhelper.GetQImessageResponse(NegoQIphase.qIMsgs, fsk_3, MsgDecodedEnum.Main_CapabilityResp);
                                                // The second SRQ/fsk is gated the same way as the
                                                // first: without a capability response the chain
                                                // stops and InsertedPacketValidated becomes
                                                // Undefined.
                                                if (fsk_Resp != null && fsk_Resp.msgType == MsgType.CapabilityResponse)
                                                {
                                                    rep_5_2 = ObjComm.objhelper.GetExpectedLastQIMessage(NegoQIphase.qIMsgs, MsgType.Sequence, MsgDecodedEnum.Sequence_SRQ, 5, fsk_3.iMsgInd);
                                                    if (rep_5_2 != null)
                                                    {
                                                        InsertedPacket.UpdateTestDesc("Tester sent SRQ/rep at " + StaticHelpers.FormatTime(rep_5_2.dStartTime), -1);
                                                        ObjComm.objhelper.VerifySpecificRequest(InsertedPacketValidated, rep_5_2, 5, -1, 63, -1);
                                                        // Value 0 is the SRQ/en that closes the sequence;
                                                        // only on finding it is the full sequence
                                                        // description written.
                                                        en_6 = ObjComm.objhelper.GetExpectedLastQIMessage(NegoQIphase.qIMsgs, MsgType.Sequence, MsgDecodedEnum.Sequence_SRQ, 0, rep_5_2.iMsgInd);
                                                        if (en_6 != null)
                                                        {
                                                            InsertedPacket.UpdateTestDesc("Tester sent SRQ/en at " + StaticHelpers.FormatTime(en_6.dStartTime), -1);
                                                            InsertedPacket.UpdateTestDesc("Tester sent expected packet sequence i.e, SRQ/fsk SRQ/gp SRQ/rep SRQ/rp SRQ/rpr SRQ/fsk SRQ/rep SRQ/en ", -1);
                                                            ObjComm.objhelper.VerifySpecificRequest(InsertedPacketValidated, en_6, 0, 2, -1, -1);
                                                            // Unlike the earlier response lookups, which search
                                                            // only the negotiation phase messages, the SRQ/en
                                                            // response is searched in the whole capture.
                                                            QIMsg enResp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, en_6, MsgDecodedEnum.Main_CapabilityResp);
                                                            // Three outcomes: a capability response gives PASS,
                                                            // any other reply FAIL, no reply Undefined;
                                                            // LastDataResponse is added only on this path, after
                                                            // SRQ/en was found.
                                                            if (enResp != null)
                                                            {
                                                                if (enResp.msgType == MsgType.CapabilityResponse)
                                                                    LastDataResponse.UpdateTestResult(TestResult.PASS);
                                                                else
                                                                    LastDataResponse.UpdateTestResult(TestResult.FAIL);
                                                                LastDataResponse.UpdateTestDesc("Response obtained for SRQ/en data packet is " + enResp.msgType, -1);
                                                                ModuleHelperTPR.Map_TestResult_Index_Timing(LastDataResponse, enResp.GlobalPktIndex, enResp.dStartTime, enResp.dStopTime);
                                                            }
                                                            else
                                                            {
                                                                LastDataResponse.UpdateTestResult(TestResult.Undefined);
                                                                LastDataResponse.UpdateTestDesc("No Response obtained for SRQ/en data packet", -1);
                                                            }
                                                            qITest.AddTest(LastDataResponse, true);
                                                        }
                                                        else
                                                        {
                                                            InsertedPacket.UpdateTestResult(TestResult.Undefined);
                                                            InsertedPacket.UpdateTestDesc("Tester unable to send SRQ/en, Verify the setup and rerun", -1);
                                                        }

                                                    }
                                                    else
                                                    {
                                                        InsertedPacket.UpdateTestResult(TestResult.Undefined);
                                                        InsertedPacket.UpdateTestDesc("Tester unable to send SRQ/rep, Verify the setup and rerun", -1);
                                                    }
                                                }
                                                else
                                                {
                                                    InsertedPacketValidated.UpdateTestResult(TestResult.Undefined);
                                                    InsertedPacketValidated.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet", -1);
                                                }
                                            }
                                            else
                                            {
                                                InsertedPacket.UpdateTestResult(TestResult.Undefined);
                                                InsertedPacket.UpdateTestDesc("Tester unable to send SRQ/fsk, Verify the setup and rerun", -1);
                                            }
                                        }
                                        else
                                        {
                                            InsertedPacket.UpdateTestResult(TestResult.Undefined);
                                            InsertedPacket.UpdateTestDesc("Tester unable to send SRQ/rpr, Verify the setup and rerun", -1);
                                        }
                                    }
                                    else
                                    {
                                        InsertedPacket.UpdateTestResult(TestResult.Undefined);
                                        InsertedPacket.UpdateTestDesc("Tester unable to send SRQ/rp, Verify the setup and rerun", -1);
                                    }
                                }
                                else
                                {
                                    InsertedPacket.UpdateTestResult(TestResult.Undefined);
                                    InsertedPacket.UpdateTestDesc("Tester unable to send SRQ/rep, Verify the setup and rerun", -1);
                                }
                            }
                            else
                            {
                                InsertedPacket.UpdateTestResult(TestResult.Undefined);
                                InsertedPacket.UpdateTestDesc("Tester unable to send SRQ/gp, Verify the setup and rerun", -1);
                            }
                        }
                        else
                        {
                            InsertedPacketValidated.UpdateTestResult(TestResult.Undefined);
                            InsertedPacketValidated.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet", -1);
                        }
                    }
                    else
                    {
                        InsertedPacket.UpdateTestResult(TestResult.Undefined);
                        InsertedPacket.UpdateTestDesc("Tester unable to send SRQ/fsk, Verify the setup and rerun", -1);
                    }
                    // Both sequence results are added whenever a negotiation phase was found,
                    // whichever step the chain stopped at.
                    qITest.AddTest(InsertedPacket, true);
                    qITest.AddTest(InsertedPacketValidated, true);
                }
                else
                {
                    NegoResult.UpdateTestResult(TestResult.Undefined);
                    NegoResult.UpdateTestDesc("BSUT could not enter into Negotiation phase with SRQ/en packet, Verify the setup and rerun.", -1);
                    qITest.AddTest(NegoResult, true);
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged with the TestId; qITest keeps the sub-tests added before
                // the throw, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return rFlag;
        }

        /// <summary>
        /// Creating Base StatusMessage
        /// </summary>
        /// <returns>StatusMessage</returns>
        public StatusMessage AddStatusMsgs()
        {
            // Builds the single criterion handed to waitforvalidMsgs in ExecuteTestcase.
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            StatusMessageElement stsMsgElement = null;

            // One Sequence element paired with a capability response; the two texts are what the
            // operator sees once it is met and while it is still missing.
            stsMsgElement = new StatusMessageElement(MsgType.Sequence, false, 1, MsgDecodedEnum.Main_CapabilityResp); 
            stsMsgElement.strReceivedExpData = "Tester sent sequence of SRQ data packets.";
            stsMsgElement.strNotreceivedExpData = "Tester yet to send sequence of SRQ packets, please adjust the coil!";
            statusMsgs.Add(stsMsgElement);

            StatusMessage sts = new StatusMessage(statusMsgs);
            return sts;
        }
        #endregion
    }
}
