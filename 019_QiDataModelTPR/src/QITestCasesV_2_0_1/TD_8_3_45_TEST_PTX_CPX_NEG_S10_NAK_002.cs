/*
 * Executes and then judges a tester run in which a chain of SRQ general packets ends in SRQ/en,
 * where the reply type expected for SRQ/en differs from the one accepted for the first packet.
 * ExecuteTestcase has no power gate. It starts the service, runs the place and remove prompts when
 * the step is selected, waits for the capture and stores it as a QIvalidationhelper. ValidateTest
 * finds the negotiation phase, walks the packets from each previous packet's index and adds
 * sub-results to the test's result object; AddStatusMsgs supplies the live status text used while
 * waiting.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
     /// <summary>
     /// Implements iTestCase; testCase must be set before ExecuteTestcase, because TestId and
     /// TestResultObject are read through it in both execution and validation.
     /// </summary>
     internal class TD_8_3_45_TEST_PTX_CPX_NEG_S10_NAK_002 : iTestCase
    {
        /// <summary>
        /// Taken from GetTesterCommCfgObject(false) in the constructor; service control, capture
        /// and every packet lookup run through it and its objhelper.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds one entry per captured run; only the first is validated, and an empty list means
        /// the step was not selected or nothing was stored.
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
        /// Allocating the list here lets ValidateTest check Count without a null test.
        /// </summary>
        public TD_8_3_45_TEST_PTX_CPX_NEG_S10_NAK_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// There is no power check and no SKIPPED marking here, so an unselected step leaves the
        /// list empty and ValidateTest later reports Error.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool status = false;

            
            //Start Service
            ObjComm.Start_Service(testCase.TestId, null, false, (int)SectionName.Section_223);
            //Intiate Pol based on the teststep selection
            if (testCase.TestResultObject.m_IsSelected)
            {
                 // The scenario starts first, then the place and remove prompts, then the wait;
                 // Start_Service and Stop_Service sit outside the m_IsSelected check, so the
                 // service opens and closes either way.
                 ObjComm.StartTestCase_V_1_3(39, CoilType.HPA, SectionID.AUTO, false, true, null, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.ePlaceBSUT, CoilType.LPA, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.eRemoveBSUT, CoilType.HPA, true, true, false);

                //Wait For Valid Pol Packet.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Messages are read after the wait returns and stored with CoilType.HPA;
                // ValidateTest uses this entry's QIPhaseControl and qIMsgs.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, CoilType.HPA));
            }
            //Stop Service
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return status;
        }

        public bool ValidateTest()
        {
            bool status = false;

            // An empty list means no capture; Error is recorded whatever result was set before,
            // since this class has no skip path.
            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return status;
        }


        /// <summary>
        /// Adds the negotiation-phase result and, when the phase exists, the packet-sequence and
        /// field-check results, plus the response result only when SRQ/en is found. The chain has
        /// six packets, fsk, gp, rep, rp, rpr and en, each found from the previous packet's
        /// iMsgInd, so a missing packet ends the chain with Error under its label.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                //Test Start
                QITestResult testCase_Negotiation_Phase = new QITestResult("TD_8_3_45 : Verify Negotiation phase", 1);
                // testdesc_negotiation gathers send times; testdesc_Inserted takes every field
                // check and, on this method's failure paths, every Error for a missing packet.
                QITestResult testdesc_negotiation = new QITestResult("TD_8_3_45 : Verify Inserted Packet sequence", 2);
                QITestResult testdesc_Inserted = new QITestResult("TD_8_3_45 : Validate Inserted Packets ", 3);
                QITestResult testdescresp = new QITestResult("TD_8_3_45 : Verify the response of SRQ/en", 4);

                //GetPhase with SRQ/en packet 
                AppFrameWork.QIPhaseControl QINegoPhase = null;

                // Three-step phase search: the QI_NEG phase before a POWER phase if one exists;
                // else a QI_NEG phase holding an SRQ general packet decoded as SRQENDDATA with the
                // flag true; else the same search with false.
                AppFrameWork.QIPhaseControl foundSection1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.POWER, 0, 0);

                if(foundSection1!=null)
                {
                    //Get the previous Negotiation phase
                    QINegoPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_NEG, foundSection1.index);
                }
                else if(ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_NEG, MsgType.kSRQ_General_Packet, 0, MsgDecodedEnum.QI_V_1_0_SRQENDDATA, true)!=null)
                {
                    // Repeats the lookup from the condition to get the value, so both calls must
                    // stay identical.
                    QINegoPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_NEG, MsgType.kSRQ_General_Packet, 0, MsgDecodedEnum.QI_V_1_0_SRQENDDATA, true);
                }
                else
                {
                    QINegoPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.QI_NEG, MsgType.kSRQ_General_Packet, 0, MsgDecodedEnum.QI_V_1_0_SRQENDDATA, false);
                }

                //chk the phase is found
                if (QINegoPhase != null)
                {
                    testCase_Negotiation_Phase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(testCase_Negotiation_Phase);
                    //collect all SRQ/en packets in Negotiation phase
                    List<QIMsg> temp = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(QINegoPhase.qIMsgs, MsgType.kSRQ_General_Packet);

                    List<MsgType> SubSetOptions = new List<MsgType>() { MsgType.kGPCmd_Test_FSK, MsgType.kGPCmd_Test_Ping, MsgType.kGPCmd_Test_Replay, MsgType.kGPCmd_Test_LowPower };

                    // The first packet is looked up with the value 3.0 over the phase messages;
                    // the type check matches the type requested.
                    var qiSrqFSK = ObjComm.objhelper.GetExpectedQIMessage(QINegoPhase.qIMsgs, MsgType.kSRQ_General_Packet, MsgDecodedEnum.QI_V_1_0_SRQENDDATA, 3.0);
                    if (qiSrqFSK != null && (qiSrqFSK.msgType == MsgType.kSRQ_General_Packet))
                    {
                        testdesc_negotiation.UpdateTestResult(TestResult.PASS);
                        testdesc_negotiation.UpdateTestDesc("Tester sent SRQ/fsk at " + StaticHelpers.FormatTime(qiSrqFSK.dStartTime, Units.SECONDS));
                        // The first packet gets the seven-argument V2_0 check, while later packets
                        // use the six-argument VerifySpecificRequest.
                        ObjComm.objhelper.VerifySpecificRequest_V2_0(testdesc_Inserted, qiSrqFSK, 0x3, -1, 0x3, 0x0, 0);
                        // Index and timing of the first packet are mapped to both sequence results
                        // before its reply is checked, so they are set even if the chain stops at
                        // the reply.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testdesc_negotiation, qiSrqFSK.GlobalPktIndex, qiSrqFSK.dStartTime, qiSrqFSK.dStopTime);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testdesc_Inserted, qiSrqFSK.GlobalPktIndex, qiSrqFSK.dStartTime, qiSrqFSK.dStopTime);

                        var qiSrqResponseFSK = ObjComm.objhelper.GetQImessageResponse(QINegoPhase.qIMsgs, qiSrqFSK, MsgDecodedEnum.QI_V_1_0_PTU_STATUS);

                        // The chain continues only when the reply exists and its numeric msgType
                        // is 43751; otherwise testdesc_Inserted gets Error while
                        // testdesc_negotiation is not downgraded.
                        if (qiSrqResponseFSK != null && (int)qiSrqResponseFSK.msgType == 43751)
                        {
                            // Search values run 1.0, 5.0, 4.0 and 2.0 for gp, rep, rp and rpr,
                            // each search starting from the previous packet's iMsgInd.
                            var qiSrqGP = ObjComm.objhelper.GetExpectedLastQIMessage(QINegoPhase.qIMsgs, MsgType.kSRQ_General_Packet, MsgDecodedEnum.QI_V_1_0_SRQENDDATA, 1.0, qiSrqFSK.iMsgInd);

                            if (qiSrqGP != null)
                            {
                                testdesc_negotiation.UpdateTestDesc("Tester sent SRQ/gp at " + StaticHelpers.FormatTime(qiSrqGP.dStartTime, Units.SECONDS));
                                ObjComm.objhelper.VerifySpecificRequest(testdesc_Inserted, qiSrqGP, 0x1, -1, 0xA, -1);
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
                                            // SRQ/en is searched with 0.0 directly from the rpr
                                            // packet's index; no packet sits between them in this
                                            // chain, and rpr gets no field check.
                                            var qiSrqEND = ObjComm.objhelper.GetExpectedLastQIMessage(QINegoPhase.qIMsgs, MsgType.kSRQ_General_Packet, MsgDecodedEnum.QI_V_1_0_SRQENDDATA, 0.0, qiSrqRPR.iMsgInd);

                                            if (qiSrqEND != null)
                                            {
                                                testdesc_negotiation.UpdateTestDesc("Tester sent SRQ/en at " + StaticHelpers.FormatTime(qiSrqEND.dStartTime, Units.SECONDS));
                                                testdesc_negotiation.UpdateTestDesc("Tester sent expected packet sequence i.e, SRQ/fsk SRQ/gp SRQ/rep SRQ/rp SRQ/rpr SRQ/en ");
                                                ObjComm.objhelper.VerifySpecificRequest(testdesc_Inserted, qiSrqEND, 0x0, 1, -1, -1);
                                                // The reply to SRQ/en is searched across the
                                                // helper's full qIMsgs rather than only the phase
                                                // messages.
                                                var qiSrqResp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qiSrqEND, MsgDecodedEnum.QI_V_1_0_PTU_STATUS);
                                                if (qiSrqResp != null)
                                                {
                                                    // Verdict: a reply with numeric msgType 43752
                                                    // passes, any other reply fails and none is Error;
                                                    // 43751, accepted for the first packet's reply,
                                                    // counts as a failure here.
                                                    if ((int)qiSrqResp.msgType == 43752)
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
                                                // testdesc_Inserted Error with the label of the
                                                // first packet not found; testdesc_negotiation is
                                                // not downgraded on these paths.
                                                testdesc_Inserted.UpdateTestResult(TestResult.Error);
                                                testdesc_Inserted.UpdateTestDesc("Tester unable to send SRQ/en, Verify the setup and rerun");
                                            }
                                        }
                                        else
                                        {
                                            testdesc_Inserted.UpdateTestResult(TestResult.Error);
                                            testdesc_Inserted.UpdateTestDesc("Tester unable to send SRQ/rpr, Verify the setup and rerun");
                                        }
                                    }
                                    else
                                    {
                                        testdesc_Inserted.UpdateTestResult(TestResult.Error);
                                        testdesc_Inserted.UpdateTestDesc("Tester unable to send SRQ/rp, Verify the setup and rerun");
                                    }
                                }
                                else
                                {
                                    testdesc_Inserted.UpdateTestResult(TestResult.Error);
                                    testdesc_Inserted.UpdateTestDesc("Tester unable to send SRQ/rep, Verify the setup and rerun");
                                }
                            }
                            else
                            {
                                testdesc_Inserted.UpdateTestResult(TestResult.Error);
                                testdesc_Inserted.UpdateTestDesc("Tester unable to send SRQ/gp, Verify the setup and rerun");
                            }
                        }
                        else
                        {
                            testdesc_Inserted.UpdateTestResult(TestResult.Error);
                            testdesc_Inserted.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                        }
                    }
                    else
                    {
                        // The first packet is missing: the Error goes to testdesc_Inserted, and
                        // testdesc_negotiation receives no result update.
                        testdesc_Inserted.UpdateTestResult(TestResult.Error);
                        testdesc_Inserted.UpdateTestDesc("Tester unable to send SRQ/fsk, Verify the setup and rerun");
                    }
                    // Both sequence results are added after the phase result, at whatever depth
                    // the chain stopped.
                    qITest.AddTest(testdesc_negotiation);
                    qITest.AddTest(testdesc_Inserted);
                }
                else
                {
                    // With no negotiation phase, only this Error result is added and no packet is
                    // examined.
                    testCase_Negotiation_Phase.UpdateTestResult(TestResult.Error);
                    testCase_Negotiation_Phase.UpdateTestDesc("BSUT couldnot enter into negotiation phase with SRQ/en packet, Verify the setup and rerun");
                    qITest.AddTest(testCase_Negotiation_Phase);

                }


                //TEST END
                return status;
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AUTO, testCase.TestId + " --> ValidateTest()" + ex); }

            // Reached when the catch above has logged an exception with the test id; results
            // already added to qITest remain.
            return status;
        }

        /// <summary>
        /// A single status element for the wait: it watches for an SRQ general packet decoded as
        /// PTU_STATUS, showing one text once seen and a coil-adjust prompt until then.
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
