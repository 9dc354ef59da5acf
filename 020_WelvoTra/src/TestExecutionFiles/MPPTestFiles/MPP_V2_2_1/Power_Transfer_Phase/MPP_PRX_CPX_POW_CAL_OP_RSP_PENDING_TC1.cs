/*
 * Checks the TPT's responses to CAL_OP[CMT] packets in the power-transfer phase. The first such
 * command must get a PENDING response, and later ones must get ACCEPTED. The constructor registers
 * the calibration phase at 360–480 kHz, and ExecuteTestcase prompts the operator, then captures
 * one validation helper. ValidateSubTest walks a chain: ping phase, power-transfer phase,
 * CAL_EXIT, CAL_ENTER, the first CAL_OP whose command value is 1, its PENDING response, and the
 * next DSR poll with its ACCEPTED response. Every later CAL_OP command is then checked the same
 * way. A missing link up to the PENDING response yields NOT_EXECUTED; a missing ACCEPTED response
 * yields FAIL.
 */
using AppFrameWork;
using QiDataResultsModel;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using static AppFrameWork.ExtensionMethods;

using static WelvoTra.ModuleHelperTPT;
using WelvoTra.MPP_Development;
using System.Runtime.InteropServices.WindowsRuntime;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Power_Transfer_Phase
{
    internal class MPP_PRX_CPX_POW_CAL_OP_RSP_PENDING_TC1 : TCExecutionAbstract
    {
        #region Declaration
        /// <summary>
        /// Short packet names, resolved once in the constructor and used only to build result
        /// descriptions.
        /// </summary>
        private readonly string CALEnterShortName = string.Empty;
        private readonly string CALExitShortName = string.Empty;
        private readonly string CALOPShortName = string.Empty;
        private readonly string CALOPRSPShortName = string.Empty;
        private int minimumPacketCount = 0;
        #endregion Declaration

        #region Constructor
        public MPP_PRX_CPX_POW_CAL_OP_RSP_PENDING_TC1()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // Registers the calibration phase at 360–480 kHz with no explicit expected-packet
            // list.
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.Freq_360kHzTo480kHz, Phase_Type.Calibration_Phase, null, true);

            CALEnterShortName = MsgType.CAL_ENTER.GetPacketShortForm();
            CALExitShortName = MsgType.CAL_EXIT.GetPacketShortForm();
            CALOPShortName = MsgType.CAL_OP.GetPacketShortForm();
            CALOPRSPShortName = MsgType.CAL_Op_Rsp.GetPacketShortForm();
            minimumPacketCount = 2;
        }
        #endregion Constructor

        #region Override Methods
        public override void PreExecutionCheck()
        {
            //Not applicable
        }

        public override bool ExecuteTestcase()
        {
            bool ret = false;

            DutProfile deviceType = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<DutProfile>(ESDFElement.DUT_Type, null);

            // The operator is asked to power the receiver and mate it to the TPT before logging
            // starts.
            FWAppObj.FWHost.ShowMessage("Power on the PRxDUT with its surface clear and mate the PRxDUT to the TPT", null,
                              MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

            ObjComm.Start_Service(testCase.TestId);
            // The timeout is the 10-minute delay parameter multiplied by the number of selected
            // test cases.
            int ultimatetimeout = (ObjComm.QITimingParameters._10_MinutesDelay * MPP_Helper.noOfTestCaseSel);
            
            ObjComm.startTestCase_MPP(2, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Power_Transfer_Phase_SubTest);
            ObjComm.waitforvalidMsgs(10, ultimatetimeout, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), DSRPollStatus.Accepted));
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE,
                    testCase.TestResultObject.TestCoilType));
            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }

        public override bool PreValidationCheck()
        {
            //Not Applicable
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            //Not applicable
        }

        public override bool ValidateTest()
        {
            bool ret = false;
         DutProfile deviceType = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<DutProfile>(ESDFElement.DUT_Type, null);

            // ExecuteTestcase adds exactly one helper, so an empty list means no captured messages
            // were stored.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result that UpdateMainTestRes set during ValidateSubTest.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages, Verify the setup and rerun", -1);
            }

            return ret;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool returnResult = false;

            QITestResult iTestTR1 = new QITestResult($"Verify {CALOPShortName}[CMT] response", 1);

            List<QITestResult> iTestTRs = new List<QITestResult>() { iTestTR1 };

            try
            {
                #region PRE - VALIDATION

                // The ping phase is checked first. On failure, the early return still runs the
                // finally block, which reports iTestTR1.
                returnResult = ObjComm.obj_MPPhelper_2_2.ValidatePingPhase(iTestTRs, QiPktData, OperatingFrequency.Freq_360kHzTo480kHz);
                if (!returnResult) return returnResult;

                // Null means the power-transfer phase, up to detach, could not be found in the
                // capture.
                QIPhaseControl iPowertransferMsgs = ObjComm.obj_MPPhelper_2_2.GetPhaseMsgsUptoDetachPhase(QiPktData, Phase_Type.Power_transfer_Phase, OperatingFrequency.Freq_360kHzTo480kHz, -1);
                if (iPowertransferMsgs == null)
                {
                    iTestTR1.UpdateTestResult(TestResult.NOT_EXECUTED);
                    iTestTR1.UpdateTestDesc($"TPT failed to log power transfer phase", -1);
                }
                else
                {
                    // CAL_EXIT is located first because its message index is passed into the
                    // CAL_ENTER search below.
                    QIMsg iCalExitMsg = ObjComm.obj_MPPhelper_2_2.GetExpectedQIMessage(iPowertransferMsgs.qIMsgs, MsgType.CAL_EXIT, MsgDecodedEnum.Command_Reserved, MsgCategory.PRx);
                    if (iCalExitMsg == null)
                    {
                        iTestTR1.UpdateTestResult(TestResult.NOT_EXECUTED);
                        ObjComm.obj_MPPhelper_2_2.UpdateTestResultswithMapping(iTestTR1, iPowertransferMsgs, $"TPT failed to log {CALExitShortName} packet");
                    }
                    else
                    {
                        // Both calibration bracket packets must be present before any CAL_OP is
                        // examined; if either is missing, the result is NOT_EXECUTED, not FAIL.
                        QIMsg iCalEnterMsg = ObjComm.obj_MPPhelper_2_2.GetExpectedQIMessage(iPowertransferMsgs.qIMsgs, MsgType.CAL_ENTER, MsgDecodedEnum.Marked_for_Cal_Instability, MsgCategory.PRx, -1, -1, iCalExitMsg.iMsgInd, true);
                        if (iCalEnterMsg == null)
                        {
                            iTestTR1.UpdateTestResult(TestResult.NOT_EXECUTED);
                            ObjComm.obj_MPPhelper_2_2.UpdateTestResultswithMapping(iTestTR1, iPowertransferMsgs, $"TPT failed to log {CALEnterShortName} packet");
                        }
                        else
                        {
                            // Takes the first CAL_OP in the phase whose Command_Reserved element
                            // decodes to 1; this is the [CMT] packet that the descriptions refer
                            // to.
                            QIMsg iCalOPMsg = iPowertransferMsgs.qIMsgs.Find(x => x.msgType == MsgType.CAL_OP && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Command_Reserved).DecodedVal == 1);
                            //Mandatory packet validation
                            if (iCalOPMsg == null)
                            {
                                iTestTR1.UpdateTestResult(TestResult.NOT_EXECUTED);
                                ObjComm.obj_MPPhelper_2_2.UpdateTestResultswithMapping(iTestTR1, iPowertransferMsgs, $"TPT failed to log {CALOPShortName}[CMT] data packet");
                            }
                            else
                            {
                                // Looks for a CAL_Op_Rsp answering that CAL_OP with DSRPoll_Status
                                // 4, which the description text reports as PENDING. If there is
                                // none, the result is NOT_EXECUTED.
                                QIMsg iQimsgResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(iPowertransferMsgs.qIMsgs, iCalOPMsg, MsgDecodedEnum.Command_Reserved, MsgDecodedEnum.DSRPoll_Status, 4, MsgType.CAL_Op_Rsp);
                                if (iQimsgResponse == null)
                                {
                                    iTestTR1.UpdateTestResult(TestResult.NOT_EXECUTED);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(iTestTR1, iCalOPMsg, $"TPT failed to respond with {CALOPRSPShortName}[Status = PENDING] to the first {CALOPShortName}[CMT] data packet");
                                }
                                else
                                {
                                    QIMsg dsrPPMsg = null;
                                    iTestTR1.UpdateTestDesc($"TPT responded with {CALOPRSPShortName}[Status = PENDING] to the first {CALOPShortName}[CMT] data packet at {iCalOPMsg.dStartTime.FormatValue(Measurement_Unit.second_s)}", -1);
                                    #region To get next DSRPoll
                                    // Searches from the PENDING response up to the last
                                    // power-transfer packet and returns an index, which is then
                                    // matched against iMsgInd to find the next DSR poll.
                                    int _StInd = ObjComm.obj_MPPhelper.ValiadateATNWithDSRPOLL(QiPktData, iTestTR1, iQimsgResponse.GlobalPktIndex, iPowertransferMsgs.qIMsgs.LastOrDefault().GlobalPktIndex,
                                        Constants_MPP_TPT.PTphasePkts, false);
                                    #endregion
                                    // The index must belong to a DSR_PP message. Otherwise
                                    // DSRPollatn is null, the ACCEPTED check is skipped, and the
                                    // CAL_OP list below ends up empty.
                                    var DSRPollatn = iPowertransferMsgs.qIMsgs.Find(x => x.iMsgInd == _StInd && x.msgType == MsgType.DSR_PP);
                                    if (DSRPollatn != null)
                                    {
                                        // Status 0 is the value the descriptions report as
                                        // ACCEPTED. Here the response is sought for the DSR poll,
                                        // not for the CAL_OP.
                                        dsrPPMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(iPowertransferMsgs.qIMsgs, DSRPollatn, MsgDecodedEnum.Command_Reserved, MsgDecodedEnum.DSRPoll_Status, 0, MsgType.CAL_Op_Rsp);

                                        if (dsrPPMsg == null)
                                        {
                                            iTestTR1.UpdateTestResult(TestResult.FAIL);
                                            iTestTR1.UpdateTestDesc($"TPT failed to respond with {CALOPRSPShortName}[Status = ACCEPTED] at {DSRPollatn.dStartTime.FormatValue(Measurement_Unit.second_s)}", -1);

                                        }
                                        else
                                        {
                                            iTestTR1.UpdateTestResult(TestResult.PASS);
                                            iTestTR1.UpdateTestDesc($"TPT responded with {CALOPRSPShortName}[Status = ACCEPTED] at {dsrPPMsg.dStartTime.FormatValue(Measurement_Unit.second_s)}", -1);

                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(iTestTR1, dsrPPMsg);
                                            // Records a Control_Update_Response_Timing measurement
                                            // with value 0 at the response start time.
                                            testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Control_Update_Response_Timing, dsrPPMsg.dStartTime, 0, Measurement_Unit.NoUnit, Measurement_Unit_Prefix.Factor_1E_0));
                                        }
                                    }

                                    // Collects every CAL_OP[CMT] that starts at or after the end
                                    // of the DSR poll. The null test on DSRPollatn inside the
                                    // predicate makes the list empty when no poll was found.
                                    List<QIMsg> iAllCalOPMsgs = iPowertransferMsgs.qIMsgs.FindAll(x => DSRPollatn != null && x.msgType == MsgType.CAL_OP && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Command_Reserved).DecodedVal == 1 && x.dStartTime >= DSRPollatn.dStopTime);
                                    if (iAllCalOPMsgs.Count > 0)
                                    {
                                        List<string> timings = new List<string>();
                                        for (int i = 0; i < iAllCalOPMsgs.Count; i++)
                                        {
                                            // Each later command must be answered directly with an
                                            // ACCEPTED (status 0) CAL_Op_Rsp. UpdateTestResult is
                                            // called once per packet, in list order. The start
                                            // times of packets without a response are gathered for
                                            // one summary line.
                                            var iQimsg = ObjComm.obj_MPPhelper.GetQImessageResponse(iPowertransferMsgs.qIMsgs, iAllCalOPMsgs[i], MsgDecodedEnum.Command_Reserved, MsgDecodedEnum.DSRPoll_Status, 0, MsgType.CAL_Op_Rsp);
                                            if (iQimsg == null)
                                            {
                                                iTestTR1.UpdateTestResult(TestResult.FAIL);
                                                timings.Add(iAllCalOPMsgs[i].dStartTime.FormatValue(Measurement_Unit.second_s));
                                            }
                                            else
                                            {
                                                iTestTR1.UpdateTestResult(TestResult.PASS);
                                                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Control_Update_Response_Timing, iQimsg.dStartTime, 0, Measurement_Unit.NoUnit, Measurement_Unit_Prefix.Factor_1E_0));
                                            }
                                        }

                                        // Failures take precedence in the description. The
                                        // all-responded text is written only when no timing was
                                        // gathered and the current result is PASS.
                                        if (timings.Any())
                                            iTestTR1.UpdateTestDesc($"TPT failed to respond with {CALOPRSPShortName}[Status = ACCEPTED] at {string.Join(", ", timings)}", -1);
                                        else if (iTestTR1.TestResult == TestResult.PASS)
                                        {
                                             iTestTR1.UpdateTestDesc($"TPT responded with {CALOPRSPShortName}[Status = ACCEPTED] for all {CALOPShortName}[CMT] data packets", -1);

                                        }
                                        // The final mapping spans from the ACCEPTED response to
                                        // the end of the last collected CAL_OP; it is skipped when
                                        // no ACCEPTED response to the DSR poll was found.
                                        if (dsrPPMsg != null)
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(iTestTR1, dsrPPMsg.GlobalPktIndex, dsrPPMsg.dStartTime, iAllCalOPMsgs.LastOrDefault().dStopTime);
                                    }
                                }
                            }
                        }
                    }
                }

                #endregion PRE - VALIDATION
            }
            catch (Exception Ex)
            {
                // Exceptions are logged, not rethrown; iTestTR1 keeps whatever verdict was set
                // before the exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(Ex));
            }
            finally
            {
                // Runs after every path, including the ping-phase early return, so iTestTR1 always
                // reaches the main result.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, iTestTRs);
            }

            return returnResult;
        }
        #endregion Override Methods
    }
}
