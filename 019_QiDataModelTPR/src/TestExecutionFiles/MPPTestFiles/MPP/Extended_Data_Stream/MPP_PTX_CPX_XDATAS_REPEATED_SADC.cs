/*
 * Runs one authenticated multi-protocol capture and checks that the power transmitter answers a
 * repeated simultaneous auxiliary data control (S-ADC) request with an SDSR ACK. ExecuteTestcase
 * stores one captured message set in qIvalidationhelpers, and ValidateTest then hands the first
 * stored set to ValidateSubTest. ValidateSubTest walks a fixed chain: negotiation phase, extended
 * data stream exchange, power transfer phase, load stability, Get_Certificate, the S-ADC packets
 * and finally the transmitter's reply. Each stage runs only when the stage before it found its
 * message, and each stage appends its own result to the test result object in that order. The
 * request value it searches for comes from the subtest ID through requestBasedOnSubTestID.
 */
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using SQLiteORM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Extended_Data_Stream
{
    /// <summary>
    /// Only ExecuteTestcase fills qIvalidationhelpers, so ValidateTest has to run after it; with no
    /// capture stored, ValidateTest reports INCONCLUSIVE.
    /// </summary>
    public class MPP_PTX_CPX_XDATAS_REPEATED_SADC : TCExecutionAbstract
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
            // Reads the authentication-provider flag from the project's ESDF configuration. When
            // the flag is false, no service is started and the case is failed at once, because the
            // Get_Certificate check later relies on authentication messages.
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
                    // ValidateSubTest reads the same subtest ID again to pick the S-ADC request
                    // value, so the run and its validation use the same ID.
                    ObjComm.startTestCase_MPP(9, coiltype, MPP_TestCase_Phase.AT, true, true, null,
                        EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum), 0, false, true);

                    // The ETSDF update is issued with CTX1, while power is applied with the CTX12
                    // coil chosen above.
                    ObjComm.Pol_UserInteractions(TestAction.EtsdfUpdate, CoilType.CTX1);
                    ObjComm.Pol_UserInteractions(TestAction.Power, coiltype);
                    // Waits for valid messages, then Getupdatedmsgs collects the capture, which is
                    // wrapped with the AT subtest and the coil type as the helper that
                    // ValidateTest reads.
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
            // Only the first capture is validated; any further helpers in the list are not looked
            // at.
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
            // For example, subtest 0 gives request 4 and subtest 1 gives request 3; the entry
            // titles and the S-ADC filters below use that number.
            int request_SADC = requestBasedOnSubTestID(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
            try
            {
                // All result entries are built up front, but each is added to testobj only on the
                // branch that sets it, so the report lists only the stages that were reached.
                var Validate_Negotiate_Phase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify negotiation phase", (int)TESTITERATION.ONE);
                var ValidateExtedNegoDataRequest = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify EDS packet with response", (int)TESTITERATION.TWO);
                var Validate_PT_Phase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify power transfer phase", (int)TESTITERATION.THREE);

                var validate_Certificate = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Validate Get_Certificate ", (int)TESTITERATION.FOUR);
                var Validate_SADT = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify S-ADC[request={request_SADC}] 2X ", (int)TESTITERATION.FIVE);
                var validate_SADC = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PTx SDSR[ACK] to repeated S-ADC[request={request_SADC}] ", (int)TESTITERATION.SIX);

                var Validate_ACK_CountinThreshold = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify control stability", (int)TESTITERATION.FOUR);

                #region Authentication validIndexlist

                // Matches authentication messages against the firmware assertion list; the result
                // feeds the Get_Certificate check further down.
                List<AuthMsg> authmsg = ObjComm.obj_MPPhelper.filterAuthMssgs(QIPktData.FWassersionMsgs, ObjComm.m_StrmSrv.AuthMsgList);
                #endregion


                // Looks for the negotiation phase from index 0 with a Signal_Strength message. A
                // null result ends validation with INCONCLUSIVE on the negotiation entry.
                var PT_NegoPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0,
                    MsgType.Signal_Strength);

                if (PT_NegoPhase != null)
                {
                    // Takes the Signal_Strength message by its Protocol element. Verify_EDS fills
                    // the extended data stream entry from it, and that entry is added as is only
                    // when a response is also found; otherwise it is set to FAIL below.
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
                                // Load_Ramp_End must come after the first message of the power
                                // transfer phase. An empty phase message list makes First() throw,
                                // and the catch at the end logs it, leaving the results added so
                                // far in place.
                                var loadrampEnd = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > MPP_PT_Phase.qIMsgs.First().iMsgInd
                                 && x.msgType == MsgType.Load_Ramp_End);

                                if (loadrampEnd != null)
                                {
                                    // The first Extended_Control_Error assertion after the ramp
                                    // end is taken as the stable operating point. Without it, the
                                    // stability entry fails.
                                    AssersionMsg XCEvIdealAssersion = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Extended_Control_Error && x.iMsgInd > loadrampEnd.iMsgInd);
                                    if (XCEvIdealAssersion != null)
                                    {
                                        #region get Power confirm by comparing Loadpower 

                                        // Takes the XCE packet that comes before that assertion
                                        // and reads the stable rectified values from its start
                                        // time.
                                        var MPP_lastXCE = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(MPP_PT_Phase.qIMsgs, XCEvIdealAssersion);
                                        if (MPP_lastXCE != null)
                                        {
                                            double vOut, iout, tInternal = 0, vrect, vrectAverage = 0;
                                            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(MPP_lastXCE.dStartTime,
                                                out vOut, out iout, out vrectAverage,
                                                out tInternal, out vrect);


                                            double min, max;
                                            // Builds the power tolerance window from 5 and 5. The
                                            // average rectified value must be above min for PASS;
                                            // anything else gives INCONCLUSIVE, and the mapped
                                            // text follows that result.
                                            ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out min, out max);

                                            Validate_ACK_CountinThreshold.UpdateTestResult(vrectAverage > min ? TestResult.PASS : TestResult.INCONCLUSIVE);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Validate_ACK_CountinThreshold, MPP_lastXCE.GlobalPktIndex, tInternal, tInternal + vrect,
                                                    $"{ (Validate_ACK_CountinThreshold.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached")} at {StaticHelpers.FormatTime(tInternal, Units.MILLI)}");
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

                                // The stability entry is added on every branch under the power
                                // transfer phase, before the certificate entry.
                                testobj.AddTest(Validate_ACK_CountinThreshold);

                                #endregion
                                // The certificate entry is added once it is reached. A null return
                                // stops the S-ADC checks without adding their entries.
                                var ValidateGetcertificate = ObjComm.obj_MPPhelper.validateGet_Certificate(authmsg, validate_Certificate);
                                testobj.AddTest(validate_Certificate);
                                if (ValidateGetcertificate != null)
                                {
                                    // Collects tester-sent S-ADC packets in the power transfer
                                    // phase whose Request element equals the chosen request value.
                                    var SADT_SADC_list = MPP_PT_Phase.qIMsgs.FindAll(x => 
                                    x.IsTesterMsg && x.msgType == MsgType.Simultaneous_Auxilory_Data_Control && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Request).DecodedVal == request_SADC);

                                    // At least two matching packets are needed; with one or none,
                                    // the S-ADC entry is INCONCLUSIVE.
                                    if (SADT_SADC_list.Count > 1)
                                    {
                                        // Also collects tester-sent S-ADC packets with any other
                                        // request value. A pass needs at least one of these and
                                        // fewer of them than the matching ones. For example, 3
                                        // matching and 1 other passes, while 2 matching and 2
                                        // other, or 3 matching and none other, gives INCONCLUSIVE.
                                        var opion2to59Sample = MPP_PT_Phase.qIMsgs.FindAll(x => x.IsTesterMsg && x.msgType == MsgType.Simultaneous_Auxilory_Data_Control 
                                                                        && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Request).DecodedVal != request_SADC);
                                        if (opion2to59Sample.Count > 0&& opion2to59Sample.Count<SADT_SADC_list.Count)
                                        {
                                            Validate_SADT.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Validate_SADT, SADT_SADC_list.Last());
                                            testobj.AddTest(Validate_SADT);

                                            // The reply is looked up for the last matching S-ADC,
                                            // so this check is about the answer to the final
                                            // repeat.
                                            var ResponseToPing = ObjComm.obj_MPPhelper.GetQImessageResponse(MPP_PT_Phase.qIMsgs, SADT_SADC_list.Last(), MsgDecodedEnum.Response);

                                            if (ResponseToPing != null)
                                            {
                                                QIMsgElement ResponsetoPing = ResponseToPing.iMsgElements.GetMsgElement(MsgDecodedEnum.Response);

                                                // PASS needs both the SDSRACK message type and a
                                                // Response element that decodes to 0. Any other
                                                // reply is mapped to the last S-ADC as unexpected
                                                // and fails, and no reply at all also fails.
                                                if (ResponseToPing.msgType == MsgType.SDSRACK && ResponsetoPing.DecodedVal == 0)
                                                {
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(validate_SADC, ResponseToPing, $"SDSR[ACK] response was found");
                                                    validate_SADC.UpdateTestResult(TestResult.PASS);
                                                }
                                                else
                                                {
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(validate_SADC, SADT_SADC_list.Last(),$"Unexpected response found");
                                                    validate_SADC.UpdateTestResult(TestResult.FAIL);
                                                }
                                            }
                                            else
                                            {
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(validate_SADC, SADT_SADC_list.Last(),$"SDSR[ACK] response was not found");
                                                validate_SADC.UpdateTestResult(TestResult.FAIL);
                                            }
                                            testobj.AddTest(validate_SADC);
                                        }
                                        else
                                        {
                                            Validate_SADT.UpdateTestDesc($"S-ADC[request]  open & close count was not mismatching");
                                            Validate_SADT.UpdateTestResult(TestResult.INCONCLUSIVE);
                                            testobj.AddTest(Validate_SADT);
                                        }
                                        
                                    }
                                    else
                                    {
                                        Validate_SADT.UpdateTestDesc($"S-ADC[request= [{ request_SADC }] was not found with expected count");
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
                // Any exception is logged with the test ID and ends further checks; entries
                // already added to testobj remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// Maps the subtest ID to the S-ADC request value: 0 gives 4, 1 gives 3, and any other ID
        /// gives 0.
        /// </summary>
        public int requestBasedOnSubTestID(int subTest)
        {
            if (subTest == 0)
                return 4;
            else if (subTest == 1)
                return 3;
            else return 0;
        }
        #endregion
    }
}
