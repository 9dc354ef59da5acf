/*
 * Runs an authenticated MPP power-transfer capture and checks how the PTx behaves in the
 * certificate and challenge exchange around a CRC value. ExecuteTestcase checks the
 * UseQiAuthentication setting, drives the tester through power transfer with a load ramp, and
 * stores one capture in qIvalidationhelpers. ValidateTest must run after it and hands the first
 * stored capture to ValidateSubTest. That method walks the capture in order: Select phase and EDS
 * exchange, MPP power-transfer phase and load stability, Get_Certificate and Certificate, then the
 * S-ADT, S-ADC and S-DSR packets after the certificate, adding one sub-result per stage reached. A
 * missing Select phase, EDS message, EDS response or power-transfer phase stops the walk with a
 * single NotTested or FAIL sub-result.
 */
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using AppFrameWork;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Extended_Data_Stream
{
    /// <summary>
    /// The per-test state this class relies on comes from TCExecutionAbstract: testCase, ObjComm
    /// and the qIvalidationhelpers list, which ExecuteTestcase fills and ValidateTest reads.
    /// </summary>
    public class MPP_PTX_CPX_XDATAS_CRC16_CHECK : TCExecutionAbstract
    {
        /// <summary>
        /// Nothing is checked before execution, and PreValidationCheck returns true
        /// unconditionally, so validation is never blocked by this class.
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
            // Authentication must be enabled in the project configuration; without it no capture
            // is made and qIvalidationhelpers stays empty.
            bool useAuthentication = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.UseQiAuthentication, null);
            if (useAuthentication)
            {
                // The service is started before the selection check and stopped after it on both
                // paths, so an unselected test still opens and closes the service without
                // capturing anything.
                ObjComm.Start_Service(testCase.TestId, null, false);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // The PRx coil type is fixed to WPC11_BPP; it is used to start the MPP test
                    // case, to ramp the load and to tag the stored capture.
                    CoilType selected_coiltype = AppFrameWork.CoilType.WPC11_BPP;
                    ObjComm.startTestCase_MPP(3, 
                        selected_coiltype, 
                        MPP_TestCase_Phase.Power_Transfer_Phase,
                        true,
                        true);
                    // Load is switched on with the generic CPX coil type and then ramped with the
                    // selected coil type; ValidateSubTest later looks for a Load_Ramp_End message
                    // inside the power-transfer phase.
                    ObjComm.Pol_UserInteractions(TestAction.LoadOn, CoilType.CPX_Generic, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.LoadRampUp, selected_coiltype, true, true);

                    // Waits for valid messages starting from the current firmware message update
                    // count, passing an empty status message, and then takes the updated messages
                    // as the capture to validate.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    // Exactly one helper is added per selected run, tagged SubTest_NotAPPlicable,
                    // and ValidateTest reads it at index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.SubTest_NotAPPlicable, selected_coiltype));
                }
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            else
            {
                // The whole test is failed at once when authentication is off, before any service
                // is started.
                testCase.TestResultObject.UpdateTestDesc("This test case required Authentication support.Please update Authentication and rerun");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            // retVal is never changed, so false is returned on every path; the outcome lives in
            // TestResultObject.
            return retVal;
        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            // With no stored capture the whole test becomes NotTested; otherwise only the first
            // helper is validated and ValidateSubTest's return value is not used.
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
                // Each QITestResult is a named sub-result whose second constructor argument is
                // passed through unchanged; only the ones reached by the branches below are added
                // to testobj, and some are never added on a given run.
                QITestResult phase_verification = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify negotiation phase", 1);
                QITestResult eds_reception = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EDS packet with response", 4);
                QITestResult ptx_transferphase_verification = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase", 2);
                QITestResult Get_certificate_verification = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Get_Certificate ", 6);
                QITestResult certificate_verification = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Certificate ", 6);
                QITestResult challenge_verification = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate CHALLENGE ", 6);
                QITestResult s_adt_challenge_verification = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate S-ADC[request=3] ", 6);
                QITestResult crc_validation = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTX CRC value matches with PRX CRC value in GetCertificate", 6);
                QITestResult s_dsr_validation = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate S-DSR with ERR_CRC code ", 6);
                QITestResult stability_verification = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify control stability", 4);

                // Authentication messages are filtered out of the firmware assertion messages
                // using the stream's AuthMsgList; both certificate validations read this filtered
                // list rather than qIMsgs.
                var msgs = ObjComm.obj_MPPhelper.filterAuthMssgs(QIPktData.FWassersionMsgs, ObjComm.m_StrmSrv.AuthMsgList);
                // The Select phase holding a CED2 message anchors the walk: its qIMsgs supply the
                // EDS request and response, and its index is where the power-transfer phase search
                // starts.
                QIPhaseControl selComphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Select, 0, 0, MsgType.CED2, 0);
                if (selComphase != null)
                {
                    // The CED2 message carrying an ExtendedID element is taken as the EDS request.
                    var edsqimessage = ObjComm.obj_MPPhelper.GetExpectedQIMessage(selComphase.qIMsgs, MsgType.CED2, MsgDecodedEnum.ExtendedID, -1);
                    if(edsqimessage != null)
                    {
                        // Verify_EDS writes eds_reception's outcome, which is kept when a response
                        // follows; without a response it is overwritten with FAIL below.
                        ObjComm.obj_MPPhelper.Verify_EDS(eds_reception, edsqimessage,2);
                        var eds_response = ObjComm.obj_MPPhelper.getEDSQImedsageResponse(selComphase.qIMsgs, edsqimessage);
                        if(eds_response != null)
                        {
                            testobj.AddTest(eds_reception, true);
                            QIPhaseControl MPP_PT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.MPP_Power_transfer_phase, selComphase.index, 0, MsgType.Charge_Status, 0);
                            if(MPP_PT_Phase != null)
                            {
                                // Load_Ramp_End is searched among firmware assertion messages
                                // indexed after the first message of the power-transfer phase; an
                                // empty phase makes First() throw, which the catch logs, ending
                                // validation.
                                var loadrampEnd = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > MPP_PT_Phase.qIMsgs.First().iMsgInd && x.msgType == MsgType.Load_Ramp_End);
                                if(loadrampEnd != null)
                                {
                                    // The first XCEValidationings assertion after the ramp end
                                    // marks where power is judged, and the XCE packet found in the
                                    // phase before it supplies the start time for measuring
                                    // rectified values.
                                    var NDP = QIPktData.FWassersionMsgs.Find(x => (x.msgType == MsgType.XCEValidationings) && (x.iMsgInd > loadrampEnd.iMsgInd));
                                    if (NDP != null)
                                    {
                                        var XCE = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(MPP_PT_Phase.qIMsgs, NDP);
                                        if (XCE != null)
                                        {
                                            double stdevRectVL = 0;
                                            double stdevRectVL_start_time = 0;
                                            // Only the rectified-voltage standard deviation and
                                            // its start and end times are used later; Iout and
                                            // avgIout are discarded.
                                            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(XCE.dStartTime, out double Iout, out double avgIout, out stdevRectVL, out stdevRectVL_start_time, out double stdevRectVL_end_time, "");
                                            ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out double Min_value, out double max_value);
                                            // Stability passes when stdevRectVL exceeds Min_value
                                            // and is otherwise NotTested, not FAIL. The mapped
                                            // window runs from the start time to start plus
                                            // stdevRectVL_end_time, so a start of 1000 and an end
                                            // value of 500 map 1000 to 1500.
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
                                        // counts as FAIL, while a missing XCE packet above is only
                                        // NotTested.
                                        stability_verification.UpdateTestResult(TestResult.FAIL);
                                        stability_verification.UpdateTestDesc("Stable operating point was not found after applying target load.");

                                    }
                                }
                                else
                                {
                                    stability_verification.UpdateTestResult(TestResult.FAIL);
                                    stability_verification.UpdateTestDesc("Target load was not applied.");
                                }
                                // Stability is added whatever its outcome, and the certificate
                                // checks below run regardless of it.
                                testobj.AddTest(stability_verification, true);

                                // Both certificate sub-results are added at this point. Only a
                                // non-null certificate lets the walk continue; a null
                                // get_certificate does not stop it and only affects
                                // crc_validation.
                                var get_certificate = ObjComm.obj_MPPhelper.validateGet_Certificate(msgs, Get_certificate_verification, 0, false);
                                testobj.AddTest(Get_certificate_verification, true);
                                var certificate = ObjComm.obj_MPPhelper.validate_Certificate(msgs, certificate_verification, -1, true, 0);

                                testobj.AddTest(certificate_verification, true);
                                if (certificate != null)
                                {
                                    // Messages indexed after the last certificate message form the
                                    // window for the challenge checks; a certificate with no
                                    // QiMsgs makes Last() throw into the catch.
                                    var ptx_qi_msg = QIPktData.qIMsgs.FindAll(x => x.iMsgInd > certificate.QiMsgs.Last().iMsgInd);
                                    if (ptx_qi_msg.Count > 0)
                                    {
                                        // S_ADT messages are filtered from that window; if none
                                        // remain, challenge_verification is recorded as NotTested.
                                        var unexpected_error_response = ObjComm.obj_MPPhelper.filterQimsgWithSADT(ptx_qi_msg, MsgType.S_ADT, MsgType.S_ADT, false, false);
                                        if(unexpected_error_response.Count > 0)
                                        {
                                            // The walk continues only if one of them has a
                                            // charge_status element and an Error_Code element that
                                            // decodes to 0.
                                            var S_ADC_ = unexpected_error_response.Find(x=> x.iMsgElements.GetMsgElement(MsgDecodedEnum.charge_status) != null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Error_Code) != null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Error_Code).DecodedVal == 0);
                                            if(S_ADC_ != null)
                                            {

                                                // crc_validation needs the Get_Certificate exchange;
                                                // without it that sub-result is NotTested, but the
                                                // S-ADC and S-DSR checks below still run.
                                                if (get_certificate != null)
                                                {
                                                    // A non-tester S-DSR inside the Get_Certificate
                                                    // messages whose DSR_Response_Code decodes to 3
                                                    // makes crc_validation FAIL and is mapped as the
                                                    // evidence; only when there is none is the tester's
                                                    // S-ADC with request_code 3 looked for.
                                                    var busyErrResponse = get_certificate.QiMsgs.Find(x => !x.IsTesterMsg && x.msgType == MsgType.Simultaneous_Data_Stream_Response && x.iMsgElements.GetMsgElement(MsgDecodedEnum.DSR_Response_Code).DecodedVal == 3);
                                                    if (busyErrResponse == null)
                                                    {
                                                        var crcErrResposne = get_certificate.QiMsgs.Find(x =>x.IsTesterMsg && x.msgType == MsgType.Simultaneous_Auxilory_Data_Control && x.iMsgElements.GetMsgElement(MsgDecodedEnum.request_code).DecodedVal == 3);
                                                        if (crcErrResposne != null)
                                                        {
                                                            // The CRC16Value element's ParamValue is shown in
                                                            // hex, with 0 when the element is missing, so a
                                                            // value of 4660 is reported as 0x1234.
                                                            var CRC16Value = crcErrResposne.iMsgElements.GetMsgElement(MsgDecodedEnum.CRC16Value)?.ParamValue ?? 0;
                                                            crc_validation.UpdateTestResult(TestResult.PASS);
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(crc_validation, 
                                                                crcErrResposne, "Observed CRC value 0x" + CRC16Value.ToString("X") + $" in SADC/close during Get Certificate sequence");

                                                        }
                                                        else
                                                        {
                                                            // With no tester S-ADC with request_code 3 in the
                                                            // Get_Certificate messages, crc_validation fails.
                                                            crc_validation.UpdateTestResult(TestResult.FAIL);
                                                            crc_validation.UpdateTestDesc("SADC/close packet was not found");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        crc_validation.UpdateTestResult(TestResult.FAIL);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(crc_validation, busyErrResponse,
                                                            $"S-DSR with ERR_CRC_Code was found");
                                                    }
                                                    testobj.AddTest(crc_validation, true);

                                                }
                                                else
                                                {
                                                    crc_validation.UpdateTestResult(TestResult.NotTested);
                                                    crc_validation.UpdateTestDesc("Unable to validate PTX CRC value with PTX CRC value, verify setup and rerun");
                                                    testobj.AddTest(crc_validation, true);
                                                }

                                                // The last tester S-ADC with request_code 3 is
                                                // searched in the post-certificate window,
                                                // separately from the one looked for inside
                                                // Get_Certificate above.
                                                var S_ADC = ptx_qi_msg.FindLast(x => x.msgType == MsgType.Simultaneous_Auxilory_Data_Control && (int)x.iMsgElements.GetMsgElement(MsgDecodedEnum.request_code).DecodedVal == 3 && x.IsTesterMsg);
                                                if (S_ADC != null)
                                                {
                                                    s_adt_challenge_verification.UpdateTestResult(TestResult.PASS);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(s_adt_challenge_verification, S_ADC, "");
                                                    testobj.AddTest(s_adt_challenge_verification, true);

                                                    // The first PTx S-DSR after that S-ADC is searched
                                                    // over the whole capture, not just the
                                                    // post-certificate window.
                                                    var SDSR = QIPktData.qIMsgs.Find(x => x.iMsgInd > S_ADC.iMsgInd && x.msgType == MsgType.Simultaneous_Data_Stream_Response && !x.IsTesterMsg);
                                                    if (SDSR != null)
                                                    {
                                                        // PASS only when the S-DSR's DSR_Response_Code
                                                        // decodes to 3; any other code is FAIL, and a
                                                        // missing S-DSR is NotTested.
                                                        s_dsr_validation.UpdateTestResult((int)SDSR.iMsgElements.GetMsgElement(MsgDecodedEnum.DSR_Response_Code).DecodedVal == 3 ? TestResult.PASS : TestResult.FAIL);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(s_dsr_validation, SDSR.GlobalPktIndex, SDSR.dStartTime, SDSR.dStopTime, 
                                                            s_dsr_validation.TestResult == TestResult.PASS ? "S-DSR with ERR_CRC code sent by PTx" : "PTx failed to send S-DSR with ERR_CRC code");
                                                    }
                                                    else
                                                    {
                                                        s_dsr_validation.UpdateTestResult(TestResult.NotTested);
                                                        s_dsr_validation.UpdateTestDesc("S-DSR packet was not found, verify setup and rerun");
                                                    }
                                                    testobj.AddTest(s_dsr_validation, true);
                                                }
                                                else
                                                {
                                                    // Without that S-ADC the S-DSR sub-result is never
                                                    // added.
                                                    s_adt_challenge_verification.UpdateTestResult(TestResult.NotTested);
                                                    s_adt_challenge_verification.UpdateTestDesc("S-ADC packet was not found, verify setup and rerun");
                                                    testobj.AddTest(s_adt_challenge_verification, true);
                                                }

                                            }
                                            else
                                            {
                                                // The three NotTested challenge branches share one
                                                // description: no matching S_ADT, no S_ADT at all,
                                                // or an empty post-certificate window.
                                                challenge_verification.UpdateTestResult(TestResult.NotTested);
                                                challenge_verification.UpdateTestDesc("Challenge sequence was not found, verify setup nad rerun");
                                                testobj.AddTest(challenge_verification, true);
                                            }
                                        }
                                        else
                                        {
                                            challenge_verification.UpdateTestResult(TestResult.NotTested);
                                            challenge_verification.UpdateTestDesc("Challenge sequence was not found, verify setup nad rerun");
                                            testobj.AddTest(challenge_verification, true);
                                        }
                                    }
                                    else
                                    {
                                        challenge_verification.UpdateTestResult(TestResult.NotTested);
                                        challenge_verification.UpdateTestDesc("Challenge sequence was not found, verify setup nad rerun");
                                        testobj.AddTest(challenge_verification, true);
                                    }
                                }

                            }
                            else
                            {
                                // Without the MPP power-transfer phase none of the stability,
                                // certificate or challenge sub-results are added.
                                ptx_transferphase_verification.UpdateTestResult(TestResult.NotTested);
                                ptx_transferphase_verification.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun");
                                testobj.AddTest(ptx_transferphase_verification, true);
                            }
                        }
                        else
                        {
                            // A missing EDS response replaces whatever Verify_EDS set with FAIL.
                            eds_reception.UpdateTestResult(TestResult.FAIL);
                            eds_reception.UpdateTestDesc("PTx failed to response for Extended data stream packet");
                            testobj.AddTest(eds_reception, true);
                        }
                    }
                    else
                    {
                        // No EDS request in the Select phase leaves eds_reception NotTested, and
                        // nothing after it is checked.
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

    }
}
