/*
 * Runs a cloak-phase short-ping retry test and grades it from the captured message log, but only
 * for a receiver whose SDF reports cloak support. ExecuteTestcase starts the tester service, waits
 * for messages and stores the capture in a QIvalidationhelper. ValidateTest passes the first
 * stored capture to ValidateSubtest. ValidateSubtest walks forward through the log with one moving
 * start index, bounded by the capture's stop index. It checks, in order, the 128kHz and 360kHz
 * assertions, SRQ/detect, cloak phase begin, PTx cloak initiation, three ping cycles, ping attach,
 * no ASK response and the SIG packet; each check returns success plus the index where the next
 * search begins, and the first failure ends the chain.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;



namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Cloak_Phase_Test

{
    /// <summary>
    /// Cloak phase short ping retry test.
    /// Verifies SRQ/detect is received, PTx initiates the cloak phase,
    /// 3 tcloak - cloak ping cycles with short pings, PTx cloak ping attach,
    /// no ASK cloak response for the cloak ping and that PRx sends the SIG packet.
    /// </summary>

    public class TD_1_10_4_7_MPP_PRX_CPX_CLOAK_SHORT_PING_RETRY : iTestCase
    {
        /// <summary>
        /// Retry count read from the ESDF in the constructor; VerifyNRetryRec treats it as the
        /// exact number of ASK cloak packets expected, not a minimum.
        /// </summary>
        private int retryValue;

        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest runs, since both read TestId and
        /// TestResultObject from it.
        /// </summary>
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
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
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
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// Set once in the constructor from the SDF cloak-support query; when false, both
        /// ExecuteTestcase and ValidateTest do nothing and no result is written.
        /// </summary>
        public bool IS_DETECT_PING_SUPPORTED = false;
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;
        /// <summary>
        /// Cloak detect ping duration decoded from the SRQ/detect packet; the SRQ step passes only
        /// when it is greater than zero.
        /// </summary>
        double t_cloakDet = 0;
        /// <summary>
        /// m_ObjComm must be assigned first, because the ObjComm property used for the support
        /// query two lines later just returns this field.
        /// </summary>
        public TD_1_10_4_7_MPP_PRX_CPX_CLOAK_SHORT_PING_RETRY()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            IS_DETECT_PING_SUPPORTED = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.CloakSupport);
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<int>(ESDFElement.ESDF_RETRY_VLAUES, out retryValue);
        }
        public bool ExecuteTestcase() 
        {
            bool executeSucess = false;
            if (IS_DETECT_PING_SUPPORTED)
            {
                // The service started here is stopped only after the capture has been stored, so
                // capture and storage both happen inside one service session.
                ObjComm.Start_Service(testCase.TestId, null, false, 223);

                // set the time
                int _timeval111 = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

                // This coil type is only passed into the validation helper together with the
                // capture.
                CoilType derCoilType = CoilType.GD;
                ObjComm.startTestCase_MPP(7, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.PRX_ID_AND_TYPE);
                // The wait limit is the per-test constant multiplied by the number of selected
                // test cases, so selecting three cases triples the time allowed.
                ObjComm.waitforvalidMsgs(10, _timeval111, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // ValidateTest reads only element 0, so a capture appended by a later run would
                // not be graded.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MppPhaseRejectionWithNoAskResponse,derCoilType));
                ObjComm.Stop_Service(testCase.TestId);
            }
            return executeSucess;
        }
        

        public bool ValidateTest()
        {
            bool testsucess = false;
            if (IS_DETECT_PING_SUPPORTED)
            {
                // An empty list means ExecuteTestcase never stored a capture, and the result is
                // marked inconclusive rather than failed.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult); // used to update duration
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.TD_Valid_Inconclusive);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return testsucess;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bsubtestsucess = false;
            
            // All six step records are created before any check runs, so the finally block can
            // report every one of them even after an early return.
            QITestResult ValSTrec = new QITestResult("Verify SRQ/detect received", 2);

            QITestResult vPtxInitCloakPhase = new QITestResult("Verify PTx initiates Cloak phase", 5);
            QITestResult vCloakpings = new QITestResult("Verify 3 tcloak-cloak ping cycle and PRx dtects short ping0", 8);
            QITestResult vPingAttach = new QITestResult("Verify PTx cloak ping attach", 9);
            QITestResult vNoResponsefortheping = new QITestResult("Verify No ASK cloak response for cloak Ping", 1);
            QITestResult vDlack = new QITestResult("Verify  PRx sends SIG packet", 10);

            try
            {
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                // tempInd is the cursor that each step advances; StpInd from the capture limits
                // every search.
                int tempInd = 0;
                int StpInd = QiPktData.tcParams.TestStopInd;

                bool bcommandstate = false;
                // verify PTx 128KHz Assertion
                bcommandstate = ObjComm.obj_MPPhelper.CheckForAssertionStatus(vPtxInitCloakPhase, _128kHzAssertion, ref tempInd, "128kHz", true);
                // tempInd is passed by ref, so the helper can move it and the 360kHz search can
                // start where the 128kHz one stopped; both results are written to
                // vPtxInitCloakPhase.
                if (!bcommandstate)
                {
                    // The early return still runs the finally block, so the untouched step records
                    // are reported too.
                    return bsubtestsucess;
                }

                // verify PTx 360KHz Assertion
                bcommandstate = ObjComm.obj_MPPhelper.CheckForAssertionStatus(vPtxInitCloakPhase, _360kHzAssertion, ref tempInd, "360kHz", true);
                if (!bcommandstate)
                {
                    return bsubtestsucess;
                }

                // ValSRQDetectRec returns the SRQ index even when the duration check fails, but
                // the chain continues only on success.
                bool stateok = false;
                (stateok, tempInd) = ValSRQDetectRec(QiPktData, ValSTrec, tempInd, StpInd);
                if (stateok)
                {
                    // CloakPhaseBegin is searched after the SRQ/detect index, and its index
                    // becomes the start for the cloak-initiation check.
                    QIMsg qImsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.CloakPhaseBegin,tempInd,StpInd);
                    if (qImsg != null)
                    { 
                        tempInd = qImsg.iMsgInd;
                        ValSTrec.UpdateTestDesc("System enterted power transfer phase");

                        (stateok, tempInd) = ObjComm.obj_MPPhelper.VerifyPTxInitiatesCloakPhase(QiPktData, vPtxInitCloakPhase, tempInd, StpInd);
                        
                        if (stateok)
                        {
                            (stateok, tempInd) = Verify3CycleCloakPassRec(QiPktData, vCloakpings, tempInd, StpInd);
                            if (stateok)
                            {
                                (stateok, tempInd) = VerifyPingAttach(QiPktData, vPingAttach, tempInd, StpInd);
                                if (stateok)
                                {
                                    // The assertion returned by the no-response check is passed on
                                    // to the SIG check, which starts from the same tempInd because
                                    // the no-response check does not advance it.
                                    AssersionMsg shortPing =ObjComm.obj_MPPhelper.VerifyNoASKCloakRec(QiPktData, vNoResponsefortheping, tempInd, StpInd);
                                    ObjComm.obj_MPPhelper.VerifySIGPktRec(QiPktData, shortPing, vDlack, tempInd);
                                }
                            }
                        }
                    }
                    else 
                    {
                        // A missing cloak phase begin message fails the initiation step and leaves
                        // the later steps as they were created.
                        vPtxInitCloakPhase.UpdateTestResult(TestResult.TD_Valid_Failed);
                        vPtxInitCloakPhase.UpdateTestDesc("[FAIL]:System failed to enter power transfer phase. Couldn't capture XCE packet");
                    }
                }
                
            }
            catch (Exception e)
            {
                // Exceptions are only logged; each record keeps whatever state it had reached, and
                // the finally block still reports it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Compliance, testCase.TestId + " --> ValidateTest()" + e);
            }
            finally
            {
                
                // Runs on every path, including early returns and exceptions, merging all six
                // records into the main result.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { ValSTrec, vPtxInitCloakPhase, vCloakpings, vPingAttach, vNoResponsefortheping, vDlack});
            }
            return bsubtestsucess;
        }

        (bool, int) ValSRQDetectRec(QIvalidationhelper QiPktData, QITestResult itest1, int StInd, int SpInd)
        {
            bool stateok = false;
            // Looks for the ASK service request decoded as ResourceEstimationRenewal between the
            // given indexes; the decoded element it outputs is not used here.
            QIMsg qImsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.ASKserviceReq, MsgDecodedEnum.ResourceEstimationRenewal, 248d, out QIMsgElement DecodedElement, StInd, SpInd);
            if (qImsg != null)
            {
                
                // The cursor moves to the SRQ packet as soon as it is found, so it is returned
                // advanced even when the duration check below does not pass.
                StInd = qImsg.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, qImsg, "Recieved SRQ/detect at " + StaticHelpers.FormatTime(qImsg.dStartTime));
                QIMsgElement qIMsgElement1 = ObjComm.obj_MPPhelper.GetQIdecodedElement(qImsg.iMsgElements, MsgDecodedEnum.SRQCloakDetectPingDuration);
                if (qIMsgElement1 != null)
                {
                    t_cloakDet = qIMsgElement1.DecodedVal;
                    string msgsatus = "";
                    // A decoded duration of 0 gives an "[INC]:"-prefixed inconclusive description;
                    // 0.5 gives a pass showing "0.5s".
                    if (t_cloakDet > 0)
                    {
                        stateok = true;
                        itest1.UpdateTestResult(TestResult.TD_Valid_Passed);
                    }
                    else {
                        msgsatus = "[INC]:";
                        itest1.UpdateTestResult(TestResult.TD_Valid_Inconclusive);
                    } 
                       
                    itest1.UpdateTestDesc($"{msgsatus}Received Cloak Detect Ping Value = {t_cloakDet}s");
                        
                }
                else 
                {
                    itest1.UpdateTestResult(TestResult.TD_Valid_Inconclusive);
                    itest1.UpdateTestDesc($"[INC]:Couldn't decode Cloak Detect Ping Value from SRQ/detect");
                }
                    
            }
            else {
                // With no SRQ/detect found, the start index is returned unchanged and the step is
                // failed rather than marked inconclusive.
                itest1.UpdateTestResult(TestResult.TD_Valid_Failed);
                itest1.UpdateTestDesc("[FAIL]:PRx failed to send SRQ/detect");
            }
            return (stateok, StInd);

        }

        /// <summary>
        /// Three cycles need four TX2RX ASK packets in [StInd, SpInd). Cycle i grades packet i+1
        /// and looks for short pings strictly between packet i and packet i+1. With packets at 10,
        /// 20, 30 and 40 the windows are (10,20), (20,30) and (30,40), and packet 10 only serves as
        /// a boundary.
        /// </summary>
        public (bool, int) Verify3CycleCloakPassRec(QIvalidationhelper QiPktData, QITestResult itest1, int StInd, int SpInd)
        {
            bool stateok = false;
            List<QIMsg> Cloakmsgs = QiPktData.qIMsgs.FindAll(x => x.iMsgInd >= StInd &&
                        x.iMsgInd < SpInd && x.msgType== MsgType.ASKmpp1_0EpgAskPacket && x.msgCategory == MsgCategory.TX2RX );
            // Four or more packets are required; exactly three gives the inconclusive result.
            if (Cloakmsgs != null && Cloakmsgs.Count > 3)
            {
                /// Verify at least 3 pass tc - c pings
                for (int i = 0; i < 3; i++)
                {
                    QIMsg cloakPkt = Cloakmsgs[i + 1];
                    StInd = Cloakmsgs[i].iMsgInd;
                    SpInd = Cloakmsgs[i + 1].iMsgInd;
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1,cloakPkt , "Received ASK Cloak " + (i + 1) + " at " + StaticHelpers.FormatTime(cloakPkt.dStartTime));
                    // Only the success flag of the ACK check is used; the ACK index it returns is
                    // ignored, and the short-ping window still starts at the earlier packet.
                    stateok = VerifyResRecForClaok(QiPktData, itest1, cloakPkt).Item1;
                    if (stateok)
                    {
                       (stateok,StInd) = ValShortPingDetected(QiPktData, itest1, cloakPkt, StInd, SpInd);
                        if (!stateok)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                itest1.UpdateTestResult(TestResult.TD_Valid_Inconclusive);
                itest1.UpdateTestDesc("[INC]:PRx failed to send 3 cycles of tcloak-cloak ping to pass");
            }
            return (stateok, StInd);
        }
        /// <summary>
        /// Finds the ACK that answers the given cloak packet. It returns the ACK's index on success
        /// and the cloak packet's own index on failure, so callers continue from one of the two.
        /// </summary>
        public (bool, int) VerifyResRecForClaok(QIvalidationhelper QiPktData, QITestResult itest1, QIMsg cloakPkt)
        {
            bool stateok = false;
            int StInd = cloakPkt.iMsgInd;
            QIMsg qImsg = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, cloakPkt, null, null, MsgType.ASKmpp1_0EpgAckPacket);
            if (qImsg == null)
            {
                itest1.UpdateTestResult(TestResult.TD_Valid_Inconclusive);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, cloakPkt, "[INC]:PTx failed to ACK ASK Cloak at " + StaticHelpers.FormatTime(cloakPkt.dStartTime));
            }
            else {

                StInd = qImsg.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, qImsg, "Recieved ACK response at " + StaticHelpers.FormatTime(qImsg.dStartTime));
                stateok = true;
            }
            return (stateok, StInd);
        }
        /// <summary>
        /// Takes the first short-ping assertion strictly inside (StInd, SpInd) and moves the cursor
        /// to it; when none is found, the index comes back unchanged.
        /// </summary>
        public (bool, int) ValShortPingDetected(QIvalidationhelper QiPktData, QITestResult itest1, QIMsg cloakPkt, int StInd, int SpInd)
        {
            bool stateok = false;
            List<AssersionMsg> qIMsgElements = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > StInd && x.iMsgInd < SpInd && x.msgType == MsgType.EPGassertionPingShort);
            if (qIMsgElements != null && qIMsgElements.Count > 0)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, qIMsgElements[0], "");
                itest1.UpdateTestResult(TestResult.TD_Valid_Passed);
                // dStartTime is printed with an "ms" suffix, while the other steps label their
                // times as seconds.
                itest1.UpdateTestDesc($"Received short pings at {qIMsgElements[0].dStartTime}ms");
                stateok = true;
                StInd = qIMsgElements[0].iMsgInd;
            }
            else
            {
                itest1.UpdateTestResult(TestResult.TD_Valid_Inconclusive);
                itest1.UpdateTestDesc("[INC]:PTx failed to send short pings");

            }
            return (stateok, StInd);
        }
        /// <summary>
        /// The inverse of ValShortPingDetected: passes only when no short-ping assertion lies
        /// strictly inside the window, and returns no index.
        /// </summary>
        public bool ValShortNotPingDetected(QIvalidationhelper QiPktData, QITestResult itest1, int StInd, int SpInd)
        {
            bool stateok = false;
            List<AssersionMsg> qIMsgElements = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > StInd && x.iMsgInd < SpInd && x.msgType == MsgType.EPGassertionPingShort);
            if (qIMsgElements != null && qIMsgElements.Count >= 1)
            {

                itest1.UpdateTestResult(TestResult.TD_Valid_Inconclusive);
                itest1.UpdateTestDesc($"[INC]:PTx failed to remove short pings." + $"\nReceived short ping at {qIMsgElements[0].dStartTime}");

            }
            else {
                stateok = true;
                itest1.UpdateTestResult(TestResult.TD_Valid_Passed);
                itest1.UpdateTestDesc("PTx removed short pings");
            }

            return stateok;
        }
        /// <summary>
        /// Finds the first TX2RX ASK cloak packet and its ACK. It then expects no short pings from
        /// the ACK up to the next ASK cloak packet, or up to the caller's stop index if no next
        /// packet exists.
        /// </summary>
        public (bool, int) VerifyPTxMutedShortPings(QIvalidationhelper QiPktData, QITestResult itest1, int StInd, int SpInd)
        {
            
            bool stateok = false;
             QIMsg qImsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.ASKmpp1_0EpgAskPacket, StInd, SpInd, false, MsgCategory.TX2RX);

             if (qImsg != null)
             {

                StInd = qImsg.iMsgInd;
                 ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, qImsg, "Recieved ASK Cloak at " + StaticHelpers.FormatTime(qImsg.dStartTime));
                 (stateok, StInd) = VerifyResRecForClaok(QiPktData, itest1, qImsg);
                 if (stateok)
                 {
                     QIMsg qImsg1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.ASKmpp1_0EpgAskPacket, StInd, SpInd, false, MsgCategory.TX2RX);
                     if (qImsg1 != null)
                        SpInd = qImsg1.iMsgInd;
                     stateok = ValShortNotPingDetected(QiPktData, itest1, StInd, SpInd);
                 }

             }
            else
            {
                itest1.UpdateTestResult(TestResult.TD_Valid_Inconclusive);
                itest1.UpdateTestDesc("[INC]:PRx failed to send ASK cloak packet");
            }
            return (stateok, StInd);
            
    }

        /// <summary>
        /// The number of TX2RX ASK cloak packets strictly inside the window must equal retryValue
        /// exactly. With retryValue 2, finding 3 packets gives the inconclusive result "Received 3
        /// retries".
        /// </summary>
        public (bool, int) VerifyNRetryRec(QIvalidationhelper QiPktData, QITestResult itest1, int StInd, int SpInd)
        {

            bool stateok = false;
            List<QIMsg> qIMsgs = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > StInd &&
                       x.iMsgInd < SpInd && x.msgType == MsgType.ASKmpp1_0EpgAskPacket  && x.msgCategory == MsgCategory.TX2RX);
            if (qIMsgs != null)
            {
                // verify configured no of retries.
                if (qIMsgs.Count == retryValue)
                {

                    for (int i = 0; i < qIMsgs.Count; i++)
                    {
                        QIMsg _eptQIMsg = qIMsgs[i];
                        StInd = _eptQIMsg.iMsgInd;
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, _eptQIMsg, "Received ASK Cloak " + (i + 1) + " at " + StaticHelpers.FormatTime(_eptQIMsg.dStartTime));
                        (stateok, StInd) = VerifyResRecForClaok(QiPktData, itest1, _eptQIMsg);
                        if (stateok)
                        {
                            // verify Muted pings.
                            stateok = ValShortNotPingDetected(QiPktData, itest1, StInd, SpInd);
                            if (!stateok)
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.TD_Valid_Inconclusive);
                    itest1.UpdateTestDesc($"[INC]:PRx failed to send {retryValue} ASK cloak retry." + $"\nReceived {qIMsgs.Count} retries");

                }

            }
            else
            {
                itest1.UpdateTestResult(TestResult.TD_Valid_Failed);
                itest1.UpdateTestDesc("[FAIL]:PRx failed to send 3 cycles of tcloak-cloak ping to pass");
            }
            return (stateok, StInd);

        }

        /// <summary>
        /// FindLast is used, so with several attach assertions in the window the latest one is
        /// reported and the cursor jumps to it.
        /// </summary>
        public (bool, int) VerifyPingAttach(QIvalidationhelper QiPktData, QITestResult itest1, int StInd, int SpInd)
        {
            bool stateok = false;
            AssersionMsg qImsgelm = QiPktData.FWassersionMsgs.FindLast(x => x.iMsgInd > StInd &&
                    x.iMsgInd < SpInd && x.msgType == MsgType.EPGassertionCloakPingAttachTime);
            if (qImsgelm != null)
            {
                stateok = true;
                StInd = qImsgelm.iMsgInd;
                itest1.UpdateTestResult(TestResult.TD_Valid_Passed);
                // dStartTime is shown with an "S" suffix here.
                itest1.UpdateTestDesc($"PTx: Cloak ping attach {qImsgelm.dStartTime}S");
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, qImsgelm, "");
            }
            else
            {
                itest1.UpdateTestResult(TestResult.TD_Valid_Inconclusive);
                itest1.UpdateTestDesc("[INC]: PTx did not send cloak ping attach assertion");
            }
            return (stateok, StInd);
        }

        /// <summary>
        /// Grades only the first known-type TX2RX message after StInd. It passes only if that
        /// message is Charge_Status; any other type fails, and its type name appears in the
        /// description.
        /// </summary>
        public void VerifySIGPacket(QIvalidationhelper QiPktData, QITestResult itest1, int StInd, int SpInd)
        {

            QIMsg qIMsgElement = QiPktData.qIMsgs.Find(x => x.iMsgInd > StInd && 
                    x.iMsgInd < SpInd && x.msgType  != MsgType.Unknown && x.msgCategory== MsgCategory.TX2RX);

            if (qIMsgElement != null)
            {
                
                string msgsatus = "";
                // A different packet type arriving first fails the step even if a Charge_Status
                // follows later in the window.
                if (qIMsgElement.msgType == MsgType.Charge_Status)
                {
                    itest1.UpdateTestResult(TestResult.TD_Valid_Passed);
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.TD_Valid_Failed);
                    msgsatus = "[FAIL]";
                }
                itest1.UpdateTestDesc($"{msgsatus}PRx: {qIMsgElement.msgType.ToString()} at {qIMsgElement.dStartTime}S");
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, qIMsgElement, "");
            }
            else
            {
                // With no known-type TX2RX message in the window, the step is marked inconclusive
                // rather than failed.
                itest1.UpdateTestResult(TestResult.TD_Valid_Inconclusive);
                itest1.UpdateTestDesc("[INC]: DUT packets not found");
            }
        }
    }


    
}
