/*
 * Holds four TD 8.4.4 test cases. EPT_013 runs its test itself: ExecuteTestcase drives the tester
 * to send one configured packet, waits for the expected status messages and stores the captured
 * trace in a QIvalidationhelper. ValidateTest then grades that trace into three sub-results on
 * testCase.TestResultObject. EPT_012, EPT_014 and EPT_015 hold no test logic; each forwards both
 * calls to a class in the QITestCasesV_1_3_2 namespace. For every class the caller must set
 * testCase first, then call ExecuteTestcase, then ValidateTest.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    using global::QiDataResultsModel;
    using System.Collections.Generic;
    using System.Linq;
    using System;

    /*
    1.x to 1.3.3
    : Since there is no change in requirement, calling from v1.3.2
    */
    public class TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_012 : iTestCase
    {
        /// <summary>
        /// The v1.3.2 object that does the real work. It is created once in the constructor, so
        /// repeated runs reuse the same instance.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_012 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_012()
        {
            // The wrapper's own ObjComm is never handed to this object, so setting ObjComm on the
            // wrapper does not reach it.
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_012();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bRetval = false;
            // testCase is passed to the delegate only here. ValidateTest must therefore follow
            // ExecuteTestcase, and both objects then write results into the same TestCaseDetails.
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Replaces the list made in the constructor with the delegate's own list reference.
            // Later reads of qIvalidationhelpers see what the delegate captured.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return bRetval;
        }
        public bool ValidateTest()
        {
            bool bRetval = false;
            // The delegate's return value is not used. The outcome is read from
            // testCase.TestResultObject, which the delegate shares.
            reflectionTestObj.ValidateTest();
            return bRetval;
        }
    }

    /// <summary>
    /// Unlike its neighbours, this class sends its own packet and grades the captured trace against
    /// 0x0E and the terminate timing.
    /// </summary>
    public class TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_013 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }


        public TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_013()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts empty so that ValidateTest can tell from Count whether ExecuteTestcase
            // captured anything.
            _qivalidation = new List<QIvalidationhelper>();
        }


        public bool ExecuteTestcase()
        {
            bool bRetval = false;
            // Starts the service before the selection check, and Stop_Service below closes it on
            // both paths.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // When the case is not selected, nothing is captured and the list stays empty.
            // ValidateTest then takes its FAIL branch with the setup message.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //send CFG packet, PTX not supported
                List<AppFrameWork.QiPacket> lstQiPackets = new List<AppFrameWork.QiPacket>();
                AppFrameWork.QiPacket packet = new AppFrameWork.QiPacket(5, 0, 2, 0, false, false);
                // The single payload byte 0x0E is the value that ValidateTest later expects in the
                // header of the first PTX packet.
                packet.payload = new List<byte>() { 0x0E };
                packet.PreambleCount = 0;
                lstQiPackets.Add(packet);

                // Clears data left from the previous test before the packet list is handed to the
                // tester, so the capture holds only this run's traffic.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(lstQiPackets: lstQiPackets);

                ObjComm.StartTestCase_V_1_3(51, AppFrameWork.CoilType.PRMTX);
                // Puts the tester in Talking, waits 500, then switches to Listening before the
                // wait for messages begins.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Talking);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Listening);
                // Blocks until the PNG and PTX status elements from AddStatusMsgs are seen or the
                // one-minute delay parameter runs out.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                                
                // Exactly one helper is added per selected run, and ValidateTest reads only index
                // 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.ALL, AppFrameWork.CoilType.PRMTX));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return bRetval;
        }

        public bool ValidateTest()
        {
            bool bRetval = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bRetval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies TestResultObject's own current TestResult, as it stands after the
                // overload below has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bRetval;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetval = false;
            try
            {
                // The sub-results are numbered 1, 2 and 3, but they are added to qITest in the
                // order 1, 3, 2.
                QITestResult qITestResult1 = new QITestResult("TD_8_4_4 : Verify EPT/ptxnfc packet", 1);
                QITestResult qITestResult2 = new QITestResult("TD_8_4_4 : Verify T-terminate", 2);
                QITestResult qITestResult3 = new QITestResult("TD_8_4_4 : Measure timing of EPT/ptxnfc packet", 3);

                // Looks for the power phase that carries PTX messages. Without it, only sub-result
                // 1 is reported, as FAIL.
                AppFrameWork.QIPhaseControl EPTPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.Power, 0, 5, AppFrameWork.MsgType.PTX);
                if (EPTPhase != null)
                {
                    // A PCT packet must exist in that phase before any PTX packet is examined. If
                    // it is missing, the case fails below with the setup message.
                    AppFrameWork.QIMsg EPT_PCT = ObjComm.objhelper.GetExpectedPacketfromPhase(EPTPhase, AppFrameWork.MsgType.PCT, 1);
                    if (EPT_PCT != null)
                    {
                        AppFrameWork.QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(EPTPhase, AppFrameWork.MsgType.PTX, 0);
                        if (Illegal_pkt != null)
                        {
                            AppFrameWork.QIMsgElement EPT_HDR = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, AppFrameWork.MsgDecodedEnum.MsgHDR);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            // The header must equal the 0x0E sent in ExecuteTestcase. For example,
                            // a header of 0x0E gives PASS with the packet's start time, and any
                            // other value gives FAIL.
                            if (EPT_HDR.ParamValue == 0x0E)
                            {
                                qITestResult1.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                qITestResult1.UpdateTestDesc("Tester sent EPT/ptxnfc data packet at " + AppFrameWork.StaticHelpers.FormatTime(Illegal_pkt.dStartTime, AppFrameWork.Units.m_Sec));
                            }
                            else
                            {
                                qITestResult1.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                qITestResult1.UpdateTestDesc("Tester unable to send EPT/ptxnfc data packet at " + AppFrameWork.StaticHelpers.FormatTime(Illegal_pkt.dStartTime, AppFrameWork.Units.m_Sec));
                            }
                            qITest.AddTest(qITestResult1);


                            // Every PTX message in the phase is counted, and the last one becomes
                            // the reference for the terminate search. For example, PTX packets
                            // starting at 1.0, 1.5 and 2.0 give a count of 3 and a reference of
                            // 2.0.
                            List<AppFrameWork.QIMsg> photerxonsequence = EPTPhase.qIMsgs.FindAll(x => x.msgType == AppFrameWork.MsgType.PTX);
                            if (photerxonsequence.Count > 0)
                                Illegal_pkt = photerxonsequence.Last();
                            else
                                Illegal_pkt = null;
                            qITestResult3.UpdateTestDesc("Tester sent " + photerxonsequence.Count.ToString() + " consecutive EPT packets.");
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(qITestResult3, photerxonsequence, 5000, 3000);
                            qITest.AddTest(qITestResult3);


                            // A Null phase after the EPT phase marks power removal. Without one,
                            // sub-result 2 fails with the "didn't removed power signal" text.
                            AppFrameWork.QIPhaseControl HoldOffPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.Null, EPTPhase.index, 1);
                            if (HoldOffPhase != null)
                            {
                                // Only a Term message and a VRECT assertion that start after the
                                // last PTX packet count.
                                AppFrameWork.QIMsg TermMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == AppFrameWork.MsgType.Term && x.dStartTime > Illegal_pkt.dStartTime);
                                AppFrameWork.AssersionMsg CoilVtg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == AppFrameWork.MsgType.VRECT && x.dStartTime > Illegal_pkt.dStartTime);
                                // A coil-voltage assertion is preferred for T-terminate, and
                                // TermMsg is used only when no VRECT assertion follows the packet.
                                if (CoilVtg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestResult2, CoilVtg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    ObjComm.objhelper.GetT_terminate(qITestResult2, TermMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }

                                // Finds the SetStateDetached ACK that comes before the Term
                                // message. A missing Term gives null here.
                                AppFrameWork.QIMsg SetStateDetachedMsg = TermMsg == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, AppFrameWork.MsgType.SetStateDetached, AppFrameWork.MsgCategory.ACK, 0, TermMsg.iMsgInd);
                                // If either message is missing, the difference is null and the
                                // comparison below is false, so the result is left as set above.
                                // For example, Term at 70 and the detach ACK at 5 gives 65, which
                                // is over 60, so the result is FAIL.
                                double? dblDetachTime = TermMsg?.dStartTime - SetStateDetachedMsg?.dStartTime;
                                if (dblDetachTime > 60)
                                {
                                    qITestResult2.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    qITestResult2.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                    // Index and timing are mapped only when the detach ACK exists,
                                    // because its start time is used as the end time.
                                    if (SetStateDetachedMsg != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, TermMsg.GlobalPktIndex, TermMsg.dStartTime, SetStateDetachedMsg.dStartTime);
                                }
                                qITest.AddTest(qITestResult2);
                            }
                            else
                            {
                                qITestResult2.UpdateTestDesc("BSUT didn't removed power signal");
                                qITestResult2.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                qITest.AddTest(qITestResult2);
                            }
                        }
                        else
                        {
                            qITestResult1.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                            qITestResult1.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                            qITest.AddTest(qITestResult1);
                        }
                    }
                    else
                    {
                        qITestResult1.UpdateTestDesc("Tester unable to send EPT packets,Verify the setup and re run");
                        qITestResult1.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                        qITest.AddTest(qITestResult1);
                    }
                }
                else
                {
                    qITestResult1.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                    qITestResult1.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                    qITest.AddTest(qITestResult1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged with the TestId. Sub-results already added to qITest
                // stay there.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.m_SystemLogs, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bRetval;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusmsg = new List<StatusMessageElement>();
            // The first expected element is the PNG message, with texts for when communication is
            // established and for when it is still missing.
            StatusMessageElement ping = new StatusMessageElement(AppFrameWork.MsgType.PNG, false, 1, AppFrameWork.MsgDecodedEnum.ParamName);
            ping.strReceivedExpData = "Tester establishes Communication with BSUT.";
            ping.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusmsg.Add(ping);

            StatusMessageElement PTX = new StatusMessageElement(AppFrameWork.MsgType.PTX, false, 2, AppFrameWork.MsgDecodedEnum.ParamName);
            PTX.strReceivedExpData = "Tester sent EPT/ptxnfc data packet.";
            PTX.strNotreceivedExpData = "Tester yet to send EPT/ptxnfc, please adjust the coil!";
            lstStatusmsg.Add(PTX);

            // Wraps both elements so that waitforvalidMsgs in ExecuteTestcase can report progress
            // on each one.
            return new StatusMessage(lstStatusmsg, 2);
        }
    }

    public class TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_014 : iTestCase
    {
        /// <summary>
        /// This class forwards to the v1.3.2 class named EPT_013, not to one named EPT_014.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_013 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_014()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_013();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bRetval = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            // Adopts the delegate's helper list, in the same way as the EPT_012 wrapper.
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return bRetval;
        }
        public bool ValidateTest()
        {
            bool bRetval = false;
            reflectionTestObj.ValidateTest();
            return bRetval;
        }
    }

    public class TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_015 : iTestCase
    {
        /// <summary>
        /// This class forwards to the v1.3.2 class named EPT_014.
        /// </summary>
        private QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_014 reflectionTestObj;
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_015()
        {
            reflectionTestObj = new QiDataModelTPR.QITestCasesV_1_3_2.TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_014();
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bRetval = false;
            reflectionTestObj.testCase = testObj;
            reflectionTestObj.ExecuteTestcase();
            _qivalidation = reflectionTestObj.qIvalidationhelpers;
            return bRetval;
        }
        public bool ValidateTest()
        {
            bool bRetval = false;
            reflectionTestObj.ValidateTest();
            return bRetval;
        }
    }
}
