/*
 * Runs a renegotiation test that asks the tester for repeated SRQ/en exchanges and then grades the
 * captured messages. ExecuteTestcase starts the service and configures the run with a Smartrng
 * parameter list. It then prompts the user to remove and reinsert the coil, waits for the status
 * messages from AddStatusMsgs, and stores the capture in qIvalidationhelpers. ValidateTest later
 * reads the first stored capture and passes it to ValidateSubTest. ValidateSubTest cuts out the
 * power transfer window, keeps the renegotiation sequences that hold a matching SRQ/en packet, and
 * sets five sub-results from their responses. ExecuteTestcase has to run before ValidateTest, or
 * validation finds no capture and reports the test as not executable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_RNG_S11_RNG_006 : TCExecutionAbstract
    {
        /// <summary>
        /// Stop_Service is called on both the selected and the unselected path, so the service
        /// started here is stopped either way.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool tStatus = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // Only a selected test case drives the coil and the capture. An unselected one just
            // starts and stops the service and adds no capture, which sends ValidateTest into its
            // not-executable branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType _userCoilTypes = CoilType.COIL_MG2_FR;
                List<byte> additonalParams = new List<byte>();

                // The list comes from EnumDecodeV_1_3 for Smartrng and replaces the empty list
                // created just above. The two bytes added below are appended after the decoded
                // bytes, in that order.
                additonalParams = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Smartrng, -1);

                additonalParams.Add(3);  // NumofTimes
                additonalParams.Add(17);  // state

                // The test is configured with the coil type and the parameter list before the user
                // is asked to handle the coil.
                ObjComm.StartTestCase_V_1_3(50,_userCoilTypes, SectionID.SEC_v_2_0, true, true,
                      additonalParams, false, -1, true, 0, false, false, -1,QISpecVersion.QI_2_1);

                // The coil is removed first and then inserted with the configured type. The
                // message wait below begins only after the insert prompt returns.
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_COIL, CoilType.Unknown, true,
                    true, false);


                ObjComm.Pol_UserInteractions(TestAction.INSERT_COIL, _userCoilTypes, true,
                    true, false);
                // Waits for the two status elements from AddStatusMsgs, counting from the current
                // firmware message update count, and only then collects the captured messages.
                ObjComm.waitforvalidMsgs(10 , 650, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The capture is wrapped with ComplianceSubtestEnum.NA and the coil type and then
                // appended. ValidateTest reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                      ComplianceSubtestEnum.NA, _userCoilTypes));

            }
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return tStatus;
        }

        /// <summary>
        /// Grades only the first stored capture. With no capture, the overall result becomes
        /// Test_CouldNotBeExecuted with a rerun hint.
        /// </summary>
        public override bool ValidateTest()
        {
            bool tStatus = false;

            if (qIvalidationhelpers.Count > 0)
            {
                tStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result to itself after ValidateSubTest has added its
                // sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Test_CouldNotBeExecuted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);

            }
            return tStatus;
        }

        /// <summary>
        /// Sub-results are numbered 1 to 5. When five or more matching sequences exist, they are
        /// added to qITest in the order 1, 5, 2, 4, 3. Otherwise only 1 and 3 are added, and with
        /// no power transfer phase only 1 is added.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool tStatus = false;

            try
            {
                QITestResult qITestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID
                    + " : Verify Power Transfer Phase", 1);
                QITestResult qITest_NEG_RESPONSE = new QITestResult(testCase.TestDetailsfromSpecVersion._testID
                    + " : Verify response for 1st inserted SRQ/en data packet", 2);
                QITestResult SEQ_OF_PACKET = new QITestResult(testCase.TestDetailsfromSpecVersion._testID
                    + " : Verify Sequence of packets", 3);
                QITestResult qITest_SEQ_OF_RESPONSE_SMARTRNG = new QITestResult(testCase.TestDetailsfromSpecVersion._testID
                    + " : Verify the response of SRQ/en from sequences", 4);
                QITestResult qITest_SRQ_FSK_SMARTRNG = new QITestResult(testCase.TestDetailsfromSpecVersion._testID
                    + " : Verify the response SRQ/fsk packet", 5);
                // Looks up the power transfer phase from the phase list, searching from index 0. A
                // null result skips every sequence check.
                QIPhaseControl qIPhaseControl_PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase,
                     0);
                if (qIPhaseControl_PT != null)
                {
                    List<QIMsg> QIMsgs_In_PT = null;
                    // The detection phase found after the power transfer phase's index closes the
                    // window. The window holds the messages from the first power transfer message
                    // to the first detection message, both inclusive. Without a later detection
                    // phase, the window runs to the end of the capture.
                    QIPhaseControl qIPhaseControl_D = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Detection,
                     qIPhaseControl_PT.index);
                    if (qIPhaseControl_D != null)
                        QIMsgs_In_PT = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= qIPhaseControl_PT.qIMsgs.First().dStartTime
                        && x.dStartTime <= qIPhaseControl_D.qIMsgs.First().dStartTime);
                    else
                        QIMsgs_In_PT = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= qIPhaseControl_PT.qIMsgs.First().dStartTime);

                    // QIMsgs_In_PT is passed as an out argument here, so the sequence search below
                    // uses the list that this call assigns.
                    ObjComm.objhelper.GetAttachToShutdownGroups(qIvalidationhelper, out QIMsgs_In_PT);

                    // Reaching a power transfer phase is enough for sub-result 1 to pass.
                    qITestResult.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestResult, true);
                    QIMsg SRQ_FSK_QIMSG = null;
                    
                    
                    // Keeps only the renegotiation sequences that contain an SRQ_EN packet
                    // carrying both a COMErrorCodes element equal to 3 and a NegotiatedPower
                    // element equal to 2. All other sequences are dropped before any counting.
                    List<List<QIMsg>> ALL_SEQ = ObjComm.objhelper.GetRenegotiateSequence(QIMsgs_In_PT);
                    ALL_SEQ = ALL_SEQ.Where(seq => seq.Any(msg => (msg.msgType == MsgType.SRQ_EN && msg.iMsgElements.Any(el => el.msgDecoded == MsgDecodedEnum.COMErrorCodes && el.ParamValue == 3)
                    && msg.iMsgElements.Any(el => el.msgDecoded == MsgDecodedEnum.NegotiatedPower && el.ParamValue == 2)))).ToList();
                    // At least five matching sequences are needed. With four, for example, the
                    // fallback below counts SRQ_FSK packets instead.
                    if(ALL_SEQ.Count > 4)
                    {
                        // This PASS is provisional. When five or more request pairs are built
                        // below, the ACK count overwrites it.
                        SEQ_OF_PACKET.UpdateTestResult(TestResult.PASS);
                        SEQ_OF_PACKET.UpdateTestDesc("Tester sent NEGO - SRQ/fsk - SRQ/en sequence for 5 times.", -1);
                        
                        // The SRQ/fsk verdict is set from each sequence in turn and stops at the
                        // first FSK packet that is not acknowledged. If no sequence has one, the
                        // sub-result is added without being set.
                        foreach (List<QIMsg> inner in ALL_SEQ)
                        {
                            SRQ_FSK_QIMSG = inner.Find(x => x.MsgDesc.Contains("FSK configuration"));
                            if (SRQ_FSK_QIMSG != null)
                            {
                                QIMsg response_SRQ_FSK = ObjComm.objhelper.GetQImessageResponse(QIMsgs_In_PT, SRQ_FSK_QIMSG, MsgDecodedEnum.NegotiatedPowerResponse);
                                if(response_SRQ_FSK != null)
                                {
                                    if (response_SRQ_FSK.msgType == MsgType.ACK)
                                        qITest_SRQ_FSK_SMARTRNG.UpdateTestResult(TestResult.PASS);
                                    else 
                                        qITest_SRQ_FSK_SMARTRNG.UpdateTestResult(TestResult.FAIL);
                                    qITest_SRQ_FSK_SMARTRNG.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}",response_SRQ_FSK.msgType,StaticHelpers.FormatTime(response_SRQ_FSK.dStartTime, Units.MILLI)), -1);
                                }
                                else
                                {
                                    qITest_SRQ_FSK_SMARTRNG.UpdateTestResult(TestResult.Test_CouldNotBeExecuted);
                                    qITest_SRQ_FSK_SMARTRNG.UpdateTestDesc("No response received for SRQ/fsk data packet", -1);
                                }
                                if (qITest_SRQ_FSK_SMARTRNG.TestResult != TestResult.PASS)
                                    break;
                            }
                            
                        }
                        qITest.AddTest(qITest_SRQ_FSK_SMARTRNG, true);

                        List<List<QIMsg>> ALL_SEQ_REQ = new List<List<QIMsg>>();

                        List<QIMsg> INNER_ALL_SEQ_REQ = new List<QIMsg>();
                        // Builds one list per sequence. Each list holds the sequence's End
                        // Negotiation packet and, when its immediate NegotiatedPowerResponse has
                        // category ACKATN, that response as well. Sequences without an End
                        // Negotiation packet are skipped, so ALL_SEQ_REQ can be shorter than
                        // ALL_SEQ.
                        for (int i = 0; i < ALL_SEQ.Count; i++)
                        {
                            QIMsg SRQ_EN_1 = ALL_SEQ[i].Find(x => x.MsgDesc.Contains("End Negotiation"));
                            if (SRQ_EN_1 != null)
                            {
                                INNER_ALL_SEQ_REQ.Add(SRQ_EN_1);
                                QIMsg SRQ_EN_1_response = ObjComm.objhelper.GetImmediateQImsg(ALL_SEQ[i],SRQ_EN_1,false,MsgDecodedEnum.NegotiatedPowerResponse);
                                if (SRQ_EN_1_response != null && SRQ_EN_1_response.msgCategory == MsgCategory.ACKATN)
                                    INNER_ALL_SEQ_REQ.Add(SRQ_EN_1_response);
                                ALL_SEQ_REQ.Add(INNER_ALL_SEQ_REQ);
                                // A new list is started after each add, so every pair is kept as a
                                // separate list.
                                INNER_ALL_SEQ_REQ = new List<QIMsg>();
                            }
                        }

                        // With fewer than five pairs this block is skipped. Sub-results 2 and 4
                        // are then added without being set, and the sequence check keeps its
                        // provisional PASS.
                        if(ALL_SEQ_REQ.Count > 4)
                        {
                            // A first pair with more than one element means a qualifying response
                            // was logged after the first SRQ/en, and index 1 holds that response.
                            if (ALL_SEQ_REQ[0].Count > 1)
                            {
                                if(ALL_SEQ_REQ[0][1].msgType == MsgType.ACK || ALL_SEQ_REQ[0][1].msgType == MsgType.ATN)
                                    qITest_NEG_RESPONSE.UpdateTestResult(TestResult.PASS);
                                else
                                    qITest_NEG_RESPONSE.UpdateTestResult(TestResult.FAIL);
                                qITest_NEG_RESPONSE.UpdateTestDesc(string.Format("Logged Response for 1st inserted SRQ/en is {0}", ALL_SEQ_REQ[0][1].msgType), -1);
                            }
                            else
                            {
                                qITest_NEG_RESPONSE.UpdateTestResult(TestResult.FAIL);
                                qITest_NEG_RESPONSE.UpdateTestDesc("No response for 1st inserted SRQ/en data packet", -1);
                            }

                            // Counts ACK and ATN responses across every pair, the first included,
                            // and exactly one is required. For five pairs where only the first was
                            // acknowledged, count_ACK is 1 and the check passes. An ACK in the
                            // second pair as well gives 2 and fails.
                            int count_ACK = 0;
                            for (int iteration_1 = 0; iteration_1 < ALL_SEQ_REQ.Count; iteration_1++)
                            {
                                for(int iteration_2 = 0; iteration_2 < ALL_SEQ_REQ[iteration_1].Count;iteration_2++)
                                {
                                    if (ALL_SEQ_REQ[iteration_1][iteration_2].msgType == MsgType.ACK || ALL_SEQ_REQ[iteration_1][iteration_2].msgType == MsgType.ATN)
                                        count_ACK++;
                                }
                            }
                            if (count_ACK > 1)
                            {
                                SEQ_OF_PACKET.UpdateTestResult(TestResult.FAIL);
                                SEQ_OF_PACKET.UpdateTestDesc("Tester seen more then 1 ACK response", -1);
                            }
                            else if (count_ACK == 0)
                            {
                                SEQ_OF_PACKET.UpdateTestResult(TestResult.FAIL);
                                SEQ_OF_PACKET.UpdateTestDesc("No ACK Response is observed", -1);
                            }
                            else
                            {
                                SEQ_OF_PACKET.UpdateTestResult(TestResult.PASS);
                                SEQ_OF_PACKET.UpdateTestDesc(string.Format("Tester seen {0} ACK response",count_ACK), -1);
                            }

                            // NAK counting starts at the second pair, so the first pair's response
                            // never counts. With five pairs, indices 1 to 4 are scanned, and one
                            // NAK in each gives 4, the lowest count that passes. The pairs hold
                            // only responses that passed the ACKATN category check.
                            int count_NAK = 0;
                            for (int iteration_1 = 1; iteration_1 < ALL_SEQ_REQ.Count; iteration_1++)
                            {
                                for(int iteration_2 = 0; iteration_2 <ALL_SEQ_REQ[iteration_1].Count;iteration_2++)
                                {
                                    if (ALL_SEQ_REQ[iteration_1][iteration_2].msgType == MsgType.NAK)
                                        count_NAK++;
                                }
                            }
                            if(count_NAK < 4)
                            {
                                qITest_SEQ_OF_RESPONSE_SMARTRNG.UpdateTestResult(TestResult.FAIL);
                                qITest_SEQ_OF_RESPONSE_SMARTRNG.UpdateTestDesc(string.Format("Tester seen less than 4 NAK responses",count_NAK), -1);
                            }
                            else
                            {
                                qITest_SEQ_OF_RESPONSE_SMARTRNG.UpdateTestResult(TestResult.PASS);
                                qITest_SEQ_OF_RESPONSE_SMARTRNG.UpdateTestDesc(string.Format("Tester seen upto {0} NAK responses", count_NAK), -1);
                            }

                        }
                        qITest.AddTest(qITest_NEG_RESPONSE, true);
                        qITest.AddTest(qITest_SEQ_OF_RESPONSE_SMARTRNG, true);
                    }
                    else
                    {
                        // This is the fallback when fewer than five matching sequences exist. More
                        // than four SRQ_FSK packets anywhere in the window is a FAIL; otherwise
                        // the sequence check is Test_CouldNotBeExecuted.
                        List<QIMsg> SRQ_FSK_packets = QIMsgs_In_PT.FindAll(x => x.msgType == MsgType.SRQ_FSK);
                        if(SRQ_FSK_packets.Count > 4)
                        {
                            SEQ_OF_PACKET.UpdateTestResult(TestResult.FAIL);
                            SEQ_OF_PACKET.UpdateTestDesc("Tester failed to receive ACK/ATN and upto 4 NAK sequence.", -1);
                        }
                        else
                        {
                            SEQ_OF_PACKET.UpdateTestResult(TestResult.Test_CouldNotBeExecuted);
                            SEQ_OF_PACKET.UpdateTestDesc("Tester failed to send NEGO - SRQ/fsk - SRQ/en sequence for 5 times.", -1);
                        }
                    }
                    // The sequence check is added last on both branches, after any verdict set
                    // above.
                    qITest.AddTest(SEQ_OF_PACKET , true);

                }
                else
                {
                    // Without a power transfer phase, only sub-result 1 is added, marked as not
                    // executable.
                    qITestResult.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.", -1);
                    qITestResult.UpdateTestResult(TestResult.Test_CouldNotBeExecuted);
                    qITest.AddTest(qITestResult, true);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and fail the test. Sub-results added before the error stay in
                // place, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
                qITest.UpdateTestResult(TestResult.FAIL);
                qITest.UpdateTestDesc("Could not validate the captured messages, verify setup and re-run");
            }
            return tStatus;

        }

        
        /// <summary>
        /// Lists the status messages that the capture wait looks for: a Renegotiate with order
        /// value 1, then an SRQ_EN with order value 2. Each is keyed to NegotiatedPowerResponse and
        /// carries texts for the received and the missing case.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsg = new List<StatusMessageElement>();

            StatusMessageElement smsg_D_1 = new StatusMessageElement(
                MsgType.Renegotiate, false, 1, MsgDecodedEnum.NegotiatedPowerResponse );
            smsg_D_1.strReceivedExpData = "BSUT entered into Negotiation Phase.";

            smsg_D_1.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";

            statusMsg.Add(smsg_D_1);

            StatusMessageElement smsg_D_2 = new StatusMessageElement(
               MsgType.SRQ_EN, false, 2, MsgDecodedEnum.NegotiatedPowerResponse);
            smsg_D_2.strReceivedExpData = "Tester sent SRQ data packet.";

            smsg_D_2.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";

            statusMsg.Add(smsg_D_2);

            // The element count passed along with the list is 2 here.
            return new StatusMessage(statusMsg, statusMsg.Count());
        }
    }
}
