/*
 * Runs a captured three-condition sequence against a PTx and grades two things. The first is
 * whether the PTx answers a PLAP_2 Get Request in each negotiation phase with a packet whose
 * g_coil_R element is 1. The second is whether the offset read after the PTx rejects a PLA_2
 * packet is larger in conditions B and C than in condition A. ExecuteTestcase stores the captured
 * messages in qIvalidationhelpers, ValidateTest hands the first capture to ValidateSubTest, and
 * ValidateSubTest runs TR1 and then TR2. Each routine splits the capture into one window per
 * condition with FilterValidationMsgs and grades each window on its own, and a finally block
 * attaches every result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    public class MPP_PTX_FOD_MPLA2_PARAM_CHECK : TCExecutionAbstract
    {
        /// <summary>
        /// Names the captured windows in order; the values 0, 1 and 2 must match each window's
        /// index in FilterValidationMsgs' result because TR1 casts its loop index to this enum, and
        /// the Description text is what appears in result messages.
        /// </summary>
        public enum MPLA2_conditions
        {
            [Description("Condition A")]
            Condition_A = 0,
            [Description("Condition B")]
            Condition_B = 1,
            [Description("Condition C")]
            Condition_C = 2
        }

        /// <summary>
        /// Written through the out parameter of WaitforvalidMsgs_MPLA_2_GL in ExecuteTestcase.
        /// </summary>
        bool isShutDownObserved = false;

        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            // Stays false on every path; what the run produced is carried by qIvalidationhelpers
            // rather than by this return value.
            bool bReturn = false;

            // Start_Service and Stop_Service bracket the run and both execute even when the test
            // is not selected, in which case nothing is captured and ValidateTest reports
            // INCOMPLETE.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType eCoilType = CoilType.CoilIndex8;
                // Starts the 25W MPP sequence on coil index 8; the same coil type is passed to the
                // wait and stored with the capture.
                ObjComm.startTestCase_MPP_25W(3, eCoilType);
                // Waits with the MPLA_2 message wait using the arguments as given and an empty
                // status message; whether a shutdown was seen lands in isShutDownObserved.
                ObjComm.WaitforvalidMsgs_MPLA_2_GL(2, eCoilType, out isShutDownObserved, 900, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Whatever messages arrived, complete or not, become one validation helper;
                // FilterValidationMsgs later decides whether the sequence is usable.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetUpdatedMsg_TPR25W_MPLA3(), ComplianceSubtestEnum.NONE, eCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return bReturn;
        }
        public override bool ValidateTest()
        {
            bool bReturn = false;

            // Only the first capture is validated.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the test object's current result after ValidateSubTest has attached
                // its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With nothing captured the test is INCOMPLETE rather than FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }

            return bReturn;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Ten results form four parents: the g_coil_R check with three condition children, two
            // offset comparisons without children, and the 0x88 packet check with its own three
            // condition children.
            QITestResult maintestres = new QITestResult(string.Format("{0} : Verify PTX sends g_coil_R,PLA2", testCase.TestDetailsfromSpecVersion._testID), 1);
            QITestResult testresult = new QITestResult(string.Format("{0} : Condition A", testCase.TestDetailsfromSpecVersion._testID), 1);
            QITestResult testresult_2 = new QITestResult(string.Format("{0} : Condition B", testCase.TestDetailsfromSpecVersion._testID), 1);
            QITestResult testresult_3 = new QITestResult(string.Format("{0} : Condition C", testCase.TestDetailsfromSpecVersion._testID), 1);
            QITestResult maintestres_2 = new QITestResult(string.Format("{0} : Verify P_offset_B > P_offset_A", testCase.TestDetailsfromSpecVersion._testID), 1);
            QITestResult maintestres_3 = new QITestResult(string.Format("{0} : Verify P_offset_C > P_offset_A", testCase.TestDetailsfromSpecVersion._testID), 1);
            QITestResult testres_4 = new QITestResult(string.Format("{0} : Verify PTx DUT sends Power Loss Accounting Parameters (0x88) data packet", testCase.TestDetailsfromSpecVersion._testID), 2);
            QITestResult testresult_5 = new QITestResult(string.Format("{0} : Condition A", testCase.TestDetailsfromSpecVersion._testID), 1);
            QITestResult testresult_6 = new QITestResult(string.Format("{0} : Condition B", testCase.TestDetailsfromSpecVersion._testID), 1);
            QITestResult testresult_7 = new QITestResult(string.Format("{0} : Condition C", testCase.TestDetailsfromSpecVersion._testID), 1);


            try
            {
                // TR1 grades both condition lists in one pass: the first list gets the g_coil_R
                // verdict and the second the packet verdict for the same window.
                TR1_Verify_g_CoilRx(new List<QITestResult> { testresult, testresult_2, testresult_3 }, QiPktData, new List<QITestResult> { testresult_5, testresult_6, testresult_7 });
                // Children are attached only after TR1 returns, so an exception inside TR1 leaves
                // them detached while finally still reports the parents.
                maintestres.AddTest(new List<QITestResult> { testresult, testresult_2, testresult_3 });
                testres_4.AddTest(new List<QITestResult> { testresult_5, testresult_6, testresult_7 });

                // TR2 calls FilterValidationMsgs again on the same capture instead of reusing
                // TR1's windows.
                TR2_VerifyPPR_Offset(maintestres_2, maintestres_3, QiPktData);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; any result not yet graded keeps the state
                // its constructor gave it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                // Runs whether or not an exception occurred and attaches the four parents in this
                // fixed order.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { maintestres, maintestres_2, maintestres_3, testres_4 });
            }

            return false;
        }

        #region Common Routines

        /// <summary>
        /// Returns the condition windows in order A, B, C, or an empty list unless the capture
        /// holds exactly three place and three remove actions, a GetStatus message and a STOPPED
        /// status.
        /// </summary>
        public List<QIvalidationhelper> FilterValidationMsgs(QIvalidationhelper QiPktData)
        {
            List<QIvalidationhelper> filteredPackets = new List<QIvalidationhelper>();

            int startIndex;
            int stoplIndex = -1;
            int totalmsgCount = QiPktData.allmgs.Count;

            List<AssersionMsg> msgCoilPlace = QiPktData.FWassersionMsgs.FindAll(x => x.testAction == TestAction.ACTION_PLACE_COIL);
            List<AssersionMsg> msgCoilRem = QiPktData.FWassersionMsgs.FindAll(x => x.testAction == TestAction.ACTION_REMOVE_COIL);
            // Find returns the first match, so the earliest GetStatus message starts window A and
            // the first STOPPED status ends window C.
            AssersionMsg execCount = QiPktData.FWassersionMsgs.Find(x=> (int)x.msgType == (int)MsgType.GetStatus);
            AssersionMsg testStop = QiPktData.FWassersionMsgs.Find(x => x.testStatus == TestStatus.STOPPED);

            // Exactly three of each coil action are required; a fourth placement or removal yields
            // no windows at all.
            if (msgCoilPlace.Count == 3 && msgCoilRem.Count == 3 && execCount != null && testStop != null)
            {
                // Window A runs from the GetStatus message up to but not including the second
                // removal; for example GetStatus at index 5 and the second removal at index 40
                // give GetRange(5, 35), indices 5 through 39.
                startIndex = QiPktData.allmgs.FindIndex(x => x.Equals(execCount));
                stoplIndex = QiPktData.allmgs.FindIndex(x => x.Equals(msgCoilRem[1]));
                filteredPackets.Add(new QIvalidationhelper(QiPktData.allmgs.GetRange(startIndex, stoplIndex - startIndex), ComplianceSubtestEnum.NONE, CoilType.MULTI));
                // Must follow each Add directly, because MergeRenegintoPTphase only looks at the
                // last helper in the list.
                MergeRenegintoPTphase(filteredPackets);

                // Window B starts at the second placement and stops just before the third removal.
                startIndex = QiPktData.allmgs.FindIndex(x => x.Equals(msgCoilPlace[1]));
                stoplIndex = QiPktData.allmgs.FindIndex(x => x.Equals(msgCoilRem[2]));
                filteredPackets.Add(new QIvalidationhelper(QiPktData.allmgs.GetRange(startIndex, stoplIndex - startIndex), ComplianceSubtestEnum.NONE, CoilType.MULTI));
                MergeRenegintoPTphase(filteredPackets);

                // Window C starts at the third placement and stops just before the STOPPED status
                // message.
                startIndex = QiPktData.allmgs.FindIndex(x => x.Equals(msgCoilPlace[2]));
                stoplIndex = QiPktData.allmgs.FindIndex(x => x.Equals(testStop));
                filteredPackets.Add(new QIvalidationhelper(QiPktData.allmgs.GetRange(startIndex, stoplIndex - startIndex), ComplianceSubtestEnum.NONE, CoilType.MULTI));
                MergeRenegintoPTphase(filteredPackets);
            }
            return filteredPackets;
        }

        /// <summary>
        /// When the newest window shows a renegotiation, the MPP helper merges that renegotiation
        /// phase with the power transfer phase of the same window.
        /// </summary>
        void MergeRenegintoPTphase(List<QIvalidationhelper> filteredPackets)
        {
            if (ObjComm.obj_MPPhelper.isRenegotiateObserved(filteredPackets.Last().QIPhaseControl))
                ObjComm.obj_MPPhelper.mergeRenegoPhaseWithPTphase(filteredPackets.Last().QIPhaseControl);
        }

        #endregion Common Routines

        #region Test Routines

        /// <summary>
        /// Pairs window i with entry i of both result lists and with condition i; any count other
        /// than three marks every entry of both lists INCOMPLETE with the same description.
        /// </summary>
        void TR1_Verify_g_CoilRx(List<QITestResult> testresult, QIvalidationhelper pktData, List<QITestResult> testresult2)
        {
            List<QIvalidationhelper> qiPackets = FilterValidationMsgs(pktData);
            if (qiPackets.Count == 3)
            {
                for (int iSeq = 0; iSeq < qiPackets.Count; iSeq++)
                    VerifyPLAP2(qiPackets[iSeq], testresult[iSeq], testresult2[iSeq], (MPLA2_conditions)iSeq);
            }
            else
            {
                ObjComm.obj_MPPhelper.UpdateSameTestResultsDescWithOutMapping(testresult, TestResult.INCOMPLETE, "Could not capture complete test sequence. Verify setup and rerun.");
                ObjComm.obj_MPPhelper.UpdateSameTestResultsDescWithOutMapping(testresult2, TestResult.INCOMPLETE, "Could not capture complete test sequence. Verify setup and rerun.");
            }
        }
        /// <summary>
        /// Finds the negotiation phase holding a PropSet_Def_NoSig message, then the last
        /// PropSet_Def request there whose GEN_PROP_OBJ_NUM is 13, then that request's response
        /// matched by QI_PROP_ID; each lookup runs only if the one before succeeded.
        /// </summary>
        void VerifyPLAP2(QIvalidationhelper currSeq, QITestResult testresult, QITestResult itest4, MPLA2_conditions enCond)
        {
            QIPhaseControl QIPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(currSeq.QIPhaseControl, Phase_Type.Negotiation_phase, ExpectedmsginPhase: MsgType.PropSet_Def_NoSig);

            QIMsg GetRequPLAP_2 = null;
            QIMsg PLAP_2 = null;
            if (QIPhase != null)
                GetRequPLAP_2 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(QIPhase.qIMsgs, MsgType.PropSet_Def, MsgDecodedEnum.GEN_PROP_OBJ_NUM, 13);
            if (GetRequPLAP_2 != null)
                PLAP_2 = ObjComm.obj_MPPhelper.GetQImessageResponse(QIPhase.qIMsgs, GetRequPLAP_2, MsgDecodedEnum.QI_PROP_ID);

            // The chain reports the first missing piece: a missing phase or request gives
            // INCOMPLETE, while a missing response gives FAIL.
            if (QIPhase == null)
            {
                testresult.UpdateTestResult(TestResult.INCOMPLETE);
                itest4.UpdateTestResult(TestResult.INCOMPLETE);

                testresult.UpdateTestDesc("TPR unable to find negotiation phase with PTx PLAP_2 response in " + enCond.GetEnumDescription(), -1);
                itest4.UpdateTestDesc("TPR unable to find negotiation phase with PTx PLAP_2 response in " + enCond.GetEnumDescription(), -1);
            }
            else if (GetRequPLAP_2 == null)
            {
                testresult.UpdateTestResult(TestResult.INCOMPLETE);
                // With no request to point at, the description is mapped to the first message of
                // the phase.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testresult, QIPhase.qIMsgs.First(), "TPR failed to initiate Get Request[PLAP_2] in " + enCond.GetEnumDescription());

                itest4.UpdateTestResult(TestResult.INCOMPLETE);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest4, QIPhase.qIMsgs.First(), "TPR failed to initiate Get Request[PLAP_2] in " + enCond.GetEnumDescription());
            }
            else if (PLAP_2 == null)
            {
                testresult.UpdateTestResult(TestResult.FAIL);
                // The description is mapped to the unanswered request.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testresult, GetRequPLAP_2, "PTx failed to respond PLAP_2 for Get Request[PLAP_2] in " + enCond.GetEnumDescription());

                itest4.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest4, GetRequPLAP_2, "PTx failed to respond PLAP_2 for Get Request[PLAP_2] in " + enCond.GetEnumDescription());
            }
            else
                VerifyGcoilRxValue(PLAP_2, testresult, itest4, enCond);
        }

        /// <summary>
        /// A value of -1 from GetRP_Offset_WithResp_Nak means no offset and skips that comparison,
        /// leaving the description the lookup already wrote.
        /// </summary>
        void TR2_VerifyPPR_Offset(QITestResult testresult_2, QITestResult testresult_3, QIvalidationhelper pktData)
        {
            List<QIvalidationhelper> qiPackets = FilterValidationMsgs(pktData);
            if (qiPackets.Count == 3)
            {
                double offset_A = 0, offset_B = 0, offset_C = 0;
                AssersionMsg msgCond_B = null;
                AssersionMsg msgCond_C = null;
                AssersionMsg msgCond_A = null;
                // Condition A's failure is first written into the B comparison; when A yields no
                // offset the lookup is repeated against the C comparison so both results carry the
                // reason.
                offset_A = GetRP_Offset_WithResp_Nak(qiPackets[0], testresult_2, MPLA2_conditions.Condition_A, out msgCond_A);
                if (offset_A == -1)
                    GetRP_Offset_WithResp_Nak(qiPackets[0], testresult_3, MPLA2_conditions.Condition_A, out msgCond_A);
                offset_B = GetRP_Offset_WithResp_Nak(qiPackets[1], testresult_2, MPLA2_conditions.Condition_B, out msgCond_B);
                offset_C = GetRP_Offset_WithResp_Nak(qiPackets[2], testresult_3, MPLA2_conditions.Condition_C, out msgCond_C);


                if (offset_A != -1 && offset_B != -1)
                {
                    // Strictly greater is required: B = 300 and A = 250 pass, while B = 250 and A
                    // = 250 fail.
                    if (offset_B > offset_A)
                        testresult_2.UpdateTestResult(TestResult.PASS);
                    else
                        testresult_2.UpdateTestResult(TestResult.FAIL);

                    // The description is mapped to the assertion message where B's value was read.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testresult_2, msgCond_B, string.Format("P_offset_B = {0}mW, P_offset_A = {1}mW, Limit[P_offset_B > P_offset_A]", offset_B, offset_A));
                }
                if (offset_A != -1 && offset_C != -1)
                {
                    if (offset_C > offset_A)
                        testresult_3.UpdateTestResult(TestResult.PASS);
                    else
                        testresult_3.UpdateTestResult(TestResult.FAIL);

                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testresult_3, msgCond_C, string.Format("P_offset_C = {0}mW,  P_offset_A = {1}mW, Limit[P_offset_C > P_offset_A]", offset_C, offset_A));
                }

            }
            else
            {
                // Without three windows both comparisons are INCOMPLETE and no description is
                // written.
                testresult_2.UpdateTestResult(TestResult.INCOMPLETE);
                testresult_3.UpdateTestResult(TestResult.INCOMPLETE);
            }
        }

        /// <summary>
        /// Returns the OPERATING_FREQUENCY parameter of the last PowerControlStart assertion before
        /// a DataRejected reply to a PropGet_Def sent after power transfer started, and outputs
        /// that assertion; otherwise it returns -1, outputs null and writes a status to testobj.
        /// </summary>
        double GetRP_Offset_WithResp_Nak(QIvalidationhelper currSeq, QITestResult testobj, MPLA2_conditions enCond, out AssersionMsg offset)
        {
            double dblReturn = -1;
            offset = null;

            // The window needs a power transfer phase with a Prop_Def_PLA2 message and a firmware
            // PowerTransferStart assertion, whose start time bounds the requests considered.
            QIPhaseControl QIPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(currSeq.QIPhaseControl, Phase_Type.Power_transfer_Phase, ExpectedmsginPhase: MsgType.Prop_Def_PLA2);
            AssersionMsg xceIdealState = currSeq.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.PowerTransferStart);

            List<QIMsg> propPLA_2TxMsgs = null;
            QIMsg respNak = null;
            AssertionMsgElement propMsgElem = null;
            AssersionMsg offsetMsg = null;

            if (QIPhase != null && xceIdealState != null)
            {
                // Only PropGet_Def messages strictly later than the PowerTransferStart assertion
                // count.
                propPLA_2TxMsgs = QIPhase.qIMsgs.FindAll(x => x.msgType == MsgType.PropGet_Def && x.dStartTime > xceIdealState.dStartTime);

                for (int iI = 0; iI < propPLA_2TxMsgs.Count; iI++)
                {
                    respNak = ObjComm.obj_MPPhelper.GetQImessageResponse(QIPhase.qIMsgs, propPLA_2TxMsgs[iI], MsgDecodedEnum.QI_PROP_ID);
                    // Responses of any other type are passed over; respNak keeps the last response
                    // examined, which the checks after the loop read.
                    if (respNak != null && respNak.msgType == MsgType.DataRejected)
                    {
                        // FindLast picks the PowerControlStart assertion closest before the
                        // rejection.
                        offsetMsg = currSeq.FWassersionMsgs.FindLast(x => (int)x.msgType == (int)MsgType.PowerControlStart && x.dStartTime < respNak.dStartTime);
                        if (offsetMsg != null)
                        {
                            propMsgElem = offsetMsg.assertionMsgElements.GetMsgElement(MsgDecodedEnum.OPERATING_FREQUENCY);
                            if (propMsgElem != null)
                            {
                                dblReturn = propMsgElem.ParamValue;
                                // Stops at the first rejection that yields a value, so later
                                // requests are ignored.
                                break;
                            }
                        }
                    }
                    
                }
            }

            // Checked after the search; when the loop ends without a value, the last request's
            // response decides between the NAK failure and the missing-offset case.
            if (QIPhase == null)
            {
                testobj.UpdateTestResult(TestResult.INCOMPLETE);
                testobj.UpdateTestDesc("TPR unable to enter power transfer phase in " + enCond.GetEnumDescription(), -1);
            }
            else if (xceIdealState == null)
            {
                testobj.UpdateTestResult(TestResult.INCOMPLETE);
                testobj.UpdateTestDesc("Power control was not stabilized in " + enCond.GetEnumDescription(), -1);
            }
            else if (propPLA_2TxMsgs.Count == 0)
            {
                testobj.UpdateTestResult(TestResult.INCOMPLETE);
                testobj.UpdateTestDesc("TPR unable to send PLA_2 packet in " + enCond.GetEnumDescription(), -1);
            }
            else if (respNak == null || respNak.msgType != MsgType.DataRejected)
            {
                // FAIL rather than INCOMPLETE, because the requests were sent but the last one was
                // not answered with DataRejected.
                testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc("PTx failed to respond with NAK for PLA_2 packet in " + enCond.GetEnumDescription(), -1);
            }
            else if (offsetMsg == null)
            {
                testobj.UpdateTestResult(TestResult.INCOMPLETE);
                testobj.UpdateTestDesc("Offset not found in " + enCond.GetEnumDescription() + ", Verify setup and rerun", -1);
            }
            else
            {
                // Only this branch outputs the assertion message, which the caller maps its
                // comparison description to.
                offset = offsetMsg;
                return dblReturn;
            }

            return dblReturn;
        }

        #endregion Test Routines

        #region Validation Routines

        /// <summary>
        /// itest4 passes whenever the response is PropSet_Def_NoSig, and itest1 passes only if that
        /// packet's g_coil_R also decodes to 1; any other response type fails both.
        /// </summary>
        void VerifyGcoilRxValue(QIMsg responseMsg, QITestResult itest1, QITestResult itest4, MPLA2_conditions enCond)
        {
            if (responseMsg.msgType == MsgType.PropSet_Def_NoSig)
            {
                itest4.UpdateTestResult(TestResult.PASS);
                // The g_coil_R element is read only for the expected packet type.
                QIMsgElement PLA_2g_coil_Rx = responseMsg?.iMsgElements.GetMsgElement(MsgDecodedEnum.g_coil_R);
                if (PLA_2g_coil_Rx.DecodedVal == 1)
                    itest1.UpdateTestResult(TestResult.PASS);
                else
                    itest1.UpdateTestResult(TestResult.FAIL);

                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, responseMsg, string.Format("PTx sends g_coil_R,PLA2 value set to {0} at {1} in {2},Expected value : 1", PLA_2g_coil_Rx.DecodedVal, StaticHelpers.FormatTime(responseMsg.dStartTime, Units.SECONDS), enCond.GetEnumDescription()));
            }
            else
            {
                itest4.UpdateTestResult(TestResult.FAIL);
                itest1.UpdateTestResult(TestResult.FAIL);
                // Names the packet actually received, in short form, so the report shows what came
                // back in place of PLAP_2.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, responseMsg, "PTx responded with " + responseMsg.msgType.GetPacketShortForm() + " packet at " + StaticHelpers.FormatTime(responseMsg.dStartTime, Units.SECONDS) + " in " + enCond.GetEnumDescription() + ", Expected : PLAP_2 packet");
            }

            // Written for both outcomes, so itest4 always gets a description mapped to the
            // response, with its time in seconds.
            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest4, responseMsg, "PTx DUT sends Power Loss Accounting Parameters (0x88) data packet at " + StaticHelpers.FormatTime(responseMsg.dStartTime, Units.SECONDS) + " in " + enCond.GetEnumDescription() + ", Expected : PLAP_2 packet");
        }

        #endregion Validation Routines

    }
}
