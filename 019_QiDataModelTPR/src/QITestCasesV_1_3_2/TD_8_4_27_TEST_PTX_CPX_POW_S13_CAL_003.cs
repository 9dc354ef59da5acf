/*
 * Runs and judges a power transfer check in which the tester sends RP_2 packets with mode 2 until
 * a mode 1 packet appears. ExecuteTestcase swaps the coil, waits for the messages from
 * AddStatusMsgs, and stores the captured messages in a QIvalidationhelper. ValidateTest looks for
 * a power phase holding an RP_2 message. It then adds a packet result and a response result for
 * each mode 2 packet, followed by a closing count result. No separate phase result is written, and
 * a missing phase is reported as NT under the RP/2 packets label.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase must be set before use, because every method and the catch block read TestId or
    /// TestResultObject from it.
    /// </summary>
    class TD_8_4_27_TEST_PTX_CPX_POW_S13_CAL_003 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Entries are added only when the test is selected, and ValidateTest uses only the first
        /// one.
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

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        /// <summary>
        /// ObjComm is taken from GetTesterCommCfgObject and can be swapped through its setter.
        /// </summary>
        public TD_8_4_27_TEST_PTX_CPX_POW_S13_CAL_003()
        {

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bSuccess = false;
            // The service is opened and closed on every call. An unselected test skips the
            // capture, stores no helper, and so validates as NT.
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The 27 passed first is the same number as in the class name TD_8_4_27.
                ObjComm.StartTestCase_V_1_3(27, CoilType.FixedIR, SectionID.CPX, true, true, null, false, -1,
                  true, 0, false,false);
                // The calibration coil is removed and the FixedIR coil placed before the wait
                // starts.
                ObjComm.Pol_UserInteractions(TestAction.BTRemovecoil, CoilType.TxEvalIntended100mmCal);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.FixedIR);
                // The wait uses the expected messages from AddStatusMsgs, and the captured
                // messages are read only after it returns.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ALL, CoilType.FixedIR));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return bSuccess;
        }
        public bool ValidateTest()
        {
            bool bSuccess = false;
            // An empty helper list means nothing was captured for this run, so the result is NT
            // with a request to re-run.
            if (qIvalidationhelpers.Count > 0)
            {
                bSuccess = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // UpdateTestResult is given the object's own TestResult after the sub-results have
                // been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NT);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return bSuccess;

        }

        /// <summary>
        /// testRes serves three purposes: the per-packet RP/2 result, the closing count result, and
        /// the not-found result. rpPktData holds the per-packet response result.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bSuccess = false;
            try
            {
                QITestResult testRes = null;
                QITestResult rpPktData = null;
              
                // This asks for a power phase together with an RP_2 message, passing -1 and
                // DigitalPing as given. Null leads to the NT branch below.
                QIPhaseControl QIPhase_PowerTransferPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl,Phase_Type.Power, MsgType.RP_2, -1, MsgDecodedEnum.DigitalPing);
                if (QIPhase_PowerTransferPhase != null)
                {
                    // Verifying RP/2 Packets
                    List<QIMsg> lstRp2Pkts = new List<QIMsg>();




                    // Every packet of type RP_2 is collected here whatever its mode; the count
                    // further down uses only the mode 2 packets kept in lstRp2Pkts.
                    List<QIMsg> lstRpPkts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(QIPhase_PowerTransferPhase.qIMsgs, MsgType.RP_2);

                    // Packets are scanned in phase order. In the Piuma and PiumaWPC app modes the
                    // labels use TD_8_4_28 instead of TD_8_4_27.
                    foreach (QIMsg msg in lstRpPkts)
                    {
                        QIMsgElement modeEle = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.IPPmode);
                       
                        testRes = new QITestResult("TD_8_4_27 : Verify RP/2 packets", 2);
                        rpPktData = new QITestResult("TD_8_4_27 : Verify responses of RP/2 packets", 3);
                        if (LordeLix.QIHelper.QIAppmode == QIAppMode.Piuma || LordeLix.QIHelper.QIAppmode == QIAppMode.PiumaWPC)
                        {
                            testRes = new QITestResult("TD_8_4_28 : Verify RP/2 packets", 2);
                            rpPktData = new QITestResult("TD_8_4_28 : Verify responses of RP/2 packets", 3);
                        }
                        // For a mode 2 packet, the packet result passes with its time and timing,
                        // the packet is counted, and its reply is checked.
                        if (modeEle.DecodedVal == 2)
                        {
                            // Capture the response of RP/2 packets
                            testRes.UpdateTestResult(TestResult.P);
                            testRes.UpdateTestDesc("Tester sent RP packet with mode " + modeEle.DecodedVal + $" at {StaticHelpers.FormatTime(msg.dStartTime)}");
                            testRes.Map_TestResult_Index_Timing(msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime);
                            qITest.AddTest(testRes);

                            lstRp2Pkts.Add(msg);
                            QIMsg rp2responeMsg = ObjComm.objhelper.GetQImessageResponse(QIPhase_PowerTransferPhase.qIMsgs, msg, MsgDecodedEnum.DigitalPing);
                            // Only the four acknowledgement types pass. Any other reply, or none,
                            // fails with the no-response wording.
                            if (rp2responeMsg != null && (rp2responeMsg.msgType == MsgType.AckReceived || rp2responeMsg.msgType == MsgType.ACK || rp2responeMsg.msgType == MsgType.AckReceivedFromRx ||
                                 rp2responeMsg.msgType == MsgType.AckFromRx))
                            {
                                rpPktData.UpdateTestResult(TestResult.P);
                                rpPktData.UpdateTestDesc($"Response received for RP/2 packet at {StaticHelpers.FormatTime(msg.dStartTime)}" + " is " + rp2responeMsg.msgType);
                            }
                            else
                            {
                                rpPktData.UpdateTestResult(TestResult.F);
                                rpPktData.UpdateTestDesc($"No response received for RP/2 packet at  {StaticHelpers.FormatTime(msg.dStartTime)}");
                            }
                            // Timing is mapped only when a reply exists, and it marks the reply
                            // packet.
                            if (rp2responeMsg != null)
                                rpPktData.Map_TestResult_Index_Timing(rp2responeMsg.GlobalPktIndex, rp2responeMsg.dStartTime, rp2responeMsg.dStopTime);
                            qITest.AddTest(rpPktData);
                        }

                        // The first mode 1 packet is recorded as NT and ends the scan, and mode 0
                        // packets are skipped without any entry. For example, modes 0,2,2,1,2 give
                        // two packet and response pairs, one NT entry, and a count of 2, which
                        // fails.
                        if (modeEle.DecodedVal == 1)
                        {
                            // RP/1 packet sent, stop verifying
                            testRes.UpdateTestResult(TestResult.NT);
                            testRes.UpdateTestDesc("Tester sent RP packet with mode " + modeEle.DecodedVal + $" at {StaticHelpers.FormatTime(msg.dStartTime)}");
                            qITest.AddTest(testRes);
                            break;
                        }
                    }

                    // testRes is reused for the count result, with label number 2.
                    testRes = new QITestResult("TD_8_4_27 : Verify RP/2 packets count", 2);
                    if (LordeLix.QIHelper.QIAppmode == QIAppMode.Piuma || LordeLix.QIHelper.QIAppmode == QIAppMode.PiumaWPC)
                        testRes = new QITestResult("TD_8_4_28 : Verify RP/2 packets count", 2);
                    // The count covers only the mode 2 packets checked above. Six or more pass,
                    // so five fail.
                    if (lstRp2Pkts.Count > 5)
                        testRes.UpdateTestResult(TestResult.P);
                    else
                        testRes.UpdateTestResult(TestResult.F);

                    testRes.UpdateTestDesc($"Tester sent {lstRp2Pkts.Count.ToString()} RP/2 packets");
                    // The timing points at the first RP_2 packet of any mode, so it is mapped even
                    // when no mode 2 packet was counted.
                    if (lstRpPkts.Count > 0)
                        testRes.Map_TestResult_Index_Timing(lstRpPkts.First().GlobalPktIndex, lstRpPkts.First().dStartTime, lstRpPkts.First().dStopTime);
                    qITest.AddTest(testRes);
                }
                else
                {
                    // When the phase is not found, the NT result uses the RP/2 packets label,
                    // because no phase result exists in this test.
                    testRes = new QITestResult("TD_8_4_27 : Verify RP/2 packets", 2);
                    if (LordeLix.QIHelper.QIAppmode == QIAppMode.Piuma || LordeLix.QIHelper.QIAppmode == QIAppMode.PiumaWPC)
                        testRes = new QITestResult("TD_8_4_28 : Verify RP/2 packets", 2);
                    testRes.UpdateTestDesc("Tester unable to send RP/2 data packet..");
                    testRes.UpdateTestResult(TestResult.NT);
                    qITest.AddTest(testRes);
                }
         
            }
            catch (Exception ex)
            {
                // An exception ends validation with a log entry, and the sub-results already added
                // stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + "--> ValidateTest()" + ex);
            }

            return bSuccess;

        }

       

        /// <summary>
        /// The wait looks for an ID_3 element tied to DigitalPing, built with 1, and an RP_2
        /// element tied to IPPmode, built with 2 and 2, the mode this test counts. The 2 given to
        /// StatusMessage matches the two elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.ID_3, false, 1, MsgDecodedEnum.DigitalPing);
            // Each element has a text for when its message is seen and one, asking for a coil
            // adjustment, for while it is still missing.
            statusMessageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lststatusMessageElements.Add(statusMessageElement);


            StatusMessageElement statusMessageElement2 = new StatusMessageElement(MsgType.RP_2, false, 2, MsgDecodedEnum.IPPmode, 2);
            statusMessageElement2.strReceivedExpData = "Tester sent RP/2 data packet.";
            statusMessageElement2.strNotreceivedExpData = "Tester yet to send RP/2 data packet, please adjust the coil!";
            lststatusMessageElements.Add(statusMessageElement2);

            var statusMessage = new StatusMessage(lststatusMessageElements, 2);
            return statusMessage;
        }
    }
}
