/*
 * Runs and judges one illegal-packet case whose whole byte list comes from EnumDecodeV_1_3 for one
 * additional test-case value, sent during Phase 3. ExecuteTestcase starts the service, sends the
 * list, prompts Address and Ping, waits for a Qi64561 packet and stores the capture in
 * qIvalidationhelpers. ValidateTest must run afterwards; it checks the first capture, requires the
 * packet subtype to equal 29795, and measures the unit's T_terminate after that packet.
 * Sub-results go into the case's QITestResult, and a missing Phase_3 NAK phase is judged by
 * ValidateIllegalPacketsTermination_ID instead.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using AppFrameWork;
using LordeLix;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_021 : iTestCase
    {
        #region Members
        /// <summary>
        /// Shared tester object set in the constructor and reached through ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Filled by ExecuteTestcase, and ValidateTest judges only entry 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region Properties

        #region testCase

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set
            {
                testObj = value;
            }
        }

        /// <summary>
        /// To Set and get ObjComm
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// set and get  QI roundtrip of the test case
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion
        #endregion

        #region Ctor
        /// <summary>
        /// TD ctor
        /// </summary>
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_021()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts empty so a case that never captured anything reports Tester_Fail in
            // ValidateTest.
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region Execute and Validate Test

        /// <summary>
        /// Execution Steps
        /// </summary>       
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // Stop_Service at the end runs on every path, so the service is closed even when the
            // case is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> list = new List<byte>();
                // Unlike the header-plus-UpdatePayload cases, the complete list to send, header
                // included, comes from this decode.
                list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Silln_ReservDataCapability_DummySSPPP00003e00, -1);
                // Starts the section 8 illegal sequence on the primary coil with the decoded list,
                // before Address and Ping.
                ObjComm.StartTestCase_V_1_3(2, CoilType.Primary, SectionID.V1_3_Section8_Illegal, false, true, list, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.Address, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Ping, CoilType.Primary, true, true, false);
                QI_TesterCommCfg commObj = ObjComm;
                int max_wait_time = 10;
                double _1MinutesDelay = ObjComm.QITimingParameters._1_MinutesDelay;
                int iFWmsupdateCount = ObjComm.iFWmsupdateCount;
                // Prompts for the Qi64561 packet shown while waiting.
                StatusMessage statusMessage = AddStatusMsgs();
                bool isconfig = false;
                commObj.waitforvalidMsgs(max_wait_time, _1MinutesDelay, iFWmsupdateCount, statusMessage);
                // Stored even if the packet never arrived, so ValidateTest can report the gap.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.noAssertionSent, CoilType.Primary));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retVal;
        }

        /// <summary>
        /// VAlidation Function to validate the Test Case
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool retVal = false;
            // An empty list means no run or an unselected case, which is recorded as Tester_Fail.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result held after the overload added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult, -1);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Tester_Fail, -1);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return retVal;
        }

        /// <summary>
        /// To Validate test
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QITestResult qitestResult = new QITestResult("TD_8_2_2 : Verify RP packet", 1);
                QITestResult termtestResult = new QITestResult("TD_8_2_2 : Measure T_terminate", -1);
                // Searches Phase_3, not Phase_2, for a NAK phase; a null result falls to the
                // length-based check in the else branch.
                QIPhaseControl Req_pwrqip = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Phase_3, 0, 0, MsgType.NAK, ExpectedResult.NA, null, -1);
                if (Req_pwrqip != null)
                {
                    // The first Qi64561 packet in the phase is the one judged, and its start time
                    // anchors the later searches.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Req_pwrqip, MsgType.Qi64561, 0);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qitestResult, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Reads the decoded PACKET_SUBTYPE element of that packet; if this returns
                        // null, reading ParamValue throws, and the catch block logs it with no
                        // sub-result added.
                        QIMsgElement pktsubtype = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.PACKET_SUBTYPE);

                        // Only a subtype of exactly 29795 is Informative, and any other value is
                        // Tester_Fail, but the T_terminate measurement below runs in both cases.
                        if (pktsubtype.ParamValue == 29795)
                        {
                            qitestResult.UpdateTestResult(TestResult.Informative, -1);
                            qitestResult.UpdateTestDesc("Tester sent RP data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MilliSeconds_), -1);
                            qITest.AddTest(qitestResult, true);
                        }
                        else
                        {
                            qitestResult.UpdateTestResult(TestResult.Tester_Fail, -1);
                            qitestResult.UpdateTestDesc("Tester unable to send desired RP data packet.", -1);
                            qITest.AddTest(qitestResult, true);
                        }
                        // First Unmodulated assertion in list order that starts after the packet;
                        // when found, T_terminate comes from coil voltage.
                        AssersionMsg ASSERT_enterqi = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Unmodulated && x.dStartTime > Illegal_pkt.dStartTime);
                        if (ASSERT_enterqi != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(termtestResult, ASSERT_enterqi, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback: the first later Signal_Strength packet is the end point
                            // for GetT_terminate.
                            QIMsg SS_pkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Signal_Strength && x.dStartTime > Illegal_pkt.dStartTime);
                            if (SS_pkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(termtestResult, SS_pkt, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // No end point at all fails the timing sub-result with the 28 ms
                                // text.
                                termtestResult.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                termtestResult.UpdateTestResult(TestResult.FAIL, -1);
                            }
                        }
                        qITest.AddTest(termtestResult, true);
                    }
                    else
                    {
                        // The packet is missing, so this is a setup failure, and no timing
                        // sub-result is added.
                        qitestResult.UpdateTestResult(TestResult.Tester_Fail, -1);
                        qitestResult.UpdateTestDesc("Tester failed to send RP packet,Verify the setup and rerun", -1);
                        qITest.AddTest(qitestResult, true);
                    }
                }
                else
                {
                    // Passes the Qi64561 message length so the helper can judge termination and
                    // fill qitestResult.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qitestResult, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Qi64561));
                    qITest.AddTest(qitestResult, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id, and anything added to qITest before the
                // throw remains.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERR_FOUND, testCase.TestId.ToString() + " --> ValidateTest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// to display Status Messages
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stsMssg = new List<StatusMessageElement>();
            // One Qi64561 entry decoded as Payload, with prompts for sent and not-yet-sent.
            StatusMessageElement pingReqMsg0sts = new StatusMessageElement(MsgType.Qi64561, false, 1, MsgDecodedEnum.Payload, null);
            pingReqMsg0sts.strReceivedExpData = "Tester sent RP data packet.";
            pingReqMsg0sts.strNotreceivedExpData = "Tester yet to send RP data packet, please adjust the coil!";
            stsMssg.Add(pingReqMsg0sts);
            StatusMessage sm = new StatusMessage(stsMssg, 1);
            return sm;
        }
        #endregion Execute and Validate Test
    }
}
