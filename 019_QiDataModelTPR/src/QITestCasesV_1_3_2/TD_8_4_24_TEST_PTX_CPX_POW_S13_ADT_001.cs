/*
 * Runs one ADT/1e check against the base station under test. ExecuteTestcase makes the tester loop
 * an Auxiliary_Data_Transport_1_Even packet in receive mode, guides the user through the coil and
 * waits with the status messages from AddStatusMsgs. It then stores the captured messages in a
 * QIvalidationhelper, and ValidateTest must run afterwards because it reads only the first stored
 * helper. Validation finds the power transfer phase and checks that the first ADT/1e packet starts
 * more than 1 and less than 5 seconds after the reference control message. It then checks the
 * spacing and replies of the first five ADT/1e packets in the phase and requires five replies
 * within 60 seconds, adding each check to the test result object as a named sub-result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using LordeLix;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase must be assigned before ExecuteTestcase or ValidateTest is called, since both
    /// dereference it with no null check.
    /// </summary>
    class TD_8_4_24_TEST_PTX_CPX_POW_S13_ADT_001 : iTestCase
    {
        /// <summary>
        /// Holds the tester communication object from QI_TesterCommCfg.GetTesterCommCfgObject;
        /// every tester call, helper lookup and message capture in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private TestCaseDetails testObj = null;
       
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// ExecuteTestcase appends one helper per selected run; ValidateTest reads only index 0, so
        /// any later entries are ignored.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            set { _qivalidation = value; }
            get { return _qivalidation; }
        }
        /// <summary>
        /// Both fields are set here so ExecuteTestcase can append to the list and use ObjComm with
        /// no further setup.
        /// </summary>
        public TD_8_4_24_TEST_PTX_CPX_POW_S13_ADT_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Start_Service and Stop_Service bracket the run whether or not the test is selected. Only
        /// a selected test adds a helper, and the method returns false on every path.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool ret = false;
            ObjComm.Start_Service(testCase.TestId, null, false);
            //Check Selected in QIDefinition.xml file
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The tester loops this single packet. It is an ADT/1e message whose payload comes
                // from UpdatePayload for that type, with PreambleCount 0 and random payload
                // enabled.
                List<QiPacket> Packets = new List<QiPacket>();
                QiPacket packet1 = new QiPacket(3, 0, (byte)MsgType.Auxiliary_Data_Transport_1_Even, 0, false, false);
                packet1.payload.AddRange(ObjComm.objhelper.UpdatePayload((int)MsgType.Auxiliary_Data_Transport_1_Even));
                packet1.PreambleCount = 0;
                packet1.enableRandomPayload = true;
                Packets.Add(packet1);
                // phasetimout goes to waitforvalidMsgs along with the two-minute delay; the coil
                // and step 24 go to StartTestCase_V_1_3.
                int phasetimout = 10;
                CoilType modifiedcoil = CoilType.K61_Main_Coil;
                int phasestep = 24;
                // The previous test state is cleared and the packet loop is configured before
                // StartTestCase_V_1_3 begins the power transfer phase section.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.RCV, Packets);
                //test_start
                ObjComm.StartTestCase_V_1_3(phasestep, modifiedcoil, SectionID.Power_Transfer_Phase);
                // The user is asked for a status check across all coils first, and only then to
                // adjust the K61 main coil.
                ObjComm.Pol_UserInteractions(TestAction.StatusCheck, CoilType.All, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Adjust_coil, modifiedcoil);
                // The status messages from AddStatusMsgs are passed to the wait. Whatever
                // Getupdatedmsgs returns afterwards becomes the capture that ValidateTest
                // examines, tagged with subtest NONE and the coil.
                ObjComm.waitforvalidMsgs(phasetimout, (int)ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, modifiedcoil));
                //test_end
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return ret;
        }
        public bool ValidateTest()
        {
            bool ret = false;
            // An empty list means no capture exists, for instance when the test was not selected.
            // In that case the result becomes NotTested with a DATA_ERROR code.
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the overload adds its sub-results, the object's own TestResult is applied
                // again through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", (int)TDA9_Constants.TDA9ModuleErrorCodes.DATA_ERROR);
            }
            return ret;
        }

        /// <summary>
        /// Each failure branch stops the deeper checks. With no phase nothing else is checked, with
        /// no control message the packet-count checks are skipped, and with fewer than five ADT/1e
        /// packets the 60-second response check is skipped.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                // Subtest titles carry TD_8_4_24 by default. In app modes 5_4 and 9 the block
                // below swaps them for TD_8_4_25 titles that keep the same subtest IDs.
                QITestResult Pol_testCase = new QITestResult("TD_8_4_24 : Verify Power Transfer Phase", (int)ComplianceSubtestEnum.FSK_Power_Transfer_Phase);
                QITestResult ADTtestCase = new QITestResult("TD_8_4_24 : Verify ADT/1e packet", (int)ComplianceSubtestEnum.FSK_ADTPacket);
                QITestResult ADTrespTestCase = null;
                QITestResult ADTrespTimeTestCase = new QITestResult("TD_8_4_24 : Verify ADT/1e response packets timing", (int)ComplianceSubtestEnum.FSK_ADTResponseTiming);
                if (QIHelper.QIAppmode == QIAppMode.QI_AppMode_5_4 || QIHelper.QIAppmode == QIAppMode.QI_AppMode_9)
                {
                    Pol_testCase = new QITestResult("TD_8_4_25 : Verify Power Transfer Phase", (int)ComplianceSubtestEnum.FSK_Power_Transfer_Phase);
                    ADTtestCase = new QITestResult("TD_8_4_25 : Verify ADT/1e packet", (int)ComplianceSubtestEnum.FSK_ADTPacket);
                    ADTrespTestCase = null;
                    ADTrespTimeTestCase = new QITestResult("TD_8_4_25 : Verify ADT/1e response packets timing", (int)ComplianceSubtestEnum.FSK_ADTResponseTiming);
                }
                // This lookup only decides whether a PTX phase with ADT/1e messages exists; the
                // phase actually inspected is the one GetMaxPhaseMsgs returns on the next line.
                QIPhaseControl PolPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTX, 0, 0, MsgType.Auxiliary_Data_Transport_1_Even);
                if (PolPhase != null)
                {
                    PolPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.PTX, MsgType.Auxiliary_Data_Transport_1_Even);
                    Pol_testCase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(Pol_testCase, true);
                    // The control message at index 0 of the phase is the time reference. Its
                    // iMsgInd is where the search for the transmitted ADT/1e packet starts in the
                    // full capture.
                    QIMsg modeMsg = ObjComm.objhelper.GetExpectedQIMessage(PolPhase.qIMsgs, MsgType.Control, MsgDecodedEnum.DecodedCTL, 0);
                    if (modeMsg != null)
                    {
                        QIMsg CommonModeInfoMsg = ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true, MsgType.Auxiliary_Data_Transport_1_Even, MsgCategory.TX, 0, modeMsg.iMsgInd);
                        if (CommonModeInfoMsg != null)
                        {
                            // Both bounds are strict. With the control message at 10.0 s the
                            // window is 11.0 to 15.0, so a packet at 12.5 passes while one at
                            // exactly 11.0 or 15.0 fails.
                            if (CommonModeInfoMsg.dStartTime < modeMsg.dStartTime + 5.0 && CommonModeInfoMsg.dStartTime > modeMsg.dStartTime + 1.0)
                                ADTtestCase.UpdateTestResult(TestResult.PASS);
                            else
                                ADTtestCase.UpdateTestResult(TestResult.FAIL);
                            ADTtestCase.UpdateTestDesc("ADT/1e packet is sent at " + StaticHelpers.FormatTime(CommonModeInfoMsg.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(modeMsg.dStartTime + 1.0) + "~" + StaticHelpers.FormatTime(modeMsg.dStartTime + 5.0) + " ]");
                            // Ties the sub-result to the packet's global index and its start and
                            // stop times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ADTtestCase, CommonModeInfoMsg.GlobalPktIndex, CommonModeInfoMsg.dStartTime, CommonModeInfoMsg.dStopTime);
                            qITest.AddTest(ADTtestCase);
                        }
                        else
                        {
                            ADTtestCase.UpdateTestResult(TestResult.FAIL);
                            ADTtestCase.UpdateTestDesc("Tester failed to send ADT/1e data packet.");
                            qITest.AddTest(ADTtestCase);
                        }
                        // ADT/1e packets are taken from the inspected phase only, and at least
                        // five are needed for the spacing and reply checks.
                        List<QIMsg> commoninfoPackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PolPhase.qIMsgs, MsgType.Auxiliary_Data_Transport_1_Even);
                        if (commoninfoPackets.Count >= 5)
                        {
                            int startindex = 1;
                            for (int i = 0; i < 5; i++)
                            {
                                // Four spacing checks cover packet pairs 0-1 through 3-4. Skipping
                                // i == 4 keeps i + 1 inside a list that may hold exactly five
                                // packets. Results go into ADTtestCase with the arguments 3.0,
                                // false and 2.0.
                                if(i!=4)
                                    ObjComm.objhelper.validateTimingbetweenMsgs(ADTtestCase, commoninfoPackets[i], commoninfoPackets[i + 1], 3.0, false, 2.0);

                                // A fresh response sub-result is built for each of the five
                                // packets, so five response entries are added per run.
                                ADTrespTestCase = new QITestResult("TD_8_4_24 : Verify Response of ADT/1e packet", (int)ComplianceSubtestEnum.FSK_ADTResponse);
                                if (QIHelper.QIAppmode == QIAppMode.QI_AppMode_5_4 || QIHelper.QIAppmode == QIAppMode.QI_AppMode_9)
                                {
                                    ADTrespTestCase = new QITestResult("TD_8_4_25 : Verify Response of ADT/1e packet", (int)ComplianceSubtestEnum.FSK_ADTResponse);
                                }
                                // Replies are looked up in the phase messages here, whereas the
                                // 60-second check below looks them up in the whole capture.
                                QIMsg reply = ObjComm.objhelper.GetQImessageResponse(PolPhase.qIMsgs, commoninfoPackets[i], MsgDecodedEnum.DecodedHI);
                                if (reply != null)
                                {
                                    // Either ACK or NAK counts as a valid reply; any other message
                                    // type is recorded as Not_Determined rather than as a failure.
                                    if (reply != null && ((int)reply.msgType == (int)MsgType.ACK || (int)reply.msgType == (int)MsgType.NAK))
                                        ADTrespTestCase.UpdateTestResult(TestResult.PASS);
                                    else ADTrespTestCase.UpdateTestResult(TestResult.Not_Determined);
                                    ADTrespTestCase.UpdateTestDesc("Response generated for ADT/1e data packet is " + reply.msgType.ToString() + " at " + StaticHelpers.FormatTime(reply.dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(ADTrespTestCase, reply.GlobalPktIndex, reply.dStartTime, reply.dStopTime);
                                }
                                else
                                {
                                    ADTrespTestCase.UpdateTestResult(TestResult.FAIL);
                                    ADTrespTestCase.UpdateTestDesc("No response is generated for ADT/1e data packet at " + StaticHelpers.FormatTime(commoninfoPackets[i].dStartTime));
                                }
                                qITest.AddTest(ADTrespTestCase);
                            }
                            List<QIMsg> QIMsginfoPackets = new List<QIMsg>();
                            foreach (QIMsg item in commoninfoPackets)
                            {
                                // Every ADT/1e packet in the phase is scanned, not just five, and
                                // packets without a reply are skipped, so index 4 is the fifth
                                // reply found. Example: with replies to packets 0, 1, 3, 4 and 5,
                                // index 4 holds the reply to packet 5.
                                QIMsg reply1 = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, item, MsgDecodedEnum.DecodedHI);
                                if (reply1 != null) QIMsginfoPackets.Add(reply1);
                            }
                            if (QIMsginfoPackets.Count >= 5)
                            {
                                // If five replies span less than 60 seconds, no timing sub-result
                                // is added; the timing entry only ever appears as a failure.
                                if ((QIMsginfoPackets[4].dStartTime - QIMsginfoPackets[0].dStartTime) < 60.0) { /*Pass*/}
                                else
                                {
                                    ADTrespTimeTestCase.UpdateTestDesc("5 responses not received within 60 sec");
                                    ADTrespTimeTestCase.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(ADTrespTimeTestCase, true);
                                }
                            }
                            else
                            {
                                // Fewer than five replies is reported with the same failure text
                                // as a span of 60 seconds or more.
                                ADTrespTimeTestCase.UpdateTestDesc("5 responses not received within 60 sec");
                                ADTrespTimeTestCase.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(ADTrespTimeTestCase, true);
                            }
                        }
                        else
                        {
                            // With fewer than five packets, a single failed response sub-result is
                            // added and no timing sub-result.
                            ADTrespTestCase = new QITestResult("TD_8_4_24 : Verify Response of ADT/1e packet", (int)ComplianceSubtestEnum.FSK_ADTResponse);
                            if (QIHelper.QIAppmode == QIAppMode.QI_AppMode_5_4 || QIHelper.QIAppmode == QIAppMode.QI_AppMode_9)
                            {
                                ADTrespTestCase = new QITestResult("TD_8_4_25 : Verify Response of ADT/1e packet", (int)ComplianceSubtestEnum.FSK_ADTResponse);
                            }
                            ADTrespTestCase.UpdateTestResult(TestResult.FAIL);
                            ADTrespTestCase.UpdateTestDesc("Tester unable to send atleast 5 ADT/1e packets");
                            qITest.AddTest(ADTrespTestCase);
                        }
                    }
                    else
                    {
                        // Without the reference control message the ADT/1e check fails; the
                        // failure text names RP/0 as it stands.
                        ADTtestCase.UpdateTestResult(TestResult.FAIL);
                        ADTtestCase.UpdateTestDesc("Tester failed to send RP/0 data packet.");
                        qITest.AddTest(ADTtestCase);
                    }
                }
                else
                {
                    // A missing phase adds only this failed sub-result.
                    Pol_testCase.UpdateTestResult(TestResult.FAIL);
                    Pol_testCase.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with ADT/1e packets.");
                    qITest.AddTest(Pol_testCase);
                }
            }
            catch (Exception ex)
            {
                // Sub-results added before an exception stay in qITest; the exception itself is
                // only written to the debug log.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return ret;
        }
        /// <summary>
        /// Defines what the wait in ExecuteTestcase reports. It holds a Configuration element with
        /// 1 and an ADT/1e element with 2, each with texts for the received and not-yet-received
        /// states, wrapped at the StatusMessages_1 level.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            StatusMessageElement ele = new StatusMessageElement((int)MsgType.Configuration, false, 1, MsgDecodedEnum.DecodedHI);
            ele.strReceivedExpData = "Tester establishes Communication with BSUT.";
            ele.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            elements.Add(ele);
            StatusMessageElement ele1 = new StatusMessageElement((int)MsgType.Auxiliary_Data_Transport_1_Even, false, 2, MsgDecodedEnum.DecodedHI);
            ele1.strReceivedExpData = "Tester sent ADT/1e data packet.";
            ele1.strNotreceivedExpData = "Tester yet to send ADT/1e data packet, please adjust the coil!";
            elements.Add(ele1);
            return new StatusMessage(elements, (int)TestInfoLevels.StatusMessages_1);
        }
    }
}
