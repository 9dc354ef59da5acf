/*
 * Runs one authenticated multi-protocol capture and checks repeated S-ADT packets, the SADC that
 * follows them, and the transmitter's replies to both. ExecuteTestcase stores one capture in
 * qIvalidationhelpers, and ValidateTest passes the first stored capture to ValidateSubTest.
 * ValidateSubTest first walks the negotiation phase, extended data stream exchange, power transfer
 * phase, load stability and Get_Certificate. It then needs more than two same-type tester S-ADT
 * packets from iterrateS_ADTOnList, an SADC with request 3 after the last of them, an ACK for each
 * tester S-ADT, and an SDSR ACK to that SADC. Each stage runs only when the one before found its
 * message, and results are appended to the test result object in the order they are checked.
 */
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Extended_Data_Stream
{
    /// <summary>
    /// Depends on ExecuteTestcase having filled qIvalidationhelpers before ValidateTest runs; with
    /// nothing stored, the result is INCONCLUSIVE.
    /// </summary>
    public class MPP_PTX_CPX_XDATAS_REPEATED_SADT : TCExecutionAbstract
    {
        #region Overrides
        public override void PreExecutionCheck()
        {

        }
        /// <summary>
        /// Use this method to validate the Test Procedure for Specific test case
        /// </summary>
        /// <returns></returns>
        public override bool PreValidationCheck()
        {
            // Always returns true, so nothing is blocked at this step.
            return true;
        }
        /// <summary>
        /// Use this method to validate the Test Procedure for Specific test case
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // Reads the authentication-provider flag from the ESDF configuration. When it is
            // false, the case fails without starting the service.
            bool authRequired = AppFrameWork.AppController.projectConfiguration.EsdfConfigurationModel
                .TryExtractEsdfValue<bool>(ESDFElement.AuthenticationProviderSupport, null);
            if (authRequired)
            {
                // Only the capture sits inside the selection check, so Stop_Service below runs
                // whether or not the case is selected.
                ObjComm.Start_Service(testCase.TestId, null, false, 223);

                if (testCase.TestResultObject.m_IsSelected)
                {
                    var coiltype = CoilType.CTX12;
                    // Starts with a fixed subtest ID of 0; ValidateSubTest here does not read the
                    // subtest ID.
                    ObjComm.startTestCase_MPP(8, coiltype, MPP_TestCase_Phase.AT, true, true, null, 0, 0,
                           false, true);

                    ObjComm.Pol_UserInteractions(TestAction.EtsdfUpdate, CoilType.CTX1);
                    ObjComm.Pol_UserInteractions(TestAction.Power, coiltype);
                    // Waits for valid messages, then stores the captured set with the AT subtest
                    // and the coil type as the helper ValidateTest reads.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.AT, coiltype));

                }
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            else
            {
                // No capture is stored on this path, so a later ValidateTest takes its empty
                // branch.
                testCase.TestResultObject.UpdateTestDesc($"This test case required Authentication support.Please update Authentication and rerun");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return retVal;
        }

        /// <summary>
        /// Use this method to validate the Test Case Command to pass/fail
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool retVal = false;
            // Only the first stored capture is validated.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete message, verify the setup and rerun.");
            }
            return retVal;
        }
        /// <summary>
        /// Use this method to validate the Test Case Command to pass/fail
        /// </summary>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool retVal = false;
            try
            {
                // Entries are created up front, but each is added to testobj only on the branch
                // that sets it, so the report shows only the stages that were reached.
                var Validate_Negotiate_Phase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify negotiation phase", (int)TESTITERATION.ONE);
                var ValidateExtedNegoDataRequest = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify EDS packet with response", (int)TESTITERATION.TWO);
                var Validate_PT_Phase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify power transfer phase", (int)TESTITERATION.THREE);

                var validate_Certificate = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Validate Get_Certificate ", (int)TESTITERATION.FOUR);
                var Validate_SADT = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify repeating S-ADT/even payload packet 3x ", (int)TESTITERATION.FIVE);
                var validate_SADC = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify SADC with CRC16 ", (int)TESTITERATION.SIX);
                var validate_SADT_All = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify All SADT response", (int)TESTITERATION.SEVEN);
                var validate_SDSR_ACK = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify S-DSR[ACK] to SADC", (int)TESTITERATION.EIGHT);
                var Validate_ACK_CountinThreshold = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify control stability", (int)TESTITERATION.FOUR);

                #region Authentication validIndexlist

                // Authentication messages filtered from the firmware assertion list feed the
                // Get_Certificate check further down.
                List<AuthMsg> authmsg = ObjComm.obj_MPPhelper.filterAuthMssgs(QIPktData.FWassersionMsgs, ObjComm.m_StrmSrv.AuthMsgList);
                #endregion


                // Looks for the negotiation phase from index 0 with a Signal_Strength message. A
                // null result ends validation with INCONCLUSIVE on the negotiation entry.
                var PT_NegoPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0,
                    MsgType.Signal_Strength);

                if (PT_NegoPhase != null)
                {
                    // Verify_EDS fills the extended data stream entry from this Signal_Strength
                    // message. The entry is added as is only when a response is found; otherwise
                    // it is set to FAIL below.
                    var dataRequest = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PT_NegoPhase.qIMsgs, MsgType.Signal_Strength, MsgDecodedEnum.Protocol, -1);
                    if (dataRequest != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_EDS(ValidateExtedNegoDataRequest, dataRequest, 2);
                        var responseMsg = ObjComm.obj_MPPhelper.getEDSQImedsageResponse(PT_NegoPhase.qIMsgs, dataRequest);
                        if (responseMsg != null)
                        {
                            testobj.AddTest(ValidateExtedNegoDataRequest);

                            // Searches for the power transfer phase, passing the negotiation
                            // phase's index.
                            var MPP_PT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, PT_NegoPhase.index);

                            if (MPP_PT_Phase != null)
                            {
                                // Load_Ramp_End must follow the first power transfer message. An
                                // empty phase message list makes First() throw, and the catch at
                                // the end logs it, keeping the entries already added.
                                var loadrampEnd = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > MPP_PT_Phase.qIMsgs.First().iMsgInd
                                 && x.msgType == MsgType.Load_Ramp_End);

                                if (loadrampEnd != null)
                                {
                                    // The first Extended_Control_Error assertion after the ramp
                                    // end is taken as the stable point; without it, the stability
                                    // entry fails.
                                    AssersionMsg XCEvIdealAssersion = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Extended_Control_Error && x.iMsgInd > loadrampEnd.iMsgInd);
                                    if (XCEvIdealAssersion != null)
                                    {
                                        #region get Power confirm by comparing Loadpower 

                                        var  MPP_lastXCE = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(MPP_PT_Phase.qIMsgs, XCEvIdealAssersion);
                                        if (MPP_lastXCE!=null)
                                        {
                                            // Reads rectified values from the start time of the
                                            // last XCE packet before that assertion. PASS needs
                                            // the average rectified value above min of the 5/5
                                            // tolerance window; anything else gives INCONCLUSIVE.
                                            double vOut = 0, iout = 0, tInternal = 0, tvIdeal = 0, vrectAverage = 0;
                                            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(MPP_lastXCE.dStartTime,
                                                out vOut, out iout, out vrectAverage,
                                                out tInternal, out tvIdeal);


                                            double min, max;
                                            ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out min, out max);
                                           
                                            Validate_ACK_CountinThreshold.UpdateTestResult(vrectAverage > min ? TestResult.PASS : TestResult.INCONCLUSIVE);
                                            // The mapping runs from tInternal to tInternal plus
                                            // tvIdeal, and its text follows the result just set.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Validate_ACK_CountinThreshold, MPP_lastXCE.GlobalPktIndex, tInternal, tInternal + tvIdeal,
                                                    $"{ (Validate_ACK_CountinThreshold.TestResult == TestResult.PASS ? "Target load is reached": "Target load is not reached") } at {StaticHelpers.FormatTime(tInternal, Units.MILLI)}");
                                        }
                                        else
                                        {
                                            Validate_ACK_CountinThreshold.UpdateTestDesc($"XCE packet was not found before Power stabilises");
                                            Validate_ACK_CountinThreshold.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        }
                                    }
                                    else
                                    {
                                        Validate_ACK_CountinThreshold.UpdateTestResult(TestResult.FAIL);
                                        Validate_ACK_CountinThreshold.UpdateTestDesc($"Stable operating point was not found after applying target load.");
                                    }
                                }
                                else
                                {
                                    Validate_ACK_CountinThreshold.UpdateTestResult(TestResult.FAIL);
                                    Validate_ACK_CountinThreshold.UpdateTestDesc($"Target load was not applied.");
                                }

                                #endregion

                                // The stability entry is added on every branch, before the
                                // certificate entry.
                                testobj.AddTest(Validate_ACK_CountinThreshold);
                                // A null certificate result stops all S-ADT and SADC checks
                                // without adding their entries.
                                var ValidateGetcertificate = ObjComm.obj_MPPhelper.validateGet_Certificate(authmsg, validate_Certificate);
                                testobj.AddTest(validate_Certificate);

                                if (ValidateGetcertificate != null)
                                {
                                     // More than two same-type tester packets are needed. For
                                     // example, 2 tester S_ADT packets and 3 tester S_ADT_1
                                     // packets return the S_ADT_1 list, and the check passes.
                                     var SADT_msgsList = iterrateS_ADTOnList(MPP_PT_Phase.qIMsgs);

                                    if (SADT_msgsList.Count > 2)
                                    {
                                        // The pass is mapped to the last repeated packet, which
                                        // also marks where the SADC search begins.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Validate_SADT, SADT_msgsList.Last());
                                        Validate_SADT.UpdateTestResult(TestResult.PASS);
                                        testobj.AddTest(Validate_SADT);

                                        // Takes the first SADC after that last S-ADT whose Request
                                        // element decodes to 3; IsTesterMsg is not checked here.
                                        // If none is found, the SADC entry is INCONCLUSIVE and no
                                        // reply checks follow.
                                        var SADC = MPP_PT_Phase.qIMsgs.Find(x => x.iMsgInd > SADT_msgsList.Last().iMsgInd && x.msgType == MsgType.Simultaneous_Auxilory_Data_Control
                                            && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Request).DecodedVal == 3);

                                        if (SADC != null)
                                        {
                                            validate_SADC.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(validate_SADC, SADC);
                                            testobj.AddTest(validate_SADC);

                                            // Separately gathers S_ADT packets across the whole
                                            // power transfer phase and keeps the tester-sent ones,
                                            // whichever type iterrateS_ADTOnList picked.
                                            var SADT_List = ObjComm.obj_MPPhelper.filterQimsgWithSADT(MPP_PT_Phase.qIMsgs, MsgType.S_ADT, MsgType.S_ADT);
                                            SADT_List = SADT_List.FindAll(x => x.IsTesterMsg);
                                            if (SADT_List.Count > 0)
                                            {
                                                // Each tester S-ADT needs a reply, looked up by its
                                                // ACK element. The first packet with no reply, or
                                                // with a reply that is not ACK, sets FAIL, maps that
                                                // packet or reply, and stops the loop.
                                                foreach (var data in SADT_List)
                                                {
                                                    var value = ObjComm.obj_MPPhelper.GetQImessageResponse(MPP_PT_Phase.qIMsgs, data, MsgDecodedEnum.ACK);
                                                    if (value == null)
                                                    {
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(validate_SADT_All, data, $"ACK response was not found");
                                                        validate_SADT_All.UpdateTestResult(TestResult.FAIL);
                                                        break;
                                                    }
                                                    else if (value.msgType != MsgType.ACK)
                                                    {
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(validate_SADT_All, value, $"Unexpected response was found");
                                                        validate_SADT_All.UpdateTestResult(TestResult.FAIL);
                                                        break;
                                                    }
                                                }
                                                // Passes unless the loop set FAIL. The mapping then
                                                // runs from the first packet's start time to the
                                                // last packet's stop time.
                                                if (validate_SADT_All.TestResult != TestResult.FAIL)
                                                {
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(validate_SADT_All, SADT_List.First().GlobalPktIndex,
                                                        SADT_List.First().dStartTime, SADT_List.Last().dStopTime, $"ACK response for SADT");
                                                    validate_SADT_All.UpdateTestResult(TestResult.PASS);
                                                }
                                            }
                                            else
                                            {
                                                // INCONCLUSIVE when the phase holds no tester S_ADT
                                                // packet; the entry is added in every case.
                                                validate_SADT_All.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                validate_SADT_All.UpdateTestDesc($"PRx SADT packet was not found, verify setup and rerun");
                                            }
                                            testobj.AddTest(validate_SADT_All);


                                            // The SADC reply passes only with the SDSRACK message
                                            // type and a Response element that decodes to 0. Any
                                            // other reply fails and is mapped to that reply; no
                                            // reply fails and is mapped to the SADC.
                                            var ResponseToPing = ObjComm.obj_MPPhelper.GetQImessageResponse(MPP_PT_Phase.qIMsgs, SADC, MsgDecodedEnum.Response);

                                            if (ResponseToPing != null)
                                            {
                                                QIMsgElement ResponsetoPing = ResponseToPing.iMsgElements.GetMsgElement(MsgDecodedEnum.Response);

                                                if (ResponseToPing.msgType == MsgType.SDSRACK && ResponsetoPing.DecodedVal == 0)
                                                {
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(validate_SDSR_ACK, ResponseToPing, $"SDSR[ACK] response was found");
                                                    validate_SDSR_ACK.UpdateTestResult(TestResult.PASS);
                                                }
                                                else
                                                {
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(validate_SDSR_ACK, ResponseToPing, $"Unexpected response found");
                                                    validate_SDSR_ACK.UpdateTestResult(TestResult.FAIL);
                                                }
                                            }
                                            else
                                            {
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(validate_SDSR_ACK, SADC, $"SDSR[ACK] response was not found");
                                                validate_SDSR_ACK.UpdateTestResult(TestResult.FAIL);
                                            }
                                            testobj.AddTest(validate_SDSR_ACK);


                                        }
                                        else
                                        {
                                            validate_SADC.UpdateTestDesc($"SADC with CRC16 not found");
                                            validate_SADC.UpdateTestResult(TestResult.INCONCLUSIVE);
                                            testobj.AddTest(validate_SADC);
                                        }


                                    }
                                    else
                                    {
                                        Validate_SADT.UpdateTestDesc($"repeating S-ADT/even payload packet 3x was not found");
                                        Validate_SADT.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        testobj.AddTest(Validate_SADT);
                                    }
                                }
                            }
                            else
                            {
                                Validate_PT_Phase.UpdateTestResult(TestResult.INCONCLUSIVE);
                                Validate_PT_Phase.UpdateTestDesc($"Power transfer phase was not found, verify setup and rerun");
                                testobj.AddTest(Validate_PT_Phase);
                            }
                        }
                        else
                        {
                            ValidateExtedNegoDataRequest.UpdateTestResult(TestResult.FAIL);
                            ValidateExtedNegoDataRequest.UpdateTestDesc($"PTx failed to response for Extended data stream packet");
                            testobj.AddTest(ValidateExtedNegoDataRequest);
                        }
                    }
                    else
                    {
                        ValidateExtedNegoDataRequest.UpdateTestResult(TestResult.INCONCLUSIVE);
                        ValidateExtedNegoDataRequest.UpdateTestDesc($"PRx failed to send Extended data stream packet with QI Auth enabled");
                        testobj.AddTest(ValidateExtedNegoDataRequest);
                    }
                }
                else
                {
                    Validate_Negotiate_Phase.UpdateTestResult(TestResult.INCONCLUSIVE);
                    Validate_Negotiate_Phase.UpdateTestDesc($"Negotiation phase was not found at 360kHz operating frequency. Verify setup and rerun.");
                    testobj.AddTest(Validate_Negotiate_Phase);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test ID and end validation; entries already added
                // to testobj remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// Returns every tester-sent message of the given type, in list order, or an empty list
        /// when none match.
        /// </summary>
        public List<QIMsg> iterrateS_ADT_Packet(List<QIMsg> qimsgs, MsgType msgType)
        {
            var SADT_List = qimsgs.FindAll(x => x.msgType == msgType && x.IsTesterMsg);
            return SADT_List;
        }

        /// <summary>
        /// Tries S_ADT, then S_ADT_1 through S_ADT_5, and returns the first list with exactly three
        /// tester packets. If none has three, the S_ADT_5 list is returned with whatever count it
        /// has. So four S_ADT_5 packets still pass the caller's Count &gt; 2 test, while four S_ADT
        /// packets and nothing else give an empty list.
        /// </summary>
        public List<QIMsg> iterrateS_ADTOnList(List<QIMsg> qimsgs)
        {
            List<QIMsg> value = new List<QIMsg>();
            value = iterrateS_ADT_Packet(qimsgs, MsgType.S_ADT);
            if (value.Count == 3) return value;

            value = iterrateS_ADT_Packet(qimsgs, MsgType.S_ADT_1);
            if (value.Count == 3) return value;

            value = iterrateS_ADT_Packet(qimsgs, MsgType.S_ADT_2);
            if (value.Count == 3) return value;

            value = iterrateS_ADT_Packet(qimsgs, MsgType.S_ADT_3);
            if (value.Count == 3) return value;

            value = iterrateS_ADT_Packet(qimsgs, MsgType.S_ADT_4);
            if (value.Count == 3) return value;

            value = iterrateS_ADT_Packet(qimsgs, MsgType.S_ADT_5);
            if (value.Count == 3) return value;

            return value;
        }
        #endregion
    }
}
