/*
 * Runs one MPP power-transfer compliance case by driving a capture session and then grading what
 * was captured. ExecuteTestcase starts the service, asks the user to set up the load and
 * control-error traffic, waits for messages, and stores them as a QIvalidationhelper in
 * qIvalidationhelpers. ValidateTest must run after ExecuteTestcase because it reads the first
 * stored helper. ValidateSubTest then walks the captured phase list: identification at the 128 kHz
 * and 360 kHz sequences, power removal and re-ping, power stabilisation, target load, and FSK
 * responses to control-error packets. Each graded check is attached to the parent result object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using PelvoTec;
using TelroTra;
using QiDataModelTPR;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Power_Transfer_Phase
{
    /// <summary>
    /// Plugs into the TCExecutionAbstract lifecycle; its only state is the inherited ObjComm,
    /// testCase and qIvalidationhelpers.
    /// </summary>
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
        /// Results are reported through testCase.TestResultObject and the stored helper, not
        /// through the returned flag.
        /// </summary>
        public override bool ExecuteTestcase()
        {
           bool blnresult = false;

           // Stop_Service at the end runs whether or not the case is selected, so a deselected
           // case still opens and closes the service.
           ObjComm.Start_Service(testCase.TestId, null, false, 223);
           if (testCase.TestResultObject.m_IsSelected)
           {
              // The mixed coil type is reused for the setup call, the control-error prompt and the
              // stored helper, so changing it here changes all three.
              CoilType clcoillype = CoilType.PRU_Mixed;
              ObjComm.startTestCase_MPP(12, clcoillype, MPP_TestCase_Phase.Power_Transfer_Phase);         

              /***User has to provide 5W loaded send Control error packet ntimes ffffffff**/
              ObjComm.Pol_UserInteractions(TestAction.LoadedSigalStrength , CoilType.PRU_Baseline);

              // The user is prompted for the loaded signal strength with the baseline coil, and
              // for the control-error packets with the mixed coil.
              ObjComm.Pol_UserInteractions(TestAction.SendControlErrorPacketFFFFFFFF, clcoillype);

              // Collection starts after both prompts, so the capture covers the traffic produced
              // by those actions.
              ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
              // Exactly one helper is added per selected run, and ValidateTest grades only index
              // 0.
              qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs() ,ComplianceSubtestEnum.Subtest1A, clcoillype));
           }

           ObjComm.Stop_Service(testCase.TestId);
           return blnresult;
        }

        /// <summary>
        /// Grades the stored capture, or marks the whole case NOT_PERFORMED when nothing was
        /// captured, for example when the case was not selected.
        /// </summary>
        public override bool ValidateTest()
        {
            bool blnresult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that the subtests have rolled up into the parent object,
                // so that the final result is recorded through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_PERFORMED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
               
            }
            return blnresult;
        }

        /// <summary>
        /// Builds six subtests up front, but each branch adds only those it can reach. If there are
        /// no identification phases, only subTest11 is reported. If there is no power transfer
        /// phase, subTest14 is reported without subTest15 or subTest16.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool blnresult = false;

            QITestResult subTest11 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID and XID packets at 128kHz sequence", 1);
            QITestResult subTest12 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID and XID packets at 360kHz sequence", 2);
            QITestResult subTest13 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTX remove power signal and reping at 360kHz", 2);
            QITestResult subTest14 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power stability", 2);
            QITestResult subTest15 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify target load", 7);
            QITestResult subTest16 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase MPP_ACK response", 3);

            try
            {
                #region 1A

                // An empty phase list skips every phase search below and jumps to the final else.
                if (QiPktData.QIPhaseControl.Count > 0)
                {
                    int qIPhase_ID_360 = 0;
                    // Finds the power transfer phase that holds a control-error message, which is
                    // the anchor for the identification searches and the CE analysis.
                    QIPhaseControl PT_Phase_1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Control_Error, 0);
                    // When no such phase exists, the search limit falls back to the last captured
                    // phase, so the identification search covers the whole capture.
                    int ptPhase_index = PT_Phase_1 != null ? PT_Phase_1.index : QiPktData.QIPhaseControl.Last().index;

                    // Takes the latest identification phase that contains an XID packet at or
                    // before the power transfer anchor; this is treated as the 360 kHz sequence.
                    QIPhaseControl ID_Phase_360 = QiPktData.QIPhaseControl.FindLast(x => x.index <= ptPhase_index && x.PhaseType == Phase_Type.Identification_And_Configuration_Phase
                                                                                       && x.qIMsgs.Find(y => y.msgType == MsgType.Extended_Identification) != null);
                    // If nothing matched, the last phase's index is used, so the 128 kHz search
                    // below spans every phase before the last one.
                    qIPhase_ID_360 = ID_Phase_360 != null ? ID_Phase_360.index : QiPktData.QIPhaseControl.Last().index;

                    // The 128 kHz sequence is the latest qualifying identification phase strictly
                    // before the 360 kHz one. Example: qualifying phases at indices 3 and 7 with
                    // the anchor at 9 give 360 = 7 and 128 = 3.
                    QIPhaseControl ID_Phase_128 = QiPktData.QIPhaseControl.FindLast(x => x.index < qIPhase_ID_360 && x.PhaseType == Phase_Type.Identification_And_Configuration_Phase
                                                                                       && x.qIMsgs.Find(y => y.msgType == MsgType.Extended_Identification) != null);
                    // When only one qualifying phase exists (for example only index 3), it is
                    // graded as the 128 kHz sequence and the 360 kHz check is reported as not
                    // found.
                    if (ID_Phase_128 == null)
                    {
                        ID_Phase_128 = ID_Phase_360;
                        ID_Phase_360 = null;
                    }

                    if (ID_Phase_128 != null)
                    {
                        QIMsg msgIDpkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(ID_Phase_128.qIMsgs, MsgType.Identification, MsgDecodedEnum.Major_version_number);
                        if (msgIDpkt != null)
                        {
                           // The verify helpers write the outcome and description into subTest11
                           // directly; a missing packet overrides that with NOT_PERFORMED.
                           ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(subTest11, msgIDpkt, -1, -1, -1, 1);

                           QIMsg XIDpkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(ID_Phase_128.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.size, 1);
                           if (XIDpkt != null)
                           {
                              ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(subTest11, XIDpkt, 254, 1);
                           }
                           else
                           {
                              subTest11.UpdateTestResult(TestResult.NOT_PERFORMED);
                              subTest11.UpdateTestDesc("Tester did not send XID packet, verify setup and rerun.");
                           }
                        }
                        else
                        {
                           subTest11.UpdateTestResult(TestResult.NOT_PERFORMED);
                           subTest11.UpdateTestDesc("Tester did not send identification packet, verify setup and rerun.");
                        }

                        // Maps the subtest to the span from the phase's first message start to its
                        // last message stop. This assumes the phase has at least one message,
                        // which holds because the phase was matched on containing an XID.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest11, ID_Phase_128.qIMsgs.First().GlobalPktIndex, ID_Phase_128.qIMsgs.First().dStartTime, ID_Phase_128.qIMsgs.Last().dStopTime);
                        testobj.AddTest(subTest11, true);

                        // Looks for a power-removal phase with a PowerSignalRemoved message,
                        // passing the 128 kHz identification phase's index. It then looks for a
                        // 360 kHz digital-ping phase relative to that removal phase.
                        QIPhaseControl PowerRemovalPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_Removal, ID_Phase_128.index, 0, MsgType.PowerSignalRemoved, 0);
                        if (PowerRemovalPhase != null)
                        {
                            QIPhaseControl PingPhase_360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Ping_Phase, PowerRemovalPhase.index, 0, MsgType.DigitalPing360kHz, 0);
                            if (PingPhase_360 != null)
                            {
                                subTest13.UpdateTestResult(TestResult.PASS);
                                subTest13.UpdateTestDesc("PTx removed Power signal and reping at 360kHz");
                                // The mapped span runs from the removal phase's first message to
                                // the end of the first ping message.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest13, PowerRemovalPhase.qIMsgs.First().GlobalPktIndex, PowerRemovalPhase.qIMsgs.First().dStartTime, PingPhase_360.qIMsgs.First().dStopTime);
                            }
                            else
                            {
                                subTest13.UpdateTestDesc("PTx is failed to reping in 360kHz, verify setup and rerun");
                                subTest13.UpdateTestResult(TestResult.NOT_PERFORMED);
                            }
                        }
                        else
                        {
                            subTest13.UpdateTestDesc("PTx is failed to remove Power signal, verify setup and rerun");
                            subTest13.UpdateTestResult(TestResult.NOT_PERFORMED);
                        }
                        // subTest13 is reported only when a 128 kHz identification phase exists;
                        // otherwise just subTest11 is added with the missing-phase reason.
                        testobj.AddTest(subTest13, true);
                    }
                    else
                    {
                        subTest11.UpdateTestResult(TestResult.NOT_PERFORMED);
                        subTest11.UpdateTestDesc("PTx did not enter identification and configuration phase, verify setup and rerun.");
                        testobj.AddTest(subTest11, true);
                    }

                    if (ID_Phase_360 != null)
                    {
                        QIMsg msgIDpkt360 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(ID_Phase_360.qIMsgs, MsgType.Identification, MsgDecodedEnum.Major_version_number);
                        if (msgIDpkt360 != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(subTest12, msgIDpkt360, -1, -1, -1, 1);

                            QIMsg XIDpkt360 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(ID_Phase_360.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.size, 1);
                            if (XIDpkt360 != null)
                            {
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(subTest12, XIDpkt360, 254, 1);

                                // The Power Control Hold-off packet is taken from the 360 kHz
                                // identification phase, and its decoded hold-off time decides this
                                // subtest.
                                QIMsg PCHpkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(ID_Phase_360, MsgType.Power_Control_Hold_off, 1);
                                if (PCHpkt != null)
                                {
                                    QIMsgElement PCHElement = PCHpkt.iMsgElements.GetMsgElement(MsgDecodedEnum.Power_Control_Hold_Off_Time);
                                    if (PCHElement != null)
                                    {
                                        // Only an exact decoded value of 20 passes; any other
                                        // value is reported as NOT_PERFORMED with the value in the
                                        // description. If the element is missing, the result left
                                        // by the verify calls stands.
                                        if (PCHElement.DecodedVal == 20)
                                            subTest12.UpdateTestResult(TestResult.PASS);
                                        else
                                            subTest12.UpdateTestResult(TestResult.NOT_PERFORMED);
                                        subTest12.UpdateTestDesc(string.Format(" PRX PCH off value {0}ms.", PCHElement.DecodedVal));
                                    }
                                }
                                else
                                {
                                    subTest12.UpdateTestResult(TestResult.NOT_PERFORMED);
                                    subTest12.UpdateTestDesc("PCH packet was not sent in Identification phase, verify setup and rerun.");
                                }
                            }
                            else
                            {
                                subTest12.UpdateTestResult(TestResult.NOT_PERFORMED);
                                subTest12.UpdateTestDesc("XID packet was not found in 360kHz sequence, verify setup and rerun.");
                            }
                        }
                        else
                        {
                            subTest12.UpdateTestResult(TestResult.NOT_PERFORMED);
                            subTest12.UpdateTestDesc("Identification packet was not found in 360kHz sequence, verify setup and rerun.");
                        }

                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest12, ID_Phase_360.qIMsgs.First().GlobalPktIndex, ID_Phase_360.qIMsgs.First().dStartTime, ID_Phase_360.qIMsgs.Last().dStopTime);
                        testobj.AddTest(subTest12, true);
                    }
                    else
                    {
                        subTest12.UpdateTestResult(TestResult.NOT_PERFORMED);
                        subTest12.UpdateTestDesc("Identification phase in 360kHz sequence was not found, verify setup and rerun.");
                        testobj.AddTest(subTest12, true);
                    }

                    // Subtests 14 to 16 depend on the power transfer phase found at the start;
                    // without it only subTest14 is reported.
                    if (PT_Phase_1 != null)
                    {
                        // Takes the last load-ramp-end assertion strictly between the first and
                        // last message indices of the power transfer phase.
                        AssersionMsg loadRampEnd = QiPktData.FWassersionMsgs.FindLast(x => x.iMsgInd > PT_Phase_1.qIMsgs.First().iMsgInd && x.msgType == MsgType.FSKMPPLoadRampEnd
                                                                                     && x.iMsgInd < PT_Phase_1.qIMsgs.Last().iMsgInd);
                        if (loadRampEnd != null)
                        {
                            // Takes the first xCEV_ideal assertion after that ramp end. This
                            // search is not limited to the phase, so an assertion after the phase
                            // still counts as stabilisation.
                            AssersionMsg ce_ideal = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > loadRampEnd.iMsgInd && x.msgType == MsgType.xCEV_ideal);
                            if (ce_ideal != null)
                            {
                                subTest14.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest14, ce_ideal, "Power stabilized at " + StaticHelpers.FormatTime(ce_ideal.dStartTime, Units.mSec) + ".");
                                testobj.AddTest(subTest14, true);

                                // Takes the control-error packet that precedes the stabilisation
                                // assertion; its start time anchors the rectified-value
                                // measurement.
                                QIMsg ce5W = ObjComm.obj_MPPhelper.Get_CEpkt_before_xcevIdealAssertion(PT_Phase_1.qIMsgs, ce_ideal);
                                if (ce5W != null)
                                {
                                    double dVoltage, dCurrent, dMinPower, dMaxPower;
                                    double dPower = 0;
                                    double dStartTime = 0;
                                    double dDuration;
                                    // Reads the stable rectified voltage, current and power around
                                    // the CE packet, along with the window start and duration that
                                    // are used for the mapping below.
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(ce5W.dStartTime, out dVoltage, out dCurrent, out dPower, out dStartTime, out dDuration, "");
                                    ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out dMinPower, out dMaxPower);

                                    // Passes only when the measured power is strictly above the
                                    // lower tolerance bound; a value equal to the bound is
                                    // NOT_PERFORMED.
                                    subTest15.UpdateTestResult(dPower > dMinPower ? TestResult.PASS : TestResult.NOT_PERFORMED);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTest15, ce5W.GlobalPktIndex, dStartTime, dStartTime + dDuration,
                                        (subTest15.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " + StaticHelpers.FormatTime(dStartTime, Units.mSec));
                                }
                                else
                                {
                                    subTest15.UpdateTestDesc("CE packet was not found before Power stabilises");
                                    subTest15.UpdateTestResult(TestResult.NOT_PERFORMED);
                                }
                                testobj.AddTest(subTest15, true);

                                // Counts every control-error packet in the power transfer phase up
                                // to and including the stabilisation assertion's index.
                                List<QIMsg> AllCEMsg = PT_Phase_1.qIMsgs.FindAll(x => x.msgType == MsgType.Control_Error && !(x.iMsgInd > ce_ideal.iMsgInd));
                                List<QIMsg> AllCEresponses = new List<QIMsg>();
                                if (AllCEMsg.Count > 0)
                                {
                                    // Collects FSK messages after the first CE packet, up to the
                                    // last CE packet's index plus one when the phase continues
                                    // past it, so that the reply to the last CE is included. If
                                    // the phase ends at the last CE, the window stops at that
                                    // index.
                                    AllCEresponses = PT_Phase_1.qIMsgs.FindAll(x => x.iMsgInd > AllCEMsg.First().iMsgInd
                                        && x.iMsgInd <= (PT_Phase_1.qIMsgs.LastOrDefault().iMsgInd > AllCEMsg.Last().iMsgInd ? AllCEMsg.Last().iMsgInd + 1 : AllCEMsg.Last().iMsgInd)
                                        && x.msgCategory == MsgCategory.FSK);
                                }

                                // Responses are only collected when CE packets exist, so reaching
                                // the ratio guarantees a non-zero CE count for the division.
                                if (AllCEresponses.Count > 0)
                                {
                                    // Scores how close the response count is to the CE count, in
                                    // either direction. Example: 20 CE packets and 19 responses
                                    // gives 100 - 1/20*100 = 95, which passes. 18 responses gives
                                    // 90, which fails. 22 responses also gives 90.
                                    double percentage = 100 - (double)Math.Abs(AllCEMsg.Count - AllCEresponses.Count) / AllCEMsg.Count * 100;
                                    if (percentage < 95)
                                    {
                                        subTest16.UpdateTestResult(TestResult.FAIL);
                                        subTest16.UpdateTestDesc("The Power Transmitter Product unable to continuously advertise FSK MPP Pattern after CE packets");
                                    }
                                    else
                                    {
                                        subTest16.UpdateTestResult(TestResult.PASS);
                                        subTest16.UpdateTestDesc("The Power Transmitter Product advertise FSK MPP Pattern after CE packets");
                                    }
                                    // Logs the raw counts and percentage, which is the only record
                                    // of how a borderline pass or fail was reached.
                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("AllCEMsg count ={0}, AllCEresponses count= {1}, percentage={2}", AllCEMsg.Count, AllCEresponses.Count, percentage));
                                }
                                else
                                {
                                    subTest16.UpdateTestResult(TestResult.NOT_PERFORMED);
                                    subTest16.UpdateTestDesc("CE packets with FSK MPP Pattern was not found in power transfer phase, verify setup and rerun.");
                                }
                                testobj.AddTest(subTest16, true);
                            }
                            else
                            {
                                subTest14.UpdateTestResult(TestResult.NOT_PERFORMED);
                                subTest14.UpdateTestDesc("Power control did not stabilize, verify setup and rerun.");
                                testobj.AddTest(subTest14, true);
                            }
                        }
                        else
                        {
                            subTest14.UpdateTestResult(TestResult.NOT_PERFORMED);
                            subTest14.UpdateTestDesc("Target load was not reached, verify setup and rerun.");
                            testobj.AddTest(subTest14, true);
                        }
                    }
                    else
                    {
                        subTest14.UpdateTestResult(TestResult.NOT_PERFORMED);
                        subTest14.UpdateTestDesc("PTx did not enter power transfer phase, verify setup and rerun.");
                        testobj.AddTest(subTest14, true);
                    }
                }
                else
                {
                    subTest11.UpdateTestResult(TestResult.NOT_PERFORMED);
                    subTest11.UpdateTestDesc("Expected packets were not found, verify setup and rerun");
                    testobj.AddTest(subTest11, true);
                }

                #endregion
            }
            catch (Exception ex)
            {
                // An exception stops the grading where it occurred; subtests already added to
                // testobj stay attached, and the error is only written to the debug log.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return blnresult;
        }
    }
}
