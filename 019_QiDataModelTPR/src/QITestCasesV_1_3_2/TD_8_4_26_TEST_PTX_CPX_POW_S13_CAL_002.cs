/*
 * Runs and judges a power transfer check in which the tester sends RP_2 packets with mode 0 until
 * a mode 2 packet appears. ExecuteTestcase swaps the coil, waits for the messages from
 * AddStatusMsgs, and stores the captured messages in a QIvalidationhelper. ValidateTest takes the
 * first stored helper and adds sub-results to the test case's result object. It writes the phase
 * result first, then a packet result and a response result for each RP/0 packet, then a closing
 * count result. When ExecuteTestcase stored no helper, ValidateTest reports NT.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase must be set before any method runs, because ExecuteTestcase, ValidateTest and the
    /// catch block all read it.
    /// </summary>
    class TD_8_4_26_TEST_PTX_CPX_POW_S13_CAL_002 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Entries are added only when the test is selected, and only the first entry is ever
        /// validated.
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

        public List<QIvalidationhelper> qIvalidationhelpers {  get => _qivalidation; set => _qivalidation = value; }

        /// <summary>
        /// ObjComm starts as the object returned by GetTesterCommCfgObject and can be replaced
        /// through its setter.
        /// </summary>
        public TD_8_4_26_TEST_PTX_CPX_POW_S13_CAL_002()
        {
          
            m_ObjComm =  QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bSuccess = false;
            // Start_Service and Stop_Service run on every call. The capture between them depends
            // on m_IsSelected, so an unselected test stores no helper.
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The 26 passed first is the same number as in the class name TD_8_4_26.
                ObjComm.StartTestCase_V_1_3(26, CoilType.FixedIR, SectionID.CPX, true, true, null, false, -1,
                  true,0,false,false);
                ObjComm.Pol_UserInteractions(TestAction.BTRemovecoil, CoilType.TxEvalIntended100mmCal);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.FixedIR);
                // Getupdatedmsgs is read after the wait returns, so the helper holds the messages
                // captured up to that point.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ALL, CoilType.FixedIR));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return bSuccess;
        }
        public bool ValidateTest()
        {
            bool bSuccess = false;
            // Only index 0 is validated. An empty list gives NT with a request to check the setup
            // and re-run.
            if (qIvalidationhelpers.Count > 0)
            {
                bSuccess = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The object's current TestResult is passed back through UpdateTestResult once the
                // sub-results are in.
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
        /// The outcome is carried by the sub-results added to qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bSuccess = false;
            try
            {
                QITestResult testRes = new QITestResult("TD_8_4_26 : Verify Power Transfer Phase", 1);
                QITestResult rpPktData = null;
                QITestResult rpResPktData = null;
                // In the Piuma and PiumaWPC app modes every label uses TD_8_4_27 instead of
                // TD_8_4_26. Only the phase label is switched here, and the per-packet labels are
                // switched inside the loop.
                if (LordeLix.QIHelper.QIAppmode == QIAppMode.Piuma || LordeLix.QIHelper.QIAppmode == QIAppMode.PiumaWPC)
                {
                    testRes = new QITestResult("TD_8_4_27 : Verify Power Transfer Phase", 1);
                }
                // Only the phase type is given here. When the helper returns null, the else branch
                // records NT.
                QIPhaseControl QIPhase_PowerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,Phase_Type.Power);
                if (QIPhase_PowerTransferPhase != null)
                {
                    testRes.UpdateTestResult(TestResult.P);
                    qITest.AddTest(testRes);
                    // Verifying RP/0 Packets
                    List<QIMsg> lstRpPkts = new List<QIMsg>();

                    List<QIMsg> lstRp2Pkts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(QIPhase_PowerTransferPhase.qIMsgs, MsgType.RP_2);

                    // Fresh packet and response results are built for each packet. A mode 1 packet
                    // matches neither branch below, so its objects are dropped without being
                    // added.
                    foreach(QIMsg msg in lstRp2Pkts)
                    {
                        QIMsgElement modeEle = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.IPPmode);
                        rpPktData = new QITestResult("TD_8_4_26 : Verify RP/0 packets", 2);
                        rpResPktData = new QITestResult("TD_8_4_26 : Verify responses of RP/0 packets", 3);
                        if (LordeLix.QIHelper.QIAppmode == QIAppMode.Piuma || LordeLix.QIHelper.QIAppmode == QIAppMode.PiumaWPC)
                        {
                            rpPktData = new QITestResult("TD_8_4_27 : Verify RP/0 packets", 2);
                            rpResPktData = new QITestResult("TD_8_4_27 : Verify responses of RP/0 packets", 3);
                        }
                        // For a mode 0 packet, the packet result passes with its time and timing,
                        // the packet is kept for the count, and its reply is then checked.
                        if (modeEle.DecodedVal == 0)
                        {
                            // Capture the response of RP/0 packets
                            rpPktData.UpdateTestResult(TestResult.P);
                            rpPktData.UpdateTestDesc("Tester sent RP packet with mode " + modeEle.DecodedVal + $" at {StaticHelpers.FormatTime(msg.dStartTime)}");
                            rpPktData.Map_TestResult_Index_Timing(msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime);
                            qITest.AddTest(rpPktData);

                            lstRpPkts.Add(msg);
                            QIMsg rpresMsg = ObjComm.objhelper.GetQImessageResponse(QIPhase_PowerTransferPhase.qIMsgs, msg, MsgDecodedEnum.DigitalPing);
                            // Only the four acknowledgement types pass. Any other reply type, or
                            // no reply at all, fails with the no-response wording.
                            if (rpresMsg != null && (rpresMsg.msgType == MsgType.AckReceived || rpresMsg.msgType == MsgType.ACK || rpresMsg.msgType == MsgType.AckReceivedFromRx ||
                                 rpresMsg.msgType == MsgType.AckFromRx))
                            {
                                rpResPktData.UpdateTestResult(TestResult.P);
                                rpResPktData.UpdateTestDesc($"Response received for RP/0 packet at {StaticHelpers.FormatTime(msg.dStartTime)}" + " is " + rpresMsg.msgType);
                            }
                            else
                            {
                                rpResPktData.UpdateTestResult(TestResult.F);
                                rpResPktData.UpdateTestDesc($"No response received for RP/0 packet at {StaticHelpers.FormatTime(msg.dStartTime)}");
                            }
                            // Timing is mapped only when a reply exists, and it points at the
                            // reply packet.
                            if (rpresMsg != null)
                                rpResPktData.Map_TestResult_Index_Timing(rpresMsg.GlobalPktIndex, rpresMsg.dStartTime, rpresMsg.dStopTime);
                            qITest.AddTest(rpResPktData);
                        }

                        // The first mode 2 packet is recorded as NT and ends the scan, so later
                        // packets are never seen. For example, modes 0,0,0,2,0 give three packet
                        // and response pairs, one NT entry, and a count of 3, which fails.
                        if(modeEle.DecodedVal == 2)
                        {
                            // RP/2 packet sent, stop verifying
                            rpPktData.UpdateTestResult(TestResult.NT);
                            rpPktData.UpdateTestDesc("Tester sent RP packet with mode " + modeEle.DecodedVal);
                            qITest.AddTest(rpPktData);
                            break;
                        }
                    }

                    // rpPktData is reused for the closing count result, and it keeps label number
                    // 2.
                    rpPktData = new QITestResult("TD_8_4_26 : Verify RP/0 packet count", 2);
                    if (LordeLix.QIHelper.QIAppmode == QIAppMode.Piuma || LordeLix.QIHelper.QIAppmode == QIAppMode.PiumaWPC)
                        rpPktData = new QITestResult("TD_8_4_27 : Verify RP/0 packet count", 2);
                    // A pass needs six or more RP/0 packets seen before any mode 2 packet.
                    if (lstRpPkts.Count > 5)
                        rpPktData.UpdateTestResult(TestResult.P);
                    else
                        rpPktData.UpdateTestResult(TestResult.F);
                    // The description uses the singular wording only for exactly one packet. Zero
                    // and two or more use the plural.
                    if (lstRpPkts.Count==1)
                        rpPktData.UpdateTestDesc($"Tester sent 1 RP/0 packet");
                    else
                        rpPktData.UpdateTestDesc($"Tester sent {lstRpPkts.Count.ToString()} RP/0 packets");
                    // The timing covers only the first RP/0 packet, from its start to its stop.
                    if (lstRpPkts.Count > 0)
                        rpPktData.Map_TestResult_Index_Timing(lstRpPkts.First().GlobalPktIndex, lstRpPkts.First().dStartTime, lstRpPkts.First().dStopTime);
                    qITest.AddTest(rpPktData);
                }
                else
                {
                    testRes.UpdateTestDesc("Tester unable to replace RP/0 packet in place of RP/2 packet..");
                    testRes.UpdateTestResult(TestResult.NT);
                    qITest.AddTest(testRes);
                }
         
            }
            catch (Exception ex)
            {
                // An exception stops validation with a log entry, and the sub-results added before
                // it remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + "--> ValidateTest()" + ex);
            }
         
            return bSuccess;

        }

       

        /// <summary>
        /// The wait looks for an ID_3 element tied to DigitalPing, built with 1, and an RP_2
        /// element tied to IPPmode, built with 2 and 0. The 2 given to StatusMessage matches the
        /// two elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.ID_3, false, 1, MsgDecodedEnum.DigitalPing);
            // Each element has a text for when its message is seen and another, asking for a coil
            // adjustment, for while it is not.
            statusMessageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lststatusMessageElements.Add(statusMessageElement);


            StatusMessageElement statusMessageElement2 = new StatusMessageElement(MsgType.RP_2, false, 2, MsgDecodedEnum.IPPmode, 0);
            statusMessageElement2.strReceivedExpData = "Tester sent RP/0 data packet.";
            statusMessageElement2.strNotreceivedExpData = "Tester yet to send RP/0 data packet, please adjust the coil!";
            lststatusMessageElements.Add(statusMessageElement2);

            var statusMessage = new StatusMessage(lststatusMessageElements, 2);
            return statusMessage;
        }
    }
}
