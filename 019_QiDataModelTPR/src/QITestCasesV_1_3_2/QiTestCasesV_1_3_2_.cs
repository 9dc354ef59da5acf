/*
 * Three test cases share one shape: each drives a tester session, captures the resulting message
 * log, and later checks that log for an expected packet exchange. ExecuteTestcase starts the
 * service, runs the numbered case through a coil restart and an EN action, and waits for the
 * status criteria from AddStatusMsgs. If the case is selected, it wraps the captured messages in a
 * QIvalidationhelper. ValidateTest must run after ExecuteTestcase, because it reads that stored
 * helper. It locates a negotiation phase in the capture and attaches numbered sub-results to the
 * case's QITestResult, falling back to NO_TEST_MSGS_AVAILABLE whenever an expected packet cannot
 * be found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;



using StaticHelpers = AppFrameWork.StaticHelpers;



using AppFrameWork;


using QiDataModelTPR;

using LordeLix;
using TelroTraTPR;
using System.Net.Sockets;

using QiDataResultsModel;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Test case that finds the chain of GRQ_EN packets SRQ/fsk, SRQ/gp, SRQ/rep, SRQ/rp, SRQ/rpr
    /// and SRQ/en in the negotiation phase, then checks that the reply to the final SRQ/en is
    /// GRQ_MPRU.
    /// </summary>
    class TD_8_3_39_TEST_PTX_CPX_NEG_S10_NAK_002 : iTestCase
    {
        /// <summary>
        /// Assigned from outside. Both ExecuteTestcase and ValidateTest dereference it for TestId
        /// and TestResultObject, so it must be set before either runs.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Tester communication object fetched once in the constructor. Every service, interaction
        /// and message-search call in this class goes through it and its objhelper.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }

        }
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase, one entry per selected run. ValidateTest only ever reads
        /// index 0, so a second run appends a capture that is never validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Binds the communication object and starts with an empty capture list, so ValidateTest
        /// can test Count without a null check.
        /// </summary>
        public TD_8_3_39_TEST_PTX_CPX_NEG_S10_NAK_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Order matters: the service is started, the case is configured, the coil is driven, and
        /// the messages are awaited before they are snapshotted. Stop_Service then runs whether or
        /// not the case was selected.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool blnResult = false;


            // The service is opened for this TestId before the selection check, so an unselected
            // case still opens and closes a session.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);


            // Only selected cases generate a capture. An unselected case leaves
            // qIvalidationhelpers empty, and ValidateTest then reports NO_TEST_MSGS_AVAILABLE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The first argument, 39, matches the number in this class's name, so it ties the
                // tester run to this case.
                ObjComm.StartTestCase_V_1_3(39, CoilType.SIMPLE_AB, SectionID.ALL, false, true, null, false, -1, true, 0, false, false, -1);

                // The restart is issued for SIMPLE_A, while the EN_ACTION that follows and the
                // captured helper both use SIMPLE_AB.
                ObjComm.Pol_UserInteractions(TestAction.RESTART, CoilType.SIMPLE_A, true, true, false);

                //User or Auto interaction with coil Goes here
                ObjComm.Pol_UserInteractions(TestAction.EN_ACTION, CoilType.SIMPLE_AB, true, true, false);

                // Blocks until the messages described by AddStatusMsgs arrive or the wait gives
                // up. It is given the current iFWmsupdateCount so that only updates from this run
                // are considered.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Snapshots the messages gathered so far into a helper. The default subtest value
                // is used because this case has no compliance subtests.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.SIMPLE_AB));


            }

            // Runs after the selected block, so the session opened above is always closed.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return blnResult;

        }

        /// <summary>
        /// Entry point for validation. It delegates to the overload with the first captured helper,
        /// or records a top-level no-messages result when nothing was captured.
        /// </summary>
        public bool ValidateTest()
        {
            bool returnValue = false;
            if (this.qIvalidationhelpers.Count > 0)
            {
                returnValue = ValidateTest(testCase.TestResultObject, this.qIvalidationhelpers[0]);
                // After the overload has attached its sub-results, the parent result object's own
                // current TestResult is passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase never added a helper, either because it was not run
                // or because the case was not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.NO_TEST_MSGS_AVAILABLE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return returnValue;
        }


        /// <summary>
        /// Builds up to four sub-results: negotiation phase, inserted sequence, per-packet match
        /// and SRQ/en response. It adds each one to qITest as it is decided. Any exception is
        /// logged with the TestId, and false is returned with whatever sub-results were already
        /// added.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {


            bool returnValue = false;
            try
            {
                // The sub-result titles carry the case id and an order number from 1 to 4. They
                // are created up front so each branch below only updates and adds them.
                QITestResult qITest_NegotiationPhase = new QITestResult("TD_8_3_39 : Verify Negotiation phase", 1);

                QITestResult qITest_Insertedseq = new QITestResult("TD_8_3_39 : Verify Inserted Packet sequence", 2);
                QITestResult qITest_InsertedSeq_Match = new QITestResult("TD_8_3_39 : Validate Inserted Packets ", 3);
                QITestResult qITest_GRQ_EN = new QITestResult("TD_8_3_39 : Verify the response of SRQ/en", 4);
                // In CPX_National mode the same checks are reported under the TD_8_3_45 id. Unlike
                // the 38/44 case, CPX_DRX_National is not included here.
                if (QIHelper.QIAppmode == QIAppMode.CPX_National)
                {
                    qITest_NegotiationPhase = new QITestResult("TD_8_3_45 : Verify Negotiation phase", 1);
                    qITest_Insertedseq = new QITestResult("TD_8_3_45 : Verify Inserted Packet sequence", 2);
                    qITest_InsertedSeq_Match = new QITestResult("TD_8_3_45 : Validate Inserted Packets ", 3);
                    qITest_GRQ_EN = new QITestResult("TD_8_3_45 : Verify the response of SRQ/en", 4);
                }


                QIPhaseControl PingPhase = null;
                // First choice: if a power-type phase exists, the negotiation phase is taken as
                // the possible-negotiation phase that precedes it by index.
                QIPhaseControl ExpectedPingPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_Phase_Type);

                if (ExpectedPingPhase != null)
                    PingPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Possible_Negotiation_Phase_Type, ExpectedPingPhase.index);
                else
                {
                    // Without a power phase, the search looks for a possible-negotiation phase
                    // holding a GRQ_EN whose SRQ_EN_Parameter is 0. It tries with the last flag
                    // true, and repeats the search with false only when that returns null.
                    if (ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Possible_Negotiation_Phase_Type, MsgType.GRQ_EN, 0, MsgDecodedEnum.SRQ_EN_Parameter, true) != null)
                        PingPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Possible_Negotiation_Phase_Type, MsgType.GRQ_EN, 0, MsgDecodedEnum.SRQ_EN_Parameter, true);
                    else
                        PingPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Possible_Negotiation_Phase_Type, MsgType.GRQ_EN, 0, MsgDecodedEnum.SRQ_EN_Parameter, false);
                }



                // A null phase ends validation early. Only the negotiation sub-result is added,
                // and the method returns false.
                if (PingPhase != null)
                {

                    qITest_NegotiationPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITest_NegotiationPhase);
                    List<QIMsg> qIMsgs_InsertedSeq = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PingPhase.qIMsgs, MsgType.GRQ_EN);

                    QIMsg fskMsg = null;
                    QIMsg gpMsg = null;
                    QIMsg repMsg = null;
                    QIMsg rpMsg = null;
                    QIMsg rprMsg = null;
                    QIMsg enMsg = null;

                    List<MsgType> InsertedSeq = new List<MsgType> { MsgType.GRQ_MPRA, MsgType.GRQ_MPRU, MsgType.SRQ_DATA_GP, MsgType.SRQ_DATA_EN };
                    // Finds the GRQ_EN in the phase whose SRQ_EN_Parameter is 3, the start of the
                    // chain. The msgType check repeats the type filter before the message is used.
                    fskMsg = ObjComm.objhelper.GetExpectedQIMessage(PingPhase.qIMsgs, MsgType.GRQ_EN, MsgDecodedEnum.SRQ_EN_Parameter, 3);
                    if (fskMsg != null && fskMsg.msgType == MsgType.GRQ_EN)
                    {

                        qITest_Insertedseq.UpdateTestResult(TestResult.PASS);
                        qITest_Insertedseq.UpdateTestDesc("Tester sent SRQ/fsk at " + StaticHelpers.FormatTime(fskMsg.dStartTime, Units.MILLI));
                        // Each link of the chain records its own check on
                        // qITest_InsertedSeq_Match, passing the parameter value that was used to
                        // find that packet.
                        ObjComm.objhelper.VerifySpecificRequest(qITest_InsertedSeq_Match, fskMsg, 3, -1, 0, 0);
                        // Index and timing are mapped to both sequence results at SRQ/fsk, so both
                        // results point at the start of the chain.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_Insertedseq, fskMsg.GlobalPktIndex, fskMsg.dStartTime, fskMsg.dStopTime);

                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_InsertedSeq_Match, fskMsg.GlobalPktIndex, fskMsg.dStartTime, fskMsg.dStopTime);
                        // Each later search starts from the previous packet's iMsgInd, which
                        // forces the order of parameters 3 → 1 → 5 → 4 → 2 → 0. For example, an
                        // SRQ/gp that appears only before SRQ/fsk is not matched.
                        gpMsg = ObjComm.objhelper.GetExpectedLastQIMessage(PingPhase.qIMsgs, MsgType.GRQ_EN, MsgDecodedEnum.SRQ_EN_Parameter, 1, fskMsg.iMsgInd);
                        if (gpMsg != null)
                        {
                            qITest_Insertedseq.UpdateTestDesc("Tester sent SRQ/gp at " + StaticHelpers.FormatTime(gpMsg.dStartTime, Units.MILLI));
                            ObjComm.objhelper.VerifySpecificRequest(qITest_InsertedSeq_Match, gpMsg, 1, -1, 10, -1);

                            // Third link: parameter 5, searched after the SRQ/gp index.
                            repMsg = ObjComm.objhelper.GetExpectedLastQIMessage(PingPhase.qIMsgs, MsgType.GRQ_EN, MsgDecodedEnum.SRQ_EN_Parameter, 5, gpMsg.iMsgInd);
                            if (repMsg != null)
                            {
                                qITest_Insertedseq.UpdateTestDesc("Tester sent SRQ/rep at " + StaticHelpers.FormatTime(repMsg.dStartTime, Units.MILLI));
                                ObjComm.objhelper.VerifySpecificRequest(qITest_InsertedSeq_Match, repMsg, 5, -1, 62, -1);
                                // Fourth link: parameter 4, searched after the SRQ/rep index.
                                rpMsg = ObjComm.objhelper.GetExpectedLastQIMessage(PingPhase.qIMsgs, MsgType.GRQ_EN, MsgDecodedEnum.SRQ_EN_Parameter, 4, repMsg.iMsgInd);
                                if (rpMsg != null)
                                {
                                    qITest_Insertedseq.UpdateTestDesc("Tester sent SRQ/rp at " + StaticHelpers.FormatTime(rpMsg.dStartTime, Units.MILLI));
                                    ObjComm.objhelper.VerifySpecificRequest(qITest_InsertedSeq_Match, rpMsg, 4, -1, 10, -1);

                                    // Fifth link: parameter 2, searched after the SRQ/rp index. It
                                    // only adds a description before the search for SRQ/en.
                                    rprMsg = ObjComm.objhelper.GetExpectedLastQIMessage(PingPhase.qIMsgs, MsgType.GRQ_EN, MsgDecodedEnum.SRQ_EN_Parameter, 2, rpMsg.iMsgInd);
                                    if (rprMsg != null)
                                    {
                                        qITest_Insertedseq.UpdateTestDesc("Tester sent SRQ/rpr at " + StaticHelpers.FormatTime(rprMsg.dStartTime, Units.MILLI));
                                        // Last link: parameter 0, searched after the SRQ/rpr
                                        // index. enMsg is non-null only when every earlier link
                                        // was found, and the response check below depends on that.
                                        enMsg = ObjComm.objhelper.GetExpectedLastQIMessage(PingPhase.qIMsgs, MsgType.GRQ_EN, MsgDecodedEnum.SRQ_EN_Parameter, 0, rprMsg.iMsgInd);
                                        if (enMsg != null)
                                        {
                                            qITest_Insertedseq.UpdateTestDesc("Tester sent SRQ/en at " + StaticHelpers.FormatTime(enMsg.dStartTime, Units.MILLI));
                                            // Only the complete chain adds this summary line. Each
                                            // partial chain keeps the per-packet timestamps added
                                            // so far.
                                            qITest_Insertedseq.UpdateTestDesc("Tester sent expected packet sequence i.e, SRQ/fsk SRQ/gp SRQ/rep SRQ/rp SRQ/rpr SRQ/en ");
                                            ObjComm.objhelper.VerifySpecificRequest(qITest_InsertedSeq_Match, enMsg, 0, 1, -1, -1);

                                        }
                                        else
                                        {
                                            // Each failure branch sets NO_TEST_MSGS_AVAILABLE on
                                            // the match result only. The sequence result keeps the
                                            // PASS set at SRQ/fsk, plus the timestamps collected
                                            // up to the break.
                                            qITest_InsertedSeq_Match.UpdateTestResult(TestResult.NO_TEST_MSGS_AVAILABLE);
                                            qITest_InsertedSeq_Match.UpdateTestDesc("Tester unable to send SRQ/en, Verify the setup and rerun");
                                        }
                                    }
                                    else
                                    {

                                        qITest_InsertedSeq_Match.UpdateTestResult(TestResult.NO_TEST_MSGS_AVAILABLE);
                                        qITest_InsertedSeq_Match.UpdateTestDesc("Tester unable to send SRQ/rpr, Verify the setup and rerun");
                                    }

                                }
                                else
                                {

                                    qITest_InsertedSeq_Match.UpdateTestResult(TestResult.NO_TEST_MSGS_AVAILABLE);
                                    qITest_InsertedSeq_Match.UpdateTestDesc("Tester unable to send SRQ/rp, Verify the setup and rerun");
                                }
                            }
                            else
                            {

                                qITest_InsertedSeq_Match.UpdateTestResult(TestResult.NO_TEST_MSGS_AVAILABLE);
                                qITest_InsertedSeq_Match.UpdateTestDesc("Tester unable to send SRQ/rep, Verify the setup and rerun");

                            }

                        }
                        else
                        {

                            qITest_InsertedSeq_Match.UpdateTestResult(TestResult.NO_TEST_MSGS_AVAILABLE);
                            qITest_InsertedSeq_Match.UpdateTestDesc("Tester unable to send SRQ/gp, Verify the setup and rerun");

                        }

                    }
                    else
                    {

                        // Without SRQ/fsk, neither sequence result is mapped to a packet index.
                        qITest_InsertedSeq_Match.UpdateTestResult(TestResult.NO_TEST_MSGS_AVAILABLE);
                        qITest_InsertedSeq_Match.UpdateTestDesc("Tester unable to send SRQ/fsk, Verify the setup and rerun");


                    }

                    // Both sequence results are added however far the chain got, so the report
                    // always has sub-results 2 and 3 once a phase is found.
                    qITest.AddTest(qITest_Insertedseq);
                    qITest.AddTest(qITest_InsertedSeq_Match);

                    if (enMsg != null)
                    {


                        // Looks up the reply to SRQ/en in the whole capture, not only in the
                        // negotiation phase.
                        QIMsg Resp_EN = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, enMsg, MsgDecodedEnum.DRV_HAB_LpModePropA);
                        if (Resp_EN != null)
                        {
                            // Only a GRQ_MPRU reply passes. Any other reply type fails, and that
                            // type is named in the description.
                            if (Resp_EN.msgType == MsgType.GRQ_MPRU)
                                qITest_GRQ_EN.UpdateTestResult(TestResult.PASS);
                            else
                                qITest_GRQ_EN.UpdateTestResult(TestResult.FAIL);
                            qITest_GRQ_EN.UpdateTestDesc("Response obtained for SRQ/en data packet is " + Resp_EN.msgType.ToString());


                        }
                        else
                        {
                            qITest_GRQ_EN.UpdateTestResult(TestResult.NO_TEST_MSGS_AVAILABLE);
                            qITest_GRQ_EN.UpdateTestDesc("No Response obtained for SRQ/en data packet");
                        }
                        // Timing is mapped to the SRQ/en request rather than to its reply, whether
                        // or not a reply was found.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_GRQ_EN, enMsg.GlobalPktIndex, enMsg.dStartTime, enMsg.dStopTime);


                    }
                    else
                    {
                        qITest_GRQ_EN.UpdateTestDesc("Tester unable to send SRQ/en packet, Verify the setup and rerun");
                        qITest_GRQ_EN.UpdateTestResult(TestResult.NO_TEST_MSGS_AVAILABLE);
                    }

                    qITest.AddTest(qITest_GRQ_EN);
                }
                else
                {
                    // No negotiation phase: the case reports missing messages instead of a
                    // failure.
                    qITest_NegotiationPhase.UpdateTestResult(TestResult.NO_TEST_MSGS_AVAILABLE);
                    qITest_NegotiationPhase.UpdateTestDesc("BSUT couldnot enter into negotiation phase with SRQ/en packet, Verify the setup and rerun");
                    qITest.AddTest(qITest_NegotiationPhase);
                    return false;
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AllLogs_MajorInfo, testCase.TestId + " --> ValidateTest()" + ex); }
            // Reached after normal completion or after a logged exception.
            return returnValue;

        }
        /// <summary>
        /// Defines what waitforvalidMsgs waits for: one GRQ_EN element with its received and
        /// not-received texts. The texts shown to the user come from these strings.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessagesElement = new List<StatusMessageElement>();

            StatusMessageElement elementToAdd = new StatusMessageElement(MsgType.GRQ_EN, false, 1, MsgDecodedEnum.DRV_HAB_LpModePropA);
            elementToAdd.strReceivedExpData = "Tester sent sequence of SRQ data packets.";
            elementToAdd.strNotreceivedExpData = "Tester yet to send sequence of SRQ packets, please adjust the coil!";


            statusMessagesElement.Add(elementToAdd);
            // One element, with 1 passed alongside the list.
            return (new StatusMessage(statusMessagesElement, 1));


        }


    }
    /// <summary>
    /// Sister case to TD_8_3_39 that checks one SRQ/en packet instead of a sequence. It verifies
    /// that the packet's parameter value decodes to 3 and that its reply is GRQ_MPRU.
    /// </summary>
    class TD_8_3_38_TEST_PTX_CPX_NEG_S10_NAK_001 : iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }

        }
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Same setup as the other cases: a shared communication object and an empty capture list.
        /// </summary>
        public TD_8_3_38_TEST_PTX_CPX_NEG_S10_NAK_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnResult = false;


            ObjComm.Start_Service(testCase.TestId, null, false, 223);


            if (testCase.TestResultObject.m_IsSelected)
            {
                // Case number 38 is passed to the tester. The rest of the configuration and
                // interaction sequence matches the 39 case.
                ObjComm.StartTestCase_V_1_3(38, CoilType.SIMPLE_AB, SectionID.ALL, false, true, null, false, -1, true, 0, false, false, -1);

                ObjComm.Pol_UserInteractions(TestAction.RESTART, CoilType.SIMPLE_A, true, true, false);

                //User or Auto interaction with coil Goes here
                ObjComm.Pol_UserInteractions(TestAction.EN_ACTION, CoilType.SIMPLE_AB, true, true, false);

                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.SIMPLE_AB));


            }

            ObjComm.Stop_Service(testCase.TestId, null, false);
            return blnResult;

        }

        /// <summary>
        /// Validates only the first capture. Without any capture, the top-level result is marked
        /// NO_TEST_MSGS_AVAILABLE.
        /// </summary>
        public bool ValidateTest()
        {
            bool returnValue = false;
            if (this.qIvalidationhelpers.Count > 0)
            {
                returnValue = ValidateTest(testCase.TestResultObject, this.qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NO_TEST_MSGS_AVAILABLE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return returnValue;
        }


        /// <summary>
        /// Produces at most two sub-results, the negotiation phase and the SRQ/en check. The SRQ/en
        /// result is updated twice: first for the parameter value, then for the reply type.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {


            bool returnValue = false;
            try
            {
                QITestResult qITest_NegotiationPhase = new QITestResult("TD_8_3_38 : Verify Negotiation Phase", 1);
                QITestResult qITest_GRQ_EN = new QITestResult("TD_8_3_38 : Verify Response of SRQ/en data packet", 2);

                // The national id TD_8_3_44 is used for both CPX_National and CPX_DRX_National.
                if (QIHelper.QIAppmode == QIAppMode.CPX_National || QIHelper.QIAppmode == QIAppMode.CPX_DRX_National)
                {
                    qITest_NegotiationPhase = new QITestResult("TD_8_3_44 : Verify Negotiation Phase", 1);
                    qITest_GRQ_EN = new QITestResult("TD_8_3_44 : Verify Response of SRQ/en data packet", 2);
                }

                QIPhaseControl PingPhase = null;
                // Phase selection matches the 39 case, except in the fallback below.
                QIPhaseControl ExpectedPingPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_Phase_Type);
                if (ExpectedPingPhase != null)
                    PingPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Possible_Negotiation_Phase_Type, ExpectedPingPhase.index);
                else
                {
                    // Fallback search keys on SRQ_EN_Parameter_Value 3, not SRQ_EN_Parameter 0. It
                    // tries the true flag first and the false flag only if that finds nothing.
                    if (ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Possible_Negotiation_Phase_Type, MsgType.GRQ_EN, 3, MsgDecodedEnum.SRQ_EN_Parameter_Value, true) != null)
                        PingPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Possible_Negotiation_Phase_Type, MsgType.GRQ_EN, 3, MsgDecodedEnum.SRQ_EN_Parameter_Value, true);
                    else
                        PingPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Possible_Negotiation_Phase_Type, MsgType.GRQ_EN, 3, MsgDecodedEnum.SRQ_EN_Parameter_Value, false);
                }


                if (PingPhase != null)
                {

                    qITest_NegotiationPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITest_NegotiationPhase);


                    // Picks the GRQ_EN whose SRQ_EN_Parameter is 0 from the chosen phase, then
                    // reads its decoded SRQ_EN_Parameter_Value element.
                    QIMsg Exp_EN = ObjComm.objhelper.GetExpectedQIMessage(PingPhase.qIMsgs, MsgType.GRQ_EN, MsgDecodedEnum.SRQ_EN_Parameter, 0);
                    QIMsgElement qIMsgElement = null;
                    if (Exp_EN != null)
                        qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(Exp_EN.iMsgElements, MsgDecodedEnum.SRQ_EN_Parameter_Value);
                    if (qIMsgElement != null)
                    {
                        // Exact comparison with 3.0. For example, a decoded 3 gives PASS and a
                        // decoded 2 gives FAIL. When the element is missing, this step is skipped
                        // and no value description is added.
                        if (qIMsgElement.DecodedVal == 3.0)
                            qITest_GRQ_EN.UpdateTestResult(TestResult.PASS);
                        else
                            qITest_GRQ_EN.UpdateTestResult(TestResult.FAIL);
                        qITest_GRQ_EN.UpdateTestDesc("Tester sent SRQ/en Parameter value is " + qIMsgElement.ParamValue.ToString() + " observed at " + StaticHelpers.FormatTime(Exp_EN.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_GRQ_EN, Exp_EN.GlobalPktIndex, Exp_EN.dStartTime, Exp_EN.dStopTime);
                    }
                    // The reply check runs whenever the packet exists, even if its value element
                    // could not be decoded. It calls UpdateTestResult on the same sub-result
                    // again.
                    if (Exp_EN != null)
                    {

                        // The reply is searched for in the whole capture, keyed on the packet
                        // found above.
                        QIMsg Resp_EN = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, Exp_EN, MsgDecodedEnum.DRV_HAB_LpModePropA);
                        if (Resp_EN != null)
                        {
                            if (Resp_EN.msgType == MsgType.GRQ_MPRU)
                                qITest_GRQ_EN.UpdateTestResult(TestResult.PASS);
                            else
                                qITest_GRQ_EN.UpdateTestResult(TestResult.FAIL);
                            qITest_GRQ_EN.UpdateTestDesc("Logged response for SRQ/en data packet is " + Resp_EN.msgType.ToString());


                        }
                        else
                        {
                            qITest_GRQ_EN.UpdateTestResult(TestResult.NO_TEST_MSGS_AVAILABLE);
                            qITest_GRQ_EN.UpdateTestDesc("No response is detected for SRQ/en data packet, Verify the set and rerun.");
                        }


                    }
                    else
                    {
                        // Without the SRQ/en packet, the sub-result is marked as missing messages
                        // rather than failed.
                        qITest_GRQ_EN.UpdateTestResult(TestResult.NO_TEST_MSGS_AVAILABLE);
                        qITest_GRQ_EN.UpdateTestDesc("Tester unable to send SRQ/en data packet, Verify the setup and rerun.");
                    }

                    qITest.AddTest(qITest_GRQ_EN);
                }
                else
                {
                    // The early exit adds only the negotiation sub-result and returns false.
                    qITest_NegotiationPhase.UpdateTestResult(TestResult.NO_TEST_MSGS_AVAILABLE);
                    qITest_NegotiationPhase.UpdateTestDesc("Could not find SRQ/en with parameter set to 3");
                    qITest.AddTest(qITest_NegotiationPhase);
                    return false;
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AllLogs_MajorInfo, testCase.TestId + " --> ValidateTest()" + ex); }
            return returnValue;

        }
        /// <summary>
        /// Wait criteria for this case: one GRQ_EN element with texts about a single SRQ/en packet.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessagesElement = new List<StatusMessageElement>();

            StatusMessageElement elementToAdd = new StatusMessageElement(MsgType.GRQ_EN, false, 1, MsgDecodedEnum.DRV_HAB_LpModePropA);
            elementToAdd.strReceivedExpData = "Tester sent SRQ/en data packet.";
            elementToAdd.strNotreceivedExpData = "Tester yet to send SRQ/en data packet, please adjust the coil!";


            statusMessagesElement.Add(elementToAdd);
            return (new StatusMessage(statusMessagesElement, 1));


        }


    }

    /// <summary>
    /// Test case that reads the potential power from a PT_CAP reply. It then checks the replies to
    /// Specific Requests for every guaranteed-power step from 63 down to 1 against that value.
    /// </summary>
    class TD_8_3_19_TEST_PTX_CPX_NEG_S08_GPX_005 : iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }

        }
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// Binds the shared communication object and starts an empty capture list.
        /// </summary>
        public TD_8_3_19_TEST_PTX_CPX_NEG_S08_GPX_005()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);

            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool blnResult = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Case number 19 is passed to the tester, with the same coil interactions as the
                // other cases.
                ObjComm.StartTestCase_V_1_3(19, CoilType.SIMPLE_AB, SectionID.ALL, false, true, null, false, -1, true, 0, false, false, -1);

                ObjComm.Pol_UserInteractions(TestAction.RESTART, CoilType.SIMPLE_A, true, true, false);

                //User or Auto interaction with coil Goes here
                ObjComm.Pol_UserInteractions(TestAction.EN_ACTION, CoilType.SIMPLE_AB, true, true, false);

                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.SIMPLE_AB));
            }

            ObjComm.Stop_Service(testCase.TestId, null, false);
            return blnResult;
        }


        public bool ValidateTest()
        {
            bool returnValue = false;
            if (this.qIvalidationhelpers.Count > 0)
            {
                returnValue = ValidateTest(testCase.TestResultObject, this.qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NO_TEST_MSGS_AVAILABLE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return returnValue;
        }

        /// <summary>
        /// Records the negotiation phase and the potential-power lookup, then adds 63 per-power
        /// sub-results. The numbering of the fixed results starts at 2 here.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool returnValue = false;
            try
            {
                QITestResult qITest_NegotiationPhase = new QITestResult("TD_8_3_19 : Verify Negotiation Phase", 2);
                QITestResult qITest_VerifySRQInsertedSeq = new QITestResult("TD_8_3_19 : Verify Inserted Packet sequence", 3);
                QITestResult qITestGRQRequestwithGP = new QITestResult("TD_8_3_19 : Verify Response of Inserted data packet Sequence", 4);


                // There is only one way to find the phase: a possible-negotiation phase with a
                // GRQ_EN whose SRQ_GP_Parameter_Value is 1, searched with the false flag. There is
                // no power-phase route.
                QIPhaseControl NTphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Possible_Negotiation_Phase_Type, MsgType.GRQ_EN, 1, MsgDecodedEnum.SRQ_GP_Parameter_Value, false);

                if (NTphase != null)
                {
                    qITest_NegotiationPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITest_NegotiationPhase);
                    List<QIMsg> qIMsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(NTphase.qIMsgs, MsgType.GRQ_EN);
                    // Collects DCDC_Request packets in the phase. These are scanned for the one
                    // carrying the capability request.
                    List<QIMsg> SRQ_PT_Sent = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(NTphase.qIMsgs, MsgType.DCDC_Request);

                    QIMsg SRQ_GPP = null;

                    // Stays 0 when no matching request or reply is found. In that case every power
                    // step below expects GRQ_MPRU.
                    double potentialPower = 0;

                    double potentialPowerRqstd = 0;
                    // Every request whose SRQ_EN_Parameter decodes to 49 is processed. If several
                    // match, the last one with a reply sets potentialPower and the sequence
                    // result.
                    foreach (QIMsg qIMsg_SRQ in SRQ_PT_Sent)
                    {
                        QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsg_SRQ.iMsgElements, MsgDecodedEnum.SRQ_EN_Parameter);

                        if (qIMsgElement.DecodedVal == 49)
                        {

                            SRQ_GPP = qIMsg_SRQ;
                            // Looks up the reply within the negotiation phase only.
                            QIMsg GRQ_CAP = ObjComm.objhelper.GetQImessageResponse(NTphase.qIMsgs, SRQ_GPP, MsgDecodedEnum.DRV_HAB_LpModePropA);
                            if (GRQ_CAP != null)
                            {
                                // Potential power is the decoded value of the reply's PotPwr
                                // field, and it is compared directly with the raw step values
                                // below.
                                qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(GRQ_CAP.iMsgElements, MsgDecodedEnum.DRQ_CAP_PropB_Byte2Bit5To0_PotPwr);
                                potentialPower = qIMsgElement.DecodedVal;
                                qITest_VerifySRQInsertedSeq.UpdateTestResult(TestResult.PASS);
                                qITest_VerifySRQInsertedSeq.UpdateTestDesc("Potential power obtained from PT_CAP data packet is " + potentialPower.ToString("0.##"));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_VerifySRQInsertedSeq, GRQ_CAP.GlobalPktIndex, GRQ_CAP.dStartTime, GRQ_CAP.dStopTime);
                            }
                            else
                            {
                                qITest_VerifySRQInsertedSeq.UpdateTestResult(TestResult.NO_TEST_MSGS_AVAILABLE);
                                qITest_VerifySRQInsertedSeq.UpdateTestDesc("No response is generated by GRQ_CAP, observed at" + StaticHelpers.FormatTime(SRQ_GPP.dStartTime, Units.MILLI));
                            }
                        }

                    }


                    // Added even when no matching request was found. In that case the result
                    // carries no update from this loop.
                    qITest.AddTest(qITest_VerifySRQInsertedSeq);
                    List<QIMsg> GRQ_MPR_Response = new List<QIMsg>();
                    foreach (QIMsg qIMsg_SRQ_PT in qIMsgs)
                    {
                        QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsg_SRQ_PT.iMsgElements, MsgDecodedEnum.SRQ_EN_Parameter);
                        if (qIMsgElement.DecodedVal == 1)
                            GRQ_MPR_Response.Add(qIMsg_SRQ_PT);
                    }



                    MsgType Congruent = MsgType.Unknown;

                    // Walks the step values 63 down to 1, giving 63 sub-results. The title shows
                    // step/2 watts, so 63 is shown as 31.5W and 1 as 0.5W.
                    for (int powerRequred_bits = 63; powerRequred_bits > 0; powerRequred_bits--)
                    {
                        Congruent = MsgType.GRQ_MPRA;
                        double currentPower = powerRequred_bits;

                        // The expected reply is GRQ_MPRA when the step is at most potentialPower,
                        // and GRQ_MPRU otherwise. For example, with potentialPower 30, steps 31–63
                        // expect GRQ_MPRU and steps 1–30 expect GRQ_MPRA.
                        if (currentPower > potentialPower)
                            Congruent = MsgType.GRQ_MPRU;
                        QITestResult qiSrqValidate = new QITestResult("Specific Request with Guaranteed Power " + (powerRequred_bits / (2.0)).ToString("#0.##") + "W");
                        // Checks the phase for a Specific Request whose SRQ_GP_Parameter_Value
                        // equals this step, and records whether its reply matches the single
                        // expected type.
                        ObjComm.objhelper.ValidateSpecificRequest(NTphase, qiSrqValidate, new List<MsgType> { Congruent }, MsgDecodedEnum.SRQ_GP_Parameter_Value, powerRequred_bits, false);
                        qITest.AddTest(qiSrqValidate);
                    }



                }
                else
                {
                    // Without the phase, only the negotiation result is added and none of the
                    // power steps are reported.
                    qITest_NegotiationPhase.UpdateTestResult(TestResult.NO_TEST_MSGS_AVAILABLE);
                    qITest_NegotiationPhase.UpdateTestDesc("BSUT could not enter into Negotiation phase with expected data packets, Verify the setup and rerun.");
                    qITest.AddTest(qITest_NegotiationPhase);
                }





            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AllLogs_MajorInfo, testCase.TestId + " --> ValidateTest()" + ex); }
            return returnValue;



        }

        /// <summary>
        /// Wait criteria: one GRQ_EN element, with texts about SRQ packets in general.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessagesElement = new List<StatusMessageElement>();

            StatusMessageElement elementToAdd = new StatusMessageElement(MsgType.GRQ_EN, false, 1, MsgDecodedEnum.DRV_HAB_LpModePropA);
            elementToAdd.strReceivedExpData = "Tester sent SRQ data packets.";
            elementToAdd.strNotreceivedExpData = "Tester yet to send SRQ data packets, please adjust the coil!";


            statusMessagesElement.Add(elementToAdd);
            return (new StatusMessage(statusMessagesElement, 1));


        }



    }
}
