/*
 * Runs a tester-side case in which the simulator sends a PROP_0x19 packet on a loop during power
 * transfer, captures the traffic, and grades it into three subtests. ExecuteTestcase opens the
 * service and queues the looping packet. It then drives the run and the user prompts, and waits
 * using the status list from AddStatusMsgs. It stores what was captured as a QIvalidationhelper.
 * ValidateTest later reads the first stored helper, finds the PWR phase that holds PROP_0x19
 * traffic, and attaches subtest results to the case's result object. testCase must be assigned
 * before either public method runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// One instance keeps the capture from ExecuteTestcase until ValidateTest grades it, so both
    /// calls must be made on the same object.
    /// </summary>
    class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_003:iTestCase
    {
        /// <summary>
        /// Holds the case id and result object; both public methods and the catch block dereference
        /// it without a null check.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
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

        /// <summary>
        /// Tester link used for every service, packet, wait and capture call; the constructor fills
        /// it and the setter lets a caller replace it.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Filled by ExecuteTestcase with one helper for each run in which the case was selected;
        /// ValidateTest grades only index 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Starts with an empty capture list, so ValidateTest on an unselected or unrun case
        /// reports Error instead of indexing an empty list.
        /// </summary>
        public TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_003()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the run whether or not the case is selected; only
        /// a selected case sends packets and stores a capture.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bResult = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 0xDF);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> textsendQipackets = new List<QiPacket>();

                // The third argument 0x19 matches the value passed to UpdatePayload below and the
                // Size value ValidateTest expects, so all three must change together.
                QiPacket textsendQipacket = new QiPacket(5.0, 0X00,
                                                  0x19,
                                                    0x00, false, false);
                textsendQipacket.payload = new List<byte>();
                textsendQipacket.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x19));
                textsendQipacket.PreambleCount = 0;
                textsendQipacket.enableRandomPayload = true;

                textsendQipackets.Add(textsendQipacket);

                // Clearing runs before LoopPacketwithTimer, so the packet list queued for this
                // case is set after the previous case is cleared.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.PTx, textsendQipackets);

                int powerTransferTime = 6;

                ObjComm.StartTestCase_V_1_3(powerTransferTime, CoilType.PTx_Simulator, SectionID.TPT_2_9);
                ObjComm.Pol_UserInteractions(TestAction.TEXTS, CoilType.PTx_Simulator, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.VALIDATEPACKETS, CoilType.PTx_Simulator, true, true, false);
                // Getupdatedmsgs is read only after this wait returns, so the stored helper holds
                // what was gathered while the AddStatusMsgs elements were being watched.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, this.AddStatusMsgs());
                // A second selected run appends another helper, but grading still uses the first.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return bResult;
        }
        /// <summary>
        /// Grades the first capture into the case's result object; with no capture the case is
        /// marked Error with a request to re-run.
        /// </summary>
        public bool ValidateTest()
        {
            bool bResult = false;

            #region checking_test_results
            if (qIvalidationhelpers.Count > 0)
            {
                bResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own TestResult once the overload has attached its
                // subtests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            #endregion

            return bResult;
        }


        /// <summary>
        /// Which subtests reach qITest depends on how far the lookups get: no matching phase or no
        /// Power message attaches only the control-error subtest, marked Error; otherwise all three
        /// are attached.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            QITestResult testKeepAlifeReq = new QITestResult("TD_8_4_6 : Verify Proprietary/1o Packet", (int)ComplianceSubtestEnum.Step1_Send_Proprietry_Pac);
            QITestResult testControlErrorPac = new QITestResult("TD_8_4_6 : Verify Control Error Packet", (int)ComplianceSubtestEnum.Step2_Verify_Control_Error_Pacs);
            QITestResult testProp0x19Interval = new QITestResult("TD_8_4_6 : Measure timing of Proprietary packet ", (int)ComplianceSubtestEnum.Step3_Verify_Timing_of_Prop_0x54);
            try
            {
                // Selects the PWR phase associated with PROP_0x19; a null result means power
                // transfer with that traffic was not found.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PWR, 0, 0, MsgType.PROP_0x19);
                if (qIPhaseControl != null)
                {
                    // First Power message of the phase; its start time anchors the timing window
                    // checked below.
                    QIMsg prop0x19QIMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Power, 1);
                    if (prop0x19QIMsg != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testControlErrorPac, prop0x19QIMsg.GlobalPktIndex, prop0x19QIMsg.dStartTime, prop0x19QIMsg.dStartTime);
                        testControlErrorPac.UpdateTestResult(TestResult.PASS);

                        #region Validating Prop_0x19 data packet

                        List<QIMsg> Prop0x19_packets_Sent_by_BSUT = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseControl.qIMsgs, MsgType.PROP_0x19);
                        // Five or more PROP_0x19 messages pass this subtest and anchor it at the
                        // first one; fewer mark it INCOMPLETE. When a PROP_0x19 message is found
                        // below, the Size check replaces both this result and this description.
                        if (Prop0x19_packets_Sent_by_BSUT.Count >= 5)
                        {
                            testKeepAlifeReq.UpdateTestResult(TestResult.PASS);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(testKeepAlifeReq, Prop0x19_packets_Sent_by_BSUT.First().GlobalPktIndex, Prop0x19_packets_Sent_by_BSUT.First().dStartTime, Prop0x19_packets_Sent_by_BSUT.First().dStartTime);
                        }
                        else
                            testKeepAlifeReq.UpdateTestResult(TestResult.INCOMPLETE);

                        testKeepAlifeReq.UpdateTestDesc("Tester sent " + Prop0x19_packets_Sent_by_BSUT.Count + " PROP packets");

                        QIMsg prop0x19RxQIMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.PROP_0x19, 1);
                        if (prop0x19RxQIMsg != null)
                        {
                            // The window is open at both ends. With the Power message at 10.0, a
                            // PROP_0x19 at 12.5 passes, while one at exactly 12.0 or 18.0 is
                            // Error.
                            if (prop0x19RxQIMsg.dStartTime < (prop0x19QIMsg.dStartTime + 8.0) && prop0x19RxQIMsg.dStartTime > (prop0x19QIMsg.dStartTime + 2.0))
                                testProp0x19Interval.UpdateTestResult(TestResult.PASS);
                            else
                                testProp0x19Interval.UpdateTestResult(TestResult.Error);

                            testProp0x19Interval.UpdateTestDesc("Tester sent Proprietary/1o packet at " + StaticHelpers.FormatTime(prop0x19RxQIMsg.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(prop0x19QIMsg.dStartTime + 2.0) + "~" + StaticHelpers.FormatTime(prop0x19QIMsg.dStartTime + 8.0) + " ]");
                            #region Validating consecutive packet timing
                            // Every PROP_0x19 message of the phase, in list order, goes to the
                            // helper together with 5000 and 3000, and the same interval subtest
                            // object set just above.
                            List<QIMsg> cmp_pckts = qIPhaseControl.qIMsgs.FindAll(x => x.msgType == MsgType.PROP_0x19);

                            ObjComm.objhelper.ValidateConsecutivePacketTiming(testProp0x19Interval, cmp_pckts, 5000, 3000);
                            #endregion

                            // The first PROP_0x19 message's Size element must equal 0x19. If the
                            // lookup gives null, reading ParamValue throws and the catch runs
                            // before any subtest is attached.
                            QIMsgElement qIDecoded = ObjComm.objhelper.GetQIdecodedElement(prop0x19RxQIMsg.iMsgElements, MsgDecodedEnum.Size);
                            if (qIDecoded.ParamValue == 0x19)
                            {
                                testKeepAlifeReq.UpdateTestResult(TestResult.PASS);
                                testKeepAlifeReq.UpdateTestDesc("Tester sent " + prop0x19RxQIMsg.msgType.ToString() + " at " + StaticHelpers.FormatTime(prop0x19RxQIMsg.dStartTime));
                            }
                            else
                            {
                                testKeepAlifeReq.UpdateTestResult(TestResult.Error);
                                testKeepAlifeReq.UpdateTestDesc("Tester unable to send Prop 0x19 data packet");
                            }
                        }
                        else
                        {
                            testProp0x19Interval.UpdateTestResult(TestResult.Error);
                            testProp0x19Interval.UpdateTestDesc("Tester failed to send Proprietary Packet .");
                        }
                        #endregion

                        // Subtests are attached in this order: proprietary, control error, timing.
                        qITest.AddTest(testKeepAlifeReq);
                        qITest.AddTest(testControlErrorPac);
                        qITest.AddTest(testProp0x19Interval);
                    }
                    else
                    {
                        testControlErrorPac.UpdateTestResult(TestResult.Error);
                        testControlErrorPac.UpdateTestDesc("Tester failed to send Control error Packet .");

                        qITest.AddTest(testControlErrorPac);
                    }
                }
                else
                {
                    // Reached when no PWR phase with PROP_0x19 traffic exists; this branch sets
                    // the description before the result.
                    testControlErrorPac.UpdateTestDesc("BSUT could not enter into Power transfer phase with 5 Prop 0x19 packets.");
                    testControlErrorPac.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(testControlErrorPac);
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged with the test id; subtests not yet attached are
                // dropped, and qITest keeps whatever was added before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bResult;
        }

        #region StatusMessage
        /// <summary>
        /// Builds the list waitforvalidMsgs watches: a Power element numbered 1 and a PROP_0x19
        /// element numbered 2. Each element carries a text for received and a text for still
        /// missing. The StatusMessage is built with the value 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgElements = new List<StatusMessageElement>();
            
            StatusMessageElement coilCommunicationStatus = new StatusMessageElement(MsgType.Power, false, 1, MsgDecodedEnum.COMMAND);
            coilCommunicationStatus.strReceivedExpData = "Tester establishes Communication with BSUT.";
            coilCommunicationStatus.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgElements.Add(coilCommunicationStatus);

            StatusMessageElement dataPacketStatus = new StatusMessageElement(MsgType.PROP_0x19, false, 2, MsgDecodedEnum.COMMAND);
            dataPacketStatus.strReceivedExpData = "Tester sent Proprietary/1o data packet.";
            dataPacketStatus.strNotreceivedExpData = "Tester yet to send Proprietary/1o data packet, please adjust the coil!";
            msgElements.Add(dataPacketStatus);

            return new StatusMessage(msgElements, 2);
        }
        #endregion
    }
}
