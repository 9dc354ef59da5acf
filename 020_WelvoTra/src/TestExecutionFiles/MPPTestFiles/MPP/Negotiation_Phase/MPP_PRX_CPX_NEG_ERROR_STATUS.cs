/*
 * Checks a captured message log for one sequence: the configuration packet must be answered with
 * NAK, the receiver must then read error status with a GET request, and afterwards it must either
 * end power transfer or stay silent for the negotiation timeout. ExecuteTestcase runs the capture
 * and stores one validation helper. ValidateTest passes the first helper to ValidateSubTest, which
 * runs verify_NAK_to_CFG, verify_error_status and verify_ept_or_tneg in that order. Each step
 * passes the message index it reached to the next through a ref argument, so each later search
 * starts after the packet the previous step matched. The field last_fsk_time is written by the
 * first two steps and read by the third to place its timing window.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using WelvoTra.MPP_Development;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    class MPP_PRX_CPX_NEG_ERROR_STATUS : TCExecutionAbstract
    {
        /// <summary>
        /// The three sub-results are aggregated in the finally block of ValidateSubTest, where
        /// itest2 is included only when a GET error-status request was found.
        /// </summary>
        QITestResult itest1 = new QITestResult("Verify TPT send NAK to CFG packet", 1);
        QITestResult itest2 = new QITestResult("Validate error status", 2);
        QITestResult itest3 = new QITestResult("Verify EPT/rst or tnegotiate elapses (500ms)", 3);
        /// <summary>
        /// Stop time, in seconds, of the last matched FSK response: first the NAK, then overwritten
        /// by the ASK to the error-status GET. If it stays 0, the tnegotiate check becomes
        /// INCOMPLETE.
        /// </summary>
        double last_fsk_time = 0;

        public MPP_PRX_CPX_NEG_ERROR_STATUS()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // The expected packet list for the ID/config phase is built with CFG_NAK and
            // registered with the phase sequence parameters when the object is created, before any
            // capture runs.
            List<PacketDataModel> model = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.CFG_NAK);
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.FreqNotDefined, Phase_Type.QIIdConfigPhase, model, true);
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            ObjComm.Start_Service(testCase.TestId);
            // The wait budget scales with the number of selected test cases: the per-test constant
            // times MPP_Helper.noOfTestCaseSel.
            int _st = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType primaryType = CoilType.First_Primary_Coil;

                ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Negotiation_Phase);

                ObjComm.waitforvalidMsgs(10, _st, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // A helper is only created for a selected test case; otherwise the list stays
                // empty and ValidateTest reports INCOMPLETE.
                QIvalidationhelper qIvalidationhelper = new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.COMPLIANCE_VERIF_DP_PX, primaryType);
                qIvalidationhelpers.Add(qIvalidationhelper);
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's own current result after ValidateSubTest has run on it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bRetVal;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetVal = false;
            QIMsg get_error_status = null;
            try
            {
                int idx_128 = 0;
                // idx_128 starts at 0 and is passed by ref to the 128kHz assertion check, so the
                // CFG search begins wherever that check leaves it.
                int stopIndex = QiPktData.tcParams.TestStopInd;
                AppFrameWork.AssersionMsg _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                AppFrameWork.AssersionMsg _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                bool ret = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref idx_128, "128kHz", true);
                // Returning here still runs the finally block, which then reports itest1 and
                // itest3 only.
                if (!ret) return bRetVal;

                // The search window ends at the stored test stop index unless a 360kHz assertion
                // exists, in which case it ends at that assertion's message index.
                if (_360kHzAssertion != null)
                    stopIndex = _360kHzAssertion.iMsgInd;

                // On NAK, idx_128 moves to the NAK message, so the error-status GET is searched
                // for only after it.
                bool verify_cfg = verify_NAK_to_CFG(QiPktData, ref idx_128, stopIndex);
                if (verify_cfg)
                {
                    verify_error_status(QiPktData, ref idx_128, stopIndex, out get_error_status);

                    verify_ept_or_tneg(QiPktData, idx_128, stopIndex);
                }
                else
                {
                    // Without a NAKed CFG the later steps are not run, and their results are
                    // marked INCOMPLETE instead.
                    itest2.UpdateTestResult(TestResult.INCOMPLETE);
                    itest3.UpdateTestResult(TestResult.INCOMPLETE);
                }

            }
            catch (Exception ex)
            {
                // The exception is only logged, and the finally block still aggregates whatever
                // the steps wrote before it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> " + "ValidateTest()" + ex.ToString());
            }
            finally
            {
                // get_error_status stays null unless the GET request was found, so itest2 is left
                // out of the aggregate when the CFG step failed or no GET request exists.
                if (get_error_status != null)
                    ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1, itest2, itest3 });
                else
                    ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1, itest3 });
            }
            return bRetVal;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }

        //----------test cases specific method-------------
        public bool verify_NAK_to_CFG(QIvalidationhelper QiPktData, ref int index_128, int stop_index)
        {
            bool Retval = false;
            // Finds the Configuration packet between index_128 and stop_index, then looks up the
            // message that answers it by type.
            var CFG_pkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Configuration, index_128, stop_index);
            if (CFG_pkt != null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, CFG_pkt);
                var MessageResp = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, CFG_pkt, MsgDecodedEnum.Type, MsgDecodedEnum.Type, -1);

                string err_info = "";
                // The is-check is false for null, so a missing response goes to the INC branch
                // below.
                if (MessageResp is QIMsg)
                {
                    if (MessageResp.msgType == MsgType.NAK)
                    {
                        Retval = true;
                        index_128 = MessageResp.iMsgInd;
                        last_fsk_time = MessageResp.dStopTime;
                        itest1.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        // A response other than NAK is counted as INCOMPLETE, not FAIL, and the
                        // method returns false.
                        err_info = "[INC]: ";
                        itest1.UpdateTestResult(TestResult.INCOMPLETE);
                    }
                    itest1.UpdateTestDesc($"{err_info}{MessageResp.msgType} FSK response at {MessageResp.dStartTime}s for CFG packet at {CFG_pkt.dStartTime}s");
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, MessageResp);
                }
                else
                {
                    itest1.UpdateTestDesc($"[INC]: No FSK response for CFG packet at {CFG_pkt.dStartTime}s");
                    itest1.UpdateTestResult(TestResult.INCOMPLETE);
                }
            }
            else
            {
                // A missing CFG is the only outcome of this method that marks itest1 as FAIL.
                itest1.UpdateTestDesc($"[FAIL]: CFG packet was not found");
                itest1.UpdateTestResult(TestResult.FAIL);
            }
            return Retval;
        }

        public bool verify_error_status(QIvalidationhelper QiPktData, ref int start_index, int stop_index, out QIMsg get_error_status)
        {
            bool Retval = false;
            QIMsgElement QIele = null;
            get_error_status = null;
            // Looks for a Get_Request whose data label decodes to 0x09 between start_index and
            // stop_index. The match goes back to the caller through the out parameter even when
            // later checks fail.
            get_error_status = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Get_Request, MsgDecodedEnum.DataLabel, 0x09, out QIele, start_index, stop_index);
            if (get_error_status != null)
            {
                // start_index becomes the GET index here and the ASK index below, so
                // verify_ept_or_tneg searches after whichever of the two was reached last.
                start_index = get_error_status.iMsgInd;
                int new_index = start_index;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, get_error_status);

                // Takes the first FSK message after the GET, up to and including stop_index. Only
                // an ASK counts as the answer, and any other FSK type fails the check.
                QIMsg response = QiPktData.qIMsgs.Find(x => x.iMsgInd > new_index && x.iMsgInd <= stop_index && x.msgCategory == MsgCategory.FSK);
                if (response != null && response.msgType == MsgType.ASK)
                {
                    start_index = response.iMsgInd;
                    // Overwrites the NAK time, so the tnegotiate window is measured from the end
                    // of this ASK.
                    last_fsk_time = response.dStopTime;
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, response);
                    double error_status_val = response.iMsgElements.GetMsgElement(MsgDecodedEnum.ErrorStatus).DecodedVal;
                    string err_info = "";
                    // Error status must decode to exactly 1 for PASS; a decoded 0 or 2, for
                    // example, gives FAIL.
                    if (error_status_val == 1)
                    {
                        Retval = true;
                        itest2.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.FAIL);
                        err_info = "[FAIL]: ";
                    }
                    itest2.UpdateTestDesc($"GET[Error Status]: {get_error_status.dStartTime}s");
                    itest2.UpdateTestDesc($"{err_info}Error status with value {error_status_val}, at {response.dStartTime}s");
                }
                else if (response != null)
                {
                    itest2.UpdateTestDesc($"GET[Error Status]:{get_error_status.dStartTime}s, \n[FAIL]: FSK response {response.msgType.ToString()}, {response.dStartTime}s");
                    itest2.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, response);
                }
                else
                {
                    itest2.UpdateTestDesc($"[FAIL]: FSK response to GET[Error Status] at {get_error_status.dStartTime}s, was not found");
                    itest2.UpdateTestResult(TestResult.FAIL);
                }
            }
            else
            {
                itest2.UpdateTestDesc($"[FAIL]: GET[Error Status] packet was not found");
                itest2.UpdateTestResult(TestResult.FAIL);
            }


            return Retval;
        }

        public void verify_ept_or_tneg(QIvalidationhelper QiPktData, int start_index, int stop_index)
        {
            QIMsgElement QIele = null;
            // An SRQ whose Length element decodes to 0 after start_index fails the check at once,
            // before EPT, CE/XCE or timing are examined.
            var srq_not_found = QiPktData.qIMsgs.Find(x => x.iMsgInd > start_index && x.iMsgInd <= stop_index && x.msgType == MsgType.Specific_Request && ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.Length).DecodedVal == 0x00);
            if (srq_not_found == null)
            {

                // Looks for an End_Power_Transfer with reject reason 0x0B. Finding it passes
                // itest3 and records its start time as the EPT measurement.
                QIMsg EPT_resp = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.End_Power_Transfer, MsgDecodedEnum.RejectReason, 0x0B, out QIele, start_index, stop_index);
                if (EPT_resp != null)
                {
                    itest3.UpdateTestDesc($"EPT/rst packet found at {EPT_resp.dStartTime}s");
                    itest3.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, EPT_resp);
                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Measurements_Starttime_EPT, EPT_resp.dStartTime));
                }
                else
                {
                    itest3.UpdateTestDesc($"EPT/rst packet was not found.");
                    // Any Control_Error or Extended_Control_Error in the window is treated as
                    // entry into power transfer and gives FAIL.
                    var ce_resp = QiPktData.qIMsgs.Find(x => x.iMsgInd > start_index && x.iMsgInd <= stop_index && x.msgType == MsgType.Control_Error);
                    var none = QiPktData.qIMsgs.Find(x => x.iMsgInd > start_index && x.iMsgInd <= stop_index && x.msgType == MsgType.Extended_Control_Error);
                    if (ce_resp == null && none == null)
                    {
                        itest3.UpdateTestDesc("PRx did not enter power transfer phase");
                        // If last_fsk_time is still 0, no window can be placed and the result
                        // becomes INCOMPLETE.
                        if (last_fsk_time > 0)
                        {
                            // Collects PRx packets starting within 0.501 s after last_fsk_time.
                            // With last_fsk_time = 2.300, the window is (2.300 s, 2.801 s], and
                            // any PRx packet inside it fails the check.
                            List<QIMsg> non_empty = QiPktData.qIMsgs.FindAll(x => x.dStartTime > last_fsk_time && x.dStartTime <= last_fsk_time + 0.501 && x.msgCategory == MsgCategory.PRx);
                            if (non_empty.Count == 0)
                            {
                                itest3.UpdateTestDesc("PRx packets were not found in tnegotiate");
                                itest3.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                itest3.UpdateTestDesc($"[FAIL]: PRx packets were found in tnegotiate, that is between {last_fsk_time}s and {last_fsk_time + 0.501}s");
                                itest3.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                            itest3.UpdateTestResult(TestResult.INCOMPLETE);
                    }
                    else
                    {
                        itest3.UpdateTestResult(TestResult.FAIL);
                        string info = "[FAIL]: PRx entered power transfer phase,";
                        // When both a CE and an XCE are present, only the CE is reported and
                        // mapped.
                        if (ce_resp != null)
                        {
                            itest3.UpdateTestDesc($"{info}, CE: {ce_resp.dStartTime}s");
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, ce_resp);
                        }
                        else
                        {
                            itest3.UpdateTestDesc($"{info}, XCE: {none.dStartTime}s");
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, none);
                        }
                    }
                }
            }
            else
            {
                itest3.UpdateTestDesc($"[FAIL]: SRQ/en packet found at {srq_not_found.dStartTime}s");
                itest3.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, srq_not_found);
            }
        }

    }
}
