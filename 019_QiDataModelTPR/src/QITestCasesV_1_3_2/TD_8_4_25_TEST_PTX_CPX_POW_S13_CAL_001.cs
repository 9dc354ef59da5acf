/*
 * Runs and judges one power transfer check in which the tester is expected to send RP_2 packets
 * with mode 0. ExecuteTestcase opens the service, swaps the coil, waits for the messages listed by
 * AddStatusMsgs, and stores the captured messages in a QIvalidationhelper. ValidateTest later
 * reads the first stored helper and adds sub-results to the test case's result object in a fixed
 * order: the phase result, one RP/0 summary result, then one response result per RP/0 packet.
 * ExecuteTestcase must run first, because ValidateTest reports NT when no helper was stored.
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
    /// testCase must be assigned before ExecuteTestcase or ValidateTest runs, because both read
    /// TestId and TestResultObject from it, and so does the catch block in the validation.
    /// </summary>
    class TD_8_4_25_TEST_PTX_CPX_POW_S13_CAL_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase adds one entry each time it runs with the test selected, but
        /// ValidateTest reads only index 0, so captures from later runs on the same instance are
        /// not validated.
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
        /// The tester configuration comes from QI_TesterCommCfg.GetTesterCommCfgObject, and the
        /// ObjComm setter can replace it afterwards.
        /// </summary>
        public TD_8_4_25_TEST_PTX_CPX_POW_S13_CAL_001()
        {
          
            m_ObjComm =  QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bSuccess = false;
            // The service is started and stopped whether or not the test is selected. Only the
            // capture in between depends on m_IsSelected, so an unselected test leaves the helper
            // list empty and ValidateTest falls into its NT branch.
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The 25 passed first is the same number as in the class name TD_8_4_25.
                ObjComm.StartTestCase_V_1_3(25, CoilType.FixedIR, SectionID.CPX, true, true, null, false, -1,
                  true, 0, false,false);
                // The coil swap happens before the wait, so the wait covers the traffic after the
                // FixedIR coil is placed.
                ObjComm.Pol_UserInteractions(TestAction.BTRemovecoil, CoilType.TxEvalIntended100mmCal);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.FixedIR);
                // The wait uses the two expected messages from AddStatusMsgs and the two-minute
                // delay parameter. Getupdatedmsgs is read only after the wait returns, so the
                // helper holds whatever was captured by then.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ALL, CoilType.FixedIR));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return bSuccess;
        }
        public bool ValidateTest()
        {
            bool bSuccess = false;
            // With no helper stored, the result is NT and the description asks the user to check
            // the setup and re-run.
            if (qIvalidationhelpers.Count > 0)
            {
                bSuccess = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // This runs after the sub-results have been added, and it passes the object's
                // current TestResult back through UpdateTestResult.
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
        /// The outcome of the check is carried by the sub-results added to qITest, not by the
        /// returned value.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bSuccess = false;
            try
            {
                QITestResult testRes = new QITestResult("TD_8_4_25 : Verify Power Transfer Phase", 1);
                QITestResult rpPktData = new QITestResult("TD_8_4_25 : Verify RP/0 packets", 2);
                QITestResult rpResPktData = null;
                // In the Piuma and PiumaWPC app modes the labels carry TD_8_4_26 instead of
                // TD_8_4_25, and the sub-result numbers 1 and 2 stay the same.
                if (LordeLix.QIHelper.QIAppmode == QIAppMode.Piuma || LordeLix.QIHelper.QIAppmode == QIAppMode.PiumaWPC)
                {
                    testRes = new QITestResult("TD_8_4_26 : Verify Power Transfer Phase", 1);
                    rpPktData = new QITestResult("TD_8_4_26 : Verify RP/0 packets", 2);
                    rpResPktData = null;
                }
                // This looks for the power phase with RP_2 as the message type of interest. A null
                // result means no such phase was found, and only the NT phase result is written.
                QIPhaseControl QIPhase_PowerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,Phase_Type.Power,0,0, MsgType.RP_2);
                if (QIPhase_PowerTransferPhase != null)
                {
                    testRes.UpdateTestResult(TestResult.P);
                    qITest.AddTest(testRes);
                    // Verifying RP/0 Packets
                    List<QIMsg> lstRpPkts = new List<QIMsg>();

                    // All RP_2 packets of the phase are scanned in order, and the decoded IPPmode
                    // of each one decides how it is treated.
                    List<QIMsg> lstRpPktsSentByTester = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(QIPhase_PowerTransferPhase.qIMsgs, MsgType.RP_2);
                    foreach (QIMsg msg in lstRpPktsSentByTester)
                    {
                        QIMsgElement modeEle = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.IPPmode);
                        // Mode 0 packets are collected for counting and for the response checks.
                        // Modes 1 and 2 set the summary result to NT. Every packet, whatever its
                        // mode, adds its mode and start time to the description.
                        if (modeEle.DecodedVal == 0)
                        {
                            lstRpPkts.Add(msg);
                        }
                        if (modeEle.DecodedVal == 1 || modeEle.DecodedVal == 2)
                        {
                            // RP packet with another mode sent
                            rpPktData.UpdateTestResult(TestResult.NT);
                        }
                        rpPktData.UpdateTestDesc("Tester sent RP packet with mode " + modeEle.DecodedVal + $" at {StaticHelpers.FormatTime(msg.dStartTime)}");
                    }
                    // A pass needs six or more RP/0 packets. For example, seven mode 0 packets
                    // give 7 > 5 and P, while five give F.
                    if (lstRpPkts.Count > 5)
                        rpPktData.UpdateTestResult(TestResult.P);
                    else
                        rpPktData.UpdateTestResult(TestResult.F);
                    // The timing spans from the start of the first RP/0 packet to the stop of the
                    // last one. When no packet was collected, no timing is mapped.
                    if (lstRpPkts.Count > 0)
                        rpPktData.Map_TestResult_Index_Timing(lstRpPkts.First().GlobalPktIndex, lstRpPkts.First().dStartTime, lstRpPkts.Last().dStopTime);
                    rpPktData.UpdateTestDesc($"Tester sent {lstRpPkts.Count.ToString()} RP/0 packets");
                    qITest.AddTest(rpPktData);

                    // One response result is built per RP/0 packet. Any of the four
                    // acknowledgement types passes, any other reply type fails, and a missing
                    // reply fails with its own wording.
                    QIMsg rp2responeMsg = null;

                    foreach (QIMsg msg in lstRpPkts)
                    {
                        rp2responeMsg = ObjComm.objhelper.GetQImessageResponse(QIPhase_PowerTransferPhase.qIMsgs, msg, MsgDecodedEnum.DigitalPing); 
                        rpResPktData = new QITestResult("TD_8_4_25 : Verify responses of RP/0 packets", 3);
                        if (LordeLix.QIHelper.QIAppmode == QIAppMode.Piuma || LordeLix.QIHelper.QIAppmode == QIAppMode.PiumaWPC)
                            rpResPktData = new QITestResult("TD_8_4_26 : Verify responses of RP/0 packets ", 3);
                        if (rp2responeMsg != null)
                        {
                            if (rp2responeMsg.msgType == MsgType.AckReceived || rp2responeMsg.msgType == MsgType.ACK || rp2responeMsg.msgType == MsgType.AckReceivedFromRx ||
                                     rp2responeMsg.msgType == MsgType.AckFromRx)
                                rpResPktData.UpdateTestResult(TestResult.P);
                            else
                                rpResPktData.UpdateTestResult(TestResult.F);
                            rpResPktData.UpdateTestDesc($"Response received for RP/0 packet at {StaticHelpers.FormatTime(msg.dStartTime)}" + " is " + rp2responeMsg.msgType);
                            // The timing points at the reply packet, not at the RP/0 packet it
                            // answers.
                            rpResPktData.Map_TestResult_Index_Timing(rp2responeMsg.GlobalPktIndex, rp2responeMsg.dStartTime, rp2responeMsg.dStopTime);
                        }
                        else
                        {
                            rpResPktData.UpdateTestResult(TestResult.F);
                            rpResPktData.UpdateTestDesc($"No response received for RP/0 packet at {StaticHelpers.FormatTime(msg.dStartTime)}");
                        }
                      
                        qITest.AddTest(rpResPktData);
                    }
                }
                else
                {
                    testRes.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase..");
                    testRes.UpdateTestResult(TestResult.NT);
                    qITest.AddTest(testRes);
                }
         
            }
            catch (Exception ex)
            {
                // Any exception ends the validation with a log entry, and the sub-results already
                // added to qITest stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + "--> ValidateTest()" + ex);
            }
         
            return bSuccess;

        }

       

        /// <summary>
        /// This builds the list of messages the wait in ExecuteTestcase looks for. The ID_3 element
        /// is tied to DigitalPing and built with 1, and the RP_2 element is tied to IPPmode with 2
        /// and 0, the mode this test counts. The 2 given to StatusMessage matches the two elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.ID_3, false, 1, MsgDecodedEnum.DigitalPing);
            // Each element carries one text for when its message has been seen and another, asking
            // for the coil to be adjusted, for when it has not.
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
