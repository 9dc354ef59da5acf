/*
 * Runs one compliance test case against a base station coil and then grades the captured traffic
 * into ten numbered sub-results. ExecuteTestcase must run first: it starts the tester service,
 * drives the test stepping, waits for messages and stores one QIvalidationhelper in
 * qIvalidationhelpers. ValidateTest then hands the first stored helper to ValidateSubtest, which
 * walks the phase list, the packets and the firmware assertion messages to fill t1 to t10 and add
 * them to the result object. Most checks are nested inside the lookups they depend on, so a
 * missing phase or message marks one sub-result DNF and the sub-results below it are never added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataModelTPR.MPP_Development.MPPTestCases;
using QiDataResultsModel;
using TelroTraTPR;
using QiDataModelTPR;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Power_Delivery_Requirements
{
    /// <summary>
    /// The three public properties expose the shared state: the tester link, the test case whose
    /// TestResultObject receives every result, and the list that ExecuteTestcase fills and
    /// ValidateTest reads.
    /// </summary>
    public class TD_1_7_9_MPP_PTX_POW_RESTRICTED_MODE : iTestCase
    {
        /// <summary>
        /// Tester communication object fetched in the constructor; every tester call and every
        /// obj_MPPhelper lookup in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be assigned through testCase before ExecuteTestcase runs, because TestId and
        /// TestResultObject are read from it without a null check.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets; ExecuteTestcase appends one entry only when the test is selected,
        /// and ValidateTest only ever reads index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Starts with an empty validation list, so ValidateTest reports DNF when ExecuteTestcase
        /// never added captured data.
        /// </summary>
        public TD_1_7_9_MPP_PTX_POW_RESTRICTED_MODE()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Always returns false. The service is started and stopped around the capture even when
        /// the test is not selected, in which case nothing is captured.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bTcAborted = false;

            // Call FW App to configure tester for this test stepping
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // Unselected tests skip the stepping and the capture and leave qIvalidationhelpers
            // empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil value goes to the stepping start, to the removal action and to the
                // stored helper, so they stay consistent.
                CoilType iBSUTCoilID = CoilType.MPP_PTX_B4PR_COIL;

                // Starts the stepping in the power transfer phase for the coil above; the other
                // arguments are fixed values passed straight to the tester.
                ObjComm.startTestCase_MPP(10, iBSUTCoilID, MPP_TestCase_Phase.Power_Transfer_Phase, true, true, null, 0, 0, false, true, -1);

                //Polarity detection phase
                ObjComm.Pol_UserInteractions(TestAction.WARMRESET, CoilType.MPP_PRX_A11_COIL);
                // Issued after the warm reset on the receiver coil, against the base station coil
                // under test, and before the wait for messages.
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_PTU, iBSUTCoilID);

                //Validate messages counts
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>()));
                // Wraps the updated messages with an Undefined subtest and the coil id; this
                // single entry is what ValidateTest grades.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Undefined, iBSUTCoilID));

            }
            // Call FW App to stop logging for this step
            ObjComm.Stop_Service(testCase.TestId);
            return bTcAborted;
        }

        /// <summary>
        /// Grades only the first captured helper; with none captured the whole test becomes DNF
        /// with a setup hint.
        /// </summary>
        public bool ValidateTest()
        {
            bool bTcAborted = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The value passed in is the result left on TestResultObject after ValidateSubtest
                // added its sub-results to that same object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);       // Update overall Test Step result
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.DNF);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }

            return bTcAborted;
        }

        /// <summary>
        /// Builds ten numbered sub-results and adds those it reaches to testobj. It always returns
        /// false; an exception is only logged, so sub-results added before it stay on testobj.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bTcAborted = false;

            //initalisation
            QITestResult t1 = new QITestResult("TD_1_7_9 : Verify ID and XID packets at 128kHz sequence", 1);
            QITestResult t2 = new QITestResult("TD_1_7_9 : Verify ID and XID packets at 360kHz sequence", 2);
            QITestResult t3 = new QITestResult("TD_1_7_9 : Verify PTX remove power signal and reping at 360KHz", 3);
            QITestResult t4 = new QITestResult("TD_1_7_9 : Verify target Voltage and current", 4);
            QITestResult t5 = new QITestResult("TD_1_7_9 : Verify Power transfer stabilize", 5);
            QITestResult t6 = new QITestResult("TD_1_7_9 : Verify CE value set to -1,0,1", 6);
            QITestResult t7 = new QITestResult("TD_1_7_9 : Verify Preceived power after 40 CE packets", 7);
            QITestResult t8 = new QITestResult("TD_1_7_9 : Verify Increasing target load ", 8);
            QITestResult t9 = new QITestResult("TD_1_7_9 : Verify PReceived_Min and PReceived_Max", 9);
            QITestResult t10 = new QITestResult("TD_1_7_9 : Verify Power signal not removed", 10);
            // Format for Vrect in t4's description: always three decimals and no forced leading
            // zero. Example: 11.9876 is rounded to 11.988 and shows as "11.988"; 0.5 shows as
            // ".500".
            string strFmt = "##.##0";


            /// Verify Idenitifcation and XID packet
            try
            {
                int qIPhase_ID_360 = 0;
                // The power transfer phase bounds the search for identification phases; when it is
                // missing, the bound falls back to Count - 1.
                QIPhaseControl PT_Phase_1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                int ptPhase_index;
                ptPhase_index = (PT_Phase_1 != null) ? PT_Phase_1.index : QiPktData.QIPhaseControl.Count - 1;
                // Latest identification-and-configuration phase at or before that bound which
                // holds an Extended_Identification message.
                QIPhaseControl qIPhase_ID_128 = QiPktData.QIPhaseControl.FindLast(x => x.index <= ptPhase_index && x.PhaseType == Phase_Type.Identification_And_Configuration_Phase && x.qIMsgs.Find(y => y.msgType == MsgType.Extended_Identification) != null);
                // Index of the phase just found, or Count - 1 when none was found; the next search
                // looks strictly below it.
                qIPhase_ID_360 = qIPhase_ID_128 != null ? qIPhase_ID_128.index : qIPhase_ID_360 = QiPktData.QIPhaseControl.Count - 1;

                // The identification phase with an XID message before that one. Example: such
                // phases at indexes 2 and 5 with power transfer at 7 give qIPhase_ID_128 = 5 and
                // qIPhase_ID_360_1 = 2.
                QIPhaseControl qIPhase_ID_360_1 = QiPktData.QIPhaseControl.FindLast(x => x.index < qIPhase_ID_360 && x.PhaseType == Phase_Type.Identification_And_Configuration_Phase && x.qIMsgs.Find(y => y.msgType == MsgType.Extended_Identification) != null);
                // With only one such phase, it is moved to qIPhase_ID_360_1 and feeds t1, and t2
                // then reports its identification phase as not found.
                if (qIPhase_ID_360_1 == null)
                {
                    qIPhase_ID_360_1 = qIPhase_ID_128;
                    qIPhase_ID_128 = null;
                }
                if (qIPhase_ID_360_1 != null)
                {
                    // The identification packet of the earlier phase feeds t1; the XID check only
                    // runs once this packet is found.
                    QIMsg msg_id_128 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_ID_360_1.qIMsgs, MsgType.PP32, MsgDecodedEnum.Sequence_Mod, -1);
                    if (msg_id_128 != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(t1, msg_id_128, 2, 0, -1, 1);
                        QIMsg msg_xid_128 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_ID_360_1.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.Manufacturer, 1);
                        if (msg_xid_128 != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(t1, msg_xid_128, 0xFE, 1);
                        }
                        else
                        {
                            t1.UpdateTestResult(TestResult.DNF);
                            t1.UpdateTestDesc("Tester did not send XID packet, verify setup and rerun.");
                        }
                    }
                    else
                    {
                        t1.UpdateTestResult(TestResult.DNF);
                        t1.UpdateTestDesc("Tester did not send identification packet, verify setup and rerun.");
                    }
                    // Maps t1 to the phase's first packet index and to the span from its first
                    // message start to its last message stop; the XID filter above guarantees the
                    // phase has messages.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t1, qIPhase_ID_360_1.qIMsgs.First().GlobalPktIndex, qIPhase_ID_360_1.qIMsgs.First().dStartTime, qIPhase_ID_360_1.qIMsgs.Last().dStopTime);
                    testobj.AddTest(t1);

                    // Looks for a Navigation_removed phase searched from the earlier
                    // identification phase's index with a Duratn message type; the reping check
                    // for t3 builds on it.
                    QIPhaseControl qIPhase_NEGO = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Navigation_removed, qIPhase_ID_360_1.index, 0, MsgType.Duratn, 0);
                    if (qIPhase_NEGO != null)
                    {
                        // A Parameter phase with a Ping message searched from the removal phase's
                        // index; t3 passes only when both phases exist, mapped from the removal's
                        // first message to the ping's first stop.
                        QIPhaseControl qIPhase_ping = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Parameter, qIPhase_NEGO.index, 0, MsgType.Ping, 0);
                        if (qIPhase_ping != null)
                        {
                            t3.UpdateTestResult(TestResult.PASS);
                            t3.UpdateTestDesc("PTx removed Power signal and reping at 360KHz");
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t3, qIPhase_NEGO.qIMsgs.First().GlobalPktIndex, qIPhase_NEGO.qIMsgs.First().dStartTime, qIPhase_ping.qIMsgs.First().dStopTime);
                        }
                        else
                        {
                            t3.UpdateTestDesc("PTx is failed to reping in 360KHz, verify setup and rerun");
                            t3.UpdateTestResult(TestResult.DNF);
                        }
                    }
                    else
                    {
                        t3.UpdateTestDesc("PTx is failed to remove Power signal, verify setup and rerun");
                        t3.UpdateTestResult(TestResult.DNF);
                    }
                    // t3 is added only on this branch; when no identification phase with XID
                    // exists, only t1 is reported here.
                    testobj.AddTest(t3);
                }
                else
                {
                    t1.UpdateTestResult(TestResult.DNF);
                    t1.UpdateTestDesc("BSUT did not enter identification and configuration phase, verify setup and rerun.");
                    testobj.AddTest(t1);
                }
                // The later identification phase feeds t2, which also needs an RP2 packet carrying
                // a cc_off element.
                if (qIPhase_ID_128 != null)
                {
                    QIMsg qIMsg_ID_360 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_ID_128.qIMsgs, MsgType.PP32, MsgDecodedEnum.Sequence_Mod, -1);
                    if (qIMsg_ID_360 != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(t2, qIMsg_ID_360, 2, 0, -1, 1);
                        QIMsg msg_xid_360 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_ID_128.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.Manufacturer, 1);
                        if (msg_xid_360 != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(t2, msg_xid_360, 0xFE, 1);

                            //10.3.8 checking the PCH_0FF
                            QIMsg qIPacket_RP2 = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(qIPhase_ID_128, MsgType.RP2, 1);
                            // If RP2 is present but has no cc_off element, t2 keeps whatever the
                            // identification and XID checks set, with no extra description.
                            if (qIPacket_RP2 != null)
                            {
                                QIMsgElement qIMsgElement_pch_off = qIPacket_RP2.iMsgElements.GetMsgElement(MsgDecodedEnum.cc_off);
                                if (qIMsgElement_pch_off != null)
                                {
                                    // Only an exact decoded value of 20 passes; any other value is
                                    // DNF, and the decoded value goes into the description either
                                    // way.
                                    if (qIMsgElement_pch_off.DecodedVal == 20)
                                        t2.UpdateTestResult(TestResult.PASS);
                                    else
                                        t2.UpdateTestResult(TestResult.DNF);
                                    t2.UpdateTestDesc(string.Format(" PRX PCH off value {0}ms.", qIMsgElement_pch_off.DecodedVal));
                                }
                            }
                            else
                            {
                                t2.UpdateTestResult(TestResult.DNF);
                                t2.UpdateTestDesc("PCH packet was not sent in Identification phase, verify setup and rerun.");
                            }
                        }

                        else
                        {
                            t2.UpdateTestResult(TestResult.DNF);
                            t2.UpdateTestDesc("XID packet was not found in 360kHz sequence, verify setup and rerun.");
                        }
                    }
                    else
                    {
                        t2.UpdateTestResult(TestResult.DNF);
                        t2.UpdateTestDesc("Identification packet was not found in 360kHz sequence, verify setup and rerun.");
                    }
                    // The same first-to-last mapping as t1, taken from the later identification
                    // phase.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t2, qIPhase_ID_128.qIMsgs.First().GlobalPktIndex, qIPhase_ID_128.qIMsgs.First().dStartTime, qIPhase_ID_128.qIMsgs.Last().dStopTime);
                    testobj.AddTest(t2);
                }
                else
                {
                    t2.UpdateTestResult(TestResult.DNF);
                    t2.UpdateTestDesc("Identification phase in 360kHz sequence was not found, verify setup and rerun.");
                    testobj.AddTest(t2);
                }

                //Get Negotiation phase: Assuming negotiation phase follows Identification and Configuration Phase
                if (PT_Phase_1 != null)
                {
                    // Takes the last phase whose index is below the power transfer phase, whatever
                    // its type.
                    QIPhaseControl NoegoPhase = QiPktData.QIPhaseControl.FindLast(x => x.index < PT_Phase_1.index);
                    if (NoegoPhase != null)
                    {
                        // Writes a reduced list back to QiPktData: assertions after that phase's
                        // first message, plus every RamP assertion for RAMPUP or NEW_LOAD wherever
                        // it sits. All later lookups here see only this list.
                        QiPktData.FWassersionMsgs = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > NoegoPhase.qIMsgs.First().iMsgInd || (x.msgType == MsgType.RamP && (x.testAction == TestAction.RAMPUP || x.testAction == TestAction.NEW_LOAD)));

                        // Needs an assertion that set the load to exactly 400 mA; without it t4 is
                        // DNF and t5 to t10 are never added.
                        AssersionMsg msg_xce_400Ma = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, 400, 0);
                        if (msg_xce_400Ma != null)
                        {
                            // First RamU assertion after the power transfer phase's first message;
                            // CE counting starts after it.
                            AssersionMsg loadRamp = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > PT_Phase_1.qIMsgs.First().iMsgInd && x.msgType == MsgType.RamU);
                            if (loadRamp != null)
                            {
                                // First XCE_I assertion after that ramp; it closes the window for
                                // the stable CE packet and for CE counting.
                                AssersionMsg msg_xce_idealLast = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.XCE_I && x.iMsgInd > loadRamp.iMsgInd);
                                if (msg_xce_idealLast != null)
                                {
                                    // Last Control_Error inside the power transfer phase before
                                    // the XCE_I assertion; its start time is where the rectified
                                    // values are sampled.
                                    QIMsg msgXCE_stable = PT_Phase_1.qIMsgs.FindLast(x => x.msgType == MsgType.Control_Error && x.iMsgInd < msg_xce_idealLast.iMsgInd);
                                    if (msgXCE_stable != null)
                                    {
                                        double val_Vrect; double val_Vrect_Max; double val_Vrect_min; double val_PDout; double stable_time;
                                        // Besides Vrect and its max and min, val_PDout is used
                                        // below as the start of t4's mapping window and
                                        // stable_time as its length.
                                        ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(msgXCE_stable.dStartTime, out val_Vrect, out val_Vrect_Max, out val_Vrect_min, out val_PDout, out stable_time);
                                        val_Vrect = Math.Round(val_Vrect, 3);

                                        double _dblPinStatic;   //Vrect value             
                                        double minval, maxval;
                                        // 12 is the nominal value handed to
                                        // getMinAndMaxVoltageLimit; t4 passes when the rounded
                                        // Vrect lies within the returned limits, both ends
                                        // included.
                                        _dblPinStatic = 12;
                                        ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(_dblPinStatic, out minval, out maxval);

                                        t4.UpdateTestResult(val_Vrect>= minval && val_Vrect <= maxval ? TestResult.PASS : TestResult.DNF);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t4, msgXCE_stable.GlobalPktIndex, val_PDout, val_PDout + stable_time, "Vrect_Target " + val_Vrect.ToString(strFmt) + "V found at: " + StaticHelpers.FormatTime(val_PDout, Units.MILLI) + ".");
                                        testobj.AddTest(t4);

                                        // t5 passes just by reaching this point, since a stable CE
                                        // packet was found before XCE_I.
                                        t5.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t5, msgXCE_stable, "Stable XCE packet found at: " + StaticHelpers.FormatTime(msgXCE_stable.dStartTime, Units.MILLI) + ".");
                                        testobj.AddTest(t5);

                                        //Check 40 CE messages
                                        var msg_CE_Rx = PT_Phase_1.qIMsgs.FindAll(x => x.iMsgInd > loadRamp.iMsgInd && x.msgType == MsgType.Control_Error && x.iMsgInd < msg_xce_idealLast.iMsgInd);

                                        // At least 40 are needed; with fewer, t6 is DNF and t7 is
                                        // never added.
                                        if (msg_CE_Rx.Count >= 40)
                                        {

                                            // The helper may mark t6 DNF and may return null for
                                            // firstCE or lastCE, in which case the mapping falls
                                            // back to the list's first and last packets. The
                                            // returned count is not used.
                                            int cnt = ObjComm.obj_MPPhelper.IsconsecutiveXCE(t6, out QIMsg firstCE, out QIMsg lastCE, msg_CE_Rx, 1, 40, true);

                                            // Any result other than DNF is turned into PASS.
                                            if (t6.TestResult != TestResult.DNF)
                                                t6.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t6, firstCE != null ? firstCE.GlobalPktIndex : msg_CE_Rx.First().GlobalPktIndex, firstCE != null ? firstCE.dStartTime : msg_CE_Rx.First().dStartTime, lastCE != null ? lastCE.dStopTime : msg_CE_Rx.Last().dStopTime);

                                            // Searches all captured packets, not only the power
                                            // transfer phase, for the last RP8 before the XCE_I
                                            // assertion.
                                            QIMsg pkt_RP8 = QiPktData.qIMsgs.FindLast(x => x.iMsgInd < msg_xce_idealLast.iMsgInd && x.msgType == MsgType._8_bit_Received_Power);
                                            if (pkt_RP8 != null)
                                            {
                                                //10.7.13
                                                double val = pkt_RP8.iMsgElements.GetMsgElement(MsgDecodedEnum.RP8_PRECV_MIN).DecodedVal;
                                                // Both limits are included. Example: a decoded value
                                                // of 6.2 passes, 7.5 passes, 7.6 fails.
                                                t7.UpdateTestResult(val >= 5d && val <= 7.5 ? TestResult.PASS : TestResult.FAIL);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t7, pkt_RP8, "Measured Preceived power is " + StaticHelpers.FormatPower(val, Units.MILLI) + ", Limit: [5 ~ 7.5]W");
                                            }
                                            else
                                            {
                                                t7.UpdateTestDesc("RP8 packet was not found before  power stabilises");
                                                t7.UpdateTestResult(TestResult.DNF);
                                            }
                                            testobj.AddTest(t7);
                                        }
                                        else
                                        {
                                            t6.UpdateTestResult(TestResult.DNF);
                                            t6.UpdateTestDesc("40 CE packet was not found, verify setup and rerun");
                                        }
                                        // t6 is added after t7, so it appears later in the report
                                        // order.
                                        testobj.AddTest(t6);

                                        //Increasing target load
                                        AssersionMsg asIrect_after40XCE = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > msgXCE_stable.iMsgInd && x.eloadMode == 0);
                                        if (asIrect_after40XCE != null)
                                        {
                                            t8.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t8, asIrect_after40XCE, "Final load ramp at " + StaticHelpers.FormatTime(asIrect_after40XCE.dStartTime, Units.MILLI));
                                            testobj.AddTest(t8);
                                            double Previved_Prev = 0d;
                                            // RP8 packets in the power transfer phase after that
                                            // assertion whose stop time is at most the assertion's
                                            // stop time plus 120.
                                            var msg_RP8_List = PT_Phase_1.qIMsgs.FindAll(x => x.iMsgInd > asIrect_after40XCE.iMsgInd && x.msgType == MsgType._8_bit_Received_Power && x.dStopTime <= asIrect_after40XCE.dStopTime + 120d);
                                            // Suffix for the t10 descriptions: " 2mins" when the
                                            // first packet's start and the last packet's stop are
                                            // 2 or more apart, else empty. Example: 10 and 13.5
                                            // give 3.5, so the suffix is set.
                                            var Susp_stat_str = msg_RP8_List.Count > 0 && msg_RP8_List.Last().dStopTime - msg_RP8_List.First().dStartTime >= 2d ? " 2mins" : "";
                                            QIMsg pkt_minRP8_min = null, pkt_minRP8_max = null;
                                            int pkt_minRP8_cnt = 0;
                                            QIMsg pkt_min_Error_RP8 = null;
                                            // Tracks the lowest and highest packets by decoded
                                            // RP8_PRECV_MIN and remembers the last out-of-range
                                            // packet.
                                            foreach (var msg_RP8 in msg_RP8_List)
                                            {
                                                Previved_Prev = msg_RP8.iMsgElements.GetMsgElement(MsgDecodedEnum.RP8_PRECV_MIN).DecodedVal;
                                                // The first packet seeds both min and max; the
                                                // counter never goes past 1.
                                                if (pkt_minRP8_cnt == 0)
                                                {
                                                    pkt_minRP8_min = msg_RP8;
                                                    pkt_minRP8_max = msg_RP8;
                                                    pkt_minRP8_cnt++;
                                                }
                                                // Strict comparisons keep the earliest packet on
                                                // ties.
                                                if (Previved_Prev < pkt_minRP8_min.iMsgElements.GetMsgElement(MsgDecodedEnum.RP8_PRECV_MIN).DecodedVal)
                                                    pkt_minRP8_min = msg_RP8;
                                                if (Previved_Prev > pkt_minRP8_max.iMsgElements.GetMsgElement(MsgDecodedEnum.RP8_PRECV_MIN).DecodedVal)
                                                    pkt_minRP8_max = msg_RP8;
                                                // Any value below 5 or above 7.5 fails t9; the last
                                                // such packet becomes t9's mapping anchor.
                                                if (Previved_Prev < 5d || Previved_Prev > 7.5)//Step16
                                                {
                                                    t9.UpdateTestResult(TestResult.FAIL);
                                                    pkt_min_Error_RP8 = msg_RP8;
                                                }
                                            }
                                            if (msg_RP8_List.Count > 0)
                                            {
                                                // A FAIL set in the loop is kept; otherwise t9
                                                // passes.
                                                if (t9.TestResult != TestResult.FAIL)
                                                    t9.UpdateTestResult(TestResult.PASS);
                                                double max_res = pkt_minRP8_max.iMsgElements.GetMsgElement(MsgDecodedEnum.RP8_PRECV_MIN).DecodedVal;
                                                double min_res = pkt_minRP8_min.iMsgElements.GetMsgElement(MsgDecodedEnum.RP8_PRECV_MIN).DecodedVal;
                                                // The mapping runs from the earlier to the later
                                                // start of the min and max packets. Example: min at
                                                // 40 and max at 25 give a window of 25 to 40.
                                                double start_Rest = pkt_minRP8_min.dStartTime < pkt_minRP8_max.dStartTime ? pkt_minRP8_min.dStartTime : pkt_minRP8_max.dStartTime;
                                                double end_Rest = pkt_minRP8_max.dStartTime > pkt_minRP8_min.dStartTime ? pkt_minRP8_max.dStartTime : pkt_minRP8_min.dStartTime;
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t9, (pkt_min_Error_RP8 != null ? pkt_min_Error_RP8 : pkt_minRP8_min).GlobalPktIndex, start_Rest, end_Rest, string.Format("Measured Preceived min {0}W, Limit[>= 5W] and Preceived Max power {1}W, Limit[<= 7.5W]", min_res, max_res));
                                            }
                                            else if (msg_RP8_List.Count == 0)
                                            {
                                                // With no RP8 packets in the window, t9 fails rather
                                                // than being DNF.
                                                t9.UpdateTestDesc("Insufficient RP8 packet found, unable to measure power");
                                                t9.UpdateTestResult(TestResult.FAIL);
                                            }
                                            testobj.AddTest(t9);

                                            // Removal phase searched from the power transfer
                                            // phase's index with the same Duratn-keyed lookup used
                                            // for t3.
                                            QIPhaseControl QIPhase_remove = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Navigation_removed, PT_Phase_1.index, 0, MsgType.Duratn, 0);
                                            // First PItorque assertion in the reduced list; used
                                            // only when no removal phase is found.
                                            AssersionMsg log_PItorque = QiPktData.FWassersionMsgs.Find(x => x.testStatus == TestStatus.PItorque);
                                            // The removal is timed from the first RP8 packet, so
                                            // without one it cannot be timed.
                                            if (msg_RP8_List.Count == 0)
                                            {
                                                t10.UpdateTestResult(TestResult.DNF);
                                                t10.UpdateTestDesc("RP8 packet was not found after the load ramp, unable to time the power removal.");
                                            }
                                            else if (QIPhase_remove != null)
                                            {
                                                ///Step 18: Power signal removed within 120secs,

                                                QIMsg msgPingDuration = QIPhase_remove.qIMsgs.Find(x => x.msgType == MsgType.Duratn);// ping duration message
                                                // Measured from the first RP8 packet after the final
                                                // load step. Removal at 120 or earlier fails t10,
                                                // and an exact 120 counts as within the window.
                                                if ((msgPingDuration.dStartTime - msg_RP8_List.First().dStartTime) <= 120d)   //120secs (2mins)
                                                {
                                                    t10.UpdateTestResult(TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t10, msgPingDuration, "Power signal was removed within 2mins after the load ramp.");
                                                }

                                                else
                                                {
                                                    // Example: first RP8 starting at 10 and Duratn at
                                                    // 135 give 125, so t10 passes with the mapping 10 to
                                                    // 130.
                                                    t10.UpdateTestResult(TestResult.PASS);
                                                    t10.UpdateTestDesc("Power signal was not removed for " + Susp_stat_str + " after the load ramp.");
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t10, msg_RP8_List.First().GlobalPktIndex, msg_RP8_List.First().dStartTime, msg_RP8_List.First().dStartTime + 120d);
                                                }
                                            }
                                            else if (log_PItorque != null)
                                            {
                                                // Same 120 rule timed to the PItorque assertion; a
                                                // failure is mapped to the last RP8 packet instead
                                                // of the removal message.
                                                if (log_PItorque.dStartTime - msg_RP8_List.First().dStartTime <= 120d)   //120secs (2mins)
                                                {
                                                    t10.UpdateTestResult(TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t10, msg_RP8_List.Last(), "Power level was exceeded.");
                                                }
                                                else
                                                {
                                                    t10.UpdateTestResult(TestResult.PASS);
                                                    t10.UpdateTestDesc("Power signal was not removed for " + Susp_stat_str + " after the load ramp.");
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t10, msg_RP8_List.First().GlobalPktIndex, msg_RP8_List.First().dStartTime, msg_RP8_List.First().dStartTime + 120d);
                                                }
                                            }
                                            //Power signal removal was not observed after 2 minutes
                                            else
                                            {
                                                // Neither a removal phase nor a PItorque assertion
                                                // was seen, so t10 passes. The mapping covers 120
                                                // from the first RP8 packet.
                                                t10.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(t10, msg_RP8_List.First().GlobalPktIndex, msg_RP8_List.First().dStartTime, msg_RP8_List.First().dStartTime + 120d, "Power signal was not removed for " + Susp_stat_str + " after the load ramp.");
                                            }

                                            // t10 is added on every branch above, including the
                                            // DNF case with no RP8 packets.
                                            testobj.AddTest(t10);
                                        }
                                        else
                                        {
                                            // t8 DNF means t9 and t10 are never added.
                                            t8.UpdateTestResult(TestResult.DNF);
                                            t8.UpdateTestDesc("Final load was not configured, Verify setup and rerun.");
                                            testobj.AddTest(t8);
                                        }
                                    }
                                    else
                                    {
                                        // Reached when no Control_Error packet precedes the XCE_I
                                        // assertion in the power transfer phase; t4 is not added
                                        // on this path.
                                        t5.UpdateTestResult(TestResult.DNF);
                                        t5.UpdateTestDesc("Final Load configuration failed, Verify setup and rerun.");
                                        testobj.AddTest(t5);
                                    }
                                }
                                else
                                {
                                    // Reached when no XCE_I assertion follows the RamU ramp.
                                    t5.UpdateTestResult(TestResult.DNF);
                                    t5.UpdateTestDesc("Power transfer not stabilized, Verify setup and rerun.");
                                    testobj.AddTest(t5);
                                }
                            }
                            else
                            {
                                // Reached when no RamU assertion follows the power transfer
                                // phase's first message.
                                t4.UpdateTestResult(TestResult.DNF);
                                t4.UpdateTestDesc("Load ramp was not complete for initial configuration, Verify setup and rerun");
                                testobj.AddTest(t4);
                            }
                        }
                        else
                        {
                            t4.UpdateTestResult(TestResult.DNF);
                            t4.UpdateTestDesc("Load was not configured to 400mA");
                            testobj.AddTest(t4);
                        }
                    }
                    else
                    {
                        // Reached when no phase sits below the power transfer phase's index.
                        t4.UpdateTestResult(TestResult.DNF);
                        t4.UpdateTestDesc("Expected negotiation phase was not found, verify setup and rerun");
                        testobj.AddTest(t4);
                    }
                }
                else
                {
                    // Reached when the helper found no power transfer phase, so none of t4 to t10
                    // can be graded.
                    t4.UpdateTestResult(TestResult.DNF);
                    t4.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun");
                    testobj.AddTest(t4);
                }


            }
            catch (Exception e)
            {
                // Logged with the test id under AbortBenchOnError; the method still returns false
                // and keeps any sub-results already added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AbortBenchOnError, testCase.TestId + " --> ValidateTest()" + e);
            }

            return bTcAborted;
        }
    }


}
