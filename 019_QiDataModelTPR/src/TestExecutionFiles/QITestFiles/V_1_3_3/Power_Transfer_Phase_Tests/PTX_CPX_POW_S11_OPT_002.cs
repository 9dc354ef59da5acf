/*
 * Runs one compliance case against the BSUT and then grades the captured packet log. When the case
 * is selected, ExecuteTestcase clears the tester and starts the scripted case with an extra
 * payload. It then drives the detection steps, waits for the packets listed by AddStatusMsgs and
 * stores the capture as one QIvalidationhelper. ValidateTest later passes the first stored capture
 * to ValidateSubTest. That method finds the power-transfer phase holding RP/0, counts the Charge
 * Status packets sent from the Ping Phase up to RP/0 and checks the Identification packet's
 * version, adding up to three sub-results to the case result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// ExecuteTestcase must run before ValidateTest, because qIvalidationhelpers is only filled at
    /// the end of a selected run.
    /// </summary>
    class PTX_CPX_POW_S11_OPT_002 : TCExecutionAbstract
    {
        /// <summary>
        /// Start_Service and Stop_Service bracket the run whether or not the case is selected. An
        /// unselected case therefore opens and closes the service but stores no capture, and
        /// ValidateTest then reports Tester_Internal_Errors.
        /// </summary>
        public override Boolean ExecuteTestcase()
        {
            Boolean iRetVal = false;
            ObjComm.Start_Service(testCase.TestId, null);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<byte> payload = new List<byte>();
                // The empty list from the line above is replaced by the bytes EnumDecodeV_1_3
                // returns for PTx_XPT_ID, and the byte 50 is appended after them. The whole list
                // is passed to StartTestCase_V_1_3 as AdditionalBytes.
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PTx_XPT_ID, -1);
                payload.Add((byte)50);
                // The previous case is cleared before StartTestCase_V_1_3, so the new case starts
                // from a cleared tester.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.StartTestCase_V_1_3(53, CoilType.Proximity_SizeMatch, SectionID.PLA, true, AdditionalBytes: payload);
                ObjComm.Pol_UserInteractions(TestAction.PerformAction, CoilType.Default);
                // The pause separates the PerformAction interaction with the default coil from the
                // start of detection with the size-matched proximity coil.
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.DeviceDetectionStart, CoilType.Proximity_SizeMatch);
                // Waits on the packet prompts built by AddStatusMsgs, starting from the current
                // iFWmsupdateCount. The capture is read on the next line only after this wait
                // returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is stored with the default ComplianceSubtestEnum and the same coil
                // type used for detection. ValidateTest reads only index 0 of qIvalidationhelpers.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.Proximity_SizeMatch));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return iRetVal;
        }
        /// <summary>
        /// Only qIvalidationhelpers[0] is graded. An empty list, as after an unselected run, marks
        /// the whole case Tester_Internal_Errors with a re-run note and does not call
        /// ValidateSubTest.
        /// </summary>
        public override bool ValidateTest()
        {
            Boolean iRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                iRetVal = ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Tester_Internal_Errors);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return iRetVal;
        }

        /// <summary>
        /// Builds sub-results with indices 0 (RP/0), 1 (Charge Status) and 2 (ID version) and adds
        /// them to qITest in that order. When no matching power-transfer phase or RP/0 packet is
        /// found, only sub-result 0 is added, marked FAIL. Every path returns false, so the outcome
        /// is carried by the sub-results.
        /// </summary>
        public override Boolean ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            Boolean iRetVal = false;
            try
            {
                QITestResult qitest_ExpECho_ChS_3_RP_0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 Packet", 0);
                QITestResult qitest_Tx_ChS_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Charge Status Packet", 1);
                QITestResult qitest_ID_ = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Minor version of ID Packet", 2);

                // Expect a power cycle of the BSUT followed by BSUT going into PT phase over at most two Power Transfer Phases
                QIPhaseControl qIPhase_Power_Transfer = ObjComm.objhelper.GetExpectedQIphase(
                                                                                qIvalidationhelper.QIPhaseControl,
                                                                                Phase_Type.Power_transfer_Phase,
                                                                                0,
                                                                                0,
                                                                                MsgType.RPo);
                if (qIPhase_Power_Transfer != null)
                {
                    // Sub-result 0 is set to PASS as soon as the phase is found, and is switched
                    // to FAIL below if the RP/0 packet cannot be taken from that phase.
                    qitest_ExpECho_ChS_3_RP_0.UpdateTestResult(TestResult.PASS);
                    QIMsg qIMsg_RP = ObjComm.objhelper.GetExpectedPacketfromPhase(
                                                                qIPhase: qIPhase_Power_Transfer,
                                                                expectedMsg: MsgType.RPo,
                                                                ICount: 1);
                    if (qIMsg_RP != null)
                    {
                        // The Power Transfer Phase in this test case has been expected to start with a configuration phase.  Hence the qIPhase_Ping will be the one before the Power Transfer Phase
                        QIPhaseControl qIPhase_Ping = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl,
                                                                                        Phase_Type.Ping_Phase,
                                                                                        qIPhase_Power_Transfer.index);
                        // Series of QIMsg s received from the Ping Phase (or from the start of the
                        // capture if there is none) up to the RP/0 packet
                        List<QIMsg> qIMsgs_Ping = qIvalidationhelper.qIMsgs.FindAll(x => (qIPhase_Ping == null || x.dStartTime >= qIPhase_Ping.qIMsgs.First().dStartTime) && x.dStartTime <= qIMsg_RP.dStartTime);
                        // The "0.##" format prints at most two decimals, so a start time of 4.567
                        // shows as 4.57 and 4.5 shows as 4.5.
                        qitest_ExpECho_ChS_3_RP_0.UpdateTestDesc("Tester sent RP/0 packet at " + qIMsg_RP.dStartTime.ToString("0.##"));
                        qITest.AddTest(qitest_ExpECho_ChS_3_RP_0);

                        // qIMsgs_Ping keeps each message whose start time lies between the Ping
                        // Phase's first message and the RP/0 packet, with both ends included. For
                        // example, with the ping start at 1.20 and RP/0 at 4.50, packets at 1.20,
                        // 3.00 and 4.50 stay and a packet at 4.60 is dropped. If the Ping Phase
                        // holds no messages, First() throws and the catch logs it, so sub-results
                        // 1 and 2 are never added.
                        List<QIMsg> qIMsg_ChS = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIMsgs_Ping, MsgType.Charge_Status);
                        // At least three Charge Status packets are needed. With only two, the
                        // sub-result becomes Tester_Internal_Errors and its text reads "Tester
                        // sent 2 CHS packets".
                        if (qIMsg_ChS.Count >= 3)
                        {
                            qitest_Tx_ChS_2.UpdateTestResult(TestResult.PASS);
                            // Attaches the first Charge Status packet's global index to the
                            // sub-result, passing its start time for both timing arguments.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(
                                qitest_Tx_ChS_2,
                                qIMsg_ChS.First().GlobalPktIndex,
                                qIMsg_ChS.First().dStartTime,
                                qIMsg_ChS.First().dStartTime);
                        }
                        else
                        {
                            qitest_Tx_ChS_2.UpdateTestResult(TestResult.Tester_Internal_Errors);
                        }
                        qitest_Tx_ChS_2.UpdateTestDesc("Tester sent " + qIMsg_ChS.Count + " CHS packets");
                        qITest.AddTest(qitest_Tx_ChS_2);
                        // The configuration lookup uses the same power-transfer index and does not
                        // depend on the Charge Status outcome, so sub-result 2 is graded even when
                        // sub-result 1 failed.
                        QIPhaseControl qIPhase_Cfg = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl,
                                                                                            Phase_Type.Identification_And_Configuration_Phase,
                                                                                            qIPhase_Power_Transfer.index);
                        if (qIPhase_Cfg != null)
                        {
                            // List.Find returns null when the phase has no Identification packet,
                            // and that null is passed on as is. The expected version given here is
                            // major 2, minor 1.
                            ObjComm.objhelper.VerifyIdentificationPacket(qitest_ID_,
                                                            qIMsg: qIPhase_Cfg.qIMsgs.Find(x => x.msgType == MsgType.Identification),
                                                            fIdPkt_time: -1,
                                                            iExpMajorVer: 2,
                                                            iExpMinorVer: 1,
                                                            iIdPkt_Ver: 0);
                        }
                        else
                        {
                            // A missing Identification and Configuration Phase is reported as a
                            // tester error rather than a FAIL.
                            qitest_ID_.UpdateTestDesc("BSUT could not enter into Configuration Phase.");
                            qitest_ID_.UpdateTestResult(TestResult.Tester_Internal_Errors);
                        }
                        qITest.AddTest(qitest_ID_);
                    }
                    else
                    {
                        // Tester did not send the RP/0 packet
                        qitest_ExpECho_ChS_3_RP_0.UpdateTestResult(TestResult.FAIL);
                        qitest_ExpECho_ChS_3_RP_0.UpdateTestDesc("Tester failed to send RP/0 Packet .");
                        qITest.AddTest(qitest_ExpECho_ChS_3_RP_0);
                    }
                }
                else
                {
                    // BSUT did not go to power transfer phase
                    qitest_ExpECho_ChS_3_RP_0.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.");
                    qitest_ExpECho_ChS_3_RP_0.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qitest_ExpECho_ChS_3_RP_0);
                }
            }
            catch (Exception ex)
            {
                // Any exception is written to the debug log with the test id and the method
                // returns false. Sub-results already added to qITest stay there, so a partial
                // result list can remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Enabled, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return iRetVal;
        }
        /// <summary>
        /// Lists the two packets the capture waits for: a Specific Request, then a Charge Status
        /// packet. Each entry carries the operator text to show once the packet has been seen and
        /// while it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listStatusMsgs = new List<StatusMessageElement>();
            listStatusMsgs.Add(new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.DECODED_ID_IDENTCFG_CHR) { strReceivedExpData = "Tester establishes Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!" });
            listStatusMsgs.Add(new StatusMessageElement(MsgType.Charge_Status, false, 2, MsgDecodedEnum.DECODED_ID_IDENTCFG_CHR) { strReceivedExpData = "Tester sent CHS data packet.", strNotreceivedExpData = "Tester yet to send CHS data packet, please adjust the coil!" });
            return new StatusMessage(listStatusMsgs, 2);
        }
    }
}
