/*
 * Runs a tester-side case in which the simulator sends a PROP_0x38 packet on a loop while power is
 * transferred, captures the traffic, and grades it into three subtests. ExecuteTestcase starts the
 * service and queues the looping packet. It then runs the case and its user prompts, and waits
 * while the status list from AddStatusMsgs is watched. The gathered messages are stored as a
 * QIvalidationhelper. ValidateTest takes the first stored helper, finds the PWR phase with
 * PROP_0x38 traffic, and adds subtest outcomes to the case's result object. testCase must be set
 * before either public method is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Holds the capture between ExecuteTestcase and ValidateTest, so both calls need the same
    /// instance.
    /// </summary>
    class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_006 : iTestCase
    {
        /// <summary>
        /// Case id and result object; both public methods and the catch block read it without
        /// checking for null.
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
        /// Tester link used by every service, packet, wait and capture call; the constructor sets
        /// it and the setter can swap it.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// ExecuteTestcase adds one helper for each selected run; ValidateTest grades only the
        /// first.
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
        /// The empty capture list lets ValidateTest report Error for a case that captured nothing,
        /// rather than reading index 0 of an empty list.
        /// </summary>
        public TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_006()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The service is started and stopped around the run either way; only a selected case sends
        /// packets and keeps a capture.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bResult = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 0xDF);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> textsendQipackets = new List<QiPacket>();

                // 0x38 here must stay equal to the UpdatePayload argument and to the Size value
                // ValidateTest expects.
                QiPacket textsendQipacket = new QiPacket(5.0, 0X00, 0x38,  0x00, false, false);
                textsendQipacket.payload = new List<byte>();
                textsendQipacket.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x38));
                textsendQipacket.PreambleCount = 0;
                textsendQipacket.enableRandomPayload = true;

                textsendQipackets.Add(textsendQipacket);

                // Clearing precedes LoopPacketwithTimer, so this case's packet list is queued
                // after the previous case is cleared.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.PTx, textsendQipackets);
                int powerTransferTime = 6; 
                ObjComm.StartTestCase_V_1_3(powerTransferTime,CoilType.PTx_Simulator,SectionID.TPT_2_9);
                ObjComm.Pol_UserInteractions(TestAction.TEXTS, CoilType.PTx_Simulator, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.VALIDATEPACKETS, CoilType.PTx_Simulator, true, true, false);
                // Getupdatedmsgs is called only after this wait returns, so the stored helper
                // contains what arrived while the AddStatusMsgs elements were watched.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, this.AddStatusMsgs());

                // Each further selected run appends another helper, but only index 0 is graded.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            ObjComm.Stop_Service(testCase.TestId, null, false);
            
            return bResult;
        }
        /// <summary>
        /// Grades the first capture into the case's result object; with none the case is set to
        /// Error and the description asks for a re-run.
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
        /// The subtests attached to qITest depend on the lookups: a missing phase or Power message
        /// attaches the control-error subtest alone as Error, and when both are found all three are
        /// attached.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            QITestResult testKeepAlifeReq = new QITestResult("TD_8_4_6 : Verify Proprietary/3 Packet", (int)ComplianceSubtestEnum.Step1_Send_Proprietry_Pac);
            QITestResult testControlErrorPac = new QITestResult("TD_8_4_6 : Verify Control Error Packet", (int)ComplianceSubtestEnum.Step2_Verify_Control_Error_Pacs);
            QITestResult testProp0x38Interval = new QITestResult("TD_8_4_6 : Measure timing of Proprietary packet ", (int)ComplianceSubtestEnum.Step3_Verify_Timing_of_Prop_0x54);

            try
            {
                // Finds the PWR phase that carries PROP_0x38 traffic; null means it was not
                // recorded.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PWR, 0, 0, MsgType.PROP_0x38);
                if (qIPhaseControl != null)
                {
                    // First Power message of the phase; its start time sets the timing limits
                    // below.
                    QIMsg prop0x38QIMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Power, 1);
                    if (prop0x38QIMsg != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testControlErrorPac, prop0x38QIMsg.GlobalPktIndex, prop0x38QIMsg.dStartTime, prop0x38QIMsg.dStartTime);
                        testControlErrorPac.UpdateTestResult(TestResult.PASS);

                        #region Validating Prop_0x38 data packet

                        List<QIMsg> Prop0x38_packets_Sent_by_BSUT = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseControl.qIMsgs, MsgType.PROP_0x38);

                        // Five or more PROP_0x38 messages pass and anchor this subtest at the
                        // first one; fewer give INCOMPLETE. Once a PROP_0x38 message is found
                        // below, the Size check replaces this result and description.
                        if (Prop0x38_packets_Sent_by_BSUT.Count >= 5)
                        {
                             testKeepAlifeReq.UpdateTestResult(TestResult.PASS);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(testKeepAlifeReq, Prop0x38_packets_Sent_by_BSUT.First().GlobalPktIndex, Prop0x38_packets_Sent_by_BSUT.First().dStartTime, Prop0x38_packets_Sent_by_BSUT.First().dStartTime);

                        }
                        else
                            testKeepAlifeReq.UpdateTestResult(TestResult.INCOMPLETE);


                        testKeepAlifeReq.UpdateTestDesc("Tester sent " + Prop0x38_packets_Sent_by_BSUT.Count + " PROP packets");

                        QIMsg prop0x38RxQIMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.PROP_0x38, 1);
                        if (prop0x38RxQIMsg != null)
                        {
                            // Limits are exclusive. With the Power message at 20.0 the window is
                            // 22.0 to 28.0: a PROP_0x38 at 21.5 is Error, and one at 25.0 passes.
                            if (prop0x38RxQIMsg.dStartTime < (prop0x38QIMsg.dStartTime + 8.0) && prop0x38RxQIMsg.dStartTime > (prop0x38QIMsg.dStartTime + 2.0))
                                testProp0x38Interval.UpdateTestResult(TestResult.PASS);
                            else
                                testProp0x38Interval.UpdateTestResult(TestResult.Error);

                            testProp0x38Interval.UpdateTestDesc("Tester sent Proprietary/3 packet at " + StaticHelpers.FormatTime(prop0x38RxQIMsg.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(prop0x38QIMsg.dStartTime + 2.0) + "~" + StaticHelpers.FormatTime(prop0x38QIMsg.dStartTime + 8.0) + " ]");

                            #region Validating consecutive packet timing
                            // Every PROP_0x38 message in the phase, in list order, is handed over
                            // with 5000 and 3000 and with the same interval subtest set just
                            // above.
                            List<QIMsg> cmp_pckts = qIPhaseControl.qIMsgs.FindAll(x => x.msgType == MsgType.PROP_0x38);

                            ObjComm.objhelper.ValidateConsecutivePacketTiming(testProp0x38Interval, cmp_pckts, 5000, 3000);
                            #endregion

                            // The first PROP_0x38 message must have a Size element of 0x38. A null
                            // lookup throws on ParamValue, and the catch runs before any subtest
                            // is attached.
                            QIMsgElement qIDecoded = ObjComm.objhelper.GetQIdecodedElement(prop0x38RxQIMsg.iMsgElements, MsgDecodedEnum.Size);
                            if (qIDecoded.ParamValue == 0x38)
                            {
                                testKeepAlifeReq.UpdateTestResult(TestResult.PASS);
                                testKeepAlifeReq.UpdateTestDesc("Tester sent " + prop0x38RxQIMsg.msgType.ToString() + " at " + StaticHelpers.FormatTime(prop0x38RxQIMsg.dStartTime));
                            }
                            else
                            {
                                testKeepAlifeReq.UpdateTestResult(TestResult.Error);
                                testKeepAlifeReq.UpdateTestDesc("Tester unable to send Prop 0x38 data packet");
                            }
                        }
                        else
                        {
                            testProp0x38Interval.UpdateTestResult(TestResult.Error);
                            testProp0x38Interval.UpdateTestDesc("Tester failed to send Proprietary Packet .");
                        }
                        #endregion

                        // Attach order is proprietary, control error, timing.
                        qITest.AddTest(testKeepAlifeReq);
                        qITest.AddTest(testControlErrorPac);
                        qITest.AddTest(testProp0x38Interval);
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
                    // Reached when no PWR phase with PROP_0x38 traffic exists; this branch writes
                    // the description before the result.
                    testControlErrorPac.UpdateTestDesc("BSUT could not enter into Power transfer phase with 5 Prop 0x38 packets.");
                    testControlErrorPac.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(testControlErrorPac);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the test id and nothing more; subtests not yet
                // attached are dropped, and earlier additions to qITest remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return bResult;
        }

        #region StatusMessage
        /// <summary>
        /// Creates the list that waitforvalidMsgs watches: Power numbered 1 and PROP_0x38 numbered
        /// 2. Each element carries a text for received and a text for still missing. The
        /// StatusMessage is built with the value 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgElements = new List<StatusMessageElement>();
            
            StatusMessageElement coilCommunicationStatus = new StatusMessageElement(MsgType.Power, false, 1, MsgDecodedEnum.COMMAND);
            coilCommunicationStatus.strReceivedExpData = "Tester establishes Communication with BSUT.";
            coilCommunicationStatus.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgElements.Add(coilCommunicationStatus);

            StatusMessageElement dataPacketStatus = new StatusMessageElement(MsgType.PROP_0x38, false, 2, MsgDecodedEnum.COMMAND);
            dataPacketStatus.strReceivedExpData = "Tester sent Proprietary/3 data packet.";
            dataPacketStatus.strNotreceivedExpData = "Tester yet to send Proprietary/3 data packet, please adjust the coil!";
            msgElements.Add(dataPacketStatus);

            return new StatusMessage(msgElements, 2);
        }
        #endregion
    }
}
