/*
 * Checks PLA fast mode after the power-transfer phase. The ping assertions and stop index are read
 * from tcParams. The PRx power-transfer phase is verified, and then the Identification-type
 * messages in the window are collected as PLA packets. Of the first 15 packets, the first 7 must
 * get a Phase_Id_Packet_Response reply. The next 8 must get the reply held in
 * ExpectedResponseChange, where MsgType.Unknown means no reply at all, and consecutive packets
 * among those 8 must be at most 300 ms apart. ValidateTest creates the three result fields itest1
 * to itest3, which the later methods fill, so it must run before ValidateSubtest.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Power_Transfer_Phase_Test
{
    public class TD_1_10_3_5_MPP_PRX_CPX_POW_PLA_FAST_MODE : iTestCase
    {

        #region Properties
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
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
        List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region Global MPP Data

        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;
        MsgType ExpectedResponseChange = 0;
        QITestResult itest1 = null;
        QITestResult itest2 = null;
        QITestResult itest3 = null;

        #endregion

        #region Constructor
        public TD_1_10_3_5_MPP_PRX_CPX_POW_PLA_FAST_MODE()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            MPP_Helper.isMultipleCondition = true;

            List<PacketDataModel> ExpectedList = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForPTPhase_360kHz(MsgType.Power_Loss_Accounting);

            m_ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.Freq360kHz,
                Phase_Type.Power_transfer_Phase, ExpectedList);
        }
        #endregion Constructor
        #region Test Execution
        public bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId);
            // The wait scales with the static count of selected test cases.
            int wtSec = (Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC) * MPP_Helper.noOfTestCaseSel;
            // When the test is not selected, nothing is captured, and ValidateTest reports
            // TEST_SETUP_FAIL.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilToBeTested = CoilType.PRU_Defined_Coil;
                
                ObjComm.startTestCase_MPP(TestCaseParam.TestTimerCancel, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.PowerTransferStart);
                ObjComm.waitforvalidMsgs(10, wtSec, ObjComm.iFWmsupdateCount, new StatusMessage());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                    ComplianceSubtestEnum.REQUIREMENT, coilToBeTested));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }
        #endregion

        #region Validation
        public bool ValidateTest()
        {
            bool Status = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // The enum chooses the expected reply for the last 8 packets. For any other enum
                // value the result fields and ExpectedResponseChange are not assigned, so they
                // keep their prior values, which are null and 0 on a fresh instance.
                if (testCase.TestCaseEnum == TestCaseEnum.CC_TC_1_10_3_5 || testCase.TestCaseEnum == TestCaseEnum.CC_TC_1_10_3_5_SIL)
                {
                    itest1 = new QITestResult("Verify MPP power transfer phase", 1);
                    itest2 = new QITestResult("Validate tpla_fast [<=300ms]", 2);
                    itest3 = new QITestResult("Track PLA packets responses", 3);
                    // Under this case the last 8 packets must each be answered with RET.
                    ExpectedResponseChange = MsgType.RET;
                }
                else if (testCase.TestCaseEnum == TestCaseEnum.CC_TC_1_10_3_6 || testCase.TestCaseEnum == TestCaseEnum.CC_TC_1_10_3_6_SIL)
                {
                    itest1 = new QITestResult("Verify MPP power transfer phase", 1);
                    itest2 = new QITestResult("Validate tpla_fast [<=300ms]", 2);
                    itest3 = new QITestResult("Track PLA packets responses", 3);
                    // Unknown makes VerifyExpectedMsg_Mute require that the last 8 packets get no
                    // response at all.
                    ExpectedResponseChange = MsgType.Unknown;
                }

                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TEST_SETUP_FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return Status;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool Status = false;
            try
            {
                // The search starts at message 0, and each assertion check may advance StIndex by
                // reference. The end index comes from tcParams.TestStopInd.
                int StIndex = 0;
                int SpIndex = QiPktData.tcParams.TestStopInd;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                Status = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StIndex, "128kHz");
                if (!Status)
                    return Status;
                Status = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StIndex, "360kHz");
                if (!Status)
                    return Status;

                (Status, StIndex) = ObjComm.obj_MPPhelper.VerifyPRxPTPhase(QiPktData, itest1, StIndex, SpIndex, false, true);
                if(Status)
                {
                    // Both bounds are inclusive: packets from StIndex through SpIndex are kept.
                    List<QIMsg> AllPLAPkts = QiPktData.qIMsgs.FindAll(x => (MsgType)x.msgType == MsgType.Identification &&
                      x.iMsgInd >= StIndex && !(x.iMsgInd > SpIndex));
                    ValidateStep_2_3_4(QiPktData, AllPLAPkts);
                }                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGGER_ERROR, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1, itest2, itest3 });
            }
            return Status;
        }

        private void ValidateStep_2_3_4(QIvalidationhelper QiPktData, List<QIMsg> AllPLAPkts)
        {
            try
            {
                // Only the first 15 packets are used. For example, with 20 packets, indices 0 to 6
                // and 7 to 14 are checked and 15 to 19 are ignored.
                if(AllPLAPkts != null && AllPLAPkts.Count >= 15)
                {
                    {
                        List<QIMsg> _14PLA = AllPLAPkts.GetRange(0, 7);
                        List<QIMsg> _PLA15 = AllPLAPkts.GetRange(7, 8);
                        VerifyResponseWithResType(QiPktData, _14PLA, MsgType.Phase_Id_Packet_Response, false);
                        // Only this second group of 8 gets the tpla_fast interval check.
                        VerifyResponseWithResType(QiPktData, _PLA15, ExpectedResponseChange, true);
                    }
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.TEST_SETUP_FAIL);
                    itest3.UpdateTestDesc($"[INC] PRx failed to send atleast 15 PLA packets", -1);
                }
                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGGER_ERROR, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Both calls report into itest3. A pass on the last 8 packets keeps a failure recorded on
        /// the first 7.
        /// </summary>
        private void VerifyResponseWithResType(QIvalidationhelper QiPktData, List<QIMsg> PlaPkt, MsgType expectedResponse = MsgType.Unknown, bool calculateTpla_fast = false)
        {
            try
            {
                bool Status1 = true;
                string testDesc = string.Empty;
                // Status1 starts true, and any packet with a wrong reply clears it. Each failure
                // appends a line to testDesc.
                for (int i = 0; i < PlaPkt.Count; i++)
                {
                    QIMsg responsePkt = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, PlaPkt[i], MsgDecodedEnum.PRU_PHASE_RESPONSE, MsgDecodedEnum.PRU_PHASE_RESPONSE);
                    //Verify Expected
                    VerifyExpectedMsg_Mute(PlaPkt, expectedResponse, ref Status1, ref testDesc, i, responsePkt);
                }

                UpdatetestDesc(PlaPkt, expectedResponse, Status1, testDesc);


                if (calculateTpla_fast)
                {
                    Validatetpla_fast(PlaPkt);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGGER_ERROR, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        private void UpdatetestDesc(List<QIMsg> PlaPkt, MsgType expectedResponse, bool Status1, string testDesc)
        {
            try
            {
                // A failure sets TEST_SETUP_FAIL rather than FAIL and reports the accumulated
                // per-packet lines.
                if (!Status1 && !string.IsNullOrEmpty(testDesc))
                {
                    itest3.UpdateTestResult(TestResult.TEST_SETUP_FAIL);
                    itest3.UpdateTestDesc(testDesc, -1);

                }
                else
                {
                    if (expectedResponse != MsgType.Unknown)
                        testDesc = $"Received proper {expectedResponse} reponses for PLA packets from ";
                    else
                        testDesc = "PTx muted responses properly for PLA packets from ";
                    // This guard keeps an earlier setup failure on itest3 from being overwritten
                    // with PASS.
                    if (itest3.TestResult != TestResult.TEST_SETUP_FAIL)
                        itest3.UpdateTestResult(TestResult.PASS);

                    // Only the Phase_Id_Packet_Response group is mapped to a packet index. The
                    // other group gets a plain description with the same time span.
                    if (expectedResponse == MsgType.Phase_Id_Packet_Response)
                    {
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, PlaPkt.First().GlobalPktIndex, PlaPkt.First().dStartTime,
                            PlaPkt.Last().dStartTime,
                            testDesc + $" [{StaticHelpers.FormatTime(PlaPkt.First().dStartTime, Units.SecUnit)} ~ {StaticHelpers.FormatTime(PlaPkt.Last().dStartTime, Units.SecUnit)}]");
                    }
                    else
                    {
                        itest3.UpdateTestDesc(testDesc + $" [{StaticHelpers.FormatTime(PlaPkt.First().dStartTime, Units.SecUnit)} ~ {StaticHelpers.FormatTime(PlaPkt.Last().dStartTime, Units.SecUnit)}]", -1);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGGER_ERROR, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Status is only ever cleared here, never set back to true. With an expected type, a
        /// missing reply or a reply of another type fails the packet. With Unknown, any reply at
        /// all fails it.
        /// </summary>
        private void VerifyExpectedMsg_Mute(List<QIMsg> PlaPkt, MsgType expectedResponse, ref bool Status, ref string testDesc, int i, QIMsg responsePkt)
        {
            try
            {
                if (expectedResponse != MsgType.Unknown)
                {
                    if (responsePkt != null)
                    {
                        if (responsePkt.msgType != expectedResponse)
                        {
                            Status = false;
                            testDesc += $"\n Response set for PLA packet at {StaticHelpers.FormatTime(responsePkt.dStartTime, Units.SecUnit)} is {responsePkt.msgType}";
                        }
                    }
                    else
                    {
                        Status = false;
                        testDesc += $"\n PTx failed to set Response for PLA packet at {StaticHelpers.FormatTime(PlaPkt[i].dStartTime, Units.SecUnit)}";
                    }
                }
                else // Mute Resp
                {
                    if (responsePkt != null)
                    {
                        Status = false;
                        testDesc += $"\n PTx failed to mute the Response for PLA at {StaticHelpers.FormatTime(PlaPkt[i].dStartTime, Units.SecUnit)}";
                    }
                }
            }
            catch (Exception ex)
            {
                Status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGGER_ERROR, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// n packets give n-1 intervals, so the 8-packet group gives 7. For example, packets at
        /// 12.000 s and 12.250 s are 250 ms apart and pass, while 12.000 s and 12.310 s are 310 ms
        /// apart and fail. Exactly 300 ms passes because the comparison is inclusive.
        /// </summary>
        private bool Validatetpla_fast(List<QIMsg> PlaPkt)
        {
            bool Status = false;
            try
            {    
                string testDesc = string.Empty;
                bool Status1 = true;
                for (int i = 0; i < PlaPkt.Count - 1; i++)
                {
                    QIMsg prevPkt = PlaPkt[i];
                    QIMsg currentPkt = PlaPkt[i + 1];
                    double tpla_fast = (currentPkt.dStartTime - prevPkt.dStartTime) * 1000; // in ms
                    if (tpla_fast <= 300)
                    {                      
                        testDesc += $"PASS: PLA Timestamp [{prevPkt.dStartTime}s, {currentPkt.dStartTime}s] - tpla_fast: {tpla_fast}ms \n";
                    }
                    else
                    {
                        Status1 = false;                       
                        testDesc += $"FAIL: PLA Timestamp [{prevPkt.dStartTime}s, {currentPkt.dStartTime}s] - tpla_fast: {tpla_fast}ms \n";
                    }
                }

                // A single interval over the limit fails itest2. The full per-interval log is
                // stored either way.
                if (Status1)
                    itest2.UpdateTestResult(TestResult.PASS);
                else
                    itest2.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, PlaPkt.First().GlobalPktIndex, PlaPkt.First().dStartTime,
                    PlaPkt.Last().dStartTime, testDesc);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGGER_ERROR, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            return Status;
        }

        #endregion
    }
}
