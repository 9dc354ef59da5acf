/*
 * Runs one MPP negotiation-phase test on the BSUT, then grades the captured traffic.
 * ExecuteTestcase starts the tester service and sets up an MPP run with a half residual coil. It
 * prompts the user for modulation start and coil placement, waits for messages, and stores the
 * capture in a QIvalidationhelper before stopping the service. ValidateTest passes the first
 * stored helper to ValidateSubtest, which walks the power transfer, identification and negotiation
 * phases in that order and adds one QITestResult per check to the test's result object. Each
 * negotiation check finds a tester message, locates the matching BSUT response, and judges that
 * response by the switching-cycle field of the FSK assertion message after it. ExecuteTestcase
 * must run before ValidateTest; otherwise the helper list is empty and the whole test is marked
 * aborted.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// Test case driven through the iTestCase members: a capture step and a validation step that
    /// share the comm object, the test details and the helper list declared below.
    /// </summary>
    public class TD_1_10_3_5_MPP_PTX_CPX_NEG_PHASE_ENTRY_FSK_TC2 : iTestCase
    {
        #region Private Members
        /// <summary>
        /// Tester comm object created in the constructor; it also supplies obj_MPPhelper, which
        /// does every phase and message lookup during validation.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test details set from outside through testCase. TestId and TestResultObject are read
        /// from it by every run method, so it must be set before either is called.
        /// </summary>
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Captured-message helpers: ExecuteTestcase appends one per selected run, and ValidateTest
        /// only ever reads the first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion Private Members

        #region properties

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
        /// Replacing this object changes where the service is started and stopped and which
        /// obj_MPPhelper performs the validation lookups.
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
        /// ExecuteTestcase appends through this property, so assigning a different list from
        /// outside changes what ValidateTest later reads.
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

        #endregion Properties

        #region Constructors
        /// <summary>
        /// Creates the comm object and an empty helper list, so ValidateTest sees a count of zero
        /// until ExecuteTestcase has captured data.
        /// </summary>
        public TD_1_10_3_5_MPP_PTX_CPX_NEG_PHASE_ENTRY_FSK_TC2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion Constructors

        /// <summary>
        /// Runs the capture. The service is started first and stopped at the end on both paths. The
        /// hardware steps only run when the result object's m_IsSelected flag is set, so an
        /// unselected test adds no helper and ValidateTest later reports it as aborted.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool returnValue = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (this.testCase.TestResultObject.m_IsSelected)
            {
                //startTestCase MPP

                var obj_coilType = CoilType.Half_Residual_Coil;

                // Configures the MPP run with the coil chosen above and the FSK PTx
                // extended-capability phase; the same coil value is stored with the captured
                // messages further down.
                ObjComm.startTestCase_MPP(5,
                    obj_coilType, 
                    MPP_TestCase_Phase.Phase_FSK_PTX_Extended_Capability_Introduction, 
                    true, 
                    true, 
                    null);

                ObjComm.Pol_UserInteractions(TestAction.Modulation_Start, CoilType.Half_Centered_Coil, true);

             // User placing the coil
                ObjComm.Pol_UserInteractions(TestAction.Placement_On_Modulator, obj_coilType, true);

                // Waits for messages, passing the comm object's current update count and an empty
                // status message. Getupdatedmsgs is read right after this returns, so the capture
                // only holds what arrived before then.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Wraps the captured messages with the Default subtest tag and the coil type.
                // ValidateSubtest later reads this helper's QIPhaseControl and FWassersionMsgs
                // lists.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, obj_coilType));
            }

            // Sits outside the selection check, so the service started above is stopped whether or
            // not the hardware steps ran.
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return returnValue;
        }

        /// <summary>
        /// Grades the capture. Only qIvalidationhelpers[0] is used, even when more helpers exist.
        /// With no helper, the whole test is marked Failed_AbortedTest with a setup message and
        /// none of the sub-checks run.
        /// </summary>
        public bool ValidateTest()
        {
            bool returnValue = false;

            if (_qivalidation.Count > 0)
            {
                this.ValidateSubtest(testCase.TestResultObject, this.qIvalidationhelpers[0]);

                // Passes the result object's current TestResult back into UpdateTestResult once
                // ValidateSubtest has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.Failed_AbortedTest);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.");
            }

            return returnValue;
        }

        /// <summary>
        /// Builds eleven sub-results and fills them through nested lookups. A missing outer phase
        /// stops the descent: the sub-result for that level is recorded as Failed_AbortedTest and
        /// the deeper checks are skipped. Once the negotiation phase is found, the checks for
        /// results 4 to 11 run in sequence, each independent of the others' outcome. A missing
        /// message therefore marks only its own result and does not stop the next check.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool returnValue = false;
            try
            {
                // The results are created up front so any branch below can set one without
                // constructing it; only those passed to testobj.AddTest appear in the report.
                var tdResult1 = new QITestResult("TD_1_10_3_5: Verify Major and Minor versions and Ext field", 1);
                var tdResult2 = new QITestResult("TD_1_10_3_5: Verify XID selector, restricted and frequency change request bits", 2);
                var tdResult3 = new QITestResult("TD_1_10_3_5: Verify BSUT entering negotiation phase", 3);
                var tdResult4 = new QITestResult("TD_1_10_3_5:  Verify Get[PTx XID] response switching cycle", 4);
                var tdResult5 = new QITestResult("TD_1_10_3_5 : Verify ECAP FSK response switching cycles", 9);
                var tdResult6 = new QITestResult("TD_1_10_3_5 : Verify GET[ECAP] FSK response switching cycles", 6);
                var tdResult7 = new QITestResult("TD_1_10_3_5 : Verify GET[PLAP] FSK response switching cycles", 9);
                var tdResult8 = new QITestResult("TD_1_10_3_5 : Verify PLAP FSK response switching cycles", 7);
                var tdResult9 = new QITestResult("TD_1_10_3_5 : Verify SRQ/egpl response switching cycles", 7);
                var tdResult10 = new QITestResult("TD_1_10_3_5 : Verify SRQ/en FSK response switching cycles", 7);
                var tdResult11 = new QITestResult("TD_1_10_3_5 : GET[PTx Estimated K] FSK response switching cycles", 7);

                // Finds the power transfer phase first. The later lookups start from its position,
                // so without it no other phase is searched and only tdResult1 is recorded.
                var obj_PowerTransferPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);

                if (obj_PowerTransferPhase != null)
                {
                    // Looks up the identification phase using the power transfer phase's index as
                    // a reference point, and asks for a phase that holds an Identification
                    // message.
                    var obj_IdentificationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, obj_PowerTransferPhase.index,  ExpectedmsginPhase: MsgType.Identification);

                    if (obj_IdentificationPhase != null)
                    {

                        // Searches only this identification phase's messages for an ID_32 message
                        // decoded as ID.
                        var obj_QIMsgs = ObjComm.obj_MPPhelper.GetExpectedQIMessage(obj_IdentificationPhase.qIMsgs, MsgType.ID_32, MsgDecodedEnum.ID);

                        if (obj_QIMsgs != null)
                        {
                            // The verifier writes the outcome into tdResult1 itself; this method
                            // only adds the result afterwards.
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(tdResult1, obj_QIMsgs);
                        }
                        else
                        {
                            tdResult1.UpdateTestResult(TestResult.Failed_AbortedTest);
                            tdResult1.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
                        }

                        testobj.AddTest(tdResult1);

                        // The XID check follows the same pattern. A found packet goes to the
                        // verifier with two fixed byte values, and a missing packet marks
                        // tdResult2 as aborted.
                        var obj_QIMsg1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(obj_IdentificationPhase.qIMsgs, MsgType.MPP_Extended_Identification, MsgDecodedEnum.XID);

                        if (obj_QIMsg1 != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(tdResult2, obj_QIMsg1, 0xFE, 0x00);

                        }
                        else
                        {
                            tdResult2.UpdateTestResult(TestResult.Failed_AbortedTest);
                            tdResult2.UpdateTestDesc("XID packet was not sent. Verify setup and rerun.");
                        }

                        testobj.AddTest(tdResult2);

                        // The negotiation phase is searched relative to the identification phase's
                        // index. Entering that phase is exactly what tdResult3 checks, so finding
                        // it is enough for a pass.
                        QIPhaseControl qIPhase_Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, obj_IdentificationPhase.index);

                        if (qIPhase_Neg != null)
                        {
                            tdResult3.UpdateTestResult(TestResult.PASS);
                            // First() throws on an empty message list. The catch at the end would
                            // then log the exception, and no later sub-result would be added.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tdResult3, qIPhase_Neg.qIMsgs.First(), "");

                            tdResult3.UpdateTestDesc($"BSUT entered {qIPhase_Neg.PhaseType}.");

                            testobj.AddTest(tdResult3);

                      
                            // The trailing byte picks which Get request is meant; 0x00, 0x04, 0x03
                            // and 0x07 are used below. Each is paired with the response type its
                            // check expects, here Extended_Power_Transmitter_Identification.
                            var obj_QIMsg2 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_Neg.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.TesterMsg, 0x00);

                            if (obj_QIMsg2 != null)
                            {
                                // The response must both exist and have the expected message type.
                                // A response of another type counts the same as none and aborts
                                // tdResult4.
                                var obj_QIMsg2b = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_Neg.qIMsgs, obj_QIMsg2, MsgDecodedEnum.BsutResponse);

                                if (obj_QIMsg2b != null && obj_QIMsg2b.msgType == MsgType.Extended_Power_Transmitter_Identification)
                                {
                                    var dTimediff = obj_QIMsg2b.dStopTime - obj_QIMsg2b.dStartTime;

                                    // Looks for the assertion message that follows this FSK
                                    // response in the helper's FWassersionMsgs list, using the
                                    // negotiation phase's messages as context.
                                    var ObjAssertionmsg = ObjComm.obj_MPPhelper.GetFOP_msgAfterFSK_Packet(obj_QIMsg2b, QIPktData.FWassersionMsgs, qIPhase_Neg.qIMsgs);

                                    if (ObjAssertionmsg != null)
                                    {
                                        // Only a switching-cycle value of exactly 1 passes; 0, 2
                                        // or any other value gives FAIL.
                                        tdResult4.UpdateTestResult((ObjAssertionmsg.F_switchingCycle == 1) ? TestResult.PASS : TestResult.FAIL);

                                        // The text reads tdResult4.TestResult, so the result must
                                        // be set before this call. PASS gives "encoded", and any
                                        // other result gives "not encoded".
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tdResult4, obj_QIMsg2b, $"Response message of Get Request for PTx XID was {((tdResult4.TestResult == TestResult.PASS)? "encoded": "not encoded")} in 128 cycles.");
                                    }
                                    else
                                    {
                                        tdResult4.UpdateTestResult(TestResult.Failed_AbortedTest);
                                        // The response was found but no assertion message follows
                                        // it. The check is therefore marked aborted rather than
                                        // failed, and the mapping still points at the response.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tdResult4, obj_QIMsg2b, $"Switching cycle data packet was not found in 360kHz sequence. Verify setup and rerun." );
                                    }
                                }
                                else
                                {
                                    tdResult4.UpdateTestResult(TestResult.Failed_AbortedTest);
                                    tdResult4.UpdateTestDesc("Expected response for GET[PTx XID] was not found, verify setup and rerun");
                                }
                            }
                            else
                            {
                                tdResult4.UpdateTestResult(TestResult.Failed_AbortedTest);
                                tdResult4.UpdateTestDesc("GET request packet to get the PTx extended capabilities was not found. Verify setup and rerun.");
                            }

                            testobj.AddTest(tdResult4);
                          
                            // List.Find returns only the first tester-sent ECAP message, or null.
                            // This lookup uses no helper, unlike the Get requests.
                            var obj_QIMsg3 = qIPhase_Neg.qIMsgs.Find(x=>x.msgType== MsgType.Extended_Power_Receiver_Capabilities && x.IsTesterMsg);

                            if (obj_QIMsg3 != null)
                            {
                                // getPTXResponsePattern is called here without an expected type,
                                // while the PLAP and SRQ checks pass Power_Loss_Accounting. The
                                // result must then have the same ECAP type as the tester message.
                                var obj_QIMsg3b = ObjComm.obj_MPPhelper.getPTXResponsePattern(qIPhase_Neg.qIMsgs, obj_QIMsg3);
                                if (obj_QIMsg3b!=null && obj_QIMsg3b.msgType == MsgType.Extended_Power_Receiver_Capabilities)
                                {
                                    var ObjAssertionmsg = ObjComm.obj_MPPhelper.GetFOP_msgAfterFSK_Packet(obj_QIMsg3b, QIPktData.FWassersionMsgs, qIPhase_Neg.qIMsgs);
                                    if (ObjAssertionmsg != null)
                                    {
                                        tdResult5.UpdateTestResult((ObjAssertionmsg.F_switchingCycle == 1) ? TestResult.PASS : TestResult.FAIL);

                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tdResult5, obj_QIMsg3b, $"{((tdResult5.TestResult == TestResult.PASS) ? "Response message of ECAP was encoded" : "Response message ECAP was not encoded")} in 128 cycles.");
                                    }
                                    else
                                    {
                                        tdResult5.UpdateTestResult(TestResult.Failed_AbortedTest);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tdResult5, obj_QIMsg3b, $"Switching cycle data packet was not found in 360kHz sequence.Verify setup and rerun.");
                                    }
                                }
                                else
                                {
                                    tdResult5.UpdateTestResult(TestResult.Failed_AbortedTest);
                                    tdResult5.UpdateTestDesc("Expected response for ECAP was not found, verify setup and rerun");
                                }
                            }
                            else
                            {
                                tdResult5.UpdateTestResult(TestResult.Failed_AbortedTest);
                                tdResult5.UpdateTestDesc(" ECAP packet was not found, verify setup and rerun");
                            }


                            testobj.AddTest(tdResult5);

                            // Get request tagged 0x04; its response must be of the
                            // Extended_Power_Transmitter_Extended_Capabilities type.
                            var obj_QIMsg4 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_Neg.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.TesterMsg, 0x04);

                            if (obj_QIMsg4 != null)
                            {
                                var obj_QIMsg4b = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_Neg.qIMsgs, obj_QIMsg4, MsgDecodedEnum.BsutResponse);

                                if (obj_QIMsg4b != null && obj_QIMsg4b.msgType == MsgType.Extended_Power_Transmitter_Extended_Capabilities)
                                {
                                    var ObjAssertionmsg = ObjComm.obj_MPPhelper.GetFOP_msgAfterFSK_Packet(obj_QIMsg4b, QIPktData.FWassersionMsgs, qIPhase_Neg.qIMsgs);
                                    if (ObjAssertionmsg != null)
                                    {
                                        tdResult6.UpdateTestResult((ObjAssertionmsg.F_switchingCycle == 1) ? TestResult.PASS : TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tdResult6, obj_QIMsg4b, $"{((tdResult6.TestResult == TestResult.PASS) ? "Response message of GET[ECAP] was encoded" : "Response message GET[ECAP] was not encoded")} in 128 cycles.");
                                    }
                                    else
                                    {
                                        tdResult6.UpdateTestResult(TestResult.Failed_AbortedTest);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tdResult6, obj_QIMsg4b, $"Switching cycle data packet was not found in 360kHz sequence.Verify setup and rerun.");
                                    }
                                }
                                else
                                {
                                    tdResult6.UpdateTestResult(TestResult.Failed_AbortedTest);
                                    // When the response is missing, the mapping uses the request
                                    // message obj_QIMsg4 instead. The XID and ECAP checks only set
                                    // a description in that case.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tdResult6, obj_QIMsg4, $"Expected response for GET[ECAP] was not found, verify setup and rerun");
                                }
                            }
                            else
                            {
                                tdResult6.UpdateTestResult(TestResult.Failed_AbortedTest);
                                tdResult6.UpdateTestDesc("GET[ECAP] packet was not found, Verify setup and rerun");
                            }

                            testobj.AddTest(tdResult6);

                            // Get request tagged 0x03; its response must be of the
                            // Power_Loss_Accounting_Parameters type.
                            var obj_QIMsg5 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_Neg.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.TesterMsg, 0x03);

                            if (obj_QIMsg5 != null)
                            {
                                var obj_QIMsg5b = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_Neg.qIMsgs, obj_QIMsg5, MsgDecodedEnum.BsutResponse);

                                if (obj_QIMsg5b != null && obj_QIMsg5b.msgType == MsgType.Power_Loss_Accounting_Parameters)
                                {
                                    var ObjAssertionmsg = ObjComm.obj_MPPhelper.GetFOP_msgAfterFSK_Packet(obj_QIMsg5b, QIPktData.FWassersionMsgs, qIPhase_Neg.qIMsgs );
                                    if (ObjAssertionmsg != null)
                                    {
                                        tdResult7.UpdateTestResult((ObjAssertionmsg.F_switchingCycle == 1) ? TestResult.PASS : TestResult.FAIL);
                                        
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tdResult7, obj_QIMsg5b, $"{((tdResult7.TestResult == TestResult.PASS) ? "Response message of GET[PLAP] was encoded" : "Response message GET[PLAP] was not encoded")} in 128 cycles.");
                                    }
                                    else
                                    {
                                        tdResult7.UpdateTestResult(TestResult.Failed_AbortedTest);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tdResult7, obj_QIMsg5b, $"Switching cycle data packet was not found in 360kHz sequence.Verify setup and rerun.");
                                    }
                                }
                                else
                                {
                                    tdResult7.UpdateTestResult(TestResult.Failed_AbortedTest);
                                    // As with GET[ECAP], a missing response is mapped against the
                                    // request message itself.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tdResult7, obj_QIMsg5, $"Expected response for GET[PLAP] was not found, verify setup and rerun");
                                }
                            }
                            else
                            {
                                tdResult7.UpdateTestResult(TestResult.Failed_AbortedTest);
                                tdResult7.UpdateTestDesc("GET[PLAP] packet was not found, Verify setup and rerun");
                            }
                            testobj.AddTest(tdResult7);

                            // Find takes the first tester-sent Power_Loss_Accounting_Parameters
                            // message, and its response is expected as Power_Loss_Accounting.
                            var obj_QIMsg6 = qIPhase_Neg.qIMsgs.Find(x => x.msgType == MsgType.Power_Loss_Accounting_Parameters && x.IsTesterMsg);

                            if (obj_QIMsg6 != null)
                            {
                                var obj_QIMsg6b = ObjComm.obj_MPPhelper.getPTXResponsePattern(qIPhase_Neg.qIMsgs, obj_QIMsg6, MsgType.Power_Loss_Accounting);
                                if ((obj_QIMsg6b != null) && (obj_QIMsg6b.msgType == MsgType.Power_Loss_Accounting))
                                {
                                    var ObjAssertionmsg = ObjComm.obj_MPPhelper.GetFOP_msgAfterFSK_Packet(obj_QIMsg6b, QIPktData.FWassersionMsgs, qIPhase_Neg.qIMsgs);
                                    if (ObjAssertionmsg != null)
                                    {
                                        tdResult8.UpdateTestResult((ObjAssertionmsg.F_switchingCycle == 1) ? TestResult.PASS : TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tdResult8, obj_QIMsg6b, $"{((tdResult8.TestResult == TestResult.PASS) ? "Response message of PLAP was encoded" : "Response message PLAP was not encoded")} in 128 cycles.");
                                    }
                                    else
                                    {
                                        tdResult8.UpdateTestResult(TestResult.Failed_AbortedTest);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tdResult8, obj_QIMsg6b, $"Switching cycle data was not found in 360kHz sequence.Verify setup and rerun.");
                                    }
                                }
                                else
                                {
                                    tdResult8.UpdateTestResult(TestResult.Failed_AbortedTest);
                                    tdResult8.UpdateTestDesc("Expected response for PLAP was not found, verify setup and rerun");
                                }
                            }
                            else
                            {
                                tdResult8.UpdateTestResult(TestResult.Failed_AbortedTest);
                                tdResult8.UpdateTestDesc(" ECAP packet was not found, verify setup and rerun");
                            }

                            testobj.AddTest(tdResult8);

                            // SRQ tagged 0xF3 is matched to a response of the
                            // Power_Loss_Accounting type.
                            var obj_QIMsg7 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_Neg.qIMsgs, MsgType.SRQ_32, MsgDecodedEnum.SRQ, 0xF3);

                            if (obj_QIMsg7 != null)
                            {
                                var obj_QIMsg7b = ObjComm.obj_MPPhelper.getPTXResponsePattern(qIPhase_Neg.qIMsgs, obj_QIMsg7, MsgType.Power_Loss_Accounting);
                                if (obj_QIMsg7b!=null && obj_QIMsg7b.msgType == MsgType.Power_Loss_Accounting)
                                {
                                    var ObjAssertionmsg = ObjComm.obj_MPPhelper.GetFOP_msgAfterFSK_Packet(obj_QIMsg7b, QIPktData.FWassersionMsgs, qIPhase_Neg.qIMsgs);
                                    if (ObjAssertionmsg != null)
                                    {
                                        tdResult9.UpdateTestResult((ObjAssertionmsg.F_switchingCycle == 1) ? TestResult.PASS : TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tdResult9, obj_QIMsg7b, $"{((tdResult9.TestResult == TestResult.PASS) ? "Response message of SRQ/egpl was encoded" : "Response message SRQ/egpl was not encoded")} in 128 cycles.");
                                    }
                                    else
                                    {
                                        tdResult9.UpdateTestResult(TestResult.Failed_AbortedTest);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tdResult9, obj_QIMsg7b, $"Switching cycle data packet was not found in 360kHz sequence.Verify setup and rerun.");
                                    }
                                }
                                else
                                {
                                    tdResult9.UpdateTestResult(TestResult.Failed_AbortedTest);
                                    tdResult9.UpdateTestDesc("Expected response for SRQ/egpl was not found, verify setup and rerun");
                                }
                                testobj.AddTest(tdResult9);
                            }

                            // SRQ tagged 0x00 is the request that tdResult10's texts call end
                            // negotiation; its response is also expected as Power_Loss_Accounting.
                            var obj_QIMsg8 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_Neg.qIMsgs, MsgType.SRQ_32, MsgDecodedEnum.SRQ, 0x00);

                            if (obj_QIMsg8 != null)
                            {
                                var obj_QIMsg8b = ObjComm.obj_MPPhelper.getPTXResponsePattern(qIPhase_Neg.qIMsgs, obj_QIMsg8, MsgType.Power_Loss_Accounting);
                                if (obj_QIMsg8b != null && obj_QIMsg8b.msgType == MsgType.Power_Loss_Accounting)
                                {
                                    // Takes the first phase, in stored order, whose index is
                                    // greater than the negotiation phase's, and passes it as an
                                    // extra argument that no other check here uses. If no later
                                    // phase exists, Find returns null and that null is passed on.
                                    var qIPhase = QIPktData.QIPhaseControl.Find(x => x.index > qIPhase_Neg.index);
                                    var ObjAssertionmsg = ObjComm.obj_MPPhelper.GetFOP_msgAfterFSK_Packet(obj_QIMsg8b, QIPktData.FWassersionMsgs, qIPhase_Neg.qIMsgs, qIPhase);
                                    if (ObjAssertionmsg != null)
                                    {
                                        tdResult10.UpdateTestResult((ObjAssertionmsg.F_switchingCycle == 1) ? TestResult.PASS : TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tdResult10, obj_QIMsg8b, $"{((tdResult10.TestResult == TestResult.PASS) ? "Response message of SRQ/End negotiation was encoded" : "Response message SRQ/End negotiation was not encoded")} in 128 cycles.");
                                    }
                                    else
                                    {
                                        tdResult10.UpdateTestResult(TestResult.Failed_AbortedTest);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tdResult10, obj_QIMsg8b, $"Switching cycle data packet was not found in 360kHz sequence.Verify setup and rerun.");
                                    }
                                }
                                else
                                {
                                    tdResult10.UpdateTestResult(TestResult.Failed_AbortedTest);
                                    tdResult10.UpdateTestDesc("Expected response for SRQ/End negotiation was not found, verify setup and rerun");
                                }
                            }
                            else
                            {
                                tdResult10.UpdateTestResult(TestResult.Failed_AbortedTest);
                                tdResult10.UpdateTestDesc(" SRQ/End negotiation packet was not found, verify setup and rerun");
                            }

                            testobj.AddTest(tdResult10);

                            // Get request tagged 0x07; its response must be of the Estimated_K
                            // type.
                            var obj_QIMsg9 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_Neg.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.TesterMsg, 0x07);

                            if (obj_QIMsg9 != null)
                            {
                                QIMsg obj_QIMsg9b = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_Neg.qIMsgs, obj_QIMsg9, MsgDecodedEnum.BsutResponse);

                                if (obj_QIMsg9b != null && obj_QIMsg9b.msgType == MsgType.Estimated_K)
                                {
                                    var ObjAssertionmsg = ObjComm.obj_MPPhelper.GetFOP_msgAfterFSK_Packet(obj_QIMsg9b, QIPktData.FWassersionMsgs, qIPhase_Neg.qIMsgs);
                                    if (ObjAssertionmsg != null)
                                    {
                                        tdResult11.UpdateTestResult((ObjAssertionmsg.F_switchingCycle == 1) ? TestResult.PASS : TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tdResult11, obj_QIMsg9b, $"{((tdResult11.TestResult == TestResult.PASS) ? "Response message of GET[PTx Estimated K] was encoded" : "Response message GET[PTx Estimated K] was not encoded")} in 128 cycles.");
                                    }
                                    else
                                    {
                                        tdResult11.UpdateTestResult(TestResult.Failed_AbortedTest);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tdResult11, obj_QIMsg9b, $"Switching cycle data packet was not found in 360kHz sequence.Verify setup and rerun.");
                                    }
                                }
                                else
                                {
                                    tdResult11.UpdateTestResult(TestResult.Failed_AbortedTest);
                                    // A missing Estimated_K response is mapped against the request
                                    // message, as in the other Get checks.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tdResult11, obj_QIMsg9, $"Expected response for GET[PTx Estimated K] was not found, verify setup and rerun");
                                }
                            }
                            else
                            {
                                tdResult11.UpdateTestResult(TestResult.Failed_AbortedTest);
                                tdResult11.UpdateTestDesc("GET[PTx Estimated K] packet was not found, Verify setup and rerun");
                            }

                            testobj.AddTest(tdResult11);

                        }
                        else
                        {
                            // Negotiation phase missing: only tdResult3 is recorded, and results 4
                            // to 11 are not added at all.
                            tdResult3.UpdateTestResult(TestResult.Failed_AbortedTest);
                            tdResult3.UpdateTestDesc("BSUT did not enter negotiation phase at 360kHz operating frequency. Verify setup and rerun.");
                            testobj.AddTest(tdResult3);
                        }
                    }
                    else
                    {
                        // Identification phase missing: tdResult2 carries the failure, and
                        // tdResult1 is not added because its check needs that phase.
                        tdResult2.UpdateTestResult(TestResult.Failed_AbortedTest);
                        tdResult2.UpdateTestDesc("Identification phase was not found at 360kHz operating frequency. Verify setup and rerun.");
                        testobj.AddTest(tdResult2);
                    }
                }
                else
                {
                    // Power transfer phase missing: tdResult1 carries the failure and no other
                    // sub-result is added.
                    tdResult1.UpdateTestResult(TestResult.Failed_AbortedTest);
                    tdResult1.UpdateTestDesc("Power transfer phase was not found at 360kHz operating frequency. Verify setup and rerun.");
                    testobj.AddTest(tdResult1);
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining checks. Results already added to testobj stay,
                // and the method still returns normally after logging with the test id.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return returnValue;
        }
    }
}
