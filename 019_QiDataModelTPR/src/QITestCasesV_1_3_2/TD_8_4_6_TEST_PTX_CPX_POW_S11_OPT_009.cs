/*
 * Runs one power-transfer test case in which the tester loops a proprietary packet with header
 * 0x68 and then grades the captured traffic. ExecuteTestcase starts the service, queues the
 * packet, drives the user interactions, waits for messages and stores the capture as one
 * QIvalidationhelper. ValidateTest then reads the first stored helper and writes up to three
 * sub-results into the test case's result object. The testCase property must be set before either
 * method runs, and ExecuteTestcase must run first or validation reports a capture failure.
 * AddStatusMsgs builds the two progress prompts for the expected packets.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_009 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase with one capture per selected run; ValidateTest reads only
        /// index 0, so a second run appends an entry that is never graded.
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
        /// Both the comm object and an empty helper list exist after construction, so ValidateTest
        /// can test Count without a null check; testCase stays null until assigned, and
        /// ExecuteTestcase dereferences it at once.
        /// </summary>
        public TD_8_4_6_TEST_PTX_CPX_POW_S11_OPT_009()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnrestult = false;
            // The service is started before the selection check and stopped at the end on both
            // paths, so an unselected case still opens and closes it but stores no capture.
            ObjComm.Start_Service(testCase.TestId, _initialComState: StatusReg.E_Ping_Message_Received_00);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> iFWPktInfoObj = new List<QiPacket>();
                // The header 0x68 here must match the UpdatePayload argument and the header that
                // ValidateTest checks; changing only one makes the header check fail.
                QiPacket obj84Pkt = new QiPacket(5, 0x00, 0x68, 0x00);
                obj84Pkt.payload = new List<byte>();
                obj84Pkt.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x68));
                obj84Pkt.PreambleCount = 0;
                obj84Pkt.enableRandomPayload = true;
                iFWPktInfoObj.Add(obj84Pkt);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.USER_SELECTION_AUTO, iFWPktInfoObj);
                ObjComm.StartTestCase_V_1_3(6, CoilType.LInductionCoilType, SectionID.OPT_009_PTX_CPX_S11,true);
                // Power transfer is started before the TEST action because ValidateTest searches
                // only the power transfer phase for the looped packet.
                ObjComm.Pol_UserInteractions(TestAction.TUI_WPC_START_POWER_TRANSFER, CoilType.LInductionCoilType);
                ObjComm.Pol_UserInteractions(TestAction.TEST, CoilType.LInductionCoilType);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);
                // The capture is stored whatever the wait produced; ValidateTest decides from its
                // content, so an incomplete capture still yields a helper and reaches the phase
                // checks.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(AppFrameWork.ComplianceSubtestEnum),coil:CoilType.LInductionCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return blnrestult;
        }
        /// <summary>
        /// Grades the first stored capture into testCase.TestResultObject; with no capture (case
        /// not selected, or ExecuteTestcase never run) it records FAIL with a rerun hint instead.
        /// </summary>
        public bool ValidateTest()
        {
            bool blnrestult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                blnrestult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own current TestResult after the overload has
                // added its sub-results.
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
        /// p1 covers the proprietary packet count and header, p2 the Control_Error packet, p3 when
        /// the first proprietary packet arrives. Only sub-results reached on the taken branch are
        /// added to qITest, so an early failure adds p2 alone.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnrestult = false;
            QITestResult p1 = new QITestResult("TD_8_4_6 : Verify Proprietary/6 Packet", 1);
            QITestResult p2 = new QITestResult("TD_8_4_6 : Verify Control Error Packet", 2);
            QITestResult p3 = new QITestResult("TD_8_4_6 : Measure timing of Proprietary packet ", 3);
            try
            {
                // A null phase means no power transfer phase holding a PROPRIETARY_TYPE_6 message
                // was captured, which is reported through p2.
                QIPhaseControl expectedQIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, ExpectedmsginPhase: MsgType.PROPRIETARY_TYPE_6);
                if (expectedQIphase != null)
                {
                    // This Control_Error packet is the time reference for p3's window below.
                    QIMsg compliant68pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(expectedQIphase, MsgType.Control_Error, 1);
                    if (compliant68pkt != null)
                    {
                        QiDataModelTPR.ModuleHelperTPR.Map_TestResult_Index_Timing(p2, compliant68pkt.GlobalPktIndex, compliant68pkt.dStartTime, compliant68pkt.dStartTime);
                        p2.UpdateTestResult(TestResult.PASS);
                        List<QIMsg> lstPackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(expectedQIphase.qIMsgs, MsgType.PROPRIETARY_TYPE_6);
                        // Five or more proprietary packets pass p1 and map it to the first one;
                        // fewer leave it for manual verification, e.g. 3 captured gives
                        // ManualVerify with "Tester sent 3 PROP packets".
                        if (lstPackets.Count >= 5)
                        {
                            QiDataModelTPR.ModuleHelperTPR.Map_TestResult_Index_Timing(p1, lstPackets.First().GlobalPktIndex, lstPackets.First().dStartTime, lstPackets.First().dStartTime);
                            p1.UpdateTestResult(TestResult.PASS);
                        }
                        else
                            p1.UpdateTestResult(TestResult.ManualVerify);
                        p1.UpdateTestDesc("Tester sent " + lstPackets.Count.ToString() + " PROP packets");
                        // When this packet exists, the header check below overwrites p1's result
                        // and description, so the count-based outcome stands only when it is null.
                        QIMsg expectedPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(expectedQIphase, MsgType.PROPRIETARY_TYPE_6, 1);
                        if (expectedPacket != null)
                        {
                            // Both bounds are strict: with the Control_Error start at 100, a
                            // proprietary start of 105 passes while 102 or 108 fails; the limits
                            // are in the same units as dStartTime.
                            if ((expectedPacket.dStartTime < (compliant68pkt.dStartTime + 8)) && expectedPacket.dStartTime > (compliant68pkt.dStartTime + 2))
                                p3.UpdateTestResult(TestResult.PASS);
                            else
                                p3.UpdateTestResult(TestResult.FAIL);

                            p3.UpdateTestDesc("Tester sent Proprietary/6 packet at " + StaticHelpers.FormatTime(expectedPacket.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(compliant68pkt.dStartTime + 2) + "~" + StaticHelpers.FormatTime(compliant68pkt.dStartTime + 8) + " ]");
                            // Every proprietary message in the phase goes to
                            // ValidateConsecutivePacketTiming together with p3 and the 5000 and
                            // 3000 arguments, after the window check has already set p3.
                            List<QIMsg> lstnackes = expectedQIphase.qIMsgs.FindAll(x => x.msgType == MsgType.PROPRIETARY_TYPE_6);
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(p3, lstnackes, 5000, 3000);
                            QIMsgElement msgele = ObjComm.objhelper.GetQIdecodedElement(expectedPacket.iMsgElements, MsgDecodedEnum.HEADER);
                            // The header must equal 0x68, the value queued in ExecuteTestcase.
                            if (msgele.ParamValue == 0x68)
                            {
                                p1.UpdateTestResult(TestResult.PASS);
                                p1.UpdateTestDesc("Tester sent " + expectedPacket.msgType + " at " + StaticHelpers.FormatTime(expectedPacket.dStartTime));
                            }
                            else
                            {
                                p1.UpdateTestResult(TestResult.FAIL);
                                p1.UpdateTestDesc("Tester unable to send Prop 0x68 data packet");
                            }
                        }
                        else
                        {
                            p3.UpdateTestResult(TestResult.FAIL);
                            p3.UpdateTestDesc("Tester failed to send Proprietary Packet .");
                        }

                        // All three sub-results are added only on this branch, in p1, p2, p3
                        // order.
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
                    p2.UpdateTestDesc("BSUT could not enter into Power transfer phase with 5 Prop 0x68 packets.");
                    p2.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(p2);
                }
            }
            catch (Exception ex)
            {
                // An exception before the AddTest calls is only logged, leaving qITest without
                // these sub-results and the method returning false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return blnrestult;
        }
        /// <summary>
        /// Builds the prompts for the expected packets: Control_Error numbered 1 and
        /// PROPRIETARY_TYPE_6 numbered 2, each with a received and a not-received text.
        /// </summary>
        public StatusMessage AddStatusMsgs() {
            List<StatusMessageElement> lstUserMsgs = new List<StatusMessageElement>();
            StatusMessageElement smeele = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.END_OF_DECODED_ITEMS);
            smeele.strReceivedExpData = "Tester establishes Communication with BSUT.";
            smeele.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstUserMsgs.Add(smeele);
            StatusMessageElement smeele1 = new StatusMessageElement(MsgType.PROPRIETARY_TYPE_6, false, 2, MsgDecodedEnum.END_OF_DECODED_ITEMS);
            smeele1.strReceivedExpData = "Tester sent Proprietary/6 data packet.";
            smeele1.strNotreceivedExpData = "Tester yet to send Proprietary/6 data packet, please adjust the coil!";
            lstUserMsgs.Add(smeele1);
            return new StatusMessage(lstUserMsgs);
        }
    }
}
