/*
 * Runs one MPP negotiation test case and then checks the messages captured during it.
 * ExecuteTestcase starts the tester service and, for a selected test, starts MPP test case 9 on a
 * K40 coil and toggles polling. It waits for messages and stores them in qIvalidationhelpers.
 * ValidateTest hands the first stored capture to ValidateSubtest, which checks one ID &
 * configuration phase, then a negotiation with a frequency-selection request, its ACK and an
 * end-negotiation request. It then checks an end power transfer packet, and finally a second ID &
 * configuration phase and negotiation where a Get_Request must be answered by a restricted-peak
 * PLAPX response. Each check records a QITestResult on the test object, and the first missing or
 * wrong item records RERUN or FAIL and ends the chain. ExecuteTestcase must run before
 * ValidateTest, because the list it fills is the only input ValidateTest reads.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// VERIFY THAT PRU CAN COMPLETE THE NEGOTIATIONG PHASE IF PTX DOENOT SUPPOR THE NEG ON 360KHZ
    /// </summary>
    public class TD_1_10_3_9_MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC3 : iTestCase
    {
        #region Variables

        /// <summary>
        /// Implements Communication between tester, controller & PRU
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        ///test case properties
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        ///contains valid/filtered msg & their phases
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion Variables

        /// <summary>
        /// Test details shared by both phases of the test: ExecuteTestcase reads TestId and
        /// m_IsSelected from it, and ValidateTest writes every sub-result into its
        /// TestResultObject, so it must be set before either method is called.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get
            {
                return this.testObj;
            }
            set
            {
                this.testObj = value;
            }
        }
        /// <summary>
        /// Tester link used for every service, capture and verification call, including
        /// obj_MPPhelper in ValidateSubtest; the constructor fills it from
        /// GetTesterCommCfgObject(false) and the setter lets the caller replace it.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }
        /// <summary>
        /// Same list as _qivalidation: ExecuteTestcase appends one capture per selected run and
        /// ValidateTest reads only the entry at index 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }


        /// <summary>
        /// Prepares the object so ExecuteTestcase can run right after construction, with a tester
        /// link and an empty capture list.
        /// </summary>
        public TD_1_10_3_9_MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC3()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starting empty lets ValidateTest tell a run that captured nothing (Count 0) from one
            // that did, and report RERUN in that case.
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Executes test case  logic
        /// </summary>
        /// <returns>always false</returns>
        public bool ExecuteTestcase()
        {
            bool success = false;
            // The service is started and later stopped whether or not the test is selected, using
            // the test id for both calls so the two pair up.
            ObjComm.Start_Service(testCase.TestId, null, false, 0xDF);
            // An unselected test only starts and stops the service and adds nothing to the list,
            // so a following ValidateTest reports RERUN with the setup message.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // One coil value is used to start the test, to enable polling and to tag the
                // stored capture, so all three refer to the same coil.
                var coilType = CoilType.K40;
                ObjComm.startTestCase_MPP(9, coilType, MPP_TestCase_Phase.BF, true, true, null, 0);
                // Polling is switched off on the K5 coil before it is switched on for the chosen
                // coil; this call order is kept as written.
                ObjComm.Pol_UserInteractions(TestAction.Polling_Disabled, CoilType.K5, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Polling_Enabled, coilType, true, true);
                // Passes iFWmsupdateCount as read at this moment, together with an empty
                // StatusMessage, so the wait is tied to the current count before the updated
                // messages are collected.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The captured messages are stored as Subtest1 with the coil; running this method
                // again on the same instance appends a further entry, but validation only uses the
                // first.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.Subtest1, coilType));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return success;
        }
        /// <summary>
        /// Decides between validating the first capture and marking the whole test RERUN when
        /// nothing was captured; it hands back the success variable, which this method never
        /// changes from false.
        /// </summary>
        public bool ValidateTest()
        {
            bool success = false;
            if (_qivalidation.Count > 0)
            {
                // Only the first capture is validated, and sub-results are added to the test
                // object inside ValidateSubtest through AddTest.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's own TestResult back to UpdateTestResult after
                // ValidateSubtest has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else { testCase.TestResultObject.UpdateTestResult(TestResult.RERUN); testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun"); }
            return success;
        }
        /// <summary>
        /// Validate the test case result
        /// </summary>
        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool success = false;
            // Any exception during the checks is caught below and logged, so a failed lookup ends
            // validation without throwing to the caller.
            try
            {
                #region Variables

                // Results carry the order numbers 1 to 8; because RESULT_EPTREP takes number 5,
                // RESULT_5 and RESULT_6 carry 6 and 7, so a variable's suffix does not match its
                // number from this point.
                QiDataResultsModel.QITestResult RESULT_1 = new QiDataResultsModel.QITestResult("TD_1_10_3_9 : Verify Tester ID Packet", 1);
                QiDataResultsModel.QITestResult RESULT_2 = new QiDataResultsModel.QITestResult("TD_1_10_3_9 : Verify Tester XID Request", 2);
                QiDataResultsModel.QITestResult RESULT_3 = new QiDataResultsModel.QITestResult("TD_1_10_3_9 : Verify in 128khz, Tester sending 360khz request in Freq/sel packet", 3);
                QiDataResultsModel.QITestResult RESULT_4 = new QiDataResultsModel.QITestResult("TD_1_10_3_9 : Verify After PTx ACK, verify SRQ/en & EPT/re are sent from tester", 4);

                // Reports on the end-negotiation request, its ACK and the end power transfer
                // packet, which have no result of their own.
                QiDataResultsModel.QITestResult RESULT_EPTREP = new QiDataResultsModel.QITestResult("TD_1_10_3_9 : verify SRQ/en & EPT/re are sent from tester", 5);


                QiDataResultsModel.QITestResult RESULT_5 = new QiDataResultsModel.QITestResult("TD_1_10_3_9 : Verify in 360khz ID Packet", 6);
                QiDataResultsModel.QITestResult RESULT_6 = new QiDataResultsModel.QITestResult("TD_1_10_3_9 : Verify in 360khz Extended_ID Packet", 7);
                // Added once at the end of the deepest branch, whatever the outcome of the
                // Get_Request check.
                QiDataResultsModel.QITestResult RESULT_360 = new QiDataResultsModel.QITestResult("TD_1_10_3_9 : In 360khz MPP negotiation, verify tester is sending Get_request PLAP & its response", 8);

                // Every phase lookup below searches this one list from the capture being
                // validated.
                var phases = QIPktData.QIPhaseControl;
                #endregion Variables
                //ID & CFG Phase
                QIPhaseControl id_cfg_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(phases, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Identification);
                // The first lookup passes 0 where later lookups pass the index of an earlier
                // phase, so each later search is tied to the phase found before it.
                if (id_cfg_phase != null)
                {
                    // RESULT_1 is set to PASS for entering the phase before the packet itself is
                    // verified in the next steps.
                    RESULT_1.UpdateTestResult(TestResult.PASS);
                    RESULT_1.UpdateTestDesc("Tester entered ID & Config phase Phase");
                    ///ID PKT -02h
                    QIMsg idpkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(id_cfg_phase.qIMsgs, MsgType.Identification, MsgDecodedEnum.Type);

                    // A missing ID packet leaves RESULT_1 as RERUN, and none of the later results
                    // are added.
                    if (idpkt != null)
                    {
                        // Verifies the ID packet against 2, 0 and -1; the second ID packet later
                        // in the flow is checked against the same values.
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(RESULT_1,
                      idpkt, 2, 0, -1);
                        // Each result is added as soon as its check is done, so only the results
                        // up to the first missing or wrong item reach the test object.
                        testobj.AddTest(RESULT_1, true);
                        ///XID PKT-FE00h
                        QIMsg xid_pkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(id_cfg_phase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.XID_Selector);

                        if (xid_pkt != null)
                        {
                            // Verifies the extended ID packet with 0xFE as the first expected
                            // value and the same trailing -1 values used again for the second
                            // extended ID packet.
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(RESULT_2, xid_pkt,
                            0xFE, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                            testobj.AddTest(RESULT_2, true);
                            //360 PKTS
                            QIPhaseControl power_transfer = ObjComm.obj_MPPhelper.GetExpectedQIphase(phases,
                                    Phase_Type.Negotiation_phase, id_cfg_phase.index, 0, MsgType.GENERIC_8BIT_W);

                            // The negotiation phase is searched from the ID & configuration
                            // phase's index and must contain a GENERIC_8BIT_W message; if it is
                            // absent, RESULT_3 records RERUN.
                            if (power_transfer != null)
                            {
                                //SRQ
                                var srq_freqsel = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(power_transfer.qIMsgs, MsgType.GENERIC_8BIT_W, MsgDecodedEnum.CSD_SEL, 240);

                                // The request with CSD_SEL value 240 is looked up through
                                // GetExpectedLastQIMessage, unlike the end-negotiation request,
                                // which uses GetExpectedQIMessage with value 0.
                                if (srq_freqsel != null)
                                {
                                    // If the SEL_PROT element were absent, reading ParamValue
                                    // would throw, and the catch would log it with the results
                                    // added so far kept.
                                    var bracq = srq_freqsel.iMsgElements.GetMsgElement(MsgDecodedEnum.SEL_PROT);
                                    // Only ParamValue 1 passes, and the pass text reports 360khz;
                                    // any other value records FAIL for RESULT_3 and stops the
                                    // chain.
                                    if (bracq.ParamValue == 1)
                                    {
                                        RESULT_3.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(RESULT_3, srq_freqsel, "Tester sent SRQ/freqsel set to 360khz  at " + StaticHelpers.FormatTime(srq_freqsel.dStartTime));
                                        testobj.AddTest(RESULT_3, true);

                                        // Pairs the PTx reply with this request inside the same
                                        // negotiation phase's messages.
                                        var brcq = ObjComm.obj_MPPhelper.GetQImessageResponse(power_transfer.qIMsgs, srq_freqsel,
                                         MsgDecodedEnum.Response);

                                        if (brcq != null)
                                        {
                                            // A missing reply is treated as a setup issue (RERUN),
                                            // while a reply of any type other than ACK is recorded
                                            // as FAIL.
                                            if (brcq.msgType == MsgType.ACK)
                                            {
                                                RESULT_4.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(RESULT_4, brcq, $"PTx sent {brcq.msgType} at {StaticHelpers.FormatTime(brcq.dStartTime)}");
                                                testobj.AddTest(RESULT_4, true);

                                                //SRQ
                                                var srq_endneg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(power_transfer.qIMsgs, MsgType.GENERIC_8BIT_W, MsgDecodedEnum.CSD_SEL, 0);
                                                // The end-negotiation request (CSD_SEL value 0) and
                                                // its ACK are searched in the same negotiation
                                                // phase, and their failures are reported through
                                                // RESULT_EPTREP.
                                                if (srq_endneg != null)
                                                {
                                                    // A missing reply and a reply that is not ACK both
                                                    // lead to RESULT_EPTREP being recorded as RERUN,
                                                    // with slightly different texts.
                                                    var endneg_response = ObjComm.obj_MPPhelper.GetQImessageResponse(power_transfer.qIMsgs, srq_endneg, MsgDecodedEnum.Response);
                                                    if (endneg_response != null)
                                                    {
                                                        if (endneg_response.msgType == MsgType.ACK)
                                                        {
                                                            ///power transfer
                                                            QIPhaseControl extendedId_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(phases,
                                                                    Phase_Type.Power_transfer_Phase, 0, 0);

                                                            // This power transfer phase is searched from index 0
                                                            // of the list, not from the negotiation phase's
                                                            // index.
                                                            if (extendedId_phase != null)
                                                            {
                                                                // Looks for an End_Power_Transfer message whose XMIT
                                                                // value is 12; if it is absent, RESULT_EPTREP
                                                                // records FAIL instead of RERUN.
                                                                var EPT_PKT = ObjComm.obj_MPPhelper.GetExpectedQIMessage(extendedId_phase.qIMsgs, MsgType.End_Power_Transfer,
                                                                  MsgDecodedEnum.XMIT, 12);
                                                                if (EPT_PKT != null)
                                                                {
                                                                    // The description and message mapping are written
                                                                    // first, then the result is set to PASS and added.
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(RESULT_EPTREP, EPT_PKT,
                                                                     $"Tester sent {EPT_PKT.msgType} packet at {StaticHelpers.FormatTime(EPT_PKT.dStartTime)}");
                                                                    RESULT_EPTREP.UpdateTestResult(TestResult.PASS);
                                                                    testobj.AddTest(RESULT_EPTREP, true);

                                                                    //ID &CFG phase
                                                                    QIPhaseControl id_cfg_phase1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(phases,
                                                                            Phase_Type.Identification_And_Configuration_Phase, extendedId_phase.index, 0
                                                                            );

                                                                    // The second ID & configuration phase is searched
                                                                    // from the power transfer phase's index, so it is
                                                                    // the one the result texts call the 360khz phase.
                                                                    if (id_cfg_phase1 != null)
                                                                    {
                                                                        //ID PKT -02h
                                                                        QIMsg idpkt1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(id_cfg_phase1.qIMsgs, MsgType.Identification, MsgDecodedEnum.Type);

                                                                        if (idpkt1 != null)
                                                                        {
                                                                            // The second ID packet is verified against the same
                                                                            // values as the first (2, 0, -1) and is recorded in
                                                                            // RESULT_5.
                                                                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(RESULT_5,
                                                                          idpkt1, 2, 0, -1);
                                                                            RESULT_5.UpdateTestResult(TestResult.PASS);
                                                                            testobj.AddTest(RESULT_5, true);
                                                                            //XID PKT-FE00h
                                                                            QIMsg xid_pkt1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(id_cfg_phase1.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.XID_Selector);

                                                                            // Missing extended ID here records RESULT_6 as RERUN
                                                                            // and skips the second negotiation check entirely,
                                                                            // so RESULT_360 is not added.
                                                                            if (xid_pkt1 != null)
                                                                            {
                                                                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(RESULT_6, xid_pkt1,
                                                                                0xFE, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                                                                                testobj.AddTest(RESULT_6, true);

                                                                                // The second negotiation phase is searched from the
                                                                                // second ID & configuration phase's index, and no
                                                                                // message type is required here.
                                                                                QIPhaseControl restrict_peak = ObjComm.obj_MPPhelper.GetExpectedQIphase(phases,
                                                                                   Phase_Type.Negotiation_phase, id_cfg_phase1.index, 0);

                                                                                if (restrict_peak != null)
                                                                                {
                                                                                    // Looks up a Get_Request with COMMAND value 3, which
                                                                                    // the result text names as the PLAP request.
                                                                                    var get_plapx = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(restrict_peak.qIMsgs, MsgType.Get_Request,
                                                                                    MsgDecodedEnum.COMMAND, 3);

                                                                                    if (get_plapx != null)
                                                                                    {

                                                                                        // The response is paired to the Get_Request inside
                                                                                        // the second negotiation phase only.
                                                                                        var plapx_response = ObjComm.obj_MPPhelper.GetQImessageResponse(restrict_peak.qIMsgs, get_plapx,
                                                                                         MsgDecodedEnum.Response);
                                                                                        if (plapx_response != null)
                                                                                        {
                                                                                            // Only a PLAPX_ADVERTISED_RESTRICTED_PEAK reply goes
                                                                                            // on to verification; any other reply type records
                                                                                            // FAIL.
                                                                                            if (plapx_response.msgType == MsgType.PLAPX_ADVERTISED_RESTRICTED_PEAK)
                                                                                            {
                                                                                                // No PASS is set explicitly on this path, so the
                                                                                                // outcome of RESULT_360 comes from this verify call
                                                                                                // with arguments true, -1, 10000 and -1.
                                                                                                ObjComm.obj_MPPhelper.Verify_PLAPX_PacketResponse(RESULT_360, plapx_response, true, -1, 10000, -1);
                                                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(RESULT_360, plapx_response,
                                                                                                     $"PTX sent {plapx_response.msgType} at {StaticHelpers.FormatTime(plapx_response.dStartTime)} ");
                                                                                            }
                                                                                            else
                                                                                                RESULT_360.UpdateTestResult(TestResult.FAIL);
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // A missing response is recorded as RERUN rather
                                                                                            // than FAIL, matching how missing items are treated
                                                                                            // elsewhere in the chain.
                                                                                            RESULT_360.UpdateTestResult(TestResult.RERUN); RESULT_360.UpdateTestDesc("PTX failed to send response for GET_PLAPX Packet");
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // A missing Get_Request is treated as a setup issue
                                                                                        // and marked RERUN.
                                                                                        RESULT_360.UpdateTestResult(TestResult.RERUN); RESULT_360.UpdateTestDesc("GET_PLAPX Packet was not found, verify & rerun");
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    // A missing second negotiation phase is also
                                                                                    // recorded in RESULT_360 as RERUN.
                                                                                    RESULT_360.UpdateTestResult(TestResult.RERUN); RESULT_360.UpdateTestDesc("360KHZ Negotiation is missing, verify setup & rerun");
                                                                                }
                                                                                // All four outcomes for RESULT_360 (verified, FAIL
                                                                                // or one of the RERUN cases) reach this single
                                                                                // AddTest.
                                                                                testobj.AddTest(RESULT_360, true);

                                                                            }
                                                                            else { RESULT_6.UpdateTestResult(TestResult.RERUN); RESULT_6.UpdateTestDesc("Extended id packet missing in 360khz MPP Power Negotiation"); testobj.AddTest(RESULT_6, true); }

                                                                        }
                                                                        else { RESULT_5.UpdateTestResult(TestResult.RERUN); RESULT_5.UpdateTestDesc("ID packet missing in 360khz MPP Power Negotiation"); testobj.AddTest(RESULT_5, true); }


                                                                    }
                                                                    else { RESULT_5.UpdateTestResult(TestResult.RERUN); RESULT_5.UpdateTestDesc("Identification & configuration phase is missing in 360KHZ "); testobj.AddTest(RESULT_5, true); }
                                                                }
                                                                else { RESULT_EPTREP.UpdateTestResult(TestResult.FAIL); RESULT_EPTREP.UpdateTestDesc("EPT/rep packet was not found"); testobj.AddTest(RESULT_EPTREP, true); }

                                                            }
                                                            else { RESULT_EPTREP.UpdateTestResult(TestResult.RERUN); RESULT_EPTREP.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun"); testobj.AddTest(RESULT_EPTREP, true); }
                                                        }
                                                        else { RESULT_EPTREP.UpdateTestResult(TestResult.RERUN); RESULT_EPTREP.UpdateTestDesc("PTx failed to respond ACK for SRQ/EndNeg Packet packet"); testobj.AddTest(RESULT_EPTREP, true); }
                                                    }
                                                    else { RESULT_EPTREP.UpdateTestResult(TestResult.RERUN); RESULT_EPTREP.UpdateTestDesc("PTx failed to respond ACK for SRQ/EndNeg packet"); testobj.AddTest(RESULT_EPTREP, true); }
                                                }
                                                else { RESULT_EPTREP.UpdateTestResult(TestResult.RERUN); RESULT_EPTREP.UpdateTestDesc("SRQ/EndNeg Packet was not found, verify setup and rerun"); testobj.AddTest(RESULT_EPTREP, true); }
                                            }
                                            else
                                            {
                                                RESULT_4.UpdateTestResult(TestResult.FAIL); RESULT_4.UpdateTestDesc("PTx failed to respond ACK for SRQ/Freqsel packet"); testobj.AddTest(RESULT_4, true);
                                            }

                                        }
                                        else
                                        {
                                            RESULT_4.UpdateTestResult(TestResult.RERUN); RESULT_4.UpdateTestDesc("PTx failed to respond for SRQ/Freqsel packet"); testobj.AddTest(RESULT_4, true);
                                        }

                                    }
                                    else { RESULT_3.UpdateTestResult(TestResult.FAIL); RESULT_3.UpdateTestDesc("Preferred frequency not set to 360khz in SRQ/freqsel packet"); testobj.AddTest(RESULT_3, true); }
                                }
                                else
                                {
                                    RESULT_3.UpdateTestResult(TestResult.RERUN); RESULT_3.UpdateTestDesc("SRQ/FreqSelection packet was not found"); testobj.AddTest(RESULT_3, true);
                                }
                            }
                            else
                            {
                                RESULT_3.UpdateTestResult(TestResult.RERUN); RESULT_3.UpdateTestDesc("Negotiation phase was not found, Verify the setup & rerun "); testobj.AddTest(RESULT_3, true);
                            }
                        }
                        else { RESULT_2.UpdateTestResult(TestResult.RERUN); RESULT_2.UpdateTestDesc("XID packet not found in ID & CFG, verify setup and rerun"); testobj.AddTest(RESULT_2, true); }

                    }
                    else { RESULT_1.UpdateTestResult(TestResult.RERUN); RESULT_1.UpdateTestDesc("Identification and Configuration Phase was not found, verify setup and rerun"); testobj.AddTest(RESULT_1, true); }

                }
                else { RESULT_1.UpdateTestResult(TestResult.RERUN); RESULT_1.UpdateTestDesc("Tester failed to enter Identification and Configuration Phase, verify setup and rerun"); testobj.AddTest(RESULT_1, true); }



            }
            catch (Exception exp) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEVELOPEMENT, testCase.TestId + " --> ValidateSubtest()" + exp); }
            // Reached after normal completion and after the catch has logged an exception with the
            // test id; sub-results already added through AddTest before an exception stay on the
            // test object.
            return success;
        }

    }
}
