/*
 * Runs one MPP power-transfer compliance case against a base station and grades it from the
 * captured message log. ExecuteTestcase starts the tester service, drives a modular-coil power
 * transfer with a power reduction and then a maximisation, and stores the decoded messages in a
 * validation helper. ValidateTest must run after it, because it reads that helper and passes the
 * first one to ValidateSubtest. ValidateSubtest walks the log in time order: two identification
 * sequences, power removal and reping, stabilisation and target load, renegotiation, the ECAP/PLAP
 * exchange, and finally the time from the renegotiate packet to the end of the power signal. No
 * subtest is ever set to PASS, and only the final timing subtest can be set to FAIL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{
    public class TD_1_10_4_10_MPP_PTX_CPX_POW_TNEGTRANSITION_TIMEOUT :  iTestCase
    {
        /// <summary>
        /// Communication object shared by execution and validation. The constructor takes it from
        /// QI_TesterCommCfg.GetTesterCommCfgObject, and the ObjComm property can replace it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds the captured message sets. ExecuteTestcase appends one per selected run, and
        /// ValidateTest reads only the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_1_10_4_10_MPP_PTX_CPX_POW_TNEGTRANSITION_TIMEOUT()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The returned flag stays false on every path. The outcome reaches the caller only through
        /// the helper list and the test result object.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool b_ret = false;
            // The service is started before any tester action. It is stopped below whether or not
            // the case was selected, so the start and stop calls always come in pairs.
            ObjComm.Start_Service(testCase.TestId);

            // When the test is not selected, nothing is captured and the helper list stays empty,
            // so ValidateTest reports NA.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType Rxtype = CoilType.Modular_Coil;
                // Starts the MPP case in the power transfer phase with the modular coil as the
                // receiver type. The helper built below records this same coil type.
                ObjComm.startTestCase_MPP(10, Rxtype, MPP_TestCase_Phase.Power_Transfer_Phase);
                // The power is reduced on the central coil first and then maximised on the modular
                // coil. Keep this order, because it is the sequence that the later phase searches
                // expect to find in the log.
                ObjComm.Pol_UserInteractions(TestAction.ReducePower, CoilType.Central_Coil);
                ObjComm.Pol_UserInteractions(TestAction.MaximisePower, Rxtype);
                // Waits for messages, starting from the current firmware message update count and
                // passing an empty status message.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Snapshots the updated messages into one helper with the default compliance
                // subtest value. ValidateSubtest reads its phase list, message list and firmware
                // assertions.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), Rxtype));

            }

            ObjComm.Stop_Service(testCase.TestId);

            return b_ret;
        }

        /// <summary>
        /// When a capture exists, the subtests are added first, and then the object's own resulting
        /// TestResult is passed back through UpdateTestResult. With no capture the whole case
        /// becomes NA with a rerun hint, and the returned flag stays false.
        /// </summary>
        public bool ValidateTest()
        {
            bool b_ret = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.");
            }

            return b_ret;
        }

        /// <summary>
        /// Creates all subtests up front so that each branch can fill the one it concerns. It then
        /// adds them to testobj as checks succeed or stop. When an early check fails, later
        /// subtests are never added: a missing power-transfer window, for example, leaves only
        /// subtest 3 of the later ones. Any exception is logged and swallowed, and subtests added
        /// before it remain.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool b_ret = false;

            #region Subtest creation
            QITestResult test1 = new QITestResult("TD_1_10_4_10 : Verify ID and XID packets at 128kHz sequence", 1);
            QITestResult test2 = new QITestResult("TD_1_10_4_10 : Verify ID and XID packets at 360kHz sequence", 2);
            QITestResult test2_1 = new QITestResult("TD_1_10_4_10 : Verify PTX remove power signal and reping at 360KHz", 2);
            QITestResult test3 = new QITestResult("TD_1_10_4_10 : Verify power transfer Phase", 4);
            QITestResult test4 = new QITestResult("TD_1_10_4_10 : Verify target load", 8);
            QITestResult test5 = new QITestResult("TD_1_10_4_10 : Verify renegotiation phase", 5);
            QITestResult test6 = new QITestResult("TD_1_10_4_10 : Verify ECAP,PLAP,GET[ECAP], GET[PALP] and their responses", 7);
            QITestResult test7 = new QITestResult("TD_1_10_4_10 : Verify sum of Tnegtransitiontimeout and Tterminate", 8);
            #endregion

            try
            {
                // With no phases at all, only subtest 1 is recorded, as NA.
                if (QiPktData.QIPhaseControl.Count > 0)
                {
                    int qIPhase_ID_360 = 0;

                    // Finds, from start index 0, an Identification_And_Configuration_Phase keyed
                    // on Control_Error messages. Its index is the upper limit for the
                    // identification search. Its first and last messages later bound the load-ramp
                    // search.
                    QIPhaseControl PT_Phase_1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Control_Error);
                    // If that phase is missing, the last phase index is used instead, so the
                    // identification search covers the whole log.
                    int ptPhase_index = PT_Phase_1 != null ? PT_Phase_1.index : QiPktData.QIPhaseControl.Last().index;

                    // IdentificationConfiguration - 1st Sequence - 128kHz
                    QIMsg sentIDPacket = null,XIDPkt = null;
                    // The child is the latest Transition phase at or before that limit that
                    // contains an XID message. It is treated as the later, 360kHz identification
                    // sequence.
                    QIPhaseControl qIPhaseChild = QiPktData.QIPhaseControl.FindLast(x => x.index <= ptPhase_index && x.PhaseType == Phase_Type.Transition && x.qIMsgs.Find(y => y.msgType == MsgType.Extended_Identification) != null);
                    // With no child found, the limit falls back to the last phase index, so the
                    // parent search below still runs over earlier phases.
                    qIPhase_ID_360 = qIPhaseChild != null ? qIPhaseChild.index :QiPktData.QIPhaseControl.Last().index;

                    // The parent is the latest such Transition phase strictly before the child,
                    // i.e. the earlier 128kHz sequence. Example: XID transition phases at indices
                    // 3 and 9 with a limit of 12 give child 9 and parent 3.
                    QIPhaseControl qIPhaseParent = QiPktData.QIPhaseControl.FindLast(x => x.index < qIPhase_ID_360 && x.PhaseType == Phase_Type.Transition && x.qIMsgs.Find(y => y.msgType == MsgType.Extended_Identification) != null);
                    // When only one sequence exists, it is treated as the first one. Example: only
                    // index 3 gives child 3, and the search below 3 finds nothing, so parent
                    // becomes 3 and child becomes null. The 360kHz subtest then reports NA.
                    if (qIPhaseParent == null)
                    {
                        qIPhaseParent = qIPhaseChild;
                        qIPhaseChild = null;
                    }

                    if (qIPhaseParent != null)
                    {
                        // Looks in the parent phase for an Identification packet carrying the WPC
                        // version field. The XID check runs only when this packet is found, and
                        // both checks write into subtest 1.
                        sentIDPacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhaseParent.qIMsgs, MsgType.Identification, MsgDecodedEnum.WPCVersion, -1); 

                        if (sentIDPacket != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(test1, sentIDPacket, 2, 0, -1, 1, -1, -1);

                            XIDPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhaseParent.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.XID, 1);
                            if (XIDPkt != null)
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(test1, XIDPkt, 254, 1);
                            else
                            {
                                test1.UpdateTestResult(TestResult.NA);
                                test1.UpdateTestDesc("Tester did not send XID packet, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            test1.UpdateTestResult(TestResult.NA);
                            test1.UpdateTestDesc("Tester did not send identification packet, verify setup and rerun.");
                        }
                        // The mapping spans the parent phase from its first to its last message,
                        // whatever the result. First and Last need at least one message; an empty
                        // list throws into the catch block and ends validation.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test1, qIPhaseParent.qIMsgs.First().GlobalPktIndex, qIPhaseParent.qIMsgs.First().dStartTime, qIPhaseParent.qIMsgs.Last().dStopTime, "");
                        testobj.AddTest(test1, true);



                        //REmove Power and Reping
                        QIPhaseControl PT_powerremove = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PowerRemoval, qIPhaseParent.index, 0, MsgType.BasePowerSignal);
                        // The power removal phase is searched from the parent index, keyed on
                        // BasePowerSignal, and the ping phase is then searched from the removal
                        // index. Both must exist for INCONCLUSIVE, and the mapping runs from the
                        // removal start to the stop of the first ping message.
                        if (PT_powerremove != null)
                        {
                            QIPhaseControl PT_powerremove_360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Ping_Phase, PT_powerremove.index, 0, MsgType.PingSignal);
                            if (PT_powerremove_360 != null)
                            {
                                test2_1.UpdateTestResult(TestResult.INCONCLUSIVE);
                                test2_1.UpdateTestDesc("PTx removed Power signal and reping at 360KHz");
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test2_1, PT_powerremove.qIMsgs.First().GlobalPktIndex, PT_powerremove.qIMsgs.First().dStartTime, PT_powerremove_360.qIMsgs.First().dStopTime, "");
                            }
                            else
                            {
                                test2_1.UpdateTestDesc("PTx is failed to reping in 360KHz, verify setup and rerun");
                                test2_1.UpdateTestResult(TestResult.NA);
                            }
                        }
                        else
                        {
                            test2_1.UpdateTestDesc("PTx is failed to remove Power signal, verify setup and rerun");
                            test2_1.UpdateTestResult(TestResult.NA);
                        }
                        // Subtest 2_1 is added only when a first identification sequence exists.
                        testobj.AddTest(test2_1, true);


                    }
                    else
                    {
                        // A missing parent means no XID transition phase was found at all, because
                        // a lone child is moved into the parent. Subtest 2_1 is then not recorded.
                        test1.UpdateTestResult(TestResult.NA);
                        test1.UpdateTestDesc("BSUT did not enter identification and configuration phase, verify setup and rerun.");
                        testobj.AddTest(test1, true);
                    }

                    // 2nd Sequence - 360kHz
                    if (qIPhaseChild != null)
                    {
                        // Repeats the identification and XID checks on the 360kHz sequence and
                        // writes the results into subtest 2. The proprietary configuration packet
                        // check follows only when the XID packet is found.
                        sentIDPacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhaseChild.qIMsgs, MsgType.Identification, MsgDecodedEnum.WPCVersion, -1);
                        
                        if (sentIDPacket != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(test2, sentIDPacket, 2, 0, -1, 1, -1, -1);

                            XIDPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhaseChild.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.XID, 1);
                            if (XIDPkt != null)
                            {
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(test2, XIDPkt, 254, 1);
                                // A ProprietaryConfigurationPacket is looked up inside the child
                                // phase.
                                QIMsg qiphase_x = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(qIPhaseChild, MsgType.ProprietaryConfigurationPacket, 1);
                                if (qiphase_x != null)
                                {
                                    var obtainPCH_ConfigTime = qiphase_x.iMsgElements.GetMsgElement(MsgDecodedEnum.PropretaryConfigPacket_byte2);
                                    if (obtainPCH_ConfigTime != null)
                                    {
                                        // Byte 2 of that packet decides the result. Example: a
                                        // decoded 20 gives INCONCLUSIVE and the text " PRX PCH off
                                        // value 20ms."; a decoded 25 gives NA. If the byte element
                                        // is absent, subtest 2 keeps the result of the verify
                                        // calls and gets no text.
                                        if (obtainPCH_ConfigTime.DecodedVal == 20)
                                            test2.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        else
                                            test2.UpdateTestResult(TestResult.NA);

                                        test2.UpdateTestDesc(string.Format(" PRX PCH off value {0}ms.", obtainPCH_ConfigTime.DecodedVal));
                                    }
                                }
                                else
                                {
                                    test2.UpdateTestResult(TestResult.NA);
                                    test2.UpdateTestDesc("PCH packet was not sent in Identification phase, verify setup and rerun.");
                                }
                            }
                            else
                            {
                                test2.UpdateTestResult(TestResult.NA);
                                test2.UpdateTestDesc("XID packet was not found in 360kHz sequence, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            test2.UpdateTestResult(TestResult.NA);
                            test2.UpdateTestDesc("Identification packet was not found in 360kHz sequence, verify setup and rerun.");
                        }
                        // The mapping covers the child phase from its first to its last message,
                        // after every inner outcome.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test2, qIPhaseChild.qIMsgs.First().GlobalPktIndex, qIPhaseChild.qIMsgs.First().dStartTime, qIPhaseChild.qIMsgs.Last().dStopTime, "");
                        testobj.AddTest(test2, true);
                    }
                    else
                    {
                        test2.UpdateTestResult(TestResult.NA);
                        test2.UpdateTestDesc("Identification phase in 360kHz sequence was not found, verify setup and rerun.");
                        testobj.AddTest(test2, true);
                    }



                    // Power transfer limits
                    if (PT_Phase_1 != null)
                    {
                        // Takes the last EndofLoadStepRamping firmware assertion whose message
                        // index lies strictly between the first and last messages of the
                        // power-transfer window.
                        var loadRampEnd = QiPktData.FWassersionMsgs.FindLast(x => x.iMsgInd > PT_Phase_1.qIMsgs.First().iMsgInd && x.msgType == MsgType.EndofLoadStepRamping && x.iMsgInd < PT_Phase_1.qIMsgs.Last().iMsgInd);
                        if (loadRampEnd != null)
                        {
                            // The first Assert_tCE after the ramp end marks stabilisation. Its
                            // start time appears in the subtest 3 text.
                            var tempAssertion = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > loadRampEnd.iMsgInd && x.msgType == MsgType.Assert_tCE);
                            if (tempAssertion != null)
                            {
                                test3.UpdateTestResult(TestResult.INCONCLUSIVE);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test3, tempAssertion, "Power transfer stabilized at " + StaticHelpers.FormatTime(tempAssertion.dStartTime, Units.SECONDS) + ".");
                                testobj.AddTest(test3, true);

                                // Takes the CE packet before that assertion as the anchor for the
                                // power averages.
                                QIMsg firstCE = ObjComm.obj_MPPhelper.Get_CEpkt_before_xcevIdealAssertion(PT_Phase_1.qIMsgs, tempAssertion);
                                if (firstCE != null)
                                {
                                    double min_power = 0, max_power = 0, avg = 0, avg_start = 0, avg_end = 0, avgPout, avg_vrect;
                                    // Only the lower bound is used. An average strictly above
                                    // min_power gives INCONCLUSIVE, and otherwise the result is
                                    // NA.
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(firstCE.dStartTime, out avg_vrect, out avg_end, out avg, out avg_start, out avgPout);
                                    ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out min_power, out max_power);
                                    test4.UpdateTestResult(avg > min_power ? TestResult.INCONCLUSIVE : TestResult.NA);
                                    // The mapped window runs from avg_start to avg_start plus
                                    // avgPout, both values returned by
                                    // GetStableRectifiedValues_during_XCE.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test4, firstCE.GlobalPktIndex, avg_start, avg_start + avgPout, (test4.TestResult == TestResult.INCONCLUSIVE ? "Target load is reached" : "Target load is not reached") + " at " + StaticHelpers.FormatTime(avg_start, Units.SECONDS));
                                }
                                else
                                {
                                    test4.UpdateTestDesc("CE packet was not found before Power stabilises");
                                    test4.UpdateTestResult(TestResult.NA);
                                }
                                testobj.AddTest(test4, true);

                                // The detach index defaults to the last phase, so without a later
                                // power removal the negotiation search covers every phase. The
                                // detect value found here is reused by the timing check at the
                                // end.
                                int detach_index = QiPktData.QIPhaseControl.Count - 1;
                                var detect = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PowerRemoval, PT_Phase_1.index,0,MsgType.BasePowerSignal);
                                if(detect != null)
                                    detach_index = detect.index;

                                // Takes the latest negotiation phase strictly before the detach.
                                QIPhaseControl Tnego_Phase = QiPktData.QIPhaseControl.FindLast(x =>x.index < detach_index && x.PhaseType == Phase_Type.Negotiation_phase);
                                if (Tnego_Phase != null)
                                {
                                    // Takes the last Renegotiate packet in that phase with the
                                    // ReqNeg field. Its stop time is the start of the timing
                                    // measured in subtest 7.
                                    QIMsg renegoPacket = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Tnego_Phase.qIMsgs, MsgType.Renegotiate, MsgDecodedEnum.ReqNeg, 0);
                                    if (renegoPacket != null)
                                    {
                                        // The response is looked up in the whole message list, not
                                        // only inside the negotiation phase.
                                        QIMsg renegoresponse = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, renegoPacket, MsgDecodedEnum.ARM);

                                        if (renegoresponse != null)
                                        {
                                            test5.UpdateTestResult(TestResult.INCONCLUSIVE);
                                            // An ACK response gives INCONCLUSIVE, and any other
                                            // response type gives NA. The text then says either
                                            // "ACK" or "Unexpected".
                                            test5.UpdateTestResult(renegoresponse.msgType ==  MsgType.ACK ? TestResult.INCONCLUSIVE : TestResult.NA);
                                            string res = test5.TestResult == TestResult.INCONCLUSIVE ? "ACK" : "Unexpected";
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test5, renegoresponse, res + " reponse for renegotiate packet found at "+ StaticHelpers.FormatTime(renegoresponse.dStartTime, Units.SECONDS));
                                            testobj.AddTest(test5, true);

                                            // The power transfer phase that follows the
                                            // negotiation is found by its Get_Request messages,
                                            // and the capability exchange is checked inside it.
                                            QIPhaseControl PT_Phase_2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, Tnego_Phase.index, 0, MsgType.Get_Request);
                                            if (PT_Phase_2 != null)
                                            {
                                                // The chain runs in this order: ECAP must be ACKed,
                                                // then the last GET with GETDATAX 4 must get an
                                                // ExtendedCapabilityResponse, then the GET with
                                                // GETDATAX 3 must get a PrimaryLoadAlignReport. The
                                                // first missing link sets subtest 6 to NA with its
                                                // own text.
                                                QIMsg ECAP = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(PT_Phase_2, MsgType.ExtendedCapabilityPacket, 1);
                                                if (ECAP != null)
                                                {
                                                    QIMsg ECAPresponse = ObjComm.obj_MPPhelper.GetQImessageResponse(PT_Phase_2.qIMsgs, ECAP, MsgDecodedEnum.ARM);
                                                    if (ECAPresponse != null && ECAPresponse.msgType == MsgType.ACK)
                                                    {
                                                        QIMsg lastGET = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(PT_Phase_2.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.GETDATAX, 4);
                                                        if (lastGET != null)
                                                        {
                                                            QIMsg ECAPrespnse = ObjComm.obj_MPPhelper.GetQImessageResponse(PT_Phase_2.qIMsgs, lastGET, MsgDecodedEnum.ARM);
                                                            if (ECAPrespnse != null && ECAPrespnse.msgType == MsgType.ExtendedCapabilityResponse)
                                                            {
                                                                QIMsg PLAP = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(PT_Phase_2.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.GETDATAX, 3);
                                                                if (PLAP != null)
                                                                {
                                                                    QIMsg PLAPresponse = ObjComm.obj_MPPhelper.GetQImessageResponse(PT_Phase_2.qIMsgs, PLAP, MsgDecodedEnum.ARM);
                                                                    if (PLAPresponse != null && PLAPresponse.msgType == MsgType.PrimaryLoadAlignReport) {
                                                                        test6.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                                    }
                                                                    else
                                                                    {
                                                                        test6.UpdateTestResult(TestResult.NA);
                                                                        test6.UpdateTestDesc("GET[PLAP] packet response was not found. Verify setup and rerun.");
                                                                    }

                                                                    // Maps the PLAP response when one exists and
                                                                    // otherwise the GET request itself, so the mapping
                                                                    // always has a packet.
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test6, PLAPresponse ?? PLAP,"");
                                                                    testobj.AddTest(test6, true);
                                                                }
                                                                else
                                                                {
                                                                    test6.UpdateTestResult(TestResult.NA);
                                                                    test6.UpdateTestDesc("GET[PLAP] packet was not found, verify setup and rerun.");
                                                                    testobj.AddTest(test6, true);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                test6.UpdateTestResult(TestResult.NA);
                                                                test6.UpdateTestDesc("GET[ECAP] packet response was not found, verify setup and rerun.");
                                                                testobj.AddTest(test6, true);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            test6.UpdateTestResult(TestResult.NA);
                                                            test6.UpdateTestDesc("GET[ECAP] packet was not found, verify setup and rerun.");
                                                            testobj.AddTest(test6, true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        test6.UpdateTestResult(TestResult.NA);
                                                        test6.UpdateTestDesc("ACK response was not found for TPR ECAP packet, verify setup and rerun.");
                                                        testobj.AddTest(test6, true);
                                                    }

                                                    //Detach was observed
                                                    if (detect != null)
                                                    {
                                                        // Runs once ECAP exists, whatever the ECAP chain
                                                        // result. An MPP power transfer phase with a
                                                        // SpecificCoil message after the second power
                                                        // transfer means power continued instead of being
                                                        // removed, and subtest 7 then fails.
                                                        var iddetect = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_Power_transfer_phase, PT_Phase_2.index,0,MsgType.SpecificCoil);
                                                        if (iddetect == null )
                                                        {
                                                            //T_NEG_TRANSITION_TIMEOUT check
                                                            var Detect_PCh = detect.qIMsgs.Find(x => x.msgType == MsgType.BasePowerSignal);
                                                            // Elapsed seconds from the end of the renegotiate
                                                            // packet to the end of the base power signal in the
                                                            // detach phase.
                                                            double negtimeout_and_terminate = Detect_PCh.dStopTime - renegoPacket.dStopTime;
                                                        
                                                            // Both limits are inclusive. Example: renegotiate
                                                            // stop 12.300 and power signal stop 14.250 give
                                                            // 1.950, which is INCONCLUSIVE; a power signal stop
                                                            // of 14.400 gives 2.100, which is FAIL.
                                                            if (negtimeout_and_terminate >= 1.8 && negtimeout_and_terminate <= 2.028 )
                                                            {
                                                                test7.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                            }
                                                            else
                                                            {
                                                                test7.UpdateTestResult(TestResult.FAIL);
                                                            }
                                                            // The mapping runs from the renegotiate stop to the
                                                            // power signal stop, and the text reports the
                                                            // measured sum against the 1800ms to 2028ms limit.
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test7, renegoPacket.GlobalPktIndex, renegoPacket.dStopTime, Detect_PCh.dStopTime, " Measured Tnegtransitiontimeout + Tterminate is " + StaticHelpers.FormatTime(negtimeout_and_terminate, Units.SECONDS) + ", Limit [1800ms ~ 2028ms].");
                                                        }
                                                        else
                                                        {
                                                            test7.UpdateTestResult(TestResult.FAIL);
                                                            test7.UpdateTestDesc("MPP power transfer phase was found. Verify setup and rerun.");
                                                        }
                                                        testobj.AddTest(test7, true);
                                                    }
                                                    else
                                                    {
                                                        // Without a detach after the negotiation phase, the
                                                        // timing cannot be measured, and the subtest is set
                                                        // to FAIL.
                                                        test7.UpdateTestResult(TestResult.FAIL);
                                                        test7.UpdateTestDesc("Detach was not observed after negotiation phase, verify setup and rerun.");
                                                        testobj.AddTest(test7, true);
                                                    }

                                                }
                                                else
                                                {
                                                    // Without ECAP, subtest 6 is NA and subtest 7 is
                                                    // never added.
                                                    test6.UpdateTestResult(TestResult.NA);
                                                    test6.UpdateTestDesc("ECAP packet was not found. Verify setup and rerun.");
                                                    testobj.AddTest(test6, true);
                                                }
                                            }
                                            else
                                            {
                                                // When no second power transfer phase is found,
                                                // subtest 6 is NA with the negotiation text, and
                                                // subtest 7 is not added.
                                                test6.UpdateTestResult(TestResult.NA);
                                                test6.UpdateTestDesc("Negotiation phase was not found, verify setup and rerun.");
                                                testobj.AddTest(test6, true);
                                            }
                                        }
                                        else
                                        {
                                            // Without a renegotiate response, subtests 6 and 7 are
                                            // not added.
                                            test5.UpdateTestResult(TestResult.NA);
                                            test5.UpdateTestDesc("Renego response packet was not found, verify setup and rerun.");
                                            testobj.AddTest(test5, true);
                                        }
                                    }
                                    else
                                    {
                                        // Without a renegotiate packet, subtest 5 is NA, and the
                                        // checks after it are skipped.
                                        test5.UpdateTestResult(TestResult.NA);
                                        test5.UpdateTestDesc("Renego packet was not found, verify setup and rerun.");
                                        testobj.AddTest(test5, true);
                                    }
                                }
                                else
                                {
                                    // Without a negotiation phase before the detach, only subtest
                                    // 5 records the stop, and subtests 6 and 7 are not added.
                                    test5.UpdateTestResult(TestResult.NA);
                                    test5.UpdateTestDesc("Renegotiation phase was not found, verify setup and rerun.");
                                    testobj.AddTest(test5, true);
                                }
                            }
                            else
                            {
                                // Without a tCE assertion after the ramp end, subtest 3 is NA, and
                                // subtests 4 to 7 are not added.
                                test3.UpdateTestDesc("Power transfer did not stabilize, verify setup and rerun.");
                                test3.UpdateTestResult(TestResult.NA);
                                testobj.AddTest(test3, true);
                            }
                        }
                        else
                        {
                            // Without a ramp-end assertion inside the window, subtest 3 is NA, and
                            // the later subtests are skipped.
                            test3.UpdateTestResult(TestResult.NA);
                            test3.UpdateTestDesc("Target load was not reached, verify setup and rerun.");
                            testobj.AddTest(test3, true);
                        }
                    }
                    else
                    {
                        // Without the power-transfer window, only subtest 3 is recorded for the
                        // later checks.
                        test3.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun.");
                        test3.UpdateTestResult(TestResult.NA);
                        testobj.AddTest(test3, true);
                    }
                }
                else
                {
                    test1.UpdateTestResult(TestResult.NA);
                    test1.UpdateTestDesc("Expected packets were not found, verify setup and rerun");
                    testobj.AddTest(test1, true);
                }
            }
            catch (Exception ex)
            {
                // The exception text is logged with the test id. Subtests added before it stay in
                // the result, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            // The flag stays false on every path. The results live only in the subtests added to
            // testobj.
            return b_ret;
        }


    }
}
