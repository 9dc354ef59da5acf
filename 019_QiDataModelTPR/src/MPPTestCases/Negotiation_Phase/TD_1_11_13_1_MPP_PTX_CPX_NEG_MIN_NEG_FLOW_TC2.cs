/*
 * Runs an MPP session on the primary coil, captures the decoded message stream, and grades it as
 * eight ordered checks. ExecuteTestcase starts the service, drives the sequence only when the test
 * is selected, and stores one QIvalidationhelper built from the captured messages in the shared
 * list. ValidateTest then passes the first stored helper to ValidateSubtest, so ExecuteTestcase
 * must run first. ValidateSubtest walks the capture phase by phase: ID & Config, a Negotiation
 * with a frequency selection request and an end request, Power transfer with an EPT, then a second
 * ID & Config and Negotiation with ECAP. Each step runs only when the previous one found its
 * message, so the first missing item becomes NA and later checks are never added.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using System.Linq;
using Newtonsoft.Json;
using System.Runtime.Versioning;

#endregion "Using Directives"

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    public class TD_1_11_13_1_MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC2 : iTestCase
    {
        #region "Private Declarations"

        /// <summary>
        /// Communication object that every call in this class goes through; the constructor fills
        /// it, and the ObjComm property lets callers replace it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Holds the test case set through testCase. Both ExecuteTestcase and ValidateTest read its
        /// TestId and TestResultObject, so it must be assigned before either runs or those reads
        /// throw NullReferenceException.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Captured runs waiting to be graded. ExecuteTestcase appends to it and ValidateTest reads
        /// only index 0, so a second capture on the same instance is kept but never checked.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion "Private Declarations"

        #region "public Declarations"
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return this.testObj; }
            set { this.testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return this.m_ObjComm; }
            set { this.m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return this._qivalidation; }
            set { this._qivalidation = value; }
        }
        #endregion "Public Declarations"

        /// <summary>
        /// Creates the list up front so that ValidateTest's Count check works even when
        /// ExecuteTestcase captured nothing.
        /// </summary>
        public TD_1_11_13_1_MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// The return value stays false on every path; the capture is handed on through
        /// qIvalidationhelpers, and grading happens later in ValidateTest.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool returnVal = false;
            // Start_Service is matched by the Stop_Service call below, which runs whether or not
            // the test is selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // For an unselected test nothing is captured and the list stays empty, so ValidateTest
            // later marks the result NA.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // This coil value goes to startTestCase_MPP, to the power transfer interaction and
                // into the stored helper. The configuration interaction uses Secondary_PC instead.
                var PowerCoilValue = CoilType.Primary;

                // Starts from the Reset_to_ID phase so that the capture begins with the ID &
                // Config phase that ValidateSubtest looks for first. The numeric arguments are
                // passed through unchanged.
                ObjComm.startTestCase_MPP(9, PowerCoilValue, MPP_TestCase_Phase.Reset_to_ID, true, true, null, 0, 0, false);
                // The configuration request comes before the power transfer request. Together they
                // produce the second ID & Config and Negotiation round that checks 6 to 8 look
                // for.
                ObjComm.Pol_UserInteractions(TestAction.Configuration_360, CoilType.Secondary_PC, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Power_Transferring, PowerCoilValue, true, true);

                // Runs before Getupdatedmsgs, so the helper below is built from the messages
                // gathered during this call.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Tags the capture as Subtest_1 with the coil used, then keeps it for
                // ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_1,PowerCoilValue));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return returnVal;
        }

        /// <summary>
        /// Also returns false on every path. The verdict is written into testCase.TestResultObject.
        /// </summary>
        public bool ValidateTest()
        {
            bool returnVal = false;
            if (_qivalidation.Count > 0)
            {
                // ValidateSubtest adds up to eight child results to TestResultObject. The next
                // line then hands the object's own current TestResult back to UpdateTestResult.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty list means the test was not selected or ExecuteTestcase was never run;
                // both cases are reported as NA with a rerun hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return returnVal;
        }

        /// <summary>
        /// Grades one capture by attaching numbered child results to testobj as it goes. Checks are
        /// nested: a missing phase, message or response records NA on the current check and skips
        /// every later one, while a present message with a wrong value records FAIL. Each check
        /// object is added at most once, since every branch that touches a check ends in exactly
        /// one AddTest. The method returns false in all cases, and exceptions are logged rather
        /// than rethrown.
        /// </summary>
        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool returnVal = false;
            try
            {

                // The eight checks are numbered 1 to 8 in the order the nested flow reaches them.
                // A check deeper in the chain appears in testobj only if every earlier lookup
                // succeeded.
                QiDataResultsModel.QITestResult ValidProtocol = new QiDataResultsModel.QITestResult("TD_1_11_13_1 : Verify Tester ID Packet", 1);
                QiDataResultsModel.QITestResult ValidProtocol1 = new QiDataResultsModel.QITestResult("TD_1_11_13_1 : Verify Tester XID Request", 2);
                QiDataResultsModel.QITestResult ValidProtocol2 = new QiDataResultsModel.QITestResult("TD_1_11_13_1 : Verify in 128khz, Tester sending 360khz request in Freq/sel packet", 3);
                QiDataResultsModel.QITestResult ValidProtocol3 = new QiDataResultsModel.QITestResult("TD_1_11_13_1 : Verify After PTx ACK", 4);
                QiDataResultsModel.QITestResult ValidProtocol4 = new QiDataResultsModel.QITestResult("TD_1_11_13_1 : Verify verify SRQ/en & EPT/re are sent from tester", 5);
                QiDataResultsModel.QITestResult ValidProtocol5 = new QiDataResultsModel.QITestResult("TD_1_11_13_1 : Verify in 360khz ID Packet", 6);
                QiDataResultsModel.QITestResult ValidProtocol6 = new QiDataResultsModel.QITestResult("TD_1_11_13_1 : Verify in 360khz Extended_ID Packet", 7);
                QiDataResultsModel.QITestResult ValidProtocol7 = new QiDataResultsModel.QITestResult("TD_1_11_13_1 : In 360khz MPP negotiation, verify tester is sending ECAP & its response", 8);

                // Finds the first ID & Config phase, keyed on ID_71 with a last argument of 0. The
                // second-round lookup uses EPT_1FF301 and 1 instead.
                QIPhaseControl IDAndConfigPhase1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.ID_71, 0);
                if (IDAndConfigPhase1 != null)
                {
                    // PASS is set before the ID packet is checked. Verify_MPP_IdentificationPacket
                    // then receives ValidProtocol and the packet, and this same object is added
                    // right after.
                    ValidProtocol.UpdateTestResult(TestResult.PASS);
                    ValidProtocol.UpdateTestDesc("Tester entered ID & Config phase Phase");

                    QIMsg expectedIdPacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IDAndConfigPhase1.qIMsgs, MsgType.ID_71, MsgDecodedEnum.Identification_Packet_16, -1);
                    if (expectedIdPacket != null)
                    {

                        // The argument list here matches the one used for the second round, so
                        // both ID packets are checked against the same expected values.
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(ValidProtocol, expectedIdPacket, 2, 0, -1, 1, -1, -1);
                        testobj.AddTest(ValidProtocol);

                        // Searches the same phase's messages as the ID packet, so the extended ID
                        // must fall inside the first ID & Config phase.
                        QIMsg ExtendedIdPktMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IDAndConfigPhase1.qIMsgs, MsgType.Extended_Identification_1FF01E, MsgDecodedEnum.Extended_Indentification_2025, -1);
                        if (ExtendedIdPktMsg != null)
                        {

                            // Uses the same 254, 0 arguments as the second-round extended ID
                            // check.
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(ValidProtocol1, ExtendedIdPktMsg, 254, 0);
                            testobj.AddTest(ValidProtocol1);

                            // The first Negotiation phase is keyed on EPT_1FF301 with a last
                            // argument of 0.
                            QIPhaseControl NegotiationPhase1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.EPT_1FF301, 0);
                            // Takes the last matching frequency selection message with argument
                            // 240, not the first. The conditional skips the lookup when the phase
                            // is missing, so a null phase is reported before a missing packet.
                            QIMsg ExpectedReqBit = NegotiationPhase1 != null ? ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegotiationPhase1.qIMsgs, MsgType.SET_FreqSel_20, MsgDecodedEnum.Freq_Selection_Packet_25, 240) : null;

                            if (NegotiationPhase1 != null)
                            {
                                if (ExpectedReqBit != null)
                                {
                                    // The element is read without a null check. If GetMsgElement
                                    // returns null, the next line throws, the catch below logs it,
                                    // and no further checks are added.
                                    QIMsgElement SRQFreqSelPktEle = ExpectedReqBit.iMsgElements.GetMsgElement(MsgDecodedEnum.Preferred_Power_Frequency_x10khz_2004);
                                    // Only a ParamValue of 1 passes. For example, 1 gives PASS
                                    // with text saying 360khz and the message time, while 0 gives
                                    // FAIL, not NA, because the packet was found but carried
                                    // another value.
                                    if (SRQFreqSelPktEle.ParamValue == 1)
                                    {
                                        ValidProtocol2.UpdateTestResult(TestResult.PASS);
                                        // Links the check to the request message and adds a text
                                        // showing its start time, formatted by
                                        // StaticHelpers.FormatTime.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ValidProtocol2, ExpectedReqBit, "Tester sent SRQ/freqsel set to 360khz  at " + StaticHelpers.FormatTime(ExpectedReqBit.dStartTime));
                                        testobj.AddTest(ValidProtocol2);
                                        // The response is searched only within the first
                                        // Negotiation phase's messages, paired to this exact
                                        // request.
                                        QIMsg FreqSelectionPktResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(NegotiationPhase1.qIMsgs, ExpectedReqBit, MsgDecodedEnum.Response_2060);
                                        if (FreqSelectionPktResponse != null)
                                        {
                                            // Any response type other than PTx_Response_ACK_18
                                            // falls to the NA branch further down, not FAIL. The
                                            // ECAP check below treats a wrong response as FAIL
                                            // instead.
                                            if (FreqSelectionPktResponse.msgType == MsgType.PTx_Response_ACK_18)
                                            {
                                                ValidProtocol3.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ValidProtocol3, FreqSelectionPktResponse, $"PTx sent {FreqSelectionPktResponse.msgType} at {StaticHelpers.FormatTime(FreqSelectionPktResponse.dStartTime)}");
                                                testobj.AddTest(ValidProtocol3);
                                                // Looks for a message of the same type and decoding
                                                // as the frequency request, but with 0 as the last
                                                // argument. The failure texts call it SRQ/EndNeg. It
                                                // uses GetExpectedQIMessage rather than the "last"
                                                // lookup.
                                                QIMsg ExpectedEndNeg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(NegotiationPhase1.qIMsgs, MsgType.SET_FreqSel_20, MsgDecodedEnum.Freq_Selection_Packet_25, 0);
                                                if (ExpectedEndNeg != null)
                                                {
                                                    QIMsg EndNegatiaonPktResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(NegotiationPhase1.qIMsgs, ExpectedEndNeg, MsgDecodedEnum.Response_2060);
                                                    if (EndNegatiaonPktResponse != null)
                                                    {
                                                        // An ACK here adds no result of its own. Check 4
                                                        // passes only once the EPT below is also found, and
                                                        // every failure from here down to the EPT lookup is
                                                        // reported on check 4.
                                                        if (EndNegatiaonPktResponse.msgType == MsgType.PTx_Response_ACK_18)
                                                        {

                                                            // The power transfer phase is searched in the whole
                                                            // capture with the same EPT_1FF301 key and index 0
                                                            // used for the first Negotiation phase.
                                                            QIPhaseControl PTTransferPhase1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.EPT_1FF301, 0);

                                                            if (PTTransferPhase1 != null)
                                                            {
                                                                // The EPT must sit inside the power transfer phase
                                                                // found above; the lookup uses EPT_02,
                                                                // End_Power_Transfer_0B and 12.
                                                                QIMsg ExpectedEPT = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PTTransferPhase1.qIMsgs, MsgType.EPT_02, MsgDecodedEnum.End_Power_Transfer_0B, 12);
                                                                if (ExpectedEPT != null)
                                                                {

                                                                    // The mapping text names the packet type and its
                                                                    // start time. PASS is set right after the mapping
                                                                    // and before the check is added.
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ValidProtocol4, ExpectedEPT, $"Tester sent {ExpectedEPT.msgType} packet at {StaticHelpers.FormatTime(ExpectedEPT.dStartTime)}");
                                                                    ValidProtocol4.UpdateTestResult(TestResult.PASS);
                                                                    testobj.AddTest(ValidProtocol4);
                                                                    // Second ID & Config phase: same phase type as the
                                                                    // first lookup, but keyed on EPT_1FF301 with 1 as
                                                                    // the last argument. The check texts label this
                                                                    // round 360khz.
                                                                    QIPhaseControl IDAndConfigPhase2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.EPT_1FF301, 1);

                                                                    if (IDAndConfigPhase2 != null)
                                                                    {
                                                                        // Same message lookup as the first round, applied to
                                                                        // the second phase's messages.
                                                                        QIMsg expectedIdPacket360 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IDAndConfigPhase2.qIMsgs, MsgType.ID_71, MsgDecodedEnum.Identification_Packet_16, -1);
                                                                        if (expectedIdPacket360 != null)
                                                                        {

                                                                            // A failure inside this verification is recorded by
                                                                            // the helper on ValidProtocol5; the flow goes on to
                                                                            // the extended ID either way, since only a null
                                                                            // packet stops it.
                                                                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(ValidProtocol5, expectedIdPacket360, 2, 0, -1, 1, -1, -1);
                                                                            testobj.AddTest(ValidProtocol5);

                                                                            QIMsg ExtendedIdPktMsg360 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IDAndConfigPhase2.qIMsgs, MsgType.Extended_Identification_1FF01E, MsgDecodedEnum.Extended_Indentification_2025, -1);
                                                                            if (ExtendedIdPktMsg360 != null)
                                                                            {

                                                                                // As in the first round, the verification result
                                                                                // does not gate the next step; only a missing packet
                                                                                // does.
                                                                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(ValidProtocol6, ExtendedIdPktMsg360, 254, 0);
                                                                                testobj.AddTest(ValidProtocol6);

                                                                                // Despite its name, this variable holds the second
                                                                                // Negotiation phase (Negotiation_phase, last
                                                                                // argument 1), which is where the ECAP exchange is
                                                                                // searched.
                                                                                QIPhaseControl PowerTransferPhase2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.EPT_1FF301, 1);
                                                                                if (PowerTransferPhase2 != null)
                                                                                {
                                                                                    // Takes the ECAP_FF01 message with Response_2060
                                                                                    // decoding and -1 from the second Negotiation phase.
                                                                                    QIMsg ExpectedLastEPTECAP = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PowerTransferPhase2.qIMsgs, MsgType.ECAP_FF01, MsgDecodedEnum.Response_2060, -1);

                                                                                    if (ExpectedLastEPTECAP != null)
                                                                                    {
                                                                                        QIMsg ExpectedResponseForCapPkt = ObjComm.obj_MPPhelper.GetQImessageResponse(PowerTransferPhase2.qIMsgs, ExpectedLastEPTECAP, MsgDecodedEnum.Response_2060);
                                                                                        if (ExpectedResponseForCapPkt != null)
                                                                                        {
                                                                                            // Three outcomes for check 8: an ACK gives PASS, any
                                                                                            // other response type gives FAIL, and no response
                                                                                            // gives NA in the else branch below.
                                                                                            if (ExpectedResponseForCapPkt.msgType == MsgType.PTx_Response_ACK_18)
                                                                                            {
                                                                                                ValidProtocol7.UpdateTestResult(TestResult.PASS);
                                                                                                // Sets a fixed description and then a mapping text
                                                                                                // with the response type and time; both calls go
                                                                                                // through before the check is added.
                                                                                                ValidProtocol7.UpdateTestDesc("PTx sent ACK for ECAP packet", -1);
                                                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ValidProtocol7, ExpectedResponseForCapPkt, $"PTX sent{ExpectedResponseForCapPkt.msgType} at{StaticHelpers.FormatTime(ExpectedResponseForCapPkt.dStartTime)} ");
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                ValidProtocol7.UpdateTestResult(TestResult.FAIL);
                                                                                                ValidProtocol7.UpdateTestDesc("PTx sent Invalid response  for ECAP packet", -1);

                                                                                            }
                                                                                            // Shared AddTest for both the PASS and FAIL
                                                                                            // branches, so check 8 is added once either way.
                                                                                            testobj.AddTest(ValidProtocol7);
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // No response paired to the ECAP means the exchange
                                                                                            // could not be judged, so this is NA rather than
                                                                                            // FAIL.
                                                                                            ValidProtocol7.UpdateTestResult(TestResult.NA);
                                                                                            ValidProtocol7.UpdateTestDesc("PTX failed to send ACK for tester ECAP Packet", -1);
                                                                                            testobj.AddTest(ValidProtocol7);
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        ValidProtocol7.UpdateTestResult(TestResult.NA);
                                                                                        ValidProtocol7.UpdateTestDesc("ECAP Packet was not found, verify setup & rerun", -1);
                                                                                        testobj.AddTest(ValidProtocol7);
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    // Reached when the second Negotiation phase is
                                                                                    // missing. Checks 6 and 7 are already added at this
                                                                                    // point, and only check 8 reports the gap.
                                                                                    ValidProtocol7.UpdateTestResult(TestResult.NA);
                                                                                    ValidProtocol7.UpdateTestDesc("360KHZ Negotiation is missing, verify setup & rerun", -1);
                                                                                    testobj.AddTest(ValidProtocol7);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                // A missing extended ID in the second round stops
                                                                                // the flow here, so check 8 is never added.
                                                                                ValidProtocol6.UpdateTestResult(TestResult.NA);
                                                                                ValidProtocol6.UpdateTestDesc("Extended id packet missing in 360khz MPP Power Negotiation", -1);
                                                                                testobj.AddTest(ValidProtocol6);
                                                                            }

                                                                        }
                                                                        else
                                                                        {
                                                                            ValidProtocol5.UpdateTestResult(TestResult.NA);
                                                                            ValidProtocol5.UpdateTestDesc("ID packet missing in 360khz MPP Power Negotiation", -1);
                                                                            testobj.AddTest(ValidProtocol5);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // A missing second ID & Config phase is reported on
                                                                        // check 5, the first check of that round, and checks
                                                                        // 6 to 8 are skipped.
                                                                        ValidProtocol5.UpdateTestResult(TestResult.NA);
                                                                        ValidProtocol5.UpdateTestDesc("Identification & configuration phase is missing in 360KHZ ", -1);
                                                                        testobj.AddTest(ValidProtocol5);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // The power transfer phase exists but has no
                                                                    // matching EPT; check 4 carries the NA.
                                                                    ValidProtocol4.UpdateTestResult(TestResult.NA);
                                                                    ValidProtocol4.UpdateTestDesc("EPT/rep packet was not found", -1);
                                                                    testobj.AddTest(ValidProtocol4);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // The end request was acknowledged, but no power
                                                                // transfer phase was found.
                                                                ValidProtocol4.UpdateTestResult(TestResult.NA);
                                                                ValidProtocol4.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun", -1);
                                                                testobj.AddTest(ValidProtocol4);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // The end request got a response that was not an
                                                            // ACK. It is reported as NA, like the no-response
                                                            // case in the next branch.
                                                            ValidProtocol4.UpdateTestResult(TestResult.NA);
                                                            ValidProtocol4.UpdateTestDesc("PTx failed to respond ACK for SRQ/EndNeg Packet packet", -1);
                                                            testobj.AddTest(ValidProtocol4);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // No response was paired to the end request.
                                                        ValidProtocol4.UpdateTestResult(TestResult.NA);
                                                        ValidProtocol4.UpdateTestDesc("PTx failed to respond ACK for SRQ/EndNeg packet", -1);
                                                        testobj.AddTest(ValidProtocol4);
                                                    }
                                                }
                                                else
                                                {
                                                    // No end request was found in the first Negotiation
                                                    // phase, so check 4 gets NA and the second round is
                                                    // never checked.
                                                    ValidProtocol4.UpdateTestResult(TestResult.NA);
                                                    ValidProtocol4.UpdateTestDesc("SRQ/EndNeg Packet was not found, verify setup and rerun", -1);
                                                    testobj.AddTest(ValidProtocol4);
                                                }
                                            }
                                            else
                                            {
                                                // A response other than an ACK to the frequency
                                                // request is recorded as NA on check 3.
                                                ValidProtocol3.UpdateTestResult(TestResult.NA);
                                                ValidProtocol3.UpdateTestDesc("PTx failed to respond ACK for SRQ/Freqsel packet", -1);
                                                testobj.AddTest(ValidProtocol3);
                                            }
                                        }
                                        else
                                        {
                                            // No response was found for the frequency request in
                                            // the first Negotiation phase.
                                            ValidProtocol3.UpdateTestResult(TestResult.NA);
                                            ValidProtocol3.UpdateTestDesc("PTx failed to respond for SRQ/Freqsel packet", -1);
                                            testobj.AddTest(ValidProtocol3);
                                        }
                                    }
                                    else
                                    {
                                        ValidProtocol2.UpdateTestResult(TestResult.FAIL);
                                        ValidProtocol2.UpdateTestDesc("Preferred frequency not set to 360khz in SRQ/freqsel packet", -1);
                                        testobj.AddTest(ValidProtocol2);
                                    }
                                }
                                else
                                {
                                    // The Negotiation phase exists, but no frequency selection
                                    // message matched the 240 lookup.
                                    ValidProtocol2.UpdateTestResult(TestResult.NA);
                                    ValidProtocol2.UpdateTestDesc("SRQ/FreqSelection packet was not found", -1);
                                    testobj.AddTest(ValidProtocol2);
                                }
                            }
                            else
                            {
                                // The Negotiation phase is missing, so checks 1 and 2 stay added
                                // but checks 3 to 8 are skipped.
                                ValidProtocol2.UpdateTestResult(TestResult.NA);
                                ValidProtocol2.UpdateTestDesc("Negotiation phase was not found, Verify the setup & rerun ", -1);
                                testobj.AddTest(ValidProtocol2);
                            }
                        }
                        else
                        {
                            // The extended ID was not found inside the first ID & Config phase;
                            // checks 3 to 8 are skipped.
                            ValidProtocol1.UpdateTestResult(TestResult.NA);
                            ValidProtocol1.UpdateTestDesc("XID packet not found in ID & CFG, verify setup and rerun", -1);
                            testobj.AddTest(ValidProtocol1);
                        }
                    }
                    else
                    {
                        ValidProtocol.UpdateTestResult(TestResult.NA);
                        ValidProtocol.UpdateTestDesc("Identification and Configuration Phase was not found, verify setup and rerun", -1);
                        testobj.AddTest(ValidProtocol);
                    }
                }
                else
                {
                    // No first ID & Config phase was found, so only check 1 is added, as NA.
                    ValidProtocol.UpdateTestResult(TestResult.NA);
                    ValidProtocol.UpdateTestDesc("Identification and Configuration Phase was not found, verify setup and rerun", -1);
                    testobj.AddTest(ValidProtocol);
                }
            }
            catch (Exception exp)
            {
                // Any exception from a helper or a null dereference ends the walk. Checks added so
                // far stay on testobj, later ones are missing, and only this log line records the
                // failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + exp);
            }
            // Always false; callers get the outcome from the child results added to testobj.
            return returnVal;
        }
    }
}
