/*
 * Runs the same capture and prerequisite chain as the CRC report case, but checks how the
 * transmitter handles a CRC error on the certificate chain. ExecuteTestcase runs test 7, which
 * requires authentication, and stores the capture, and ValidateTest must come after it. Once power
 * transfer and target load are checked and Get_Certificate is validated, validation looks in the
 * power transfer phase for three packets in order: an SADC with respond command 3, a later SDSR,
 * then a later SADC with respond command 4. The resend check passes only if a certificate is then
 * validated from the stream server's messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;


namespace QiDataModelTPR.MPP_Development.MPPTestCases.Extended_Data_Streams
{
    /// <summary>
    /// The host sets testCase, then calls ExecuteTestcase, then ValidateTest, and the capture list
    /// links the two calls.
    /// </summary>
    public class TD_1_10_6_7_MPP_PTX_CPX_XDATAS_CRC16_ERROR_HANDLING : iTestCase
    {
        /// <summary>
        /// Starts null and every method dereferences it, so the host must assign it before any
        /// call. It supplies the TestId and the result object.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// ExecuteTestcase appends one helper per selected run, and ValidateTest reads element 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Creates an empty capture list so that ExecuteTestcase can append without a null check.
        /// </summary>
        public TD_1_10_6_7_MPP_PTX_CPX_XDATAS_CRC16_ERROR_HANDLING()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Returns false on every path. The capture appended to qIvalidationhelpers is the only
        /// product.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // Without authentication support the case is marked FAIL before any service is
            // started, and nothing is captured.
            if (!QIHelper.qIConfiguration.pRx_authSupport)
            {
                testObj.TestResultObject.UpdateTestDesc("This test case required Authentication support." +
                                                        "Please update Authentication and rerun");
                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                return retVal;
            }
            // Paired with Stop_Service, which runs whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType uur_ct = CoilType.TPC700TDCR;
                // Starts MPP test 7 on the TPC700TDCR coil, up to the power transfer phase. The
                // coil type is also used for the ping and is stored in the helper.
                ObjComm.startTestCase_MPP(7, uur_ct,
                        MPP_TestCase_Phase.Power_Transfer_Phase, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PERFORM_LOAD_STEP, CoilType.TPC750LRCR);
                ObjComm.Pol_UserInteractions(TestAction.INITIATE_PING, uur_ct);
                // Waits using the current firmware message count as the baseline. The capture
                // below then takes the messages gathered during the wait.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Mandatory, uur_ct));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return retVal;
        }

        public bool ValidateTest()
        {
            bool retVal = false;
            // Expects ExecuteTestcase to have added a helper, and reads element 0 without checking
            // the count.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return retVal;

        }

        /// <summary>
        /// Prerequisites are nested, so each missing step records one Error or FAIL result and
        /// skips the deeper checks. Exceptions are logged and not rethrown.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool retVal = false;
            try
            {
                // Only results passed to AddTest on the path taken appear in the report.
                QITestResult testres_1 = new QITestResult("TD_1_10_6_7 : Verify negotiation phase", 1);
                QITestResult testres_2 = new QITestResult("TD_1_10_6_7 : Verify EDS packet with response", 2);
                QITestResult testres_3 = new QITestResult("TD_1_10_6_7 : Verify power transfer phase", 3);
                QITestResult testres_4 = new QITestResult("TD_1_10_6_7 : Validate Get_Certificate ", 4);
                QITestResult testres_5 = new QITestResult("TD_1_10_6_7 : Validate Certificate ", 5);
                QITestResult testres_6 = new QITestResult("TD_1_10_6_7 : Verify Error_CRC[S-DSR] in the Certificate chain", 6);
                QITestResult testres_7 = new QITestResult("TD_1_10_6_7 : Verify PTx resends Certificate", 7);
                QITestResult testres_8 = new QITestResult("TD_1_10_6_7 : Verify control stability", 4);
                
                // The negotiation phase must carry an Enabled_Data_Streams message. Otherwise only
                // testres_1 is reported.
                QIPhaseControl negotiation = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.MPP_Negotiation,
                    0, 0, MsgType.Enabled_Data_Streams);//Negotiation phase
                if (negotiation != null)
                {
                    #region Verify extended subframe
                    QIMsg eds = ObjComm.obj_MPPhelper.GetExpectedQIMessage(negotiation.qIMsgs, MsgType.Enabled_Data_Streams, MsgDecodedEnum.EDS_STREAM_TYPE);
                    if (eds != null)
                    {
                        // testres_2 is filled here but added only after the transmitter's response
                        // is found.
                        ObjComm.obj_MPPhelper.Verify_EDS(testres_2, eds, 2);
                        QIMsg msg_AER = (QIMsg)ObjComm.obj_MPPhelper.getEDSQImedsageResponse(negotiation.qIMsgs, eds);
                        if (msg_AER != null)
                        {
                            testobj.AddTest(testres_2);
                            // Searching from negotiation.index keeps the power transfer phase
                            // after this negotiation.
                            QIPhaseControl MPP_PT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.MPP_Power_transfer_phase,
                                                                                    negotiation.index, 0, MsgType.Power_Transfer_Type);
                            if (MPP_PT_Phase != null)
                            {

                                // Takes the first load-ramp-end assertion after the phase's first
                                // message. An empty phase message list makes First() throw, and
                                // the catch handles it.
                                var loadrampEnd = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > MPP_PT_Phase.qIMsgs.First().iMsgInd && x.msgType == AssertionMsgEnum.LOAD_RAMP_END_ASSERTED);
                                if (loadrampEnd != null)
                                {
                                    AssersionMsg msgConrolSatbleAssert = QIPktData.FWassersionMsgs.Find(
                                                                                x => x.msgType == AssertionMsgEnum.CONTROL_STABLE_ASSERTED &
                                                                                x.iMsgInd > loadrampEnd.iMsgInd);
                                    if (msgConrolSatbleAssert != null)
                                    {
                                        // The XCE packet just before the stability assertion sets
                                        // the start of the power window.
                                        var msg_XCEbeforestablepower = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(MPP_PT_Phase.qIMsgs, msgConrolSatbleAssert);
                                        if (msg_XCEbeforestablepower != null)
                                        {
                                            // Get Recitifed Power over the time  from XCEstart time for one period               
                                            double frecifiedPower = 0, fmax, fmin;
                                            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(msg_XCEbeforestablepower.dStartTime, out _, out _, out frecifiedPower, out double fstart, out double fduration);
                                            ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5d, 5, out fmax, out fmin);
                                            // Power strictly above fmax passes, and anything else
                                            // is Error rather than FAIL.
                                            testres_8.UpdateTestResult(frecifiedPower > fmax ? TestResult.PASS : TestResult.Error);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testres_8,
                                                        msg_XCEbeforestablepower.GlobalPktIndex,
                                                        fstart, fstart +fduration,
                                                        (testres_8.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") +
                                                        " at " + StaticHelpers.FormatTime(fstart, Units.nSec));
                                        }
                                        else
                                        {
                                            testres_8.UpdateTestDesc("XCE packet was not found before Power stabilises", -1);
                                            testres_8.UpdateTestResult(TestResult.Error);
                                        }
                                    }
                                    else
                                    {
                                        testres_8.UpdateTestResult(TestResult.FAIL);
                                        testres_8.UpdateTestDesc("Stable operating point was not found after applying target load.", -1);
                                    }
                                }
                                else
                                {
                                    testres_8.UpdateTestResult(TestResult.FAIL);
                                    testres_8.UpdateTestDesc("Target load was not applied.", -1);
                                }
                                // Reported from whichever of the four branches set it.
                                testobj.AddTest(testres_8);
                                // step verify auth
                                AuthMsg msg_auth = ObjComm.obj_MPPhelper.validateGet_Certificate(ObjComm.m_StrmSrv.AuthMsgList, testres_4);
                                testobj.AddTest(testres_4);
                                // Without a Get_Certificate exchange, none of the retry results
                                // are reported.
                                if (msg_auth != null)
                                {
                                    // find sadc thn find Error_CRC(S-DSR) in Certifcate req then verify re transmission of SADC/CR
                                    QIMsg msg_SADC_close = MPP_PT_Phase.qIMsgs.Find(x => x.msgType == MsgType.Simultaneous_Auxilory_Data_Control
                                                              && x.iMsgInd > msg_auth.QiMsgs.Last().iMsgInd
                                                              && x.iMsgElements.Find(y => y.msgDecoded == MsgDecodedEnum.GEN_PKT_RESPOND_COMMAND
                                                                                            && y.ParamValue == 3) != null);
                                    if (msg_SADC_close != null)
                                    {
                                        // Only type and order are checked here. The SDSR's
                                        // contents are not inspected.
                                        var msg_SDSR_err = MPP_PT_Phase.qIMsgs.Find(x => x.msgType == MsgType.Simultaneous_Data_Stream_Response && x.iMsgInd > msg_SADC_close.iMsgInd);
                                        if (msg_SDSR_err != null)
                                        {
                                            // The resend is recognised by an SADC whose respond
                                            // command is 4 and whose index is later than the
                                            // SDSR's.
                                            var msg_new_SADC_close = MPP_PT_Phase.qIMsgs.Find(x => x.msgType == MsgType.Simultaneous_Auxilory_Data_Control
                                                  && x.iMsgInd > msg_SDSR_err.iMsgInd
                                                  && x.iMsgElements.Find(y => y.msgDecoded == MsgDecodedEnum.GEN_PKT_RESPOND_COMMAND
                                                                                && y.ParamValue == 4) != null);
                                            if (msg_new_SADC_close != null)
                                            {
                                                // Re-reads the respond-command element from the
                                                // matched packet. A null gives Error with the packet
                                                // mapped.
                                                var reqvalue = msg_new_SADC_close.iMsgElements.GetMsgElement(MsgDecodedEnum.GEN_PKT_RESPOND_COMMAND);
                                                if (reqvalue != null)
                                                {
                                                    // The && short-circuits, so validate_Certificate
                                                    // runs only when the command is 4, and it must
                                                    // return a message for PASS.
                                                    if (reqvalue.ParamValue == 4 && ObjComm.obj_MPPhelper.validate_Certificate(ObjComm.m_StrmSrv.AuthMsgList, testres_5, -1, true) != null)
                                                    {
                                                        testres_7.UpdateTestResult(TestResult.PASS);
                                                        // The mapping ties the result to the command-4 SADC
                                                        // packet.
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testres_7, msg_new_SADC_close, "PTx Retried Certificate chain after receiving ERR_CRC");
                                                        testobj.AddTest(testres_7);
                                                    }
                                                    else
                                                    {
                                                        testres_7.UpdateTestResult(TestResult.FAIL);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testres_7, msg_new_SADC_close, "PTx failed to retry Certificate chain after receiving ERR_CRC");
                                                        testobj.AddTest(testres_7);
                                                    }
                                                }
                                                else
                                                {
                                                    testres_7.UpdateTestResult(TestResult.Error);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testres_7, msg_new_SADC_close, "SADC request parameter was not found, Verify setup and rerun.");
                                                    testobj.AddTest(testres_7);
                                                }
                                            }
                                            else
                                            {
                                                // Each missing packet in the sequence is reported as
                                                // Error, with text asking for a setup check.
                                                testres_7.UpdateTestResult(TestResult.Error);
                                                testres_7.UpdateTestDesc("Response for SADC/close is not found, Verify setup and rerun.", -1);
                                                testobj.AddTest(testres_7);
                                            }
                                        }
                                        else
                                        {
                                            testres_7.UpdateTestResult(TestResult.Error);
                                            testres_7.UpdateTestDesc("SDSR with ERR_CRC packet is not found, Verify setup and rerun.", -1);
                                            testobj.AddTest(testres_7);
                                        }
                                    }
                                    else
                                    {
                                        testres_7.UpdateTestResult(TestResult.Error);
                                        testres_7.UpdateTestDesc("SADC/Close packet is not found, Verify setup and rerun.", -1);
                                        testobj.AddTest(testres_7);
                                    }
                                }
                            }
                            else
                            {
                                // Without a power transfer phase, none of the load, authentication
                                // or retry results are reported.
                                testres_3.UpdateTestResult(TestResult.Error);
                                testres_3.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun", -1);
                                testobj.AddTest(testres_3);
                            }

                        }
                        else
                        {
                            // The stream message was sent but got no response, which is scored as
                            // FAIL.
                            testres_2.UpdateTestResult(TestResult.FAIL);
                            testres_2.UpdateTestDesc("PTx failed to response for Extended data stream packet");
                            testobj.AddTest(testres_2);
                        }
                    }
                    else
                    {
                        // No stream message was found in negotiation, which is scored as Error
                        // rather than FAIL.
                        testres_2.UpdateTestDesc("PRx failed to send Extended data stream packet with QI Auth enabled");
                        testres_2.UpdateTestResult(TestResult.Error);
                        testobj.AddTest(testres_2);
                    }
                    #endregion
                }
                else
                {
                    // A missing negotiation phase ends validation with only this Error result.
                    testres_1.UpdateTestResult(TestResult.Error);
                    testres_1.UpdateTestDesc("Negotiation phase was not found at 360kHz operating frequency. Verify setup and rerun.", -1);
                    testobj.AddTest(testres_1);
                }
            }

            catch (Exception ex)
            {
                // The exception is logged with the test id, and results added before it stay in
                // the report.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return retVal;
        }
    }
}
