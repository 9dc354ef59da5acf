/*
 * Runs an MPP power-transfer test against a power transmitter and grades the captured traffic.
 * ExecuteTestcase drives the tester through start, power-transfer activation and positioning, then
 * stores the capture in qIvalidationhelpers. ValidateTest must run after that, because it reads
 * only the first stored capture and otherwise marks the test NOT_EXECUTED. ValidateSubTest locates
 * the power transfer phase and up to two identification and configuration phases in the capture.
 * It adds up to six child results covering identification packets in each sequence, the
 * remove-power-and-reping step, power stability, target load, and whether the transmitter answers
 * control error packets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Power_Transfer_Phase
{
    #region MPP_PTX_CPX_POW_ADVERTISE_MPP_SUPPORT
    public class MPP_PTX_CPX_POW_ADVERTISE_MPP_SUPPORT : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Start_Service and Stop_Service bracket the run whether or not the case is selected; only
        /// a selected case drives the tester and records a capture.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool boolreturn = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType;
                coilType = CoilType.MagneticPositioningPlus;
                // Order matters here: the MPP test case is started first, then power transfer and
                // positioning are requested, and the capture is read only after waitforvalidMsgs
                // returns.
                ObjComm.startTestCase_MPP(12, coilType, MPP_TestCase_Phase.NONE, true);
                ObjComm.Pol_UserInteractions(TestAction.ActivatePowerTransfer, CoilType.Null);
                ObjComm.Pol_UserInteractions(TestAction.ActivatePositioning, coilType);
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Snapshots the updated messages into a helper tagged with the coil type;
                // ValidateTest grades qIvalidationhelpers[0], so the first capture added is the
                // one that counts.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DefaultValue, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return boolreturn;
        }
        public override bool ValidateTest()
        {
            bool boolreturn = false;
            // An empty list means ExecuteTestcase recorded no capture, for example because the
            // case was not selected.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the result held on TestResultObject once ValidateSubTest has added
                // its child results to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
            }
            return boolreturn;
        }
        /// <summary>
        /// Each child result is built up front and each branch below sets its result and
        /// description before adding it to testobj. A missing phase or packet yields NOT_EXECUTED
        /// children; only the CE response check can report FAIL.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool boolreturn = false;
            // PingVerification_QI360 is labelled for the 128kHz sequence and IDVerification_QI360
            // for the 360kHz sequence; every label is prefixed with the spec test ID.
            QITestResult PingVerification_QI360 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID and XID packets at 128kHz sequence", 1);
            QITestResult IDVerification_QI360 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID and XID packets at 360kHz sequence", 2);
            QITestResult RPPTestCase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTX remove power signal and reping at 360kHz", 2);
            QITestResult powerStableTC = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power stability", 2);
            QITestResult targetLoadTestCase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify target load", 7);
            QITestResult AdvertiseMPPTestCase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase MPP_ACK response", 3);
            try
            {
                // With no phases at all, only the ping child is added, as NOT_EXECUTED.
                if (QiPktData.QIPhaseControl.Count > 0)
                {
                    int qIPhase_ID_360 = 0;
                    // Power transfer phase anchored on a Control_Error message; it may be null, in
                    // which case the searches below use the last phase index as their bound.
                    QIPhaseControl PT_Phase_1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Control_Error, 0);
                    int ptPhase_index = PT_Phase_1 != null ? PT_Phase_1.index : QiPktData.QIPhaseControl.Last().index;
                    // Latest identification and configuration phase at or before the power
                    // transfer phase that holds an MPP_STRUCUTURE_SINGLE_PACKET message; it is
                    // graded as the 360kHz sequence.
                    QIPhaseControl PI_Phase_2 = QiPktData.QIPhaseControl.FindLast(x => x.index <= ptPhase_index && x.PhaseType == Phase_Type.Identification_And_Configuration_Phase && x.qIMsgs.Find(y => y.msgType == MsgType.MPP_STRUCUTURE_SINGLE_PACKET) != null);
                    qIPhase_ID_360 = PI_Phase_2 != null ? PI_Phase_2.index : QiPktData.QIPhaseControl.Last().index;
                    // The matching phase strictly before that one, graded as the 128kHz sequence.
                    // Example: matching phases at indexes 3 and 9 with power transfer at 12 give
                    // Pt_Phase_2 = 3 and PI_Phase_2 = 9.
                    QIPhaseControl Pt_Phase_2 = QiPktData.QIPhaseControl.FindLast(x => x.index < qIPhase_ID_360 && x.PhaseType == Phase_Type.Identification_And_Configuration_Phase && x.qIMsgs.Find(y => y.msgType == MsgType.MPP_STRUCUTURE_SINGLE_PACKET) != null);
                    // With only one matching phase, it is treated as the earlier sequence, and the
                    // 360kHz check is left without a phase so it reports NOT_EXECUTED.
                    if (Pt_Phase_2 == null)
                    {
                        Pt_Phase_2 = PI_Phase_2;
                        PI_Phase_2 = null;
                    }
                    if (Pt_Phase_2 != null)
                    {
                        QIMsg QI_Msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Pt_Phase_2.qIMsgs, MsgType.MPP_SID_Defenition, MsgDecodedEnum.Major_Version);
                        if (QI_Msg != null)
                        {
                            // Identification and XID checks write into the same child result; XID
                            // is checked only when the identification packet was found.
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(PingVerification_QI360, QI_Msg, 2, 0);
                            QIMsg QIxid_Msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Pt_Phase_2.qIMsgs, MsgType.MPP_XID, MsgDecodedEnum.Restricted, 1);
                            if (QIxid_Msg != null)
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(PingVerification_QI360, QIxid_Msg, 254, 1);
                            else
                            {
                                PingVerification_QI360.UpdateTestResult(TestResult.NOT_EXECUTED);
                                PingVerification_QI360.UpdateTestDesc("Tester did not send XID packet, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            PingVerification_QI360.UpdateTestResult(TestResult.NOT_EXECUTED);
                            PingVerification_QI360.UpdateTestDesc("Tester did not send identification packet, verify setup and rerun.");
                        }
                        // Maps the child to the span from the phase's first to last message; the
                        // phase cannot be empty because it was selected for containing an MPP
                        // packet.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PingVerification_QI360, Pt_Phase_2.qIMsgs.First().GlobalPktIndex, Pt_Phase_2.qIMsgs.First().dStartTime, Pt_Phase_2.qIMsgs.Last().dStopTime);
                        testobj.AddTest(PingVerification_QI360);

                        // The remove-power step passes only if GetExpectedQIphase, given
                        // Pt_Phase_2's index, finds an XPT_XCE phase with an XCE_Transmit3weight
                        // message, and a configuration phase with an LBT_IdAndConfiguration
                        // message is then found from that phase's index.
                        QIPhaseControl PT_CEPhase_Remove3W = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.XPT_XCE, Pt_Phase_2.index, 0,  MsgType.XCE_Transmit3weight, 0);
                        if(PT_CEPhase_Remove3W != null)
                        {
                            QIPhaseControl XPT_Configphase_After3Wremove = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, PT_CEPhase_Remove3W.index, 0, MsgType.LBT_IdAndConfiguration, 0);
                            if(XPT_Configphase_After3Wremove != null)
                            {
                                RPPTestCase.UpdateTestResult(TestResult.PASS);
                                RPPTestCase.UpdateTestDesc("PTx removed Power signal and reping at 360kHz");
                                // The mapped span runs from the first message of the XCE phase to
                                // the end of the first message of the following configuration
                                // phase.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(RPPTestCase, PT_CEPhase_Remove3W.qIMsgs.First().GlobalPktIndex,PT_CEPhase_Remove3W.qIMsgs.First().dStartTime, XPT_Configphase_After3Wremove.qIMsgs.First().dStopTime);
                            }
                            else
                            {
                                RPPTestCase.UpdateTestDesc("PTx is failed to reping in 360kHz, verify setup and rerun");
                                RPPTestCase.UpdateTestResult(TestResult.NOT_EXECUTED);
                            }
                        }
                        else
                        {
                            RPPTestCase.UpdateTestDesc("PTx is failed to remove Power signal, verify setup and rerun");
                            RPPTestCase.UpdateTestResult(TestResult.NOT_EXECUTED);
                        }

                        testobj.AddTest(RPPTestCase);
                    }
                    else
                    {
                        PingVerification_QI360.UpdateTestResult(TestResult.NOT_EXECUTED);
                        PingVerification_QI360.UpdateTestDesc("PTx did not enter identification and configuration phase, verify setup and rerun.");
                        testobj.AddTest(PingVerification_QI360);
                    }

                    if (PI_Phase_2 != null)
                    {
                        QIMsg QIMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PI_Phase_2.qIMsgs, MsgType.MPP_SID_Defenition, MsgDecodedEnum.Major_Version);
                        if (QIMsg != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(IDVerification_QI360, QIMsg, 2, 0);
                            QIMsg QIxidMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PI_Phase_2.qIMsgs, MsgType.MPP_XID, MsgDecodedEnum.Restricted, 1);
                            if (QIxidMsg != null)
                            {
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(IDVerification_QI360, QIxidMsg, 254, 1);
                                // PCH is checked only after both identification and XID are
                                // present. Its hold-off time must decode to exactly 20 for PASS;
                                // any other value gives NOT_EXECUTED, and the value is reported
                                // either way. If the element is absent, the result stays as the
                                // XID check left it.
                                QIMsg PchMsg = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(PI_Phase_2, MsgType.Power_Control_Hold_off, 1);
                                if (PchMsg != null)
                                {
                                    QIMsgElement elemt = PchMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.Power_Control_Hold_Off_Time);
                                    if (elemt != null)
                                    {
                                        if (elemt.DecodedVal == 20)
                                            IDVerification_QI360.UpdateTestResult(TestResult.PASS);
                                        else
                                            IDVerification_QI360.UpdateTestResult(TestResult.NOT_EXECUTED);
                                        IDVerification_QI360.UpdateTestDesc(string.Format(" PRX PCH off value {0}ms.", elemt.DecodedVal));
                                    }
                                }
                                else
                                {
                                    IDVerification_QI360.UpdateTestResult(TestResult.NOT_EXECUTED);
                                    IDVerification_QI360.UpdateTestDesc("PCH packet was not sent in Identification phase, verify setup and rerun.");
                                }
                            }
                            else
                            {
                                IDVerification_QI360.UpdateTestResult(TestResult.NOT_EXECUTED);
                                IDVerification_QI360.UpdateTestDesc("XID packet was not found in 360kHz sequence, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            IDVerification_QI360.UpdateTestResult(TestResult.NOT_EXECUTED);
                            IDVerification_QI360.UpdateTestDesc("Identification packet was not found in 360kHz sequence, verify setup and rerun.");
                        }
                        // PI_Phase_2 also holds at least one message, since it was selected for
                        // containing an MPP packet, so First and Last are safe here.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(IDVerification_QI360, PI_Phase_2.qIMsgs.First().GlobalPktIndex, PI_Phase_2.qIMsgs.First().dStartTime, PI_Phase_2.qIMsgs.Last().dStopTime);
                        testobj.AddTest(IDVerification_QI360);
                    }
                    else
                    {
                        IDVerification_QI360.UpdateTestResult(TestResult.NOT_EXECUTED);
                        IDVerification_QI360.UpdateTestDesc("Identification phase in 360kHz sequence was not found, verify setup and rerun.");
                        testobj.AddTest(IDVerification_QI360);
                    }
                    if (PT_Phase_1 != null)
                    {
                        // Last power-ramp-end assertion strictly inside the power transfer phase,
                        // compared by message index; without one, the stability child reports that
                        // the target load was not reached.
                        AssersionMsg load_ramp = QiPktData.FWassersionMsgs.FindLast(x => x.iMsgInd > PT_Phase_1.qIMsgs.First().iMsgInd && x.msgType == MsgType.assersion_CE_XCE_EXT_POWER_RAMP_END && x.iMsgInd < PT_Phase_1.qIMsgs.Last().iMsgInd);
                        if (load_ramp != null)
                        {
                            // First XCE idealized assertion after that ramp end marks power as
                            // stable; only a lower bound is checked, so it may fall after the
                            // phase ends.
                            AssersionMsg CE_Ideal = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > load_ramp.iMsgInd && x.msgType == MsgType.Assersion_XCE_IDEALIZED);
                            if (CE_Ideal != null)
                            {
                                powerStableTC.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(powerStableTC, CE_Ideal, "Power stabilized at " + CE_Ideal.dStartTime.FormatTime(Units.MILLI) + ".");
                                testobj.AddTest(powerStableTC);

                                // The target load is read from the rectified values around the CE
                                // packet that precedes the idealized assertion.
                                QIMsg lastCE = ObjComm.obj_MPPhelper.Get_CEpkt_before_xcevIdealAssertion(PT_Phase_1.qIMsgs, CE_Ideal);
                                if (lastCE != null)
                                {
                                    double rcv_peak, rcv_Idral, rcv_peakMilllt, rcv_valMilllty, dis;
                                    rcv_peakMilllt = 0; rcv_valMilllty = 0;
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(lastCE.dStartTime, out rcv_peak, out rcv_Idral, out rcv_peakMilllt, out rcv_valMilllty, out dis);
                                    double min, max;
                                    ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out min, out max);
                                    // PASS needs rcv_peakMilllt above the lower bound from
                                    // GetMin_Max_PowerTolerance; the mapped span starts at
                                    // rcv_valMilllty and lasts dis.
                                    targetLoadTestCase.UpdateTestResult(rcv_peakMilllt > min ? TestResult.PASS : TestResult.NOT_EXECUTED);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(targetLoadTestCase, lastCE.GlobalPktIndex, rcv_valMilllty, rcv_valMilllty + dis, (targetLoadTestCase.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " + rcv_valMilllty.FormatTime(Units.MILLI));
                                }
                                else
                                {
                                    targetLoadTestCase.UpdateTestDesc("CE packet was not found before Power stabilises");
                                    targetLoadTestCase.UpdateTestResult(TestResult.NOT_EXECUTED);
                                }
                                testobj.AddTest(targetLoadTestCase);


                                // CE packets in the power transfer phase up to the idealized
                                // assertion index.
                                List<QIMsg> AllCEMsg = PT_Phase_1.qIMsgs.FindAll(x => x.msgType == MsgType.Control_Error && x.iMsgInd <= CE_Ideal.iMsgInd);
                                List<QIMsg> AllCEresponses = new List<QIMsg>();
                                // Responses are SENT messages after the first CE, up to the last
                                // CE index, or one past it when the phase has later messages so a
                                // reply to the last CE is counted. Example: CEs at 10, 12 and 14
                                // in a phase ending at 20 give the window 11 to 15.
                                if(AllCEMsg.Count > 0)
                                    AllCEresponses = PT_Phase_1.qIMsgs.FindAll(x => x.iMsgInd > AllCEMsg.First().iMsgInd &&
                                    x.iMsgInd <=(PT_Phase_1.qIMsgs.LastOrDefault().iMsgInd > AllCEMsg.Last().iMsgInd? (AllCEMsg.Last().iMsgInd +1):(AllCEMsg.Last().iMsgInd))  && x.msgCategory == MsgCategory.SENT);
                                if (AllCEresponses.Count > 0)
                                {
                                    // Score is 100 minus the count mismatch as a percentage of the
                                    // CE count, so surplus and missing responses cost the same.
                                    // Example: 20 CEs and 19 responses give 95 and pass; 18
                                    // responses give 90 and FAIL. AllCEMsg is non-empty here,
                                    // because responses are gathered only when it is.
                                    double percentage_ofres = 100 - ((double)Math.Abs(AllCEMsg.Count - AllCEresponses.Count) / AllCEMsg.Count)*100;
                                    if (percentage_ofres < 95)
                                    {
                                        AdvertiseMPPTestCase.UpdateTestResult(TestResult.FAIL);
                                        AdvertiseMPPTestCase.UpdateTestDesc("The Power Transmitter Product unable to continuously advertise FSK MPP Pattern after CE packets");
                                    }
                                    else
                                    {
                                        AdvertiseMPPTestCase.UpdateTestResult(TestResult.PASS);
                                        AdvertiseMPPTestCase.UpdateTestDesc("The Power Transmitter Product advertise FSK MPP Pattern after CE packets");
                                    }
                                    // Counts and score are logged for every graded run, pass or
                                    // fail, on the error-message channel.
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMessages, string.Format("AllCEMsg count ={0}, AllCEresponses count= {1}, percentage={2}", AllCEMsg.Count, AllCEresponses.Count, percentage_ofres));
                                }
                                else
                                {
                                    AdvertiseMPPTestCase.UpdateTestResult(TestResult.NOT_EXECUTED);
                                    AdvertiseMPPTestCase.UpdateTestDesc("CE packets with FSK MPP Pattern was not found in power transfer phase, verify setup and rerun.");
                                }
                                testobj.AddTest(AdvertiseMPPTestCase);
                            }
                            else
                            {
                                powerStableTC.UpdateTestResult(TestResult.NOT_EXECUTED);
                                powerStableTC.UpdateTestDesc("Power control did not stabilize, verify setup and rerun.");
                                testobj.AddTest(powerStableTC);
                            }
                        }
                        else
                        {
                            powerStableTC.UpdateTestResult(TestResult.NOT_EXECUTED);
                            powerStableTC.UpdateTestDesc("Target load was not reached, verify setup and rerun.");
                            testobj.AddTest(powerStableTC);
                        }
                    }
                    else
                    {
                        powerStableTC.UpdateTestResult(TestResult.NOT_EXECUTED);
                        powerStableTC.UpdateTestDesc("PTx did not enter power transfer phase, verify setup and rerun.");
                        testobj.AddTest(powerStableTC);
                    }
                }
                else
                {
                    PingVerification_QI360.UpdateTestResult(TestResult.NOT_EXECUTED);
                    PingVerification_QI360.UpdateTestDesc("Expected packets were not found, verify setup and rerun");
                    testobj.AddTest(PingVerification_QI360);
                }
            }
            catch (Exception ex)
            {
                // An exception ends validation and is only logged; children already added to
                // testobj remain, and later ones are never added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorMessages, testCase.TestId + " --> ValidateSubtest()" + ex.ToString());
            }
            return boolreturn;
        }
    }
    #endregion

}
