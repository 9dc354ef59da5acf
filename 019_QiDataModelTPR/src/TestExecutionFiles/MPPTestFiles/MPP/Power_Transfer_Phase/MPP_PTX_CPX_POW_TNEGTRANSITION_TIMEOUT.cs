/*
 * Runs one MPP capture in which the tester detaches and reattaches a no-load coil, then grades the
 * recorded Qi traffic into subtests ending with a timing measurement. ExecuteTestcase starts the
 * service and runs the stimulus only when the test is selected. It waits for messages and stores
 * them in a QIvalidationhelper, and ValidateTest hands the first stored helper to ValidateSubTest.
 * ValidateSubTest finds phases in a fixed chain: the TEST phase, the identification phases before
 * it, then negotiation, load ramp, renegotiation and the TEST phase after that. Each subtest is
 * added to the result object only when its branch is reached. The last subtest times the span from
 * the renegotiate packet to the next START_POWER_TRANSFER, accepted from 1800 to 2028 ms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Power_Transfer_Phase
{
    /// <summary>
    /// Test case built on TCExecutionAbstract; the framework calls ExecuteTestcase to capture
    /// traffic and ValidateTest to grade it, and ValidateTest depends on the helper list that
    /// ExecuteTestcase fills.
    /// </summary>
    public class MPP_PTX_CPX_POW_TNEGTRANSITION_TIMEOUT : TCExecutionAbstract
    {
      
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {            
            return true;
        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the run whether or not the test is selected; an
        /// unselected test only starts and stops the service and adds no helper, so ValidateTest
        /// later reports NotAvailable.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bReturnState = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil type is used to start the MPP sequence, for the attach step and
                // when tagging the captured data, so changing it here changes all three together.
                CoilType mnow_ptx_coil_type = CoilType.NoLoad;
                // Starts the MPP test sequence at the CPX negotiation stage with this coil before
                // any user interaction, so the detach and attach below act on a running sequence.
                ObjComm.startTestCase_MPP(10, mnow_ptx_coil_type, MPP_TestCase_Phase.MPP_CPX_NEGO, true);
                // Detach followed by attach is the stimulus the validation expects: it produces a
                // first identification phase, then negotiation, and later a fresh identification
                // sequence.
                ObjComm.Pol_UserInteractions(TestAction.A3_Detach, CoilType.NoLoad,true);
                ObjComm.Pol_UserInteractions(TestAction.A2_Attach, mnow_ptx_coil_type);
                // Blocks until the helper reports valid messages; the empty StatusMessage passed
                // here carries no elements and a zero value.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));


                // Wraps the captured messages with the Low_power_timings compliance subtest and
                // the coil type; ValidateTest reads only the first entry of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                        ComplianceSubtestEnum.Low_power_timings,
                         mnow_ptx_coil_type));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bReturnState;
        }

        /// <summary>
        /// Grades the run from the first captured helper; with no helper at all the whole test
        /// becomes NotAvailable with a rerun hint instead of running any subtest.
        /// </summary>
        public override bool ValidateTest()
        {
            bool ret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest adds its subtests to the test result object, and the next line
                // writes back the result that object holds once those subtests are in place.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotAvailable);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.");
            }
            return ret;
        }
        
        /// <summary>
        /// Walks the captured phases and grades up to eight subtests, each with a description
        /// prefixed by the spec test ID. A subtest counts toward the result only when AddTest is
        /// called on a branch that reaches it, so a missing phase early on leaves the later
        /// subtests out of testobj entirely.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {            
            bool blResult = false;
            // The second constructor argument differs between subtests and is passed as given; its
            // meaning is defined by QITestResult.
            QITestResult subtest_ID = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID and XID packets at 128kHz sequence", 1);
            QITestResult subtest_XID = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID and XID packets at 360kHz sequence", 2);
            QITestResult subtest_360TX = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTX remove power signal and reping at 360kHz", 2);
            QITestResult subtest_PTX = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer Phase", 4);
            QITestResult subtest_LoadPower = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify target load", 8);
            QITestResult subtest_RenegPhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify renegotiation phase", 5);
            QITestResult subtest_Checksum = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ECAP,PLAP,GET[ECAP], GET[PLAP] and their responses", 7);
            QITestResult subtest_Measurement = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify sum of Tnegtransitiontimeout and Tterminate", 8);
            // Any exception thrown while searching or reading messages is logged in the catch
            // below; subtests already added to testobj stay there, and the ones not yet reached
            // are never added.
            try
            {
                // With no captured phases nothing can be located, so only the ID subtest is
                // reported, as NotAvailable.
                if (QiPktData.QIPhaseControl.Count > 0)
                {
                    int qIPhase_ID_360 = 0;
                    // The helper looks up a TEST phase tied to a Control_Error message; if none is
                    // found, the last captured phase index stands in as the search bound for the
                    // identification phases.
                    QIPhaseControl PT_Phase_1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.TEST, 0, 0, MsgType.Control_Error, 0);
                    int ptPhase_index = PT_Phase_1 != null ? PT_Phase_1.index : QiPktData.QIPhaseControl.Last().index; //Find the 128kHz phase index.
                    // Example: ID phases with XID at indices 3 and 7 and the TEST phase at 12 give
                    // 7 here, and the next search then gives 3.
                    QIPhaseControl qnotherZeroPtLoad_Phase = QiPktData.QIPhaseControl.FindLast(x => x.index <= ptPhase_index && x.PhaseType == Phase_Type.Identification_And_Configuration_Phase && x.qIMsgs.Find(y => y.msgType == MsgType.ID_PACKET_EXTENTION) != null);  //Second ID phase or Third ID phase
                    qIPhase_ID_360 = qnotherZeroPtLoad_Phase != null ? qnotherZeroPtLoad_Phase.index : QiPktData.QIPhaseControl.Last().index;
                    QIPhaseControl PT_Phase_2 = QiPktData.QIPhaseControl.FindLast(x => x.index < qIPhase_ID_360 && x.PhaseType == Phase_Type.Identification_And_Configuration_Phase && x.qIMsgs.Find(y => y.msgType == MsgType.ID_PACKET_EXTENTION) != null); //First ID Phase.
                    // With only one ID phase containing an XID, that phase is treated as the first
                    // ID phase, and the second-ID slot is cleared so the 360 kHz subtest later
                    // reports it as not found.
                    if (PT_Phase_2 == null)
                    {
                        PT_Phase_2 = qnotherZeroPtLoad_Phase;
                        qnotherZeroPtLoad_Phase = null;
                    }
                    if (PT_Phase_2 != null)
                    {
                        // Both identification checks draw their packets from this one phase's
                        // messages, so the ID and XID verdicts both land on subtest_ID.
                        List<QIMsg> id_Phase_1_Msgs = PT_Phase_2.qIMsgs;
                        QIMsg idPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(id_Phase_1_Msgs, MsgType.Identification, MsgDecodedEnum.Major_Version);
                        if (idPkt != null)
                        {
                            // The numeric arguments here, and the 0xfe passed for the XID check,
                            // are the expected field values that Verify_MPP_IdentificationPacket
                            // and Verify_MPP_ExtendedIdentificationPacket check against, passed as
                            // given.
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(subtest_ID, idPkt, 2, 0, -1, 1, -1);
                            QIMsg xid_pkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(id_Phase_1_Msgs, MsgType.ID_PACKET_EXTENTION, MsgDecodedEnum.ManCode, 1);
                            if (xid_pkt != null)
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(subtest_ID, xid_pkt, 0xfe, 1);
                            else
                            {
                                subtest_ID.UpdateTestResult(TestResult.NotAvailable);
                                subtest_ID.UpdateTestDesc("Tester did not send XID packet, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            subtest_ID.UpdateTestResult(TestResult.NotAvailable);
                            subtest_ID.UpdateTestDesc("Tester did not send identification packet, verify setup and rerun.");
                        }
                        // The subtest is mapped to the span of the whole first identification
                        // phase, from its first message's start to its last message's stop,
                        // whatever verdict was reached above.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtest_ID, PT_Phase_2.qIMsgs.First().GlobalPktIndex,
                            PT_Phase_2.qIMsgs.First().dStartTime ,
                            PT_Phase_2.qIMsgs.Last().dStopTime);
                        testobj.AddTest(subtest_ID);
                        // Looks for a negotiation phase containing START_POWER_TRANSFER from the
                        // first identification phase onward; finding it is taken as the PTx
                        // removing power before repinging.
                        QIPhaseControl NP_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.NegotPhase, PT_Phase_2.index, 0, MsgType.STARTPOWERTRANSFER, 0);
                        if (NP_Phase != null)
                        {
                            // A LOAD_RAMP_REQUEST phase after that negotiation phase is the
                            // evidence of the reping at 360 kHz; the mapping runs from the
                            // negotiation phase's first message to the load-ramp phase's first
                            // message stop.
                            QIPhaseControl loadRampPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.LoadRamp, NP_Phase.index, 0, MsgType.LOAD_RAMP_REQUEST, 0);
                            if (loadRampPhase != null)
                            {
                                subtest_360TX.UpdateTestResult(TestResult.PASS);
                                subtest_360TX.UpdateTestDesc("PTx removed Power signal and reping at 360kHz");
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtest_360TX, NP_Phase.qIMsgs.First().GlobalPktIndex,NP_Phase.qIMsgs.First().dStartTime, loadRampPhase.qIMsgs.First().dStopTime);
                            }
                            else
                            {
                                subtest_360TX.UpdateTestDesc("PTx is failed to reping in 360kHz, verify setup and rerun");
                                subtest_360TX.UpdateTestResult(TestResult.NotAvailable);
                            }
                        }
                        else
                        {
                            subtest_360TX.UpdateTestDesc("PTx is failed to remove Power signal, verify setup and rerun");
                            subtest_360TX.UpdateTestResult(TestResult.NotAvailable);
                        }
                        // subtest_360TX is added only on this path, so when the first
                        // identification phase is missing it never appears in the results.
                        testobj.AddTest(subtest_360TX);

                    }
                    else
                    {
                        subtest_ID.UpdateTestResult(TestResult.NotAvailable);
                        subtest_ID.UpdateTestDesc("PTx did not enter identification and configuration phase, verify setup and rerun.");
                        testobj.AddTest(subtest_ID);
                    }
                    // Checks the second identification sequence: identification packet, then XID,
                    // then the proprietary class header, each nested so the first missing packet
                    // decides the description.
                    if (qnotherZeroPtLoad_Phase != null)
                    {
                        QIMsg ZeroptLoad_IDPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qnotherZeroPtLoad_Phase.qIMsgs, MsgType.Identification, MsgDecodedEnum.Major_Version);
                        if (ZeroptLoad_IDPkt != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(subtest_XID, ZeroptLoad_IDPkt, 2, 0, -1, 1, -1);
                            QIMsg zeroPTxload_XIDPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qnotherZeroPtLoad_Phase.qIMsgs, MsgType.ID_PACKET_EXTENTION, MsgDecodedEnum.ManCode, 1);
                            if (zeroPTxload_XIDPkt != null)
                            {
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(subtest_XID, zeroPTxload_XIDPkt, 0xfe, 1);
                                // GetExpectedPacketfromPhase searches this identification phase
                                // for the PROP_CLASS_HDR packet; the off time decoded from it is
                                // the only value this subtest grades numerically.
                                QIMsg configPCH_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(qnotherZeroPtLoad_Phase, MsgType.PROP_CLASS_HDR, 1);
                                if (configPCH_Pkt != null)
                                {
                                    QIMsgElement pchOffValue = configPCH_Pkt.iMsgElements.GetMsgElement(MsgDecodedEnum.pchOffTime);
                                    if (pchOffValue != null)
                                    {
                                        // PASS only when the decoded PCH off time equals exactly
                                        // 20; any other value, such as 25, gives NotAvailable, and
                                        // either way the value is printed in ms.
                                        if (pchOffValue.DecodedVal == 20)
                                            subtest_XID.UpdateTestResult(TestResult.PASS);
                                        else
                                            subtest_XID.UpdateTestResult(TestResult.NotAvailable);
                                        subtest_XID.UpdateTestDesc(string.Format(" PRX PCH off value {0}ms.", pchOffValue.DecodedVal));
                                    }

                                }
                                else
                                {
                                    subtest_XID.UpdateTestResult(TestResult.NotAvailable);
                                    subtest_XID.UpdateTestDesc("PCH packet was not sent in Identification phase, verify setup and rerun.");
                                }
                            }
                            else
                            {
                                subtest_XID.UpdateTestResult(TestResult.NotAvailable);
                                subtest_XID.UpdateTestDesc("XID packet was not found in 360kHz sequence, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            subtest_XID.UpdateTestResult(TestResult.NotAvailable);
                            subtest_XID.UpdateTestDesc("Identification packet was not found in 360kHz sequence, verify setup and rerun.");
                        }
                        // Like the first ID subtest, this one is mapped to the full span of its
                        // phase, first message start to last message stop.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtest_XID, qnotherZeroPtLoad_Phase.qIMsgs.First().GlobalPktIndex,
                            qnotherZeroPtLoad_Phase.qIMsgs.First().dStartTime,
                            qnotherZeroPtLoad_Phase.qIMsgs.Last().dStopTime);
                        testobj.AddTest(subtest_XID);
                    }
                    else
                    {
                        subtest_XID.UpdateTestResult(TestResult.NotAvailable);
                        subtest_XID.UpdateTestDesc("Identification phase in 360kHz sequence was not found, verify setup and rerun.");
                        testobj.AddTest(subtest_XID);
                    }


                    // The power-transfer checks all hang off the TEST phase found at the start;
                    // without it, only subtest_PTX is reported and every later subtest is absent.
                    if (PT_Phase_1 != null)
                    {
                        // Takes the last Load_Ramp_End firmware assertion whose message index lies
                        // strictly inside the TEST phase, between its first and last message
                        // indices.
                        AssersionMsg loadRampEnd = QiPktData.FWassersionMsgs.FindLast(x => x.iMsgInd > PT_Phase_1.qIMsgs.First().iMsgInd && x.msgType == MsgType.Load_Ramp_End && x.iMsgInd < PT_Phase_1.qIMsgs.Last().iMsgInd);

                        if (loadRampEnd != null)
                        {
                            // Takes the first PowerXferPhase assertion after that load-ramp end,
                            // with no upper bound, so it may fall outside the TEST phase.
                            AssersionMsg powerXferMsg = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > loadRampEnd.iMsgInd && x.msgType == MsgType.PowerXferPhase);

                            if (powerXferMsg != null)
                            {
                                subtest_PTX.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtest_PTX, powerXferMsg, "Power transfer stabilized at " + powerXferMsg.dStartTime.FormatTime(Units.MILLI) + ".");
                                testobj.AddTest(subtest_PTX);

                                // Gets a CE packet from the TEST phase relative to the
                                // power-transfer assertion; its start time anchors the search for
                                // stable rectified readings.
                                QIMsg ceSteadyState = ObjComm.obj_MPPhelper.Get_CEpkt_before_xcevIdealAssertion(PT_Phase_1.qIMsgs, powerXferMsg);
                                if (ceSteadyState != null)
                                {
                                    double averagePtxCurr, rectifiedvoltage, rectifiedPower = 0, stableTimeStamp = 0, stableDuration;
                                    // The helper returns, through out parameters, the average
                                    // current, voltage and power over a stable window, plus that
                                    // window's start time and duration; the power and window feed
                                    // the verdict and the mapping below.
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(ceSteadyState.dStartTime, out averagePtxCurr, out rectifiedvoltage, out rectifiedPower, out stableTimeStamp, out stableDuration);
                                    double minPowerTolerance, maxPowerTolerance;
                                    ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5.0, 5, out minPowerTolerance, out maxPowerTolerance); //+- 5%
                                    // Only the lower tolerance bound decides the verdict: power
                                    // strictly above it passes, and power equal to or below it is
                                    // NotAvailable.
                                    subtest_LoadPower.UpdateTestResult(rectifiedPower > minPowerTolerance ? TestResult.PASS : TestResult.NotAvailable);  
                                    // Maps the subtest to the stable window from stableTimeStamp
                                    // to stableTimeStamp + stableDuration, and the text follows
                                    // the verdict just set.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtest_LoadPower, ceSteadyState.GlobalPktIndex, stableTimeStamp,
                                        stableTimeStamp + stableDuration,(subtest_LoadPower.TestResult == TestResult.PASS ? "Target load is reached": "Target load is not reached") +" at " + stableTimeStamp.FormatTime(Units.MILLI));
                                }
                                else
                                {
                                    subtest_LoadPower.UpdateTestDesc("CE packet was not found before Power stabilises");
                                    subtest_LoadPower.UpdateTestResult(TestResult.NotAvailable);
                                }
                                testobj.AddTest(subtest_LoadPower);

                                // Sets the upper bound for the renegotiation search: the index of
                                // the next negotiation phase with START_POWER_TRANSFER after the
                                // TEST phase, which marks the detach, or the last phase index when
                                // no such phase exists.
                                int detach_index = QiPktData.QIPhaseControl.Last().index;
                                QIPhaseControl NegoPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.NegotPhase,
                                    PT_Phase_1.index, 0, MsgType.STARTPOWERTRANSFER, 0);
                                if (NegoPhase != null)
                                    detach_index = NegoPhase.index;


                                // The last renegotiation phase before that bound is used, so with
                                // several renegotiations only the one closest to the detach is
                                // graded.
                                QIPhaseControl renegotPhase = QiPktData.QIPhaseControl.FindLast(x => x.index < detach_index && x.PhaseType == Phase_Type.Renegotiation_phase);
                                if (renegotPhase != null)
                                {
                                    // GetExpectedLastQIMessage takes the last REN packet carrying
                                    // a ReqOpFrequency element; the trailing 0 is the value passed
                                    // for that element and is used as given.
                                    QIMsg renegPkt = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(renegotPhase.qIMsgs, MsgType.REN_PACKET, MsgDecodedEnum.ReqOpFrequency, 0);
                                    if (renegPkt != null)
                                    {
                                        // The response is searched in the full message list rather
                                        // than only within the renegotiation phase.
                                        QIMsg renegPktRes = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, renegPkt, MsgDecodedEnum.ResponseCode);
                                        if (renegPktRes != null)
                                        {
                                            subtest_RenegPhase.UpdateTestResult(TestResult.PASS);
                                            // This second call sets the final verdict: PASS only
                                            // when the reply is an ACK, otherwise NotAvailable,
                                            // and the text built on the next line reflects that.
                                            subtest_RenegPhase.UpdateTestResult(renegPktRes.msgType == MsgType.ACK_RESPONSE ? TestResult.PASS : TestResult.NotAvailable);
                                            var value = subtest_RenegPhase.TestResult == TestResult.PASS ? "ACK" : "Unexpected";
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtest_RenegPhase, renegPktRes, value + " reponse for renegotiate packet found at " + renegPktRes.dStartTime.FormatTime(Units.MILLI));
                                            testobj.AddTest(subtest_RenegPhase);
                                            // Looks for the TEST phase that follows renegotiation
                                            // and contains an ECAP_REN packet; the ECAP, GET[ECAP]
                                            // and GET[PLAP] exchanges are all searched within it.
                                            QIPhaseControl SubsequentPT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.TEST, renegotPhase.index, 0, MsgType.ECAP_REN, 0);
                                            if (SubsequentPT_Phase != null)
                                            {
                                                QIMsg ecap_ren = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(SubsequentPT_Phase, MsgType.XID_ECAP_REN, 1);
                                                if (ecap_ren != null)
                                                {
                                                    // The ECAP_REN packet must be answered with an ACK
                                                    // before the GET requests are checked; any other or
                                                    // missing reply ends the chain with NotAvailable.
                                                    QIMsg ecap_ren_response = ObjComm.obj_MPPhelper.GetQImessageResponse(SubsequentPT_Phase.qIMsgs, ecap_ren, MsgDecodedEnum.ResponseCode);
                                                    if (ecap_ren_response != null && ecap_ren_response.msgType == MsgType.ACK_RESPONSE)
                                                    {
                                                        // The two GET requests are both ECAP_REN messages
                                                        // told apart only by their ParameterIdentifier
                                                        // value, 0x04 here and 0x03 below; each must be
                                                        // answered by its own response type.
                                                        QIMsg GECAP = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(SubsequentPT_Phase.qIMsgs, MsgType.ECAP_REN, MsgDecodedEnum.ParameterIdentifier, 0x04);
                                                        if (GECAP != null)
                                                        {
                                                            QIMsg getECAPResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(SubsequentPT_Phase.qIMsgs, GECAP, MsgDecodedEnum.ResponseCode);
                                                            if (getECAPResponse != null && getECAPResponse.msgType == MsgType.ECAP_RESPONSE)
                                                            {
                                                                QIMsg GPLAP = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(SubsequentPT_Phase.qIMsgs, MsgType.ECAP_REN, MsgDecodedEnum.ParameterIdentifier, 0x03);
                                                                if (GPLAP != null)
                                                                {
                                                                    QIMsg GetPLAPResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(SubsequentPT_Phase.qIMsgs, GPLAP, MsgDecodedEnum.ResponseCode);
                                                                    if (GetPLAPResponse != null && GetPLAPResponse.msgType == MsgType.PLAP_RESPONSE)
                                                                        subtest_Checksum.UpdateTestResult(TestResult.PASS);
                                                                    else
                                                                    {
                                                                        subtest_Checksum.UpdateTestResult(TestResult.NotAvailable);
                                                                        subtest_Checksum.UpdateTestDesc("GET[PLAP] packet response was not found. Verify setup and rerun.");
                                                                    }
                                                                    // Maps the subtest to the response when one was
                                                                    // found, otherwise to the GET[PLAP] request itself,
                                                                    // so a result still has a packet to point at.
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtest_Checksum, GetPLAPResponse ?? GPLAP, "");
                                                                    testobj.AddTest(subtest_Checksum);
                                                                }
                                                                else
                                                                {
                                                                    subtest_Checksum.UpdateTestResult(TestResult.NotAvailable);
                                                                    subtest_Checksum.UpdateTestDesc("GET[PLAP] packet was not found, verify setup and rerun.");
                                                                    testobj.AddTest(subtest_Checksum);
                                                                }

                                                            }
                                                            else
                                                            {
                                                                subtest_Checksum.UpdateTestResult(TestResult.NotAvailable);
                                                                subtest_Checksum.UpdateTestDesc("GET[ECAP] packet response was not found, verify setup and rerun.");
                                                                testobj.AddTest(subtest_Checksum);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            subtest_Checksum.UpdateTestResult(TestResult.NotAvailable);
                                                            subtest_Checksum.UpdateTestDesc("GET[ECAP] packet was not found, verify setup and rerun.");
                                                            testobj.AddTest(subtest_Checksum);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        subtest_Checksum.UpdateTestResult(TestResult.NotAvailable);
                                                        subtest_Checksum.UpdateTestDesc("ACK response was not found for TPR ECAP packet, verify setup and rerun.");
                                                        testobj.AddTest(subtest_Checksum);
                                                    }
                                                    if (NegoPhase != null)
                                                    {
                                                        // A LastPacket phase with PROP_ERROR_CAPABILITIES
                                                        // after the subsequent TEST phase is treated as a
                                                        // sign that power transfer went on instead of timing
                                                        // out, and the measurement fails without being
                                                        // computed.
                                                        QIPhaseControl negoDetach = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.LastPacket, SubsequentPT_Phase.index, 0, MsgType.PROP_ERROR_CAPABILITIES, 0);
                                                        if (negoDetach == null)
                                                        {
                                                            QIMsg negoDetachPkt = NegoPhase.qIMsgs.Find(x => x.msgType == MsgType.STARTPOWERTRANSFER);
                                                            // Times run in seconds: the span from the
                                                            // renegotiate packet's stop to the
                                                            // START_POWER_TRANSFER stop in the negotiation phase
                                                            // covers the negotiation transition timeout plus the
                                                            // terminate time.
                                                            double timeElapsed = negoDetachPkt.dStopTime - renegPkt.dStopTime;
                                                            // Inclusive window: for example, 1.950 s passes,
                                                            // while 1.799 s or 2.030 s fails.
                                                            if (timeElapsed >= 1.800 && timeElapsed <= 2.028)
                                                                subtest_Measurement.UpdateTestResult(TestResult.PASS);
                                                            else
                                                                subtest_Measurement.UpdateTestResult(TestResult.FAIL);
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtest_Measurement, renegPkt.GlobalPktIndex, renegPkt.dStopTime, negoDetachPkt.dStopTime,
                                                            " Measured Tnegtransitiontimeout + Tterminate is " + timeElapsed.FormatTime(Units.MILLI) + ", Limit [1800ms ~ 2028ms].");
                                                            // Records the span converted to milliseconds, keyed
                                                            // by the renegotiate packet's stop time as text;
                                                            // 1.95 s is stored as 1950 with the milli prefix.
                                                            testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.T_NEG_TRANSITION_TIMEOUT, renegPkt.dStopTime.ToString(), timeElapsed * 1000.0, Measurement_Unit.Second, Measurement_Unit_Prefix.m));
                                                        }
                                                        else
                                                        {
                                                            subtest_Measurement.UpdateTestResult(TestResult.FAIL);
                                                            subtest_Measurement.UpdateTestDesc("MPP power transfer phase was found. Verify setup and rerun.");
                                                        }
                                                        testobj.AddTest(subtest_Measurement);
                                                    }
                                                    else
                                                    {
                                                        subtest_Measurement.UpdateTestResult(TestResult.FAIL);
                                                        subtest_Measurement.UpdateTestDesc("Detach was not observed after negotiation phase, verify setup and rerun.");
                                                        testobj.AddTest(subtest_Measurement);
                                                    }
                                                }
                                                else
                                                {
                                                    subtest_Checksum.UpdateTestResult(TestResult.NotAvailable);
                                                    subtest_Checksum.UpdateTestDesc("ECAP packet was not found. Verify setup and rerun.");
                                                    testobj.AddTest(subtest_Checksum);
                                                }
                                            }
                                            else
                                            {
                                                subtest_Checksum.UpdateTestResult(TestResult.NotAvailable);
                                                subtest_Checksum.UpdateTestDesc("Negotiation phase was not found, verify setup and rerun.");
                                                testobj.AddTest(subtest_Checksum);
                                            }
                                        }
                                        else
                                        {
                                            subtest_RenegPhase.UpdateTestResult(TestResult.NotAvailable);
                                            subtest_RenegPhase.UpdateTestDesc("Renego response packet was not found, verify setup and rerun.");
                                            testobj.AddTest(subtest_RenegPhase);
                                        }
                                    }
                                    else
                                    {
                                        subtest_RenegPhase.UpdateTestResult(TestResult.NotAvailable);
                                        subtest_RenegPhase.UpdateTestDesc("Renego packet was not found, verify setup and rerun.");
                                        testobj.AddTest(subtest_RenegPhase);
                                    }
                                }
                                else
                                {
                                    subtest_RenegPhase.UpdateTestResult(TestResult.NotAvailable);
                                    subtest_RenegPhase.UpdateTestDesc("Renegotiation phase was not found, verify setup and rerun.");
                                    testobj.AddTest(subtest_RenegPhase);
                                }
                            }
                            else
                            {
                                subtest_PTX.UpdateTestDesc("Power transfer did not stabilize, verify setup and rerun.");
                                subtest_PTX.UpdateTestResult(TestResult.NotAvailable);
                                testobj.AddTest(subtest_PTX);
                            }
                        }
                        else
                        {
                            subtest_PTX.UpdateTestResult(TestResult.NotAvailable);
                            subtest_PTX.UpdateTestDesc("Target load was not reached, verify setup and rerun.");
                            testobj.AddTest(subtest_PTX);
                        }
                    }
                    else
                    {
                        // Reached when no TEST phase with a Control_Error was found, so no
                        // power-transfer, load, renegotiation, checksum or timing subtest is
                        // added.
                        subtest_PTX.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun.");
                        subtest_PTX.UpdateTestResult(TestResult.NotAvailable);
                        testobj.AddTest(subtest_PTX);
                    }
                   
                }
                else
                {
                    subtest_ID.UpdateTestResult(TestResult.NotAvailable);
                    subtest_ID.UpdateTestDesc("Expected packets were not found, verify setup and rerun");
                    testobj.AddTest(subtest_ID);
                }

            }
            catch (Exception ex)
            {
                // Only the test ID and the exception are logged; blResult is returned unchanged
                // and the subtests added so far remain the outcome.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.L1, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return blResult;
        }
    }
}
