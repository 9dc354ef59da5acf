/*
 * Runs one power-transmitter negotiation test in two stages. ExecuteTestcase drives the tester and
 * stores a capture of negotiation traffic. ValidateTest grades that capture afterwards, so it must
 * run after ExecuteTestcase on the same instance. ValidateSubTest finds the negotiation phase and
 * walks a fixed seven-packet SRQ chain (fsk, gp, rep, rp, rpr, a second gp, then en), looking each
 * one up from the index of the previous packet. It then checks whether SRQ/en was acknowledged.
 * AddStatusMsgs supplies the operator prompts used while waiting for the packets.
 */
using System;

using System.Collections.Generic;

using AppFrameWork;

using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Negotiation_Phase_Tests
{
    /// <summary>
    /// The overrides share data only through qIvalidationhelpers. ExecuteTestcase adds a capture
    /// and ValidateTest reads its first element.
    /// </summary>
    class TEST_PTX_CPX_NEG_S10_ACK_003 : TCExecutionAbstract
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

            // Only a selected test drives the tester. An unselected test skips capture entirely,
            // so qIvalidationhelpers stays empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //QQQSE_33472 - support for Negotiation packet must have dependency on spec version - starts
                ObjComm.StartTestCase_V_1_3(36, CoilType.COIL_ENUM_WINDUCT_1W_WIRELESS, SectionID.CURRENT_V2_0_0);

                //QQQSE_33472 - support for Negotiation packet must have dependency on spec version - ends
                ObjComm.Pol_UserInteractions(TestAction.ACTION_QI_WPT_POL_SET_SPEC_POL_COIL_VALUES, CoilType.COIL_ENUM_WINDUCT_1W);
                // Coil values are set first, then message monitoring starts with the wireless coil
                // type.
                ObjComm.Pol_UserInteractions(TestAction.ACTION_QI_WPT_POL_SEND_MSG_MONITOR, CoilType.COIL_ENUM_WINDUCT_1W_WIRELESS);
                // Waits for negotiation packets with the prompts from AddStatusMsgs. The numeric
                // limits and update count are passed through unchanged.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is stored even if the wait ended early, so missing packets are
                // reported per step during validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            // Runs on every path, matching the Start_Service call above.
            ObjComm.Stop_Service(testCase.TestId);
            return retval;
        }

        public override bool ValidateTest()
        {
            bool retval = false;
            // An empty list means execution stored no capture.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first stored capture is graded, and its child results go under the
                // test's own result object.
                retval = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result the object currently holds after the child results are
                // added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // A result still at NOT_RUN is left untouched. An unselected test is therefore not
                // reported as a technical failure, while any other result with no capture is.
                if (testCase.TestResultObject.TestResult != TestResult.NOT_RUN)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.TEST_FAILED_TECHNICAL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            return retval;
        }

        /// <summary>
        /// Grades one capture. The first missing packet turns the sequence result into a technical
        /// failure naming that packet, and nothing after it in the chain is examined.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;
            try
            {
                // One child result per stage. Only the stages reached are attached to qITest.
                QITestResult qiTestNS1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": " + "Verify Negotiation Phase", 2);
                QITestResult qiTestNS2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": " + "Verify Inserted Packet sequence", 3);
                QITestResult qiTestNS3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": " + "Validate Inserted Packet sequence", 4);
                QITestResult qiTestNS4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": " + "Verify Response of SRQ/en data packet", 5);
                QIPhaseControl Phase_NS_list = null;
                QIPhaseControl Phase_NS = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.WPT_CPX_PHASE);
                // If a CPX phase exists, the negotiation packets come from the IEC phase before it
                // by index. Otherwise an IEC phase holding a negotiation packet with selector 0 is
                // sought, first with the flag true and then with false.
                if (Phase_NS != null)
                    Phase_NS_list = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.WPT_PT_IEC_PHASE, Phase_NS.index);
                else if (ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.WPT_PT_IEC_PHASE, MsgType.QI_WPT_CPX_NEGOTIATIONS, 0, MsgDecodedEnum.QI_WPT_CPX_PAYLOAD_CONFIGURATION, true) != null)
                    Phase_NS_list = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.WPT_PT_IEC_PHASE, MsgType.QI_WPT_CPX_NEGOTIATIONS, 0, MsgDecodedEnum.QI_WPT_CPX_PAYLOAD_CONFIGURATION, true);
                else
                    Phase_NS_list = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.WPT_PT_IEC_PHASE, MsgType.QI_WPT_CPX_NEGOTIATIONS, 0, MsgDecodedEnum.QI_WPT_CPX_PAYLOAD_CONFIGURATION, false);

                // Null means none of the three phase lookups succeeded.
                if (Phase_NS_list != null)
                {
                    qiTestNS1.UpdateTestResult(TestResult.PASS);
                    // Attaching NS1 here keeps it in the report even if a later step throws.
                    qITest.AddTest(qiTestNS1, true);
                    List<QIMsg> qiMsgsList = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(Phase_NS_list.qIMsgs, MsgType.QI_WPT_CPX_NEGOTIATIONS);
                    // One variable per packet in chain order. Each lookup after SRQ/fsk passes the
                    // previous packet's iMsgInd, so each match depends on where the last one was
                    // found.
                    QIMsg qiMsgFSK = null, qiMsgGP1 = null, qiMsgRep = null, qiMsgRp = null, qiMsgRpr = null, qiMsgGP2 = null, qiMsgFEN = null;
                    //validate QI_WPT_CPX_FIRST_ENG_MODE_VAL
                    qiMsgFSK = ObjComm.objhelper.GetExpectedQIMessage(Phase_NS_list.qIMsgs, MsgType.QI_WPT_CPX_NEGOTIATIONS, MsgDecodedEnum.QI_WPT_CPX_PAYLOAD_CONFIGURATION, 3); //QI_WPT_CPX_NEGOTIATIONS may have more qimessages from both the conditions, so need to filter and get the desired message
                    // SRQ/fsk is found with selector 3 and no anchor. Its presence sets the
                    // sequence result to PASS, which any later missing packet overwrites with a
                    // technical failure.
                    if (qiMsgFSK != null && qiMsgFSK.msgType == MsgType.QI_WPT_CPX_NEGOTIATIONS)
                    {
                        qiTestNS2.UpdateTestResult(TestResult.PASS);
                        qiTestNS2.UpdateTestDesc("Tester sent SRQ/fsk at " + StaticHelpers.FormatTime(qiMsgFSK.dStartTime, Units.TIME_MS), -1); //QQQSE_42097
                                                                                                                                                  //QQQSE_43396 - Update PTx CPx SRQ verification - starts
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiTestNS2, qiMsgFSK.GlobalPktIndex, qiMsgFSK.dStartTime, qiMsgFSK.dStopTime);
                        // Both the sequence result and the packet-validation result are tied to
                        // SRQ/fsk's global index and times before its fields are verified.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiTestNS3, qiMsgFSK.GlobalPktIndex, qiMsgFSK.dStartTime, qiMsgFSK.dStopTime);
                        // SRQ/fsk gets the V2_0 verification, with two more arguments than the
                        // other packets' checks.
                        ObjComm.objhelper.VerifySpecificRequest_V2_0(qiTestNS3, qiMsgFSK, 3, -1, 3, 0, 0);
                        //QQQSE_43396 - Update PTx CPx SRQ verification - ends
                        QIMsg Response = ObjComm.objhelper.GetQImessageResponse(Phase_NS_list.qIMsgs, qiMsgFSK, MsgDecodedEnum.QI_WPT_CPX_ACK_OK);
                        // The chain goes on only if SRQ/fsk drew an ACK. Otherwise NS3 becomes a
                        // technical failure while NS2 stays PASS.
                        if (Response != null && Response.msgType == MsgType.QI_WPT_CPX_ACK_OK)
                        {//validate next command msg as in QQQSE-34743
                         //validate QI_WPT_CPX_SUBSEQUENT_ENG_MODE_VAL
                            qiMsgGP1 = ObjComm.objhelper.GetExpectedLastQIMessage(Phase_NS_list.qIMsgs, MsgType.QI_WPT_CPX_NEGOTIATIONS, MsgDecodedEnum.QI_WPT_CPX_PAYLOAD_CONFIGURATION, 1, qiMsgFSK.iMsgInd);
                            // Selector 1 finds the first SRQ/gp, searched from SRQ/fsk's index.
                            if (qiMsgGP1 != null)
                            {
                                qiTestNS2.UpdateTestDesc("Tester sent SRQ/gp at " + StaticHelpers.FormatTime(qiMsgGP1.dStartTime, Units.TIME_MS), -1);
                                //QQQSE_43396 - Update PTx CPx SRQ verification - starts
                                ObjComm.objhelper.VerifySpecificRequest(qiTestNS3, qiMsgGP1, 1, -1, 10, -1);
                                //QQQSE_43396 - Update PTx CPx SRQ verification - ends

                                //validate QI_WPT_CPX_RECTIFIED_POWER_TRANSFER
                                qiMsgRep = ObjComm.objhelper.GetExpectedLastQIMessage(Phase_NS_list.qIMsgs, MsgType.QI_WPT_CPX_NEGOTIATIONS, MsgDecodedEnum.QI_WPT_CPX_PAYLOAD_CONFIGURATION, 5, qiMsgGP1.iMsgInd);
                                // Selector 5 finds SRQ/rep, searched from the first SRQ/gp's
                                // index.
                                if (qiMsgRep != null)
                                {
                                    qiTestNS2.UpdateTestDesc("Tester sent SRQ/rep at " + StaticHelpers.FormatTime(qiMsgRep.dStartTime, Units.TIME_MS), -1);
                                    //QQQSE_43396 - Update PTx CPx SRQ verification - starts
                                    ObjComm.objhelper.VerifySpecificRequest(qiTestNS3, qiMsgRep, 5, -1, 62, -1);
                                    //QQQSE_43396 - Update PTx CPx SRQ verification - ends
                                                                                                                                        //validate QI_WPT_CPX_FIRST_ENG_DURATION_VAL
                                    qiMsgRp = ObjComm.objhelper.GetExpectedLastQIMessage(Phase_NS_list.qIMsgs, MsgType.QI_WPT_CPX_NEGOTIATIONS, MsgDecodedEnum.QI_WPT_CPX_PAYLOAD_CONFIGURATION, 4, qiMsgRep.iMsgInd);
                                    // Selector 4 finds SRQ/rp, searched from SRQ/rep's index.
                                    if (qiMsgRp != null)
                                    {
                                        qiTestNS2.UpdateTestDesc("Tester sent SRQ/rp at " + StaticHelpers.FormatTime(qiMsgRp.dStartTime, Units.TIME_MS), -1);
                                        //QQQSE_43396 - Update PTx CPx SRQ verification - starts
                                        ObjComm.objhelper.VerifySpecificRequest(qiTestNS3, qiMsgRp, 4, -1, 10, -1);
                                        //QQQSE_43396 - Update PTx CPx SRQ verification - ends

                                        //validate QI_WPT_CPX_RECTIFIED_POWER_MIN as in QQQSE_9493
                                        qiMsgRpr = ObjComm.objhelper.GetExpectedLastQIMessage(Phase_NS_list.qIMsgs, MsgType.QI_WPT_CPX_NEGOTIATIONS, MsgDecodedEnum.QI_WPT_CPX_PAYLOAD_CONFIGURATION, 2, qiMsgRp.iMsgInd);
                                        // Selector 2 finds SRQ/rpr, searched from SRQ/rp's index.
                                        if (qiMsgRpr != null)
                                        {
                                            qiTestNS2.UpdateTestDesc("Tester sent SRQ/rpr at " + StaticHelpers.FormatTime(qiMsgRpr.dStartTime, Units.TIME_MS), -1);
                                            //QQQSE-42097
                                            qiMsgGP2 = ObjComm.objhelper.GetExpectedLastQIMessage(Phase_NS_list.qIMsgs, MsgType.QI_WPT_CPX_NEGOTIATIONS, MsgDecodedEnum.QI_WPT_CPX_PAYLOAD_CONFIGURATION, 1, qiMsgRpr.iMsgInd);
                                            // Selector 1 again, now searched from SRQ/rpr's index,
                                            // finds the second SRQ/gp. Anchoring on SRQ/rpr keeps
                                            // the first SRQ/gp from being matched twice.
                                            if (qiMsgGP2 != null)
                                            {
                                                // The second SRQ/gp is verified with 16 where the
                                                // first used 10, so the two gp packets are checked
                                                // against different values.
                                                qiTestNS2.UpdateTestDesc("Tester sent SRQ/gp at " + StaticHelpers.FormatTime(qiMsgGP2.dStartTime, Units.TIME_MS), -1);
                                                //QQQSE_43396 - Update PTx CPx SRQ verification - starts
                                                ObjComm.objhelper.VerifySpecificRequest(qiTestNS3, qiMsgGP2, 1, -1, 16, -1);
                                                //QQQSE_43396 - Update PTx CPx SRQ verification - ends

                                                qiMsgFEN = ObjComm.objhelper.GetExpectedLastQIMessage(Phase_NS_list.qIMsgs, MsgType.QI_WPT_CPX_NEGOTIATIONS, MsgDecodedEnum.QI_WPT_CPX_PAYLOAD_CONFIGURATION, 0, qiMsgGP2.iMsgInd);
                                                // Selector 0 finds SRQ/en, searched from the second
                                                // SRQ/gp's index.
                                                if (qiMsgFEN != null)
                                                {
                                                    qiTestNS2.UpdateTestDesc("Tester sent SRQ/en at " + StaticHelpers.FormatTime(qiMsgFEN.dStartTime, Units.TIME_MS), -1);
                                                    //QQQSE_42097
                                                    qiTestNS2.UpdateTestDesc("Tester sent expected packet sequence i.e, SRQ/fsk SRQ/gp SRQ/rep SRQ/rp SRQ/rpr SRQ/gp SRQ/en ", -1);
                                                    // SRQ/en is verified with 4 as its second value.
                                                    ObjComm.objhelper.VerifySpecificRequest(qiTestNS3, qiMsgFEN, 0, 4, -1, -1);
                                                    // The ACK for SRQ/en is searched in the whole
                                                    // capture, qIvalidationhelper.qIMsgs, rather than
                                                    // the phase list.
                                                    QIMsg ResponseEN = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qiMsgFEN, MsgDecodedEnum.QI_WPT_CPX_ACK_OK);
                                                    if (ResponseEN != null)
                                                    {
                                                        // Any response type other than ACK is a FAIL. A
                                                        // missing response is a technical failure instead.
                                                        if (ResponseEN.msgType == MsgType.QI_WPT_CPX_ACK_OK)
                                                            qiTestNS4.UpdateTestResult(TestResult.PASS);
                                                        else
                                                            qiTestNS4.UpdateTestResult(TestResult.FAIL);
                                                        qiTestNS4.UpdateTestDesc("Response obtained for SRQ/en data packet is " + ResponseEN.msgType.ToString(), -1);
                                                        // Ties the response verdict to the response packet's
                                                        // global index and its start and stop times.
                                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiTestNS4, ResponseEN.GlobalPktIndex, ResponseEN.dStartTime, ResponseEN.dStopTime);
                                                    }
                                                    else
                                                    {
                                                        qiTestNS4.UpdateTestResult(TestResult.TEST_FAILED_TECHNICAL);
                                                        qiTestNS4.UpdateTestDesc("No Response obtained for SRQ/en data packet", -1);
                                                    }
                                                    // NS4 is attached only when SRQ/en was found, so it
                                                    // is missing from the report on every earlier stop.
                                                    qITest.AddTest(qiTestNS4, true);
                                                }
                                                else
                                                {
                                                    // This and each enclosing else branch records a
                                                    // technical failure for the first packet that was
                                                    // not found.
                                                    qiTestNS2.UpdateTestResult(TestResult.TEST_FAILED_TECHNICAL);
                                                    qiTestNS2.UpdateTestDesc("Tester unable to send SRQ/en, Verify the setup and rerun", -1);
                                                }

                                            }
                                            else
                                            {
                                                // Reached when the second SRQ/gp is missing. It uses
                                                // the same text as a missing first SRQ/gp.
                                                qiTestNS2.UpdateTestResult(TestResult.TEST_FAILED_TECHNICAL);
                                                qiTestNS2.UpdateTestDesc("Tester unable to send SRQ/gp, Verify the setup and rerun", -1);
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
                            // Reached when SRQ/fsk had no ACK. No later packet is searched.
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
                    // Without a phase, only NS1 is reported.
                    qiTestNS1.UpdateTestResult(TestResult.TEST_FAILED_TECHNICAL);
                    qiTestNS1.UpdateTestDesc("BSUT could not enter into Negotiation phase with SRQ/en packet, Verify the setup and rerun.", -1);
                    qITest.AddTest(qiTestNS1, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Results attached before the throw remain, and false
                // is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retval;
        }

        /// <summary>
        /// Builds one expected-packet entry for negotiation messages at step 1, with texts for
        /// arrival and for packets still missing. waitforvalidMsgs in ExecuteTestcase receives the
        /// result.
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
