/*
 * Two MPP negotiation-phase compliance test cases, both built the same way. ExecuteTestcase starts
 * the tester service. When the test is selected, it runs the MPP case on the compliance coil,
 * waits for removal and then detection, waits for messages, and stores the captured messages in a
 * QIvalidationhelper. The service is stopped whether or not the test ran. ValidateTest then passes
 * the first stored helper to ValidateSubtest, which finds phases and packets in the capture and
 * adds one QITestResult per check to the test's result object, so ExecuteTestcase must run first
 * or validation reports FAR_INTERNAL_PROC_ERR. TD_1_10_3_8 checks identification, frequency
 * selection and the operating frequency before and after the switch; TD_1_10_3_7 checks response
 * timing, the SRQ acknowledgements and a re-ping after EPT/rep.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms.VisualStyles;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// Checks the ID and XID packets, the first measured operating frequency (127.5–128.5 kHz), the
    /// SRQ/freqsel and SRQ/en acknowledgements, EPT/rep, and a second measured frequency
    /// (359.4–360.5 kHz) taken after EPT/rep.
    /// </summary>
    public class TD_1_10_3_8_MPP_PTX_CPX_NEG_FREQ_SEL : iTestCase
    {
        #region Members

        /// <summary>
        /// Must be set before ExecuteTestcase or ValidateTest runs, because both read TestId and
        /// TestResultObject from it without a null check.
        /// </summary>
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        /// <summary>
        /// ValidateTest reads Count on the backing field directly, so a list assigned here must not
        /// be null.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Constructor
        /// <summary>
        /// constructor
        /// </summary>
        public TD_1_10_3_8_MPP_PTX_CPX_NEG_FREQ_SEL()
        {
            // The communication object comes from the static GetTesterCommCfgObject, the same call
            // the other test class in this file makes. The helper list starts empty, so validation
            // fails with an internal error until ExecuteTestcase adds an entry.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Collects the data only; it does not judge it. The capture is stored in
        /// qIvalidationhelpers for ValidateTest to read later.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bResult = false;

            // Start_Service runs before the selection check and Stop_Service runs after it, so the
            // service is started and stopped even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId,null,false);

            // When the test is not selected, no helper is added and ValidateTest later records
            // FAR_INTERNAL_PROC_ERR.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType eCoilID = CoilType.CoilA6_COMPLIANCE;
                // The first argument is the number passed for this case, 8 here and 7 in the other
                // class. Both classes pass the same MPP_TestCase_Phase value.
                ObjComm.startTestCase_MPP(8, eCoilID, MPP_TestCase_Phase.CPX_PTX_NEG_FSK_TRESPONSE_TC1, true, true, null);
                //exit on discconection
                ObjComm.Pol_UserInteractions(TestAction.ACTION_DETECT_REMOVAL, CoilType.HV_POWER_PAD, true, true, false);
                //exit after negotiation phase is entered
                ObjComm.Pol_UserInteractions(TestAction.ACTION_DETECT, eCoilID, true, true, false);

                // Called after both user interactions have returned. It is given 10, 180, the
                // current iFWmsupdateCount and an empty StatusMessage, and only then are the
                // messages read with Getupdatedmsgs.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                //add the results of the device to validate the test case
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, eCoilID));
            }

            // Reached on both paths of the selection check.
            ObjComm.Stop_Service(testCase.TestId);

            return bResult;
        }

        public bool ValidateTest()
        {
            bool bResult = false;

            // Only qIvalidationhelpers[0] is validated; any further helpers in the list are
            // ignored.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After ValidateSubtest has added its subtests, the object's own current
                // TestResult is passed back into UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty helper list means ExecuteTestcase captured nothing, for example because
                // the test was not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify the setup and rerun.", -1);
            }

            return bResult;
        }
        /// <summary>
        /// Validates the subtest object. This function is only for simple MPP packet flow validation. validating all the messages in the phase in this function.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            // The checks are nested, so each subtest is added only when the packets it depends on
            // were found. A missing item records that item's error and stops the chain. For
            // example, if FOP1 is missing, Test_PTxResp, Test_NegResp, Test_EPT_Rep and Test_FOP2
            // are never added to testobj.
            bool bResult = false;
            try
            {
                //Variables
                QITestResult Test_DevCon = new QITestResult("TD_1_10_3_8 : Verify ID packet Major and Minor versions", 1);
                QITestResult Test_ExtDevCon = new QITestResult("TD_1_10_3_8 : Verify XID packet selctor, restricted and frequency change bits", 2);
                QITestResult Test_FOP1 = new QITestResult("TD_1_10_3_8 : Verify Fop1 range", 3);
                QITestResult Test_PTxResp = new QITestResult("TD_1_10_3_8 : Verify SRQ/freqsel and verify it's ACK response", 5);
                QITestResult Test_NegResp = new QITestResult("TD_1_10_3_8 : Verify SRQ/en ", 6);
                QITestResult Test_EPT_Rep = new QITestResult("TD_1_10_3_8 : Verify EPT/re packet", 7);
                QITestResult Test_FOP2 = new QITestResult("TD_1_10_3_8 : Verify Fop2 range", 8);

                // Looks for the identification and configuration phase in the captured phase list,
                // passing two zeros and the ID packet type. A null result marks only Test_DevCon
                // as an internal error.
                QIPhaseControl qIPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.MsgTyp_ID_PACKET);
                if (qIPhase != null)
                {
                    //23/1 - Q1.0 - D1 - Verify Identification packet
                    QIMsg Msg_IDPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase.qIMsgs, MsgType.MsgTyp_ID_PACKET, MsgDecodedEnum.Type, -1);
                    // The ID packet is looked up by MsgDecodedEnum.Type with -1 among the messages
                    // of the phase found above.
                    if (Msg_IDPkt != null)
                    {
                        // The helper fills Test_DevCon from Msg_IDPkt and the listed numeric
                        // arguments. The subtest is then added whatever its outcome, before the
                        // XID lookup, so the ID result is kept even if later steps fail.
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(Test_DevCon, Msg_IDPkt, 2, 0, -1, 1, -1, -1);
                        testobj.AddTest(Test_DevCon, true);

                        //Verify XID packet has Frequeny selector, Restricted and Freqnecy change bits set.
                        QIMsg Msg_XID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase.qIMsgs, MsgType.MsgTyp_XID_PACKET, MsgDecodedEnum.MPP_TX_FREQUENCY_SELCTOR, -1);
                        // The XID packet is looked up in the same identification phase, by its
                        // frequency-selector field.
                        if (Msg_XID != null)
                        {
                            //Verify XID pkt contents
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(Test_ExtDevCon, Msg_XID, 0xfe, 0, -1, -1,-1,-1, -1, -1, -1, -1, -1, -1);
                            // Test_ExtDevCon is added as soon as the helper has filled it, before
                            // any frequency check.
                            testobj.AddTest(Test_ExtDevCon, true);

                            //Verify FOP1
                            AssersionMsg FOP1 = QIPktData.FWassersionMsgs.Find(x => x.msgType == (MsgType.NFC_PERIOD) && !x.MsgDesc.Contains("Depth") && x.iMsgInd > Msg_XID.iMsgInd);
                            
                            // FOP1 is the first assertion in the list that is an NFC_PERIOD, whose
                            // MsgDesc does not contain "Depth", and whose iMsgInd is greater than
                            // the XID packet's. Assertion indices and packet indices must
                            // therefore count in the same sequence. List.Find returns null when
                            // nothing matches.
                            if (FOP1 != null)
                            {
                                // Rounded to 3 decimals, and the rounded value is used both in the
                                // report text and in the FOP2 comparison below. The bounds are
                                // strict: 128.0004 rounds to 128.0 and passes, while exactly 127.5
                                // or 128.5 fails.
                                double d_FOP1 = Math.Round( FOP1.F_operatingFreq_kHz,3);
                                if (d_FOP1 > 127.5 && d_FOP1 < 128.5)
                                {
                                    Test_FOP1.UpdateTestResult(TestResult.FAR_PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_FOP1, FOP1, "Measured operating frequency is " + d_FOP1 + "kHz at " + StaticHelpers.FormatTime(FOP1.dStartTime, Units.MILLI) + ", limit[127.5 - 128.5]kHz");
                                }
                                else
                                {
                                    Test_FOP1.UpdateTestResult(TestResult.FAR_FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_FOP1, FOP1, "Measured operating frequency is " + d_FOP1 + "kHz at "+ StaticHelpers.FormatTime(FOP1.dStartTime, Units.MILLI) + ", limit[127.5 - 128.5]kHz");
                                    Test_FOP1.UpdateTestDesc("Operating frequency was not in expected range");
                                }
                                // Test_FOP1 is added whether it passed or failed. The negotiation
                                // lookup below runs in both cases, so an out-of-range FOP1 does
                                // not stop the later checks.
                                testobj.AddTest(Test_FOP1, true);

                                //PTx reponded to SRQ/freqsel in 128kHz sequence
                                QIPhaseControl qIPhase2Exp = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, qIPhase.index);
                                if (qIPhase2Exp != null)
                                {
                                    // Takes the last PTx request whose
                                    // MPP_TX_CURRENT_OPERATING_FREQ_LSB field is 240. Its FOD_TYPE
                                    // element must then be 1. Any other value records FAR_FAIL,
                                    // not an internal error, because the packet exists but has the
                                    // wrong content.
                                    QIMsg FOD_Val = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase2Exp.qIMsgs, MsgType.MsgTyp_PTx_REQUEST, MsgDecodedEnum.MPP_TX_CURRENT_OPERATING_FREQ_LSB, 240);
                                    if (FOD_Val != null)
                                    {
                                        if (FOD_Val.iMsgElements.GetMsgElement(MsgDecodedEnum.FOD_TYPE).ParamValue == 1)
                                        {
                                            //PTx must respond to SRQ/freqsel
                                            QIMsg SRQ_Freqsel_Resp = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase2Exp.qIMsgs, FOD_Val, MsgDecodedEnum.CTL_CMD_REMOTE_PKT);

                                            // The response is looked up with GetQImessageResponse
                                            // for FOD_Val in the negotiation phase, keyed on
                                            // CTL_CMD_REMOTE_PKT. A null result gives an internal
                                            // error, not a fail.
                                            if (SRQ_Freqsel_Resp != null)
                                            {
                                                // Only MSGPWR_TX_ACK passes. Any other response type
                                                // goes to the internal-error branch further down,
                                                // and the SRQ/en and EPT/rep checks are skipped.
                                                if (SRQ_Freqsel_Resp.msgType == MsgType.MSGPWR_TX_ACK)
                                                {
                                                    Test_PTxResp.UpdateTestResult(TestResult.FAR_PASS);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_PTxResp, SRQ_Freqsel_Resp, "PTx sent " + SRQ_Freqsel_Resp.msgType + " at " + StaticHelpers.FormatTime(SRQ_Freqsel_Resp.dStartTime,Units.SECONDS) + ".");
                                                    testobj.AddTest(Test_PTxResp, true);

                                                    // Uses the same field as the SRQ/freqsel search, but
                                                    // with value 0 instead of 240, so it finds a
                                                    // different request in the same negotiation phase.
                                                    QIMsg SRQ_en1 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase2Exp.qIMsgs, MsgType.MsgTyp_PTx_REQUEST, MsgDecodedEnum.MPP_TX_CURRENT_OPERATING_FREQ_LSB, 0);
                                                    if (SRQ_en1 != null)
                                                    {
                                                        QIMsg SRQ_en1Resp = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase2Exp.qIMsgs, SRQ_en1, MsgDecodedEnum.CTL_CMD_REMOTE_PKT);
                                                        if (SRQ_en1Resp != null)
                                                        { 
                                                            // A response that is not an ACK gives
                                                            // FAR_INTERNAL_PROC_ERR.
                                                            // UpdateTestResultswithMapping then runs on both
                                                            // paths, so the response is always mapped into the
                                                            // report.
                                                            if (SRQ_en1Resp.msgType == MsgType.MSGPWR_TX_ACK)
                                                                Test_NegResp.UpdateTestResult(TestResult.FAR_PASS);
                                                            else
                                                                Test_NegResp.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_NegResp, SRQ_en1Resp, "PTx response for SRQ/en packet.");
                                                            testobj.AddTest(Test_NegResp, true);
                                                        }
                                                        else
                                                        {
                                                            Test_NegResp.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                                                            Test_NegResp.UpdateTestDesc("PTx did not respond to ACK for SRQ/en packet. Verify setup and rerun.");
                                                            // Whether or not SRQ/en got a response, the flow
                                                            // continues to the EPT/rep check below, as long as
                                                            // the SRQ/en packet itself was found.
                                                            testobj.AddTest(Test_NegResp, true);
                                                        }

                                                        //EPT/rep must be sent in 128kHz sequence
                                                        QIPhaseControl qIPhase3Exp = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.MsgTyp_PT_PACKET);
                                                        if (qIPhase3Exp != null)
                                                        {
                                                            //PTx must send EPT/rep in 128kHz sequence
                                                            QIMsg EPT_Rep = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase3Exp.qIMsgs, MsgType.MsgTyp_PT_PACKET, MsgDecodedEnum.MSG_SUB_CLASS, 12);
                                                            // EPT/rep is the message in the power transfer phase
                                                            // whose MSG_SUB_CLASS is 12. When it is missing, the
                                                            // result is FAR_FAIL and Test_FOP2 is never added.
                                                            if (EPT_Rep != null)
                                                            {
                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_EPT_Rep, EPT_Rep, "Tester sent " + EPT_Rep.msgType + " packet at " + StaticHelpers.FormatTime(EPT_Rep.dStartTime, Units.SECONDS) + ".");
                                                                Test_EPT_Rep.UpdateTestResult(TestResult.FAR_PASS);
                                                                testobj.AddTest(Test_EPT_Rep, true);


                                                                //operating freq changes to 360kHz
                                                                AssersionMsg Fop2 = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > EPT_Rep.iMsgInd && x.msgType == (MsgType.NFC_PERIOD) && !x.MsgDesc.Contains("Depth"));
                                                                
                                                                // Fop2 is the first non-"Depth" NFC_PERIOD assertion
                                                                // after EPT/rep's iMsgInd, found the same way as
                                                                // FOP1.
                                                                if (Fop2 != null)
                                                                {
                                                                    // Passes only if the unrounded value lies strictly
                                                                    // between 359.4 and 360.5 and differs from the
                                                                    // rounded FOP1. For example, 360.02 with FOP1 at
                                                                    // 128.0 passes, while 360.5 fails the upper bound.
                                                                    Test_FOP2.UpdateTestResult(Fop2.F_operatingFreq_kHz > 359.4 && Fop2.F_operatingFreq_kHz < 360.5 && d_FOP1 != Fop2.F_operatingFreq_kHz ? TestResult.FAR_PASS : TestResult.FAR_FAIL);
                                                                    // The format "###.##" shows at most two decimals.
                                                                    // For example, 360.016 prints as 360.02, while the
                                                                    // pass/fail test above uses the full value.
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_FOP2, Fop2, "Measured operating frequency is " + Fop2.F_operatingFreq_kHz.ToString("###.##") + "kHz at " + StaticHelpers.FormatTime(Fop2.dStartTime, Units.MILLI) + ", limit[359.4 - 360.5]kHz");
                                                                }
                                                                else
                                                                {
                                                                    Test_FOP2.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                                                                    Test_FOP2.UpdateTestDesc("FOP2 frequency data was not found. Verify setup and rerun.");
                                                                }
                                                                // Added both when Fop2 was found and when it was
                                                                // missing.
                                                                testobj.AddTest(Test_FOP2, true);

                                                            }
                                                            else
                                                            {
                                                                Test_EPT_Rep.UpdateTestResult(TestResult.FAR_FAIL);
                                                                Test_EPT_Rep.UpdateTestDesc("EPT/rep packet was not found.");
                                                                testobj.AddTest(Test_EPT_Rep, true);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // The description given when the power transfer
                                                            // phase is missing differs from the one given when
                                                            // EPT/rep is missing inside a found phase.
                                                            Test_EPT_Rep.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                                                            Test_EPT_Rep.UpdateTestDesc("Power transfer phase was not found. Verify setup and rerun.");
                                                            testobj.AddTest(Test_EPT_Rep, true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        Test_NegResp.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                                                        Test_NegResp.UpdateTestDesc("SRQ/en packet was not found. Verify setup and rerun.");
                                                        testobj.AddTest(Test_NegResp, true);
                                                    }
                                                }
                                                else
                                                {
                                                    // The response exists but is not MSGPWR_TX_ACK,
                                                    // which is treated as an internal error rather than
                                                    // FAR_FAIL.
                                                    Test_PTxResp.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                                                    Test_PTxResp.UpdateTestDesc("PTx did not respond to ACK for SRQ/freqsel packet. Verify setup and rerun.");
                                                    testobj.AddTest(Test_PTxResp, true);
                                                }
                                            }
                                            else
                                            {
                                                Test_PTxResp.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                                                Test_PTxResp.UpdateTestDesc("PTX did not respond to for SRQ/freqsel packet. Verify setup and rerun.");
                                                testobj.AddTest(Test_PTxResp, true);
                                            }
                                        }
                                        else
                                        {
                                            // The request was found but its FOD_TYPE is not 1, so
                                            // this counts as a device fail.
                                            Test_PTxResp.UpdateTestResult(TestResult.FAR_FAIL);
                                            Test_PTxResp.UpdateTestDesc("Preferred frequency was not set to 360kHz in SRQ/freqsel packet. Verify setup and rerun.");
                                            testobj.AddTest(Test_PTxResp, true);
                                        }
                                    }
                                    else
                                    {
                                        Test_PTxResp.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                                        Test_PTxResp.UpdateTestDesc("SRQ/freqsel packet is not found. Verify setup and rerun.");
                                        testobj.AddTest(Test_PTxResp, true);
                                    }
                                }
                                else
                                {
                                    Test_PTxResp.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                                    // Without a negotiation phase, only Test_PTxResp is added; the
                                    // SRQ/en, EPT/rep and FOP2 subtests are never created in the
                                    // report.
                                    Test_PTxResp.UpdateTestDesc("Negotiation phase was not found. Verify the setup & rerun.");
                                    testobj.AddTest(Test_PTxResp, true);

                                }
                            }
                            else
                            {
                                // A missing FOP1 gives FAR_FAIL, not an internal error, and none
                                // of the later subtests are added.
                                Test_FOP1.UpdateTestResult(TestResult.FAR_FAIL);
                                Test_FOP1.UpdateTestDesc("FOP frequency data was not found.");
                                testobj.AddTest(Test_FOP1, true);
                            }
                        }
                        else
                        {
                            // Test_ExtDevCon is updated here and is the one added, so the text set
                            // here reaches the report.
                            Test_ExtDevCon.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                            Test_ExtDevCon.UpdateTestDesc("XID packet was not found in identification and configuration phase. Verify setup and rerun.");
                            testobj.AddTest(Test_ExtDevCon, true);
                        }
                    }
                    else
                    {
                        // Reached when the phase exists but has no ID packet. It uses the same
                        // description as the missing-phase branch below, so both cases look the
                        // same in the report.
                        Test_DevCon.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                        Test_DevCon.UpdateTestDesc("Identification and configuration phase was not found. Verify setup and rerun.");
                        testobj.AddTest(Test_DevCon, true);
                    }
                }
                else
                {
                    Test_DevCon.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                    Test_DevCon.UpdateTestDesc("Identification and configuration phase was not found. Verify setup and rerun.");
                    testobj.AddTest(Test_DevCon, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception in the chain is logged with the TestId and ends validation.
                // Subtests already added to testobj stay, and the later ones are never added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return bResult;
        }
        #endregion
    }

    /// <summary>
    /// Checks that the BSUT reaches the negotiation phase, the tResponse to the GET extended-ID
    /// request, the SRQ/freqsel and SRQ/en acknowledgements, and a DIGITAL_PING phase after EPT/rep
    /// in the power transfer phase.
    /// </summary>
    public class TD_1_10_3_7_MPP_PTX_CPX_NEG_FSK_TRESPONSE_TC1 : iTestCase
    {
        #region Members

        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Constructor
        /// <summary>
        /// constructor
        /// </summary>
        public TD_1_10_3_7_MPP_PTX_CPX_NEG_FSK_TRESPONSE_TC1()
        {
            // Gets the same kind of communication object as the other class, through
            // GetTesterCommCfgObject. The helper list starts empty until ExecuteTestcase fills it.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Follows the same sequence as TD_1_10_3_8's ExecuteTestcase, differing only in the number
        /// passed to startTestCase_MPP.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bResult = false;

            // Start_Service and the matching Stop_Service both run even when the test is not
            // selected.
            ObjComm.Start_Service(testCase.TestId,null,false);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType eCoilID = CoilType.CoilA6_COMPLIANCE;

                // Passes 7 as the first argument, with the same MPP_TestCase_Phase value the other
                // class uses.
                ObjComm.startTestCase_MPP(7, eCoilID, MPP_TestCase_Phase.CPX_PTX_NEG_FSK_TRESPONSE_TC1, true, true, null);
                //exit on discconection
                ObjComm.Pol_UserInteractions(TestAction.ACTION_DETECT_REMOVAL, CoilType.HV_POWER_PAD, true, true, false);
                //exit after negotiation phase is entered
                ObjComm.Pol_UserInteractions(TestAction.ACTION_DETECT, eCoilID, true, true, false);

                // Waits for messages only after the removal and detection interactions have
                // returned, then reads the capture with Getupdatedmsgs.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                //add the results of the device to validate the test case
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, eCoilID));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return bResult;
        }

        public bool ValidateTest()
        {
            bool bResult = false;

            // Only the first helper is validated. An empty list, for example when the test was not
            // selected, records FAR_INTERNAL_PROC_ERR with a setup hint.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The result object's own current TestResult is passed back into UpdateTestResult
                // after ValidateSubtest has added its subtests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.", -1);
            }

            return bResult;
        }
        /// <summary>
        /// Validates the subtest object. This function is only for simple MPP packet flow validation. validating all the messages in the phase in this function.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            // Test_TBEnterNegoPhase is added only when no negotiation phase is found. When the
            // phase is found, the tResponse, SRQ/freqsel and EPT/rep subtests are added instead,
            // and SRQ/en only if SRQ/freqsel was acknowledged.
            bool bResult = false;
            try
            {
                QITestResult Test_TBEnterNegoPhase = new QITestResult("TD_1_10_3_7 : Verify BSUT enter negotiation phase", 1);
                QITestResult Test_tResp = new QITestResult("TD_1_10_3_7 : Verify tResponse for data request packet in 128kHz sequence", 2);
                QITestResult Test_SRQ_freqsel = new QITestResult("TD_1_10_3_7 : Verify SRQ/freq sel and its response", 6);
                QITestResult Test_SRQ_en = new QITestResult("TD_1_10_3_7 : Verify SRQ/en and its response", 6);
                QITestResult Test_EPT_Rep = new QITestResult("TD_1_10_3_7 : Verify EPT/rep", 7);

                // Only the phase type is passed, unlike the other lookups in this file, which also
                // pass an index and a packet type.
                QIPhaseControl qIPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase);
                if (qIPhase != null)
                {
                    // Takes the last GET_ID request whose REQUESTED_PACKET_TYPE is 0. When it is
                    // found, Verify_tResponse fills Test_tResp from the messages of the
                    // negotiation phase.
                    QIMsg get_ExtId = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase.qIMsgs, MsgType.MsgTyp_GET_ID_PACKET, MsgDecodedEnum.REQUESTED_PACKET_TYPE, 0);

                    //PTx transmits data packet with additional power capability and currnet power values
                    if (get_ExtId != null)
                        ObjComm.obj_MPPhelper.Verify_tResponse(qIPhase.qIMsgs, Test_tResp, get_ExtId, MsgDecodedEnum.REQUESTED_PACKET_TYPE);
                    else
                    {
                        Test_tResp.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                        Test_tResp.UpdateTestDesc("GET request PTx extended identification packet was not found. Verify setup and rerun.");
                    }
                    // Test_tResp is added on both paths, so a missing GET request still appears in
                    // the report.
                    testobj.AddTest(Test_tResp, true);

                    //PTx must respond to SRQ/freqsel
                    QIMsg SRQ_freqsel = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase.qIMsgs, MsgType.MsgTyp_PTx_REQUEST, MsgDecodedEnum.FOD_TYPE, 1);
                    if (SRQ_freqsel != null)
                    {
                        // The response is found the same way as in the other class, keyed on
                        // CTL_CMD_REMOTE_PKT among the negotiation phase messages.
                        QIMsg SRQ_response = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase.qIMsgs, SRQ_freqsel, MsgDecodedEnum.CTL_CMD_REMOTE_PKT);
                        //PTx responded to SRQ/freqsel in 128kHz sequence
                        if (SRQ_response != null)
                        {
                            if (SRQ_response.msgType == MsgType.MSGPWR_TX_ACK)
                            {
                                Test_SRQ_freqsel.UpdateTestResult(TestResult.FAR_PASS);
                                // Mapped with an empty description, so the report carries only the
                                // linked message.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_SRQ_freqsel, SRQ_response, "");
                                testobj.AddTest(Test_SRQ_freqsel, true);

                                // Searched only after SRQ/freqsel was acknowledged. On any other
                                // path Test_SRQ_en is never added.
                                QIMsg SRQ_en = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase.qIMsgs, MsgType.MsgTyp_PTx_REQUEST, MsgDecodedEnum.MPP_TX_CURRENT_OPERATING_FREQ_LSB, 0);
                                if (SRQ_en != null)
                                {
                                    //PTx must be respond with ACK
                                    QIMsg SRQ_en_response = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase.qIMsgs, SRQ_en, MsgDecodedEnum.CTL_CMD_REMOTE_PKT);

                                    // A found response that is not an ACK gives
                                    // FAR_INTERNAL_PROC_ERR. It is still mapped below, so the
                                    // response that arrived is linked in the report.
                                    if (SRQ_en_response != null)
                                    {
                                        if (SRQ_en_response.msgType == MsgType.MSGPWR_TX_ACK)
                                            Test_SRQ_en.UpdateTestResult(TestResult.FAR_PASS);
                                        else
                                        {
                                            Test_SRQ_en.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                                            Test_SRQ_en.UpdateTestDesc("SRQ/en response ACK was not found. Verify setup and rerun.");
                                        }
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_SRQ_en, SRQ_en_response, "");
                                    }
                                    else
                                    {
                                        Test_SRQ_en.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                                        Test_SRQ_en.UpdateTestDesc("SRQ/freqsel response was not found. Verify setup and rerun.");
                                    }
                                }
                                else
                                {
                                    Test_SRQ_en.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                                    Test_SRQ_en.UpdateTestDesc("SRQ/en packet was not found. Verify setup and rerun.");
                                }
                                // Added on every path inside the acknowledged branch: pass,
                                // non-ACK response, missing response or missing packet.
                                testobj.AddTest(Test_SRQ_en, true);
                            }
                            else
                            {
                                Test_SRQ_freqsel.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                                Test_SRQ_freqsel.UpdateTestDesc("SRQ/freqsel response ACK not found. Verify setup and rerun.");
                                testobj.AddTest(Test_SRQ_freqsel, true);
                            }
                        }
                        else
                        {
                            Test_SRQ_freqsel.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                            Test_SRQ_freqsel.UpdateTestDesc("SRQ/freqsel response was not found. Verify setup and rerun.");
                            testobj.AddTest(Test_SRQ_freqsel, true);
                        }
                    }
                    else
                    {
                        Test_SRQ_freqsel.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                        Test_SRQ_freqsel.UpdateTestDesc("SRQ/freqsel packet was not found. Verify setup and rerun.");
                        testobj.AddTest(Test_SRQ_freqsel, true);
                    }


                    //EPT/rep must be sent in 128kHz sequence
                    QIPhaseControl qIPhase3Exp = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, qIPhase.index, 0, MsgType.MsgTyp_PT_PACKET);
                    // The power transfer phase lookup passes the negotiation phase's index. It
                    // runs whatever the outcome of the SRQ checks, because it sits only inside the
                    // found-negotiation branch.
                    if (qIPhase3Exp != null)
                    {
                        QIMsg EPT_rep = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase3Exp.qIMsgs, MsgType.MsgTyp_PT_PACKET, MsgDecodedEnum.MSG_SUB_CLASS, 12);
                        // The last power transfer packet whose MSG_SUB_CLASS is 12 is taken as
                        // EPT/rep.
                        if (EPT_rep != null)
                        {
                            //With EPT/rep - the PTX transmitted with 360kHz in following msg flow packets.
                            QIPhaseControl qIPhase4Exp = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, qIPhase3Exp.index, 0, MsgType.DIGITAL_PING);
                            // A DIGITAL_PING phase found after the power transfer phase's index is
                            // enough to pass. No frequency value is measured here.
                            if (qIPhase4Exp != null)
                            {
                                Test_EPT_Rep.UpdateTestResult(TestResult.FAR_PASS);
                                // First() needs qIPhase4Exp.qIMsgs to be non-empty. An empty list
                                // throws InvalidOperationException, and the catch below logs it,
                                // leaving Test_EPT_Rep unadded.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test_EPT_Rep, qIPhase4Exp.qIMsgs.First(), "After EPT/rep PTx re-pinged to 360kHz"); ;
                            }
                            else
                            {
                                Test_EPT_Rep.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                                Test_EPT_Rep.UpdateTestDesc("After EPT/rep PTx reping to 360kHz was not found. Verify setup and rerun.");
                            }
                        }
                        else
                        {
                            Test_EPT_Rep.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                            Test_EPT_Rep.UpdateTestDesc("EPT/rep packet was not found. Verify setup and rerun.");
                        }
                    }
                    else
                    {
                        Test_EPT_Rep.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                        Test_EPT_Rep.UpdateTestDesc("Power transfer phase at 128kHz operating frequency was not found. Verify setup and rerun");
                    }
                    // Reached by every branch inside the found-negotiation path, so Test_EPT_Rep
                    // is always added there unless an exception occurs first.
                    testobj.AddTest(Test_EPT_Rep, true);
                }
                else
                {
                    // When no negotiation phase is found, no other subtest is added, only this
                    // one.
                    Test_TBEnterNegoPhase.UpdateTestResult(TestResult.FAR_INTERNAL_PROC_ERR);
                    Test_TBEnterNegoPhase.UpdateTestDesc("BSUT failed to enter negotiation phase. Verify setup and rerun.");
                    testobj.AddTest(Test_TBEnterNegoPhase, true);
                }


            }
            catch (Exception ex)
            {
                // Logs the exception with the TestId. Subtests added before the exception stay in
                // testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return bResult;
        }
        #endregion
    }

}
