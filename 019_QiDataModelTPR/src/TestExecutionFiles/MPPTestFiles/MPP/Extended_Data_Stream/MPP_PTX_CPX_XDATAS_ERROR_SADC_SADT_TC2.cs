/*
 * Runs an authenticated MPP power-transfer capture and checks that the PTx sends a packet again
 * after an S-DSR carrying response code 2 in the window following Get_Certificate. ExecuteTestcase
 * passes a sub-test id, derived from the test case enum, to startTestCase_MPP and stores one
 * capture in qIvalidationhelpers. ValidateTest then hands the first capture to ValidateSubTest.
 * Validation walks the Select phase and EDS exchange, the power-transfer phase with load
 * stability, and Get_Certificate. It then compares the S_ADT before that S-DSR with the message
 * right after it, using isTwoPktByteListEqual. A missing Select phase, EDS message, EDS response
 * or power-transfer phase stops the walk with one NotTested or FAIL sub-result.
 */
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using AppFrameWork;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Extended_Data_Stream
{
    /// <summary>
    /// Relies on testCase, ObjComm and qIvalidationhelpers from TCExecutionAbstract, filled by
    /// ExecuteTestcase and read by ValidateTest.
    /// </summary>
    public class MPP_PTX_CPX_XDATAS_ERROR_SADC_SADT_TC2 : TCExecutionAbstract
    {
        /// <summary>
        /// Nothing is checked before execution, and PreValidationCheck returns true
        /// unconditionally.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // With authentication disabled the test is failed at once and no capture is stored.
            bool useAuthentication = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.UseQiAuthentication, null);
            if (useAuthentication)
            {
                // The service is opened and closed even when the test is not selected.
                ObjComm.Start_Service(testCase.TestId, null, false);
                // The sub-test id is taken from the test case enum before the selection check and
                // is passed as the last argument to startTestCase_MPP.
                var id = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // The coil type is fixed to WPC11_BPP and is reused for the load ramp and the
                    // stored capture.
                    CoilType selected_coiltype = AppFrameWork.CoilType.WPC11_BPP;
                    ObjComm.startTestCase_MPP(2, 
                        selected_coiltype, 
                        MPP_TestCase_Phase.Power_Transfer_Phase,
                        true,
                        true,
                        null,
                        id);
                    // Load is switched on with the generic CPX coil type, then ramped; the
                    // Load_Ramp_End message searched for during validation follows from this step.
                    ObjComm.Pol_UserInteractions(TestAction.LoadOn, CoilType.CPX_Generic, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.LoadRampUp, selected_coiltype, true, true);
                    // Waits for valid messages from the current firmware update count, then stores
                    // the updated messages as one helper read at index 0.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SubTest_NotAPPlicable, selected_coiltype));
                }
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("This test case required Authentication support.Please update Authentication and rerun");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            // retVal is never changed, so false is returned; results are carried in
            // TestResultObject.
            return retVal;
        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            // Without a stored capture the whole test is NotTested; otherwise only the first
            // helper is validated.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify the setup and rerun.");
            }
            return retVal;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool retVal = false;
            try
            {
                // Only the sub-results reached by the branches below are added to testobj; the
                // second constructor argument is passed through unchanged.
                QITestResult phase_verification = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify negotiation phase", 1);
                QITestResult eds_reception = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EDS packet with response", 4);
                QITestResult ptx_transferphase_verification = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase", 2);
                QITestResult Get_certificate_verification = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Get_Certificate ", 6);
                QITestResult s_adt_challenge_verification = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx Re-sending SADT or SADC packet", 4);
                QITestResult stability_verification = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify control stability", 4);

                // Get_Certificate is validated from these filtered authentication messages, while
                // the retry check uses qIMsgs.
                var msgs = ObjComm.obj_MPPhelper.filterAuthMssgs(QIPktData.FWassersionMsgs, ObjComm.m_StrmSrv.AuthMsgList);
                // The Select phase holding CED2 supplies the EDS request and response, and its
                // index starts the power-transfer phase search.
                QIPhaseControl selComphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Select, 0, 0, MsgType.CED2, 0);
                if (selComphase != null)
                {
                    var edsqimessage = ObjComm.obj_MPPhelper.GetExpectedQIMessage(selComphase.qIMsgs, MsgType.CED2, MsgDecodedEnum.ExtendedID, -1);
                    if(edsqimessage != null)
                    {
                        // eds_reception keeps Verify_EDS's outcome only when a response exists;
                        // otherwise it is overwritten with FAIL.
                        ObjComm.obj_MPPhelper.Verify_EDS(eds_reception, edsqimessage,2);
                        var eds_response = ObjComm.obj_MPPhelper.getEDSQImedsageResponse(selComphase.qIMsgs, edsqimessage);
                        if(eds_response != null)
                        {
                            testobj.AddTest(eds_reception, true);
                            QIPhaseControl MPP_PT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.MPP_Power_transfer_phase, selComphase.index, 0, MsgType.Charge_Status, 0);
                            if (MPP_PT_Phase != null)
                            {
                                // Load_Ramp_End must come after the first message of the
                                // power-transfer phase; an empty phase makes First() throw into
                                // the catch.
                                var loadrampEnd = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > MPP_PT_Phase.qIMsgs.First().iMsgInd && x.msgType == MsgType.Load_Ramp_End);
                                if(loadrampEnd != null)
                                {
                                    var NDP = QIPktData.FWassersionMsgs.Find(x => (x.msgType == MsgType.XCEValidationings) && (x.iMsgInd > loadrampEnd.iMsgInd));
                                    if (NDP != null)
                                    {
                                        // The XCE packet before the first XCEValidationings
                                        // assertion after the ramp end gives the start time for
                                        // the rectified-value measurement.
                                        var XCE = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(MPP_PT_Phase.qIMsgs, NDP);
                                        if (XCE != null)
                                        {
                                            double stdevRectVL = 0;
                                            double stdevRectVL_start_time = 0;
                                            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(XCE.dStartTime, out double Iout, out double avgIout, out stdevRectVL, out stdevRectVL_start_time, out double stdevRectVL_end_time, "");
                                            ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out double Min_value, out double max_value);
                                            // Stability passes when stdevRectVL exceeds Min_value
                                            // and is otherwise NotTested; the mapped window ends
                                            // at start plus stdevRectVL_end_time.
                                            stability_verification.UpdateTestResult(stdevRectVL > Min_value ? TestResult.PASS : TestResult.NotTested);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(stability_verification, XCE.GlobalPktIndex, stdevRectVL_start_time,
                                                stdevRectVL_start_time + stdevRectVL_end_time, (stability_verification.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " + AppFrameWork.StaticHelpers.FormatTime(stdevRectVL_start_time, Units.Time_uS));
                                        }
                                        else
                                        {
                                            stability_verification.UpdateTestDesc("XCE packet was not found before Power stabilises");
                                            stability_verification.UpdateTestResult(TestResult.NotTested);
                                        }
                                    }
                                    else
                                    {
                                        // A missing XCEValidationings assertion or Load_Ramp_End
                                        // is FAIL, unlike a missing XCE packet.
                                        stability_verification.UpdateTestResult(TestResult.FAIL);
                                        stability_verification.UpdateTestDesc("Stable operating point was not found after applying target load.");

                                    }
                                }
                                else
                                {
                                    stability_verification.UpdateTestResult(TestResult.FAIL);
                                    stability_verification.UpdateTestDesc("Target load was not applied.");
                                }
                                // Stability is added whatever its outcome, and the Get_Certificate
                                // check runs regardless.
                                testobj.AddTest(stability_verification, true);

                                // Get_Certificate's sub-result is always added here; when it
                                // returns null the walk ends with no retry sub-result.
                                var get_certificate = ObjComm.obj_MPPhelper.validateGet_Certificate(msgs, Get_certificate_verification, 0, false);
                                testobj.AddTest(Get_certificate_verification, true);
                                if (get_certificate != null)
                                {
                                    // The retry window is every captured message indexed after the
                                    // last Get_Certificate message; a Get_Certificate with no
                                    // QiMsgs makes Last() throw into the catch.
                                    var ptx_qi_msg = QIPktData.qIMsgs.FindAll(x=> x.iMsgInd > get_certificate.QiMsgs.Last().iMsgInd);
                                    if(ptx_qi_msg.Count > 0)
                                    {
                                        // The S-DSR returned for DSR_Response_Code 2 in that
                                        // window is the reference point for the retry check.
                                        var unexpectedError_SDSR = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(ptx_qi_msg, MsgType.Simultaneous_Data_Stream_Response, MsgDecodedEnum.DSR_Response_Code, 2); 
                                        if(unexpectedError_SDSR != null)
                                        {
                                            //find next S_ADC or S_ADT
                                            var S_ADT = ptx_qi_msg.FindLast(x=> x.iMsgInd < unexpectedError_SDSR.iMsgInd && ObjComm.obj_MPPhelper.isS_ADT(x.msgType));
                                            // S_ADT is the last S_ADT-type message before the
                                            // S-DSR, and NextSADT is the first message after it in
                                            // the window, of any type.
                                            var NextSADT = ptx_qi_msg.Find(x=> x.iMsgInd > unexpectedError_SDSR.iMsgInd);
                                            // A repeat must match S_ADT's message type and bytes:
                                            // with S_ADT bytes [0x10, 0x20], a next packet of the
                                            // same type with [0x10, 0x20] passes and one with
                                            // [0x10, 0x21] fails.
                                            if(S_ADT != null && NextSADT != null && NextSADT.msgType == S_ADT.msgType)
                                            {
                                                if(isTwoPktByteListEqual(S_ADT.PktByteList, NextSADT.PktByteList))
                                                {
                                                    s_adt_challenge_verification.UpdateTestResult(TestResult.PASS);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(s_adt_challenge_verification, NextSADT, 
                                                        $"PTx retried after {unexpectedError_SDSR.msgType}.");
                                                }
                                                else
                                                {
                                                    s_adt_challenge_verification.UpdateTestResult(TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(s_adt_challenge_verification, NextSADT, $"{S_ADT.msgType} Payload content was not matching with {NextSADT.msgType} at {AppFrameWork.StaticHelpers.FormatTime(NextSADT.dStartTime, Units.Time_uS)}.");
                                                }
                                            }
                                            else if(NextSADT != null && NextSADT.msgType == MsgType.Simultaneous_Auxilory_Data_Control)
                                            {
                                                // When no same-type repeat follows, an S-ADC as the
                                                // next message also passes; this branch is also
                                                // reached when no S_ADT preceded the S-DSR.
                                                s_adt_challenge_verification.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(s_adt_challenge_verification, NextSADT,
                                                    $"PTx retried with SADC after SDSR:ERR_BUSY.");

                                            }
                                            else
                                            {
                                                // Anything else, meaning no following message or one
                                                // of another type, fails and is mapped to the S-DSR
                                                // itself.
                                                s_adt_challenge_verification.UpdateTestResult(TestResult.FAIL);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(s_adt_challenge_verification, unexpectedError_SDSR, $"PTx failed to handle SDSR:ERR_BUSY by resending the SADT or SADC packet.");

                                            }
                                            testobj.AddTest(s_adt_challenge_verification, true);
                                        }
                                        else
                                        {
                                            // Without that S-DSR the retry check is NotTested.
                                            s_adt_challenge_verification.UpdateTestResult(TestResult.NotTested);
                                            s_adt_challenge_verification.UpdateTestDesc("SDSR packet with type unexpected was not found. Verify setup and rerun.");
                                            testobj.AddTest(s_adt_challenge_verification, true);

                                        }
                                    }
                                    else
                                    {
                                        s_adt_challenge_verification.UpdateTestResult(TestResult.NotTested);
                                        s_adt_challenge_verification.UpdateTestDesc("Insufficient SDSR and SADT packet was found. Verify setup and rerun.");
                                        testobj.AddTest(s_adt_challenge_verification, true);
                                    }
                                }

                            }
                            else
                            {
                                // Without the MPP power-transfer phase no stability, certificate
                                // or retry sub-result is added.
                                ptx_transferphase_verification.UpdateTestResult(TestResult.NotTested);
                                ptx_transferphase_verification.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun");
                                testobj.AddTest(ptx_transferphase_verification, true);
                            }
                        }
                        else
                        {
                            // A missing EDS response replaces Verify_EDS's outcome with FAIL.
                            eds_reception.UpdateTestResult(TestResult.FAIL);
                            eds_reception.UpdateTestDesc("PTx failed to response for Extended data stream packet");
                            testobj.AddTest(eds_reception, true);
                        }
                    }
                    else
                    {
                        // No EDS request in the Select phase leaves eds_reception NotTested and
                        // ends the walk.
                        eds_reception.UpdateTestResult(TestResult.NotTested);
                        eds_reception.UpdateTestDesc("PRx failed to send Extended data stream packet with QI Auth enabled");
                        testobj.AddTest(eds_reception, true);
                    }
                }
                else
                {
                    // Without the Select phase holding CED2, only this sub-result is added.
                    phase_verification.UpdateTestResult(TestResult.NotTested);
                    phase_verification.UpdateTestDesc("Negotiation phase was not found at 360kHz operating frequency. Verify setup and rerun.");
                    testobj.AddTest(phase_verification, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as First() or Last() on an empty list, is logged with the
                // test id and ends validation, keeping the sub-results already added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, testCase.TestId + " --> ValidateTest()" + ex);
            }


            // false is returned on every path, including after an exception.
            return retVal;
        }
        /// <summary>
        /// Compares two packet byte lists element by element.
        /// </summary>
        private bool isTwoPktByteListEqual(List<byte> b1, List<byte> b2)
        {
            // Lengths are compared only when b1 is non-empty, so an empty b1 skips the loop and
            // returns true for any b2. Otherwise equal lengths and equal bytes in order give true,
            // and [1, 2, 3] against [1, 2, 4] returns false at index 2.
            if(b1.Count > 0 )
            if (b1.Count != b2.Count)
                    return false;
            for(int i = 0; i < b1.Count; i++)
            {
                if (b1[i] != b2[i])
                    return false;
            }
            return true;
        }
        
    }
}
