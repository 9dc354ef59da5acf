/*
 * Holds two negotiation-phase test cases that share one flow: the constructor takes the shared
 * tester communication object and sets negPhaseCheck on ModuleHelperTPT, ExecuteTestcase captures
 * packets between Start_Service and Stop_Service, and ValidateTest checks the capture and adds a
 * subtest result. ExecuteTestcase must run before ValidateTest. If no capture was stored,
 * ValidateTest marks the case FTR_Failed_To_Respond. The first class checks the request value of
 * General_Request packets against a set chosen by app mode. The second checks that
 * Specific_Request packets with SRQ data 5 carry a nonzero C4_S_NEW_RP value.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase
{
    /// <summary>
    /// Passes only if every General_Request logged in a negotiation phase, up to the first
    /// Specific_Request with SRQ data 0, carries a request value from the set for the current app
    /// mode.
    /// </summary>
    public class TD_8_3_8_TEST_PRX_CPX_NEG_S07_GRQ_001 : iTestCase
    {
        /// <summary>
        /// Filled in the constructor from GetTesterCommCfgObject; both the capture and the
        /// validation go through it and its objhelper.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be set through testCase before ExecuteTestcase runs, since TestId, m_IsSelected and
        /// TestResultObject are all read from it.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Gets one entry per run, and only when the test is selected; ValidateTest reads only the
        /// first entry.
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

        public TD_8_3_8_TEST_PRX_CPX_NEG_S07_GRQ_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // Sets a flag on the shared ModuleHelperTPT state as the object is built, before any
            // capture starts.
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }

        /// <summary>
        /// Stop_Service runs whether or not the test is selected, so the service is always closed
        /// after Start_Service; the returned value stays false.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool RetValue = false;
            // start service/ the data collection
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.BPPNegotiationPhase, 3, 1, CoilType.CoilNone);
                // Blocks with the five-minute delay from QITimingParameters as its timeout;
                // AddStatusMsgs supplies an empty status element list.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount,
                   AddStatusMsgs());

                // Getupdatedmsgs runs only after the wait, so the helper wraps the messages
                // captured by then, together with the coil type from the result object.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoneType, testCase.TestResultObject.TestCoilType));

            }

            //  Stop the service
            ObjComm.Stop_Service(testCase.TestId);

            return RetValue;
        }

        /// <summary>
        /// Validates only the first capture and then writes the result the overload left back
        /// through UpdateTestResult; an empty list gives FTR_Failed_To_Respond with a setup hint.
        /// </summary>
        public bool ValidateTest()
        {
            bool RetValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                RetValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FTR_Failed_To_Respond);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

            }
            return RetValue;
        }

        // Validate Test Case Steps
        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool RetValue = false;

             // Starts empty, so in any app mode other than BpmMp2 or BpmMp3 no value matches and
             // the first logged GRQ fails the check.
             List<byte> grqvaluetocheck = new List<byte>();
            if(FWAppObj.FWHost.appModeState==QIAppMode.BpmMp2)
            {
                grqvaluetocheck = new List<byte>() { 0x00, 0x30, 0x31, 0x1e, 0x1f, 0x2e, 0x2f, 0x3f, 0x4f, 0x5f, 0x6f, 0x7f, 0x8f };
            }
            else if (FWAppObj.FWHost.appModeState == QIAppMode.BpmMp3)
            {
                // Holds every BpmMp2 value plus 0x32, and the BpmMp3 descriptions below name one
                // set member more than the BpmMp2 ones.
                grqvaluetocheck = new List<byte>() { 0x00, 0x30, 0x31, 0x32, 0x1e, 0x1f, 0x2e, 0x2f, 0x3f, 0x4f, 0x5f, 0x6f, 0x7f, 0x8f };
            }
      

            QITestResult testSubTestObj = new QITestResult("TD_8_3_8 : Verify GRQ packets");
            try
            {
                // Takes the negotiation phase that GetMaxPhaseMsgs returns for General_Request; if
                // it returns null, control goes to the fallback that only checks whether any
                // negotiation phase was logged.
                QIPhaseControl xphasectrlmsgs = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Qi_Negotiation, MsgType.General_Request);
                if (xphasectrlmsgs != null)
                {
                    // The first Specific_Request with SRQ data 0 is the cutoff: GRQ packets
                    // starting at or after it are not checked, and without it every GRQ in the
                    // phase is checked.
                    QIMsg srq_en = xphasectrlmsgs.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQ_S_SRQ_DATA).DecodedVal == 0);

                    List<QIMsg> qiGRQMsgList;
                    if (srq_en != null)
                        qiGRQMsgList = xphasectrlmsgs.qIMsgs.FindAll(x => x.msgType == MsgType.General_Request && x.dStartTime < srq_en.dStartTime);
                    else
                        qiGRQMsgList = xphasectrlmsgs.qIMsgs.FindAll(x => x.msgType == MsgType.General_Request);

                    if (qiGRQMsgList.Count > 0)
                    {
                        // Maps the subtest to the span from the first GRQ's start time to the last
                        // GRQ's stop time, using the first packet's global index.
                        ObjComm.objhelper.UpdateTestResultswithMapping(testSubTestObj, qiGRQMsgList.First().GlobalPktIndex, qiGRQMsgList.First().dStartTime, qiGRQMsgList.Last().dStopTime);
                        // Each match sets Pass, so the result ends as Pass only if no packet
                        // failed. The first mismatch sets Fail, maps that packet, writes the
                        // mode-specific description and ends the loop. For example, with values
                        // 0x00 and 0x99 in BpmMp2, the second packet fails.
                        foreach (QIMsg qIMsg in qiGRQMsgList)
                        {
                            QIMsgElement qIMsgculfrerpElement = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.SRQ_S_SRQ_DATA);
                            if (grqvaluetocheck.Contains((byte)qIMsgculfrerpElement.DecodedVal))
                            {
                                testSubTestObj.UpdateTestResult(TestResult.FTR_Pass);
                            }
                            else
                            {
                                testSubTestObj.UpdateTestResult(TestResult.FTR_Fail);
                                ObjComm.objhelper.UpdateTestResultswithMapping(testSubTestObj, qIMsg, "");
                                if (FWAppObj.FWHost.appModeState == QIAppMode.BpmMp2)
                                    testSubTestObj.UpdateTestDesc(string.Format("TPT logged GRQ with request as {0} that is not in set of (GRQ/id, GRQ/cap, GRQ/prop,GRQ/null)", qIMsgculfrerpElement.DecodedVal));
                                else if (FWAppObj.FWHost.appModeState == QIAppMode.BpmMp3)
                                    testSubTestObj.UpdateTestDesc(string.Format("TPT logged GRQ with request as {0} that is not in set of (GRQ/id, GRQ/cap, GRQ/prop,GRQ/xcap, GRQ/null)", qIMsgculfrerpElement.DecodedVal));

                                break;
                            }
                        }
                        // The success description is written only when the loop left Pass, and
                        // only in BpmMp2 or BpmMp3.
                        if (testSubTestObj.TestResult == TestResult.FTR_Pass)
                            if (FWAppObj.FWHost.appModeState == QIAppMode.BpmMp2)
                                testSubTestObj.UpdateTestDesc("All logged GRQ data packets are in set of (GRQ/id, GRQ/cap, GRQ/prop,GRQ/null)");
                            else if(FWAppObj.FWHost.appModeState == QIAppMode.BpmMp3)
                            testSubTestObj.UpdateTestDesc("All logged GRQ data packets are in set of (GRQ/id, GRQ/cap, GRQ/prop,GRQ/xcap, GRQ/null)");

                        testobj.AddTest(testSubTestObj);
                    }
                    else
                    {
                        // TPT fails to log data packets
                        testobj.UpdateTestDesc("TPT failed to log GRQ data packets");
                        // A phase with no GRQ before the cutoff sets the parent result itself to
                        // Pass with a description, and no subtest is added.
                        testobj.UpdateTestResult(TestResult.FTR_Pass);
                    }
                }
                else
                {
                    // This fallback passes if any negotiation phase with messages exists, mapping
                    // its full span, and gives FTR_Failed_To_Respond if none does.
                    QIPhaseControl negotiation_Phase = QiPktData.QIPhaseControl.Find(x => x.PhaseType == Phase_Type.Qi_Negotiation);
                    // If the phase or its message list is null, the lifted comparison is false
                    // instead of throwing, so that case leads to FTR_Failed_To_Respond.
                    if (negotiation_Phase?.qIMsgs?.Count() > 0)
                    {
                        testSubTestObj.UpdateTestResult(TestResult.FTR_Pass);
                        ObjComm.objhelper.UpdateTestResultswithMapping(testSubTestObj, negotiation_Phase.qIMsgs.First().GlobalPktIndex, negotiation_Phase.qIMsgs.First().dStartTime, negotiation_Phase.qIMsgs.Last().dStopTime, "TPT failed to log GRQ data packets");
                    }
                    else
                    {
                        testSubTestObj.UpdateTestResult(TestResult.FTR_Failed_To_Respond);
                        testSubTestObj.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun");
                    }
                    testobj.AddTest(testSubTestObj);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged with the method name; a subtest not yet added by then
                // does not reach testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex.ToString()));
            }
            return RetValue;
        }

        // Test Case Specific Status Messages
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // The element list is empty, so waitforvalidMsgs gets no status elements for this
            // test.
            return new StatusMessage(statusMessageElements);
        }
    }


    /// <summary>
    /// Passes only if Specific_Request packets with SRQ data 5 in one phase, before the first one
    /// with SRQ data 0, all carry a nonzero C4_S_NEW_RP value.
    /// </summary>
    public class TD_8_3_9_TEST_PRX_CPX_NEG_S07_REP_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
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

        public TD_8_3_9_TEST_PRX_CPX_NEG_S07_REP_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool RetValue = false;
            // start service/ the data collection
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.BPPNegotiationPhase, 3, 1, CoilType.CoilNone);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount,
                   AddStatusMsgs());

                // Same capture as the GRQ test: the messages are stored only when the test is
                // selected, and ValidateTest reads entry 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoneType, testCase.TestResultObject.TestCoilType));
            }

            //  Stop the service
            ObjComm.Stop_Service(testCase.TestId);

            return RetValue;
        }

        public bool ValidateTest()
        {
            bool RetValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                RetValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FTR_Failed_To_Respond);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

            }
            return RetValue;
        }

        // Validate Test Case Steps
        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool RetValue = false;
            QITestResult Testresult = new QITestResult("TD_8_3_9 : Verify Re-ping Value in SRQ/rep data packet");
            try
            {
                // Message Cut Section Start Msg
                QIMsg srq_rep = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQ_S_SRQ_DATA).DecodedVal == 5);
                if (srq_rep != null)
                {
                    // Picks the first phase whose message list holds that exact packet, so only
                    // packets of that one phase are checked below.
                    var xphasectrlmsgs = QiPktData.QIPhaseControl.FirstOrDefault(item => item.qIMsgs.Contains(srq_rep));
                    if (xphasectrlmsgs != null)
                    {
                        // Applies the same SRQ data 0 cutoff as the GRQ check. If every data-5
                        // packet in the phase starts after the cutoff, the list is empty and no
                        // subtest is added.
                        QIMsg srq_en = xphasectrlmsgs.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQ_S_SRQ_DATA).DecodedVal == 0);

                        List<QIMsg> qiSRQMsgList;
                        if (srq_en != null)
                            qiSRQMsgList = xphasectrlmsgs.qIMsgs.FindAll(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQ_S_SRQ_DATA).DecodedVal == 5 && x.dStartTime < srq_en.dStartTime);
                        else
                            qiSRQMsgList = xphasectrlmsgs.qIMsgs.FindAll(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQ_S_SRQ_DATA).DecodedVal == 5);

                        if (qiSRQMsgList.Count > 0)
                        {
                            // Maps the subtest from the first SRQ packet's start time to the last
                            // one's dStopTick.
                            ObjComm.objhelper.UpdateTestResultswithMapping(Testresult, qiSRQMsgList.First().GlobalPktIndex, qiSRQMsgList.First().dStartTime, qiSRQMsgList.Last().dStopTick);

                            foreach (QIMsg qIMsg in qiSRQMsgList)
                            {
                                QIMsgElement QIMsgElementNRP = qIMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.C4_S_NEW_RP);
                                // A zero value fails at once: the packet is mapped with a reason,
                                // the subtest is added and the method returns, so later packets
                                // are not checked. Any nonzero value sets Pass.
                                if (QIMsgElementNRP.DecodedVal == 0)
                                {
                                    Testresult.UpdateTestResult(TestResult.FTR_Fail);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(Testresult, qIMsg, "TPT logged Re-ping value in SRQ/rep data packet as Zero");
                                    testobj.AddTest(Testresult);
                                    return false; //Break all if failed   
                                }
                                else
                                {
                                    Testresult.UpdateTestResult(TestResult.FTR_Pass);
                                }
                            }
                            // Reached with Pass only when no packet returned early. For example,
                            // values 1, 3 and 2 leave Pass and add the subtest with the all-values
                            // description.
                            if (Testresult.TestResult == TestResult.FTR_Pass)
                            {
                                Testresult.UpdateTestDesc("TPT logged all Re-ping delay values of SRQ/rep data packets are 1 or higher");
                                testobj.AddTest(Testresult);
                            }
                        }
                    }
                }
                else
                {
                    // Timeout and Display 
                    QIPhaseControl negotiation_Phase = QiPktData.QIPhaseControl.Find(x => x.PhaseType == Phase_Type.Qi_Negotiation);
                    // With no data-5 packet anywhere, a logged negotiation phase counts as Pass
                    // over its full span; First and Last need that phase to hold at least one
                    // message.
                    if (negotiation_Phase != null)
                    {
                        // Update Test Result Map for Pass Msg
                        Testresult.UpdateTestResult(TestResult.FTR_Pass);
                        ObjComm.objhelper.UpdateTestResultswithMapping(Testresult, negotiation_Phase.qIMsgs.First().GlobalPktIndex, negotiation_Phase.qIMsgs.First().dStartTime, negotiation_Phase.qIMsgs.Last().dStopTime, "TPT failed to log SRQ/rep data packet");
                    }
                    else
                    {
                        Testresult.UpdateTestResult(TestResult.FTR_Failed_To_Respond);
                        Testresult.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun");
                    }
                    testobj.AddTest(Testresult);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the method name only, so a subtest not yet added
                // stays unreported.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex.ToString()));
            }
            return RetValue;
        }

        // Test Case Specific Status Messages
        public StatusMessage AddStatusMsgs()
        {
            // dsr_rm stays empty, so no status elements are given to waitforvalidMsgs.
            List<StatusMessageElement> dsr_rm = new List<StatusMessageElement>();
            return new StatusMessage(dsr_rm);
        }
    }

}
