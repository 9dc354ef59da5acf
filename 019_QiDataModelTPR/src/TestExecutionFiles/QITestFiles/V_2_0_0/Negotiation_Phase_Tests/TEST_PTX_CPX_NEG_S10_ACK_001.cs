/*
 * Runs one power-transmitter negotiation test in two stages. ExecuteTestcase drives the tester and
 * stores a capture of negotiation traffic. ValidateTest then grades that capture, so it must run
 * after ExecuteTestcase on the same instance. ValidateSubTest finds the negotiation phase and
 * walks a fixed chain of SRQ packets (fsk, gp, rep, rp, rpr, en), looking each one up from the
 * index of the one before. It then checks that SRQ/en drew an ACK. Verdicts go into up to four
 * child results, and AddStatusMsgs builds the operator prompts shown while waiting for the
 * packets.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Negotiation_Phase_Tests
{
    /// <summary>
    /// The overrides pass data only through qIvalidationhelpers. ExecuteTestcase fills it and
    /// ValidateTest reads its first element.
    /// </summary>
    class TEST_PTX_CPX_NEG_S10_ACK_001 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        { }

        /// <summary>
        /// Never blocks validation; it always returns true.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool retval = false;

            //QQQSE_31804: Successive SRQ Negotiation Packets fail for transmissions lasting for more than 30 secs,replication TID_710920
            ObjComm.Start_Service(testCase.TestId);

            // Only a selected test drives the tester and captures messages. An unselected test
            // still stops the service below, but qIvalidationhelpers stays empty, so ValidateTest
            // reports a technical failure.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //QQQSE_33472 - support for Negotiation packet must have dependency on spec version - starts
                ObjComm.StartTestCase_V_1_3(34, CoilType.COIL_ENUM_WINDUCT_1W_WIRELESS, SectionID.CURRENT_V2_0_0);

                //QQQSE_33472 - support for Negotiation packet must have dependency on spec version - ends
                ObjComm.Pol_UserInteractions(TestAction.ACTION_QI_WPT_POL_SET_SPEC_POL_COIL_VALUES, CoilType.COIL_ENUM_WINDUCT_1W);
                // Coil values are set first, then message monitoring begins with the wireless coil
                // type.
                ObjComm.Pol_UserInteractions(TestAction.ACTION_QI_WPT_POL_SEND_MSG_MONITOR, CoilType.COIL_ENUM_WINDUCT_1W_WIRELESS);
                // Waits for negotiation packets using the prompts from AddStatusMsgs. The numeric
                // limits and the update count are passed through as given.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Whatever was captured is wrapped and stored, even if the wait ended without
                // every packet, so an incomplete capture is reported step by step during
                // validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            // Runs whether or not the test was selected, matching the Start_Service call above.
            ObjComm.Stop_Service(testCase.TestId);
            return retval;
        }


        public override bool ValidateTest()
        {
            bool retval = false;
            // An empty list means execution stored no capture, for example when the test was not
            // selected.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first stored capture is graded. Child results are added to the test's
                // own result object.
                retval = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result the object holds now that the child results have been
                // added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No capture at all is treated as a setup problem rather than a device failure.
                testCase.TestResultObject.UpdateTestResult(TestResult.TEST_FAILED_TECHNICAL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return retval;
        }

        /// <summary>
        /// Grades one capture. When a packet is missing at any depth, the sequence result becomes a
        /// technical failure naming that packet, and the chain stops there. Later packets and the
        /// SRQ/en response are then never examined.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;
            try
            {
                // Four child results, one per stage. Only the stages actually reached are attached
                // to qITest.
                QITestResult qiTestNS1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": " + "Verify Negotiation Phase", 2);
                QITestResult qiTestNS2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": " + "Verify Inserted Packet sequence", 3);
                QITestResult qiTestNS3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": " + "Validate Inserted Packets ", 4);
                QITestResult qiTestNS4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": " + "Verify Response of SRQ/en data packet", 5);
                QIPhaseControl Phase_NS_list = null;
                //code changes made due to QQQSE_21213
                QIPhaseControl Phase_NS = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.WPT_CPX_PHASE);
                // If a CPX phase exists, the negotiation packets come from the IEC phase that
                // precedes it by index. Otherwise an IEC phase holding a negotiation packet with
                // selector 0 (the same selector used below for SRQ/en) is searched for, first with
                // the flag true and then with false as a fallback.
                if (Phase_NS != null)
                    Phase_NS_list = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.WPT_PT_IEC_PHASE, Phase_NS.index);
                else if (ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.WPT_PT_IEC_PHASE, MsgType.QI_WPT_CPX_NEGOTIATIONS, 0, MsgDecodedEnum.QI_WPT_CPX_PAYLOAD_CONFIGURATION, true) != null)
                    Phase_NS_list = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.WPT_PT_IEC_PHASE, MsgType.QI_WPT_CPX_NEGOTIATIONS, 0, MsgDecodedEnum.QI_WPT_CPX_PAYLOAD_CONFIGURATION, true);
                else
                    Phase_NS_list = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.WPT_PT_IEC_PHASE, MsgType.QI_WPT_CPX_NEGOTIATIONS, 0, MsgDecodedEnum.QI_WPT_CPX_PAYLOAD_CONFIGURATION, false);

                // Null here means none of the three lookups found a negotiation phase.
                if (Phase_NS_list != null)
                {
                    qiTestNS1.UpdateTestResult(TestResult.PASS);
                    // NS1 is attached at once, so it is kept even if a later step throws.
                    qITest.AddTest(qiTestNS1, true);
                    List<QIMsg> qiMsgsList = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(Phase_NS_list.qIMsgs, MsgType.QI_WPT_CPX_NEGOTIATIONS);
                    // One variable per packet in the expected order. Each later lookup passes the
                    // previous packet's iMsgInd, so each match depends on where the one before was
                    // found.
                    QIMsg qiMsgFSK = null, qiMsgGP1 = null, qiMsgRep = null, qiMsgRp = null, qiMsgRpr = null, qiMsgFEN = null;
                    //validate QI_WPT_CPX_FIRST_ENG_MODE_VAL
                    qiMsgFSK = ObjComm.objhelper.GetExpectedQIMessage(Phase_NS_list.qIMsgs, MsgType.QI_WPT_CPX_NEGOTIATIONS, MsgDecodedEnum.QI_WPT_CPX_PAYLOAD_CONFIGURATION, 3); //QI_WPT_CPX_NEGOTIATIONS may have more qimessages from both the conditions, so need to filter and get the desired message
                    // SRQ/fsk is found with selector 3 and no anchor. Finding it sets the sequence
                    // result to PASS, which a later missing packet overwrites with a technical
                    // failure.
                    if (qiMsgFSK != null && qiMsgFSK.msgType == MsgType.QI_WPT_CPX_NEGOTIATIONS)
                    {
                        qiTestNS2.UpdateTestResult(TestResult.PASS);

                        qiTestNS2.UpdateTestDesc("Tester sent SRQ/fsk packet at " + StaticHelpers.FormatTime(qiMsgFSK.dStartTime, Units.TIME_MS), -1); //QQQSE_42097
                        //QQQSE_43396 - Update PTx CPx SRQ verification - starts
                        ObjComm.objhelper.VerifySpecificRequest_V2_0(qiTestNS3, qiMsgFSK, 3, -1, 3, 0, 0);
                        // Ties the sequence result to the SRQ/fsk packet's global index and its
                        // start and stop times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiTestNS2, qiMsgFSK.GlobalPktIndex, qiMsgFSK.dStartTime, qiMsgFSK.dStopTime);
                        //QQQSE_43396 - Update PTx CPx SRQ verification - ends
                        QIMsg Response = ObjComm.objhelper.GetQImessageResponse(Phase_NS_list.qIMsgs, qiMsgFSK, MsgDecodedEnum.QI_WPT_CPX_ACK_OK);
                        // The chain continues only if SRQ/fsk was acknowledged with ACK. Otherwise
                        // the packet-validation result becomes a technical failure while the
                        // sequence result keeps its PASS.
                        if (Response != null && Response.msgType == MsgType.QI_WPT_CPX_ACK_OK)
                        {//Validating next consicutive message as per QQQSE_16104-QQQSE_32419 qiMsgFSK.iMsgInd+1
                         //validate QI_WPT_CPX_SUBSEQUENT_ENG_MODE_VAL
                            qiMsgGP1 = ObjComm.objhelper.GetExpectedLastQIMessage(Phase_NS_list.qIMsgs, MsgType.QI_WPT_CPX_NEGOTIATIONS, MsgDecodedEnum.QI_WPT_CPX_PAYLOAD_CONFIGURATION, 1, qiMsgFSK.iMsgInd);
                            // Selector 1 picks SRQ/gp, searched from SRQ/fsk's index.
                            if (qiMsgGP1 != null)
                            {
                                qiTestNS2.UpdateTestDesc("Tester sent SRQ/gp packet at " + StaticHelpers.FormatTime(qiMsgGP1.dStartTime, Units.TIME_MS), -1);
                                // Every packet check writes into qiTestNS3, so it gathers the
                                // verdicts for each packet reached.
                                ObjComm.objhelper.VerifySpecificRequest(qiTestNS3, qiMsgGP1, 1, -1, 10, -1);

                                //validate QI_WPT_CPX_RECTIFIED_POWER_TRANSFER
                                qiMsgRep = ObjComm.objhelper.GetExpectedLastQIMessage(Phase_NS_list.qIMsgs, MsgType.QI_WPT_CPX_NEGOTIATIONS, MsgDecodedEnum.QI_WPT_CPX_PAYLOAD_CONFIGURATION, 5, qiMsgGP1.iMsgInd);
                                // Selector 5 picks SRQ/rep, searched from SRQ/gp's index.
                                if (qiMsgRep != null)
                                {
                                    qiTestNS2.UpdateTestDesc("Tester sent SRQ/rep packet at " + StaticHelpers.FormatTime(qiMsgRep.dStartTime, Units.TIME_MS), -1);
                                    ObjComm.objhelper.VerifySpecificRequest(qiTestNS3, qiMsgRep, 5, -1, 62, -1);

                                    //validate QI_WPT_CPX_FIRST_ENG_DURATION_VAL
                                    qiMsgRp = ObjComm.objhelper.GetExpectedLastQIMessage(Phase_NS_list.qIMsgs, MsgType.QI_WPT_CPX_NEGOTIATIONS, MsgDecodedEnum.QI_WPT_CPX_PAYLOAD_CONFIGURATION, 4, qiMsgRep.iMsgInd);
                                    // Selector 4 picks SRQ/rp, searched from SRQ/rep's index.
                                    if (qiMsgRp != null)
                                    {
                                        qiTestNS2.UpdateTestDesc("Tester sent SRQ/rp packet at " + StaticHelpers.FormatTime(qiMsgRp.dStartTime, Units.TIME_MS), -1);
                                        ObjComm.objhelper.VerifySpecificRequest(qiTestNS3, qiMsgRp, 4, -1, 10, -1);

                                        //validate QI_WPT_CPX_RECTIFIED_POWER_MIN as in QQQSE_9493
                                        qiMsgRpr = ObjComm.objhelper.GetExpectedLastQIMessage(Phase_NS_list.qIMsgs, MsgType.QI_WPT_CPX_NEGOTIATIONS, MsgDecodedEnum.QI_WPT_CPX_PAYLOAD_CONFIGURATION, 2, qiMsgRp.iMsgInd);
                                        // Selector 2 picks SRQ/rpr, searched from SRQ/rp's index.
                                        if (qiMsgRpr != null)
                                        {
                                            qiTestNS2.UpdateTestDesc("Tester sent SRQ/rpr packet at " + StaticHelpers.FormatTime(qiMsgRpr.dStartTime, Units.TIME_MS), -1);
                                            qiMsgFEN = ObjComm.objhelper.GetExpectedLastQIMessage(Phase_NS_list.qIMsgs, MsgType.QI_WPT_CPX_NEGOTIATIONS, MsgDecodedEnum.QI_WPT_CPX_PAYLOAD_CONFIGURATION, 0, qiMsgRpr.iMsgInd);
                                            // Selector 0 picks SRQ/en, searched from SRQ/rpr's
                                            // index. Finding it completes the chain.
                                            if (qiMsgFEN != null)
                                            {
                                                qiTestNS2.UpdateTestDesc("Tester sent SRQ/en packet at " + StaticHelpers.FormatTime(qiMsgFEN.dStartTime, Units.TIME_MS), -1);
                                                // The full-sequence message goes onto NS1, which is
                                                // already attached.
                                                qiTestNS1.UpdateTestDesc("Tester sent expected packet sequence ie, SRQ/fsk SRQ/gp SRQ/rep SRQ/rp SRQ/rpr SRQ/en", -1);
                                                ObjComm.objhelper.VerifySpecificRequest(qiTestNS3, qiMsgFEN, 0, 3, -1, -1);
                                                // The ACK for SRQ/en is searched across the whole
                                                // capture in qIvalidationhelper.qIMsgs, not only the
                                                // phase list used for SRQ/fsk.
                                                QIMsg ResponseEN = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qiMsgFEN, MsgDecodedEnum.QI_WPT_CPX_ACK_OK);
                                                if (ResponseEN != null)
                                                {
                                                    // Any response other than ACK is a FAIL. No response
                                                    // at all is a technical failure instead.
                                                    if (ResponseEN.msgType == MsgType.QI_WPT_CPX_ACK_OK)
                                                        qiTestNS4.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        qiTestNS4.UpdateTestResult(TestResult.FAIL);
                                                    qiTestNS4.UpdateTestDesc("Response obtained for SRQ/en data packet is " + ResponseEN.msgType.ToString(), -1);
                                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qiTestNS4, ResponseEN.GlobalPktIndex, ResponseEN.dStartTime, ResponseEN.dStopTime);
                                                }
                                                else
                                                {
                                                    qiTestNS4.UpdateTestResult(TestResult.TEST_FAILED_TECHNICAL);
                                                    qiTestNS4.UpdateTestDesc("No Response obtained for SRQ/en data packet", -1);
                                                }

                                                // NS4 is attached only on this branch, so it is
                                                // absent from the report whenever SRQ/en was not
                                                // found.
                                                qITest.AddTest(qiTestNS4, true);
                                            }
                                            else
                                            {
                                                // This and each enclosing else branch marks the
                                                // sequence result as a technical failure for the
                                                // first packet that was not found.
                                                qiTestNS2.UpdateTestResult(TestResult.TEST_FAILED_TECHNICAL);
                                                qiTestNS2.UpdateTestDesc("Tester unable to send SRQ/en, Verify the setup and rerun", -1);
                                            }
                                        }

                                        else
                                        {
                                            qiTestNS2.UpdateTestResult(TestResult.TEST_FAILED_TECHNICAL);
                                            qiTestNS2.UpdateTestDesc("Tester unable to send SRQ/rpr, Verify the setup and rerun", -1);
                                        }
                                    }
                                    else
                                    {
                                        qiTestNS2.UpdateTestResult(TestResult.TEST_FAILED_TECHNICAL);
                                        qiTestNS2.UpdateTestDesc("Tester unable to send SRQ/rp, Verify the setup and rerun", -1);
                                    }
                                }
                                else
                                {
                                    qiTestNS2.UpdateTestResult(TestResult.TEST_FAILED_TECHNICAL);
                                    qiTestNS2.UpdateTestDesc("Tester unable to send SRQ/rep, Verify the setup and rerun", -1);
                                }
                            }
                            else
                            {
                                qiTestNS2.UpdateTestResult(TestResult.TEST_FAILED_TECHNICAL);
                                qiTestNS2.UpdateTestDesc("Tester unable to send SRQ/gp, Verify the setup and rerun", -1);
                            }
                        }
                        else
                        {
                            // Reached when SRQ/fsk had no ACK response. The later packets are not
                            // searched.
                            qiTestNS3.UpdateTestResult(TestResult.TEST_FAILED_TECHNICAL);
                            qiTestNS3.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet", -1);
                        }
                    }
                    else
                    {
                        qiTestNS2.UpdateTestResult(TestResult.TEST_FAILED_TECHNICAL);
                        qiTestNS2.UpdateTestDesc("Tester unable to send SRQ/fsk, Verify the setup and rerun", -1);
                    }
                    // NS2 and NS3 are attached on every path once a phase is found, whatever step
                    // the chain stopped at.
                    qITest.AddTest(qiTestNS2, true);
                    qITest.AddTest(qiTestNS3, true);
                }
                else
                {
                    // With no phase found, only NS1 is reported.
                    qiTestNS1.UpdateTestResult(TestResult.TEST_FAILED_TECHNICAL);
                    qiTestNS1.UpdateTestDesc("BSUT could not enter into Negotiation phase with SRQ/en packet, Verify the setup and rerun.", -1);
                    qITest.AddTest(qiTestNS1, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Child results attached before the throw remain, and
                // the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retval;
        }

        /// <summary>
        /// Builds a single expected-packet entry for negotiation messages at step 1, with texts for
        /// when the packets arrive and when they are still missing. The result is handed to
        /// waitforvalidMsgs in ExecuteTestcase.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> sList = new List<StatusMessageElement>();
            StatusMessageElement sMsgElem = new StatusMessageElement(MsgType.QI_WPT_CPX_NEGOTIATIONS, stepid: 1);
            sMsgElem.strReceivedExpData = "Tester sent sequence of SRQ data packets.";
            sMsgElem.strNotreceivedExpData = "Tester yet to send sequence of SRQ packets, please adjust the coil!";
            sList.Add(sMsgElem);
            return new StatusMessage(sList, 1);
        }

    }
}
