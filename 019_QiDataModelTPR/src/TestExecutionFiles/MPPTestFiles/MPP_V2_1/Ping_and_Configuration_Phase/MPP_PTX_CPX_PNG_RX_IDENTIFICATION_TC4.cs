/*
 * Runs MPP ping-and-configuration case number 4 on a QIA12 coil and grades a trace in which a
 * 128kHz exchange ends and the transmitter later returns for identification. ExecuteTestcase
 * captures the messages into the inherited qIvalidationhelpers list, which ValidateTest reads
 * afterwards, using the first entry only. ValidateSubTest anchors everything on an MPP_Ping phase
 * containing EPT_Complete_128kHz. It checks the last ordinary ping phase before that anchor,
 * measures and records the reping time between a removal phase and a far-field ping phase after
 * it, then repeats case 3's ID, XID and configuration-response checks on a later identification
 * phase. All methods return false on every path.
 */
using System;
using AppFrameWork;
using System.Collections.Generic;
using QiDataResultsModel;
using System.Linq;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Ping_and_Configuration_Phase
{
    public class MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC4 : TCExecutionAbstract
    {
        #region Public_properties

        #endregion
        #region Private_variables
        #endregion
        #region Constructors

        #endregion
        #region Public_methods
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            bool ret = true;
            return ret;
        }
        public override bool ExecuteTestcase()
        {
            bool ret = false;
            // Started and stopped around the selection check, so unselected runs still open and
            // close the service.
            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType testCoil = CoilType.QIA12;
                // Starts the sequence for case 4 in the ping/configuration negotiation phase.
                ObjComm.startTestCase_MPP(4, testCoil, (MPP_TestCase_Phase)MPP_TestCase_Phase.MPP_PING_CFGPKT_NEGOTIATION);
                ObjComm.Pol_UserInteractions(TestAction.PS_ON, testCoil);
                ObjComm.Pol_UserInteractions(TestAction.PRx_Placement, testCoil);
                List<StatusMessageElement> messageElements = new List<StatusMessageElement>();
                // Blocks with 10 and 180 and the current firmware update count, after which
                // Getupdatedmsgs supplies the helper's messages.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(messageElements, (int)eMessageType.Information));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MSTR_PKT_PREAMBLE_PTx, testCoil));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return ret;
        }
        public override bool ValidateTest()
        {
            bool ret = false;
            // An empty list, such as after an unselected run, makes the whole case NotCompleted.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's current TestResult after the sub-tests from
                // ValidateSubTest are attached.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotCompleted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return ret;
        }

        public override  bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool ret = false;
            try
            {
                // Six result objects are prepared up front. Which of them reach testobj depends on
                // which phases and messages are found.
                QITestResult SubTestResult_128kHzPhaseverification = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify 128kHz Phase",1);
                QITestResult SubTestResult_Tterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Tterminate",4);
                QITestResult SubTestResult_Treping = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Treping",3);
                QITestResult SubTestResult_IDPkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID packet Ext field", 1);
                QITestResult SubTestResult_XIDpktFreqChngReq = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify XID selector, restricted and frequency change request bits", 2);
                QITestResult SubTestResult_MPPFSKVerification = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify MPP ACK FSK pattern",4);

                // The anchor is the first MPP_Ping phase from index 0 that holds
                // EPT_Complete_128kHz. Its index bounds the backward ping-phase search and all
                // later forward searches.
                QIPhaseControl MPPpingphase_128kHzNegotiation = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.MPP_Ping, 0, 0, MsgType.EPT_Complete_128kHz);
                if (MPPpingphase_128kHzNegotiation != null)
                {
                    // Takes the latest Ping_Phase strictly before the anchor. With ping phases at
                    // 2 and 5 and the anchor at 7, phase 5 is chosen; a ping phase at 7 or later
                    // is ignored.
                    QIPhaseControl PKK128KHzphase = QIPktData.QIPhaseControl.FindLast(x => x.PhaseType == Phase_Type.Ping_Phase && x.index < MPPpingphase_128kHzNegotiation.index);
                    if (PKK128KHzphase != null)
                    {
                        // The last End_Power_Transfer message with the completed-EPT decoding must
                        // exist before the SRQ is looked for.
                        QIMsg EPT = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(PKK128KHzphase.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.PT_EPT_PKT_COMPLETE, 1);
                        if (EPT != null)
                        {
                            // This lookup uses the same End_Power_Transfer message type, but a
                            // different decoded kind and extra argument: 12 here versus 1 above.
                            QIMsg SRQpkt = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(PKK128KHzphase.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.SRQ_144, 12);
                            // PASS needs both the EPT and the SRQ. A found EPT with no SRQ gives
                            // NotCompleted, not FAIL.
                            if (SRQpkt != null)
                                SubTestResult_128kHzPhaseverification.UpdateTestResult(TestResult.PASS);
                            else
                            {
                                SubTestResult_128kHzPhaseverification.UpdateTestResult(TestResult.NotCompleted);
                                SubTestResult_128kHzPhaseverification.UpdateTestDesc("128kHz Negotiation phase SRQ/rep packet was not found with expected value, verify setup and rerun");
                            }
                            // The mapping runs for both outcomes above. It spans from the first
                            // message of the 128kHz ping phase to the stop time of the last
                            // message in the anchor phase.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(SubTestResult_128kHzPhaseverification, PKK128KHzphase.qIMsgs.First().GlobalPktIndex, PKK128KHzphase.qIMsgs.First().dStartTime, MPPpingphase_128kHzNegotiation.qIMsgs.Last().dStopTime);
                        }
                        else
                        {
                            SubTestResult_128kHzPhaseverification.UpdateTestResult(TestResult.NotCompleted);
                            SubTestResult_128kHzPhaseverification.UpdateTestDesc("128kHz Negotiation phase SRQ/freqsel packet was not found, verify setup and rerun");
                        }
                        // Sub-test 1 is added whenever the earlier ping phase exists, whatever its
                        // outcome.
                        testobj.AddTest(SubTestResult_128kHzPhaseverification);
                        // Both phases are searched forward from the anchor index: a Removal phase
                        // holding NearField_Power_Reduction and a FAR_Field_Ping phase holding
                        // FAR_Field_Power_Reduction.
                        QIPhaseControl Rpkphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Removal, MPPpingphase_128kHzNegotiation.index, 0, MsgType.NearField_Power_Reduction);
                        QIPhaseControl Tmovephase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.FAR_Field_Ping, MPPpingphase_128kHzNegotiation.index, 0, MsgType.FAR_Field_Power_Reduction);

                        // The reping timing is attempted only when both phases exist. Otherwise
                        // the Tterminate result reports that shutdown was not observed.
                        if (Tmovephase!=null && Rpkphase!=null)
                        {
                            // The EPT_Complete_128kHz message from the anchor phase gates the
                            // timing check.
                            QIMsg EPTmsg = MPPpingphase_128kHzNegotiation.qIMsgs.Find(x => x.msgType == MsgType.EPT_Complete_128kHz);
                            QIMsg Tmovemsg = Tmovephase.qIMsgs.Find(x => x.msgType == MsgType.FAR_Field_Power_Reduction);
                            QIMsg Rpkmsg = Rpkphase.qIMsgs.Find(x => x.msgType == MsgType.NearField_Power_Reduction);
                            if (EPTmsg != null)
                            {
                                // The reping time comes from VerifyTimingParams, with the removal
                                // message first and the far-field message second.
                                double treping = ObjComm.obj_MPPhelper.VerifyTimingParams(Rpkmsg, Tmovemsg, MPP_TimingParam.tReping);
                                // The range is inclusive, 1.92 to 2.88, matching the limit text.
                                // For example, 2.40 and 2.88 pass, while 2.90 and 1.90 fail.
                                if (treping >= 1.92 && treping <= 2.88)
                                    SubTestResult_Treping.UpdateTestResult(TestResult.PASS);
                                else
                                    SubTestResult_Treping.UpdateTestResult(TestResult.FAIL);
                                // The mapping uses the far-field message's packet index and the
                                // interval from the removal message's stop to the far-field
                                // message's start. The note formats treping with Units.MICRO.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(SubTestResult_Treping, Tmovemsg.GlobalPktIndex, Rpkmsg.dStopTime, Tmovemsg.dStartTime,"Treping is "+StaticHelpers.FormatTime(treping,Units.MICRO)+", Limit[ 1.92s\u00A0≤\u00A0treping\u00A0≤\u00A02.88s]");
                                testobj.AddTest(SubTestResult_Treping);
                                // The same value is also stored as an MPP_TREPING_DELTA
                                // measurement, with the far-field start time turned into text,
                                // unit Second and prefix micro.
                                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.MPP_TREPING_DELTA, Tmovemsg.dStartTime.ToString(), treping, Measurement_Unit.Second, Measurement_Unit_Prefix.micro));
                            }
                            else
                            {
                                // An EPT missing from the anchor phase is reported through the
                                // Tterminate result, not the Treping one.
                                SubTestResult_Tterminate.UpdateTestDesc("128kHz EPT packet was not found, verify setup and rerun");
                                SubTestResult_Tterminate.UpdateTestResult(TestResult.NotCompleted);
                                testobj.AddTest(SubTestResult_Tterminate);
                            }
                        }
                        else
                        {
                            SubTestResult_Tterminate.UpdateTestDesc("Shutdown was not observed, verify setup and rerun");
                            SubTestResult_Tterminate.UpdateTestResult(TestResult.NotCompleted);
                            testobj.AddTest(SubTestResult_Tterminate);
                        }
                    }
                    else
                    {
                        // With no ping phase before the anchor, sub-test 1 is NotCompleted and the
                        // timing checks are skipped entirely.
                        SubTestResult_128kHzPhaseverification.UpdateTestResult(TestResult.NotCompleted);
                        SubTestResult_128kHzPhaseverification.UpdateTestDesc("128kHz Negotiation phase was not found");
                        testobj.AddTest(SubTestResult_128kHzPhaseverification);
                    }
                    // Runs whenever the anchor exists, regardless of the 128kHz results. The
                    // search starts at the anchor index and passes default(MsgType).
                    QIPhaseControl IDphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_Negotiation, MPPpingphase_128kHzNegotiation.index, 0, default(MsgType));
                    if (IDphase != null)
                    {
                        QIMsg IDMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IDphase.qIMsgs, MsgType.Identification, MsgDecodedEnum.ID);
                        if (IDMsg != null)
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(SubTestResult_IDPkt, IDMsg, true, ignprot: true, ignerrflag: true, mppsup: true);
                        else
                        {
                            SubTestResult_IDPkt.UpdateTestResult(TestResult.NotCompleted);
                            SubTestResult_IDPkt.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
                        }
                        // The ID sub-test is added whether it was verified or not found.
                        testobj.AddTest(SubTestResult_IDPkt);
                        // The XID is selected by the restricted decoded kind and then verified
                        // with 254 and 0.
                        QIMsg XID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IDphase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.EXT_IDENTIFICATION_PACKET_WITH_RESTRICTED);
                        if (XID != null)
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(SubTestResult_XIDpktFreqChngReq, XID, 254, 0,true,ignpartrev:true,ignmanfcode:true,ignManfDatecode:true,ignpowerclass:true,ignhwversmaj:true,ignhwversmin:true,ignfwver1:true,ignfwver2:true,ignmmpverminmax:true);
                        else
                        {
                            SubTestResult_XIDpktFreqChngReq.UpdateTestResult(TestResult.NotCompleted);
                            SubTestResult_XIDpktFreqChngReq.UpdateTestDesc("XID packet was not found. Verify setup and rerun.");
                        }
                        testobj.AddTest(SubTestResult_XIDpktFreqChngReq);
                        // Gets the message answering the Configuration message in this phase, with
                        // 0 as the last argument.
                        QIMsg MPPResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(IDphase.qIMsgs, MsgType.Configuration, 0);
                        if (MPPResponse != null)
                        {
                            // Only an MPPACK_FSK_Preamble answer passes, any other type fails, and
                            // no answer at all gives NotCompleted.
                            if (MPPResponse.msgType == MsgType.MPPACK_FSK_Preamble)
                                SubTestResult_MPPFSKVerification.UpdateTestResult(TestResult.PASS);
                            else
                                SubTestResult_MPPFSKVerification.UpdateTestResult(TestResult.FAIL);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(SubTestResult_MPPFSKVerification, MPPResponse, string.Format("PTx responded with {0} message at {1}.", MPPResponse.msgType, StaticHelpers.FormatTime(MPPResponse.dStartTime, Units.MILLI)));
                        }
                        else
                        {
                            SubTestResult_MPPFSKVerification.UpdateTestResult(TestResult.NotCompleted);
                            SubTestResult_MPPFSKVerification.UpdateTestDesc("Response message for configuration packet was not found. Verify setup and rerun.");
                        }
                        testobj.AddTest(SubTestResult_MPPFSKVerification);
                    }
                    else
                    {
                        // If the anchor exists but no later identification phase is found, the ID
                        // sub-test is NotCompleted with the 360kHz hint.
                        SubTestResult_IDPkt.UpdateTestResult(TestResult.NotCompleted);
                        SubTestResult_IDPkt.UpdateTestDesc("Identification phase sequence was not found at 360kHz operating frequency. Verify setup and rerun.");
                        testobj.AddTest(SubTestResult_IDPkt);
                    }
                }
                else
                {
                    // With no anchor phase, only the 128kHz sub-test is recorded and no later
                    // check runs.
                    SubTestResult_128kHzPhaseverification.UpdateTestResult(TestResult.NotCompleted);
                    SubTestResult_128kHzPhaseverification.UpdateTestDesc("Power transfer phase sequence was not found at 128kHz operating frequency. Verify setup and rerun.");
                    testobj.AddTest(SubTestResult_128kHzPhaseverification);
                }
            }
            catch (Exception e)
            {
                // Logged with the test id and swallowed. Anything added to testobj before the
                // throw stays.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + e);
            }
            return ret;
        }

        #endregion
    }
}
