/*
 * Runs and checks a cloak test in which the receiver reports an unexpected identifier during
 * cloaking, and the transmitter must detach and ping again. ExecuteTestcase starts MPP case 8 in
 * the PingCloak phase, drives the two coil actions through the maxSweepGain prompts and stores the
 * capture for ValidateTest. ValidateSubTest first needs the signal-strength phase, then looks for
 * an EOP with PowerTransferStatus 3 in any cloak phase. With at least five cloak phases, it
 * compares the Report packet's identifier with the last earlier Identification packet. When the
 * two differ, it follows a chain of checks: Tterminate up to the detach Shutdown, a re-ping phase
 * and the operating frequency after Shutdown. A missing step ends that chain with a failed
 * sub-test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Cloak_Phase
{
    public class MPP_PTX_CPX_CLOAK_EXIT_CLOAK_UNEXPECTED_ID : TCExecutionAbstract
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
            bool RetVal = false;
            // Paired with Stop_Service, which runs even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType defaultCoil = CoilType.Primary;
                ObjComm.startTestCase_MPP(8, defaultCoil, MPP_TestCase_Phase.PingCloak);
                // Uses the maxSweepGain variant of the user prompts for the connect and remove
                // actions.
                ObjComm.Pol_UserInteractions_maxSweepGain(TestAction.ConnectPtx, CoilType.Secondary);
                ObjComm.Pol_UserInteractions_maxSweepGain(TestAction.Remove, defaultCoil);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The capture taken after the wait becomes the single helper that ValidateTest
                // validates.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), defaultCoil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return RetVal;
        }

        public override bool ValidateTest()
        {
            bool RetVal = false;
            if (qIvalidationhelpers.Count > 0)
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return RetVal;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool RetVal = false;
            var _360Phase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +" : Verify 360khz PT phase", 1);
            var EOPSuff = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +" : Verify PRX EOP/Insufficient Power", 2);
            var _5Cloaks = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +" : Verify 5 Cloak-Ping-t-Cycle", 3);
            var Report_Identifier = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +" : Verify TPR report[PRx ID]", 4);
            var Detach_reping = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +" : Verify Detach & reping", 5);
            var tterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +" : Verify Tterminate", 5);
            var FOP = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +" : Verify FOP range after from power signal removed", 5);

            try
            {
                // The signal-strength phase must contain a Control_Error message; without it only
                // _360Phase is recorded, as a failure.
                var _360phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Signal_Strength, 0, 0, MsgType.Control_Error);
                if (_360phase != null)
                {
                    // Collects every cloak phase in capture order, which the loops and the
                    // last-index lookup below rely on.
                    var CloakPhases = QiPktData.QIPhaseControl.FindAll(x => x.PhaseType == Phase_Type.Cloak_Phase);
                    //verify EOP/insufficient power
                    foreach (var item in CloakPhases)
                    {
                        // The first cloak phase whose last EOP carries PowerTransferStatus 3,
                        // which the mapping text labels Insufficient Power, passes the check and
                        // ends the loop.
                        var qiTEST = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(item.qIMsgs, MsgType.EOP, MsgDecodedEnum.PowerTransferStatus, 3);
                        if (qiTEST != null)
                        {
                            EOPSuff.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(EOPSuff, qiTEST, "TPR EOP/Insufficient Power Packet");
                            break;
                        }
                    }
                    // With no match EOPSuff fails, and it is added on every path.
                    if (EOPSuff.TestResult != TestResult.PASS)
                        EOPSuff.UpdateTestResult(TestResult.FAIL);
                    testobj.AddTest(EOPSuff);


                    //verify 5 Cloak-t-ping cycle
                    if (CloakPhases.Count >= 5)
                    {
                        // Fewer than five cloak phases fail _5Cloaks and skip the identifier,
                        // detach and frequency checks.
                        QIMsg reportResponse = null;
                        QIPhaseControl reportPhase = null;
                        QIMsg reportPkt = null;
                        // Keeps the Report from the latest cloak phase that has one, but stops at
                        // the first Report with no response; e.g. if phase A has a report without
                        // a response, A's report is used even if B has one.
                        foreach (var item in CloakPhases)
                        {
                            QIMsg report = item.qIMsgs.Find(x => x.msgType == MsgType.Report);
                            if (report != null)
                            {
                                reportPkt = report;
                                reportResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(item.qIMsgs, reportPkt, MsgDecodedEnum.CMD);
                                reportPhase = item;
                                if (reportResponse == null)
                                    break;
                            }
                        }

                        //verifying random identifier
                        if (reportPkt != null)
                        {
                            // Looks for the last phase before the final cloak phase, by index,
                            // that holds an Identification packet.
                            var idPhase = QiPktData.QIPhaseControl.FindLast(x => x.index < CloakPhases[CloakPhases.Count - 1].index && x.qIMsgs.Find(y => y.msgType == MsgType.Identification) != null);
                            if (idPhase != null)
                            {
                                var idPkt = idPhase.qIMsgs.Find(x => x.msgType == MsgType.Identification);
                                double idIdentifier = idPkt.iMsgElements.GetMsgElement(MsgDecodedEnum.Basic_Device_identifier).DecodedVal;
                                double reportIdentifier = reportPkt.iMsgElements.GetMsgElement(CommonHelper.GetMsgDecodedEnumForReport_Identifier()).DecodedVal;
                                // The identifiers are compared as decoded doubles, and a
                                // difference is the expected PASS.
                                if (idIdentifier != reportIdentifier)
                                {
                                    Report_Identifier.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Report_Identifier, reportPkt, "PRx Report packet with different basic device identifier at cloak sequence");
                                    testobj.AddTest(Report_Identifier);

                                    // The Detach phase must follow the report's phase and contain
                                    // a Shutdown.
                                    var detachPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Detach, reportPhase.index, 0, MsgType.Shutdown);
                                    if (detachPhase != null)
                                    {
                                        QIMsg shutDown = detachPhase.qIMsgs.Find(x => x.msgType == MsgType.Shutdown);
                                        // Measured from the report's stop to the Shutdown's stop;
                                        // e.g. 5.000 and 5.020 give 0.020, which is within 0.028
                                        // and recorded as 20 ms.
                                        double tTerminateTime = shutDown.dStopTime - reportPkt.dStopTime;
                                        tterminate.UpdateTestResult(tTerminateTime <= 0.028 ? TestResult.PASS : TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tterminate, reportPkt.GlobalPktIndex, reportPkt.dStopTime, shutDown.dStopTime, "Measured Tterminate is " + StaticHelpers.FormatTime(tTerminateTime, Units.MILLI) + ", Limit[ ≤ 28]ms");
                                        testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.tterminate, reportPkt.dStopTime.ToString(), tTerminateTime * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                                        testobj.AddTest(tterminate);

                                        // A Ping phase with VOut must follow the Detach phase
                                        // before the frequency is checked.
                                        var repingPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Ping_Phase, detachPhase.index, 0, MsgType.VOut);
                                        if (repingPhase != null)
                                        {
                                            // Takes the first firmware Frequency message after the
                                            // Shutdown by message index.
                                            var freqMsg = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > shutDown.iMsgInd && x.msgType == MsgType.Frequency);
                                            if (freqMsg != null)
                                            {
                                                // Rounded to 0.1 kHz and then checked inclusively;
                                                // e.g. 128.46 becomes 128.5 and passes, while 128.56
                                                // becomes 128.6 and fails.
                                                double fop = Math.Round(freqMsg.F_operatingFreq_kHz, 1);
                                                FOP.UpdateTestResult(fop >= 127.5 && fop <= 128.5 ? TestResult.PASS : TestResult.FAIL);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(FOP, freqMsg, string.Format("Measured FOP {0}kHz Expected limit[127.5 < FOP < 128.5]kHz", fop));
                                            }
                                            else
                                            {
                                                FOP.UpdateTestResult(TestResult.FAIL);
                                                FOP.UpdateTestDesc("Frequency data not found, verify the setup & rerun");
                                            }
                                            testobj.AddTest(FOP);
                                        }
                                        else
                                        {
                                            // Detach_reping is added only on these failure paths.
                                            Detach_reping.UpdateTestResult(TestResult.FAIL);
                                            Detach_reping.UpdateTestDesc("Re_Ping not observed after Detach, verify & rerun");
                                            testobj.AddTest(Detach_reping);
                                        }
                                    }
                                    else
                                    {
                                        Detach_reping.UpdateTestResult(TestResult.FAIL);
                                        Detach_reping.UpdateTestDesc("Detach not observed after Random Identifier in Report Packet, verify & rerun");
                                        testobj.AddTest(Detach_reping);
                                    }
                                }
                                else
                                {
                                    Report_Identifier.UpdateTestResult(TestResult.FAIL);
                                    Report_Identifier.UpdateTestDesc("Randon Identiifer value in ID packet and report are same");
                                    testobj.AddTest(Report_Identifier);
                                }
                            }
                            else
                            {
                                Report_Identifier.UpdateTestResult(TestResult.FAIL);
                                Report_Identifier.UpdateTestDesc("Identification packet was not found in ID phase, verify setup and rerun");
                                testobj.AddTest(Report_Identifier);
                            }
                        }
                        else
                        {
                            Report_Identifier.UpdateTestResult(TestResult.FAIL);
                            Report_Identifier.UpdateTestDesc("PRx Report packet was not found in cloak Phase");
                            testobj.AddTest(Report_Identifier);
                        }
                    }
                    else
                    {
                        _5Cloaks.UpdateTestResult(TestResult.FAIL);
                        _5Cloaks.UpdateTestDesc("Insufficient Cloak phase sequence found, verify & rerun");
                        testobj.AddTest(_5Cloaks);
                    }
                }
                else
                {
                    _360Phase.UpdateTestDesc("PT phase was not found, verify & rerun");
                    _360Phase.UpdateTestResult(TestResult.FAIL);
                    testobj.AddTest(_360Phase);
                }
            }
            catch (Exception e)
            {
                // Logs the exception without rethrowing it, so sub-tests already added are kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_1_10_5_8_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_UNEXPECTED_ID --> ValidateSubtest()" + e);
            }
            return RetVal;
        }
    }
}
