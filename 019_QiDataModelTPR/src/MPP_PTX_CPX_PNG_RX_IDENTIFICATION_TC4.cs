/*
 * Checks a sequence that starts with a 128 kHz power transfer ending in End Power Transfer and
 * then returns to identification. ExecuteTestcase collects one message snapshot, as in the sibling
 * test cases. ValidateSubTest anchors every lookup on the power transfer phase's index. It checks
 * the negotiation phase just before that phase for frequency-select and rep requests. It then
 * measures the time from the shutdown message to the next ping (tReping) and records it as a
 * measurement. Finally it checks the ID packet, the XID packet and the response to the
 * configuration packet in the following identification phase. A missing power transfer phase skips
 * every other check.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Linq;

namespace QiDataModelTPR
{
    namespace TestExecutionFiles.MPPTestFiles.MPP.Ping_and_Configuration_Phase
    {
        public class MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC4 : TCExecutionAbstract
        {
            public override void PreExecutionCheck()
            {
            }

            public override bool PreValidationCheck()
            {
                return true;
            }

            public override bool ExecuteTestcase()
            {
                bool m_status = false;

                //Initialize the service variable to capture the logs
                ObjComm.Start_Service(testCase.TestId);

                // Without selection, no helper is stored and ValidateTest reports RETEST with its
                // fixed description.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType primarycoil = CoilType.MPP_15W;

                    ObjComm.startTestCase_MPP(4, primarycoil, MPP_TestCase_Phase.POL_MP_6);

                    ObjComm.Pol_UserInteractions(TestAction.CHECK_MP_PTX_Present, CoilType.MP_A1);

                    ObjComm.Pol_UserInteractions(TestAction.Turn_ON_Power_Transmitter, primarycoil);

                    // The snapshot read on the next line reflects only what arrived before this
                    // wait returned.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);

                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.RX_COMP_MP, primarycoil));

                }

                ObjComm.Stop_Service(testCase.TestId);

                return m_status;
            }

            /// <summary>
            /// The method's return value is not tied to the outcome; callers must read
            /// TestResultObject for the verdict.
            /// </summary>
            public override bool ValidateTest()
            {
                bool testStatus = false;

                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.RETEST);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
                }

                return testStatus;
            }

            /// <summary>
            /// Six sub-results are prepared, but the branches below decide which of them get added;
            /// IDPktversion appears only on RETEST paths.
            /// </summary>
            public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
            {
                bool status = false;

                try
                {
                    QITestResult XIDVersion = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify 128kHz Phase", 1);
                    QITestResult IDPktversion = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Tterminate", 4);
                    QITestResult PTxIDPtime = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Treping", 3);
                    QITestResult IDPacketVersion = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID packet Major, Minor versions and Ext field", 1);
                    QITestResult XIDPktversion = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify XID selector, restricted and frequency change request bits", 2);
                    QITestResult PTxHitch = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify MPP ACK FSK pattern", 4);

                    // Every later phase lookup in this method is positioned by this phase's index,
                    // so a missing End Power Transfer phase sends everything to the final else.
                    QIPhaseControl PowerTransferPhase128 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PT128kHz, 0, 0, MsgType.End_Power_Transfer);

                    if (PowerTransferPhase128 != null)
                    {
                        // FindLast with index less than the power transfer index picks the
                        // negotiation phase closest before it. For example, with negotiation
                        // phases at indexes 3 and 7 and power transfer at 9, phase 7 is chosen.
                        QIPhaseControl NegotiationPhase128 = QIPktData.QIPhaseControl.FindLast(x => x.PhaseType == Phase_Type.PTnego && x.index < PowerTransferPhase128.index);
                        if (NegotiationPhase128 != null)
                        {
                            // The rep request is looked up only after the freqsel request is
                            // found; a missing freqsel gives RETEST without checking rep.
                            QIMsg FreqSelPacket = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegotiationPhase128.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_freqsel, 1);
                            if (FreqSelPacket != null)
                            {
                                QIMsg RepPacket = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegotiationPhase128.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_rep, 12);
                                if (RepPacket != null)
                                    XIDVersion.UpdateTestResult(TestResult.PASS);
                                else
                                {
                                    XIDVersion.UpdateTestResult(TestResult.RETEST);
                                    XIDVersion.UpdateTestDesc("128kHz Negotiation phase SRQ/rep packet was not found with expected value, verify setup and rerun");
                                }

                                // The mapping spans from the first negotiation message's start to
                                // the last power transfer message's stop. First() and Last() throw
                                // on an empty message list, which the catch block would log.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(XIDVersion, NegotiationPhase128.qIMsgs.First().GlobalPktIndex,
                                    NegotiationPhase128.qIMsgs.First().dStartTime, PowerTransferPhase128.qIMsgs.Last().dStopTime);
                            }
                            else
                            {
                                XIDVersion.UpdateTestResult(TestResult.RETEST);
                                XIDVersion.UpdateTestDesc("128kHz Negotiation phase SRQ/freqsel packet was not found, verify setup and rerun");
                            }

                            testobj.AddTest(XIDVersion, true);

                            // Shutdown and ping phases are searched from the power transfer index;
                            // both must exist before the timing is measured.
                            QIPhaseControl ShutdownPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PTshutdown, PowerTransferPhase128.index, 0, MsgType.Shutdown);
                            QIPhaseControl PingPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, PowerTransferPhase128.index, 0, MsgType.Ping);
                            if (PingPhase != null && ShutdownPhase != null)
                            {
                                // The EPT message is taken from the power transfer phase, but it
                                // only gates the timing check; tReping itself is measured from the
                                // shutdown and ping messages.
                                QIMsg EPTmsg = PowerTransferPhase128.qIMsgs.Find(x => x.msgType == MsgType.End_Power_Transfer);
                                QIMsg PingMsg = PingPhase.qIMsgs.Find(x => x.msgType == MsgType.Ping);
                                QIMsg ShutdownMsg = ShutdownPhase.qIMsgs.Find(x => x.msgType == MsgType.Shutdown);
                                if (EPTmsg != null)
                                {
                                    double treping = ObjComm.obj_MPPhelper.VerifyTimingParams(ShutdownMsg, PingMsg, MPP_TimingParam.tReping);
                                    // Both limits are inclusive. For example, 2.0 s passes, while
                                    // 1.9 s or 3.0 s fails.
                                    if (treping >= 1.92 && treping <= 2.88)
                                        PTxIDPtime.UpdateTestResult(TestResult.PASS);
                                    else
                                        PTxIDPtime.UpdateTestResult(TestResult.FAIL);

                                    // The mapping runs from the shutdown message's stop time to
                                    // the ping's start time, with the measured value and limits in
                                    // the description.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PTxIDPtime, PingMsg.GlobalPktIndex, ShutdownMsg.dStopTime, PingMsg.dStartTime,
                                        "Treping is " + StaticHelpers.FormatTime(treping, Units.SECONDS) + ", Limit[ 1.92s\u00A0≤\u00A0treping\u00A0≤\u00A02.88s]");
                                    testobj.AddTest(PTxIDPtime, true);
                                    // The measurement is recorded whether the timing passed or
                                    // failed, keyed by the ping start time as a string.
                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.treping, PingMsg.dStartTime.ToString(), treping, Measurement_Unit.Second, Measurement_Unit_Prefix.None));
                                }
                                else
                                {
                                    // The Tterminate sub-result is used only to report missing EPT
                                    // or shutdown data as RETEST.
                                    IDPktversion.UpdateTestDesc("128kHz EPT packet was not found, verify setup and rerun");
                                    IDPktversion.UpdateTestResult(TestResult.RETEST);
                                    testobj.AddTest(IDPktversion, true);
                                }
                            }
                            else
                            {
                                IDPktversion.UpdateTestDesc("Shutdown was not observed, verify setup and rerun");
                                IDPktversion.UpdateTestResult(TestResult.RETEST);
                                testobj.AddTest(IDPktversion, true);
                            }
                        }
                        else
                        {
                            XIDVersion.UpdateTestResult(TestResult.RETEST);
                            XIDVersion.UpdateTestDesc("128kHz Negotiation phase was not found");
                            testobj.AddTest(XIDVersion, true);
                        }

                        // Runs whether or not the negotiation checks succeeded, as long as the
                        // power transfer phase exists; the search starts at that phase's index.
                        QIPhaseControl IdentificationPhase360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PTyp, PowerTransferPhase128.index, 0, MsgType.SIL);
                        if (IdentificationPhase360 != null)
                        {
                            QIMsg IDPacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IdentificationPhase360.qIMsgs, MsgType.IDP, MsgDecodedEnum.ID);
                            if (IDPacket != null)
                            {
                                // Same identification-packet arguments as the TC2 and TC3 cases,
                                // written to this method's own sub-result.
                                ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(IDPacketVersion, IDPacket, 2, 0, -1, 1);
                            }
                            else
                            {
                                IDPacketVersion.UpdateTestResult(TestResult.RETEST);
                                IDPacketVersion.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
                            }

                            testobj.AddTest(IDPacketVersion, true);

                            QIMsg XIDmsg360 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IdentificationPhase360.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.Proprietary_PTxBeginShutdown);
                            if (XIDmsg360 != null)
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(XIDPktversion, XIDmsg360, 254, 0);
                            else
                            {
                                XIDPktversion.UpdateTestResult(TestResult.RETEST);
                                XIDPktversion.UpdateTestDesc("XID packet was not found. Verify setup and rerun.");
                            }

                            testobj.AddTest(XIDPktversion, true);

                            // Any response type to the configuration packet is taken; only PNU
                            // passes below, and a missing response is RETEST.
                            var ResponsePkt = ObjComm.obj_MPPhelper.GetQImessageResponse(IdentificationPhase360.qIMsgs, MsgType.Configuration);
                            if (ResponsePkt != null)
                            {
                                if (ResponsePkt.msgType == MsgType.PNU)
                                    PTxHitch.UpdateTestResult(TestResult.PASS);
                                else
                                    PTxHitch.UpdateTestResult(TestResult.FAIL);

                                // The description gives the actual response type and its start
                                // time in Units.ti, so a non-PNU FAIL shows what was sent.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PTxHitch, ResponsePkt,
                                    string.Format("PTx responded with {0} message at {1}.", ResponsePkt.msgType, StaticHelpers.FormatTime(ResponsePkt.dStartTime, Units.ti)));
                            }
                            else
                            {
                                PTxHitch.UpdateTestResult(TestResult.RETEST);
                                PTxHitch.UpdateTestDesc("Response message for configuration packet was not found. Verify setup and rerun.");
                            }

                            testobj.AddTest(PTxHitch, true);
                        }
                        else
                        {
                            IDPacketVersion.UpdateTestResult(TestResult.RETEST);
                            IDPacketVersion.UpdateTestDesc("Identification phase sequence was not found at 360kHz operating frequency. Verify setup and rerun.");
                            testobj.AddTest(IDPacketVersion, true);
                        }
                    }
                    
                    else
                    {
                        // Only sub-result 1 is reported when the power transfer phase is missing.
                        XIDVersion.UpdateTestResult(TestResult.RETEST);
                        XIDVersion.UpdateTestDesc("Power transfer phase sequence was not found at 128kHz operating frequency. Verify setup and rerun.");
                        testobj.AddTest(XIDVersion, true);
                    }

                }
                catch (Exception ex)
                {
                    // Exceptions are logged and swallowed; any sub-results or measurements added
                    // before the exception are kept.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateSubtest()" + ex);
                }

                return status;
            }
        }
    }
}
