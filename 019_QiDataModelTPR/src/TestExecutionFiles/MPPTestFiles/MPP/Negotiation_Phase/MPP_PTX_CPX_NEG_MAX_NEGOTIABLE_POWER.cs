/*
 * Runs a Qi MPP capture into the negotiation phase and checks that the PTx reports, and works
 * within, the maximum power declared in the ESDF self-declaration configuration. ExecuteTestcase
 * removes the primary coil, adds the secondary coil, waits for traffic and stores one
 * QIvalidationhelper in the shared qIvalidationhelpers list. ValidateTest has to run afterwards,
 * since it reads only the first entry of that list. ValidateSubTest chooses a checker from the
 * ESDF app mode. The 2.1 path nests three subtests so that each one runs only if the lookups
 * before it succeeded, while the 2.2 path runs two independent checks on one negotiation phase and
 * records both in every case.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using static AppFrameWork.ExtensionMethods;
using static AppFrameWork.StaticHelpers;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    /// <summary>
    /// Testcase Name : PTX_CPX_NEG_MAX_NEGOTIABLE_POWER
    /// Testcase Title : Potential Load Power Maximum QI 1.3.1 µpp 2.2.3 5.6  ECAP
    /// Created On : 27-Sep-2021
    /// Description: Checks that a PTx supports the Maximum Negotiable Power capability of +/- 5W (or 5%, whichever is larger) of the value provided in the The self-declaration form
    /// </summary>
    public class MPP_PTX_CPX_NEG_MAX_NEGOTIABLE_POWER : TCExecutionAbstract
    {
        /// <summary>
        /// Left empty, so no prerequisite testcase is required before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
            //Put Logic here to Check if any dependant testcase need to executed first
        }

        // Pre validation check will return true/false to indicate if testcase can proceed with execution aspects, if it return false in that case testcase is auto failed.
        // If not implemented / invoked then default is true  
        public override bool PreValidationCheck()
        {
            return true;
        }
                
        /// <summary>
        /// ExecuteTestcase() - Testcase execution will be implemented here
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            // This is never reassigned, so ExecuteTestcase returns false on every path; the
            // outcome is carried by the captured data, not by this value.
            bool executeTest = false;

            // The service starts before the selection check and stops at the end in both cases, so
            // a testcase that is not selected still opens and closes a session without capturing
            // anything.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // One coil value is used for setup, for insertion and for the stored helper, so
                // changing it here keeps all three in step.
                var secondaryCoil = CoilType.SecondCoil2;
                //Put Testcase specific steps here
                ObjComm.startTestCase_MPP(4, secondaryCoil, MPP_TestCase_Phase.Negotiation_Phase, true, true, null, (int)ComplianceSubtestEnum.NONE, 0, false, true, -1);

                //Method to remove Primary coil
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.PrimaryCoil, true, true, false);

                //Method to add secondary coil
                ObjComm.Pol_UserInteractions(TestAction.Add, secondaryCoil, true, true, false);

                // Waits for valid messages with the limits passed here, counting from the current
                // firmware message update count.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Stores a snapshot of the updated messages in the shared list that ValidateTest
                // reads; if no helper is added, validation reports NOT_EXECUTED.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, secondaryCoil));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return executeTest;
        }

        /// <summary>
        /// ValidateTest() - Testcase Validation
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            // This stays false; the real verdict is written into testCase.TestResultObject.
            bool validationStatus = false;

            //Put Testcase Validation Logic here

            //Method to Validate the acquired data
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is validated, and any later entries are ignored.
                ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);

                // Applies the object's current TestResult again once ValidateSubTest has added all
                // its subtests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // This branch runs when ExecuteTestcase added no helper, for example when the
                // testcase was not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return validationStatus;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool validationStatus = false;

            //Put Testcase Validation Logic here

            var appmode = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<QIAppMode>(ESDFElement.AppMode);
            // The MPP and ICR_MPP app modes use the 2.2 checks, and every other mode uses the 2.1
            // checks.
            if (appmode == QIAppMode.MPP || appmode == QIAppMode.ICR_MPP)
                validate_2_2_Mode(testobj, QIPktData);
            else
                validate_2_1_Mode(testobj, QIPktData);
            return validationStatus;
        }

        /// <summary>
        /// In 2.1 mode, follows one chain: negotiation phase, then the GET request for XCAP, the
        /// XDATA response, the ESDF comparison, the ELOAD_POWER request and finally the PTx
        /// response. A subtest is added only when its step is reached, so an early miss leaves the
        /// later subtests out of testobj entirely. Exceptions are logged and swallowed, and results
        /// already added remain.
        /// </summary>
        private void validate_2_1_Mode(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            try
            {
                QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx XCAP packet", 1);
                QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power level value  equal to Negotiable Load Power", 2);
                QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ACK response for SRQ/egpl packet", 3);
                // Finds the negotiation phase by the Extended Power Receiver Capabilities message
                // type; null is reported as no communication with the PTx.
                var phase_negotiation = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, AppFrameWork.Phase_Type.Negotiation_phase, 0, 0, AppFrameWork.MsgType.Extended_Power_Receiver_Capabilities, 0);
                if (phase_negotiation != null)
                {
                    // If no GET request for XCAP is found, the chain ends and itest1 is
                    // NOT_EXECUTED.
                    QIMsg expectedGetMessage = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(phase_negotiation.qIMsgs, AppFrameWork.MsgType.XGET_REQUEST, MsgDecodedEnum.XCAP, 4, -1);
                    if (expectedGetMessage != null)
                    {
                        QIMsg expectedResponseMessage = ObjComm.obj_MPPhelper.GetQImessageResponse(phase_negotiation.qIMsgs, expectedGetMessage, MsgDecodedEnum.MSGTYPE);
                        // The response must be XDATA; a response of any other type is handled the
                        // same as no response.
                        if (expectedResponseMessage != null && expectedResponseMessage.msgType == AppFrameWork.MsgType.XDATA)
                        {
                            QIMsgElement ne_negotiableLoadPower = expectedResponseMessage.iMsgElements.GetMsgElement(MsgDecodedEnum.Negotiable_Load_Power);
                            QIMsgElement ne_potentialLoadPower = expectedResponseMessage.iMsgElements.GetMsgElement(MsgDecodedEnum.Potential_Load_Power);
                            // The ESDF-declared maximum, which is compared as an exact integer
                            // with both XCAP fields.
                            var esdfvalue = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<int>(AppFrameWork.ESDFElement.MaximumPtxMultiPowerTransferPower);
                            if (ne_negotiableLoadPower != null && ne_potentialLoadPower != null)
                            {
                                // Both fields must match the ESDF value exactly. With ESDF 15,
                                // negotiable 15 and potential 15 the check passes; with potential
                                // 14 it fails even though the negotiable value matches. No
                                // tolerance band is applied.
                                if (esdfvalue == ne_negotiableLoadPower.DecodedVal && esdfvalue == ne_potentialLoadPower.DecodedVal)
                                {
                                    itest1.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, expectedResponseMessage, string.Format(
                                        "SDF reported maximum power value {0}W matching with Negotiable Load Power {1}W and Potential Power {2}W in PTX Xcap packet at {3} .", esdfvalue, ne_negotiableLoadPower.DecodedVal, ne_potentialLoadPower.DecodedVal, StaticHelpers.FormatTime(expectedResponseMessage.dStartTime)));
                                    testobj.AddTest(itest1);

                                    // The ELOAD_POWER request is looked up only after itest1
                                    // passes, with the same filter arguments that the 2.2 path
                                    // uses.
                                    QIMsg expectedMsg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(phase_negotiation.qIMsgs, MsgType.ELOAD_POWER, MsgDecodedEnum.POWER, 243, -1);
                                    if (expectedMsg != null)
                                    {
                                        QIMsgElement me_loadPower = expectedMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.EXTENDED_LOAD_POWER_LOW);
                                        if (me_loadPower != null)
                                        {
                                            // The requested low-order load power must equal the
                                            // negotiable value from XCAP. For example, a request
                                            // of 15 against a negotiable value of 15 passes, and
                                            // only then is the PTx response checked.
                                            if (me_loadPower.DecodedVal == ne_negotiableLoadPower.DecodedVal)
                                            {
                                                itest2.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, expectedMsg, string.Format("SRQ/egpl packet with power level {0}W was requested at {1}.", me_loadPower.DecodedVal, StaticHelpers.FormatTime(expectedMsg.dStartTime)));
                                                testobj.AddTest(itest2);

                                                QIMsg responseMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(phase_negotiation.qIMsgs, expectedMsg, MsgDecodedEnum.MSGTYPE);
                                                if (responseMsg != null)
                                                {
                                                    // PASS requires the PTx to answer the request with
                                                    // XERR_ABORT; any other response type gives FAIL.
                                                    itest3.UpdateTestResult(responseMsg.msgType == MsgType.XERR_ABORT ? TestResult.PASS : TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, responseMsg, string.Format("PTx sent {0} response for {1} packet at {2}.", responseMsg.msgType, expectedMsg.MsgDesc, StaticHelpers.FormatTime(responseMsg.dStartTime)));
                                                }
                                                else
                                                {
                                                    itest3.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                    itest3.UpdateTestDesc("PTx did not send response for SRQ/egpl packet. Verify setup and rerun.");
                                                }
                                                // itest3 is added both when a response is found and
                                                // when it is missing.
                                                testobj.AddTest(itest3);
                                            }
                                            else
                                            {
                                                itest2.UpdateTestResult(TestResult.FAIL);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, expectedMsg, string.Format("Requested load power ({0}W) was not equals to negotiable load power {1}in the XCAP packet", me_loadPower.DecodedVal, ne_negotiableLoadPower.DecodedVal));
                                                testobj.AddTest(itest2);
                                            }
                                        }
                                        else
                                        {
                                            itest2.UpdateTestResult(TestResult.NOT_EXECUTED);
                                            itest2.UpdateTestDesc("SRQ/egpl packet with load power low value was not found. Verify setup and rerun.");
                                            testobj.AddTest(itest2);
                                        }
                                    }
                                    else
                                    {
                                        itest2.UpdateTestResult(TestResult.NOT_EXECUTED);
                                        itest2.UpdateTestDesc("SRQ/egpl packet was not found in protocol sequence. Verify setup and rerun");
                                        testobj.AddTest(itest2);
                                    }
                                }
                                else
                                {
                                    itest1.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, expectedResponseMessage, string.Format(
                                        "SDF reported maximum power value {0}W was not matching with Negotiable Load Power {1}W  or Potential Power {2}W in PTx XCAP packet at {3}.", esdfvalue, ne_negotiableLoadPower.DecodedVal, ne_potentialLoadPower.DecodedVal, StaticHelpers.FormatTime(expectedResponseMessage.dStartTime)));
                                    testobj.AddTest(itest1);
                                }
                            }
                            else
                            {
                                // A missing field gives FAIL here, whereas the branches for a
                                // missing packet give NOT_EXECUTED.
                                itest1.UpdateTestResult(TestResult.FAIL);
                                if (ne_negotiableLoadPower == null)
                                    itest1.UpdateTestDesc("Negotiable Load Power value was not found. Verify setup and rerun.");
                                if (ne_potentialLoadPower == null)
                                    itest1.UpdateTestDesc("Potential Load Power value was not found. Verify setup and rerun.");
                                testobj.AddTest(itest1);
                            }
                        }
                        else
                        {
                            itest1.UpdateTestResult(TestResult.NOT_EXECUTED);
                            itest1.UpdateTestDesc("Expected response message for Get Request/XCAP was not found. Verify setup and Rerun.");
                            testobj.AddTest(itest1);
                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.NOT_EXECUTED);
                        itest1.UpdateTestDesc("GET request packet to get the PTx extended capabilities was not found. Verify setup and Rerun.");
                        testobj.AddTest(itest1);
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.NOT_EXECUTED);
                    itest1.UpdateTestDesc("Tester could not establish communication with PTx. Verify setup and Rerun.");
                    testobj.AddTest(itest1);
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, with the method name and message; subtests added
                // before the throw stay in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }

        /// <summary>
        /// In 2.2 mode, finds one negotiation phase and runs the SRQ/egpl response check and the
        /// ECAP power comparison against it. Both subtests are created first and added in the
        /// finally block, so they are recorded even if the phase lookup throws.
        /// </summary>
        public void validate_2_2_Mode(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            var iTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TPR Selected power level response", 3);
            var iTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx-DUT potential power value", 2);

            try
            {
                // Picks the negotiation phase that contains an ELOAD_POWER message matching this
                // filter; the result can be null, and both checks report that case as
                // NOT_EXECUTED.
                var phase = ObjComm.obj_MPPhelper.getPhaseWithExpectedMssg(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.ELOAD_POWER, MsgDecodedEnum.POWER, 243);
                Validate_Srq_Egpl_response(iTest1, phase);
                Validate_ECAP_Power_With_ESDF(iTest2, phase);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                testobj.AddTest(new List<QITestResult> { iTest1, iTest2 }, true);
            }
        }

        /// <summary>
        /// Looks up the tester-sent ECAP message, the ELOAD_POWER request and the PTx response
        /// first, then reports the first missing item through a single if/else chain. Only a found
        /// response decides PASS or FAIL, and PASS requires XERR_ABORT.
        /// </summary>
        private void Validate_Srq_Egpl_response(QITestResult itest1, QIPhaseControl qIPhase_Neg)
        {
            try
            {
                var ask = default(QIMsg);
                var expectedAsk = default(QIMsg);
                var response = default(QIMsg);
                if (qIPhase_Neg != null)
                {
                    // Only ECAP messages sent by the tester count; if none is found the result is
                    // NOT_EXECUTED, even when the request and its response exist.
                    ask = qIPhase_Neg.qIMsgs.Find(x => x.msgType == MsgType.Extended_Power_Receiver_Capabilities && x.IsTesterMsg);
                    expectedAsk = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase_Neg.qIMsgs, MsgType.ELOAD_POWER, MsgDecodedEnum.POWER, 243);
                    if (expectedAsk != null)
                        response = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_Neg.qIMsgs, expectedAsk, MsgDecodedEnum.MSGTYPE);
                }

                // The order of these checks decides which reason is reported. For example, if both
                // the ECAP message and the request are missing, the report names ECAP.
                if (qIPhase_Neg == null)
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.NOT_EXECUTED, "Negotiation phase not found. Verify setup and rerun.");
                else if (ask == null)
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest1, TestResult.NOT_EXECUTED, "ECAP packet not found. Verify setup and rerun.");
                else if (expectedAsk == null)
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.NOT_EXECUTED, "SRQ/egpl packet not found in negotiation phase. Verify setup and rerun.");
                else if (response == null)
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest1, TestResult.FAIL, "PTx did not send response for SRQ/egpl packet. Verify setup and rerun.", expectedAsk);
                else
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest1, response.msgType == MsgType.XERR_ABORT ? TestResult.PASS : TestResult.FAIL,
                        string.Format("PTx sent {0} response for {1} packet at {2}.", response.msgType, expectedAsk.MsgDesc, StaticHelpers.FormatTime(response.dStartTime)), response);
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }

        /// <summary>
        /// Compares the Potential Load Power field in the PTx's XDATA reply to the GET request for
        /// XCAP with the ESDF maximum, requiring an exact integer match. A reply of any other type
        /// is reported the same as no reply.
        /// </summary>
        private void Validate_ECAP_Power_With_ESDF(QITestResult itest1, QIPhaseControl qIPhase_Neg)
        {
            try
            {
                var expectedAsk = default(QIMsg);
                var response = default(QIMsg);
                if (qIPhase_Neg != null)
                {
                    expectedAsk = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase_Neg.qIMsgs, MsgType.XGET_REQUEST, MsgDecodedEnum.XCAP, 4, -1);
                    if (expectedAsk != null)
                        response = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_Neg.qIMsgs, expectedAsk, MsgDecodedEnum.MSGTYPE);
                }

                if (qIPhase_Neg == null)
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.NOT_EXECUTED, "Negotiation phase not found. Verify setup and rerun.");
                else if (expectedAsk == null)
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.NOT_EXECUTED, "GET[PTx ECAP] packet not found in negotiation phase. Verify setup and rerun.");
                else if (response == null || response.msgType != MsgType.XDATA)
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest1, TestResult.FAIL, "PTx did not send response for GET[PTx ECAP] packet. Verify setup and rerun.", expectedAsk);
                else
                {
                    // Only the potential field is checked here, whereas the 2.1 path also requires
                    // the negotiable field to match.
                    var ptxPotentialLoadPower = response.iMsgElements.GetMsgElement(MsgDecodedEnum.Potential_Load_Power);

                    int maxLoadPower = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<int>(ESDFElement.MaximumPtxMultiPowerTransferPower);
                    // Exact equality decides the result: potential 15 with ESDF 15 passes, and 14
                    // against 15 fails.
                    var isEqual = ptxPotentialLoadPower.DecodedVal == maxLoadPower;
                    var equalVal = isEqual ? "equal" : "not equal";

                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest1, isEqual ? TestResult.PASS : TestResult.FAIL,
                        String.Format("PTx-DUT potential load power: {0}W is {1} to the value provided on the self-declaration form: {2}W", ptxPotentialLoadPower.DecodedVal, equalVal, maxLoadPower), response);
                }
            }
            catch (Exception ex){ FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
        }
    }
}
