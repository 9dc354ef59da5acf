/*
 * Runs and checks a Qi compliance case that only applies when CommonHelper.PotentialPowerValue is
 * at least 8.0; below that, ExecuteTestcase marks the case NA and never contacts the tester. When
 * it does run, the captured messages are stored in qIvalidationhelpers, and ValidateTest searches
 * the first capture's negotiation phase for the SRQ chain fsk, gp, rep, rp, rpr, gp, en, each
 * lookup anchored to the index of the packet before it. Each check becomes a numbered QITestResult
 * on the case's TestResultObject, and an NA verdict set during execution is kept when nothing was
 * captured.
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
    class TD_8_3_42_TEST_PTX_CPX_NEG_S10_ACK_003 : QiDataModelTPR.iTestCase
    {
        #region private variables
        /// <summary>
        /// Tester communication object; all tester actions and all packet searches through
        /// objhelper use it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Holds the TestId and TestResultObject; it has to be assigned through testCase before
        /// ExecuteTestcase, which reads it without a null check.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// One capture per completed tester run; ValidateTest only ever reads index 0.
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
        /// The list starts empty so an NA or unselected run leaves Count at 0 instead of null.
        /// </summary>
        public TD_8_3_42_TEST_PTX_CPX_NEG_S10_ACK_003()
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
            // rFlag is never set in this method, so the return is always false; results travel
            // through TestResultObject and the capture list.
            bool rFlag = false;
            // The power gate comes before Start_Service: with a value of 7.5 the else branch sets
            // NA and no service is started or stopped; with 8.0 or more the tester run goes ahead.
            if (CommonHelper.PotentialPowerValue >= 8.0)
            {
                ObjComm.Start_Service(testCase.TestId);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Same start-up order as an ordinary run: configure case 36, power the base
                    // station, start the final test, then wait for the SRQ traffic.
                    ObjComm.StartTestCase_V_1_3(36, CoilType.PTx_CPP, SectionID.SEC_9, false, true);
                    ObjComm.Pol_UserInteractions(TestAction.Power_on_BSS, CoilType.PTx_CPP_NORMAL, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.final_test, CoilType.PTx_CPP, true, true, false);
                    // Waits on the criterion from AddStatusMsgs, passing 10, 180 and the current
                    // iFWmsupdateCount straight through.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // The capture is taken only after the wait returns and is tagged as a QI
                    // subtest for PTx_CPP.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QI, CoilType.PTx_CPP));
                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                // NA is written here so ValidateTest can tell a non-applicable transmitter apart
                // from a failed capture.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Testecase is applicable to EPP PTx with Potential load power >= 8W", -1);
            }

            return rFlag;
        }

        /// <summary>
        /// Validate Testcases
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool rFlag = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is checked, and the result's own TestResult is then
                // re-applied through UpdateTestResult.
                rFlag = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Keeps an NA verdict from ExecuteTestcase. For example, with a power value of 6.0
                // the list stays empty, NA is already set, and this branch writes nothing; an
                // unselected case on an applicable transmitter becomes Undefined.
                if (testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Undefined);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }

            }
            return rFlag;
        }

        /// <summary>
        /// Checks the seven-packet SRQ chain inside the negotiation phase and adds up to four
        /// sub-results to qITest, numbered 2 to 5. A missing packet stops the chain with
        /// InsertedPacket Undefined naming that packet, and a missing capability response to
        /// SRQ/fsk stops it with InsertedPacketValidated Undefined. An exception is only logged, so
        /// sub-results added before it remain.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool rFlag = false;
            try
            {
                QITestResult NegoResult = new QITestResult("TD_8_3_42 : Verify Negotiation Phase", 2);
                QITestResult InsertedPacket = new QITestResult("TD_8_3_42 : Verify Inserted Packet sequence", 3);
                QITestResult InsertedPacketValidated = new QITestResult("TD_8_3_42 : Validate Inserted Packet sequence", 4);
                QITestResult LastDataResponse = new QITestResult("TD_8_3_42 : Verify Response of SRQ/en data packet", 5);
                QIPhaseControl NegoQIphase = null;
                // Three tries for the negotiation phase: the one before the first FSK phase, else
                // one holding an SRQ sequence message searched with the flag true, else with the
                // flag false; a successful true search is evaluated twice.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.FSK, 0);
                if (qIPhaseControl != null)
                    NegoQIphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, qIPhaseControl.index);
                else if (ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Sequence, 0, MsgDecodedEnum.Sequence_SRQ, true) != null)
                    NegoQIphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Sequence, 0, MsgDecodedEnum.Sequence_SRQ, true);
                else
                    NegoQIphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Sequence, 0, MsgDecodedEnum.Sequence_SRQ, false);

                // Without a negotiation phase only NegoResult is added, marked Undefined.
                if (NegoQIphase != null)
                {

                    NegoResult.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(NegoResult, true);
                    List<QIMsg> SRQs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(NegoQIphase.qIMsgs, MsgType.Sequence);
                    QIMsg QI_fsk = null; QIMsg Gp_1 = null; QIMsg rep_5 = null; QIMsg rp_4 = null; QIMsg rpr_2 = null; QIMsg gp_1_2 = null; QIMsg en_6 = null;
                    List<MsgType> msgTypes = new List<MsgType>() { MsgType.SRQ_data_fsk, MsgType.SRQ_data_gp, MsgType.SRQ_data_rep, MsgType.SRQ_data_sc, };
                    //Verify inserted SRQ packet sequence
                    QI_fsk = ObjComm.objhelper.GetExpectedQIMessage(NegoQIphase.qIMsgs, MsgType.Sequence, MsgDecodedEnum.Sequence_SRQ, 3);
                    // The chain starts at the first SRQ with value 3, named SRQ/fsk in the
                    // messages; InsertedPacket is set to PASS and is set to Undefined later if a
                    // following packet is missing.
                    if (QI_fsk != null && QI_fsk.msgType == MsgType.Sequence)
                    {
                        InsertedPacket.UpdateTestResult(TestResult.PASS);
                        InsertedPacket.UpdateTestDesc("Tester sent SRQ/fsk at " + StaticHelpers.FormatTime(QI_fsk.dStartTime), -1);
                        // Both sequence results are linked to the first SRQ/fsk's index and
                        // timing, so InsertedPacketValidated carries a packet reference even if
                        // the chain stops at the next step.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(InsertedPacket, QI_fsk.GlobalPktIndex, QI_fsk.dStartTime, QI_fsk.dStopTime);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(InsertedPacketValidated, QI_fsk.GlobalPktIndex, QI_fsk.dStartTime, QI_fsk.dStopTime);
                        // SRQ/fsk contents are checked with VerifySpecificRequest_V2_0; every
                        // later packet is checked with VerifySpecificRequest.
                        ObjComm.objhelper.VerifySpecificRequest_V2_0(InsertedPacketValidated, QI_fsk, 3, -1, 3, 0, 0);
                        QIMsg gp_ = ObjComm.objhelper.GetQImessageResponse(NegoQIphase.qIMsgs, QI_fsk, MsgDecodedEnum.Main_CapabilityResp);
                        // Only a capability response to SRQ/fsk lets the chain continue; no reply
                        // or another type is reported as the FSK setting not being supported.
                        if (gp_ != null && gp_.msgType == MsgType.CapabilityResponse)
                        {
                            // Each search passes the previous packet's iMsgInd, so gp (1), rep
                            // (5), rp (4), rpr (2), the second gp (1) and en (0) are each found
                            // relative to the packet before them.
                            Gp_1 = ObjComm.objhelper.GetExpectedLastQIMessage(NegoQIphase.qIMsgs, MsgType.Sequence, MsgDecodedEnum.Sequence_SRQ, 1, QI_fsk.iMsgInd);
                            if (Gp_1 != null)
                            {
                                InsertedPacket.UpdateTestDesc("Tester sent SRQ/gp at " + StaticHelpers.FormatTime(Gp_1.dStartTime), -1);
                                ObjComm.objhelper.VerifySpecificRequest(InsertedPacketValidated, Gp_1, 1, -1, 10, -1);
                                rep_5 = ObjComm.objhelper.GetExpectedLastQIMessage(NegoQIphase.qIMsgs, MsgType.Sequence, MsgDecodedEnum.Sequence_SRQ, 5, Gp_1.iMsgInd);
                                if (rep_5 != null)
                                {
                                    InsertedPacket.UpdateTestDesc("Tester sent SRQ/rep at " + StaticHelpers.FormatTime(rep_5.dStartTime), -1);
                                    // SRQ/rep is checked against the expected argument 62, while
                                    // both SRQ/rp and the first SRQ/gp use 10.
                                    ObjComm.objhelper.VerifySpecificRequest(InsertedPacketValidated, rep_5, 5, -1, 62, -1);
                                    rp_4 = ObjComm.objhelper.GetExpectedLastQIMessage(NegoQIphase.qIMsgs, MsgType.Sequence, MsgDecodedEnum.Sequence_SRQ, 4, rep_5.iMsgInd);
                                    if (rp_4 != null)
                                    {
                                        InsertedPacket.UpdateTestDesc("Tester sent SRQ/rp at " + StaticHelpers.FormatTime(rp_4.dStartTime), -1);
                                        ObjComm.objhelper.VerifySpecificRequest(InsertedPacketValidated, rp_4, 4, -1, 10, -1);
                                        rpr_2 = ObjComm.objhelper.GetExpectedLastQIMessage(NegoQIphase.qIMsgs, MsgType.Sequence, MsgDecodedEnum.Sequence_SRQ, 2, rp_4.iMsgInd);
                                        if (rpr_2 != null)
                                        {
                                            // SRQ/rpr is located but not content-checked; its
                                            // index anchors the search for the second SRQ/gp.
                                            InsertedPacket.UpdateTestDesc("Tester sent SRQ/rpr at " + StaticHelpers.FormatTime(rpr_2.dStartTime), -1);
                                            // The second SRQ/gp uses the same value 1 as the
                                            // first, so it is told apart only by starting after
                                            // SRQ/rpr, and it is checked against 16 where the
                                            // first used 10.
                                            gp_1_2 = ObjComm.objhelper.GetExpectedLastQIMessage(NegoQIphase.qIMsgs, MsgType.Sequence, MsgDecodedEnum.Sequence_SRQ, 1, rpr_2.iMsgInd);
                                            if (gp_1_2 != null)
                                            {
                                                InsertedPacket.UpdateTestDesc("Tester sent SRQ/gp at " + StaticHelpers.FormatTime(gp_1_2.dStartTime), -1);
                                                ObjComm.objhelper.VerifySpecificRequest(InsertedPacketValidated, gp_1_2, 1, -1, 16, -1);
                                                en_6 = ObjComm.objhelper.GetExpectedLastQIMessage(NegoQIphase.qIMsgs, MsgType.Sequence, MsgDecodedEnum.Sequence_SRQ, 0, gp_1_2.iMsgInd);
                                                if (en_6 != null)
                                                {
                                                    InsertedPacket.UpdateTestDesc("Tester sent SRQ/en at " + StaticHelpers.FormatTime(en_6.dStartTime), -1);
                                                    // Written only once every packet from SRQ/fsk
                                                    // through SRQ/en has been found.
                                                    InsertedPacket.UpdateTestDesc("Tester sent expected packet sequence i.e, SRQ/fsk SRQ/gp SRQ/rep SRQ/rp SRQ/rpr SRQ/gp SRQ/en ", -1);
                                                    // SRQ/en is the only packet checked with a
                                                    // non-negative fourth argument, here 4.
                                                    ObjComm.objhelper.VerifySpecificRequest(InsertedPacketValidated, en_6, 0, 4, -1, -1);
                                                    // The SRQ/en response is searched in the whole
                                                    // capture, not just the negotiation phase messages
                                                    // used for the earlier responses.
                                                    QIMsg enResp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, en_6, MsgDecodedEnum.Main_CapabilityResp);
                                                    // A capability response gives PASS, another reply
                                                    // FAIL and no reply Undefined; LastDataResponse is
                                                    // added only when SRQ/en was found.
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
                                                InsertedPacket.UpdateTestDesc("Tester unable to send SRQ/gp, Verify the setup and rerun", -1);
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
                    // Both sequence results are added whenever a negotiation phase exists,
                    // wherever the chain stopped.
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
                // Exceptions are only logged with the TestId; rFlag stays false and earlier
                // sub-results remain in qITest.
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
            // Builds the one criterion waitforvalidMsgs uses in ExecuteTestcase: a Sequence
            // element paired with a capability response, with operator texts for when it is met
            // and while it is still missing.
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            StatusMessageElement stsMsgElement = null;

            stsMsgElement = new StatusMessageElement(MsgType.Sequence, false, 1, MsgDecodedEnum.Main_CapabilityResp);
            stsMsgElement.strReceivedExpData = "Tester sent sequence of SRQ data packets.";
            stsMsgElement.strNotreceivedExpData = "Tester yet to send sequence of SRQ packets, please adjust the coil!";
            statusMsgs.Add(stsMsgElement);

            StatusMessage sts = new StatusMessage(statusMsgs);
            return sts;
        }
    }
    #endregion
}
