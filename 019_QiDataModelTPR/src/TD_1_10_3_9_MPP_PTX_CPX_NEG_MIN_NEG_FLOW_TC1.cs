/*
 * Drives one MPP negotiation-phase test case against a device under test, then grades the messages
 * the tester captured. The test framework sets testCase before any call, because ExecuteTestcase
 * reads testCase.TestId and the selection flag from it. ExecuteTestcase starts the service, powers
 * the device off and on, waits for messages and stores the capture in the helper list.
 * ValidateTest reads the first entry of that list, so it must run after ExecuteTestcase.
 * ValidateSubtest then walks the capture in order: ID and XID, the frequency-select request and
 * its ACK, the end-negotiation ACK, the EPT packet, and the ID, XID and PTx XID exchange at
 * 360kHz.
 */
using System;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using TelroTra;
using System.Collections.Generic;
using PacketModuleLib;


namespace QiDataModelTPR
{
    namespace MPPTestCases
    {
        namespace Negotiation_Phase
        {

            /// <summary>
            /// Implements iTestCase; the instance keeps its capture between ExecuteTestcase and
            /// ValidateTest, so both calls must go to the same object.
            /// </summary>
            public class TD_1_10_3_9_MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC1 : iTestCase
            {
                /// <summary>
                /// Tester communication object; it issues every command and performs every packet
                /// lookup in this class, through its obj_MPPhelper member.
                /// </summary>
                private QI_TesterCommCfg m_ObjComm = null;

                /// <summary>
                /// Descriptor supplied by the caller; its TestId tags service calls and log lines,
                /// and its TestResultObject collects the verdicts.
                /// </summary>
                private TestCaseDetails testObj = null;

                /// <summary>
                /// Filled by ExecuteTestcase with at most one entry per run; ValidateTest treats an
                /// empty list as a failed capture.
                /// </summary>
                private List<QIvalidationhelper> _qivalidation = null;

                /// <summary>
                /// Plain accessor for the descriptor; nothing in this class checks it for null, so
                /// it must be set before either test method runs.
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

                /// <summary>
                /// Exposes the communication object so the caller can replace the one the
                /// constructor obtained.
                /// </summary>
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
                /// <summary>
                /// Public view of the capture list; a caller that sets it to null makes
                /// ValidateTest throw at the Count check, which sits outside any try block.
                /// </summary>
                public List<QIvalidationhelper> qIvalidationhelpers
                {
                    get
                    {
                        return _qivalidation;
                    }
                    set
                    {
                        _qivalidation = value;
                    }
                }
                /// <summary>
                /// Obtains the communication object from the static GetTesterCommCfgObject call and
                /// starts with an empty capture list.
                /// </summary>
                public TD_1_10_3_9_MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC1()
                {
                    m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                    // The list is created here and never cleared, so a second ExecuteTestcase on
                    // the same instance appends a second entry, while ValidateTest still reads
                    // only index 0.
                    _qivalidation = new List<QIvalidationhelper>();
                }

                /// <summary>
                /// Runs the stimulus and capture for this case and returns val, which is set to
                /// false and never changed.
                /// </summary>
                public bool ExecuteTestcase()
                {
                    bool val = false;
                    // Start_Service runs whether or not the case is selected, and Stop_Service
                    // below is also unconditional, so every call opens and closes the service
                    // once.
                    m_ObjComm.Start_Service(testCase.TestId, null, false, 223);

                    // When the case is not selected, nothing is added to the capture list, and a
                    // later ValidateTest reports NotAvailable.
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        // The MPP coil type is used to start the case, to restore power and to tag
                        // the capture; only the power-removal step names a different coil type.
                        CoilType coilType = CoilType.TPR_MPP1A;

                        //Start the test case with Test Phase and Loading( or No Loading)
                        m_ObjComm.startTestCase_MPP(9, coilType, MPP_TestCase_Phase.Negotiation_Phase, true, true, null, 0, 0, false, true, -1);

                        //provide power cycle to DUT
                        m_ObjComm.Pol_UserInteractions(TestAction.RemovePower, CoilType.TPR_1A, true, true, false);

                        //provide power to DUT
                        m_ObjComm.Pol_UserInteractions(TestAction.Power, coilType, true, true, false);

                        //wait till the test to complete
                        m_ObjComm.waitforvalidMsgs(10, 180, m_ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                        // Snapshots the messages gathered during the wait together with the coil
                        // type; ValidateSubtest later reads this entry's QIPhaseControl
                        // collection.
                        qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));
                    }

                    //Stop the test case
                    m_ObjComm.Stop_Service(testCase.TestId, null, false);

                    // Returns false on every path; the outcome of the run is carried by the
                    // capture list, not by this value.
                    return val;
                }



                /// <summary>
                /// Turns the capture into results on testCase.TestResultObject; like the other
                /// methods it returns false unconditionally.
                /// </summary>
                public bool ValidateTest()
                {
                    bool val = false;
                    // A Count of 0 means ExecuteTestcase stored nothing, for example because the
                    // case was unselected, so no packet checks are attempted.
                    if (_qivalidation.Count > 0)
                    {
                        // Only the first stored capture is graded, and the subtests are attached
                        // to the descriptor's own result object.
                        ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                        // Passes the result object's current TestResult back to UpdateTestResult
                        // after the subtests have been added to it.
                        testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                    }
                    else
                    {
                        // The whole case becomes NotAvailable, not FAIL, because without a capture
                        // nothing could be judged.
                        testCase.TestResultObject.UpdateTestResult(TestResult.NotAvailable);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify the setup and rerun.", -1);

                    }
                    return val;
                }

                /// <summary>
                /// Each check is nested inside the success branch of the one before it, so the
                /// first missing packet or phase ends the walk. That step's result is marked
                /// NotAvailable, or FAIL for a wrong frequency, and later subtests are never added.
                /// If the frequency-select request is missing, for example, only subtests 1, 2 and
                /// 3 are added.
                /// </summary>
                public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
                {
                    bool val = false;
                    try
                    {
                        // The eight results are numbered 1 to 8 in the order the packets should
                        // appear; only those reached by the walk are added to testobj.
                        QITestResult identification = new QITestResult("TD_1_10_3_9 : Verify tester ID packet", 1);
                        QITestResult XID = new QITestResult("TD_1_10_3_9 : Verify tester XID request", 2);
                        QITestResult preferredF = new QITestResult("TD_1_10_3_9 : Verify in 128kHz, tester sending 360kHz request in Freq/sel packet", 3);
                        QITestResult AfterAck = new QITestResult("TD_1_10_3_9 : Verify after PTx ACK", 4);
                        QITestResult sendgood = new QITestResult("TD_1_10_3_9 : Verify SRQ/en and EPT/re are sent from tester", 5);
                        QITestResult identification360 = new QITestResult("TD_1_10_3_9 : Verify in 360kHz ID packet", 6);
                        QITestResult XID360 = new QITestResult("TD_1_10_3_9 : Verify in 360kHz XID packet", 7);
                        QITestResult ptxRef = new QITestResult("TD_1_10_3_9 : In 360kHz MPP negotiation, verify tester is sending Get request for PTx XID and its response", 8);

                        // Looks up the first identification and configuration phase in the
                        // capture, with Identification as the expected message type; both the null
                        // branch and the missing-ID branch give subtest 1 the same text.
                        QIPhaseControl identificationPhase = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Identification, 0);
                        if (identificationPhase != null)
                        {
                            // Subtest 1 is set to PASS as soon as the phase exists, before the ID
                            // packet is checked, so Verify_MPP_IdentificationPacket below is what
                            // decides the packet's verdict.
                            identification.UpdateTestResult(TestResult.PASS);
                            identification.UpdateTestDesc("Tester entered identification and configuration phase.", -1);
                            QIMsg msgIDpkt = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(identificationPhase.qIMsgs, MsgType.Identification, MsgDecodedEnum.ID, -1);
                            if (msgIDpkt != null)
                            {
                                // Checks the ID packet fields against fixed expected values, with
                                // -1 passed for the arguments that are not checked; subtest 1 is
                                // added only after this verification.
                                m_ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(identification, msgIDpkt, 2, 0, -1, 1, -1, -1);
                                testobj.AddTest(identification, true);

                                // The XID is looked up in the same identification phase as the ID
                                // packet, not in a later phase.
                                QIMsg msgXIDpkt = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(identificationPhase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.XID, -1);
                                if (msgXIDpkt != null)
                                {
                                    // Same pattern for the extended identification packet: 254 and
                                    // 0 are the expected values, and every -1 argument is not
                                    // checked.
                                    m_ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(XID, msgXIDpkt, 254, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                                    testobj.AddTest(XID, true);

                                    // Passes identificationPhase.index so this negotiation lookup
                                    // is linked to the identification phase found above, with
                                    // Specific_Request as the expected message type.
                                    QIPhaseControl negotiationPhase = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, identificationPhase.index, 0, MsgType.Specific_Request, 0);
                                    if (negotiationPhase != null)
                                    {
                                        // Uses the Last lookup variant with 240 as the decoded
                                        // request value, so if several such requests appear in the
                                        // phase, this call picks which one the later ACK and end
                                        // checks build on.
                                        QIMsg freqPacketCapture = m_ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(negotiationPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_Request, 240, -1);
                                        if (freqPacketCapture != null)
                                        {
                                            // Reads the preferred-frequency element from the
                                            // request; the code does not check it for null, and a
                                            // missing element throws into the catch below, which
                                            // stops the walk without adding a result for subtest
                                            // 3.
                                            QIMsgElement preferredFreq = freqPacketCapture.iMsgElements.GetMsgElement(MsgDecodedEnum.Preferred_Frequency);
                                            // Only a value of 1 passes subtest 3; any other value
                                            // takes the FAIL branch, whose text says the request
                                            // was not set to 360kHz.
                                            if (preferredFreq.ParamValue == 1)
                                            {
                                                preferredF.UpdateTestResult(TestResult.PASS);
                                                // The result text includes the packet start time
                                                // formatted in seconds, and
                                                // UpdateTestResultswithMapping ties the result to
                                                // that captured message.
                                                m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(preferredF, freqPacketCapture, "Tester sent SRQ/freqsel set to 360kHz  at " + StaticHelpers.FormatTime(freqPacketCapture.dStartTime, Units.SECONDS) + ".");
                                                testobj.AddTest(preferredF, true);
                                                // Finds the transmitter reply that follows this
                                                // frequency request in the same negotiation phase; a
                                                // null reply and a reply that is not an ACK are
                                                // reported with different texts.
                                                QIMsg AckStatus1 = m_ObjComm.obj_MPPhelper.GetQImessageResponse(negotiationPhase.qIMsgs, freqPacketCapture, MsgDecodedEnum.Response);
                                                if (AckStatus1 != null)
                                                {
                                                    if (AckStatus1.msgType == MsgType.ACK)
                                                    {
                                                        AfterAck.UpdateTestResult(TestResult.PASS);
                                                        m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(AfterAck, AckStatus1, string.Format("PTx sent {0} at {1}.", AckStatus1.msgType, StaticHelpers.FormatTime(AckStatus1.dStartTime, Units.SECONDS)));
                                                        testobj.AddTest(AfterAck, true);
                                                        // Searches the same negotiation phase for a request
                                                        // with decoded value 0, using the first-match lookup
                                                        // rather than the Last variant used for the
                                                        // frequency request.
                                                        QIMsg endNegPacket = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(negotiationPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_Request, 0);
                                                        if (endNegPacket != null)
                                                        {
                                                            // The end request must be answered with an ACK
                                                            // before the power transfer phase is examined; a
                                                            // missing reply and a non-ACK reply both fail
                                                            // subtest 5.
                                                            QIMsg end = m_ObjComm.obj_MPPhelper.GetQImessageResponse(negotiationPhase.qIMsgs, endNegPacket, MsgDecodedEnum.Response);
                                                            if (end != null)
                                                            {
                                                                if (end.msgType == MsgType.ACK)
                                                                {
                                                                    // Unlike the other phase lookups, this one passes 0
                                                                    // instead of an earlier phase's index and expects no
                                                                    // specific message type.
                                                                    QIPhaseControl powerTransferPhase = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.NONE, 0);
                                                                    if (powerTransferPhase != null)
                                                                    {
                                                                        // Looks for an End_Power_Transfer packet whose EPT
                                                                        // code equals 12 within the power transfer phase; a
                                                                        // different code counts as not found.
                                                                        QIMsg msgerror = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(powerTransferPhase.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.EPT_Code, 12);
                                                                        if (msgerror != null)
                                                                        {
                                                                            // The mapping and text are written before the PASS
                                                                            // verdict; subtest 5 passes once both
                                                                            // end-negotiation ACK and the EPT packet are found.
                                                                            m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(sendgood, msgerror, string.Format("Tester sent {0} packet at {1}.", msgerror.msgType, StaticHelpers.FormatTime(msgerror.dStartTime, Units.SECONDS)));
                                                                            sendgood.UpdateTestResult(TestResult.PASS);
                                                                            testobj.AddTest(sendgood, true);
                                                                            // Passes powerTransferPhase.index so the second
                                                                            // identification phase is the one linked to the
                                                                            // power transfer phase, which separates the 360kHz
                                                                            // capture from the first one.
                                                                            QIPhaseControl identificationPhase360 = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, powerTransferPhase.index, 0, MsgType.NONE, 0);
                                                                            if (identificationPhase360 != null)
                                                                            {
                                                                                // Subtests 6 and 7 repeat the ID and XID checks with
                                                                                // the same expected values as subtests 1 and 2, this
                                                                                // time on the phase found after power transfer.
                                                                                QIMsg msgIDpkt360 = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(identificationPhase360.qIMsgs, MsgType.Identification, MsgDecodedEnum.ID, -1);
                                                                                if (msgIDpkt360 != null)
                                                                                {
                                                                                    m_ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(identification360, msgIDpkt360, 2, 0, -1, 1, -1, -1);
                                                                                    testobj.AddTest(identification360, true);
                                                                                    QIMsg msgXIDpkt360 = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(identificationPhase360.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.XID, -1);
                                                                                    if (msgXIDpkt360 != null)
                                                                                    {
                                                                                        m_ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(XID360, msgXIDpkt360, 254, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                                                                                        testobj.AddTest(XID360, true);
                                                                                        // Passes identificationPhase360.index so this
                                                                                        // negotiation phase is the one following the second
                                                                                        // identification, and expects no specific message
                                                                                        // type.
                                                                                        QIPhaseControl negotiationPhase360 = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, identificationPhase360.index, 0, MsgType.NONE, 0);
                                                                                        if (negotiationPhase360 != null)
                                                                                        {
                                                                                            // Looks for the last General_Request carrying a Get
                                                                                            // request with value 0 in that phase; its reply is
                                                                                            // what subtest 8 grades.
                                                                                            QIMsg getRequest = m_ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(negotiationPhase360.qIMsgs, MsgType.General_Request, MsgDecodedEnum.Get_Request, 0, -1);
                                                                                            if (getRequest != null)
                                                                                            {
                                                                                                QIMsg ptxXidResponse = m_ObjComm.obj_MPPhelper.GetQImessageResponse(negotiationPhase360.qIMsgs, getRequest, MsgDecodedEnum.Response);
                                                                                                // The reply must exist and be of type PTX_XID; any
                                                                                                // other reply type is reported with the same text as
                                                                                                // no reply at all.
                                                                                                if (ptxXidResponse != null && ptxXidResponse.msgType == MsgType.PTX_XID)
                                                                                                {
                                                                                                    // Verifies the transmitter extended identification
                                                                                                    // packet: true and 0 are the checked arguments, and
                                                                                                    // every -1 is skipped. No explicit PASS is set here,
                                                                                                    // so the verdict comes from this call.
                                                                                                    m_ObjComm.obj_MPPhelper.Verify_ExtendedPowerTransmitter_IdentificationPacket(ptxRef, ptxXidResponse, true, -1, -1, -1, -1, 0, -1);
                                                                                                    m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ptxRef, ptxXidResponse, string.Format("PTX sent {0} at {1}.", ptxXidResponse.msgType, StaticHelpers.FormatTime(ptxXidResponse.dStartTime, Units.SECONDS)));
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    // Failures inside this branch only set text and
                                                                                                    // verdict; subtest 8 is added once, after the outer
                                                                                                    // if-else, on every path that reaches the 360kHz
                                                                                                    // negotiation lookup.
                                                                                                    ptxRef.UpdateTestResult(TestResult.NotAvailable);
                                                                                                    ptxRef.UpdateTestDesc("Expected response was not found. Verify setup and rerun.", -1);
                                                                                                }
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                ptxRef.UpdateTestResult(TestResult.NotAvailable);
                                                                                                ptxRef.UpdateTestDesc("Get request XID packet was not found. Verify setup and rerun.", -1);
                                                                                            }
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            ptxRef.UpdateTestResult(TestResult.NotAvailable);
                                                                                            ptxRef.UpdateTestDesc("Negotiation phase at 360kHz operating frequency was not found. Verify setup and rerun.", -1);
                                                                                        }
                                                                                        // Adding here, outside the branches, means ptxRef is
                                                                                        // recorded exactly once whether its checks passed or
                                                                                        // failed.
                                                                                        testobj.AddTest(ptxRef, true);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // A missing 360kHz XID ends the walk, so subtest 8
                                                                                        // is never added in this case.
                                                                                        XID360.UpdateTestResult(TestResult.NotAvailable);
                                                                                        XID360.UpdateTestDesc("XID packet was not found in negotiation phase at 360kHz operating frequency. Verify setup and rerun.", -1);
                                                                                        testobj.AddTest(XID360, true);
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    // A missing 360kHz ID packet ends the walk; subtests
                                                                                    // 7 and 8 are not added.
                                                                                    identification360.UpdateTestResult(TestResult.NotAvailable);
                                                                                    identification360.UpdateTestDesc("ID packet was not found in negotiation phase at 360kHz operating frequency. Verify setup and rerun.", -1);
                                                                                    testobj.AddTest(identification360, true);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                // No identification phase after power transfer;
                                                                                // subtests 6 to 8 are skipped, and subtest 6 carries
                                                                                // the explanation.
                                                                                identification360.UpdateTestResult(TestResult.NotAvailable);
                                                                                identification360.UpdateTestDesc("Identification and configuration phase at 360kHz operating frequency was not found. Verify setup and rerun.", -1);
                                                                                testobj.AddTest(identification360, true);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // Subtest 5 covers every failure between the end
                                                                            // request and the EPT packet, each with its own
                                                                            // text, so a maintainer can tell which step was
                                                                            // missing.
                                                                            sendgood.UpdateTestResult(TestResult.NotAvailable);
                                                                            sendgood.UpdateTestDesc("EPT/rep packet was not found. Verify setup and rerun.", -1);
                                                                            testobj.AddTest(sendgood, true);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        sendgood.UpdateTestResult(TestResult.NotAvailable);
                                                                        sendgood.UpdateTestDesc("Power transfer phase was not found. Verify setup and rerun.", -1);
                                                                        testobj.AddTest(sendgood, true);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Reached when the end request got a reply that is
                                                                    // not an ACK.
                                                                    sendgood.UpdateTestResult(TestResult.NotAvailable);
                                                                    sendgood.UpdateTestDesc("PTx did not respond to ACK for SRQ/en packet. Verify setup and rerun.", -1);
                                                                    testobj.AddTest(sendgood, true);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Reached when the end request got no reply at all.
                                                                sendgood.UpdateTestResult(TestResult.NotAvailable);
                                                                sendgood.UpdateTestDesc("PTx did not respond ACK for SRQ/EndNeg packet. Verify setup and rerun.", -1);
                                                                testobj.AddTest(sendgood, true);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // No request with value 0 was found in the
                                                            // negotiation phase, so the walk ends at subtest 5.
                                                            sendgood.UpdateTestResult(TestResult.NotAvailable);
                                                            sendgood.UpdateTestDesc("SRQ/en packet was not found. Verify setup and rerun.", -1);
                                                            testobj.AddTest(sendgood, true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A reply to the frequency request that is not an
                                                        // ACK fails subtest 4, and the end-negotiation
                                                        // checks are skipped.
                                                        AfterAck.UpdateTestResult(TestResult.NotAvailable);
                                                        AfterAck.UpdateTestDesc("PTx did not respond ACK for SRQ/Freqsel packet. Verify setup and rerun.", -1);
                                                        testobj.AddTest(AfterAck, true);
                                                    }
                                                }
                                                else
                                                {
                                                    // No reply at all to the frequency request.
                                                    AfterAck.UpdateTestResult(TestResult.NotAvailable);
                                                    AfterAck.UpdateTestDesc("PTx did not respond for SRQ/Freqsel packet. Verify setup and rerun.", -1);
                                                    testobj.AddTest(AfterAck, true);
                                                }
                                            }
                                            else
                                            {
                                                // This is the only FAIL verdict set directly in the
                                                // walk: the packet was captured but carried the
                                                // wrong preferred frequency, so it is a device fault
                                                // rather than a capture gap.
                                                preferredF.UpdateTestResult(TestResult.FAIL);
                                                preferredF.UpdateTestDesc("Preferred frequency not set to 360kHz in SRQ/freqsel packet. Verify setup and rerun.", -1);
                                                testobj.AddTest(preferredF, true);
                                            }
                                        }
                                        else
                                        {
                                            // No frequency-select request with value 240 was
                                            // found, so subtest 3 reports NotAvailable and the
                                            // walk ends.
                                            preferredF.UpdateTestResult(TestResult.NotAvailable);
                                            preferredF.UpdateTestDesc("SRQ/freqsel packet was not found. Verify setup and rerun.", -1);
                                            testobj.AddTest(preferredF, true);
                                        }
                                    }
                                    else
                                    {
                                        // Without a negotiation phase after the first
                                        // identification, subtests 3 to 8 cannot be judged, and
                                        // subtest 3 carries the explanation.
                                        preferredF.UpdateTestResult(TestResult.NotAvailable);
                                        preferredF.UpdateTestDesc("Negotiation phase was not found. Verify the setup & rerun.", -1);
                                        testobj.AddTest(preferredF, true);
                                    }
                                }
                                else
                                {
                                    // A missing first XID stops everything after subtest 2.
                                    XID.UpdateTestResult(TestResult.NotAvailable);
                                    XID.UpdateTestDesc("XID packet not found in identification and configuration phase. Verify setup and rerun.", -1);
                                    testobj.AddTest(XID, true);
                                }
                            }
                            else
                            {
                                // The ID packet itself was missing, but the text reported is the
                                // same one used when the whole phase is missing.
                                identification.UpdateTestResult(TestResult.NotAvailable);
                                identification.UpdateTestDesc("Identification and configuration phase was not found. Verify setup and rerun.", -1);
                                testobj.AddTest(identification, true);
                            }
                        }
                        else
                        {
                            // Reached when no identification and configuration phase exists in the
                            // capture at all.
                            identification.UpdateTestResult(TestResult.NotAvailable);
                            identification.UpdateTestDesc("Identification and configuration phase was not found. Verify setup and rerun.", -1);
                            testobj.AddTest(identification, true);
                        }
                    }
                    catch (Exception ee)
                    {
                        // Any exception, such as a null element read, is only written to the debug
                        // log with the test id; results added before it stay on testobj and no
                        // others are added.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateSubtest()" + ee);
                    }
                    // Returns false whatever the walk found; verdicts are read from testobj, not
                    // from this value.
                    return val;
                }
            }
        }
    }
}
