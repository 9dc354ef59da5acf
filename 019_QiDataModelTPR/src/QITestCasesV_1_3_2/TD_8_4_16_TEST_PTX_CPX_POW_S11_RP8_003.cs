/*
 * Grades a check in which the tester sends RP8 packets on the RXD coil during power transfer.
 * ExecuteTestcase opens the tester service and, only when the case is selected, switches the coil
 * off and on. It then waits on the status messages built by AddStatusMsgs and stores the capture
 * in qIvalidationhelpers; Stop_Service runs either way. ValidateTest must be called afterwards. It
 * grades only the first stored helper, or marks the whole case QI_INVALID when none was stored.
 * The overload records a power-transfer-phase entry, an RP8 count entry and one timing entry for
 * each gap between consecutive RP8 packets.
 */
using AppFrameWork;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_16_TEST_PTX_CPX_POW_S11_RP8_003 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backs testCase; both ExecuteTestcase and ValidateTest read TestId and TestResultObject
        /// from it without a null check, so it must be assigned before either runs.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;

        public QiDataResultsModel.TestCaseDetails testCase
        {
            set { testObj = value; }
            get { return testObj; }
        }
        public QI_TesterCommCfg ObjComm
        {
            set { m_ObjComm = value; }
            get { return m_ObjComm; }
        }

        /// <summary>
        /// Holds one helper per selected run; the constructor starts it empty, and ValidateTest
        /// grades only element 0, so helpers added by later runs are not read.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_16_TEST_PTX_CPX_POW_S11_RP8_003()
        {
            // The comm object comes from the static GetTesterCommCfgObject factory; the ObjComm
            // setter can replace it before a run.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            Boolean bResult = false;
            // Start_Service and Stop_Service bracket the run even when the case is not selected,
            // in which case nothing is added to qIvalidationhelpers.
            m_ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                m_ObjComm.StartTestCase_V_1_3(16, CoilType.RXD_COIL, SectionID.POWER_SIGNAL_11, false, true);
                m_ObjComm.Pol_UserInteractions(TestAction.TEST_COIL_OFF, CoilType.RXD_COIL, true, true);
                m_ObjComm.Pol_UserInteractions(TestAction.TEST_COIL_ON, CoilType.RXD_COIL, true, true);
                // Waits using the timing parameter named _2_MinutesDelay and the list from
                // AddStatusMsgs; whatever Getupdatedmsgs returns afterwards is stored, whether or
                // not every status message appeared.
                m_ObjComm.waitforvalidMsgs(10, m_ObjComm.QITimingParameters._2_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx, CoilType.RXD_COIL));
            }
            m_ObjComm.Stop_Service(testCase.TestId, null);

            return bResult;
        }
        public bool ValidateTest()
        {
            bool bResult = false;
            // An empty list means no capture was stored, either because ExecuteTestcase was not
            // run or because the case was not selected.
            if (qIvalidationhelpers.Count > 0)
            {
                bResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Runs after the overload has added its sub-results, passing the object's current
                // TestResult back to UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.QI_INVALID);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return bResult;
        }
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            Boolean bResult = false;

            try
            {
                QiDataResultsModel.QITestResult PT_PHASE_TEST = new QiDataResultsModel.QITestResult("TD_8_4_16 : Verify Power Transfer Phase", 1);
                QiDataResultsModel.QITestResult SENT_RP8_TEST = new QiDataResultsModel.QITestResult("TD_8_4_16 : Verify RP8 packet", 2);

                // In QIMode_1_0_Ext the same checks are relabelled TD_8_4_17; their ids 1 and 2 do
                // not change.
                if (QIHelper.QIAppmode == QIAppMode.QIMode_1_0_Ext)
                {
                    PT_PHASE_TEST = new QiDataResultsModel.QITestResult("TD_8_4_17 : Verify Power Transfer Phase", 1);
                    SENT_RP8_TEST = new QiDataResultsModel.QITestResult("TD_8_4_17 : Verify RP8 packet", 2);
                }
                // A null phase means no transmitter power-transfer phase was found, and grading
                // ends with only the phase entry, marked QI_INVALID.
                QIPhaseControl PTphase = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TX_PT);

                if (PTphase != null)
                {
                    PT_PHASE_TEST.UpdateTestResult(TestResult.QI_PASS);
                    qITest.AddTest(PT_PHASE_TEST);
                    // Despite its name, CFGMessages holds the RP8 packets of the power-transfer
                    // phase, in the order the helper returns them.
                    List<QIMsg> CFGMessages = m_ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PTphase.qIMsgs, MsgType.QIMSG_1_0_RP8);
                    if (CFGMessages?.Count == 0)
                        SENT_RP8_TEST.UpdateTestDesc("Tester unable to send atleast 2 RP8 packet");
                    else if (CFGMessages?.Count == 1)
                        SENT_RP8_TEST.UpdateTestDesc("Tester sent " + CFGMessages.Count.ToString() + " RP8 packet");
                    else
                        SENT_RP8_TEST.UpdateTestDesc("Tester sent " + CFGMessages.Count.ToString() + " RP8 packets");
                    // With two or more RP8 packets the count entry is set to QiFail and mapped to
                    // the first packet, and each consecutive pair then gets its own timing entry.
                    // With fewer packets no gap exists, so the count entry passes with a note that
                    // T received could not be measured.
                    if (CFGMessages.Count >= 2)
                    {
                        SENT_RP8_TEST.UpdateTestResult(TestResult.QiFail);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SENT_RP8_TEST, CFGMessages.First().GlobalPktIndex, CFGMessages.First().dStartTime, CFGMessages.First().dStopTime);
                        qITest.AddTest(SENT_RP8_TEST);
                        double Treceived = 0;
                        int sample = 1;
                        QiDataResultsModel.QITestResult T_received = null;
                        for (int i = 0; i < CFGMessages.Count - 1; i++)
                        {
                            // The gap is taken between start times. For example, starts at 10.000
                            // and 34.005 give 24.005, which lies inside the open window (23.996,
                            // 24.016) and is QI_PASS; a gap of 24.020 would be QI_INVALID.
                            Treceived = CFGMessages[i + 1].dStartTime - CFGMessages[i].dStartTime;
                            if (QIHelper.QIAppmode == QIAppMode.QIMode_1_0_Baseline)
                                T_received = new QiDataResultsModel.QITestResult(string.Format("TD_8_4_16 : Verify T received for RP8 packets {0} & {1}", sample, (sample = sample + 1)), 3);
                            else if (QIHelper.QIAppmode == QIAppMode.QIMode_1_0_Ext)
                                T_received = new QiDataResultsModel.QITestResult(string.Format("TD_8_4_17 : Verify T received for RP8 packets {0} & {1}", sample, (sample = sample + 1)), 3);
                            if (Treceived > 23.996 && Treceived < 24.016)
                            {
                                T_received.UpdateTestResult(TestResult.QI_PASS);
                                T_received.UpdateTestDesc("Measured T_received at " + StaticHelpers.FormatTime(CFGMessages[i].dStartTime, Units.SECONDS) + " is " + StaticHelpers.FormatTime(Treceived, Units.SECONDS));
                            }
                            else
                            {
                                T_received.UpdateTestResult(TestResult.QI_INVALID);
                                T_received.UpdateTestDesc("Measured T_received at " + StaticHelpers.FormatTime(CFGMessages[i].dStartTime, Units.SECONDS) + " is " + StaticHelpers.FormatTime(Treceived, Units.SECONDS));
                            }
                            // Each timing entry spans from the earlier packet's start to the later
                            // packet's stop.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(T_received, CFGMessages[i].GlobalPktIndex, CFGMessages[i].dStartTime, CFGMessages[i + 1].dStopTime);
                            qITest.AddTest(T_received);
                        }
                    }
                    else
                    {
                        SENT_RP8_TEST.UpdateTestResult(TestResult.QI_PASS);
                        SENT_RP8_TEST.UpdateTestDesc("Unable to measure Treceived between consecutive RP8 packets.");
                        qITest.AddTest(SENT_RP8_TEST);
                    }
                }
                else
                {
                    PT_PHASE_TEST.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase..");
                    PT_PHASE_TEST.UpdateTestResult(TestResult.QI_INVALID);
                    qITest.AddTest(PT_PHASE_TEST);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id; entries already added to qITest stay
                // in place.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOG_ERROR, this.testCase.TestId.ToString() + "--> ValidateTest()" + ex?.ToString());
            }
            return bResult;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listMsgs = new List<StatusMessageElement>();
            // Element 1 waits for the communication-state message and element 2 for an RP8 packet;
            // each carries the text shown when it has or has not been seen.
            StatusMessageElement CommuncationMsg = new StatusMessageElement(MsgType.QIFW_CURRENT_COMM_STATE_MESSAGE, false, 1);
            CommuncationMsg.strReceivedExpData = "Tester establishes Communication with BSUT.";
            CommuncationMsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            listMsgs.Add(CommuncationMsg);

            StatusMessageElement SentRP8Pkt = new StatusMessageElement(MsgType.QIMSG_1_0_RP8, false, 2);
            SentRP8Pkt.strReceivedExpData = "Tester sent RP8 data packet.";
            SentRP8Pkt.strNotreceivedExpData = "Tester yet to send RP8 data packet, please adjust the coil!";
            listMsgs.Add(SentRP8Pkt);

            // The count passed here equals the number of elements in the list.
            return new StatusMessage(listMsgs, 2);
        }
    }
}
