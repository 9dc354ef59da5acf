/*
 * A Qi MPP compliance check that runs only when the receiver configuration declares authentication
 * support. ExecuteTestcase drives the tester to power transfer and stores the capture in
 * qIvalidationhelpers, and ValidateTest must run after it to read that capture. Validation walks a
 * chain of prerequisites: negotiation with an enabled data stream, the transmitter's response,
 * power transfer and target load. It then checks the authentication exchange held by the stream
 * server. For the certificate chain and CHALLENGE_AUTH it recomputes a CRC-16 over each payload
 * with CalculateCRC and compares it with the value in the matching SADC packet. Outcomes land in
 * sub-results, and every bool return is false.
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
    /// The host sets testCase, then calls ExecuteTestcase and later ValidateTest, and the capture
    /// list carries data from the first call to the second.
    /// </summary>
    public class TD_1_10_6_6_MPP_PTX_CPX_XDATAS_CRC16_REPORT : iTestCase
    {
        /// <summary>
        /// Starts null and every method dereferences it, so it must be assigned before any call. It
        /// supplies the TestId and the result object that receives every sub-result.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// ExecuteTestcase appends one helper per selected run, and ValidateTest reads only element
        /// 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Creates an empty capture list, so a run that never captures leaves ValidateTest with a
        /// zero count rather than a null list.
        /// </summary>
        public TD_1_10_6_6_MPP_PTX_CPX_XDATAS_CRC16_REPORT()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Returns false on every path. The only product of a run is the capture appended to
        /// qIvalidationhelpers.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // Without authentication support the case is marked FAIL and returns before
            // Start_Service, so no service is started and nothing is captured.
            if (!QIHelper.qIConfiguration.pRx_authSupport)
            {
                testObj.TestResultObject.UpdateTestDesc("This test case required Authentication support." +
                                                        "Please update Authentication and rerun");
                testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                return retVal;
            }
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // Unselected cases skip the capture but still reach Stop_Service, so each
            // Start_Service here is paired with a stop.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType uur_ct = CoilType.TPC700TDCR;
                // Starts MPP test 6 with the TPC700TDCR coil, running up to the power transfer
                // phase. The same coil type is used for the ping and is recorded in the helper.
                ObjComm.startTestCase_MPP(6, uur_ct,
                        MPP_TestCase_Phase.Power_Transfer_Phase, true, true);
                // The load step is requested with TPC750LRCR, while the ping below uses the test
                // coil, so the two interactions name different coil types.
                ObjComm.Pol_UserInteractions(TestAction.PERFORM_LOAD_STEP, CoilType.TPC750LRCR);
                ObjComm.Pol_UserInteractions(TestAction.INITIATE_PING, uur_ct);
                // Blocks until messages arrive, passing the firmware message count read now as the
                // baseline along with an empty status message. The capture taken next reflects
                // what arrived during this wait.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Snapshots the updated messages into one helper flagged as a mandatory subtest.
                // ValidateSubtest reads phases, assertions and messages from it.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Mandatory, uur_ct));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return retVal;
        }

        public bool ValidateTest()
        {
            bool retVal = false;
            // Reads only the first captured helper; if ExecuteTestcase returned early or the case
            // was not selected the list is empty and nothing is validated.
            if (qIvalidationhelpers.Count > 0)
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            // Returns false whatever ValidateSubtest recorded. The verdict lives in the result
            // object.
            return retVal;

        }

        /// <summary>
        /// Checks are nested so that each missing prerequisite records a single Error or FAIL
        /// sub-result and skips everything deeper. The authentication and CRC checks run only once
        /// a power transfer phase is found after negotiation. Any exception is logged and
        /// swallowed, and the sub-results added so far stay in place.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool retVal = false;
            try
            {
                // All results are built up front, but a result appears in the report only when
                // AddTest is called on it along the path taken.
                QITestResult testres_1 = new QITestResult("TD_1_10_6_6 : Verify negotiation phase", 1);
                QITestResult testres_2 = new QITestResult("TD_1_10_6_6 : Verify EDS packet with response", 2);
                QITestResult testres_3 = new QITestResult("TD_1_10_6_6 : Verify power transfer phase", 3);
                QITestResult testres_8 = new QITestResult("TD_1_10_6_6 : Validate Get_Certificate ", 4);
                QITestResult testres_9 = new QITestResult("TD_1_10_6_6 : Validate Certificate ", 5);
                QITestResult testres_10 = new QITestResult("TD_1_10_6_6 : Validate CHALLENGE ", 6);
                QITestResult testres_11 = new QITestResult("TD_1_10_6_6 : Validate CHALLENGE_AUTH ", 7);
                QITestResult testres_12 = new QITestResult("TD_1_10_6_6 : Validate CRC value for Certificate Chain", 8);
                QITestResult testres_13 = new QITestResult("TD_1_10_6_6 : Validate CRC value for CHALLENGE_AUTH", 9);
                QITestResult testres_4 = new QITestResult("TD_1_10_6_6 : Verify control stability", 4);

                // Looks for the negotiation phase, starting from index 0, that carries an
                // Enabled_Data_Streams message. A null means the capture lacks it, and only
                // testres_1 is reported.
                QIPhaseControl negotiation = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.MPP_Negotiation,
                    0, 0, MsgType.Enabled_Data_Streams);//Negotiation phase
                if (negotiation != null)
                {
                    #region Verify extended subframe
                    QIMsg eds = ObjComm.obj_MPPhelper.GetExpectedQIMessage(negotiation.qIMsgs, MsgType.Enabled_Data_Streams, MsgDecodedEnum.EDS_STREAM_TYPE);
                    if (eds != null)
                    {
                        // Verify_EDS fills testres_2 from the stream message, but testres_2 is
                        // added only once the transmitter's response is found. Otherwise it is
                        // overwritten with FAIL below.
                        ObjComm.obj_MPPhelper.Verify_EDS(testres_2, eds, 2);
                        QIMsg msg_AER = (QIMsg)ObjComm.obj_MPPhelper.getEDSQImedsageResponse(negotiation.qIMsgs, eds);
                        if (msg_AER != null)
                        {
                            testobj.AddTest(testres_2);
                            // Passing negotiation.index as the start makes the power transfer
                            // phase found one that comes after this negotiation.
                            QIPhaseControl MPP_PT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.MPP_Power_transfer_phase,
                                                                                    negotiation.index, 0, MsgType.Power_Transfer_Type);
                            if (MPP_PT_Phase != null)
                            {

                                // Takes the first load-ramp-end assertion whose message index is
                                // past the phase's first message. For example, with the phase
                                // starting at index 40 and assertions at 35 and 52, the one at 52
                                // is chosen. An empty phase message list makes First() throw, and
                                // the catch logs it.
                                var loadrampEnd = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > MPP_PT_Phase.qIMsgs.First().iMsgInd && x.msgType == AssertionMsgEnum.LOAD_RAMP_END_ASSERTED);
                                if (loadrampEnd != null)
                                {
                                    // The stability assertion must come after the ramp end, so
                                    // that the measured point reflects the applied load.
                                    AssersionMsg msgConrolSatbleAssert = QIPktData.FWassersionMsgs.Find(
                                                                                x => x.msgType == AssertionMsgEnum.CONTROL_STABLE_ASSERTED &
                                                                                x.iMsgInd > loadrampEnd.iMsgInd);
                                    if (msgConrolSatbleAssert != null)
                                    {
                                        // The XCE packet just before the stability assertion
                                        // anchors the power measurement window.
                                        var msg_XCEbeforestablepower = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(MPP_PT_Phase.qIMsgs, msgConrolSatbleAssert);
                                        if (msg_XCEbeforestablepower != null)
                                        {
                                            // Get Recitifed Power over the time  from XCEstart time for one period               
                                            double frecifiedPower = 0, fmax, fmin;
                                            // Reads the stable rectified power from that XCE start
                                            // time. fstart and fduration bound the window reported
                                            // with the result.
                                            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(msg_XCEbeforestablepower.dStartTime, out _, out _, out frecifiedPower, out double fstart, out double fduration);
                                            // Only the upper bound fmax is used, and the lower
                                            // bound is discarded.
                                            ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5d, 5, out fmax, out fmin);
                                            // Passes only when power is strictly above fmax. A
                                            // value at or below fmax gives Error, not FAIL.
                                            testres_4.UpdateTestResult(frecifiedPower > fmax ? TestResult.PASS : TestResult.Error);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testres_4,
                                                        msg_XCEbeforestablepower.GlobalPktIndex,
                                                        fstart, fstart + fduration,
                                                        (testres_4.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") +
                                                        " at " + StaticHelpers.FormatTime(fstart, Units.nSec));
                                        }
                                        else
                                        {
                                            testres_4.UpdateTestDesc("XCE packet was not found before Power stabilises", -1);
                                            testres_4.UpdateTestResult(TestResult.Error);
                                        }
                                    }
                                    else
                                    {
                                        testres_4.UpdateTestResult(TestResult.FAIL);
                                        testres_4.UpdateTestDesc("Stable operating point was not found after applying target load.", -1);
                                    }
                                }
                                else
                                {
                                    testres_4.UpdateTestResult(TestResult.FAIL);
                                    testres_4.UpdateTestDesc("Target load was not applied.", -1);
                                }
                                // Added whichever of the four branches set it, so a stability
                                // outcome is always reported once power transfer is found.
                                testobj.AddTest(testres_4);

                                // step verify auth
                                AuthMsg msg_auth = ObjComm.obj_MPPhelper.validateGet_Certificate(ObjComm.m_StrmSrv.AuthMsgList, testres_8);
                                testobj.AddTest(testres_8);

                                // The message returned here is the certificate chain whose payload
                                // feeds the CRC check below.
                                AuthMsg msg_cresp = ObjComm.obj_MPPhelper.validate_Certificate(ObjComm.m_StrmSrv.AuthMsgList, testres_9, -1, true);
                                testobj.AddTest(testres_9);

                                // Step verify auth challenge
                                AuthMsg msg_chlng = ObjComm.obj_MPPhelper.validate_Challenge(ObjComm.m_StrmSrv.AuthMsgList, testres_10);
                                testobj.AddTest(testres_10);

                                // step verify auth auth challenge
                                AuthMsg msg_authchlng = ObjComm.obj_MPPhelper.validate_Auth_Challenge(ObjComm.m_StrmSrv.AuthMsgList, testres_11, -1, true);
                                testobj.AddTest(testres_11);

                                // When no certificate message was returned, testres_12 is never
                                // added, so no CRC result appears for the chain.
                                if (msg_cresp != null)
                                {
                                    // The CRC covers the whole payload, byte by byte in order.
                                    ushort calculatedCRC = CalculateCRC(msg_cresp.Payload.ToArray());
                                    // The reported CRC travels in the SADC packet whose
                                    // respond-command element equals 3, and the first such packet
                                    // in the exchange is used.
                                    var SADC_close = msg_cresp.QiMsgs.Find(x => x.msgType == MsgType.Simultaneous_Auxilory_Data_Control
                                                                  && x.iMsgElements.Find(y => y.msgDecoded == MsgDecodedEnum.GEN_PKT_RESPOND_COMMAND
                                                                                                && y.ParamValue == 3) != null);
                                    if (SADC_close != null)
                                    {
                                        // The requested-value element holds the CRC the device
                                        // reported. If it is missing, the result is Error, not
                                        // FAIL.
                                        var crc = SADC_close.iMsgElements.GetMsgElement(MsgDecodedEnum.GEN_Requested_Value);
                                        if (crc != null)
                                        {
                                            // The values are compared as numbers. ToString("X")
                                            // prints hex without leading zeros, so 0x0A3F shows as
                                            // A3F in the text.
                                            if (crc.ParamValue == calculatedCRC)
                                            {
                                                testres_12.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testres_12, SADC_close, "Calculated CRC 0x" + calculatedCRC.ToString("X") + " from Certificate chain was matches with SADC/Close CRC value 0x" + crc.ParamValue.ToString("X") + ".");
                                                testobj.AddTest(testres_12);
                                            }
                                            else
                                            {
                                                testres_12.UpdateTestResult(TestResult.FAIL);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testres_12, SADC_close, "Calculated CRC 0x" + calculatedCRC.ToString("X") + " from Certificate chain was mismatches with SADC/Close CRC value 0x" + crc.ParamValue.ToString("X") + ".");
                                                testobj.AddTest(testres_12);
                                            }
                                        }
                                        else
                                        {
                                            testres_12.UpdateTestResult(TestResult.Error);
                                            testres_12.UpdateTestDesc("SADC Close parameter value was not found for Certificate sequence, verify setup and rerun", -1);
                                            testobj.AddTest(testres_12);
                                        }
                                    }
                                    else
                                    {
                                        testres_12.UpdateTestResult(TestResult.Error);
                                        testres_12.UpdateTestDesc("SADC Close was not found for Certificate sequence, verify setup and rerun", -1);
                                        testobj.AddTest(testres_12);
                                    }
                                }

                                // The same check for the CHALLENGE_AUTH exchange, reported in
                                // testres_13. It is skipped entirely when that validator returned
                                // null.
                                if (msg_authchlng != null)
                                {
                                    ushort calculatedCRC_auth = CalculateCRC(msg_authchlng.Payload.ToArray());
                                    var SADC_close_auth = msg_authchlng.QiMsgs.Find(x => x.msgType == MsgType.Simultaneous_Auxilory_Data_Control
                                                                  && x.iMsgElements.Find(y => y.msgDecoded == MsgDecodedEnum.GEN_PKT_RESPOND_COMMAND
                                                                                                && y.ParamValue == 3) != null);
                                    if (SADC_close_auth != null)
                                    {
                                        var crc_auth = SADC_close_auth.iMsgElements.GetMsgElement(MsgDecodedEnum.GEN_Requested_Value);
                                        if (crc_auth != null)
                                        {
                                            if (crc_auth.ParamValue == calculatedCRC_auth)
                                            {
                                                testres_13.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testres_13, SADC_close_auth, "Calculated CRC 0x" + calculatedCRC_auth.ToString("X") + " from CHALLENGE_AUTH matches with SADC/Close CRC value 0x" + crc_auth.ParamValue.ToString("X") + ".");
                                                testobj.AddTest(testres_13);
                                            }
                                            else
                                            {
                                                testres_13.UpdateTestResult(TestResult.FAIL);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testres_13, SADC_close_auth, "Calculated CRC 0x" + calculatedCRC_auth.ToString("X") + " from CHALLENGE_AUTH  mismatches with SADC/Close CRC value 0x" + crc_auth.ParamValue.ToString("X") + ".");
                                                testobj.AddTest(testres_13);
                                            }
                                        }
                                        else
                                        {
                                            testres_13.UpdateTestResult(TestResult.Error);
                                            testres_13.UpdateTestDesc("SADC Close parameter value was not found for CHALLENGE_AUTH sequence, verify setup and rerun", -1);
                                            testobj.AddTest(testres_13);
                                        }
                                    }
                                    else
                                    {
                                        testres_13.UpdateTestResult(TestResult.Error);
                                        testres_13.UpdateTestDesc("SADC Close was not found for CHALLENGE_AUTH sequence, verify setup and rerun", -1);
                                        testobj.AddTest(testres_13);
                                    }
                                }
                            }
                            else
                            {
                                // Without a power transfer phase, none of the load, authentication
                                // or CRC results are reported.
                                testres_3.UpdateTestResult(TestResult.Error);
                                testres_3.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun", -1);
                                testobj.AddTest(testres_3);
                            }

                        }
                        else
                        {
                            // The stream message was sent but no response was found, which is
                            // scored as FAIL.
                            testres_2.UpdateTestResult(TestResult.FAIL);
                            testres_2.UpdateTestDesc("PTx failed to response for Extended data stream packet");
                            testobj.AddTest(testres_2);
                        }
                    }
                    else
                    {
                        // When no stream message is found in negotiation, the result is Error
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
                // The exception is logged with the test id, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return retVal;
        }

        // CRC-CCITT (0x1021) implementation
        public ushort CalculateCRC(byte[] data)
        {
            // This polynomial, with a 0xFFFF start, a zero final XOR and no bit reflection, gives
            // the CRC-16/CCITT-FALSE variant. Its check value over the ASCII bytes "123456789" is
            // 0x29B1.
            const ushort polynomial = 0x1021;
            const ushort initialValue = 0xFFFF;
            const ushort finalXOR = 0x0000;

            // Empty input skips the loop and returns 0xFFFF.
            ushort crc = initialValue;

            foreach (byte b in data)
            {
                // Each byte is fed into the high byte of the register, most significant bit first.
                crc ^= (ushort)(b << 8);

                // One shift per bit. When the bit leaving position 15 is set, the polynomial is
                // XORed in. For example, byte 0x01 on the initial 0xFFFF gives 0xFEFF, whose top
                // bit is set, so the first step yields 0x1FDFE ^ 0x1021, truncated to 0xEDDF.
                for (int i = 0; i < 8; i++)
                {
                    // The ushort cast and the compound shift both drop bit 16, which keeps the
                    // register at 16 bits.
                    if ((crc & 0x8000) != 0)
                        crc = (ushort)((crc << 1) ^ polynomial);
                    else
                        crc <<= 1;
                }
            }

            // XOR with zero leaves the value unchanged.
            crc ^= finalXOR;

            return crc;
        }
    }
}
