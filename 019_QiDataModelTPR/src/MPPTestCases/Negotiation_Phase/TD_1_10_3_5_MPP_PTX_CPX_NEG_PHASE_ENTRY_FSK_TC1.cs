/*
 * Checks how a transmitter under test moves from the FSK phase into negotiation, and how it
 * encodes its FSK replies there. ExecuteTestcase drives the tester through the shared
 * QI_TesterCommCfg object and stores the captured messages in a QIvalidationhelper, and
 * ValidateTest passes the first stored helper to ValidateSubtest. ValidateSubtest finds phases in
 * a chain: the FSK phase, then the negotiation phase, then a power phase holding
 * End_Power_Transfer, then the re-ping phase. Each search starts from the index of the phase found
 * before it. Each reply check pairs a request with its response and looks up the matching firmware
 * record in FWassersionMsgs; that subtest passes only when the record's F_switchingCycle is 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using TelroTraTPR;
using Newtonsoft.Json;

using AppFrameWork;
using LordeLix;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    public class TD_1_10_3_5_MPP_PTX_CPX_NEG_PHASE_ENTRY_FSK_TC1 : iTestCase
    {
        /// <summary>
        /// Shared tester communication object; every phase and message lookup in ValidateSubtest
        /// goes through its obj_MPPhelper.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Holds the captures added by ExecuteTestcase; an empty list sends ValidateTest to the
        /// manual-verification result and keeps ValidateSubtest from running.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Fetches the communication object and starts with no captures, so validation before
        /// execution yields Verify_Manually.
        /// </summary>
        public TD_1_10_3_5_MPP_PTX_CPX_NEG_PHASE_ENTRY_FSK_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Only a selected test drives the tester, but the service is started and stopped either
        /// way, so an unselected test leaves the helper list empty and returns false.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool blresult = false;

            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType ct = CoilType.TX2;
                // Runs the MPP sequence on the TX2 coil from qiInit; the interactions that follow
                // send ld_CHKPhase on TX1 and then ld_OPth on TX2.
                ObjComm.startTestCase_MPP(5, ct, MPP_TestCase_Phase.qiInit);
                ObjComm.Pol_UserInteractions(TestAction.ld_CHKPhase, CoilType.TX1);
                ObjComm.Pol_UserInteractions(TestAction.ld_OPth, ct);

                // Getupdatedmsgs is read only after this returns; the literal arguments, the
                // current iFWmsupdateCount and the empty StatusMessage are passed through
                // unchanged.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // The stored helper carries the coil and the Max_Expected_Limit kind along with
                // the messages; ValidateSubtest reads both its QIPhaseControl phase list and its
                // FWassersionMsgs.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Max_Expected_Limit, ct));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return blresult;
        }

        /// <summary>
        /// Returns false on every path, and the outcome lives in testCase.TestResultObject. Only
        /// the first helper is validated, even if several captures were added.
        /// </summary>
        public bool ValidateTest()
        {
            bool status = false;
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Applied after ValidateSubtest, so the object's current result is set again once
                // all subtests have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Verify_Manually);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify the setup and rerun.");
            }

            return status;
        }

        /// <summary>
        /// Builds eight subtest records up front, but each is added to testobj only when its branch
        /// is reached. Without an FSK phase only the first is recorded, and without a negotiation
        /// phase only the first three. An exception is logged with the test id, and the subtests
        /// already added stay in place.
        /// </summary>
        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool status = false;
            try
            {
                QiDataResultsModel.QITestResult subtestTc = new QiDataResultsModel.QITestResult($"TD_1_10_3_5 : Verify Major and Minor versions and Ext field", 1);
                QiDataResultsModel.QITestResult subtestTc1 = new QiDataResultsModel.QITestResult($"TD_1_10_3_5 : Verify XID selector, restricted and frequency change request bits", 2);
                QiDataResultsModel.QITestResult subtestTc4 = new QiDataResultsModel.QITestResult($"TD_1_10_3_5 : Verify BSUT entering negotiation phase", 3);
                QiDataResultsModel.QITestResult subtestTc3 = new QiDataResultsModel.QITestResult($"TD_1_10_3_5 : Verify Get[PTx XID] response switching cycle", 5);
                QiDataResultsModel.QITestResult subtestTc5 = new QiDataResultsModel.QITestResult($"TD_1_10_3_5 : Verify SRQ/freq selection response switching cycle", 9);
                QiDataResultsModel.QITestResult subtestTc6 = new QiDataResultsModel.QITestResult($"TD_1_10_3_5 : Verify SRQ/rep response switching cycle", 9);
                QiDataResultsModel.QITestResult subtestTc7 = new QiDataResultsModel.QITestResult($"TD_1_10_3_5 : Verify SRQ/en response switching cycle", 9);

                QiDataResultsModel.QITestResult subtestTc8 = new QiDataResultsModel.QITestResult($"TD_1_10_3_5 : Verify EPT/rep", 7);

                // The FSK phase search starts at index 0; a null result is reported as lost
                // communication on the first subtest and skips every later check.
                QIPhaseControl sqPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl,  Phase_Type.FSK,0);

                if (sqPhase != null)
                {
                    // Scenario[0]  
                    QIMsg sqQiMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(sqPhase.qIMsgs, MsgType.Identification, MsgDecodedEnum.ID);

                    // When the packet is found, the outcome comes only from
                    // Verify_MPP_IdentificationPacket with the literal expectations shown; the
                    // subtest is added whether or not the packet was found.
                    if (sqQiMsg != null)
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(subtestTc, sqQiMsg, 2, 0, -1, 1, -1, -1);
                    else
                    {
                        subtestTc.UpdateTestResult(TestResult.Verify_Manually);
                        subtestTc.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
                    }

                    testobj.AddTest(subtestTc, true);

                    //Scenario[1]Get XID Verification
                    QIMsg xid = ObjComm.obj_MPPhelper.GetExpectedQIMessage(sqPhase.qIMsgs, MsgType.Get_XIdentification, MsgDecodedEnum.qi_get_xid);
                    // Same pattern for the extended identification packet: when found, it goes to
                    // Verify_MPP_ExtendedIdentificationPacket with the literal expectations; when
                    // missing, the subtest is marked Verify_Manually.
                    if (xid != null)
                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(subtestTc1, xid, 254, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                    else
                    {
                        subtestTc1.UpdateTestResult(TestResult.Verify_Manually);
                        subtestTc1.UpdateTestDesc("XID packet was not found, Verify setup and rerun");
                    }
                    testobj.AddTest(subtestTc1, true);

                    //verify BSUT entering negoitantion phase

                    QIPhaseControl qIPhase_Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, sqPhase.index);
                    // Finding a negotiation phase in a search started at the FSK phase's index is
                    // itself the pass condition for the entry subtest, and the evidence mapped is
                    // the phase's first message.
                    if (qIPhase_Neg != null)
                    {
                        subtestTc4.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtestTc4, qIPhase_Neg.qIMsgs.First(), $"BSUT entered {qIPhase_Neg.PhaseType}.");
                        testobj.AddTest(subtestTc4, true);

                        // Takes the Get request matching qi_get_prop with the value 0 in the
                        // negotiation phase; its success response must be a plain GetResp before
                        // the switching-cycle lookup runs.
                        QIMsg qqMsg_per = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_Neg.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.qi_get_prop, 0);
                        if (qqMsg_per != null)
                        {

                            var itemStart = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_Neg.qIMsgs, qqMsg_per, MsgDecodedEnum.qi_get_resp_Success_Ack);
                            if (itemStart != null && itemStart.msgType == MsgType.GetResp)
                            {
                                // Looks up the firmware record tied to the response in
                                // FWassersionMsgs; a null result means no switching-cycle data was
                                // captured and gives Verify_Manually, not FAIL.
                                var sd = ObjComm.obj_MPPhelper.GetFOP_msgAfterFSK_Packet(itemStart, QIPktData.FWassersionMsgs, qIPhase_Neg.qIMsgs);
                                if (sd != null)
                                {
                                    // Only an F_switchingCycle of exactly 1 passes, so a record
                                    // holding 2 gives FAIL; the mapping text then picks its
                                    // wording from the result just set.
                                    subtestTc3.UpdateTestResult((sd.F_switchingCycle == 1) ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtestTc3, itemStart, $"{((subtestTc3.TestResult == TestResult.PASS) ? "Response message of Get request PTx XID was encoded" : "Response message of Get request PTx XID was not encoded")} in 128 cycles");

                                }
                                else
                                {
                                    subtestTc3.UpdateTestResult(TestResult.Verify_Manually);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtestTc3, itemStart, $"Switching cycle data was not found in 128KHz sequence");
                                }



                            }
                            else
                            {
                                subtestTc3.UpdateTestResult(TestResult.Verify_Manually);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtestTc3, qqMsg_per, "PTx failed to send extended power transmitter identification packet. Verify setup and Rerun.");
                            }
                        }
                        else
                        {
                            subtestTc3.UpdateTestResult(TestResult.Verify_Manually);
                            subtestTc3.UpdateTestDesc("GET request packet to get the PTx extended capabilities was not found. Verify setup and Rerun.");
                        }
                        testobj.AddTest(subtestTc3, true);

                        // Checks the last Set for Power_Control_Reg with the value 1, so if the
                        // request was repeated, only its final copy and that copy's reply are
                        // judged.
                        var srqfsq = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase_Neg.qIMsgs, MsgType.Set, MsgDecodedEnum.Power_Control_Reg, 1);
                        if (srqfsq != null)
                        {
                            var hasSelectors = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_Neg.qIMsgs,srqfsq, MsgDecodedEnum.qi_get_resp_Success_Ack);
                            if (hasSelectors != null)
                            {
                                // A reply of any type other than SetRespAck stops before the
                                // switching-cycle lookup and is marked Verify_Manually rather than
                                // FAIL.
                                if (hasSelectors.msgType == MsgType.SetRespAck)
                                {
                                    var itemStart = ObjComm.obj_MPPhelper.GetFOP_msgAfterFSK_Packet
                                     ( hasSelectors, QIPktData.FWassersionMsgs, qIPhase_Neg.qIMsgs);

                                    if (itemStart != null)
                                    {
                                        // Same rule as the Get response: an F_switchingCycle of 1
                                        // passes and any other value fails.
                                        subtestTc5.UpdateTestResult((itemStart.F_switchingCycle == 1) ? TestResult.PASS : TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtestTc5, hasSelectors,
                                            $"{((subtestTc5.TestResult == TestResult.PASS) ? "Response message of SRQ/Freq-sel encoded" : "Response message of SRQ/Freq-sel was not encoded")} in 128 cycles");
                                    }
                                    else
                                    {
                                        subtestTc5.UpdateTestResult(TestResult.Verify_Manually);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtestTc5, hasSelectors, $"Switching cycle data was not found in 128KHz sequence");
                                    }




                                }
                                else
                                {
                                    subtestTc5.UpdateTestResult(TestResult.Verify_Manually);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtestTc5, hasSelectors, "SRQ/freqsel response ACK not found");
                                }
                            }
                            else
                            {
                                subtestTc5.UpdateTestResult(TestResult.Verify_Manually);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtestTc5, srqfsq, "SRQ/freqsel response was not found. Verify setup and rerun.");
                            }
                        }
                        else
                        {
                            subtestTc5.UpdateTestResult(TestResult.Verify_Manually);
                            subtestTc5.UpdateTestDesc("SRQ/freqsel packet was not found. Verify setup and rerun.");
                        }
                        testobj.AddTest(subtestTc5, true);

                        // The SRQ/rep and SRQ/en checks both search the last
                        // Readonly_Power_Control Set and differ only in the value: 5 here, 0
                        // below.
                        var srqrep = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase_Neg.qIMsgs, MsgType.Set, MsgDecodedEnum.Readonly_Power_Control, 5);
                        if (srqrep != null)
                        {
                            var hasSelectors = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_Neg.qIMsgs, srqrep, MsgDecodedEnum.qi_get_resp_Success_Ack);
                            if (hasSelectors != null)
                            {
                                if (hasSelectors.msgType == MsgType.SetRespAck)
                                {
                                    var itemStart = ObjComm.obj_MPPhelper.GetFOP_msgAfterFSK_Packet(hasSelectors, QIPktData.FWassersionMsgs, qIPhase_Neg.qIMsgs);

                                    if (itemStart != null)
                                    {
                                        subtestTc6.UpdateTestResult((itemStart.F_switchingCycle == 1) ? TestResult.PASS : TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtestTc6, hasSelectors,
                                            $"{((subtestTc6.TestResult == TestResult.PASS) ? "Response message of SRQ/rep encoded" : "Response message of SRQ/rep was not encoded")} in 128 cycles");
                                    }
                                    else
                                    {
                                        subtestTc6.UpdateTestResult(TestResult.Verify_Manually);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtestTc6, hasSelectors, $"Switching cycle data was not found in 128KHz sequence");
                                    }
                                }
                                else
                                {
                                    subtestTc6.UpdateTestResult(TestResult.Verify_Manually);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtestTc6, hasSelectors, "SRQ/rep response ACK not found");
                                }
                            }
                            else
                            {
                                subtestTc6.UpdateTestResult(TestResult.Verify_Manually);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtestTc6, srqrep, "SRQ/rep response was not found. Verify setup and rerun.");
                            }
                            // Unlike the other subtests, this one is added only inside this
                            // branch, so no SRQ/rep record appears when the request is missing.
                            testobj.AddTest(subtestTc6, true);
                        }

                        var srqen = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase_Neg.qIMsgs, MsgType.Set, MsgDecodedEnum.Readonly_Power_Control, 0);
                        if (srqen != null)
                        {
                            var hasSelectors = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_Neg.qIMsgs, srqen, MsgDecodedEnum.qi_get_resp_Success_Ack);
                            if (hasSelectors != null)
                            {
                                if (hasSelectors.msgType == MsgType.SetRespAck)
                                {
                                    // Find returns the first phase in list order whose index is
                                    // higher than the negotiation phase's, or null when none
                                    // follows. Unlike the earlier lookups, this one hands that
                                    // phase to GetFOP_msgAfterFSK_Packet as an extra argument.
                                    var nextPhase = QIPktData.QIPhaseControl.Find(x => x.index > qIPhase_Neg.index);
                                    var itemStart = ObjComm.obj_MPPhelper.GetFOP_msgAfterFSK_Packet(hasSelectors, QIPktData.FWassersionMsgs, qIPhase_Neg.qIMsgs, nextPhase);

                                    if (itemStart != null)
                                    {
                                        // Passes only on an F_switchingCycle of 1; the mapping
                                        // text changes wording with the result just set.
                                        subtestTc7.UpdateTestResult((itemStart.F_switchingCycle == 1) ? TestResult.PASS : TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtestTc7, hasSelectors,
                                            $"{((subtestTc7.TestResult == TestResult.PASS) ? "Response message of SRQ/en encoded" : "Response message of SRQ/en was not encoded")} in 128 cycles");
                                    }
                                    else
                                    {
                                        subtestTc7.UpdateTestResult(TestResult.Verify_Manually);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtestTc7, hasSelectors, $"Switching cycle data was not found in 128KHz sequence");
                                    }
                                }
                                else
                                {
                                    subtestTc7.UpdateTestResult(TestResult.Verify_Manually);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtestTc7, hasSelectors, "SRQ/en response ACK was not found. Verify setup and rerun.");
                                }
                            }
                            else
                            {
                                subtestTc7.UpdateTestResult(TestResult.Verify_Manually);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtestTc7, srqen, "SRQ/freqsel response was not found. Verify setup and rerun.");
                            }
                        }
                        else
                        {
                            subtestTc7.UpdateTestResult(TestResult.Verify_Manually);
                            subtestTc7.UpdateTestDesc("SRQ/en packet was not found. Verify setup and rerun.");
                        }
                        testobj.AddTest(subtestTc7, true);

                        //Scenario- Verify EPT/rep
                        var epr128Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power, qIPhase_Neg.index, 0, MsgType.End_Power_Transfer);
                        // Requires a power phase, searched from the negotiation phase's index,
                        // that holds an End_Power_Transfer message; the subtest texts call it the
                        // 128 kHz power phase.
                        if (epr128Phase != null)
                        {
                            // Takes the last End_Power_Transfer matching power_Contrl_EPT with the
                            // value 12 in that phase; if none is found, the subtest gets
                            // Verify_Manually.
                            var EPtrep = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(epr128Phase.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.power_Contrl_EPT, 12);
                            if (EPtrep != null)
                            {
                                // A pass needs an identification and configuration phase, searched
                                // from the power phase's index, that holds a Ping; that phase's
                                // first message is mapped as evidence of the re-ping.
                                var reping360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, epr128Phase.index, 0, MsgType.Ping, 0);
                                if (reping360 != null)
                                {
                                    subtestTc8.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtestTc8, reping360.qIMsgs.First(), $"After EPT / rep PTx reping to 360KHz");
                                }
                                else
                                {
                                    subtestTc8.UpdateTestResult(TestResult.Verify_Manually);
                                    subtestTc8.UpdateTestDesc("Reping to 360kHz operating frequency was not found after EPT/rep PTx. Verify setup and rerun.");
                                }
                            }
                            else
                            {
                                subtestTc8.UpdateTestResult(TestResult.Verify_Manually);
                                subtestTc8.UpdateTestDesc("EPT/rep packet was not found. Verify setup and rerun.");
                            }
                        }
                        else
                        {
                            subtestTc8.UpdateTestResult(TestResult.Verify_Manually);
                            subtestTc8.UpdateTestDesc("Power phase at 128kHz operating frequency was not found. Verify setup and rerun.");
                        }
                        testobj.AddTest(subtestTc8, true);
                    }
                    else
                    {
                        // Without a negotiation phase none of the later subtests are recorded,
                        // only this one as Verify_Manually.
                        subtestTc4.UpdateTestResult(TestResult.Verify_Manually);
                        subtestTc4.UpdateTestDesc("BSUT did not enter negotiation phase. Verify setup and rerun.");
                        testobj.AddTest(subtestTc4, true);
                    }
                }
                else
                {
                    subtestTc.UpdateTestResult(TestResult.Verify_Manually);
                    subtestTc.UpdateTestDesc("Tester could not establish communication with BSUT. Verify setup and rerun.");
                    testobj.AddTest(subtestTc, true);
                }
            }
            catch (Exception ex)
            {
                // The exception text goes to the debug log prefixed with the test id; the method
                // still returns false and keeps any subtests added before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateSubtest()" + ex?.ToString());
            }

            return status;
        }
    }
}
