/*
 * Runs and checks two authentication test cases for an MPP transmitter that exchange data over an
 * extended data stream, both gated by the project's AuthSupport setting. In each class,
 * ExecuteTestcase starts the service, drives the rig through user-interaction steps, waits for
 * messages and stores the capture in qIvalidationhelpers. ValidateTest then passes the first
 * stored capture to ValidateSubTest. ValidateSubTest checks the capture in a fixed order:
 * negotiation phase, the EPP_xdScrq EDS message and its response, the power transfer phase, load
 * stability, then the authentication exchange. The first class recomputes a CRC-16 over the
 * certificate and CHALLENGE_AUTH payloads and compares it with a reported CRC element. The second
 * class looks for a 0xFF3800 message followed by a 0xFF4800 message whose Request element is 4.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Extended_Data_Stream
{
    /// <summary>
    /// Checks the CRC values carried in the authentication exchange. Subtests are added to the
    /// result only as each stage is reached, so a missing stage ends the chain with a single FAIL
    /// or Error entry and no later subtests.
    /// </summary>
    public class MPP_PTX_CPX_XDATAS_CRC16_REPORT : TCExecutionAbstract
    {

        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Captures one run at the A12 coil group. It returns false on every path; the outcome is
        /// recorded in TestResultObject, and the capture is stored in qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool breturn = false;
            // Without the AuthSupport setting the case is not run and is marked Error, because
            // every later check in ValidateSubTest depends on the authentication exchange.
            bool isAuth = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AuthSupport, null);
            if (isAuth)
            {
                // Start_Service and the Stop_Service call below bracket the run, and Stop_Service
                // is reached whether or not the case is selected.
                ObjComm.Start_Service(testCase.TestId);
                // An unselected case still starts and stops the service but adds nothing to
                // qIvalidationhelpers.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // A12 is the group used for coil placement and stored with the capture; A6 is
                    // passed only to the SetLoad_Change_Freq step.
                    CoilType frequencyGroup = CoilType.A12;

                    // Starts the MPP sequence for the CRC16 report phase, then runs the two user
                    // interactions in this order: SetLoad_Change_Freq, then PlaceCoil.
                    ObjComm.startTestCase_MPP(6, frequencyGroup, MPP_TestCase_Phase.MPP_CPX_XDATAS_CRC16_REPORT, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.SetLoad_Change_Freq, CoilType.A6);
                    ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, frequencyGroup);

                    // Waits for messages, counting from the current ObjComm.iFWmsupdateCount and
                    // passing an empty StatusMessage. Getupdatedmsgs below then collects what
                    // arrived.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    // The capture is stored together with the coil group, so ValidateSubTest works
                    // on exactly this set of messages.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, frequencyGroup));
                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("This test case required Authentication support.Please update Authentication and rerun");
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
            }
            return breturn;
        }

        /// <summary>
        /// Only the first capture in qIvalidationhelpers is validated, and its subtests are
        /// attached to testCase.TestResultObject. An empty list means ExecuteTestcase stored
        /// nothing, which is reported as FAIL. It returns false on every path.
        /// </summary>
        public override bool ValidateTest()
        {
            bool breturn = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify the setup and rerun.");
            }
            return breturn;
        }

        /// <summary>
        /// Builds a nested chain of checks in which each stage runs only if the previous lookup
        /// found something; the else branch records why a lookup missed. Any exception, such as
        /// First on an empty message list, is caught and only logged, so subtests added before it
        /// stay in testobj. It returns false on every path.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool breturn = false;
            try
            {
                // The second argument numbers each subtest. These objects reach the report only if
                // a branch below adds them to testobj.
                QITestResult nego_phase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify negotiation phase", 1);
                QITestResult eds_pkt_response = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify EDS packet with response", 2);
                QITestResult PT_phase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify power transfer phase", 3);

                QITestResult Get_cert_test = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Validate Get_Certificate ", 4);
                QITestResult cert_test = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Validate Certificate ", 5);
                QITestResult Challenge_test = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Validate CHALLENGE ", 6);
                QITestResult chal_auth_test = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Validate CHALLENGE_AUTH ", 7);

                QITestResult CRC_testcase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Validate CRC value for Certificate Chain", 8);
                QITestResult CRC_2_testcase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Validate CRC value for CHALLENGE_AUTH", 9);

                QITestResult stability_testcase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify control stability", 4);
                // The authentication messages are filtered once here and reused by all four
                // validate_* calls further down.
                List<AuthMsg> auth_msgs = ObjComm.obj_MPPhelper.filterAuthMssgs(QIPktData.FWassersionMsgs, ObjComm.m_StrmSrv.AuthMsgList);

                // The negotiation phase must contain an EPP_xdScrq message; if none is found, the
                // chain stops with only the nego_phase FAIL.
                QIPhaseControl negotiation_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.QINegotiationPhase, 0, 0, MsgType.EPP_xdScrq, 0);
                if (negotiation_phase is not null)
                {
                    var QI_eds_msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(negotiation_phase.qIMsgs, MsgType.EPP_xdScrq, MsgDecodedEnum.EDS_Type);
                    if (QI_eds_msg is not null)
                    {
                        // Verify_EDS writes its verdict into eds_pkt_response first. If no
                        // response follows the EDS message, the else branch further down sets
                        // Error and a description on the same object.
                        ObjComm.obj_MPPhelper.Verify_EDS(eds_pkt_response, QI_eds_msg, 2);
                        var EDSQImedsageResponse = ObjComm.obj_MPPhelper.getEDSQImedsageResponse(negotiation_phase.qIMsgs, QI_eds_msg);
                        if (EDSQImedsageResponse is not null)
                        {
                            // The EDS subtest is added here only once a response to the EDS
                            // message has been found.
                            testobj.AddTest(eds_pkt_response);

                            // The power transfer phase is looked up with negotiation_phase.index,
                            // so it depends on the negotiation phase found above. It must contain
                            // PTx_STATIC_XC.
                            QIPhaseControl MPP_PT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.QIPowerTransferPhase, negotiation_phase.index, 0, MsgType.PTx_STATIC_XC, 0);
                            if (MPP_PT_Phase is not null)
                            {
                                // Takes the first Load_Ramp_End assertion whose index is past the
                                // first message of the power transfer phase. For example, if the
                                // phase starts at index 200, a Load_Ramp_End at 150 is ignored and
                                // one at 260 is taken. First throws on an empty list, and that
                                // exception lands in the catch below.
                                AssersionMsg? loadrampEnd = QIPktData.FWassersionMsgs.Find(x =>
                                                            x.iMsgInd > MPP_PT_Phase.qIMsgs.First().iMsgInd
                                                            && (int)x.msgType == (int)MsgType.Load_Ramp_End);
                                if (loadrampEnd is not null)
                                {
                                    // The stable point must come after the load ramp end, so with
                                    // the ramp end at 260, an IDEAL_OP assertion at 240 is
                                    // skipped.
                                    AssersionMsg? Ideal_assertion = QIPktData.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.IDEAL_OP && x.iMsgInd > loadrampEnd.iMsgInd);
                                    if (Ideal_assertion is not null)
                                    {
                                        // The XCE packet found before the IDEAL_OP assertion
                                        // anchors the window in which rectified values are
                                        // averaged. It also becomes the packet the stability
                                        // result is mapped to.
                                        var xcemsg3 = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(MPP_PT_Phase.qIMsgs, Ideal_assertion);
                                        if (xcemsg3 is not null)
                                        {
                                            double avgPout = 0, stbl_startTime_ms = 0, avgVout, avgIout, RectPower, maxPower, stbl_winLength;
                                            // The averages come from the stable window the helper
                                            // finds using the XCE packet's start time;
                                            // stbl_startTime_ms and stbl_winLength describe that
                                            // window in milliseconds.
                                            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xcemsg3.dStartTime, out avgVout, out avgIout, out avgPout, out stbl_startTime_ms, out stbl_winLength);
                                            // Only the first out value is used. Stability passes
                                            // when the average output power is strictly greater
                                            // than it, so an equal value counts as FAIL.
                                            ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out RectPower, out maxPower);
                                            stability_testcase.UpdateTestResult(avgPout > RectPower ? TestResult.PASS : TestResult.FAIL);
                                            // Maps the verdict to the XCE packet and to the span
                                            // from stbl_startTime_ms to stbl_startTime_ms plus
                                            // stbl_winLength. For example, a start of 1200 ms and
                                            // a length of 500 ms maps to 1200 through 1700 ms.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(stability_testcase, xcemsg3.GlobalPktIndex, stbl_startTime_ms, stbl_startTime_ms + stbl_winLength, (stability_testcase.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + $" at {StaticHelpers.FormatTime(stbl_startTime_ms, Units.MilliSeconds)}");
                                        }
                                        else
                                        {
                                            stability_testcase.UpdateTestDesc("XCE packet was not found before Power stabilises");
                                            stability_testcase.UpdateTestResult(TestResult.FAIL);
                                        }
                                    }
                                    else
                                    {
                                        stability_testcase.UpdateTestResult(TestResult.Error);
                                        stability_testcase.UpdateTestDesc("Stable operating point was not found after applying target load.");
                                    }
                                }
                                else
                                {
                                    stability_testcase.UpdateTestResult(TestResult.Error);
                                    stability_testcase.UpdateTestDesc("Target load was not applied.");
                                }
                                // The stability subtest is added whichever branch set it, and
                                // always before the authentication subtests.
                                testobj.AddTest(stability_testcase);

                                // All four authentication subtests are added whatever their
                                // outcome. The objects returned by validate_Certificate and
                                // validate_Auth_Challenge feed the CRC checks below; the
                                // Get_Certificate return value is not kept here.
                                ObjComm.obj_MPPhelper.validateGet_Certificate(auth_msgs, Get_cert_test, 0, false);
                                testobj.AddTest(Get_cert_test);
                                var cert = ObjComm.obj_MPPhelper.validate_Certificate(auth_msgs, cert_test);
                                testobj.AddTest(cert_test);
                                ObjComm.obj_MPPhelper.validate_Challenge(auth_msgs, Challenge_test, 0, false);
                                testobj.AddTest(Challenge_test);
                                var chal_auth = ObjComm.obj_MPPhelper.validate_Auth_Challenge(auth_msgs, chal_auth_test);
                                testobj.AddTest(chal_auth_test);
                                // The certificate CRC subtest is recorded only when
                                // validate_Certificate returned an object; otherwise nothing is
                                // reported for it.
                                if (cert is not null)
                                {
                                    // The CRC covers the whole payload, with bytes in the order
                                    // Payload holds them.
                                    ushort crc = CalculateCRC(cert.Payload.ToArray());
                                    // Logs the payload as hex. BitConverter.ToString gives
                                    // dash-separated pairs, and the replace turns each dash into a
                                    // space plus 0x, so bytes 01 AB become "01 0xAB" with no
                                    // prefix on the first byte.
                                    string hexdata = BitConverter.ToString(cert.Payload.ToArray(), 0, cert.Payload.Count);
                                    hexdata = hexdata.Replace("-", " 0x");
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Default, $"{testCase.TestId} --> {hexdata}");
                                    // The reference value comes from the first 0xFF4800 message
                                    // among the certificate's own messages that has a Request
                                    // element equal to 3.
                                    var auth_response = cert.QiMsgs.Find(x => (int)x.msgType == 0xFF4800 && x.iMsgElements.Find(y => y.msgDecoded == MsgDecodedEnum.Request && y.ParamValue == 3) is not null);
                                    if (auth_response is not null)
                                    {
                                        var respobj = auth_response.iMsgElements.GetMsgElement(MsgDecodedEnum.CRC);

                                        if (respobj is not null)
                                        {
                                            // A CRC mismatch is recorded as Error, while a missing
                                            // message or missing CRC element is recorded as FAIL.
                                            // Both the PASS and the Error verdict are mapped to
                                            // the message that carried the CRC.
                                            if (respobj.ParamValue == crc)
                                            {
                                                CRC_testcase.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(CRC_testcase, auth_response, $"Calculated CRC 0x{crc:X} from Certificate chain was matches with SADC/Close CRC value 0x{respobj.ParamValue:X}.");
                                            }
                                            else
                                            {
                                                CRC_testcase.UpdateTestResult(TestResult.Error);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(CRC_testcase, auth_response, $"Calculated CRC 0x{crc:X} from Certificate chain was mismatches with SADC/Close CRC value 0x{respobj.ParamValue:X}.");
                                            }
                                            testobj.AddTest(CRC_testcase);
                                        }
                                        else
                                        {
                                            CRC_testcase.UpdateTestResult(TestResult.FAIL);
                                            CRC_testcase.UpdateTestDesc("SADC Close parameter value was not found for Certificate sequence, verify setup and rerun");
                                            testobj.AddTest(CRC_testcase);
                                        }
                                    }
                                    else
                                    {
                                        CRC_testcase.UpdateTestResult(TestResult.FAIL);
                                        CRC_testcase.UpdateTestDesc("SADC Close was not found for Certificate sequence, verify setup and rerun");
                                        testobj.AddTest(CRC_testcase);
                                    }
                                }

                                // Runs the same check as for the certificate, applied to the
                                // CHALLENGE_AUTH payload and its own messages; this payload is not
                                // logged.
                                if (chal_auth is not null)
                                {
                                    ushort crc = CalculateCRC(chal_auth.Payload.ToArray());
                                    var auth_response = chal_auth.QiMsgs.Find(x => (int)x.msgType == 0xFF4800 && x.iMsgElements.Find(y => y.msgDecoded == MsgDecodedEnum.Request && y.ParamValue == 3) is not null);
                                    if (auth_response is not null)
                                    {
                                        var respobj = auth_response.iMsgElements.GetMsgElement(MsgDecodedEnum.CRC);

                                        if (respobj is not null)
                                        {
                                            if (respobj.ParamValue == crc)
                                            {
                                                CRC_2_testcase.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(CRC_2_testcase, auth_response, $"Calculated CRC 0x{crc:X} from CHALLENGE_AUTH matches with SADC/Close CRC value 0x{respobj.ParamValue:X}.");
                                            }
                                            else
                                            {
                                                CRC_2_testcase.UpdateTestResult(TestResult.Error);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(CRC_2_testcase, auth_response, $"Calculated CRC 0x{crc:X} from CHALLENGE_AUTH  mismatches with SADC/Close CRC value 0x{respobj.ParamValue:X}.");
                                            }
                                            testobj.AddTest(CRC_2_testcase);
                                        }
                                        else
                                        {
                                            CRC_2_testcase.UpdateTestResult(TestResult.FAIL);
                                            CRC_2_testcase.UpdateTestDesc("SADC Close parameter value was not found for CHALLENGE_AUTH sequence, verify setup and rerun");
                                            testobj.AddTest(CRC_2_testcase);
                                        }
                                    }
                                    else
                                    {
                                        CRC_2_testcase.UpdateTestResult(TestResult.FAIL);
                                        CRC_2_testcase.UpdateTestDesc("SADC Close was not found for CHALLENGE_AUTH sequence, verify setup and rerun");
                                        testobj.AddTest(CRC_2_testcase);
                                    }
                                }
                            }
                            else
                            {
                                // PT_phase is reported only when the power transfer phase is
                                // missing, and nothing after it runs.
                                PT_phase.UpdateTestResult(TestResult.FAIL);
                                PT_phase.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun");
                                testobj.AddTest(PT_phase);
                            }
                        }
                        else
                        {
                            // An EDS message found without a response is recorded as Error; no EDS
                            // message at all is recorded as FAIL in the branch below.
                            eds_pkt_response.UpdateTestResult(TestResult.Error);
                            eds_pkt_response.UpdateTestDesc("PTx failed to response for Extended data stream packet");
                            testobj.AddTest(eds_pkt_response);
                        }
                    }
                    else
                    {
                        eds_pkt_response.UpdateTestResult(TestResult.FAIL);
                        eds_pkt_response.UpdateTestDesc("PRx failed to send Extended data stream packet with QI Auth enabled");
                        testobj.AddTest(eds_pkt_response);
                    }
                }
                else
                {
                    // nego_phase is reported only on this failure, because a found negotiation
                    // phase adds no subtest of its own.
                    nego_phase.UpdateTestResult(TestResult.FAIL);
                    nego_phase.UpdateTestDesc("Negotiation phase was not found at 360kHz operating frequency. Verify setup and rerun.");
                    testobj.AddTest(nego_phase);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only written to the debug log with the test id, and testobj keeps
                // whatever subtests were already added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Default, $"{testCase.TestId} --> ValidateSubtest()" + ex);
            }
            return breturn;
        }
        /// <summary>
        /// Bitwise CRC-16 with polynomial 0x1021, start value 0xFFFF, no bit reflection and a zero
        /// final XOR, which is the CRC-16/CCITT-FALSE form. The ASCII bytes of "123456789" give
        /// 0x29B1, an empty array returns 0xFFFF, and a null array throws in the foreach.
        /// </summary>
        public ushort CalculateCRC(byte[] data)
        {
            ushort polynomial = 0x1021; // CCITT полином
            ushort initialValue = 0xFFFF; // Начальное значение
            // XOR with 0x0000 leaves the register unchanged, so the returned value is the raw
            // register.
            ushort finalXOR = 0x0000; // Конечное XOR

            ushort crc = initialValue;

            foreach (byte b in data)
            {
                // The byte is moved into the high 8 bits so the loop handles it most significant
                // bit first.
                crc ^= (ushort)(b << 8); // Сдвиг и XOR с текущим байтом

                for (int i = 0; i < 8; i++)
                {
                    if ((crc & 0x8000) != 0) // Если старший бит установлен
                    {
                        // The shift promotes the value to int, and the cast drops bit 16. For
                        // example, from 0xFFFF the shift gives 0x1FFFE, XOR with 0x1021 gives
                        // 0x1EFDF, and the cast leaves 0xEFDF.
                        crc = (ushort)((crc << 1) ^ polynomial); // Сдвиг влево и XOR с полиномом
                    }
                    else
                    {
                        // A compound shift on a ushort also truncates back to 16 bits.
                        crc <<= 1; // Только сдвиг влево
                    }
                }
            }

            crc ^= finalXOR; // Финальное XOR
            return crc;
        }
    }
    /// <summary>
    /// Checks that after Get_Certificate, the power transfer phase holds a 0xFF4800 Request 3
    /// message, then a 0xFF3800 message, then a 0xFF4800 Request 4 message followed by a valid
    /// certificate. Capture and the early stages match the CRC16 report class; only the end of
    /// ValidateSubTest differs.
    /// </summary>
    public class MPP_PTX_CPX_XDATAS_CRC16_ERROR_HANDLING : TCExecutionAbstract
    {

        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Same capture as the report class, except that startTestCase_MPP gets 7 as its first
        /// argument; the phase passed is also MPP_CPX_XDATAS_CRC16_REPORT. It returns false on
        /// every path.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool breturn = false;
            // Without the AuthSupport setting nothing is captured and the case is marked Error.
            bool isAuth = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AuthSupport, null);
            if (isAuth)
            {
                ObjComm.Start_Service(testCase.TestId);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType frequencyGroup = CoilType.A12;

                    ObjComm.startTestCase_MPP(7, frequencyGroup, MPP_TestCase_Phase.MPP_CPX_XDATAS_CRC16_REPORT, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.SetLoad_Change_Freq, CoilType.A6);
                    ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, frequencyGroup);

                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, frequencyGroup));
                }
                // Reached whether or not the case was selected, pairing with Start_Service above.
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("This test case required Authentication support.Please update Authentication and rerun");
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
            }
            return breturn;
        }

        /// <summary>
        /// Validates only the first stored capture; an empty list is reported as FAIL.
        /// </summary>
        public override bool ValidateTest()
        {
            bool breturn = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify the setup and rerun.");
            }
            return breturn;
        }

        /// <summary>
        /// Shares the stages up to stability with the report class, then follows one chain of
        /// lookups in the power transfer phase's messages, each needing a larger iMsgInd than the
        /// previous hit. Every miss in that chain adds res_cert_test with FAIL and a description.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool breturn = false;
            try
            {
                QITestResult nego_phase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify negotiation phase", 1);
                QITestResult eds_pkt_response = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify EDS packet with response", 2);
                QITestResult PT_phase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify power transfer phase", 3);

                QITestResult Get_cert_test = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Validate Get_Certificate ", 4);
                QITestResult cert_test = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Validate Certificate ", 5);
                QITestResult CRC_testcase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Error_CRC[S-DSR] in the Certificate chain", 6);
                QITestResult res_cert_test = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PTx resends Certificate", 7);

                QITestResult stability_testcase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify control stability", 4);
                List<AuthMsg> auth_msgs = ObjComm.obj_MPPhelper.filterAuthMssgs(QIPktData.FWassersionMsgs, ObjComm.m_StrmSrv.AuthMsgList);

                QIPhaseControl negotiation_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.QINegotiationPhase, 0, 0, MsgType.EPP_xdScrq, 0);
                if (negotiation_phase is not null)
                {
                    var QI_eds_msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(negotiation_phase.qIMsgs, MsgType.EPP_xdScrq, MsgDecodedEnum.EDS_Type);
                    if (QI_eds_msg is not null)
                    {
                        ObjComm.obj_MPPhelper.Verify_EDS(eds_pkt_response, QI_eds_msg, 2);
                        var EDSQImedsageResponse = ObjComm.obj_MPPhelper.getEDSQImedsageResponse(negotiation_phase.qIMsgs, QI_eds_msg);
                        if (EDSQImedsageResponse is not null)
                        {
                            testobj.AddTest(eds_pkt_response);

                            QIPhaseControl MPP_PT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.QIPowerTransferPhase, negotiation_phase.index, 0, MsgType.PTx_STATIC_XC, 0);
                            if (MPP_PT_Phase is not null)
                            {
                                AssersionMsg? loadrampEnd = QIPktData.FWassersionMsgs.Find(x =>
                                                            x.iMsgInd > MPP_PT_Phase.qIMsgs.First().iMsgInd
                                                            && (int)x.msgType == (int)MsgType.Load_Ramp_End);
                                if (loadrampEnd is not null)
                                {
                                    AssersionMsg? Ideal_assertion = QIPktData.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.IDEAL_OP && x.iMsgInd > loadrampEnd.iMsgInd);
                                    if (Ideal_assertion is not null)
                                    {
                                        var xcemsg3 = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(MPP_PT_Phase.qIMsgs, Ideal_assertion);
                                        if (xcemsg3 is not null)
                                        {
                                            double avgPout = 0, stbl_startTime_ms = 0, avgVout, avgIout, RectPower, maxPower, stbl_winLength;
                                            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xcemsg3.dStartTime, out avgVout, out avgIout, out avgPout, out stbl_startTime_ms, out stbl_winLength);
                                            ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out RectPower, out maxPower);
                                            stability_testcase.UpdateTestResult(avgPout > RectPower ? TestResult.PASS : TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(stability_testcase, xcemsg3.GlobalPktIndex, stbl_startTime_ms, stbl_startTime_ms + stbl_winLength, (stability_testcase.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + $" at {StaticHelpers.FormatTime(stbl_startTime_ms, Units.MilliSeconds)}");
                                        }
                                        else
                                        {
                                            stability_testcase.UpdateTestDesc("XCE packet was not found before Power stabilises");
                                            stability_testcase.UpdateTestResult(TestResult.FAIL);
                                        }
                                    }
                                    else
                                    {
                                        stability_testcase.UpdateTestResult(TestResult.Error);
                                        stability_testcase.UpdateTestDesc("Stable operating point was not found after applying target load.");
                                    }
                                }
                                else
                                {
                                    stability_testcase.UpdateTestResult(TestResult.Error);
                                    stability_testcase.UpdateTestDesc("Target load was not applied.");
                                }
                                testobj.AddTest(stability_testcase);

                                // The Get_Certificate return value is kept here because the index
                                // of its last message is where the following searches start. If it
                                // is null, only Get_cert_test is recorded.
                                var Get_cert = ObjComm.obj_MPPhelper.validateGet_Certificate(auth_msgs, Get_cert_test, 0, false);
                                testobj.AddTest(Get_cert_test);
                                if (Get_cert is not null)
                                {
                                    // Finds the first 0xFF4800 message with Request 3 after
                                    // Get_Certificate's last message, for example at 130 when
                                    // Get_Certificate ends at 120. Last throws if QiMsgs is empty,
                                    // and the catch only logs that.
                                    var msg_SADC_close = MPP_PT_Phase.qIMsgs.Find(x => (int)x.msgType == 0xFF4800
                                                    && x.iMsgInd > Get_cert.QiMsgs.Last().iMsgInd
                                                    && x.iMsgElements.Find(y => y.msgDecoded == MsgDecodedEnum.Request && y.ParamValue == 3) is not null);
                                    if (msg_SADC_close is not null)
                                    {
                                        // Next comes the first 0xFF3800 message after it, for
                                        // example at 135; none of its elements are checked.
                                        var msg_SDSR_err = MPP_PT_Phase.qIMsgs.Find(x => (int)x.msgType == 0xFF3800 && x.iMsgInd > msg_SADC_close.iMsgInd);
                                        if (msg_SDSR_err is not null)
                                        {
                                            // Then comes the first 0xFF4800 message with a Request
                                            // element of 4 after that, for example at 140. All
                                            // three searches look only in the power transfer
                                            // phase's messages.
                                            var res_SACD_close = MPP_PT_Phase.qIMsgs.Find(x => (int)x.msgType == 0xFF4800
                                                    && x.iMsgInd > msg_SDSR_err.iMsgInd
                                                    && x.iMsgElements.Find(y => y.msgDecoded == MsgDecodedEnum.Request && y.ParamValue == 4) is not null);
                                            if (res_SACD_close is not null)
                                            {
                                                // The Request element is read again from the found
                                                // message to decide the verdict.
                                                var queryType = res_SACD_close.iMsgElements.GetMsgElement(MsgDecodedEnum.Request);
                                                if (queryType is not null)
                                                {
                                                    // Because && stops early, validate_Certificate runs
                                                    // only when the value is 4. PASS needs both
                                                    // conditions; anything else is Error, mapped to the
                                                    // same message.
                                                    if (queryType.ParamValue == 4 && ObjComm.obj_MPPhelper.validate_Certificate(auth_msgs, cert_test) is not null)
                                                    {
                                                        res_cert_test.UpdateTestResult(TestResult.PASS);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(res_cert_test, res_SACD_close, "PTx Retried Certificate chain after receiving ERR_CRC");
                                                        testobj.AddTest(res_cert_test);
                                                    }
                                                    else
                                                    {
                                                        res_cert_test.UpdateTestResult(TestResult.Error);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(res_cert_test, res_SACD_close, "PTx failed to retry Certificate chain after receiving ERR_CRC");
                                                        testobj.AddTest(res_cert_test);
                                                    }
                                                }
                                                else
                                                {
                                                    // This FAIL is still mapped to the message that was
                                                    // found, so the report points at it.
                                                    res_cert_test.UpdateTestResult(TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(res_cert_test, res_SACD_close, "SADC request parameter was not found, Verify setup and rerun.");
                                                    testobj.AddTest(res_cert_test);
                                                }
                                            }
                                            else
                                            {
                                                res_cert_test.UpdateTestResult(TestResult.FAIL);
                                                res_cert_test.UpdateTestDesc("Response for SADC/close is not found, Verify setup and rerun.");
                                                testobj.AddTest(res_cert_test);
                                            }
                                        }
                                        else
                                        {
                                            res_cert_test.UpdateTestResult(TestResult.FAIL);
                                            res_cert_test.UpdateTestDesc("SDSR with ERR_CRC packet is not found, Verify setup and rerun.");
                                            testobj.AddTest(res_cert_test);
                                        }
                                    }
                                    else
                                    {
                                        res_cert_test.UpdateTestResult(TestResult.FAIL);
                                        res_cert_test.UpdateTestDesc("SADC/Close packet is not found, Verify setup and rerun.");
                                        testobj.AddTest(res_cert_test);
                                    }
                                }
                            }
                            else
                            {
                                PT_phase.UpdateTestResult(TestResult.FAIL);
                                PT_phase.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun");
                                testobj.AddTest(PT_phase);
                            }
                        }
                        else
                        {
                            eds_pkt_response.UpdateTestResult(TestResult.Error);
                            eds_pkt_response.UpdateTestDesc("PTx failed to response for Extended data stream packet");
                            testobj.AddTest(eds_pkt_response);
                        }
                    }
                    else
                    {
                        eds_pkt_response.UpdateTestResult(TestResult.FAIL);
                        eds_pkt_response.UpdateTestDesc("PRx failed to send Extended data stream packet with QI Auth enabled");
                        testobj.AddTest(eds_pkt_response);
                    }
                }
                else
                {
                    nego_phase.UpdateTestResult(TestResult.FAIL);
                    nego_phase.UpdateTestDesc("Negotiation phase was not found at 360kHz operating frequency. Verify setup and rerun.");
                    testobj.AddTest(nego_phase);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged with the test id, and subtests added before the
                // exception remain in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Default, $"{testCase.TestId} --> ValidateSubtest()" + ex);
            }
            return breturn;
        }
    }
}
