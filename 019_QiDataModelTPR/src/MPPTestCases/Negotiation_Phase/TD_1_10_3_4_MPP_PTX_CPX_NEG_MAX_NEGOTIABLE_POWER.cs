/*
 * Checks that a transmitter under test reports its maximum negotiable load power correctly during
 * negotiation, and that it honours a request for that power. ExecuteTestcase drives the tester
 * through the shared QI_TesterCommCfg object and stores the captured messages in a
 * QIvalidationhelper. ValidateTest then passes the first stored helper to ValidateSubtest, which
 * walks the captured negotiation phase and adds up to three subtest results to the test's result
 * object. The subtests are gated in sequence: the power request is checked only after the XCAP
 * values pass, and the acknowledgement only after the requested power matches. ExecuteTestcase
 * must run before ValidateTest, because the helper list starts empty and an empty list gives a
 * manual-verification result.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using TelroTraTPR;
using Newtonsoft.Json;

using AppFrameWork;
using LordeLix;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    public class TD_1_10_3_4_MPP_PTX_CPX_NEG_MAX_NEGOTIABLE_POWER : iTestCase
    {
        /// <summary>
        /// Filled in the constructor from QI_TesterCommCfg.GetTesterCommCfgObject; all tester
        /// control and every phase and message lookup go through this object and its obj_MPPhelper.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one helper per selected run, but ValidateTest reads only index
        /// 0, so a reused instance keeps validating its first capture.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Starts with an empty helper list, which keeps ValidateTest on its manual-verification
        /// branch until ExecuteTestcase records a capture.
        /// </summary>
        public TD_1_10_3_4_MPP_PTX_CPX_NEG_MAX_NEGOTIABLE_POWER()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the run whether or not the test is selected; only
        /// a selected test drives the tester and records a capture. The returned value is false on
        /// every path, so the outcome is read from the result object instead.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool blresult = false;

            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // TX2 is the coil under test and also tags the stored helper; the phase-check
                // interaction two lines down is aimed at TX1 instead.
                CoilType ct = CoilType.TX2;
                ObjComm.startTestCase_MPP(4, ct, MPP_TestCase_Phase.qiInit);
                ObjComm.Pol_UserInteractions(TestAction.ld_CHKPhase, CoilType.TX1);
                ObjComm.Pol_UserInteractions(TestAction.ld_OPth, ct);                

                // Runs before Getupdatedmsgs, so the capture is read only after this call returns;
                // the literal arguments and the current iFWmsupdateCount are passed through
                // unchanged.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // The helper bundles the captured messages with the Max_Expected_Limit subtest
                // kind and the coil; ValidateSubtest later reads its QIPhaseControl phase list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Max_Expected_Limit, ct));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return blresult;
        }

        /// <summary>
        /// Returns false on every path; the verdict is written to testCase.TestResultObject. With
        /// no capture, ValidateSubtest is skipped and the whole test is marked for manual
        /// verification.
        /// </summary>
        public bool ValidateTest()
        {
            bool status = false;
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Runs only after ValidateSubtest has added its subtests, passing the object's own
                // current result back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Verify_Manually);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }

            return status;
        }

        /// <summary>
        /// Records at most three subtests on testobj. A missing packet ends the chain with
        /// Verify_Manually, and a wrong value ends it with FAIL. Any exception is caught and
        /// dropped, so a throw partway through leaves only the subtests added before it.
        /// </summary>
        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool status = false;
            try
            {
                QiDataResultsModel.QITestResult subtestTc = new QiDataResultsModel.QITestResult($"TD_1_10_3_4 : Verify PTx XCAP packet", 1);
                QiDataResultsModel.QITestResult subtestTc1 = new QiDataResultsModel.QITestResult($"TD_1_10_3_4 : Verify power level value  equal to Negotiable Load Power", 2);
                QiDataResultsModel.QITestResult subtestTc2 = new QiDataResultsModel.QITestResult($"TD_1_10_3_4 : Verify ACK response for SRQ/egpl packet", 3);

                
                // Searches for a negotiation phase that holds a PTx extended capability message; a
                // null result is reported as lost communication rather than as a protocol failure.
                QIPhaseControl xcap = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.Power_Transmitter_Extended_Capability);

                if (xcap != null)
                {
                    // Takes the last Get request matching qi_get_prop with the value 4, then its
                    // success response, so a repeated request is judged by its final attempt.
                    var hasxcap = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(xcap.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.qi_get_prop, 4);
                    if (hasxcap != null)
                    {
                        var response = ObjComm.obj_MPPhelper.GetQImessageResponse(xcap.qIMsgs, hasxcap, MsgDecodedEnum.qi_get_resp_Success_Ack);
                        // A response of any type other than GetResp_XCAP falls to the same
                        // manual-verification branch as no response at all.
                        if (response != null && response.msgType == MsgType.GetResp_XCAP)
                        {
                            var negVal = response.iMsgElements.GetMsgElement(MsgDecodedEnum.MaximumNegLoadPwr);
                            var poteval = response.iMsgElements.GetMsgElement(MsgDecodedEnum.Mns_MaxPotPwr);

                            if (negVal != null && poteval != null)
                            {
                                // Both XCAP fields must equal QIHelper.mppGuranteedPower. For
                                // example, if that holds 15, negotiable 15 and potential 15 pass,
                                // while negotiable 15 and potential 12 fail.
                                if (LordeLix.QIHelper.mppGuranteedPower == negVal.DecodedVal && LordeLix.QIHelper.mppGuranteedPower == poteval.DecodedVal)
                                {
                                    subtestTc.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtestTc, response, $"SDF reported maximum power value {LordeLix.QIHelper.mppGuranteedPower}W matching with Negotiable Load Power {negVal.DecodedVal}W and Potential Power {poteval.DecodedVal} in PTX Xcap packet at {response.dStartTime}.");
                                    testobj.AddTest(subtestTc, true);

                                    // The power request is looked up only after the XCAP check
                                    // passes: it is the last Set for Optio_Power_Control with the
                                    // value 243 in the same phase.
                                    QIMsg egpl = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(xcap.qIMsgs,  MsgType.Set, MsgDecodedEnum.Optio_Power_Control, 243);
                                    if (egpl != null)
                                    {
                                        var itemValue = egpl.iMsgElements.GetMsgElement(MsgDecodedEnum.Loadpower);
                                        if (itemValue != null)
                                        {
                                            // The requested load power is compared with the XCAP
                                            // negotiable value; the check above already made that
                                            // value equal to mppGuranteedPower.
                                            if (itemValue.DecodedVal == negVal.DecodedVal)
                                            {
                                                subtestTc1.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtestTc1, egpl, $"SRQ/egpl packet with power level {itemValue.DecodedVal}W was requested at {StaticHelpers.FormatTime(egpl.dStartTime, Units.mSeconds)}.");
                                                testobj.AddTest(subtestTc1, true);

                                                // The acknowledgement subtest is reached only when
                                                // the requested power matched; a mismatch or a
                                                // missing request records no third subtest.
                                                var egplAck = ObjComm.obj_MPPhelper.GetQImessageResponse(xcap.qIMsgs, egpl, MsgDecodedEnum.qi_get_resp_Success_Ack);
                                                if (egplAck != null)
                                                {
                                                    // Any acknowledgement type other than
                                                    // OptioPowerValueSetAck makes this subtest FAIL. A
                                                    // missing reply instead gives Verify_Manually below,
                                                    // and the subtest is added in both cases.
                                                    subtestTc2.UpdateTestResult((egplAck.msgType == MsgType.OptioPowerValueSetAck) ? TestResult.PASS : TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtestTc2, egplAck, $"PTx sent {egplAck.msgType} response for {egpl.MsgDesc} packet at {StaticHelpers.FormatTime(egplAck.dStartTime, Units.mSeconds)}.");
                                                }
                                                else
                                                {
                                                    subtestTc2.UpdateTestResult(TestResult.Verify_Manually);
                                                    subtestTc2.UpdateTestDesc("PTx did not send response for SRQ/egpl packet. Verify setup and rerun.");
                                                }
                                                testobj.AddTest(subtestTc2, true);
                                            }
                                            else
                                            {
                                                subtestTc1.UpdateTestResult(TestResult.FAIL);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtestTc1, egpl, $"Requested load power ({itemValue.DecodedVal}W) was not equals to negotiable load power {negVal.DecodedVal}in the XCAP packet");
                                                testobj.AddTest(subtestTc1, true);
                                            }
                                        }
                                        else
                                        {
                                            subtestTc1.UpdateTestResult(TestResult.Verify_Manually);
                                            subtestTc1.UpdateTestDesc("SRQ/egpl packet with load power low value was not found. Verify setup and rerun.");
                                            testobj.AddTest(subtestTc1, true);
                                        }
                                    }
                                    else
                                    {
                                        subtestTc1.UpdateTestResult(TestResult.Verify_Manually);
                                        subtestTc1.UpdateTestDesc("SRQ/egpl packet was not found in protocol sequence. Verify setup and rerun");
                                        testobj.AddTest(subtestTc1, true);
                                    }
                                }
                                else
                                {
                                    subtestTc.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtestTc, response, $"SDF reported maximum power value {LordeLix.QIHelper.mppGuranteedPower}W was not matching with Negotiable Load Power {negVal.DecodedVal}W  or Potential Power {poteval.DecodedVal}W in PTx XCAP packet at {response.dStartTime}.");
                                    testobj.AddTest(subtestTc, true);
                                }
                            }
                            else
                            {
                                // Missing XCAP fields count as FAIL, unlike the missing-packet
                                // branches, which use Verify_Manually.
                                subtestTc.UpdateTestResult(TestResult.FAIL);
                                if (negVal == null) subtestTc.UpdateTestDesc("Negotiable Load Power value was not found. Verify setup and rerun.");
                                if (poteval == null) subtestTc.UpdateTestDesc("Potential Load Power value was not found. Verify setup and rerun.");
                                testobj.AddTest(subtestTc, true);
                            }
                        }
                        else
                        {
                            subtestTc.UpdateTestResult(TestResult.Verify_Manually);
                            subtestTc.UpdateTestDesc("Expected response message for Get Request/XCAP was not found. Verify setup and Rerun.");
                            testobj.AddTest(subtestTc, true);
                        }
                    }
                    else
                    {
                        subtestTc.UpdateTestResult(TestResult.Verify_Manually);
                        subtestTc.UpdateTestDesc("GET request packet to get the PTx extended capabilities was not found. Verify setup and Rerun.");
                        testobj.AddTest(subtestTc, true);
                    }
                }
                else
                {
                    subtestTc.UpdateTestResult(TestResult.Verify_Manually);
                    subtestTc.UpdateTestDesc("Tester could not establish communication with BSUT. Verify setup and Rerun.");
                    testobj.AddTest(subtestTc, true);
                }
            }
            catch (Exception) { }

            return status;
        }
    }
}
