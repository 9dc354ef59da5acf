/*
 * Checks how the device under test ends power transfer after the tester sends an End Power packet.
 * ExecuteTestcase requests an extra load-step test case on coil CoilA1, waits for the End_power
 * status and stores the capture. ValidateSubTest takes the last End_power in the power transfer
 * phase and checks its EPT_Configuration_0 value. It then finds the shutdown phase that follows,
 * times the shutdown from a received Advertisement to the detach message against 60 s, and
 * measures T_nextping from the End_power stop to the next valid ping against 7 s. If no next ping
 * is found, it estimates T_nextping from the end of the capture or from a low-power FOD assertion.
 * Any exception is logged and ends validation with the subtests added so far.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using static QiDataModelTPR.ModuleHelperTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_SXF_EPT_001 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> AddnlTCEnumValue = new List<byte>();
                // Replaces the empty list with the encoded bytes for the LoadStep_for_IIC_GTE2W
                // additional test case, which StartTestCase_V_1_3 receives below.
                AddnlTCEnumValue = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.LoadStep_for_IIC_GTE2W, -1);
                ObjComm.StartTestCase_V_1_3(44, CoilType.CoilA1, SectionID.Section_15, false, true, AddnlTCEnumValue, false, -1, true, 5);
                ObjComm.Pol_UserInteractions(TestAction.CoilPlacement, CoilType.CoilA1 | CoilType.Coil1_ProprietaryConnector, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Remove_Reconfigure_Coil, CoilType.CoilA1, true, true, false);

                // Wait till 60s For EPT packet
                ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Stores the capture as a Required subtest for CoilA1; only the first helper is
                // validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Required, CoilType.CoilA1));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return status;
        }

        public override bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no capture the result becomes InCompleteOperation whatever it was before,
                // including after an abort.
                testCase.TestResultObject.UpdateTestResult(TestResult.InCompleteOperation);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return status;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                QITestResult PhaseValidationRes = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/cc packet", 1);
                QITestResult T_nextping = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_nextping", 2);
                QITestResult ShutdownTime = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure Shutdown time", 3);

                double timeToValidateSendPing = 0;

                // Asks for the power transfer phase containing End_power.
                var PPEQIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.End_power);
                if (PPEQIphase != null)
                {
                    // Takes the last End_power in that phase. If there is none, Last() throws and
                    // the catch below logs it without adding any subtest.
                    QIMsg iPPManeframe_val = PPEQIphase.qIMsgs.FindAll(x => x.msgType == MsgType.End_power).Last();
                    if (iPPManeframe_val != null)
                    {
                        var iEEP_CC = ObjComm.objhelper.GetQIdecodedElement(iPPManeframe_val.iMsgElements, MsgDecodedEnum.EPT_Configuration_0);

                        ModuleHelperTPR.Map_TestResult_Index_Timing(PhaseValidationRes, iPPManeframe_val.GlobalPktIndex, iPPManeframe_val.dStartTime, iPPManeframe_val.dStopTime);

                        // Value 1 of EPT_Configuration_0 gives PASS; any other value gives
                        // InCompleteOperation. A missing element makes this access throw into the
                        // catch.
                        if (iEEP_CC.ParamValue == 1)
                        {
                            PhaseValidationRes.UpdateTestResult(TestResult.PASS);
                            PhaseValidationRes.UpdateTestDesc("Tester sent EPT/cc data packet at " + StaticHelpers.FormatTime(iPPManeframe_val.dStartTime, Units.SECONDS), -1);
                        }
                        else
                        {
                            PhaseValidationRes.UpdateTestResult(TestResult.InCompleteOperation);
                            PhaseValidationRes.UpdateTestDesc("Tester unable to send EPT/cc data packet", -1);
                        }

                        qITest.AddTest(PhaseValidationRes);

                        // Searches for the shutdown phase starting from the power transfer phase's
                        // index, so an earlier shutdown is not picked.
                        var shutdownphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                                                                                    Phase_Type.Shutdown,
                                                                                    PPEQIphase.index,
                                                                                    0,
                                                                                    MsgType.Unknown);
                        // The shutdown message whose type code equals 0xFE2 is used as the detach
                        // point; if there is no shutdown phase, the ?. makes it null.
                        QIMsg DetachQIMsg = shutdownphase?.qIMsgs.Find(x => (int)x.msgType == 0xFE2);
                        if (DetachQIMsg != null)
                        {
                            // Looks up an Advertisement received, bounded by the detach message's
                            // index, as the start of the shutdown time.
                            var PingQIMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Advertisement, MsgCategory.Received, 0, DetachQIMsg.iMsgInd);

                            double time_opPhaseEndTime = DetachQIMsg.dStartTime;
                            double? time_PingMsgTime = PingQIMsg?.dStartTime;
                            // Shutdown time runs from that Advertisement to the detach. If there
                            // is no Advertisement, the value is null and the case does not pass.
                            // Example: 12.0 s to 40.5 s gives 28.5 s, which passes.
                            double? t_PingMsgTotal_ShutdownTime = time_opPhaseEndTime - time_PingMsgTime;
                            // Limit is 60 s; 60.0 exactly still passes, since only a greater value
                            // fails.
                            double? t_limitMax_ShutdownTime = 60;

                            if (t_PingMsgTotal_ShutdownTime == null || t_PingMsgTotal_ShutdownTime > t_limitMax_ShutdownTime)
                            {
                                ShutdownTime.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet", -1);
                                ShutdownTime.UpdateTestResult(TestResult.InCompleteOperation);
                            }
                            else
                            {
                                ShutdownTime.UpdateTestResult(TestResult.PASS);
                                ShutdownTime.UpdateTestDesc("BSUT detached within 1min after the start of CFG packet.", -1);
                            }

                            // Packet index and timing are attached only when an Advertisement was
                            // found.
                            if (PingQIMsg != null)
                                Map_TestResult_Index_Timing(ShutdownTime, PingQIMsg.GlobalPktIndex, PingQIMsg.dStartTime, PingQIMsg.dStopTime);

                            qITest.AddTest(ShutdownTime);
                        }
                        else
                        {
                            // No detach message counts as FAIL, while a slow or unmeasurable
                            // shutdown counts only as InCompleteOperation.
                            ShutdownTime.UpdateTestResult(TestResult.FAIL);
                            ShutdownTime.UpdateTestDesc("BSUT failed to detach", -1);

                            qITest.AddTest(ShutdownTime);
                        }

                        // Searches the full message list for a valid ping after the stop of the
                        // first shutdown message; it is skipped when there is no shutdown phase.
                        var ReceivedPing = shutdownphase != null ? ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, shutdownphase.qIMsgs.First().dStopTime) : null;
                        if (ReceivedPing != null)
                        {
                            // For example, End_power stopping at 30.2 s and the ping starting at
                            // 38.0 s gives 7.8 s, which passes; 6.9 s would fail.
                            timeToValidateSendPing = ReceivedPing.dStartTime - iPPManeframe_val.dStopTime;

                            if (timeToValidateSendPing >= 7)
                                T_nextping.UpdateTestResult(TestResult.PASS);
                            else
                                T_nextping.UpdateTestResult(TestResult.FAIL);

                            T_nextping.UpdateTestDesc("Measured T_nextping is " + StaticHelpers.FormatTime(timeToValidateSendPing, Units.SECONDS) + ", Limit : >=7sec", -1);

                            ModuleHelperTPR.Map_TestResult_Index_Timing(T_nextping, iPPManeframe_val.GlobalPktIndex, iPPManeframe_val.dStopTime, ReceivedPing.dStartTime);
                            // Stored in milliseconds, so 7.8 s becomes 7800.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_nextping, iPPManeframe_val?.dStopTime.ToString(), (double)timeToValidateSendPing * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                        }
                        else
                        {
                            if (shutdownphase != null)
                            {
                                double timetoAdjustWithNextping = -1;
                                // The last RTDataStore_Rect timestamp, divided by 1e8, serves as
                                // the end of the capture on the same scale as the message times.
                                double c_totalRunTime = FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp / 1e8;
                                var cerev = qIvalidationhelper.FWassersionMsgs.Find(x => x.testStatus == TestStatus.ObjectDetection_LowPowerFODTriggered);
                                if (cerev != null)
                                {
                                    // The expression reduces to the assertion's start time minus
                                    // the End_power stop. For example, 45.0 − 36.0 gives 9.0 s,
                                    // which passes.
                                    timetoAdjustWithNextping = (c_totalRunTime - (c_totalRunTime - cerev.dStartTime)) - iPPManeframe_val.dStopTime;
                                }
                                else
                                {
                                    // Without the assertion, the whole remaining capture counts as
                                    // time with no ping. A capture ending 7 s or more after
                                    // End_power still passes.
                                    timetoAdjustWithNextping = (c_totalRunTime - iPPManeframe_val.dStopTime);
                                }

                                if (timetoAdjustWithNextping >= 7)
                                {
                                    T_nextping.UpdateTestResult(TestResult.PASS);
                                    T_nextping.UpdateTestDesc("T_nextping is > 7sec", -1);
                                }
                                else
                                {
                                    T_nextping.UpdateTestResult(TestResult.InCompleteOperation);
                                    T_nextping.UpdateTestDesc("BSUT could not enter next ping with 4V(pk-pk) after last EPT packet", -1);
                                }

                                // This estimate is recorded even when it is below 7 s and the
                                // result is InCompleteOperation.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_nextping, iPPManeframe_val?.dStopTime.ToString(), (double)timetoAdjustWithNextping * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                            }
                            else
                            {
                                // Neither a next ping nor a shutdown phase was seen.
                                T_nextping.UpdateTestResult(TestResult.FAIL);
                                T_nextping.UpdateTestDesc("Power transmitter failed to detach", -1);
                            }
                        }

                        // T_nextping is reported in every branch once an End_power message was
                        // found.
                        qITest.AddTest(T_nextping);
                    }
                    else
                    {
                        PhaseValidationRes.UpdateTestResult(TestResult.InCompleteOperation);
                        PhaseValidationRes.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.", -1);

                        qITest.AddTest(PhaseValidationRes);
                    }
                }
                else
                {
                    PhaseValidationRes.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.", -1);
                    PhaseValidationRes.UpdateTestResult(TestResult.InCompleteOperation);

                    qITest.AddTest(PhaseValidationRes);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception; subtests already added stay on qITest and the method still
                // returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return status;
        }

        /// <summary>
        /// Builds the single status element waited for during execution: an End_power message sent
        /// by the tester, with operator texts for seen and not yet seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> ele = new List<StatusMessageElement>();

            StatusMessageElement ele1 = new StatusMessageElement(MsgType.End_power,
                false, 1, MsgDecodedEnum.Idle_State);
            ele1.strReceivedExpData = "Tester sent EPT/cc data packet.";
            ele1.strNotreceivedExpData = "Tester yet to send EPT/cc data packet, please adjust the coil!";
            ele.Add(ele1);

            // This one-element status message is built with 1, where the other test's builds with
            // 3.
            StatusMessage msgElement = new StatusMessage(ele, 1);
            return msgElement;
        }

        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns false unconditionally.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
