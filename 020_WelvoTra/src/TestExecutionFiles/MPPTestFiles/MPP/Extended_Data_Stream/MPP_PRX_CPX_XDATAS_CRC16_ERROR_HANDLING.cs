/*
 * Runs an MPP Extended Data Stream test and then checks the captured message log for a CRC error
 * exchange. The test only runs when the PRx's SDF reports PowerStream support for
 * SDF_PRXSupportCLOAK_EDS. ExecuteTestcase captures one message set into qIvalidationhelpers, and
 * ValidateTest reads it back, so execution has to come first. Validation works through a chain of
 * checks on that log. A single start index moves forward as each expected packet is found, and
 * TestStopInd sets the upper bound. The chain covers negotiation, EDS, the XCE packet, an S-ADC
 * open with its ACK, an S-ADC close answered by ERR_CRC, and finally a second open, ACK and resent
 * S-ADT payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;

using QiDataResultsModel;
using WelvoTra;
using WelvoTra.MPP_Development;


namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Extended_Data_Stream
{
    /// <summary>
    /// The framework drives this class through the TCExecutionAbstract overrides.
    /// PreExecutionCheck, PreValidationCheck and updateValidationHelper have no logic of their own
    /// here.
    /// </summary>
    public class MPP_PRX_CPX_XDATAS_CRC16_ERROR_HANDLING : TCExecutionAbstract
    {
        /// <summary>
        /// These are filled from the captured test parameters in ValidateSubTest and are read only
        /// there, as the limits for the two assertion checks.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;


        /// <summary>
        /// Set once in the constructor. When it is false, ExecuteTestcase and ValidateTest both
        /// skip all work and return false without recording any result.
        /// </summary>
        public bool IS_AUTH_SUPPORTED = false;

        public MPP_PRX_CPX_XDATAS_CRC16_ERROR_HANDLING()
        {
            // ObjComm has to be assigned before the support query below, because that query goes
            // through ObjComm.obj_MPPhelper.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();

            IS_AUTH_SUPPORTED = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.PowerStream);
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool ExecuteTestcase()
        {
            // This stays false on every path. The real outcome is recorded on
            // testCase.TestResultObject during validation.
            bool bRet = false;
            if(IS_AUTH_SUPPORTED)
            {
                ObjComm.Start_Service(testCase.TestId);

                // The wait scales with how many test cases are selected. For example, if the
                // per-test constant were 20 s and 3 cases were selected, iTimeout would be 60.
                int iTimeout = (Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel);
                ObjComm.startTestCase_MPP((uint)MPP_TestCaseNumber.MPP_Extended_Data_Stream, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.MPP_BPP, notApplicableState: true);

                // The wait is bounded by iTimeout. The messages are only read out after it
                // returns.
                ObjComm.waitforvalidMsgs(10, iTimeout, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Exactly one helper is added per run, using no compliance subtest and the current
                // coil type. Validation only ever reads element 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
                // The service is stopped right after capture, so validation works on the stored
                // snapshot and not on live traffic.
                ObjComm.Stop_Service(testCase.TestId);
            }
            
            return bRet;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool bval = false;
            if(IS_AUTH_SUPPORTED)
            {
                // The list is empty when no capture was stored, for example when ExecuteTestcase
                // did not reach the Add call. In that case the test is marked INCOMPLETE instead
                // of being validated.
                if (qIvalidationhelpers.Count > 0)
                {
                    // ValidateSubTest merges its three sub-results into TestResultObject in its
                    // finally block. The next line then re-applies the merged result.
                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            
            return bval;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bval = false;
            QITestResult itest1 = new QITestResult("Verify system proceeded to negotiation phase", 1);
            QITestResult itest2 = new QITestResult("Verify ERR_CRC code received", 2);
            QITestResult itest3 = new QITestResult("Verify PRx resends payload", 2);

            try
            {
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                // Every later search begins after iStInd, and each match moves iStInd to that
                // message's index, which keeps the checks in order. SpInd is the fixed upper bound
                // for every search.
                int iStInd = 0;
                int SpInd = QiPktData.tcParams.TestStopInd;
                bool bAssertionPass;

                // iStInd is passed by ref, so a passing assertion can move the search start. On
                // failure the method returns early, but the finally block still reports all three
                // sub-results.
                bAssertionPass = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref iStInd, "128kHz");
                if (!bAssertionPass)
                    return bval;

                bAssertionPass = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref iStInd, "360kHz");
                if (!bAssertionPass)
                    return bval;


                // This looks for the Extended Capabilities message between iStInd and SpInd. The
                // minimum-period check comes back through Above_Min_Time, and that flag alone
                // decides whether negotiation counts as entered.
                QIMsg nextDet_Msg = ObjComm.obj_MPPhelper.ValidatePacket(QiPktData.allmgs, MsgType.Extended_Power_Transmitter_Extended_Capabilities, MsgDecodedEnum.MSG_ENCODED_PERIOD_MIN_TM_SP, 0, itest1, iStInd, SpInd, out bool Above_Min_Time, "Verify time between pings is longer than minimum range for PRx in negotiation phase", false, MsgCategory.INFO);
                if (Above_Min_Time)
                {
                    iStInd = nextDet_Msg.iMsgInd;
                    itest1.UpdateTestResult(TestResult.PASS);
                    itest1.UpdateTestDesc("System enterted negotiation phase");

                    // EDS findings are recorded on itest1. iStInd may advance by ref, so the XCE
                    // search below starts after the EDS traffic.
                    ObjComm.obj_MPPhelper.ValidateEDS(itest1, QiPktData, ref iStInd, SpInd);


                    // A Control Error packet after EDS is taken as the sign of power transfer. If
                    // it is missing, the authentication checks are skipped entirely.
                    QIMsg nextXCE_Msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Extended_Control_Error, iStInd, SpInd);
                    if (nextXCE_Msg != null)
                    {
                        itest2.UpdateTestDesc("System enterted power transfer phase");
                        iStInd = nextXCE_Msg.iMsgInd;
                        // The returned index is the last message matched by the chain. Nothing
                        // reads it after this point.
                        iStInd = VerifyERRCHandling_Sp5To6(QiPktData, itest2, itest3, iStInd, SpInd);
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.INCOMPLETE);
                        itest2.UpdateTestDesc("[INC]:System failed to entert power transfer phase. Couldn't capture XCE packet");
                    }

                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCOMPLETE);
                    itest1.UpdateTestDesc("[INC]:System failed to enter negitiation phase");
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Any sub-result that was not updated before the throw
                // is still published by finally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestId + " --> " + "ValidateSubtest()" + ex);
            }
            finally
            {
                // This runs in finally, so the three sub-results reach testobj even after an early
                // return or an exception.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1, itest2, itest3 });
            }
            return bval;
        }

        /// <summary>
        /// This is the first stage of the error chain. It needs an S-ADC open followed by its ACK
        /// and then hands off to the close/ERR_CRC stage. A missing message marks itest2 INCOMPLETE
        /// and stops the chain, and StInd then stays at the last match.
        /// </summary>
        private int VerifyERRCHandling_Sp5To6(QIvalidationhelper QiPktData, QITestResult itest2, QITestResult itest3, int StInd, int SpInd)
        {
            try
            {
                // PART 5
                QIMsg nextSADCRes3_Msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Simultaneous_Auxilory_Data_Control, Constants_MPP_TPT.SADCAuthOpenExpMsgEle, StInd, SpInd, category: MsgCategory.CHECK);

                if (nextSADCRes3_Msg != null)
                {
                    StInd = nextSADCRes3_Msg.iMsgInd;
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, nextSADCRes3_Msg, "Received 1st Authetication request S-ADC[Request=4] at " + StaticHelpers.FormatTime(nextSADCRes3_Msg.dStartTime, Units.SECONDS));

                    // Response matching type 0
                    QIMsg TypeOrSubRes_Msg = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, nextSADCRes3_Msg, Constants_MPP_TPT.SADCAuthOpenExpMsgEle, Constants_MPP_TPT.SDSRAuthACKExpMsgEle, default(MsgType), checkForStatus: true);
                    // The response is matched against the open request found above. The expected
                    // elements are the authentication ACK, checked together with status.
                    if (TypeOrSubRes_Msg != null)
                    {
                        StInd = TypeOrSubRes_Msg.iMsgInd;
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, TypeOrSubRes_Msg, "PTx responds to 1st Authetication request with S-ADC Ack[Type=0] at " + StaticHelpers.FormatTime(TypeOrSubRes_Msg.dStartTime, Units.SECONDS));

                        // itest3 is passed through untouched so that the last stage can record the
                        // resend.
                        StInd = VerifyERRCRC_DSRPktRecv(QiPktData, itest2, itest3, StInd, SpInd);
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.INCOMPLETE);
                        itest2.UpdateTestDesc("[INC]:PTx failed to respond to 1st Authetication request with SADC Ack[Stream Number=0]");
                    }
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.INCOMPLETE);
                    itest2.UpdateTestDesc("[INC]:PRx failed to send 1st Authetication request SADC open");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestId + " --> " + "VerifyERRCHandling_Sp5To6()" + ex);
            }
            return StInd;
        }

        /// <summary>
        /// This is the second stage. It needs an S-ADC close packet and then an ERR_CRC answer to
        /// it. Only a found ERR_CRC lets the chain go on to the resend check.
        /// </summary>
        private int VerifyERRCRC_DSRPktRecv(QIvalidationhelper QiPktData, QITestResult itest2, QITestResult itest3, int StInd, int SpInd)
        {
            try
            {
                // PART 5
                QIMsg nextSADCCloseDataRes3_Msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Simultaneous_Auxilory_Data_Control, Constants_MPP_TPT.SADCAuthCloseCompDataExpMsgEle, StInd, SpInd, category: MsgCategory.CHECK);

                if (nextSADCCloseDataRes3_Msg != null)
                {
                    StInd = nextSADCCloseDataRes3_Msg.iMsgInd;
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, nextSADCCloseDataRes3_Msg, "Received S-ADC close packet with [Request=3] at " + StaticHelpers.FormatTime(nextSADCCloseDataRes3_Msg.dStartTime, Units.SECONDS));

                    // Response matching type 0
                    QIMsg DSRErr_Msg = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, nextSADCCloseDataRes3_Msg, Constants_MPP_TPT.SADCAuthCloseCompDataExpMsgEle, Constants_MPP_TPT.SDSRAuthERR_CRCExpMsgEle, default(MsgType), checkForStatus: true);
                    // The close request has to be answered with ERR_CRC and not an ACK. This is
                    // the error the test sets out to provoke.
                    if (DSRErr_Msg != null)
                    {
                        StInd = DSRErr_Msg.iMsgInd;
                        // itest2 is set to PASS only at this point. The earlier stages add mapping
                        // details but never set a result of PASS.
                        itest2.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, DSRErr_Msg, "PTx responds S-DSR with ERR_CRC S-DSR[Type=3] at " + StaticHelpers.FormatTime(DSRErr_Msg.dStartTime, Units.SECONDS));
                        // A CRC error response-time measurement is recorded from the ERR_CRC
                        // message's start time, in milliseconds of seconds.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.MPP_CRC_ERROR_RESPONSE_TIME_TYPE, DSRErr_Msg.dStartTime, 0, Measurement_Unit.Second, Measurement_Unit_Prefix.MILLI));

                        // The search for the resend starts after the ERR_CRC message, so an S-ADC
                        // open that came before the error is not counted.
                        StInd = VerifyRxResendsPayload(QiPktData, itest3, StInd, SpInd);
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.INCOMPLETE);
                        itest2.UpdateTestDesc("[INC]:PTx failed to respond S-DSR with ERR_CRC S-DSR[Type=3]");
                    }
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.INCOMPLETE);
                    itest2.UpdateTestDesc("[INC]:PRx failed to send SADC close packet with [Request=3]");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestId + " --> " + "VerifyERRCRC_DSRPktRecv()" + ex);
            }
            return StInd;
        }

        /// <summary>
        /// This is the last stage. It needs a new S-ADC open and its ACK, followed by a data
        /// transfer packet. It is the only stage that can set FAIL.
        /// </summary>
        private int VerifyRxResendsPayload(QIvalidationhelper QiPktData, QITestResult itest3, int StInd, int SpInd)
        {
            try
            {
                // PART 6
                QIMsg nextSADCRes4_Msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Simultaneous_Auxilory_Data_Control, Constants_MPP_TPT.SADCAuthOpenExpMsgEle, StInd, SpInd, category: MsgCategory.CHECK);

                if (nextSADCRes4_Msg != null)
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, nextSADCRes4_Msg, "Received S-ADC open request to resend the payload at " + StaticHelpers.FormatTime(nextSADCRes4_Msg.dStartTime, Units.SECONDS));
                    StInd = nextSADCRes4_Msg.iMsgInd;

                    // Response matching type 0
                    QIMsg adc_Dsr_Msg = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, nextSADCRes4_Msg, Constants_MPP_TPT.SADCAuthOpenExpMsgEle, Constants_MPP_TPT.SDSRAuthACKExpMsgEle, default(MsgType), checkForStatus: true);
                    if (adc_Dsr_Msg != null)
                    {
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, adc_Dsr_Msg, "Received S-DSR[ACK] response forS-ADC open request to resend the payload at " + StaticHelpers.FormatTime(adc_Dsr_Msg.dStartTime, Units.SECONDS));
                        StInd = adc_Dsr_Msg.iMsgInd;

                        // Check for S tream 1 or 2 ADT
                        QIMsg Expd_Msg = QiPktData.qIMsgs.Find(x => x.iMsgInd > StInd && x.iMsgInd < SpInd && Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType) && ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.MSG_STERAM_NO)?.DecodedVal == 1);
                        if (Expd_Msg != null)
                        {
                            itest3.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, Expd_Msg, "PRx resends payload at " + StaticHelpers.FormatTime(Expd_Msg.dStartTime, Units.SECONDS));
                        }
                        else
                        {
                            // FAIL is used here because the PTx has acknowledged the new open.
                            // From that point the missing payload is treated as the PRx's failure,
                            // not as incomplete capture.
                            itest3.UpdateTestResult(TestResult.FAIL);
                            itest3.UpdateTestDesc("[FAIL]:PRx failed to resend the payload");
                        }
                    }
                    else
                    {
                        itest3.UpdateTestResult(TestResult.INCOMPLETE);
                        itest3.UpdateTestDesc("[INC]:PTx failed to respond with S-DSR ACK to S-ADC open request to resend payload");
                    }
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.INCOMPLETE);
                    itest3.UpdateTestDesc("[INC]:PRx failed to send S-ADC open request to resend payload");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestId + " --> " + "VerifyRxResendsPayload()" + ex);
            }
            return StInd;
        }

        /// <summary>
        /// Intentionally left empty. The grouped messages passed in are not used by this test.
        /// </summary>
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
