/*
 * Runs one MPP power transfer test that takes a receiver from restricted mode into full power,
 * then grades the captured packet trace against a set of sub-results. ExecuteTestcase starts the
 * service, starts the MPP test and sends two user interactions, waits for messages, and stores the
 * capture as one QIvalidationhelper. ValidateTest hands the first stored helper to
 * ValidateSubTest. ValidateSubTest uses obj_MPPhelper to find the ID/configuration phases, the
 * power transfer phase and the later negotiation and reconfiguration phases, and adds one result
 * per check to the passed-in result object. Most checks depend on the phase found by the check
 * before, so a missing phase or packet ends that chain with an Error result and a setup hint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using TestResultObj = QiDataResultsModel.QITestResult;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Power_Transfer_Phase
{
    /// <summary>
    /// Overrides of TCExecutionAbstract for this case. The captured trace passes from
    /// ExecuteTestcase to ValidateTest through the inherited qIvalidationhelpers list, so execution
    /// has to run before validation for the list to hold anything.
    /// </summary>
    public class MPP_PTX_CPX_POW_RESTRICTED_TO_FULL_POWERON : TCExecutionAbstract
    {
        /// <summary>
        /// Empty override: no step runs before execution for this case.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// Always lets validation go ahead. The check for an empty capture is made in ValidateTest
        /// instead.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Captures the trace for this case. Start_Service and Stop_Service bracket the method on
        /// both the selected and unselected paths. Only a selected case appends a helper, and
        /// ValidateTest depends on that helper.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRet = false;
            ObjComm.Start_Service(testCase.TestId);

            // An unselected case skips the capture and appends nothing, so an empty helper list
            // leads ValidateTest to report Error.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The CPP coil type is used for the test start, the restricted-to-full interaction
                // and the validation helper. The characterization interaction is the only call
                // here that is sent with User_MPP.
                CoilType coil = CoilType.CPP;
                // Starts the MPP test in the power transfer phase. The cast converts the
                // MppTestCase_Phase value to the MPP_TestCase_Phase parameter type. The timeout
                // value is passed as given.
                ObjComm.startTestCase_MPP(Timeout: 9
                            , coiltype: coil
                            , mPP_TestCase_Phase: (MPP_TestCase_Phase)MppTestCase_Phase.Power_Transfer_Phase);

                // Order of steps: the characterization action comes first, then the
                // restricted-to-full action, and both come before the wait below, so the collected
                // messages cover the session after both actions.
                ObjComm.Pol_UserInteractions(TestAction.StartWPC_PTMCharacterization, coiltype: CoilType.User_MPP);

                // Uses the CPP coil chosen above, unlike the characterization call before it.
                ObjComm.Pol_UserInteractions(TestAction.StartWPC_RestrictedToFull, coiltype: coil);

                // Waits for valid messages. It passes the current firmware message update count as
                // the starting count and an empty status message with zero as the expected status.
                // The two leading numbers are passed as given.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                //get data
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest1, coil));

            }
            // Runs on both the selected and unselected paths, pairing with Start_Service above.
            ObjComm.Stop_Service(testCase.TestId);
            return bRet;
        }

        /// <summary>
        /// Grades only the first captured helper; any further entries in qIvalidationhelpers are
        /// ignored. With no helper it records Error and a rerun hint instead of calling
        /// ValidateSubTest.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bRet = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // The case's own result object is passed as testobj, so every sub-result
                // ValidateSubTest adds ends up on testCase.TestResultObject.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's own current TestResult back into UpdateTestResult after all
                // sub-results are attached.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty helper list means nothing was captured, so the case gets Error rather
                // than FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
            }
            return bRet;
        }
        /// <summary>
        /// Grades one captured trace. It builds ten named sub-results and adds them to testobj as
        /// each check finishes. Each check reads the helper's phase list, its message list or its
        /// firmware assertion list. The index of the phase found in one step becomes the starting
        /// index for the next search, so the checks follow the trace in order. A failed lookup
        /// stops the checks that depend on it, so the number of results added changes with how far
        /// the trace gets.
        /// </summary>
        public override bool ValidateSubTest(TestResultObj testobj, QIvalidationhelper QiPktData)
        {
            bool bRet = false;
            // Every sub-result name starts with the spec test ID, so each line of the report
            // carries that ID. The second constructor argument is passed as given and is shared by
            // some results.
            TestResultObj t_Result1 = new TestResultObj(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID and XID packets at 128kHz sequence", 1);
            TestResultObj t_Result2 = new TestResultObj(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID and XID packets at 360kHz sequence", 2);
            TestResultObj t_Result2a = new TestResultObj(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTX remove power signal and reping at 360kHz", 2);
            TestResultObj t_Result3 = new TestResultObj(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase", 3);
            TestResultObj t_Result4 = new TestResultObj(testCase.TestDetailsfromSpecVersion._testID + " : Verify tresponse", 3);
            TestResultObj t_Result5 = new TestResultObj(testCase.TestDetailsfromSpecVersion._testID + " : Verify target load", 7);
            TestResultObj t_Result6 = new TestResultObj(testCase.TestDetailsfromSpecVersion._testID + " : Verify FSK pattern and renego packet", 4);
            TestResultObj t_Result7 = new TestResultObj(testCase.TestDetailsfromSpecVersion._testID + " : Verify TPR packet and it's response", 5);
            TestResultObj t_Result8 = new TestResultObj(testCase.TestDetailsfromSpecVersion._testID + " : Verify power signal removal", 6);
            TestResultObj t_Result9 = new TestResultObj(testCase.TestDetailsfromSpecVersion._testID + " : Verify Uro expected to remain above 7V (pk-pk)", 6);

            // An exception inside the checks is caught and logged below. Sub-results already added
            // to testobj stay in place; those not reached yet are never added.
            try
            {
                // With no phases there is nothing to search, so only t_Result1 is reported, as
                // Error.
                if (QiPktData.QIPhaseControl.Count > 0)
                {
                    //----------------id and configuration Phase_128khz * (PT sequence)----------------
                    int ptPhase_index = 0;
                    int qIPhase_ID_360 = 0;
                    // The power transfer phase is found first because its index limits the search
                    // for the ID phases. The helper is asked for a PropLevelCtrlPhase that holds a
                    // Control_Error, starting from index 0.
                    QIPhaseControl PT_Phase_1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl,
                                                                                                                            Phase_Type.PropLevelCtrlPhase,
                                                                                                                            0,
                                                                                                                            0,
                                                                                                                            MsgType.Control_Error);
                    // If no power transfer phase is found, the last phase's index is used as the
                    // limit instead, so the ID phase search still covers the whole capture.
                    ptPhase_index = PT_Phase_1?.index ?? QiPktData.QIPhaseControl.Last().index;
                    // The 360 kHz ID phase is the last ID/configuration phase at or before that
                    // limit that holds an extended identification (XID) packet. Example: phases at
                    // index 2 (ID with XID), 5 (ID with XID) and 8 (power transfer) give a limit
                    // of 8. Index 5 is chosen here, and the search below picks index 2 as the 128
                    // kHz phase.
                    QIPhaseControl QIPhase_360khz = QiPktData.QIPhaseControl.FindLast(x => x.index <= ptPhase_index &&
                                                                                            x.PhaseType == Phase_Type.IDnConfigPhase &&
                                                                                            x.qIMsgs.Find(y => y.msgType == MsgType.SingleModeExtendedIdentificationPkt) != null);

                    //mapping single mode id and configuration phase
                    qIPhase_ID_360 = QIPhase_360khz?.index ?? QiPktData.QIPhaseControl.Last().index;
                    //freq switch from 128 to 360 here
                    QIPhaseControl QIPhase_128khz = QiPktData.QIPhaseControl.FindLast(x => x.index < qIPhase_ID_360 &&
                                                                                            x.PhaseType == Phase_Type.IDnConfigPhase &&
                                                                                            x.qIMsgs.Find(y => y.msgType == MsgType.SingleModeExtendedIdentificationPkt) != null);
                    // The 128 kHz phase is searched strictly before the 360 kHz one. If only one
                    // ID phase with an XID exists, the swap treats it as the 128 kHz phase and
                    // clears the 360 kHz slot. In the example above, a trace with only index 2
                    // grades index 2 as the 128 kHz sequence, and t_Result2 reports that the 360
                    // kHz phase was not found.
                    if (QIPhase_128khz == null)
                    {
                        QIPhase_128khz = QIPhase_360khz;
                        QIPhase_360khz = null;
                    }

                    //---single mode id and configuration phase verification---
                    if (QIPhase_128khz != null)
                    {
                        //pass id phase to phase obj to verify id and cfg packets
                        QIMsg Idpkt1_1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIPhase_128khz.qIMsgs, MsgType.SingleModeIDenticationPkt, MsgDecodedEnum.SpecMajorVersion);
                        // The ID packet is found by its SpecMajorVersion field. If it is missing,
                        // the XID lookup is skipped and t_Result1 becomes Error.
                        if (Idpkt1_1 != null)
                        {
                            // The helper decides pass or fail for the ID packet and writes it into
                            // t_Result1. The XID check below writes into the same result, so both
                            // packets share one verdict.
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(t_Result1, Idpkt1_1, -1);
                            // The XID packet is found by its VendorID field, with a trailing
                            // argument of 1. The 360 kHz phase below uses the same lookup.
                            QIMsg xidPkt1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIPhase_128khz.qIMsgs, MsgType.SingleModeExtendedIdentificationPkt, MsgDecodedEnum.VendorID, 1);
                            if (xidPkt1 != null)
                            {
                                //Verify XID packet
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(t_Result1, xidPkt1);
                            }
                            else
                            {
                                // Missing packets are graded Error with a setup hint throughout
                                // this method. FAIL is used only for the power signal removal
                                // outcome and a low Uro reading.
                                t_Result1.UpdateTestResult(TestResult.Error);
                                t_Result1.UpdateTestDesc("Tester did not send XID packet, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            t_Result1.UpdateTestResult(TestResult.Error);
                            t_Result1.UpdateTestDesc("Tester did not send identification packet, verify setup and rerun.");
                        }

                        //Update Test result with mapping
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t_Result1,
                                                                            QIPhase_128khz.qIMsgs.First().GlobalPktIndex,
                                                                            QIPhase_128khz.qIMsgs.First().dStartTime,
                                                                            QIPhase_128khz.qIMsgs.Last().dStopTime);
                        // The mapping above runs after the pass branch and both error branches. It
                        // spans from the phase's first packet index and start time to its last
                        // packet's stop time, so t_Result1 points at the whole 128 kHz phase.
                        testobj.AddTest(t_Result1);

                        //----id and configuration phase * (PT sequence) in 360khz
                        QIPhaseControl QIPhase_360khzPT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl,
                                                                                   Phase_Type.ReconfigureQIphase,
                                                                                   QIPhase_128khz.index,
                                                                                   0,
                                                                                   MsgType.RCE);
                        // Power removal at 360 kHz needs a ReconfigureQIphase holding an RCE after
                        // the 128 kHz phase. It must be followed by a FODandTreTest phase holding
                        // a digital ping. Both phases are needed for t_Result2a to pass.
                        if (QIPhase_360khzPT != null)
                        {
                            // Searching from the reconfigure phase's index keeps the reping after
                            // the removal in trace order.
                            QIPhaseControl QIPhase_PowerSigRem360khzPT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl,
                                                                                 Phase_Type.FODandTreTest,
                                                                                 QIPhase_360khzPT.index,
                                                                                 0,
                                                                                 MsgType.DigitalPing);
                            if (QIPhase_PowerSigRem360khzPT != null)
                            {
                                // On pass, the mapping spans from the reconfigure phase's first
                                // packet to the stop time of the reping phase's first packet.
                                t_Result2a.UpdateTestResult(TestResult.PASS);
                                t_Result2a.UpdateTestDesc("PTx removed Power signal and reping at 360kHz");
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t_Result2a,
                                                                        QIPhase_360khzPT.qIMsgs.First().GlobalPktIndex,
                                                                        QIPhase_360khzPT.qIMsgs.First().dStartTime,
                                                                        QIPhase_PowerSigRem360khzPT.qIMsgs.First().dStopTime);
                            }
                            else
                            {
                                // A removal without a reping still ends in Error.
                                t_Result2a.UpdateTestDesc("PTx is failed to reping in 360kHz, verify setup and rerun");
                                t_Result2a.UpdateTestResult(TestResult.Error);
                            }

                        }
                        else
                        {
                            // No reconfigure phase means no removal was seen, so the reping search
                            // is skipped.
                            t_Result2a.UpdateTestDesc("PTx is failed to remove Power signal, verify setup and rerun");
                            t_Result2a.UpdateTestResult(TestResult.Error);
                        }
                        // t_Result2a is added only when a 128 kHz phase exists. Otherwise the
                        // branch below reports t_Result1 alone and 2a is left out.
                        testobj.AddTest(t_Result2a);
                    }
                    else
                    {
                        // Reached only when neither ID search matched, because the swap above
                        // fills the 128 kHz slot whenever either phase exists.
                        t_Result1.UpdateTestResult(TestResult.Error);
                        t_Result1.UpdateTestDesc("PTx did not enter identification and configuration phase, verify setup and rerun.");
                        testobj.AddTest(t_Result1);
                    }

                    // The 360 kHz sequence goes into t_Result2. It uses the same ID and XID
                    // lookups as the 128 kHz sequence, plus a power control hold-off (PCH) check
                    // once the XID is found.
                    if (QIPhase_360khz != null)
                    {
                        //pass id phase to phase obj to verify id and cfg packets
                        QIMsg Idpkt1_2 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIPhase_360khz.qIMsgs, MsgType.SingleModeIDenticationPkt, MsgDecodedEnum.SpecMajorVersion);
                        // A missing ID packet skips both the XID and the PCH checks.
                        if (Idpkt1_2 != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(t_Result2, Idpkt1_2, -1);
                            QIMsg xidPkt1_2 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QIPhase_360khz.qIMsgs, MsgType.SingleModeExtendedIdentificationPkt, MsgDecodedEnum.VendorID, 1);
                            if (xidPkt1_2 != null)
                            {
                                //Verify XID packet
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(t_Result2, xidPkt1_2);

                                //Verify PCH packet (must send PCH packet with 20ms pch off value)
                                QIMsg quPktPCH = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(QIPhase_360khz, MsgType.Power_Control_Hold_off, 1);
                                // The PCH packet is taken from the 360 kHz phase by the helper.
                                // The trailing 1 is passed as given.
                                if (quPktPCH != null)
                                {
                                    //Check pch off request PowerTransferReqModePacket
                                    QIMsgElement quEle = quPktPCH.iMsgElements.GetMsgElement(MsgDecodedEnum.PowerControlHoldoffReqModeField);
                                    // If the PCH packet has no hold-off field, t_Result2 keeps
                                    // whatever the ID and XID checks wrote and gets no PCH
                                    // description.
                                    if (quEle != null)
                                    {
                                        // Only a decoded hold-off of exactly 20 passes. For
                                        // example, 20 gives PASS, while 15 or 25 gives Error. The
                                        // value is written into the description either way, and
                                        // this verdict replaces the one the XID check left.
                                        if (quEle.DecodedVal == 20)
                                            t_Result2.UpdateTestResult(TestResult.PASS);
                                        else
                                            t_Result2.UpdateTestResult(TestResult.Error);

                                        t_Result2.UpdateTestDesc($" PRX PCH off value {quEle.DecodedVal}ms.");
                                    }
                                }
                                else
                                {
                                    // A missing PCH packet overrides the ID and XID verdicts with
                                    // Error.
                                    t_Result2.UpdateTestResult(TestResult.Error);
                                    t_Result2.UpdateTestDesc("PCH packet was not sent in Identification phase, verify setup and rerun.");
                                }
                            }
                            else
                            {
                                t_Result2.UpdateTestResult(TestResult.Error);
                                t_Result2.UpdateTestDesc("XID packet was not found in 360kHz sequence, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            t_Result2.UpdateTestResult(TestResult.Error);
                            t_Result2.UpdateTestDesc("Identification packet was not found in 360kHz sequence, verify setup and rerun.");
                        }

                        // After every branch, t_Result2 is mapped to the whole 360 kHz phase, from
                        // the first packet's start to the last packet's stop, just like t_Result1.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t_Result2,
                                                                            QIPhase_360khz.qIMsgs.First().GlobalPktIndex,
                                                                            QIPhase_360khz.qIMsgs.First().dStartTime,
                                                                            QIPhase_360khz.qIMsgs.Last().dStopTime);
                        testobj.AddTest(t_Result2);
                    }
                    else
                    {
                        // This branch is also taken when the swap above moved the only ID phase
                        // into the 128 kHz slot.
                        t_Result2.UpdateTestResult(TestResult.Error);
                        t_Result2.UpdateTestDesc("Identification phase in 360kHz sequence was not found, verify setup and rerun.");
                        testobj.AddTest(t_Result2);
                    }


                    //----------phase3:power transfer phase  - Power_Transfer_Phase------
                    if (PT_Phase_1 != null)
                    {
                        // Finds the last LoadRampStart firmware assertion that lies strictly
                        // between the first and last messages of the power transfer phase,
                        // compared by message index. It is stored as loadRampEnd.
                        AssersionMsg loadRampEnd = QiPktData.FWassersionMsgs.FindLast(x => x.iMsgInd > PT_Phase_1.qIMsgs.First().iMsgInd &&
                                                                                        x.msgType == MsgType.LoadRampStart &&
                                                                                        x.iMsgInd < PT_Phase_1.qIMsgs.Last().iMsgInd);
                        // Without that assertion, stabilization, target load, T_response,
                        // renegotiation and TPR checks are all skipped.
                        if (loadRampEnd != null)
                        {
                            //Verify Power stabilizes in Power tranfer phase:--------
                            //Not verified as of yet, we made it pass
                            AssersionMsg xceIdeal = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > loadRampEnd.iMsgInd && x.msgType == MsgType.XpwrChangeSuccess);
                            if (xceIdeal != null)
                            {
                                // t_Result3 is mapped to the xceIdeal assertion itself, with the
                                // formatted time in the description.
                                t_Result3.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t_Result3,
                                                                                        xceIdeal,
                                  $"Power transfer stabilized at {StaticHelpers.FormatTime(xceIdeal.dStartTime, Units.MILLI)}.");
                                // t_Result3 is added here on success. Every check that follows
                                // uses xceIdeal as its reference point.
                                testobj.AddTest(t_Result3);

                                //t_response values will not ensure this, as this is valid only when tester must send xid packet
                                //power transfer has to be stabilized for 15s
                                //now need to collect data for 15s from load ramp end to measure target load of 5w

                                //--------15s data is scanned to get the power over 15s and get the minimum value as stable rectified power value----
                                //CE packet before xceIdeal
                                QIMsg ceBfrXceIdeal = ObjComm.obj_MPPhelper.Get_CEpkt_before_xcevIdealAssertion(PT_Phase_1.qIMsgs, xceIdeal);
                                // The control error packet before xceIdeal anchors the target load
                                // window. The helper reads stable rectified values starting at
                                // that packet's start time and returns them through out
                                // parameters.
                                if (ceBfrXceIdeal != null)
                                {
                                    // The zero starting values are replaced by the out arguments
                                    // of the two helper calls below.
                                    double percntSupprt = 0, avgsupport = 0, minSup = 0, maxSup = 0;
                                    double targetloadn = 0;
                                    double minPwrAllwd = 0, maxPwrAllwd = 0;
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(ceBfrXceIdeal.dStartTime,
                                                                                                out minSup,
                                                                                                out maxSup,
                                                                                                out percntSupprt,
                                                                                                out avgsupport,
                                                                                                out targetloadn);

                                    // The tolerance helper is called with 5 and 5 and returns an
                                    // allowed minimum and maximum. Only the minimum is used in the
                                    // comparison below.
                                    ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5,
                                                                                    5,
                                                                                    out minPwrAllwd,
                                                                                    out maxPwrAllwd);

                                    //supported power should be atleast 90% avg(15s) > 4.5 w
                                    t_Result5.UpdateTestResult(percntSupprt > minPwrAllwd ? TestResult.PASS : TestResult.Error);
                                    // To pass, percntSupprt must be strictly greater than
                                    // minPwrAllwd; an equal value counts as Error. The mapping
                                    // uses avgsupport as its start and avgsupport plus targetloadn
                                    // as its end. The description formats avgsupport as a
                                    // millisecond time.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t_Result5,
                                                                                        ceBfrXceIdeal.GlobalPktIndex,
                                                                                        avgsupport,
                                                                                        avgsupport + targetloadn,
                                                                                       $"{(t_Result5.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached")} " +
                                                                                       $"at {StaticHelpers.FormatTime(avgsupport, Units.MILLI)}");

                                }
                                else
                                {
                                    // Without that control error packet, no window is read and
                                    // t_Result5 becomes Error.
                                    t_Result5.UpdateTestDesc("CE packet was not found before Power stabilises");
                                    t_Result5.UpdateTestResult(TestResult.Error);
                                }
                                // t_Result5 is added after both the measured branch and the
                                // missing-packet branch.
                                testobj.AddTest(t_Result5);

                                //-------------Tresponse verification->sends control error to timeout the session---------------
                                List<QIMsg> CEpkt = PT_Phase_1.qIMsgs.FindAll(x => x.msgType == MsgType.Control_Error &&
                                                                                    x.iMsgInd < xceIdeal.iMsgInd);
                                // T_response is checked for every Control_Error packet in the
                                // power transfer phase whose message index comes before xceIdeal.
                                // The list is in phase order, so First and Last below span the
                                // checked range.
                                if (CEpkt.Count > 0)
                                {
                                    bool isErrorfound = false;
                                    List<double> tresList = new List<double>();
                                    foreach (QIMsg pkt in CEpkt)
                                    {
                                        // The helper returns a list that is read at three
                                        // positions. A -1 in slot 0 is reported as a missing
                                        // response. A -1 in slot 1 is reported along with the
                                        // measured value from slot 2. Otherwise the slot 2 value
                                        // is collected. The false argument is passed as given.
                                        List<double> tresVals = ObjComm.obj_MPPhelper.Verify_tResponse_XCE_HANDLING(PT_Phase_1.qIMsgs, pkt, false);
                                        // The loop stops at the first failing packet, so only that
                                        // packet is mapped into t_Result4.
                                        if (tresVals[0] == -1)
                                        {
                                            t_Result4.UpdateTestResult(TestResult.Error);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t_Result4,
                                                                                                pkt,
                                                                                                "Expected response for control error was not found");
                                            isErrorfound = true;
                                            break;
                                        }

                                        if (tresVals[1] == -1)
                                        {
                                            t_Result4.UpdateTestResult(TestResult.Error);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t_Result4,
                                                                                                pkt,
                                                                                                $"Measured T_response is {StaticHelpers.FormatTime(tresVals[2], Units.MILLI)}");
                                            isErrorfound = true;
                                            break;
                                        }

                                        // Only packets that pass both checks add a value, so
                                        // tresList holds the measured value for each passing
                                        // packet.
                                        tresList.Add(tresVals[2]);
                                    }

                                    // PASS needs no failure and at least one collected value. The
                                    // summary gives the minimum and maximum of the slot 2 values;
                                    // for example, values 4, 6 and 8 give a minimum of 4 and a
                                    // maximum of 8. The limit text is fixed in the description.
                                    if (isErrorfound == false && tresList.Count > 0)
                                    {
                                        t_Result4.UpdateTestResult(TestResult.PASS);
                                        // The mapping runs from the first checked control error's
                                        // start time to the last one's start time.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t_Result4,
                                                                                            CEpkt.First().GlobalPktIndex,
                                                                                            CEpkt.First().dStartTime,
                                                                                            CEpkt.Last().dStartTime,
                                                                                            $"Measured min Tresponse is {StaticHelpers.FormatTime(tresList.Min(), Units.MILLI)}, " +
                                                                                            $"max Tresponse is {StaticHelpers.FormatTime(tresList.Max(), Units.MILLI)}, limit [3ms ~ 10ms].");
                                    }

                                    //--------------Negotiation FSK regonitation: only nescessary for CPP/HPP--------
                                    QIPhaseControl RenegoAck = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl,
                                                                                    Phase_Type.Negotiation_phase,
                                                                                    PT_Phase_1.index,
                                                                                    0,
                                                                                    MsgType.REG);
                                    // Renegotiation is a Negotiation_phase after the power
                                    // transfer phase that holds a REG packet. For t_Result6 to
                                    // pass, the response to that REG packet, found through its
                                    // LastPktIndex field, must be an ACK.
                                    if (RenegoAck != null)
                                    {
                                        //reg response and fsk verification
                                        QIMsg quPkt54 = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(RenegoAck, MsgType.REG, 1);
                                        // The response is searched in the full message list,
                                        // QiPktData.qIMsgs, not only in the renegotiation phase's
                                        // own messages.
                                        QIMsg Pkt54Response = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, quPkt54, MsgDecodedEnum.LastPktIndex);
                                        if (Pkt54Response != null && Pkt54Response.msgType == MsgType.AckResponseMsg)
                                        {
                                            // On pass, t_Result6 is mapped to the ACK response
                                            // rather than to the REG request.
                                            t_Result6.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t_Result6,
                                                                                                Pkt54Response);
                                            testobj.AddTest(t_Result6);

                                            //TPR/ECAP check
                                            //nego phase check
                                            QIPhaseControl Negotiationphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl,
                                                                                                                        Phase_Type.Negotiation_phase,
                                                                                                                        RenegoAck.index);
                                            // A second Negotiation_phase after the renegotiation
                                            // one is graded for TPR (no message type filter is
                                            // passed to the search). The steps are: the ECAP
                                            // packet must be ACKed; a GET with DataField 4 must be
                                            // answered by EPP_ECAP; a GET with DataField 3 by
                                            // EPP_PLAP; a further packet by an ACK; and a hold-off
                                            // packet with value 5 by an ACK. Each missing step
                                            // sets t_Result7 to Error with its own description and
                                            // ends the chain.
                                            if (Negotiationphase != null)
                                            {
                                                //capture ecap packet
                                                QIMsg Ecappkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(Negotiationphase, MsgType.ExtendedCalibrationPkt, 1);
                                                // The ECAP packet is taken from the negotiation
                                                // phase by the helper, with a trailing 1 passed as
                                                // given.
                                                if (Ecappkt != null)
                                                {
                                                    //ECAP responses
                                                    QIMsg ecapResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(Negotiationphase.qIMsgs, Ecappkt, MsgDecodedEnum.LastPktIndex);
                                                    // Its response, found through LastPktIndex within
                                                    // the negotiation phase, must be an ACK.
                                                    if (ecapResponse != null && ecapResponse.msgType == MsgType.AckResponseMsg)
                                                    {
                                                        // Asks for the last Get_Request in the negotiation
                                                        // phase whose DataField is 4. The -1 is passed as
                                                        // given.
                                                        QIMsg quPktGetEcap = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Negotiationphase.qIMsgs,
                                                                    MsgType.Get_Request, MsgDecodedEnum.DataField, 4, -1);
                                                        if (quPktGetEcap != null)
                                                        {
                                                            QIMsg quECAP = ObjComm.obj_MPPhelper.GetQImessageResponse(Negotiationphase.qIMsgs, quPktGetEcap, MsgDecodedEnum.LastPktIndex);
                                                            // Its response must decode as EPP_ECAP. Any other
                                                            // type, or no response, ends the chain with the
                                                            // GET[ECAP] description.
                                                            if (quECAP != null && quECAP.msgType == MsgType.EPP_ECAP)
                                                            {
                                                                // Same lookup with DataField 3; its response must
                                                                // decode as EPP_PLAP.
                                                                QIMsg quPktGetPLAP = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Negotiationphase.qIMsgs,
                                                                MsgType.Get_Request, MsgDecodedEnum.DataField, 3, -1);

                                                                if (quPktGetPLAP != null)
                                                                {
                                                                    QIMsg quPlap = ObjComm.obj_MPPhelper.GetQImessageResponse(Negotiationphase.qIMsgs, quPktGetPLAP, MsgDecodedEnum.LastPktIndex);
                                                                    if (quPlap != null && quPlap.msgType == MsgType.EPP_PLAP)
                                                                    {
                                                                        // Looks up an EPP_PLAP message by its inputFrequency
                                                                        // field, passing 0 and quPlap.iMsgInd as the last
                                                                        // two arguments. The response to the message found
                                                                        // must be an ACK to go on.
                                                                        QIMsg quPktGetFan = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Negotiationphase.qIMsgs,
                                                                            MsgType.EPP_PLAP, MsgDecodedEnum.inputFrequency, 0, quPlap.iMsgInd);
                                                                        if (quPktGetFan != null)
                                                                        {
                                                                            QIMsg quReply = ObjComm.obj_MPPhelper.GetQImessageResponse(Negotiationphase.qIMsgs, quPktGetFan, MsgDecodedEnum.LastPktIndex);
                                                                            if (quReply != null && quReply.msgType == MsgType.AckResponseMsg)
                                                                            {

                                                                                // Takes the last Power_Control_Hold_off packet in
                                                                                // the negotiation phase whose hold-off field decodes
                                                                                // as 5. Without it, t_Result7 reports that no 5 ms
                                                                                // packet was found, and t_Result8 and t_Result9 are
                                                                                // never added.
                                                                                QIMsg SRQ_pch = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Negotiationphase.qIMsgs, MsgType.Power_Control_Hold_off,
                                                                                    MsgDecodedEnum.PowerControlHoldoffReqModeField, 5, -1);
                                                                                if (SRQ_pch != null)
                                                                                {
                                                                                    // The transmitter's answer comes from
                                                                                    // getPTXResponsePattern rather than
                                                                                    // GetQImessageResponse. Only an ACK passes; a null
                                                                                    // answer and a non-ACK answer get different
                                                                                    // descriptions.
                                                                                    QIMsg SrqResp = ObjComm.obj_MPPhelper.getPTXResponsePattern(Negotiationphase.qIMsgs, SRQ_pch);
                                                                                    if (SrqResp != null && SrqResp.msgType == MsgType.AckResponseMsg)
                                                                                    {
                                                                                        t_Result7.UpdateTestResult(TestResult.PASS);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        t_Result7.UpdateTestResult(TestResult.Error);
                                                                                        t_Result7.UpdateTestDesc(SrqResp == null ? "SRQ/pch packet response was not found" :
                                                                                                                                    "Expected ACK response for SRQ/pch packet was not found verify setup and rerun");
                                                                                    }

                                                                                    // t_Result7 is mapped to the SRQ/PCH request
                                                                                    // whichever way the response went.
                                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t_Result7,
                                                                                                                                        SRQ_pch);
                                                                                    testobj.AddTest(t_Result7);

                                                                                    //TES FAN/QUAP: not necessary as of yet
                                                                                    //Power signal removed (FOD and Tre)
                                                                                    QIPhaseControl guPktPT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.ReconfigureQIphase, Negotiationphase.index, 0, MsgType.RCE);
                                                                                    // A reconfigure phase holding an RCE after
                                                                                    // negotiation counts as power signal removal and
                                                                                    // fails t_Result8. Without one, a BatteryCharging
                                                                                    // phase holding a Helo packet after negotiation
                                                                                    // passes it, mapped to that phase's first packet. If
                                                                                    // neither phase is found, t_Result8 fails and is
                                                                                    // mapped to the negotiation phase's last packet.
                                                                                    if (guPktPT == null)
                                                                                    {
                                                                                        //user cannot wait for 15s to remove and punch moreover SRQ packet is received
                                                                                        QIPhaseControl quFODTRe = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.BatteryCharging, Negotiationphase.index, 0, MsgType.HeloPkt);
                                                                                        if (quFODTRe != null)
                                                                                        {
                                                                                            //capturing helo in 128khz means power signal removed from 5w, power punch check
                                                                                            t_Result8.UpdateTestResult(TestResult.PASS);
                                                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t_Result8, quFODTRe.qIMsgs.First());
                                                                                            // The description is set after the mapping, so it is
                                                                                            // the text that remains on the result.
                                                                                            t_Result8.UpdateTestDesc("Restricted to Full MPP mode without removing Power signal");
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            t_Result8.UpdateTestResult(TestResult.FAIL);
                                                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t_Result8, Negotiationphase.qIMsgs.Last());
                                                                                            t_Result8.UpdateTestDesc("MPP Power Transfer phase was not found ");
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // This branch sets no mapping; only the verdict and
                                                                                        // description are set.
                                                                                        t_Result8.UpdateTestResult(TestResult.FAIL);
                                                                                        t_Result8.UpdateTestDesc("Power signal removed");
                                                                                    }
                                                                                    // t_Result8 is added for all three outcomes.
                                                                                    testobj.AddTest(t_Result8);

                                                                                    //Uro measurement between SRQ pkt to end of power transfer phase (power signal removed - due to SRQ packet)
                                                                                    //calculte start and end time of Power transfer phase (1 packet before REG - SRQ packet)
                                                                                    //if less than 7V (in pk-pk) - NOK | Measured Value is M Vpk-pk | FAIL
                                                                                    //get all Uro values after SRQ packet
                                                                                    List<AssersionMsg> uro = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > SRQ_pch.iMsgInd && x.msgType == MsgType.UROPTX);
                                                                                    // The Uro check uses every UROPTX firmware assertion
                                                                                    // whose message index comes after the SRQ/PCH
                                                                                    // packet. If there are none, t_Result9 is Error.
                                                                                    if (uro.Count > 0)
                                                                                    {
                                                                                        double LowestVal = 0;
                                                                                        foreach (AssersionMsg Measurement in uro)
                                                                                        {
                                                                                            // rmsVoltage is divided by 1000 and compared with 7,
                                                                                            // the bound named in the descriptions. For example,
                                                                                            // 6800 gives 6.8 and fails; 7200 gives 7.2 and the
                                                                                            // loop moves on. The loop stops at the first value
                                                                                            // below 7, and that assertion is the one mapped.
                                                                                            LowestVal = Measurement.rmsVoltage / 1000;
                                                                                            if (LowestVal < 7)
                                                                                            {
                                                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t_Result9, Measurement,
                                                                                                    $"Observed Uro is {LowestVal}V lessthan 7V(PK-PK)");
                                                                                                t_Result9.UpdateTestResult(TestResult.FAIL);
                                                                                                break;
                                                                                            }
                                                                                        }

                                                                                        // PASS is set only when no value fell below 7. The
                                                                                        // first assertion is mapped, and its value divided
                                                                                        // by 1000 is stored as the Uro measurement in volts,
                                                                                        // with its start time turned into text.
                                                                                        if (t_Result9.TestResult != TestResult.FAIL)
                                                                                        {
                                                                                            t_Result9.UpdateTestResult(TestResult.PASS);
                                                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t_Result9,
                                                                                                                                                uro[0],
                                                                                                                                               $"Observed Uro is {uro.FirstOrDefault().rmsVoltage / 1000}V above 7V(Pk-Pk)");

                                                                                            //Write Measurement object
                                                                                            testCase.m_MeasurementObj.Add(
                                                                                                MPP_Helper.UpdateMeasurementObj_MPP(
                                                                                                MeasurmentType.UroMPPTX,
                                                                                                uro[0].dStartTime.ToString(),
                                                                                                (uro.FirstOrDefault().rmsVoltage) / 1000,
                                                                                                Measurement_Unit.Volt,
                                                                                                Measurement_Unit_Prefix.unit));
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // No UROPTX assertion after the SRQ/PCH packet means
                                                                                        // nothing was measured.
                                                                                        t_Result9.UpdateTestDesc("Could not able to measure Uro");
                                                                                        t_Result9.UpdateTestResult(TestResult.Error);
                                                                                    }
                                                                                    // t_Result9 is added only on the path where the
                                                                                    // SRQ/PCH packet was found.
                                                                                    testobj.AddTest(t_Result9);
                                                                                }
                                                                                else
                                                                                {
                                                                                    // From here outward, each else branch matches one
                                                                                    // step of the TPR chain, from the innermost step to
                                                                                    // the outermost. Each one adds t_Result7 once with
                                                                                    // the step's own description.
                                                                                    t_Result7.UpdateTestResult(TestResult.Error);
                                                                                    t_Result7.UpdateTestDesc("SRQ/pch packet was not found with value of 5ms, verify setup and rerun");
                                                                                    testobj.AddTest(t_Result7);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                // The response to the packet found by the
                                                                                // inputFrequency lookup was missing or was not an
                                                                                // ACK.
                                                                                t_Result7.UpdateTestResult(TestResult.Error);
                                                                                t_Result7.UpdateTestDesc("PLAP packet response was not found, verify setup and rerun");
                                                                                testobj.AddTest(t_Result7);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // The inputFrequency lookup found no packet before
                                                                            // quPlap.
                                                                            t_Result7.UpdateTestResult(TestResult.Error);
                                                                            t_Result7.UpdateTestDesc("PLAP packet was not found, verify setup and rerun");
                                                                            testobj.AddTest(t_Result7);
                                                                        }

                                                                    }
                                                                    else
                                                                    {
                                                                        // The GET with DataField 3 got no response, or a
                                                                        // response that was not EPP_PLAP.
                                                                        t_Result7.UpdateTestResult(TestResult.Error);
                                                                        t_Result7.UpdateTestDesc("GET[PLAP] packet response was not found, verify setup and rerun.");
                                                                        testobj.AddTest(t_Result7);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // No Get_Request with DataField 3 in the negotiation
                                                                    // phase.
                                                                    t_Result7.UpdateTestResult(TestResult.Error);
                                                                    t_Result7.UpdateTestDesc("GET[PLAP] packet was not found, verify setup and rerun.");
                                                                    testobj.AddTest(t_Result7);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // The GET with DataField 4 got no response, or a
                                                                // response that was not EPP_ECAP.
                                                                t_Result7.UpdateTestResult(TestResult.Error);
                                                                t_Result7.UpdateTestDesc("GET[ECAP] packet response was not found, verify setup and rerun.");
                                                                testobj.AddTest(t_Result7);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // No Get_Request with DataField 4 in the negotiation
                                                            // phase.
                                                            t_Result7.UpdateTestResult(TestResult.Error);
                                                            t_Result7.UpdateTestDesc("GET[ECAP] packet was not found, verify setup and rerun.");
                                                            testobj.AddTest(t_Result7);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The ECAP packet's response was missing or was not
                                                        // an ACK.
                                                        t_Result7.UpdateTestResult(TestResult.Error);
                                                        t_Result7.UpdateTestDesc("ACK response was not found for TPR ECAP packet, verify setup and rerun.");
                                                        testobj.AddTest(t_Result7);
                                                    }
                                                }
                                                else
                                                {
                                                    // No ECAP packet in the negotiation phase.
                                                    t_Result7.UpdateTestResult(TestResult.Error);
                                                    t_Result7.UpdateTestDesc("ECAP packet was not found, verify setup and rerun.");
                                                    testobj.AddTest(t_Result7);
                                                }
                                            }
                                            else
                                            {
                                                // No negotiation phase after the renegotiation
                                                // phase, so none of the TPR steps run.
                                                t_Result7.UpdateTestResult(TestResult.Error);
                                                t_Result7.UpdateTestDesc("Negotiation phase was not found, verify setup and rerun.");
                                                testobj.AddTest(t_Result7);
                                            }
                                        }
                                        else
                                        {
                                            // A missing or non-ACK REG response stops the checks
                                            // before the TPR chain, so t_Result7, t_Result8 and
                                            // t_Result9 are not added.
                                            t_Result6.UpdateTestResult(TestResult.Error);
                                            t_Result6.UpdateTestDesc("Renego response packet was not found, verify setup and rerun.");
                                            testobj.AddTest(t_Result6);
                                        }
                                    }
                                    else
                                    {
                                        // No negotiation phase holding a REG after the power
                                        // transfer phase.
                                        t_Result6.UpdateTestResult(TestResult.Error);
                                        t_Result6.UpdateTestDesc("Renegotiation phase was not found, verify setup and rerun.");
                                        testobj.AddTest(t_Result6);
                                    }
                                }
                                else
                                {
                                    // Reached when no control error comes before xceIdeal. This
                                    // also skips the renegotiation and TPR checks.
                                    t_Result3.UpdateTestResult(TestResult.Error);
                                    t_Result3.UpdateTestDesc("Control error packet not found in 360kHz Sequence");
                                    testobj.AddTest(t_Result3);
                                }
                            }
                            else
                            {
                                // No XpwrChangeSuccess assertion after the load ramp assertion, so
                                // every check after stabilization is skipped.
                                t_Result3.UpdateTestResult(TestResult.Error);
                                t_Result3.UpdateTestDesc("Power transfer was not stabilized, Verify setup and rerun");
                                testobj.AddTest(t_Result3);
                            }
                        }
                        else
                        {
                            // No LoadRampStart assertion inside the power transfer phase.
                            t_Result3.UpdateTestResult(TestResult.Error);
                            t_Result3.UpdateTestDesc("Target load was not reached, verify setup and rerun.");
                            testobj.AddTest(t_Result3);
                        }
                    }
                    else
                    {
                        // Without a power transfer phase, none of the checks from t_Result3 onward
                        // run.
                        t_Result3.UpdateTestResult(TestResult.Error);
                        t_Result3.UpdateTestDesc("Tester did not enter power transfer phase, verify setup and rerun.");
                        testobj.AddTest(t_Result3);
                    }
                }
                else
                {
                    // Reached only when the capture holds no phases at all.
                    t_Result1.UpdateTestResult(TestResult.Error);
                    t_Result1.UpdateTestDesc("Expected packets were not found, verify setup and rerun");
                    testobj.AddTest(t_Result1);
                }
            }
            catch (Exception ex)
            {
                // The exception is written to the error log with the test ID and method name. No
                // sub-result records it, so the report shows only the results added before the
                // throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return bRet;
        }
    }
}
