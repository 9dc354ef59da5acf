/*
 * Runs and judges one illegal-packet case in which the tester sends header byte 41 followed by the
 * payload from UpdatePayload, then measures the unit's T_terminate after that packet.
 * ExecuteTestcase starts the service, drives the tester through the start, Address and Ping steps,
 * waits for the packet and stores the capture in qIvalidationhelpers. ValidateTest must come
 * afterwards, since it judges only the first stored capture. The packet found is logged as
 * Informative, and the verdict comes from the timing sub-result, or from
 * ValidateIllegalPacketsTermination_ID when no Phase_2 NAK phase is found.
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
    internal class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_020:iTestCase
    {
        #region Members
        /// <summary>
        /// Shared tester object set in the constructor and used by every step through ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Captures appended by ExecuteTestcase; only element 0 is validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Holds the last result of UpdatePayload(41); the list actually sent is built from it with
        /// the header in front.
        /// </summary>
        private List<byte> payload = new List<byte>();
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
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_020()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // An empty list is the signal ValidateTest uses to report that nothing was captured.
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
            // Started unconditionally and stopped at the end of the method, whether or not the
            // case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Sent as 41 followed by these bytes, so the list is one byte longer than the
                // payload.
                payload = ObjComm.objhelper.UpdatePayload(41);
                List<byte> list = new List<byte> { 41 };
                list.AddRange(payload);
                // Begins the section 8 illegal sequence on the primary coil with that list, before
                // any user interaction.
                ObjComm.StartTestCase_V_1_3(2, CoilType.Primary, SectionID.V1_3_Section8_Illegal, false, true, list, false, -1, true, 0, false, false, -1);
                // Address is done before Ping; both must return before the wait starts.
                ObjComm.Pol_UserInteractions(TestAction.Address, CoilType.Primary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Ping, CoilType.Primary, true, true, false);
                QI_TesterCommCfg commObj = ObjComm;
                int max_wait_time = 10;
                double _1MinutesDelay = ObjComm.QITimingParameters._1_MinutesDelay;
                int iFWmsupdateCount = ObjComm.iFWmsupdateCount;
                // Status text for the Qi41 packet that the operator sees while waiting.
                StatusMessage statusMessage = AddStatusMsgs();
                bool isconfig = false;
                commObj.waitforvalidMsgs(max_wait_time, _1MinutesDelay, iFWmsupdateCount, statusMessage);
                // Stored whether or not the wait saw the packet; a missing packet is judged later
                // as Tester_Fail.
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
            // No capture means the case was not run or not selected, which is recorded as
            // Tester_Fail with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the result already held after the sub-results were added by the
                // overload.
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
                QITestResult qitestResult = new QITestResult("TD_8_2_2 : Verify Proprietary 2 Odd packet", 1);
                QITestResult termtestResult = new QITestResult("TD_8_2_2 : Measure T_terminate", -1);
                // Phase_2 with NAK selects the phase to search; a null result sends the check to
                // the length-based helper in the else branch.
                QIPhaseControl Req_pwrqip = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Phase_2, 0, 0, MsgType.NAK, ExpectedResult.NA, null, -1);
                if (Req_pwrqip != null)
                {
                    // First Qi41 packet of that phase; its start time anchors both searches below.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Req_pwrqip, MsgType.Qi41, 0);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qitestResult, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Only records that the packet went out, and the timing result decides the
                        // outcome.
                        qitestResult.UpdateTestResult(TestResult.Informative, -1);
                        qitestResult.UpdateTestDesc("Tester sent Prop/2o packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MilliSeconds_), -1);
                        qITest.AddTest(qitestResult, true);
                        
                        // First Unmodulated assertion after the packet start, in list order; if
                        // present, coil voltage gives T_terminate.
                        AssersionMsg ASSERT_enterqi = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Unmodulated && x.dStartTime > Illegal_pkt.dStartTime);
                        if (ASSERT_enterqi != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(termtestResult, ASSERT_enterqi, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Without that assertion, the first later Signal_Strength packet is
                            // the end point.
                            QIMsg SS_pkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Signal_Strength && x.dStartTime > Illegal_pkt.dStartTime);
                            if (SS_pkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(termtestResult, SS_pkt, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // With neither end point found, the timing sub-result fails with
                                // the 28 ms text.
                                termtestResult.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                termtestResult.UpdateTestResult(TestResult.FAIL, -1);
                            }
                        }
                        qITest.AddTest(termtestResult, true);
                    }
                    else
                    {
                        // No Qi41 packet in the phase is a tester or setup failure, and no timing
                        // sub-result is added.
                        qitestResult.UpdateTestResult(TestResult.Tester_Fail, -1);
                        qitestResult.UpdateTestDesc("Tester failed to send Proprietary packet,Verify the setup and rerun", -1);
                        qITest.AddTest(qitestResult, true);
                    }
                }
                else
                {
                    // Passes the Qi41 message length to the helper, which fills qitestResult
                    // before it is added.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qitestResult, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Qi41));
                    qITest.AddTest(qitestResult, true);

                }
            }
            catch (Exception ex)
            {
                // Logs any exception with the test id; sub-results already added remain in qITest.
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
			// One Qi41 entry decoded as Payload; the strings below are the operator prompts for
			// sent and not yet sent.
			StatusMessageElement pingReqMsg0sts = new StatusMessageElement(MsgType.Qi41, false, 1, MsgDecodedEnum.Payload, null);
			pingReqMsg0sts.strReceivedExpData = "Tester sent Prop/2o data packet.";
			pingReqMsg0sts.strNotreceivedExpData = "Tester yet to send Prop/2o data packet, please adjust the coil!";
			stsMssg.Add(pingReqMsg0sts);
			StatusMessage sm = new StatusMessage(stsMssg, 1);
			return sm;
		}
        #endregion Execute and Validate Test
    }
}
