/*
 * Runs and judges the EPT/ov variant of the end-power case. The tester sends an end-power packet,
 * and the transmitter under test must detach within 60 and wait at least 1 before its next ping.
 * ExecuteTestcase runs the hardware session and stores captured messages in qIvalidationhelpers;
 * ValidateTest, called afterwards, passes the first of them to ValidateSubTest. ValidateSubTest
 * adds packet, shutdown and next-ping sub-results to the case result. AddStatusMsgs builds the
 * prompt that waitforvalidMsgs shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using static AppFrameWork.StaticHelpers;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Test case that expects a decoded reconfiguration value of 4 and measures the next ping
    /// against a limit of 1.
    /// </summary>
    class TEST_PTX_CPX_POW_SXF_EPT_003 : TCExecutionAbstract
    {
        /// <summary>
        /// Stop_Service always runs, so each Start_Service is paired with a stop. An unselected
        /// case skips the hardware steps and adds no helper, which makes ValidateTest fail with the
        /// capture message.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool isTestExecuted = false;
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> structformatconv = new List<byte>();
                // The encoded bytes for this case identifier are the configuration list passed to
                // StartTestCase_V_1_3; the final argument 5 is passed as is.
                structformatconv = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.CPX_POW_SXF_EPT_003, -1);
                ObjComm.StartTestCase_V_1_3((int)AWG.AWG_44, CoilType.BigCoil, SectionID.SectionID_6_2_1, false, true, structformatconv, false, -1, true, 5);
                // Coil-temperature input is requested before power is started, both on the big
                // coil.
                ObjComm.Pol_UserInteractions(TestAction.UserInput_CoilTemp, CoilType.BigCoil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Start_Power, CoilType.BigCoil, true, true, false);
                // Waits for captured messages while showing the AddStatusMsgs prompt for the
                // end-power packet.
                ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateSubTest reads only this snapshot, filed under subtest TC_1_3_3_S_1_1 for
                // the big coil.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TC_1_3_3_S_1_1, CoilType.BigCoil));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return isTestExecuted;
        }

        /// <summary>
        /// Validates only the first helper. With none, it fails the case and skips ValidateSubTest.
        /// </summary>
        public override bool ValidateTest()
        {
            bool isValidated = false;
            if (qIvalidationhelpers.Count > 0)
            {
                isValidated = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies, through UpdateTestResult, the result the object holds after the
                // sub-results were added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return isValidated;
        }

        /// <summary>
        /// The packet check gates everything: without the configuration phase or its end-power
        /// packet, only a failing packet sub-result is added. A missing tracking phase makes both
        /// later sub-results NotTested. Exceptions are logged, and earlier sub-results stay on
        /// qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isValidated = false;
            try
            {
                QITestResult eptTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/ov packet", 1);
                QITestResult T_nextpingMeasureMent = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_nextping", 2);
                QITestResult T_Shudown = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure Shutdown time", 3);

                double MeasuredT_nextping = 0;
                // Finds the identification and configuration phase containing a tester info
                // packet.
                QIPhaseControl CfgPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.TxInfoPkt);
                if (CfgPhase != null)
                {
                    // The latest info packet in that phase is taken as the end-power packet. Its
                    // stop time is where the next-ping interval begins.
                    QIMsg eptmessage = CfgPhase.qIMsgs.FindAll(x => x.msgType == MsgType.TxInfoPkt).Last();
                    if (eptmessage != null)
                    {
                        QIMsgElement decodedElement = ObjComm.objhelper.GetQIdecodedElement(eptmessage.iMsgElements, MsgDecodedEnum.Reconfigineeringmsg);

                        ModuleHelperTPR.Map_TestResult_Index_Timing(eptTestResult, eptmessage.GlobalPktIndex, eptmessage.dStartTime, eptmessage.dStopTime);

                        // A decoded value of 4 passes; any other value fails the packet check, and
                        // the later checks continue.
                        if (decodedElement.ParamValue == 4)
                        {
                            eptTestResult.UpdateTestResult(TestResult.PASS);
                            eptTestResult.UpdateTestDesc("Tester sent EPT/ov data packet at " + eptmessage.dStartTime.FormatTime(Units.MILLI));
                        }
                        else
                        {
                            eptTestResult.UpdateTestResult(TestResult.FAIL);
                            eptTestResult.UpdateTestDesc("Tester unable to send EPT/ov data packet");
                        }
                        qITest.AddTest(eptTestResult, true);
                        // The tracking phase is looked up using the configuration phase's index;
                        // its presence decides the two remaining checks.
                        QIPhaseControl TrackingPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Track_SearchConnect, CfgPhase.index);
                        if (TrackingPhase != null)
                        {
                            // Finds the first tracking message of type 4066 and the configuration
                            // packet before it, by that message's index.
                            QIMsg qimessage = TrackingPhase.qIMsgs.Find(x => (int)x.msgType == 4066);
                            QIMsg cfgmessage = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.Reconfigineering, 0, qimessage.iMsgInd);
                            // The shutdown sub-result is tagged with the configuration packet's
                            // index, the tracking message's start and the configuration packet's
                            // start.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(T_Shudown, cfgmessage.GlobalPktIndex, qimessage.dStartTime, cfgmessage.dStartTime);

                            // Example: 30.2 − 10.0 = 20.2, which passes; anything over 60 fails.
                            double Timediff = (qimessage.dStartTime - cfgmessage?.dStartTime) ?? 0;

                            if (Timediff > 60)
                            {
                                T_Shudown.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                T_Shudown.UpdateTestResult(TestResult.FAIL);
                            }
                            else
                            {
                                T_Shudown.UpdateTestResult(TestResult.PASS);
                                T_Shudown.UpdateTestDesc("BSUT detached within 1min after the start of CFG packet.");
                            }

                            qITest.AddTest(T_Shudown, true);
                        }
                        else
                        {
                            T_Shudown.UpdateTestResult(TestResult.NotTested);
                            T_Shudown.UpdateTestDesc("Power transmitter failed to detach");
                            qITest.AddTest(T_Shudown, true);
                        }
                        // The next ping is searched for from the first tracking message's stop
                        // time, on measurement channel 1. There is no search without a tracking
                        // phase.
                        QIMsg nextping = TrackingPhase != null
                            ? ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, TrackingPhase.qIMsgs.First().dStopTime, MeasurementChannels.MeasurementChannel1, 0.07)
                            : null;

                        if (nextping != null)
                        {
                            // Example: an EPT stop of 12.0 and a ping start of 13.4 give 1.4,
                            // which passes and is recorded as 1400 with the milli prefix. A value
                            // under 1 is marked NotTested, not FAIL.
                            MeasuredT_nextping = nextping.dStartTime - eptmessage.dStopTime;

                            if (MeasuredT_nextping >= 1)
                                T_nextpingMeasureMent.UpdateTestResult(TestResult.PASS);
                            else T_nextpingMeasureMent.UpdateTestResult(TestResult.NotTested);

                            T_nextpingMeasureMent.UpdateTestDesc("Measured T_nextping is " + MeasuredT_nextping.FormatTime(Units.MILLI) + ", Limit : >=1s");
                            // Tagged with the next ping's packet index and spans from the EPT stop
                            // to the ping start.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(T_nextpingMeasureMent, nextping.GlobalPktIndex, eptmessage.dStopTime, nextping.dStartTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_nextping, eptmessage?.dStopTime.ToString(), MeasuredT_nextping * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.mili));

                        }
                        else
                        {

                            // No ping was found, so the interval is estimated from the recorded
                            // timeline.
                            if (TrackingPhase != null)
                            {
                                double counttimeDiff = -1;
                                // Timestamp of the last RTDataStore_Rect sample, divided down for
                                // comparison with message times.
                                double timediff = (AppFrameWork.FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp / 100000000.0);
                                AssersionMsg checkForTrackingPhaseAfterOEM = qIvalidationhelper.FWassersionMsgs.Find(x => x.testStatus == TestStatus.TrackingPower);

                                if (checkForTrackingPhaseAfterOEM != null)
                                {
                                    // The timediff terms cancel, leaving the TrackingPower
                                    // assertion's start minus the EPT stop. For example, 14.0 −
                                    // 12.5 = 1.5, which passes. Without the assertion, the end of
                                    // capture is used.
                                    counttimeDiff = timediff - (timediff - checkForTrackingPhaseAfterOEM.dStartTime) - eptmessage.dStopTime; //if time diff between last vrect and EPT > 1
                                }
                                else
                                {
                                    counttimeDiff = timediff - eptmessage.dStopTime; //if time diff between last vrect and EPT > 1
                                }

                                // On this estimated path a value under 1 fails, unlike the
                                // found-ping path.
                                if (counttimeDiff >= 1)
                                {
                                    T_nextpingMeasureMent.UpdateTestResult(TestResult.PASS);
                                    T_nextpingMeasureMent.UpdateTestDesc("T_nextping is > 1sec");
                                }
                                else
                                {
                                    T_nextpingMeasureMent.UpdateTestResult(TestResult.FAIL);
                                    T_nextpingMeasureMent.UpdateTestDesc("BSUT could not enter next ping with 4V(pk-pk) after last EPT packet");
                                }
                                // On this path the recorded value is counttimeDiff.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_nextping, eptmessage?.dStopTime.ToString(), counttimeDiff * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.mili));
                            }
                            else
                            {
                                T_nextpingMeasureMent.UpdateTestResult(TestResult.NotTested);
                                T_nextpingMeasureMent.UpdateTestDesc("Power transmitter failed to detach");
                            }
                        }
                        // Added on every path past the packet check, NotTested included.
                        qITest.AddTest(T_nextpingMeasureMent, true);

                    }
                    else
                    {
                        eptTestResult.UpdateTestResult(TestResult.FAIL);
                        eptTestResult.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.");
                        qITest.AddTest(eptTestResult, true);
                    }
                }
                else
                {

                    eptTestResult.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.");
                    eptTestResult.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(eptTestResult, true);

                }
            }
            catch (Exception ex)
            {
                // Logged with the test id; the method then returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_WARNINGS_ERRORS,
                              testCase.TestId + " --> ValidateTest()" + (ex?.ToString()));
            }
            return isValidated;
        }
        /// <summary>
        /// Returns the single-element prompt for waitforvalidMsgs: one end-power TxInfoPkt, with
        /// received and not-yet-received texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageList = new List<StatusMessageElement>();
            StatusMessageElement statusMsgElemnt = new StatusMessageElement(MsgType.TxInfoPkt, false, 1, MsgDecodedEnum.EndPowermsg, null);
            statusMsgElemnt.strReceivedExpData = "Tester sent EPT/ov data packet.";
            statusMsgElemnt.strNotreceivedExpData = "Tester yet to send EPT/ov data packet, please adjust the coil!";
            statusMessageList.Add(statusMsgElemnt);
            StatusMessage test = new StatusMessage(statusMessageList, 1);
            return test;
        }
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
