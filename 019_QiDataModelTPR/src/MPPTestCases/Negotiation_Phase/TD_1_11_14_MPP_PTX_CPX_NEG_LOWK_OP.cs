/*
 * Runs one MPP capture and checks that the tester requests a Low-K power profile and that the PTx
 * acknowledges it. ExecuteTestcase uses the same prompt sequence as TD_1_11_13_1, but passes 10
 * and objd: null to startTestCase_MPP; ValidateTest must follow it and hands the first capture to
 * ValidateSubtest. ValidateSubtest finds the negotiation phase that has final argument 1, takes
 * the last power-control message matching 246, requires its P_pcpLowPowerMode to be 1 and then
 * checks the reply.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// This class implements Test Case for TD_1_11_14_MPP_PTX_CPX_NEG_LOWK_OP Test on all selected profiles
    /// </summary>
    public class TD_1_11_14_MPP_PTX_CPX_NEG_LOWK_OP : iTestCase
    {
        #region Class members
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase. ValidateTest uses only index 0, and an empty list means
        /// nothing was captured.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region public properties

        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return this._qivalidation; } set { this._qivalidation = value; } }

        #endregion
        #region Constructor
        /// <summary>
        /// This method is the constructor for TD_1_11_14_MPP_PTX_CPX_NEG_LOWK_OP test.
        /// </summary>
        public TD_1_11_14_MPP_PTX_CPX_NEG_LOWK_OP()
        {
            // Obtains the connection from QI_TesterCommCfg's factory method; the ObjComm setter
            // can replace it afterwards.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        /// <summary>
        /// This method execute the testcase.
        /// </summary>
        /// <returns>returns the boolean value</returns>
        public bool ExecuteTestcase()
        {
            bool success = false;
            // Started for every test and stopped at the end, even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.MPP_360k;
                // Differs from TD_1_11_13_1 only in the first argument and the explicit objd:
                // null; the prompts, the wait and the capture that follow are the same.
                ObjComm.startTestCase_MPP(10, coilType, objd: null);
                ObjComm.Pol_UserInteractions(TestAction.Place_PTx_Coil, CoilType.MPP_128k);
                ObjComm.Pol_UserInteractions(TestAction.ChangeFrequncy, coilType);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The capture is tagged with LowPower and the 360 kHz coil type, and
                // ValidateSubtest searches its QIPhaseControl.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.LowPower, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return success;
        }
        /// <summary>
        /// This method validates the testcase.
        /// </summary>
        /// <returns>returns the boolean value</returns>
        public bool ValidateTest()
        {
            bool success = false;
            // An unselected test leaves the list empty and ends in the Error branch below.
            if (_qivalidation.Count > 0)
            {
                // After the subtests for the first capture are added, the object's current
                // TestResult is written back.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", DescType.User);
            }
            return success;
        }
        /// <summary>
        /// This method validates the testcase.
        /// </summary>
        /// <returns></returns>
        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            // Always returns false; results are reported only through testobj.
            bool success = false;
            try
            {
                // subTest1 is added only when the negotiation phase is missing; when the phase is
                // found, subTest2 is the first result recorded.
                QiDataResultsModel.QITestResult subTest1 = new QiDataResultsModel.QITestResult("TD_1_11_14 : Verify PTx entering Negotiation Phase", 1);
                QiDataResultsModel.QITestResult subTest2 = new QiDataResultsModel.QITestResult("TD_1_11_14 : Verify SRQ/pcp packet", 2);
                QiDataResultsModel.QITestResult subTest3 = new QiDataResultsModel.QITestResult("TD_1_11_14 : Verify PTx Response for SRQ/pcp packet", 3);
                //Tester should ID & configure and move to Negotiation Phase
                QIPhaseControl ccphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.PCP_pkt, 1);
                // Uses final argument 1, the same as the second negotiation lookup in
                // TD_1_11_13_1.
                if (ccphase != null)
                {
                    //PTx Should Request for Low K
                    QIMsg srqReq = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(ccphase.qIMsgs, MsgType.Power_ControlMsgs, MsgDecodedEnum.P_PowerControlMsgType, 246);
                    // Takes the last power-control message matching 246, so an earlier request in
                    // the same phase is not the one checked.
                    if (srqReq != null)
                    {
                        // A missing P_pcpLowPowerMode element is reported with the same "not
                        // found" Error as a missing packet.
                        QIMsgElement msgelemforlowkpower = srqReq.iMsgElements.GetMsgElement(MsgDecodedEnum.P_pcpLowPowerMode);
                        if (msgelemforlowkpower != null)
                        {
                            // Only a value of 1 passes. Any other value gives Error, and subTest3
                            // is never added.
                            if (msgelemforlowkpower.ParamValue == 1)
                            {
                                subTest2.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest2, srqReq, "SRQ/pcp packet with Low-K Power profile was found in negotiation phase at " + StaticHelpers.FormatTime(srqReq.dStartTime, Units.MILLI));
                                testobj.AddTest(subTest2);
                                // The reply is matched to this request within the same negotiation
                                // phase.
                                QIMsg srqReply = ObjComm.obj_MPPhelper.GetQImessageResponse(ccphase.qIMsgs, srqReq, MsgDecodedEnum.P_Response);
                                if (srqReply != null)
                                {
                                    // A non-ACK reply is a FAIL here, whereas TD_1_11_13_1 reports
                                    // non-ACK replies as Error.
                                    if ((MsgType)srqReply.msgType == MsgType.ACK) { subTest3.UpdateTestResult(TestResult.PASS); }
                                    else { subTest3.UpdateTestResult(TestResult.FAIL); }
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest3, srqReq, string.Format("{0} Response message for SRQ/pcp was found at {1}", srqReply.msgType, StaticHelpers.FormatTime(srqReply.dStartTime, Units.MICRO)));
                                    testobj.AddTest(subTest3);
                                }
                                else
                                {
                                    // A missing reply is also a FAIL, not an Error, and its
                                    // mapping uses the request.
                                    subTest3.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest3, srqReq, "Response message for SRQ/pcp was not found");
                                    testobj.AddTest(subTest3);
                                }
                            }
                            else
                            {
                                // The time shown in this text is taken from the request that was
                                // found, in milliseconds.
                                subTest2.UpdateTestResult(TestResult.Error);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest2, srqReq, "SRQ/pcp packet with Low-K Power profile was not found in negotiation phase at " + StaticHelpers.FormatTime(srqReq.dStartTime, Units.MILLI));
                                testobj.AddTest(subTest2);
                            }
                        }
                        else
                        {
                            // The packet exists but has no Low-K element, and the user sees the
                            // same text as when the packet is missing.
                            subTest2.UpdateTestResult(TestResult.Error);
                            subTest2.UpdateTestDesc("SRQ/pcp packet was not found, verify setup and rerun", DescType.User);
                            testobj.AddTest(subTest2);
                        }
                    }
                    else
                    {
                        // No matching request was found in the negotiation phase.
                        subTest2.UpdateTestResult(TestResult.Error);
                        subTest2.UpdateTestDesc("SRQ/pcp packet was not found, verify setup and rerun", DescType.User);
                        testobj.AddTest(subTest2);
                    }
                }
                else
                {
                    // Without the negotiation phase neither subTest2 nor subTest3 is added.
                    subTest1.UpdateTestResult(TestResult.Error);
                    subTest1.UpdateTestDesc("Tester failed to enter 360kHz Negotiation Phase, verify setup and rerun", DescType.User);
                    testobj.AddTest(subTest1);
                }
            }
            catch (Exception Ex)
            {
                // Logs the exception with the TestId and the method name. Subtests already added
                // to testobj remain, and ValidateTest still applies the current result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + Ex);
            }
            return success;
        }
    }
}
