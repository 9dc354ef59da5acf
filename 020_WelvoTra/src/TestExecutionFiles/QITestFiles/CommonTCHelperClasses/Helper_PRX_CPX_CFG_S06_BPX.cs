/*
 * Checks a captured packet log for a set of compliance test cases. The test case enum picks an
 * expected reply message type and a label. The first validation helper's messages are then
 * searched for the second _0x000004 message in a PhaseIV control, the _0x000051 message in the
 * PhaseIII control before it, and that message's reply. Up to three sub-results go into the test
 * case's result object: the back channel selection field, the reply type, and the Mode messages
 * logged up to the second _0x000004. Exceptions are written to the debug logger instead of
 * propagating.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.TestExecutionFiles.QITestFiles.CommonTCHelperClasses
{
    public class Helper_PRX_CPX_CFG_S06_BPX
    {
        /// <summary>
        /// Supplies the objhelper used for every phase lookup, reply lookup and result mapping
        /// below, so it must be non-null before validation runs.
        /// </summary>
        public QI_TesterCommCfg ObjComm = null;
        public Helper_PRX_CPX_CFG_S06_BPX(QI_TesterCommCfg objComm)
        {
            ObjComm = objComm;
        }

        /// <summary>
        /// Only the first helper in the list is validated, and any further ones are ignored. An
        /// empty list marks the whole test case FAIL with a setup message instead. Callers read the
        /// verdict from testCase.TestResultObject, not from the returned bool.
        /// </summary>
        public bool ValidateTest(TestCaseDetails testCase, List<QIvalidationhelper> qIvalidationhelpers)
        {
            bool retValue = false;
            try
            {

                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase, qIvalidationhelpers[0]);
                    // Passes the result the subtest left on the test case object back through
                    // UpdateTestResult.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                // A failure here is only logged with the method name; the catch does not change
                // the test case result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return retValue;
        }
        /// <summary>
        /// Runs the check only when the enum matched one of the five cases in
        /// GetRespectiveResponsePattern. For any other enum the pattern stays _0x000000 with an
        /// empty label, so nothing is checked or recorded here.
        /// </summary>
        public bool ValidateSubtest(TestCaseDetails testCase, QIvalidationhelper QiPktData)
        {
            bool retValue = false;
            var patternAndDecoded = GetRespectiveResponsePattern(testCase);
            var responsePattern = patternAndDecoded.pattern;
            var ResponseString = patternAndDecoded.decoded;

            if (responsePattern != MsgType._0x000000 && ResponseString != "")
            {
                Validate_8_2_10(testCase, QiPktData, responsePattern, ResponseString);
            }
            return retValue;
        }

        /// <summary>
        /// Maps the test case to the message type expected in reply to the _0x000051 message, plus
        /// the label used in result text. For the first three cases the label is the enum member's
        /// name via interpolation, e.g. validate_8test_8_2_6 gives _0x00AAE8 with label
        /// "_0x00AAE8". For 8_2_9 and 8_2_10 the label is a fixed string such as "11110000".
        /// </summary>
        private (MsgType pattern, string decoded) GetRespectiveResponsePattern(TestCaseDetails testCase)
        {
            MsgType responsePattern = MsgType._0x000000;
            string ResponseString = "";
            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.validate_8test_8_2_6:
                    responsePattern = MsgType._0x00AAE8;
                    ResponseString = $"{responsePattern}";
                    break;
                case ComplianceTestEnum.validate_8test_8_2_7:
                    responsePattern = MsgType._0x00AAE9;
                    ResponseString = $"{responsePattern}";
                    break;
                case ComplianceTestEnum.validate_8test_8_2_8:
                    responsePattern = MsgType._0x00AAFF;
                    ResponseString = $"{responsePattern}";
                    break;
                case ComplianceTestEnum.validate_8test_8_2_9:
                    responsePattern = MsgType._0x0AAAA1;
                    ResponseString = "11110000";
                    break;
                case ComplianceTestEnum.validate_8test_8_2_10:
                    responsePattern = MsgType._0x0AAAA2;
                    ResponseString = "00001111";
                    break;
            }
            return (responsePattern, ResponseString);
        }


        /// <summary>
        /// Records up to three sub-results in order: the _0x000051 field check, the reply type and
        /// the Mode message check. Each missing step ends the chain with FAIL or NA on the current
        /// sub-result or on the test case itself. A zero back channel selection value returns right
        /// after the first sub-result.
        /// </summary>
        private bool Validate_8_2_10(TestCaseDetails testCase, QIvalidationhelper QiPktData, MsgType responsePattern, string ResponseString)
        {
            bool retValue = false;
            // Mode message types accepted between the _0x000051 message and the second _0x000004;
            // any type in CommonHelper.allPropMsgTypes is accepted as well.
            List<MsgType> validtPackets = new List<MsgType>() {
                    MsgType._0x000004,
                    MsgType._0x000003,
                    MsgType._0x000005
                };

            QITestResult qITestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CFG/ep data packet", 1);
            QITestResult qITestResultRsp = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the " + ResponseString + " response for the CFG/ep data packet ", 2);
            QITestResult qITestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Log data packets upto second RP8 data packet", 3);
            try
            {
                // The returned PhaseIV control's index is later used to find the PhaseIII control
                // before it; a null result fails the whole test case.
                QIPhaseControl rpQiPhaseControls = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.PhaseIV, MsgType._0x000004, false);
                if (rpQiPhaseControls != null)
                {
                    var secondRP8s = rpQiPhaseControls.qIMsgs.FindAll(x => x.msgType == MsgType._0x000004);
                    // Requires at least two _0x000004 messages, so one, none or a null list fails
                    // the test case. Index 1 is the second occurrence, whose stop time bounds the
                    // window checked for the third sub-result.
                    if (secondRP8s?.Count > 1)
                    {
                        var secondRP8 = secondRP8s[1];
                        var cfgControl = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.PhaseIII, rpQiPhaseControls.index);
                        if (cfgControl != null)
                        {
                            // Only the first _0x000051 message in that PhaseIII control is used.
                            var cfgs = cfgControl.qIMsgs.Find(x => x.msgType == MsgType._0x000051);
                            if (cfgs != null)
                            {
                                var bckTypeMsg = cfgs.iMsgElements.GetMsgElement(MsgDecodedEnum.BackChannelRequestModeDataSelection);
                                // A decoded value of zero fails the first sub-result and returns
                                // at once, so no reply or Mode check is recorded; any non-zero
                                // value passes. If the element lookup yields null, reading
                                // DecodedVal throws and the catch logs it.
                                if (bckTypeMsg.DecodedVal == 0)
                                {
                                    qITestResult.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(qITestResult, cfgs.GlobalPktIndex, cfgs.dStartTime, cfgs.dStopTime, "TPT logged CFG/bp packet");
                                    testCase.TestResultObject.AddTest(qITestResult, true);
                                    return retValue = false;
                                }
                                else
                                {
                                    qITestResult.UpdateTestResult(TestResult.PASS);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(qITestResult, cfgs.GlobalPktIndex, cfgs.dStartTime, cfgs.dStopTime, "TPT logged CFG/ep packet");
                                    testCase.TestResultObject.AddTest(qITestResult, true);
                                }
                                // Searches the full message list for the reply to the _0x000051
                                // message by the PowerTransferGuaranteeResponseInSensing element;
                                // null gives NA for the reply sub-result.
                                var responseMsg = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, cfgs, MsgDecodedEnum.PowerTransferGuaranteeResponseInSensing);
                                if (responseMsg != null)
                                {
                                    // Both branches pass only when the reply type equals the
                                    // expected pattern. They differ only in mapping text: the
                                    // first three patterns name the actual reply type, the other
                                    // two use the fixed label.
                                    if (responsePattern == MsgType._0x00AAE9 || responsePattern == MsgType._0x00AAE8 || responsePattern == MsgType._0x00AAFF)
                                    {
                                        qITestResultRsp.UpdateTestResult(responseMsg.msgType == responsePattern ? TestResult.PASS : TestResult.FAIL);
                                        ObjComm.objhelper.UpdateTestResultswithMapping(qITestResultRsp, responseMsg, $"TPT transmitted {responseMsg.msgType} as response for CFG/ep data packet");
                                    }
                                    else
                                    {
                                        if (responseMsg.msgType == responsePattern)
                                        {
                                            qITestResultRsp.UpdateTestResult(TestResult.PASS);
                                        }
                                        else
                                        {
                                            qITestResultRsp.UpdateTestResult(TestResult.FAIL);
                                        }
                                        ObjComm.objhelper.UpdateTestResultswithMapping(qITestResultRsp, responseMsg, "TPT transmitted " + ResponseString + " as response for CFG/ep data packet");
                                    }
                                    testCase.TestResultObject.AddTest(qITestResultRsp, true);

                                    // Collects Mode messages that start strictly after the
                                    // _0x000051 message starts and strictly before the second
                                    // _0x000004 stops. An empty set fails the third sub-result.
                                    var msgs = QiPktData.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Mode && x.dStartTime > cfgs.dStartTime && x.dStartTime < secondRP8.dStopTime);
                                    if (msgs.Count > 0)
                                    {
                                        int RP8count = 0;
                                        foreach (var item in msgs)
                                        {
                                            // The check comes before the increment, so the loop
                                            // stops on the item after the second _0x000004 is
                                            // counted. E.g. with types _0x000003, _0x000004,
                                            // _0x000005, _0x000004, _0x000003, the count reaches 2
                                            // at the fourth item and the fifth is never examined.
                                            if (RP8count > 1) break;

                                            if (item.msgType == MsgType._0x000004) RP8count++;

                                            // The first type outside both accepted sets marks the
                                            // third sub-result NA, maps it to that message and
                                            // stops. This overwrites earlier PASS settings, so the
                                            // block after the loop is skipped.
                                            if (!validtPackets.Contains(item.msgType) && !CommonHelper.allPropMsgTypes.Contains(item.msgType))
                                            {
                                                qITestResult2.UpdateTestResult(TestResult.NA);
                                                ObjComm.objhelper.UpdateTestResultswithMapping(qITestResult2, item.GlobalPktIndex, item.dStartTime, item.dStopTime, $"TPT logged {item.msgType} at {item.dStartTime.FormatTime(Units.MicroS)}");
                                                testCase.TestResultObject.AddTest(qITestResult2, true);
                                                break;
                                            }
                                            // Set on every accepted item, so PASS after the loop
                                            // means every examined item was accepted.
                                            qITestResult2.UpdateTestResult(TestResult.PASS);
                                        }
                                        if (qITestResult2.TestResult == TestResult.PASS)
                                        {
                                            // Maps the passing result to the span from the
                                            // _0x000051 stop time to the second _0x000004 start
                                            // time.
                                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(qITestResult2, cfgs.dStopTime, secondRP8.dStartTime, "TPT logged data packets in power transfer phase are in set of {CE, RP8, CHS, PROP}");
                                            testCase.TestResultObject.AddTest(qITestResult2, true);
                                        }
                                    }
                                    else
                                    {
                                        qITestResult2.UpdateTestResult(TestResult.FAIL);
                                        qITestResult2.UpdateTestDesc("TPT didn't logged packets after CFG/ep data packet", -1);
                                        testCase.TestResultObject.AddTest(qITestResult2, true);
                                    }
                                }
                                else
                                {
                                    qITestResultRsp.UpdateTestResult(TestResult.NA);
                                    qITestResultRsp.UpdateTestDesc("TPT unable to send " + ResponseString + " response for CFG/ep data packet", -1);
                                    testCase.TestResultObject.AddTest(qITestResultRsp, true);
                                }
                            }
                            else
                            {
                                // A missing _0x000051 message and a missing PhaseIII control both
                                // fail the first sub-result with the same text.
                                qITestResult.UpdateTestDesc("TPT didn't logged CFG packet", -1);
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                testCase.TestResultObject.AddTest(qITestResult, true);
                            }
                        }
                        else
                        {
                            qITestResult.UpdateTestDesc("TPT didn't logged CFG packet", -1);
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            testCase.TestResultObject.AddTest(qITestResult, true);
                        }
                    }
                    else
                    {
                        // Failures found before any sub-result exists are written directly to the
                        // test case result.
                        testCase.TestResultObject.UpdateTestDesc("TPT didn't logged 2nd RP packet", -1);
                        testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    }
                }
                else
                {
                    testCase.TestResultObject.UpdateTestDesc("TPT didn't logged RP8 packet", -1);
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged; sub-results already added stay in place and the
                // method still returns retValue.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
               string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return retValue;
        }
    }
}
