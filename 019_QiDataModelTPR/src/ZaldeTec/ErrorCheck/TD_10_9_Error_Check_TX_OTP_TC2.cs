/*
 * Runs one tester-driven error-check case and then grades the captured Qi traffic into a set of
 * sub-results. ExecuteTestcase configures the tester with a coil type, a section ID and a
 * proprietary-message exclusion list, and drives a start/stop interaction. It then waits for valid
 * messages and stores the captured messages as a QIvalidationhelper entry. ValidateTest passes the
 * first stored entry to ValidateTest1, which checks a fixed sequence: output voltage, 250 mA and
 * 500 mA load steps, control error counts, the proprietary TX, ID and SET request/response pairs,
 * authentication, End Power Transfer, error-mode pings and the error-mode duration. Most checks
 * are nested inside the success of earlier ones, so a missing message ends that branch and later
 * sub-results are never added. testCase must be set before either public method runs, and
 * ExecuteTestcase must run before ValidateTest.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Linq;
using LordeLix;
using PacketModuleLib;

namespace QiDataModelTPR.ZaldeTec.ErrorCheck
{
    /// <summary>
    /// The two phases share state through the qIvalidationhelpers list, ObjComm and testCase;
    /// nothing else is carried from capture to validation.
    /// </summary>
    public class TD_10_9_Error_Check_TX_OTP_TC2 : iTestCase
    {
        /// <summary>
        /// Tester communication object used to start and stop the service, drive the tester,
        /// collect messages, and reach the objhelper validation routines and the stream service's
        /// authentication list.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Holds the test ID and the result object; ExecuteTestcase and ValidateTest both
        /// dereference it without a null check, so it must be assigned first.
        /// </summary>
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        /// <summary>
        /// Capture results; one entry is appended for each selected run of ExecuteTestcase, and
        /// ValidateTest reads only index 0, so entries from repeated runs are never validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Returns the same object as m_ObjComm; ValidateTest1 reaches it through both names, so
        /// replacing it through this setter also changes what the authentication lookup reads.
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Starts with an empty helper list, so ValidateTest reports NOT_RUN until a selected
        /// ExecuteTestcase has added an entry.
        /// </summary>
        public TD_10_9_Error_Check_TX_OTP_TC2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Start_Service and Stop_Service always bracket the run, but the tester steps and the
        /// capture happen only when the result object is marked selected; an unselected case leaves
        /// the helper list empty.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // The service is keyed by the test ID string, and the trailing arguments, including
            // 223, are passed through as given.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Two byte values are collected here and passed as the last argument of
                // startTestCaseZaldeTec, the exclusion list for proprietary messages.
                List<byte> proprietaryMessageExclutionList = new List<byte>();
                proprietaryMessageExclutionList.Add(2);
                proprietaryMessageExclutionList.Add(3);
                // Configures the tester for this case with the WPC_MP_15W coil type and the
                // power-error TC2 section; the leading 3 and the three flags are passed through
                // unchanged.
                ObjComm.startTestCaseZaldeTec(3, CoilType.WPC_MP_15W, SectionID_PPDE_2_0.BSUT_ERRORCHECK_POWERERROR_TC2, true, true, true, proprietaryMessageExclutionList);
                // Start is issued with ASS_Below_BPP and Stop with WPC_MP_15W, with a WaitFor(500)
                // between them, so the two coil types frame the interaction in that order.
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.ASS_Below_BPP);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.WPC_MP_15W);
                // Blocks on the message wait. The second limit is 60 * 20 = 1200, iFWmsupdateCount
                // is passed as read at this moment, and AddStatusMsgs supplies the texts for the
                // two expected packet kinds.
                ObjComm.waitforvalidMsgs(60, 60 * 20, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                
                // Snapshots the updated messages into a new helper entry. The subtest enum is left
                // at its default value, and the coil type matches the one configured above.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.WPC_MP_15W));
            }
            // Stop_Service runs for selected and unselected cases alike, pairing with the
            // Start_Service call above.
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return retVal;
        }
        /// <summary>
        /// Grades the first capture entry: ValidateTest1 adds its sub-results to the test's result
        /// object, and that object's own TestResult is then passed back into UpdateTestResult to
        /// apply it.
        /// </summary>
        public bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateTest1(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty list arises when the case was not selected or ExecuteTestcase was never
                // called; the whole case then becomes NOT_RUN with a setup hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_RUN);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }
        /// <summary>
        /// Builds the sub-results from one capture. Each QITestResult is added to qITest only when
        /// the path that reaches it runs, so which items appear depends on how far the capture
        /// gets. Any exception ends the walk in the catch below, and the items added up to that
        /// point are kept.
        /// </summary>
        public bool ValidateTest1(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
             
                // All sub-results are created up front with a description and a numeric second
                // argument; creating one does not record it.
                QITestResult PPSETVR = new QITestResult("TD_10_9 : Regulate to 5.5V", 1);
                QITestResult load250mA = new QITestResult("TD_10_9 : Switch load current to 250mA", 18);
                QITestResult sent10CtrlErrorPpSET = new QITestResult("TD_10_9 : Verify 10 consequent control error packets between Load", 19);
                QITestResult load500mA = new QITestResult("TD_10_9 : Switch load current to 500mA", 2);
                QITestResult sent10CtrlError = new QITestResult("TD_10_9 : Verify 10 consequent control error packets", 3);
                QITestResult req280C = new QITestResult("TD_10_9 : Verify Request_PP_TX(0x28 0x0C 0x00)", 4);
                QITestResult ppTX = new QITestResult("TD_10_9 : Verify PP_TX(0x02 0x01)", 5);
                QITestResult sent10CtrlErrorpp = new QITestResult("TD_10_9 : Verify 10 consequent control error packets", 6);
                QITestResult ppReq280D = new QITestResult("TD_10_9 : Verify Request_PP_ID(0x28 0x01 0x00)", 7);
                QITestResult ppID = new QITestResult("TD_10_9 : Verify PP_ID(0x01 0xB0)", 8);
                QITestResult ppauth = new QITestResult("TD_10_9 : Verify Authentication", 15);   
                QITestResult chipSignature = new QITestResult("TD_10_9 : Verify Chip Signature", 17);
                QITestResult ppReq280F = new QITestResult("TD_10_9 : Verify Request_PP_SET(0x28 0x06 0x69)", 9);
                QITestResult ppSET = new QITestResult("TD_10_9 : Verify PP_SET(0x0A 0x96)", 10);
                QITestResult EPT = new QITestResult("TD_10_9 : Verify EPT/OT(0x02 0x03)", 11);
                QITestResult error = new QITestResult("TD_10_9 : Verify BSUT enters error mode with in 1 second", 12);
                QITestResult errorTime = new QITestResult("TD_10_9 : Verify BSUT enters power transfer phase after 15mins", 13);
                QITestResult errorDurationPing = new QITestResult("TD_10_9 : Verify Error mode Ping Duration", 14);
                QITestResult errorPingInterval = new QITestResult("TD_10_9 : Verify Error mode Ping Interval", 16);

                // Chooses the power transfer phase that contains a QUAVILOR proprietary SET
                // message. Searches up to the EPT use this phase's messages, the detach, ping and
                // recovery searches after the EPT use the whole capture, and load steps and the
                // auth response come from the firmware assertion list.
                QIPhaseControl ppPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PowerTranfer, MsgType.Proprietary, (int)PacketModuleLib.ExtendedIdEnum.SET, MsgDecodedEnum.QUAVILOR, false);                
                if (ppPhase != null)
                {
                    // Writes the regulation check against 5.5, with the 5 and true arguments as
                    // given, into PPSETVR. Only a PASS lets the sequence continue; otherwise
                    // PPSETVR is the only sub-result recorded.
                    ObjComm.objhelper.validateVR(PPSETVR, ppPhase.qIMsgs, 5.5, 5, true);
                    qITest.AddTest(PPSETVR, true);
                    if (PPSETVR.TestResult == TestResult.PASS)
                    {
                        // Needs a firmware assertion of exactly 250 mA in WriteRead mode; its
                        // start time opens the first control-error window.
                        AssersionMsg asr250mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 250, EloadMode.WriteRead);
                        if (asr250mA != null)
                        {
                            load250mA.UpdateTestResult(TestResult.PASS);
                            load250mA.UpdateTestDesc("Tester applied 250mA load current at " + StaticHelpers.FormatTime(asr250mA.dStartTime, Units.MILLI), -1);  
                            ModuleHelperTPR.Map_TestResult_Index_Timing(load250mA, asr250mA.GlobalPktIndex, asr250mA.dStartTime, asr250mA.dStopTime);
                            qITest.AddTest(load250mA, true);
                            // 500 mA is searched for as an exact match first and then within 490
                            // to 510, so a 503 mA step still counts, while the 250 mA step must
                            // match exactly.
                            AssersionMsg asr500mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 500, EloadMode.WriteRead);
                            if (asr500mA == null)
                                asr500mA = ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 490, 510, EloadMode.WriteRead);
                            if (asr500mA != null)
                            {
                                load500mA.UpdateTestResult(TestResult.PASS);
                                load500mA.UpdateTestDesc("Tester applied 500mA load current at " + StaticHelpers.FormatTime(asr500mA.dStartTime, Units.MILLI),-1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(load500mA, asr500mA.GlobalPktIndex, asr500mA.dStartTime, asr500mA.dStopTime);
                                qITest.AddTest(load500mA, true);
                                // Counts control error packets whose start time falls in the
                                // closed interval from the 250 mA start to the 500 mA start. This
                                // is a count of at least 10, not a check that the packets are back
                                // to back. Example: 250 mA at 10.0 s, 500 mA at 12.0 s and 12
                                // control errors starting between them gives PASS, mapped from the
                                // first to the last of the 12 in list order.
                                List<QIMsg> controlErrors = ppPhase.qIMsgs.FindAll(x => x.dStartTime >= asr250mA.dStartTime && x.dStartTime <= asr500mA.dStartTime && x.msgType == MsgType.Control_Error);
                                if (controlErrors.Count >= 10)
                                {
                                    sent10CtrlErrorPpSET.UpdateTestResult(TestResult.PASS);
                                    sent10CtrlErrorPpSET.UpdateTestDesc("Tester sent 10 consequent control error packets between 250mA and 500mA"); 
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(sent10CtrlErrorPpSET, controlErrors.First().GlobalPktIndex, controlErrors.First().dStartTime, controlErrors.Last().dStopTime);
                                    qITest.AddTest(sent10CtrlErrorPpSET, true);
                                }
                                else
                                {
                                    // Too few packets is recorded as NOT_RUN rather than FAIL, and
                                    // the sequence continues either way.
                                    sent10CtrlErrorPpSET.UpdateTestResult(TestResult.NOT_RUN);
                                    sent10CtrlErrorPpSET.UpdateTestDesc("Tester failed to send 10 consequent control error packets between 250mA and 500mA"); 
                                    qITest.AddTest(sent10CtrlErrorPpSET, true);
                                }
                                QIMsg ppReq280C = null;
                               
                                //validate CEP
                                QIMsg ppReqPropMsg280C = ObjComm.objhelper.GetExpectedQIMessage(ppPhase.qIMsgs, MsgType.Proprietary, MsgDecodedEnum.QUAVILOR, (int)ExtendedIdEnum.TX_PWR);
                                if (ppReqPropMsg280C != null)
                                {
                                    // The second window runs from the 500 mA start to the request
                                    // start. The request itself is marked PASS whatever this count
                                    // is.
                                    List<QIMsg> deviceErrors = ppPhase.qIMsgs.FindAll(x => x.dStartTime >= asr500mA.dStartTime && x.dStartTime <= ppReqPropMsg280C.dStartTime && x.msgType == MsgType.Control_Error);
                                    if (deviceErrors.Count >= 10)
                                    {
                                        sent10CtrlError.UpdateTestResult(TestResult.PASS);
                                        sent10CtrlError.UpdateTestDesc("Tester sent 10 consequent control error packets before sending Prop_28 0C");
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(sent10CtrlError, deviceErrors.First().GlobalPktIndex, deviceErrors.First().dStartTime, deviceErrors.Last().dStopTime);
                                        qITest.AddTest(sent10CtrlError, true);
                                    }
                                    else
                                    {
                                        sent10CtrlError.UpdateTestResult(TestResult.NOT_RUN);
                                        sent10CtrlError.UpdateTestDesc("Tester failed to send 10 consequent control error packets before sending Prop_28 0C");
                                        qITest.AddTest(sent10CtrlError, true);
                                    }
                                    req280C.UpdateTestResult(TestResult.PASS);
                                    req280C.UpdateTestDesc("Tester sent Request_PP_TX at " + StaticHelpers.FormatTime(ppReqPropMsg280C.dStartTime, Units.MILLI));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(req280C, ppReqPropMsg280C.GlobalPktIndex, ppReqPropMsg280C.dStartTime, ppReqPropMsg280C.dStopTime);
                                    qITest.AddTest(req280C, true);
                                    // Pairs the request with its response message;
                                    // Verify_PPDE_2_0_Response then fills ppTX with the outcome of
                                    // checking that response as PP_TX.
                                    ppReq280C = ObjComm.objhelper.GetQImessageResponse_PPDE(ppPhase.qIMsgs, MsgType.Proprietary, ppReqPropMsg280C);
                                    if (ppReq280C != null)
                                    {                                        
                                        ObjComm.objhelper.Verify_PPDE_2_0_Response(ppReq280C, MsgType.PP_TX, ppTX);
                                        qITest.AddTest(ppTX, true);
                                    }
                                    else
                                    {
                                        ppTX.UpdateTestDesc("Response message for Request_PP_TX was not found.");
                                        ppTX.UpdateTestResult(TestResult.NOT_RUN);
                                        qITest.AddTest(ppTX, true);
                                    }
                                }
                                else
                                {
                                    // Without the TX request, neither its control-error count nor
                                    // ppTX is added, but the ID request is still searched for
                                    // below.
                                    req280C.UpdateTestResult(TestResult.NOT_RUN);
                                    req280C.UpdateTestDesc("Tester failed to send Request_PP_TX packet, verify the setup and rerun.");
                                    qITest.AddTest(req280C, true);
                                }

                                QIMsg ppResp280D = null;

                                //validate CEP
                                QIMsg ppReqPropMsg280D = ObjComm.objhelper.GetExpectedQIMessage(ppPhase.qIMsgs, MsgType.Proprietary, MsgDecodedEnum.QUAVILOR, (int)ExtendedIdEnum.ID);
                                if (ppReqPropMsg280D != null)
                                {
                                    // The third window runs from the TX request to the ID request.
                                    // If the TX request was not found, the list is empty, so the
                                    // count is 0 and the item is NOT_RUN; this avoids reading the
                                    // start time of a null message inside the lambda.
                                    List<QIMsg> deviceErrors = ppReqPropMsg280C == null ? new List<QIMsg>() : ppPhase.qIMsgs.FindAll(x => x.dStartTime >= ppReqPropMsg280C.dStartTime && x.dStartTime <= ppReqPropMsg280D.dStartTime && x.msgType == MsgType.Control_Error);
                                    if (deviceErrors.Count >= 10)
                                    {
                                        sent10CtrlErrorpp.UpdateTestResult(TestResult.PASS);
                                        sent10CtrlErrorpp.UpdateTestDesc("Tester sent 10 consequent control error packets inbetween Proprietary packets");
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(sent10CtrlErrorpp, deviceErrors.First().GlobalPktIndex, deviceErrors.First().dStartTime, deviceErrors.Last().dStopTime);
                                        qITest.AddTest(sent10CtrlErrorpp, true);
                                    }
                                    else
                                    {
                                        sent10CtrlErrorpp.UpdateTestResult(TestResult.NOT_RUN);
                                        sent10CtrlErrorpp.UpdateTestDesc("Tester failed to send 10 consequent control error packets inbetween Proprietary packets");
                                        qITest.AddTest(sent10CtrlErrorpp, true);
                                    }
                                    ppReq280D.UpdateTestResult(TestResult.PASS);
                                    ppReq280D.UpdateTestDesc("Tester sent Request_PP_ID at " + StaticHelpers.FormatTime(ppReqPropMsg280D.dStartTime, Units.MILLI));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(ppReq280D, ppReqPropMsg280D.GlobalPktIndex, ppReqPropMsg280D.dStartTime, ppReqPropMsg280D.dStopTime);
                                    qITest.AddTest(ppReq280D, true);

                                    // Same request/response pairing as for PP_TX, here checked as
                                    // PP_ID.
                                    ppResp280D = ObjComm.objhelper.GetQImessageResponse_PPDE(ppPhase.qIMsgs, MsgType.Proprietary, ppReqPropMsg280D);
                                    if (ppResp280D != null)
                                    {
                                        ObjComm.objhelper.Verify_PPDE_2_0_Response(ppResp280D, MsgType.PP_ID, ppID);
                                        qITest.AddTest(ppID, true);
                                    }
                                    else
                                    {
                                        ppID.UpdateTestDesc("Response message PP_ID was not found");
                                        ppID.UpdateTestResult(TestResult.NOT_RUN);
                                        qITest.AddTest(ppID, true);
                                    }
                                 // validate Authentication
                                    AuthMsg signature = m_ObjComm.objhelper.ValidateAuthExpectedMsgs(new QITestResult(), m_ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CertificateChain, 0);
                                    if (signature != null)
                                    {
                                        CertificateEngine certificate = new CertificateEngine();

                                        if (signature.msgElements.Count > 0)
                                        {
                                            // The chip signature is verified from three payloads
                                            // of that message: the certificate hash, the chip
                                            // signature string and the extended ID. An empty
                                            // element list counts as an invalid signature (FAIL),
                                            // while a missing message is NOT_RUN.
                                            if (certificate.VerifyQuavilorChipSignature(signature.msgElements.GetMsgElement(MsgDecodedEnum.CertificateHash).PayloadBytes, signature.msgElements.GetMsgElement(MsgDecodedEnum.ChipSignString).PayloadBytes, signature.msgElements.GetMsgElement(MsgDecodedEnum.Qi_Extended_Id).PayloadBytes))
                                            {
                                                chipSignature.UpdateTestResult(TestResult.PASS);
                                                // The timing mapped for the chip signature is that
                                                // of the first raw message inside the authentication
                                                // message.
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(chipSignature, signature.QiMsgs.First().GlobalPktIndex, signature.QiMsgs.First().dStartTime, signature.QiMsgs.First().dStopTime);
                                                chipSignature.UpdateTestDesc("Chip Signature found in the Authentication sequence was Valid");
                                                qITest.AddTest(chipSignature, true);                                               
                                            }
                                            else
                                            {
                                                chipSignature.UpdateTestResult(TestResult.FAIL);
                                                chipSignature.UpdateTestDesc("Chip Signature contained in the Authentication sequence was Not Valid.");
                                                qITest.AddTest(chipSignature, true);
                                            }
                                        }
                                        else
                                        {
                                            chipSignature.UpdateTestResult(TestResult.FAIL);
                                            chipSignature.UpdateTestDesc("Chip Signature contained in the Authentication sequence was Not Valid.");
                                            qITest.AddTest(chipSignature, true);
                                        }
                                    }
                                    else 
                                    {
                                        chipSignature.UpdateTestResult(TestResult.NOT_RUN);
                                        chipSignature.UpdateTestDesc("Key Response is not found in protocol, Verify setup and rerun.");
                                        qITest.AddTest(chipSignature, true);
                                    }
                                   // The authentication outcome comes from the firmware
                                   // assertions. The first AuthResponse assertion decides, and it
                                   // passes only when its status is AuthSuccess; no AuthResponse
                                   // at all gives NOT_RUN.
                                   AssersionMsg ppsignature= qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == Auth_Pkt_Type.AuthResponse);                                      
                                        if (ppsignature!=null)
                                        {
                                            if (ppsignature.AuthPktType == Auth_Pkt_Type.AuthResponse && ppsignature.AuthStat == Auth_Status.AuthSuccess)
                                            {
                                                ppauth.UpdateTestResult(TestResult.PASS);
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(ppauth, ppsignature.GlobalPktIndex, ppsignature.dStartTime, ppsignature.dStopTime);
                                                ppauth.UpdateTestDesc("Signature found in the Authentication sequence was Valid");
                                                qITest.AddTest(ppauth, true);
                                            }
                                            else
                                            {
                                                ppauth.UpdateTestResult(TestResult.FAIL);
                                                ppauth.UpdateTestDesc("Signature contained in the Authentication sequence was Not Valid.");
                                                qITest.AddTest(ppauth, true);
                                            }
                                        }
                                        else
                                        {
                                            ppauth.UpdateTestResult(TestResult.NOT_RUN);
                                            ppauth.UpdateTestDesc("Authentication Signature was not found, Verify the setup and rerun");
                                            qITest.AddTest(ppauth, true);
                                        }
                                       
                                        // validate PPSET
                                    QIMsg ppsetreq = null;
                                    // The SET request is looked up again in the phase chosen for
                                    // containing one, to get its message and time; unlike the
                                    // other request times, this one is formatted in seconds.
                                    QIMsg ppReqPropMsg280F = ObjComm.objhelper.GetExpectedQIMessage(ppPhase.qIMsgs, MsgType.Proprietary, MsgDecodedEnum.QUAVILOR, (int)ExtendedIdEnum.SET);
                                    if (ppReqPropMsg280F != null)
                                    {
                                        ppReq280F.UpdateTestResult(TestResult.PASS);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(ppReq280F, ppReqPropMsg280F.GlobalPktIndex, ppReqPropMsg280F.dStartTime, ppReqPropMsg280F.dStopTime);
                                        ppReq280F.UpdateTestDesc("Tester sent Request_PP_SET message at " + StaticHelpers.FormatTime(ppReqPropMsg280F.dStartTime, Units.SECONDS));
                                        qITest.AddTest(ppReq280F, true);

                                        // Same pairing as for the TX and ID requests, here checked
                                        // as PP_SET.
                                        ppsetreq = ObjComm.objhelper.GetQImessageResponse_PPDE(ppPhase.qIMsgs, MsgType.Proprietary, ppReqPropMsg280F);
                                        if (ppsetreq != null)
                                        {
                                            ObjComm.objhelper.Verify_PPDE_2_0_Response(ppsetreq, MsgType.PP_SET, ppSET);
                                            qITest.AddTest(ppSET, true);
                                        }
                                        else
                                        {
                                            ppSET.UpdateTestDesc("Response message PP_SET was not found.");
                                            ppSET.UpdateTestResult(TestResult.NOT_RUN);
                                            qITest.AddTest(ppSET, true);
                                        }
                                        // End Power Transfer with code 3 is looked for only after
                                        // a SET request was found; the code value is part of the
                                        // search, so finding the packet is the EPT PASS.
                                        QIMsg msgEndPow = ObjComm.objhelper.GetExpectedQIMessage(ppPhase.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.End_Power_Transfer_Code, 3);
                                        if (msgEndPow != null)
                                        {
                                            EPT.UpdateTestDesc("DUT initiated End Power Transfer packet at " + StaticHelpers.FormatTime(msgEndPow.dStartTime, Units.MILLI));
                                            EPT.UpdateTestResult(TestResult.PASS);
                                            qITest.AddTest(EPT, true);
                                            // From here on, the whole capture is searched by
                                            // message index. The first Detach after the EPT marks
                                            // entry into error mode; without it, the error item
                                            // FAILs and none of the ping or 15-minute checks are
                                            // added.
                                            QIMsg epttor = qIvalidationhelper.qIMsgs.Find(x => x.iMsgInd > msgEndPow.iMsgInd && x.msgType == MsgType.Detach);
                                            if (epttor != null)
                                            {
                                                double time280E_Pingduration = epttor.dStartTime - msgEndPow.dStopTime;
                                                // Collects attach/detach messages starting from that
                                                // detach's global packet index. An empty result
                                                // FAILs the error item, but the recovery check below
                                                // still runs because it depends only on the detach.
                                                List<QIMsg> pingmsgs = ObjComm.objhelper.GetAttachDetach(qIvalidationhelper.qIMsgs, epttor.GlobalPktIndex);
                                                if (pingmsgs.Count > 0)
                                                {
                                                    // The ping duration needs both an Attach and a
                                                    // Detach from this set; if either is missing, the
                                                    // duration is NOT_RUN.
                                                    QIMsg Attach = ObjComm.objhelper.GetQImessage(pingmsgs, true, MsgType.Attach, MsgCategory.Attach, 0, 0);                                                   
                                                    if (Attach != null)
                                                    {
                                                       QIMsg Detach = ObjComm.objhelper.GetQImessage(pingmsgs, true, MsgType.Detach, MsgCategory.Detach, 0, 0);                                                        
                                                        if (Detach != null)
                                                        {
                                                            // The 0.1 limit matches the [<100ms] text in the
                                                            // description, so these values are in seconds. For
                                                            // example, 0.085 passes and 0.12 fails.
                                                            double minAttachtime = ObjComm.objhelper.Get50perStabletime(Attach, Detach, false);//50% time of attach time
                                                            if (minAttachtime < 0.1)
                                                                errorDurationPing.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                errorDurationPing.UpdateTestResult(TestResult.FAIL);
                                                            errorDurationPing.UpdateTestDesc("Error mode Ping Duration is " + StaticHelpers.FormatTime(minAttachtime, Units.MILLI) + ", Measured at: " + StaticHelpers.FormatTime(Attach.dStartTime, Units.MILLI) + ", Limit [<100ms]", -1);
                                                            qITest.AddTest(errorDurationPing, true);

                                                        }
                                                        else
                                                        {
                                                            errorDurationPing.UpdateTestResult(TestResult.NOT_RUN);
                                                            errorDurationPing.UpdateTestDesc("BSUT could not initiate Digital Ping, verify capture and re-run if required.", -1);
                                                            qITest.AddTest(errorDurationPing, true);
                                                        }                                                      

                                                    }
                                                    else
                                                    {
                                                        errorDurationPing.UpdateTestResult(TestResult.NOT_RUN);
                                                        errorDurationPing.UpdateTestDesc("BSUT could not initiate Digital Ping, verify capture and re-run if required.", -1);
                                                        qITest.AddTest(errorDurationPing, true);
                                                    }

                                                    // The ping interval is measured from the start of
                                                    // the last message of the first ping set to the
                                                    // start of the first message of the set collected
                                                    // from there, and it runs whether or not the
                                                    // duration check passed. Example: 200.000 s and
                                                    // 200.350 s gives 0.35 s, above 0.2, so PASS; 0.15 s
                                                    // would FAIL.
                                                    List<QIMsg> pingmsgsfrompinginterval = ObjComm.objhelper.GetAttachDetach(qIvalidationhelper.qIMsgs, pingmsgs.Last().GlobalPktIndex);
                                                    // More than one message is required in the second
                                                    // set; otherwise the interval is NOT_RUN.
                                                    if (pingmsgsfrompinginterval.Count > 1)
                                                    {
                                                        double minAttachintervaltime = pingmsgsfrompinginterval.First().dStartTime - pingmsgs.Last().dStartTime;
                                                        if (minAttachintervaltime > 0.2)
                                                            errorPingInterval.UpdateTestResult(TestResult.PASS);
                                                        else
                                                            errorPingInterval.UpdateTestResult(TestResult.FAIL);
                                                        errorPingInterval.UpdateTestDesc("Measured Ping interval is " + StaticHelpers.FormatTime(minAttachintervaltime, Units.MILLI), -1);
                                                        qITest.AddTest(errorPingInterval, true);
                                                    }
                                                    else
                                                    {
                                                        errorPingInterval.UpdateTestResult(TestResult.NOT_RUN);
                                                        errorPingInterval.UpdateTestDesc("BSUT could not initiate atleast two digital pings, Verify the setup and rerun.", -1);
                                                        qITest.AddTest(errorPingInterval, true);
                                                    }
                                                }
                                                else
                                                {
                                                    error.UpdateTestResult(TestResult.FAIL);
                                                    error.UpdateTestDesc("Error mode ping is not found after EPT/ot packet");
                                                    qITest.AddTest(error, true);
                                                }

                                                // Recovery is the control error packet that
                                                // GetQImessage returns from the whole capture, with
                                                // the EPT's message index as its last argument. Its
                                                // start must be at least 900 s (15 minutes) after
                                                // the EPT ends. Example: EPT ending at 120 s and a
                                                // control error at 1030 s gives 910 s, PASS; a
                                                // control error at 900 s gives 780 s, FAIL.
                                                QIMsg tor = ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true, MsgType.Control_Error, MsgCategory.ControlError, 0, msgEndPow.iMsgInd);                                               
                                                if (tor != null)
                                                {
                                                    double time_totalPower0 = tor.dStartTime - msgEndPow.dStopTime;
                                                    if (time_totalPower0 >= 900)
                                                    {
                                                        errorTime.UpdateTestResult(TestResult.PASS);
                                                        errorTime.UpdateTestDesc("BSUT stayed in Error mode for 15mins");
                                                    }
                                                    else
                                                    {
                                                        errorTime.UpdateTestResult(TestResult.FAIL);
                                                        errorTime.UpdateTestDesc("BSUT failed to be in Error mode for 15mins, Measured error mode duration is " + StaticHelpers.FormatTime(time_totalPower0, Units.SECONDS));
                                                    }
                                                    qITest.AddTest(errorTime, true);
                                                }
                                                else
                                                {
                                                    // No control error after the EPT means the BSUT
                                                    // never returned from error mode within the capture,
                                                    // which is recorded as NOT_RUN.
                                                    errorTime.UpdateTestResult(TestResult.NOT_RUN);
                                                    errorTime.UpdateTestDesc("BSUT failed to recover back after entering into error mode.");
                                                    qITest.AddTest(errorTime, true);
                                                }

                                            }
                                            else
                                            {
                                                error.UpdateTestResult(TestResult.FAIL);
                                                error.UpdateTestDesc("BSUT failed to enter into Error mode after sending End Power Transfer packet.");
                                                qITest.AddTest(error, true);
                                            }
                                        }
                                        else
                                        {
                                            // A missing EPT is NOT_RUN and skips every error-mode
                                            // check.
                                            EPT.UpdateTestDesc("Tester failed to initiate End_Power_Transfer packet, verify the setup and rerun.");
                                            EPT.UpdateTestResult(TestResult.NOT_RUN);
                                            qITest.AddTest(EPT, true);                                           
                                        }
                                        
                                        
                                    }
                                    else
                                    {
                                        // Without the SET request, none of the PP_SET, EPT or
                                        // error-mode items are added.
                                        ppReq280F.UpdateTestDesc("Tester failed to initiate Request_PP_SET.");
                                        ppReq280F.UpdateTestResult(TestResult.NOT_RUN);
                                        qITest.AddTest(ppReq280F, true);
                                    }                                    
                                }
                                else
                                {
                                    // Without the ID request, no authentication, SET, EPT or
                                    // error-mode item is recorded; only this NOT_RUN is added.
                                    ppReq280D.UpdateTestResult(TestResult.NOT_RUN);
                                    ppReq280D.UpdateTestDesc("Tester failed to send Request_PP_ID packet, verify the setup and rerun.");
                                    qITest.AddTest(ppReq280D, true);
                                }                               
                            }
                            else
                            {
                                // A missing 500 mA step stops the sequence, and only this item is
                                // added after the 250 mA PASS.
                                load500mA.UpdateTestResult(TestResult.NOT_RUN);
                                load500mA.UpdateTestDesc("Tester failed to apply 500mA load current, Verify the setup and rerun.");
                                qITest.AddTest(load500mA, true);
                            }
                        }
                        else
                        {
                            // A missing 250 mA step stops the sequence after the voltage check.
                            load250mA.UpdateTestResult(TestResult.NOT_RUN);
                            load250mA.UpdateTestDesc("Tester failed to apply 250mA load current, Verify the setup and rerun.");
                            qITest.AddTest(load250mA, true);
                        }
                    }
                }
                else
                {
                    // No matching phase means no other sub-result is produced.
                    PPSETVR.UpdateTestDesc("Request_PPSET message was not found, Verify the setup and rerun.");
                    PPSETVR.UpdateTestResult(TestResult.NOT_RUN);
                    qITest.AddTest(PPSETVR, true);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the test ID and swallowed; sub-results added before
                // it stay in qITest, and the method returns retVal as it stands.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// Builds the status list passed to waitforvalidMsgs: one element for a Control_Error
        /// packet and one for a Proprietary packet, each with the texts shown when the packet has
        /// or has not been received. The numbers 1 and 2 in the elements and the 2 on StatusMessage
        /// are passed as given.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Status_msgs = new List<StatusMessageElement>();
            StatusMessageElement StatusMsg1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.QI_BPP_POWER);
            StatusMsg1.strReceivedExpData = "Tester established communication with BSUT.";
            StatusMsg1.strNotreceivedExpData = "Tester yet to establish communication, please adjust the coil!";
            Status_msgs.Add(StatusMsg1);

            StatusMessageElement StatusMsg2 = new StatusMessageElement(MsgType.Proprietary, false, 2, MsgDecodedEnum.QI_BPP_POWER);
            StatusMsg2.strReceivedExpData = "Tester sent Proprietary 0x28 data packet.";
            StatusMsg2.strNotreceivedExpData = "Tester yet to send Proprietary 0x28 data packet, please adjust the coil!";
            Status_msgs.Add(StatusMsg2);

            return new StatusMessage(Status_msgs, 2);
        }
    }
}
