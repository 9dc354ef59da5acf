/*
 * Drives one tester run in which the tester sends a sequence of SRQ general packets during the
 * negotiation phase, then judges that run. ExecuteTestcase proceeds only when
 * CommonHelper.PotentialPowerValue is at least 8. It starts the service, runs the place and remove
 * prompts, waits for the capture and stores it as a QIvalidationhelper. ValidateTest finds the
 * negotiation phase in that capture and walks the SRQ packets one by one, anchoring each search on
 * the previous packet's index, and adds sub-results to the test's result object. AddStatusMsgs
 * supplies the live status text shown while waiting.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// Implements iTestCase; the caller must set testCase before ExecuteTestcase, since both
    /// execution and validation read TestId and TestResultObject through it.
    /// </summary>
    internal class TD_8_3_43_TEST_PTX_CPX_NEG_S10_ACK_004 : iTestCase
    {
        /// <summary>
        /// Obtained in the constructor from GetTesterCommCfgObject(false); service control, capture
        /// and every packet lookup go through it and its objhelper.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase with one entry per captured run; ValidateTest reads only the
        /// first entry, and an empty list means nothing was captured or the test was skipped.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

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
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Creating the list here lets ValidateTest check Count without a null test, even when
        /// execution never added anything.
        /// </summary>
        public TD_8_3_43_TEST_PTX_CPX_NEG_S10_ACK_004()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Results are recorded through testCase.TestResultObject and qIvalidationhelpers rather
        /// than through the returned flag.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool status = false;


            // Power gate: with a value of 8 or more the run proceeds; below that, for example 5,
            // the else branch marks the result SKIPPED and nothing is captured, so ValidateTest
            // later leaves that result alone.
            if (CommonHelper.PotentialPowerValue >= 8)
            {
                //Start Service
                ObjComm.Start_Service(testCase.TestId, null, false, (int)SectionName.Section_223);
                //Intiate Pol based on the teststep selection
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Starts the tester scenario before the user prompts; Start_Service above and
                    // Stop_Service below sit outside the m_IsSelected check, so an unselected step
                    // still opens and closes the service but captures nothing.
                    ObjComm.StartTestCase_V_1_3(37, CoilType.HPA, SectionID.AUTO, false, true, null, false, -1, true, 0, false, false, -1);
                    // Prompts run in order, place the BSUT and then remove it; the capture wait
                    // below is reached only after both calls return.
                    ObjComm.Pol_UserInteractions(TestAction.ePlaceBSUT, CoilType.LPA, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.eRemoveBSUT, CoilType.HPA, true, true, false);

                    //Wait For Valid Pol Packet.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Getupdatedmsgs is read after waitforvalidMsgs returns and is stored with
                    // CoilType.HPA; ValidateTest uses this entry's QIPhaseControl and qIMsgs.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, CoilType.HPA));
                }
                //Stop Service
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            else //If testcase is not relevnt for PTX
            {
                // Marking SKIPPED here keeps ValidateTest from overwriting the result with Error,
                // because its empty-list branch leaves SKIPPED results untouched.
                testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                testCase.TestResultObject.UpdateTestDesc("Testecase is applicable to EPP PTx with Potential load power >= 8W");
            }
            return status;
        }

        /// <summary>
        /// With a capture, delegates to the overload for the first helper and then passes the
        /// resulting TestResult back through UpdateTestResult; without one, reports Error unless
        /// ExecuteTestcase already marked the test SKIPPED.
        /// </summary>
        public bool ValidateTest()
        {
            bool status = false;

            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                if (testCase.TestResultObject.TestResult != TestResult.SKIPPED)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }

            return status;
        }


        /// <summary>
        /// Adds up to four sub-results to qITest: the negotiation-phase check, the packet-sequence
        /// check, the per-packet field checks and, only when the final SRQ/en packet is found, the
        /// response check. Each packet lookup starts from the iMsgInd of the packet found before
        /// it, so the chain stops at the first missing packet and records Error under that packet's
        /// label.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                //Test Start
                QITestResult testCase_Negotiation_Phase = new QITestResult("TD_8_3_43 : Verify Negotiation Phase", 2);
                // testdesc_negotiation collects the send time of each packet found, while
                // testdesc_Inserted is handed to every field check below; both are added to qITest
                // once the phase is found, whatever point the chain reaches.
                QITestResult testdesc_negotiation = new QITestResult("TD_8_3_43 : Verify Inserted Packet sequence", 3);
                QITestResult testdesc_Inserted = new QITestResult("TD_8_3_43 : Validate Inserted Packet sequence", 4);
                // testdescresp is added to qITest only when the SRQ/en packet is located, so a
                // broken chain yields no response entry.
                QITestResult testdescresp = new QITestResult("TD_8_3_43 : Verify Response of SRQ/en data packet", 5);

                //GetPhase with SRQ/en packet 
                AppFrameWork.QIPhaseControl QINegoPhase = null;

                // The phase is looked up in three tries. First comes a POWER phase, and if one
                // exists, the QI_NEG phase before its index. Otherwise the code takes a QI_NEG
                // phase containing an SRQ general packet decoded as SRQENDDATA with the last flag
                // true. Failing that, it runs the same search with the flag false.
                AppFrameWork.QIPhaseControl foundSection1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.POWER, 0, 0);

                if (foundSection1 != null)
                {
                    //Get the previous Negotiation phase
                    QINegoPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_NEG, foundSection1.index);
                }
                else if (ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_NEG, MsgType.kSRQ_General_Packet, 0, MsgDecodedEnum.QI_V_1_0_SRQENDDATA, true) != null)
                {
                    // Runs the same lookup as the condition above a second time to obtain the
                    // value, so any change to its arguments must be made in both calls.
                    QINegoPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_NEG, MsgType.kSRQ_General_Packet, 0, MsgDecodedEnum.QI_V_1_0_SRQENDDATA, true);
                }
                else
                {
                    QINegoPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_NEG, MsgType.kSRQ_General_Packet, 0, MsgDecodedEnum.QI_V_1_0_SRQENDDATA, false);
                }

                //chk the phase is found
                if (QINegoPhase != null)
                {
                    // Finding the phase passes this first sub-result and adds it to qITest at
                    // once, ahead of the sequence results.
                    testCase_Negotiation_Phase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(testCase_Negotiation_Phase);
                    //collect all SRQ/en packets in Negotiation phase
                    List<QIMsg> temp = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(QINegoPhase.qIMsgs, MsgType.kSRQ_General_Packet);

                    List<MsgType> SubSetOptions = new List<MsgType>() { MsgType.kGPCmd_Test_FSK, MsgType.kGPCmd_Test_Ping, MsgType.kGPCmd_Test_Replay, MsgType.kGPCmd_Test_LowPower };

                    // The first packet of the chain is looked up in the phase messages with the
                    // value 3.0; the msgType check repeats the type the lookup asked for.
                    var qiSrqFSK = ObjComm.objhelper.GetExpectedQIMessage(QINegoPhase.qIMsgs, MsgType.kSRQ_General_Packet, MsgDecodedEnum.QI_V_1_0_SRQENDDATA, 3.0);
                    if (qiSrqFSK != null &&  (qiSrqFSK.msgType == MsgType.kSRQ_General_Packet))
                    {
                        // testdesc_negotiation is set PASS as soon as the first packet is found;
                        // later branches mark it Error if a packet is missing, and each packet
                        // found appends its send time to the description.
                        testdesc_negotiation.UpdateTestResult(TestResult.PASS);
                        testdesc_negotiation.UpdateTestDesc("Tester sent SRQ/fsk at " + StaticHelpers.FormatTime(qiSrqFSK.dStartTime, Units.SECONDS));
                        // This first packet is checked with VerifySpecificRequest_V2_0, which
                        // takes one more argument than the VerifySpecificRequest calls used for
                        // the rest of the chain.
                        ObjComm.objhelper.VerifySpecificRequest_V2_0(testdesc_Inserted, qiSrqFSK, 0x3, -1, 0x3, 0x0, 0);
                        // The reply to the first packet is searched in the phase messages; the
                        // chain continues only when a reply exists and its numeric msgType equals
                        // 43751, otherwise testdesc_Inserted gets Error.
                        var qiSrqResponseFSK = ObjComm.objhelper.GetQImessageResponse(QINegoPhase.qIMsgs, qiSrqFSK, MsgDecodedEnum.QI_V_1_0_PTU_STATUS);

                        if (qiSrqResponseFSK != null && (int)qiSrqResponseFSK.msgType == 43751)
                        {
                            // Index and timing of the first packet are mapped onto
                            // testdesc_negotiation only on this path, after the reply check has
                            // succeeded.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(testdesc_negotiation, qiSrqFSK.GlobalPktIndex, qiSrqFSK.dStartTime, qiSrqFSK.dStopTime);

                            // Each next packet is searched from the previous packet's iMsgInd with
                            // its own value; the chain runs 1.0, 5.0, 4.0, 2.0, 1.0 and 0.0 for
                            // the labels gp, rep, rp, rpr, gp and en used in the descriptions.
                            var qiSrqGP = ObjComm.objhelper.GetExpectedLastQIMessage(QINegoPhase.qIMsgs, MsgType.kSRQ_General_Packet, MsgDecodedEnum.QI_V_1_0_SRQENDDATA, 1.0, qiSrqFSK.iMsgInd);

                            if (qiSrqGP != null)
                            {
                                testdesc_negotiation.UpdateTestDesc("Tester sent SRQ/gp at " + StaticHelpers.FormatTime(qiSrqGP.dStartTime, Units.SECONDS));
                                // Field checks on each packet go to testdesc_Inserted; the rpr
                                // packet found further down gets no such check.
                                ObjComm.objhelper.VerifySpecificRequest(testdesc_Inserted, qiSrqGP, 0x1, -1, 0x10, -1);
                                var qiSrqREP = ObjComm.objhelper.GetExpectedLastQIMessage(QINegoPhase.qIMsgs, MsgType.kSRQ_General_Packet, MsgDecodedEnum.QI_V_1_0_SRQENDDATA, 5.0, qiSrqGP.iMsgInd);

                                if (qiSrqREP != null)
                                {
                                    testdesc_negotiation.UpdateTestDesc("Tester sent SRQ/rep at " + StaticHelpers.FormatTime(qiSrqREP.dStartTime, Units.SECONDS));
                                    ObjComm.objhelper.VerifySpecificRequest(testdesc_Inserted, qiSrqREP, 0x5, -1, 0x3E, -1);
                                    var qiSrqRP = ObjComm.objhelper.GetExpectedLastQIMessage(QINegoPhase.qIMsgs, MsgType.kSRQ_General_Packet, MsgDecodedEnum.QI_V_1_0_SRQENDDATA, 4.0, qiSrqREP.iMsgInd);

                                    if (qiSrqRP != null)
                                    {
                                        testdesc_negotiation.UpdateTestDesc("Tester sent SRQ/rp at " + StaticHelpers.FormatTime(qiSrqRP.dStartTime, Units.SECONDS));
                                        ObjComm.objhelper.VerifySpecificRequest(testdesc_Inserted, qiSrqRP, 0x4, -1, 0xA, -1);
                                        var qiSrqRPR = ObjComm.objhelper.GetExpectedLastQIMessage(QINegoPhase.qIMsgs, MsgType.kSRQ_General_Packet, MsgDecodedEnum.QI_V_1_0_SRQENDDATA, 2.0, qiSrqRP.iMsgInd);

                                        if (qiSrqRPR != null)
                                        {
                                            testdesc_negotiation.UpdateTestDesc("Tester sent SRQ/rpr at " + StaticHelpers.FormatTime(qiSrqRPR.dStartTime, Units.SECONDS));
                                            var qiSrqGP2 = ObjComm.objhelper.GetExpectedLastQIMessage(QINegoPhase.qIMsgs, MsgType.kSRQ_General_Packet, MsgDecodedEnum.QI_V_1_0_SRQENDDATA, 1.0, qiSrqRPR.iMsgInd);

                                            if (qiSrqGP2 != null)
                                            {
                                                testdesc_negotiation.UpdateTestDesc("Tester sent SRQ/gp at " + StaticHelpers.FormatTime(qiSrqGP2.dStartTime, Units.SECONDS));
                                                ObjComm.objhelper.VerifySpecificRequest(testdesc_Inserted, qiSrqGP2, 0x1, -1, 0xA, -1);
                                                var qiSrqEND = ObjComm.objhelper.GetExpectedLastQIMessage(QINegoPhase.qIMsgs, MsgType.kSRQ_General_Packet, MsgDecodedEnum.QI_V_1_0_SRQENDDATA, 0.0, qiSrqGP2.iMsgInd);

                                                if (qiSrqEND != null)
                                                {
                                                    testdesc_negotiation.UpdateTestDesc("Tester sent SRQ/en at " + StaticHelpers.FormatTime(qiSrqEND.dStartTime, Units.SECONDS));
                                                    testdesc_negotiation.UpdateTestDesc("Tester sent expected packet sequence i.e, SRQ/fsk SRQ/gp SRQ/rep SRQ/rp SRQ/rpr SRQ/gp SRQ/en ");
                                                    ObjComm.objhelper.VerifySpecificRequest(testdesc_Inserted, qiSrqEND, 0x0, 3, -1, -1);
                                                    // The reply to SRQ/en is searched in the helper's
                                                    // whole captured qIMsgs, not only in the
                                                    // negotiation-phase messages used for the first
                                                    // packet's reply.
                                                    var qiSrqResp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qiSrqEND, MsgDecodedEnum.QI_V_1_0_PTU_STATUS);
                                                    if (qiSrqResp != null)
                                                    {
                                                        // Verdict: a reply whose numeric msgType is 43751
                                                        // passes, any other reply fails, and no reply at all
                                                        // is Error; when a reply exists, its type text,
                                                        // index and timing are recorded either way.
                                                        if ((int)qiSrqResp.msgType == 43751)
                                                            testdescresp.UpdateTestResult(TestResult.PASS);
                                                        else
                                                            testdescresp.UpdateTestResult(TestResult.FAIL);
                                                        testdescresp.UpdateTestDesc("Response obtained for SRQ/en data packet is " + qiSrqResp.msgType.ToString());
                                                        ModuleHelperTPR.Map_TestResult_Index_Timing(testdescresp, qiSrqResp.GlobalPktIndex, qiSrqResp.dStartTime, qiSrqResp.dStopTime);
                                                    }
                                                    else
                                                    {
                                                        testdescresp.UpdateTestResult(TestResult.Error);
                                                        testdescresp.UpdateTestDesc("No Response obtained for SRQ/en data packet");
                                                    }

                                                    qITest.AddTest(testdescresp);
                                                }
                                                else
                                                {
                                                    // Each else from here outward marks
                                                    // testdesc_negotiation Error and names the first
                                                    // packet in the chain that was not found.
                                                    testdesc_negotiation.UpdateTestResult(TestResult.Error);
                                                    testdesc_negotiation.UpdateTestDesc("Tester unable to send SRQ/en, Verify the setup and rerun");
                                                }
                                            }
                                            else
                                            {
                                                testdesc_negotiation.UpdateTestResult(TestResult.Error);
                                                    testdesc_negotiation.UpdateTestDesc("Tester unable to send SRQ/gp_2, Verify the setup and rerun");
                                                }
                                        }
                                        else
                                        {
                                            testdesc_negotiation.UpdateTestResult(TestResult.Error);
                                            testdesc_negotiation.UpdateTestDesc("Tester unable to send SRQ/rpr, Verify the setup and rerun");
                                        }
                                    }
                                    else
                                    {
                                        testdesc_negotiation.UpdateTestResult(TestResult.Error);
                                        testdesc_negotiation.UpdateTestDesc("Tester unable to send SRQ/rp, Verify the setup and rerun");
                                    }
                                }
                                else
                                {
                                    testdesc_negotiation.UpdateTestResult(TestResult.Error);
                                    testdesc_negotiation.UpdateTestDesc("Tester unable to send SRQ/rep, Verify the setup and rerun");
                                }
                            }
                            else
                            {
                                testdesc_negotiation.UpdateTestResult(TestResult.Error);
                                testdesc_negotiation.UpdateTestDesc("Tester unable to send SRQ/gp, Verify the setup and rerun");
                            }
                        }
                        else
                        {
                            // A missing or non-matching reply to the first packet marks
                            // testdesc_Inserted, so testdesc_negotiation is not downgraded on this
                            // path.
                            testdesc_Inserted.UpdateTestResult(TestResult.Error);
                            testdesc_Inserted.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                        }
                    }
                    else
                    {
                        // The first packet was not found, so the sequence sub-result is marked
                        // Error and no field checks run.
                        testdesc_negotiation.UpdateTestResult(TestResult.Error);
                        testdesc_negotiation.UpdateTestDesc("Tester unable to send SRQ/fsk, Verify the setup and rerun");
                    }
                    // Both sequence sub-results are added after the phase result, in this order,
                    // at whatever depth the chain stopped.
                    qITest.AddTest(testdesc_negotiation);
                    qITest.AddTest(testdesc_Inserted);
                }
                else
                {
                    // Without a negotiation phase only this sub-result is added, as Error, and no
                    // packet checks run.
                    testCase_Negotiation_Phase.UpdateTestResult(TestResult.Error);
                    testCase_Negotiation_Phase.UpdateTestDesc("BSUT could not enter into Negotiation phase with SRQ/en packet, Verify the setup and rerun.");
                    qITest.AddTest(testCase_Negotiation_Phase);

                }


                //TEST END
                return status;
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AUTO, testCase.TestId + " --> ValidateTest()" + ex); }

            // Reached after an exception, which the catch logs with the test id; sub-results
            // already added to qITest stay in place.
            return status;
        }

        /// <summary>
        /// Builds the status shown while waitforvalidMsgs runs: a single element watching for an
        /// SRQ general packet decoded as PTU_STATUS. It has one text for when the packets have been
        /// seen and one asking to adjust the coil while they have not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            StatusMessageElement msg = new StatusMessageElement(MsgType.kSRQ_General_Packet, false, 1, MsgDecodedEnum.QI_V_1_0_PTU_STATUS);
            msg.strReceivedExpData = "Tester sent sequence of SRQ data packets.";
            msg.strNotreceivedExpData = "Tester yet to send sequence of SRQ packets, please adjust the coil!";
            statusMsgs.Add(msg);
            return new StatusMessage(statusMsgs, 1);
        }
    }
}
