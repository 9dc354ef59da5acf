/*
 * Injects a looped packet carrying one random payload byte, runs test 4 of subsection 8.4.2 on the
 * WPC coil, and then judges the capture. ExecuteTestcase draws the byte into eptRandom, clears the
 * previous case, sets up the packet loop and starts the test. It waits for both AddStatusMsgs
 * elements and stores the capture. ValidateTest compares the decoded payload of a captured illegal
 * packet with that same field, so validation must run on the instance that executed. It then
 * checks how many of those packets were sent and how far apart they were. Finally it checks when
 * power was removed after the last one, recording up to three subresults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using TelroTra;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_014 : iTestCase
    {
        #region properties
        private QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Set only when the case is selected; otherwise it stays 0. ValidateTest compares the
        /// captured payload with it.
        /// </summary>
        byte eptRandom = 0;

        #endregion

        #region public properties

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #endregion
        #region construct and execute

        /// <summary>
        ///  Constructor Init member variables
        /// </summary>
        public TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_014()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute Testcase Key Steps and validate and finally mapping data to result object
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool fnretval = false;
            ObjComm.Start_Service(testCase.TestId, null, false); // to Start,Prepare and Run the Session
            if (testCase.TestResultObject.m_IsSelected)
            {
                // A new byte is drawn for each execution, so a packet left over from an earlier
                // run with another byte fails the payload check.
                eptRandom = ObjComm.objhelper.getEPTRandomPayload();

                List<QiPacket> IllegalPacket = new List<QiPacket>();
                // Constructor arguments are used as given; the only payload byte is eptRandom, and
                // PreambleCount is set to 0 after construction.
                QiPacket illegalpkt = new QiPacket(5, 0x00, 0x02, 0, false, false);
                illegalpkt.payload = new List<byte>() { eptRandom };
                illegalpkt.PreambleCount = 0;
                IllegalPacket.Add(illegalpkt);

                // The order is: clear the previous test case, set the looped packet list, and only
                // then start test 4.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.DefaultPTXMode, IllegalPacket);

                // Test 4 of the same subsection, with two extra false arguments that the sibling
                // cases do not pass.
                ObjComm.StartTestCase_V_1_3(4, CoilType.WPC, SectionID.Subsection_8_4_2, false, false);
                ObjComm.Pol_UserInteractions(TestAction.STEPINTO, CoilType.WPC);
                ObjComm.Pol_UserInteractions(TestAction.STEPOUT, CoilType.WPC);

                // Waits for both status elements, the control error packet and the illegal packet,
                // before reading the captured messages.
                ObjComm.waitforvalidMsgs(Host.DefaultTimeout, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.WPC));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);    // to Stop Current Test Session
            return fnretval;
        }

        /// <summary>
        /// Validate and Update the result for single Testcase
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool fnretval = false;
            // With no stored capture, the case is failed for insufficient messages and no
            // subresult is added.
            if (qIvalidationhelpers.Count > 0)
            {
                fnretval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the result object's current TestResult back after the subresults are
                // added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAILEDDUETOINSUFFICIENTMESSAGES);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return fnretval;
        }

        #endregion

        #region validation

        /// <summary>
        /// Validate the all the results of a test case
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool fnretval = false;

            //Description - PTx\PCT\Power transfer\SS11 - EPT\EPT 14
            //(Confirm that the PTx only sends EPT/null reserved packets followed by a power signal removal)

            QITestResult TestD_8_4_4 = null;
            QITestResult TestD_8_4_4a = null;
            QITestResult TestD_8_4_4b = null;

            try
            {
                // Subresults 1 to 3 are the payload check, T-terminate and packet timing; when all
                // are produced they are added in the order 1, 3, 2.
                TestD_8_4_4 = new QITestResult("TD_8_4_4 : Verify EPT/resreved packet", 1);
                TestD_8_4_4a = new QITestResult("TD_8_4_4 : Verify T-terminate", 2);

                TestD_8_4_4b = new QITestResult("TD_8_4_4 : Measure timing of EPT/resreved packet", 3);
                double measureTime = 0;

                // The power transfer phase lookup also names illegal_packet, unlike the lookup in
                // the CEX cases.
                QIPhaseControl qIPase_PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 5, MsgType.illegal_packet);

                if (qIPase_PT != null)
                {
                    // The first control error packet must be present before the illegal packet is
                    // examined; without it only subresult 1 is added.
                    AppFrameWork.QIMsg qIMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPase_PT, MsgType.CTL_error_packet, 1);
                    if (qIMsg != null)
                    {
                        AppFrameWork.QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPase_PT, MsgType.illegal_packet, 0);
                        if (Illegal_pkt != null)
                        {
                            // The decoded payload element of the captured illegal packet supplies
                            // the byte compared with eptRandom.
                            QIMsgElement qIMsgElementpl = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Payload);
                            
                            // Map IIllegal packet Data
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TestD_8_4_4, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            
                            // A matching byte marks subresult 1 INCONCLUSIVE. Any other byte, for
                            // example 0x3A received when 0x12 was sent, marks it as insufficient
                            // messages, and both descriptions carry the packet start time.
                            if (qIMsgElementpl.ParamValue == eptRandom)
                            {
                                TestD_8_4_4.UpdateTestResult(TestResult.INCONCLUSIVE);
                                TestD_8_4_4.UpdateTestDesc($"Tester sent EPT/resreved data packet at {StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI)}");
                            }
                            else
                            {
                                TestD_8_4_4.UpdateTestResult(TestResult.FAILEDDUETOINSUFFICIENTMESSAGES);
                                TestD_8_4_4.UpdateTestDesc($"Tester unable to send EPT/resreved data packet at {StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI)}");
                            }
                            qITest.AddTest(TestD_8_4_4, true);

                            // All illegal packets in the phase are collected; the last one
                            // replaces Illegal_pkt as the reference point for the power-removal
                            // checks below.
                            List<QIMsg> EPTList = qIPase_PT.qIMsgs.FindAll(x => x.msgType == MsgType.illegal_packet);
                            if (EPTList.Count > 0)
                                Illegal_pkt = EPTList.Last();
                            else
                                Illegal_pkt = null;

                            //Test D_8_4_4b: Verify EPT/reserved and empty packets approximated to the terminate (5s to 3s)    
                            TestD_8_4_4b.UpdateTestDesc($"Tester sent {EPTList.Count} consecutive EPT packets.");

                            // Limit as per spec 5s~3s for the TD_8_4_4 test case
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(TestD_8_4_4b, EPTList, 5000, 3000);
                            
                            qITest.AddTest(TestD_8_4_4b, true);

                            // Test D_8_4_4a: Check that the test fixture/BSUT are removing power vfter 5 seconds
                            QIPhaseControl qIPase_PostPT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PostPT, qIPase_PT.index, 1);
                            // Looks for a post power transfer phase after the power transfer
                            // phase's index; without one, subresult 2 records that power was not
                            // removed.
                            if (qIPase_PostPT != null)
                            {
                                // Both searches take the first deactivate packet and the first
                                // MSG_SENT assertion that start after the last illegal packet.
                                AppFrameWork.QIMsg PktTterminate = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.deactivate_d1_config_packet && x.dStartTime > Illegal_pkt.dStartTime);
                                AppFrameWork.AssersionMsg objAssMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.MSG_SENT && x.dStartTime > Illegal_pkt.dStartTime);
                                // If an MSG_SENT assertion exists, T-terminate is derived from the
                                // coil voltage measurement; otherwise from the deactivate packet,
                                // which Find leaves null when none matches.
                                if (objAssMsg != null) ObjComm.objhelper.GetT_terminatefromCoilVtg(TestD_8_4_4a, objAssMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                else ObjComm.objhelper.GetT_terminate(TestD_8_4_4a, PktTterminate, Illegal_pkt, ObjComm.m_MeasurementObj);

                                // The previous configuration packet is searched backwards from the
                                // deactivate packet's message index, and only when a deactivate
                                // packet was found.
                                AppFrameWork.QIMsg PktPrevCFG = PktTterminate == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.CfgPackt, 0, PktTterminate.iMsgInd);
                                // If either packet is missing, tdiff is null, the lifted >
                                // comparison is false, and no failure is added here.
                                double? dPktTterminate = PktTterminate?.dStartTime;

                                double? dPktPrevCFG = PktPrevCFG?.dStartTime;
                                double? tdiff = dPktTterminate - dPktPrevCFG;
                                // The threshold is in seconds, matching the one-minute text.
                                // Example: a configuration packet at 12.0 s and deactivate at 75.5
                                // s give tdiff 63.5, which exceeds 60 and fails subresult 2.
                                double ttermtimethreshold = 60;
                                if (tdiff > ttermtimethreshold && tdiff != null)
                                {
                                    TestD_8_4_4a.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    TestD_8_4_4a.UpdateTestResult(TestResult.FAILEDDUETOINSUFFICIENTMESSAGES);
                                    // PktTterminate is non-null here because tdiff could only be
                                    // non-null with both packets present.
                                    if (PktPrevCFG != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(TestD_8_4_4a, PktTterminate.GlobalPktIndex, PktTterminate.dStartTime, PktPrevCFG.dStartTime);
                                }
                                // Added whether or not the one-minute check failed; otherwise the
                                // result left by the T-terminate helper stands.
                                qITest.AddTest(TestD_8_4_4a, true);
                            }
                            else
                            {
                                TestD_8_4_4a.UpdateTestDesc("BSUT didn't removed power signal");
                                TestD_8_4_4a.UpdateTestResult(TestResult.FAILEDDUETOINSUFFICIENTMESSAGES);
                                qITest.AddTest(TestD_8_4_4a, true);
                            }
                        }
                        else
                        {
                            // The phase and its control error packet exist, but no illegal packet
                            // was captured, so only subresult 1 is added.
                            TestD_8_4_4.UpdateTestResult(TestResult.FAILEDDUETOINSUFFICIENTMESSAGES);
                            TestD_8_4_4.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                            qITest.AddTest(TestD_8_4_4, true);
                        }

                    }
                    else
                    {
                        // No first control error packet was found in the phase.
                        TestD_8_4_4.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                        TestD_8_4_4.UpdateTestResult(TestResult.FAILEDDUETOINSUFFICIENTMESSAGES);
                        qITest.AddTest(TestD_8_4_4, true);
                    }


                }
                else
                {
                    // No power transfer phase containing the expected messages was found.
                    TestD_8_4_4.UpdateTestDesc("BSUT could not enter into Power Transfer phase,Verify the setup and re run");
                    TestD_8_4_4.UpdateTestResult(TestResult.FAILEDDUETOINSUFFICIENTMESSAGES);
                    qITest.AddTest(TestD_8_4_4, true);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with the test id; subresults added before the exception
                // remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogAndDisplay, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return fnretval;
        }



        #endregion

        #region support functions


        /// <summary>
        /// Add Messages of SM along with description
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> ListOfStatusElemnts = new List<StatusMessageElement>();
            StatusMessageElement elementCommunication = new StatusMessageElement(MsgType.CTL_error_packet, false, 1, MsgDecodedEnum.Iprms);
            elementCommunication.strReceivedExpData = "Tester establishes Communication with BSUT.";
            elementCommunication.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            ListOfStatusElemnts.Add(elementCommunication);

            // The second expected element is the injected illegal packet, numbered 2, and the 2
            // passed to StatusMessage equals the number of elements listed.
            StatusMessageElement elementMessage = new StatusMessageElement(MsgType.illegal_packet, false, 2, MsgDecodedEnum.Iprms);
            elementMessage.strReceivedExpData = "Tester sent EPT/null data packet.";
            elementMessage.strNotreceivedExpData = "Tester yet to send EPT/null, please adjust the coil!";
            ListOfStatusElemnts.Add(elementMessage);

            return new StatusMessage(ListOfStatusElemnts, 2);
        }

        #endregion
    }
}
