/*
 * Runs an MPP foreign-object test in which the PTxDUT is mated to the TPR with an RFO between
 * them, and then checks the packets that were captured. ExecuteTestcase needs a dependency result
 * in QIHelper.x_FO_max, which must come from the prepower detection test. It prompts the operator,
 * brackets the capture with Start_Service and Stop_Service, and stores the received messages as a
 * single QIvalidationhelper. ValidateTest passes that helper to ValidateSubTest. ValidateSubTest
 * first gates on calibration support and an offset assertion, then checks the MatedQ response
 * (TR_1MatedQResp) and the CAL_ENTER response (TR_2CalStart_Rsp), whose search window starts where
 * the power-stabilisation check found stable power.
 */
using AppFrameWork;
using AppFrameWork.DataBaseInfo;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    public class MPP_PTX_FOD_MATEDQ_CAL_ENTER_CHECK : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool retsult = false;
            // When the dependency list is null or empty, nothing runs, the service is never
            // started, and the method returns false.
            string[] dependentTestCases = DBHelper.GetDBInfoFromEnum(testCase.TestCaseEnum, TestCaseAttributes.Dependency);
            if (dependentTestCases != null && dependentTestCases.Length > 0)
            {
                // This call refreshes QIHelper.x_FO_max, which both ExecuteTestcase and
                // ValidateTest read afterwards; a value of -1 is treated as the prepower detection
                // test not having run.
                ObjComm.obj_MPPhelper.CheckIfDependencyTestCaseExecutedAndUpdateValue(TestDependencyFields.x_FO);
                if (QIHelper.x_FO_max != -1)
                {
                    // The first dependency entry names the RFO, and the radial offset shown is one
                    // less than x_FO_max; for example, x_FO_max = 5 is shown as (4, 0).
                    FWAppObj.FWHost.ShowMessage($"Use the centre of RFO#MPP{dependentTestCases[0]} as the reference point for the radial distance ({QIHelper.x_FO_max - 1}, 0) from the centre of the PTxDUT", FWAppObj.FWHost.AppDisplayName);
                    // The service is started before the selection check so that Stop_Service below
                    // closes it whether or not the case is selected.
                    ObjComm.Start_Service(testCase.TestId);
                    // If the case is not selected, no helper is added, so ValidateTest later
                    // reports "Could not capture complete messages" (provided x_FO_max is not -1).
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        var c = CoilType.MPP;
                        FWAppObj.FWHost.ShowMessage("1. With the PTxDUT unmated, power on the PTxDUT \r\n2.  Mate the RFO to the TPR.\r\n");
                        FWAppObj.FWHost.ShowMessage($"Click Ok, then mate the PTxDUT to RFO#MPP" + dependentTestCases[0] + " and TPR.");
                        ObjComm.startTestCase_MPP_25W(2, c, MPP_TestCase_Phase_25W.TestCaseStart);
                        // The mating step uses the VOLTAGE_DET_PING coil type, and the
                        // power-efficiency step that follows uses the MPP coil held in c.
                        ObjComm.Pol_UserInteractions(TestAction.TxMated, CoilType.VOLTAGE_DET_PING, true, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.PowerEfficiency, c, true, true, true);
                        // Uses the current firmware message update count as the baseline, so it
                        // waits for messages received after this point before Getupdatedmsgs reads
                        // them.
                        ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        // This is the only helper added, which is why ValidateTest validates index
                        // 0 alone.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Unknown, c));
                    }
                    ObjComm.Stop_Service(testCase.TestId);                    
                }
                else
                {
                    FWAppObj.FWHost.ShowMessage("Please execute MPP_PTX_FOD_MATEDQ_PREPOWER_DETECTION test case before executing MPP.PTX.FOD.MATEDQ_CAL_ENTER_CHECK test case");
                    return false;
                }
            }
            return retsult;
        }

        public override bool ValidateTest()
        {
            bool fResult = false;

            // This check comes first, so a missing dependency gives SKIPPED even if messages were
            // captured.
            if (QIHelper.x_FO_max == -1)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                testCase.TestResultObject.UpdateTestDesc("Please run MPP_PTX_FOD_MATEDQ_PREPOWER_DETECTION before MPP.PTX.FOD.MATEDQ_CAL_ENTER_CHECK test case");
            }            
            else if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result after ValidateSubTest has attached its sub-results
                // to the same object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return fResult;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // itest1 and itest2 are reported only when calibration is supported and the offset
            // assertion was found; itest3 is always reported.
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify MATEDQ_RES response packet parameter", 1);
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CAL_ENTER_RSP packet", 2);
            QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Calibration support", 2);

            bool isCalbNotsupported = false;
            AssersionMsg assersionMsg = null;

            try
            {
                // A true result ends validation here, and the finally block then reports only
                // itest3.
                isCalbNotsupported = ObjComm.obj_MPPhelper.VerifyEcapcalibnotSupport(QiPktData.qIMsgs, itest3,false);
                if (!isCalbNotsupported)
                {
                    // A null assertion message also stops the remaining checks and limits the
                    // report to itest3.
                    assersionMsg = ObjComm.obj_MPPhelper.verifyOffsetApplied(QiPktData.qIMsgs, QiPktData.FWassersionMsgs, itest3);
                    if (assersionMsg != null)
                    {
                        TR_1MatedQResp(QiPktData, itest1);
                        //check for power transfer phase
                        var res = ObjComm.obj_MPPhelper.PowerStabilisesOrNotInPhase(itest2, QiPktData.qIMsgs, QiPktData.FWassersionMsgs, XceIdealOrTimeoutSequence.Ideal,false, ElectricalMetrics.RX_IOUT);
                        // The CAL_ENTER response check runs only if the stabilisation check left
                        // itest2 neither SKIPPED nor FAIL.
                        if (itest2.TestResult != TestResult.SKIPPED && itest2.TestResult != TestResult.FAIL)
                        {
                            // If stabilisation was found (Item1), its message start time becomes
                            // the lower bound; otherwise 0 is passed, so any message with a
                            // positive start time can match.
                            TR_2CalStart_Rsp(QiPktData, itest2, res.Item1 ? res.Item3.dStartTime : 0);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged, and the finally block still attaches whatever
                // sub-results were filled in.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ValidateSubTest" + e);
            }
            finally
            {
                List<QITestResult> qITestResults;
                // The list reflects how far validation got; if an exception occurs after
                // assersionMsg was set, all three results are still attached.
                if (isCalbNotsupported || assersionMsg == null)
                    qITestResults = new List<QITestResult>() { itest3 };
                else
                    qITestResults = new List<QITestResult>() { itest1, itest2, itest3 };
                testobj.AddTest(qITestResults, true);
            }
            return false;
        }

        private bool TR_1MatedQResp(QIvalidationhelper QiPktData, QITestResult itest1)
        {
            bool FResult = false;

            try
            {
                // Looks for the phase before calibration that contains a PTx-initiated Get
                // Request; if there is none, the check is SKIPPED rather than FAIL.
                var expectedStartTime = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.CalibrationPhase_Before, 0, 0, MsgType.PTxInitiatedGetReq, 0);
                if (expectedStartTime == null)
                {
                    itest1.UpdateTestResult(TestResult.SKIPPED);
                    itest1.UpdateTestDesc("128kHz Negotiation sequence not found");
                }
                else
                {
                    // Takes the first Get Request whose SelectorField decodes to 0x0C; its absence
                    // is reported with the "PTx MatedQ Result" message below.
                    var getreqmsg = expectedStartTime.qIMsgs.Find(x => x.msgType == MsgType.PTxInitiatedGetReq && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SelectorField).DecodedVal == 0x0C);
                    if (getreqmsg == null)
                    {
                        itest1.UpdateTestResult(TestResult.SKIPPED);
                        itest1.UpdateTestDesc("Get Request[PTx MatedQ Result] packet not found");
                    }
                    else
                    {
                        // The response is looked up relative to the request inside the same
                        // phase's message list.
                        var mated_qresultrsp = ObjComm.obj_MPPhelper.GetQImessageResponse(expectedStartTime.qIMsgs, getreqmsg, MsgDecodedEnum.DataField);
                        if (mated_qresultrsp == null)
                        {
                            itest1.UpdateTestResult(TestResult.FAIL);
                            itest1.UpdateTestDesc("MatedQ response packet not found");
                        }
                        else
                        {
                            if (mated_qresultrsp.msgType == MsgType.PTxMatedQResultResponse)
                            {
                                var matedqVal = mated_qresultrsp.iMsgElements.GetMsgElement(MsgDecodedEnum.ForeignObjectField).ParamValue;
                                // Only a ForeignObjectField value of 0x02 passes; any other value,
                                // for example 0x01, fails, and the value is written into the
                                // mapping text.
                                if (matedqVal == 0x02)
                                    itest1.UpdateTestResult(TestResult.PASS);
                                else
                                    itest1.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, mated_qresultrsp, $"PTx sends MATEDQ_RES packet Foriegn object field with value {matedqVal}");
                            }
                            else
                            {
                                itest1.UpdateTestResult(TestResult.FAIL);
                                // When the response type is wrong, the mapping points at the
                                // request packet because no valid response exists to reference.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, getreqmsg, $"Unexpected response found for Get Request[PTx MatedQ Result] packet");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TR_1MatedQResp" + e);
            }
            return FResult;
        }

        private bool TR_2CalStart_Rsp(QIvalidationhelper QiPktData, QITestResult itest2, double StartTime)
        {
            bool FResult = false;

            try
            {
                // Locates the power transfer phase that contains a CalibrationControl message; if
                // there is none, the TPR is taken not to have reached power transfer.
                var expectedStartTime = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.CalibrationControl, 0);
                if (expectedStartTime == null)
                {
                    itest2.UpdateTestResult(TestResult.SKIPPED);
                    itest2.UpdateTestDesc("TPR unable to enter power transfer phase, verify setup and retry");
                }
                else
                {
                    // The comparison is strict, so with StartTime = 12.5 a PRxOthers message that
                    // starts at exactly 12.5 is skipped and the next one is used.
                    var calpktrsp = expectedStartTime.qIMsgs.Find(x => x.dStartTime > StartTime && x.msgType == MsgType.PRxOthers);
                    if (calpktrsp == null)
                    {
                        itest2.UpdateTestResult(TestResult.SKIPPED);
                        itest2.UpdateTestDesc("TPR unable to send CAL_ENTER packet, verify setup and retry");
                    }
                    else
                    {
                        // Finds the PTx reply to that PRx packet within the same phase.
                        var CalpktRsp = ObjComm.obj_MPPhelper.GetQImessageResponse(expectedStartTime.qIMsgs, calpktrsp, MsgDecodedEnum.DataField);
                        if (CalpktRsp == null)
                        {
                            itest2.UpdateTestResult(TestResult.FAIL);
                            itest2.UpdateTestDesc("PTx does not respond to CAL_ENTER with CAL_ENTER_RSP (0x34)");
                        }
                        else
                        {
                            if (CalpktRsp.msgType == MsgType.CalEnterResponse)
                            {
                                var ReasonVal = CalpktRsp.iMsgElements.GetMsgElement(MsgDecodedEnum.ReasonField).ParamValue;
                                var ReasonDesc = CalpktRsp.iMsgElements.GetMsgElement(MsgDecodedEnum.ReasonField).ElementDes;
                                var ResponseVal = CalpktRsp.iMsgElements.GetMsgElement(MsgDecodedEnum.ResponseField).ParamValue;
                                var ResponseDesc = CalpktRsp.iMsgElements.GetMsgElement(MsgDecodedEnum.ResponseField).ElementDes;
                                double ParameterAVal = CalpktRsp.iMsgElements.GetMsgElement(MsgDecodedEnum.ParameterAField).ParamValue;
                                double ParameterBVal = CalpktRsp.iMsgElements.GetMsgElement(MsgDecodedEnum.ParameterBField).ParamValue;
                                // All four fields must match (Reason 0x03, and Response,
                                // ParameterA and ParameterB all 0x00); a single mismatch, such as
                                // Reason 0x02, fails the check.
                                if ((ReasonVal == 0x03) && (ResponseVal == 0x00) && (ParameterAVal == 0x00) && (ParameterBVal == 0x00))
                                    itest2.UpdateTestResult(TestResult.PASS);
                                else
                                    itest2.UpdateTestResult(TestResult.FAIL);
                                var decodedStr = $"PTxDUT responds with CAL_ENTER_RSP[Response={ResponseVal} ({ResponseDesc}) , Reason={ReasonVal} ({ReasonDesc}), ParameterA={ParameterAVal}, ParameterB={ParameterBVal}]";
                                // The mapping uses the response's packet index and time span, so
                                // the decoded text can be traced to the packet that produced it.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, CalpktRsp.GlobalPktIndex, CalpktRsp.dStartTime, CalpktRsp.dStopTime, decodedStr);
                            }
                            else
                            {
                                itest2.UpdateTestResult(TestResult.FAIL);
                                itest2.UpdateTestDesc("PTx does not respond to CAL_ENTER with CAL_ENTER_RSP (0x34)");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TR_2CalStart_Rsp" + e);
            }
            return FResult;
        }
    }
}
