/*
 * Runs a tester-side case in which the simulator sends a PROP_0x28 packet on a loop during power
 * transfer, records the exchange, and turns it into three subtests. ExecuteTestcase opens the
 * service and loads the looping packet. It then runs the test and the user prompts, and waits
 * while watching the status list from AddStatusMsgs. The captured messages are kept as a
 * QIvalidationhelper. ValidateTest grades the first kept helper by locating the PWR phase with
 * PROP_0x28 traffic, and attaches results to the case's result object. testCase has to be assigned
 * before either public method is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// An instance carries the capture from ExecuteTestcase to ValidateTest, so both must be called
    /// on the same object.
    /// </summary>
    class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_004:iTestCase
    {
        /// <summary>
        /// Case id and result object; the public methods and the catch block use it with no null
        /// check.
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
        /// Tester link behind every service, packet, wait and capture call; set by the constructor
        /// and replaceable through the setter.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// One helper is appended for each selected run of ExecuteTestcase; only the entry at index
        /// 0 is graded.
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
        /// The capture list starts empty, so ValidateTest on a case that captured nothing takes its
        /// Error branch instead of indexing past the end.
        /// </summary>
        public TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_004()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The service is started and stopped around the run in every case; packets are sent and a
        /// capture stored only when the case is selected.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bResult = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 0xDF);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> textsendQipackets = new List<QiPacket>();

                // The value 0x28 here must match the UpdatePayload argument below and the Size
                // value checked in ValidateTest.
                QiPacket textsendQipacket = new QiPacket(5.0, 0X00,
                                                  0x28,
                                                    0x00, false, false);
                textsendQipacket.payload = new List<byte>();
                textsendQipacket.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x28));
                textsendQipacket.PreambleCount = 0;
                textsendQipacket.enableRandomPayload = true;

                textsendQipackets.Add(textsendQipacket);

                // The previous case is cleared before LoopPacketwithTimer, so this case's packet
                // list is loaded after the clear.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.PTx, textsendQipackets);

                int powerTransferTime = 6;

                ObjComm.StartTestCase_V_1_3(powerTransferTime, CoilType.PTx_Simulator, SectionID.TPT_2_9);
                ObjComm.Pol_UserInteractions(TestAction.TEXTS, CoilType.PTx_Simulator, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.VALIDATEPACKETS, CoilType.PTx_Simulator, true, true, false);
                // Getupdatedmsgs is read only after this wait returns, so the stored helper
                // reflects traffic gathered while the AddStatusMsgs elements were watched.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, this.AddStatusMsgs());

                // Repeated selected runs each add a helper, yet grading looks only at the first.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return bResult;
        }
        /// <summary>
        /// Grades the first capture into the result object; without one the case becomes Error and
        /// the description asks for a re-run.
        /// </summary>
        public bool ValidateTest()
        {
            bool bResult = false;

            #region checking_test_results
            if (qIvalidationhelpers.Count > 0)
            {
                bResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own TestResult after the overload has attached
                // its subtests.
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
        /// How many subtests reach qITest depends on the lookups: a missing phase or Power message
        /// attaches only the control-error subtest as Error, and success on both attaches all
        /// three.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            QITestResult testKeepAlifeReq = new QITestResult("TD_8_4_6 : Verify Proprietary/2e Packet", (int)ComplianceSubtestEnum.Step1_Send_Proprietry_Pac);
            QITestResult testControlErrorPac = new QITestResult("TD_8_4_6 : Verify Control Error Packet", (int)ComplianceSubtestEnum.Step2_Verify_Control_Error_Pacs);
            QITestResult testProp0x28Interval = new QITestResult("TD_8_4_6 : Measure timing of Proprietary packet ", (int)ComplianceSubtestEnum.Step3_Verify_Timing_of_Prop_0x54);

            try
            {
                // Finds the PWR phase linked to PROP_0x28; null means no such power transfer was
                // recorded.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PWR, 0, 0, MsgType.PROP_0x28);
                if (qIPhaseControl != null)
                {
                    // First Power message in the phase; its start time is the reference for the
                    // timing limits.
                    QIMsg prop0x28QIMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Power, 1);
                    if (prop0x28QIMsg != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testControlErrorPac, prop0x28QIMsg.GlobalPktIndex, prop0x28QIMsg.dStartTime, prop0x28QIMsg.dStartTime);
                        testControlErrorPac.UpdateTestResult(TestResult.PASS);

                        #region Validating Prop_0x28 data packet

                        List<QIMsg> Prop0x28_packets_Sent_by_BSUT = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseControl.qIMsgs, MsgType.PROP_0x28);
                        // At least five PROP_0x28 messages pass this subtest and tie it to the
                        // first; fewer give INCOMPLETE. If a PROP_0x28 message is found below, the
                        // Size check overwrites this result and description.
                        if (Prop0x28_packets_Sent_by_BSUT.Count >= 5)
                        {
                            testKeepAlifeReq.UpdateTestResult(TestResult.PASS);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(testKeepAlifeReq, Prop0x28_packets_Sent_by_BSUT.First().GlobalPktIndex, Prop0x28_packets_Sent_by_BSUT.First().dStartTime, Prop0x28_packets_Sent_by_BSUT.First().dStartTime);
                        }
                        else
                            testKeepAlifeReq.UpdateTestResult(TestResult.INCOMPLETE);

                        testKeepAlifeReq.UpdateTestDesc("Tester sent " + Prop0x28_packets_Sent_by_BSUT.Count + " PROP packets");

                        QIMsg prop0x28RxQIMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.PROP_0x28, 1);
                        if (prop0x28RxQIMsg != null)
                        {
                            // Both bounds are exclusive. A Power message at 4.0 gives limits 6.0
                            // to 12.0: a PROP_0x28 at 9.0 passes, and one at 12.0 is Error.
                            if (prop0x28RxQIMsg.dStartTime < (prop0x28QIMsg.dStartTime + 8.0) && prop0x28RxQIMsg.dStartTime > (prop0x28QIMsg.dStartTime + 2.0))
                                testProp0x28Interval.UpdateTestResult(TestResult.PASS);
                            else
                                testProp0x28Interval.UpdateTestResult(TestResult.Error);

                            testProp0x28Interval.UpdateTestDesc("Tester sent Proprietary/2e packet at " + StaticHelpers.FormatTime(prop0x28RxQIMsg.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(prop0x28QIMsg.dStartTime + 2.0) + "~" + StaticHelpers.FormatTime(prop0x28QIMsg.dStartTime + 8.0) + " ]");

                            #region Validating consecutive packet timing
                            // All PROP_0x28 messages of the phase, in list order, are passed with
                            // 5000 and 3000 and with the same interval subtest set just above.
                            List<QIMsg> cmp_pckts = qIPhaseControl.qIMsgs.FindAll(x => x.msgType == MsgType.PROP_0x28);

                            ObjComm.objhelper.ValidateConsecutivePacketTiming(testProp0x28Interval, cmp_pckts, 5000, 3000);
                            #endregion

                            // The Size element of the first PROP_0x28 message must equal 0x28. A
                            // null lookup makes ParamValue throw, and the catch runs before any
                            // subtest is attached.
                            QIMsgElement qIDecoded = ObjComm.objhelper.GetQIdecodedElement(prop0x28RxQIMsg.iMsgElements, MsgDecodedEnum.Size);
                            if (qIDecoded.ParamValue == 0x28)
                            {
                                testKeepAlifeReq.UpdateTestResult(TestResult.PASS);
                                testKeepAlifeReq.UpdateTestDesc("Tester sent " + prop0x28RxQIMsg.msgType.ToString() + " at " + StaticHelpers.FormatTime(prop0x28RxQIMsg.dStartTime));
                            }
                            else
                            {
                                testKeepAlifeReq.UpdateTestResult(TestResult.Error);
                                testKeepAlifeReq.UpdateTestDesc("Tester unable to send Prop 0x28 data packet");
                            }
                        }
                        else
                        {
                            testProp0x28Interval.UpdateTestResult(TestResult.Error);
                            testProp0x28Interval.UpdateTestDesc("Tester failed to send Proprietary Packet .");
                        }
                        #endregion

                        // Subtests are attached in the order proprietary, control error, timing.
                        qITest.AddTest(testKeepAlifeReq);
                        qITest.AddTest(testControlErrorPac);
                        qITest.AddTest(testProp0x28Interval);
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
                    // Taken when no PWR phase with PROP_0x28 traffic is found; the description is
                    // written before the result here.
                    testControlErrorPac.UpdateTestDesc("BSUT could not enter into Power transfer phase with 5 Proprietary Packet .");
                    testControlErrorPac.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(testControlErrorPac);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged with the test id; any subtest not yet attached is
                // lost, and qITest keeps what was added before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return bResult;
        }

        #region StatusMessage
        /// <summary>
        /// Supplies the elements waitforvalidMsgs watches: Power as number 1 and PROP_0x28 as
        /// number 2. Each element has a text for received and a text for not yet received. The
        /// StatusMessage is built with the value 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgElements = new List<StatusMessageElement>();
            
            StatusMessageElement coilCommunicationStatus = new StatusMessageElement(MsgType.Power, false, 1, MsgDecodedEnum.COMMAND);
            coilCommunicationStatus.strReceivedExpData = "Tester establishes Communication with BSUT.";
            coilCommunicationStatus.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgElements.Add(coilCommunicationStatus);

            StatusMessageElement dataPacketStatus = new StatusMessageElement(MsgType.PROP_0x28, false, 2, MsgDecodedEnum.COMMAND);
            dataPacketStatus.strReceivedExpData = "Tester sent Proprietary/2e data packet.";
            dataPacketStatus.strNotreceivedExpData = "Tester yet to send Proprietary/2e data packet, please adjust the coil!";
            msgElements.Add(dataPacketStatus);

            return new StatusMessage(msgElements, 2);
        }
        #endregion
    }
}
