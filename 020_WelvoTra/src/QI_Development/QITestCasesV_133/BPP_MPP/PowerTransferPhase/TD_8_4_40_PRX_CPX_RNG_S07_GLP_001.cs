/*
 * Checks the guaranteed load power the PRx reports after the tester sends its capabilities, or
 * accepts an EPT with a zero reason in its place. ExecuteTestcase captures one message set, and
 * ValidateTest passes the first set to ValidateSubtest. ValidateSubtest first asks
 * CheckGLPApplicability, with a level of 5, whether to go on. It then finds the first
 * PTx_Capabilities after the first RP0 response pattern, collects the messages that end within 5.2
 * of it, and lets UpdateTestResult and ValidateReNegPhasePkt grade them. Only one of the two
 * sub-tests is added: EPT/null when it passed, otherwise the guaranteed-load-power one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using static QiDataResultsModel.CommonHelper;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
   

    class TD_8_4_40_PRX_CPX_RNG_S07_GLP_001 : iTestCase
    {
        #region public parameter Defined
        /// <summary>
        /// ExecuteTestcase and ValidateTest dereference this directly, so it must be set before
        /// either runs.
        /// </summary>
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
      
        /// <summary>
        /// Each selected execution appends one entry, and only index 0 is validated.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
       
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Reads no ESDF flag, so this case always performs its capture when selected.
        /// </summary>
        public TD_8_4_40_PRX_CPX_RNG_S07_GLP_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
            
        }
        /// <summary>
        /// Ptx request to renegotiate with RP in NEG, 
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            // Uses the same capture sequence as the other power-transfer cases, with 40 as the
            // second argument. retVal is never changed, so the method returns false on every path.
            bool retVal = false;

            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.PowerTranferSection, 40, 1, CoilType.PM_Coil);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.All_Tests_MPP, testCase.TestResultObject.TestCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }
        public bool ValidateTest()
        {
            bool retVal = false;
            try
            {
                // Only the first stored helper is validated; an empty list marks the case
                // NotCaptured.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NotCaptured);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return retVal;
        }
        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            // itest1 records EPT/null and itest2 the guaranteed load power. Inside
            // UpdateTestResult their parameter names are reversed: itest2 arrives as itest1 and
            // itest1 as EPTNull.
            QITestResult itest1 = new QITestResult(string.Format("TD_8_4_40: Verify PRx logged EPT/null"),1);
            QITestResult itest2 = new QITestResult(string.Format("TD_8_4_40: Verify guaranteed Load power level is 5W"),2);
            bool IsApplicable = false;
            try
            {
                
                // Guaranteed Load Power level = B1(4) * 0.5W;
                int guarantedLoadValue = 5;

                // When CheckGLPApplicability returns false, this method adds no sub-test; the
                // helper also receives testobj.
                IsApplicable = m_ObjComm.objhelper.CheckGLPApplicability(QiPktData, testobj, guarantedLoadValue);
                if (IsApplicable)
                {
                    int waitresPatternCnt = 10;
                    // RequestRenegotiation = renegotiate phase 
                    bool isPTxCapFound = false;
                    List<QIMsg> RequestRenegotiation = new List<QIMsg>();

                    // An empty response-pattern list also ends validation without adding a
                    // sub-test.
                    List<QIMsg> ATNResPatList = m_ObjComm.objhelper.FilterRP0ResponsePattern(QiPktData.qIMsgs, testobj);
                    if (ATNResPatList.Count > 0)
                    {
                        // The capabilities packet must come after the first response-pattern
                        // message by iMsgInd, so a capabilities packet logged earlier is ignored.
                        QIMsg PtxCap = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.PTx_Capabilities && x.iMsgInd > ATNResPatList.First().iMsgInd);
                        if (PtxCap != null)
                        {
                            isPTxCapFound = true;
                            double TimeToConsiderPktsForGLPChk = 5.2;
                            // 5.2 is the upper end of the 5.1±0.1 second bound named in the result
                            // text. If PtxCap ends at 12.0, messages starting after 12.0 and
                            // ending by 17.2 are kept; one starting at 17.1 and ending at 17.3 is
                            // excluded.
                            RequestRenegotiation = QiPktData.qIMsgs.FindAll(x => x.dStartTime > PtxCap.dStopTime && x.dStopTime <= PtxCap.dStopTime + TimeToConsiderPktsForGLPChk);
                            // isPTxCapFound is always true at this call, so UpdateTestResult
                            // always takes its validation branch from here.
                            UpdateTestResult(itest2, guarantedLoadValue, waitresPatternCnt, isPTxCapFound, RequestRenegotiation, ATNResPatList,itest1);
                            // EPT/null wins when it passed; otherwise the guaranteed-load-power
                            // sub-test is reported, whatever its result.
                            if (itest1.TestResult == TestResult.PASS)
                                testobj.AddTest(itest1, true);
                            else
                                testobj.AddTest(itest2, true);
                        }
                        else
                        {
                            itest2.UpdateTestResult(TestResult.NotCaptured);
                            itest2.UpdateTestDesc("TPT failed to transmit Power Transmitter Capability data packet");
                            testobj.AddTest(itest2, true);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(ex) ?? "");

            }
        }
        /// <summary>
        /// ATNResPatList.First() and Last() need a non-empty list, which the caller's Count check
        /// ensures. The time mapping first spans the whole response-pattern list and is then
        /// narrowed to the renegotiation window when that window holds messages. The else branch
        /// marks NotCaptured only when at least WaitresPatternCnt patterns were seen without a
        /// capabilities packet.
        /// </summary>
        private void UpdateTestResult(QITestResult itest1, int GuarantedLoadPowerLevel, int WaitresPatternCnt, bool isPTxCapFound, List<QIMsg> ReqRenegPhase, List<QIMsg> ATNResPatList ,QITestResult EPTNull)
        {

            ObjComm.objhelper.UpdateTestResultswithTimeMapping(itest1, ATNResPatList.First().dStartTime, ATNResPatList.Last().dStopTime);
            if (isPTxCapFound)
            {
                
                if (ReqRenegPhase.Count > 0)
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest1, ReqRenegPhase.First().GlobalPktIndex, ReqRenegPhase.First().dStartTime, ReqRenegPhase.Last().dStopTime);
                ValidateReNegPhasePkt(itest1, GuarantedLoadPowerLevel, ReqRenegPhase, EPTNull);
            }
            else
            {
                if (ATNResPatList.Count >= WaitresPatternCnt)
                {
                    itest1.UpdateTestResult(TestResult.NotCaptured);
                    itest1.UpdateTestDesc(string.Format("{0} Power Transmitter Capability data packet even after waiting for {1} response patterns", "TPT failed to transmit", WaitresPatternCnt));
                }
            }

        }
        /// <summary>
        /// An EPT whose End_Power_Transfer_Reason_Begin value is 0 takes precedence: EPT_NULItest
        /// passes and itest1 is left as it was. Otherwise, SRQ packets whose
        /// RP0_Power_Transfer_Request_Type decodes to 1 are scanned for a guaranteed load power
        /// equal to GuarantedLoadPowerLevel.
        /// </summary>
        private void ValidateReNegPhasePkt(QITestResult itest1, int GuarantedLoadPowerLevel, List<QIMsg> ReqRenegPhase, QITestResult EPT_NULItest)
        {
            // In renegotiation: check for SRQ/gp or EPT/null, if SRQ/gp, check it 
            if (ReqRenegPhase.Count > 0)
            {
                List<QIMsg> reqRenegTrueitems = ReqRenegPhase.FindAll(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.RP0_Power_Transfer_Request_Type).DecodedVal == 1d);
                QIMsg EPTNull = ReqRenegPhase.Find(x => x.msgType == MsgType.End_Power_Transfer && x.iMsgElements.GetMsgElement(MsgDecodedEnum.End_Power_Transfer_Reason_Begin)?.ParamValue == 0);
                if (EPTNull != null)
                {
                    EPT_NULItest.UpdateTestResult(TestResult.PASS);
                    ObjComm.objhelper.UpdateTestResultswithMapping(EPT_NULItest, EPTNull, "TPT logged EPT/null during trenegotiate interval");
                }
                else if (reqRenegTrueitems?.Count > 0)
                {
                    bool IsvalidPower = false;
                    QIMsg first = null;
                    // The mapping is updated for every SRQ scanned until a match is found. first
                    // ends up as the matching item or, when none match, as the last SRQ scanned.
                    foreach (QIMsg item in reqRenegTrueitems)
                    {
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, item);
                        QIMsgElement GLPItem = item.iMsgElements.GetMsgElement(MsgDecodedEnum.RP0_Guaranteed_Load_Power_Level);
                        first = item;
                        // With level 5, SRQ items decoding 3 then 5 give PASS on the second. Items
                        // decoding 3 and 4 give FAIL, and the text reports 4, from the last item
                        // scanned.
                        if (GLPItem?.DecodedVal == GuarantedLoadPowerLevel )
                        {
                            itest1.UpdateTestResult(TestResult.PASS);
                            itest1.UpdateTestDesc(string.Format("Logged Guaranteed Load Power level is {0}W in the Power Transfer Contract at (5.1±0.1) seconds from the end of the first transmitted CAP data packet", GuarantedLoadPowerLevel));                           
                            IsvalidPower = true;
                            break;
                        }
                    }
                    if (!IsvalidPower)
                    {
                        itest1.UpdateTestResult(TestResult.FAIL);
                        QIMsgElement GLPItem = first.iMsgElements.GetMsgElement(MsgDecodedEnum.RP0_Guaranteed_Load_Power_Level);
                        itest1.UpdateTestDesc(string.Format("Logged Guaranteed Load Power level is {0}W in the Power Transfer Contract within (5.1±0.1) seconds from the end of the first transmitted CAP data packet at {1}", GLPItem?.DecodedVal, StaticHelpers.FormatTime(first.dStartTime)));
                    }
                }
                else
                {
                    // A non-empty window with neither an EPT/null nor an SRQ of request type 1
                    // leaves the sub-test NotCaptured.
                    itest1.UpdateTestResult(TestResult.NotCaptured);
                    itest1.UpdateTestDesc("TPT failed to log SRQ/gp data packet in renegotiation phase");
                }

            }
            else
            {
                // No message fell inside the window after the capabilities packet.
                itest1.UpdateTestResult(TestResult.NotCaptured);
                itest1.UpdateTestDesc("TPT failed to log Renegotiation phase after transmission of Power Transmitter Capability data packet");
            }
        }

        /// <summary>
        /// Builds a StatusMessage with no elements, which is passed to waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var SMsgelements = new List<StatusMessageElement>();
            return new StatusMessage(SMsgelements);
        }
    }
}
