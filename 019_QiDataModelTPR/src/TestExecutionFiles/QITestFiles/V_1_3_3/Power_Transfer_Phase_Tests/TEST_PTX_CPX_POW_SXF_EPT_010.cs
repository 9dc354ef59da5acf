/*
 * Runs and judges a moving-coil compliance test, under spec version 1.3.3, in which the tester
 * ends power transfer with an EPT/if End Power Transfer packet. ExecuteTestcase opens a session
 * through ObjComm, asks the tester for that packet and waits for messages. When the test is
 * selected, it keeps the capture as a QIvalidationhelper. ValidateTest, which must run after it,
 * passes the first kept helper to ValidateSubTest. That method finds the EPT phase and then the
 * next power transfer phase, and records sub-results for the EPT reason, the shutdown time and
 * T_nextping.
 */
using PacketModuleLib;
using QiDataModelTPR;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_SXF_EPT_010 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool _iStatus = false;

            // The session is opened and closed with the test id on every run, selected or not;
            // only a selected test captures messages.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);
            // An unselected test adds no helper, which ValidateTest turns into an IC verdict.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> adt = new List<byte>();
                // The bytes returned here request the EPT/if packet and replace the empty list
                // created just above.
                adt = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.EPT_IF_DATA_PKT, -1);
                // The literal arguments are passed unchanged to StartTestCase_V_1_3; read that
                // method before changing any of them.
                ObjComm.StartTestCase_V_1_3(
                44, CoilType.MOVING_COIL,
                SectionID.SECTION_10, false, true, adt, false, -1, true, 5, false,
                false, -1, QISpecVersion.QI_WPC_v1_3_3);


                ObjComm.Pol_UserInteractions(TestAction.SAVE_START_OBSERVATION, CoilType.MOVING_COIL);
                ObjComm.Pol_UserInteractions(TestAction.SAVE_END_OBSERVATION, CoilType.MOVING_COIL);

                // Polls with the prompts from AddStatusMsgs, then stores one snapshot of updated
                // messages, the only data ValidateSubTest reads.
                ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QI_SUBTEST_NONE, CoilType.MOVING_COIL));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return _iStatus;
        }

        /// <summary>
        /// Validates only the first stored helper, then writes the result object's own current
        /// result back through UpdateTestResult.
        /// </summary>
        public override bool ValidateTest()
        {

            bool _iStatus = false;
            if (qIvalidationhelpers.Count > 0)
            {
                _iStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No helper means no capture, so the test is IC rather than FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.IC);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return _iStatus;
        }

        /// <summary>
        /// Adds up to three sub-results; an exception is logged and noted in the description, the
        /// result becomes IC unless it is already PASS or FAIL, and the sub-results added before
        /// it remain.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _iStatus = false;
            try
            {
                var quI = new QITestResult(String.Concat(testCase.TestDetailsfromSpecVersion._testID, " : Verify EPT/if packet"));
                var quT = new QITestResult(String.Concat(testCase.TestDetailsfromSpecVersion._testID, " : Measure T_nextping"));
                var quL = new QITestResult(String.Concat(testCase.TestDetailsfromSpecVersion._testID, " : Measure Shutdown time"));
                double ldTnextPing = 0;
                //-------  Step 1 verify 1
                var quT1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.End_Power_Transfer);
                // quT1 is the first power transfer phase from index 0 holding an
                // End_Power_Transfer message; if none exists, only an IC EPT sub-result is
                // recorded.
                if (quT1 != null)
                {
                    // Takes the last EPT message in the phase; an empty match makes Last throw,
                    // which the catch block handles.
                    var quF = quT1.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer).Last();
                    if (quF != null)
                    {
                        var quG = ObjComm.objhelper.GetQIdecodedElement(quF.iMsgElements, MsgDecodedEnum.EPT_REASON_VALUE);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(quI, quF.GlobalPktIndex, quF.dStartTime, quF.dStartTime);
                        // Only an EPT reason value of 2 counts as the EPT/if packet; other values
                        // give IC, and validation still goes on to the shutdown and T_nextping
                        // steps.
                        if (quG.ParamValue == 2)
                        {
                            quI.UpdateTestResult(TestResult.PASS);
                            quI.UpdateTestDesc($"Tester sent EPT/if data packet at {StaticHelpers.FormatTime(quF.dStartTime, Units.Time_us)}");
                        }
                        else
                        {
                            quI.UpdateTestResult(TestResult.IC);
                            quI.UpdateTestDesc("Tester unable to send EPT/if data packet");
                        }
                        qITest.AddTest(quI);
                        //----Step 2 - Verify 2, 3, 4
                        var quT2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, quT1.index + 1, 0, MsgType.FOD_Status);
                        // quT2 is the next power transfer phase after quT1 holding a FOD_Status
                        // message; if there is none, shutdown fails and T_nextping is not added.
                        if (quT2 != null)
                        {
                            // The shutdown interval ends at the first Configuration message of
                            // quT2; a missing one throws at iMsgInd on the next line.
                            var quFodStart = quT2.qIMsgs.Find(x => x.msgType == MsgType.Configuration);
                            // The interval starts at the PowerTransmitterSignal message of the
                            // POWER category found before that Configuration message.
                            var qPrevCFG = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.PowerTransmitterSignal, MsgCategory.POWER, 0, quFodStart.iMsgInd);
                            // With qPrevCFG null there is no start to measure from, so the check
                            // does not pass; 60 s is one minute.
                            if (qPrevCFG == null || (quFodStart.dStartTime - qPrevCFG?.dStartTime) > 60)
                            {
                                // Example: a signal at 5.0 s and a Configuration at 70.0 s are
                                // 65.0 s apart, over 60, so IC; a Configuration at 50.0 s gives
                                // 45.0 s and PASS.
                                quL.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                quL.UpdateTestResult(TestResult.IC);
                            }
                            else
                            {
                                quL.UpdateTestResult(TestResult.PASS);
                                quL.UpdateTestDesc("BSUT detached within 1min after the start of CFG packet.");
                            }
                            // Index and timing are mapped only when a signal packet exists.
                            if (qPrevCFG != null) ModuleHelperTPR.Map_TestResult_Index_Timing(quL, qPrevCFG.GlobalPktIndex, qPrevCFG.dStartTime, qPrevCFG.dStartTime);

                            qITest.AddTest(quL);

                            // The ping search begins at the stop time of the first message in
                            // quT1.
                            var qdValidNextPing = ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, quT1.qIMsgs.First().dStopTime, MeasurementChannels.MEASUREMENT_CHANNEL_A, 0.07, 4);
                            if (qdValidNextPing != null)
                            {
                                // Measured from the EPT packet's stop to the ping's start.
                                // Example: EPT stop 8.100 s and ping start 8.125 s give 0.025 s,
                                // below 0.032, so FAIL.
                                ldTnextPing = qdValidNextPing.dStartTime - quF.dStopTime;
                                if (ldTnextPing >= 0.032) quT.UpdateTestResult(TestResult.PASS);
                                else quT.UpdateTestResult(TestResult.FAIL);
                                quT.UpdateTestDesc(String.Concat("Measured T_nextping is ", StaticHelpers.FormatTime(ldTnextPing, Units.Time_us), ", Limit : >=32ms"));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(quT, qdValidNextPing.GlobalPktIndex, quF.dStopTime, qdValidNextPing.dStartTime);
                                // The value is stored multiplied by 1000, keyed by the EPT stop
                                // time as text.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.ePT_TEST_T_NextPingTime, quF?.dStopTime.ToString(), ldTnextPing * 1000, Measurement_Unit.TIME, Measurement_Unit_Prefix.MicroUnits));
                            }
                            else
                            {
                                if (quT1 != null)
                                {
                                    double qdNextPingDuration = -1;
                                    // The end of the data is the last RTDataStore_Rect sample, its
                                    // timestamp divided by 1e8.
                                    double qdMeasStopTime = FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp / 1e8;
                                    var quAssMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.testStatus == TestStatus.PTx_Entered_LoadDetection_Phase);
                                    if (quAssMsg != null)
                                    {
                                        // Reduces to the assertion's start minus the EPT stop.
                                        // Example: data end 30.0 s, assertion 21.0 s and EPT stop
                                        // 20.96 s give 30.0 - 9.0 - 20.96 = 0.04 s, which passes.
                                        qdNextPingDuration = qdMeasStopTime - (qdMeasStopTime - quAssMsg.dStartTime) - quF.dStopTime;
                                    }
                                    else
                                    {
                                        // Without a load-detection assertion, the full span from
                                        // EPT stop to the end of the data is used.
                                        qdNextPingDuration = qdMeasStopTime - quF.dStopTime;
                                    }

                                    // A duration under 0.032 s here is IC, not FAIL, because this
                                    // path has no directly detected ping.
                                    if (qdNextPingDuration >= 0.032)
                                    {
                                        quT.UpdateTestResult(TestResult.PASS);
                                        quT.UpdateTestDesc("T_nextping is > 32ms");
                                    }
                                    else
                                    {
                                        quT.UpdateTestResult(TestResult.IC);
                                        quT.UpdateTestDesc("BSUT could not enter next ping with 4V(pk-pk) after last EPT packet");
                                    }
                                    // On this path the sub-result is tied to the EPT packet at its
                                    // start time.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(quT, quF.GlobalPktIndex, quF.dStartTime, quF.dStartTime);
                                    // On this path the recorded value is the computed
                                    // qdNextPingDuration.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.ePT_TEST_T_NextPingTime, quF?.dStopTime.ToString(), qdNextPingDuration * 1000, Measurement_Unit.TIME, Measurement_Unit_Prefix.MicroUnits));
                                }
                                else
                                {
                                    quT.UpdateTestResult(TestResult.FAIL);
                                    quT.UpdateTestDesc("Power transmitter failed to detach");
                                }
                            }
                            // The T_nextping sub-result follows the shutdown sub-result, so this
                            // path records three in all.
                            qITest.AddTest(quT);
                        }
                        else
                        {
                            // Only the EPT and shutdown sub-results exist on this path.
                            quL.UpdateTestResult(TestResult.FAIL);
                            quL.UpdateTestDesc("Power transmitter failed to detach");
                            qITest.AddTest(quL);
                        }
                    }
                    else
                    {
                        quI.UpdateTestResult(TestResult.IC);
                        quI.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.");
                        qITest.AddTest(quI);
                    }
                }
                else
                {
                    // No phase with an End_Power_Transfer message leaves only an IC EPT
                    // sub-result.
                    quI.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.");
                    quI.UpdateTestResult(TestResult.IC);
                    qITest.AddTest(quI);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.BACKGROUND, $"{testCase.TestId} --> ValidateTest()" + ex);
                qITest.UpdateTestResult(TestResult.IC);
                qITest.UpdateTestDesc("Could not complete validation, verify setup and re-run");
            }
            return _iStatus;
        }

        /// <summary>
        /// Returns one status element that watches End_Power_Transfer messages for the EPT reason
        /// value and holds the operator texts for received and not received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var lstUserStatus = new List<StatusMessageElement>();
            var _msg = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.EPT_REASON_VALUE);
            _msg.strReceivedExpData = "Tester sent EPT/if data packet.";
            _msg.strNotreceivedExpData = "Tester yet to send EPT/if data packet, please adjust the coil!";
            lstUserStatus.Add(_msg);
            return new StatusMessage(lstUserStatus, 1);
        }
    }
}
