/*
 * Runs the same charging capture as the first error-status case and grades it through the same
 * identification, negotiation, fault-detection and Get[Error Status] checks. After those checks it
 * looks in the fault-detection phase for an EPT/rst with reason EndPowerTransferReceived instead
 * of an SRQ/en exchange. Only when that packet exists does it look up the termination phase and
 * measure termination timing from it. ExecuteTestcase stores one validation helper, ValidateTest
 * passes the first one to ValidateSubTest, and ValidateSubTest appends each sub-result to the
 * case's result object.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    /// <summary>
    /// Captured data is kept in the inherited qIvalidationhelpers list, so ExecuteTestcase has to
    /// run before ValidateTest.
    /// </summary>
    public class MPP_PTX_CPX_NEG_ERROR_STATUS_TC2 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Accepts every capture; ValidateTest itself checks whether anything was captured.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool status = false;
            // Start_Service and Stop_Service bracket both the selected and the unselected path.
            ObjComm.Start_Service(testCase.TestId);

            // An unselected case adds no helper, which leads ValidateTest to report Error if the
            // list is empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.TPR_Coil_Magnus;
                // Configured identically to the first error-status case: source-descriptor phase,
                // charging, no illegal bytes, and the sub-test ID from the enum.
                ObjComm.startTestCase_MPP((int)MppTestPhase.SourceDescriptor, coilType, MPP_TestCase_Phase.DoCharging, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                // turn DC source ON
                ObjComm.Pol_UserInteractions(TestAction.TurnOnPower);
                // Turn ON PRU
                ObjComm.Pol_UserInteractions(TestAction.TurnOnRxrOrClearException, coilType);

                // Waits only after both power-on steps, so the capture covers the session they
                // start.
                ObjComm.waitforvalidMsgs((int)QiPowerState.CE, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DefaultSubtest, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }

        /// <summary>
        /// Grades index 0 only; an empty list marks the whole case Error without calling
        /// ValidateSubTest.
        /// </summary>
        public override bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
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
        /// Results are appended to testobj as each check completes. An exception is logged and
        /// swallowed, which leaves earlier sub-results in place and skips the remaining checks.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool status = false;

            try
            {
                QITestResult testSignalStrength = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify identification phase", 2);
                QITestResult testPRUres = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify response after CFG packet", 3);
                QITestResult testError_Status = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify  GET[Error Status] response", 4);
                QITestResult testPrTxConfirmsPRURemoval = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify  EPT/rst", 4);
                QITestResult testTerminateEPT = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Tterminate", 6);

                //negotiation phase is a sub phase of identification phase, this support is provided by  QIPacketCategoey
                QIPhaseControl objIdentPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Signal_Strength);
                // The identification lookup starts at index 0 and is keyed on Signal_Strength; if
                // it fails, testSignalStrength is the only sub-result appended.
                if (objIdentPhase != null)
                {
                    //3.2.14.3.15 Optional SS
                    QIMsg objSS = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(objIdentPhase, MsgType.Signal_Strength);
                    if (objSS != null)
                    {
                        // The negotiation phase is found from index 0 by its Set_StatusRequest
                        // message, and the configuration packet inside it is checked next.
                        QIPhaseControl objNegoPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.Set_StatusRequest);
                        if (objNegoPhase != null)
                        {
                            //verify PRU response to cfg packet
                            QIMsg objCFGpkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(objNegoPhase, MsgType.Configuration);
                            if (objCFGpkt != null)
                            {
                                QIMsg objResponseCFGpkt = ObjComm.obj_MPPhelper.GetQImessageResponse(objNegoPhase.qIMsgs, objCFGpkt, MsgDecodedEnum.ResponseMessage);
                                if (objResponseCFGpkt != null)
                                {
                                    // ACK, MPP and ACK_SROL count as PASS; any other reply type is
                                    // FAIL.
                                    testPRUres.UpdateTestResult((objResponseCFGpkt.msgType == MsgType.ACK || objResponseCFGpkt.msgType == MsgType.MPP || objResponseCFGpkt.msgType == MsgType.ACK_SROL) ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testPRUres, objResponseCFGpkt, $"{objResponseCFGpkt.msgType} Response for configuration packet at {StaticHelpers.FormatTime(objResponseCFGpkt.dStartTime)}, Expected response: {MsgType.ACK} or MPP or ACK.");
                                    testobj.AddTest(testPRUres);

                                    //3.4.8.3.14. GetStatus 5.3.2.3.5
                                    if (objResponseCFGpkt.msgType == MsgType.ACK)
                                    {
                                        // Only a plain ACK reaches this lookup, which passes the
                                        // negotiation phase's index where the earlier lookups pass
                                        // 0.
                                        QIPhaseControl objFailDetPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.FaultDetection, objNegoPhase.index, 0, MsgType.GetStatus);
                                        if (objFailDetPhase != null)
                                        {
                                            //1.1 get the Get Status Request packet
                                            QIMsg objStatusReq = ObjComm.obj_MPPhelper.GetExpectedQIMessage(objFailDetPhase.qIMsgs, MsgType.GetStatus, MsgDecodedEnum.DataConstraint2, 9);
                                            // The request is the GetStatus whose DataConstraint2
                                            // element matches 9.
                                            if (objStatusReq != null)
                                            {
                                                //At this point PRU can send any valid response for a get status request 
                                                //that fits in a specified period and TX should get the data.
                                                //1.1.1 get the MPP+ACK for Tx to Res Get Status Req
                                                QIMsg objResStaRe = ObjComm.obj_MPPhelper.GetQImessageResponse(objFailDetPhase.qIMsgs, objStatusReq, MsgDecodedEnum.StatusMessage);
                                                // A missing reply and a reply that is not
                                                // StatusResponse both give Error.
                                                if (objResStaRe != null && objResStaRe.msgType == MsgType.StatusResponse)
                                                {
                                                    var iStaResVal = objResStaRe.iMsgElements.GetMsgElement(MsgDecodedEnum.StatusMessage).DecodedVal;

                                                    // A decoded status of 1 passes and anything else
                                                    // fails; both outcomes record the same description
                                                    // text, so only the result tells them apart.
                                                    if ((int)iStaResVal == 1)
                                                    {
                                                        testError_Status.UpdateTestResult(TestResult.PASS);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testError_Status, objResStaRe, $"{objResStaRe.msgType} response for Get[Error Status] at {StaticHelpers.FormatTime(objResStaRe.dStartTime)}.");

                                                    }
                                                    else
                                                    {
                                                        testError_Status.UpdateTestResult(TestResult.FAIL);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testError_Status, objResStaRe, $"{objResStaRe.msgType} response for Get[Error Status] at {StaticHelpers.FormatTime(objResStaRe.dStartTime)}.");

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
                                            // Appended whether the status check passed, failed or
                                            // errored.
                                            testobj.AddTest(testError_Status);

                                            // An EPT/rst with reason EndPowerTransferReceived
                                            // anywhere in the fault-detection phase is a PASS;
                                            // absence gives Error, never FAIL.
                                            QIMsg objEPT = ObjComm.obj_MPPhelper.GetExpectedQIMessage(objFailDetPhase.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.EPTrstReason, (float)EPTReason.EndPowerTransferReceived);
                                            testPrTxConfirmsPRURemoval.UpdateTestResult(objEPT != null ? TestResult.PASS : TestResult.Error);
                                            // When no EPT/rst exists, the phase's final message
                                            // stands in as the mapped message so the Error entry
                                            // still has a message to map to; on PASS the
                                            // description is left empty.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testPrTxConfirmsPRURemoval, objEPT ?? objFailDetPhase.qIMsgs.Last(), testPrTxConfirmsPRURemoval.TestResult == TestResult.PASS ? "" : "EPT/rst was not found");

                                            testobj.AddTest(testPrTxConfirmsPRURemoval);
                                            // Termination timing is measured only when EPT/rst was
                                            // found; otherwise testTerminateEPT is never appended.
                                            if (objEPT != null)
                                            {
                                                //issue#171- //3.4.8.3.14. Detach
                                                QIPhaseControl objTerminatePhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Termination, objFailDetPhase.index, 0, MsgType.ReadCoil);
                                                // The termination phase is searched from the
                                                // fault-detection phase's index, keyed on ReadCoil.
                                                if (objTerminatePhase != null)
                                                {

                                                    QIMsg objCoil = objTerminatePhase.qIMsgs.Find(x => x.msgType == MsgType.ReadCoil);
                                                    // Logs coil channel data over the ReadCoil message's
                                                    // start-to-stop window, then measures timing from
                                                    // the EPT/rst to that ReadCoil message.
                                                    ObjComm.obj_MPPhelper.LogCoilChnlData(objCoil.dStartTime, objCoil.dStopTime);
                                                    //GetT_terminate on time stamp of current test.
                                                    ObjComm.obj_MPPhelper.GetT_terminate(testTerminateEPT, objCoil, objEPT, testCase.m_MeasurementObj, true);


                                                }
                                                else
                                                {
                                                    testTerminateEPT.UpdateTestDesc("Detach was not found. Verify setup and rerun.");
                                                    testTerminateEPT.UpdateTestResult(TestResult.Error);
                                                }
                                                // Appended whether the timing was measured or the
                                                // termination phase was missing.
                                                testobj.AddTest(testTerminateEPT);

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
                // Exceptions go only to the diagnostics log with the test ID; ValidateTest then
                // writes back whatever result remains.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Diagnostics, (testCase.TestId + " --> ValidateSubtest()" + ex?.ToString()));
            }
            return status;
        }
    }
}
