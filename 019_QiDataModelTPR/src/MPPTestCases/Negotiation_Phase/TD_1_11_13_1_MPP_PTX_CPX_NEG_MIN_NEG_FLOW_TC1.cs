/*
 * Runs one MPP capture and then grades it as a chain of dependent subtests. ExecuteTestcase starts
 * the tester service and an MPP run set for a 360 kHz coil, prompts the user to place the PTx coil
 * at 128 kHz and then change frequency, waits for messages and stores the capture in
 * qIvalidationhelpers. ValidateTest must run after it; it passes the first stored capture to
 * ValidateSubtest. ValidateSubtest walks the phases in the order they are expected and adds one
 * result per reached step to the test case's result object: the first ID & configuration phase,
 * the 128 kHz negotiation, power transfer, then the second ID & configuration and negotiation.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// This class implements Test Case for TD_1_11_13_1_MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC1 Test on all selected profiles
    /// </summary>
    public class TD_1_11_13_1_MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC1 : iTestCase
    {
        #region Class members
        /// <summary>
        /// Tester connection used for service start and stop, message capture, and every packet
        /// lookup through obj_MPPhelper. It is set in the constructor and can be replaced through
        /// ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test case descriptor, assigned from outside through testCase. Every method reads its
        /// TestId or TestResultObject, so it must be set before ExecuteTestcase or ValidateTest is
        /// called.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Captures gathered by ExecuteTestcase, one per selected run. ValidateTest reads only
        /// index 0, so a second ExecuteTestcase on the same instance appends a capture that is
        /// never validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region public properties

        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Returns the same list instance as _qivalidation, so assigning a new list here changes
        /// what ValidateTest checks.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return this._qivalidation; } set { this._qivalidation = value; } }

        #endregion
        #region Constructor
        /// <summary>
        /// This method is the constructor for TD_1_11_13_1_MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC1 test.
        /// </summary>
        public TD_1_11_13_1_MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC1()
        {
            // Obtains the connection from QI_TesterCommCfg's factory method instead of
            // constructing one.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Starts empty so that ValidateTest can tell a run that captured nothing (Count 0)
            // from a completed capture.
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        /// <summary>
        /// This method execute the testcase.
        /// </summary>
        /// <returns>returns the boolean value</returns>
        public bool ExecuteTestcase()
        {
            // Never set to true, so the method always returns false; outcomes are reported only
            // through testCase.TestResultObject.
            bool success = false;
            // The service is started whether or not the test is selected, and it is stopped below
            // on both paths.
            ObjComm.Start_Service(testCase.TestId, null, false);
            // An unselected test skips the capture and leaves the list empty, so ValidateTest then
            // reports Error with the "could not capture" message.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The run and the stored capture use the 360 kHz coil type, while the placement
                // prompt below names the 128 kHz coil.
                CoilType coilType = CoilType.MPP_360k;
                ObjComm.startTestCase_MPP(9, coilType);
                // The prompts run in this order: place the coil reported as 128 kHz, then change
                // frequency to the 360 kHz type. This matches ValidateSubtest, which expects a
                // first negotiation followed later by a second ID & configuration phase and
                // negotiation.
                ObjComm.Pol_UserInteractions(TestAction.Place_PTx_Coil, CoilType.MPP_128k);
                ObjComm.Pol_UserInteractions(TestAction.ChangeFrequncy, coilType);
                // The wait is keyed to the current iFWmsupdateCount and an empty status message.
                // The two numeric arguments are passed through as given.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Wraps the messages returned by Getupdatedmsgs together with the LowPower subtest
                // category and the coil type. ValidateSubtest later searches this object's
                // QIPhaseControl.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.LowPower, coilType));
            }
            // Stops the service under the same TestId that started it.
            ObjComm.Stop_Service(testCase.TestId);
            return success;
        }
        /// <summary>
        /// This method validates the testcase.
        /// </summary>
        /// <returns>returns the boolean value</returns>
        public bool ValidateTest()
        {
            // As in ExecuteTestcase, this flag stays false; the verdict is recorded on the result
            // object.
            bool success = false;
            if (_qivalidation.Count > 0)
            {
                // Only the first capture is graded, and its subtests are added to TestResultObject
                // as the chain progresses.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Once the subtests for the capture have been added, this passes the object's
                // current TestResult back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Without a capture no subtests are added, and the whole test is marked Error with
                // a user-facing description.
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", DescType.User);
            }
            return success;
        }
        /// <summary>
        /// This method validates the testcase.
        /// </summary>
        /// <returns></returns>
        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            // Always returns false. Each outcome is recorded by adding a subtest to testobj
            // instead.
            bool success = false;
            // An exception anywhere in the chain is logged by the catch below and is not rethrown.
            // Subtests already added to testobj remain, and later ones are never added.
            try
            {
                // All subtests are created up front, but each one is added to testobj only when
                // the chain reaches its step. For example, if the SRQ/EndNeg response is missing,
                // subTest5 is added as Error and subtests 6, 7 and 9 never appear.
                QiDataResultsModel.QITestResult subTest1 = new QiDataResultsModel.QITestResult("TD_1_11_13_1 : Verify Tester ID Packet", 1);
                QiDataResultsModel.QITestResult subTest2 = new QiDataResultsModel.QITestResult("TD_1_11_13_1 : Verify Tester XID Request", 2);
                QiDataResultsModel.QITestResult subTest3 = new QiDataResultsModel.QITestResult("TD_1_11_13_1 : Verify in 128khz, Tester sending 360khz request in Freq/sel packet", 3);
                QiDataResultsModel.QITestResult subTest4 = new QiDataResultsModel.QITestResult("TD_1_11_13_1 : Verify After PTx ACK, ", 4);
                QiDataResultsModel.QITestResult subTest5 = new QiDataResultsModel.QITestResult("TD_1_11_13_1 : Verify verify SRQ/en & EPT/re are sent from tester", 5);
                QiDataResultsModel.QITestResult subTest6 = new QiDataResultsModel.QITestResult("TD_1_11_13_1 : Verify in 360khz ID Packet", 6);
                QiDataResultsModel.QITestResult subTest7 = new QiDataResultsModel.QITestResult("TD_1_11_13_1 : Verify in 360khz Extended_ID Packet", 7);
                QiDataResultsModel.QITestResult subTest9 = new QiDataResultsModel.QITestResult("TD_1_11_13_1 : In 360khz MPP negotiation, verify tester is sending Get_request PTx XID & its response", 8);
                //Check if Tester can enter ID & Configuration phase
                QIPhaseControl ccphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Identification, 0); //Check if id&cfg phase is at 0 offset
                // The first ID & configuration phase is found by the Identification message type
                // with final argument 0. If it is missing, subTest1 is the only result added, and
                // it is Error.
                if (ccphase != null)
                {
                    // subTest1 is marked PASS for entering the phase before its ID packet is
                    // checked. Verify_MPP_IdentificationPacket below receives the same object and
                    // records its packet checks on it.
                    subTest1.UpdateTestResult(TestResult.PASS);
                    subTest1.UpdateTestDesc("Tester entered ID & Config phase Phase");
                    //Check if tester sending valid ID
                    QIMsg Idpkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(ccphase.qIMsgs, MsgType.Identification, MsgDecodedEnum.P_Header); //IDp packet was transmitted with offset = 0
                    // If the phase exists but holds no ID packet, subTest1 is reported as Error
                    // with the same "phase was not found" text used by the missing-phase branch.
                    if (Idpkt != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(subTest1, Idpkt);
                        // Added only after verification, so its final state includes both the
                        // phase PASS and the packet checks.
                        testobj.AddTest(subTest1);
                        //Check if tester sending XID pkt
                        QIMsg XidPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(ccphase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.P_XID);
                        // The XID packet is taken from the same first ID & configuration phase as
                        // the ID packet.
                        if (XidPkt != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(subTest2, XidPkt);
                            testobj.AddTest(subTest2);
                            //tester should enter Negotiation phase aftre completing ID&CFG
                            QIPhaseControl pcofCfgAndId = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.PCP_pkt, 0);
                            // The first negotiation phase is found by a PCP packet with final
                            // argument 0. If it is absent, subTest3 carries the Error and subtests
                            // 4 onward are never added.
                            if (pcofCfgAndId != null)
                            {
                                // Takes the last power-control message in this negotiation whose
                                // P_PowerControlMsgType matches 240; the texts below call it
                                // SRQ/freqsel. Because the last match is used, an earlier repeat
                                // of the request is not the one checked.
                                QIMsg printreqpkt = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(pcofCfgAndId.qIMsgs, MsgType.Power_ControlMsgs, MsgDecodedEnum.P_PowerControlMsgType, 240);
                                if (printreqpkt != null)
                                {
                                    //verify print request packet for expected ph sel
                                    QIMsgElement freqsel = printreqpkt.iMsgElements.GetMsgElement(MsgDecodedEnum.P_Data1);
                                    // Only a P_Data1 value of 1 passes. Any other value, for
                                    // example 0, gives FAIL rather than Error, because the packet
                                    // was found but the failure text says the preferred frequency
                                    // was not 360 kHz.
                                    if (freqsel.ParamValue == 1)
                                    {
                                        subTest3.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest3, printreqpkt, "Tester sent SRQ/freqsel set to 360khz  at " + StaticHelpers.FormatTime(printreqpkt.dStartTime, Units.MICRO));
                                        testobj.AddTest(subTest3);
                                        //PTx response for preferred freqsel from tester
                                        QIMsg pftrsp = ObjComm.obj_MPPhelper.GetQImessageResponse(pcofCfgAndId.qIMsgs, printreqpkt, MsgDecodedEnum.P_Response);
                                        // The response is matched to this request among the
                                        // messages of the same negotiation phase.
                                        if (pftrsp != null)
                                        {
                                            // A response of any type other than ACK leads to Error
                                            // for subTest4, with a text different from the one
                                            // used when no response is found.
                                            if ((MsgType)pftrsp.msgType == MsgType.ACK)
                                            {
                                                subTest4.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest4, pftrsp, string.Format("PTx sent {0} at {1}", pftrsp.msgType, StaticHelpers.FormatTime(pftrsp.dStartTime, Units.MICRO)));
                                                testobj.AddTest(subTest4);
                                                // Tester should send SRQ-En as per ETA8395 - Section 8.6
                                                QIMsg srqenpkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(pcofCfgAndId.qIMsgs, MsgType.Power_ControlMsgs, MsgDecodedEnum.P_PowerControlMsgType, 0);
                                                // Searches the first negotiation for a power-control
                                                // message whose type field matches 0; the texts call
                                                // it SRQ/EndNeg. Unlike the frequency request, this
                                                // uses GetExpectedQIMessage rather than the
                                                // last-message lookup.
                                                if (srqenpkt != null)
                                                {
                                                    //check if PTx ACK'ed the SRQ/EndNeg sent
                                                    QIMsg enpktrsp = ObjComm.obj_MPPhelper.GetQImessageResponse(pcofCfgAndId.qIMsgs, srqenpkt, MsgDecodedEnum.P_Response);//ENpkt _rsp
                                                    // subTest5 covers the whole sequence from SRQ/EndNeg
                                                    // to EPT. A missing response, a non-ACK response, a
                                                    // missing power transfer phase or a missing EPT each
                                                    // marks it Error with its own text, and PASS
                                                    // requires all of them to succeed.
                                                    if (enpktrsp != null)
                                                    {
                                                        if ((MsgType)enpktrsp.msgType == MsgType.ACK)
                                                        {
                                                            // The power transfer phase is found by a PCP packet
                                                            // with final argument 0.
                                                            QIPhaseControl ccphase2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.PCP_pkt, 0);
                                                            if (ccphase2 != null)
                                                            {
                                                                //tester should send EPT/rep in power transfer phase
                                                                QIMsg eptpkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(ccphase2.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.P_EPTCode, 12);
                                                                // Looks in power transfer for an End_Power_Transfer
                                                                // message whose P_EPTCode matches 12; subTest5's
                                                                // title calls it EPT/re.
                                                                if (eptpkt != null)
                                                                {
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest5, eptpkt, string.Format("Tester sent {0} packet at {1}", eptpkt.msgType, StaticHelpers.FormatTime(eptpkt.dStartTime, Units.MICRO)));
                                                                    subTest5.UpdateTestResult(TestResult.PASS);
                                                                    testobj.AddTest(subTest5);
                                                                    // Unlike the first ID & configuration lookup, this
                                                                    // one is keyed on MsgType.PCP_pkt with final
                                                                    // argument 1 instead of Identification with 0.
                                                                    QIPhaseControl NegPCPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.PCP_pkt, 1); //ID and cfg phase should start from second PCP
                                                                    if (NegPCPhase != null)
                                                                    {
                                                                        // The second phase's ID packet is found the same way
                                                                        // as the first, by the Identification type and
                                                                        // P_Header.
                                                                        QIMsg Idpkt1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(NegPCPhase.qIMsgs, MsgType.Identification, MsgDecodedEnum.P_Header); //IDp packet was transmitted with offset = 0
                                                                        if (Idpkt1 != null)
                                                                        {
                                                                            // The content checked is the 360 kHz ID packet Idpkt1.
                                                                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(subTest6, Idpkt1); //Verify the ID packet captured in the 360khz ID phase
                                                                            // Added with whatever
                                                                            // Verify_MPP_IdentificationPacket recorded on it.
                                                                            // Only a missing phase or a missing packet leads to
                                                                            // the Error branches below.
                                                                            testobj.AddTest(subTest6);

                                                                            // The XID packet is taken from the same second ID &
                                                                            // configuration phase.
                                                                            QIMsg XIDpkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(NegPCPhase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.P_XID);
                                                                            if (XIDpkt != null)
                                                                            {
                                                                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(subTest7, XIDpkt);
                                                                                testobj.AddTest(subTest7);
                                                                                //Ptx should request for tester's xid
                                                                                QIPhaseControl pp = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.PCP_pkt, 1);
                                                                                // The second negotiation is found with final
                                                                                // argument 1, the same as the second ID &
                                                                                // configuration lookup. The first negotiation used
                                                                                // 0.
                                                                                if (pp != null)
                                                                                {
                                                                                    // Takes the last Get_Request in that negotiation
                                                                                    // whose P_GetPktDataType matches 0.
                                                                                    QIMsg getreq = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(pp.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.P_GetPktDataType, 0); //RID & XID should be requested as per ETA-spec
                                                                                    if (getreq != null)
                                                                                    {
                                                                                        // The response to that request is searched in the
                                                                                        // same phase. The response, not the request, is what
                                                                                        // gets verified as the PTx extended identification
                                                                                        // packet.
                                                                                        QIMsg getReqPcrsp = ObjComm.obj_MPPhelper.GetQImessageResponse(pp.qIMsgs, getreq, MsgDecodedEnum.P_Response); //RID & XID should be requested as per ETA-spec
                                                                                        if (getReqPcrsp != null)
                                                                                        {
                                                                                            // No explicit PASS is set here, so subTest9's result
                                                                                            // comes from this verification and the mapping call
                                                                                            // that follows.
                                                                                            ObjComm.obj_MPPhelper.Verify_ExtendedPowerTransmitter_IdentificationPacket(subTest9, getReqPcrsp);
                                                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest9, getReqPcrsp, string.Format("PTX sent{0} at{1} ", getReqPcrsp.msgType, StaticHelpers.FormatTime(getReqPcrsp.dStartTime, Units.MICRO)));
                                                                                        }
                                                                                        else { subTest9.UpdateTestResult(TestResult.Error); }
                                                                                        // Added on both paths: with the verified response,
                                                                                        // or as Error with no description when no response
                                                                                        // was found.
                                                                                        testobj.AddTest(subTest9);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // A missing Get_Request is reported as Error with a
                                                                                        // user-facing description, unlike a missing
                                                                                        // response.
                                                                                        subTest9.UpdateTestResult(TestResult.Error);
                                                                                        subTest9.UpdateTestDesc("Get Request XID packet was not found, verify setup & rerun", DescType.User);
                                                                                        testobj.AddTest(subTest9);
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    // Without the second negotiation, subTest9 is
                                                                                    // reported as Error and the Get_Request search is
                                                                                    // skipped.
                                                                                    subTest9.UpdateTestResult(TestResult.Error);
                                                                                    subTest9.UpdateTestDesc("360KHZ Negotiation is missing, verify setup & rerun", DescType.User);
                                                                                    testobj.AddTest(subTest9);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                // A missing XID in the second phase stops the chain
                                                                                // before any negotiation check, so subTest9 is never
                                                                                // added.
                                                                                subTest7.UpdateTestResult(TestResult.Error);
                                                                                subTest7.UpdateTestDesc("Extended id packet missing in 360khz MPP Power Negotiation", DescType.User);
                                                                                testobj.AddTest(subTest7);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // The ID packet is missing even though the second ID
                                                                            // & configuration phase was found.
                                                                            subTest6.UpdateTestResult(TestResult.Error);
                                                                            subTest6.UpdateTestDesc("ID packet missing in 360khz MPP Power Negotiation", DescType.User);
                                                                            testobj.AddTest(subTest6);
                                                                        }
                                                                    }
                                                                    else //wait for ID and cfg ph to start from 2nd PCP
                                                                    {
                                                                        // The second ID & configuration phase was not found,
                                                                        // so subtests 6 through 9 stop here.
                                                                        subTest6.UpdateTestResult(TestResult.Error);
                                                                        subTest6.UpdateTestDesc("Identification & configuration phase is missing in 360KHZ ", DescType.User);
                                                                        testobj.AddTest(subTest6);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Power transfer was found, but no EPT message with
                                                                    // the expected code was found.
                                                                    subTest5.UpdateTestResult(TestResult.Error);
                                                                    subTest5.UpdateTestDesc("EPT/rep packet was not found", DescType.User);
                                                                    testobj.AddTest(subTest5);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // No power transfer phase followed, so the EPT check
                                                                // is skipped.
                                                                subTest5.UpdateTestResult(TestResult.Error);
                                                                subTest5.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun", DescType.User);
                                                                testobj.AddTest(subTest5);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // A response to SRQ/EndNeg exists but is not ACK.
                                                            subTest5.UpdateTestResult(TestResult.Error);
                                                            subTest5.UpdateTestDesc("PTx failed to respond ACK for SRQ/EndNeg Packet packet", DescType.User);
                                                            testobj.AddTest(subTest5);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // No response to SRQ/EndNeg was found at all.
                                                        subTest5.UpdateTestResult(TestResult.Error);
                                                        subTest5.UpdateTestDesc("PTx failed to respond ACK for SRQ/EndNeg packet", DescType.User);
                                                        testobj.AddTest(subTest5);
                                                    }
                                                }
                                                else
                                                {
                                                    // The end-negotiation request is missing, so its
                                                    // response and the later phases are never checked.
                                                    subTest5.UpdateTestResult(TestResult.Error);
                                                    subTest5.UpdateTestDesc("SRQ/EndNeg Packet was not found, verify setup and rerun", DescType.User);
                                                    testobj.AddTest(subTest5);
                                                }
                                            }
                                            else
                                            {
                                                // The SRQ/freqsel response exists but is not ACK.
                                                subTest4.UpdateTestResult(TestResult.Error);
                                                subTest4.UpdateTestDesc("PTx failed to respond ACK for SRQ/Freqsel packet", DescType.User);
                                                testobj.AddTest(subTest4);
                                            }
                                        }
                                        else
                                        {
                                            // No response to SRQ/freqsel was found.
                                            subTest4.UpdateTestResult(TestResult.Error);
                                            subTest4.UpdateTestDesc("PTx failed to respond for SRQ/Freqsel packet", DescType.User);
                                            testobj.AddTest(subTest4);
                                        }
                                    }
                                    else
                                    {
                                        // This is the only FAIL in the chain. Every other break in
                                        // the chain reports Error.
                                        subTest3.UpdateTestResult(TestResult.FAIL);
                                        subTest3.UpdateTestDesc("Preferred frequency not set to 360khz in SRQ/freqsel packet", DescType.User);
                                        testobj.AddTest(subTest3);
                                    }
                                }
                                else
                                {
                                    // The negotiation phase exists but contains no matching
                                    // power-control request.
                                    subTest3.UpdateTestResult(TestResult.Error);
                                    subTest3.UpdateTestDesc("SRQ/FreqSelection packet was not found", DescType.User);
                                    testobj.AddTest(subTest3);
                                }
                            }
                            else
                            {
                                // Without the first negotiation, only subtests 1 to 3 can appear
                                // in the results.
                                subTest3.UpdateTestResult(TestResult.Error);
                                subTest3.UpdateTestDesc("Negotiation phase was not found, Verify the setup & rerun ", DescType.User);
                                testobj.AddTest(subTest3);
                            }
                        }
                        else
                        {
                            // An ID packet was found, but the first phase holds no XID packet.
                            subTest2.UpdateTestResult(TestResult.Error);
                            subTest2.UpdateTestDesc("XID packet not found in ID & CFG, verify setup and rerun", DescType.User);
                            testobj.AddTest(subTest2);
                        }
                    }
                    else
                    {
                        // The phase was found but holds no ID packet, and the same description is
                        // reused here.
                        subTest1.UpdateTestResult(TestResult.Error);
                        subTest1.UpdateTestDesc("Identification and Configuration Phase was not found, verify setup and rerun", DescType.User);
                        testobj.AddTest(subTest1);
                    }
                }
                else
                {
                    // This branch is reached when GetExpectedQIphase returned null for the first
                    // ID & configuration phase.
                    subTest1.UpdateTestResult(TestResult.Error);
                    subTest1.UpdateTestDesc("Identification and Configuration Phase was not found, verify setup and rerun", DescType.User);
                    testobj.AddTest(subTest1);
                }
            }
            catch (Exception Ex)
            {
                // Logs the exception with the TestId and the method name. The overall result is
                // not changed here, so ValidateTest goes on to call UpdateTestResult with whatever
                // the already-added subtests left.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + Ex);
            }
            return success;
        }
    }
}
