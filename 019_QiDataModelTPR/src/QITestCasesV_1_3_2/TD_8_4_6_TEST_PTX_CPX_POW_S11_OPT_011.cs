/*
 * Runs one power-transfer test case in which the tester loops a proprietary packet with header
 * 0x84 and then grades the captured traffic. ExecuteTestcase brackets the run between
 * Start_Service and Stop_Service, queues the packet, drives the user interactions, waits with the
 * prompts from AddStatusMsgs and stores the capture. ValidateTest grades the first stored capture
 * into up to three sub-results on the test case's result object. testCase must be assigned first,
 * and ExecuteTestcase must run before ValidateTest or validation reports a capture failure.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_011 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// One capture is appended per selected ExecuteTestcase run; ValidateTest grades only the
        /// first.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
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

        /// <summary>
        /// testCase is not set here and must be assigned before ExecuteTestcase reads
        /// testCase.TestId.
        /// </summary>
        public TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_011()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnrestult = false;
            // The service is started and later stopped whether or not the case is selected; only a
            // selected case stores a capture.
            ObjComm.Start_Service(testCase.TestId, _initialComState: StatusReg.E_Ping_Message_Received_00);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> iFWPktInfoObj = new List<QiPacket>();
                // The header 0x84 must stay equal to the UpdatePayload argument and to the value
                // ValidateTest checks.
                QiPacket obj84Pkt = new QiPacket(5, 0x00, 0x84, 0x00);
                obj84Pkt.payload = new List<byte>();
                obj84Pkt.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x84));
                obj84Pkt.PreambleCount = 0;
                obj84Pkt.enableRandomPayload = true;
                iFWPktInfoObj.Add(obj84Pkt);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.USER_SELECTION_AUTO, iFWPktInfoObj);
                ObjComm.StartTestCase_V_1_3(6, CoilType.LInductionCoilType, SectionID.OPT_009_PTX_CPX_S11,true);
                // Power transfer starts before TEST because the packets are searched for only in
                // the power transfer phase.
                ObjComm.Pol_UserInteractions(TestAction.TUI_WPC_START_POWER_TRANSFER, CoilType.LInductionCoilType);
                ObjComm.Pol_UserInteractions(TestAction.TEST, CoilType.LInductionCoilType);
                // AddStatusMsgs supplies the prompts for the Control_Error and PROPRIETARY_TYPE_8
                // packets during the wait.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, this.AddStatusMsgs());
                // The capture is stored whatever the wait produced, so an incomplete capture is
                // judged by the phase checks rather than by the count check.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(AppFrameWork.ComplianceSubtestEnum),coil:CoilType.LInductionCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return blnrestult;
        }
        /// <summary>
        /// An empty helper list (case not selected, or ExecuteTestcase never run) gives FAIL with a
        /// rerun hint; otherwise the first capture is graded.
        /// </summary>
        public bool ValidateTest()
        {
            bool blnrestult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                blnrestult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's current TestResult after the overload's sub-results have
                // been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return blnrestult;
        }
        /// <summary>
        /// p1 judges the proprietary packet count and header, p2 the Control_Error packet, p3 the
        /// first proprietary packet's timing. A missing phase or Control_Error adds only p2 to
        /// qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnrestult = false;
            QITestResult p1 = new QITestResult("TD_8_4_6 : Verify Proprietary/8 Packet", 1);
            QITestResult p2 = new QITestResult("TD_8_4_6 : Verify Control Error Packet", 2);
            QITestResult p3 = new QITestResult("TD_8_4_6 : Measure timing of Proprietary packet ", 3);
            try
            {
                // Null means no captured power transfer phase holds a PROPRIETARY_TYPE_8 message.
                QIPhaseControl expectedQIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, ExpectedmsginPhase: MsgType.PROPRIETARY_TYPE_8);
                if (expectedQIphase != null)
                {
                    // The Control_Error start time anchors p3's window.
                    QIMsg compliant84pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(expectedQIphase, MsgType.Control_Error, 1);
                    if (compliant84pkt != null)
                    {
                        QiDataModelTPR.ModuleHelperTPR.Map_TestResult_Index_Timing(p2, compliant84pkt.GlobalPktIndex, compliant84pkt.dStartTime, compliant84pkt.dStartTime);
                        p2.UpdateTestResult(TestResult.PASS);
                        List<QIMsg> lstPackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(expectedQIphase.qIMsgs, MsgType.PROPRIETARY_TYPE_8);
                        // Five or more proprietary packets pass p1; e.g. 2 captured gives
                        // ManualVerify with "Tester sent 2 PROP packets".
                        if (lstPackets.Count >= 5)
                        {
                            p1.UpdateTestResult(TestResult.PASS);
                            QiDataModelTPR.ModuleHelperTPR.Map_TestResult_Index_Timing(p1, lstPackets.First().GlobalPktIndex, lstPackets.First().dStartTime, lstPackets.First().dStartTime);
                        }
                        else
                            p1.UpdateTestResult(TestResult.ManualVerify);
                        p1.UpdateTestDesc("Tester sent " + lstPackets.Count.ToString() + " PROP packets");
                        // A found packet lets the header check overwrite p1's result and
                        // description.
                        QIMsg expectedPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(expectedQIphase, MsgType.PROPRIETARY_TYPE_8, 1);
                        if (expectedPacket != null)
                        {
                            // Strict bounds: with Control_Error at 200, a start of 203 passes
                            // while 202 or 208 fails.
                            if ((expectedPacket.dStartTime < (compliant84pkt.dStartTime + 8))  && expectedPacket.dStartTime > (compliant84pkt.dStartTime + 2))
                                p3.UpdateTestResult(TestResult.PASS);
                            else
                                p3.UpdateTestResult(TestResult.FAIL);

                            p3.UpdateTestDesc("Tester sent Proprietary/8 packet at " + StaticHelpers.FormatTime(expectedPacket.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(compliant84pkt.dStartTime + 2) + "~" + StaticHelpers.FormatTime(compliant84pkt.dStartTime + 8) + " ]");
                            // Every PROPRIETARY_TYPE_8 message of the phase goes to
                            // ValidateConsecutivePacketTiming with p3 and the 5000 and 3000
                            // arguments, after the window result is set.
                            List<QIMsg> lstnackes = expectedQIphase.qIMsgs.FindAll(x => x.msgType == MsgType.PROPRIETARY_TYPE_8);
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(p3, lstnackes, 5000, 3000);
                            QIMsgElement msgele = ObjComm.objhelper.GetQIdecodedElement(expectedPacket.iMsgElements, MsgDecodedEnum.HEADER);
                            // The header must equal 0x84, the value queued in ExecuteTestcase.
                            if (msgele.ParamValue == 0x84)
                            {
                                p1.UpdateTestResult(TestResult.PASS);
                                p1.UpdateTestDesc("Tester sent " + expectedPacket.msgType + " at " + StaticHelpers.FormatTime(expectedPacket.dStartTime));
                            }
                            else
                            {
                                p1.UpdateTestResult(TestResult.FAIL);
                                p1.UpdateTestDesc("Tester unable to send Prop 0x84 data packet");
                            }
                        }
                        else
                        {
                            p3.UpdateTestResult(TestResult.FAIL);
                            p3.UpdateTestDesc("Tester failed to send Proprietary Packet .");
                        }

                        // All three sub-results reach qITest only when the phase and the
                        // Control_Error packet were both found.
                        qITest.AddTest(p1);
                        qITest.AddTest(p2);
                        qITest.AddTest(p3);
                    }
                    else
                    {
                        p2.UpdateTestResult(TestResult.FAIL);
                        p2.UpdateTestDesc("Tester failed to send Control error Packet .");
                        qITest.AddTest(p2);
                    }
                }
                else
                {
                    p2.UpdateTestDesc("BSUT could not enter into Power transfer phase with 5 Prop 0x84 packets.");
                    p2.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(p2);
                }
            }
            catch (Exception ex)
            {
                // An exception before the AddTest calls is only logged, so qITest receives none of
                // these sub-results.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return blnrestult;
        }
        /// <summary>
        /// Control_Error is numbered 1 and PROPRIETARY_TYPE_8 numbered 2, each with its received
        /// and not-received text.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstUserMsgs = new List<StatusMessageElement>();
            StatusMessageElement smeele = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.END_OF_DECODED_ITEMS);
            smeele.strReceivedExpData = "Tester establishes Communication with BSUT.";
            smeele.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstUserMsgs.Add(smeele);
            StatusMessageElement smeele1 = new StatusMessageElement(MsgType.PROPRIETARY_TYPE_8, false, 2, MsgDecodedEnum.END_OF_DECODED_ITEMS);
            smeele1.strReceivedExpData = "Tester sent Proprietary/8 data packet.";
            smeele1.strNotreceivedExpData = "Tester yet to send Proprietary/8 data packet, please adjust the coil!";
            lstUserMsgs.Add(smeele1);
            return new StatusMessage(lstUserMsgs);
        }
    }
}
