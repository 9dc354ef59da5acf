/*
 * Runs one test against the tester and then grades the captured message log. ExecuteTestcase
 * starts the service and, when the test is selected, loops a one-byte data packet. It then starts
 * the test case with extra data, walks the user through the coil steps, waits for the expected
 * status messages and stores one validation helper, then stops the service. ValidateTest must run
 * after ExecuteTestcase, since it reads the first stored helper. It adds sub-results for the power
 * transfer phase, the request sent during the preceding negotiation phase, the timing of the first
 * data packet, and the response time of the first five data packets. Both entry points return
 * false whatever happens, so callers must read the outcome from TestResultObject.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using TelroTraTPR;
using System.Windows;
using PacketModuleLib;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// Unlike the other test cases in this folder, this class does not wrap an older
    /// implementation; it holds its own execution and validation logic.
    /// </summary>
    class TD_8_4_43_TEST_PTX_CPX_POW_S15_TIM_001 : iTestCase
    {
        /// <summary>
        /// Property for test cases associated with this object
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// The constructor sets this to the object returned by GetTesterCommCfgObject, and every
        /// tester call in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Common library to have common function calls
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private TestCaseDetails testObj = null;

        /// <summary>
        /// ExecuteTestcase appends at most one entry per run, and ValidateTest reads only index 0.
        /// An empty list is therefore the sign that nothing was captured.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_43_TEST_PTX_CPX_POW_S15_TIM_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// This function is to execute the test
        /// </summary>
        /// <returns>true - if executed</returns>
        /// <returns>false - if not executed</returns>
        public bool ExecuteTestcase()
        {
            // ret is never reassigned, so the method returns false whether or not the test was
            // selected.
            bool ret = false;


            // Start Tester
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // When the test is not selected, the service still starts and stops, but no helper is
            // added. ValidateTest then reports FAIL_CRITICAL with the setup message.
            if (testCase.TestResultObject.m_IsSelected)
            {
                
                List<QiPacket> listofpackets = new List<QiPacket>();

                QiPacket pkt = new QiPacket(3, 0x00, 0x15, 0x00, false, false);
                // The payload byte 0x33 is the same value ValidateTest passes when it looks up the
                // DATAOUT packet, so the two must be changed together.
                pkt.payload = new List<byte> { 0x33 };
                pkt.PreambleCount = 0;
                listofpackets.Add(pkt);
                // The previous test case is cleared before the packet list is handed to the
                // looping call.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, AppFrameWork.ModeFieldValues.Mode3, listofpackets);

                // The decoded enum bytes come first and 0x03, 0x00 are appended after them, so the
                // order of this list is part of what StartTestCase_V_1_3 receives.
                List<byte> lstAdditionalData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_4_42_TEST_PTX_CPX_POW_S15_TIM_001);
                lstAdditionalData.Add(0x03);
                lstAdditionalData.Add(0x00);

                ObjComm.StartTestCase_V_1_3(42, AppFrameWork.CoilType.COIL7, SectionID.OPD, true, false, lstAdditionalData);              

                // The user is first prompted with COIL1 to start, then asked to change to COIL7.
                // COIL7 is the coil the test case was started with and the one recorded in the
                // helper.
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.COIL1);

                ObjComm.Pol_UserInteractions(TestAction.ChangeANGtoOPD, CoilType.COIL7);

                // The StatusMessage built by AddStatusMsgs gives this wait the messages to watch
                // for and the texts to show while they are missing.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount,AddStatusMsgs());

                // The helper wraps whatever Getupdatedmsgs returns after the wait, with no subtest
                // and COIL7, and becomes index 0 for ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.COIL7));

            }
            
            // Reached on both the selected and unselected paths, so the service started above is
            // stopped in either case.
            ObjComm.Stop_Service(testCase.TestId);

            return ret;

        }

        /// <summary>
        /// This function is used to analyze the result of the test
        /// </summary>
        /// <returns>true</returns>   
        /// <returns>false</returns> 
        public bool ValidateTest()
        {
            bool ret = false;
            // An empty helper list means ExecuteTestcase did not record a capture, and the test
            // fails without any per-packet checks.
            if (qIvalidationhelpers.Count > 0)
            {
                // The overload adds its sub-results to TestResultObject. The object's own
                // TestResult is then passed back into UpdateTestResult, and the overload's return
                // value (always false) becomes the result.
                ret = ValidateTest(testCase.TestResultObject,qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_CRITICAL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return ret;
        }

        /// <summary>
        /// Builds four sub-results numbered 1 to 4 and adds each one that is reached to qITest. A
        /// missing phase stops the checks that depend on it: with no power transfer phase only
        /// result 1 is added, and with no negotiation phase only result 4 is added.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;

            try
            {
                QITestResult ostest = new QITestResult("TD_8_4_43 : Verify Power Transfer Phase", 1);
                QITestResult predicttest = new QITestResult("TD_8_4_43 : Verify DSR/Poll packet", 2);
                QITestResult resp_test = new QITestResult("TD_8_4_43 : Verify T_Response of DSR/Poll packet", 3);
                QITestResult srq_verify = new QITestResult("TD_8_4_43 : Verify inserted SRQ/fsk data packet", 4);

                // The remaining checks hang off this phase; its index also bounds the search for
                // the negotiation phase that precedes it.
                QIPhaseControl controlPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);

                if (controlPhase != null)
                {
                    ostest.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(ostest);

                    QIPhaseControl negphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, controlPhase.index);
                    if (negphase != null)
                    {
                        // The COMMOUT E8 message looked up with argument 2 must exist before the
                        // one looked up with argument 3 is searched. Only that second message is
                        // verified and has its response checked.
                        QIMsg srq = ObjComm.objhelper.GetExpectedQIMessage(negphase.qIMsgs, MsgType.COMMOUT, MsgDecodedEnum.E8, 2);

                        if (srq != null)
                        {
                            QIMsg srqrpr = ObjComm.objhelper.GetExpectedQIMessage(negphase.qIMsgs, MsgType.COMMOUT, MsgDecodedEnum.E8, 3);

                            if (srqrpr != null)
                            {
                                ObjComm.objhelper.VerifySpecificRequest_V2_0(srq_verify, srqrpr, 3, -1, 0x00, 0x00, 0x00);
                                // The SRQ check passes only if the matching response is of type
                                // COMMINPROP_ACK; any other response type is a critical failure.
                                QIMsg qIRes = ObjComm.objhelper.GetQImessageResponse(negphase.qIMsgs, srqrpr, MsgDecodedEnum.VALID_PROP_80);

                                if (qIRes != null)
                                {
                                    if (qIRes.msgType == MsgType.COMMINPROP_ACK)
                                    {
                                        srq_verify.UpdateTestResult(TestResult.PASS);
                                    }
                                    else
                                    {
                                        srq_verify.UpdateTestResult(TestResult.FAIL_CRITICAL);
                                    }

                                    srq_verify.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", qIRes.msgType, StaticHelpers.FormatTime(qIRes.dStartTime)));
                                }
                                else
                                {
                                    srq_verify.UpdateTestDesc("No response received for SRQ/fsk data packet");
                                    srq_verify.UpdateTestResult(TestResult.FAIL_CRITICAL);
                                }


                                qITest.AddTest(srq_verify);

                            }
                            else
                            {
                                srq_verify.UpdateTestResult(TestResult.FAIL_CRITICAL);
                                srq_verify.UpdateTestDesc("Tester failed to send SRQ/fsk packet");
                                qITest.AddTest(srq_verify);
                            }
                        }
                        else
                        {
                            srq_verify.UpdateTestResult(TestResult.FAIL_CRITICAL);
                            srq_verify.UpdateTestDesc("Tester failed to send SRQ/rpr packet");
                            qITest.AddTest(srq_verify);

                        }


                        // Both lookups run over the power transfer phase messages: the COMMIN RP/0
                        // message anchors the timing window, and the DATAOUT packet carries 0x33.
                        QIMsg mNQmsg = ObjComm.objhelper.GetExpectedQIMessage(controlPhase.qIMsgs, MsgType.COMMIN, MsgDecodedEnum.E78_NEGO_null, 0);
                        QIMsg dsrpktmsg = ObjComm.objhelper.GetExpectedQIMessage(controlPhase.qIMsgs, MsgType.DATAOUT, MsgDecodedEnum.DP_NA, 0x33);
                        if (mNQmsg != null)
                        {
                            if (dsrpktmsg != null)
                            {
                                // Both bounds are strict. For example, with the RP/0 message
                                // starting at 10.0, the DSR packet passes only if it starts after
                                // 11.0 and before 15.0. A start of exactly 11.0 or 15.0 fails.
                                if (dsrpktmsg.dStartTime < (mNQmsg.dStartTime + 5) && dsrpktmsg.dStartTime > (mNQmsg.dStartTime + 1))
                                    predicttest.UpdateTestResult(TestResult.PASS);
                                else
                                    predicttest.UpdateTestResult(TestResult.FAIL_CRITICAL);
                                predicttest.UpdateTestDesc("DSR packet is observed at " + StaticHelpers.FormatTime(dsrpktmsg.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(mNQmsg.dStartTime + 1) + "~" + StaticHelpers.FormatTime(mNQmsg.dStartTime + 5) + " ]");

                                ModuleHelperTPR.Map_TestResult_Index_Timing(predicttest, dsrpktmsg.GlobalPktIndex, dsrpktmsg.dStartTime, dsrpktmsg.dStopTime);
                            }
                            else
                            {

                                predicttest.UpdateTestResult(TestResult.FAIL_CRITICAL);
                                predicttest.UpdateTestDesc("Tester unable to send DSR/Poll data packet .");
                            }
                        }
                        else
                        {
                            predicttest.UpdateTestResult(TestResult.FAIL_CRITICAL);
                            predicttest.UpdateTestDesc("Tester unable to send RP/0 data packet .");

                        }

                        // Every DATAOUT message in the phase is collected, and the spacing between
                        // consecutive ones is checked into predicttest. predicttest is then added
                        // whatever its earlier outcome.
                        List<QIMsg> lstDPmessages = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(controlPhase.qIMsgs, MsgType.DATAOUT);
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(predicttest, lstDPmessages);
                        qITest.AddTest(predicttest);

                        QIProtocolTimeParams ProtocolTime = new QIProtocolTimeParams();

                        // At least five data packets are required, and only the first five are
                        // checked. Each iteration creates a fresh result, so every packet gets its
                        // own entry. The result created before the loop is used only on the
                        // failure branch.
                        if (lstDPmessages.Count >= 5)
                        {
                            double measuredtime = 0;
                            for (int i = 0; i < 5; i++)
                            {
                                resp_test = new QITestResult("TD_8_4_43 : Verify T_Response of DSR/Poll packet", 3);
                                QIMsg rP = ObjComm.objhelper.GetQImessageResponse(controlPhase.qIMsgs, lstDPmessages[i], MsgDecodedEnum.VALID_PROP_80);
                                if (rP != null)
                                {
                                    // Response time runs from the end of the data packet to the
                                    // start of its response. For example, a stop at 100.000 and a
                                    // response at 100.010 give 0.010, which passes if it lies
                                    // within t_Response_min to t_Response_max inclusive.
                                    measuredtime = rP.dStartTime - lstDPmessages[i].dStopTime;
                                    if (measuredtime <= ProtocolTime.t_Response_max && measuredtime >= ProtocolTime.t_Response_min)
                                        resp_test.UpdateTestResult(TestResult.PASS);
                                    else
                                        resp_test.UpdateTestResult(TestResult.FailedMajor);

                                    resp_test.UpdateTestDesc("Measured T_response for DSR/poll packet is " + StaticHelpers.FormatTime(measuredtime) + " at " + StaticHelpers.FormatTime(lstDPmessages[i].dStartTime));

                                    ModuleHelperTPR.Map_TestResult_Index_Timing(resp_test, rP.GlobalPktIndex, rP.dStartTime, rP.dStopTime);
                                }
                                else
                                {
                                    // A missing response is graded FAIL_CRITICAL, while an
                                    // out-of-range response time is only FailedMajor.
                                    resp_test.UpdateTestResult(TestResult.FAIL_CRITICAL);
                                    resp_test.UpdateTestDesc("No response is generated for DSR/Poll data packet at " + StaticHelpers.FormatTime(lstDPmessages[i].dStartTime));
                                }

                                qITest.AddTest(resp_test);
                            }

                        }
                        else
                        {
                            resp_test.UpdateTestResult(TestResult.FAIL_CRITICAL);
                            resp_test.UpdateTestDesc("Tester failed to send atleast 5 DSR/Poll data packets");
                            qITest.AddTest(resp_test);
                        }

                    }
                    else 
                    {
                        // Without a negotiation phase, only the SRQ result is added. The DSR
                        // timing and response checks are skipped entirely.
                        srq_verify.UpdateTestResult(TestResult.FAIL_CRITICAL);
                        srq_verify.UpdateTestDesc("BSUT failed to enter Negotiation phase");
                        qITest.AddTest(srq_verify);
                    }
                }
                else
                {
                    ostest.UpdateTestResult(TestResult.FAIL_CRITICAL);
                    ostest.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
                    qITest.AddTest(ostest);
                }
            }
            catch (Exception e)
            {
                // Any exception is only logged; sub-results already added stay on qITest, and the
                // method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + e);
            }

            return ret;
        }

        #region Status Messages

        /// <summary>
        /// The two elements are listed in the order communication is expected: a COMMIN from the
        /// BSUT first, then the tester's DATAOUT packet. Both are keyed to VALID_PROP_80.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> smpList = new List<StatusMessageElement>();

            // Tester establishes communication and completes ping phase 
            StatusMessageElement sm = new StatusMessageElement(MsgType.COMMIN, false, 1, MsgDecodedEnum.VALID_PROP_80, null);
            // The received text is shown once the message is seen, and the not-received text asks
            // the user to adjust the coil until it appears.
            sm.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sm.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            smpList.Add(sm);

            // Tester sends desired data packet continously
            StatusMessageElement sm2 = new StatusMessageElement(MsgType.DATAOUT, false, 2, MsgDecodedEnum.VALID_PROP_80, null);
            sm2.strReceivedExpData = "Tester sent DSR/poll data packet.";
            sm2.strNotreceivedExpData = "Tester yet to send DSR/poll data packet, please adjust the coil!";
            smpList.Add(sm2);

            StatusMessage _sm = new StatusMessage(smpList, 2);
            return _sm;
        }

        #endregion
    }
}
