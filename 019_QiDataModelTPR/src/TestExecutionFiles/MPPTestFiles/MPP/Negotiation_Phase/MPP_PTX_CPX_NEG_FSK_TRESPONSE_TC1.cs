/*
 * Runs one MPP negotiation-phase case and grades the captured Qi message log in two stages.
 * ExecuteTestcase starts the service, issues RemoveCoil for the calibration coil and PlaceCoil for
 * the uncalibrated coil, waits for messages, and stores the capture as one QIvalidationhelper.
 * ValidateTest later hands the first stored helper to ValidateSubTest, so ExecuteTestcase must run
 * first. ValidateSubTest finds the negotiation phase and checks tResponse for the last
 * configuration GET, the freq sel and en specific requests with their ACKs, and then an EPT/rep
 * followed by a new selection phase. Each check is a QITestResult added to the case's result
 * object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    public class MPP_PTX_CPX_NEG_FSK_TRESPONSE_TC1 : TCExecutionAbstract
    {
        /// <summary>
        /// Does nothing; this case has no pre-execution work.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always returns true, so pre-validation never stops this case.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool ret = false;

            // Stop_Service at the end runs whether or not the case is selected, so every
            // Start_Service here has a matching stop.
            ObjComm.Start_Service(testCase.TestId);
            // An unselected case captures nothing and leaves qIvalidationhelpers empty, which
            // ValidateTest reports as NOT_RUN.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil value goes to startTestCase_MPP, the PlaceCoil action and the
                // stored helper, so all three agree.
                var testCoil = CoilType.UNCALI;

                ObjComm.startTestCase_MPP(7, testCoil, MPP_TestCase_Phase.Negoriation, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                // The calibration coil is removed before the test coil is placed.
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.CALIBRATION, true);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, testCoil, true);

                // Waits on the incoming messages, starting from the current iFWmsupdateCount and
                // an empty StatusMessage.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Snapshots the updated messages into a helper tagged MPPTest1 and the test coil;
                // ValidateTest reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPPTest1, testCoil));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }

        public override bool ValidateTest()
        {
            bool retvalue = false;

            // The list is empty when ExecuteTestcase captured nothing, for example when the case
            // was not selected.
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest adds child results to TestResultObject; the next line then
                // applies the result the object holds once those children are in place.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_RUN);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.");
            }
            return retvalue;
        }

        /// <summary>
        /// Builds five child results but adds only those that the log reaches to testobj;
        /// resultTest1 is added only when the negotiation phase is missing. Any exception is
        /// logged, and the method still returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool retvalue = false;
            try
            {

                QITestResult resultTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx enter negotiation phase", 1);
                QITestResult resultTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tResponse for data request packet in 128kHz sequence", 2);
                QITestResult resultTest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/freq sel and its response", 6);
                QITestResult resultTest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/en and its response", 6);
                QITestResult resultTest5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/rep", 7);

                // Every later check depends on this negotiation phase, so a null result goes
                // straight to the resultTest1 NOT_RUN branch.
                QIPhaseControl phase_360kHz_NEG = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase);
                if (phase_360kHz_NEG != null)
                {
                    // Takes the last qIConfiguration GET in the phase, and Verify_tResponse
                    // measures the response timing against it, writing into resultTest2.
                    QIMsg qIMsg_GetExtXIDMsg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(phase_360kHz_NEG.qIMsgs, MsgType.qIConfiguration_FF23, MsgDecodedEnum.qIConfiguration);
                    if (qIMsg_GetExtXIDMsg != null)
                        ObjComm.obj_MPPhelper.Verify_tResponse(phase_360kHz_NEG.qIMsgs, resultTest2, qIMsg_GetExtXIDMsg, MsgDecodedEnum.qIConfiguration, false, testCase.m_MeasurementObj);
                    else
                    {
                        resultTest2.UpdateTestResult(TestResult.NOT_RUN);
                        resultTest2.UpdateTestDesc("GET request PTx extended identification packet was not found. Verify setup and rerun.");
                    }
                    // resultTest2 is added whether it was measured or marked NOT_RUN.
                    testobj.AddTest(resultTest2);

                    // The last argument separates the two specific requests: 1 here for freq sel,
                    // 0 later for SRQ/en.
                    QIMsg qIMsg_SRQ_FreqSel = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(phase_360kHz_NEG.qIMsgs, MsgType.qISpecificRequest_0020, MsgDecodedEnum.qISpecificRequest, 1);
                    if (qIMsg_SRQ_FreqSel != null)
                    {
                        // Looks up the qIResponseCode that follows the request; only a response of
                        // type AB07 counts as the ACK.
                        QIMsg qIMsg_Response_SRQ_FreqSel = ObjComm.obj_MPPhelper.GetQImessageResponse(phase_360kHz_NEG.qIMsgs, qIMsg_SRQ_FreqSel, MsgDecodedEnum.qIResponseCode);
                        if (qIMsg_Response_SRQ_FreqSel != null)
                        {
                            if (qIMsg_Response_SRQ_FreqSel.msgType == MsgType.qIResponseCode_AB07)
                            {
                                resultTest3.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(resultTest3, qIMsg_Response_SRQ_FreqSel);
                                testobj.AddTest(resultTest3);

                                // SRQ/en is examined only after freq sel was ACKed; when freq sel
                                // fails, resultTest4 is never added.
                                QIMsg qIMsg_SRQ_EN = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(phase_360kHz_NEG.qIMsgs, MsgType.qISpecificRequest_0020, MsgDecodedEnum.qISpecificRequest, 0);
                                if (qIMsg_SRQ_EN != null)
                                {
                                    QIMsg qIMsg_Response_SRQ_EN = ObjComm.obj_MPPhelper.GetQImessageResponse(phase_360kHz_NEG.qIMsgs, qIMsg_SRQ_EN, MsgDecodedEnum.qIResponseCode);
                                    if (qIMsg_Response_SRQ_EN != null)
                                    {
                                        // Any response type other than AB07 gives NOT_RUN rather
                                        // than FAIL.
                                        if (qIMsg_Response_SRQ_EN.msgType == MsgType.qIResponseCode_AB07)
                                            resultTest4.UpdateTestResult(TestResult.PASS);
                                        else
                                        {
                                            resultTest4.UpdateTestResult(TestResult.NOT_RUN);
                                            resultTest4.UpdateTestDesc("SRQ/en response ACK was not found. Verify setup and rerun.");
                                        }
                                        // The response is mapped into resultTest4 for both the
                                        // PASS and the NOT_RUN outcome.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(resultTest4, qIMsg_Response_SRQ_EN);
                                    }
                                    else
                                    {
                                        resultTest4.UpdateTestResult(TestResult.NOT_RUN);
                                        resultTest4.UpdateTestDesc("SRQ/freqsel response was not found. Verify setup and rerun.");
                                    }
                                }
                                else
                                {
                                    resultTest4.UpdateTestResult(TestResult.NOT_RUN);
                                    resultTest4.UpdateTestDesc("SRQ/en packet was not found. Verify setup and rerun.");
                                }
                                testobj.AddTest(resultTest4);
                            }
                            else
                            {
                                resultTest3.UpdateTestResult(TestResult.NOT_RUN);
                                resultTest3.UpdateTestDesc("SRQ/freqsel response ACK not found. Verify setup and rerun.");
                                testobj.AddTest(resultTest3);
                            }
                        }
                        else
                        {
                            resultTest3.UpdateTestResult(TestResult.NOT_RUN);
                            resultTest3.UpdateTestDesc("SRQ/freqsel response was not found. Verify setup and rerun.");
                            testobj.AddTest(resultTest3);
                        }
                    }
                    else
                    {
                        resultTest3.UpdateTestResult(TestResult.NOT_RUN);
                        resultTest3.UpdateTestDesc("SRQ/freqsel packet was not found. Verify setup and rerun.");
                        testobj.AddTest(resultTest3);
                    }

                    //reverted to 128kHz power transfer phase
                    QIPhaseControl phase_128kHz_PT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, phase_360kHz_NEG.index, 0, MsgType.qIEndPowerTransfer_03);
                    if (phase_128kHz_PT != null)
                    {
                        // The trailing 12 selects which end power transfer message is taken as
                        // EPT/rep.
                        QIMsg Result_EPT_rep = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(phase_128kHz_PT.qIMsgs, MsgType.qIEndPowerTransfer_03, MsgDecodedEnum.qIEndPowerTransfer, 12);
                        if (Result_EPT_rep != null)
                        {
                            //qIMsg_EPT is observed in FOP[2]
                            QIPhaseControl qIMsgPhase_FOP2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Selection_Phase, phase_128kHz_PT.index, 0, MsgType.qIPowerReception_FF3F);
                            // PASS needs only a selection phase holding a power reception message,
                            // found from the power transfer phase's index. Its first message is
                            // the mapped evidence; First() throws on an empty list, which the
                            // catch logs, and then resultTest5 is not added.
                            if (qIMsgPhase_FOP2 != null)
                            {
                                resultTest5.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(resultTest5, qIMsgPhase_FOP2.qIMsgs.First(), "After EPT/rep PTx re-pinged to 360kHz");
                            }
                            else
                            {
                                resultTest5.UpdateTestResult(TestResult.NOT_RUN);
                                resultTest5.UpdateTestDesc("After EPT/rep PTx reping to 360kHz was not found. Verify setup and rerun.");
                            }
                        }
                        else
                        {
                            resultTest5.UpdateTestResult(TestResult.NOT_RUN);
                            resultTest5.UpdateTestDesc("EPT/rep packet was not found. Verify setup and rerun.");
                        }
                    }
                    else
                    {
                        resultTest5.UpdateTestResult(TestResult.NOT_RUN);
                        resultTest5.UpdateTestDesc("Power transfer phase at 128kHz operating frequency was not found. Verify setup and rerun");
                    }
                    // resultTest5 is added on every path that found the negotiation phase.
                    testobj.AddTest(resultTest5);
                }
                else
                {
                    resultTest1.UpdateTestResult(TestResult.NOT_RUN);
                    resultTest1.UpdateTestDesc("PTx failed to enter negotiation phase. Verify setup and rerun.");
                    testobj.AddTest(resultTest1);
                }
            }

            catch (Exception ex)
            {
                // Exceptions from the lookups are logged with the test id and swallowed; results
                // added before the throw stay in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return retvalue;
        }
    }
}
