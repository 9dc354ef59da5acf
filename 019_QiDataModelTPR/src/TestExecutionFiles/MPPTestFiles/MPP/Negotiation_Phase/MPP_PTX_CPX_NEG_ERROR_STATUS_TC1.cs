/*
 * Runs one charging session with a Magnus coil, captures the message log, and then grades the
 * capture by walking its phases in a fixed order. ExecuteTestcase starts the service, configures
 * the run, switches on power and the receiver, waits for messages and stores one validation helper
 * built from the captured messages. ValidateTest then hands the first stored helper to
 * ValidateSubTest. ValidateSubTest looks up the identification, negotiation, fault-detection and
 * termination phases in turn, each search nested inside the success of the one before, and appends
 * a sub-result for each check it reaches. A null lookup ends the chain with an Error sub-result
 * naming what was not found.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    /// <summary>
    /// Captured data lives in the inherited qIvalidationhelpers list, so ExecuteTestcase must run
    /// before ValidateTest for there to be anything to grade.
    /// </summary>
    public class MPP_PTX_CPX_NEG_ERROR_STATUS_TC1 : TCExecutionAbstract
    {
        /// <summary>
        /// Needs no preparation, so the run goes straight to ExecuteTestcase.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Accepts every capture; ValidateTest does its own emptiness check instead.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            // The flag returned here is never set; the outcome of the run is carried by the
            // validation helper it stores and by testCase.TestResultObject.
            bool status = false;
            // The service is started before the selection check and stopped afterwards on both
            // paths, so an unselected case still opens and closes it.
            ObjComm.Start_Service(testCase.TestId);

            // An unselected case performs no run and adds nothing to qIvalidationhelpers.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.TPR_Coil_Magnus;
                // Uses the source-descriptor phase with charging, passing null where the
                // illegal-packet case passes its byte list, plus the sub-test ID taken from the
                // test case enum.
                ObjComm.startTestCase_MPP((int)MppTestPhase.SourceDescriptor, coilType, MPP_TestCase_Phase.DoCharging, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                // turn DC source ON
                ObjComm.Pol_UserInteractions(TestAction.TurnOnPower);
                // Turn ON PRU
                ObjComm.Pol_UserInteractions(TestAction.TurnOnRxrOrClearException, coilType);

                // Runs only after power and receiver are switched on, so the wait covers the
                // session those two steps start; the messages gathered by Getupdatedmsgs below are
                // what gets graded.
                ObjComm.waitforvalidMsgs((int)QiPowerState.CE, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Only one helper is stored, under DefaultSubtest, and ValidateTest reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DefaultSubtest, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }

        /// <summary>
        /// Grades only the first stored capture; with none stored, the whole case is marked Error
        /// and ValidateSubTest is not called.
        /// </summary>
        public override bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the aggregate result after ValidateSubTest has appended its
                // sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return status;
        }

        /// <summary>
        /// Each check appends a QITestResult to testobj instead of returning a verdict. Any
        /// exception is logged and swallowed, so sub-results already appended stay in place and the
        /// remaining checks are skipped.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool status = false;
            try
            {
                // testSignalStrength is appended only when the identification phase or its
                // signal-strength packet is missing; on the normal path, reporting starts at the
                // CFG response check.
                QITestResult testSignalStrength = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify identification phase", 2);
                QITestResult testPRUres = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify response after CFG packet", 3);
                QITestResult testError_Status = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify GET[Error Status] response", 4);
                QITestResult testPrTxConfirmsPRURemoval = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify SRQ/en packet", 5);
                QITestResult testTerminateEPT = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Tterminate", 6);

                //negotiation phase is a sub phase of identification phase, this support is provided by  QIPacketCategoey
                QIPhaseControl objIdentPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Signal_Strength);
                // The identification phase is searched from index 0 using Signal_Strength as the
                // key message; every later check depends on this lookup succeeding.
                if (objIdentPhase != null)
                {
                    //3.2.14.3.15 Optional SS
                    QIMsg objSS = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(objIdentPhase, MsgType.Signal_Strength);
                    // With no signal-strength packet in the identification phase, validation ends
                    // here with an Error on the identification check.
                    if (objSS != null)
                    {
                        // The negotiation phase is also searched from index 0, keyed on
                        // Set_StatusRequest.
                        QIPhaseControl objNegoPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.Set_StatusRequest);
                        if (objNegoPhase != null)
                        {
                            //verify PRU response to cfg packet
                            QIMsg objCFGpkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(objNegoPhase, MsgType.Configuration);
                            if (objCFGpkt != null)
                            {
                                // The reply is paired with the configuration packet through the
                                // ResponseMessage element.
                                QIMsg objResponseCFGpkt = ObjComm.obj_MPPhelper.GetQImessageResponse(objNegoPhase.qIMsgs, objCFGpkt, MsgDecodedEnum.ResponseMessage);
                                if (objResponseCFGpkt != null)
                                {
                                    // ACK, MPP and ACK_SROL all pass and any other reply type
                                    // fails; the description written next names the reply type and
                                    // its start time either way.
                                    testPRUres.UpdateTestResult((objResponseCFGpkt.msgType == MsgType.ACK || objResponseCFGpkt.msgType == MsgType.MPP || objResponseCFGpkt.msgType == MsgType.ACK_SROL) ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testPRUres, objResponseCFGpkt, $"{objResponseCFGpkt.msgType} response for configuration packet at {StaticHelpers.FormatTime(objResponseCFGpkt.dStartTime)}, Expected response: {MsgType.ACK} or MPP or ACK.");
                                    testobj.AddTest(testPRUres);

                                    //3.4.8.3.14. GetStatus 5.3.2.3.5
                                    if (objResponseCFGpkt.msgType == MsgType.ACK)
                                    {
                                        // Only a plain ACK leads on to the fault-detection checks,
                                        // so an MPP or ACK_SROL reply passes the CFG check but
                                        // nothing further is appended. This search passes the
                                        // negotiation phase's index where the earlier searches
                                        // pass 0.
                                        QIPhaseControl objFailDetPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.FaultDetection, objNegoPhase.index, 0, MsgType.GetStatus);
                                        if (objFailDetPhase != null)
                                        {
                                            //1.1 get the Get Status Request packet
                                            QIMsg objStatusReq = ObjComm.obj_MPPhelper.GetExpectedQIMessage(objFailDetPhase.qIMsgs, MsgType.GetStatus, MsgDecodedEnum.DataConstraint2, 9);
                                            // The GetStatus request is the one whose
                                            // DataConstraint2 element matches 9.
                                            if (objStatusReq != null)
                                            {
                                                //At this point PRU can send any valid response for a get status request 
                                                //that fits in a specified period and TX should get the data.
                                                //1.1.1 get the MPP+ACK for Tx to Res Get Status Req
                                                QIMsg objResStaRe = ObjComm.obj_MPPhelper.GetQImessageResponse(objFailDetPhase.qIMsgs, objStatusReq, MsgDecodedEnum.StatusMessage);
                                                // A reply of any other type is handled the same as
                                                // no reply: Error, not FAIL.
                                                if (objResStaRe != null && objResStaRe.msgType == MsgType.StatusResponse)
                                                {
                                                    var iStaResVal = objResStaRe.iMsgElements.GetMsgElement(MsgDecodedEnum.StatusMessage).DecodedVal;

                                                    // Passes only when the decoded status value equals
                                                    // 1; a reply carrying 0 or 2, for example, is
                                                    // recorded as FAIL with the reply's start time.
                                                    if ((int)iStaResVal == 1)
                                                    {
                                                        testError_Status.UpdateTestResult(TestResult.PASS);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testError_Status, objResStaRe, $"{objResStaRe.msgType} response for Get[Error Status] at {StaticHelpers.FormatTime(objResStaRe.dStartTime)}.");

                                                    }
                                                    else
                                                    {
                                                        testError_Status.UpdateTestResult(TestResult.FAIL);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testError_Status, objResStaRe, $"{objResStaRe.msgType} response for Get[Error Status] value not set to 1 at {StaticHelpers.FormatTime(objResStaRe.dStartTime)}.");

                                                    }

                                                }

                                                else
                                                {
                                                    testError_Status.UpdateTestDesc($"Expected response {MsgType.StatusResponse} for Get[Error Status] was not found. Verify setup and rerun.");
                                                    testError_Status.UpdateTestResult(TestResult.Error);
                                                }
                                            }
                                            else
                                            {
                                                testError_Status.UpdateTestDesc("Get[Error Status] packet was not found. Verify setup and rerun.");
                                                testError_Status.UpdateTestResult(TestResult.Error);

                                            }
                                            // Appended on every path once the fault-detection
                                            // phase is found, whether the status check passed,
                                            // failed or could not be evaluated.
                                            testobj.AddTest(testError_Status);

                                            // Picks the first SRQ_en in the fault-detection phase
                                            // whose SRQRequest element decodes to 0. The type test
                                            // is evaluated first, so the element lookup is made
                                            // only on SRQ_en messages.
                                            QIMsg objSRQen = objFailDetPhase.qIMsgs.Find(x => x.msgType == MsgType.SRQ_en && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQRequest).DecodedVal == 0);
                                            if (objSRQen != null)
                                            {
                                                var objtemp = ObjComm.obj_MPPhelper.GetQImessageResponse(objFailDetPhase.qIMsgs, objSRQen, MsgDecodedEnum.ResponseMessage);
                                                if (objtemp != null)
                                                {
                                                    // Only an ACK to SRQ/en passes, and this result
                                                    // later decides which message is used as the
                                                    // reference for termination timing.
                                                    testPrTxConfirmsPRURemoval.UpdateTestResult(objtemp.msgType == MsgType.ACK ? TestResult.PASS : TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testPrTxConfirmsPRURemoval, objtemp, $"{objtemp.msgType} response for SRQ/en packet was found at {StaticHelpers.FormatTime(objtemp.dStartTime)}, expected response: {MsgType.ACK}.");

                                                    //issue#171- //3.8.9.14.4 Detach
                                                    QIPhaseControl objTerminatePhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Termination, objFailDetPhase.index, 0, MsgType.ReadCoil);
                                                    // The termination phase is searched from the
                                                    // fault-detection phase's index, keyed on ReadCoil.
                                                    if (objTerminatePhase != null)
                                                    {

                                                        QIMsg objCoil = objTerminatePhase.qIMsgs.Find(x => x.msgType == MsgType.ReadCoil);
                                                        // Coil channel data is logged over the ReadCoil
                                                        // message's start-to-stop window before the timing
                                                        // is measured.
                                                        ObjComm.obj_MPPhelper.LogCoilChnlData(objCoil.dStartTime, objCoil.dStopTime);
                                                        // On PASS, the SRQ/en reply is the reference passed
                                                        // to GetT_terminate. Otherwise an EPT/rst with
                                                        // reason EndPowerTransferReceived from the
                                                        // fault-detection phase is used, and if there is
                                                        // none the timing check becomes Error.
                                                        if (testPrTxConfirmsPRURemoval.TestResult == TestResult.PASS)
                                                        {
                                                            //GetT_terminate on time stamp of current test.
                                                            ObjComm.obj_MPPhelper.GetT_terminate(testTerminateEPT, objCoil, objtemp, testCase.m_MeasurementObj, true);
                                                            testobj.AddTest(testPrTxConfirmsPRURemoval);
                                                        }
                                                        else
                                                        {
                                                            testobj.AddTest(testPrTxConfirmsPRURemoval);
                                                            //need to check for EPT/rst, in case variant spec is not properly mapped
                                                            QIMsg objProposLast = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(objFailDetPhase.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.EPTrstReason, (float)EPTReason.EndPowerTransferReceived);
                                                            if (objProposLast != null)
                                                            {
                                                                //GetT_terminate on time stamp of current test.
                                                                ObjComm.obj_MPPhelper.GetT_terminate(testTerminateEPT, objCoil, objProposLast, testCase.m_MeasurementObj, true);
                                                            }
                                                            else
                                                            {
                                                                testTerminateEPT.UpdateTestDesc("EPT/rst packet was not found in power transfer phase. Verify setup and rerun.");
                                                                testTerminateEPT.UpdateTestResult(TestResult.Error);
                                                            }
                                                        }
                                                        // The timing sub-result is appended once, whichever
                                                        // reference message was used.
                                                        testobj.AddTest(testTerminateEPT);


                                                    }
                                                    else
                                                    {
                                                        testTerminateEPT.UpdateTestDesc("Detach phase was not found. Verify setup and rerun.");
                                                        testTerminateEPT.UpdateTestResult(TestResult.Error);
                                                        testobj.AddTest(testTerminateEPT);
                                                    }
                                                }
                                                else
                                                {
                                                    testPrTxConfirmsPRURemoval.UpdateTestDesc("Response for SRQ/en packet was not found. Verify setup and rerun.");
                                                    testPrTxConfirmsPRURemoval.UpdateTestResult(TestResult.Error);
                                                    testobj.AddTest(testPrTxConfirmsPRURemoval);
                                                }

                                            }
                                            else
                                            {
                                                testPrTxConfirmsPRURemoval.UpdateTestDesc("SRQ/en packet was not found. Verify setup and rerun.");
                                                testPrTxConfirmsPRURemoval.UpdateTestResult(TestResult.Error);
                                                testobj.AddTest(testPrTxConfirmsPRURemoval);

                                            }
                                        }
                                        else
                                        {
                                            testError_Status.UpdateTestDesc("Negotiation phase was not found. Verify setup and rerun.");
                                            testError_Status.UpdateTestResult(TestResult.Error);
                                            testobj.AddTest(testError_Status);

                                        }
                                    }
                                }
                                else
                                {
                                    testPRUres.UpdateTestDesc("Response for configuration packet was not found. Verify setup and rerun.");
                                    testPRUres.UpdateTestResult(TestResult.Error);
                                    testobj.AddTest(testPRUres);
                                }
                            }
                            else
                            {
                                testPRUres.UpdateTestDesc("Configuration packet was not found. Verify setup and rerun.");
                                testPRUres.UpdateTestResult(TestResult.Error);
                                testobj.AddTest(testPRUres);
                            }
                        }
                        else
                        {
                            testPRUres.UpdateTestDesc("Identification phase was not found. Verify setup and rerun.");
                            testPRUres.UpdateTestResult(TestResult.Error);
                            testobj.AddTest(testPRUres);
                        }
                    }
                    else
                    {
                        testSignalStrength.UpdateTestDesc("Signal strength packet was not found in identification phase. Verify setup and rerun.");
                        testSignalStrength.UpdateTestResult(TestResult.Error);
                        testobj.AddTest(testSignalStrength);
                    }
                }
                else
                {
                    testSignalStrength.UpdateTestDesc("Identification phase was not found. Verify setup and rerun.");
                    testSignalStrength.UpdateTestResult(TestResult.Error);
                    testobj.AddTest(testSignalStrength);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only written to the diagnostics log, tagged with the test ID;
                // ValidateTest still writes back whatever result the object holds.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostics, (testCase.TestId + " --> ValidateSubtest()" + ex?.ToString()));
            }
            return status;
        }
    }
}
