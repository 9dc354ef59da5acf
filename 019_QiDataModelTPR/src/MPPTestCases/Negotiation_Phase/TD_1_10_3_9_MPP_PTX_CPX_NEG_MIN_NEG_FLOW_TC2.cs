/*
 * Runs one MPP negotiation test against a power transmitter and then grades the captured traffic
 * as eight ordered subtests. ExecuteTestcase starts the tester service, powers on and places the
 * coil, waits for messages and stores one capture in the helper list. ValidateTest reads only the
 * first entry of that list and passes it to ValidateSubtest. ValidateSubtest walks the expected
 * sequence: identification and XID at 128 kHz, a frequency-select request for 360 kHz and its ACK,
 * end of negotiation, an EPT in power transfer, and then identification, XID and an ECAP exchange
 * at 360 kHz. The walk stops at the first step that is missing or wrong, so ExecuteTestcase must
 * run before ValidateTest on the same instance.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// Meets the iTestCase contract so the framework can set testCase, run ExecuteTestcase to
    /// capture traffic and then call ValidateTest to grade it.
    /// </summary>
    public class TD_1_10_3_9_MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC2 : iTestCase
    {
        #region Private members
        /// <summary>
        /// Tester communication object that drives the hardware and holds the MPP parsing helper
        /// that every validation step uses.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Supplies the test id for service start, stop and logging, plus the result object that
        /// subtests are added to and whose selection flag gates the run.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds one capture per execution; ValidateTest reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion Private members

        #region Properties
        /// <summary>
        /// Must be set before ExecuteTestcase or ValidateTest runs, because both methods
        /// dereference it without a null check.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Exposes the communication object so the caller can replace the one the constructor
        /// obtained.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Same list as the _qivalidation field; ExecuteTestcase appends to it and ValidateTest
        /// uses its count to choose between grading and an invalidated result.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion Properties

        /// <summary>
        /// Prepares the two objects ExecuteTestcase needs, so the framework only has to assign
        /// testCase before running.
        /// </summary>
        public TD_1_10_3_9_MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC2()
        {
            // The communication object comes from the class's static factory rather than from new.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // An empty list here means ValidateTest reports TestInvalidated until ExecuteTestcase
            // has added a capture.
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }

        #region Public methods
        /// <summary>
        /// This method have all the test case execution and log creation logic 
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool ret = false;
            // The service starts even when the test is not selected, and the matching Stop_Service
            // call at the end of the method runs on both paths.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // When the test is deselected nothing is captured, so the list stays empty and
            // ValidateTest later marks the result invalidated.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Coil used for the start call, the placement step and the stored capture record.
                CoilType coil = CoilType.COIL_360_khz;
                // Opens the MPP test in the phase that begins at identification and configuration;
                // the numeric argument is passed through unchanged.
                ObjComm.startTestCase_MPP(9, coil, MPP_TestCase_Phase.MPP_Ext_ID_Req_ID_Config, true, true);
                // Power-on uses the 128 kHz coil while placement below uses the 360 kHz coil,
                // which matches the grading that expects 128 kHz traffic first and 360 kHz traffic
                // after the frequency switch.
                ObjComm.Pol_UserInteractions(TestAction.PwrOn, CoilType.COIL_128_khz, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Place, coil, true, true, false);
                // Blocks until the tester reports messages or the wait limits passed here run out,
                // starting from the current update count and an empty status message.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Packages the captured phases with the subtest id and coil so ValidateSubtest can
                // search them by phase type.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_4_1_1, coil));
            }
            // Stop_Service is reached on both branches, but only when nothing above throws.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return ret;
        }

        /// <summary>
        /// This method have all test case call and update for test case result 
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool ret = false;
            // A non-empty list means at least one capture was stored, but only the first is graded
            // even if ExecuteTestcase ran several times on this instance.
            if (_qivalidation.Count > 0)
            {
                // Adds Tc1 through Tc8, up to the first failing step, to the shared result object.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's current TestResult back into UpdateTestResult once all the
                // subtests have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when no capture exists, for example when the test was not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.TestInvalidated);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return ret;
        }
        #endregion Public methods

        #region Private helper methods       
        /// <summary>
        /// This method validates the captured messages of the 128khz to 360khz MPP negotiation flow
        /// </summary>
        /// <param name="testobj"></param>
        /// <returns></returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool ret = false;
            try
            {
                #region  Test case steps
                /***********            ID & Config               ***********/
                QITestResult Tc1 = new QITestResult($"TD_1_10_3_9 : Verify Tester ID Packet", 1);
                // Each subtest object receives a PASS, FAIL or TestInvalidated result and joins
                // testobj only when the walk reaches it, so later ones may never be reported.
                QITestResult Tc2 = new QITestResult($"TD_1_10_3_9 : Verify Tester XID Request", 2);
                // Tc3 through Tc5 cover the 128 kHz switch request, the transmitter's reply and
                // the end-negotiation and EPT handshake.
                QITestResult Tc3 = new QITestResult($"TD_1_10_3_9 : Verify in 128khz, Tester sending 360khz request in Freq/sel packet", 3);
                QITestResult Tc4 = new QITestResult($"TD_1_10_3_9 : Verify After PTx ACK", 4);
                QITestResult Tc5 = new QITestResult($"TD_1_10_3_9 : Verify SRQ/en & EPT/re are sent from tester", 5);
                // Tc6 through Tc8 repeat identification and XID at 360 kHz and then check the ECAP
                // exchange in the new negotiation.
                QITestResult Tc6 = new QITestResult($"TD_1_10_3_9 : Verify in 360khz ID Packet", 6);
                QITestResult Tc7 = new QITestResult($"TD_1_10_3_9 : Verify in 360khz Extended_ID Packet", 7);
                QITestResult Tc8 = new QITestResult($"TD_1_10_3_9 : In 360khz MPP negotiation, verify tester is sending ECAP & its response", 8);

                // Finds the first identification and configuration phase that holds an
                // Identification message, searching from the start of the capture; its index
                // anchors the later negotiation search.
                QIPhaseControl exppid = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Identification, 0);
                if (exppid != null)
                {
                    Tc1.UpdateTestResult(TestResult.PASS);
                    Tc1.UpdateTestDesc("Tester entered ID & Config phase Phase");
                    //Tester ID Packet
                    QIMsg expid = ObjComm.obj_MPPhelper.GetExpectedQIMessage(exppid.qIMsgs, MsgType.Identification, MsgDecodedEnum.Id_Rp, -1);
                    // The ID packet lookup is restricted to messages inside the phase found above.
                    if (expid != null)
                    {
                        // The same expected field arguments are used again for the 360 kHz ID
                        // packet at Tc6, so both frequencies are held to one expectation and a
                        // change must be made in both places.
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(Tc1, expid, 2, 0, -1, 1, -1, -1);
                        // From here Tc1 is in testobj, so if a later step throws, Tc1 still
                        // appears in the results.
                        testobj.AddTest(Tc1, true);//Tc1
                                                   //Tester XID Request
                        QIMsg expxid = ObjComm.obj_MPPhelper.GetExpectedQIMessage(exppid.qIMsgs, MsgType.XIDreq_4583, MsgDecodedEnum.XidReq_4583, -1);
                        // XID lookup searches the same identification phase as the ID packet.
                        if (expxid != null)
                        {
                            // These arguments match the Tc7 check at 360 kHz; the -1 entries are
                            // passed to the helper in every position after the first two.
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(Tc2, expxid, 254, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                            testobj.AddTest(Tc2, true);//Tc2
                            // Negotiation is searched starting at the identification phase's
                            // index, so only a negotiation that follows that phase and contains a
                            // Signal_Strength message qualifies.
                            QIPhaseControl exppte = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.MPPNegotiation, exppid.index, 0, MsgType.Signal_Strength, 0);
                            if (exppte != null)
                            {
                                QIMsg expfsreq = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(exppte.qIMsgs, MsgType.Signal_Strength, MsgDecodedEnum.Signal_Strength, 240, -1);
                                if (expfsreq != null)
                                {
                                    // Reads the decoded Preferred_Frequency field from the
                                    // request's element list.
                                    QIMsgElement ss = expfsreq.iMsgElements.GetMsgElement(MsgDecodedEnum.Preferred_Frequency);
                                    // A value of 1 counts as a request for 360 kHz, going by the
                                    // messages on both branches; any other value fails Tc3 and
                                    // stops the walk.
                                    if (ss.ParamValue == 1)
                                    {
                                        Tc3.UpdateTestResult(TestResult.PASS);
                                        // The description records the request's start time
                                        // formatted in milliseconds, so the report points to the
                                        // exact packet.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Tc3, expfsreq, "Tester sent SRQ/freqsel set to 360khz  at " + StaticHelpers.FormatTime(expfsreq.dStartTime, Units.mSec));
                                        testobj.AddTest(Tc3, true);//Tc3
                                        // The reply is looked up inside the same negotiation
                                        // phase, paired with the request packet.
                                        QIMsg expfsrsp = ObjComm.obj_MPPhelper.GetQImessageResponse(exppte.qIMsgs, expfsreq, MsgDecodedEnum.AcknowledgePopcode);
                                        if (expfsrsp != null)
                                        {
                                            if (expfsrsp.msgType == MsgType.ACK)
                                            {
                                                Tc4.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Tc4, expfsrsp, string.Format("PTx sent {0} at {1}", expfsrsp.msgType, StaticHelpers.FormatTime(expfsrsp.dStartTime, Units.mSec)));
                                                testobj.AddTest(Tc4, true);//Tc4

                                                // Finds the end-negotiation packet in the same
                                                // negotiation phase using the plain lookup with
                                                // argument 0.
                                                QIMsg expss = ObjComm.obj_MPPhelper.GetExpectedQIMessage(exppte.qIMsgs, MsgType.Signal_Strength, MsgDecodedEnum.Signal_Strength, 0);
                                                if (expss != null)
                                                {
                                                    // The end-negotiation packet needs an ACK before
                                                    // power transfer is checked; if it has none, Tc5 is
                                                    // invalidated.
                                                    QIMsg expss_rsp = ObjComm.obj_MPPhelper.GetQImessageResponse(exppte.qIMsgs, expss, MsgDecodedEnum.AcknowledgePopcode);
                                                    if (expss_rsp != null)
                                                    {
                                                        if (expss_rsp.msgType == MsgType.ACK)
                                                        {
                                                            // This search starts at index 0 rather than at the
                                                            // negotiation phase's index, so it accepts the first
                                                            // power transfer phase anywhere in the capture.
                                                            QIPhaseControl exppt = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.NONE, 0);
                                                            if (exppt != null)
                                                            {
                                                                // Tc5 passes only when this EPT lookup, with
                                                                // argument 12, finds a match inside power transfer;
                                                                // the ACK checks above only stop the walk when they
                                                                // fail.
                                                                QIMsg expept = ObjComm.obj_MPPhelper.GetExpectedQIMessage(exppt.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.EndPowerTransfer, 12);
                                                                if (expept != null)
                                                                {
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Tc5, expept, string.Format("Tester sent {0} packet at {1}", expept.msgType, StaticHelpers.FormatTime(expept.dStartTime, Units.mSec)));
                                                                    Tc5.UpdateTestResult(TestResult.PASS);
                                                                    testobj.AddTest(Tc5, true);//Tc5
                                                                    // The second identification phase is searched from
                                                                    // the power transfer phase's index, so it must come
                                                                    // after the EPT, which is the re-identification at
                                                                    // 360 kHz.
                                                                    QIPhaseControl exppid1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, exppt.index, 0, MsgType.NONE, 0);
                                                                    if (exppid1 != null)
                                                                    {
                                                                        QIMsg expid1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(exppid1.qIMsgs, MsgType.Identification, MsgDecodedEnum.Id_Rp, -1);
                                                                        // Checked with the same helper and arguments as Tc1,
                                                                        // applied to the second identification phase.
                                                                        if (expid1 != null)
                                                                        {
                                                                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(Tc6, expid1, 2, 0, -1, 1, -1, -1);
                                                                            testobj.AddTest(Tc6, true);//Tc6
                                                                            // XID at 360 kHz is taken from the second
                                                                            // identification phase, not the first.
                                                                            QIMsg expxid1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(exppid1.qIMsgs, MsgType.XIDreq_4583, MsgDecodedEnum.XidReq_4583, -1);
                                                                            if (expxid1 != null)
                                                                            {
                                                                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(Tc7, expxid1, 254, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                                                                                testobj.AddTest(Tc7, true);//Tc7

                                                                                // The ECAP negotiation must follow the second
                                                                                // identification phase, which the search from
                                                                                // exppid1.index enforces.
                                                                                QIPhaseControl expecap = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.MPPNegotiation, exppid1.index, 0, MsgType.NONE, 0);
                                                                                if (expecap != null)
                                                                                {
                                                                                    // The ECAP request lookup runs only within that
                                                                                    // second negotiation phase.
                                                                                    QIMsg expe_cap_req = ObjComm.obj_MPPhelper.GetExpectedQIMessage(expecap.qIMsgs, MsgType.ExtendedCapabilities, MsgDecodedEnum.AcknowledgePopcode, -1);
                                                                                    if (expe_cap_req != null)
                                                                                    {
                                                                                        QIMsg expe_cap_rsp = ObjComm.obj_MPPhelper.GetQImessageResponse(expecap.qIMsgs, expe_cap_req, MsgDecodedEnum.AcknowledgePopcode);
                                                                                        if (expe_cap_rsp != null)
                                                                                        {
                                                                                            // Unlike Tc4, a reply here that is not an ACK is
                                                                                            // marked FAIL rather than TestInvalidated.
                                                                                            if (expe_cap_rsp.msgType == MsgType.ACK)
                                                                                            {
                                                                                                Tc8.UpdateTestResult(TestResult.PASS);
                                                                                                Tc8.UpdateTestDesc("PTx sent ACK for ECAP packet");
                                                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Tc8, expe_cap_rsp, string.Format("PTX sent {0} at {1} ", expe_cap_rsp.msgType, StaticHelpers.FormatTime(expe_cap_rsp.dStartTime, Units.mSec)));
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                Tc8.UpdateTestResult(TestResult.FAIL);
                                                                                                Tc8.UpdateTestDesc("PTx sent Invalid response  for ECAP packet");
                                                                                            }
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // A missing reply means the exchange was never
                                                                                            // completed, so the result is TestInvalidated rather
                                                                                            // than FAIL.
                                                                                            Tc8.UpdateTestResult(TestResult.TestInvalidated);
                                                                                            Tc8.UpdateTestDesc("PTX failed to send ACK for tester ECAP Packet");
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // Reached when the 360 kHz negotiation exists but
                                                                                        // holds no ECAP request.
                                                                                        Tc8.UpdateTestResult(TestResult.TestInvalidated);
                                                                                        Tc8.UpdateTestDesc("ECAP Packet was not found, verify setup & rerun");
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    Tc8.UpdateTestResult(TestResult.TestInvalidated);
                                                                                    Tc8.UpdateTestDesc("360KHZ Negotiation is missing, verify setup & rerun");
                                                                                }
                                                                                // Tc8 is added once here after whichever branch set
                                                                                // it, while the earlier subtests are added inside
                                                                                // each of their own branches.
                                                                                testobj.AddTest(Tc8, true);//Tc8

                                                                            }
                                                                            else
                                                                            {
                                                                                // Tc7 is added here, and Tc8 is never added on this
                                                                                // path.
                                                                                Tc7.UpdateTestResult(TestResult.TestInvalidated);
                                                                                Tc7.UpdateTestDesc("Extended id packet missing in 360khz MPP Power Negotiation");
                                                                                testobj.AddTest(Tc7, true);//Tc7
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // The second identification phase exists but lacks
                                                                            // an ID packet, so Tc7 and Tc8 are skipped.
                                                                            Tc6.UpdateTestResult(TestResult.TestInvalidated);
                                                                            Tc6.UpdateTestDesc("ID packet missing in 360khz MPP Power Negotiation");
                                                                            testobj.AddTest(Tc6, true);//Tc6
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // No identification phase follows power transfer, so
                                                                        // the walk ends after Tc5 and Tc6 is the last result
                                                                        // added.
                                                                        Tc6.UpdateTestResult(TestResult.TestInvalidated);
                                                                        Tc6.UpdateTestDesc("Identification & configuration phase is missing in 360KHZ ");
                                                                        testobj.AddTest(Tc6, true);//Tc6
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Power transfer was found but no EPT matched, so
                                                                    // Tc5 is invalidated and nothing after it is
                                                                    // reported.
                                                                    Tc5.UpdateTestResult(TestResult.TestInvalidated);
                                                                    Tc5.UpdateTestDesc("EPT/rep packet was not found");
                                                                    testobj.AddTest(Tc5, true);//Tc5
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Reached only when the capture has no power
                                                                // transfer phase at all, since that search starts at
                                                                // index 0.
                                                                Tc5.UpdateTestResult(TestResult.TestInvalidated);
                                                                Tc5.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun");
                                                                testobj.AddTest(Tc5, true);//Tc5
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // The end-negotiation reply exists but is not an
                                                            // ACK.
                                                            Tc5.UpdateTestResult(TestResult.TestInvalidated);
                                                            Tc5.UpdateTestDesc("PTx failed to respond ACK for SRQ/EndNeg Packet packet");
                                                            testobj.AddTest(Tc5, true);//Tc5
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // No reply at all was found for the end-negotiation
                                                        // packet.
                                                        Tc5.UpdateTestResult(TestResult.TestInvalidated);
                                                        Tc5.UpdateTestDesc("PTx failed to respond ACK for SRQ/EndNeg packet");
                                                        testobj.AddTest(Tc5, true);//Tc5
                                                    }
                                                }
                                                else
                                                {
                                                    // Tc4 has already been added as PASS on this path,
                                                    // so the report shows the ACK and then an
                                                    // invalidated Tc5.
                                                    Tc5.UpdateTestResult(TestResult.TestInvalidated);
                                                    Tc5.UpdateTestDesc("SRQ/EndNeg Packet was not found, verify setup and rerun");
                                                    testobj.AddTest(Tc5, true);//Tc5
                                                }
                                            }
                                            else
                                            {
                                                // A non-ACK reply to the frequency-select request is
                                                // treated as invalidated here, whereas the ECAP
                                                // check at Tc8 reports FAIL in the same situation.
                                                Tc4.UpdateTestResult(TestResult.TestInvalidated);
                                                Tc4.UpdateTestDesc("PTx failed to respond ACK for SRQ/Freqsel packet");
                                                testobj.AddTest(Tc4, true);//Tc4
                                            }
                                        }
                                        else
                                        {
                                            Tc4.UpdateTestResult(TestResult.TestInvalidated);
                                            Tc4.UpdateTestDesc("PTx failed to respond for SRQ/Freqsel packet");
                                            testobj.AddTest(Tc4, true);//Tc4
                                        }
                                    }
                                    else
                                    {
                                        // This is a FAIL rather than TestInvalidated because the
                                        // packet was captured but carried the wrong frequency.
                                        Tc3.UpdateTestResult(TestResult.FAIL);
                                        Tc3.UpdateTestDesc("Preferred frequency not set to 360khz in SRQ/freqsel packet");
                                        testobj.AddTest(Tc3, true);//Tc3
                                    }

                                }
                                else
                                {
                                    // The negotiation phase exists but no Signal_Strength packet
                                    // matched the frequency-select lookup.
                                    Tc3.UpdateTestResult(TestResult.TestInvalidated);
                                    Tc3.UpdateTestDesc("SRQ/FreqSelection packet was not found");
                                    testobj.AddTest(Tc3, true);//Tc3
                                }
                            }
                            else
                            {
                                // No negotiation phase holding Signal_Strength follows the first
                                // identification phase.
                                Tc3.UpdateTestResult(TestResult.TestInvalidated);
                                Tc3.UpdateTestDesc("Negotiation phase was not found, Verify the setup & rerun ");
                                testobj.AddTest(Tc3, true);//Tc3
                            }
                        }
                        else
                        {
                            // Tc1 has already been added, so the report shows Tc1 and an
                            // invalidated Tc2 only.
                            Tc2.UpdateTestResult(TestResult.TestInvalidated);
                            Tc2.UpdateTestDesc("XID packet not found in ID & CFG, verify setup and rerun");
                            testobj.AddTest(Tc2, true);//Tc2
                        }
                    }
                    else
                    {
                        // This path is taken when the phase exists but the ID packet is missing;
                        // it reuses the phase-missing wording and overrides the PASS set earlier.
                        Tc1.UpdateTestResult(TestResult.TestInvalidated);
                        Tc1.UpdateTestDesc("Identification and Configuration Phase was not found, verify setup and rerun");
                        testobj.AddTest(Tc1, true);//Tc1
                    }
                }
                else
                {
                    // No identification phase was found at all, so Tc1 is the only result added.
                    Tc1.UpdateTestResult(TestResult.TestInvalidated);
                    Tc1.UpdateTestDesc("Identification and Configuration Phase was not found, verify setup and rerun");
                    testobj.AddTest(Tc1, true);//Tc1
                }
                /***********         Ending      ***********/
                #endregion Test case steps
            }

            catch (Exception ex)
            {
                // An exception thrown anywhere in the walk ends validation there: subtests already
                // added stay in testobj, later ones never appear, and the error is only written to
                // the debug log with the test id.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{testCase.TestId} --> ValidateSubtest(){ex}");
            }
            return ret;
        }
        #endregion Private helper methods       
    }
}
